using System.Windows.Controls;

namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// Licence plate thumbnail: the plate twin of PhotoGrid (no redaction check box).
    /// </summary>
    public partial class LPPhotoGrid : UserControl
    {
        /// <summary>
        /// Row position of this thumbnail among the plate items, set from the constructor's
        /// itemIndex.
        /// </summary>
        public int index;
        public double framePos;

        public LPPhotoGrid(byte[] bitmapSource, string timeText, int itemIndex, LPPredictResult result)
        {
            InitializeComponent();
            ExtractPhoto.Source = PhotoGrid.LoadImage(bitmapSource);
            FrameTime.Text = timeText;
            index = itemIndex;
            framePos = result.FrameIndex;
        }
    }
}
