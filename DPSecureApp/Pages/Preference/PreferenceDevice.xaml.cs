/*
 * Preference page for device options, each stored in the registry through Common_Function and
 * mirrored into global_var for the running session. The Loaded handler rebuilds every check icon
 * from the registry. Each toggle handler reads the stored value, writes the flipped value, updates
 * global_var and the icon, and reports the change to the UA and GA4 trackers. The default-password
 * panel pairs a DefaultPassword flag with a stored Words value. That value is edited through a
 * Modify, then Save or Cancel sequence, and Save stores the text encrypted by DeviceMgt.Encypt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;
using FirstFloor.ModernUI.Windows;
using System.Windows.Media;

namespace DPSecureApp.Pages.Preference
{
    /// <summary>
    /// PreferenceDevice.xaml 的互動邏輯
    /// </summary>
    public partial class PreferenceDevice : UserControl
    {
        /// <summary>
        /// The registry accessor used for every read and write on this page.
        /// </summary>
        Common.Common_Function common = new Common.Common_Function();

        public PreferenceDevice()
        {
            InitializeComponent();
            // AutoUnlockPanel is hidden at construction, and no handler here shows it again.
            this.AutoUnlockPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Checked buttons get the check-mark geometry in blue #007AFF, and unchecked ones the
        /// empty-mark geometry in grey #8e8e93; a new brush is created on each call.
        /// </summary>
        private void ChangeIcon(ModernButton btn, bool isChecked)
        {
            if (isChecked)
            {
                btn.IconData = Geometry.Parse(global_var.CheckedIconData);
                Color FontColor = (Color)ColorConverter.ConvertFromString("#007AFF");
                btn.Foreground = new SolidColorBrush(FontColor);
            }
            else
            {
                btn.IconData = Geometry.Parse(global_var.UnCheckMarkIconData);
                Color FontColor = (Color)ColorConverter.ConvertFromString("#8e8e93");
                btn.Foreground = new SolidColorBrush(FontColor);
            }
        }

        private void AppSettingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The registry is the source of truth on each load; global_var is read only for the
            // backup path, whose default is not stored.
            if (common.getRegistryValue("AutoSyncTime").ToString() == "1")
                ChangeIcon(this.timeSyncBtn, true);
            else
                ChangeIcon(this.timeSyncBtn, false);

            // A DefaultPassword value of "1" shows the password panel, but the Words check below
            // can still hide it.
            if (common.getRegistryValue("DefaultPassword").ToString() == "1")
            {
                PwdBoxPanel.Visibility = Visibility.Visible;
                ChangeIcon(BtnDefaultPWD, true);
            }
            else
            {
                PwdBoxPanel.Visibility = Visibility.Hidden;
                ChangeIcon(BtnDefaultPWD, false);
            }

            // An empty or whitespace Words value wins over the flag: the panel is hidden and
            // DefaultPassword is written back as 0. A stored flag of 1 with no password therefore
            // loads as off.
            if (String.IsNullOrEmpty(common.getRegistryValue("Words").ToString()) || String.IsNullOrWhiteSpace(common.getRegistryValue("Words").ToString()))
            {
                PwdBoxText.Password = "";
                PwdBoxPanel.Visibility = Visibility.Hidden;
                common.setRegistryValue("DefaultPassword", 0);
                ChangeIcon(BtnDefaultPWD, false);
            }
            else
                PwdBoxText.Password = common.getRegistryValue("Words").ToString();

            ChangeIcon(BtnAutoBackup, common.getRegistryValue("AutoBackUp").ToString() == "1");
            ChangeIcon(BtnDeleteFiles, common.getRegistryValue("BackupAndFormat").ToString() == "1");
            ChangeIcon(BtnSecure, common.getRegistryValue("DataEncrypt").ToString() == "1");
            ChangeIcon(BtnPlateDetect, common.getRegistryValue("PlateDetect").ToString() == "1");
            // Only "1" selects user-label naming; any other stored value, including none, selects
            // device ID, so exactly one of the two icons is checked.
            bool byUserLabel = common.getRegistryValue("BackupFolderType").ToString() == "1";
            ChangeIcon(BtnNameDeviceID, !byUserLabel);
            ChangeIcon(BtnNameUserLabel, byUserLabel);
            BackupPathText.Text = global_var.BackupPath;
        }

        /// <summary>
        /// Flips a stored 0/1 option from its stored value, as synctime_BntClick does, and returns
        /// the new state for global_var.
        /// </summary>
        private bool ToggleOption(string name, ModernButton btn)
        {
            // A stored "1" turns the option off and writes 0; any other value, including an empty
            // one, turns it on and writes 1.
            bool isOn = common.getRegistryValue(name).ToString() != "1";
            common.setRegistryValue(name, isOn ? 1 : 0);
            ChangeIcon(btn, isOn);
            return isOn;
        }

        private void TrackOption(string action, string parameter, bool isOn)
        {
            // The UA event gets " ON" or " OFF" as its label, leading space included, while GA4
            // gets the parameter mapped to the ON or OFF setting.
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, action, isOn ? " ON" : " OFF");
            global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object>() { { parameter, isOn ? TrackingClasses_GA4.Setting.ON : TrackingClasses_GA4.Setting.OFF } }, TrackingClasses_GA4.EventName.Preference);
        }

        private void BtnAutoBackup_Click(object sender, RoutedEventArgs e)
        {
            global_var.AutoBackUp = ToggleOption("AutoBackUp", BtnAutoBackup);
            TrackOption(TrackingClasses.Action.Prefer_AutoBackup, TrackingClasses_GA4.EventParameter.AutoBackup, global_var.AutoBackUp);
        }

        private void BtnDeleteFiles_Click(object sender, RoutedEventArgs e)
        {
            global_var.BackupAndFormat = ToggleOption("BackupAndFormat", BtnDeleteFiles);
            TrackOption(TrackingClasses.Action.Prefer_DeleteFiles, TrackingClasses_GA4.EventParameter.BackupAndFormat, global_var.BackupAndFormat);
        }

        private void BtnSecure_Click(object sender, RoutedEventArgs e)
        {
            global_var.DataEncrypt = ToggleOption("DataEncrypt", BtnSecure);
            TrackOption(TrackingClasses.Action.Prefer_Secure, TrackingClasses_GA4.EventParameter.SecureData, global_var.DataEncrypt);
        }

        /// <summary>
        /// The UA tracker has no plate action; only GA4 gets the event.
        /// </summary>
        private void BtnPlateDetect_Click(object sender, RoutedEventArgs e)
        {
            global_var.PlateDetect = ToggleOption("PlateDetect", BtnPlateDetect);
            global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.Detection, global_var.PlateDetect ? TrackingClasses_GA4.Setting.PlateON : TrackingClasses_GA4.Setting.PlateOFF } }, TrackingClasses_GA4.EventName.Preference);
        }

        /// <summary>
        /// Stored as NamingMethodSetting's number, which USBCamera reads back as backupFolderType
        /// "0" (device ID) or "1" (user label).
        /// </summary>
        private void BtnNaming_Click(object sender, RoutedEventArgs e)
        {
            // sender is compared by reference, so any sender other than BtnNameUserLabel selects
            // device ID.
            TrackingClasses_GA4.NamingMethodSetting naming = sender == BtnNameUserLabel ? TrackingClasses_GA4.NamingMethodSetting.UserName : TrackingClasses_GA4.NamingMethodSetting.DeviceID;
            // The registry gets the enum's number as an int, and global_var.backupFolderType gets
            // the same number as a string.
            common.setRegistryValue("BackupFolderType", (int)naming);
            global_var.backupFolderType = ((int)naming).ToString();
            ChangeIcon(BtnNameDeviceID, naming == TrackingClasses_GA4.NamingMethodSetting.DeviceID);
            ChangeIcon(BtnNameUserLabel, naming == TrackingClasses_GA4.NamingMethodSetting.UserName);
            // GA4 receives the enum name, not its number.
            global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.NamingMethod, naming.ToString() } }, TrackingClasses_GA4.EventName.Preference);
        }

        /// <summary>
        /// The chosen folder takes effect at the next backup, which reads global_var.BackupPath.
        /// </summary>
        private void BtnBackupPath_Click(object sender, RoutedEventArgs e)
        {
            // The folder browser opens at the current backup path; cancelling it leaves the
            // registry, global_var and the text unchanged.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = DPSecureApp.Resources.Resources.Msg_SelectBackupPath;
            dialog.SelectedPath = global_var.BackupPath;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Stored in the registry for later runs, and in global_var for the current
                // session.
                common.setRegistryValue("BackupPath", dialog.SelectedPath);
                global_var.BackupPath = dialog.SelectedPath;
                BackupPathText.Text = dialog.SelectedPath;

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_Path);
                global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.PathofBackup } }, TrackingClasses_GA4.EventName.Preference);
            }
        }

        private void synctime_BntClick(object sender, RoutedEventArgs e)
        {
            // Works like ToggleOption: a stored "1" turns auto sync off, and any other value turns
            // it on, with both trackers told the new state.
            if (common.getRegistryValue("AutoSyncTime").ToString() == "1")
            {
                common.setRegistryValue("AutoSyncTime", 0);
                global_var.AutoSyncTime = false;
                ChangeIcon(this.timeSyncBtn, false);

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_AutoSync, " OFF");
                global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.AutoSync, TrackingClasses_GA4.Setting.OFF } }, TrackingClasses_GA4.EventName.Preference);
            }
            else
            {
                common.setRegistryValue("AutoSyncTime", 1);
                global_var.AutoSyncTime = true;
                ChangeIcon(this.timeSyncBtn, true);

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Preference, TrackingClasses.Action.Prefer_AutoSync, " ON");
                global_var.GA4tracker.trackEventAsync(new System.Collections.Generic.Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.AutoSync, TrackingClasses_GA4.Setting.ON } }, TrackingClasses_GA4.EventName.Preference);
            }
        }

        private void BtnDefaultPWD_Click(object sender, RoutedEventArgs e)
        {
            // Turning the option off also clears the box and the stored Words. Turning it back on
            // therefore starts with no password, and if none is saved, the next load resets
            // DefaultPassword to 0.
            if (common.getRegistryValue("DefaultPassword").ToString() == "1")
            {
                PwdBoxText.Password = "";
                common.setRegistryValue("Words", "");

                common.setRegistryValue("DefaultPassword", 0);
                PwdBoxPanel.Visibility = Visibility.Hidden;
                global_var.UseDefaultPwd = false;
                ChangeIcon(BtnDefaultPWD, false);
            }
            else
            {
                // Turning the option on only shows the panel; no password is stored until
                // BtnPwdSave runs.
                common.setRegistryValue("DefaultPassword", 1);
                PwdBoxPanel.Visibility = Visibility.Visible;
                global_var.UseDefaultPwd = true;
                ChangeIcon(BtnDefaultPWD, true);
            }
        }

        private void BtnPwdModify_Click(object sender, RoutedEventArgs e)
        {
            // Enters edit mode: the box is enabled and its text selected so typing replaces it,
            // and Save and Cancel take the place of Modify.
            BtnPwdModify.Visibility = System.Windows.Visibility.Collapsed;
            PwdBoxText.IsEnabled = true;
            PwdBoxText.Focus();
            PwdBoxText.SelectAll();

            BtnPwdSave.Visibility = Visibility.Visible;
            BtnPwdCancel.Visibility = Visibility.Visible;
        }

        private void BtnPwdSave_Click(object sender, RoutedEventArgs e)
        {
            // Leaves edit mode before the write, whether or not anything changed.
            BtnPwdSave.Visibility = System.Windows.Visibility.Collapsed;
            BtnPwdCancel.Visibility = System.Windows.Visibility.Collapsed;
            BtnPwdModify.Visibility = Visibility.Visible;
            PwdBoxText.IsEnabled = false;
            // Writes only when the box differs from the stored value; a blank or whitespace entry
            // stores "", and any other entry is stored encrypted.
            if (PwdBoxText.Password != common.getRegistryValue("Words").ToString())
            {
                if (String.IsNullOrWhiteSpace(PwdBoxText.Password) || String.IsNullOrEmpty(PwdBoxText.Password))
                    common.setRegistryValue("Words", "");
                else
                    common.setRegistryValue("Words", DeviceMgt.Encypt(PwdBoxText.Password));
            }
        }

        private void BtnPwdCancel_Click(object sender, RoutedEventArgs e)
        {
            // Restores the buttons and locks the box without reloading it, so typed text stays
            // visible while the registry keeps the old value until the next load.
            BtnPwdSave.Visibility = System.Windows.Visibility.Collapsed;
            BtnPwdCancel.Visibility = System.Windows.Visibility.Collapsed;
            BtnPwdModify.Visibility = Visibility.Visible;
            PwdBoxText.IsEnabled = false;
        }
    }
}
