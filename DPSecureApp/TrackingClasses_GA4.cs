/*
 * Defines the strings used to build GA4 analytics events: event names, parameter names, user
 * property names, and the text sent as parameter values. Per-event lists name the parameters an
 * event carries. ParameterGroupChart maps each event name to its list, or to null for events
 * without one. Many value classes reuse constants from EventParameter, Click and SettingsItem, so
 * changing one string changes every alias of it. Everything is static: the lists and the
 * dictionary are built when TrackingClasses_GA4 is first used, and each nested class initializes
 * on its own first use.
 */
using System;
using System.Collections.Generic;

namespace DPSecureApp
{
    /// <summary>
    /// The per-event lists are public mutable List instances, and ParameterGroupChart stores the
    /// same references. Adding to or removing from a list therefore also changes what the
    /// dictionary returns for that event.
    /// </summary>
    public static class TrackingClasses_GA4
    {
        // 定義每個事件會用到的參數集合
        public static List<string> StatusParameter = new List<string>() 
        { 
            EventParameter.Backup, 
            EventParameter.ClickEvent, 
            EventParameter.Leader,
            EventParameter.TeamSyncGroup
        };

        /// <summary>
        /// Parameters for the Video_Stamp event: the date and time format settings, plus the click
        /// that triggered the event.
        /// </summary>
        public static List<string> VideoStampParameter = new List<string>() 
        { 
            EventParameter.DateFormat, 
            EventParameter.TimeFormat,
            EventParameter.ClickEvent,
        };

        /// <summary>
        /// Parameters for the Video_Settings event. There are seven entries, ending with ClickEvent
        /// like the other settings lists.
        /// </summary>
        public static List<string> VideoSettingsParameter = new List<string>() 
        { 
            EventParameter.Resolution, 
            EventParameter.FileFormat, 
            EventParameter.VideoLength, 
            EventParameter.LightFrequency,
            EventParameter.DefaultRecordingMode,
            EventParameter.BufferedVideoLength,
            EventParameter.ClickEvent
        };

        /// <summary>
        /// Parameters for the Device_Settings event. LightFrequency is not here; it is grouped
        /// under Video_Settings, even though EventParameter declares it beside the device settings.
        /// </summary>
        public static List<string> DeviceSettingsParameter = new List<string>() 
        {
            EventParameter.TimeZone,     
            EventParameter.Snapshot, 
            EventParameter.InfraredLED, 
            EventParameter.AudioSampleRate,
            EventParameter.ClickEvent
        };

        /// <summary>
        /// Used for the event sent as "Media_Cabinet_Content" (EventName.FullScreen), carrying the
        /// click and trim parameters.
        /// </summary>
        public static List<string> FullScreenParameter = new List<string>()
        {
            EventParameter.ClickEvent,
            EventParameter.Trim
        };

        /// <summary>
        /// Parameters for the Smart_Detection event: the click plus the redaction and detection
        /// values.
        /// </summary>
        public static List<string> SmartDetectionParameter = new List<string>()
        {
            EventParameter.ClickEvent,
            EventParameter.Redaction,
            EventParameter.Detection
        };

        /// <summary>
        /// Parameters for the Preference event. Detection and CultureLanguage also appear in other
        /// lists, so the same parameter name is reported under more than one event.
        /// </summary>
        public static List<string> PreferemceParameter = new List<string>()
        {
            EventParameter.NamingMethod,
            EventParameter.AutoBackup,
            EventParameter.BackupAndFormat,
            EventParameter.SecureData,
            EventParameter.RunStarup,
            EventParameter.RunMinimized,
            EventParameter.CultureLanguage,
            EventParameter.AutoSync,
            EventParameter.ClickEvent,
            EventParameter.Detection
        };

        /// <summary>
        /// APP_Info and OS_Info share the parameter names "version" and "architecture". Only the
        /// event name tells whether a value describes the application or the operating system.
        /// </summary>
        public static List<string> APPParameter = new List<string>()
        {
            EventParameter.Architecture,
            EventParameter.Version
        };

