// Stand-in for the DriveProBody camera library (see DPBClass.cs): a camera's settings as the
// program reads them. Each value is the setting's combo index; -1 means the model lacks it.
// Each value is read from camera.ini when asked (key = the name below); the camera's Set* methods change them.
using System;

namespace DriveProBody
{
    public class Settings
    {
        internal static readonly string[] Names =
        {
            "AUTOMODE", "BLE_TRIGGER_HOST", "BLUETOOTH", "BUFFERAUDIO", "BUFFERLENGTH", "BUZZERSWITCH",
            "DATEFORMAT", "EIS", "FILEFORMAT", "GPS", "GYRO_WAKE", "HWKEY_RESET", "IRSWITCH", "LED",
            "LIGHTFREQ", "MICROPHONE", "POWERSAVING", "RECORDINGMODE", "RESOLUTION", "STEALTH",
            "TEAMSYNC", "TIMEFORMAT", "TIME_LAPSE", "TIME_ZONE", "VIBRATOR", "VIDEOLENGTH",
            "VIDEOLOOPRECORD", "VIDEOSTAMP", "VOICE_RECORDING", "VOICE_SAMPLERATE", "WATERMARK"
        };

        private readonly Func<string, int> read;

        internal Settings(Func<string, int> read)
        {
            this.read = read;
        }

        private int Get(string name)
        {
            return read(name);
        }

        public int AUTOMODE => Get("AUTOMODE");
        public int BLE_TRIGGER_HOST => Get("BLE_TRIGGER_HOST");
        public int BLUETOOTH => Get("BLUETOOTH");
        public int BUFFERAUDIO => Get("BUFFERAUDIO");
        public int BUFFERLENGTH => Get("BUFFERLENGTH");
        public int BUZZERSWITCH => Get("BUZZERSWITCH");
        public int DATEFORMAT => Get("DATEFORMAT");
        public int EIS => Get("EIS");
        public int FILEFORMAT => Get("FILEFORMAT");
        public int GPS => Get("GPS");
        public int GYRO_WAKE => Get("GYRO_WAKE");
        public int HWKEY_RESET => Get("HWKEY_RESET");
        public int IRSWITCH => Get("IRSWITCH");
        public int LED => Get("LED");
        public int LIGHTFREQ => Get("LIGHTFREQ");
        public int MICROPHONE => Get("MICROPHONE");
        public int POWERSAVING => Get("POWERSAVING");
        public int RECORDINGMODE => Get("RECORDINGMODE");
        public int RESOLUTION => Get("RESOLUTION");
        public int STEALTH => Get("STEALTH");
        public int TEAMSYNC => Get("TEAMSYNC");
        public int TIMEFORMAT => Get("TIMEFORMAT");
        public int TIME_LAPSE => Get("TIME_LAPSE");
        public int TIME_ZONE => Get("TIME_ZONE");
        public int VIBRATOR => Get("VIBRATOR");
        public int VIDEOLENGTH => Get("VIDEOLENGTH");
        public int VIDEOLOOPRECORD => Get("VIDEOLOOPRECORD");
        public int VIDEOSTAMP => Get("VIDEOSTAMP");
        public int VOICE_RECORDING => Get("VOICE_RECORDING");
        public int VOICE_SAMPLERATE => Get("VOICE_SAMPLERATE");
        public int WATERMARK => Get("WATERMARK");
    }
}
