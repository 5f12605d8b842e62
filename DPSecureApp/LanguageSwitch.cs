using System.Collections.Generic;
using System.Globalization;

namespace DPSecureApp
{
    /// <summary>
    /// The languages of the title link strLanguage (one per strLang_* resource) and the switch to
    /// one of them. Each language but English has its Resources.xx-XX.resx; a text missing there
    /// falls back to the neutral (English) one.
    /// </summary>
    public static class LanguageSwitch
    {
        /// <summary>
        /// Culture name to the language's own name, in the order of the resources.
        /// </summary>
        public static Dictionary<string, string> Languages = new Dictionary<string, string>()
        {
            { "zh-CN", DPSecureApp.Resources.Resources.strLang_CN },
            { "de-DE", DPSecureApp.Resources.Resources.strLang_DE },
            { "en-US", DPSecureApp.Resources.Resources.strLang_EN },
            { "es-ES", DPSecureApp.Resources.Resources.strLang_ES },
            { "fr-FR", DPSecureApp.Resources.Resources.strLang_FR },
            { "it-IT", DPSecureApp.Resources.Resources.strLang_IT },
            { "ja-JP", DPSecureApp.Resources.Resources.strLang_JP },
            { "ko-KR", DPSecureApp.Resources.Resources.strLang_KR },
            { "pl-PL", DPSecureApp.Resources.Resources.strLang_PL },
            { "pt-PT", DPSecureApp.Resources.Resources.strLang_PT },
            { "ru-RU", DPSecureApp.Resources.Resources.strLang_RU },
            { "tr-TR", DPSecureApp.Resources.Resources.strLang_TR },
            { "zh-TW", DPSecureApp.Resources.Resources.strLang_TW },
        };

        /// <summary>
        /// Sets the language and raises the flags the tab host (0), SettingLink (1) and the setting
        /// links (3) read on their next layout pass.
        /// </summary>
        public static void Select(string cultureName)
        {
            global_var.UserLanguage = cultureName;
            DPSecureApp.Resources.Resources.Culture = new CultureInfo(cultureName);
            global_var.resx_update[0] = true;
            global_var.resx_update[1] = true;
            global_var.resx_update[3] = true;
        }
    }
}