        /// <summary>
        /// Parameters for OS_Info. CultureLanguage sends "SW_language" here, just as it does in
        /// Preference.
        /// </summary>
        public static List<string> OSParameter = new List<string>()
        {
            EventParameter.Edition,
            EventParameter.Version,
            EventParameter.Architecture,
            EventParameter.CultureLanguage
        };

        /// <summary>
        /// Parameter names for the Exception event, one per area, each paired with a nested class
        /// below that holds its values, such as ExcStatus or IniStatus. This list and the ones
        /// above must stay declared before ParameterGroupChart. Static fields initialize in text
        /// order, so a list declared after the dictionary would be stored in it as null.
        /// </summary>
        public static List<string> ExceptionParameter = new List<string>()
        {
            EventParameter.ExcStatus,
            EventParameter.ExcVideoStamp,
            EventParameter.ExcVideoSettings,
            EventParameter.ExcDeviceSettings,
            EventParameter.ExcTools,
            EventParameter.ExcFileManager,
            EventParameter.ExcPreference,
            EventParameter.ExcSmartDetection,
            EventParameter.IniStatus,
        };

        // 將事件名稱與參數集合配對的字典
        public static Dictionary<string, List<string>> ParameterGroupChart = new Dictionary<string, List<string>>()
        {
            { EventName.View, null }, //可設定為 null
            { EventName.Device, null }, //可設定為 null
            { EventName.Status, StatusParameter },
            { EventName.VideoStamp, VideoStampParameter }, 
            { EventName.VideoSettings, VideoSettingsParameter },
            { EventName.DeviceSettings, DeviceSettingsParameter },
            { EventName.Tools, null },
            { EventName.Preference, PreferemceParameter },
            { EventName.FileManagerLayout , null },
            { EventName.FullScreen , FullScreenParameter },
            { EventName.OwnerCategory , null },
            { EventName.SmartDetection , SmartDetectionParameter },
            { EventName.Exception , ExceptionParameter },
            { EventName.Initialize, null },
            { EventName.APPInfo, APPParameter },
            { EventName.OSInfo, OSParameter },
        };

        // 設定 Google Analytics UserProperty . 分析 GA4 報表效能 - 基本服務
        // UserProperty 所有型態皆為 string
        public static class UserProperty
        {
            /// <summary>
            /// User property keys for app and OS details. The class comment states that every value
            /// is a string, so values set under these keys are sent as text.
            /// </summary>
            public static readonly string AppArchitecture = "app_architecture";
            public static readonly string AppVersion = "app_version";
            public static readonly string OSEdition = "os_edition";
            public static readonly string OSVersion = "os_version";
            public static readonly string OSArchitecture = "os_architecture";
            public static readonly string Culture = "culture";
            /// <summary>
            /// This user property key is "model_name", which is separate from the "model" event
            /// parameter in EventParameter.
            /// </summary>
            public static readonly string ModelName = "model_name";
        }

        // 設定 GA4 Custom Event 名稱 - Event Name
        public static class EventName
        {
            /// <summary>
            /// These names are the keys of ParameterGroupChart. Two events with the same string
            /// would make its initializer throw, and TrackingClasses_GA4 would then fail to load
            /// with a TypeInitializationException.
            /// </summary>
            public static readonly string View = "View";
            public static readonly string Device = "Device";
            /// <summary>
            /// WebCam has no entry in ParameterGroupChart. Looking it up with the dictionary
            /// indexer throws KeyNotFoundException, so TryGetValue or ContainsKey is needed for it.
            /// </summary>
            public static readonly string WebCam = "WebCam";
            public static readonly string Status = "Status";
            public static readonly string VideoStamp = "Video_Stamp";
            public static readonly string VideoSettings = "Video_Settings";
            public static readonly string DeviceSettings = "Device_Settings";
            public static readonly string Tools = "Tools";
            public static readonly string Preference = "Preference";
            public static readonly string FileManagerLayout = "File_Manager_Layout";
            /// <summary>
            /// The field is named FullScreen, but the string sent as the event name is
            /// "Media_Cabinet_Content".
            /// </summary>
            public static readonly string FullScreen = "Media_Cabinet_Content";
            public static readonly string OwnerCategory = "Owner_Category";
            public static readonly string SmartDetection = "Smart_Detection";
            public static readonly string Exception = "Exception";
            public static readonly string Initialize = "Initialize";
            public static readonly string APPInfo = "APP_Info";
            public static readonly string OSInfo = "OS_Info";
        }

