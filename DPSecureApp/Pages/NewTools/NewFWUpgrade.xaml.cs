/*
 * Shows the selected camera's firmware state and runs its firmware upgrade. LayoutUpdate compares
 * the camera's reported version with the latest known version for its model and picks which of the
 * upgrade, password-disable and release-note controls are visible. Clicking upgrade marks the tool
 * busy and calls StartUpdate. StartUpdate may first ask for the device password, then flashes a
 * downloaded zip on a background task while a one-second timer counts down on the status label.
 * Its integer result picks a success dialog, a failure dialog or a quiet reset. The static
 * bRefresh flag makes the next LayoutUpdated event re-run LayoutUpdate once the tool is idle.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DriveProBody;
using static DPSecureApp.USBCamera;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using System.Diagnostics;
using Sentry;
using System.Windows.Input;
using System.Linq;
using static DriveProBody.DPBClass;
using DPSecureApp.Pages.NewSettings;
using static DPSecureApp.FirmwareManager;

namespace DPSecureApp.Pages.NewTools
{
    /// <summary>
    /// NewFWUpgrade.xaml 的互動邏輯
    /// </summary>
    public partial class NewFWUpgrade : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance; it turns true at the end of the first
        /// constructor run, which lets Refresh take effect.
        /// </summary>
        static bool bInitial = false;
        /// <summary>
        /// Static one-shot request to re-run LayoutUpdate; UserControl_LayoutUpdated_1 consumes it
        /// and resets it to false.
        /// </summary>
        static bool bRefresh = false;
        public static bool Refresh
        {
            set
            {
                // A request made before any instance has been constructed is dropped: with
                // bInitial false, setting Refresh to true still leaves bRefresh false.
                bRefresh = value && bInitial;
            }
        }
        /// <summary>
        /// Holds the result code of StartUpdate between the await and the dialog choice;
        /// UpgradeBtn_Click resets it to 0 after every run.
        /// </summary>
        int FwUpdateResult = 0;
        /// <summary>
        /// Number of one-second ticks the countdown shows, so the label starts at 200 seconds.
        /// </summary>
        const int MaxUpgardeTimeSeconds = 200;
        int mFwUpgradeCounter = MaxUpgardeTimeSeconds;
        /// <summary>
        /// The camera info for the upgrade in progress; UpgradeBtn_Click sets it before StartUpdate
        /// starts the timer, and OnTimedEvent reads its isUpgrading flag on every tick.
        /// </summary>
        DPBInfo mDpbInfo;
        string curUID = "";

        System.Timers.Timer mFwUpgradeCountDownTimer;
        public NewFWUpgrade()
        {
            InitializeComponent();
            BtnWhatNew.IconData = Geometry.Parse(global_var.ReleaseNoteIconData);
            // Stays disabled until LayoutUpdate finds a newer firmware for an unlocked camera.
            UpgradeBtn.IsEnabled = false;
            initFwUpgradeCountDownTimer();
            // Set last, so a Refresh request only counts once a page instance fully exists.
            bInitial = true;
        }

        /// <summary>
        /// Rebuilds the page from USBCamera.selectCamera: it shows the current and latest versions,
        /// shows either the upgrade or the password-disable controls when an update exists, and
        /// shows the release-note button only when the notes have an entry for the model. Each
        /// parsing step catches its own exceptions and reports them, so a bad version string only
        /// hides or blanks one field and does not stop the rest of the update.
        /// </summary>
        public void LayoutUpdate()
        {
            DPBClass.DPBCamera dev = USBCamera.selectCamera.dpbInfo.camera;
            int index = global_var.selectIndex;
            FirmwareManager.VersionInfo latestVer = null;
            // latestVer stays null when the model has no entry, which later hides all upgrade
            // controls.
            FirmwareManager.ModelFWDataDic.TryGetValue(dev.model, out latestVer);
            string version = dev.version;
            if (dev.isOldDPB10)
            {
                version = dev.version;
            }

            // A version containing an underscore hides the latest-version panel; the rest of the
            // method still runs.
            if (version.Contains('_'))
            {
                LastestVerPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                LastestVerPanel.Visibility = Visibility.Visible;
            }

            string[] vBuf;
            vBuf = version.Split('.');
            try
            {
                // The full version string is shown first, so it stays on screen if the split below
                // lacks a third part and throws.
                FWVer.Text = version;
                int checkFormat;
                // Only a numeric third part shortens the display: "1.2.3" is shown as "1.2", while
                // "1.2.a" keeps its full text. A version with fewer than three dot-separated parts
                // throws IndexOutOfRangeException here.
                bool isKenWei = int.TryParse(vBuf[2], out checkFormat);
                if (isKenWei)
                {
                    FWVer.Text = vBuf[0] + "." + vBuf[1];
                }
            }
            catch (Exception e)
            {
                {
                    // The failing version text goes with the report to both AppCenter and Sentry
                    // as an Info.txt attachment; Sentry records it at Warning level.
                    var errorMessage = $"FW Version: {version}\n{e.Message}";
                    var errorLogs = new ErrorAttachmentLog[]
                    {
                        ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                    };
                    Crashes.TrackError(e, properties: null, errorLogs);
                    SentrySdk.CaptureMessage(e.Message, (configureScope) =>
                    {
                        configureScope.Level = SentryLevel.Warning;
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                        configureScope.AddAttachment(bytes, "Info.txt");
                    });
                }
            }

            try
            {
                if (latestVer != null)
                {
                    string[] lVerBuf;
                    lVerBuf = latestVer.version.Split('.');
                    // Only the first two parts are shown, so "2.5.1" displays as "2.5"; a latest
                    // version without a dot throws and lands in the catch below.
                    LastestVer.Text = lVerBuf[0] + "." + lVerBuf[1];
                }
            }
            catch (Exception e)
            {
                // Clears any stale latest version before reporting, so the field never shows a
                // value from an earlier camera.
                LastestVer.Text = "";
                {
                    var errorMessage = $"{e.Message}";
                    var errorLogs = new ErrorAttachmentLog[]
                    {
                        ErrorAttachmentLog.AttachmentWithText($"{e.Message}", "Info.txt"),
                    };
                    Crashes.TrackError(e, properties: null, errorLogs);
                    SentrySdk.CaptureMessage(e.Message, (configureScope) =>
                    {
                        configureScope.Level = SentryLevel.Warning;
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                        configureScope.AddAttachment(bytes, "Info.txt");
                    });
                }

            }

            bool fwUpdateFlg = false;
            if (latestVer != null)
            {
                // The upgrade controls depend only on this comparison, whose arguments are the
                // latest version and then the camera's version; with no known latest version
                // nothing is offered.
                fwUpdateFlg = FirmwareManager.UpdateVersionCompare(latestVer.version, version);
            }
            if (fwUpdateFlg)
            {
                // A locked camera gets the password-disable button and the tip instead of the
                // upgrade button.
                if (dev.islock)
                {
                    UpgradeBtn.Visibility = Visibility.Hidden;
                    PWDDisableBtn.Visibility = Visibility.Visible;
                    UpgradeTip.Visibility = Visibility.Visible;
                }
                else
                {
                    UpgradeBtn.IsEnabled = fwUpdateFlg;
                    UpgradeBtn.Visibility = Visibility.Visible;
                    PWDDisableBtn.Visibility = Visibility.Hidden;
                    UpgradeTip.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                // No update is available, so all three controls are hidden rather than collapsed,
                // which keeps their layout space.
                UpgradeBtn.Visibility = Visibility.Hidden;
                PWDDisableBtn.Visibility = Visibility.Hidden;
                UpgradeTip.Visibility = Visibility.Hidden;
            }

            try
            {
                // Throws for a null camera or missing release-note data, so the ContainsKey lookup
                // below never runs on null; the catch hides the button.
                ValidateCameraAndFirmwareContent(dev);
                if (FirmwareManager.releaseNoteIniContent.DriveProBody.ContainsKey(dev.model))
                {
                    BtnWhatNew.Visibility = Visibility.Visible;
                    return;
                }
                else
                {
                    BtnWhatNew.Visibility = Visibility.Hidden;
                    return;
                }

            }
            catch (Exception e)
            {
                BtnWhatNew.Visibility = Visibility.Hidden;
                SentrySdk.ConfigureScope(scope =>
                {
                    // The debug tag sets this report apart from the version-parsing reports above.
                    scope.SetTag("debug", "null_detect");
                });

                Crashes.TrackError(e);
                SentrySdk.CaptureException(e);
                return;
            }

        }

        /// <summary>
        /// Precondition check for the release-note lookup: it throws InvalidOperationException with
        /// a message naming the first null value it finds, in the order camera,
        /// releaseNoteIniContent, then its DriveProBody table.
        /// </summary>
        private void ValidateCameraAndFirmwareContent(DriveProBody.DPBClass.DPBCamera camera)
        {
            if (camera == null)
            {
                throw new InvalidOperationException("camera is null");
            }
            if (FirmwareManager.releaseNoteIniContent == null)
            {
                throw new InvalidOperationException("FirmwareManager.releaseNoteIniContent is null");
            }
            if (FirmwareManager.releaseNoteIniContent.DriveProBody == null)
            {
                throw new InvalidOperationException("FirmwareManager.releaseNoteIniContent.DriveProBody is null");
            }
        }

        /// <summary>
        /// Runs on every layout pass, but does work only once per refresh request and never while a
        /// device tool is busy; the flag is cleared before LayoutUpdate, so a layout pass that
        /// LayoutUpdate causes does not run it again.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (bRefresh && !global_var.isDPBToolBusy)
            {
                bRefresh = false;
                LayoutUpdate();
            }
        }


        /// <summary>
        /// Runs one upgrade from start to finish on the UI thread. It marks the tool busy, hides
        /// the button so it cannot be clicked twice, awaits StartUpdate and shows the outcome. It
        /// then clears the busy flag and requests a refresh.
        /// </summary>
        private async void UpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Keeps UserControl_LayoutUpdated_1 from re-running LayoutUpdate while the upgrade is
            // in progress.
            global_var.isDPBToolBusy = true;
            UpdateStatus.Visibility = Visibility.Visible;
            FWStatus.Visibility = Visibility.Hidden;
            UpgradeBtn.IsEnabled = false;
            UpgradeBtn.Visibility = Visibility.Hidden;
            Debug.WriteLine($"FwUpdateResult -------->start{FwUpdateResult}");
            // Must be set before StartUpdate, because the countdown timer it starts reads mDpbInfo
            // on every tick.
            mDpbInfo = USBCamera.selectCamera.dpbInfo;
            // Yields to the dispatcher for 100 ms before the update begins.
            await Task.Delay(100);
            FwUpdateResult = await StartUpdate(mDpbInfo);
            Debug.WriteLine($"StartUpdate result -------->{FwUpdateResult}");
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Tools, TrackingClasses.Action.Tools_Upgrade, mDpbInfo.camera.model, null);
            global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.Upgrade } }, TrackingClasses_GA4.EventName.Tools, mDpbInfo.camera.model);
            // Result codes: 1 means success. -1, -6 and -999 are failures and are also logged as
            // exceptions. 0 means the user cancelled or chose the forgot-password path, and only
            // the status area is reset.
            if (FwUpdateResult > 0)
            {
                ShowMesage(true);
            }
            else if (FwUpdateResult < 0)
            {
                ShowMesage(false);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ExcTools, TrackingClasses_GA4.ExcTools.Upgrade } }, TrackingClasses_GA4.EventName.Exception, mDpbInfo.camera.model);
            }
            else
            {
                UpdateStatus.Visibility = Visibility.Hidden;
                FWStatusText.Content = "";
                FWStatus.Visibility = Visibility.Visible;
            }
            global_var.isDPBToolBusy = false;
            // Reset here so that the next run starts from 0 again.
            FwUpdateResult = 0;
            // Asks for one more LayoutUpdate on the next layout pass once isDPBToolBusy is false.
            bRefresh = true;
        }

        /// <summary>
        /// Returns an upgrade result code. It returns -6 when the compressed firmware check fails,
        /// 0 when the password dialog is cancelled or forgot-password is chosen, -999 when no zip
        /// name is known for the model, 1 when flashing succeeds and -1 when it fails. It keeps
        /// dpbInfo.status.isUpgrading true from just before the countdown starts until it returns.
        /// </summary>
        public async Task<int> StartUpdate(DPBInfo dpbInfo)
        {
            bool isClickForgotPwd = false;
            string password = null;
            string generateUID = null;
            // Only these older models receive a UID: the generated hex string plus a trailing "0".
            // Other models pass null to UpgradeFirmwareZip.
            if (dpbInfo.camera.isOldDPB10)
            {
                generateUID = GenerateUID();
                generateUID += "0";
                curUID = generateUID;
            }
            // The archive is checked before any dialog is shown or the timer starts, so a bad file
            // fails at once with -6.
            if (!FirmwareManager.IsCompressFileGood(dpbInfo))
            {
                return -6;
            }
            else
            {
                FWStatusText.Content = "";
                // A locked camera must be unlocked in a modal dialog first; a password that passes
                // PasswordConfirmDialog is captured here and passed to the flashing call.
                if (dpbInfo.camera.islock)
                {
                    DPSecureApp.Pages.Titlelink.PasswordDialog dialogPWDcheck = new DPSecureApp.Pages.Titlelink.PasswordDialog();
                    dialogPWDcheck.Title = DPSecureApp.Resources.Resources.strUnlockDevice;
                    PasswordEnter PWDEnter = new PasswordEnter();
                    dialogPWDcheck.Content = PWDEnter;
                    dialogPWDcheck.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

                    Button btn_OK = new Button()
                    {
                        Content = DPSecureApp.Resources.Resources.strConfirm,
                        Style = new System.Windows.Style(typeof(Button), this.FindResource("PawButton") as System.Windows.Style)
                    };
                    Button btn_Cancel = new Button()
                    {
                        Content = DPSecureApp.Resources.Resources.strCancel,
                        Style = new System.Windows.Style(typeof(Button), this.FindResource("PawButton") as System.Windows.Style)
                    };
                    TextBlock txt_ForgotPwd = new TextBlock()
                    {
                        Text = DPSecureApp.Resources.Resources.strForgotPwd,
                        Cursor = Cursors.Hand,
                        Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#007AFF"))
                    };
                    // At or past the error limit, the forgot-password link is shown and
                    // PasswordEnter is put into its limit-reached state.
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
                    // OK starts disabled in every case; only the PasswordChanged handler below
                    // enables it.
                    btn_OK.IsEnabled = false;

                    //Add events
                    PWDEnter.PasswordBox.PasswordChanged += (ss, ee) =>
                    {
                        btn_Cancel.IsEnabled = true;
                        // OK is enabled only for passwords of at least 8 characters; every edit
                        // also enables Cancel again.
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
                        // Closes with a true result so the cancel check below passes and the code
                        // reaches the isClickForgotPwd branch.
                        dialogPWDcheck.DialogResult = true;
                        dialogPWDcheck.Close();
                    };

                    btn_OK.Click += async (ss, ee) =>
                    {
                        // All three controls are disabled while the password is checked, so a
                        // second confirmation cannot start during the await.
                        txt_ForgotPwd.IsEnabled = false;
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
                            // Reaching the limit exactly on this attempt shows the forgot-password
                            // link and keeps OK off.
                            if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                            {
                                txt_ForgotPwd.Visibility = Visibility.Visible;
                                btn_OK.IsEnabled = false;
                            }
                            txt_ForgotPwd.IsEnabled = true;
                            btn_Cancel.IsEnabled = true;
                            // When PasswordEnter reports it has finished, the dialog closes
                            // without a confirmed password.
                            if (PWDEnter.FinishResult)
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

                    Grid dialogGridPWDenter = new Grid();
                    dialogGridPWDenter.Children.Add(txt_ForgotPwd);

                    dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
                    dialogPWDcheck.Grids = new Grid[] { dialogGridPWDenter };
                    // Blocks until one of the handlers above closes the dialog; password and
                    // isClickForgotPwd are read only after this returns.
                    dialogPWDcheck.ShowDialog();
                    var dialogResult = dialogPWDcheck.DialogResult;
                    // A false result, from Cancel, ends the run with 0 and leaves the device
                    // untouched.
                    if (!dialogResult.Value)
                    {
                        return 0;
                    }
                }

                // The forgot-password flow replaces the upgrade, and 0 keeps UpgradeBtn_Click from
                // showing a result dialog.
                if (isClickForgotPwd)
                {
                    ForgotPassword.ForgotPasswordFlow(dpbInfo);
                    return 0;
                }

                var currentFwInstanceID = FirmwareManager.curInstanceID;

                // The flag must be true before the timer starts, or the first tick would stop the
                // countdown at once.
                dpbInfo.status.isUpgrading = true;
                runFwUpgradeCountDownTimer();
                string devModelname = dpbInfo.camera.model;
                string zipname = "";
                if (!TryGetDeviceFWZipFileName(devModelname, ref zipname))
                {
                    // Clearing the flag makes the next timer tick stop the countdown.
                    dpbInfo.status.isUpgrading = false;
                    return -999;
                }
                // The firmware zip is expected in the download folder under
                // FirmwareManager.AppPath, named by TryGetDeviceFWZipFileName for the model.
                var firmwarePath = @FirmwareManager.AppPath + "\\download\\" + zipname;

                // Flashing runs on a thread-pool task so the UI thread stays free to paint the
                // countdown; the lambda captures the password and generateUID chosen above.
                var upgradeResult = await Task.Factory.StartNew(() =>
                {
                    return dpbInfo.camera.UpgradeFirmwareZip(firmwarePath, password, generateUID);
                });

                if (upgradeResult)
                {
                    try
                    {
                        // After a successful flash, the entry in originalCamerasList with the same
                        // uuid replaces dpbInfo.camera; if there is no match or the lookup throws,
                        // the old camera object is kept.
                        var originalCameras = USBCamera.originalCamerasList.FirstOrDefault(x => x.uuid == dpbInfo.camera.uuid);
                        if (originalCameras != null)
                        {
                            dpbInfo.camera = originalCameras;
                        }
                    }
                    catch (Exception)
                    {

                    }

                    // Clearing the flag on both branches lets the next timer tick stop the
                    // countdown.
                    dpbInfo.status.isUpgrading = false;
                    return 1;
                }
                else
                {
                    dpbInfo.status.isUpgrading = false;
                    return -1;
                }
            }
        }
        /// <summary>
        /// Shows a modal success or failure dialog and resets the status area to the idle label. It
        /// then calls LayoutUpdate so the page shows the camera's current version. On success the
        /// status resets after the dialog closes; on failure it resets before the dialog opens.
        /// </summary>
        private void ShowMesage(bool result)
        {
            ModernDialog dialog;
            if (result)
            {
                dialog = new ModernDialog();
                dialog = MyDialog(dialog, DPSecureApp.Resources.Resources.strSuccess, DPSecureApp.Resources.Resources.strFwUpdate, true);
                dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
                dialog.ShowDialog();
                UpdateStatus.Visibility = Visibility.Hidden;
                FWStatusText.Content = "";
                FWStatus.Visibility = Visibility.Visible;
                LayoutUpdate();
            }
            else
            {
                UpdateStatus.Visibility = Visibility.Hidden;
                FWStatusText.Content = "";
                FWStatus.Visibility = Visibility.Visible;
                dialog = new ModernDialog();
                dialog = MyDialog(dialog, DPSecureApp.Resources.Resources.strFail, DPSecureApp.Resources.Resources.strFwUpdate, false);
                dialog.ShowDialog();
                LayoutUpdate();
            }
        }

        /// <summary>
        /// Fills the given dialog with a MsgDialog body showing the result icon and text, with
        /// title as the window title and a single confirm button that closes it. Note the argument
        /// order: the message text comes before the title.
        /// </summary>
        private ModernDialog MyDialog(ModernDialog dialog, string text, string title, bool result)
        {
            MsgDialog msgDialog = new MsgDialog();
            msgDialog.setResultIcon(result);

            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new System.Windows.Style(typeof(Button), this.FindResource("PawButton") as System.Windows.Style)
            };

            Button btn_Cancel = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new System.Windows.Style(typeof(Button), this.FindResource("PawButton") as System.Windows.Style)
            };

            // Only the confirm button is placed on the dialog.
            dialog.Buttons = new Button[] { btn_OK };
            dialog.Title = title;
            dialog.Content = msgDialog;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            msgDialog.MsgText.Text = text;
            btn_OK.Click += (ss, ee) =>
            {
                btn_Cancel.IsEnabled = true;
                dialog.Close();
            };
            return dialog;
        }

        /// <summary>
        /// Builds a hex UID from the current local time. The time is formatted as year to
        /// milliseconds and read as one decimal number, that number is written in uppercase hex,
        /// and its first hex digit is then replaced by a letter for the day of the week.
        /// </summary>
        private string GenerateUID()
        {
            // The 17-digit time string fits in a long, and the explicit base 10 makes Convert read
            // it as decimal.
            long timestamp = System.Convert.ToInt64(DateTime.Now.ToString("yyyyMMddHHmmssfff"), 10);
            string hexStr1 = timestamp.ToString("X");
            string dayInWeek = ((int)DateTime.Now.DayOfWeek).ToString("d");
            char[] carr = hexStr1.ToCharArray();
            // Sunday through Saturday map to 'A' through 'G', so the first character encodes the
            // weekday and not the time.
            switch (dayInWeek)
            {
                case "0":
                    carr[0] = 'A';
                    break;
                case "1":
                    carr[0] = 'B';
                    break;
                case "2":
                    carr[0] = 'C';
                    break;
                case "3":
                    carr[0] = 'D';
                    break;
                case "4":
                    carr[0] = 'E';
                    break;
                case "5":
                    carr[0] = 'F';
                    break;
                case "6":
                    carr[0] = 'G';
                    break;
                default:
                    carr[0] = 'a';
                    break;
            }
            return new string(carr);
        }

        /// <summary>
        /// Opens a modal release-note dialog for the selected camera's model and product name. It
        /// passes the latest version exactly as LastestVer shows it, so after a parse failure that
        /// is an empty string.
        /// </summary>
        private void BtnWhatNew_Click(object sender, RoutedEventArgs e)
        {
            var camera = USBCamera.selectCamera.dpbInfo.camera;
            ModernDialog dialog = new ModernDialog();
            dialog.Title = DPSecureApp.Resources.Resources.strWhatNew;
            FirmwareInformation firmwareInformation = new FirmwareInformation(camera.model, camera.productname, LastestVer.Text);
            dialog.Content = firmwareInformation;
            dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new System.Windows.Style(typeof(Button), this.FindResource("PawButton") as System.Windows.Style)
            };
            btn_OK.Click += (ss, ee) =>
            {
                dialog.Close();
            };

            dialog.Buttons = new Button[] { btn_OK };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Sets up the countdown timer without starting it; runFwUpgradeCountDownTimer starts it.
        /// </summary>
        private void initFwUpgradeCountDownTimer()
        {
            mFwUpgradeCountDownTimer = new System.Timers.Timer();
            mFwUpgradeCountDownTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            // One-second ticks; System.Timers.Timer raises Elapsed on a thread-pool thread, which
            // is why OnTimedEvent updates the label through the Dispatcher.
            mFwUpgradeCountDownTimer.Interval = 1000;
        }
        /// <summary>
        /// Resets the counter to the full time and shows the starting value at once, so the label
        /// does not wait a second for the first tick.
        /// </summary>
        private void runFwUpgradeCountDownTimer()
        {
            mFwUpgradeCounter = MaxUpgardeTimeSeconds;
            mFwUpgradeCountDownTimer.Start();
            FWStatusText.Content = DPSecureApp.Resources.Resources.strUpgrading
                                   + mFwUpgradeCounter.ToString()
                                   + " "
                                   + DPSecureApp.Resources.Resources.strSeconds;
        }

        /// <summary>
        /// Each tick lowers the counter by one and posts the new value to the UI thread. Example:
        /// after 5 ticks the label shows 195 seconds. The timer stops on the first tick after
        /// isUpgrading turns false, or once the counter reaches 0.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            System.Console.WriteLine("OnTimedEvent, isUpgrading: " + mDpbInfo.status.isUpgrading.ToString() + " , Counter: " + mFwUpgradeCounter.ToString());
            if (mDpbInfo.status.isUpgrading == false)
            {
                mFwUpgradeCountDownTimer.Stop();
                return;
            }
            mFwUpgradeCounter -= 1;
            // At 0 the timer stops, but this tick still posts the final "0" to the label below.
            if (mFwUpgradeCounter <= 0)
            {
                mFwUpgradeCountDownTimer.Stop();
            }

            Action action = () =>
            {
                FWStatusText.Content = DPSecureApp.Resources.Resources.strUpgrading
                           + mFwUpgradeCounter.ToString()
                           + " "
                           + DPSecureApp.Resources.Resources.strSeconds;
            };
            // BeginInvoke queues the label update without blocking the timer thread.
            this.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Opens a modal dialog that turns off password protection on the selected camera. The OK
        /// and forgot-password rules are the same as in StartUpdate's unlock dialog. After the
        /// dialog closes it either starts the forgot-password flow or asks this page and
        /// NewPwdSettings to refresh.
        /// </summary>
        private void PWDDisableBtn_Click(object sender, RoutedEventArgs e)
        {
            DPBInfo dpbInfo = USBCamera.selectCamera.dpbInfo;
            bool isClickForgotPwd = false;
            ModernDialog dialogPWDcheck = new ModernDialog();
            dialogPWDcheck.Title = DPSecureApp.Resources.Resources.strDisablePwd;
            PasswordEnter PWDEnter = new PasswordEnter();
            dialogPWDcheck.Content = PWDEnter;
            dialogPWDcheck.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new System.Windows.Style(typeof(Button), this.FindResource("PawButton") as System.Windows.Style)
            };
            Button btn_Cancel = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new System.Windows.Style(typeof(Button), this.FindResource("PawButton") as System.Windows.Style)
            };
            TextBlock txt_ForgotPwd = new TextBlock()
            {
                Text = DPSecureApp.Resources.Resources.strForgotPwd,
                Cursor = Cursors.Hand,
                Foreground = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#007AFF"))
            };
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
            btn_OK.IsEnabled = false;

            //Add events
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
                // isUpgrading is held true only while disableEncrypt is awaited and is cleared
                // whatever the outcome.
                dpbInfo.status.isUpgrading = true;
                var disableEncrypt = await PWDEnter.disableEncrypt(dpbInfo.camera);
                dpbInfo.status.isUpgrading = false;

                if (disableEncrypt)
                {
                    try
                    {
                        // On success the entry in originalCamerasList with the same uuid replaces
                        // the camera object, as after an upgrade; a failed lookup is written to
                        // the console and the old object is kept.
                        var originalCamera = USBCamera.originalCamerasList.FirstOrDefault(x => x.uuid == dpbInfo.camera.uuid);
                        if (originalCamera != null)
                        {
                            dpbInfo.camera = originalCamera;
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex);
                    }

                    dialogPWDcheck.DialogResult = true;
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Tools, TrackingClasses.Action.Tools_DisablePassword, dpbInfo.camera.model, null);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.DisablePassword } }, TrackingClasses_GA4.EventName.Tools, dpbInfo.camera.model);
                    dialogPWDcheck.Close();
                }
                else
                {
                    if (dpbInfo.camera.passwordErrorCnt == global_var.passwordErrorMaximumTimes)
                    {
                        txt_ForgotPwd.Visibility = Visibility.Visible;
                        btn_OK.IsEnabled = false;

                    }
                    txt_ForgotPwd.IsEnabled = true;
                    btn_Cancel.IsEnabled = true;
                    if (PWDEnter.FinishResult)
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

            Grid dialogGridPWDenter = new Grid();
            dialogGridPWDenter.Children.Add(txt_ForgotPwd);

            dialogPWDcheck.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialogPWDcheck.Grids = new Grid[] { dialogGridPWDenter };
            dialogPWDcheck.ShowDialog();
            // This runs after ShowDialog returns, so the forgot-password flow starts only once the
            // dialog is gone.
            if (isClickForgotPwd)
            {
                ForgotPassword.ForgotPasswordFlow(dpbInfo);
            }
            else
            {
                // Both pages are refreshed even when the dialog was cancelled, so they show the
                // camera's current lock state.
                bRefresh = true;
                NewPwdSettings.Refresh = true;
            }

        }

    }
}
