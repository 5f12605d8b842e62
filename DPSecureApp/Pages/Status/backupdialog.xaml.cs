/*
 * Shows the progress and result of backing up one attached device, which is picked by the serial
 * set through DriveSNInfo. BackupStartClick first checks that the global backup folder can be read
 * and creates it if it is missing. Failures open an error dialog and are reported to the crash and
 * analytics services. It then finds the matching device in USBCamera.CamerasList, marks it as
 * backing up and starts USBCamera.Backup. The backup code pushes status values into
 * UpdateBackupUI, which reads CurrentCount, BackupFileName and BackupProcProgress, so those fields
 * are set before a DoWork status is assigned. The stop button asks Backup_Thread to stop and may
 * hide the hosting ModernFrame, setting isBackupStopClick.
 */
using DPSecureApp.Resources;
using DriveProBody;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace DPSecureApp.Pages.Status
{
    /// <summary>
    /// Interaction logic for BackupDialog.xaml
    /// </summary>

    public partial class BackupDialog : UserControl
    {
        /// <summary>
        /// Serial of the device to back up, compared with camera.uuid in every device lookup, so it
        /// must be set through DriveSNInfo before BackupStartClick or the stop button.
        /// </summary>
        private String dvcSN = "";
        /// <summary>
        /// Binds the stop button text to the strClose entry of the "Resources" resource; it is
        /// applied only in the Cmplt, Unplugged and NoFile states.
        /// </summary>
        private Binding bindingStrClose = new Binding();
        /// <summary>
        /// Set to true each time this dialog hides its frame after a stop; nothing here sets it
        /// back to false.
        /// </summary>
        public bool isBackupStopClick = false;
        /// <summary>
        /// When true, the next Stop status hides the frame once and clears this flag, so later Stop
        /// statuses only reset the controls.
        /// </summary>
        public bool isFirstTimeBackUpProcStop = false;
        public string BackupFileName = "";
        /// <summary>
        /// Shown in parentheses during DoWork, e.g. "5" appears as "( 5 )"; an empty value shows
        /// nothing.
        /// </summary>
        public string CurrentCount = string.Empty;
        /// <summary>
        /// Progress bar value for DoWork; the Cmplt state forces it to 100.
        /// </summary>
        public int BackupProcProgress = 0;
        public BackupDialog()
        {
            InitializeComponent();
            // The binding source is looked up after InitializeComponent so that FindResource can
            // reach the resources loaded from the XAML.
            bindingStrClose.Path = new PropertyPath("strClose");
            bindingStrClose.Source = this.FindResource("Resources");
        }

        /// <summary>
        /// Write-only: the serial is only stored here and is used later by BackupStartClick and the
        /// stop button.
        /// </summary>
        public string DriveSNInfo
        {
            set
            {
                dvcSN = value;
            }
        }

        public bool BackupStartClick()
        {
            // Shows the serial in parentheses, e.g. "(ABC123)", before the backup is started.
            backupDeviceUID.Text = "(" + dvcSN + ")";
            return BackupStart();
        }

        /// <summary>
        /// Each assignment lays out the controls for one status and changes WPF controls directly,
        /// so it has to be set on the UI thread.
        /// </summary>
        public BackUpProc.BackupProcStatus UpdateBackupUI
        {
            set
            {
                switch (value)
                {
                    // Waiting: shows the stop panel with Stop text and a loading message, and
                    // hides the progress area.
                    case BackUpProc.BackupProcStatus.BackUpProc_Wait:
                        UpdateBackupBtn(true);
                        BtnBackupStop.IsEnabled = true;
                        BtnBackupStopText.Text = DPSecureApp.Resources.Resources.strStop;
                        BackupStatus.Visibility = Visibility.Hidden;
                        BackupMsg.Visibility = Visibility.Visible;
                        lbBackupMsgText.Foreground = Brushes.Black;
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("Msg_LoadingPleaseWait");
                        break;
                    // Working: copies the current count, file name and progress into the visible
                    // controls, so those fields must already hold the new values.
                    case BackUpProc.BackupProcStatus.BackUpProc_DoWork:
                        BtnBackupStopText.Text = DPSecureApp.Resources.Resources.strStop;
                        BtnBackupStop.IsEnabled = true;
                        UpdateBackupBtn(true);
                        BackupStatus.Visibility = Visibility.Visible;
                        backcount.Visibility = Visibility.Visible;
                        backFilename.Visibility = Visibility.Visible;
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Foreground = Brushes.Black;
                        lbBackupMsgText.Content = this.FindResource("strBackupProcessing");
                        backcount.Content = (string.IsNullOrEmpty(CurrentCount) ? string.Empty : "( " + CurrentCount + " )");
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = BackupProcProgress;
                        backFilename.Content = BackupFileName;
                        break;
                    // Completed: clears the count, fills the bar and gives it a fixed color, and
                    // switches the button text to the bound Close string.
                    case BackUpProc.BackupProcStatus.BackUpProc_Cmplt:
                        CurrentCount = string.Empty;
                        BackupProcProgress = 100;
                        UpdateBackupBtn(true);
                        // SetBinding replaces the plain Stop text set in earlier states. Assigning
                        // Text again later, as Wait and DoWork do, replaces this binding with
                        // plain text.
                        BtnBackupStopText.SetBinding(TextBlock.TextProperty, bindingStrClose);
                        BackupStatus.Visibility = Visibility.Visible;
                        BackupMsg.Visibility = Visibility.Visible;
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = 100;
                        Color color = (Color)ColorConverter.ConvertFromString("#007aff");
                        backupStatus_Bar.Foreground = new SolidColorBrush(color);
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("Msg_BackupComplete");
                        backcount.Visibility = Visibility.Collapsed;
                        backFilename.Visibility = Visibility.Collapsed;
                        break;
                    // Unplugged and NoFile both show the Msg_NoFiles message and offer Close.
                    case BackUpProc.BackupProcStatus.BackUpProc_Unplugged:
                    case BackUpProc.BackupProcStatus.BackUpProc_NoFile:
                        BtnBackupStopText.SetBinding(TextBlock.TextProperty, bindingStrClose);
                        BackupStatus.Visibility = Visibility.Hidden;
                        BackupMsg.Visibility = Visibility.Visible;
                        UpdateBackupBtn(true);
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("Msg_NoFiles");
                        break;
                    // Stopping: hides the stop panel so that it can't be pressed again while the
                    // stop is pending, and clears the file name and count.
                    case BackUpProc.BackupProcStatus.BackUpProc_WaitStop:
                        BackupStopPanel.Visibility = Visibility.Hidden;
                        BtnBackupStop.IsEnabled = true;
                        BackupStatus.Visibility = Visibility.Hidden;
                        BackupMsg.Visibility = Visibility.Visible;
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        lbBackupMsgText.Content = this.FindResource("strStopping");
                        backFilename.Content = string.Empty;
                        backcount.Content = string.Empty;
                        break;
                    case BackUpProc.BackupProcStatus.BackUpProc_Stop:
                        // Only the first Stop after the flag is raised hides the frame. The cast
                        // assumes the dialog's parent is a ModernFrame and throws otherwise.
                        if (isFirstTimeBackUpProcStop)
                        {
                            isFirstTimeBackUpProcStop = false;
                            isBackupStopClick = true;
                            ((ModernFrame)this.Parent).Visibility = Visibility.Hidden;
                        }

                        // Resets to an idle layout: the stop panel is hidden, the bar is empty and
                        // the message, file name and count are cleared.
                        UpdateBackupBtn(false);
                        BtnBackupStop.IsEnabled = true;
                        BackupStatus.Visibility = Visibility.Hidden;
                        BackupMsg.Visibility = Visibility.Visible;
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = 0;
                        lbBackupMsgText.Visibility = Visibility.Hidden;
                        lbBackupMsgText.Content = string.Empty;
                        backFilename.Content = string.Empty;
                        CurrentCount = string.Empty;
                        break;
                    // The four error statuses share a Confirm button and a fixed error color for
                    // the message. The if blocks below then pick the text and decide whether the
                    // file name stays visible.
                    case BackUpProc.BackupProcStatus.BackUpProc_NotEnoughSpace:
                    case BackUpProc.BackupProcStatus.BackUpProc_FileNotFound:
                    case BackUpProc.BackupProcStatus.BackUpProc_DirectoryNotFound:
                    case BackUpProc.BackupProcStatus.BackUpProc_DestinationNotFound:
                        UpdateBackupBtn(true);
                        BtnBackupStop.IsEnabled = true;
                        BtnBackupStopText.Text = DPSecureApp.Resources.Resources.strConfirm;
                        BackupStatus.Visibility = Visibility.Hidden;
                        BackupMsg.Visibility = Visibility.Visible;
                        Color colorred = (Color)ColorConverter.ConvertFromString("#FFBF1D2E");
                        lbBackupMsgText.Foreground = new SolidColorBrush(colorred);
                        lbBackupMsgText.Visibility = Visibility.Visible;
                        // For missing files or folders, the failing file name is shown next to the
                        // message.
                        if (value == BackUpProc.BackupProcStatus.BackUpProc_FileNotFound)
                        {
                            lbBackupMsgText.Content = this.FindResource("Msg_FileNotFound");
                            backFilename.Content = BackupFileName;
                        }
                        if (value == BackUpProc.BackupProcStatus.BackUpProc_DirectoryNotFound)
                        {
                            lbBackupMsgText.Content = this.FindResource("Msg_DirectoryNotFound");
                            backFilename.Content = BackupFileName;
                        }
                        // For no space or a missing destination, the count and file name are
                        // collapsed because they don't apply.
                        if (value == BackUpProc.BackupProcStatus.BackUpProc_NotEnoughSpace)
                        {
                            backcount.Visibility = Visibility.Collapsed;
                            backFilename.Visibility = Visibility.Collapsed;
                            lbBackupMsgText.Content = this.FindResource("Msg_NoCapacity");
                        }
                        if (value == BackUpProc.BackupProcStatus.BackUpProc_DestinationNotFound)
                        {
                            backcount.Visibility = Visibility.Collapsed;
                            backFilename.Visibility = Visibility.Collapsed;
                            lbBackupMsgText.Content = this.FindResource("strBackupNotExist");
                        }
                        break;
                    // Any other status gets the idle layout of Stop, but does not hide the frame
                    // or clear the file name and count.
                    default:
                        UpdateBackupBtn(false);
                        BtnBackupStop.IsEnabled = true;
                        BackupStatus.Visibility = Visibility.Hidden;
                        BackupMsg.Visibility = Visibility.Visible;
                        backupStatus_Bar.Visibility = Visibility.Visible;
                        backupStatus_Bar.Value = 0;
                        lbBackupMsgText.Visibility = Visibility.Hidden;
                        lbBackupMsgText.Content = "";
                        break;
                }

            }
        }

        /// <summary>
        /// True shows the stop/close panel; false hides it while still keeping its space in the
        /// layout.
        /// </summary>
        public void UpdateBackupBtn(bool isStart)
        {
            if (isStart) BackupStopPanel.Visibility = Visibility.Visible;
            else BackupStopPanel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns true only when a matching device was found and its backup was started. A folder
        /// problem or an unknown serial returns false.
        /// </summary>
        private bool BackupStart()
        {
            #region [Check Backup Folder accessable]
            // Reading the folder's access rules tests whether the folder can be used. Only
            // UnauthorizedAccessException stops here. Any other exception is written to the
            // console and the flow goes on to the existence check.
            try
            {
                System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(global_var.BackupPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.Access);
            }
            catch (UnauthorizedAccessException)
            {
                // The message joins the not-accessible text and the access-denied text with the
                // path on a second line.
                string errorMessage = $"{DPSecureApp.Resources.Resources.Msg_PathNotAccessibile}\n{DPSecureApp.Resources.Resources.Msg_AccessDenied} : {global_var.BackupPath}";
                showFolderError(errorMessage);
                return false;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
            #endregion

            // A missing folder is created here. If creation fails, it is reported and the backup
            // is not started.
            if (!Directory.Exists(global_var.BackupPath))
            {
                try
                {

                    Directory.CreateDirectory(global_var.BackupPath);
                }
                catch (Exception exception)
                {
                    // The exception text goes to App Center and Sentry (as a warning), each with
                    // an Info.txt attachment, then to the user and to a GA4 exception event.
                    string errorMessage = exception.Message;
                    ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                    {
                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                    };
                    Crashes.TrackError(exception, null, attachments);
                    SentrySdk.CaptureMessage(exception.Message, configureScope: scope =>
                    {
                        scope.Level = SentryLevel.Warning;
                        var attachment = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                        scope.AddAttachment(attachment, "Info.txt");
                    });
                    showFolderError(DPSecureApp.Resources.Resources.strBackupNotExist);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> {
                        { TrackingClasses_GA4.EventParameter.ExcStatus, $"{TrackingClasses_GA4.ExcStatus.PathofBackup} {errorMessage}" }
                    }, TrackingClasses_GA4.EventName.Exception);
                    return false;
                }
            }

            // Takes the first device whose uuid equals the serial. Null means no such device is
            // attached, and the method returns false without a message.
            USBCamera.DPBInfo dev = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);

            if (dev != null)
            {
                // Clears any waiting entry and stored progress for this serial before starting, so
                // values left from a previous run are not shown.
                global_var.SafeRemoveDeviceWaitingItem(dvcSN);
                BackUpProc.Backup_Thread.RemoveDeviceInfo(dvcSN);
                UpdateBackupUI = BackUpProc.BackupProcStatus.BackUpProc_Wait;
                // The device is marked as backing up before USBCamera.Backup is called.
                dev.status.isDoingBackup = true;
                USBCamera.Backup(dev);
                // After Backup returns, the waiting layout is set again and the file name and
                // count left from earlier updates are cleared.
                BackupStatus.Visibility = Visibility.Hidden;
                BackupMsg.Visibility = Visibility.Visible;
                BtnBackupStopText.Text = DPSecureApp.Resources.Resources.strStop;
                lbBackupMsgText.Visibility = Visibility.Visible;
                lbBackupMsgText.Content = this.FindResource("Msg_LoadingPleaseWait");
                backFilename.Content = string.Empty;
                backcount.Content = string.Empty;
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> {
                    { TrackingClasses_GA4.EventParameter.Backup, TrackingClasses_GA4.Setting.Start }
                }, TrackingClasses_GA4.EventName.Status, dev.camera.model);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatcher.Invoke builds the dialog on the UI thread and makes a caller on another
        /// thread wait until it is shown. Show is modeless, so the method does not wait for the
        /// user.
        /// </summary>
        private void showFolderError(string message)
        {
            this.Dispatcher.Invoke(() =>
            {
                ModernDialog dialog = new ModernDialog();
                Pages.NewTools.MsgDialog errorContent = new Pages.NewTools.MsgDialog();
                Button button = new Button()
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                    Style = new Style(typeof(Button), this.FindResource("PawButton") as Style),
                };
                dialog.Buttons = new Button[] { button };
                errorContent.MsgIcon.Data = System.Windows.Media.Geometry.Parse(global_var.CloseIconData);
                errorContent.MsgIcon.Fill = customBrush.ErrorRedBrush;
                dialog.Title = DPSecureApp.Resources.Resources.strFail;
                dialog.Content = errorContent;
                dialog.SizeToContent = SizeToContent.WidthAndHeight;

                errorContent.MsgText.Text = message;
                // The single Confirm button only closes the dialog.
                button.Click += (ss, ee) => { dialog.Close(); };
                dialog.Show();
            });
        }

        /// <summary>
        /// Does nothing when the device is no longer in the list.
        /// </summary>
        private void BtnBackupStop_Click(object sender, RoutedEventArgs e)
        {
            USBCamera.DPBInfo dev = USBCamera.CamerasList.ToList().FirstOrDefault(dpb => dpb.camera.uuid == dvcSN);
            if (dev != null)
            {
                // Stop2Backup reports whether the stop was accepted and gives the resulting status
                // through resultStus, which is used below in both branches.
                if (BackUpProc.Backup_Thread.Stop2Backup(dvcSN, out BackUpProc.BackupProcStatus resultStus))
                {

                    UpdateBackupUI = BackUpProc.BackupProcStatus.BackUpProc_WaitStop;
                    // The status returned by the stop request is stored on the device.
                    dev.status.CurrentBackupProcStatus = resultStus;
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_Backup + " Stop", dev.camera.model, null);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> {
                        { TrackingClasses_GA4.EventParameter.Backup, TrackingClasses_GA4.Setting.Stop }
                    }, TrackingClasses_GA4.EventName.Status, dev.camera.model);
                }
                else
                {
                    // When the stop request is refused, a "Start" action is sent to the older
                    // tracker and an exception event to GA4.
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Status, TrackingClasses.Action.Status_Backup + " Start", dev.camera.model, null);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> {
                        { TrackingClasses_GA4.EventParameter.ExcStatus, TrackingClasses_GA4.ExcStatus.Backup }
                    }, TrackingClasses_GA4.EventName.Exception, dev.camera.model);
                }
                isBackupStopClick = true;
                // The frame is hidden at once unless the stop is still pending, in which case the
                // "stopping" message stays visible.
                if (resultStus != BackUpProc.BackupProcStatus.BackUpProc_WaitStop) ((ModernFrame)this.Parent).Visibility = Visibility.Hidden;
            }
        }
    }

}
