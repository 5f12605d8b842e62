/*
 * Plain data holders for the video analytics pages. One is a generic frame record that pairs
 * encoded image bytes, a time label and a bitmap with a typed result. Another is a detection
 * record with score, timing, label and a pixel box. The last bundles an output path, start frame
 * positions, boxes and media metadata.
 */
using System.Collections.Generic;
using System.Drawing;
using OpenCvSharp;

namespace DPSecureApp.Pages.VideoAnalytics
{
    [System.Serializable]
    public class ExtractFrameInfo<T>
    {
        public byte[] ImageSource { get; set; }
        public string TimeText { get; set; }
        public Bitmap OriginImage { get; set; }
        public T Result { get; set; }
    }
    
    public class AWSData
    {
        public string pngPath { get; set; }
        public AWSResult result { get; set; }
    }

    public class AWSResult
    {
        public double Score { get; set; }
        public double TimeStamp { get; set; }
        public double FrameIndex { get; set; }
        public string Label { get; set; }
        public pngPosition Boundary { get; set; }
    }

    public class pngPosition
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class DataForRedact
    {
        public string savePath;
        public List<double> startFramePositions;
        public List<Rect> boxes;
        public FFmpeg.NET.MetaData metaData;
    }
}
