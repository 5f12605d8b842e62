// Stand-in for AForge.Video.DirectShow (DirectShow capture device, not served; the device is not
// rebuilt): the source starts and stops but delivers no frames, so the program shows its own
// "webcam occupied" hint after its 3 s wait.
using System.Diagnostics;
using AForge.Video;

namespace AForge.Video.DirectShow
{
    public class VideoCaptureDevice
    {
        private readonly string monikerString;

        public VideoCaptureDevice(string deviceMoniker)
        {
            monikerString = deviceMoniker;
        }

#pragma warning disable 0067 // never raised: there is no capture device behind this source
        public event NewFrameEventHandler NewFrame;
#pragma warning restore 0067

        public bool IsRunning { get; private set; }

        public void Start()
        {
            IsRunning = true;
            Trace.WriteLine("Video capture stand-in started (no frames): " + monikerString);
        }

        public void Stop()
        {
            IsRunning = false;
        }

        /// <summary>There is no capture thread to wait for.</summary>
        public void WaitForStop()
        {
        }
    }
}
