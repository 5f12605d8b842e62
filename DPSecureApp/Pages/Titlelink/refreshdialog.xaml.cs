/*
 * A ModernDialog with OK and Cancel buttons that resets the shared global_var.refreshIsShow flag
 * to false whenever it closes, whichever button was pressed.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.Titlelink
{
    /// <summary>
    /// Interaction logic for RefreshDialog.xaml
    /// </summary>
    public partial class RefreshDialog : ModernDialog
    {
        public RefreshDialog()
        {
            InitializeComponent();
            this.Buttons = new Button[] { this.OkButton, this.CancelButton };
        }

        private void RefreshDialog1_Closed(object sender, EventArgs e)
        {
            global_var.refreshIsShow = false;
        }
    }
}
