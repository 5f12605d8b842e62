using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.NewTools
{
    /// <summary>
    /// The tools NewTools shows in its frame: firmware upgrade, password, format and factory reset.
    /// NewTools sets which of them are shown for the selected camera.
    /// </summary>
    public partial class ToolsPanel : UserControl
    {
        public ToolsPanel()
        {
            InitializeComponent();
        }

        private void ResetBtn_Click(object sender, RoutedEventArgs e)
        {
            ForgotPassword.ForgotPasswordFlow(USBCamera.selectCamera.dpbInfo);
        }
    }
}