        // 設定 GA4 Custom Event 參數名稱 - Event Parameter
        public static class EventParameter
        {
            /// <summary>
            /// GA4 預設: 該事件發產時,使用者與應用互動的時間，以毫秒為單位
            /// </summary>
            public static readonly string EngagementTimeMsec = "engagement_time_msec";

            /// <summary>
            /// GA4 預設: 透過不同的會話，可以分析使用者的參與度，瞭解他們的行為模式，以便優化使用者體驗並提升轉換率
            /// </summary>
            public static readonly string SessionID = "session_id";

            /// <summary>
            /// GA4 預設: 在啟用之前，服務會以 0 的值傳送我們的事件;
            /// </summary>
            public static readonly string Value = "value";

            /// <summary>
            /// Model Name DP-AC01-D, DP-AC01-3, DP-AC02-4, DP-AX01-1
            /// </summary>
            public static readonly string Model = "model";

            /// <summary>
            /// Firmware Version V1000, V2010
            /// </summary>
            public static readonly string FWVersion = "fw_version";

            /// <summary>
            /// 作為 Event 發生時使用者操作的主體
            /// </summary>
            public static readonly string ClickEvent = "click";

            /// <summary>
            /// No list in this file contains EngagementTimeMsec, SessionID, Value, Model or
            /// FWVersion above, or TimeLapse below. ParameterGroupChart groups only the names
            /// placed in a list under an event.
            /// </summary>
            public static readonly string Backup = "backup";
            public static readonly string TeamSyncGroup = "team_sync_group";
            public static readonly string Leader = "leader";

            public static readonly string DateFormat = "data_format";
            public static readonly string TimeFormat = "time_format";

            public static readonly string Resolution = "resolution";
            public static readonly string FileFormat = "file_format";
            public static readonly string VideoLength = "video_length";
            public static readonly string DefaultRecordingMode = "default_recording_mode";
            public static readonly string BufferedVideoLength = "buffered_video_length";

            public static readonly string TimeZone = "time_zone";
            public static readonly string Snapshot = "snapshot";
            /// <summary>
            /// Some parameter strings mix case, such as "infrared_LED" and "SW_language". GA4
            /// parameter names are case-sensitive, so these must be matched exactly as written.
            /// </summary>
            public static readonly string InfraredLED = "infrared_LED";
            public static readonly string AudioSampleRate = "audio_sample_rate";
            public static readonly string LightFrequency = "light_frequency";

            public static readonly string TimeLapse = "time_lapse";
            public static readonly string Trim = "trim";

            public static readonly string NamingMethod = "naming_method";
            public static readonly string AutoBackup = "auto_backup";
            /// <summary>
            /// The field name BackupAndFormat sends the longer name
            /// "delete_files_after_backup_completed". GA4 limits event parameter names to 40
            /// characters, and this one has 35.
            /// </summary>
            public static readonly string BackupAndFormat = "delete_files_after_backup_completed";
            public static readonly string SecureData = "secure_data";
            public static readonly string RunStarup = "run_on_windows_startup";
            public static readonly string RunMinimized = "run_minimized";
            public static readonly string AutoSync = "auto_sync_time_with_PC";

            public static readonly string Detection = "detection";
            public static readonly string Redaction = "redaction";
            public static readonly string CultureLanguage = "SW_language";

            /// <summary>
            /// Exception parameter names. Each pairs with the nested class of like name that holds
            /// its values; for example, exc_status pairs with ExcStatus.
            /// </summary>
            public static readonly string ExcStatus = "exc_status";
            public static readonly string ExcVideoStamp = "exc_video_stamp";
            public static readonly string ExcVideoSettings = "exc_video_settings";
            public static readonly string ExcDeviceSettings = "exc_device_settings";
            public static readonly string ExcTools = "exc_tools";
            public static readonly string ExcFileManager = "exc_file_manager";
            public static readonly string ExcPreference = "exc_preference";
            public static readonly string ExcSmartDetection = "exc_smart_detection";

