/*
 * Supplies the fixed strings that analytics events are built from: a category, an action and a
 * label, each kept in the nested class of that name. The classes hold no logic, and a caller picks
 * one field from each. The fields are public static rather than const, so each holds its literal
 * from type initialization on. Any code can still replace one at run time, and that would change
 * every later read.
 */
using System.Windows;

namespace DPSecureApp
{
    /// <summary>
    /// Serves only as a container for the three nested classes and has no members of its own.
    /// </summary>
    public static class TrackingClasses
    {
        /// <summary>
        /// Tracking events are described with Category, Action and Label
        /// </summary>
        /// <remarks>
        /// Category: By module, View it self, Settings/ Tools, .... 
        /// Action: Detail Action, Such as View DPB10
        /// Label: Addition info, such as return code
        /// </remarks>
        public static class Category
        {
            #region Module
            /// <summary>
            /// The OS_Ver_ and OS_Lite strings in Action and the two bit-width strings in Label are
            /// the only texts in this file that describe an operating system.
            /// </summary>
            public static string OSVersion = "User OS Version";
            public static string Device = "Device";
            public static string View = "View";
            public static string Status = "Status";
            public static string Settings = "Settings";
            public static string Tools = "Tools";
            public static string FileManager = "File Manager";
            public static string OwnerCategory = "Owner/Category";
            public static string FWRecovery = "FW Recovery";
            public static string Preference = "Preference";
            public static string About = "About";
            /// <summary>
            /// No action group in this file is set apart for the Exception category.
            /// </summary>
            public static string Exception = "Exception";
            public static string IniBrowser = "Initialize Browser";
            public static string SmartDetectionAnalyze = "Smart Detection Analyze";
            public static string SmartDetection = "Smart Detection";
            /// <summary>
            /// Its text, Redaction, is the same as Action.SD_Redaction, so the category text and
            /// the action text can be identical.
            /// </summary>
            public static string SmartDetectionRedaction = "Redaction";
            #endregion
        }

        /// <summary>
        /// Several texts repeat across groups: Buzzer under Status and Settings, Snapshot under
        /// FileManager and Smart Detection, Success and Fail under IniBrowser and Smart Detection,
        /// and DPB30 and DPB60 under DPB Module and FW Recovery. An action text alone therefore
        /// does not show which group it came from; only the category sent beside it can.
        /// </summary>
        public static class Action
        {
            #region OS Ver
            public static string OS_Ver_Win7 = "Windows 7";
            public static string OS_Ver_Win8 = "Windows 8";
            public static string OS_Ver_Win8_1 = "Windows 8.1";
            public static string OS_Ver_Win10 = "Windows 10";
            public static string OS_Ver_Others = "Other OS version";
            /// <summary>
            /// This is the only lower-case value in the class, so any text comparison against it
            /// has to match that case exactly.
            /// </summary>
            public static string OS_Lite = "lite";
            #endregion

            #region DPB Module 
            /// <summary>
            /// Each of these texts equals its own field name.
            /// </summary>
            public static string DPB10 = "DPB10";
            public static string DPB20 = "DPB20";
            public static string DPB30 = "DPB30";
            public static string DPB40 = "DPB40";
            public static string DPB52 = "DPB52";
            public static string DPB60 = "DPB60";
            #endregion

            #region View
            public static string View_Status = "Status View";
            public static string View_Settings = "Settings View";
            public static string View_Tools = "Tools View";
            /// <summary>
            /// Unlike the other View_ texts, this one has no View suffix. It equals
            /// Category.FileManager, so text alone cannot tell it apart from that category.
            /// </summary>
            public static string View_FileManager = "File Manager";
            public static string View_FWRecovery = "FW Recovery View";
            public static string View_Preference = "Preference View";
            public static string View_About = "About View";
            public static string View_AddOwnerCategory = "Owner/Category View";
            public static string View_WebCam = "WebCam View";
            public static string View_SmartDetection = "SmartDetection View";
            #endregion

            #region Status actions
            public static string Status_EditUserLabel = "Edit User Label";
            public static string Status_Buzzer = "Buzzer";
            public static string Status_OpenDisk = "Open Disk";
            public static string Status_TeamSyncGroup = "Team Sync Group";
            public static string Status_Leader = "Leader";
            public static string Status_Backup = "Backup";
            public static string Status_AssistNow = "AssistNow Offline";

            #endregion

