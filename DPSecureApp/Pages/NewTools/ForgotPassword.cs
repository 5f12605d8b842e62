/*
 * Resets a device to factory settings after the user confirms, and reports the outcome.
 * ForgotPasswordFlow shows a modal confirmation dialog, which offers a quick-format checkbox for
 * some models. On OK it runs ResetToFactory on a background task and records the outcome in
 * resetResult. While resetResult is 0, that value blocks the dialog from closing; once the dialog
 * returns, it selects which result dialog follows. ForgotPasswordResultDialog builds those result
 * dialogs, and exceptions are reported to App Center and Sentry before a failure dialog is shown.
 * dpbInfo.status.isUpgrading is set during the reset and cleared when the flow ends.
 */
using DriveProBody;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.NewTools
{
    class ForgotPassword
    {
        /// <summary>
        /// Builds the result dialog but does not show it; callers set its size and call ShowDialog
        /// themselves.
        /// </summary>
        public static FirstFloor.ModernUI.Windows.Controls.ModernDialog ForgotPasswordResultDialog(string text, string title)
        {
            FirstFloor.ModernUI.Windows.Controls.ModernDialog dialog = new FirstFloor.ModernUI.Windows.Controls.ModernDialog();
            MsgDialog mDialog = new MsgDialog();
            Button btn_OK = new Button { Content = Resources.Resources.strConfirm, Style = new Style(typeof(Button), Application.Current.Resources["PawButton"] as Style) };
            Button btn_Cancel = new Button { Content = Resources.Resources.strCancel, Style = new Style(typeof(Button), Application.Current.Resources["PawButton"] as Style) };
            dialog.Buttons = new Button[] { btn_OK };
            // The success icon is chosen only when text equals strSuccess exactly; passing
            // strFail, for example, gives the failure icon.
            bool iconResult = (text == Resources.Resources.strSuccess) ? true : false;
            mDialog.setResultIcon(iconResult);
            mDialog.finishButton_Click();
            dialog.Title = title;
            dialog.Content = mDialog;
            mDialog.MsgText.Text = text;

            btn_OK.Click += (ss, ee) =>
            {
                btn_Cancel.IsEnabled = true;
                dialog.Close();
            };

            return dialog;
        }

        /// <summary>
        /// Blocks the caller on modal dialogs until the reset and its result dialog are finished.
        /// </summary>
        public static void ForgotPasswordFlow(USBCamera.DPBInfo dpbInfo)
        {
            FirstFloor.ModernUI.Windows.Controls.ModernDialog dialog;
            Button btn_OK;
            Button btn_Cancel;
            Grid txtGrid;
            MsgDialog msgDialog;

            FirstFloor.ModernUI.Windows.Controls.ModernDialog forgotPasswordResultDialog = new FirstFloor.ModernUI.Windows.Controls.ModernDialog();

            // 0 means not run or cancelled, 1 means success and -1 means failure; a cancelled
            // dialog leaves 0, so no result dialog appears.
            int resetResult = 0;
            try
            {
                dialog = new FirstFloor.ModernUI.Windows.Controls.ModernDialog();
                msgDialog = new MsgDialog();
                bool isFastFormatAvailable = false;
                txtGrid = new Grid();
                ModernButtonCheckBox quickformatCheckBox = new ModernButtonCheckBox() { CheckBoxContent = Resources.Resources.strQuickFormat, SettingCheckboxTag = false };
                txtGrid.Children.Add(quickformatCheckBox);
                // The checkbox is placed in the dialog only for DB5014, or for DB5013 when
                // UpdateVersionCompare accepts its version against "1.1.99". Otherwise
                // isFastFormatAvailable stays false and a complete format is always requested.
                if ((dpbInfo.camera.model == "DB5013" && FirmwareManager.UpdateVersionCompare(dpbInfo.camera.version, "1.1.99")) ||
                    dpbInfo.camera.model == "DB5014")
                {
                    isFastFormatAvailable = true;
                    dialog.Grids = new Grid[] { txtGrid };
                }
                btn_OK = new Button { Content = Resources.Resources.strConfirm, Style = new Style(typeof(Button), Application.Current.Resources["PawButton"] as Style) };
                btn_Cancel = new Button { Content = Resources.Resources.strCancel, Style = new Style(typeof(Button), Application.Current.Resources["PawButton"] as Style) };

                dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
                dialog.Title = Resources.Resources.strResetDevice;
                dialog.Content = msgDialog;
                dialog.SizeToContent = SizeToContent.WidthAndHeight;
                // Joins the reset question and the backup question with " \r" into one message.
                msgDialog.MsgText.Text = Resources.Resources.Msg_Reset_Query + " \r" + Resources.Resources.Msg_BackupCont_Query;

                btn_Cancel.Click += (ss, ee) =>
                {
                    dialog.DialogResult = false;
                    dialog.Close();
                };
                // The Closing guard is attached only here, so Cancel before OK still closes the
                // dialog normally; after OK, every close attempt is refused until resetResult
                // changes.
                btn_OK.Click += async (ss, ee) =>
                {
                    // isUpgrading is set here and cleared again once the reset has run, and once
                    // more after the whole flow.
                    dpbInfo.status.isUpgrading = true;
                    // Buttons and the checkbox are disabled and hidden, and the window cannot be
                    // closed until a result is known, so the reset cannot be started twice or
                    // cancelled mid-run.
                    dialog.Closing += (sc, ec) => ec.Cancel = resetResult == 0;
                    btn_OK.IsEnabled = btn_Cancel.IsEnabled = false;
                    btn_OK.Visibility = btn_Cancel.Visibility = txtGrid.Visibility = Visibility.Hidden;
                    msgDialog.MsgText.Text = Resources.Resources.Msg_Wait;
                    msgDialog.waitingButton_Click();
                    bool completeFormat = true;
                    if (isFastFormatAvailable)
                        completeFormat = !Convert.ToBoolean(quickformatCheckBox.SettingCheckboxTag);

                    // ResetToFactory runs on a pool thread so the dialog stays responsive; the
                    // await resumes on the UI thread, where the dialog fields are updated.
                    bool success = await Task.Factory.StartNew(() =>
                    {
                        return dpbInfo.camera.ResetToFactory(completeFormat);
                    });
                    dpbInfo.status.isUpgrading = false;
                    if (success)
                        resetResult = 1;
                    else
                        resetResult = -1;

                    // The pause keeps the wait message visible for one second; resetResult is now
                    // nonzero, so the Closing guard lets this Close through.
                    await Task.Delay(1000);
                    dialog.Close();

                };
                // ShowDialog returns only after the dialog closes, so resetResult is read only
                // after the OK or Cancel handler has finished.
                dialog.ShowDialog();
                if (resetResult > 0)
                {
                    // On success the device time is synced, NewTools is flagged to refresh after
                    // the success dialog closes, and the device's offline GPS flag is cleared.
                    USBCamera.SyncTime(dpbInfo);
                    Window frmResultDialog = ForgotPasswordResultDialog(Resources.Resources.strSuccess, Resources.Resources.strResetDevice);
                    frmResultDialog.SizeToContent = SizeToContent.WidthAndHeight;
                    frmResultDialog.ShowDialog();
                    DPSecureApp.NewTools.Refresh = true;
                    dpbInfo.status.HasGPSOfflineData = false;
                }
                else if (resetResult < 0)
                {
                    // Failure shows the result dialog and clears the offline GPS flag but does not
                    // request a refresh.
                    Window frmResultDialog = ForgotPasswordResultDialog(Resources.Resources.strFail, Resources.Resources.strResetDevice);
                    frmResultDialog.SizeToContent = SizeToContent.WidthAndHeight;
                    frmResultDialog.ShowDialog();
                    dpbInfo.status.HasGPSOfflineData = false;
                }
            }
            catch (Exception ex)
            {
                string errorMessage = "ForgotPassword Exception.\n" + ex.Message;
                var logs = new Dictionary<string, string>
                {
                    {"Info.txt", errorMessage},
                };
                ErrorAttachmentLog[] attachments = null;

                // Each log entry becomes an App Center text attachment named by its key; null
                // attachments are dropped before tracking.
                attachments = logs.Select(x => ErrorAttachmentLog.AttachmentWithText(x.Value, x.Key)).Where(x => x != null).ToArray();
                Crashes.TrackError(ex, null, attachments);

                // Sentry receives the exception message with the same text attached as Info.txt.
                SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(bytes, "Info.txt", AttachmentType.Default, null);
                }, SentryLevel.Info);

                Window frmResultDialog = ForgotPasswordResultDialog(Resources.Resources.strFail, Resources.Resources.strResetDevice);
                frmResultDialog.ShowDialog();
            }
            // Reached after success, failure, cancel and caught exceptions alike.
            dpbInfo.status.isUpgrading = false;
        }
    }
}
