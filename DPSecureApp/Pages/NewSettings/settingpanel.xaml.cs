/*
 * WPF user control whose layout-update handler watches slot 3 of a shared flag array and, when
 * set, clears it and reloads three settings display names from the resource strings.
 */
using DPSecureApp.Resources;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.NewSettings
{
    /// <summary>
    /// Interaction logic for settingpanel.xaml
    /// </summary>
    public partial class SettingPanel : UserControl
    {
        public SettingPanel()
        {
            // This call is required by the designer.

            InitializeComponent();
        }

        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            if (global_var.resx_update[3])
            {
                // Clearing the flag first means later layout passes skip the reassignment until
                // something sets slot 3 again.
                global_var.resx_update[3] = false;

                DeviceSettings1.DisplayName = DPSecureApp.Resources.Resources.strDeviceSetting;
                VideoSettings.DisplayName = DPSecureApp.Resources.Resources.strVideoSetting;
                VideoStampSettings.DisplayName = DPSecureApp.Resources.Resources.strStamp;
            }
        }
    }
}
