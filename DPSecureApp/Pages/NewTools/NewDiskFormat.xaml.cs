/*
 * Runs the disk-format flow for the selected camera: the button handler rejects software-bound
 * devices, asks for the password of a locked device, and passes on to FormatDeviceDialog, which
 * asks for confirmation and runs the format off the UI thread. The formatResult field carries the
 * outcome from the OK handler to the code after ShowDialog returns, which then shows a success or
 * failure dialog built by MyDialog and sends tracking events. dpbInfo.status.isUpgrading is set
 * when the format starts and cleared once the result has been shown.
 */
using DPSecureApp.Resources;
using DPSecureApp;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Threading.Tasks;
using static DPSecureApp.USBCamera;
using System;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;

namespace DPSecureApp.Pages.NewTools

{
    /// <summary>
    /// NewDiskFormat.xaml 的互動邏輯
    /// </summary>
    public partial class NewDiskFormat : UserControl
    {
        /// <summary>
        /// Set by the OK and Cancel handlers in FormatDeviceDialog: 1 means the format
        /// succeeded, -1 means it failed, and 0 means cancelled. It is reset to 0 each time the
        /// dialog opens, so closing the dialog another way shows no result.
        /// </summary>
        private int formatResult;
        private ModernDialog startDialog = new ModernDialog();


