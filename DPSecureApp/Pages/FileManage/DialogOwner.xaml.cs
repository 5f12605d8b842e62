using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Data.SQLite;

namespace DPSecureApp.Pages.FileManage
{
    public partial class DialogOwner : UserControl
    {
        /// <summary>
        /// Shared helper that runs the SQL text built below against global_var.DB_Name.
        /// </summary>
        DPSecureApp.BackUpProc.DatabaseStructure DB = new DPSecureApp.BackUpProc.DatabaseStructure();
        /// <summary>
        /// Set by TextBox_TextChanged: false while the name holds a character not allowed in file
        /// names, which blocks the add.
        /// </summary>
        bool isOwnerNameValid = true;

        public DialogOwner()
        {
            InitializeComponent();

            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(OwnerBox);
        }

        /// <summary>
        /// Doubles single quotes so a name like O'Neil stays inside the quoted SQL literal; null
        /// passes through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns false to keep the dialog open after a warning or while the name is marked
        /// invalid; returns true when the owner was added.
        /// </summary>
        public bool addItem(ListBox allOwner)
        {
            if (isOwnerNameValid)
            {
                // An empty name is rejected before the duplicate check; whitespace-only names are
                // not caught here.
                if(OwnerBox.Text == "")
                {
                    DialogText dialogMsgText = new DialogText();
                    dialogMsgText.MsgText.Text = DPSecureApp.Resources.Resources.Msg_OwnerEmpty;
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog dialogWarning = new FirstFloor.ModernUI.Windows.Controls.ModernDialog
                    {
                        Title = DPSecureApp.Resources.Resources.strOwner,
                        Content = dialogMsgText,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    // add a confirm button to the dialog
                    Button dialogWarningBtn = new Button { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
                    dialogWarning.Buttons = new Button[] {
                        dialogWarningBtn
                    };
                    dialogWarningBtn.Click += (ss, ee) =>
                    {
                        dialogWarning.Close();
                    };
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();

                    return false;
                }

                // Duplicate check is an exact, case-sensitive match against the strings in the
                // list box.
                if (allOwner.Items.Contains(OwnerBox.Text))
                {
                    DialogText dialogMsgText = new DialogText();
                    dialogMsgText.MsgText.Text = DPSecureApp.Resources.Resources.Msg_OwnerExist;
                    FirstFloor.ModernUI.Windows.Controls.ModernDialog dialogWarning = new FirstFloor.ModernUI.Windows.Controls.ModernDialog
                    {
                        Title = DPSecureApp.Resources.Resources.strOwner,
                        Content = dialogMsgText,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                    // add a confirm button to the dialog
                    Button dialogWarningBtn = new Button { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
                    dialogWarning.Buttons = new Button[] {
                        dialogWarningBtn
                    };
                    dialogWarningBtn.Click += (ss, ee) =>
                    {
                        dialogWarning.Close();
                    };
                    dialogWarning.Owner = Window.GetWindow(this);
                    dialogWarning.ShowDialog();

                    OwnerBox.Focus();
                    OwnerBox.SelectAll();

                    return false;
                }
                else
                {
                    // The owner is written to the database first, then to the shared query list
                    // and the visible list, so all three hold the same name.
                    string sql = "INSERT INTO " + global_var.OWNER_TABLE + " (OWNER) VALUES ('" + EscapeSql(OwnerBox.Text) + "');";
                    DB.SQLiteCmdExecution(global_var.DB_Name, sql);
                    global_var.totalOwnerQueryItemList.Add(new ComboBoxQueryItem { ItemName = OwnerBox.Text, IsChecked = false });
                    allOwner.Items.Add(OwnerBox.Text);
                    // Clearing the box lets the next owner be typed while the dialog stays open.
                    OwnerBox.Text = "";
                }
            }
            return isOwnerNameValid;
        }

        /// <summary>
        /// Renames the selected owner everywhere: the owner table, the shared query list, the
        /// AgentID of recordings that hold the name, and the list box. Requires a selected item,
        /// since SelectedItem is dereferenced right away.
        /// </summary>
        public bool updateItem(ListBox allOwner)
        {
            string selectItemOwner = allOwner.SelectedItem.ToString();
            List<string> AgentID_List = new List<string>();
            List<string> Camera_List = new List<string>();
            List<string> URL_List = new List<string>();
            string modifyOwnerName = OwnerBox.Text;

            Console.WriteLine("selectItemOwner = {0}, modifyOwnerName = {1}", selectItemOwner, modifyOwnerName);
            
            // An empty name or one marked invalid keeps the dialog open, as in addItem.
            if (modifyOwnerName == "" || !isOwnerNameValid)
            {
                return false;
            }
            // Keeping the old name unchanged also counts as a duplicate, because the selected item
            // itself is in the list.
            if (allOwner.Items.Contains(OwnerBox.Text))
            {
                DialogText dialogMsgText = new DialogText();
                dialogMsgText.MsgText.Text = DPSecureApp.Resources.Resources.Msg_OwnerExist;
                FirstFloor.ModernUI.Windows.Controls.ModernDialog dialogWarning = new FirstFloor.ModernUI.Windows.Controls.ModernDialog
                {
                    Title = DPSecureApp.Resources.Resources.strOwner,
                    Content = dialogMsgText,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                // add a confirm button to the dialog
                Button dialogWarningBtn = new Button { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
                dialogWarning.Buttons = new Button[] {
                    dialogWarningBtn
                };
                dialogWarningBtn.Click += (ss, ee) =>
                {
                    dialogWarning.Close();
                };
                dialogWarning.Owner = Window.GetWindow(this);
                dialogWarning.ShowDialog();

                OwnerBox.Focus();
                OwnerBox.SelectAll();

                return false;
            }
            else
            {
                string sql = "UPDATE " + global_var.OWNER_TABLE + " SET OWNER = '" + EscapeSql(modifyOwnerName) + "' WHERE OWNER = '" + EscapeSql(selectItemOwner) + "'";

                DB.SQLiteCmdExecution(global_var.DB_Name, sql);

                ComboBoxQueryItem queryItem = new ComboBoxQueryItem();
                queryItem.ItemName = modifyOwnerName;
                queryItem.IsChecked = false;
                // The query list is offset by one from the list box, so list box index 0 maps to
                // query item 1.
                global_var.totalOwnerQueryItemList[allOwner.SelectedIndex + 1] = queryItem;

                // Modify data table rows whose AgentID contains selectItemOwner, to contain modifyOwnerName
                sql = "SELECT * FROM " + global_var.DATA_TABLE + " WHERE AgentID LIKE '%" + EscapeSql(selectItemOwner) + "%';";
                // LIKE '%name%' also matches AgentIDs where the old name is only part of a longer
                // value, so the loop below tells these cases apart.
                SQLiteDataReader reader = DB.SQLiteCmdResultData(global_var.DB_Name, sql);

                while (reader.Read())
                {
                    string AgentID = reader["AgentID"].ToString();
                    // An AgentID holding only this owner is replaced outright.
                    if (AgentID == selectItemOwner) // equal
                    {
                        AgentID = modifyOwnerName;
                    }
                    else // not equal
                    {
                        // In a comma-separated AgentID only the entries equal to the old name are
                        // renamed; for example, with "Al" renamed to "Bob", "Al,Ann,Alan" becomes
                        // "Bob,Ann,Alan".
                        AgentID = string.Join(",", Array.ConvertAll(AgentID.Split(','), name => name.Trim() == selectItemOwner ? name.Replace(selectItemOwner, modifyOwnerName) : name));
                    }
                    AgentID_List.Add(AgentID);
                    Camera_List.Add(reader["CAMERA"].ToString());
                    URL_List.Add(reader["URL"].ToString());
                }
                // The reader is closed before the updates below run, because the new AgentIDs were
                // first collected into the lists.
                reader.Close();

                // Update AgentID
                for (int i = 0; i < AgentID_List.Count; i++)
                {
                    // Each row is identified by URL and CAMERA together.
                    sql = "UPDATE " + global_var.DATA_TABLE + " SET AgentID = '" + EscapeSql(AgentID_List[i]) + "' WHERE URL = '" + EscapeSql(URL_List[i]) + "' AND CAMERA = '" + EscapeSql(Camera_List[i]) + "';";
                    DB.SQLiteCmdExecution(global_var.DB_Name, sql);
                }

                // Replace the selected owner in the list
                allOwner.Items[allOwner.SelectedIndex] = modifyOwnerName;

                // isChecked to false for totalOwnerQueryItemList
                for (int i = 0; i < global_var.totalOwnerQueryItemList.Count; i++)
                {
                    // Any active owner filter is cleared, because the checked items could refer to
                    // the old name.
                    global_var.totalOwnerQueryItemList[i].IsChecked = false;
                }

                global_var.isOwnerQuery = false;
                // Update data in dataListView
                if (!FileManageLayout.refreshDataListViewBackgroundWorker.IsBusy)
                {
                    // The refresh is skipped if one is already running, so that run may show data
                    // from before the rename.
                    FileManageLayout.refreshDataListViewBackgroundWorker.RunWorkerAsync();
                }
            }

            return true;
        }
        
        /// <summary>
        /// isAdd true adds, false renames; the caller should close the dialog only when this
        /// returns true.
        /// </summary>
        public bool OkButton_Click(bool isAdd, ListBox allOwner) // false --> edit; true -->Add
        {
            bool returnValue = false;

            if (isAdd)
            {
                returnValue = addItem(allOwner); // Wait return True, then close dialog
            }
            else
            {
                returnValue = updateItem(allOwner); // Wait return True, then close dialog
            }
            

            return returnValue;
        }

        // Detect invalid characters in the owner name
        private void TextBox_TextChanged(object sender, RoutedEventArgs e)
        {
            // Flags the characters \ / : * ? " < > |, which are the ones Windows file names
            // forbid.
            var regex = new Regex(@"[\\\/:*?""<>|]");
            if (regex.IsMatch(OwnerBox.Text))
            {
                OwnerBox.BorderBrush = Brushes.Red;
                isOwnerNameValid = false;
            }
            else
            {
                OwnerBox.ClearValue(BorderBrushProperty);
                isOwnerNameValid = true;
            }
        }
    }
}
