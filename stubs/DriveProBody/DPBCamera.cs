// Stand-in for the DriveProBody camera library (see DPBClass.cs): one simulated camera, read
// from <camera folder>/camera.ini and written back to it. Like a camera answering each command,
// every read and write goes to the file, so all objects of one camera agree and an edit of the
// file shows at once (model, uuid, diskletter and the flags and webcam names that never change are
// read when the object is made). Keys (case-insensitive, '#' starts a comment line, a missing key
// takes the default in brackets):
//   model, uuid [folder name], version, userlabel, password [empty = no password],
//   passwordRemovable [1; 0 = the camera has no password feature],
//   passwordErrorCnt [0] (wrong passwords in a row; the program locks out at its maximum),
//   battery [-1 = no reading; else percent 0..100, level LV0..LV4 in steps of 20],
//   isOldDPB10, isSupportWebcamMode, isWebcamMode, isSdCardStatusError [0; 1 = true],
//   teamSyncGroup [0], reservedSpace [-1] (MB kept back by the camera),
//   videoSize [none] (MB per 3-minute clip, one value per RESOLUTION index: "282,167"),
//   timeOffset [0] (seconds the camera clock runs ahead of the PC; written by SetDateTime),
//   diskletter [<camera folder>/disk] (on Windows a drive letter, e.g. X after subst),
//   CameraName, MicName, MicDeviceID, MonikerString, WaveInDeviceIndex [-1] (webcam devices),
//   and every Settings name (RESOLUTION=0, EIS=1, ...) [-1 = the model lacks it].
// Example:
//   model=DB5070
//   uuid=DB5070A1B2C3
//   version=1.2.3
//   userlabel=Officer 12
//   password=
//   battery=76
//   reservedSpace=600
//   videoSize=282,167
//   RESOLUTION=1
//   TIME_ZONE=22
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace DriveProBody
{
    public static partial class DPBClass
    {
        public class WebcamDevice
        {
            public string CameraName { get; internal set; }
            public string MicName { get; internal set; }
            public string MicDeviceID { get; internal set; }
            public string MonikerString { get; internal set; }
            public int WaveInDeviceIndex { get; internal set; }
        }

        public class DPBCamera
        {
            internal const string IniFileName = "camera.ini";

            // One lock for every camera object: a read-modify-write of camera.ini is not interleaved.
            private static readonly object iniLock = new object();
            private readonly string iniPath;

            internal DPBCamera(string folder)
            {
                iniPath = Path.Combine(folder, IniFileName);

                model = Read("model", "");
                uuid = Read("uuid", Path.GetFileName(folder));
                diskletter = Read("diskletter", Path.Combine(folder, "disk"));
                productname = Constants.dicProductName.TryGetValue(model, out string name) ? name : "";
                isOldDPB10 = ReadBool("isOldDPB10");
                isSupportWebcamMode = ReadBool("isSupportWebcamMode");
                webcamDeviceObject = new WebcamDevice
                {
                    CameraName = Read("CameraName", ""),
                    MicName = Read("MicName", ""),
                    MicDeviceID = Read("MicDeviceID", ""),
                    MonikerString = Read("MonikerString", ""),
                    WaveInDeviceIndex = ReadInt("WaveInDeviceIndex", -1)
                };
                settings = new Settings(setting => ReadInt(setting, -1));
            }

            public string uuid { get; }
            public string model { get; }
            public string productname { get; }
            public string version => Read("version", "");
            public string diskletter { get; }
            public bool isOldDPB10 { get; }
            public bool isSupportWebcamMode { get; }
            public bool isWebcamMode => ReadBool("isWebcamMode");
            public bool isSdCardStatusError => ReadBool("isSdCardStatusError");
            public int teamSyncGroup => ReadInt("teamSyncGroup", 0);
            public int reservedSpace => ReadInt("reservedSpace", -1);

            /// <summary>The clip size of the current resolution from camera.ini (-1 when not given).</summary>
            public int videoSize
            {
                get
                {
                    string[] sizes = Read("videoSize", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    int resolution = settings.RESOLUTION;
                    if (resolution >= 0 && resolution < sizes.Length && int.TryParse(sizes[resolution].Trim(), out int size))
                        return size;
                    return -1;
                }
            }
            public int passwordErrorCnt
            {
                get { return ReadInt("passwordErrorCnt", 0); }
                set { Write("passwordErrorCnt", value.ToString(CultureInfo.InvariantCulture)); }
            }
            public BackupStatus backupStatus { get; private set; } = BackupStatus.Plugged;
            public Settings settings { get; }
            public WebcamDevice webcamDeviceObject { get; }

            public string userlabel
            {
                get { return Read("userlabel", ""); }
                set { Write("userlabel", value ?? ""); }
            }

            public bool islock => password != "";

            private string password => Read("password", "");

            /// <summary>The camera has the password feature (key passwordRemovable, 1 unless set to 0).</summary>
            public bool passwordRemovable => ReadInt("passwordRemovable", 1) == 1;

            /// <summary>The storage is shown: it exists, the camera is not a webcam, and it has no password or was unlocked.</summary>
            public bool diskStatus
            {
                get
                {
                    if (isWebcamMode || !Directory.Exists(StoragePath))
                        return false;
                    lock (unlockedUuids)
                    {
                        return !islock || unlockedUuids.Contains(uuid);
                    }
                }
            }

            private string StoragePath => diskletter + ":" + Path.DirectorySeparatorChar;

            public bool GetBatteryStatus(ref BATTERYLEVEL level, ref int capacity)
            {
                int battery = ReadInt("battery", -1);
                if (isWebcamMode || battery < 0)
                    return false;
                capacity = battery;
                level = (BATTERYLEVEL)Math.Min(battery / 20, 4);
                return true;
            }

            /// <summary>The real camera beeps and blinks; the simulation only logs it.</summary>
            public void FindDevice()
            {
                Console.WriteLine("DPB " + uuid + ": find device");
            }

            public bool SetWebcamMode()
            {
                if (!isSupportWebcamMode)
                    return false;
                Write("isWebcamMode", "1");
                return true;
            }

            public bool SetBackupStatus(BackupStatus status)
            {
                backupStatus = status;
                return true;
            }

            public bool SetDateTime(DateTime dateTime, TIME_ZONE timeZone)
            {
                long timeOffset = (long)Math.Round((dateTime - DateTime.Now).TotalSeconds);
                Write("timeOffset", timeOffset.ToString(CultureInfo.InvariantCulture));
                SetSetting("TIME_ZONE", (int)timeZone);
                return true;
            }

            public string getDateTime()
            {
                return DateTime.Now.AddSeconds(ReadInt("timeOffset", 0)).ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }

            // Passwords

            public bool ConfirmPassword(string pwd)
            {
                return pwd == password;
            }

            public bool ChangePassword(string oldPwd, string newPwd)
            {
                if (oldPwd != password || string.IsNullOrEmpty(newPwd))
                    return false;
                SetPassword(newPwd);
                return true;
            }

            public bool TurnPasswordOn(string pwd)
            {
                if (string.IsNullOrEmpty(pwd))
                    return false;
                SetPassword(pwd);
                // The disk stays shown until the camera is unplugged.
                lock (unlockedUuids)
                {
                    unlockedUuids.Add(uuid);
                }
                return true;
            }

            public bool TurnPasswordOff(string pwd)
            {
                if (!islock || pwd != password)
                    return false;
                SetPassword("");
                return true;
            }

            public bool SetDiskVisible(string pwd, bool writable)
            {
                if (pwd != password)
                    return false;
                lock (unlockedUuids)
                {
                    unlockedUuids.Add(uuid);
                }
                return true;
            }

            private void SetPassword(string pwd)
            {
                Write("password", pwd);
            }

            // Storage and firmware

            public bool FormatDisk(string pwd, bool completeFormat)
            {
                if (islock && pwd != password)
                    return false;
                if (!EraseStorage())
                    return false;
                Write("isSdCardStatusError", "0");
                return true;
            }

            /// <summary>Empties the storage, removes the password and sets the label to empty and every setting the model has to 0.</summary>
            public bool ResetToFactory(bool completeFormat)
            {
                if (!EraseStorage())
                    return false;
                Write("isSdCardStatusError", "0");
                SetPassword("");
                passwordErrorCnt = 0;
                userlabel = "";
                Write("teamSyncGroup", "0");
                foreach (string setting in Settings.Names)
                    SetSetting(setting, 0);
                return true;
            }

            /// <summary>The zip's entry "version.txt" (first line) becomes the camera's version.</summary>
            public bool UpgradeFirmwareZip(string zipPath, string pwd, string uid)
            {
                if (islock && pwd != password)
                    return false;
                if (!File.Exists(zipPath))
                    return false;
                // Unpacked to a temporary folder (ZipFile's string-only members need no further reference).
                string temp = Path.Combine(Path.GetTempPath(), "dpbfw-" + Guid.NewGuid().ToString("N"));
                string newVersion = "";
                try
                {
                    ZipFile.ExtractToDirectory(zipPath, temp);
                    string versionFile = Path.Combine(temp, "version.txt");
                    if (File.Exists(versionFile))
                        newVersion = (File.ReadLines(versionFile).FirstOrDefault() ?? "").Trim();
                }
                finally
                {
                    if (Directory.Exists(temp))
                        Directory.Delete(temp, true);
                }
                if (newVersion == "")
                    return false;
                Write("version", newVersion);
                return true;
            }

            private bool EraseStorage()
            {
                if (!Directory.Exists(StoragePath))
                    return false;
                foreach (string file in Directory.GetFiles(StoragePath))
                    File.Delete(file);
                foreach (string folder in Directory.GetDirectories(StoragePath))
                    Directory.Delete(folder, true);
                return true;
            }

            /// <summary>reservedSpace and videoSize are read from camera.ini at each call: nothing to fetch.</summary>
            public void UpdateReservedSpace_VideoSize()
            {
            }

            // Settings: a value is stored only when the model has the setting.

            public bool SetAutoMode(IsEnableStatement value) => SetSetting("AUTOMODE", (int)value);
            public bool SetBLETriggerHost(IsEnableStatement value) => SetSetting("BLE_TRIGGER_HOST", (int)value);
            public bool SetBlueToothStatus(IsEnableStatement value) => SetSetting("BLUETOOTH", (int)value);
            public bool SetBufferAudioStatus(IsEnableStatement value) => SetSetting("BUFFERAUDIO", (int)value);
            public bool SetBufferVideoLength(BUFFERLENGTH value) => SetSetting("BUFFERLENGTH", (int)value);
            public bool SetBuzzerStatus(IsEnableStatement value) => SetSetting("BUZZERSWITCH", (int)value);
            public bool SetDateFormat(DATEFORMAT value) => SetSetting("DATEFORMAT", (int)value);
            public bool SetEIS(IsEnableStatement value) => SetSetting("EIS", (int)value);
            public bool setFileFormat(FILEFORMAT value) => SetSetting("FILEFORMAT", (int)value);
            public bool SetGPSStatus(IsEnableStatement value) => SetSetting("GPS", (int)value);
            public bool SetGYROWake(IsEnableStatement value) => SetSetting("GYRO_WAKE", (int)value);
            public bool SetResetFunctionButton(IsEnableStatement value) => SetSetting("HWKEY_RESET", (int)value);
            public bool SetIRStatus(IRSWITCH value) => SetSetting("IRSWITCH", (int)value);
            public bool SetLEDStatus(IsEnableStatement value) => SetSetting("LED", (int)value);
            public bool SetLightFrequency(LIGHTFREQ value) => SetSetting("LIGHTFREQ", (int)value);
            public bool SetMicrophone(IsEnableStatement value) => SetSetting("MICROPHONE", (int)value);
            public bool SetPowerSaving(IsEnableStatement value) => SetSetting("POWERSAVING", (int)value);
            public bool SetDefaultRecordingMode(RECORDINGMODE value) => SetSetting("RECORDINGMODE", (int)value);
            public bool SetResolution(RESOLUTION value) => SetSetting("RESOLUTION", (int)value);
            public bool SetStealthMode(IsEnableStatement value) => SetSetting("STEALTH", (int)value);
            public bool SetTeamSync(IsEnableStatement value) => SetSetting("TEAMSYNC", (int)value);
            public bool SetTimeFormat(TIMEFORMAT value) => SetSetting("TIMEFORMAT", (int)value);
            public bool SetTimelapse(int value) => SetSetting("TIME_LAPSE", value);
            public bool SetTimeZone(TIME_ZONE value) => SetSetting("TIME_ZONE", (int)value);
            public bool SetVibratorStatus(IsEnableStatement value) => SetSetting("VIBRATOR", (int)value);
            public bool SetVideoLength(VIDEOLENGTH value) => SetSetting("VIDEOLENGTH", (int)value);
            public bool SetLoopRecord(IsEnableStatement value) => SetSetting("VIDEOLOOPRECORD", (int)value);
            public bool SetVideoStamp(IsEnableStatement value) => SetSetting("VIDEOSTAMP", (int)value);
            public bool SetVoiceRecording(IsEnableStatement value) => SetSetting("VOICE_RECORDING", (int)value);
            public bool SetVoiceRecordingSR(VOICE_SAMPLERATE value) => SetSetting("VOICE_SAMPLERATE", (int)value);
            public bool SetWaterMark(IsEnableStatement value) => SetSetting("WATERMARK", (int)value);

            public bool SetTeamSyncGroup(int group)
            {
                Write("teamSyncGroup", group.ToString(CultureInfo.InvariantCulture));
                return true;
            }

            private bool SetSetting(string name, int value)
            {
                if (ReadInt(name, -1) < 0 || value < 0)
                    return false;
                Write(name, value.ToString(CultureInfo.InvariantCulture));
                return true;
            }

            // camera.ini

            private static int FindLine(List<string> iniLines, string key)
            {
                return iniLines.FindIndex(line =>
                {
                    int eq = line.IndexOf('=');
                    return eq > 0 && !line.TrimStart().StartsWith("#")
                        && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase);
                });
            }

            // An unplugged camera (its folder gone) answers with the defaults.
            private List<string> Lines()
            {
                return File.Exists(iniPath) ? File.ReadAllLines(iniPath).ToList() : new List<string>();
            }

            private string Read(string key, string defaultValue)
            {
                lock (iniLock)
                {
                    List<string> iniLines = Lines();
                    int index = FindLine(iniLines, key);
                    return index < 0 ? defaultValue : iniLines[index].Substring(iniLines[index].IndexOf('=') + 1).Trim();
                }
            }

            private int ReadInt(string key, int defaultValue)
            {
                return int.TryParse(Read(key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
            }

            private bool ReadBool(string key)
            {
                string value = Read(key, "0");
                return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }

            private void Write(string key, string value)
            {
                lock (iniLock)
                {
                    List<string> iniLines = Lines();
                    int index = FindLine(iniLines, key);
                    if (index < 0)
                        iniLines.Add(key + "=" + value);
                    else
                        iniLines[index] = key + "=" + value;
                    File.WriteAllLines(iniPath, iniLines);
                }
            }
        }
    }
}
