using Xunit;

namespace DPSecureApp.Tests
{
    // The language title link (the culture and the relabel flags) and the stored default password.
    // (The Preference page's own flags live on a WPF class and the registry and the recorder need
    // Windows: read through, not tested here.)
    public class PreferenceTests
    {
        [Fact]
        public void ChoosingALanguage_SetsTheCultureAndRaisesTheRelabelFlags()
        {
            try
            {
                global_var.resx_update = new bool[4];
                LanguageSwitch.Select("de-DE");

                Assert.Equal("de-DE", global_var.UserLanguage);
                Assert.Equal("de-DE", Resources.Resources.Culture.Name);
                Assert.Equal(new[] { true, true, false, true }, global_var.resx_update);
                // Only the neutral resources ship: the texts fall back to them.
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

            Assert.DoesNotContain("12345678", stored);
            Assert.Equal(stored, DeviceMgt.Encypt("12345678"));
            Assert.NotEqual(stored, DeviceMgt.Encypt("12345679"));
        }
    }
}
