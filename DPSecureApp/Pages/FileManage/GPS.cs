using DPSecureApp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace GPS
{
    /// <summary>
    /// A video's GPS track, one point a second. Segments holds the index where each run of fixed
    /// points starts; a point without a fix holds 10000 (see GPS.isEqualAbs10K).
    /// </summary>
    public class GPSInfo
    {
        public List<int> Segments = new List<int>();
        public List<double> latitude = new List<double>();
        public List<double> longitude = new List<double>();
    }

    /// <summary>
    /// Reads the track from the recording itself: the moov/udta atoms VGPS (latitude and longitude
    /// as float pairs, the first pair is what VideoMetaData takes as the file's position) and SGPS (the
    /// hemisphere, e.g. "NE" or "SW"). A file without them gives an empty track.
    /// </summary>
    public class GPS
    {
        public GPSInfo gpsInfo = new GPSInfo();

        public GPS(VideoInfoTable videoInfo)
        {
            byte[] vgps = null;
            string sgps = string.Empty;
            try
            {
                using (FileStream fs = new FileStream(videoInfo.URL, FileMode.Open, FileAccess.Read))
                using (BinaryReader br = new BinaryReader(fs))
                {
                    string group = "root";
                    long location = 0;
                    while (location + 8 <= fs.Length)
                    {
                        fs.Seek(location, SeekOrigin.Begin);
                        byte[] header = br.ReadBytes(8);
                        long size = ((long)header[0] << 24) | ((long)header[1] << 16) | ((long)header[2] << 8) | header[3];
                        string type = Encoding.ASCII.GetString(header, 4, 4);
                        int headerSize = 8;
                        if (size == 1)
                        {
                            byte[] large = br.ReadBytes(8);
                            size = 0;
                            for (int i = 0; i < 8; i++) { size = (size << 8) | large[i]; }
                            headerSize = 16;
                        }
                        if (size < headerSize)
                        {
                            break;
                        }
                        // As in VideoMetaData, the walk steps into moov, udta and udta's user atom.
                        if (type == "moov" || (group == "moov" && type == "udta") || (group == "udta" && type == "user"))
                        {
                            group = type == "user" ? group : type;
                            location += headerSize;
                            continue;
                        }
                        // A field's value follows a 4-byte text header, which VideoMetaData skips too.
                        if (group == "udta" && type == "VGPS")
                        {
                            fs.Seek(4, SeekOrigin.Current);
                            vgps = br.ReadBytes((int)size - headerSize - 4);
                        }
                        else if (group == "udta" && type == "SGPS")
                        {
                            fs.Seek(4, SeekOrigin.Current);
                            sgps = Encoding.ASCII.GetString(br.ReadBytes((int)size - headerSize - 4)).Split('\0')[0];
                        }
                        location += size;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return;
            }

            // Without a hemisphere the coordinates are not used, as in VideoMetaData.
            if (vgps == null || sgps.Length != 2)
            {
                return;
            }
            double latitudeSign = sgps[0] == 'S' ? -1 : 1;
            double longitudeSign = sgps[1] == 'W' ? -1 : 1;
            bool previousFixed = false;
            for (int i = 0; i + 8 <= vgps.Length; i += 8)
            {
                double lat = latitudeSign * BitConverter.ToSingle(vgps, i);
                double lng = longitudeSign * BitConverter.ToSingle(vgps, i + 4);
                bool isFixed = !isEqualAbs10K(lat) && !isEqualAbs10K(lng);
                if (isFixed && !previousFixed)
                {
                    gpsInfo.Segments.Add(gpsInfo.latitude.Count);
                }
                previousFixed = isFixed;
                gpsInfo.latitude.Add(lat);
                gpsInfo.longitude.Add(lng);
            }
        }

        /// <summary>
        /// True for the value a second without a fix holds: 10000 or -10000.
        /// </summary>
        public static bool isEqualAbs10K(double value)
        {
            return Math.Abs(value) == 10000;
        }
    }
}
