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
    }
}
