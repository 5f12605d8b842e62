/*
 * Hosts the settings link dialog with OK and Cancel as its buttons, and clears
 * global_var.isSettingsLinkShow when it closes so the flag reports the dialog as shut.
 */
using System.Windows;
using System.Windows.Controls;
using System.Data.SQLite;

namespace DPSecureApp.Pages.FileManage
{
    // Settings_Link window
    public partial class SettingLinkDialog : FirstFloor.ModernUI.Windows.Controls.ModernDialog
    {
        public SettingLinkDialog()
        {
            InitializeComponent();

            Buttons = new[] {  OkButton, CancelButton  };
        }

        private void SettingLinkDialog_Closed(object sender, System.EventArgs e)
        {
            global_var.isSettingsLinkShow = false;
        }
    }
}
