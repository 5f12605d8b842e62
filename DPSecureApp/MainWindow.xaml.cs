using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FirstFloor.ModernUI.Windows.Controls;

namespace DPSecureApp
{
    /// <summary>
    /// The main window: its content is the tab host, Content/LoremIpsumList. The title links open
    /// Preference, the language list, About and Refresh.
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void ModernWindow_TitleLinkClicked(object sender, EventArgs e)
        {
            if (sender == PreferenceLink)
                ShowInDialog(DPSecureApp.Resources.Resources.strPreference, new Pages.Preference.Preference());
            else if (sender == LanguageLink)
                ShowLanguageList();
            // No web version of the program is fetched anywhere, so About shows no update reminder.
            else if (sender == AboutLink)
                ShowInDialog(DPSecureApp.Resources.Resources.strAbout, new Pages.Titlelink.About("", ""));
            else if (sender == RefreshLink)
                RefreshCameras();
        }

        private void ShowInDialog(string title, object content)
        {
            var dialog = new ModernDialog
            {
                Title = title,
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                Owner = this
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// The languages in a menu at the pointer; the current one is checked.
        /// </summary>
        private void ShowLanguageList()
        {
            var menu = new ContextMenu { Placement = PlacementMode.MousePoint };
            foreach (var language in LanguageSwitch.Languages)
            {
                var item = new MenuItem { Header = language.Value, IsChecked = language.Key == global_var.UserLanguage };
                item.Click += (s, e) =>
                {
                    LanguageSwitch.Select(language.Key);
                    // Kept like the Preference page's options; App.OnStartup applies it again.
                    new Pages.Preference.Common.Common_Function().setRegistryValue("Language", language.Key);
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_Language, " " + language.Key);
                    global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.CultureLanguage, language.Key } }, TrackingClasses_GA4.EventName.Preference);
                    Pages.Preference.Preference.isLangChangedForDriveInfo = true;
                    Pages.Preference.Preference.isLangChangedForFileManage = true;
                    Pages.Preference.Preference.isLangChangedForVideoAnalytics = true;
                };
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
        }

        /// <summary>
        /// Shows the refresh dialog while the cameras are scanned again; closing it early only hides
        /// it, the scan goes on.
        /// </summary>
        private async void RefreshCameras()
        {
            if (global_var.refreshIsShow)
                return;
            global_var.refreshIsShow = true;
            var dialog = new Pages.Titlelink.RefreshDialog { Title = DPSecureApp.Resources.Resources.strRefresh, Owner = this };
            dialog.Show();
            await Task.Run(() => USBCamera.CheckUSBCamerasStatus());
            if (global_var.refreshIsShow)
                dialog.Close();
        }
    }
}
