/*
 * Shows a device's product name, its latest firmware version and the release notes for that
 * version, and opens the full version history on request. The constructor looks the model up in
 * FirmwareManager's release-note table and treats the first entry in the model's list as the
 * latest release. It picks the notes in the user's language, or in en-US otherwise, and writes
 * them as a numbered list. The stored model name is later handed to ReleaseNote when the history
 * dialog is opened.
 */
using DPSecureApp.Resources;
using FirstFloor.ModernUI.Windows.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DPSecureApp.Pages.NewTools
{
    /// <summary>
    /// FirmwareInformation.xaml 的互動邏輯
    /// </summary>
    public partial class FirmwareInformation : UserControl
    {
        string modelName = "";
        public FirmwareInformation(string modelName, string productName, string latestFWVer)
        {
            InitializeComponent();
            string lang = global_var.UserLanguage;
            this.modelName = modelName;
            deviceProductName.Text = productName;
            latestVersion.Text = "v" + latestFWVer;

            List<FirmwareManager.FirmwareReleaseNoteInfo> releaseNotesList = null;
            // A model with no release notes leaves releaseContent empty; the name and version
            // fields are already filled.
            if (!FirmwareManager.releaseNoteIniContent.DriveProBody.TryGetValue(modelName, out releaseNotesList))
                return;
            FirmwareManager.FirmwareReleaseNoteInfo latestRleaseInfo = releaseNotesList[0];
            List<string> langList = null;
            if (!latestRleaseInfo.note.TryGetValue(lang, out langList))
                langList = latestRleaseInfo.note["en-US"];

            // Each note is numbered from 1 and ends with a newline, so notes ["A", "B"] become "1.
            // A\n2. B\n".
            for (int i = 0; i < langList.Count; i++)
            {
                releaseContent.Text += (i + 1).ToString();
                releaseContent.Text += ". ";
                releaseContent.Text += langList[i];
                releaseContent.Text += "\n";
            }
        }

        private void VersionHistory_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ModernDialog dialogReleaseNote = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strVersionHistory,
                Content = new ReleaseNote.ReleaseNote(modelName),
                SizeToContent = SizeToContent.WidthAndHeight
            };
            Button btn_OK = new Button
            { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            btn_OK.Click += (ss, ee) =>
            {
                dialogReleaseNote.Close();
            };
            dialogReleaseNote.Buttons = new Button[] { btn_OK };
            // The window hosting this control closes before the history dialog opens, so only the
            // modal dialog remains.
            Window.GetWindow(this).Close();
            dialogReleaseNote.ShowDialog();
        }
    }
}
