using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Sentry;

namespace DPSecureApp
{
    /// <summary>
    /// The firmware catalogue (latest version per model), the release notes and the firmware zips.
    /// They come from the download location named by the environment variable
    /// DPB_FIRMWARE_LOCATION, a folder or a server on this machine (e.g. http://localhost:8080/fw),
    /// holding firmware.json, releasenote.json and one &lt;model&gt;.zip per model. Each is copied
    /// to AppPath\download\ and read from there, so the last copy serves while the location cannot
    /// be reached.
    /// </summary>
    public static class FirmwareManager
    {
        public class VersionInfo
        {
            public string version;
        }

        public class FirmwareReleaseNoteInfo
        {
            public string version;
            public string date;
            /// <summary>
            /// Note lines per language, e.g. "en-US".
            /// </summary>
            public Dictionary<string, List<string>> note;
        }

        public class ReleaseNoteIniContent
        {
            /// <summary>
            /// Release notes per model, newest first.
            /// </summary>
            public Dictionary<string, List<FirmwareReleaseNoteInfo>> DriveProBody = new Dictionary<string, List<FirmwareReleaseNoteInfo>>();
        }

        public const string DownloadLocationVariable = "DPB_FIRMWARE_LOCATION";
        public const string CatalogueFileName = "firmware.json";
        public const string ReleaseNoteFileName = "releasenote.json";
        /// <summary>
        /// Entry of a firmware zip whose first line is the firmware's version.
        /// </summary>
        public const string VersionFileName = "version.txt";

        public static string AppPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DPSecureApp");
        public static Dictionary<string, VersionInfo> ModelFWDataDic = new Dictionary<string, VersionInfo>();
        public static ReleaseNoteIniContent releaseNoteIniContent = new ReleaseNoteIniContent();
        public static string curInstanceID = "";

        private static string DownloadPath
        {
            get { return Path.Combine(AppPath, "download"); }
        }

        /// <summary>
        /// Runs on every camera scan: fetches and reads the catalogue and the release notes, then
        /// fetches the zip of each listed camera's model when the local zip is missing, broken or
        /// not the catalogue's version. What cannot be fetched or read keeps its last value.
        /// </summary>
        public static void GetAWSIniData(List<USBCamera.DPBInfo> camerasList)
        {
            try
            {
                Directory.CreateDirectory(DownloadPath);
                Download(CatalogueFileName);
                Download(ReleaseNoteFileName);
                string cataloguePath = Path.Combine(DownloadPath, CatalogueFileName);
                if (File.Exists(cataloguePath))
                    ModelFWDataDic = JsonConvert.DeserializeObject<Dictionary<string, VersionInfo>>(File.ReadAllText(cataloguePath));
                string releaseNotePath = Path.Combine(DownloadPath, ReleaseNoteFileName);
                if (File.Exists(releaseNotePath))
                    releaseNoteIniContent = JsonConvert.DeserializeObject<ReleaseNoteIniContent>(File.ReadAllText(releaseNotePath));

                foreach (USBCamera.DPBInfo dpbInfo in camerasList.ToList())
                {
                    string zipName = "";
                    if (TryGetDeviceFWZipFileName(dpbInfo.camera.model, ref zipName) && !IsCompressFileGood(dpbInfo))
                        Download(zipName);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Copies one file from the download location to AppPath\download\. It is read whole
        /// before it is written, so a failed fetch leaves the last copy as it was.
        /// </summary>
        private static bool Download(string fileName)
        {
            string location = Environment.GetEnvironmentVariable(DownloadLocationVariable);
            if (string.IsNullOrEmpty(location))
                return false;
            try
            {
                byte[] content;
                if (Directory.Exists(location))
                    content = File.ReadAllBytes(Path.Combine(location, fileName));
                else
                    using (WebClient client = new WebClient())
                        content = client.DownloadData(location.TrimEnd('/') + "/" + fileName);
                File.WriteAllBytes(Path.Combine(DownloadPath, fileName), content);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The firmware zip of a model in the catalogue is "&lt;model&gt;.zip"; false for a model
        /// the catalogue does not list.
        /// </summary>
        public static bool TryGetDeviceFWZipFileName(string model, ref string zipName)
        {
            if (model == null || !ModelFWDataDic.ContainsKey(model))
                return false;
            zipName = model + ".zip";
            return true;
        }

        /// <summary>
        /// True when the camera model's zip in AppPath\download\ is whole (every entry unpacks)
        /// and holds the firmware the catalogue names (version.txt's first line is its version).
        /// </summary>
        public static bool IsCompressFileGood(USBCamera.DPBInfo dpbInfo)
        {
            string zipName = "";
            if (!TryGetDeviceFWZipFileName(dpbInfo.camera.model, ref zipName))
                return false;
            string zipPath = Path.Combine(DownloadPath, zipName);
            if (!File.Exists(zipPath))
                return false;
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(zipPath))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        using (Stream stream = entry.Open())
                            stream.CopyTo(Stream.Null);
                    }
                    ZipArchiveEntry versionEntry = zip.GetEntry(VersionFileName);
                    if (versionEntry == null)
                        return false;
                    using (StreamReader reader = new StreamReader(versionEntry.Open()))
                        return (reader.ReadLine() ?? "").Trim() == ModelFWDataDic[dpbInfo.camera.model].version;
                }
            }
            catch (Exception)
            {
                // A truncated or damaged zip cannot be opened or unpacked.
                return false;
            }
        }

        /// <summary>
        /// True when newVersion is newer than oldVersion. The parts between the dots are compared
        /// as numbers (the leading digits of each part; a missing part counts as 0), so "1.10" is
        /// newer than "1.9.1" and "1.2" equals "1.2.0".
        /// </summary>
        public static bool UpdateVersionCompare(string newVersion, string oldVersion)
        {
            string[] newParts = newVersion.Split('.');
            string[] oldParts = oldVersion.Split('.');
            for (int i = 0; i < Math.Max(newParts.Length, oldParts.Length); i++)
            {
                int newPart = VersionPart(newParts, i);
                int oldPart = VersionPart(oldParts, i);
                if (newPart != oldPart)
                    return newPart > oldPart;
            }
            return false;
        }

        private static int VersionPart(string[] parts, int index)
        {
            int value = 0;
            if (index < parts.Length)
                int.TryParse(new string(parts[index].TakeWhile(char.IsDigit).ToArray()), out value);
            return value;
        }
    }
}
