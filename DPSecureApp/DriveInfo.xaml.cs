/*
 * Drives one connected camera's status card. Outer code pushes in the name, serial, firmware,
 * storage, battery, team-sync and backup details through mostly write-only properties, and the
 * card's buttons open the disk, buzz the camera, rename it, back it up, switch it to webcam mode,
 * test the webcam and format it. Each button handler finds its camera again by matching dvcSN
 * against a snapshot of USBCamera.CamerasList, so DriveSNInfo must be set first; when no camera
 * matches, those handlers skip their device work. Slow device calls run on background tasks or
 * threads and are awaited on the UI thread before controls change. Backup results go into a SQLite
 * file through SQL text built with the two escaping helpers, and a timer scrolls device names that
 * are wider than their label.
 */
using DPSecureApp.BackUpProc;
using DPSecureApp.Pages;
using DPSecureApp.Pages.NewTools;
using DPSecureApp.Pages.Status;
using Microsoft.AppCenter.Crashes;
using Sentry;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace DPSecureApp
{
    /// <summary>
    /// DriveInfo.xaml 的互動邏輯
    /// </summary>
    public partial class DriveInfo : UserControl, IComponentConnector
    {
        /// <summary>
        /// Serial key for this card. Every handler compares it with camera.uuid to find the
        /// matching USBCamera.DPBInfo, so it must be set through DriveSNInfo before any button can
        /// act.
        /// </summary>
        private string dvcSN = "";                                                              // 儲存 Device UID
        /// <summary>
        /// Holds the firmware text as displayed, which DriveFWInfo may already have cut to its
        /// first two dot-separated parts.
        /// </summary>
        private string dvcFWVer = "";
        /// <summary>
        /// This is the working copy that the marquee timer scrolls, so while scrolling it holds
        /// only the visible tail of the name, not the whole name.
        /// </summary>
        private string dvcDeviceName = "";                                                      // 儲存 Device 名稱
        /// <summary>
        /// The full name is restored after scrolling and is the text measured to decide whether
        /// scrolling is needed.
        /// </summary>
        private string oriDvcDeviceName = "";                                                   // 原始的 Device 名稱
        public int DriveInfo_DevNum;

        /// <summary>
        /// Backup progress view hosted in BackupModernFrame. The Backup* properties below forward
        /// into it, and UserControl_LayoutUpdated polls its isBackupStopClick flag.
        /// </summary>
        private BackupDialog backupDialog = new BackupDialog();
        /// <summary>
        /// Webcam switching view hosted in WebcamSwitchingFrame; BtnWebcam_Click moves it between
        /// states through UpdateWebCamDialogUI.
        /// </summary>
        private WebCamDialog webcamDialog = new WebCamDialog();

        /// <summary>
        /// Start time of the current backup, formatted when the start button runs and written to
        /// the database and the label once the backup ends.
        /// </summary>
        private string lastBackupDate = "";
        private readonly static string DB_Name = "data.db";
        /// <summary>
        /// Static, so it is shared by all cards, and it is replaced by a new DatabaseStructure on
        /// each database write.
        /// </summary>
        private static BackUpProc.DatabaseStructure DB;

        /// <summary>
        /// True only when the full name measures wider than the label; the mouse handlers start the
        /// marquee only in that case.
        /// </summary>
        private bool isNeedMarquee;
        /// <summary>
        /// Copy of the last percentage pushed into backupDialog, which ProcessBackupResult compares
        /// with 100.
        /// </summary>
        private int backupProcProgress;
        /// <summary>
        /// Last backup status pushed in. It decides the result text and whether the backup start
        /// panel may reappear.
        /// </summary>
        private BackUpProc.BackupProcStatus updateBackupUI;

        /// <summary>
        /// Each tick drops one leading character, so a long name scrolls at four characters per
        /// second.
        /// </summary>
        private DispatcherTimer deviceLabelMarqueeTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(250) };

        private double driveFreeSpaceInGB;
        private UInt32 driveRemainingSeconds;
        private const int CountTime = 10;

        private ModernDialog webcamAskDialog = new ModernDialog();
        private ModernDialog webcamTutorialDialog = new ModernDialog();

        /// <summary>
        /// Counts repeated readings per battery level so DriveBatteryLevel can ignore a level until
        /// it has been seen several times; nothing here clears the counts.
        /// </summary>
        private Dictionary<DriveProBody.DPBClass.BATTERYLEVEL, int> batteryLevelCollection = new Dictionary<DriveProBody.DPBClass.BATTERYLEVEL, int>();
        /// <summary>
        /// Flipped on every battery-level update so that charging levels alternate between two
        /// images.
        /// </summary>
        private bool flashStatus = true;
        /// <summary>
        /// Level currently displayed; it stays INVALID until some level has been counted often
        /// enough.
        /// </summary>
        private DriveProBody.DPBClass.BATTERYLEVEL lastBatteryLevel = DriveProBody.DPBClass.BATTERYLEVEL.INVALID;

        private String diskletter = "";

        public DriveInfo()
        {
            InitializeComponent();

            // In lite mode the backup start button frame is hidden from creation, although
            // DriveFirstDraw still calls the start handler without checking islite.
            if (global_var.islite)
            {
                BackupStartBtnFrame.Visibility = Visibility.Hidden;
            }

            deviceSize.Width = 710;
            BackupModernFrame.Content = backupDialog;
            WebcamSwitchingFrame.Content = webcamDialog;

            // Both battery views stay hidden until DriveBatteryLevel or DriveBatteryCapacity
            // receives a usable value.
            batteryProgressBar.Visibility = Visibility.Hidden;
            batteryPanel.Visibility = Visibility.Hidden;

            isNeedMarquee = false;
            // The timer is started and stopped only by the mouse handlers on the name label.
            deviceLabelMarqueeTimer.Tick += deviceLabelMarqueeTimer_Tick;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ActualWidth is known only after layout, so the width check runs here rather than in
            // the constructor, using the label's own font for the measurement.
            if (MeasureString(oriDvcDeviceName).Width > DeviceLabelName.ActualWidth)
                isNeedMarquee = true;
        }

        private void deviceLabelMarqueeTimer_Tick(object sender, EventArgs e)
        {
            // Marquee step: an emptied working copy starts over from the full name, otherwise the
            // first character is dropped. For ABC the ticks show BC, C, an empty label, then ABC
            // again, one step every 250 ms.
            if (dvcDeviceName == "")
                dvcDeviceName = oriDvcDeviceName;
            else
                dvcDeviceName = dvcDeviceName.Substring(1, dvcDeviceName.Length - 1);

            DeviceLabelName.Text = dvcDeviceName;
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            // ToList takes a snapshot of the camera list before searching. FirstOrDefault gives
            // null when no camera has this card's serial, and then the click does nothing.
            USBCamera.DPBInfo dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
            if (dpbInfo != null)
            {
                // When diskStatus is false the disk is opened only after the password dialog
                // succeeds; when it is true the else branch opens the folder at once.
                if (!dpbInfo.camera.diskStatus)
                {
                    // Set by the forgot-password link so the code after ShowDialog can tell that
                    // exit apart from a successful unlock, because both close with DialogResult
                    // true.
                    bool isClickForgotPwd = false;

                    //setup PasswordEnter User Control
                    PasswordEnter PWDEnter = new PasswordEnter();

                    //setup Confirm/Cancel Button
                    ModernDialog dialogPWDcheck = new ModernDialog()
                    {
                        Title = DPSecureApp.Resources.Resources.strUnlockDevice,
                        Content = PWDEnter,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };

                    Button btn_OK = new Button()
                    {
                        Content = DPSecureApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };

                    Button btn_Cancel = new Button()
                    {
                        Content = DPSecureApp.Resources.Resources.strCancel,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    TextBlock txt_ForgotPwd = new TextBlock()
                    {
                        Text = DPSecureApp.Resources.Resources.strForgotPwd,
                        Cursor = Cursors.Hand,
                        Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF"))
                    };

                    // When the camera already reports at least the maximum number of wrong
                    // passwords, the dialog opens with the forgot-password link shown and
                    // PasswordEnter switched into its limit state.
                    if (dpbInfo.camera.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                        PWDEnter.ReachPasswordErrorMaximum();
                    }
                    else
                    {
                        txt_ForgotPwd.Visibility = Visibility.Collapsed;
                    }

                    // OK starts disabled in every case and is enabled only by the length check
                    // below.
                    btn_OK.IsEnabled = false;
                    PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
                    {
                        btn_Cancel.IsEnabled = true;
                        // Passwords shorter than 8 characters keep OK disabled: 7 characters leave
                        // it off and 8 turn it on.
                        if (PWDEnter.PasswordBox.Password.ToString().Length < 8)
                        {
                            btn_OK.IsEnabled = false;
                        }
                        else
                        {
                            btn_OK.IsEnabled = true;
                        }
                    };

                    // Closes with DialogResult true but raises the forgot-password flag, so the
                    // code after ShowDialog runs ForgotPasswordFlow instead of opening the folder.
                    txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
                    {
                        isClickForgotPwd = true;
                        dialogPWDcheck.DialogResult = true;
                        dialogPWDcheck.Close();
                    };

                    //Process Ok Button Event
                    btn_OK.Click += async (ss, ee) =>
                    {
                        // All three controls are disabled while the password check is awaited, so
                        // the dialog cannot be resubmitted or cancelled through its own buttons
                        // mid-check. isUpgrading is set on the camera's status for exactly that
                        // span.
                        txt_ForgotPwd.IsEnabled = false;
                        btn_Cancel.IsEnabled = false;
                        btn_OK.IsEnabled = false;
                        dpbInfo.status.isUpgrading = true;
                        bool result = await PWDEnter.PasswordConfirmAndShowStorageDialog(dpbInfo);
                        dpbInfo.status.isUpgrading = false;
                        if (result == true)
                        {
                            dialogPWDcheck.DialogResult = true;
                            dialogPWDcheck.Close();
                        }
                        else
                        {
                            // A failed check that brings the error count to exactly the maximum
                            // reveals the forgot-password link and keeps OK disabled. Below the
                            // maximum the user may type again and retry.
                            if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                            {
                                txt_ForgotPwd.Visibility = Visibility.Visible;
                                btn_OK.IsEnabled = false;
                            }
                            txt_ForgotPwd.IsEnabled = true;
                            btn_Cancel.IsEnabled = true;
                            dialogPWDcheck.Visibility = Visibility.Visible;
                            // When PasswordEnter reports FinishResult, the dialog closes without a
                            // DialogResult, so ShowDialog returns false and neither the folder nor
                            // the forgot-password flow runs.
                            if (PWDEnter.FinishResult == true)
                            {
                                dialogPWDcheck.Close();
                            }
                        }
                    };

                    //Process Cancel Button Event
                    btn_Cancel.Click += (ss, ee) =>
                    {
                        dialogPWDcheck.DialogResult = false;
                        dialogPWDcheck.Close();
                    };

                    //Add Grid Children
                    Grid g = new Grid();
                    // The link sits in a grid handed to ModernDialog.Grids, beside the OK and
                    // Cancel buttons.
                    g.Children.Add(txt_ForgotPwd);

                    dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
                    dialogPWDcheck.Grids = new Grid[] { g };
                    // GetValueOrDefault treats a null result as false, so only a successful OK or
                    // the forgot-password link leads into this block.
                    if (dialogPWDcheck.ShowDialog().GetValueOrDefault())
                    {
                        if (isClickForgotPwd)
                        {
                            ForgotPassword.ForgotPasswordFlow(dpbInfo);
                        }
                        else
                        {
                            // Opening the folder and sending both tracking events run on a
                            // separate thread so the UI thread is not held. The path is the disk
                            // letter plus a colon, such as E:, and IsBackground keeps the thread
                            // from holding the process open.
                            new Thread(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                DeviceMgt.OpenFolder(dpbInfo.camera.diskletter + ":");
                                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_OpenDisk, dpbInfo.camera.model);
                                var eventParameters = new Dictionary<string, object>
                                {
                                    { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.OpenDisk }
                                };
                                global_var.GA4tracker.trackEventAsync(eventParameters, TrackingClasses_GA4.EventName.Status, dpbInfo.camera.model);
                            }).Start();
                        }
                    }
                }
                else
                {
                    // The disk is already available, so the same folder-opening and tracking steps
                    // run as after a successful unlock, without any dialog.
                    new Thread(() =>
                    {
                        Thread.CurrentThread.IsBackground = true;
                        DeviceMgt.OpenFolder(dpbInfo.camera.diskletter + ":");
                        global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_OpenDisk, dpbInfo.camera.model);
                        var eventParameters = new Dictionary<string, object>
                        {
                            { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.OpenDisk }
                        };
                        global_var.GA4tracker.trackEventAsync(eventParameters, TrackingClasses_GA4.EventName.Status, dpbInfo.camera.model);
                    }).Start();
                }
            }
        }

        private async void BntBuzzer_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled while FindDevice runs on a worker task, so repeated clicks
            // cannot queue overlapping device calls.
            this.BntBuzzer.IsEnabled = false;
            USBCamera.DPBInfo dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
            if (dpbInfo != null)
            {
                await Task.Factory.StartNew(() =>
                {
                    dpbInfo.camera.FindDevice();
                });
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_Buzzer, dpbInfo.camera.model);
                var eventParameters = new Dictionary<string, object>
                {
                    { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Buzzer }
                };
                global_var.GA4tracker.trackEventAsync(eventParameters, TrackingClasses_GA4.EventName.Status, dpbInfo.camera.model);
            }
            this.BntBuzzer.IsEnabled = true;
        }

        private void BtnEditEn_Click(object sender, RoutedEventArgs e)
        {
            DeviceName_Edit_Dialog();
        }

        /// <summary>
        /// The setter forwards each percentage to backupDialog and keeps a copy here for
        /// ProcessBackupResult.
        /// </summary>
        public int BackupProcProgress
        {
            get
            {
                return backupProcProgress;
            }
            set
            {
                backupDialog.BackupProcProgress = value;
                backupProcProgress = value;
            }
        }

        public string BackupFileName
        {
            set { backupDialog.BackupFileName = value; }
        }

        public string CurrentCount
        {
            set { backupDialog.CurrentCount = value; }
        }

        /// <summary>
        /// The status is kept here as well as in backupDialog because ProcessBackupResult and
        /// DriveLockStatus read it.
        /// </summary>
        public BackUpProc.BackupProcStatus UpdateBackupUI
        {
            set
            {
                updateBackupUI = value;
                backupDialog.UpdateBackupUI = value;
            }
        }

        /// <summary>
        /// DriveFirstDraw also calls this with null arguments for automatic backup. The start time
        /// is recorded first, so lastBackupDate has already changed even when BackupStartClick
        /// returns false.
        /// </summary>
        private void BtnBackupStart_Click(object sender, RoutedEventArgs e)
        {
            lastBackupDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

            backupDialog.isFirstTimeBackUpProcStop = true;
            // Only a true result from BackupStartClick swaps the start panel for the progress
            // frame.
            if (backupDialog.BackupStartClick())
            {
                BackupStartPanel.Visibility = Visibility.Hidden;
                BackupModernFrame.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value fits inside a single-quoted SQL literal: a'b
        /// becomes a''b, and null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Wraps a name in double quotes for use as an SQL identifier and doubles any double quote
        /// inside it: col"x becomes "col""x", and null gives an empty quoted name.
        /// </summary>
        private static string SqlIdentifier(string name)
        {
            return "\"" + (name == null ? "" : name.Replace("\"", "\"\"")) + "\"";
        }

        /// <summary>
        /// Called from UserControl_LayoutUpdated once per stopped or finished backup, after the
        /// camera reports that it is no longer backing up.
        /// </summary>
        private void ProcessBackupResult()
        {
            DB = new BackUpProc.DatabaseStructure(DB_Name);

            // INSERT OR REPLACE records the serial with the backup start time; in SQLite a row
            // that clashes on a unique key is replaced rather than added twice. The time is stored
            // even when no files were found.
            string SQLCmd = "INSERT OR REPLACE INTO " + global_var.BACKUP_TABLE + " (UID, LastBackupDate) VALUES ('" + SqlText(dvcSN) + "', '" + SqlText(lastBackupDate) + "')  ";
            DB.SQLiteCmdExecution(DB_Name, SQLCmd);

            // A backup stopped before 100 percent brings the start panel back for another try,
            // while a completed one leaves it hidden. For example, a stop at 40 shows the panel
            // and the label 40%.
            if ((updateBackupUI == BackUpProc.BackupProcStatus.BackUpProc_Stop) && (backupProcProgress != 100))
            {
                BackupStartPanel.Visibility = Visibility.Visible;
            }

            lastBackupDateLabel.Content = lastBackupDate;

            if (updateBackupUI == BackUpProc.BackupProcStatus.BackUpProc_NoFile)
            {
                // In the no-files case the result label is bound to the Msg_NoFiles property of
                // the Resources resource instead of showing a percentage, and the completion
                // marker is hidden.
                Binding BindingContent = new Binding();
                BindingContent.Path = new PropertyPath("Msg_NoFiles");
                BindingContent.Source = this.FindResource("Resources");
                BindingOperations.SetBinding(backupResult, ContentProperty, BindingContent);
                strComplete.Visibility = Visibility.Hidden;
            }
            else
            {
                backupResult.Content = backupProcProgress.ToString() + "%";
                strComplete.Visibility = Visibility.Visible;
            }

            LastBackupMsg.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Public so outer code can open the rename dialog the same way BtnEditEn_Click does.
        /// Besides the label, the dialog applies team-sync and leader settings to the camera when
        /// their panels are shown.
        /// </summary>
        public void DeviceName_Edit_Dialog()
        {
            USBCamera.DPBInfo dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
            if (dpbInfo != null)
            {
                //setup UsernameEnteer User Control
                EditDeviceEnter DeviceEnter = new EditDeviceEnter(dpbInfo);

                //setup Confirm/Cancel Button
                ModernDialog dialogEditDevice = new ModernDialog()
                {
                    Title = DPSecureApp.Resources.Resources.strEdit,
                    Content = DeviceEnter,
                    Width = 400,
                    Height = 180
                };

                Button btn_OK = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };

                Button btn_Cancel = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strCancel,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };

                //Define device name by User
                DeviceEnter.DeviceBox.Text = DeviceLabelName.Text;

                // DPB30A/DPB60A/DPB40A 的 labelname 字數限制是 20 個字，DPB70A 則為 25 個字
                if (dpbInfo.camera.productname == "DPB30A" || dpbInfo.camera.productname == "DPB60A" || dpbInfo.camera.productname == "DPB40A")
                {
                    DeviceEnter.DeviceBox.MaxLength = 20;
                }
                else
                {
                    DeviceEnter.DeviceBox.MaxLength = 25;
                }

                // OK follows EditDeviceEnter.IsValidInput on every edit and once more when the
                // control loads, so the starting text is validated before any typing.
                DeviceEnter.DeviceBox.TextChanged += (ss, ee) =>
                {
                    btn_Cancel.IsEnabled = true;
                    btn_OK.IsEnabled = DeviceEnter.IsValidInput;
                };

                DeviceEnter.Loaded += (ss, ee) =>
                {
                    btn_OK.IsEnabled = DeviceEnter.IsValidInput;
                };

                //Process Ok Button Event
                btn_OK.Click += (ss, ee) =>
                {
                    // Both buttons are disabled first. On success the dialog closes, and on an
                    // exception only Cancel is enabled again.
                    btn_OK.IsEnabled = false;
                    btn_Cancel.IsEnabled = false;
                    // The trimmed text becomes the camera's userlabel and both name copies, and
                    // the marquee need is measured again for it. These changes happen before the
                    // try block, so they stay even if a later device call throws.
                    string newLabel = DeviceEnter.DeviceBox.Text.ToString().Trim();
                    dpbInfo.camera.userlabel = newLabel;
                    DeviceLabelName.Text = newLabel;
                    dvcDeviceName = newLabel;
                    oriDvcDeviceName = newLabel;

                    if (MeasureString(oriDvcDeviceName).Width > DeviceLabelName.ActualWidth)
                        isNeedMarquee = true;
                    else
                        isNeedMarquee = false;

                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_EditUserLabel, dpbInfo.camera.model);
                    var eventParameters = new Dictionary<string, object>
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.EditUserLabel }
                    };
                    global_var.GA4tracker.trackEventAsync(eventParameters, TrackingClasses_GA4.EventName.Status, dpbInfo.camera.model);

                    try
                    {
                        Dictionary<string, object> eventParameters2 = new Dictionary<string, object>();

                        // Team sync is changed only when its panel is visible. Index 0 of
                        // Groupnumber turns team sync and the BLE trigger host off; any higher
                        // index turns both on and uses the index itself as the group, so index 3
                        // sets group 3 and shows 3.
                        if (DeviceEnter.TeamSyncPanel.Visibility == Visibility.Visible)
                        {
                            int index = DeviceEnter.Groupnumber.SelectedIndex;
                            if (index == 0)
                            {
                                dpbInfo.camera.SetBLETriggerHost(DriveProBody.DPBClass.IsEnableStatement.DISABLE);
                                dpbInfo.camera.SetTeamSync(DriveProBody.DPBClass.IsEnableStatement.DISABLE);
                                teamSyncGroup.Text = DPSecureApp.Resources.Resources.strOff;
                                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_TeamSyncGroup + " OFF", dpbInfo.camera.model);
                                eventParameters2[TrackingClasses_GA4.EventParameter.TeamSyncGroup] = TrackingClasses_GA4.Setting.OFF;
                            }
                            else if (index > 0)
                            {
                                dpbInfo.camera.SetBLETriggerHost(DriveProBody.DPBClass.IsEnableStatement.ENABLE);
                                dpbInfo.camera.SetTeamSync(DriveProBody.DPBClass.IsEnableStatement.ENABLE);
                                dpbInfo.camera.SetTeamSyncGroup(index);
                                teamSyncGroup.Text = index.ToString();
                                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_TeamSyncGroup + " ON" + index.ToString(), dpbInfo.camera.model);
                                eventParameters2[TrackingClasses_GA4.EventParameter.TeamSyncGroup] = TrackingClasses_GA4.Setting.ON + " " + index.ToString();
                            }
                        }
                        else
                        {
                            // A hidden team-sync panel is reported as not supported in the
                            // tracking event.
                            eventParameters2[TrackingClasses_GA4.EventParameter.TeamSyncGroup] = TrackingClasses_GA4.Setting.NotSupport;
                        }
                        global_var.GA4tracker.trackEventAsync(eventParameters2, TrackingClasses_GA4.EventName.Status, dpbInfo.camera.model);

                        // The same dictionary is reused for the leader event, so the team-sync
                        // entry is cleared after that event is sent.
                        eventParameters2.Clear();

                        // This block runs after the team-sync block, so its SetBLETriggerHost call
                        // decides the final trigger-host state. A triggerHost Tag of 0 means off
                        // and any other value means on, which also appends the leader suffix to
                        // the group text.
                        if (DeviceEnter.bleTriggerPanel.Visibility == Visibility.Visible)
                        {
                            if ((int)DeviceEnter.triggerHost.Tag == 0)
                            {
                                dpbInfo.camera.SetBLETriggerHost(DriveProBody.DPBClass.IsEnableStatement.DISABLE);
                                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_Leader + " OFF", dpbInfo.camera.model);
                                eventParameters2[TrackingClasses_GA4.EventParameter.Leader] = TrackingClasses_GA4.Setting.OFF;
                            }
                            else
                            {
                                dpbInfo.camera.SetBLETriggerHost(DriveProBody.DPBClass.IsEnableStatement.ENABLE);
                                teamSyncGroup.Text += " (" + DPSecureApp.Resources.Resources.strLeader + ")";
                                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_Leader + " ON", dpbInfo.camera.model);
                                eventParameters2[TrackingClasses_GA4.EventParameter.Leader] = TrackingClasses_GA4.Setting.ON;
                            }
                        }
                        else
                        {
                            eventParameters2[TrackingClasses_GA4.EventParameter.Leader] = TrackingClasses_GA4.Setting.NotSupport;
                        }
                        global_var.GA4tracker.trackEventAsync(eventParameters2, TrackingClasses_GA4.EventName.Status, dpbInfo.camera.model);

                        dialogEditDevice.DialogResult = true;
                        dialogEditDevice.Close();
                    }
                    catch (Exception ex)
                    {
                        // Failures are reported to App Center Crashes and to Sentry as a warning,
                        // with the message attached as Info.txt. The dialog stays open with Cancel
                        // enabled and OK still disabled.
                        btn_Cancel.IsEnabled = true;
                        string errorMessage = ex.Message;
                        ErrorAttachmentLog[] attachments = {
                            ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
                        };
                        Crashes.TrackError(ex, null, attachments);
                        SentrySdk.CaptureMessage(ex.Message, configureScope =>
                        {
                            configureScope.Level = SentryLevel.Warning;
                            var bytes = Encoding.UTF8.GetBytes(errorMessage);
                            configureScope.AddAttachment(bytes, "Info.txt");
                        });
                    }
                };

                //Process Cancel Button Event
                btn_Cancel.Click += (ss, ee) =>
                {
                    dialogEditDevice.DialogResult = false;
                    dialogEditDevice.Close();
                };

                dialogEditDevice.Buttons = new Button[] { btn_OK, btn_Cancel };
                dialogEditDevice.ShowDialog();


                // Reached after the dialog closes; a true result brings back the edit button and
                // the folder icon.
                if (dialogEditDevice.DialogResult.Value == true)
                {
                    BtnEditEnName.Visibility = Visibility.Visible;
                    BtnOpenDisk.IconData = Geometry.Parse(global_var.FolderIconData);
                }
            }
        }

        /// <summary>
        /// Builds a single TextBlock holding a gray run for the title followed by a bold run for
        /// the content.
        /// </summary>
        public TextBlock TitleAndContentMergeStyle(string title, string content)
        {
            return new TextBlock()
            {
                Inlines =
                {
                    new Run(title){ Foreground = Brushes.Gray },
                    new Run(content){ FontWeight = FontWeights.Bold }
                }
            };
        }

        /// <summary>
        /// The getter returns the working copy, which while the marquee runs is only the scrolled
        /// tail of the name.
        /// </summary>
        public string DeviceNameInfo
        {
            get { return this.dvcDeviceName; }
            set
            {
                // Setting the same full name again returns early, so repeated pushes do not reset
                // the label or the scroll position.
                if (this.oriDvcDeviceName == value)
                    return;
                dvcDeviceName = value;
                oriDvcDeviceName = value;
                DeviceLabelName.Text = value;
            }
        }

        public string DriveSNInfo
        {
            get { return this.dvcSN; }
            set
            {
                // An empty serial is ignored and the previous one is kept. A new serial is passed
                // on to backupDialog and then used to read the camera's team-sync settings.
                if (value != "")
                {
                    dvcSN = value;
                    backupDialog.DriveSNInfo = value;
                    SN.Text = value;

                    USBCamera.DPBInfo dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);

                    // The panel starts hidden and is shown only for a TEAMSYNC value equal to
                    // DISABLE or ENABLE. Webcam mode collapses it, and any other value keeps it
                    // hidden.
                    TeamSyncPanel.Visibility = Visibility.Hidden;
                    if (dpbInfo != null)
                    {
                        if (dpbInfo.camera.isWebcamMode)
                        {
                            TeamSyncPanel.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            int TEAMSYNC = dpbInfo.camera.settings.TEAMSYNC;
                            if (TEAMSYNC == (int)DriveProBody.DPBClass.IsEnableStatement.DISABLE)
                            {
                                teamSyncGroup.Text = DPSecureApp.Resources.Resources.strOff;
                                TeamSyncPanel.Visibility = Visibility.Visible;
                            }
                            else if (TEAMSYNC == (int)DriveProBody.DPBClass.IsEnableStatement.ENABLE)
                            {
                                teamSyncGroup.Text = dpbInfo.camera.teamSyncGroup.ToString();
                                TeamSyncPanel.Visibility = Visibility.Visible;
                            }

                            // When the trigger host is enabled, the leader suffix is added for
                            // every model except the one named here, whatever TEAMSYNC held.
                            int BLE_TRIGGER_HOST = dpbInfo.camera.settings.BLE_TRIGGER_HOST;
                            if (dpbInfo.camera.productname != "DPB40A" && BLE_TRIGGER_HOST == (int)DriveProBody.DPBClass.IsEnableStatement.ENABLE)
                            {
                                teamSyncGroup.Text = teamSyncGroup.Text + " (" + DPSecureApp.Resources.Resources.strLeader + ")";
                            }
                        }
                    }
                }
            }
        }

        public string DriveFWInfo
        {
            get { return dvcFWVer; }
            set
            {
                // Keeps only major.minor when there are at least three dot-separated parts and the
                // third is an integer: 1.2.3 shows 1.2, while 1.2 or 1.2.beta are shown whole.
                // Null or empty input keeps the previous version.
                if (!string.IsNullOrEmpty(value))
                {
                    string[] fw = value.Split('.');
                    int temp;
                    if ((fw.Length > 2) && int.TryParse(fw[2], out temp))
                    {
                        FwVer.Text = fw[0] + "." + fw[1];
                    }
                    else
                    {
                        FwVer.Text = value;
                    }
                    // dvcFWVer stores the displayed text rather than the raw input, so the getter
                    // returns the shortened form when a cut was made.
                    dvcFWVer = FwVer.Text;
                }
            }
        }

        public string DriveModelName
        {
            get { return this.ModelName.Text; }
            set { this.ModelName.Text = value; }
        }

        public string DriveCameraName
        {
            get { return this.CameraName.Text; }
            set { this.CameraName.Text = value; }
        }

        public string DriveMicName
        {
            get { return this.MicName.Text; }
            set { this.MicName.Text = value; }
        }

        public double DriveFreeSpaceInGB
        {
            get { return driveFreeSpaceInGB; }
            set { driveFreeSpaceInGB = value; }
        }

        public UInt32 DriveRemainingSeconds
        {
            get { return driveRemainingSeconds; }
            set { driveRemainingSeconds = value; }
        }

        /// <summary>
        /// Null or empty text hides the storage panel but keeps its layout space, because Hidden is
        /// used rather than Collapsed.
        /// </summary>
        public string DriveStorage
        {
            set
            {
                storageInfo.Text = value;
                this.storagePanel.Visibility = string.IsNullOrEmpty(value) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public string DriveRemainingTime
        {
            set { this.remainingTimeInfo.Text = value; }
        }

        /// <summary>
        /// Exactly one of the remaining-time and time-lapse texts is visible: true shows the
        /// time-lapse text and collapses the other one.
        /// </summary>
        public bool DriveTimeLapseShow
        {
            set { this.remainingTimeInfo.Visibility = (value == true) ? Visibility.Collapsed : Visibility.Visible; this.timeLapseInfo.Visibility = (value == true) ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// An empty string hides the last-backup message; any other value, null included, shows the
        /// message with that value as the date.
        /// </summary>
        public string DriveLastBackupDate
        {
            set
            {
                if (value == "")
                {
                    LastBackupMsg.Visibility = Visibility.Hidden;
                    return;
                }

                LastBackupMsg.Visibility = Visibility.Visible;
                lastBackupDateLabel.Content = value;
            }
        }

        /// <summary>
        /// Smooths noisy readings. Each reading raises its level's count, and only once some count
        /// exceeds 1 does the most frequent level become the displayed one. Starting empty, LV2
        /// must arrive three times (counts 0, 1, 2) before it shows; until then lastBatteryLevel,
        /// which is INVALID at first, is used.
        /// </summary>
        public DriveProBody.DPBClass.BATTERYLEVEL DriveBatteryLevel
        {
            set
            {
                var lv = lastBatteryLevel;
                if (!batteryLevelCollection.ContainsKey(value))
                    batteryLevelCollection.Add(value, 0);
                else
                    batteryLevelCollection[value]++;

                // On a tie Aggregate keeps the later entry in enumeration order, because the
                // comparison is strictly greater than.
                if (batteryLevelCollection.Values.Max() > 1)
                {
                    lv = batteryLevelCollection.Aggregate((x, y) => x.Value > y.Value ? x : y).Key;
                    lastBatteryLevel = lv;
                    // Decrementing the winner keeps its count between 1 and 2 while it repeats. A
                    // different level can then take over after three readings of its own, as long
                    // as the old level does not repeat meanwhile.
                    batteryLevelCollection[lv]--;
                }

                // INVALID hides the panel and clears the text. For LV0 to LV3, flashStatus flips
                // on each update so the image alternates between that level and the next one up,
                // with the charging text; LV4 shows a steady full image.
                if (lv != DriveProBody.DPBClass.BATTERYLEVEL.INVALID)
                {
                    flashStatus = !flashStatus;
                    switch (lv)
                    {
                        case DriveProBody.DPBClass.BATTERYLEVEL.LV0:
                            if (flashStatus)
                            {
                                batteryImage.Source = FindResource("Battery_4LV0_DrawingImage") as ImageSource;
                            }
                            else
                            {
                                batteryImage.Source = FindResource("Battery_4LV1_DrawingImage") as ImageSource;
                            }
                            batteryValue.Text = DPSecureApp.Resources.Resources.strCharging;
                            break;
                        case DriveProBody.DPBClass.BATTERYLEVEL.LV1:
                            if (flashStatus)
                            {
                                batteryImage.Source = FindResource("Battery_4LV1_DrawingImage") as ImageSource;
                            }
                            else
                            {
                                batteryImage.Source = FindResource("Battery_4LV2_DrawingImage") as ImageSource;
                            }
                            batteryValue.Text = DPSecureApp.Resources.Resources.strCharging;
                            break;
                        case DriveProBody.DPBClass.BATTERYLEVEL.LV2:
                            if (flashStatus)
                            {
                                batteryImage.Source = FindResource("Battery_4LV2_DrawingImage") as ImageSource;
                            }
                            else
                            {
                                batteryImage.Source = FindResource("Battery_4LV3_DrawingImage") as ImageSource;
                            }
                            batteryValue.Text = DPSecureApp.Resources.Resources.strCharging;
                            break;
                        case DriveProBody.DPBClass.BATTERYLEVEL.LV3:
                            if (flashStatus)
                            {
                                batteryImage.Source = FindResource("Battery_4LV3_DrawingImage") as ImageSource;
                            }
                            else
                            {
                                batteryImage.Source = FindResource("Battery_4LV4_DrawingImage") as ImageSource;
                            }
                            batteryValue.Text = DPSecureApp.Resources.Resources.strCharging;
                            break;
                        case DriveProBody.DPBClass.BATTERYLEVEL.LV4:
                            batteryImage.Source = FindResource("Battery_4LV4_DrawingImage") as ImageSource;
                            batteryValue.Text = DPSecureApp.Resources.Resources.strFull;
                            break;
                    }
                    batteryPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    batteryPanel.Visibility = Visibility.Hidden;
                    batteryValue.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Capacity is applied only when some supported model string contains DriveModelName, and a
        /// value of -1 changes nothing. A value of 25 or less uses the first bar brush and anything
        /// above uses the second, and the outline image replaces any level image.
        /// </summary>
        public int DriveBatteryCapacity
        {
            set
            {
                var supportList = new List<string> { "DPB60A", "DPB30A", "DPB70A", "DPB40A" };
                if (!supportList.Any(item => item.Contains(DriveModelName)))
                {
                    return;
                }

                if (value != -1)
                {
                    batteryImage.Source = FindResource("img_Battery_outlineDrawingImage") as ImageSource;
                    batteryProgressBar.Value = value;
                    batteryValue.Text = value.ToString() + "%";
                    if (value <= 25)
                    {
                        System.Windows.Media.Color batterySetColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#990116");
                        System.Windows.Media.SolidColorBrush batterySetBrush = new System.Windows.Media.SolidColorBrush(batterySetColor);
                        batteryProgressBar.Foreground = batterySetBrush;
                    }
                    else
                    {
                        System.Windows.Media.Color batterySetColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#339866");
                        System.Windows.Media.SolidColorBrush batterySetBrush = new System.Windows.Media.SolidColorBrush(batterySetColor);
                        batteryProgressBar.Foreground = batterySetBrush;
                    }
                    batteryProgressBar.Visibility = Visibility.Visible;
                    batteryPanel.Visibility = Visibility.Visible;
                }
            }
        }


        /// <summary>
        /// true shows the lock icon, hides editing, backup start and webcam, and disables team
        /// sync. false restores them, but the backup start panel returns only when the last backup
        /// status is not BackUpProc_Cmplt.
        /// </summary>
        public bool DriveLockStatus
        {
            set
            {
                if (value)
                {
                    BtnOpenDisk.IconData = Geometry.Parse(global_var.LockIconData);
                    BtnEditEnName.Visibility = Visibility.Collapsed;
                    BtnOpenDisk.Visibility = Visibility.Visible;
                    BackupStartPanel.Visibility = Visibility.Hidden;
                    BtnWebcam.Visibility = Visibility.Collapsed;
                    TeamSyncPanel.IsEnabled = false;
                }
                else
                {
                    BtnOpenDisk.IconData = Geometry.Parse(global_var.FolderIconData);
                    BtnEditEnName.Visibility = Visibility.Visible;
                    BtnOpenDisk.Visibility = Visibility.Visible;
                    if (updateBackupUI != BackUpProc.BackupProcStatus.BackUpProc_Cmplt)
                        BackupStartPanel.Visibility = Visibility.Visible;
                    BtnWebcam.Visibility = Visibility.Visible;
                    TeamSyncPanel.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Webcam mode hides the disk, backup, battery and editing controls. Leaving it brings back
        /// only the buzzer and the firmware line, so the other controls depend on their own setters
        /// being called again.
        /// </summary>
        public bool DriveWebcamStatus
        {
            set
            {
                if (value)
                {
                    BtnEditEnName.Visibility = Visibility.Hidden;
                    BntBuzzer.Visibility = Visibility.Hidden;
                    BtnOpenDisk.Visibility = Visibility.Hidden;
                    BackupStartPanel.Visibility = Visibility.Hidden;
                    BtnWebcam.Visibility = Visibility.Hidden;
                    batteryPanel.Visibility = Visibility.Hidden;
                    TeamSyncPanel.IsEnabled = false;
                    FwVerInfo.Visibility = Visibility.Collapsed;
                    LastBackupMsg.Visibility = Visibility.Hidden;
                }
                else
                {
                    BntBuzzer.Visibility = Visibility.Visible;
                    FwVerInfo.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Only true has an effect. When the disk is available and AutoBackUp is on, a backup
        /// starts as if the start button were clicked; DriveSNInfo must already be set, or no
        /// camera matches.
        /// </summary>
        public bool DriveFirstDraw
        {
            set
            {
                if (value)
                {
                    USBCamera.DPBInfo dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
                    if (dpbInfo != null)
                    {
                        if (dpbInfo.camera.diskStatus && global_var.AutoBackUp)
                            BtnBackupStart_Click(null, null);
                    }
                }
            }
        }

        public bool DriveWebcamInfo
        {
            set
            {
                if (value)
                {
                    WebcamMsg.Visibility = Visibility.Visible;
                    WebcamTutorialBtnFrame.Visibility = Visibility.Visible;
                    WebcamTestBtnFrame.Visibility = Visibility.Visible;
                }
                else
                {
                    WebcamMsg.Visibility = Visibility.Collapsed;
                    WebcamTutorialBtnFrame.Visibility = Visibility.Collapsed;
                    WebcamTestBtnFrame.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Only false has an effect; true leaves the webcam button as the other setters left it.
        /// </summary>
        public bool DriveSupportWebcam
        {
            set
            {
                if (!value)
                {
                    BtnWebcam.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// false clears the error and format controls but does not bring back the open-disk or
        /// webcam buttons; the lock and webcam setters handle those.
        /// </summary>
        public bool DriveSdCardErrorStatus
        {
            set
            {
                if (value)
                {
                    BtnOpenDisk.Visibility = Visibility.Collapsed;
                    BtnWebcam.Visibility = Visibility.Collapsed;
                    FormatDiskBtnFrame.Visibility = Visibility.Visible;
                    ErrorMsg.Visibility = Visibility.Visible;
                    ErrorMsg.Text = DPSecureApp.Resources.Resources.strStorageError;
                }
                else
                {
                    FormatDiskBtnFrame.Visibility = Visibility.Collapsed;
                    ErrorMsg.Visibility = Visibility.Collapsed;
                    ErrorMsg.Text = string.Empty;
                }
            }
        }

         #region 顯示跑馬燈程式區段     

        /// <summary>
        /// Measures the text with the label's own font family, style, weight, stretch and size, so
        /// the width can be compared with the label's ActualWidth in the same units.
        /// </summary>
        private Size MeasureString(string candidate)
        {
            var formattedText = new FormattedText(
                candidate,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(DeviceLabelName.FontFamily, DeviceLabelName.FontStyle, DeviceLabelName.FontWeight, DeviceLabelName.FontStretch),
                DeviceLabelName.FontSize,
                Brushes.Black, new NumberSubstitution(),
                TextFormattingMode.Display);

            return new Size(formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// The working copy is reset to the full name on every entry, so each hover starts
        /// scrolling from the first character.
        /// </summary>
        private void DeviceLabelName_MouseEnter(object sender, MouseEventArgs e)
        {
            if (isNeedMarquee)
            {
                dvcDeviceName = oriDvcDeviceName;
                deviceLabelMarqueeTimer.Start();
            }
        }

        /// <summary>
        /// Stopping the timer and restoring the full text leaves the label readable; dvcDeviceName
        /// keeps its scrolled value until the next entry resets it.
        /// </summary>
        private void DeviceLabelName_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isNeedMarquee)
            {
                deviceLabelMarqueeTimer.Stop();
                DeviceLabelName.Text = oriDvcDeviceName;
            }
        }
        #endregion

        /// <summary>
        /// The asking dialog is rebuilt on each click. Only a confirmed answer shows the switching
        /// frame and calls SetWebcamMode on a worker task while the view shows WAITING.
        /// </summary>
        private async void BtnWebcam_Click(object sender, RoutedEventArgs e)
        {
            webcamAskDialog = WebcamAskDialog(DPSecureApp.Resources.Resources.strSureToSwitchToWebcam, DPSecureApp.Resources.Resources.str_Camera);
            if (webcamAskDialog.ShowDialog().Value)
            {
                WebcamSwitchingFrame.Visibility = Visibility.Visible;
                USBCamera.DPBInfo dpbInfo = null;
                try
                {
                    dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
                    if (dpbInfo != null)
                    {
                        // If SetWebcamMode throws, the catch block below clears the flag and marks
                        // the UI as an error.
                        dpbInfo.status.isSwitchingToWebcam = true;
                        webcamDialog.UpdateWebCamDialogUI = WebCamDialog.Webcam_Switching_Status.WAITING;
                        bool result = await Task.Factory.StartNew<bool>(() =>
                        {
                            return dpbInfo.camera.SetWebcamMode();
                        });
                        // The flag is cleared right after the awaited call, before the outcome is
                        // shown. Success sends two GA4 events, and failure sends one exception
                        // event naming the model.
                        dpbInfo.status.isSwitchingToWebcam = false;
                        if (result == true)
                        {
                            webcamDialog.UpdateWebCamDialogUI = WebCamDialog.Webcam_Switching_Status.CMPLT;
                            var eventParameters = new Dictionary<string, object>
                            {
                                { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.WebCamMode }
                            };
                            global_var.GA4tracker.trackEventAsync(eventParameters, TrackingClasses_GA4.EventName.Status);

                            var eventParameters2 = new Dictionary<string, object>
                            {
                                { TrackingClasses_GA4.EventParameter.Model, dpbInfo.camera.model }
                            };
                            global_var.GA4tracker.trackEventAsync(eventParameters2, TrackingClasses_GA4.EventName.WebCam);
                        }
                        else
                        {
                            webcamDialog.UpdateWebCamDialogUI = WebCamDialog.Webcam_Switching_Status.ERR;
                            var eventParameters = new Dictionary<string, object>
                            {
                                { TrackingClasses_GA4.EventParameter.ExcStatus, TrackingClasses_GA4.ExcStatus.WebCamMode + " " + dpbInfo.camera.model }
                            };
                            global_var.GA4tracker.trackEventAsync(eventParameters, TrackingClasses_GA4.EventName.Exception);
                        }
                    }
                }
                catch
                {
                    // dpbInfo is still null if the lookup itself threw, hence the check before
                    // clearing the flag.
                    if (dpbInfo != null) dpbInfo.status.isSwitchingToWebcam = false;
                    webcamDialog.UpdateWebCamDialogUI = WebCamDialog.Webcam_Switching_Status.ERR;
                    var eventParameters = new Dictionary<string, object>
                    {
                        { TrackingClasses_GA4.EventParameter.ExcStatus, TrackingClasses_GA4.ExcStatus.WebCamMode }
                    };
                    global_var.GA4tracker.trackEventAsync(eventParameters, TrackingClasses_GA4.EventName.Exception);
                }
            }

        }

        /// <summary>
        /// A fresh tutorial dialog is built on each click and sized to fit its content.
        /// </summary>
        private void BtnWebcamTutorial_Click(object sender, RoutedEventArgs e)
        {
            webcamTutorialDialog = WebcamTutorialDialog();
            webcamTutorialDialog.SizeToContent = SizeToContent.WidthAndHeight;
            webcamTutorialDialog.ShowDialog();
        }


        /// <summary>
        /// Stores one integer setting in the column named by deviceItem for the camera with this
        /// UID. It updates the row when SQLiteCmdResult reports true for the count query and
        /// inserts a new row otherwise, quoting the column with SqlIdentifier and escaping the UID
        /// with SqlText.
        /// </summary>
        public void SetDeviceInfo2Table(string UID, string deviceItem, int value)
        {
            DB = new BackUpProc.DatabaseStructure(DB_Name);
            var queryCmd = "SELECT COUNT(*) FROM DEVICE WHERE UID IS '" + SqlText(UID) + "';";
            if (DB.SQLiteCmdResult(DB_Name, queryCmd))
            {
                queryCmd = "UPDATE DEVICE SET " + SqlIdentifier(deviceItem) + " = " + value.ToString() + " WHERE UID = '" + SqlText(UID) + "';";
                DB.SQLiteCmdExecution(DB_Name, queryCmd);
            }
            else
            {
                queryCmd = "INSERT INTO DEVICE (UID, " + SqlIdentifier(deviceItem) + ") VALUES ('" + SqlText(UID) + "', '" + value.ToString() + "' )";
                DB.SQLiteCmdExecution(DB_Name, queryCmd);
            }
        }

        /// <summary>
        /// Returns an unshown confirm dialog in which OK sets DialogResult true and Cancel sets it
        /// false, so the caller's ShowDialog().Value tells which button was pressed.
        /// </summary>
        private ModernDialog WebcamAskDialog(string text, string title)
        {
            ModernDialog WebcamAskDialog = new ModernDialog();
            MsgDialog MessageBox = new MsgDialog();

            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            Button btn_Cancel = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            WebcamAskDialog.SizeToContent = SizeToContent.WidthAndHeight;
            WebcamAskDialog.Buttons = new Button[] { btn_OK, btn_Cancel };
            WebcamAskDialog.Title = title;

            WebcamAskDialog.Content = MessageBox;

            MessageBox.MsgText.Text = text;

            btn_Cancel.Click += (ss, ee) =>
            {
                WebcamAskDialog.DialogResult = false;
                WebcamAskDialog.Close();
            };

            btn_OK.Click += (ss, ee) =>
            {
                WebcamAskDialog.DialogResult = true;
                WebcamAskDialog.Close();
            };

            return WebcamAskDialog;
        }

        private void BtnWebcamTest_Click(object sender, RoutedEventArgs e)
        {
            // Any exception while setting up or starting the test is only written to the console.
            try
            {
                USBCamera.DPBInfo dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
                if (dpbInfo == null)
                    return;
                // Without a microphone name the test is not started, and a dialog about the
                // missing microphone is shown instead.
                if (string.IsNullOrEmpty(dpbInfo.camera.webcamDeviceObject.MicName))
                {
                    ShowMicErrorDialog(dpbInfo);
                    return;
                }

                if (dpbInfo != null)
                {
                    // The test dialog has no ModernDialog buttons and is shown modeless with Show,
                    // and tool.Run is called only after the window is up.
                    ModernDialog dialog = new ModernDialog();
                    Button btn_OK = new Button();

                    btn_OK.Content = DPSecureApp.Resources.Resources.strClose;
                    btn_OK.Style = new Style(typeof(Button), this.FindResource("PawButton") as Style);

                    dialog.SizeToContent = SizeToContent.WidthAndHeight;
                    dialog.HorizontalContentAlignment = HorizontalAlignment.Center;

                    dialog.Buttons = new Button[] { };
                    WebCamTool tool = new WebCamTool(dpbInfo);
                    dialog.Content = tool;

                    // Both the finish and the close buttons dispose the tool on a worker task and
                    // close the dialog only after disposal completes.
                    tool.FinishButton.Click += async (ss, ee) =>
                    {
                        await Task.Factory.StartNew(() => { tool.Dispose(); });
                        dialog.Close();
                    };

                    tool.BtnClose.Click += async (ss, ee) =>
                    {
                        await Task.Factory.StartNew(() => { tool.Dispose(); });
                        dialog.Close();
                    };

                    dialog.Show();

                    tool.Run();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }


        }

        /// <summary>
        /// Shown when the webcam has no microphone name. The message includes the product name, and
        /// the settings button tries to open the Windows sound settings page through its
        /// ms-settings URI.
        /// </summary>
        private void ShowMicErrorDialog(USBCamera.DPBInfo dpbInfo)
        {
            ModernDialog MicErrorDialog = new ModernDialog();
            MsgDialog MessageBox = new MsgDialog();

            Button btn_Settting = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strSetting,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            Button btn_Cancel = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            MicErrorDialog.Buttons = new Button[] { btn_Settting, btn_OK };
            MicErrorDialog.Title = DPSecureApp.Resources.Resources.strCameraTest;

            MicErrorDialog.Content = MessageBox;
            MicErrorDialog.SizeToContent = SizeToContent.WidthAndHeight;

            MessageBox.MsgText.Text = DPSecureApp.Resources.Resources.strMicSettingNote1 + " (" + DPSecureApp.Resources.Resources.strMic + " " + dpbInfo.camera.productname + ") " + DPSecureApp.Resources.Resources.strMicSettingNote2;

            btn_Cancel.Click += (ss, ee) =>
            {
                MicErrorDialog.DialogResult = false;
                MicErrorDialog.Close();
            };

            btn_OK.Click += (ss, ee) =>
            {
                MicErrorDialog.DialogResult = true;
                MicErrorDialog.Close();
            };

            btn_Settting.Click += (ss, ee) =>
            {
                try
                {
                    // If launching the URI fails, the failure is sent to Sentry as a warning with
                    // the details attached, and the dialog stays open.
                    System.Diagnostics.Process.Start("ms-settings:sound");
                }
                catch (Exception error)
                {
                    var errorMessage = "Run Windows URI 'ms-settings:sound' exception.\n" + error.Message;
                    SentrySdk.CaptureMessage(error.Message, configureScope =>
                    {
                        configureScope.Level = SentryLevel.Warning;
                        var bytes = Encoding.UTF8.GetBytes(errorMessage);
                        configureScope.AddAttachment(bytes, "Info.txt");
                    });
                }
            };

            MicErrorDialog.ShowDialog();
        }

        /// <summary>
        /// Runs the whole format flow in one dialog: confirm, wait, then the success or failure
        /// text. OK hides both buttons, runs FormatDisk on a worker task and holds for one more
        /// second before showing the result.
        /// </summary>
        private void FormatDiskBtn_Click(object sender, RoutedEventArgs e)
        {
            USBCamera.DPBInfo dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
            if (dpbInfo != null)
            {
                ModernDialog dialog = new ModernDialog();
                MsgDialog msgDialog = new MsgDialog();

                Button btn_OK = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };

                Button btn_Cancel = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strCancel,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };

                Button btn_Finish = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
                };

                dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
                dialog.Title = DPSecureApp.Resources.Resources.strFmtDevice;
                dialog.Content = msgDialog;
                dialog.SizeToContent = SizeToContent.WidthAndHeight;

                msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Reset_Query + "\r\n" + DPSecureApp.Resources.Resources.Msg_BackupCont_Query;

                btn_Cancel.Click += (ss, ee) =>
                {
                    dialog.DialogResult = false;
                    dialog.Close();
                };

                btn_Finish.Click += (ss, ee) =>
                {
                    dialog.DialogResult = true;
                    dialog.Close();
                };

                btn_OK.Click += async (ss, ee) =>
                {
                    // 1 marks success and -1 failure; 0 is only the initial value before the
                    // awaited format returns.
                    int formatResult = 0;

                    btn_OK.Visibility = Visibility.Hidden;
                    btn_Cancel.Visibility = Visibility.Hidden;
                    msgDialog.waitingButton_Click();

                    msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Wait;
                    if (await Task.Factory.StartNew<bool>(() =>
                    {
                        return dpbInfo.camera.FormatDisk(null, true);
                    }))
                    {
                        formatResult = 1;
                    }
                    else
                    {
                        formatResult = -1;
                    }

                    // The one-second pause keeps the waiting state on screen before the result
                    // text replaces it.
                    await Task.Delay(1000);
                    if (formatResult > 0)
                    {
                        msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.strSuccess;
                        msgDialog.setResultIcon(true);
                        msgDialog.finishButton_Click();
                        // On success the button set is replaced by the finish button, whose click
                        // closes the dialog with DialogResult true.
                        dialog.Buttons = new Button[] { btn_Finish };
                    }
                    else if (formatResult < 0)
                    {
                        msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.strFail;
                    }
                };

                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// LayoutUpdated fires on every layout pass, so this acts as a poll. After the stop button
        /// was clicked it waits until the camera reports isDoingBackup false, then clears the flag
        /// first so ProcessBackupResult runs once for that stop.
        /// </summary>
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (backupDialog.isBackupStopClick)
            {
                var dpbInfo = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
                if (dpbInfo != null)
                {
                    if (dpbInfo.status.isDoingBackup == false)
                    {
                        backupDialog.isBackupStopClick = false;
                        ProcessBackupResult();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a single-button dialog whose OK closes it with DialogResult true; the caller
        /// shows it.
        /// </summary>
        private ModernDialog WebcamTutorialDialog()
        {
            ModernDialog tutorialDialog = new ModernDialog();
            WebcamTutorialDialog msgDialog = new WebcamTutorialDialog();

            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            tutorialDialog.Buttons = new Button[] { btn_OK };
            tutorialDialog.Content = msgDialog;

            btn_OK.Click += (ss, ee) =>
            {
                tutorialDialog.DialogResult = true;
                tutorialDialog.Close();
            };

            return tutorialDialog;
        }

        /// <summary>
        /// The storage popup stays open only while the pointer is over the notify button.
        /// </summary>
        private void BtnNotifiy_MouseEnter(object sender, MouseEventArgs e)
        {
            this.storageInfoPopup.IsOpen = true;
        }

        private void BtnNotifiy_MouseLeave(object sender, MouseEventArgs e)
        {
            this.storageInfoPopup.IsOpen = false;
        }
    }
}
