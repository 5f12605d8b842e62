using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Microsoft.Win32.TaskScheduler;
using System.Windows;
using System.Windows.Controls;
using DriveProBody;
using DPSecureApp.Pages.NewSettings;


#if !_NI
using Sentry;
#endif

namespace DPSecureApp.Pages.NewSettings
{
    public partial class NewVideoSettings : System.Windows.Controls.UserControl
    {
        private bool isUpdate;
        private bool isPowerSavingMode;

        #region Constant
        private const string RES_1440P_FHD_60FPS = "1440P / 60FPS";
        private const string RES_1440P_FHD_30FPS = "1440P / 30FPS";
        private const string RES_1080P_FHD = "1080P";
        private const string RES_1080P_FHD_60FPS = "1080P / 60FPS";
        private const string RES_1080P_FHD_30FPS = "1080P / 30FPS";
        private const string RES_720P_HD = "720P";
        private const string RES_720P_HD_60FPS = "720P / 60FPS";
        private const string RES_720P_HD_30FPS = "720P / 30FPS";
        private const string RES_480P = "480P / 30FPS";
        #endregion

        #region Initialization
        public NewVideoSettings()
        {
            InitializeComponent();
            BtnNotifiy.IconData = System.Windows.Media.Geometry.Parse(global_var.InfoIconData);
        }
        #endregion

        #region UI Update Methods
        private void UpdateVideoVideoResItem(DriveProBody.DPBClass.DPBCamera camera)
        {
            List<string> availableResolutions = new List<string>
            {
                RES_1080P_FHD_30FPS,
                RES_720P_HD_30FPS
            };

            switch (camera.model)
            {
                case "DPB30A":
                case "DPB60A":
                case "DB5051":
                case "DB5052":
                    availableResolutions = new List<string>
                    {
                        RES_1080P_FHD_30FPS,
                        RES_720P_HD_30FPS,
                        RES_480P
                    };
                    break;
                case "DB5012":
                case "DB5013":
                case "DB5014":
                    availableResolutions = new List<string>
                    {
                        RES_1080P_FHD_60FPS,
                        RES_1080P_FHD_30FPS,
                        RES_720P_HD_60FPS,
                        RES_720P_HD_30FPS
                    };
                    break;
                case "DB5031":
                case "DB5032":
                    availableResolutions = new List<string>
                    {
                        RES_1080P_FHD_60FPS,
                        RES_1080P_FHD_30FPS,
                        RES_720P_HD_60FPS,
                        RES_720P_HD_30FPS,
                        RES_480P
                    };
                    break;
                case "DB5033":
                case "DB5034":
                    availableResolutions = new List<string>
                    {
                        RES_1440P_FHD_30FPS,
                        RES_1080P_FHD_60FPS,
                        RES_1080P_FHD_30FPS,
                        RES_720P_HD_30FPS,
                        RES_480P
                    };
                    break;
                case "DB5060":
                    availableResolutions = new List<string>
                    {
                        RES_1440P_FHD_30FPS,
                        RES_1080P_FHD_30FPS,
                        RES_720P_HD_30FPS,
                        RES_480P
                    };
                    break;
                case "DB5070":
                case "DB5071":
                    {
                        if (IsCameraModelSupportedForSettings(camera))
                        {
                            availableResolutions = new List<string>() {
                                RES_1440P_FHD_60FPS,
                                RES_1440P_FHD_30FPS,
                                RES_1080P_FHD_30FPS,
                                $"{RES_1080P_FHD_30FPS} {DPSecureApp.Resources.Resources.strPowerSaving}",
                                RES_720P_HD_30FPS,
                                $"{RES_720P_HD_30FPS} {DPSecureApp.Resources.Resources.strPowerSaving}"
                            };
                        }
                        else
                        {
                            availableResolutions = new List<string>() {
                                RES_1440P_FHD_60FPS,
                                RES_1440P_FHD_30FPS,
                                RES_1080P_FHD_30FPS,
                                RES_720P_HD_30FPS
                            };
                        }
                    }
                    break;
            }

            VideoRes.Items.Clear();
            foreach (string res in availableResolutions)
            {
                var item = new ComboBoxItem();
                item.Content = res;
                VideoRes.Items.Add(item);
            }
        }

