/*
 * Drives the device settings screen: it fills DeviceCombo with the attached cameras, then switches
 * among three layouts (a loading spinner, a view with a lock button, and a view without one) as
 * the selection and the camera's lock state change. A selection change stores the chosen item in
 * USBCamera.selectCamera and then runs HandleDeviceSelectionChanged, which reads that selection.
 * The unlock dialog in lockBtn_Click also reads that selection. The static VideoSettingsEvents
 * event turns the video settings tab on or off, based on the camera's time-lapse setting. The
 * static Refresh and bRefresh pair lets other code ask for the device list to be rebuilt on the
 * next layout pass.
 */
using DPSecureApp.Pages.NewSettings;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.AppCenter.Crashes;
using Sentry;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using System.Text;

namespace DPSecureApp
{
    /// <summary>
    /// Static event channel that carries an enable flag for the video settings tab;
    /// HandleDeviceSelectionChanged raises it on each device selection.
    /// </summary>
    public static class VideoSettingsEvents
    {
        public static event Action<bool> VideoSettingsEnabledChanged;
        public static void RaiseVideoSettingsEnabledChanged(bool enabled)
        {
            VideoSettingsEnabledChanged?.Invoke(enabled);
        }
    }
    /// <summary>
    /// NewSettings.xaml 的互動邏輯
    /// </summary>
    public partial class NewSettings : UserControl
    {
        #region 屬性

        private NewDeviceSettings DeviceSettingsContent;
        private NewVideoSettings VideoSettingsContent;
        private VideoStampSettings VideoStampSettingsContent;

        /// <summary>
        /// Write-only switch: the request is kept only if a NewSettings has already been
        /// constructed, so a request made before that is dropped.
        /// </summary>
        public static bool Refresh
        {
            set { bRefresh = value && bInitial; }
        }

        /// <summary>
        /// Set at the end of the constructor; it stays true for the rest of the process because it
        /// is static.
        /// </summary>
        private static bool bInitial = false;
        private static bool bRefresh = false;
        #region const
        private const int HiddenUI = 0;
        private const int LockUI = 1;
        private const int UnlockUI = 2;
        #endregion

        public delegate void ButtonDelegate();

        #endregion

        #region UI

