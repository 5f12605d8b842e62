/*
 * Shows and edits the selected camera's video stamp, date format, time format and watermark
 * settings. UpdateItems runs when LayoutUpdated finds the global refresh flag set. It clears the
 * combo boxes, copies their indices straight from the camera's Settings and enables or collapses
 * the dependent panels, with the static isUpdate flag blocking the DropDownClosed handlers until
 * it finishes. Each handler compares the chosen index with the stored setting and, only when they
 * differ, calls the camera's setter and sends Gtracker and GA4tracker events. The date and time
 * handlers also catch failures and report them to App Center and Sentry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.AppCenter.Crashes;
using Sentry;
using DriveProBody;

namespace DPSecureApp.Pages.NewSettings
{
    public partial class VideoStampSettings : UserControl
    {
        /// <summary>
        /// Static, so it is shared by every instance: one instance's UpdateItems suppresses the
        /// handlers of all of them until it completes. Handlers do nothing until the first
        /// successful UpdateItems.
        /// </summary>
        static bool isUpdate = new bool();

        public VideoStampSettings()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// LayoutUpdated fires often; the global flag is cleared before UpdateItems runs, so each
        /// refresh request triggers one reload, and only the first listener to see the flag acts on
        /// it.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.isRefreshFeatureSettings == true)
            {
                global_var.isRefreshFeatureSettings = false;
                UpdateItems();
            }
        }

        /// <summary>
        /// Resets everything so no stale values remain visible if UpdateItems returns early after
        /// calling this.
        /// </summary>
        private void InitAllChecked()
        {
            DeviceTimeFormat.SelectedIndex = -1;
            DeviceDateFormat.SelectedIndex = -1;
            VideoStamp.SelectedIndex = -1;
            VideoWaterMark.SelectedIndex = -1;
            WaterMarkPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// A -1 index means no value was loaded for that setting, so the box is disabled rather
        /// than left editable and empty.
        /// </summary>
        private void UpdateComboBox(System.Windows.Controls.ComboBox comboBox)
        {
            if (comboBox.SelectedIndex == -1)
            {
                comboBox.IsEnabled = false;
                return;
            }
            comboBox.IsEnabled = true;
        }

        private void UpdateItems()
        {
            isUpdate = false;

            InitAllChecked();

            int count = USBCamera.CamerasList.Count;

            // Returning here leaves isUpdate false, so every handler stays inert until a later
            // refresh finds a camera.
            if (count <= 0 || USBCamera.selectCamera.dpbInfo == null) return;

            DPBClass.DPBCamera camera = USBCamera.selectCamera.dpbInfo.camera;
            // The whole control is disabled when the camera's diskStatus is false.
            this.IsEnabled = camera.diskStatus;

            DriveProBody.Settings settings = camera.settings;

            // Setting values are used directly as item indices, so the item order in each combo
            // box must match the device's encoding.
            VideoStamp.SelectedIndex = settings.VIDEOSTAMP;
            DeviceTimeFormat.SelectedIndex = settings.TIMEFORMAT;
            DeviceDateFormat.SelectedIndex = settings.DATEFORMAT;
            VideoWaterMark.SelectedIndex = settings.WATERMARK;

            UpdateComboBox(VideoStamp);
            UpdateComboBox(DeviceTimeFormat);
            UpdateComboBox(DeviceDateFormat);
            // The watermark option is hidden when no watermark value is present (negative) or when
            // the packed time-lapse value yields an interval index above 0.
            if (settings.WATERMARK < 0 || USBCamera.GetTimeLapseExclusiveIndex(settings.TIME_LAPSE) > 0)
            {
                WaterMarkPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                WaterMarkPanel.Visibility = System.Windows.Visibility.Visible;
            }

            // With the stamp off (index 0), the three dependent panels are disabled and the
            // watermark box shows index 0. Only the display changes here; nothing is written to
            // the camera.
            if (VideoStamp.SelectedIndex == 0)
            {
                WaterMarkPanel.IsEnabled = false;
                DateFmtPanel.IsEnabled = false;
                TimeFmtPanel.IsEnabled = false;
                VideoWaterMark.SelectedIndex = 0;
            }
            else
            {
                WaterMarkPanel.IsEnabled = true;
                DateFmtPanel.IsEnabled = true;
                TimeFmtPanel.IsEnabled = true;
            }

            // Set last so that the SelectedIndex assignments above are not taken for user choices.
            isUpdate = true;
        }

        /// <summary>
        /// DropDownClosed fires even when the user picks nothing new, so the comparison with the
        /// stored TIMEFORMAT avoids writing the same value again. The index is read before the try
        /// block so the catch can report it.
        /// </summary>
        private void DeviceTimeFormat_DropDownClosed(object sender, EventArgs e)
        {
            int now = DeviceTimeFormat.SelectedIndex;
            try
            {
                if (!isUpdate) return;
                if (USBCamera.selectCamera.dpbInfo.camera.settings.TIMEFORMAT != now)
                {
                    // The combo box index is cast straight to the TIMEFORMAT enum, relying on the
                    // item order matching the enum values.
                    USBCamera.selectCamera.dpbInfo.camera.SetTimeFormat((DriveProBody.DPBClass.TIMEFORMAT)now);
                    // The event text is the action name plus the enum member's name. The same
                    // value is sent to both trackers, tagged with the camera model.
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_TimeFormat + " " + ((DriveProBody.DPBClass.TIMEFORMAT)((UInt16)now)).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.TimeFormat, ((DriveProBody.DPBClass.TIMEFORMAT)((UInt16)now)).ToString() } }, TrackingClasses_GA4.EventName.VideoStamp, USBCamera.selectCamera.dpbInfo.camera.model);
                }
            }
            catch (Exception err)
            {
                // The exception is reported, not rethrown: it goes to a tracker event, to App
                // Center as an error with an Info.txt text attachment, and to Sentry as an
                // Error-level message with the same text attached. The combo box keeps the user's
                // choice.
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_TimeFormat + " " + ((DriveProBody.DPBClass.TIMEFORMAT)((UInt16)now)).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                var errorMessage = "Set DeviceTimeFormat Exception.\n" + err.Message;
                var attachments = new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"), };
                Crashes.TrackError(err, null, attachments);
                SentrySdk.CaptureMessage(err.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var src = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(src, "Info.txt");
                });
            }
        }

        /// <summary>
        /// Follows the same pattern as the time-format handler: it compares the index with the
        /// stored DATEFORMAT, writes through SetDateFormat, tracks the change and reports failures
        /// the same way.
        /// </summary>
        private void DeviceDateFormat_DropDownClosed(object sender, EventArgs e)
        {
            int now = DeviceDateFormat.SelectedIndex;
            try
            {
                if (!isUpdate) return;
                if (USBCamera.selectCamera.dpbInfo.camera.settings.DATEFORMAT != now)
                {
                    USBCamera.selectCamera.dpbInfo.camera.SetDateFormat((DriveProBody.DPBClass.DATEFORMAT)now);
                    global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_DateFormat + " " + ((DriveProBody.DPBClass.DATEFORMAT)((UInt16)now)).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                    global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.DateFormat, ((DriveProBody.DPBClass.DATEFORMAT)((UInt16)now)).ToString() } }, TrackingClasses_GA4.EventName.VideoStamp, USBCamera.selectCamera.dpbInfo.camera.model);
                }
            }
            catch (Exception err)
            {
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Exception, TrackingClasses.Action.Settings_DateFormat + " " + ((DriveProBody.DPBClass.DATEFORMAT)((UInt16)now)).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                var errorMessage = "Set DeviceDateFormat Exception.\n" + err.Message;
                var attachments = new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"), };
                Crashes.TrackError(err, null, attachments);
                SentrySdk.CaptureMessage(err.Message, configureScope =>
                {
                    configureScope.Level = SentryLevel.Error;
                    var src = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(src, "Info.txt");
                });
            }
        }

        /// <summary>
        /// Has no try/catch, so an exception from SetVideoStamp or the tracking calls leaves this
        /// handler uncaught.
        /// </summary>
        private void VideoStamp_DropDownClosed(object sender, EventArgs e)
        {
            int now = VideoStamp.SelectedIndex;
            if (!isUpdate) return;
            if (USBCamera.selectCamera.dpbInfo.camera.settings.VIDEOSTAMP != now)
            {
                // The index goes through UInt16 into IsEnableStatement, so index 0 and 1 map to
                // that enum's members with those values.
                USBCamera.selectCamera.dpbInfo.camera.SetVideoStamp((DriveProBody.DPBClass.IsEnableStatement)((UInt16)now));
                // Turning the stamp off disables the dependent panels and shows watermark 0
                // without writing the watermark to the camera. Turning it on restores the
                // WATERMARK value currently held in the camera settings.
                if (VideoStamp.SelectedIndex == 0)
                {
                    WaterMarkPanel.IsEnabled = false;
                    DateFmtPanel.IsEnabled = false;
                    TimeFmtPanel.IsEnabled = false;
                    VideoWaterMark.SelectedIndex = 0;
                }
                else
                {
                    VideoWaterMark.SelectedIndex = USBCamera.selectCamera.dpbInfo.camera.settings.WATERMARK;
                    WaterMarkPanel.IsEnabled = true;
                    DateFmtPanel.IsEnabled = true;
                    TimeFmtPanel.IsEnabled = true;
                }
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_VideoStamp + " " + ((DriveProBody.DPBClass.IsEnableStatement)((UInt16)now)).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.VideoStamp + " " + ((DriveProBody.DPBClass.IsEnableStatement)((UInt16)now)).ToString() } }, TrackingClasses_GA4.EventName.VideoStamp, USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }

        /// <summary>
        /// Mirrors VideoStamp_DropDownClosed but touches no other controls; only a changed index is
        /// written and tracked.
        /// </summary>
        private void VideoWaterMark_DropDownClosed(object sender, EventArgs e)
        {
            int now = VideoWaterMark.SelectedIndex;
            if (!isUpdate) return;
            if (USBCamera.selectCamera.dpbInfo.camera.settings.WATERMARK != now)
            {
                USBCamera.selectCamera.dpbInfo.camera.SetWaterMark((DriveProBody.DPBClass.IsEnableStatement)((UInt16)now));
                global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Settings, TrackingClasses.Action.Settings_Watermark + " " + ((DriveProBody.DPBClass.IsEnableStatement)((UInt16)now)).ToString(), USBCamera.selectCamera.dpbInfo.camera.model);
                global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>() { { TrackingClasses_GA4.EventParameter.ClickEvent, TrackingClasses_GA4.SettingsItem.Watermark + " " + ((DriveProBody.DPBClass.IsEnableStatement)((UInt16)now)).ToString() } }, TrackingClasses_GA4.EventName.VideoStamp, USBCamera.selectCamera.dpbInfo.camera.model);
            }
        }
    }
}
