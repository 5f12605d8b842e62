/*
 * Gives the selected camera's password settings page: one click handler each to set, change and
 * disable the password, plus a layout hook that redraws the page. Each click handler builds a
 * modal ModernDialog around a PasswordChange or PasswordEnter control and wires its inputs so the
 * Confirm button is enabled only when validation passes. It then awaits the device operation while
 * the camera's isUpgrading status is set, and closes or keeps the dialog based on the result.
 * After the dialog returns, the handler either raises the static bRefresh flag or starts the
 * forgot-password flow. UserControl_LayoutUpdated_1 consumes that flag and switches the label and
 * buttons according to the camera's islock state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FirstFloor.ModernUI.Windows.Controls;
using DriveProBody;
using DPSecureApp.Pages.Settings;
using DPSecureApp.Pages.NewTools;

namespace DPSecureApp.Pages.NewSettings
{
    /// <summary>
    /// NewPwdSettings.xaml 的互動邏輯
    /// </summary>
    public partial class NewPwdSettings : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance; set by any constructor and never cleared in
        /// this class.
        /// </summary>
        private static bool bInitial = false;
        /// <summary>
        /// One-shot request flag, shared by all instances, that the next LayoutUpdated pass
        /// consumes and clears.
        /// </summary>
        private static bool bRefresh = false;
        /// <summary>
        /// Requests are ignored until an instance has been built: before construction, Refresh =
        /// true computes true &amp; false, so bRefresh stays false.
        /// </summary>
        public static bool Refresh { set => bRefresh = (value & bInitial); }
        public NewPwdSettings()
        {
            InitializeComponent();
            // From here on, external Refresh = true requests take effect.
            bInitial = true;
        }

        private void PWDChangeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Captured by the forgot-password link handler and read only after ShowDialog returns.
            bool isClickForgotPwd = false;
            // The selected camera's info as it is at click time; every lambda below uses this
            // reference, even if the selection changes later.
            USBCamera.DPBInfo _dpbInfo = USBCamera.selectCamera.dpbInfo;
            // Built with true, unlike the set-password handler's false; only here is its OriginPWD
            // box wired for validation.
            var PWDChange = new PasswordChange(true);
            ModernDialog dialogPWDcheck = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strChangePwd,
                Content = PWDChange,
                SizeToContent = SizeToContent.WidthAndHeight
            };


            // Confirm starts disabled and is only enabled later by the PasswordChanged handlers
            // below.
            Button btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, IsEnabled = false, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            Button btn_Cancel = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            TextBlock txt_ForgotPwd = new TextBlock() { Text = DPSecureApp.Resources.Resources.strForgotPwd, Cursor = Cursors.Hand, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF")) };
            // If the camera's error count is already at or above the limit when the dialog opens,
            // the forgot link is shown, Confirm stays off and the control enters its maximum-error
            // state.
            if (_dpbInfo.camera.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDChange.ReachPasswordErrorMaximum();
            }
            else
            {
                // Hidden, not Collapsed, so the link keeps its layout space inside the grid added
                // to the dialog.
                txt_ForgotPwd.Visibility = Visibility.Hidden;
            }

            // Border colour for a box whose text passes checkPassword; red marks a box that fails.
            Color disableColor = (Color)ColorConverter.ConvertFromString("#FFCCCCCC");
            // All three boxes follow one rule: a -1 from checkPassword turns the box red and
            // disables Confirm. Otherwise Confirm follows IsObeyPWDRule, which is evaluated again
            // on every keystroke in any box.
            PWDChange.OriginPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.OriginPWD.Password) == -1)
                {
                    PWDChange.OriginPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.OriginPWD.BorderBrush = new SolidColorBrush(disableColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };
            PWDChange.NewPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.NewPWD.Password) == -1)
                {
                    PWDChange.NewPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.NewPWD.BorderBrush = new SolidColorBrush(disableColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };
            PWDChange.ConfirmPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.ConfirmPWD.Password) == -1)
                {
                    PWDChange.ConfirmPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.ConfirmPWD.BorderBrush = new SolidColorBrush(disableColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };

            // Closes with DialogResult true and only sets a flag, so the forgot-password flow runs
            // after ShowDialog returns rather than inside this modal dialog.
            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();
            };
            // All inputs are disabled before the await so that a second click or a cancel cannot
            // run while the device call is pending.
            btn_OK.Click += async (ss, ee) =>
            {
                PWDChange.NewPWD.BorderBrush = Brushes.White;
                PWDChange.ConfirmPWD.BorderBrush = Brushes.White;
                PWDChange.OriginPWD.BorderBrush = Brushes.White;

                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                // Shows BlankFrame and hides MsgFrame when the control reports an earlier password
                // error.
                if (PWDChange.isPasswordErrorBefore)
                {
                    PWDChange.BlankFrame.Visibility = Visibility.Visible;
                    PWDChange.MsgFrame.Visibility = Visibility.Hidden;
                }
                // isUpgrading marks the camera busy only for the span of the awaited call and is
                // cleared once it completes.
                _dpbInfo.status.isUpgrading = true;
                bool bFinish = await PWDChange.OkButton_Click(_dpbInfo.camera, DPSecureApp.Resources.Resources.strChangePwd);
                _dpbInfo.status.isUpgrading = false;

                if (bFinish)
                {
                    // A successful change is reported to both trackers, with the camera model,
                    // before the dialog closes.
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Tools, TrackingClasses.Action.Tools_ChangePassword, _dpbInfo.camera.model);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.ChangePassword } }, TrackingClasses_GA4.EventName.Tools, _dpbInfo.camera.model);
                    dialogPWDcheck.Close();

                }
                else
                {
                    // After a failed attempt, an error count equal to the limit reveals the forgot
                    // link. In every failure case Confirm stays disabled until a PasswordChanged
                    // event enables it again.
                    if (_dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }

                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;
                    // The dialog is set visible before deciding whether to close it.
                    dialogPWDcheck.Visibility = Visibility.Visible;

                    // Even when bFinish is false, a FinishResult of true from the control closes
                    // the dialog.
                    if (PWDChange.FinishResult == true)
                    {
                        dialogPWDcheck.Close();
                    }
                }
            };
            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.Close();
            };

            // The forgot link goes into its own grid, which ModernDialog shows through its Grids
            // property next to the buttons.
            Grid grid = new Grid();
            grid.Children.Add(txt_ForgotPwd);

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { grid };
            // Blocks until the dialog closes, whether by Confirm, Cancel or the forgot link.
            dialogPWDcheck.ShowDialog();

            // This instance exists, so bInitial is already true and this sets bRefresh. Cancel
            // also reaches here, so the page redraws after any close except the forgot link.
            if (isClickForgotPwd == false)
                Refresh = true;
            else
            {
                ForgotPassword.ForgotPasswordFlow(_dpbInfo);
            }
        }

        /// <summary>
        /// Set-password dialog: no original-password box is wired and there is no forgot link,
        /// because the handler reads no existing error count.
        /// </summary>
        private void PWDEnableBtn_Click(object sender, RoutedEventArgs e)
        {
            USBCamera.DPBInfo _dpbInfo = USBCamera.selectCamera.dpbInfo;
            var PWDChange = new PasswordChange(false);
            ModernDialog dialogPWDcheck = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strSetaPwd,
                Content = PWDChange,
                SizeToContent = SizeToContent.WidthAndHeight
            };


            Button btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, IsEnabled = false, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            Button btn_Cancel = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };


            Color disableColor = (Color)ColorConverter.ConvertFromString("#FFCCCCCC");
            PWDChange.NewPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.NewPWD.Password) == -1)
                {
                    PWDChange.NewPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.NewPWD.BorderBrush = new SolidColorBrush(disableColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };
            PWDChange.ConfirmPWD.PasswordChanged += (ss, ee) =>
            {
                if (PasswordChange.checkPassword(PWDChange.ConfirmPWD.Password) == -1)
                {
                    PWDChange.ConfirmPWD.BorderBrush = Brushes.Red;
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    PWDChange.ConfirmPWD.BorderBrush = new SolidColorBrush(disableColor);
                    btn_OK.IsEnabled = PWDChange.IsObeyPWDRule();
                }
            };

            btn_OK.Click += async (ss, ee) =>
            {
                PWDChange.NewPWD.BorderBrush = Brushes.White;
                PWDChange.ConfirmPWD.BorderBrush = Brushes.White;
                // OriginPWD is reset as well, although no handler in this method validates it.
                PWDChange.OriginPWD.BorderBrush = Brushes.White;

                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                _dpbInfo.status.isUpgrading = true;

                bool bFinish = await PWDChange.OkButton_Click(_dpbInfo.camera, DPSecureApp.Resources.Resources.strSetaPwd);
                _dpbInfo.status.isUpgrading = false;
                if (bFinish)
                {
                    try
                    {
                        // After success, the camera with the same uuid is found in
                        // originalCamerasList and _dpbInfo is repointed to it, so the model sent
                        // to tracking and the islock read on redraw come from that entry. If none
                        // matches, the old reference is kept.
                        var cameraInfo = from x in USBCamera.originalCamerasList where x.uuid == _dpbInfo.camera.uuid select x;
                        var camera = cameraInfo.FirstOrDefault();
                        if (camera != null)
                            _dpbInfo.camera = camera;

                    }
                    catch (Exception ex)
                    {
                        // A failed lookup is only printed; tracking and closing still go ahead.
                        Console.WriteLine(ex);
                    }
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Tools, TrackingClasses.Action.Tools_SetPassword, _dpbInfo.camera.model);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.SetPassword } }, TrackingClasses_GA4.EventName.Tools, _dpbInfo.camera.model);
                    dialogPWDcheck.Close();
                }
                else
                {
                    // Only Cancel is re-enabled; Confirm stays disabled until the user edits a
                    // box. The failure is reported to GA4 as an exception event.
                    btn_Cancel.IsEnabled = true;
                    dialogPWDcheck.Visibility = Visibility.Visible;
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.SetPassword } }, TrackingClasses_GA4.EventName.Exception, _dpbInfo.camera.model);

                    if (PWDChange.FinishResult == true)
                    {
                        dialogPWDcheck.Close();
                    }
                }
            };
            btn_Cancel.Click += (ss, ee) => { dialogPWDcheck.Close(); };

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.ShowDialog();
            // Set unconditionally, so the page redraws after success, failure or cancel alike.
            bRefresh = true;
        }

        /// <summary>
        /// Disable-password dialog: the user enters the current password in a single PasswordEnter
        /// box. The same error-limit and forgot-link handling as the change dialog applies.
        /// </summary>
        private void PWDDisableBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isClickForgotPwd = false;
            USBCamera.DPBInfo _dpbInfo = USBCamera.selectCamera.dpbInfo;
            var PWDEnter = new PasswordEnter();
            ModernDialog dialogPWDcheck = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strDisablePwd,
                Content = PWDEnter,
                SizeToContent = SizeToContent.WidthAndHeight
            };


            Button btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            Button btn_Cancel = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), FindResource("PawButton") as Style) };
            TextBlock txt_ForgotPwd = new TextBlock() { Text = DPSecureApp.Resources.Resources.strForgotPwd, Cursor = Cursors.Hand, Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#007AFF")) };
            if (_dpbInfo.camera.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDEnter.ReachPasswordErrorMaximum();
            }
            else
            {
                txt_ForgotPwd.Visibility = Visibility.Hidden;
            }

            // Forces Confirm off whatever the branch above did, so only the length check below can
            // enable it.
            btn_OK.IsEnabled = false;
            PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
            {
                // Each edit re-enables Cancel, which may still be disabled after a failed attempt.
                btn_Cancel.IsEnabled = true;
                // A pure length gate with no checkPassword call: 7 characters leaves Confirm
                // disabled and 8 enables it. Note that typing also re-enables Confirm after the
                // error limit has been reached.
                if (PWDEnter.PasswordBox.Password.ToString().Length < 8)
                {
                    btn_OK.IsEnabled = false;
                }
                else
                {
                    btn_OK.IsEnabled = true;
                }
            };

            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();
            };
            btn_OK.Click += async (ss, ee) =>
            {
                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;
                _dpbInfo.status.isUpgrading = true;
                // Disable encryption
                bool bFinish = await PWDEnter.disableEncrypt(_dpbInfo.camera);
                _dpbInfo.status.isUpgrading = false;
                if (bFinish)
                {
                    try
                    {
                        // Same uuid lookup as in the set-password path, so the redraw sees the
                        // camera's refreshed lock state.
                        var cameraInfo = from x in USBCamera.originalCamerasList where x.uuid == _dpbInfo.camera.uuid select x;
                        var camera = cameraInfo.FirstOrDefault();
                        if (camera != null)
                            _dpbInfo.camera = camera;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                    // DialogResult is set before Close; isClickForgotPwd stays false, so the
                    // caller only requests a refresh.
                    dialogPWDcheck.DialogResult = true;
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Tools, TrackingClasses.Action.Tools_DisablePassword, _dpbInfo.camera.model);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.DisablePassword } }, TrackingClasses_GA4.EventName.Tools, _dpbInfo.camera.model);
                    dialogPWDcheck.Close();
                }
                else
                { 
                    // An error count exactly equal to the limit after this failure shows the
                    // forgot link and keeps Confirm off.
                    if (_dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }

                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;
                    // The control's FinishResult can close the dialog even though disableEncrypt
                    // reported failure.
                    if (PWDEnter.FinishResult == true)
                    {
                        dialogPWDcheck.Close();
                    }
                }
            };
            btn_Cancel.Click += (ss, ee) => 
            { 
                // Cancel explicitly returns false. The refresh below still runs because the
                // forgot-link flag is unset.
                dialogPWDcheck.DialogResult = false; 
                dialogPWDcheck.Close(); 
            };

            Grid grid = new Grid();
            grid.Children.Add(txt_ForgotPwd);

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { grid };
            dialogPWDcheck.ShowDialog();

            // On the forgot-link path, bRefresh is not set here and the forgot-password flow takes
            // over with the same camera info.
            if (isClickForgotPwd == false)
                bRefresh = true;
            else
            {
                ForgotPassword.ForgotPasswordFlow(_dpbInfo);
            }
        }

        /// <summary>
        /// LayoutUpdated fires on many layout passes, so bRefresh makes the rebinding run once per
        /// request. The flag is cleared first, so a null dpbInfo consumes the request without
        /// changing anything.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (bRefresh == true)
            {
                bRefresh = false;
                if (USBCamera.selectCamera.dpbInfo != null)
                {
                    // Locked camera: the label combines the change and disable strings through
                    // MultiBindingConverter, and only the Disable and Change buttons are shown.
                    if (USBCamera.selectCamera.dpbInfo.camera.islock == true)
                    {
                        Binding bChangepwd = new Binding();
                        bChangepwd.Path = new PropertyPath("strChangePwd");
                        // Binding to the "Resources" object rather than copying the text lets the
                        // label follow whatever that resource supplies at run time.
                        bChangepwd.Source = FindResource("Resources");

                        Binding bDisablepwd = new Binding();
                        bDisablepwd.Path = new PropertyPath("strDisablePwd");
                        bDisablepwd.Source = FindResource("Resources");

                        MultiBinding multiBinding = new MultiBinding();
                        multiBinding.Converter = new MultiBindingConverter();
                        multiBinding.Bindings.Add(bChangepwd);
                        multiBinding.Bindings.Add(bDisablepwd);
                        // Replaces any binding set by an earlier refresh on pwd_content's Text.
                        BindingOperations.SetBinding(pwd_content, TextBlock.TextProperty, multiBinding);

                        PWDEnableBtn.Visibility = Visibility.Hidden;
                        PWDDisbaleBtn.Visibility = Visibility.Visible;
                        PWDChangeBtn.Visibility = Visibility.Visible;
                        // Each redraw also asks the firmware-upgrade page to refresh, since the
                        // lock state may have changed.
                        NewFWUpgrade.Refresh = true;
                    }
                    else
                    {
                        // Unlocked camera: the label shows the set-password string and only the
                        // Enable button is visible.
                        Binding bEnablepwd = new Binding();
                        bEnablepwd.Path = new PropertyPath("strSetaPwd");
                        bEnablepwd.Source = FindResource("Resources");

                        BindingOperations.SetBinding(pwd_content, TextBlock.TextProperty, bEnablepwd);

                        PWDEnableBtn.Visibility = Visibility.Visible;
                        PWDDisbaleBtn.Visibility = Visibility.Hidden;
                        PWDChangeBtn.Visibility = Visibility.Hidden;
                        NewFWUpgrade.Refresh = true;
                    }
                }
            }
        }
    }
}
