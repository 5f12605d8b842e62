using System;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// Settings of the File Manager's layout.
    /// </summary>
    public static class LayoutList
    {
        /// <summary>
        /// The Google Maps JavaScript API key, from the environment variable DPB_GOOGLE_MAPS_KEY;
        /// none ships, and without one the map page gets an empty key.
        /// </summary>
        public static string GetGoogleKey()
        {
            return Environment.GetEnvironmentVariable("DPB_GOOGLE_MAPS_KEY") ?? string.Empty;
        }
    }
}