        public NewSettings()
        {
            InitializeComponent();
            // The handler toggles both the tab's radio button and the video page, which is created
            // a few lines below; the event is only raised later, from selection changes.
            VideoSettingsEvents.VideoSettingsEnabledChanged += enabled =>
            {
                VideoSettings.IsEnabled = enabled;
                VideoSettingsContent.IsEnabled = enabled;
            };
            DeviceSettingsContent = new NewDeviceSettings();
            VideoSettingsContent = new NewVideoSettings();
            VideoStampSettingsContent = new VideoStampSettings();

            // The device tab starts selected, with its page shown in ContentBoard.
            DeviceSettings.IsChecked = true;
            ContentBoard.Content = DeviceSettingsContent;

            // The device list is built when the control loads rather than here, and again on each
            // Refresh request.
            Loaded += OnLoaded;

            // Set last, so Refresh requests only take effect once construction is complete.
            bInitial = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Clearing the items may drop the selection to -1, which takes the early-return branch
            // of DeviceCombo_SelectionChanged.
            DeviceCombo.Items.Clear();
            // ToList walks a separate list, so changes to CamerasList during the loop do not
            // affect the enumeration; cameras in webcam mode are left out.
            foreach (var d in USBCamera.CamerasList.ToList())
            {
                if(d.camera.isWebcamMode == true)
                {
                    continue;
                }


                USBCamera.ComboBoxItem item = new USBCamera.ComboBoxItem
                {
                    dpbInfo = d
                };
                
                // Older DPB10 units always show their user label; other models show the uuid when
                // the label is empty or still equals the model's default name, for example a label
                // that matches its DefaultLabelDic entry.
                if( d.camera.isOldDPB10 == true)
                {
                    item.Text = d.camera.userlabel;
                }
                else
                {
                    string label = d.camera.userlabel;
                    if (Constants_.DefaultLabelDic.TryGetValue(d.camera.model, out string defaultName))
                    {
                        if ( string.Equals(defaultName, label) == true || string.IsNullOrEmpty(label) == true)
                        {
                            item.Text = d.camera.uuid;
                        }
                        else
                        {
                            item.Text = d.camera.userlabel;
                        }
                    }
                }
                
                DeviceCombo.Items.Add(item);
            }

            if (DeviceCombo.Items.Count > 0)
            {
                try
                {
                    var Sitems = DeviceCombo.Items.OfType<USBCamera.ComboBoxItem>().ToList();
                    // The previous camera is reselected by uuid; if it is no longer listed,
                    // FindIndex gives -1 and the first entry is used, so three cameras with the
                    // old one unplugged select index 0.
                    if (USBCamera.selectCamera.dpbInfo != null)
                    {
                        DeviceCombo.SelectedIndex = Sitems.FindIndex(o => o.dpbInfo.camera.uuid == USBCamera.selectCamera.dpbInfo.camera.uuid);
                        if (DeviceCombo.SelectedIndex < 0)
                            DeviceCombo.SelectedIndex = 0;
                    }
                    else
                    {
                        DeviceCombo.SelectedIndex = 0;
                    }
                }
                catch (Exception exception)
                {
                    // Any failure falls back to the first entry and is reported as an error to App
                    // Center and as a warning-level message to Sentry, each with the exception
                    // message attached as Info.txt.
                    DeviceCombo.SelectedIndex = 0;
                    var errorMessage = exception.Message;
                    var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage,"Info.txt");
                    Crashes.TrackError(exception, null, attachment);
                    SentrySdk.CaptureMessage(exception.Message,configureScope => {
                        configureScope.Level = SentryLevel.Warning;
                        var bytes = Encoding.UTF8.GetBytes(errorMessage);
                        configureScope.AddAttachment(bytes,"Info.txt");
                    });
                }
            }
            else
            {
                // With no cameras, the spinner layout is applied and then replaced by the unlock
                // layout, so the spinner stops and the lock button stays hidden; after that the
                // combo, the panel and the button are disabled.
                DeviceCombo.SelectedIndex = -1;

                RefreshUI(HiddenUI);
                RefreshUI(UnlockUI);

                DeviceCombo.IsEnabled = false;
                SettingsPanel.IsEnabled = false;
                lockBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shows the spinner, gates the video tab on the selected camera's time-lapse setting, then
        /// waits for RefreshLockButton to pick the lock or unlock layout, and finally raises the
        /// three refresh flags.
        /// </summary>
        private async Task HandleDeviceSelectionChanged()
        {

            RefreshUI(HiddenUI);
            // A result above zero disables the video tab and, if that tab was open, moves the view
            // back to the device tab.
            if (USBCamera.GetTimeLapseExclusiveIndex(
                    (DeviceCombo.SelectedItem as USBCamera.ComboBoxItem).dpbInfo.camera.settings.TIME_LAPSE) > 0)
            {
                VideoSettingsEvents.RaiseVideoSettingsEnabledChanged(false);
                if (VideoSettings.IsChecked == true)
                    DeviceSettings.IsChecked = true;
            }
            else
            {
                VideoSettingsEvents.RaiseVideoSettingsEnabledChanged(true);
            }

            if (DeviceCombo.SelectedIndex >= 0)
            {
                global_var.selectIndex = DeviceCombo.SelectedIndex;
            }

            int state = 0;
            if (DeviceCombo.SelectedIndex < 0)
            {
                state = UnlockUI;
            }
            else
            {
                RefreshUI(HiddenUI);
                // Dispatcher.Invoke runs RefreshLockButton on the UI thread and hands back its
                // task, which is awaited, so the spinner stays up for at least that method's
                // one-second delay.
                state = await Dispatcher.Invoke(RefreshLockButton, System.Windows.Threading.DispatcherPriority.Normal);
            }

            RefreshUI(state);
            

            // The three flags are raised after every selection change, including the no-selection
            // case handled in DeviceCombo_SelectionChanged.
            global_var.isRefreshDeviceSettings = true;
            global_var.isRefreshVideoSettings = true;
            global_var.isRefreshFeatureSettings = true;
        }

        /// <summary>
        /// Builds a modal unlock dialog for the selected camera; after it closes, it either starts
        /// the forgot-password flow or re-runs the selection handling to refresh the lock state.
        /// </summary>
        private void lockBtn_Click(object sender, RoutedEventArgs e)
        {
            bool isClickForgotPwd = false;
           
            USBCamera.DPBInfo camera = USBCamera.selectCamera.dpbInfo;
            Pages.Titlelink.PasswordDialog dialogPWDcheck = new Pages.Titlelink.PasswordDialog();
            PasswordEnter PWDEnter = new PasswordEnter();

            dialogPWDcheck.Title = DPSecureApp.Resources.Resources.strUnlockDevice;
            dialogPWDcheck.Content = PWDEnter;
            dialogPWDcheck.SizeToContent = SizeToContent.WidthAndHeight;

            Button btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            Button btn_Cancel = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new System.Windows.Style(typeof(Button), FindResource("PawButton") as System.Windows.Style) };
            //Set TextBlock for forget password
            TextBlock txt_ForgotPwd = new TextBlock
            {
                Text = DPSecureApp.Resources.Resources.strForgotPwd,
                Cursor = System.Windows.Input.Cursors.Hand,
                Foreground = new SolidColorBrush(
                    (Color)ColorConverter.ConvertFromString("#007AFF")
                ),
            };
            // Once the stored error count has reached the maximum, the forgot-password link is
            // shown and the password entry is told the limit has been reached.
            if (camera.camera.passwordErrorCnt >= global_var.passwordErrorMaximumTimes)
            {
                txt_ForgotPwd.Visibility = Visibility.Visible;
                btn_OK.IsEnabled = false;
                PWDEnter.ReachPasswordErrorMaximum();
            }
            else
                txt_ForgotPwd.Visibility = Visibility.Collapsed;


            btn_OK.IsEnabled = false;
            // OK is enabled only while the typed password is at least 8 characters long; a
            // 7-character entry keeps it disabled.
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

            // The link closes the dialog with a true result and records the choice, so the
            // forgot-password flow runs only after ShowDialog returns.
            txt_ForgotPwd.MouseLeftButtonUp += (ss, ee) =>
            {
                isClickForgotPwd = true;
                dialogPWDcheck.DialogResult = true;
                dialogPWDcheck.Close();
            };

            btn_OK.Click += async (ss, ee) =>
            {
                
                //Disable all button for operation.
                txt_ForgotPwd.IsEnabled = false;
                btn_OK.IsEnabled = false;
                btn_Cancel.IsEnabled = false;

                // isUpgrading is set on the camera only while the password check awaits, and
                // cleared afterwards whatever the outcome.
                camera.status.isUpgrading = true;
                var passresult = await PWDEnter.PasswordConfirmAndShowStorageDialog(camera);
                camera.status.isUpgrading = false;

                if (passresult)
                {
                    dialogPWDcheck.DialogResult = true;
                    dialogPWDcheck.Close();
                }
                else
                {
                    // The check is for equality, so the link appears on the failed attempt that
                    // brings the count exactly to the maximum.
                    if (camera.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;
                    }

                    //Un-Disable all button for operation if password error.
                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;

                    // When the password entry reports FinishResult, the dialog closes after a
                    // failed check without a DialogResult being set.
                    if (PWDEnter.FinishResult == true)
                    {
                        dialogPWDcheck.Close();
                    }
                }
            };

            btn_Cancel.Click += (ss, ee) =>
            {
                dialogPWDcheck.DialogResult = false;
                dialogPWDcheck.Close();
            };

            var grid = new Grid();
            grid.Children.Add(txt_ForgotPwd);
            // The buttons and the grid holding the link are handed to the dialog before it is
            // shown.
            dialogPWDcheck.Buttons = new Button[]
            {
                btn_OK,
                btn_Cancel
            };
            dialogPWDcheck.Grids = new Grid[]
            {
                grid
            };
            // ShowDialog blocks until the dialog closes.
            dialogPWDcheck.ShowDialog();
            if (isClickForgotPwd)
            {
                Pages.NewTools.ForgotPassword.ForgotPasswordFlow(camera);
            }
            else
                HandleDeviceSelectionChanged();
        }

