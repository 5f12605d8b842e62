/*
 * Edits the list of category names on the file-management page, either adding a new name or
 * renaming the selected one. It keeps three copies in step: the category table in the SQLite
 * database, the shared global_var.totalCategoryQueryItemList, and the ListBox the caller passes
 * in. OkButton_Click picks addItem or updateItem and returns whether the host dialog may close.
 * TextBox_TextChanged updates isCategoryNameValid as the user types, and neither edit path changes
 * anything while it is false. Empty and duplicate names bring up a modal warning owned by the
 * dialog's window; a rename also rewrites every data record that lists the old category and starts
 * a background refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using FirstFloor.ModernUI.Windows.Controls;
using System.Text.RegularExpressions;
using System.Data.SQLite;
using DPSecureApp.BackUpProc;

namespace DPSecureApp.Pages.FileManage
{
    /// <summary>
    /// Interaction logic for DialogCategory.xaml
    /// </summary>
    public partial class DialogCategory : UserControl
    {
        /// <summary>
        /// Database helper that runs every SQL command here against global_var.DB_Name.
        /// </summary>
        private DatabaseStructure DB = new DatabaseStructure();
        /// <summary>
        /// False while the name holds a character not allowed in file names; addItem and updateItem
        /// then change nothing and return false, so the dialog stays open.
        /// </summary>
        private bool isCategoryNameValid = true;
        public DialogCategory()
        {
            InitializeComponent();
            // Focus is set on Loaded because the text box cannot take keyboard focus before the
            // control is shown.
            Loaded += OnLoaded;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(CateBox);
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal: a'b becomes
        /// a''b. A null value is returned as null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Adds the typed name as a new category and returns true only when it was added, which
        /// lets the caller close the dialog. An invalid name returns false with no message; the red
        /// border set by TextBox_TextChanged is the only sign. The database row is written first,
        /// then the shared query list, then the ListBox, so all three hold the new name.
        /// </summary>
        public bool addItem(ListBox allCategory)
        {
            //// Add Category
            if (isCategoryNameValid)
            {
                // check category for no word.
                if (CateBox.Text == "")
                {
                    // create dialog
                    DialogText d2 = new DialogText();
                    d2.MsgText.Text = DPSecureApp.Resources.Resources.Msg_CategoryEmpty;
                    ModernDialog dialogWarning = new ModernDialog
                    {
                        Title = DPSecureApp.Resources.Resources.strCategory,
                        Content = d2,
                        SizeToContent = SizeToContent.WidthAndHeight,
                    };
                    Button confirmButton = new Button
                    {
                        Content = DPSecureApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    dialogWarning.Buttons = new Button[] { confirmButton };
                    confirmButton.Click += (ss, ee) => { dialogWarning.Close(); };
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();
                    return false;
                }
                // If the same Category name exist, show alret and return
                if (allCategory.Items.Contains(CateBox.Text))
                {
                    // create dialog
                    DialogText d2 = new DialogText();
                    // Items.Contains compares strings exactly, so a name that differs only in
                    // case, such as Work and work, counts as new.
                    d2.MsgText.Text = DPSecureApp.Resources.Resources.Msg_CategoryExist;
                    ModernDialog dialogWarning = new ModernDialog
                    {
                        Title = DPSecureApp.Resources.Resources.strCategory,
                        Content = d2,
                        SizeToContent = SizeToContent.WidthAndHeight,
                    };
                    Button confirmButton = new Button
                    {
                        Content = DPSecureApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    dialogWarning.Buttons = new Button[] { confirmButton };
                    confirmButton.Click += (ss, ee) => { dialogWarning.Close(); };
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();
                    // Focus returns to the text box with its text selected so the user can retype
                    // the name at once.
                    CateBox.Focus();
                    CateBox.SelectAll();
                    return false;
                }
                // add category to category list
                string sqlCommand = "INSERT INTO " + global_var.CATEGORY_TABLE + " (CATEGORY) VALUES ('" + EscapeSqlText(CateBox.Text) + "');";
                DB.SQLiteCmdExecution(global_var.DB_Name, sqlCommand); //saveDataToDB, and update this Data to classArray
                // The new entry starts unchecked, so it is not part of any active category filter.
                global_var.totalCategoryQueryItemList.Add(new ComboBoxQueryItem() { ItemName = CateBox.Text, IsChecked = false});
                allCategory.Items.Add(CateBox.Text);
                CateBox.Text = "";
            }
            // Here isCategoryNameValid is either false, with nothing done, or true after the name
            // was added, so it is the result.
            return isCategoryNameValid;
        }

        /// <summary>
        /// Renames the category selected in the ListBox to the typed name and returns true when
        /// done; the caller must have a selection, since SelectedItem is read at once. Renaming to
        /// the same name is refused by the duplicate check, because the old name is still in the
        /// list. The three lists hold, for each matching data record, the rewritten category text
        /// plus the CAMERA and URL values that identify the row for the later UPDATE.
        /// </summary>
        public bool updateItem(ListBox allCategory)
        {
            string currentCategoryItemName = allCategory.SelectedItem.ToString();
            List<string> dataCategory = new List<string>();
            List<string> dataCamera = new List<string>();
            List<string> dataURL = new List<string>();

            string newCategoryItemName = CateBox.Text;
            // An empty name or one marked invalid keeps the dialog open, as in addItem.
            if (newCategoryItemName == "" || !isCategoryNameValid)
            {
                return false;
            }
            // If the same Category name exist, show alret and return
            if (allCategory.Items.Contains(CateBox.Text))
            {
                // create dialog
                DialogText d2 = new DialogText();
                d2.MsgText.Text = DPSecureApp.Resources.Resources.Msg_CategoryExist;
                ModernDialog dialogWarning = new ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.strCategory,
                    Content = d2,
                    SizeToContent = SizeToContent.WidthAndHeight,
                };
                Button confirmButton = new Button
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                };
                dialogWarning.Buttons = new Button[] { confirmButton };
                confirmButton.Click += (ss, ee) => { dialogWarning.Close(); };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();
                CateBox.Focus();
                CateBox.SelectAll();
                return false;
            }

            // update Category for the full item that using this Category
            string sqlCommand = "UPDATE " + global_var.CATEGORY_TABLE + " SET CATEGORY = '" + EscapeSqlText(newCategoryItemName) + "' WHERE CATEGORY = '" + EscapeSqlText(currentCategoryItemName) + "'";
            DB.SQLiteCmdExecution(global_var.DB_Name, sqlCommand);
            var item = new ComboBoxQueryItem();
            item.ItemName = newCategoryItemName;
            item.IsChecked = false;
            // The shared list is addressed one position past the ListBox index: renaming ListBox
            // row 0 replaces list entry 1. The replacement entry is unchecked.
            global_var.totalCategoryQueryItemList[allCategory.SelectedIndex + 1] = item;

            // replace the item in the full item that using this Category
            sqlCommand = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE CATEGORY LIKE '%" + EscapeSqlText(currentCategoryItemName) + "%';";
            // LIKE with % on both sides returns every record whose CATEGORY text contains the old
            // name anywhere, so the loop below decides which entries really match.
            SQLiteDataReader rdr = DB.SQLiteCmdResultData(global_var.DB_Name, sqlCommand);
            while (rdr.Read())
            {
                string newCategoryList = rdr["CATEGORY"].ToString();
                // A record holding only this category takes the whole new name; in a comma-separated
                // list only the entries equal to it are renamed, so a longer name that contains it
                // (or one LIKE matched regardless of case) keeps its text.
                if (newCategoryList == currentCategoryItemName)
                {
                    newCategoryList = newCategoryItemName;
                }
                else
                {
                    // Example, renaming Home to House: "Home, Work,Home2" splits into "Home", "
                    // Work" and "Home2". Only the first trims to Home and becomes House, giving
                    // "House, Work,Home2". Replace keeps an entry's spaces, so " Home" becomes "
                    // House".
                    newCategoryList = string.Join(",", Array.ConvertAll(newCategoryList.Split(','), name => name.Trim() == currentCategoryItemName ? name.Replace(currentCategoryItemName, newCategoryItemName) : name));
                }
                dataCategory.Add(newCategoryList);
                dataCamera.Add(rdr["CAMERA"].ToString());
                dataURL.Add(rdr["URL"].ToString());
            }
            // All rows are buffered and the reader closed before any UPDATE runs, so no write
            // happens while the SELECT is still open on the same table.
            rdr.Close();

            for (int i = 0; i < dataCategory.Count; ++i)
            {
                // Each record is found by its URL and CAMERA pair, and every row sharing that pair
                // gets the same new category text.
                sqlCommand = "UPDATE " + global_var.DATA_TABLE + " SET CATEGORY = '" + EscapeSqlText(dataCategory[i]) + "' WHERE URL = '" + EscapeSqlText(dataURL[i]) +
                    "' AND CAMERA = '" + EscapeSqlText(dataCamera[i]) + "';";
                DB.SQLiteCmdExecution(global_var.DB_Name, sqlCommand);
            }

            // The ListBox row is replaced in place, so the renamed category keeps its position.
            allCategory.Items[allCategory.SelectedIndex] = newCategoryItemName;
            // Every filter entry is unchecked and category querying is turned off, so the
            // refreshed view lists data without a category filter.
            for (int i = 0; i < global_var.totalCategoryQueryItemList.Count; ++i)
            {
                global_var.totalCategoryQueryItemList[i].IsChecked = false;
            }
            global_var.isCategoryQuery = false;
            // RunWorkerAsync throws on a BackgroundWorker that is still running, so a refresh
            // already in progress is left to finish instead of being started again.
            if (!FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy)
            {
                FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync(); // for fixing multi backgroundworker issue.
            }
            return true;
        }

        /// <summary>
        /// Returns true after a successful add or rename, so the host dialog may close. It returns
        /// false after a rejected name, which keeps the dialog open.
        /// </summary>
        public bool OkButton_Click(bool isAdd, ListBox allCategory)
        {
            bool b_close = false;
            if (isAdd)
            {
                b_close = addItem(allCategory);
            }
            else
            {
                b_close = updateItem(allCategory);
            }
            return b_close;
        }
        /// <summary>
        /// The pattern matches any one of backslash, slash, colon, asterisk, question mark, double
        /// quote, less-than, greater-than and pipe. For example, "a/b" turns the border red and
        /// blocks saving until the slash is removed. ClearValue restores the border the style gives
        /// instead of setting a fixed color.
        /// </summary>
        private void TextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            // Marks the characters that are not allowed in file names until the text is
            // corrected.
            Regex reg = new Regex("[\\\\/:*?\"<>|]");

            if (reg.IsMatch(CateBox.Text))
            {
                CateBox.BorderBrush = Brushes.Red;
                isCategoryNameValid = false;
            }
            else
            {
                CateBox.ClearValue(BorderBrushProperty);
                isCategoryNameValid = true;
            }
        }
    }
}
