using System;
using System.IO;

namespace DPSecureApp
{
    /// <summary>
    /// GPS assist data for the cameras' quick position fix: u-blox AssistNow files for the DPB60
    /// family and EPO files for the DPB70 family. The program holds them in a folder beside the exe
    /// (GPSAssist\UBloxAssistNow, GPSAssist\EPOData) and copies them to the root of the camera's
    /// storage, where a format removes them (USBCamera copies them again after one).
    /// </summary>
    public static class GPSAssistNow
    {
        public enum GPSDataType
        {
            UBloxAssistNow,
            EPOData,
        }

        private static readonly string AssistFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GPSAssist");

        /// <summary>
        /// Copies every file of the type's folder to diskletter + ":", replacing older copies. A
        /// missing folder copies nothing.
        /// </summary>
        public static void copyAssistFilesToDPB(string diskletter, GPSDataType type)
        {
            string sourceFolder = Path.Combine(AssistFolder, type.ToString());
            if (!Directory.Exists(sourceFolder))
                return;
            string storage = diskletter + ":" + Path.DirectorySeparatorChar;
            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                File.Copy(file, Path.Combine(storage, Path.GetFileName(file)), true);
            }
        }
    }
}