        private void UpdateVideoLengthItem(DriveProBody.DPBClass.DPBCamera camera)
        {
            List<string> availableLengths = new List<string>
            {
                $"3 {DPSecureApp.Resources.Resources.strMins}",
                $"5 {DPSecureApp.Resources.Resources.strMins}",
                $"10 {DPSecureApp.Resources.Resources.strMins}"
            };

            if (camera.version.Contains("I0822") || camera.version.Contains("I0823"))
            {
                availableLengths.Add($"20 {DPSecureApp.Resources.Resources.strMins}");
            }

            VideoLength.Items.Clear();
            foreach (string length in availableLengths)
            {
                var item = new ComboBoxItem();
                item.Content = length;
                VideoLength.Items.Add(item);
            }
        }

        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.isRefreshVideoSettings)
            {
                global_var.isRefreshVideoSettings = false;
                UpdateItems();
            }
        }

        private void InitAllChecked()
        {
            VideoLoopRecord.SelectedIndex = -1;
            FileFormat.SelectedIndex = -1;
            VideoRes.SelectedIndex = -1;
            VideoLength.SelectedIndex = -1;
            VideoBufferLen.SelectedIndex = -1;
            VideoEIS.SelectedIndex = -1;
            EISAuto.Visibility = Visibility.Collapsed;

            AutoModePanel.Visibility = Visibility.Collapsed;

            EISPanel.Visibility = Visibility.Collapsed;
            MicPanel.Visibility = Visibility.Collapsed;
            BootAndRecPanel.Visibility = Visibility.Collapsed;
            BufferLenPanel.Visibility = Visibility.Collapsed;
            BufferAudioPanel.Visibility = Visibility.Collapsed;
            FileFormatPanel.Visibility = Visibility.Collapsed;
        }

        private void UpdateComboBox(System.Windows.Controls.ComboBox comboBox)
        {
            comboBox.IsEnabled = comboBox.SelectedIndex != -1;
        }

        private void UpdateVideoResComboBox(DriveProBody.DPBClass.DPBCamera camera)
        {
            foreach (ComboBoxItem item in VideoRes.Items)
            {
                item.IsEnabled = true;
            }

            var indicesToDisable = GetDisableIndices(camera);
            var indicesToHide = GetHideIndices(camera);

            if (indicesToDisable.Length > 0)
            {
                DisableVideoResItems(indicesToDisable);
            }

            if (indicesToHide.Length > 0)
            {
                HideVideoResItems(indicesToHide);
            }
        }

        private int[] GetDisableIndices(DriveProBody.DPBClass.DPBCamera camera)
        {
            switch (camera.model)
            {
                case "DB5014":
                    return (camera.settings.EIS == 1) ? new[] { 0, 2 } : new int[] { };
                case "DB5034":
                    return (camera.settings.EIS == 1)
                        ? new[] { 0, 2, 3, 4 }
                        : new int[] { };
                case "DB5070":
                case "DB5071":
                    if (IsCameraModelSupportedForSettings(camera))
                    {
                        return camera.settings.AUTOMODE == 1
                            ? new[] { 0, 2, 3, 4, 5 }
                            : camera.settings.EIS == 1
                                ? new[] { 0, 3, 4, 5 }
                                : new int[] { };
                    }
                    return camera.settings.EIS == 1 ? new[] { 0, 3 } : new int[] { };
            }
            return new int[] { };
        }

        private int[] GetHideIndices(DriveProBody.DPBClass.DPBCamera camera)
        {
            return (camera.model == "DB5031" || camera.model == "DB5032") ? new[] { 2 } : new int[] { };
        }

        private void DisableVideoResItems(int[] indices)
        {
            if (indices == null || indices.Length == 0)
                return;

            if (indices.Max() >= VideoRes.Items.Count)
                return;

            foreach (var idx in indices)
            {
                ((ComboBoxItem)VideoRes.Items[idx]).IsEnabled = false;
            }
        }

        private void HideVideoResItems(int[] indices)
        {
            if (indices == null || indices.Length == 0)
                return;

            if (indices.Max() >= VideoRes.Items.Count)
                return;

            foreach (var idx in indices)
            {
                ((ComboBoxItem)VideoRes.Items[idx]).Visibility = Visibility.Collapsed;
            }
        }

        private void UpdateBufferComboBox(DriveProBody.DPBClass.DPBCamera camera)
        {
            int currentSetting = camera.settings.BUFFERLENGTH;
            if (currentSetting < 0)
                return;

            List<string> bufferItems = GetBufferLengthItems(camera);
            string excludedItem = $"120 {DPSecureApp.Resources.Resources.strSeconds}";

            if (IsOldFirmwareLimitation(camera) && bufferItems.Contains(excludedItem))
            {
                bufferItems.Remove(excludedItem);
            }

            if (bufferItems.Count - 1 < currentSetting)
            {
                camera.SetBufferVideoLength((DriveProBody.DPBClass.BUFFERLENGTH)(ushort)(bufferItems.Count - 1));
                currentSetting = camera.settings.BUFFERLENGTH;
            }

            if (VideoBufferLen.Items.Count == bufferItems.Count &&
                VideoBufferLen.Items.Cast<ComboBoxItem>().Select(x => x.Content.ToString()).SequenceEqual(bufferItems))
            {
                return;
            }

            VideoBufferLen.Items.Clear();
            foreach (string item in bufferItems)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = item;
                VideoBufferLen.Items.Add(comboBoxItem);
            }

            VideoBufferLen.SelectedIndex = currentSetting > bufferItems.Count - 1
                ? bufferItems.Count - 1
                : currentSetting;
        }

        private List<string> GetBufferLengthItems(DriveProBody.DPBClass.DPBCamera camera)
        {
            var defaultItems = new List<string> {
                $"30 {DPSecureApp.Resources.Resources.strSeconds}",
                $"60 {DPSecureApp.Resources.Resources.strSeconds}",
                $"90 {DPSecureApp.Resources.Resources.strSeconds}",
                $"120 {DPSecureApp.Resources.Resources.strSeconds}"
            };

            switch (camera.model)
            {
                case "DB5014":
                    defaultItems = new List<string> { $"30 {DPSecureApp.Resources.Resources.strSeconds}", $"60 {DPSecureApp.Resources.Resources.strSeconds}" };
                    if (camera.settings.RESOLUTION == 0)
                        defaultItems = new List<string> { $"30 {DPSecureApp.Resources.Resources.strSeconds}" };
                    break;
                case "DB5033":
                case "DB5034":
                case "DB5060":
                    if (camera.settings.RESOLUTION == 0 || camera.settings.RESOLUTION == 4)
                        defaultItems = new List<string> { $"30 {DPSecureApp.Resources.Resources.strSeconds}", $"60 {DPSecureApp.Resources.Resources.strSeconds}" };
                    break;
                case "DB5070":
                case "DB5071":
                    if (camera.settings.RESOLUTION == 0 || camera.settings.RESOLUTION == 1)
                        defaultItems = new List<string> { $"30 {DPSecureApp.Resources.Resources.strSeconds}", $"60 {DPSecureApp.Resources.Resources.strSeconds}" };
                    break;
            }

            return defaultItems;
        }

        private bool IsOldFirmwareLimitation(DriveProBody.DPBClass.DPBCamera camera)
        {
            return camera.model == "DB5071"
                && camera.settings.RESOLUTION == 2
                && !FirmwareManager.UpdateVersionCompare(camera.version, "1.2.1");
        }

        private void UpdateLinkComboBox(DriveProBody.DPBClass.DPBCamera camera)
        {
            DriveProBody.Settings currentSettings = camera.settings;

            if (IsCameraModelSupportedForSettings(camera))
            {
                if (currentSettings.AUTOMODE == 1)
                {
                    // AUTO모드 ON일 경우, 제한된 설정을 강제 적용
                    VideoRes.IsEnabled = false;
                    VideoEIS.IsEnabled = false;
                    VideoEIS.SelectedIndex = 2; // Auto
                    EISAuto.Visibility = Visibility.Visible;
                    DeviceBootAndRec.IsEnabled = false;
                    VideoLength.IsEnabled = false;
                }
                else if (currentSettings.EIS == 1)
                {
                    // EIS ON일 경우, AUTO MODE에서 사용할 수 없는 기능들 OFF
                    VideoAutoMode.IsEnabled = false;
                    DeviceBootAndRec.IsEnabled = true;
                    VideoLength.IsEnabled = true;
                }
                else if (currentSettings.POWERSAVING == 1)
                {
                    isPowerSavingMode = true;
                    // 절전 모드 ON 일 경우, AUTO MODE와 EIS 메뉴 사용 불가 상태
                    VideoAutoMode.IsEnabled = false;
                    VideoEIS.IsEnabled = false;
                    DeviceBootAndRec.IsEnabled = true;
                    VideoLength.IsEnabled = true;
                }
            }
        }

        private void UpdateElementVisibility(UIElement element, int settingValue)
        {
            element.Visibility = settingValue < 0 ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion

        #region Core Settings Logic
        private void UpdateItems()
        {
            isUpdate = false;
            InitAllChecked();
            isPowerSavingMode = false;

            if (USBCamera.CamerasList.Count <= 0 || USBCamera.selectCamera.dpbInfo == null)
                return;

            DriveProBody.DPBClass.DPBCamera camera = USBCamera.selectCamera.dpbInfo.camera;
            IsEnabled = camera.diskStatus;
            var settings = camera.settings;

            UpdateVideoVideoResItem(camera);
            UpdateVideoLengthItem(camera);

            VideoLoopRecord.SelectedIndex = settings.VIDEOLOOPRECORD;
            FileFormat.SelectedIndex = settings.FILEFORMAT;
            VideoAutoMode.SelectedIndex = settings.AUTOMODE;
            VideoRes.SelectedIndex = settings.RESOLUTION;

            if (IsCameraModelSupportedForSettings(camera))
            {
                Dictionary<(int, int), int> resolutionPowerSavingToIndex = new Dictionary<(int, int), int> {
                    { (0, 0), 0 },
                    { (1, 0), 1 },
                    { (2, 0), 2 },
                    { (2, 1), 3 },
                    { (3, 0), 4 },
                    { (3, 1), 5 },
                };
                resolutionPowerSavingToIndex.TryGetValue((settings.RESOLUTION, settings.POWERSAVING), out int selectedIndex);
                VideoRes.SelectedIndex = selectedIndex;
            }

            VideoLength.SelectedIndex = settings.VIDEOLENGTH;
            VideoEIS.SelectedIndex = settings.EIS;
            DeviceMic.SelectedIndex = settings.MICROPHONE;
            DeviceBootAndRec.SelectedIndex = settings.RECORDINGMODE;
            UpdateBufferComboBox(camera);
            VideoBufferLen.SelectedIndex = settings.BUFFERLENGTH;
            DeviceBufferAudio.SelectedIndex = settings.BUFFERAUDIO;

            UpdateComboBox(VideoLoopRecord);
            UpdateComboBox(FileFormat);
            UpdateComboBox(VideoAutoMode);
            UpdateComboBox(VideoRes);
            UpdateVideoResComboBox(camera);
            UpdateComboBox(VideoLength);

            if (camera.model == "DB5014" && settings.GYRO_WAKE == 1)
            {
                VideoEIS.IsEnabled = false;
            }
            else
            {
                UpdateComboBox(VideoEIS);
            }

            UpdateComboBox(DeviceMic);
            UpdateComboBox(DeviceBootAndRec);
            UpdateComboBox(VideoBufferLen);
            UpdateComboBox(DeviceBufferAudio);

            UpdateElementVisibility(AutoModePanel, settings.AUTOMODE);
            UpdateElementVisibility(EISPanel, settings.EIS);
            UpdateElementVisibility(MicPanel, settings.MICROPHONE);
            UpdateElementVisibility(BootAndRecPanel, settings.RECORDINGMODE);
            UpdateElementVisibility(BufferLenPanel, settings.BUFFERLENGTH);
            UpdateElementVisibility(BufferAudioPanel, settings.BUFFERAUDIO);
            UpdateElementVisibility(FileFormatPanel, settings.FILEFORMAT);

            if (!new[] { "DB5033", "DB5034", "DB5060", "DB5070", "DB5071" }.Contains(camera.model))
            {
                if (DeviceBootAndRec.SelectedIndex == (int)DriveProBody.DPBClass.RECORDINGMODE.MIRROR)
                {
                    BufferLenPanel.Visibility = Visibility.Collapsed;
                    BufferAudioPanel.Visibility = Visibility.Collapsed;
                }
            }

            if (DeviceMic.SelectedIndex == (int)DriveProBody.DPBClass.IsEnableStatement.Off)
            {
                DeviceBufferAudio.SelectedIndex = 0;
                DeviceBufferAudio.IsEnabled = false;
            }

            UpdateLinkComboBox(camera);
            isUpdate = true;
        }
        #endregion

        #region SelectionChanged
        private void VideoRes_DropDownClosed(object sender, EventArgs e)
        {
            var prevSelectIndex = VideoRes.SelectedIndex;
            var selectIndex = VideoRes.SelectedIndex;

            if (!isUpdate) return;

            if (IsCameraModelSupportedForSettings(USBCamera.selectCamera.dpbInfo.camera))
            {
                switch (selectIndex)
                {
                    case 0:
                        selectIndex = 0; break;
                    case 1:
                        selectIndex = 1; break;
                    case 2:
                    case 3:
                        selectIndex = 2; break;
                    case 4:
                    case 5:
                        selectIndex = 3; break;
                    default:
                        selectIndex = 0; break;
                }
            }

            if (USBCamera.selectCamera.dpbInfo.camera.settings.RESOLUTION != selectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetResolution((DriveProBody.DPBClass.RESOLUTION)(ushort)selectIndex);
                USBCamera.selectCamera.dpbInfo.camera.UpdateReservedSpace_VideoSize();
                UpdateBufferComboBox(USBCamera.selectCamera.dpbInfo.camera);

                if (VideoBufferLen.IsEnabled)
                {
                    VideoBufferLen_DropDownClosed(sender, e);
                }

                switch (USBCamera.selectCamera.dpbInfo.camera.model)
                {
                    case "DB5034":
                        if (prevSelectIndex != 1)
                        {
                            VideoEIS.SelectedIndex = 0;
                            VideoEIS_DropDownClosed(sender, e);
                        }
                        break;
                    case "DB5070":
                    case "DB5071":
                        if (prevSelectIndex != 1 && prevSelectIndex != 2)
                        {
                            VideoEIS.SelectedIndex = 0;
                            VideoEIS_DropDownClosed(sender, e);
                        }
                        break;
                }

                global_var.Gtracker.trackEventAsync(
                    TrackingClasses.Category.Settings,
                    $"{TrackingClasses.Action.Settings_Resolution} {VideoRes.Text}",
                    USBCamera.selectCamera.dpbInfo.camera.model);

                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.Resolution, VideoRes.Text }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }

            if (IsCameraModelSupportedForSettings(USBCamera.selectCamera.dpbInfo.camera))
            {
                switch (prevSelectIndex)
                {
                    case 3:
                    case 5:
                        isPowerSavingMode = true;

                        VideoEIS.SelectedIndex = 0;
                        VideoEIS_DropDownClosed(sender, e);
                        VideoEIS.IsEnabled = false;

                        VideoAutoMode.IsEnabled = false;
                        var camera = USBCamera.selectCamera.dpbInfo.camera;
                        camera.SetAutoMode(DriveProBody.DPBClass.IsEnableStatement.Off);
                        camera.SetPowerSaving(DriveProBody.DPBClass.IsEnableStatement.On);

                        return;
                    default:
                        if (isPowerSavingMode)
                        {
                            isPowerSavingMode = false;

                            VideoEIS.SelectedIndex = 0;
                            VideoEIS_DropDownClosed(sender, e);
                            VideoEIS.IsEnabled = true;

                            VideoAutoMode.IsEnabled = true;
                        }
                        USBCamera.selectCamera.dpbInfo.camera.SetPowerSaving(DriveProBody.DPBClass.IsEnableStatement.Off);
                        return;
                }
            }
        }

        private void FileFormat_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = FileFormat.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.FILEFORMAT != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.setFileFormat((DriveProBody.DPBClass.FILEFORMAT)(ushort)SelectIndex);

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_FileFormat} {((DriveProBody.DPBClass.FILEFORMAT)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.FileFormat, ((DriveProBody.DPBClass.FILEFORMAT)(ushort)SelectIndex).ToString() }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void VideoLoopRecord_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = VideoLoopRecord.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.VIDEOLOOPRECORD != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetLoopRecord((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex);

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_LoopRecording} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, $"{TrackingClasses_GA4.SettingsItem.LoopRecording} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}" }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void VideoLength_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = VideoLength.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.VIDEOLENGTH != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetVideoLength((DriveProBody.DPBClass.VIDEOLENGTH)(ushort)SelectIndex);

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_VideoLength} {((DriveProBody.DPBClass.VIDEOLENGTH)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.VideoLength, ((DriveProBody.DPBClass.VIDEOLENGTH)(ushort)SelectIndex).ToString() }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void VideoBufferLen_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = VideoBufferLen.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.BUFFERLENGTH != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetBufferVideoLength((DriveProBody.DPBClass.BUFFERLENGTH)(ushort)SelectIndex);

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_BufferedVideoLength} {((DriveProBody.DPBClass.BUFFERLENGTH)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.BufferedVideoLength, ((DriveProBody.DPBClass.BUFFERLENGTH)(ushort)SelectIndex).ToString() }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void VideoEIS_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = VideoEIS.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.EIS != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetEIS((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex);
                UpdateVideoResComboBox(USBCamera.selectCamera.dpbInfo.camera);
                switch (USBCamera.selectCamera.dpbInfo.camera.model)
                {
                    case "DB5014":
                        VideoBufferLen.IsEnabled = SelectIndex == 0;
                        if (SelectIndex == 1)
                        {
                            VideoRes.SelectedIndex = 1;
                            VideoRes_DropDownClosed(sender, e);
                            VideoBufferLen.SelectedIndex = 0;
                            VideoBufferLen_DropDownClosed(sender, e);
                            USBCamera.selectCamera.dpbInfo.camera.SetGYROWake(DriveProBody.DPBClass.IsEnableStatement.Off);
                        }
                        global_var.isRefreshDeviceSettings = true;
                        break;
                    case "DB5034":
                        if (SelectIndex == 1)
                        {
                            VideoRes.SelectedIndex = 1;
                            VideoRes_DropDownClosed(sender, e);
                        }
                        break;
                    case "DB5070":
                    case "DB5071":
                        if (IsCameraModelSupportedForSettings(USBCamera.selectCamera.dpbInfo.camera))
                        {
                            if (SelectIndex == 1)
                            {
                                VideoRes.SelectedIndex = 1;
                                VideoRes_DropDownClosed(sender, e);
                                VideoAutoMode.SelectedIndex = 0;
                                VideoAutoMode_DropDownClosed(sender, e);
                                VideoAutoMode.IsEnabled = false;
                            }
                            VideoAutoMode.IsEnabled = SelectIndex == 0;
                        }
                        break;
                }

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_EIS} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, $"{TrackingClasses_GA4.SettingsItem.ImageStabilization} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}" }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void DeviceMic_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = DeviceMic.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.MICROPHONE != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetMicrophone((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex);

                if (DeviceMic.SelectedIndex == 0)
                {
                    DeviceBufferAudio.SelectedIndex = 0;
                    DeviceBufferAudio.IsEnabled = false;
                }
                else
                {
                    DeviceBufferAudio.SelectedIndex = USBCamera.selectCamera.dpbInfo.camera.settings.BUFFERAUDIO;
                    DeviceBufferAudio.IsEnabled = true;
                }

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_Microphone} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, $"{TrackingClasses_GA4.SettingsItem.Microphone} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}" }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void DeviceBootAndRec_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = DeviceBootAndRec.SelectedIndex;
            try
            {
                if (!isUpdate) return;

                if (USBCamera.selectCamera.dpbInfo.camera.settings.RECORDINGMODE != SelectIndex)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetDefaultRecordingMode((DriveProBody.DPBClass.RECORDINGMODE)(ushort)SelectIndex);
                    USBCamera.selectCamera.dpbInfo.camera.UpdateReservedSpace_VideoSize();

                    if (DeviceBootAndRec.SelectedIndex == 0)
                    {
                        BufferLenPanel.Visibility = Visibility.Visible;
                        if (USBCamera.selectCamera.dpbInfo.camera.settings.BUFFERAUDIO >= 0)
                        {
                            BufferAudioPanel.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        switch (USBCamera.selectCamera.dpbInfo.camera.model)
                        {
                            case "DB5033":
                            case "DB5034":
                            case "DB5060":
                            case "DB5070":
                            case "DB5071":
                                break;
                            default:
                                BufferLenPanel.Visibility = Visibility.Collapsed;
                                BufferAudioPanel.Visibility = Visibility.Collapsed;
                                break;
                        }
                    }

                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_DefaultRecordingMode} {((DriveProBody.DPBClass.RECORDINGMODE)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                    global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, Object>()
                        {
                        { TrackingClasses_GA4.EventParameter.DefaultRecordingMode, ((DriveProBody.DPBClass.RECORDINGMODE)(ushort)SelectIndex).ToString() }
                        },
                        TrackingClasses_GA4.EventName.VideoSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model);
                }
            }
            catch (Exception ex)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception,
                    $"{TrackingClasses.Action.Settings_DefaultRecordingMode} {((DriveProBody.DPBClass.RECORDINGMODE)(ushort)SelectIndex).ToString()}",
                    USBCamera.selectCamera.dpbInfo.camera.model);

                string errorMessage = "Set DeviceBootAndRec Exception.\n" + ex.Message;

                Microsoft.AppCenter.Crashes.ErrorAttachmentLog[] attachments = new Microsoft.AppCenter.Crashes.ErrorAttachmentLog[]
                    {
                            Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
                    };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);

                SentrySdk.CaptureMessage(ex.Message, (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Warning;
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(data, "Info.txt");
                }, SentryLevel.Info);
            }
        }

        private void DeviceBufferAudio_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = DeviceBufferAudio.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.BUFFERAUDIO != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetBufferAudioStatus((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex);

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_BufferAudio} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, $"{TrackingClasses_GA4.SettingsItem.BufferAudio} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}" }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void VideoAutoMode_DropDownClosed(object sender, EventArgs e)
        {
            var SelectIndex = VideoAutoMode.SelectedIndex;
            if (!isUpdate) return;

            if (USBCamera.selectCamera.dpbInfo.camera.settings.AUTOMODE != SelectIndex)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetAutoMode((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex);
                UpdateVideoResComboBox(USBCamera.selectCamera.dpbInfo.camera);

                if ((USBCamera.selectCamera.dpbInfo.camera.model == "DB5070" || USBCamera.selectCamera.dpbInfo.camera.model == "DB5071")
                    && SelectIndex == 1)
                {
                    VideoRes.SelectedIndex = 1;
                    VideoRes_DropDownClosed(sender, e);
                    VideoRes.IsEnabled = false;

                    VideoEIS.SelectedIndex = 0;
                    VideoEIS_DropDownClosed(sender, e);
                    VideoEIS.IsEnabled = false;

                    VideoEIS.SelectedIndex = 2; // Auto
                    EISAuto.Visibility = Visibility.Visible;

                    DeviceBootAndRec.SelectedIndex = 1;
                    DeviceBootAndRec_DropDownClosed(sender, e);
                    DeviceBootAndRec.IsEnabled = false;

                    VideoLength.SelectedIndex = 0;
                    VideoLength_DropDownClosed(sender, e);
                    VideoLength.IsEnabled = false;
                }
                else
                {
                    VideoRes.IsEnabled = true;
                    VideoEIS.IsEnabled = true;

                    VideoEIS.SelectedIndex = 0;
                    VideoEIS_DropDownClosed(sender, e);
                    EISAuto.Visibility = Visibility.Collapsed;

                    DeviceBootAndRec.IsEnabled = true;
                    DeviceBootAndRec.IsEnabled = true;

                    VideoLength.IsEnabled = true;
                }

                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, $"{TrackingClasses.Action.Settings_EIS} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}",
                                                    USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(
                    new Dictionary<string, Object>()
                    {
                        { TrackingClasses_GA4.EventParameter.ClickEvent, $"{TrackingClasses_GA4.SettingsItem.ImageStabilization} {((DriveProBody.DPBClass.IsEnableStatement)(ushort)SelectIndex).ToString()}" }
                    },
                    TrackingClasses_GA4.EventName.VideoSettings,
                    USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        private void BtnNotifiy_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            AutoModePopup.IsOpen = true;
        }

        private void BtnNotifiy_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            AutoModePopup.IsOpen = false;
        }
        #endregion

        #region Private Methods
        private bool IsCameraModelSupportedForSettings(DriveProBody.DPBClass.DPBCamera camera)
        {
            return camera.model == "DB5070" && FirmwareManager.UpdateVersionCompare(camera.version, "1.0.0")
                    || camera.model == "DB5071";
        }
        #endregion
    }
}
