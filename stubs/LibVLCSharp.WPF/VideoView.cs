// Stand-in for LibVLCSharp.WPF (not served; the video renderer is not rebuilt): a ContentControl
// that holds the MediaPlayer of the served LibVLCSharp package. XAML children (the overlay Canvas)
// become its content. No video picture is drawn.
using System;
using System.Windows.Controls;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WPF
{
    public class VideoView : ContentControl, IDisposable
    {
        public MediaPlayer MediaPlayer { get; set; }

        /// <summary>There is no video surface to release; the MediaPlayer belongs to the caller.</summary>
        public void Dispose()
        {
        }
    }
}
