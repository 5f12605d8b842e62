/*
 * A ModernDialog whose only code shows its own OK and Cancel buttons in place of the default ones;
 * its Closed handler does nothing.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.Titlelink
{
    /// <summary>
    /// Interaction logic for PasswordDialog.xaml
    /// </summary>
    public partial class PasswordDialog : ModernDialog
    {
        public PasswordDialog()
        {
            InitializeComponent();
            this.Buttons = new Button[] { this.OkButton, this.CancelButton };
        }

        private void ModernDialog_Closed_1(object sender, EventArgs e)
        {
        }
    }
}