            public static readonly string IniStatus = "ini_status";

            /// <summary>
            /// Shared by APP_Info and OS_Info through APPParameter and OSParameter.
            /// </summary>
            public static readonly string Version = "version";
            public static readonly string Architecture = "architecture";
            public static readonly string Edition = "edition";
        }

        // 設定 GA4 Custom Event 參數的值 
        public static class Value
        {
            /// <summary>
            /// Parameter values naming a screen of the app. Exception and UserPermission are the
            /// only two without the " View" suffix.
            /// </summary>
            public static readonly string About = "About View";
            public static readonly string OwnerCategory = "Owner/Category View";
            public static readonly string Preference = "Preference View";
            public static readonly string Settings = "Settings View";
            public static readonly string Status = "Status View";
            public static readonly string Tools = "Tools View";
            public static readonly string FileManager = "File Manager View";
            public static readonly string SmartDetection = "Smart Detection View";
            public static readonly string Exception = "Exception";
            public static readonly string UserPermission = "UserPermission";
        }

        public static class Setting
        {
            /// <summary>
            /// Shared value strings. True and False match bool.ToString() output, so either source
            /// gives the same value. ON/OFF and ENABLE/DISABLE are distinct strings, so a filter on
            /// one pair will not match the other.
            /// </summary>
            public static readonly string NotSupport = "Not Support";
            public static readonly string Start = "Start";
            public static readonly string Stop = "Stop";
            public static readonly string ON = "ON";
            public static readonly string OFF = "OFF";
            public static readonly string PlateON = "Plate Detect ON";
            public static readonly string PlateOFF = "Plate Detect OFF";
            public static readonly string Success = "Success";
            public static readonly string Fail = "Fail";
            public static readonly string True = "True";
            public static readonly string False = "False";
            public static readonly string Disable = "DISABLE";
            public static readonly string Enable = "ENABLE";
            public static readonly string Full = "Full";
            public static readonly string Lite = "Lite";
            public static readonly string NonSettingObject = "NA";
        }

        /// <summary>
        /// Naming modes stored as ushort. ToString() on a value yields "DeviceID" or "UserName",
        /// while a cast yields 0 or 1.
        /// </summary>
        public enum NamingMethodSetting : ushort
        {
            DeviceID = 0,
            UserName = 1
        }

        /// <summary>
        /// ToString() of DISABLE or ENABLE returns the same text as Setting.Disable and
        /// Setting.Enable, so either can supply the value. Casting to ushort gives 0 or 1.
        /// </summary>
        public enum IsEnableStatement : ushort
        {
            DISABLE = 0,
            ENABLE = 1
        }

        // 設定 GA4 UI : Status Settings Items
        public static class SettingsItem
        { 
            /// <summary>
            /// Names of items in the status settings UI. Several Exc classes reuse them, so those
            /// exception values equal these strings. VideoStamp has the same text, "Video_Stamp",
            /// as EventName.VideoStamp.
            /// </summary>
            public static readonly string VideoStamp = "Video_Stamp";
            public static readonly string Watermark = "Watermark";
            public static readonly string LoopRecording = "Loop_Recording";
            public static readonly string Microphone = "Microphone";
            public static readonly string BufferAudio = "Buffer_Audio";
            public static readonly string ImageStabilization = "Image_Stabilization";
            public static readonly string StealthMode = "Stealth_Mode";
            public static readonly string LEDIndicator = "LED_Indicator";
            public static readonly string Buzzer = "Buzzer";
            public static readonly string Vibrator = "Vibrator";
            public static readonly string HWReset = "Reset_Using_Functin_Button";
            public static readonly string GPS = "GPS";
            public static readonly string BlueTooth = "BlueTooth";
            public static readonly string PowerManagement = "Power_Management";
            
        }

