/*
 * A WPF tile that shows one extracted frame with its time label and keeps the item index, frame
 * position and face box it stands for. The data constructor decodes the bytes through LoadImage
 * and copies FrameIndex and Boundary from the prediction. The check box dims or restores the image
 * only while the static VideoAnalyticsPanel.isRedactionMode flag is set.
 */
using OpenCvSharp;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// PhotoGrid.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class PhotoGrid : UserControl
    {
        public int index;
        public double framePos;
        /// <summary>
        /// Stays a zero-size box at the origin for tiles built with the parameterless constructor.
        /// </summary>
        public OpenCvSharp.Rect box = new OpenCvSharp.Rect() { X = 0, Y = 0 , Width = 0 , Height = 0};
        public bool IsRedactionMode { get; set; }
        public PhotoGrid(byte[] bitmapSource, string timeText, int itemIndex, FacePredictResult result)
        {
            InitializeComponent();
            ExtractPhoto.Source = LoadImage(bitmapSource);
            FrameTime.Text = timeText;
            index = itemIndex;
            framePos = result.FrameIndex;
            box = result.Boundary;
            IsRedactionMode = false;
        }

        public PhotoGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Applies the same 0.75 level a checked tile gets, without consulting the redaction flag.
        /// </summary>
        public void SetOpacity()
        {
            ExtractPhoto.Opacity = 0.75;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (VideoAnalyticsPanel.isRedactionMode)
            {
                ExtractPhoto.Opacity = 0.75;
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (VideoAnalyticsPanel.isRedactionMode)
            {
                ExtractPhoto.Opacity = 1;
            }
        }

        /// <summary>
        /// Returns null for null or empty input. OnLoad caching makes the decoder read the whole
        /// stream during EndInit, so the bitmap stays valid after the using block disposes the
        /// MemoryStream. Freeze then makes it read-only and usable across threads.
        /// </summary>
        internal static System.Windows.Media.Imaging.BitmapImage LoadImage(byte[] imageData)
        {
            if (imageData == null || imageData.Length == 0) return null;
            var image = new System.Windows.Media.Imaging.BitmapImage();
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
