using System.Windows.Controls;

namespace DPSecureApp.Pages.Preference
{
    /// <summary>
    /// The Preference page (title link strPreference): it hosts PreferenceDevice.
    /// </summary>
    public partial class Preference : UserControl
    {
        /// <summary>
        /// Raised by a language change; the Status cards, the File Manager and Smart Detection
        /// each clear their own flag once they have relabelled.
        /// </summary>
        public static bool isLangChangedForDriveInfo = false;
        public static bool isLangChangedForFileManage = false;
        public static bool isLangChangedForVideoAnalytics = false;

        public Preference()
        {
            InitializeComponent();
        }
    }
}
