/*
 * Tests the firmware manager against files on disk, with no network. Each test first calls
 * NewLocation, which builds a download folder holding a catalogue, release notes and one model
 * zip, points the location variable at it and gives AppPath a new empty folder. Camera then builds
 * a camera record from a camera.ini. The scan, GetAWSIniData, then loads the catalogue and notes
 * and copies the zip under AppPath. The manager keeps its results in static fields, so every test
 * rebuilds its location before scanning, and test runs are kept from overlapping.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DriveProBody;
using Xunit;

namespace DPSecureApp.Tests
{
    /// <summary>
    /// The tests share FirmwareManager's static fields and process-wide environment variables, so
    /// they rely on the assembly-wide DisableTestParallelization set in MetaDataTests.cs.
    /// </summary>
    public class FirmwareTests
    {
        /// <summary>
        /// The catalogue lists two models, but NewLocation writes a zip only for DB5070, so DB5060
        /// exists only in the catalogue.
        /// </summary>
        private const string Catalogue = "{ \"DB5070\": { \"version\": \"1.3.0\" }, \"DB5060\": { \"version\": \"2.1\" } }";
        /// <summary>
        /// Notes are keyed by product, then by model, with entries listed newest first and lines
        /// grouped by culture; the first test checks that this order survives parsing.
        /// </summary>
        private const string ReleaseNotes = "{ \"DriveProBody\": { \"DB5070\": [" +
            "{ \"version\": \"1.3.0\", \"date\": \"2026/03/01\", \"note\": { \"en-US\": [ \"Faster backup\", \"Fixes\" ], \"zh-TW\": [ \"x\" ] } }," +
            "{ \"version\": \"1.2.0\", \"date\": \"2025/11/01\", \"note\": { \"en-US\": [ \"First\" ] } } ] } }";

        private static string NewDir()
        {
            // The "N" format gives 32 hex digits with no dashes, so every call gets a folder of
            // its own.
            string dir = Path.Combine(Path.GetTempPath(), "fwtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// version.txt carries the version that IsCompressFileGood compares with the catalogue. A
        /// zip stamped "1.2.0" is rejected even when the archive is whole.
        /// </summary>
        private static void WriteZip(string path, string version)
        {
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Disposing the writer closes this entry before the next one is created, because a
                // ZipArchive in Create mode writes one entry at a time.
                using (StreamWriter writer = new StreamWriter(zip.CreateEntry("version.txt").Open()))
                    writer.WriteLine(version);
                using (Stream stream = zip.CreateEntry("FW.bin").Open())
                    stream.Write(Enumerable.Range(0, 50000).Select(i => (byte)(i * 7)).ToArray(), 0, 50000);
            }
        }

        /// <summary>A download location with the catalogue, the release notes and DB5070.zip; AppPath set to a new folder.</summary>
        private static string NewLocation()
        {
            string location = NewDir();
            File.WriteAllText(Path.Combine(location, "firmware.json"), Catalogue);
            File.WriteAllText(Path.Combine(location, "releasenote.json"), ReleaseNotes);
            WriteZip(Path.Combine(location, "DB5070.zip"), "1.3.0");
            // The manager reads the download location from this variable. Because it is set for
            // the whole process, each test's NewLocation replaces the one before it.
            Environment.SetEnvironmentVariable(FirmwareManager.DownloadLocationVariable, location);
            // A fresh AppPath means the local download folder starts out missing, so nothing
            // carries over from earlier tests.
            FirmwareManager.AppPath = NewDir();
            return location;
        }

        /// <summary>A camera of the stand-in, read from a camera folder (USBCamera's static constructor is not run).</summary>
        private static USBCamera.DPBInfo Camera(string model)
        {
            string root = NewDir();
            Directory.CreateDirectory(Path.Combine(root, "cam"));
            // The camera reports version 1.2.0, which is below the catalogue's 1.3.0, so the first
            // test expects an update to be offered.
            File.WriteAllText(Path.Combine(root, "cam", "camera.ini"), "model=" + model + "\nversion=1.2.0\n");
            // The old value is put back after the lookup, so later lookups are not sent to this
            // folder.
            string old = Environment.GetEnvironmentVariable(DPBClass.CamerasDirVariable);
            Environment.SetEnvironmentVariable(DPBClass.CamerasDirVariable, root);
            // Single throws unless exactly one camera is found; the folder holds only "cam".
            DPBClass.DPBCamera camera = DPBClass.GetCameras().Single();
            Environment.SetEnvironmentVariable(DPBClass.CamerasDirVariable, old);
            return new USBCamera.DPBInfo { camera = camera };
        }

        private static string LocalZip(string zipName)
        {
            // This is where the scan stores fetched zips and where IsCompressFileGood looks for
            // them.
            return Path.Combine(FirmwareManager.AppPath, "download", zipName);
        }

        [Fact]
        public void CameraScan_LoadsCatalogueReleaseNotesAndTheCameraZip()
        {
            NewLocation();
            USBCamera.DPBInfo dpbInfo = Camera("DB5070");

            // Scanning with this camera loads both catalogue entries and copies that model's zip
            // to AppPath/download.
            FirmwareManager.GetAWSIniData(new List<USBCamera.DPBInfo> { dpbInfo });

            Assert.Equal("1.3.0", FirmwareManager.ModelFWDataDic["DB5070"].version);
            Assert.Equal("2.1", FirmwareManager.ModelFWDataDic["DB5060"].version);
            List<FirmwareManager.FirmwareReleaseNoteInfo> notes = FirmwareManager.releaseNoteIniContent.DriveProBody["DB5070"];
            Assert.Equal(new[] { "1.3.0", "1.2.0" }, notes.Select(n => n.version));
            Assert.Equal("2026/03/01", notes[0].date);
            Assert.Equal(new List<string> { "Faster backup", "Fixes" }, notes[0].note["en-US"]);
            // "1.3.0" against the camera's "1.2.0" gives true, meaning the catalogue version is
            // newer.
            Assert.True(FirmwareManager.UpdateVersionCompare(FirmwareManager.ModelFWDataDic["DB5070"].version, dpbInfo.camera.version));
            Assert.True(FirmwareManager.IsCompressFileGood(dpbInfo));
        }

        [Fact]
        public void CameraScan_WithoutLocation_ReadsTheLastCopy_AndRefetchesABrokenZip()
        {
            string location = NewLocation();
            USBCamera.DPBInfo dpbInfo = Camera("DB5070");
            FirmwareManager.GetAWSIniData(new List<USBCamera.DPBInfo> { dpbInfo });

            // A broken local zip is fetched again on the next scan.
            File.WriteAllBytes(LocalZip("DB5070.zip"), File.ReadAllBytes(LocalZip("DB5070.zip")).Take(300).ToArray());
            Assert.False(FirmwareManager.IsCompressFileGood(dpbInfo));
            FirmwareManager.GetAWSIniData(new List<USBCamera.DPBInfo> { dpbInfo });
            Assert.True(FirmwareManager.IsCompressFileGood(dpbInfo));

            // With the location unset, the program starts from the copies it fetched before.
            Environment.SetEnvironmentVariable(FirmwareManager.DownloadLocationVariable, null);
            // Clearing both static stores proves that the next scan really reloads its data from
            // the copies under AppPath.
            FirmwareManager.ModelFWDataDic = new Dictionary<string, FirmwareManager.VersionInfo>();
            FirmwareManager.releaseNoteIniContent = new FirmwareManager.ReleaseNoteIniContent();
            FirmwareManager.GetAWSIniData(new List<USBCamera.DPBInfo> { dpbInfo });
            Assert.Equal("1.3.0", FirmwareManager.ModelFWDataDic["DB5070"].version);
            Assert.True(FirmwareManager.releaseNoteIniContent.DriveProBody.ContainsKey("DB5070"));

            // A location that cannot be read leaves the catalogue as it was.
            Environment.SetEnvironmentVariable(FirmwareManager.DownloadLocationVariable, Path.Combine(location, "missing"));
            FirmwareManager.GetAWSIniData(new List<USBCamera.DPBInfo> { dpbInfo });
            Assert.Equal("1.3.0", FirmwareManager.ModelFWDataDic["DB5070"].version);
        }

        [Fact]
        public void UpdateVersionCompare_ComparesEachPartAsANumber()
        {
            // Compared as numbers, 10 > 9 makes "1.10" newer. A string comparison would pick
            // "1.9.1" instead.
            Assert.True(FirmwareManager.UpdateVersionCompare("1.10", "1.9.1"));
            Assert.False(FirmwareManager.UpdateVersionCompare("1.9.1", "1.10"));
            Assert.True(FirmwareManager.UpdateVersionCompare("1.3", "1.2"));
            Assert.True(FirmwareManager.UpdateVersionCompare("1.2.1", "1.2"));
            Assert.True(FirmwareManager.UpdateVersionCompare("1.2.0", "1.1.99"));
            Assert.False(FirmwareManager.UpdateVersionCompare("1.1.99", "1.2.0"));
            Assert.False(FirmwareManager.UpdateVersionCompare("1.2.3", "1.2.3"));
            Assert.False(FirmwareManager.UpdateVersionCompare("1.2", "1.2.0"));
            // Customised firmware "1.2.3.S1" and a '_' suffix compare by their numbers.
            Assert.True(FirmwareManager.UpdateVersionCompare("1.2.4", "1.2.3.S1"));
            Assert.True(FirmwareManager.UpdateVersionCompare("1.2.10_beta", "1.2.9"));
        }

        [Fact]
        public void IsCompressFileGood_OnlyForAWholeZipOfTheCatalogueVersion()
        {
            NewLocation();
            USBCamera.DPBInfo dpbInfo = Camera("DB5070");
            // With an empty camera list the scan loads the catalogue but fetches no zip, so the
            // download folder has to be created by hand.
            FirmwareManager.GetAWSIniData(new List<USBCamera.DPBInfo>());
            Directory.CreateDirectory(Path.Combine(FirmwareManager.AppPath, "download"));

            Assert.False(FirmwareManager.IsCompressFileGood(dpbInfo));
            WriteZip(LocalZip("DB5070.zip"), "1.3.0");
            Assert.True(FirmwareManager.IsCompressFileGood(dpbInfo));

            byte[] whole = File.ReadAllBytes(LocalZip("DB5070.zip"));
            // Cutting the last 40 bytes loses the zip's end-of-central-directory record.
            File.WriteAllBytes(LocalZip("DB5070.zip"), whole.Take(whole.Length - 40).ToArray());
            Assert.False(FirmwareManager.IsCompressFileGood(dpbInfo));

            File.Delete(LocalZip("DB5070.zip"));
            WriteZip(LocalZip("DB5070.zip"), "1.2.0");
            Assert.False(FirmwareManager.IsCompressFileGood(dpbInfo));

            // DB5033 is not in the catalogue, so there is no version to match.
            Assert.False(FirmwareManager.IsCompressFileGood(Camera("DB5033")));
        }

        [Fact]
        public void ZipName_IsTheModelsZip_OnlyForACatalogueModel()
        {
            NewLocation();
            FirmwareManager.GetAWSIniData(new List<USBCamera.DPBInfo>());

            string zipName = "";
            Assert.True(FirmwareManager.TryGetDeviceFWZipFileName("DB5070", ref zipName));
            Assert.Equal("DB5070.zip", zipName);
            zipName = "";
            // For a model that is not in the catalogue the call returns false and leaves the ref
            // argument untouched.
            Assert.False(FirmwareManager.TryGetDeviceFWZipFileName("DB9999", ref zipName));
            Assert.Equal("", zipName);
        }
    }
}
