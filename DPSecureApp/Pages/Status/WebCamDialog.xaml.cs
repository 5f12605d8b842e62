/*
 * Shows the progress of a webcam switch: callers set UpdateWebCamDialogUI to a status, and the
 * dialog applies the matching label, image, stop-panel and spinner changes on its UI thread. The
 * stop button hides the hosting frame rather than this control itself.
 */
using FirstFloor.ModernUI.Windows.Controls;
using DPSecureApp.Resources;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.Status
{
    public partial class WebCamDialog : UserControl
    {
        public enum Webcam_Switching_Status : Int16
        {
            ERR = -1,
            CMPLT,
            WAITING,
        };

        public WebCamDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assumes the control sits directly inside a ModernFrame; with any other parent the cast
        /// yields null and the next line throws.
        /// </summary>
        private void BtnWebcamStop_Click(object sender, RoutedEventArgs e)
        {
            ModernFrame parent = Parent as ModernFrame;
            parent.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Write-only. Dispatcher.Invoke lets callers set it from a background thread, blocking
        /// them until the UI update has run. Values outside the three members change nothing.
        /// </summary>
        public Webcam_Switching_Status UpdateWebCamDialogUI
        {
            set
            {
                switch (value)
                {
                    case Webcam_Switching_Status.ERR:
                        Dispatcher.Invoke(() =>
                        {
                            WebcamStatus.Content = DPSecureApp.Resources.Resources.strErr;
                            WebcamStopPanel.Visibility = Visibility.Visible;
                            DeviceImg.Visibility = Visibility.Visible;
                            ProgressRing.IsActive = false;
                        });
                        break;

                    case Webcam_Switching_Status.CMPLT:
                        Dispatcher.Invoke(() =>
                        {
                            WebcamStatus.Content = DPSecureApp.Resources.Resources.strComplete;
                            WebcamStopPanel.Visibility = Visibility.Visible;
                            DeviceImg.Visibility = Visibility.Visible;
                            ProgressRing.IsActive = false;
                        });
                        break;

                    // While switching, the stop panel and image are hidden but keep their layout
                    // space, and the ring spins.
                    case Webcam_Switching_Status.WAITING:
                        Dispatcher.Invoke(() =>
                        {
                            WebcamStatus.Content = DPSecureApp.Resources.Resources.strSwitching;
                            WebcamStopPanel.Visibility = Visibility.Hidden;
                            DeviceImg.Visibility = Visibility.Hidden;
                            ProgressRing.IsActive = true;
                        });
                        break;
                }
                return;
            }
        }
    }
}
