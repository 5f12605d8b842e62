using System.Globalization;
using System.Linq;
using System.Reflection;
using Xunit;

namespace DPSecureApp.Tests
{
    // The language title link: the culture, the relabel flags, and the list of languages.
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
        public void LanguageList_HoldsEveryStrLangResource_EachUnderARealCulture()
        {
            var named = typeof(Resources.Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.Name.StartsWith("strLang_"))
                .Select(p => (string)p.GetValue(null))
                .OrderBy(s => s).ToList();

            Assert.Equal(named, LanguageSwitch.Languages.Values.OrderBy(s => s).ToList());
            foreach (string culture in LanguageSwitch.Languages.Keys)
                Assert.False(new CultureInfo(culture).IsNeutralCulture, culture);
            Assert.Contains("en-US", LanguageSwitch.Languages.Keys);
        }
    }
}
