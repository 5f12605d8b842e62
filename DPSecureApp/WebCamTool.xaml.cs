/*
 * Tests a selected device's camera and microphone inside a WPF user control. Run copies the list's
 * choice into the shared USBCamera.selectCamera and shows the panel for the device's mode. A
 * device already in webcam mode starts AForge capture, whose NewFrame handler turns each frame
 * into a frozen image and posts it to the UI. The mode button asks the device to switch, then sets
 * a refresh flag that LayoutUpdated turns into a rebuild of the device list. The microphone test
 * records through VoiceRecorder while a 100 ms timer polls the NAudio endpoint's peak level into a
 * progress bar; ReleaseCamera stops whichever of these is open.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.AppCenter.Analytics;
using Microsoft.WindowsAPICodePack.ApplicationServices;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using NAudio.CoreAudioApi;
using Sentry;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DPSecureApp
{
    /// <summary>
    /// Interaction logic for WebCamTool.xaml
    /// </summary>
    public partial class WebCamTool : UserControl, IDisposable
    {
        /// <summary>
        /// getPeakValue opens this endpoint on a worker thread and ReleaseCamera disposes it.
        /// GetPeakTimer_Tick does nothing while it is null.
        /// </summary>
        private MMDevice mmDevice = null;
        // Webcam Params
        private AForge.Video.DirectShow.VideoCaptureDevice videoSource;
        /// <summary>
        /// Written on the capture thread and read later by the UI callback that NewFrame queues.
        /// That callback shows whichever frame is newest when it runs, or null once ReleaseCamera
        /// has cleared it.
        /// </summary>
        private BitmapImage image;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why
        /// GetPeakTimer_Tick posts its progress-bar update through the Dispatcher.
        /// </summary>
        System.Timers.Timer GetPeakTimer = new System.Timers.Timer();
        // Current table info
        private USBCamera.DPBInfo DpbInfo;
        /// <summary>
        /// Set just before capture starts and cleared by the first frame that arrives;
        /// InitializeVideoSource reads it after 3 seconds.
        /// </summary>
        private bool isWebcamBeOccupied = false;
        /// <summary>
        /// Stays set during the fixed wait after a mode switch request. While it is set,
        /// LayoutUpdated does not rebuild the list, and any pending refresh waits for a later
        /// layout pass.
        /// </summary>
        private bool isWaitingChangeMode = false;
        /// <summary>
        /// Static, so it is shared by every instance. The constructor is the only code here that
        /// assigns it, and it only ever sets it to true.
        /// </summary>
        private static bool bInitial = false;
        private static bool bRefresh = false;
        /// <summary>
        /// Write-only. Refresh = true assigned before any instance has been constructed leaves
        /// bRefresh false. Once an instance exists, the same assignment sets bRefresh true for the
        /// next layout pass.
        /// </summary>
        public static bool Refresh { set => bRefresh = value & bInitial; }
        // const
        private const int NOT_SUPPORT_INDEX = 0;
        /// <summary>
        /// These values, together with NOT_SUPPORT_INDEX, are the cases of SwitchToPanel; any other
        /// value leaves every panel unchanged.
        /// </summary>
        private const int MSDC_MODE_INDEX = 1;
        private const int WEB_CAM_MODE_INDEX = 2;
        private const int CAM_TEST_MODE_INDEX = 3;
        private const int MICROPHONE_TEST_MODE_INDEX = 4;
        // Voice recorder
        private VoiceRecorder voiceRecorder;

        public WebCamTool(USBCamera.DPBInfo dpbInfo)
        {
            InitializeComponent();
            lockBtn.IconData = Geometry.Parse(global_var.LockIconData);

            // Start sets Enabled to true and the following line sets it back to false, so the
            // timer stays idle. getPeakValue turns it on only once an endpoint is open, and then
            // it polls ten times a second.
            GetPeakTimer.Interval = 100;   // 設定時間間隔
            GetPeakTimer.Elapsed += GetPeakTimer_Tick;
            GetPeakTimer.Start();       // 開始
            GetPeakTimer.Enabled = false;

            bInitial = true;
            // OnLoaded uses this device's UUID, not the one in selectCamera, to choose which list
            // entry to preselect.
            DpbInfo = dpbInfo;
        }

        /// <summary>
        /// Releases the audio endpoint, the recording and the capture device. The timer itself is
        /// not disposed here.
        /// </summary>
        public void Dispose()
        {
            ReleaseCamera();
        }

        /// <summary>
        /// USBCamera.selectCamera must already be set, because its UUID is read before the list is
        /// rebuilt. The list must also yield a selection, because the chosen item's fields are read
        /// right after it is copied into selectCamera.
        /// </summary>
        public void Run()
        {
            string originUUID = USBCamera.selectCamera.CameraUUID;
            // The host calls Run right after Show, before Loaded has filled the list.
            if (DeviceCombo.Items.Count == 0) OnLoaded(null, null);
            USBCamera.selectCamera = DeviceCombo.SelectedItem as USBCamera.ComboBoxItem;
            // When the choice has changed, the old device's recording, meter and capture are
            // stopped first; an unchanged choice keeps them running.
            if (USBCamera.selectCamera.CameraUUID != originUUID) ReleaseCamera();	// release camera due to it has been changed
            // Webcam mode takes priority over mode support: a device in webcam mode goes straight
            // to the camera test, a device that can switch gets the switch panel, and any other
            // gets the not-supported panel. Without device info, no panel changes.
            if (USBCamera.selectCamera.dpbInfo != null && USBCamera.selectCamera.dpbInfo.camera != null) {
                if (USBCamera.selectCamera.dpbInfo.camera.isWebcamMode) {
                    InitializeVideoSource();
                    SwitchToPanel(CAM_TEST_MODE_INDEX);
                } else if (USBCamera.selectCamera.dpbInfo.camera.isSupportWebcamMode) {
                    SwitchToPanel(MSDC_MODE_INDEX);
                } else {
                    SwitchToPanel(NOT_SUPPORT_INDEX);
                }
            }
        }

        /// <summary>
        /// Runs on the capture thread for every frame. A copy of the frame is converted, so nothing
        /// of the source's bitmap is kept after the handler returns. An exception drops only that
        /// frame.
        /// </summary>
        private void videoSource_NewFrame(object sender, AForge.Video.NewFrameEventArgs eventArgs)
        {
            try
            {
                isWebcamBeOccupied = false;
                using (var bitmap = (System.Drawing.Bitmap)eventArgs.Frame.Clone())
                {
                    image = BitmapToImageSource(bitmap);
                }
                // A frozen image can be read by a thread other than its creator, and the UI thread
                // needs to read it here.
                image.Freeze(); // Prevent from blocking
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    webcamImage.Source = image;
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Encodes the bitmap as BMP into memory and decodes it back as a WPF image. With OnLoad
        /// caching, EndInit reads the whole stream at once, so the image stays valid after the
        /// stream is disposed.
        /// </summary>
        private BitmapImage BitmapToImageSource(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                ms.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = ms;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }

        private void DeviceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DeviceCombo.SelectedIndex == -1 || isWaitingChangeMode) return;
        }

        /// <summary>
        /// Rebuilds the list from a copy of USBCamera.CamerasList. An old DPB10 device shows its
        /// user label as it is. Any other device shows its UUID when its label is empty or equals
        /// its model's default label. Otherwise it shows the label, with (webcam) appended in
        /// webcam mode, so a label Front in webcam mode reads Front (webcam). A model missing from
        /// DefaultLabelDic gets no text.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DeviceCombo.Items.Count > 0) DeviceCombo.Items.Clear();

            foreach (USBCamera.DPBInfo info in USBCamera.CamerasList.ToList())
            {
                var item = new USBCamera.ComboBoxItem()
                {
                    dpbInfo = info,
                    WaveInDeviceIndex = info.camera.webcamDeviceObject.WaveInDeviceIndex,
                    MicDeviceID = info.camera.webcamDeviceObject.MicDeviceID,
                    MonikerString = info.camera.webcamDeviceObject.MonikerString,
                };

                if (info.camera.isOldDPB10)
                {
                    item.Text = info.camera.userlabel;
                }
                else
                {
                    var userLabel = info.camera.userlabel;
                    string defaultLabel;
                    if (Constants_.DefaultLabelDic.TryGetValue(info.camera.model, out defaultLabel))
                    {
                        if (object.Equals(defaultLabel, userLabel) || string.IsNullOrEmpty(userLabel))
                        {
                            item.Text = info.camera.uuid;
                        }
                        else
                        {
                            item.Text = info.camera.userlabel;
                            if (info.camera.isWebcamMode) item.Text += " (webcam)";
                        }
                    }
                }
                DeviceCombo.Items.Add(item);
            }

            if (DeviceCombo.Items.Count > 0)
            {
                try
                {
                    var items = DeviceCombo.Items.OfType<USBCamera.ComboBoxItem>().ToList();
                    // A selection is made only when selectCamera is set, by looking up DpbInfo's
                    // UUID. A miss gives -1, which becomes 0, and an exception, such as one from a
                    // null DpbInfo, also ends at 0.
                    if (USBCamera.selectCamera != null)
                    {
                        DeviceCombo.SelectedIndex = items.FindIndex(info => info.CameraUUID == DpbInfo.camera.uuid);
                        if (DeviceCombo.SelectedIndex < 0) DeviceCombo.SelectedIndex = 0;
                    }
                }
                catch (Exception)
                {
                    DeviceCombo.SelectedIndex = 0;
                }
                DeviceCombo.IsEnabled = true;
            }
            else
            {
                DeviceCombo.SelectedIndex = -1;
                DeviceCombo.IsEnabled = false;
            }
        }

        /// <summary>
        /// LayoutUpdated fires on every layout pass, so the flag is cleared before the rebuild to
        /// make each request run OnLoaded only once.
        /// </summary>
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (bRefresh && bInitial && !isWaitingChangeMode)
            {
                bRefresh = false;
                OnLoaded(null, null);
            }
        }

        /// <summary>
        /// MasterPeakValue ranges from 0 to 1 and is scaled to a percentage, so 0.237 becomes 24.
        /// The value is held in a local before the update is posted to the UI thread.
        /// </summary>
        private void GetPeakTimer_Tick(object sender, EventArgs e)
        {
            float peakValue;
            if (mmDevice != null)
            {
                peakValue = mmDevice.AudioMeterInformation.MasterPeakValue;
                Console.WriteLine("peak value: " + peakValue);
                Action update = () => {
                    Microphone_ProgressBar.Value = (int)Math.Round(peakValue * 100);
                };
                this.Dispatcher.BeginInvoke(update);
            }
        }

        /// <summary>
        /// The caller awaits the returned task, so a device that cannot be opened reaches its
        /// try/catch.
        /// </summary>
        private async Task getPeakValue(string ID)
        {
            // The enumerator is disposed when this block ends, but the endpoint it returned stays
            // in mmDevice until ReleaseCamera disposes it. The timer starts only after a further
            // one-second wait, and only if an endpoint was found.
            using (var enumerator = new MMDeviceEnumerator())
            {
                await Task.Factory.StartNew(() =>
                {
                    mmDevice = enumerator.GetDevice(ID);
                });

                await Task.Delay(1000);

                if (mmDevice != null)
                {
                    GetPeakTimer.Enabled = true;
                }
            }
        }

        private void ShowMicErrorDialog(USBCamera.DPBInfo dpbInfo)
        {
            // The dialog is modal, and ShowDialog returns only after the user closes it.
            var dialog = new ModernDialog();
            var content = new Pages.NewTools.MsgDialog();
            var btnOpenSoundSetting = new Button
            {
                Content = DPSecureApp.Resources.Resources.strSetting,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };
            var btnCancel = new Button
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };
            var btnOK = new Button
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), this.FindResource("PawButton") as Style)
            };

            dialog.Buttons = new[] { btnOpenSoundSetting, btnOK };

            dialog.Title = DPSecureApp.Resources.Resources.strCameraTest;
            dialog.Content = content;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            content.MsgText.Text = DPSecureApp.Resources.Resources.strMicSettingNote1 + " (" + DPSecureApp.Resources.Resources.strMic + " " + dpbInfo.camera.productname + ") " + DPSecureApp.Resources.Resources.strMicSettingNote2;

            // event handlers
            btnCancel.Click += (ss, ee) =>
            {
                dialog.DialogResult = false;
                dialog.Close();
            };

            btnOK.Click += (ss, ee) =>
            {
                dialog.DialogResult = true;
                dialog.Close();
            };

            // Opens the Windows sound settings page through its ms-settings URI. If that fails,
            // the dialog stays open and the error text goes to Sentry with an Info.txt attachment
            // instead of being shown.
            btnOpenSoundSetting.Click += (ss, ee) =>
            {
                try
                {
                    System.Diagnostics.Process.Start("ms-settings:sound");
                }
                catch (Exception ex)
                {
                    string errorMessage = (@"Run Windows URI 'ms-settings:sound' exception." + "\n" +
                                                  ex.Message);
                    SentrySdk.CaptureMessage(
                        ex.Message, configureScope =>
                        {
                            configureScope.Level = SentryLevel.Warning;
                            byte[] infoBuffer = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                            configureScope.AddAttachment(infoBuffer, "Info.txt");
                        }, level: SentryLevel.Info);
                }
            };

            dialog.ShowDialog();
        }

        /// <summary>
        /// One of the five panels becomes visible and emptyDPB is always hidden. Hidden, unlike
        /// Collapsed, keeps each panel's layout space.
        /// </summary>
        private void SwitchToPanel(int index)
        {
            switch (index)
            {
                case NOT_SUPPORT_INDEX:
                    NotSupportPanel.Visibility = Visibility.Visible;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;                   
                    break;
                case MSDC_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Visible;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;
                case WEB_CAM_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Visible;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;
                case CAM_TEST_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Visible;
                    MicrophoneTestPanel.Visibility = Visibility.Hidden;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;
                case MICROPHONE_TEST_MODE_INDEX:
                    NotSupportPanel.Visibility = Visibility.Hidden;
                    MsdcModePanel.Visibility = Visibility.Hidden;
                    WebCamModePanel.Visibility = Visibility.Hidden;
                    CameraTestPanel.Visibility = Visibility.Hidden;
                    MicrophoneTestPanel.Visibility = Visibility.Visible;
                    emptyDPB.Visibility = Visibility.Hidden;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every step checks for null first, so a second call, or a call with nothing open, does
        /// nothing more. The timer is disabled before the endpoint is disposed.
        /// </summary>
        private void ReleaseCamera()
        {
            // The microphone test's recording ends with the test, which also frees its file.
            voiceRecorder?.StopRecording();
            voiceRecorder = null;

            if (mmDevice != null)
            {
                GetPeakTimer.Enabled = false;
                mmDevice.Dispose();
                mmDevice = null;
                Console.WriteLine("mmDevice == null");
            }

            if (videoSource != null)
            {
                // WaitForStop blocks until the capture thread ends, so no new NewFrame call starts
                // after the handler is detached. A source that is no longer running keeps both its
                // reference and its handler.
                if (videoSource.IsRunning)
                {
                    videoSource.Stop();
                    videoSource.WaitForStop();
                    videoSource.NewFrame -= videoSource_NewFrame;
                    videoSource = null;
                    Console.WriteLine("videoSource == null");
                    image = null;
                }
            }
        }

        /// <summary>
        /// Asks the device to switch modes on a worker thread, ignoring its result and any
        /// exception, then waits a fixed 10 seconds whatever happened. Afterwards bRefresh is set
        /// directly, so the next layout pass rebuilds the list with the new labels.
        /// </summary>
        private async void BtnWebCam_Click(object sender, RoutedEventArgs e)
        {
            DeviceCombo.IsEnabled = false;
            isWaitingChangeMode = true;
            BtnWebCam.Visibility = Visibility.Collapsed;
            ProgressRing.IsActive = true;
            try
            {
                if (USBCamera.selectCamera.dpbInfo != null)
                {
                    await Task.Factory.StartNew(() =>
                    {
                        return USBCamera.selectCamera.dpbInfo.camera.SetWebcamMode();
                    });
                }
            }
            catch
            {
            }
            await Task.Delay(10000);
            isWaitingChangeMode = false;
            DeviceCombo.IsEnabled = true;
            bRefresh = true;
            BtnWebCam.Visibility = Visibility.Visible;
            ProgressRing.IsActive = false;
        }

        /// <summary>
        /// A device whose wave-in index is -1 gets no capture, even though Run has already shown
        /// the camera test panel. Run does not wait for the 3-second check.
        /// </summary>
        private async void InitializeVideoSource()
        {
            if (USBCamera.selectCamera.WaveInDeviceIndex == -1) return;
            videoSource = new AForge.Video.DirectShow.VideoCaptureDevice(USBCamera.selectCamera.MonikerString);
            videoSource.NewFrame += new AForge.Video.NewFrameEventHandler(videoSource_NewFrame);
            // Set before Start, so the first frame can clear it; if none arrives within 3 s the
            // occupied hint is shown.
            isWebcamBeOccupied = true;
            videoSource.Start();
            await Task.Delay(3000);
            if (isWebcamBeOccupied) webcamBeOccupiedHint.Visibility = Visibility.Visible;
        }

        private void BtnFinishTest_Click(object sender, RoutedEventArgs e)
        {
            ReleaseCamera();
            SwitchToPanel(WEB_CAM_MODE_INDEX);
        }

        /// <summary>
        /// Every test records to AUDIO_RECORD.mp3 in the executable's folder. The recorder is
        /// assigned before the try, so ReleaseCamera can stop it even if starting fails. On
        /// failure, the Close button's Click handlers run only after the error dialog is dismissed.
        /// </summary>
        private async void BtnStartMicrophoneTest_Click(object sender, RoutedEventArgs e)
        {
            SwitchToPanel(MICROPHONE_TEST_MODE_INDEX);

            voiceRecorder = new VoiceRecorder(
                USBCamera.selectCamera.WaveInDeviceIndex,
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\",
                "AUDIO_RECORD.mp3");
            try
            {
                voiceRecorder.StartRecording();
                await getPeakValue(USBCamera.selectCamera.MicDeviceID);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                ShowMicErrorDialog(USBCamera.selectCamera.dpbInfo);
                CloseButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }

        }

        // Property
        public Button FinishButton { get { return BtnPreviousTest; } }
        /// <summary>
        /// CloseButton's Click is also raised from code when the microphone test fails.
        /// </summary>
        public Button CloseButton { get { return BtnClose; } }

        private void BtnPreviousTest_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Matches finishing the camera test: recording, meter and capture are released and the
        /// mode panel returns.
        /// </summary>
        private void BtnFinishMicrophoneTest_Click(object sender, RoutedEventArgs e)
        {
            ReleaseCamera();
            SwitchToPanel(WEB_CAM_MODE_INDEX);
        }
    }
}
