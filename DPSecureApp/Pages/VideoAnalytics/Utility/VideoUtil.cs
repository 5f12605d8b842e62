using OpenCvSharp;
using System;
using System.Collections.Generic;

namespace DPSecureApp.Pages.VideoAnalytics.Utility
{
    /// <summary>
    /// Static helpers that apply image effects to OpenCV frames in place.
    /// </summary>
    public class VideoUtil
    {
        /// <summary>
        /// Blurs the region given by boxes inside frame and returns the same Mat; on any exception
        /// the frame is returned unchanged apart from whatever was already written.
        /// </summary>
        public static Mat BlurConverter(Mat frame, Rect boxes)
        {
            try
            {
                // A box reaching past the frame edge is cut to the part inside the frame.
                boxes &= new Rect(0, 0, frame.Width, frame.Height);
                // This Mat is a view onto frame's pixels, so the blur writes straight into the
                // source image.
                Mat mask = new Mat(frame, boxes);
                // Kernel size must be odd for GaussianBlur; 99x99 with sigma 30 gives a heavy
                // blur.
                Size size = new Size(99, 99);
                Cv2.GaussianBlur(mask, mask, size, 30, 0, BorderTypes.Reflect101);
                // Same region as boxes, taken by row and column ranges: rows Y..Y+Height, columns
                // X..X+Width.
                Mat subImg = frame.SubMat(boxes.Y, (boxes.Y + boxes.Height), boxes.X, (boxes.X + boxes.Width));
                mask.CopyTo(subImg);
                mask.Dispose();
                subImg.Dispose();
                return frame;
            }
            catch (Exception exp)
            {
                // A box wholly outside the frame throws here, and the frame comes back unchanged.
                Console.WriteLine(exp.Message);
                return frame;
            }
        }
    }
}