        /// <summary>
        /// Values for the click parameter, naming the user's action. ExcStatus, ExcDeviceSettings,
        /// ExcTools, ExcFileManager and ExcSmartDetection alias some of them, so changing a string
        /// here also changes the matching exception value.
        /// </summary>
        public static class Click
        {
            public static readonly string Buzzer = "Buzzer";
            public static readonly string EditUserLabel = "Edit User Label";
            public static readonly string OpenDisk = "Open Disk";
            public static readonly string WebCamMode = "WebCam Mode";
            public static readonly string SynTime = "Syn Time";
            public static readonly string SetPassword = "Set Password";
            public static readonly string ChangePassword = "Change Password";
            public static readonly string DisablePassword = "Disable Passowrd";
            public static readonly string Format = "Format";
            public static readonly string ResetAll = "Reset All";
            public static readonly string ResetToDefault = "Reset to Defalut";
            public static readonly string Upgrade = "Upgrade";
            public static readonly string Play = "Play";
            public static readonly string Pause = "Pause";
            public static readonly string Delete = "Delete";
            public static readonly string Search = "Search";
            public static readonly string Export = "Exoprt";
            public static readonly string HideMap = "Hide Map";
            public static readonly string ShowMap = "Show Map";
            public static readonly string Edit = "Edit";
            public static readonly string Refresh = "Refresh";
            public static readonly string Reset = "Reset";
            public static readonly string FullSize = "Full Size";
            public static readonly string NormalSize = "Normal Size";
            public static readonly string Redaction = "Redaction";
            public static readonly string RemoveAudio = "Remove Audio";
            public static readonly string Snapshot = "Snapshot";
            /// <summary>
            /// PathofBackup is "Path of Backup". ExcStatus.PathofBackup is a separate literal with
            /// " Not Found" added.
            /// </summary>
            public static readonly string PathofBackup = "Path of Backup";

            public static readonly string AddCategory = "Add Category";
            public static readonly string DeleteCategory = "Delete Category";
            public static readonly string ModifyCategory = "Modify Category";
            public static readonly string AddOwner = "Add Owner";
            public static readonly string DeleteOwner = "Delete Owner";
            public static readonly string ModifyOwner = "Modify Owner";
        }

        /// <summary>
        /// Values of the exc_status parameter. Every field except PathofBackup copies another
        /// class's constant when ExcStatus is first used, and reading that constant first
        /// initializes its own class. For example, Backup becomes "backup" and EditUserLabel
        /// becomes "Edit User Label".
        /// </summary>
        public static class ExcStatus
        {
            public static readonly string Backup = TrackingClasses_GA4.EventParameter.Backup;
            public static readonly string EditUserLabel = TrackingClasses_GA4.Click.EditUserLabel;
            public static readonly string Leader = TrackingClasses_GA4.EventParameter.Leader;
            public static readonly string TeamSyncGroup = TrackingClasses_GA4.EventParameter.TeamSyncGroup;
            public static readonly string PathofBackup = "Path of Backup Not Found";
            public static readonly string WebCamMode = TrackingClasses_GA4.Click.WebCamMode;
        }
        /// <summary>
        /// Values of exc_video_stamp, taken from SettingsItem and EventParameter; for example,
        /// VideoStamp is "Video_Stamp".
        /// </summary>
        public static class ExcVideoStamp
        {
            public static readonly string VideoStamp = TrackingClasses_GA4.SettingsItem.VideoStamp;
            public static readonly string DateFormat = TrackingClasses_GA4.EventParameter.DateFormat;
            public static readonly string TimeFormat = TrackingClasses_GA4.EventParameter.TimeFormat;
            public static readonly string Watermark = TrackingClasses_GA4.SettingsItem.Watermark;
        }

        /// <summary>
        /// Values of exc_video_settings. They mix parameter names such as "resolution" with
        /// settings item names such as "Loop_Recording", so both naming styles appear under one
        /// parameter.
        /// </summary>
        public static class ExcVideoSettnigs
        {
            public static readonly string Resolution = TrackingClasses_GA4.EventParameter.Resolution;
            public static readonly string FileFormat = TrackingClasses_GA4.EventParameter.FileFormat;
            public static readonly string LoopRecording = TrackingClasses_GA4.SettingsItem.LoopRecording;
            public static readonly string VideoLength = TrackingClasses_GA4.EventParameter.VideoLength;
            public static readonly string LightFrequency = TrackingClasses_GA4.EventParameter.LightFrequency;
            public static readonly string Microphone = TrackingClasses_GA4.SettingsItem.Microphone;
            public static readonly string DefaultRecordingMode = TrackingClasses_GA4.EventParameter.DefaultRecordingMode;
            public static readonly string BufferedVideoLength = TrackingClasses_GA4.EventParameter.BufferedVideoLength;
            public static readonly string BufferAudio = TrackingClasses_GA4.SettingsItem.BufferAudio;
            public static readonly string ImageStabilization = TrackingClasses_GA4.SettingsItem.ImageStabilization;
        }