        //lock 0 is hide
        //lock 1 is lock
        //lock 2 is unlock
        private void RefreshUI(int style)
        {
            switch (style)
            {
                case HiddenUI:

                    lockBtn.Visibility = Visibility.Hidden;
                    ProgressRing.IsActive = true;
                    StatusFrame.Visibility = Visibility.Visible;
                    SettingsPanel.Visibility = Visibility.Hidden;
                    lockBtn.IsEnabled = false;
                    DeviceCombo.IsEnabled = false;
                    SettingsPanel.IsEnabled = true;
                    break;

                case LockUI:

                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    SettingsPanel.Visibility = Visibility.Visible;
                    lockBtn.Visibility = Visibility.Visible;
                    DeviceCombo.IsEnabled = true;
                    break;

                case UnlockUI:

                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    SettingsPanel.Visibility = Visibility.Visible;
                    lockBtn.Visibility = Visibility.Hidden;
                    DeviceCombo.IsEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// A locked camera gives the lock layout: with diskStatus true it shows the unlock icon and
        /// a disabled button, and otherwise the lock icon and an enabled button. An unlocked camera
        /// gives the unlock layout; both paths wait one second first.
        /// </summary>
        private async Task<int> RefreshLockButton()
        {
            USBCamera.DPBInfo camera = USBCamera.selectCamera.dpbInfo;

            if (camera.camera.islock)
            {
                if (camera.camera.diskStatus)
                {
                    this.lockBtn.IconData = Geometry.Parse(global_var.UnLockIconData); ;//UnLock state.
                    lockBtn.IsEnabled = false;
                }
                else
                {
                    this.lockBtn.IconData = Geometry.Parse(global_var.LockIconData); ;//Lock state.
                    lockBtn.IsEnabled = true;
                }
                await Task.Delay(1000);
                return LockUI;
            }
            else
            {
                await Task.Delay(1000);
                return UnlockUI;
            }
        }
        #endregion

        #region UI events

        /// <summary>
        /// The selection must be stored in USBCamera.selectCamera before
        /// HandleDeviceSelectionChanged runs, because RefreshLockButton and lockBtn_Click read it
        /// from there.
        /// </summary>
        private void DeviceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DeviceCombo.SelectedIndex == -1)
            {
                global_var.isRefreshDeviceSettings = true;
                global_var.isRefreshVideoSettings = true;
                global_var.isRefreshFeatureSettings = true;

                return;
            }
            USBCamera.selectCamera = DeviceCombo.SelectedItem as USBCamera.ComboBoxItem;
            HandleDeviceSelectionChanged();
        }
        #endregion

        /// <summary>
        /// LayoutUpdated fires often, so the flag is cleared before the list is rebuilt, which
        /// gives one rebuild per Refresh request.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            //資料更新
            if (bRefresh == true)
            {
                bRefresh = false;
                OnLoaded(null, null);
            }
        }

        /// <summary>
        /// All three tab radio buttons share this handler, and each one shows a page created once
        /// in the constructor, so a page keeps its state across tab switches.
        /// </summary>
        private void SettingsTabPanel_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender is RadioButton radio))
                return;
            if (radio == DeviceSettings)
            {
                ContentBoard.Content = DeviceSettingsContent;
            }
            else if (radio == VideoSettings)
            {
                ContentBoard.Content = VideoSettingsContent;
            }
            else if (radio == VideoStampSettings)
            {
                ContentBoard.Content = VideoStampSettingsContent;
            }
        }
    }
}
