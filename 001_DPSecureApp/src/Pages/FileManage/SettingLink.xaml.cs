using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Data.SQLite;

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

            // Owner and category editors are created in code and put into the panels named in the
            // XAML.
            AddOwner addOwner = new AddOwner();
            this.ownerPanel.Children.Add(addOwner);

            AddCategory addCategory = new AddCategory();
            this.categoryPanel.Children.Add(addCategory);
        }

        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            var x = global_var.resx_update[1];
        }
    }
}
