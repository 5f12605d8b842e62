// Stand-in for the DriveProBody camera library (not in the repo, cannot be had: it talks to the
// camera over USB). No USB, no protocol: it simulates cameras from folders so the program runs.
//
// Setting: the environment variable DPB_CAMERAS_DIR names a folder. Each subfolder is one camera:
//
//   <DPB_CAMERAS_DIR>/
//     cam1/
//       camera.ini      key=value lines (see DPBCamera.cs): model, uuid, version, userlabel,
//                       password, battery, flags, webcam names and the Settings values by name
//       disk:/          the camera's storage, e.g. disk:/DPB60/VIDEO/*.MP4 (the backup reads
//                       <storage>/<product root>/{VIDEO,PHOTO,AUDIO,TIMELAPSE} and <root>_EMR/VIDEO)
//
// diskletter is the storage path without its trailing ':' ("<camera folder>/disk"), so
// diskletter + ":" is the storage folder, as the program expects. A folder name may end in ':' on
// Linux; on Windows it may not, so there camera.ini names a real drive instead (diskletter=X after
// e.g. `subst X: C:\cams\cam1\disk`), and the storage is X:\.
// Reads and writes (Set*, userlabel, passwords, FormatDisk, ResetToFactory, UpgradeFirmwareZip) go to
// camera.ini each time, so every object of a camera, old or new, sees them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DriveProBody
{
    public static partial class DPBClass
    {
        public enum BATTERYLEVEL { LV0, LV1, LV2, LV3, LV4, INVALID, BATTERYLEVEL_UNKNOWN }

        // LED state the program shows on the camera during backup.
        public enum BackupStatus { Plugged, DoingBackup, Finish, Idle }

        // The program spells the same two states three ways; they share the values 0 and 1.
        public enum IsEnableStatement { DISABLE = 0, ENABLE = 1, Off = 0, On = 1, Enable = 1 }

        // The settings enums are combo indices the program casts from ushort/int; the names are
        // those the code uses (FHD, HD, SD, MIRROR) or plain labels in combo order.
        public enum RESOLUTION { FHD, HD, SD, RES3, RES4, RES5 }
        public enum RECORDINGMODE { BUFFERED, MIRROR }
        public enum BUFFERLENGTH { SEC30, SEC60, SEC90, SEC120 }
        public enum VIDEOLENGTH { MIN3, MIN5, MIN10, MIN20 }
        public enum FILEFORMAT { MP4, MOV }
        public enum VOICE_SAMPLERATE { SR22050, SR24000, SR32000, SR44100, SR48000 }
        public enum IRSWITCH { OFF, ON, AUTO }
        public enum LIGHTFREQ { HZ50, HZ60 }
        public enum DATEFORMAT { YMD, MDY, DMY }
        public enum TIMEFORMAT { H24, H12 }

        // UTC offsets in ascending order; the name spells the offset (UTC_PLUS_05_30 = +05:30).
        public enum TIME_ZONE
        {
            UTC_MINUS_12_00, UTC_MINUS_11_00, UTC_MINUS_10_00, UTC_MINUS_09_30, UTC_MINUS_09_00,
            UTC_MINUS_08_00, UTC_MINUS_07_00, UTC_MINUS_06_00, UTC_MINUS_05_00, UTC_MINUS_04_00,
            UTC_MINUS_03_30, UTC_MINUS_03_00, UTC_MINUS_02_00, UTC_MINUS_01_00, UTC_00_00,
            UTC_PLUS_01_00, UTC_PLUS_02_00, UTC_PLUS_03_00, UTC_PLUS_03_30, UTC_PLUS_04_00,
            UTC_PLUS_04_30, UTC_PLUS_05_00, UTC_PLUS_05_30, UTC_PLUS_05_45, UTC_PLUS_06_00,
            UTC_PLUS_06_30, UTC_PLUS_07_00, UTC_PLUS_08_00, UTC_PLUS_08_45, UTC_PLUS_09_00,
            UTC_PLUS_09_30, UTC_PLUS_10_00, UTC_PLUS_10_30, UTC_PLUS_11_00, UTC_PLUS_12_00,
            UTC_PLUS_12_45, UTC_PLUS_13_00, UTC_PLUS_14_00
        }

        public const string CamerasDirVariable = "DPB_CAMERAS_DIR";

        // Cameras unlocked with SetDiskVisible keep their disk shown until they are unplugged
        // (their folder disappears), as a real camera does.
        internal static readonly HashSet<string> unlockedUuids = new HashSet<string>();

        /// <summary>One camera per subfolder of DPB_CAMERAS_DIR that holds a camera.ini.</summary>
        public static IEnumerable<DPBCamera> GetCameras()
        {
            List<DPBCamera> cameras = new List<DPBCamera>();
            string root = Environment.GetEnvironmentVariable(CamerasDirVariable);
            if (!string.IsNullOrEmpty(root) && Directory.Exists(root))
            {
                foreach (string folder in Directory.GetDirectories(root).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (File.Exists(Path.Combine(folder, DPBCamera.IniFileName)))
                        cameras.Add(new DPBCamera(folder));
                }
            }
            lock (unlockedUuids)
            {
                unlockedUuids.RemoveWhere(uuid => !cameras.Any(c => c.uuid == uuid));
            }
            return cameras;
        }

        // Device commands by the models whose firmware has them (the version is not consulted).
        private static readonly Dictionary<string, string[]> deviceCmds = new Dictionary<string, string[]>
        {
            { "DPB_UTF8_USERLABEL", new[] { "DB5060", "DB5070", "DB5071" } },
            { "DPB_UNICODE_USERLABEL", new[] { "DB5033", "DB5034", "DB5051", "DB5052" } },
        };

        /// <summary>True (and value 1) when the model has the command.</summary>
        public static bool TryGetDeviceCmd(string model, string version, string cmd, ref int value)
        {
            if (cmd != null && deviceCmds.TryGetValue(cmd, out string[] models) && models.Contains(model))
            {
                value = 1;
                return true;
            }
            return false;
        }
    }
}
