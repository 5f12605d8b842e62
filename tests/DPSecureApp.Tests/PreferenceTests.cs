/*
 * Checks three pieces of preferences logic. Options stored through Common_Function are read back
 * into global_var by ReadPreferences. LanguageSwitch.Select sets the user language, the resource
 * culture and the relabel flags. DeviceMgt.Encypt turns a password into a stored string.
 * global_var and Resources.Culture are process-wide, so each test resets them in a finally block
 * to keep later tests from seeing its values.
 */
using Xunit;

namespace DPSecureApp.Tests
{
    // The language title link (the culture and the relabel flags), the stored default password and
    // the start-up read of the stored options (Mono keeps a registry of its own). (The Preference
    // page's buttons live on a WPF class and the recorder needs Windows: read through, not tested here.)
    public class PreferenceTests
    {
        [Fact]
        public void StoredOptions_ComeBackAsGlobalVarAtStartUp()
        {
            var common = new Pages.Preference.Common.Common_Function();
            string[] names = { "AutoSyncTime", "DefaultPassword", "AutoBackUp", "BackupAndFormat", "DataEncrypt", "PlateDetect", "BackupFolderType", "BackupPath", "Language" };
            // The current stored value of each of the nine options is saved before it is
            // overwritten, and the finally block writes it back.
            object[] saved = System.Array.ConvertAll(names, common.getRegistryValue);
            string defaultPath = global_var.BackupPath;
            try
            {
                // Names 0 to 6 are set to 1, which covers the six flags and BackupFolderType; that
                // is why backupFolderType reads back as "1".
                for (int i = 0; i < 7; i++)
                    common.setRegistryValue(names[i], 1);
                common.setRegistryValue("BackupPath", "/tmp/backups");
                common.setRegistryValue("Language", "fr-FR");

                common.ReadPreferences();

                // The stored DefaultPassword option comes back as UseDefaultPwd.
                Assert.True(global_var.AutoSyncTime && global_var.UseDefaultPwd && global_var.AutoBackUp && global_var.BackupAndFormat && global_var.DataEncrypt && global_var.PlateDetect);
                Assert.Equal("1", global_var.backupFolderType);
                Assert.Equal("/tmp/backups", global_var.BackupPath);
                Assert.Equal("fr-FR", global_var.UserLanguage);
                // ReadPreferences applies the stored language to the resource culture as well as
                // to UserLanguage.
                Assert.Equal("fr-FR", Resources.Resources.Culture.Name);
            }
            finally
            {
                for (int i = 0; i < names.Length; i++)
                    common.setRegistryValue(names[i], saved[i]);
                global_var.AutoSyncTime = global_var.UseDefaultPwd = global_var.AutoBackUp = global_var.BackupAndFormat = global_var.DataEncrypt = global_var.PlateDetect = false;
                global_var.backupFolderType = "0";
                global_var.BackupPath = defaultPath;
                Resources.Resources.Culture = null;
                global_var.UserLanguage = "en-US";
                // All four relabel flags are cleared, matching the state the next test starts
                // from.
                global_var.resx_update = new bool[4];
            }
        }

        [Fact]
        public void ChoosingALanguage_SetsTheCultureAndRaisesTheRelabelFlags()
        {
            try
            {
                // The flags are cleared first, so the check below sees only what Select raised.
                global_var.resx_update = new bool[4];
                LanguageSwitch.Select("de-DE");

                Assert.Equal("de-DE", global_var.UserLanguage);
                Assert.Equal("de-DE", Resources.Resources.Culture.Name);
                // Select raises flags 0, 1 and 3 and leaves flag 2 false.
                Assert.Equal(new[] { true, true, false, true }, global_var.resx_update);
                // The culture's own texts; a culture with no file of its own falls back to English.
                Assert.NotEqual("Language", Resources.Resources.strLanguage);
                LanguageSwitch.Select("sv-SE");
                // sv-SE has no text file of its own here, so strLanguage falls back to the English
                // "Language".
                Assert.Equal("Language", Resources.Resources.strLanguage);
            }
            finally
            {
                Resources.Resources.Culture = null;
                global_var.UserLanguage = "en-US";
                global_var.resx_update = new bool[4];
            }
        }

        [Fact]
        public void DefaultPassword_IsStoredInAFormThatMatchesOnlyTheSamePassword()
        {
            string stored = DeviceMgt.Encypt("12345678");

            // The stored form must not contain the password as it was typed.
            Assert.DoesNotContain("12345678", stored);
            // The same password always gives the same string, which is what allows a stored form
            // to be matched.
            Assert.Equal(stored, DeviceMgt.Encypt("12345678"));
            // A one-character change gives a different string.
            Assert.NotEqual(stored, DeviceMgt.Encypt("12345679"));
        }
    }
}
