/*
 * Edits the camera's time-lapse settings through a TimeLapseClass object that is also the
 * control's DataContext. The constructor fills the interval combo box, then decodes the selected
 * camera's packed TIME_LAPSE integer into that object. Changes flow both ways: property-change
 * notifications from the object set the combo boxes' selected indices, and user selections write
 * back into the object. The isUpdate flag is false while values are loaded, so selection events
 * raised by loading are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace DPSecureApp.Pages.NewSettings
{
    public partial class TimeLapseSettings : UserControl
    {
        private USBCamera.DPBInfo DpbInfo { get; set; }

        /// <summary>
        /// Starts false, so selection events raised during construction are ignored; UpdateItems
        /// sets it false again while it copies device values in.
        /// </summary>
        bool isUpdate = new bool();
        private TimeLapseClass timeLapse;

        public TimeLapseClass TimeLapse
        {
            get { return timeLapse; }
        }

        /// <summary>
        /// Order matters: the combo box items must exist before UpdateItems runs, because the
        /// PropertyChanged handler sets their SelectedIndex when decoded values arrive.
        /// </summary>
        public TimeLapseSettings(USBCamera.DPBInfo dpbInfo)
        {
            this.InitializeComponent();
            InitAllChecked();
            UpdateTimelapseComboBox();

            DpbInfo = dpbInfo;
            timeLapse = new TimeLapseClass();
            // Subscribed before UpdateItems so the decoded values are pushed onto the combo boxes.
            timeLapse.PropertyChanged += TimeLapse_PropertyChanged;
            this.DataContext = timeLapse;

            UpdateItems();
            // Index 0 is the first interval item (strOff); any other index enables the record
            // settings.
            RecordSettingPanel.IsEnabled = (timeLapse.ExclusiveIndex != 0);
        }

        private void InitAllChecked()
        {
            // Clearing to -1 leaves the selectors blank until device values are decoded into them.
            DeviceTimeLapse.SelectedIndex = -1;
            StartHourSelector.SelectedIndex = -1;
            EndHourSelector.SelectedIndex = -1;
            RecordSettingPanel.IsEnabled = false;
        }

        private void UpdateItems()
        {
            isUpdate = false;
            // When no camera info is loaded, timeLapse keeps its initial values and the selectors
            // stay blank.
            if (USBCamera.selectCamera.dpbInfo != null)
            {
                DriveProBody.Settings s = USBCamera.selectCamera.dpbInfo.camera.settings;
                ParseDexToTimeLapseClass(timeLapse, s.TIME_LAPSE);
            }
            isUpdate = true;
        }

        /// <summary>
        /// The position of each item is the interval index stored in ExclusiveIndex, so items must
        /// stay in this order.
        /// </summary>
        private void UpdateTimelapseComboBox()
        {
            System.Collections.Generic.List<string> TimeLapseItems = new System.Collections.Generic.List<string>();
            TimeLapseItems.Add(DPSecureApp.Resources.Resources.strOff ?? "");
            TimeLapseItems.Add("5 " + DPSecureApp.Resources.Resources.strSeconds);
            TimeLapseItems.Add("15 " + DPSecureApp.Resources.Resources.strSeconds);
            TimeLapseItems.Add("30 " + DPSecureApp.Resources.Resources.strSeconds);
            TimeLapseItems.Add("1 " + DPSecureApp.Resources.Resources.strMins);
            TimeLapseItems.Add("5 " + DPSecureApp.Resources.Resources.strMins);
            TimeLapseItems.Add("10 " + DPSecureApp.Resources.Resources.strMins);
            TimeLapseItems.Add("60 " + DPSecureApp.Resources.Resources.strMins);

            // Clearing first keeps repeated calls from duplicating items; the hidden entries below
            // are collapsed rather than removed so that indices still line up with ExclusiveIndex.
            DeviceTimeLapse.Items.Clear();
            foreach (string str in TimeLapseItems)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = str;
                DeviceTimeLapse.Items.Add(item);
            }

            // hide Off, 15 s and 30 s
            foreach (int index in new int[] { 0, 2, 3 })
            {
                (DeviceTimeLapse.Items[index] as ComboBoxItem).Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Bits 20–24 give the end index, bits 15–19 the start index, bits 8–14 a weekday mask (bit
        /// 8 Sunday to bit 14 Saturday), and bits 0–3 the interval index; bits 4–7 are not read.
        /// Example: 0x1243E04 gives end 18, start 8, mask 0x3E (Monday to Friday) and interval
        /// index 4, the "1 min" item.
        /// </summary>
        private void ParseDexToTimeLapseClass(TimeLapseClass result, int unparsedata)
        {
            int EndTime = (unparsedata >> 20) & 0x1F;
            int StartTime = (unparsedata >> 15) & 0x1F;
            int WeekSetting = (unparsedata >> 8) & 0x7F;
            int ExclusiveIndex = (unparsedata >> 0) & 0xF;

            result.StartTime = StartTime;
            result.EndTime = EndTime;
            result.ExclusiveIndex = ExclusiveIndex;

            result.Sunday = (WeekSetting & 0x1) != 0;
            result.Monday = (WeekSetting & 0x2) != 0;
            result.Tuesday = (WeekSetting & 0x4) != 0;
            result.Wednesday = (WeekSetting & 0x8) != 0;
            result.Thursday = (WeekSetting & 0x10) != 0;
            result.Friday = (WeekSetting & 0x20) != 0;
            result.Saturday = (WeekSetting & 0x40) != 0;
        }

        /// <summary>
        /// Property names are matched as literal strings, so renaming a property in TimeLapseClass
        /// silently stops its selector from following it. The weekday flags have no case here.
        /// </summary>
        private void TimeLapse_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ExclusiveIndex":
                    DeviceTimeLapse.SelectedIndex = timeLapse.ExclusiveIndex;
                    break;
                case "StartTime":
                    StartHourSelector.SelectedIndex = timeLapse.StartTime;
                    break;
                case "EndTime":
                    EndHourSelector.SelectedIndex = timeLapse.EndTime;
                    break;
            }
        }

        /// <summary>
        /// Setting ExclusiveIndex raises PropertyChanged, which sets SelectedIndex back to the same
        /// value; the inequality check stops that round trip from writing again.
        /// </summary>
        private void DeviceTimeLapse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int now = DeviceTimeLapse.SelectedIndex;
            if (!isUpdate) return;
            if (timeLapse.ExclusiveIndex != now)
            {
                timeLapse.ExclusiveIndex = now;
                RecordSettingPanel.IsEnabled = (now != 0);
            }
        }

        private void StartHourSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isUpdate) return;
            int now = StartHourSelector.SelectedIndex;
            // Skips -1, which is what a cleared selection reports, so clearing never overwrites a
            // stored value.
            if (now >= 0 && timeLapse.StartTime != now) timeLapse.StartTime = now;
        }

        private void EndHourSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isUpdate) return;
            int now = EndHourSelector.SelectedIndex;
            if (now >= 0 && timeLapse.EndTime != now) timeLapse.EndTime = now;
        }
    }
}
