using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static DriveProBody.DPBClass;

namespace DPSecureApp.Pages.Status
{
    /// <summary>
    /// The card's rename dialog: the label, and where the camera has them, its team-sync group
    /// (index 0 = off, else the group) and whether it leads the group (triggerHost.Tag 1 or 0).
    /// </summary>
    public partial class EditDeviceEnter : UserControl
    {
        private readonly USBCamera.DPBInfo dpbInfo;

        public EditDeviceEnter(USBCamera.DPBInfo dpbInfo)
        {
            InitializeComponent();
            this.dpbInfo = dpbInfo;
            DriveProBody.Settings settings = dpbInfo.camera.settings;

            // Groups 1 to 9 after "off", as the card shows them.
            Groupnumber.Items.Add(DPSecureApp.Resources.Resources.strOff);
            for (int group = 1; group <= 9; group++)
                Groupnumber.Items.Add(group.ToString());
            bool hasTeamSync = settings.TEAMSYNC == (int)IsEnableStatement.DISABLE || settings.TEAMSYNC == (int)IsEnableStatement.ENABLE;
            TeamSyncPanel.Visibility = hasTeamSync ? Visibility.Visible : Visibility.Collapsed;
            Groupnumber.SelectedIndex = settings.TEAMSYNC == (int)IsEnableStatement.ENABLE ? dpbInfo.camera.teamSyncGroup : 0;

            // The card never shows a leader for the DPB40A, so it is not offered here either.
            bool hasLeader = dpbInfo.camera.productname != "DPB40A" &&
                (settings.BLE_TRIGGER_HOST == (int)IsEnableStatement.DISABLE || settings.BLE_TRIGGER_HOST == (int)IsEnableStatement.ENABLE);
            bleTriggerPanel.Visibility = hasLeader ? Visibility.Visible : Visibility.Collapsed;
            triggerHost.IsChecked = settings.BLE_TRIGGER_HOST == (int)IsEnableStatement.ENABLE;
            triggerHost.Tag = triggerHost.IsChecked == true ? 1 : 0;
        }

        /// <summary>
        /// A label that is not blank, and plain ASCII unless the firmware stores other characters
        /// (DPBInfo.isSupportRussian).
        /// </summary>
        public bool IsValidInput
        {
            get
            {
                string label = DeviceBox.Text.Trim();
                return label.Length > 0 && (dpbInfo.isSupportRussian || label.All(c => c < 128));
            }
        }

        private void triggerHost_Click(object sender, RoutedEventArgs e)
        {
            triggerHost.Tag = triggerHost.IsChecked == true ? 1 : 0;
        }
    }
}
