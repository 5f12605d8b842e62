/*
 * Tests run the backup engine end to end against camera folders built on disk. Each test makes a
 * new folder of cameras, points CamerasDirVariable at it, and reads the cameras back through
 * GetCameras. The backup tests start a copy the way the program does (Init), run ThreadBackup, and
 * then compare the copied files and the camera's rows in the SQLite DATA table. The other tests
 * check each model's remaining-recording-time rule, a password-locked disk, state shared between
 * camera objects, and how offset text becomes a TIME_ZONE. global_var and Backup_Thread hold
 * static state, so every test uses GUID-named folders and uuids to keep its files and rows apart.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using DPSecureApp.BackUpProc;
using DPSecureApp.Pages.Status;
using Xunit;
using static DPSecureApp.Tests.MetaDataTests;
using static DriveProBody.DPBClass;

namespace DPSecureApp.Tests
{
    // The Status tab's engine on cameras simulated by the DriveProBody stand-in (DPB_CAMERAS_DIR).
    // USBCamera itself is not touched: its static constructor starts WMI watchers, which Mono lacks.
    public class BackupTests
    {
        /// <summary>
        /// Type.GetType returns null unless the Mono runtime class exists, so this is true only
        /// under Mono, where Init takes another path.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        // A folder of simulated cameras; each camera gets camera.ini and its storage "disk:".
        private static string NewCamerasDir()
        {
            // The GUID keeps folders from repeated runs apart. Setting the variable is
            // process-wide, so GetCameras reads only the folder made last; every test must make
            // its own folder before adding cameras.
            string root = Path.Combine(Path.GetTempPath(), "dps-cams-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable(CamerasDirVariable, root);
            return root;
        }

        /// <summary>
        /// Writes the ini lines as given, one "key=value" per line, and returns the storage folder
        /// that camera files go into.
        /// </summary>
        private static string AddCamera(string root, string folder, params string[] ini)
        {
            string camera = Path.Combine(root, folder);
            Directory.CreateDirectory(Path.Combine(camera, "disk:"));
            File.WriteAllLines(Path.Combine(camera, "camera.ini"), ini);
            return Path.Combine(camera, "disk:");
        }

        /// <summary>
        /// Single throws when no camera, or more than one, has the uuid, so uuids must be unique
        /// within a cameras folder.
        /// </summary>
        private static DPBCamera Camera(string uuid) => GetCameras().Single(c => c.uuid == uuid);

        /// <summary>
        /// Creates the whole folder chain first, so nested paths such as "DPB10\PHOTO" need no
        /// setup.
        /// </summary>
        private static string WriteFile(string storage, string folder, string name, byte[] bytes)
        {
            Directory.CreateDirectory(Path.Combine(storage, folder));
            string path = Path.Combine(storage, folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // As BackupDialog.BackupStart and USBCamera.Backup start a backup: clear the camera's old
        // entries, then ThreadBackupInit on "<diskletter>:" with the folder named by uuid.
        private static ThreadProcessData Init(DPBCamera camera)
        {
            // Clearing the uuid's waiting entry and device info keeps a previous run's state out
            // of this one; the second run in the first test depends on it.
            global_var.SafeRemoveDeviceWaitingItem(camera.uuid);
            Backup_Thread.RemoveDeviceInfo(camera.uuid);
            // The drive is passed in "<letter>:" form, as a drive root.
            ThreadProcessData data = new ThreadProcessData(camera.diskletter + ":", camera.uuid);
            data.SetFolderName(camera.uuid);
            // Init fills data.FileCollection through the ref argument; under Mono the sizes below
            // are read from that list.
            BackupProcStatus status = Backup_Thread.ThreadBackupInit(camera.model, ref data);
            if (IsMono)
            {
                // The total size comes from the COM Scripting.FileSystemObject, which Mono cannot
                // create: Init lists the files, reports the error and returns Err. The two steps it
                // takes after that call are taken here.
                Assert.Equal(BackupProcStatus.BackUpProc_Err, status);
                // Adds up the byte length of every listed file across all file types.
                Backup_Thread.macAddressToDeviceInfo[camera.uuid].TotalCapacity =
                    data.FileCollection.Values.SelectMany(f => f).Sum(f => new FileInfo(f).Length);
                global_var.deviceWaitingList.Add(camera.uuid);
            }
            else
            {
                // Everywhere else Init must succeed and leave the camera waiting to be copied.
                Assert.Equal(BackupProcStatus.BackUpProc_Wait, status);
            }
            return data;
        }

        /// <summary>
        /// Returns every DATA row of the camera as a map from column name to text;
        /// reader[i].ToString() turns a DBNull into an empty string.
        /// </summary>
        private static List<Dictionary<string, string>> Rows(string uuid)
        {
            DatabaseStructure DB = new DatabaseStructure(global_var.DB_Name);
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            using (SQLiteConnection conn = DB.OpenConn(global_var.DB_Name))
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM DATA WHERE Camera = @uuid", conn))
            {
                cmd.Parameters.AddWithValue("@uuid", uuid);
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader[i].ToString()));
            }
            return rows;
        }

        /// <summary>
        /// Uppercase hex with the dashes removed, the form the catalogue's SHA2 column is compared
        /// against.
        /// </summary>
        private static string Sha256(string path) =>
            BitConverter.ToString(SHA256.Create().ComputeHash(File.ReadAllBytes(path))).Replace("-", string.Empty);

        [Fact]
        public void Backup_CopiesEachTypeWithOneCatalogueRow_AndASecondRunCopiesNothing()
        {
            // Makes sure the schema exists; CatalogueTests shows that calling it again does no
            // harm.
            DatabaseSchema.CreateTables();
            // A new backup root per test, so no copy from an earlier run is already there.
            global_var.BackupPath = Path.Combine(Path.GetTempPath(), "dps-backup-" + Guid.NewGuid().ToString("N"));
            string uuid = "BK" + Guid.NewGuid().ToString("N");
            string storage = AddCamera(NewCamerasDir(), "cam1", "model=DPB10", "uuid=" + uuid);
            // V1 carries a GPS point, a category and a user; V2 carries only the user and E1 only
            // the category.
            byte[] udta1 = Field("VGPS", Gps(25.5f, 121.25f)), udta2 = Field("CATE", Text("Traffic")), udta3 = Field("USER", Text("Officer 7"));
            // Each source path maps to the type folder its copy must land in. E1 comes from the
            // DPB10_EMR tree and is expected under EVENT, not VIDEO.
            Dictionary<string, string> sources = new Dictionary<string, string>
            {
                { WriteMp4(Directory.CreateDirectory(Path.Combine(storage, "DPB10", "VIDEO")).FullName, "V1.MP4", udta1, udta2, udta3), "VIDEO" },
                { WriteMp4(Path.Combine(storage, "DPB10", "VIDEO"), "V2.MOV", udta3), "VIDEO" },
                { WriteMp4(Directory.CreateDirectory(Path.Combine(storage, "DPB10_EMR", "VIDEO")).FullName, "E1.MP4", udta2), "EVENT" },
                { WriteFile(storage, Path.Combine("DPB10", "PHOTO"), "P1.jpg", new byte[] { 0xFF, 0xD8, 1, 2, 3 }), "PHOTO" },
                { WriteFile(storage, Path.Combine("DPB10", "AUDIO"), "A1.wav", new byte[] { 82, 73, 70, 70, 4, 5 }), "AUDIO" },
                { WriteFile(storage, Path.Combine("DPB10", "TIMELAPSE"), "T1.avi", new byte[] { 82, 73, 70, 70, 6, 7 }), "TIMELAPSE" },
            };

            // The Status tab's start-up steps run first; ThreadBackup then copies everything Init
            // listed.
            ThreadProcessData data = Init(Camera(uuid));
            Assert.Equal(BackupThreadPoolStatus.BackupThreadCmplete, Backup_Thread.ThreadBackup(data));

            BackUp_DeviceInfo info = Backup_Thread.macAddressToDeviceInfo[uuid];
            Assert.Equal(BackupProcStatus.BackUpProc_Cmplt, info.Status);
            // All six source files are counted, and progress ends at exactly 100.
            Assert.Equal(6, info.CompleteFileNum);
            Assert.Equal(100, info.Progress);
            List<Dictionary<string, string>> rows = Rows(uuid);
            Assert.Equal(6, rows.Count);
            foreach (KeyValuePair<string, string> source in sources)
            {
                string copy = Path.Combine(global_var.BackupPath, uuid, source.Value, Path.GetFileName(source.Key));
                Assert.Equal(File.ReadAllBytes(source.Key), File.ReadAllBytes(copy));
                // URL holds the full path of the copy, and exactly one row must match it.
                Dictionary<string, string> row = rows.Single(r => r["URL"] == copy);
                Assert.Equal(Path.GetFileNameWithoutExtension(source.Key), row["FileName"]);
                Assert.Equal(Sha256(source.Key), row["SHA2"]);
                // Gives every copy a fixed write time, so the second run can show that no copy was
                // rewritten.
                File.SetLastWriteTimeUtc(copy, new DateTime(2020, 1, 1));
            }
            Dictionary<string, string> v1 = rows.Single(r => r["FileName"] == "V1");
            // The coordinates are compared through float.ToString, in the current culture, so the
            // catalogue text has to be in the same format.
            Assert.Equal(new[] { "Officer 7", "Traffic", 25.5f.ToString(), 121.25f.ToString() },
                new[] { v1["AgentID"], v1["Category"], v1["GPSLatitude"], v1["GPSLongitude"] });
            // The event clip's category is also read from its metadata.
            Assert.Equal("Traffic", rows.Single(r => r["FileName"] == "E1")["Category"]);

            // The second run on the same camera goes through the same clearing and Init steps.
            data = Init(Camera(uuid));
            Assert.Equal(BackupThreadPoolStatus.BackupThreadCmplete, Backup_Thread.ThreadBackup(data));
            // Still six rows: copying again adds no duplicate catalogue rows.
            Assert.Equal(6, Rows(uuid).Count);
            // Unchanged write times mean that files already backed up were skipped rather than
            // copied again.
            Assert.All(sources, s => Assert.Equal(new DateTime(2020, 1, 1),
                File.GetLastWriteTimeUtc(Path.Combine(global_var.BackupPath, uuid, s.Value, Path.GetFileName(s.Key)))));
        }

        // The copy is held after its first file (the catalogue lock), the user stops, the copy goes
        // on. With one file the stop falls on the last file, which no later file check sees.
        [Theory]
        [InlineData(3)]
        [InlineData(1)]
        public void StopDuringBackup_EndsInStopWithTheCopiedFilesCatalogued(int files)
        {
            // Same setup as above, but this DB5070's files are placed under a DPB70 folder, and
            // every file is 1000 zero bytes.
            DatabaseSchema.CreateTables();
            global_var.BackupPath = Path.Combine(Path.GetTempPath(), "dps-backup-" + Guid.NewGuid().ToString("N"));
            string uuid = "ST" + Guid.NewGuid().ToString("N");
            string storage = AddCamera(NewCamerasDir(), "cam1", "model=DB5070", "uuid=" + uuid);
            for (int i = 0; i < files; i++)
                WriteFile(storage, Path.Combine("DPB70", "VIDEO"), "V" + i + ".MP4", new byte[1000]);
            ThreadProcessData data = Init(Camera(uuid));
            // The thread updates this same object, so the spin below can watch its
            // CompleteFileNum.
            BackUp_DeviceInfo info = Backup_Thread.macAddressToDeviceInfo[uuid];

            Task<BackupThreadPoolStatus> backup;
            // The lock is taken before the task starts, so the backup thread is held from its
            // first catalogue write.
            Monitor.Enter(Backup_Thread.lockerForSqliteCmd);
            try
            {
                backup = Task.Run(() => Backup_Thread.ThreadBackup(data));
                // Waits up to 10 seconds; a false result means the thread never got past its first
                // file.
                Assert.True(SpinWait.SpinUntil(() => info.CompleteFileNum == 1, 10000));
                // Stop2Backup accepts the request and reports WaitStop: the stop is only requested
                // while the thread is held.
                Assert.True(Backup_Thread.Stop2Backup(uuid, out BackupProcStatus stopping));
                Assert.Equal(BackupProcStatus.BackUpProc_WaitStop, stopping);
            }
            finally
            {
                // Released in finally, so a failed assert cannot leave the backup thread blocked
                // for good.
                Monitor.Exit(Backup_Thread.lockerForSqliteCmd);
            }

            // Result blocks until the thread ends; with both 3 files and 1 file it has to end in
            // Stop.
            Assert.Equal(BackupThreadPoolStatus.BackupThreadStop, backup.Result);
            Assert.Equal(BackupProcStatus.BackUpProc_Stop, info.Status);
            // Only the first file was copied and only it was catalogued, whatever the file count.
            Assert.Single(Directory.GetFiles(Path.Combine(global_var.BackupPath, uuid, "VIDEO")));
            Assert.Single(Rows(uuid));
        }

        // Free space of the simulated storage, whole MB, as the card reads it.
        private static double FreeMB(string storage) => new System.IO.DriveInfo(storage).AvailableFreeSpace >> 20;

        /// <summary>
        /// All four cameras share the temp drive, so one free-space reading gives every expected
        /// value.
        /// </summary>
        [Fact]
        public void RemainingRecordingTime_FollowsEachModelsRule()
        {
            string root = NewCamerasDir();
            // Whole MB of free space on the drive that holds the cameras folder.
            double freeMB = FreeMB(root);
            // With 50,000 MB free: reserved 25,000 and clip 50, so A expects (50000-25000)/50*180
            // = 90,000 s, B expects (50000-600)/50*180 = 177,840 s and C expects
            // (50000-600)/282*180, about 31,532 s. clip is at least 1, so nothing divides by zero.
            int reserved = (int)(freeMB / 2), clip = (int)Math.Max(freeMB / 1000, 1);
            // A and B get the same reported values, so any difference between them comes from the
            // model rule alone.
            string[] reported = { "RECORDINGMODE=0", "RESOLUTION=0", "reservedSpace=" + reserved, "videoSize=" + clip };
            AddCamera(root, "a", new[] { "model=DB5033", "uuid=A" }.Concat(reported).ToArray());
            AddCamera(root, "b", new[] { "model=DB5031", "uuid=B" }.Concat(reported).ToArray());
            // C and D differ only in RESOLUTION, so D's zero comes from the resolution alone.
            AddCamera(root, "c", "model=DPB10", "uuid=C", "RESOLUTION=0");
            AddCamera(root, "d", "model=DPB10", "uuid=D", "RESOLUTION=2");

            // DB5033 always takes off the reserve it reports; DB5031 only with pre-recording on,
            // else 600 MB; the DPB10 has no reported values: its table says 282 MB per 3 minutes
            // at FHD and gives nothing for other resolutions.
            double[] expected =
            {
                (freeMB - reserved) / clip * 180,
                (freeMB - 600) / clip * 180,
                (freeMB - 600) / 282 * 180,
                0
            };
            // The order of uuids matches the order of expected.
            string[] uuids = { "A", "B", "C", "D" };
            for (int i = 0; i < uuids.Length; i++)
            {
                // The call returns true for every camera, including D with zero seconds.
                Assert.True(CheckRemainingRecordingTime.GetRecordingTimeInSecs(Camera(uuids[i]), out double freeGB, out uint seconds));
                // Allows 1% each way, plus one second for truncation to uint, because free space
                // can change between readings.
                Assert.InRange(seconds, expected[i] * 0.99, expected[i] * 1.01 + 1);
                // freeGB is converted back to MB and allowed 64 MB each way.
                Assert.InRange(freeGB * 1024, freeMB - 64, freeMB + 64);
            }
        }

        /// <summary>
        /// A camera whose ini carries a password line is locked.
        /// </summary>
        [Fact]
        public void RemainingRecordingTime_LockedDiskGivesNothing()
        {
            string root = NewCamerasDir();
            AddCamera(root, "a", "model=DPB10", "uuid=A", "RESOLUTION=0", "password=secret12");

            // A locked disk returns false and reports zero seconds.
            Assert.False(CheckRemainingRecordingTime.GetRecordingTimeInSecs(Camera("A"), out double freeGB, out uint seconds));
            Assert.Equal(0u, seconds);
        }

        // The program keeps camera objects across rescans: a write through an older object keeps
        // a newer one's, and the card's object reads what another object wrote.
        [Fact]
        public void CameraObjects_OfOneCameraShareItsState()
        {
            // Each Camera call runs a new GetCameras, so card and rescanned are separate objects
            // for one uuid.
            AddCamera(NewCamerasDir(), "a", "model=DPB10", "uuid=A", "RESOLUTION=0", "userlabel=Officer 1");
            DPBCamera card = Camera("A");
            DPBCamera rescanned = Camera("A");

            // Written through the rescanned object and read back through a third, new object.
            rescanned.userlabel = "Officer 9";
            rescanned.passwordErrorCnt = 3;
            // A resolution set through the card object reaches rescanned, whose remaining time
            // then drops to zero.
            card.SetResolution(RESOLUTION.SD);

            Assert.Equal("Officer 9", Camera("A").userlabel);
            Assert.Equal(3, Camera("A").passwordErrorCnt);
            Assert.True(CheckRemainingRecordingTime.GetRecordingTimeInSecs(rescanned, out double freeGB, out uint seconds));
            Assert.Equal(0u, seconds);
        }

        /// <summary>
        /// Signed "hh:mm:ss" offset text maps to the camera's zone; 13:45 has no zone of its own
        /// and is expected to give UTC_PLUS_14_00.
        /// </summary>
        [Theory]
        [InlineData("08:00:00", TIME_ZONE.UTC_PLUS_08_00)]
        [InlineData("-03:30:00", TIME_ZONE.UTC_MINUS_03_30)]
        [InlineData("00:00:00", TIME_ZONE.UTC_00_00)]
        [InlineData("05:45:00", TIME_ZONE.UTC_PLUS_05_45)]
        [InlineData("-12:00:00", TIME_ZONE.UTC_MINUS_12_00)]
        [InlineData("13:45:00", TIME_ZONE.UTC_PLUS_14_00)]
        public void TimeZone_OffsetTextGivesTheCamerasZone(string offset, TIME_ZONE zone)
        {
            Assert.Equal(zone, TimeZoneHelper.ParseIntoTIME_ZONE(offset));
        }
    }
}
