/*
 * Tests the File Manager's catalogue queries and edits against three DATA rows under camera
 * FM-TEST. xUnit builds a new instance for each test, so the constructor adds the rows fresh and
 * Dispose removes them. Filters work through static global_var flags and SQL condition fragments;
 * Dispose resets them so they cannot carry into other tests. The last two tests read a GPS track
 * from a written MP4 and check the map page script text while a comma-decimal culture is set.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DPSecureApp.BackUpProc;
using DPSecureApp.Pages.FileManage;
using DPSecureApp.Pages.FileManager;
using Xunit;

namespace DPSecureApp.Tests
{
    public class FileManagerTests : IDisposable
    {
        /// <summary>
        /// Every row this class adds or deletes carries this camera value, which keeps it apart
        /// from other tests' rows in the shared database.
        /// </summary>
        private const string Camera = "FM-TEST";
        private readonly DatabaseStructure DB;

        public FileManagerTests()
        {
            DatabaseSchema.CreateTables();
            DB = new DatabaseStructure(global_var.DB_Name);
            // Removes leftovers from an aborted run before adding rows.
            Cleanup();
            // a is an MP4 with an owner, a description and coordinates; b is a JPG with two
            // categories and no owner; c is a WAV owned by Bob.
            AddRow("a", "C:\\fm\\a.MP4", "2026/03/01 10:00:00", "Ann", "Traffic", "red car", "25.5", "121.25");
            AddRow("b", "C:\\fm\\b.JPG", "2026/03/05 23:59:59", "", "Traffic, Night", "", "", "");
            AddRow("c", "C:\\fm\\c.WAV", "2026/03/10 08:00:00", "Bob", "", "", "", "");
        }

        public void Dispose()
        {
            Cleanup();
            // These are static, so without the reset a filter set here would apply to other tests'
            // queries.
            global_var.isImageVideoQuery = global_var.isOwnerQuery = global_var.isCategoryQuery = false;
            global_var.imageVideoQueryCondition = global_var.ownerQueryCondition = global_var.categoryQueryCondition = "";
        }

        private void Cleanup()
        {
            // Deletes by Camera only, so rows from other tests are left alone.
            DB.SQLiteCmdExecution(global_var.DB_Name, "DELETE FROM " + global_var.DATA_TABLE + " WHERE Camera = '" + Camera + "'");
            DB.SQLiteCmdExecution(global_var.DB_Name, "DELETE FROM " + global_var.CATEGORY_TABLE + " WHERE CATEGORY = 'FM-TEST-CAT'");
            DB.SQLiteCmdExecution(global_var.DB_Name, "DELETE FROM " + global_var.OWNER_TABLE + " WHERE OWNER = 'FM-TEST-OWNER'");
        }

        private void AddRow(string name, string url, string createDate, string owner, string category, string desc, string lat, string lng)
        {
            // @d fills both UploadDate and CreateDate; SHA2 gets a fixed placeholder.
            DB.SQLiteCmdExecution(global_var.DB_Name,
                "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) " +
                "VALUES (@n, @cam, @o, @lat, @lng, @d, @u, @c, @desc, '', 'ab', @d)",
                new[] { new SQLiteParameter("@n", name), new SQLiteParameter("@cam", Camera), new SQLiteParameter("@o", owner),
                    new SQLiteParameter("@lat", lat), new SQLiteParameter("@lng", lng), new SQLiteParameter("@d", createDate),
                    new SQLiteParameter("@u", url), new SQLiteParameter("@c", category), new SQLiteParameter("@desc", desc) });
        }

        // The names of this test's rows that the File Manager's query returns.
        private static string Query(DateTime? start = null, DateTime? end = null, string keyword = "")
        {
            // Keeps only this class's rows and sorts the names, so the joined string does not
            // depend on other rows or on query order.
            return string.Join(",", DatabaseMethod.getVideoInfoMembersToListWithConditions(start, end, keyword)
                .Where(r => r.Camera == Camera).Select(r => r.FileName).OrderBy(n => n));
        }

        // The fragments as MenuItem_Click writes them for one ticked entry.
        private static string Criteria(string column, string name)
        {
            // Matches the value alone, at the start of a comma list, or after ", ": b's "Traffic,
            // Night" matches Night through the last form.
            return "( (" + column + " IS '" + name + "' OR " + column + " LIKE '" + name + ",%' OR " + column + " LIKE '%, " + name + "%') )";
        }

        [Fact]
        public void Query_AppliesEachConditionAloneAndTogether()
        {
            // With no conditions all three rows come back.
            Assert.Equal("a,b,c", Query());
            // The end day counts up to its last second.
            Assert.Equal("b", Query(new DateTime(2026, 3, 5), new DateTime(2026, 3, 5)));
            // A start after a's day drops a.
            Assert.Equal("b,c", Query(start: new DateTime(2026, 3, 2)));
            // The keyword match ignores case and searches the description; "night" on the next
            // line is found in b's category.
            Assert.Equal("a", Query(keyword: "RED"));
            Assert.Equal("b", Query(keyword: "night"));

            global_var.isImageVideoQuery = true;
            global_var.imageVideoQueryCondition = "( URL LIKE '%.MP4%' OR URL LIKE '%.JPG%' )";
            // The type fragment keeps only the MP4 and JPG URLs.
            Assert.Equal("a,b", Query());
            global_var.isCategoryQuery = true;
            global_var.categoryQueryCondition = Criteria("Category", "Night");
            // Conditions are combined: type plus category leaves b, and adding the keyword "red"
            // leaves nothing.
            Assert.Equal("b", Query());
            Assert.Equal("", Query(keyword: "red"));

            global_var.isImageVideoQuery = global_var.isCategoryQuery = false;
            global_var.isOwnerQuery = true;
            global_var.ownerQueryCondition = Criteria("AgentID", "Bob");
            // The owner fragment for Bob matches only c.
            Assert.Equal("c", Query());
            // The "(empty)" entry.
            global_var.ownerQueryCondition = "( AgentID LIKE '' )";
            // LIKE '' matches only an empty AgentID, which is b.
            Assert.Equal("b", Query());
            // A filter whose flag was cleared (leaving the page) no longer applies.
            global_var.isOwnerQuery = false;
            // With every flag cleared, all three rows come back again.
            Assert.Equal("a,b,c", Query());
        }

        [Fact]
        public void Rows_CarryTypeAndGps_AndAreEditedAndRemovedByUrl()
        {
            // FileExtension keeps the dot; Type is the same text without it.
            VideoInfoTable a = DatabaseMethod.getVideoInfoMembers().Single(r => r.Camera == Camera && r.FileName == "a");
            Assert.Equal(".MP4", a.FileExtension);
            Assert.Equal("MP4", a.Type);
            // a has coordinates and gives true; b has empty coordinates and gives false.
            Assert.True(a.SupportGPS);
            Assert.False(DatabaseMethod.getVideoInfoMembers().Single(r => r.Camera == Camera && r.FileName == "b").SupportGPS);

            // The apostrophe in the category checks that the edit's quoting holds up; the
            // description keeps its newline.
            DatabaseMethod.editVideoInfoMember(a, "O'Neil, Night", "Bob", "[2026-03-01 10:00:00] red car\n");
            VideoInfoTable edited = DatabaseMethod.getVideoInfoMembers().Single(r => r.Camera == Camera && r.FileName == "a");
            Assert.Equal("O'Neil, Night", edited.Category);
            Assert.Equal("Bob", edited.AgentID);
            Assert.Equal("[2026-03-01 10:00:00] red car\n", edited.Description);
            // The owner is now Bob, so the keyword "Ann" matches nothing, which shows the keyword
            // also searches AgentID.
            Assert.Equal("", Query(keyword: "Ann"));

            // Rows are removed by their URL.
            DatabaseMethod.removeFile("C:\\fm\\a.MP4");
            Assert.Equal("b,c", Query());
        }

        [Fact]
        public void Names_LeadWithTheEmptyValue()
        {
            // Both name lists start with an empty entry, followed by the stored names.
            DB.SQLiteCmdExecution(global_var.DB_Name, "INSERT INTO " + global_var.CATEGORY_TABLE + " (CATEGORY) VALUES ('FM-TEST-CAT')");
            List<string> categories = DatabaseMethod.getCategory();
            Assert.Equal("", categories[0]);
            Assert.Contains("FM-TEST-CAT", categories);
            Assert.Equal("", DatabaseMethod.getOwner()[0]);
        }

        [Fact]
        public void Delete_RemovesTheNameFromItsTableAndHeaderFilter()
        {
            DB.SQLiteCmdExecution(global_var.DB_Name, "INSERT INTO " + global_var.OWNER_TABLE + " (OWNER) VALUES ('FM-TEST-OWNER')");
            DB.SQLiteCmdExecution(global_var.DB_Name, "INSERT INTO " + global_var.CATEGORY_TABLE + " (CATEGORY) VALUES ('FM-TEST-CAT')");
            // The header filter lists are filled from the tables first, so the deletes below have
            // entries to remove.
            global_var.totalOwnerQueryItemList = DatabaseMethod.getOwner().Select(n => new ComboBoxQueryItem { ItemName = n }).ToList();
            global_var.totalCategoryQueryItemList = DatabaseMethod.getCategory().Select(n => new ComboBoxQueryItem { ItemName = n }).ToList();

            DatabaseMethod.deleteOwner("FM-TEST-OWNER");
            DatabaseMethod.deleteCategory("FM-TEST-CAT");
            Assert.DoesNotContain("FM-TEST-OWNER", DatabaseMethod.getOwner());
            Assert.DoesNotContain("FM-TEST-CAT", DatabaseMethod.getCategory());
            // After the deletes, each filter list still matches its table, name for name and in
            // the same order.
            Assert.Equal(DatabaseMethod.getOwner(), global_var.totalOwnerQueryItemList.Select(i => i.ItemName));
            Assert.Equal(DatabaseMethod.getCategory(), global_var.totalCategoryQueryItemList.Select(i => i.ItemName));
        }

        [Fact]
        public void Gps_ReadsTheTrackWithItsGapsAndHemisphere()
        {
            // A new temp folder, deleted in finally whatever the asserts do.
            string folder = Path.Combine(Path.GetTempPath(), "dps-fm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // Five points with 10000 at indexes 0 and 3; the runs after those gaps start at 1
                // and 4, which Segments reports.
                byte[] track = new[] { MetaDataTests.Gps(10000, 10000), MetaDataTests.Gps(25.5f, 121.25f),
                    MetaDataTests.Gps(25.75f, 121.5f), MetaDataTests.Gps(10000, 10000), MetaDataTests.Gps(26f, 122f) }.SelectMany(p => p).ToArray();
                string path = MetaDataTests.WriteMp4(folder, "track.MP4",
                    MetaDataTests.Field("VGPS", track), MetaDataTests.Field("SGPS", MetaDataTests.Text("SW")));
                // The "SW" hemisphere negates both coordinates of every point, including the 10000
                // gap markers.
                GPS.GPSInfo info = new GPS.GPS(new VideoInfoTable { URL = path }).gpsInfo;
                Assert.Equal(new List<int> { 1, 4 }, info.Segments);
                Assert.Equal(new List<double> { -10000, -25.5, -25.75, -10000, -26 }, info.latitude);
                Assert.Equal(new List<double> { -10000, -121.25, -121.5, -10000, -122 }, info.longitude);
                // A negated gap marker still counts as one.
                Assert.True(GPS.GPS.isEqualAbs10K(info.latitude[3]));

                // No hemisphere, no track (as VideoMetaData); no udta, no track.
                string noHemisphere = MetaDataTests.WriteMp4(folder, "nohemi.MP4", MetaDataTests.Field("VGPS", MetaDataTests.Gps(25.5f, 121.25f)));
                // A track with no hemisphere field gives no points; a file that doesn't exist
                // gives no segments.
                Assert.Empty(new GPS.GPS(new VideoInfoTable { URL = noHemisphere }).gpsInfo.latitude);
                Assert.Empty(new GPS.GPS(new VideoInfoTable { URL = Path.Combine(folder, "missing.MP4") }).gpsInfo.Segments);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void MapScripts_DrawOnePolylinePerSegment_AndCentreInvariantly()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so "25.5,121.25" in the page proves the numbers
            // are written culture-invariantly.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Must run before the page is built: the page text then holds three polylines,
                // with polyOptions for index 1 and polyOptions2 for 0 and 2.
                GoogleMapScript.GeneratePolylineScriptText(3, 1, 1);
                string page = GoogleMapScript.LoadGoogleMapScriptText(25.5, 121.25);
                Assert.Contains("center: new google.maps.LatLng(25.5,121.25)", page);
                Assert.Contains("var polyLine0=null;var polyLine1=null;var polyLine2=null;", page);
                Assert.Contains("polyLine0 = new google.maps.Polyline(polyOptions2);", page);
                Assert.Contains("polyLine1 = new google.maps.Polyline(polyOptions);", page);
                Assert.Contains("polyLine2 = new google.maps.Polyline(polyOptions2);", page);
                Assert.Contains("function AddPoint2(x, y){var path = polyLine2.getPath();", page);
                Assert.Contains("google.maps.event.addListener( polyLine2, 'click'", page);
                // The script address carries the key returned by LayoutList.GetGoogleKey.
                Assert.Contains("https://maps.googleapis.com/maps/api/js?v=quarterly&key=" + LayoutList.GetGoogleKey() + "\"", page);
                // The offline page shows a local image instead of the map.
                Assert.Contains("<img src='http://ImgSourceFiles/nointernet.png'", GoogleMapScript.connectionLostScriptText());
            }
            finally
            {
                // The culture is restored in finally, so later tests on this thread get the
                // original one.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