        public NewDiskFormat()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each path ends in a modal dialog, so the handler returns only after the user has
        /// finished with the unlock, forgot-password or format dialogs.
        /// </summary>
        private async void FormatBtn_Click(object sender, RoutedEventArgs e)
        {
            var dpbInfo = USBCamera.selectCamera.dpbInfo;
            // A device bound to the software skips all of this and gets a "Not support" warning in
            // the else branch.
            if (dpbInfo.isBindingSW == false)
            {
                string password = null;
                bool isClickForgotPwd = false;
                if (dpbInfo.camera.islock)
                {
                    PasswordEnter PWDEnter = new PasswordEnter();
                    ModernDialog dialogPWDcheck = new ModernDialog
                    {
                        Title = DPSecureApp.Resources.Resources.strUnlockDevice,
                        Content = PWDEnter,
                        SizeToContent = SizeToContent.WidthAndHeight,
                    };
                    Button btn_OK = new Button
                    {
                        Content = DPSecureApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    Button btn_Cancel = new Button
                    {
                        Content = DPSecureApp.Resources.Resources.strCancel,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    TextBlock txt_ForgotPwd = new TextBlock
                    {
                        Text = DPSecureApp.Resources.Resources.strForgotPwd,
                        Cursor = Cursors.Hand,
                        Foreground = new SolidColorBrush(
                            (Color)(ColorConverter.ConvertFromString("#007AFF")))
                    };

                    // When the stored error count already meets the limit, the forgot-password
                    // link is shown and the password panel is told the limit is reached before the
                    // dialog opens.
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
                    // OK starts disabled in every case; the PasswordChanged handler enables it
                    // once at least 8 characters are typed, e.g. 7 keeps it off and 8 turns it on.
                    btn_OK.IsEnabled = false;

                    PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
                    {
                        btn_Cancel.IsEnabled = true;
                        if (PWDEnter.PasswordBox.Password.ToString().Length < 8)
                        {
                            btn_OK.IsEnabled = false;
                        }
                        else
                        {
                            btn_OK.IsEnabled = true;
                        }
                    };

                    // The link closes the dialog with a true result, so the isClickForgotPwd check
                    // after ShowDialog must come before the DialogResult check for the
                    // forgot-password flow to win.
                    txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
                    {
                        isClickForgotPwd = true;
                        dialogPWDcheck.DialogResult = true;
                        dialogPWDcheck.Close();
                    };

                    // All controls are disabled while the password is checked so the user cannot
                    // start a second check or close mid-check.
                    btn_OK.Click += async (ss, ee) =>
                    {
                        txt_ForgotPwd.IsEnabled = false;
                        btn_OK.IsEnabled = false;
                        btn_Cancel.IsEnabled = false;
                        if (await PWDEnter.PasswordConfirmDialog(dpbInfo))
                        {
                            dialogPWDcheck.DialogResult = true;
                            // The password is captured only after a successful check, so
                            // FormatDeviceDialog receives it only from this path or the Enter-key
                            // path.
                            password = PWDEnter.PasswordBox.Password.ToString();
                            dialogPWDcheck.Close();
                        }
                        else
                        {
                            // If this failure brought the count exactly to the limit, the
                            // forgot-password link appears and OK stays disabled so no further
                            // attempt can be made.
                            if(dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                            {
                                txt_ForgotPwd.Visibility = Visibility.Visible;
                                btn_OK.IsEnabled = false;
                            }
                            txt_ForgotPwd.IsEnabled = true;
                            btn_Cancel.IsEnabled = true;
                            // When the password panel reports FinishResult, the dialog closes
                            // without capturing a password.
                            if (PWDEnter.FinishResult)
                            {
                                dialogPWDcheck.Close();
                            }
                        }

                    };

                    // Enter acts as OK only while OK is enabled, i.e. the password has at least 8
                    // characters and no check is running.
                    PWDEnter.PasswordBox.KeyDown += async (ss, ee) =>
                    {
                        if (ee.Key == Key.Return && (btn_OK.IsEnabled == true))
                        {
                            btn_OK.IsEnabled = false;
                            btn_Cancel.IsEnabled = false;
                            if (await PWDEnter.PasswordConfirmDialog(dpbInfo))
                            {
                                dialogPWDcheck.DialogResult = true;
                                password = PWDEnter.PasswordBox.Password.ToString();
                                dialogPWDcheck.Close();
                            }
                            else
                            {
                                btn_Cancel.IsEnabled = true;
                                if (PWDEnter.FinishResult)
                                {
                                    dialogPWDcheck.Close();
                                }
                            }
                        }
                    };

                    btn_Cancel.Click += (ss, ee) =>
                    {
                        dialogPWDcheck.DialogResult = false;
                        dialogPWDcheck.Close();
                    };
                    // The forgot-password link is placed in its own Grid and passed through Grids
                    // so it shows alongside the OK and Cancel buttons.
                    var controlParent = new Grid();
                    controlParent.Children.Add(txt_ForgotPwd);
                    dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
                    dialogPWDcheck.Grids = new Grid[] { controlParent };
                    dialogPWDcheck.ShowDialog();
                    if (isClickForgotPwd)
                    {
                        ForgotPassword.ForgotPasswordFlow(dpbInfo);
                    }
                    else if (dialogPWDcheck.DialogResult.Value == true)
                    {
                        FormatDeviceDialog(dpbInfo, password);
                    }
                }
                else
                {
                    FormatDeviceDialog(dpbInfo);
                }
            }
            else
            {
                ModernDialog errorDialog = new ModernDialog();
                MsgDialog errorMsg = new MsgDialog();
                Button OkBtn = new Button
                {
                    Content = DPSecureApp.Resources.Resources.strConfirm,
                };
                errorDialog.Buttons = new Button[] { OkBtn };
                errorDialog.Title = DPSecureApp.Resources.Resources.strWarning;
                errorDialog.Content = errorMsg;
                errorMsg.MsgText.Text = "Not support";
                OkBtn.Click += (ss, ee) =>
                {
                    errorDialog.Close();
                };
                errorDialog.ShowDialog();
                // Clears the busy flag once the user dismisses the warning, since no format will
                // run.
                DPSecureApp.global_var.isDPBToolBusy = false;
            }
        }

        // format dialog
        private void FormatDeviceDialog(USBCamera.DPBInfo dpbInfo, string password = null)
        {
            // formatResult is reset here so a value left from an earlier format cannot show a
            // result dialog for this one; 1 is success, -1 failure, 0 nothing to report.
            bool isFastFormatAvailable = false;
            formatResult = 0;
            // template start dialog
            ModernDialog dialog = new ModernDialog();
            MsgDialog msgDialog = new MsgDialog();
            var controlParent = new Grid();

            ModernButtonCheckBox quickformatCheckBox = new ModernButtonCheckBox
            {
                CheckBoxContent = DPSecureApp.Resources.Resources.strQuickFormat,
                SettingCheckboxTag = false,
            };
            controlParent.Children.Add(quickformatCheckBox);

            // The quick-format option is offered only for DB5013 when its firmware version passes
            // UpdateVersionCompare against "1.1.99", or for DB5014; for any other model the
            // checkbox grid is never attached and a full format runs.
            if ((dpbInfo.camera.model == "DB5013" && FirmwareManager.UpdateVersionCompare(dpbInfo.camera.version, "1.1.99"))
                || dpbInfo.camera.model == "DB5014")
            {
                isFastFormatAvailable = true;
                dialog.Grids = new Grid[] { controlParent };
            }
            Button btn_OK = new Button
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button btn_Cancel = new Button
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialog.Title = DPSecureApp.Resources.Resources.strFmtDisk;
            dialog.Content = msgDialog;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Reset_Query + "\r\n" + DPSecureApp.Resources.Resources.Msg_BackupCont_Query;

            // Cancel
            btn_Cancel.Click += (ss, ee) =>
            {
                formatResult = 0;
                dialog.DialogResult = false;
                dialog.Close();
            };

            // OK
            btn_OK.Click += async (ss, ee) =>
            {
                // The flag stays set from here until the end of FormatDeviceDialog, after the
                // result dialog has closed.
                dpbInfo.status.isUpgrading = true;
                // The window cannot be closed while the format runs, only once its result is known.
                dialog.Closing += (sc, ec) => ec.Cancel = formatResult == 0;
                btn_OK.IsEnabled = false;
                btn_OK.Visibility = Visibility.Hidden;
                btn_Cancel.IsEnabled = false;
                btn_Cancel.Visibility = Visibility.Hidden;
                controlParent.Visibility = Visibility.Hidden;
                msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Wait;
                msgDialog.waitingButton_Click();
                bool completeFormat = true;
                // A checked box (tag true) means quick format, so completeFormat becomes false;
                // e.g. DB5014 with the box ticked formats with completeFormat false.
                if(isFastFormatAvailable)
                    completeFormat = !Convert.ToBoolean(quickformatCheckBox.SettingCheckboxTag);

                // FormatDisk runs on a thread-pool task so the UI thread can keep drawing the
                // waiting panel while the format runs.
                if (await Task<bool>.Factory.StartNew(() =>
                {
                    return dpbInfo.camera.FormatDisk(password, completeFormat);
                }))
                {
                    // A non-zero result is needed before Close below, because the Closing handler
                    // cancels every close while formatResult is 0.
                    formatResult = 1;
                }
                else
                {
                    formatResult = -1;
                }
                // Waits one second after the result is known before the dialog closes itself.
                await Task.Delay(1000);
                dialog.Close();

            };
            // ShowDialog blocks until the dialog closes, after which formatResult decides which
            // result dialog, if any, follows.
            dialog.ShowDialog();
            ModernDialog resultdialog = new ModernDialog();

            if (formatResult > 0)
            {
                var result = MyDialog(DPSecureApp.Resources.Resources.strSuccess, DPSecureApp.Resources.Resources.strFmtDisk, MessageBoxButton.OK);
                result.SizeToContent = SizeToContent.WidthAndHeight;
                result.ShowDialog();
                // The offline GPS flag is cleared after both success and failure, since the disk
                // was touched either way.
                dpbInfo.status.HasGPSOfflineData = false;
                // Success is reported to both trackers, while a failure below sends only a GA4
                // exception event.
                global_var.Gtracker.trackEventAsync(
                    TrackingClasses.Category.Tools,
                    TrackingClasses.Action.Tools_Format,
                    dpbInfo.camera.model,
                    null);

                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, object>
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Format },

                    },
                    TrackingClasses_GA4.EventName.Tools,
                    dpbInfo.camera.model);



            }
            else if (formatResult < 0)
            {
                var result = MyDialog(DPSecureApp.Resources.Resources.strFail, DPSecureApp.Resources.Resources.strFmtDisk, MessageBoxButton.OK);
                result.SizeToContent = SizeToContent.WidthAndHeight;
                result.ShowDialog();
                dpbInfo.status.HasGPSOfflineData = false;

                global_var.GA4tracker.trackEventAsync(
                 new Dictionary<string, object>
                 {
                        { TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.Format }
                 },
                 TrackingClasses_GA4.EventName.Exception,
                 dpbInfo.camera.model);
            }

            // Cleared on every path out of this method, including Cancel, so the device is no
            // longer marked as busy with the format.
            dpbInfo.status.isUpgrading = false;
        }

        // message dialog
        private ModernDialog MyDialog(String text, String title, MessageBoxButton button)
        {
            ModernDialog dialog = new ModernDialog();
            MsgDialog errorMsg = new MsgDialog();
            Button OkBtn = new Button
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            Button btn_Cancel = new Button
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };
            // For any button choice other than OKCancel, the dialog gets a single OK button that
            // closes it.
            if (button != MessageBoxButton.OKCancel)
            {
                dialog.Buttons = new Button[] { OkBtn };
                // The success icon is chosen only when the text equals strSuccess exactly; any
                // other text, such as strFail, gets the red close icon.
                bool result = text == DPSecureApp.Resources.Resources.strSuccess;
                errorMsg.setResultIcon(result);
                errorMsg.finishButton_Click();
                dialog.Title = title;
                errorMsg.MsgText.Text = text;
                dialog.Content = errorMsg;

                OkBtn.Click += (ss, ee) =>
                {
                    btn_Cancel.IsEnabled = true;
                    dialog.Close();
                };

            }

            return dialog;
        }

    }
}
