using Microsoft.Win32;

namespace DPSecureApp.Pages.Preference.Common
{
    /// <summary>
    /// The program's own settings in the registry, under HKEY_CURRENT_USER\Software\DPSecureApp.
    /// (A namespace of the Preference page's own: a DPSecureApp.Common would hide the Common class
    /// that Smart Detection imports.)
    /// </summary>
    public class Common_Function
    {
        private const string KeyPath = @"Software\DPSecureApp";

        /// <summary>
        /// A value never written reads as "", so callers can compare its ToString() at once.
        /// </summary>
        public object getRegistryValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                return key.GetValue(name, "");
            }
        }

        /// <summary>
        /// An int is stored as a DWORD, a string as a string value.
        /// </summary>
        public void setRegistryValue(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// The start-up read (App.OnStartup, before the main window opens): the Preference page's
        /// options into global_var, and the stored language applied. A value never written keeps
        /// global_var's default.
        /// </summary>
        public void ReadPreferences()
        {
            global_var.AutoSyncTime = getRegistryValue("AutoSyncTime").ToString() == "1";
            global_var.UseDefaultPwd = getRegistryValue("DefaultPassword").ToString() == "1";
            global_var.AutoBackUp = getRegistryValue("AutoBackUp").ToString() == "1";
            global_var.BackupAndFormat = getRegistryValue("BackupAndFormat").ToString() == "1";
            global_var.DataEncrypt = getRegistryValue("DataEncrypt").ToString() == "1";
            global_var.PlateDetect = getRegistryValue("PlateDetect").ToString() == "1";
            // "0" names the backup folder by device ID, "1" by user label (NamingMethodSetting).
            global_var.backupFolderType = getRegistryValue("BackupFolderType").ToString() == "1" ? "1" : "0";
            string path = getRegistryValue("BackupPath").ToString();
            if (path != "")
                global_var.BackupPath = path;
            string language = getRegistryValue("Language").ToString();
            if (language != "")
                LanguageSwitch.Select(language);
        }
    }
}
