/*
 * Tests the video-analytics helpers. It parses a pbtxt label map, samples frames from clips made
 * with the ffmpeg command-line tool, and checks that a truncated AVI gives null entries. It also
 * checks that BlurConverter changes pixels only inside a box clipped to the frame. The frame tests
 * start ffmpeg as a process, so they need it on the path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DPSecureApp.Pages.VideoAnalytics;
using DPSecureApp.Pages.VideoAnalytics.Utility;
using OpenCvSharp;
using Xunit;

namespace DPSecureApp.Tests
{
    public class SmartDetectionTests
    {
        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sd-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static void Ffmpeg(string arguments)
        {
            // -y overwrites existing output. Standard error is redirected so its text can serve as
            // the failure message.
            using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-hide_banner -loglevel error -y " + arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is read to the end before waiting, so a full pipe cannot leave
                // ffmpeg blocked while the test waits for it to exit.
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.True(p.ExitCode == 0, err);
            }
        }

        // A 320x240, 30 fps test pattern of the given length (s), with a tone when asked.
        private static string MakeVideo(string dir, string name, double seconds, bool audio = false)
        {
            string path = Path.Combine(dir, name);
            // The invariant culture writes 2.5 as "2.5" rather than "2,5", and the output path is
            // quoted so a space in the path does not split the argument.
            Ffmpeg("-f lavfi -i testsrc=size=320x240:rate=30 " + (audio ? "-f lavfi -i sine=frequency=440 -c:a aac " : "") +
                   "-t " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture) + " -pix_fmt yuv420p \"" + path + "\"");
            return path;
        }

        [Fact]
        public void PbtxtParser_ReadsTheLabelMap()
        {
            string dir = TempDir();
            string file = Path.Combine(dir, "label_map.pbtxt");
            File.WriteAllLines(file, new[]
            {
                "item {", "  name: \"face\"", "  id: 1", "  display_name: \"face\"", "}",
                "item {", "  name: \"mask\"", "  id: 2", "  display_name: \"masked face\"", "}",
            });

            PbtxtItems items = Model.PbtxtParser.ParsePbtxtFile(file);

            Assert.Equal(new[] { 1, 2 }, items.items.Select(i => i.id));
            Assert.Equal(new[] { "face", "mask" }, items.items.Select(i => i.name));
            // The second item's display_name differs from its name, which shows that the two
            // fields are read separately.
            Assert.Equal("masked face", items.items[1].display_name);
        }

        [Fact]
        public void GetRawFrame_SamplesAbout2_3FramesASecond()
        {
            string video = MakeVideo(TempDir(), "clip.mp4", 2);
            // Setting videoPath is all that GetRawFrame needs for these tests.
            Model model = new Model { videoPath = video };

            List<RawPredictResult> frames = model.GetRawFrame().ToList();

            // 60 frames, one sample every 30 / 2.3 = 13.04 frames: 0, 13.04, 26.09, 39.13, 52.17.
            Assert.Equal(5, frames.Count);
            Assert.All(frames, f => Assert.Equal(30, f.Fps));
            Assert.Equal(39.13, frames[3].FramePos, 2);
            // Frames keep the source size of 320x240 and are not resized.
            Assert.All(frames, f => Assert.Equal(new Size(320, 240), f.Frame.Size()));
        }

        [Fact]
        public void GetRawFrame_FailedReadYieldsOnlyNull()
        {
            // An AVI cut short still reports its full frame count, so the later seeks fail to read.
            string dir = TempDir();
            string video = MakeVideo(dir, "clip.avi", 2);
            byte[] bytes = File.ReadAllBytes(video);
            // Only the first half of the bytes is kept, so the later frames are gone.
            File.WriteAllBytes(video, bytes.Take(bytes.Length / 2).ToArray());
            Model model = new Model { videoPath = video };

            List<RawPredictResult> frames = model.GetRawFrame().ToList();

            // A failed read produces a null entry rather than ending the sequence, so callers must
            // check each entry.
            Assert.Contains(null, frames);
            Assert.All(frames.Where(f => f != null), f => Assert.False(f.Frame.Empty()));
        }

        [Fact]
        public void BlurConverter_BlursOnlyInsideTheBox()
        {
            using (Mat frame = new Mat(120, 160, MatType.CV_8UC3))
            using (Mat before = new Mat())
            {
                // Random noise means any blur is sure to change pixels inside the box.
                Cv2.Randu(frame, Scalar.All(0), Scalar.All(255));
                frame.CopyTo(before);
                Rect box = new Rect(40, 30, 50, 40);

                VideoUtil.BlurConverter(frame, box);

                using (Mat diff = new Mat())
                {
                    Cv2.Absdiff(frame, before, diff);
                    // Indexing with a Rect returns a view that shares memory with diff, so SetTo
                    // below zeroes those pixels in diff itself. After that, any remaining nonzero
                    // value must lie outside the box.
                    using (Mat inside = diff[box])
                    {
                        Assert.True(Cv2.Sum(inside).Val0 > 0);
                        inside.SetTo(Scalar.All(0));
                    }
                    // Reshape(1) turns the three channels into one, because CountNonZero accepts
                    // only a single channel.
                    Assert.Equal(0, Cv2.CountNonZero(diff.Reshape(1)));
                }

                // A box reaching past the frame blurs its part inside the frame.
                frame.CopyTo(before);
                // The box covers x 140 to 190 and y 100 to 140. On the 160x120 frame that clips to
                // the 20x20 region at (140, 100) checked below.
                VideoUtil.BlurConverter(frame, new Rect(140, 100, 50, 40));
                using (Mat diff = new Mat())
                {
                    Cv2.Absdiff(frame, before, diff);
                    using (Mat inside = diff[new Rect(140, 100, 20, 20)])
                    {
                        Assert.True(Cv2.Sum(inside).Val0 > 0);
                        inside.SetTo(Scalar.All(0));
                    }
                    Assert.Equal(0, Cv2.CountNonZero(diff.Reshape(1)));
                }

                // A box wholly outside the frame leaves the frame as it was.
                frame.CopyTo(before);
                // The box starts at (200, 150), past both edges of the 160x120 frame, so it has no
                // part inside the frame.
                VideoUtil.BlurConverter(frame, new Rect(200, 150, 50, 40));
                using (Mat diff = new Mat())
                {
                    Cv2.Absdiff(frame, before, diff);
                    Assert.Equal(0, Cv2.CountNonZero(diff.Reshape(1)));
                }
            }
        }
    }
}
