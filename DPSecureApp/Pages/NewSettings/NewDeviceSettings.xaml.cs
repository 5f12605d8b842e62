/*
 * Runs the device settings page: it copies the selected USB camera's stored settings into combo
 * boxes, radio buttons and panels, and sends the user's changes back to the camera. When a global
 * refresh flag is set, the layout-updated handler calls UpdateItems. UpdateItems resets every
 * control and returns early when there is no camera with info; otherwise it selects values and
 * shows only the panels whose setting is zero or more. Most drop-down handlers compare the new
 * selection with the camera's cached setting, call the matching setter and report analytics, and
 * they send exceptions to App Center, Sentry and the trackers instead of throwing. The static
 * isUpdate flag stays false during a refresh so that selections the code makes itself are not
 * written back, and oldModeSwitch remembers the last recording mode so that switching from normal
 * to time-lapse asks for confirmation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DriveProBody;
using DPSecureApp.Pages.NewTools;
using FirstFloor.ModernUI.Windows.Controls;
using Sentry;

namespace DPSecureApp.Pages.NewSettings
{
    /// <summary>
    /// NewDeviceSettings.xaml 的互動邏輯
    /// </summary>
    public partial class NewDeviceSettings : UserControl
    {
        /// <summary>
        /// Static, so every instance of this page shares it. It starts false and stays false until
        /// UpdateItems finishes, and it is false again while UpdateItems runs; the handlers test it
        /// to decide whether to write to the camera.
        /// </summary>
        private static bool isUpdate;
        /// <summary>
        /// Null right after a refresh, false once normal mode has been applied, and true after a
        /// confirmed switch to time-lapse. ModeSwitch_Checked shows its confirmation dialog only
        /// when the value is false.
        /// </summary>
        private static bool? oldModeSwitch;

        public NewDeviceSettings()
        {
            InitializeComponent();
            // Geometry.Parse throws a FormatException if the shared path string is not valid path
            // markup, so a bad icon string breaks page construction.
            BtnNotifiy.IconData = System.Windows.Media.Geometry.Parse(global_var.InfoIconData);
        }

        /// <summary>
        /// LayoutUpdated fires on every layout pass, and UpdateItems changes visibilities that
        /// cause further passes. Clearing the flag before refreshing turns it into a one-shot
        /// request, so each request runs UpdateItems once instead of looping.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {

            if (global_var.isRefreshDeviceSettings)
            {
                global_var.isRefreshDeviceSettings = false;

                UpdateItems();
            }

        }

        /// <summary>
        /// Values are reset before visibility, so every box starts with no selection and every
        /// listed panel starts hidden before UpdateItems shows what the camera supports.
        /// </summary>
        private void InitAllChecked()
        {
            InitAllCheckedValue();
            InitAllCheckedVisibility();
        }

        /// <summary>
        /// -1 means no selection. If UpdateItems returns early, each box stays empty, and
        /// UpdateComboBox disables any box still at -1.
        /// </summary>
        private void InitAllCheckedValue()
        {
            // Init ComboBox values
            DeviceTimeZone.SelectedIndex = -1;
            DeviceIR.SelectedIndex = -1;
            DeviceSnapShot_WIFI.SelectedIndex = -1;
            DeviceSnapShot_IR.SelectedIndex = -1;
            DeviceSampleRate.SelectedIndex = -1;
            DeviceGPS.SelectedIndex = -1;
            DeviceBlueTooth.SelectedIndex = -1;
            DevicePowerManagement.SelectedIndex = -1;
        }

        /// <summary>
        /// UpdateItems then only has to reveal panels. TimelapseMode_Checked also calls this and
        /// then shows its own smaller set of panels.
        /// </summary>
        private void InitAllCheckedVisibility()
        {
            // Init CheckBox Visibility
            SnapShotPanel_WIFI.Visibility = Visibility.Collapsed;
            SnapShotPanel_IR.Visibility = Visibility.Collapsed;
            SampleratePanel.Visibility = Visibility.Collapsed;
            IRPanel.Visibility = Visibility.Collapsed;
            PowerManagementPanel.Visibility = Visibility.Collapsed;
            FreqPanel.Visibility = Visibility.Collapsed;
            GPSPanel.Visibility = Visibility.Collapsed;
            BlueToothPanel.Visibility = Visibility.Collapsed;
            ModeSwitchPanel.Visibility = Visibility.Collapsed;
            StealthPanel.Visibility = Visibility.Collapsed;
            TimelapsePanel.Visibility = Visibility.Collapsed;
            HWKeyResetPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// A box is enabled only when it holds a selection. For example, a setting stored as -1 and
        /// assigned to SelectedIndex leaves the box empty and disabled.
        /// </summary>
        private void UpdateComboBox(ComboBox comboBox)
        {
            comboBox.IsEnabled = comboBox.SelectedIndex != -1;
        }

        /// <summary>
        /// A negative setting is treated as unavailable. For example, GPS = -1 collapses the GPS
        /// panel, while GPS = 0 or GPS = 1 shows it.
        /// </summary>
        private void UpdateElementVisibility(FrameworkElement element, int settingValue)
        {
            element.Visibility = settingValue < 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Rebuilds the whole page from the selected camera's cached settings. It is reached from
        /// the layout-updated refresh and from NormalMode_Checked.
        /// </summary>
        private void UpdateItems()
        {
            // Cleared first so that NormalMode_Checked, reached through ModeSwitch_Checked at the
            // end of this method, returns without writing to the camera or calling back into
            // UpdateItems.
            isUpdate = false;

            InitAllChecked();

            // The separator rules are hidden before the camera check, so a page with no camera
            // shows neither of them.
            HRule.Visibility = Visibility.Collapsed;
            HRule1.Visibility = Visibility.Collapsed;


            // The || short-circuits, so selectCamera is not read when the list is empty. Returning
            // here leaves isUpdate false, so every guarded handler does nothing until a later
            // refresh finds a camera.
            if (USBCamera.CamerasList.Count <= 0 || USBCamera.selectCamera.dpbInfo == null)
            {
                return;
            }

            HRule.Visibility = Visibility.Visible;
            HRule1.Visibility = Visibility.Visible;


            // Read once here; the event handlers read the camera again through
            // USBCamera.selectCamera when they run.
            DriveProBody.DPBClass.DPBCamera camera = USBCamera.selectCamera.dpbInfo.camera;

            //是否鎖定裝置，false=鎖
            IsEnabled = camera.diskStatus;
            // Each field is an int that doubles as a combo box index, and several use negative
            // values for features the camera lacks.
            DriveProBody.Settings settings = camera.settings;

            //全部更改
            DeviceSnapShot_WIFI.SelectedIndex = settings.VOICE_RECORDING;
            // Both snapshot boxes get the same VOICE_RECORDING value; the model check further down
            // decides which of the two panels becomes visible.
            DeviceSnapShot_IR.SelectedIndex = settings.VOICE_RECORDING;
            DeviceSampleRate.SelectedIndex = settings.VOICE_SAMPLERATE;
            DeviceLightFreq.SelectedIndex = settings.LIGHTFREQ;
            DeviceTimeZone.SelectedIndex = settings.TIME_ZONE;
            DeviceIR.SelectedIndex = settings.IRSWITCH;
            DeviceGPS.SelectedIndex = settings.GPS;
            DeviceBlueTooth.SelectedIndex = settings.BLUETOOTH;
            DevicePowerManagement.SelectedIndex = settings.GYRO_WAKE;
            // Enabling is decided after the index is assigned, so a negative setting leaves its
            // box disabled.
            UpdateComboBox(DeviceSampleRate);
            UpdateComboBox(DeviceIR);
            UpdateComboBox(DeviceTimeZone);
            UpdateComboBox(DeviceGPS);
            UpdateComboBox(DeviceBlueTooth);
            UpdateComboBox(DeviceLightFreq);
            // For model DB5014 with EIS at 1, the power management box is locked whatever its
            // value. Choosing 1 in that box elsewhere sets EIS back to 0.
            if (camera.model == "DB5014" && settings.EIS == 1)
                DevicePowerManagement.IsEnabled = false;
            else
                UpdateComboBox(DevicePowerManagement);

            // 隱形模式 (只要其中一個為(0,1)，就會顯示)
            if (settings.STEALTH < 0 && settings.BUZZERSWITCH < 0 && settings.LED < 0 && settings.VIBRATOR < 0)
            {
                StealthPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                StealthPanel.Visibility = Visibility.Visible;
            }


            // Each panel follows its own setting: a negative value hides it and zero or more shows
            // it. ModeSwitchPanel is driven by TIME_LAPSE.
            UpdateElementVisibility(FreqPanel, settings.LIGHTFREQ);
            UpdateElementVisibility(GPSPanel, settings.GPS);
            UpdateElementVisibility(PowerManagementPanel, settings.GYRO_WAKE);
            UpdateElementVisibility(ModeSwitchPanel, settings.TIME_LAPSE);
            UpdateElementVisibility(BlueToothPanel, settings.BLUETOOTH);
            UpdateElementVisibility(TimeZonePanel, settings.TIME_ZONE);

            // 常規錄影設定
            oldModeSwitch = null;
            // An exclusive index above 0 means time-lapse is active. For example, a TIME_LAPSE
            // value that maps to index 0 checks NormalMode.
            bool isTimeLapseMode = (USBCamera.GetTimeLapseExclusiveIndex(settings.TIME_LAPSE) > 0);
            TimelapseMode.IsChecked = isTimeLapseMode;
            NormalMode.IsChecked = !isTimeLapseMode;

            // DPB20 and DPB52 use the WIFI snapshot box. On those models the IR panel follows
            // IRSWITCH on its own, separate from the snapshot choice.
            if (settings.VOICE_RECORDING >= 0 && (camera.model == "DPB20" || camera.model == "DPB52"))
            {
                //WIFI
                SnapShotPanel_WIFI.Visibility = Visibility.Visible;
                SnapShotPanel_IR.Visibility = Visibility.Collapsed;

                // 0 hides the sample-rate panel and 1 shows it. Any other non-negative value
                // leaves it collapsed, as InitAllCheckedVisibility set it.
                if (settings.VOICE_RECORDING == 0)
                {
                    SampleratePanel.Visibility = Visibility.Collapsed;
                }
                else if (settings.VOICE_RECORDING == 1)
                {
                    SampleratePanel.Visibility = Visibility.Visible;
                }

                UpdateElementVisibility(IRPanel, settings.IRSWITCH);

                UpdateComboBox(DeviceSnapShot_WIFI);
            }
            else if (settings.VOICE_RECORDING >= 0)
            {
                // On other models the IR panel and the sample-rate panel exclude each other: 0
                // shows IR only, and 1 shows sample rate only.
                SnapShotPanel_WIFI.Visibility = Visibility.Collapsed;
                SnapShotPanel_IR.Visibility = Visibility.Visible;

                if (settings.VOICE_RECORDING == 0)
                {
                    IRPanel.Visibility = Visibility.Visible;
                    SampleratePanel.Visibility = Visibility.Collapsed;
                }
                else if (settings.VOICE_RECORDING == 1)
                {
                    IRPanel.Visibility = Visibility.Collapsed;
                    SampleratePanel.Visibility = Visibility.Visible;
                }

                UpdateComboBox(DeviceSnapShot_IR);
            }
            else
            {
                // With a negative VOICE_RECORDING, neither snapshot panel appears, and the IR and
                // sample-rate panels each follow their own setting.
                UpdateElementVisibility(IRPanel, settings.IRSWITCH);
                UpdateElementVisibility(SampleratePanel, settings.VOICE_SAMPLERATE);
            }

            // 0 checks OFF and any positive value checks ON. A negative value touches neither
            // button, and the panel is collapsed below.
            if (settings.HWKEY_RESET >= 0)
            {
                if (settings.HWKEY_RESET == 0)
                    HWResetOFF.IsChecked = true;
                else
                    HWResetON.IsChecked = true;
            }
            UpdateElementVisibility(HWKeyResetPanel, settings.HWKEY_RESET);

            // Called directly with isUpdate still false. In normal mode, NormalMode_Checked
            // returns early and oldModeSwitch becomes false. In time-lapse mode, oldModeSwitch is
            // null, so TimelapseMode_Checked runs, and that method has no isUpdate guard and
            // writes the time-lapse value.
            ModeSwitch_Checked(NormalMode, new RoutedEventArgs());

            // From here on, user changes in the handlers are sent to the camera.
            isUpdate = true;
        }

        // 時區
        private void DeviceTimeZone_DropDownClosed(object sender, EventArgs e)
        {
            // The combo index is cast straight to the TIME_ZONE enum, so the order of the items
            // must match the enum's values.
            int setting = DeviceTimeZone.SelectedIndex;
 

            try
            {
                if (!isUpdate)
                    return;

                // Skips the write and the tracking when the choice matches the cached value, for
                // example when the list is opened and closed without a change.
                if (USBCamera.selectCamera.dpbInfo.camera.settings.TIME_ZONE != setting)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetTimeZone(((DriveProBody.DPBClass.TIME_ZONE)setting));
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_TimeZone + " " + ((DriveProBody.DPBClass.TIME_ZONE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                }
            }
            catch (Exception ex)
            {
                // The exception is reported to the old tracker, App Center, GA4 and Sentry, and is
                // not rethrown. The combo box keeps the new selection even though the write
                // failed.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_TimeZone + " " + ((DriveProBody.DPBClass.TIME_ZONE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                var errorMessage = $"Set DeviceTimeZone Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ExcDeviceSettings, TrackingClasses_GA4.ExcDeviceSettings.TimeZone + " " + ((DriveProBody.DPBClass.TIME_ZONE)setting).ToString() } },
                        TrackingClasses_GA4.EventName.Exception,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );

                // The Sentry scope raises the level to Error and attaches the same message text,
                // encoded as UTF-8, as Info.txt.
                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 預錄緩衝大小
        private void DeviceSnapShot_DropDownClosed(object sender, EventArgs e)
        {
            // The camera model decides which of the two snapshot boxes the new value is read from.
            int setting = -1;

            if (USBCamera.selectCamera.dpbInfo.camera.model == "DPB20" || USBCamera.selectCamera.dpbInfo.camera.model == "DPB52")//X3,X4
            {
                setting = DeviceSnapShot_WIFI.SelectedIndex;
                try
                {
                    // Comparing with VOICE_RECORDING means reselecting the current item does
                    // nothing.
                    if (USBCamera.selectCamera.dpbInfo.camera.settings.VOICE_RECORDING != setting)
                    {

                        // Filled only for 0 or 1. Any other index sends an empty parameter set to
                        // GA4.
                        var ga4Params = new Dictionary<string, dynamic>();

                        if (setting == 0)
                        {
                            SampleratePanel.Visibility = Visibility.Collapsed;
                            // The tracking label adds the index cast to the VOICE_SAMPLERATE enum
                            // name after the mode text.
                            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_SnapshotButton + " WIFI" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                            ga4Params[TrackingClasses_GA4.EventParameter.Snapshot] = ("WIFI" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString());
                        }
                        else if (setting == 1)
                        {
                            SampleratePanel.Visibility = Visibility.Visible;
                            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_SnapshotButton + " Voice" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                            ga4Params[TrackingClasses_GA4.EventParameter.Snapshot] = ("Voice" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString());
                        }


                        global_var.GA4tracker.trackEventAsync(
                            ga4Params,
                            TrackingClasses_GA4.EventName.DeviceSettings,
                            USBCamera.selectCamera.dpbInfo.camera.model
                            );

                        // The isUpdate check comes after the panel and tracking updates, so only
                        // the camera write depends on it.
                        if (!isUpdate)
                            return;

                        // The index is cast to IsEnableStatement, so 0 and 1 map to that enum's
                        // first two values.
                        USBCamera.selectCamera.dpbInfo.camera.SetVoiceRecording(((DriveProBody.DPBClass.IsEnableStatement)setting));

                    }
                }
                catch (Exception ex)
                {
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_SnapshotButton, USBCamera.selectCamera.dpbInfo.camera.model);
                    var errorMessage = $"Set DeviceSnapShot Exception\n{ex.Message}";
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                    SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                    {
                        configureScope.Level = SentryLevel.Error;
                        var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                        configureScope.AddAttachment(attachmentBytes, "Info.txt");
                    });
                }

            }
            else
            {
                // Non-WIFI models: 0 switches the page to the IR panel and 1 switches it to the
                // sample-rate panel, as UpdateItems does.
                setting = DeviceSnapShot_IR.SelectedIndex;
                try
                {
                    if (USBCamera.selectCamera.dpbInfo.camera.settings.VOICE_RECORDING != setting)
                    {
                        var ga4Params = new Dictionary<string, dynamic>();

                        if (setting == 0)
                        {
                            IRPanel.Visibility = Visibility.Visible;
                            SampleratePanel.Visibility = Visibility.Collapsed;
                            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_SnapshotButton + " IR" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                            ga4Params[TrackingClasses_GA4.EventParameter.Snapshot] = ("IR" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString());
                        }
                        else if (setting == 1)
                        {
                            IRPanel.Visibility = Visibility.Collapsed;
                            SampleratePanel.Visibility = Visibility.Visible;
                            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_SnapshotButton + " Voice" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                            ga4Params[TrackingClasses_GA4.EventParameter.Snapshot] = ("Voice" + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString());
                        }

                        global_var.GA4tracker.trackEventAsync(
                            ga4Params,
                            TrackingClasses_GA4.EventName.DeviceSettings,
                            USBCamera.selectCamera.dpbInfo.camera.model
                                                    );

                        if (!isUpdate)
                            return;

                        USBCamera.selectCamera.dpbInfo.camera.SetVoiceRecording(((DriveProBody.DPBClass.IsEnableStatement)setting));
                    }
                }
                catch (Exception ex)
                {
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_SnapshotButton, USBCamera.selectCamera.dpbInfo.camera.model);
                    var errorMessage = $"Set DeviceSnapShot Exception\n{ex.Message}";
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                    SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                    {
                        configureScope.Level = SentryLevel.Error;
                        var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                        configureScope.AddAttachment(attachmentBytes, "Info.txt");
                    });
                }

            }
        }

        // 音訊取樣率
        private void DeviceSampleRate_DropDownClosed(object sender, EventArgs e)
        {
            // The index is cast to VOICE_SAMPLERATE, so the order of the items must follow the
            // enum.
            int setting = DeviceSampleRate.SelectedIndex;

            try
            {
                if (!isUpdate)
                    return;

                if (USBCamera.selectCamera.dpbInfo.camera.settings.VOICE_SAMPLERATE != setting)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetVoiceRecordingSR(((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting));
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_AudioSampleRate + " " + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);

                    global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.AudioSampleRate, ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString() } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );
                }
            }
            catch (Exception ex)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_AudioSampleRate + " " + ((DriveProBody.DPBClass.VOICE_SAMPLERATE)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                var errorMessage = $"Set DeviceSampleRate Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 重置按鈕功能
        private void HWReset_Checked(object sender, RoutedEventArgs e)
        {
            // Stays 0 when neither pattern below matches, so an unexpected pair of states sends
            // OFF.
            int setting = 0;
            try
            {
                if (!isUpdate)
                    return;

                // Casting a null IsChecked to bool throws InvalidOperationException, which the
                // catch below reports.
                if ((bool)HWResetOFF.IsChecked && (bool)(!HWResetON.IsChecked))
                    setting = 0;
                else if ((bool)(!HWResetOFF.IsChecked) && (bool)HWResetON.IsChecked)
                    setting = 1;

                // Unlike the drop-down handlers, this one does not compare with the cached value,
                // so every guarded Checked event writes.
                USBCamera.selectCamera.dpbInfo.camera.SetResetFunctionButton(((DriveProBody.DPBClass.IsEnableStatement)setting));
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_ResetUsingFunctionButtons + " " + ((DriveProBody.DPBClass.IsEnableStatement)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);

                global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.HWReset + " " + ((DriveProBody.DPBClass.IsEnableStatement)setting).ToString() } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );
            }
            catch (Exception ex)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_ResetUsingFunctionButtons + " " + ((DriveProBody.DPBClass.IsEnableStatement)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                var errorMessage = $"Set HWReset Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 紅外線攝影機
        private void DeviceIR_DropDownClosed(object sender, EventArgs e)
        {
            // Cast to the IRSWITCH enum; the order of the combo items must follow it.
            int setting = DeviceIR.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;

                if (USBCamera.selectCamera.dpbInfo.camera.settings.IRSWITCH != setting)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetIRStatus(((DriveProBody.DPBClass.IRSWITCH)setting));
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_InfraredLED + " " + ((DriveProBody.DPBClass.IRSWITCH)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);

                    global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.InfraredLED, ((DriveProBody.DPBClass.IRSWITCH)setting).ToString() } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );
                }
            }
            catch (Exception ex)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_InfraredLED + " " + ((DriveProBody.DPBClass.IRSWITCH)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                var errorMessage = $"Set DeviceIR Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 同步PC時間
        private void SynTime_Click(object sender, RoutedEventArgs e)
        {
            // Sync Time
            bool result = USBCamera.SyncTime(USBCamera.selectCamera.dpbInfo);
            // The same dialog instance is configured by MyDialog in either branch and shown once
            // at the end.
            ModernDialog dialog = new ModernDialog();
            // There is no try here, so an exception from SyncTime, getDateTime or ParseExact
            // reaches the caller.
            if (result)
            {
                // 更新時區
                TimeSpan timeSpan = TimeZoneHelper.getCurrentTimeSpan();
                // The PC's current UTC offset, turned into text by TimeSpan.ToString, is mapped to
                // the camera's time zone enum.
                DriveProBody.DPBClass.TIME_ZONE parsedEnum = TimeZoneHelper.ParseIntoTIME_ZONE(timeSpan.ToString());
                DeviceTimeZone.SelectedIndex = (int)parsedEnum;

                // Calls the drop-down handler directly, so the time zone is written only if
                // isUpdate is true and the value differs from the cached one.
                DeviceTimeZone_DropDownClosed(sender, e);

                // ParseExact needs exactly fourteen digits in yyyyMMddHHmmss form and throws
                // FormatException otherwise; the dialog shows the time to the minute.
                DateTime date = DateTime.ParseExact(USBCamera.selectCamera.dpbInfo.camera.getDateTime(), "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.AllowWhiteSpaces);
                string date_string = date.ToString("yyyy/MM/dd HH:mm");

                global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.Click.SynTime } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );

                dialog = MyDialog(dialog, DPSecureApp.Resources.Resources.strSyncPCTime+ "\r\n" + date_string, DPSecureApp.Resources.Resources.strSuccess, result);
            }
            else
            {
                global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ExcDeviceSettings, TrackingClasses_GA4.ExcDeviceSettings.SynTime } },
                        TrackingClasses_GA4.EventName.Exception,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );

                dialog = MyDialog(dialog, DPSecureApp.Resources.Resources.strSyncPCTime + DPSecureApp.Resources.Resources.strFail, DPSecureApp.Resources.Resources.strFail, result);
            }

            dialog.ShowDialog();
        }

        // GPS
        private void DeviceGPS_DropDownClosed(object sender, EventArgs e)
        {
            // Cast to IsEnableStatement; only the GA4 tracker records this change.
            int setting = DeviceGPS.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;

                if (USBCamera.selectCamera.dpbInfo.camera.settings.GPS != setting)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetGPSStatus(((DriveProBody.DPBClass.IsEnableStatement)setting));

                    global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.GPS + " " + ((DriveProBody.DPBClass.IsEnableStatement)setting).ToString() } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );
                }
            }
            catch (Exception ex)
            {
                var errorMessage = $"Set DeviceGPS Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 藍芽信號
        private void DeviceBlueTooth_DropDownClosed(object sender, EventArgs e)
        {
            int setting = DeviceBlueTooth.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;

                if (USBCamera.selectCamera.dpbInfo.camera.settings.BLUETOOTH != setting)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetBlueToothStatus(((DriveProBody.DPBClass.IsEnableStatement)setting));
                    global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.BlueTooth + " " + ((DriveProBody.DPBClass.IsEnableStatement)setting).ToString() } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );
                }
            }
            catch (Exception ex)
            {
                var errorMessage = $"Set DeviceBlueTooth Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 亮度頻率，60Hz 或 50Hz
        private void DeviceLightFreq_DropDownClosed(object sender, EventArgs e)
        {
            // The GA4 event for this change is filed under video settings rather than device
            // settings.
            int setting = DeviceLightFreq.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;

                if (USBCamera.selectCamera.dpbInfo.camera.settings.LIGHTFREQ != setting)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetLightFrequency(((DriveProBody.DPBClass.LIGHTFREQ)setting));
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_LightFrequency + " " + ((DriveProBody.DPBClass.LIGHTFREQ)setting).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);

                    global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.LightFrequency, ((DriveProBody.DPBClass.LIGHTFREQ)setting).ToString() } },
                        TrackingClasses_GA4.EventName.VideoSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );
                }
            }
            catch (Exception ex)
            {
                var errorMessage = $"Set DeviceLightFreq Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 自定義 dialog，可於 btn 點擊事件時附加事件
        private ModernDialog MyDialog(ModernDialog dialog, string text, string title, bool result)
        {
            // The result flag picks the success or failure icon.
            MsgDialog msg = new MsgDialog();
            msg.setResultIcon(result);

            //建立OK按鈕
            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            // The single OK button replaces the dialog's default buttons.
            dialog.Buttons = new Button[] { btn_OK };

            dialog.Title = title;
            dialog.Content = msg;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            msg.MsgText.Text = text;

            //OK按鈕點擊事件
            btn_OK.Click += (ss, ee) =>
            {
                dialog.Close();
            };

            // Returns the same instance it was given, now configured.
            return dialog;
        }

        // HWReset Popup
        private void BtnNotifiy_MouseEnter(object sender, MouseEventArgs e)
        {
            // The popup stays open only while the pointer is over the info icon.
            HWResetPopup.IsOpen = true;
        }

        private void BtnNotifiy_MouseLeave(object sender, MouseEventArgs e)
        {
            HWResetPopup.IsOpen = false;
        }

        // 延時攝影設定
        private void TimeLapseSetting_Click(object sender, RoutedEventArgs e)
        {
            // Add dialog buttons
            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            Button btn_Cancel = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strCancel,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            // The settings control is built from the selected camera's info and exposes the
            // TimeLapse model read below.
            TimeLapseSettings timelapseModeSettings = new TimeLapseSettings(USBCamera.selectCamera.dpbInfo);
            ModernDialog dialogTimeLapsModeSettings = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strTimeLapseVideo,
                Content = timelapseModeSettings,
                SizeToContent = SizeToContent.WidthAndHeight,
                Buttons = new Button[] { btn_OK, btn_Cancel },
            };

            // OK is enabled unless IsSettingInvalid is true, so a null value counts as valid.
            Action validateTimeSettings = () => btn_OK.IsEnabled = timelapseModeSettings.TimeLapse.IsSettingInvalid != true;

            // Re-checks validity each time the model reports a change to IsSettingInvalid, so OK
            // follows edits as they are made.
            timelapseModeSettings.TimeLapse.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == nameof(timelapseModeSettings.TimeLapse.IsSettingInvalid))
                {
                    validateTimeSettings();
                }
            };

            // Run once before showing, so OK starts in the correct state.
            validateTimeSettings();


            //check button click event
            btn_OK.Click += (ss, ee) =>
            {
                //mask as save and close
                dialogTimeLapsModeSettings.DialogResult = true;

                int setting = timelapseModeSettings.TimeLapse.ExclusiveIndex;

                int cur = timelapseModeSettings.TimeLapse.TimeLapseValue;
                // The power management box stays enabled only when index 0 (no time-lapse) is
                // chosen.
                DevicePowerManagement.IsEnabled = (setting == 0);
                // The camera takes the interval value itself, not the index.
                USBCamera.selectCamera.dpbInfo.camera.SetTimelapse(cur);

                global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.TimeLapse, cur } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );

                dialogTimeLapsModeSettings.Close();
            };

            // Cancel writes nothing to the camera; it only closes the dialog.
            btn_Cancel.Click += (ss, ee) =>
            {
                dialogTimeLapsModeSettings.DialogResult = true;
                dialogTimeLapsModeSettings.Close();
            };

            dialogTimeLapsModeSettings.ShowDialog();
        }


        // 隱形模式設定
        private void StealthSetting_Click(object sender, RoutedEventArgs e)
        {
            // Add dialog buttons
            Button btn_OK = new Button()
            {
                Content = DPSecureApp.Resources.Resources.strConfirm,
                Style = new Style(typeof(Button), FindResource("PawButton") as Style)
            };

            // This method writes nothing to the camera; its OK button only closes the dialog.
            StealthModeSettings stealthModeSettings = new StealthModeSettings(USBCamera.selectCamera.dpbInfo);
            ModernDialog dialogStealthModeSettings = new ModernDialog
            {
                Title = DPSecureApp.Resources.Resources.strDeviceAlerts,
                Content = stealthModeSettings,
                Buttons = new Button[] { btn_OK},
                Width = 400,
                Height = 250,
            };
            
            //check button click event
            btn_OK.Click += (ss, ee) =>
            {
                //mask as save and close
                dialogStealthModeSettings.DialogResult = true;

                dialogStealthModeSettings.Close();
            };
            
            dialogStealthModeSettings.ShowDialog();
        }

        // 進階功能
        private void DevicePowerManagement_DropDownClosed(object sender, EventArgs e)
        {
            // Cast to IsEnableStatement after the guard below; 1 turns the feature on.
            int setting = DevicePowerManagement.SelectedIndex;
            try
            {
                if (!isUpdate)
                    return;

                if (USBCamera.selectCamera.dpbInfo.camera.settings.GYRO_WAKE != setting)
                {
                    // Turning the feature on first writes time-lapse 0 and EIS 0; those writes
                    // happen before SetGYROWake.
                    if (setting == 1)
                    {
                        USBCamera.selectCamera.dpbInfo.camera.SetTimelapse(0);
                        USBCamera.selectCamera.dpbInfo.camera.SetEIS(0);
                    }
                    // Set before the write, so the video settings page refreshes on its next
                    // layout pass even if SetGYROWake throws.
                    global_var.isRefreshVideoSettings = true;
                    USBCamera.selectCamera.dpbInfo.camera.SetGYROWake(((DriveProBody.DPBClass.IsEnableStatement)setting));
                    global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.PowerManagement + " " + ((DriveProBody.DPBClass.IsEnableStatement)setting).ToString() } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, the GA4 exception event reuses the click-event
                // parameter name with the attempted value.
                global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.PowerManagement + " " + ((DriveProBody.DPBClass.IsEnableStatement)setting).ToString() } },
                        TrackingClasses_GA4.EventName.Exception,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );

                var errorMessage = $"Set DevicePowerManagement Exception\n{ex.Message}";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, attachments: Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"));

                SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var attachmentBytes = Encoding.UTF8.GetBytes(errorMessage);

                    configureScope.AddAttachment(attachmentBytes, "Info.txt");
                });
            }
        }

        // 常規、延時攝影
        private void ModeSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // Nothing is applied when both buttons, or neither, are checked, but the feature
            // refresh flag at the end is still set.
            if (NormalMode.IsChecked == true && TimelapseMode.IsChecked == false)
            {
                NormalMode_Checked();
                oldModeSwitch = false;
            }
            else if (NormalMode.IsChecked == false && TimelapseMode.IsChecked == true)
            {
                // A first-time switch (null) or one already confirmed (true) applies time-lapse
                // without asking. The return skips setting the feature refresh flag.
                if (oldModeSwitch == null || oldModeSwitch == true)
                {
                    TimelapseMode_Checked();
                    return;
                }
                else
                {
                    //Msg show
                    ModernDialog dialog = new ModernDialog();
                    // The dialog body reuses MsgDialog to show the confirmation text.
                    MsgDialog tipsText = new MsgDialog();

                    //建立OK按鈕
                    Button btn_OK = new Button()
                    {
                        Content = DPSecureApp.Resources.Resources.strConfirm,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };
                    Button btn_Cancel = new Button()
                    {
                        Content = DPSecureApp.Resources.Resources.strCancel,
                        Style = new Style(typeof(Button), FindResource("PawButton") as Style)
                    };

                    dialog.SizeToContent = SizeToContent.WidthAndHeight;
                    dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
                    dialog.Title = DPSecureApp.Resources.Resources.strTimeLapseVideo;
                    dialog.Content = tipsText;
                    tipsText.MsgText.Text = DPSecureApp.Resources.Resources.strSureToSwitchToTimeLapse;

                    //取消按鈕點擊事件
                    btn_Cancel.Click += (ss, ee) =>
                    {
                        // Cancel sets false explicitly. Closing the window without a button also
                        // makes ShowDialog return false.
                        dialog.DialogResult = false;
                        dialog.Close();
                    };

                    //OK按鈕點擊事件
                    btn_OK.Click += (ss, ee) =>
                    {
                        dialog.DialogResult = true;
                        dialog.Close();
                    };

                    if (dialog.ShowDialog() == false)
                    {
                        // Rejecting puts the radio selection back to normal mode.
                        NormalMode.IsChecked = true;
                        return;
                    }
                    else
                    {
                        TimelapseMode_Checked();
                        // This branch is reached only when oldModeSwitch is false, so confirming
                        // always applies the default time-lapse and then opens the settings
                        // dialog.
                        if (oldModeSwitch != null && oldModeSwitch == false)
                            TimeLapseSetting_Click(this, new RoutedEventArgs());
                        // Later switches to time-lapse skip the prompt until normal mode sets this
                        // back to false.
                        oldModeSwitch = true;
                    }
                }
            }
            // Tells the feature settings page to refresh; this runs for normal mode and for a
            // confirmed switch.
            global_var.isRefreshFeatureSettings = true;
        }

        private void NormalMode_Checked()
        {
            // Needed because this method calls UpdateItems, which calls back here through
            // ModeSwitch_Checked. The guard ends that loop and blocks writes during a refresh.
            if (!isUpdate)
                return;
            
            
            TimelapsePanel.Visibility = Visibility.Collapsed;
            // A temporary settings control with ExclusiveIndex 0 is used only to read the interval
            // value that stands for normal recording.
            var tmp = new TimeLapseSettings(USBCamera.selectCamera.dpbInfo) { TimeLapse = { ExclusiveIndex = 0 } };
            int cur = tmp.TimeLapse.TimeLapseValue;
            USBCamera.selectCamera.dpbInfo.camera.SetTimelapse(cur);

            global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.TimeLapse, cur } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );

            // Re-enables the video settings controls and then rebuilds this page from the updated
            // cache.
            VideoSettingsEvents.RaiseVideoSettingsEnabledChanged(true);
            UpdateItems();
        }

        private void TimelapseMode_Checked()
        {
            // Hides every listed panel; the end of this method shows only the ones time-lapse mode
            // uses.
            InitAllCheckedVisibility();
            DevicePowerManagement.SelectedIndex = 0;
            // Power management is forced to 0 through its handler, which writes only when isUpdate
            // is true and the cached GYRO_WAKE differs.
            DevicePowerManagement_DropDownClosed(new object(), new EventArgs());

            var tmp = new TimeLapseSettings(USBCamera.selectCamera.dpbInfo);
            var timelapse = tmp.TimeLapse;
            // For example, a stored index of 0 becomes 1, while an index of 3 stays 3.
            timelapse.ExclusiveIndex = Math.Max(timelapse.ExclusiveIndex, 1); // first item is 0s (not allowed)
            USBCamera.selectCamera.dpbInfo.camera.SetTimelapse(timelapse.TimeLapseValue);
            
            global_var.GA4tracker.trackEventAsync(
                        new Dictionary<string, dynamic>() { { TrackingClasses_GA4.EventParameter.TimeLapse, timelapse.TimeLapseValue } },
                        TrackingClasses_GA4.EventName.DeviceSettings,
                        USBCamera.selectCamera.dpbInfo.camera.model
                        );

            // Disables the video settings controls while time-lapse is active.
            VideoSettingsEvents.RaiseVideoSettingsEnabledChanged(false);
            HRule1.Visibility = Visibility.Collapsed;
            ModeSwitchPanel.Visibility = Visibility.Visible;
            FreqPanel.Visibility = Visibility.Visible;
            TimelapsePanel.Visibility = Visibility.Visible;
            HWKeyResetPanel.Visibility = Visibility.Visible;
        }
    }
}
