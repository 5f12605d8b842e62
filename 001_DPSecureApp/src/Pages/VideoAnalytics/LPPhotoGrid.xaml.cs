using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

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
            ExtractPhoto.Source = LoadImage(bitmapSource);
            FrameTime.Text = timeText;
            index = itemIndex;
            framePos = result.FrameIndex;
        }

        private static BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new BitmapImage();
            using (var mem = new MemoryStream(imageData))
            {
                mem.Position = 0;
                image.BeginInit();
                image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = null;
                image.StreamSource = mem;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }
    }
}
