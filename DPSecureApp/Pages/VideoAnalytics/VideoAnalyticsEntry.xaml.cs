/*
 * Hosts a single VideoAnalyticsPanel inside the FrameVideoAnalyticsPanel content host; the
 * visibility-change handler does nothing.
 */
using System.Windows;
using System.Windows.Controls;


namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// Interaction logic for VideoAnalyticsEntry.xaml
    /// </summary>
    public partial class VideoAnalyticsEntry : UserControl
    {
        /// <summary>
        /// Created with this control, so the panel and its state last as long as the entry does.
        /// </summary>
        private VideoAnalyticsPanel videoAnalyticsPanel = new VideoAnalyticsPanel();
        public VideoAnalyticsEntry()
        {
            InitializeComponent();
            FrameVideoAnalyticsPanel.Content = videoAnalyticsPanel;
        }

        private void FrameVideoAnalyticsPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
