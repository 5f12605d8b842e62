/*
 * A window that previews a report image; both buttons clear the image source before closing, and
 * pressing the left mouse button anywhere lets the user drag the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// ReportConfirm.xaml 的互動邏輯
    /// </summary>
    public partial class ReportConfirm : Window
    {
        public ReportConfirm(BitmapSource imageSource)
        {
            InitializeComponent();
            reportImage.Source = imageSource;
        }

        private void Confirm_Btn_Click(object sender, RoutedEventArgs e)
        {
            reportImage.Source = null;
            Close();
        }

        private void Cancel_Btn_Click(object sender, RoutedEventArgs e)
        {
            reportImage.Source = null;
            Close();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove needs the left button held down, which holds inside this handler.
            DragMove();
        }
    }
}
