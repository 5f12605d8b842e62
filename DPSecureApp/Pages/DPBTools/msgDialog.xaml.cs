/*
 * Switches a message panel between display states by toggling StatusFrame, MsgFrame and MsgIcon.
 * Construction shows a gold warning triangle, finish and pass show a green OK icon, fail shows a
 * red close icon, and waiting shows the status frame with no icon. The async variants show the
 * status frame, wait and then return true without restoring anything, so the caller picks the next
 * state afterwards.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace DPSecureApp.Pages.DPBTools
{
    public partial class MsgDialog : UserControl
    {
        public MsgDialog()
        {
            InitializeComponent();

            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;

            // Construction starts in the warning state.
            waringButton_Click();

            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        public async Task<bool> OkButton_Click()
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Hidden;

            // Waits ten seconds with only the status frame visible; the message frame stays hidden
            // until another state method runs.
            await Task.Delay(10000);

            return true;
        }

        public void finishButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.EllipseStrokeThickness = 2;
            MsgIcon.IconData = System.Windows.Media.Geometry.Parse(global_var.OKIconData);
            MsgIcon.Foreground = System.Windows.Media.Brushes.Green;
        }

        public void passButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.EllipseStrokeThickness = 2;
            MsgIcon.IconData = System.Windows.Media.Geometry.Parse(global_var.OKIconData);
            MsgIcon.Foreground = System.Windows.Media.Brushes.Green;
        }

        public void failButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            MsgIcon.EllipseStrokeThickness = 2;
            MsgIcon.IconData = System.Windows.Media.Geometry.Parse(global_var.CloseIconData);
            // The fail state uses the close icon in the error red.
            MsgIcon.Foreground = customBrush.ErrorRedBrush;         
        }

        public async Task<bool> waitingButton_Click(int delay)
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;
            // delay is in milliseconds, as Task.Delay takes it; both frames stay visible during
            // the wait.
            await Task.Delay(delay);
            return true;
        }

        public void waitingButton_Click()
        {
            StatusFrame.Visibility = Visibility.Visible;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Hidden;
        }

        public void waringButton_Click()
        {
            StatusFrame.Visibility = Visibility.Hidden;
            MsgFrame.Visibility = Visibility.Visible;
            MsgIcon.Visibility = Visibility.Visible;
            // Zero thickness drops the ring that the finish, pass and fail states draw with
            // thickness 2.
            MsgIcon.EllipseStrokeThickness = 0;
            MsgIcon.IconData = System.Windows.Media.Geometry.Parse("M13,14H11V10H13M13,18H11V16H13M1,21H23L12,2L1,21Z");
            // Only this state sets the 30 by 30 icon size, and later states keep it because none
            // of them resets it.
            MsgIcon.IconHeight = 30;
            MsgIcon.IconWidth = 30;
            MsgIcon.Foreground = System.Windows.Media.Brushes.Gold;
        }
    }
}
