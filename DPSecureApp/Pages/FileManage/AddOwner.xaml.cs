using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DPSecureApp.Pages.FileManager;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// The owner list of the owner / category settings: add a name or rename the selected one
    /// through DialogOwner, which writes the table, the DATA rows and this list; delete the selected
    /// one from the table, the header filter's list and this list (the DATA rows keep it).
    /// </summary>
    public partial class AddOwner : UserControl
    {
        public AddOwner()
        {
            InitializeComponent();
            // The list holds the table's names, without the leading empty value of getOwner.
            foreach (string item in DatabaseMethod.getOwner().Skip(1))
            {
                allOwner.Items.Add(item);
            }
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogOwner(true, DPSecureApp.Resources.Resources.strAddOwner);
        }

        private void ModifyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (allOwner.SelectedIndex < 0)
            {
                return;
            }
            ShowDialogOwner(false, DPSecureApp.Resources.Resources.strModifyOwner);
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (allOwner.SelectedIndex < 0)
            {
                return;
            }
            DatabaseMethod.deleteOwner(allOwner.SelectedItem.ToString());
            allOwner.Items.Remove(allOwner.SelectedItem);
            DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_DeleteOwner);
            DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.DeleteOwner } }, TrackingClasses_GA4.EventName.OwnerCategory);
        }

        private void ShowDialogOwner(bool isAdd, string title)
        {
            DialogOwner content = new DialogOwner();
            if (!isAdd)
            {
                content.EditName.Text = allOwner.SelectedItem.ToString();
            }
            SettingLink.ShowNameDialog(this, title, content, () => content.OkButton_Click(isAdd, allOwner));
        }
    }
}
