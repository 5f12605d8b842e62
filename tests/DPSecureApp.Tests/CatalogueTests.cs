/*
 * Checks that the start-up schema can be created twice over and then accepts a DATA row, and that
 * BACKUP_TABLE keeps one row per UID holding the date written last. Rows use camera and UID
 * 'CAT-TEST', which is deleted first so repeated runs start clean.
 */
using System.Data.SQLite;
using DPSecureApp.BackUpProc;
using Xunit;

namespace DPSecureApp.Tests
{
    public class CatalogueTests
    {
        [Fact]
        public void StartupSchema_TakesABackupRowAndTheLastBackupDate()
        {
            DatabaseSchema.CreateTables();
            // A second call on existing tables must not fail.
            DatabaseSchema.CreateTables();
            DatabaseStructure DB = new DatabaseStructure(global_var.DB_Name);
            // Removes any row an earlier run left behind.
            DB.SQLiteCmdExecution(global_var.DB_Name, "DELETE FROM " + global_var.DATA_TABLE + " WHERE Camera = 'CAT-TEST';");

            DB.SQLiteCmdExecution(global_var.DB_Name,
                "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) " +
                "VALUES (@FileName, 'CAT-TEST', '', '', '', '', @URL, '', '', '', '', '')",
                new[] { new SQLiteParameter("@FileName", "a.MP4"), new SQLiteParameter("@URL", "C:\\x\\a.MP4") });
            // Both writes use INSERT OR REPLACE on the same UID; the asserts below expect a single
            // row with the later value.
            DB.SQLiteCmdExecution(global_var.DB_Name, "INSERT OR REPLACE INTO " + global_var.BACKUP_TABLE + " (UID, LastBackupDate) VALUES ('CAT-TEST', '2026/01/01')");
            DB.SQLiteCmdExecution(global_var.DB_Name, "INSERT OR REPLACE INTO " + global_var.BACKUP_TABLE + " (UID, LastBackupDate) VALUES ('CAT-TEST', '2026/02/02')");

            Assert.True(DB.SQLiteCmdResult(global_var.DB_Name, "SELECT COUNT(*) FROM " + global_var.DATA_TABLE + " WHERE Camera = 'CAT-TEST' AND URL = @url",
                new[] { new SQLiteParameter("@url", "C:\\x\\a.MP4") }));
            using (SQLiteDataReader reader = DB.SQLiteCmdResultData(global_var.DB_Name, "SELECT LastBackupDate FROM " + global_var.BACKUP_TABLE + " WHERE UID = 'CAT-TEST'"))
            {
                Assert.True(reader.Read());
                Assert.Equal("2026/02/02", reader["LastBackupDate"]);
                // No second row exists for the UID.
                Assert.False(reader.Read());
            }
        }
    }
}
