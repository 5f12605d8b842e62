/*
 * A plain data record of one video file's metadata and location. Every property is a string except
 * SupportGPS, so dates, coordinates and the hash arrive as text, and any parsing is left to the
 * code that reads them.
 */
using Microsoft.Win32.TaskScheduler;
using Sentry;
using Sentry.Protocol;
using System;

namespace DPSecureApp
{
    public class VideoInfoTable
    {
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public string Type { get; set; }
        public string Camera { get; set; }
        public string AgentID { get; set; }
        public string GPSLatitude { get; set; }
        public string GPSLongitude { get; set; }
        public string UploadDate { get; set; }
        public string URL { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string Retention { get; set; }
        public string SHA2 { get; set; }
        public string CreateDate { get; set; }
        public bool SupportGPS { get; set; }
    }
}
