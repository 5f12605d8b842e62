using System.IO;
using NAudio.Wave;

namespace DPSecureApp
{
    /// <summary>
    /// Records one input device (a waveIn index) into a file, for the microphone test. The data is
    /// written as WAV (16-bit PCM): NAudio has no MP3 encoder of its own, so a file named .mp3 holds
    /// WAV data.
    /// </summary>
    public class VoiceRecorder
    {
        private readonly int waveInDeviceIndex;
        private readonly string filePath;
        private WaveInEvent waveIn;
        private WaveFileWriter writer;

        /// <summary>
        /// folder is used as given, so it must end with a separator.
        /// </summary>
        public VoiceRecorder(int waveInDeviceIndex, string folder, string fileName)
        {
            this.waveInDeviceIndex = waveInDeviceIndex;
            filePath = folder + fileName;
        }

        /// <summary>
        /// Throws when the device cannot be opened (e.g. no such index), so the caller can show its
        /// microphone error.
        /// </summary>
        public void StartRecording()
        {
            waveIn = new WaveInEvent { DeviceNumber = waveInDeviceIndex, WaveFormat = new WaveFormat(44100, 16, 1) };
            writer = new WaveFileWriter(filePath, waveIn.WaveFormat);
            waveIn.DataAvailable += (s, e) => writer.Write(e.Buffer, 0, e.BytesRecorded);
            // The writer is closed once the device has really stopped, so no buffer arrives after it.
            waveIn.RecordingStopped += (s, e) =>
            {
                writer.Dispose();
                waveIn.Dispose();
            };
            try
            {
                waveIn.StartRecording();
            }
            catch
            {
                // The file is released again, so a later test can write it.
                writer.Dispose();
                waveIn.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Stops the device; the file is closed when the recording has stopped.
        /// </summary>
        public void StopRecording()
        {
            waveIn?.StopRecording();
        }
    }
}
