// Stand-in for FFmpeg.NET (not served): a small working Engine that runs the ffmpeg program
// it is given. ExecuteAsync runs ffmpeg with the caller's arguments; GetMetaDataAsync reads the
// stream bit rates from what "ffmpeg -i <file>" prints (for video, the file's where its stream line has none).
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace FFmpeg.NET
{
    public class Engine
    {
        private readonly string ffmpegPath;

        public Engine(string ffmpegPath)
        {
            this.ffmpegPath = ffmpegPath;
        }

        /// <summary>Raised when ffmpeg ends with a non-zero exit code; the message is its last error line.</summary>
        public event EventHandler<ConversionErrorEventArgs> Error;

        public async Task ExecuteAsync(string arguments, CancellationToken cancellationToken)
        {
            var (exitCode, errorText) = await RunAsync(arguments, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            if (exitCode != 0)
            {
                string lastLine = errorText.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault() ?? "ffmpeg exited with code " + exitCode;
                Error?.Invoke(this, new ConversionErrorEventArgs(new Exception(lastLine)));
            }
        }

        /// <summary>Returns null when ffmpeg finds no video stream in the file.</summary>
        public async Task<MetaData> GetMetaDataAsync(MediaFile mediaFile)
        {
            // With no output file ffmpeg only prints the input's streams and exits with an error.
            var (_, info) = await RunAsync("-hide_banner -i \"" + mediaFile.path + "\"", CancellationToken.None);
            Match video = Regex.Match(info, @"Stream #.*?: Video: (.*)");
            if (!video.Success)
                return null;
            Match audio = Regex.Match(info, @"Stream #.*?: Audio: (.*)");
            // An AVI's video stream line often carries no kb/s; "Duration: ..., bitrate: 531 kb/s" does.
            Match container = Regex.Match(info, @"Duration: .*?bitrate: (.*)");
            return new MetaData
            {
                VideoData = new MetaData.StreamData { BitRateKbs = BitRateKbs(video.Groups[1].Value) ?? (container.Success ? BitRateKbs(container.Groups[1].Value) : null) },
                AudioData = audio.Success ? new MetaData.StreamData { BitRateKbs = BitRateKbs(audio.Groups[1].Value) } : null
            };
        }

        // "..., 1920x1080, 4000 kb/s, 30 fps, ..." gives 4000; null when the stream line has no bit rate.
        private static int? BitRateKbs(string streamLine)
        {
            Match m = Regex.Match(streamLine, @"(\d+) kb/s");
            return m.Success ? int.Parse(m.Groups[1].Value) : (int?)null;
        }

        // Runs ffmpeg to its end and returns its exit code and everything it wrote to stderr.
        private async Task<(int, string)> RunAsync(string arguments, CancellationToken cancellationToken)
        {
            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo(ffmpegPath, arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardInput = true,
                    RedirectStandardError = true
                };
                process.Start();
                // ffmpeg reads keys from stdin; closing it keeps a prompt from waiting forever.
                process.StandardInput.Close();
                using (cancellationToken.Register(() => { try { process.Kill(); } catch (InvalidOperationException) { } }))
                {
                    string errorText = await process.StandardError.ReadToEndAsync();
                    await Task.Run(() => process.WaitForExit());
                    return (process.ExitCode, errorText);
                }
            }
        }
    }

    public class MediaFile
    {
        internal readonly string path;

        public MediaFile(string path)
        {
            this.path = path;
        }
    }

    public class MetaData
    {
        public StreamData VideoData { get; set; }
        /// <summary>Null when the file has no audio stream.</summary>
        public StreamData AudioData { get; set; }

        public class StreamData
        {
            public int? BitRateKbs { get; set; }
        }
    }

    public class ConversionErrorEventArgs : EventArgs
    {
        public ConversionErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
