using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DPSecureApp.Pages.FileManager;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// The category list of the owner / category settings: add a name or rename the selected one
    /// through DialogCategory, which writes the table, the DATA rows and this list; delete the selected
    /// one from the table, the header filter's list and this list (the DATA rows keep it).
    /// </summary>
    public partial class AddCategory : UserControl
    {
        public AddCategory()
        {
            InitializeComponent();
            // The list holds the table's names, without the leading empty value of getCategory.
            foreach (string item in DatabaseMethod.getCategory().Skip(1))
            {
                allCategory.Items.Add(item);
            }
        }

        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowDialogCategory(true, DPSecureApp.Resources.Resources.strAddCategory);
        }

        private void ModifyBtn_Click(object sender, RoutedEventArgs e)
        {
            if (allCategory.SelectedIndex < 0)
            {
                return;
            }
            ShowDialogCategory(false, DPSecureApp.Resources.Resources.strModifyCategory);
        }

        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (allCategory.SelectedIndex < 0)
            {
                return;
            }
            DatabaseMethod.deleteCategory(allCategory.SelectedItem.ToString());
            allCategory.Items.Remove(allCategory.SelectedItem);
            DPSecureApp.global_var.Gtracker.trackEventAsync(TrackingClasses.Category.OwnerCategory, TrackingClasses.Action.OC_DeleteCategory);
            DPSecureApp.global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.DeleteCategory } }, TrackingClasses_GA4.EventName.OwnerCategory);
        }

        private void ShowDialogCategory(bool isAdd, string title)
        {
            DialogCategory content = new DialogCategory();
            if (!isAdd)
            {
                content.EditName.Text = allCategory.SelectedItem.ToString();
            }
            SettingLink.ShowNameDialog(this, title, content, () => content.OkButton_Click(isAdd, allCategory));
        }
    }
}