        /// <summary>
        /// Values of exc_device_settings, drawn from three sources: SettingsItem, EventParameter
        /// and Click. For example, SynTime is "Syn Time".
        /// </summary>
        public static class ExcDeviceSettings
        {
            public static readonly string TimeZone = TrackingClasses_GA4.EventParameter.TimeZone;
            public static readonly string StealthMode = TrackingClasses_GA4.SettingsItem.StealthMode;
            public static readonly string LEDIndicator = TrackingClasses_GA4.SettingsItem.LEDIndicator;
            public static readonly string Buzzer = TrackingClasses_GA4.SettingsItem.Buzzer;
            public static readonly string Vibrator = TrackingClasses_GA4.SettingsItem.Vibrator;

            public static readonly string Snapshot = TrackingClasses_GA4.EventParameter.Snapshot;
            public static readonly string InfraredLED = TrackingClasses_GA4.EventParameter.InfraredLED;
            public static readonly string AudioSampleRate = TrackingClasses_GA4.EventParameter.AudioSampleRate;
            public static readonly string HWReset = TrackingClasses_GA4.SettingsItem.HWReset;
            public static readonly string SynTime = TrackingClasses_GA4.Click.SynTime;
        }

        /// <summary>
        /// Values of exc_tools. Click is referenced without the outer class name, which works
        /// because nested classes share the enclosing TrackingClasses_GA4 scope.
        /// </summary>
        public static class ExcTools
        {
            public static readonly string SetPassword = Click.SetPassword;
            public static readonly string ChangePassword = Click.ChangePassword;
            public static readonly string DisablePassword = Click.DisablePassword;
            public static readonly string Format = Click.Format;
            public static readonly string ResetAll = Click.ResetAll;
            public static readonly string ResetToDefault = Click.ResetToDefault;
            public static readonly string Upgrade = Click.Upgrade;
        }

        /// <summary>
        /// Values of exc_file_manager. Trim comes from EventParameter, and the other three are
        /// Click strings.
        /// </summary>
        public static class ExcFileManager
        {
            public static readonly string Delete = Click.Delete;
            public static readonly string Export = Click.Export;
            public static readonly string Snapshot = Click.Snapshot;
            public static readonly string Trim = TrackingClasses_GA4.EventParameter.Trim;
        }

        /// <summary>
        /// exc_preference has a single value, "naming_method".
        /// </summary>
        public static class ExcPreference
        {
            public static readonly string NamingMethod = TrackingClasses_GA4.EventParameter.NamingMethod;
        }

        /// <summary>
        /// Snapshot here and in ExcFileManager is the same Click string, "Snapshot". Only the
        /// parameter name tells those two exception values apart.
        /// </summary>
        public static class ExcSmartDetection
        {
            public static readonly string Redaction = TrackingClasses_GA4.EventParameter.Redaction;
            public static readonly string RemoveAudio = Click.RemoveAudio;
            public static readonly string Snapshot = Click.Snapshot;
        }

        /// <summary>
        /// Values of the ini_status parameter, the last entry of ExceptionParameter. These are
        /// literals rather than aliases, and BrowserSucess sends "Browser Version".
        /// </summary>
        public static class IniStatus
        {
            public static readonly string BrowserFail = "Browser Fail";
            public static readonly string BrowserSucess = "Browser Version";
            public static readonly string StartAsAdmin = "Start As Admin";
            public static readonly string AdminPermissions = "Admin Permissions";
            public static readonly string ContainGPSFile = "Contain GPS File";
        }
    }
}
