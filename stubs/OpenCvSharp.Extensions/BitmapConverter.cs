// Stand-in for OpenCvSharp4.Extensions (not served): BitmapConverter.ToBitmap, done by
// encoding the Mat as BMP and reading it back with System.Drawing.
using System.Drawing;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Bitmap ToBitmap(Mat src)
        {
            // A Bitmap read from a stream needs the stream for its lifetime; a MemoryStream holds
            // no unmanaged resources, so it is left to the Bitmap.
            return new Bitmap(src.ToMemoryStream(".bmp"));
        }
    }
}
