using System.Windows.Media;

namespace DPSecureApp
{
    /// <summary>
    /// Shared brushes; frozen so any thread may use them.
    /// </summary>
    public static class customBrush
    {
        /// <summary>
        /// The red of error texts and icons (#FFBF1D2E, as the backup dialog's error text).
        /// </summary>
        public static readonly Brush ErrorRedBrush;

        static customBrush()
        {
            ErrorRedBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFBF1D2E"));
            ErrorRedBrush.Freeze();
        }
    }
}
