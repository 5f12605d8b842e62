// Replacement for Microsoft.WindowsAPICodePack.Shell's ShellFile (WindowsAPICodePack, not served):
// the File Manager shows a photo as its extra-large shell thumbnail. Here the image file is decoded
// to a BitmapSource that fits in the extra-large thumbnail box (1024 x 1024, never enlarged).
// Files with no image decoder (videos) or that cannot be decoded give no thumbnail (null).
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
    {
        private ShellFile(string path)
        {
            Thumbnail = new ShellThumbnail(path);
        }

        public ShellThumbnail Thumbnail { get; }

        public static ShellFile FromFilePath(string path)
        {
            return new ShellFile(path);
        }
    }

    public class ShellThumbnail
    {
        private const int ExtraLargeSize = 1024;

        private readonly string path;

        internal ShellThumbnail(string path)
        {
            this.path = path;
        }

        public BitmapSource ExtraLargeBitmapSource
        {
            get { return Decode(ExtraLargeSize); }
        }

        private BitmapSource Decode(int size)
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Only the header is read here, to learn the picture's size.
                    var decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                    BitmapFrame frame = decoder.Frames[0];
                    int width = frame.PixelWidth;
                    int height = frame.PixelHeight;

                    stream.Position = 0;
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    // Setting one side keeps the aspect ratio; the longer side is fitted to the box.
                    if (width >= height && width > size)
                    {
                        image.DecodePixelWidth = size;
                    }
                    else if (height > width && height > size)
                    {
                        image.DecodePixelHeight = size;
                    }
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            catch (NotSupportedException)
            {
                // No decoder for this file type (a video, for one).
                return null;
            }
            catch (FileFormatException)
            {
                return null;
            }
        }
    }
}
