/*
 * Shows the stop-backup prompt for the selected camera and lets the user ask the backup thread to
 * stop. The constructor and the click handler both look up the camera's uuid in
 * Backup_Thread.macAddressToDeviceInfo. A WaitStop status shows a stopping message, an active
 * progress ring and a hidden button; any other status shows the stop question with the button. The
 * click handler calls Stop2Backup and copies the returned status into the backup entry and the
 * camera's status record. Exceptions in either method are reported to App Center and Sentry as
 * warnings, with the message attached as Info.txt.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using DPSecureApp.BackUpProc;
using Microsoft.AppCenter.Crashes;
using Sentry;
using static DriveProBody.DPBClass;

namespace DPSecureApp.Pages.DPBTools
{
    /// <summary>
    /// Interaction logic for StopBackup.xaml
    /// </summary>
    public partial class StopBackup : UserControl
    {
        public StopBackup()
        {
            InitializeComponent();

            // A negative selectIndex means no camera is selected, and the controls keep their
            // initial XAML state.
            if (global_var.selectIndex < 0)
            {
                return;
            }

            DPBCamera camera = USBCamera.selectCamera.dpbInfo.camera;

            try
            {
                // If the uuid is not in the backup map, no text is set and the controls stay as
                // declared.
                if (DPSecureApp.BackUpProc.Backup_Thread.macAddressToDeviceInfo.TryGetValue(camera.uuid, out BackUp_DeviceInfo info))
                {
                    // When a stop was already requested, the button is hidden so it cannot be
                    // pressed again while the thread winds down.
                    if (info.Status == BackupProcStatus.BackUpProc_WaitStop)
                    {
                        BackupWrnMsg.Text = DPSecureApp.Resources.Resources.strStopping;
                        StopBackupBtn.Visibility = Visibility.Hidden;
                        ProgressRing.IsActive = true;
                    }
                    else
                    {
                        BackupWrnMsg.Text = DPSecureApp.Resources.Resources.Msg_Device_Backup_Now + "\r" + DPSecureApp.Resources.Resources.Msg_BackupStop_Query;
                        StopBackupBtn.Visibility = Visibility.Visible;
                        ProgressRing.IsActive = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the prompt falls back to the question state, so the user can still
                // press stop.
                BackupWrnMsg.Text = DPSecureApp.Resources.Resources.Msg_Device_Backup_Now + "\r" + DPSecureApp.Resources.Resources.Msg_BackupStop_Query;
                StopBackupBtn.Visibility = Visibility.Visible;
                ProgressRing.IsActive = false;
                string errorMessage = "StopBackup exception.\n" + ex.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                {
                    ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
                };

                // Send exception to appcenter
                Crashes.TrackError(ex, null, attachments);

                // Send exception to Sentry
                SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
                {
                    // The configure scope can be used to set the scope,
                    // here we set the level of the event and add an attachment
                    scope.Level = SentryLevel.Warning;
                    // The Sentry attachment carries the same text as the App Center one, encoded
                    // as UTF-8 bytes.
                    var bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(bytes, "Info.txt", AttachmentType.Default, null);
                });
            }            
        }

        private void StopBackupBtn_Click(object sender, RoutedEventArgs e)
        {
            if (global_var.selectIndex < 0)
            {
                return;
            }

            USBCamera.DPBInfo info = USBCamera.selectCamera.dpbInfo;
            DPBCamera camera = info.camera;

            try
            {
                if (DPSecureApp.BackUpProc.Backup_Thread.macAddressToDeviceInfo.TryGetValue(camera.uuid, out BackUp_DeviceInfo mainInfo))
                { // Found DPB in backup list

                    // Only a successful Stop2Backup changes the UI; on false the prompt stays
                    // unchanged.
                    if (DPSecureApp.BackUpProc.Backup_Thread.Stop2Backup(camera.uuid, out BackupProcStatus Status))
                    {
                        mainInfo.Status = Status;

                        BackupWrnMsg.Text = DPSecureApp.Resources.Resources.strStopping;
                        StopBackupBtn.Visibility = Visibility.Hidden;
                        // The ring now spins until the page is rebuilt, since nothing in this
                        // class turns it off again.
                        ProgressRing.IsActive = true;

                        // Update CurrentBackupProcStatus
                        info.status.CurrentBackupProcStatus = Status;
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = "StopBackupBtn_Click exception.\n" + ex.Message;
                ErrorAttachmentLog[] attachments = new ErrorAttachmentLog[]
                {
                    ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
                };

                // Send exception to appcenter
                Crashes.TrackError(ex, null, attachments);

                // Send exception to Sentry
                SentrySdk.CaptureMessage(ex.Message, configureScope: (scope) =>
                {
                    // The configure scope can be used to set the scope,
                    // here we set the level of the event and add an attachment
                    scope.Level = SentryLevel.Warning;
                    var bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    scope.AddAttachment(bytes, "Info.txt", AttachmentType.Default, null);
                });
            }
        }
    }
}
