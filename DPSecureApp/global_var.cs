/*
 * Holds the program-wide state as static fields that any page reads and writes directly, with no
 * change notification. The defaults here hold until Common_Function.ReadPreferences runs at
 * start-up and overwrites the user's options from the registry; any value never stored keeps its
 * default. The full-size viewer's Closing handler writes vlcPosition, vlcVolume and vlcState for
 * the File Manager to take back. The static constructor keeps NetWorkStatus current after its
 * first read. SafeRemoveDeviceWaitingItem removes entries from the waiting list under a private
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using Analytics;
using DPSecureApp.Pages.FileManage;
using LibVLCSharp.Shared;

namespace DPSecureApp
{
    /// <summary>
    /// State shared by every page: the catalogue's names, the user's options, the query filters of
    /// the File Manager, the refresh flags of the tool pages and the icon paths.
    /// </summary>
    public static class global_var
    {
        // Analytics
        public static GATracker Gtracker = new GATracker();
        public static GA4Tracker GA4tracker = new GA4Tracker();

        // Catalogue: one SQLite file for backup, Status, the File Manager and Smart Detection.
        public static string DB_Name = "data.db";
        public static string DATA_TABLE = "DATA";
        public static string BACKUP_TABLE = "BACKUP";
        public static string CATEGORY_TABLE = "CATEGORY";
        public static string OWNER_TABLE = "OWNER";

        // Backup
        public static string BackupPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DPSecureApp");
        /// <summary>
        /// This is only ever "0" or "1", because ReadPreferences maps any stored value other than
        /// "1" to "0".
        /// </summary>
        public static string backupFolderType = "0";
        public static bool AutoBackUp = false;
        public static bool BackupAndFormat = false;
        public static bool DataEncrypt = false;
        /// <summary>
        /// The initial and maximum counts are both 1, so at most one thread holds it at a time. A
        /// Release beyond that count throws SemaphoreFullException.
        /// </summary>
        public static Semaphore BackupSemaphore = new Semaphore(1, 1);
        public static List<string> deviceWaitingList = new List<string>();
        private static readonly object waitingListLock = new object();

        /// <summary>
        /// Returns false when uuid is absent. With duplicates, List.Remove drops only the first
        /// match: two entries "A" leave one behind.
        /// </summary>
        public static bool SafeRemoveDeviceWaitingItem(string uuid)
        {
            lock (waitingListLock)
            {
                return deviceWaitingList.Remove(uuid);
            }
        }

        // Cameras and passwords
        public static Dictionary<string, string> PasswordList = new Dictionary<string, string>();
        public static int passwordErrorMaximumTimes = 5;
        public static int selectIndex = -1;
        public static bool AutoSyncTime = false;
        public static bool UseDefaultPwd = false;

        // Program state
        public static bool islite = false;
        /// <summary>
        /// This is read once when the class initialises. Field initialisers run before the static
        /// constructor body, so the handler below only takes over after this first value.
        /// </summary>
        public static bool NetWorkStatus = NetworkInterface.GetIsNetworkAvailable();
        public static bool PlateDetect = false;
        public static bool SWUpgradeReminderIsShow = false;
        public static bool refreshIsShow = false;
        public static bool isDPBToolBusy = false;
        public static bool isRefreshDeviceSettings = false;
        public static bool isRefreshFeatureSettings = false;
        public static bool isRefreshVideoSettings = false;
        public static bool isRefreshResetTools = false;
        /// <summary>
        /// This is a culture name used as the default. ReadPreferences does not write it; it passes
        /// a stored language to LanguageSwitch.Select instead.
        /// </summary>
        public static string UserLanguage = "en-US";
        public static bool[] resx_update = new bool[4];
        public static Dictionary<string, bool> EnableList = new Dictionary<string, bool>();

        // NetWorkStatus follows the network as it comes and goes.
        static global_var()
        {
            // Each availability change overwrites the whole value. The handler is never removed,
            // so it lasts for the whole process.
            NetworkChange.NetworkAvailabilityChanged += (s, e) => NetWorkStatus = e.IsAvailable;
        }

        // File Manager
        public static bool isCategoryQuery = false;
        public static bool isOwnerQuery = false;
        public static bool isImageVideoQuery = false;
        public static bool isOwnerTab = false;
        public static bool isMapPlayer = false;
        public static bool isSettingsLinkShow = false;
        public static bool isSupportJavaScriptApi = false;
        public static string categoryQueryCondition = "";
        public static string ownerQueryCondition = "";
        public static string imageVideoQueryCondition = "";
        public static string emptyStringItemName = "";
        public static List<ComboBoxQueryItem> totalCategoryQueryItemList = new List<ComboBoxQueryItem>();
        public static List<ComboBoxQueryItem> totalOwnerQueryItemList = new List<ComboBoxQueryItem>();
        public static List<ComboBoxQueryItem> totalFileTypeQueryItemList = new List<ComboBoxQueryItem>();
        /// <summary>
        /// LibVLC's position is a fraction of the length from 0 to 1, so 0.25 resumes a quarter of
        /// the way in. A value of 0 means start, because MediaCabinetContent only seeks when the
        /// position is above 0.
        /// </summary>
        public static float vlcPosition = 0;
        /// <summary>
        /// This is kept as a double but cast to int when applied to the player, so 57.6 becomes 57.
        /// </summary>
        public static double vlcVolume = 100;
        /// <summary>
        /// This stays NothingSpecial until a viewer closes. After that it holds the player's state
        /// at the moment of closing, read before Stop is called.
        /// </summary>
        public static VLCState vlcState = VLCState.NothingSpecial;

        // Icon geometries (path data)
        public static string EditDevIconData = "M3,17.25V21H6.75L17.81,9.94L14.06,6.19L3,17.25M20.71,7.04C21.1,6.65 21.1,6 20.71,5.63L18.37,3.29C18,2.9 17.35,2.9 16.96,3.29L15.13,5.12L18.88,8.87L20.71,7.04Z";
        /// <summary>
        /// Each string is WPF path markup. Geometry.Parse throws a FormatException on a malformed
        /// one, so an edit must keep the syntax intact.
        /// </summary>
        public static string FolderIconData = "M10,4H4C2.89,4 2,4.89 2,6V18A2,2 0 0,0 4,20H20A2,2 0 0,0 22,18V8C22,6.89 21.1,6 20,6H12L10,4Z";
        public static string LockIconData = "M12,17A2,2 0 0,0 14,15C14,13.89 13.1,13 12,13A2,2 0 0,0 10,15A2,2 0 0,0 12,17M18,8A2,2 0 0,1 20,10V20A2,2 0 0,1 18,22H6A2,2 0 0,1 4,20V10C4,8.89 4.9,8 6,8H7V6A5,5 0 0,1 12,1A5,5 0 0,1 17,6V8H18M12,3A3,3 0 0,0 9,6V8H15V6A3,3 0 0,0 12,3Z";
        public static string UnLockIconData = "M18,8A2,2 0 0,1 20,10V20A2,2 0 0,1 18,22H6C4.89,22 4,21.1 4,20V10A2,2 0 0,1 6,8H15V6A3,3 0 0,0 12,3A3,3 0 0,0 9,6H7A5,5 0 0,1 12,1A5,5 0 0,1 17,6V8H18M12,17A2,2 0 0,0 14,15A2,2 0 0,0 12,13A2,2 0 0,0 10,15A2,2 0 0,0 12,17Z";
        public static string CloseIconData = "M19,6.41L17.59,5L12,10.59L6.41,5L5,6.41L10.59,12L5,17.59L6.41,19L12,13.41L17.59,19L19,17.59L13.41,12L19,6.41Z";
        public static string OKIconData = "M21,7L9,19L3.5,13.5L4.91,12.09L9,16.17L19.59,5.59L21,7Z";
        public static string SuccessData = "M12,2A10,10 0 0,1 22,12A10,10 0 0,1 12,22A10,10 0 0,1 2,12A10,10 0 0,1 12,2M10,17L18,9L16.59,7.58L10,14.17L7.41,11.59L6,13L10,17Z";
        public static string CheckedIconData = "M19,3H5A2,2 0 0,0 3,5V19A2,2 0 0,0 5,21H19A2,2 0 0,0 21,19V5A2,2 0 0,0 19,3M10,17L5,12L6.41,10.58L10,14.17L17.59,6.58L19,8L10,17Z";
        public static string UnCheckMarkIconData = "M19,3H5A2,2 0 0,0 3,5V19A2,2 0 0,0 5,21H19A2,2 0 0,0 21,19V5A2,2 0 0,0 19,3M19,5V19H5V5H19Z";
        public static string InfoIconData = "M11,7H13V9H11V7M11,11H13V17H11V11Z";
        public static string BuzzerIconData = "M12,2A2,2 0 0,1 14,4V4.3C16.9,5.2 19,7.9 19,11V17L21,19V20H3V19L5,17V11C5,7.9 7.1,5.2 10,4.3V4A2,2 0 0,1 12,2M10,21H14A2,2 0 0,1 12,23A2,2 0 0,1 10,21Z";
        public static string WebcamIconData = "M17,10.5V7A1,1 0 0,0 16,6H4A1,1 0 0,0 3,7V17A1,1 0 0,0 4,18H16A1,1 0 0,0 17,17V13.5L21,17.5V6.5L17,10.5Z";
        public static string ReleaseNoteIconData = "M14,2H6A2,2 0 0,0 4,4V20A2,2 0 0,0 6,22H18A2,2 0 0,0 20,20V8L14,2M16,18H8V16H16V18M16,14H8V12H16V14M13,9V3.5L18.5,9H13Z";
    }
}
