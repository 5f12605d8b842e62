/*
 * Binds four combo boxes to a camera's stealth, buzzer, LED and vibrator settings and writes user
 * changes back to the camera. UpdateItems, run from the constructor, clears every box and then
 * loads the indices from the currently selected camera's settings. A box is enabled, and its panel
 * shown, only when the stored value is non-negative. The isUpdate flag is false while that load
 * runs, and each DropDownClosed handler returns early until it becomes true. A handler sends a
 * value to the camera only when it differs from the stored setting, logs the change to two
 * trackers, and reports any failure instead of rethrowing it. Stealth on (index 1) forces the
 * other three boxes to index 0 and locks them.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Resources;
using System.Collections.Generic;
using DriveProBody;
using Sentry;
using System.Text;

namespace DPSecureApp.Pages.NewSettings
{
    public partial class StealthModeSettings : UserControl
    {
        /// <summary>
        /// Camera info passed to the constructor. Only the stealth handler reads and writes through
        /// it; UpdateItems and the other handlers go through USBCamera.selectCamera.dpbInfo.
        /// </summary>
        private USBCamera.DPBInfo DpbInfo;
        /// <summary>
        /// False while UpdateItems fills the boxes and true afterwards. While it is false, the
        /// handlers return without touching the camera.
        /// </summary>
        private bool isUpdate;

        public StealthModeSettings(USBCamera.DPBInfo dpbInfo)
        {
            InitializeComponent();
            DpbInfo = dpbInfo;
            // Runs after InitializeComponent so that the named combo boxes and panels exist before
            // they are filled.
            UpdateItems();
        }

        /// <summary>
        /// Puts every box into the no-selection state (-1) and hides every panel, so a setting the
        /// camera does not report leaves its row hidden.
        /// </summary>
        private void InitAllChecked()
        {
            DeviceBuzzer.SelectedIndex = -1;
            DeviceLED.SelectedIndex = -1;
            DeviceVibrator.SelectedIndex = -1;
            DeviceStealth.SelectedIndex = -1;
            BuzzerPanel.Visibility = Visibility.Collapsed;
            LedPanel.Visibility = Visibility.Collapsed;
            VibratorPanel.Visibility = Visibility.Collapsed;
            StealthPanel.Visibility = Visibility.Collapsed;            
        }

        /// <summary>
        /// A box with no selection is disabled, so the user cannot pick a value for a setting that
        /// was not loaded.
        /// </summary>
        private void UpdateComboBox(ComboBox comboBox)
        {
            if (comboBox.SelectedIndex == -1)
            {
                comboBox.IsEnabled = false;
            }
            else
            {
                comboBox.IsEnabled = true;
            }
        }

        private void UpdateElementVisibility(FrameworkElement element, int settingValue)
        {
            // A negative setting value hides the element, and zero or above shows it; for example,
            // LED = -1 collapses LedPanel and LED = 0 shows it.
            element.Visibility = settingValue < 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        void UpdateItems()
        {
            // Cleared first so that any event raised while the indices are assigned below is
            // ignored by the handlers.
            isUpdate = false;
            InitAllChecked();
            // With no selected camera, the boxes stay cleared and the panels stay hidden, as
            // InitAllChecked left them.
            if (USBCamera.selectCamera.dpbInfo != null)
            {
                DriveProBody.Settings settings = USBCamera.selectCamera.dpbInfo.camera.settings;

                // Each stored setting value is used directly as the item index in its box.
                DeviceBuzzer.SelectedIndex = settings.BUZZERSWITCH;
                DeviceLED.SelectedIndex = settings.LED;
                DeviceVibrator.SelectedIndex = settings.VIBRATOR;
                DeviceStealth.SelectedIndex = settings.STEALTH;

                // Enable state is set from the loaded indices first, and the stealth override
                // below must come after it so that its disabling is not undone.
                UpdateComboBox(DeviceStealth);
                UpdateComboBox(DeviceBuzzer);
                UpdateComboBox(DeviceLED);
                UpdateComboBox(DeviceVibrator);

                UpdateElementVisibility(StealthPanel, settings.STEALTH);
                UpdateElementVisibility(BuzzerPanel, settings.BUZZERSWITCH);
                UpdateElementVisibility(LedPanel, settings.LED);
                UpdateElementVisibility(VibratorPanel, settings.VIBRATOR);

                // Stealth on: the other three rows show index 0 and are locked, whatever values
                // the camera stored for them.
                if (DeviceStealth.SelectedIndex == 1)
                {
                    DeviceLED.SelectedIndex = 0;
                    DeviceBuzzer.SelectedIndex = 0;
                    DeviceVibrator.SelectedIndex = 0;

                    DeviceLED.IsEnabled = false;
                    DeviceBuzzer.IsEnabled = false;
                    DeviceVibrator.IsEnabled = false;
                }
            }
            // Only from here on do user changes reach the camera.
            isUpdate = true;
        }

        private void DeviceStealth_DropDownClosed(object sender, EventArgs e)
        {
            // Read before the try so that the catch block can include the chosen value in its
            // report.
            int select = DeviceStealth.SelectedIndex;
            try
            {
                if (isUpdate == false) return;

                // Re-selecting the current value sends nothing and logs nothing.
                if (DpbInfo.camera.settings.STEALTH != select)
                {
                    // The combo index is cast through ushort to the enum, so the item order in the
                    // box must match the enum's numeric values; for example, index 1 becomes enum
                    // value 1.
                    DpbInfo.camera.SetStealthMode((DPBClass.IsEnableStatement)(ushort)select);

                    // The event label is the action name plus the enum's name for the chosen
                    // value, tagged with the camera model.
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_StealthMode + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);
                    
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{ { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.StealthMode + " " + (DPBClass.IsEnableStatement)(ushort)select } }, TrackingClasses_GA4.EventName.DeviceSettings, USBCamera.selectCamera.dpbInfo.camera.model);
                    
                    // Stealth off: the other three boxes take back the values held in the selected
                    // camera's settings and are unlocked.
                    if (DeviceStealth.SelectedIndex == 0)
                    {
                        DeviceLED.SelectedIndex = USBCamera.selectCamera.dpbInfo.camera.settings.LED;
                        DeviceBuzzer.SelectedIndex = USBCamera.selectCamera.dpbInfo.camera.settings.BUZZERSWITCH;
                        DeviceVibrator.SelectedIndex = USBCamera.selectCamera.dpbInfo.camera.settings.VIBRATOR;

                        DeviceLED.IsEnabled = true;
                        DeviceBuzzer.IsEnabled = true;
                        DeviceVibrator.IsEnabled = true;
                    }
                    else
                    {
                        // Stealth on: the same lock as in UpdateItems, with index 0 shown in each
                        // of the other three boxes.
                        DeviceLED.SelectedIndex = 0;
                        DeviceBuzzer.SelectedIndex = 0;
                        DeviceVibrator.SelectedIndex = 0;

                        DeviceLED.IsEnabled = false;
                        DeviceBuzzer.IsEnabled = false;
                        DeviceVibrator.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the camera call or the tracking calls are reported, not rethrown.
                // The box keeps the user's choice even if the camera did not change.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_StealthMode + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);
                var text = "Set DeviceStealth Exception" + "\n" + ex.Message;
                // The same text goes to App Center as an Info.txt attachment and, below, to Sentry
                // as UTF-8 bytes under the same file name.
                var attachments = new[] { Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(text, "Info.txt") };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
                // Sentry receives the exception message as a message event, with the text attached
                // through the scope callback.
                SentrySdk.CaptureMessage(ex.Message,
                    configureScope: scope =>
                    {
                        scope.Level = SentryLevel.Warning;
                        // This text log will be attached
                        var allText = Encoding.UTF8.GetBytes(text);
                        scope.AddAttachment(allText, "Info.txt");
                    },
                level: SentryLevel.Info);
            }
        }

        /// <summary>
        /// Writes the LED setting through the selected camera, using the same guard,
        /// compare-then-set and tracking steps as the stealth handler. It does not check stealth
        /// mode itself; the lock relies on this box being disabled.
        /// </summary>
        private void DeviceLED_DropDownClosed(object sender, EventArgs e)
        {
            int select = DeviceLED.SelectedIndex;
            try
            {
                if (isUpdate == false) return;
                if (USBCamera.selectCamera.dpbInfo.camera.settings.LED != select)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetLEDStatus((DPBClass.IsEnableStatement)(ushort)select);

                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_LEDIndicator + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);
                    
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{ { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.LEDIndicator + " " + (DPBClass.IsEnableStatement)(ushort)select } }, TrackingClasses_GA4.EventName.DeviceSettings, USBCamera.selectCamera.dpbInfo.camera.model);
                }
            }
            catch (Exception ex)
            {
                // On failure, this handler reports to the first tracker, App Center and Sentry,
                // but sends no GA4 exception event.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_LEDIndicator + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);
                var text = "Set DeviceLED Exception" + "\n" + ex.Message;
                var attachments = new[] { Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(text, "Info.txt") };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
                SentrySdk.CaptureMessage(ex.Message,
                    configureScope: scope =>
                    {
                        scope.Level = SentryLevel.Warning;
                        // This text log will be attached
                        var allText = Encoding.UTF8.GetBytes(text);
                        scope.AddAttachment(allText, "Info.txt");
                    },
                level: SentryLevel.Info);
            }
        }

        /// <summary>
        /// Buzzer counterpart of the LED handler, compared against the stored BUZZERSWITCH value.
        /// </summary>
        private void DeviceBuzzer_DropDownClosed(object sender, EventArgs e)
        {
            int select = DeviceBuzzer.SelectedIndex;
            try
            {
                if (isUpdate == false) return;
                if (USBCamera.selectCamera.dpbInfo.camera.settings.BUZZERSWITCH != select)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetBuzzerStatus((DPBClass.IsEnableStatement)(ushort)select);

                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_Buzzer + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);
                    
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{ { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.Buzzer + " " + (DPBClass.IsEnableStatement)(ushort)select } }, TrackingClasses_GA4.EventName.DeviceSettings, USBCamera.selectCamera.dpbInfo.camera.model);
                }
            }
            catch (Exception ex)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_Buzzer + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);

                // Unlike the stealth and LED handlers, a failure here also sends a GA4 exception
                // event naming the buzzer and the chosen value.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> {{ TrackingClasses_GA4.EventParameter.ExcDeviceSettings, TrackingClasses_GA4.ExcDeviceSettings.Buzzer + " " + (DPBClass.IsEnableStatement)(ushort)select } }, TrackingClasses_GA4.EventName.Exception, USBCamera.selectCamera.dpbInfo.camera.model);

                var text = "Set DeviceBuzzer Exception" + "\n" + ex.Message;
                var attachments = new[] { Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(text, "Info.txt") };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
                SentrySdk.CaptureMessage(ex.Message,
                    configureScope: scope =>
                    {
                        scope.Level = SentryLevel.Warning;
                        // This text log will be attached
                        var allText = Encoding.UTF8.GetBytes(text);
                        scope.AddAttachment(allText, "Info.txt");
                    },
                level: SentryLevel.Info);
            }
        }

        /// <summary>
        /// Vibrator counterpart of the LED handler, compared against the stored VIBRATOR value.
        /// </summary>
        private void DeviceVibrator_DropDownClosed(object sender, EventArgs e)
        {
            int select = DeviceVibrator.SelectedIndex;
            try
            {
                if (isUpdate == false) return;
                if (USBCamera.selectCamera.dpbInfo.camera.settings.VIBRATOR != select)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetVibratorStatus((DPBClass.IsEnableStatement)(ushort)select);

                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_Vibrator + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);
                    
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>{ { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.Vibrator + " " + (DPBClass.IsEnableStatement)(ushort)select } }, TrackingClasses_GA4.EventName.DeviceSettings, USBCamera.selectCamera.dpbInfo.camera.model);
                }
            }
            catch (Exception ex)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_Vibrator + " " + (DPBClass.IsEnableStatement)(ushort)select, USBCamera.selectCamera.dpbInfo.camera.model);

                // Like the buzzer handler, this also sends a GA4 exception event, here naming the
                // vibrator and the chosen value.
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object> {{ TrackingClasses_GA4.EventParameter.ExcDeviceSettings, TrackingClasses_GA4.ExcDeviceSettings.Vibrator + " " + (DPBClass.IsEnableStatement)(ushort)select } }, TrackingClasses_GA4.EventName.Exception, USBCamera.selectCamera.dpbInfo.camera.model);

                var text = "Set DeviceVibrator Exception" + "\n" + ex.Message;
                var attachments = new[] { Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(text, "Info.txt") };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
                SentrySdk.CaptureMessage(ex.Message,
                    configureScope: scope =>
                    {
                        scope.Level = SentryLevel.Warning;
                        // This text log will be attached
                        var allText = Encoding.UTF8.GetBytes(text);
                        scope.AddAttachment(allText, "Info.txt");
                    },
                level: SentryLevel.Info);
            }
        }
    }
}