            #region Settings actions
            /// <summary>
            /// Each Settings text names a device option; Settings_Buzzer shares its text with
            /// Status_Buzzer.
            /// </summary>
            public static string Settings_DateFormat = "Date Format";
            public static string Settings_TimeFormat = "Time Format";
            public static string Settings_TimeZone = "Time Zone";
            public static string Settings_PowerManagement = "Power Management";
            public static string Settings_LEDIndicator = "LED Indicator";
            public static string Settings_Buzzer = "Buzzer";
            public static string Settings_Vibrator = "Vibrator";
            public static string Settings_StealthMode = "Stealth Mode";
            public static string Settings_DefaultRecordingMode = "Default Recording Mode";
            public static string Settings_SnapshotButton = "Snapshot Button";
            public static string Settings_AudioSampleRate = "Audio Sample Rate";
            public static string Settings_InfraredLED = "Infrared LED";
            public static string Settings_ResetUsingFunctionButtons = "Reset Using Function Buttons";
            public static string Settings_Resolution = "Resolution";
            public static string Settings_LoopRecording = "Loop Recording";
            /// <summary>
            /// This text has no space, unlike the other multi-word Settings values, so it appears
            /// as FileFormat wherever it is recorded.
            /// </summary>
            public static string Settings_FileFormat = "FileFormat";
            public static string Settings_VideoLength = "Video Length";
            public static string Settings_BufferedVideoLength = "Buffered Video Length";
            public static string Settings_LightFrequency = "Light Frequency";
            public static string Settings_VideoStamp = "Video Stamp";
            public static string Settings_Watermark = "Watermark";
            /// <summary>
            /// The recorded text is Image Stabilization, not the field's name.
            /// </summary>
            public static string Settings_EIS = "Image Stabilization";
            public static string Settings_Microphone = "Microphone";
            public static string Settings_BufferAudio = "Buffer Audio";
            #endregion

            #region Tools actions
            /// <summary>
            /// No Tools_ text repeats a text from another group; Reset All and Reset to Default
            /// differ from FM_Reset.
            /// </summary>
            public static string Tools_Upgrade = "Upgrade";
            public static string Tools_SetPassword = "Set Password";
            public static string Tools_ChangePassword = "Change Password";
            public static string Tools_DisablePassword = "Disable Password";
            public static string Tools_Format = "Format";
            public static string Tools_ResetToDefault = "Reset to Default";
            public static string Tools_ResetAll = "Reset All";
            #endregion

            #region FileManager actions
            public static string FM_Play = "Play";
            public static string FM_Pause = "Pause";
            public static string FM_Snapshot = "Snapshot";
            public static string FM_Trim = "Trim";
            public static string FM_Export = "Export";
            public static string FM_FullSize = "Full Size";
            public static string FM_NormalSize = "Normal Size";
            public static string FM_HideMap = "Hide Map";
            public static string FM_ShowMap = "Show Map";
            public static string FM_Search = "Search";
            public static string FM_Reset = "Reset";
            public static string FM_Refresh = "Refresh";
            public static string FM_Delete = "Delete";
            public static string FM_Edit = "Edit";
            public static string FM_ContainGPSFile = "Contain GPS File";
            #endregion

            #region Owner/Category actions
            public static string OC_AddOwner = "Add Owner";
            public static string OC_DeleteOwner = "Delete Owner";
            public static string OC_ModifyOwner = "Modify Owner";
            public static string OC_AddCategory = "Add Category";
            public static string OC_DeleteCategory = "Delete Category";
            public static string OC_ModifyCategory = "Modify Category";
            #endregion

            #region FW Recovery actions
            /// <summary>
            /// These texts are identical to DPB30 and DPB60 in the DPB Module group, and only the
            /// category tells the two uses apart.
            /// </summary>
            public static string FWR_DPB30 = "DPB30";
            public static string FWR_DPB60 = "DPB60";
            #endregion

            #region Preference actions
            public static string Prefer_RunStartup = "Run on Windows Startup";
            public static string Prefer_RunMin = "Run minimized";
            public static string Prefer_Language = "Language";
            public static string Prefer_AutoBackup = "Auto Backup";
            public static string Prefer_DeleteFiles = "Delete Files After Backup is Completed";
            public static string Prefer_Secure = "Secure Data";
            public static string Prefer_Path = "Path of Backup";
            public static string Prefer_AutoSync = "Auto Sync Time with PC";
            #endregion

            #region Ablout Actions
            public static string About_License = "License";
            public static string About_ReleaseNotes = "Release Note";
            #endregion

            #region Authentication
            /// <summary>
            /// This is the only Authentication value, and its text equals the field name with no
            /// space.
            /// </summary>
            public static string UserPermission = "UserPermission";
            #endregion

            #region INIBROWSER Actions 
            /// <summary>
            /// These are the same texts as SD_Action_Success and SD_Action_Fail.
            /// </summary>
            public static string IniBrowser_Success = "Success";
            public static string IniBrowser_Fail = "Fail";
            #endregion

            #region Smart Detection Events
            /// <summary>
            /// Snapshot also appears as FM_Snapshot, and Redaction also appears as
            /// Category.SmartDetectionRedaction.
            /// </summary>
            public static string SD_Snapshot = "Snapshot";
            public static string SD_ClickThumb = "Click Thumbnails";
            public static string SD_Redaction = "Redaction";
            public static string SD_Action_Success = "Success";
            public static string SD_Action_Fail = "Fail";
            public static string SD_RemoveAudio = "Remove Audio";
            #endregion
        }

        /// <summary>
        /// Holds only the two bit-width texts; this file defines no other label values.
        /// </summary>
        public static class Label
        {
            public static string OS_Ver_x86 = "32 bits";
            public static string OS_Ver_x64 = "64 bits";
        }
    }
}
