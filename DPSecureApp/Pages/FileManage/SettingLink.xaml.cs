/*
 * Builds the settings page by placing an AddOwner and an AddCategory control in their panels. It
 * also provides ShowNameDialog, which wraps any content control in a modal dialog with confirm and
 * cancel buttons and passes the confirm decision to a callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Data.SQLite;
using FirstFloor.ModernUI.Windows.Controls;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// Interaction logic for SettingLink.xaml
    /// </summary>
    public partial class SettingLink : UserControl
    {
        public SettingLink()
        {
            InitializeComponent();

            AddOwner addOwner = new AddOwner();
            this.ownerPanel.Children.Add(addOwner);

            AddCategory addCategory = new AddCategory();
            this.categoryPanel.Children.Add(addCategory);
        }

        /// <summary>
        /// The add / modify dialog of the owner and category lists. It stays open while the
        /// content's OK (DialogOwner / DialogCategory.OkButton_Click) shows a warning and returns false.
        /// </summary>
        internal static void ShowNameDialog(FrameworkElement owner, string title, UserControl content, Func<bool> ok)
        {
            ModernDialog dialog = new ModernDialog
            {
                Title = title,
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            // Both buttons copy the PawButton style from the owner element's resources, and
            // FindResource throws if that key cannot be reached from the owner.
            Button okButton = new Button
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), owner.FindResource("PawButton") as Style)
            };
            Button cancelButton = new Button
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), owner.FindResource("PawButton") as Style)
            };
            okButton.Click += (ss, ee) =>
            {
                // The callback runs on every press, so its warnings and database writes happen
                // once per attempt.
                if (ok())
                {
                    dialog.Close();
                }
            };
            // Cancel closes the dialog without calling ok, so nothing is saved.
            cancelButton.Click += (ss, ee) => { dialog.Close(); };
            dialog.Buttons = new Button[] { okButton, cancelButton };
            dialog.Owner = Window.GetWindow(owner);
            // ShowDialog blocks the caller until one of the buttons or the window frame closes the
            // dialog.
            dialog.ShowDialog();
        }

        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            var x = global_var.resx_update[1];
        }
    }
}
