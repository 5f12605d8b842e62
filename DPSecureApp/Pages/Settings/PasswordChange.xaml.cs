/*
 * Runs a password form for a DPBCamera with original, new and confirm boxes, in one of two modes
 * chosen at construction. In change mode the original box is shown and checked against the camera;
 * in turn-on mode it is hidden. The public IsObeyPWDRule judges the current input. OkButton_Click
 * carries out the request: it verifies the old password, checks that new and confirm agree, then
 * calls the camera on a pool thread and reports the result through dialogs. Failed old-password
 * checks raise camera.passwordErrorCnt and lock the boxes at global_var.passwordErrorMaximumTimes.
 * The key, command and PasswordChanged handlers limit password input to ASCII letters and digits
 * and block clipboard commands.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static DriveProBody.DPBClass;
using DriveProBody.DPBGlobalVar;
using FirstFloor.ModernUI.Windows;
using FirstFloor.ModernUI.Windows.Controls;
using FirstFloor.ModernUI.Windows.Navigation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Threading;

namespace DPSecureApp.Pages.Settings
{
    public partial class PasswordChange : UserControl
    {
        public delegate void SetPWD_Delegate();
        public bool FinishResult = false;
        /// <summary>
        /// True when the original box is hidden; OkButton_Click then skips the old-password check
        /// and calls TurnPasswordOn instead of ChangePassword.
        /// </summary>
        bool isEnableDecrypt;

        DispatcherTimer timer = new DispatcherTimer();
        private bool isShowOriPwd;
        ModernDialog dialog2 = new ModernDialog();
        /// <summary>
        /// Set by a failed old-password check; the next successful check only clears the error
        /// state and returns false instead of changing the password.
        /// </summary>
        public bool isPasswordErrorBefore = false;

        public PasswordChange(bool isShowOri)
        {
            InitializeComponent();
            isShowOriPwd = isShowOri;

            if (isShowOri)
            {
                original_title.Visibility = Visibility.Visible;
                OriginPWD.Visibility = Visibility.Visible;
                isEnableDecrypt = false;
                NewPwd_Text.Text = DPSecureApp.Resources.Resources.strPwdNew;
            }
            else
            {
                original_title.Visibility = Visibility.Hidden;
                OriginPWD.Visibility = Visibility.Hidden;
                NewPwd_Text.Text = DPSecureApp.Resources.Resources.strPwdTitle;
                isEnableDecrypt = true;
            }

            // Keyboard focus is deferred to Loaded, since the controls are not yet in a visual
            // tree during construction.
            this.Loaded += OnLoaded;
            timer.Interval = TimeSpan.FromSeconds(10);
            timer.Tick += timer_Tick;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(OriginPWD);
        }

        /// <summary>
        /// To close dialog when this user control raise timer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void timer_Tick(object sender, EventArgs e)
        {
            dialog2.Close();
            timer.Stop();
        }

        /// <summary>
        /// Applies the same locked state that OkButton_Click sets when the error count reaches the
        /// maximum, so a caller can show it without another attempt.
        /// </summary>
        public void ReachPasswordErrorMaximum()
        {
            OriginPWD.IsEnabled = false;
            NewPWD.IsEnabled = false;
            ConfirmPWD.IsEnabled = false;

            MsgFrame.Visibility = Visibility.Visible;
            MsgText.Text = DPSecureApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
            MsgText.Foreground = customBrush.ErrorRedBrush;
        }

        /// <summary>
        /// Returns true only when the camera reports that the new password was set; every other
        /// exit returns false, including the first correct old password after an error.
        /// </summary>
        public async Task<bool> OkButton_Click(DPBCamera camera, String dialogTitle)
        {
            // Hiding the counter first means only the failure path below makes it visible again.
            ErrorCounter.Visibility = Visibility.Hidden;
            ModernDialog dialog = new ModernDialog();
            ModernDialog waitDialog = new ModernDialog();
            var msgDialog = new DPSecureApp.Pages.NewTools.MsgDialog();
            var btn_Confirm = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Wait;
            msgDialog.waitingButton_Click();
            waitDialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            waitDialog.Content = msgDialog;
            waitDialog.Title = dialogTitle;
            waitDialog.CloseButton.Visibility = Visibility.Hidden;
            // Show is modeless, so this method keeps running while the wait dialog is up; each
            // path below closes it before reporting.
            waitDialog.Show();

            bool isPasswordEqualToNew = false;
            // The boxes are read on the UI thread, since the camera calls below run on the pool.
            string oldPwd = OriginPWD.Password;
            if (!isEnableDecrypt)
                isPasswordEqualToNew = await Task.Factory.StartNew(() => camera.ConfirmPassword(oldPwd)); //Need to confirm device
            else
                isPasswordEqualToNew = true;

            dialog.Buttons = new Button[] { btn_Confirm };
            dialog.Title = dialogTitle;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

            // The confirm button only closes the result dialog, which ends the modal ShowDialog
            // call in the success branch.
            btn_Confirm.Click += (ss, ee) =>
            {
                dialog.Close();
            };

            if (isPasswordEqualToNew)
            {
                // A correct old password, or turn-on mode, resets the camera's failure count to
                // zero.
                camera.passwordErrorCnt = 0; //Reset error cnt
                // After a failed attempt, the correct password only restores the borders, clears
                // new and confirm, and shows the pass message for two seconds; the user must
                // submit again to change the password.
                if (isPasswordErrorBefore)  // Already typed original password wrong
                {
                    BlankFrame.Visibility = Visibility.Hidden;
                    MsgFrame.Visibility = Visibility.Visible;

                    waitDialog.Close();
                    var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                    OriginPWD.BorderBrush = b;
                    NewPWD.BorderBrush = b;
                    ConfirmPWD.BorderBrush = b;

                    NewPWD.Password = "";
                    ConfirmPWD.Password = "";
                    isPasswordErrorBefore = false;
                    MsgText.Text = DPSecureApp.Resources.Resources.strPwdPass;
                    Color color_systemGray = (Color)ColorConverter.ConvertFromString("#333333");
                    MsgText.Foreground = new SolidColorBrush(color_systemGray);

                    // Task.Delay awaits without blocking the UI thread, so the form stays
                    // responsive while the message shows.
                    await Task.Delay(2000);         
                    MsgFrame.Visibility = Visibility.Hidden;
                    return false;
                }
                else //Go new password setting
                {
                    // The flag is reused here to hold whether new and confirm match.
                    isPasswordEqualToNew = NewPasswordConfirm();

                    if (!isPasswordEqualToNew)
                    {
                        waitDialog.Close();
                        // PWDChanged shows a modal error dialog naming the failed rule, so the
                        // borders change only after the user dismisses it.
                        PWDChanged();
                        // This is the neutral grey also used above; only the
                        // confirm box is drawn in red.
                        var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));
                        OriginPWD.BorderBrush = b;
                        NewPWD.BorderBrush = b;
                        ConfirmPWD.BorderBrush = Brushes.Red;
                        ConfirmPWD.SelectAll();
                        return isPasswordEqualToNew;
                    }
                    else
                    {
                        ConfirmPWD.BorderBrush = Brushes.White;
                        OriginPWD.BorderBrush = Brushes.White;

                        string newPwd = NewPWD.Password;
                        // In change mode the camera gets both old and new passwords; in turn-on
                        // mode TurnPasswordOn receives only the new one.
                        if (!isEnableDecrypt)
                            isPasswordEqualToNew = await Task.Factory.StartNew(() => camera.ChangePassword(oldPwd, newPwd)); //Change Pwd
                        else
                            isPasswordEqualToNew = await Task.Factory.StartNew(() => camera.TurnPasswordOn(newPwd));
                       
                        waitDialog.Close();
                        // The MsgDialog that showed the wait message is reused as the result
                        // content, switched to the result icon and finish buttons.
                        msgDialog.setResultIcon(isPasswordEqualToNew);
                        msgDialog.finishButton_Click();
                        btn_Confirm.Visibility = Visibility.Visible;

                        if (isPasswordEqualToNew)
                        {
                            msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.strSuccess;
                        }
                        else
                        {
                            msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.strFail;
                        }
                        dialog.Content = msgDialog;
                        dialog.ShowDialog();
                        return isPasswordEqualToNew;
                    }
                }
            }
            else
            {
                BlankFrame.Visibility = Visibility.Hidden;
                MsgFrame.Visibility = Visibility.Visible;
                isPasswordErrorBefore = true;
                // The count lives on the camera object, so it carries across forms that are given
                // the same camera.
                camera.passwordErrorCnt++;
                var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCCCCCC"));

                // Lockout happens on the failure that makes the count equal the maximum; with a
                // maximum of 3, failures one and two show the counter and the third disables all
                // boxes.
                if (camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes) //On Maximum Times
                {
                    MsgText.Text = DPSecureApp.Resources.Resources.Msg_PasswordErrorReachMaximum;
                    OriginPWD.IsEnabled = false;
                    NewPWD.IsEnabled = false;
                    ConfirmPWD.IsEnabled = false;
                }
                else
                {
                    ErrorCounter.Visibility = Visibility.Visible;
                    // The counter shows the running count, e.g. the fail and attempts texts
                    // followed by ": 2" after the second failure.
                    ErrorCounter.Text = DPSecureApp.Resources.Resources.strPwdFail + " " + DPSecureApp.Resources.Resources.strAttempts + ": " + camera.passwordErrorCnt;
                    MsgText.Text = "(" + DPSecureApp.Resources.Resources.Msg_PasswordErrorInfo + ")";
                }

                waitDialog.Close();
                // Only the original box is drawn red, marking it as the field to retype.
                OriginPWD.BorderBrush = Brushes.Red;
                NewPWD.BorderBrush = b;
                ConfirmPWD.BorderBrush = b;
                OriginPWD.SelectAll();

                ErrorCounter.Foreground = customBrush.ErrorRedBrush;
                MsgText.Foreground = customBrush.ErrorRedBrush;
                return isPasswordEqualToNew;
            }
        }

        /// <summary>
        /// New and confirm must both be at least 8 characters and equal; a non-empty original must
        /// also be at least 8. PasswordsMatch appears whenever new and confirm pass, even when the
        /// result is false: original "abc" with new and confirm "abcdefgh" shows the mark and
        /// returns false.
        /// </summary>
        public bool IsObeyPWDRule()
        {
            PasswordsMatch.Visibility = Visibility.Hidden;

            // An empty original, as when its box is hidden, skips the original-length rule.
            if (String.IsNullOrEmpty(OriginPWD.Password))
            {
                if (NewPWD.Password.Length >= 8 &&
                    ConfirmPWD.Password.Length >= 8 &&
                    string.Equals(NewPWD.Password, ConfirmPWD.Password))
                {
                    PasswordsMatch.Visibility = Visibility.Visible;
                    return true;
                }
            }
            else if (NewPWD.Password.Length >= 8 &&
                ConfirmPWD.Password.Length >= 8 &&
                string.Equals(NewPWD.Password, ConfirmPWD.Password))
            {
                PasswordsMatch.Visibility = Visibility.Visible;

                if (OriginPWD.Password.Length >= 8)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares new and confirm without building managed strings. Each SecureString is copied
        /// to an unmanaged BSTR and compared char by char. Both copies are zeroed and freed in the
        /// finally block, including on early return.
        /// </summary>
        unsafe private bool NewPasswordConfirm()
        {
            if (NewPWD.SecurePassword == null) return false;
            if (ConfirmPWD.SecurePassword == null) return false;
            if (NewPWD.SecurePassword.Length < 8 || ConfirmPWD.SecurePassword.Length < 8) return false;
            // Equal lengths are checked first, so the NUL-terminated walk below reaches the end of
            // both strings together.
            if (NewPWD.SecurePassword.Length != ConfirmPWD.SecurePassword.Length) return false;

            IntPtr p1 = IntPtr.Zero, p2 = IntPtr.Zero;
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                p1 = Marshal.SecureStringToBSTR(NewPWD.SecurePassword);
                p2 = Marshal.SecureStringToBSTR(ConfirmPWD.SecurePassword);

                char* pc1 = (char*)p1.ToPointer();
                char* pc2 = (char*)p2.ToPointer();

                for (; *pc1 != 0 && *pc2 != 0; pc1++, pc2++)
                {
                    if (*pc1 != *pc2) return false;
                }
                return true;
            }
            finally
            {
                if (p1 != IntPtr.Zero) Marshal.ZeroFreeBSTR(p1);
                if (p2 != IntPtr.Zero) Marshal.ZeroFreeBSTR(p2);
            }
        }

        /// <summary>
        /// Picks the first failing rule in order: original length (only when the original box is
        /// shown), new length, confirm length, else a mismatch. A 6-character new password with a
        /// mismatching confirm reports the length error.
        /// </summary>
        private void PWDChanged()
        {
            String errMsg = DPSecureApp.Resources.Resources.strErr;
            if (OriginPWD.SecurePassword.Length < 8 && isShowOriPwd)
            {
                errMsg = DPSecureApp.Resources.Resources.Msg_PwdLen_Err;
            }
            else if (NewPWD.SecurePassword.Length < 8)
            {
                errMsg = DPSecureApp.Resources.Resources.Msg_PwdLen_Err;
            }
            else if (ConfirmPWD.SecurePassword.Length < 8)
            {
                errMsg = DPSecureApp.Resources.Resources.Msg_PwdLen_Err;
            }
            else
            {
                errMsg = DPSecureApp.Resources.Resources.Msg_ConfirmPwd_Err;
            }

            ModernDialog dialog = new ModernDialog();
            var msgDialog = new DPSecureApp.Pages.NewTools.MsgDialog();
            msgDialog.MsgIcon.Data = Geometry.Parse(global_var.CloseIconData);
            msgDialog.MsgIcon.Fill = customBrush.ErrorRedBrush;
            msgDialog.failButton_Click();
            msgDialog.MsgText.Text = errMsg;
            dialog.Title = DPSecureApp.Resources.Resources.strError;
            dialog.Content = msgDialog;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Returns -1 if the password has any character outside A-Z, a-z and 0-9; otherwise it
        /// returns how many of upper, lower and digit appear. "abc123" gives 2, "Ab1" gives 3, ""
        /// gives 0 and "ab-1" gives -1.
        /// </summary>
        public static int checkPassword(String password)
        {
            int charRadioNum = 0;
            Regex hasUpperCharacter = new Regex("[A-Z]");
            Regex hasLowerCharacter = new Regex("[a-z]");
            Regex hasDigits = new Regex("[0-9]");
            Regex hasSpecialCharacters = new Regex("[^A-Za-z0-9]");

            if (hasSpecialCharacters.IsMatch(password))
            {
                return -1;
            }

            if (hasUpperCharacter.IsMatch(password)){
                charRadioNum++;
            }
            if (hasLowerCharacter.IsMatch(password)){
                charRadioNum++;
            }
            if (hasDigits.IsMatch(password)){
                charRadioNum++;
            }

            return charRadioNum;
        }

        private void PasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            try
            {
                passwordBox.Tag = passwordBox.Password.ToString();
            }
            catch (Exception ex)
            {
                // On failure the Tag is reset to empty, and the exception is reported to both App
                // Center and Sentry with its message attached as Info.txt.
                passwordBox.Tag = string.Empty;
                String errorMessage = ex.Message;

                Microsoft.AppCenter.Crashes.ErrorAttachmentLog[] attachment = {
                            Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
                        };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachment);
                
                Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope => {
                    configureScope.Level = Sentry.SentryLevel.Warning;
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(data,"Info.txt");
                });
            }

            // Rejected characters are stripped and the result written back. Writing Password
            // raises this handler again, and that second pass finds nothing to strip, so it stops.
            String password = passwordBox.Password;
            String filtered = LeaveOnlyEnglishNumber(password);
            if (password != filtered)
                passwordBox.Password = filtered;
        }
        /// <summary>
        /// Replace removes every occurrence of a rejected char at once, so repeats cost nothing
        /// extra: "a!b!" becomes "ab".
        /// </summary>
        string LeaveOnlyEnglishNumber(string inString)
        {
            string tmp = inString;
            foreach (char c in inString.ToCharArray())
            {
                if (IsAllowChar(c) == false)
                {
                    tmp = tmp.Replace(c.ToString(), "");
                }
            }
            return tmp;
        }

        public bool IsAllowChar(char c)
        {
            if (c >= 'A' && c <= 'Z') { return true; }
            if (c >= 'a' && c <= 'z') { return true; }
            if (c >= '0' && c <= '9') { return true; }

            return false;
        }
        private void PasswordTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //Is English or Number
            if (IsEnglishNumberKey(e.Key) || IsActionKey(e.Key))
                e.Handled = false;
            else
                e.Handled = true;
        }
        /// <summary>
        /// Only top-row digit, numpad digit and letter keys pass. Shift plus a digit key can still
        /// type a symbol, which the PasswordChanged filter then removes.
        /// </summary>
        bool IsEnglishNumberKey(Key inKey)
        {
            if (inKey >= Key.D0 && inKey <= Key.D9) { return true; }
            if (inKey >= Key.NumPad0 && inKey <= Key.NumPad9) { return true; }
            if (inKey >= Key.A && inKey <= Key.Z) { return true; }

            return false;
        }
        /// <summary>
        /// Editing and navigation keys pass, and so does any key while Alt is held.
        /// </summary>
        bool IsActionKey(Key inKey)
        {
            return inKey == Key.Delete || inKey == Key.Back || inKey == Key.Tab || inKey == Key.Return
                || Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);
        }
        /// <summary>
        /// Handling Copy, Cut and Paste in the preview stage stops them before the box runs them,
        /// so text cannot move through the clipboard.
        /// </summary>
        private void PasswordTextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy ||
                e.Command == ApplicationCommands.Cut ||
                e.Command == ApplicationCommands.Paste)
            {
                e.Handled = true;
            }
        }
    }
}
