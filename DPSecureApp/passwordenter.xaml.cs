/*
 * A WPF control that checks a password typed into its PasswordBox against a camera device and
 * shows the outcome in its status, icon and message areas. Each check follows the same sequence:
 * show the status frame and disable the box, read the password on the UI thread, run the device
 * call on a background task, then update the text and colours when the await resumes. Three of the
 * methods keep a per-camera failure count in passwordErrorCnt. When that count equals
 * global_var.passwordErrorMaximumTimes, the box stays disabled. The caller gets the bool result
 * and can also read FinishResult, which is set on the success path.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static DriveProBody.DPBClass;
using Microsoft.AppCenter.Crashes;
using Sentry;
using Application = System.Windows.Application;
using static DPSecureApp.USBCamera;

namespace DPSecureApp
{
    /// <summary>
    /// Interaction logic for passwordenter.xaml
    /// </summary>
    public partial class PasswordEnter : UserControl
    {
        public delegate void SetPWD_Delegate();
        private string curUID = "";
        private string curDiskLetter = "";
        /// <summary>
        /// Set only when a check succeeds: true after a confirmed password, or, in disableEncrypt,
        /// the outcome of turning the password off. A failed check leaves it unchanged.
        /// </summary>
        public bool FinishResult;
        private bool FindDevice_isFindDev;
        private bool bShowDisk;
        public PasswordEnter()
        {
            InitializeComponent();
            // The status, icon and message areas start collapsed, so only the input shows until a
            // check runs. The icon is the error mark that a failed check shows.
            StatusFrame.Visibility = Visibility.Collapsed;
            IconFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Collapsed;
            MsgIcon.Data = Geometry.Parse(global_var.CloseIconData);
            MsgIcon.Fill = customBrush.ErrorRedBrush;
            // Focus waits for Loaded, so the caret lands in the box once the control is shown.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(PasswordBox);
        }

        /// <summary>
        /// Locks the input and shows the maximum-attempts text in red. It leaves passwordErrorCnt
        /// and the other frames as they are, so it only fits a camera whose count is already at the
        /// limit.
        /// </summary>
        public void ReachPasswordErrorMaximum()
        {
            PasswordBox.IsEnabled = false;
            MsgFrame.Visibility = Visibility.Visible;
            MsgText.Text = DPSecureApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
            MsgText.Foreground = customBrush.ErrorRedBrush;
        }
        public async Task<bool> disableEncrypt(DPBCamera camera)
        {
            // The status frame shows while the device is busy. ErrorCounter uses Hidden rather
            // than Collapsed, so it keeps its space and the layout does not jump.
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Collapsed;
            ErrorCounter.Visibility = Visibility.Hidden;
            PasswordBox.IsEnabled = false;
            var selectIndex = global_var.selectIndex;

            var result = false;
            // The password is copied here, on the UI thread, because the background delegate may
            // not touch WPF controls.
            var password = PasswordBox.Password.ToString();
            // ConfirmPassword runs on a thread-pool thread so the UI can render the status frame
            // meanwhile. The await then resumes on the UI thread, where the controls below can be
            // changed.
            result = await Task.Factory.StartNew<bool>(delegate ()
            {
                return camera.ConfirmPassword(password);
            });
            if (result)
            {
                // A correct password clears the failure count, so the lockout test below
                // re-enables the box.
                camera.passwordErrorCnt = 0;
                // The result is that of turning the password off: if the camera refuses, the
                // failure text shows and the dialog stays open for another try.
                result = await Task.Factory.StartNew<bool>(delegate ()
                {
                    return camera.TurnPasswordOff(password);
                });
                StatusFrame.Visibility = Visibility.Collapsed;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = result ? DPSecureApp.Resources.Resources.strPwdPass : DPSecureApp.Resources.Resources.strFail;
                // Success text is dark grey (#333333) rather than the red used for errors.
                var myRGBColor = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(myRGBColor);
                FinishResult = result;
            }
            else
            {
                // Example: with a maximum of 5, tries one to four show "attempts: 1" to "attempts:
                // 4" plus the info text. The fifth wrong try matches the maximum and shows the
                // maximum message instead.
                camera.passwordErrorCnt++;
                if (camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DPSecureApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DPSecureApp.Resources.Resources.strPwdFail + " " + DPSecureApp.Resources.Resources.strAttempts + ": " + camera.passwordErrorCnt;
                    MsgText.Text = "(" + DPSecureApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }
                StatusFrame.Visibility = Visibility.Collapsed;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;
                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }
            // The box is re-enabled for another try unless the count is exactly at the maximum.
            // After success the count is 0, so it is re-enabled.
            if (camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }
            return result;
        }

        /// <summary>
        /// Checks the password without reading or changing passwordErrorCnt. A wrong password only
        /// shows the fail text, and the box is re-enabled in either case, so this path has no
        /// lockout.
        /// </summary>
        public async Task<bool> FormatBtn_Click(DPBCamera camera)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Collapsed;
            PasswordBox.IsEnabled = false;

            var result = false;
            var inputPWD = PasswordBox.Password;
            result = await Task.Factory.StartNew<bool>(delegate ()
            {
                return camera.ConfirmPassword(inputPWD);
            });
            if (result)
            {
                StatusFrame.Visibility = Visibility.Collapsed;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DPSecureApp.Resources.Resources.strPwdPass;
                var myRGBColor = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(myRGBColor);
                // The pass text stays up for two seconds before FinishResult is set, so the user
                // sees it before the caller acts on the flag.
                await Task.Delay(2000);
                FinishResult = true;
            }
            else
            {
                StatusFrame.Visibility = Visibility.Collapsed;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DPSecureApp.Resources.Resources.strPwdFail;
                MsgText.Foreground = customBrush.ErrorRedBrush;                
            }
            PasswordBox.IsEnabled = true;
            return result;            
        }

        /// <summary>
        /// Same counting and lockout as disableEncrypt. On success it instead stores the confirmed
        /// password on dpbInfo.status and pauses two seconds before setting FinishResult.
        /// </summary>
        public async Task<bool> PasswordConfirmDialog(DPBInfo dpbInfo)
        {
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Collapsed;
            ErrorCounter.Visibility = Visibility.Hidden;
            PasswordBox.IsEnabled = false;

            var result = false;
            var inputPWD = PasswordBox.Password;
            result = await Task.Factory.StartNew<bool>(delegate ()
            {
                return dpbInfo.camera.ConfirmPassword(inputPWD);
            });
            if (result)
            {
                dpbInfo.camera.passwordErrorCnt = 0;
                // The confirmed password is kept on the device's status object for later use by
                // code that holds the same dpbInfo.
                dpbInfo.status.password = inputPWD;
                StatusFrame.Visibility = Visibility.Collapsed;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DPSecureApp.Resources.Resources.strPwdPass;
                var myRGBColor = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(myRGBColor);
                await Task.Delay(2000);
                FinishResult = true;
            }
            else
            {
                dpbInfo.camera.passwordErrorCnt++;
                if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DPSecureApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DPSecureApp.Resources.Resources.strPwdFail + " " + DPSecureApp.Resources.Resources.strAttempts + ": " + dpbInfo.camera.passwordErrorCnt;
                    MsgText.Text = "(" + DPSecureApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }
                StatusFrame.Visibility = Visibility.Collapsed;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;
                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }
            if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }
            return result;
        }

        /// <summary>
        /// 密碼對了以後會自己顯示
        /// </summary>
        public async Task<bool> PasswordConfirmAndShowStorageDialog(DPBInfo dpbInfo)
        {
            // On success this goes beyond confirming. After a one-second pause it hides the input
            // panel, shows the wait text, caches the password in global_var.PasswordList by camera
            // uuid, and calls SetDiskVisible. On that path the returned bool is SetDiskVisible's
            // result, not the password check.
            StatusFrame.Visibility = Visibility.Visible;
            IconFrame.Visibility = Visibility.Collapsed;
            MsgFrame.Visibility = Visibility.Collapsed;
            ErrorCounter.Visibility = Visibility.Hidden;
            PasswordBox.IsEnabled = false;

            var result = false;
            var inputPWD = PasswordBox.Password;
            result = await Task.Factory.StartNew<bool>(delegate ()
            {
                return dpbInfo.camera.ConfirmPassword(inputPWD);
            });
            if (result)
            {
                dpbInfo.camera.passwordErrorCnt = 0;
                dpbInfo.status.password = inputPWD;
                StatusFrame.Visibility = Visibility.Collapsed;
                MsgFrame.Visibility = Visibility.Visible;
                MsgText.Text = DPSecureApp.Resources.Resources.strPwdPass;
                var myRGBColor = (Color)ColorConverter.ConvertFromString("#333333");
                MsgText.Foreground = new SolidColorBrush(myRGBColor);
                await Task.Delay(1000);

                // Collapsing InputPanel removes the box from view, so the re-enable at the end of
                // this method has no visible effect after success.
                IconFrame.Visibility = Visibility.Collapsed;
                InputPanel.Visibility = Visibility.Collapsed;
                StatusFrame.Visibility = Visibility.Visible;
                StatusText.Visibility = Visibility.Visible;
                StatusText.Text = DPSecureApp.Resources.Resources.Msg_Wait;
                
                // A repeat unlock of the same uuid overwrites the cached entry rather than adding
                // a second entry under an existing key.
                if (global_var.PasswordList.ContainsKey(dpbInfo.camera.uuid))
                {
                    global_var.PasswordList[dpbInfo.camera.uuid] = inputPWD;
                }
                else
                {
                    global_var.PasswordList.Add(dpbInfo.camera.uuid, inputPWD);
                }

                bool isWritable = false;
                // The model test is an exact, case-sensitive string match. Only "DB5033" passes
                // true for isWritable, and every other model passes false.
                if(dpbInfo.camera.model == "DB5033")
                {
                    isWritable = true;
                }
                else
                {
                    isWritable = false;
                }

                // The disk is shown only after the password is cached and the wait text is up.
                // FinishResult is set once this call has returned; its result is returned, so a
                // disk the camera does not show ends the dialog without opening it.
                result = await Task.Factory.StartNew<bool>(delegate ()
                {
                    return dpbInfo.camera.SetDiskVisible(inputPWD, isWritable);
                });
                FinishResult = true;
            }
            else
            {
                // Failures use the same per-camera counter as the other dialogs, so attempts made
                // in different dialogs on the same camera add up.
                dpbInfo.camera.passwordErrorCnt++;
                if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                {
                    MsgText.Text = DPSecureApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    ErrorCounter.Text = DPSecureApp.Resources.Resources.strPwdFail + " " + DPSecureApp.Resources.Resources.strAttempts + ": " + dpbInfo.camera.passwordErrorCnt;
                    MsgText.Text = "(" + DPSecureApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }
                // A wrong try clears any password previously stored on the status object, so no
                // earlier value stays there after a failure.
                dpbInfo.status.password = null;
                StatusFrame.Visibility = Visibility.Collapsed;
                IconFrame.Visibility = Visibility.Visible;
                MsgFrame.Visibility = Visibility.Visible;
                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
            }
            // The same lockout test as the other methods: the box stays disabled only at exactly
            // the maximum count.
            if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
            {
                PasswordBox.IsEnabled = false;
            }
            else
            {
                PasswordBox.IsEnabled = true;
            }
            return result;
        }

        /// <summary>
        /// 密碼確認，不會自己Show
        /// </summary>
        public async Task<bool> PasswordConfirm(DPBInfo dpbInfo)
        {
            // Only the device check runs here. There is no status display, no counter change and
            // no FinishResult, so the caller must handle the result and any UI itself.
            var inputPWD = PasswordBox.Password;
            // The password was read above on the UI thread, and only the copy is passed into the
            // background task.
            return await Task.Factory.StartNew<bool>(delegate ()
            {
                return dpbInfo.camera.ConfirmPassword(inputPWD);
            }); ;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Typing hides any leftover status frame from an earlier check.
            StatusFrame.Visibility = Visibility.Collapsed;
            var passwordBox = sender as PasswordBox;
            try
            {
                // The current password text is mirrored into the control's Tag.
                passwordBox.Tag = passwordBox.Password.ToString();
            }
            catch (Exception ex)
            {
                
                // If reading the password throws, Tag falls back to empty. The exception is sent
                // to App Center Crashes and to Sentry as a warning, each with the message attached
                // as Info.txt. The handler does not rethrow, so typing carries on.
                passwordBox.Tag = string.Empty;
                var errorMessage = ex.Message;
                Crashes.TrackError(ex, null, ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));
                var sentryEvent = SentrySdk.CaptureMessage(ex.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    var bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(bytes, "Info.txt");
                });

            }
        }
    }
}
