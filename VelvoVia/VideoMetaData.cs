/*
 * Reads a QuickTime/MP4-style atom layout from a video file and fills string properties with
 * device metadata stored in user-data atoms. retriveAtomData walks the file's atoms in order,
 * reading each 4-byte big-endian size and 4-byte type. It steps inside moov and udta containers
 * and records atoms into three dictionaries by group. ParseMetaData resets the properties, opens
 * the file and runs that walk. It then reads the payload of each atom named in a fixed list that
 * is present in the udta dictionary and converts it into one property. Any failure leaves the
 * affected properties as empty strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VelvoVia
{
    public class VideoMetaData
    {
        /// <summary>
        /// Flag, Trigger and WirelessDualCam hold the hex text of a payload's first byte; the two
        /// GPS properties hold float text, possibly prefixed with "-".
        /// </summary>
        public string Category { get; private set; }
        public string AgentID { get; private set; }
        public string SerialNumber { get; private set; }
        public string Flag { get; private set; }
        public string Trigger { get; private set; }
        public string GPSLatitude { get; private set; }
        public string GPSLongitude { get; private set; }
        public string WirelessDualCam { get; private set; }
        public string DeviceModel { get; private set; }
        /// <summary>
        /// Keyed by four-character atom type; only the first atom of each type in a group is kept,
        /// and all three maps are rebuilt on every walk.
        /// </summary>
        private Dictionary<string, AtomStructure> RootAtomData = new Dictionary<string, AtomStructure>();
        private Dictionary<string, AtomStructure> MoovAtomData = new Dictionary<string, AtomStructure>();
        private Dictionary<string, AtomStructure> UdtaAtomData = new Dictionary<string, AtomStructure>();

        public VideoMetaData()
        {
            initVideoMetaData();
        }

        /// <summary>
        /// Clears every property so a failed or partial parse never leaves values from an earlier
        /// file.
        /// </summary>
        private void initVideoMetaData()
        {
            Category = string.Empty;
            AgentID = string.Empty;
            SerialNumber = string.Empty;
            Flag = string.Empty;
            Trigger = string.Empty;
            GPSLatitude = string.Empty;
            GPSLongitude = string.Empty;
            WirelessDualCam = string.Empty;
            DeviceModel = string.Empty;
        }

        /// <summary>
        /// location is the offset of the atom's type field, four bytes after the atom's start, and
        /// group is the container group that was current when the atom was read.
        /// </summary>
        private class AtomStructure
        {
            public long location { get; set; } = 0;
            public long size { get; set; } = 0;
            public string type { get; set; } = string.Empty;
            public string group { get; set; } = string.Empty;
        }

        /// <summary>
        /// Returns true when it reaches a zero-size atom or ends exactly at the file length, and
        /// false on an unreadable header, a non-positive extended size, or a walk that overruns the
        /// file.
        /// </summary>
        private bool retriveAtomData(FileStream fs)
        {
            long location = 0;
            string fileAtomGroup = "root";
            // Fresh dictionaries keep atoms from a previous file from mixing with this one.
            RootAtomData = new Dictionary<string, AtomStructure>();
            MoovAtomData = new Dictionary<string, AtomStructure>();
            UdtaAtomData = new Dictionary<string, AtomStructure>();
            do
            {
                try
                {
                    long size = 0;
                    // The upper four bytes stay zero, so a 32-bit size placed in the low half
                    // always converts to a non-negative long.
                    byte[] longbyteData = { 0, 0, 0, 0, 0, 0, 0, 0 };
                    byte[] typebyteData = { 0, 0, 0, 0 };

                    fs.Seek(location, SeekOrigin.Begin);
                    // Bytes 00 00 00 18 land in indices 4 to 7; reversed on a little-endian
                    // machine, ToInt64 yields 24.
                    for (int i = 0; i < 4; i++) { longbyteData[i + 4] = Convert.ToByte(fs.ReadByte()); }
                    if (BitConverter.IsLittleEndian) { Array.Reverse(longbyteData); }
                    size = BitConverter.ToInt64(longbyteData, 0);
                    Array.Reverse(longbyteData);

                    // A size of zero ends the walk with success, as such an atom runs to the end
                    // of the file.
                    if (size == 0)
                    {
                        return true;
                    }
                    else if(size == 1)
                    {
                        // A size of one means a 64-bit size follows the type at offset 8; it is
                        // placed in the low half of a 16-byte buffer so the reversed first eight
                        // bytes give the value.
                        longbyteData = new byte[16];
                        fs.Seek(location + 8, SeekOrigin.Begin);
                        for (int i = 0; i < 8; i++) { longbyteData[i + 8] = Convert.ToByte(fs.ReadByte()); }
                        if (BitConverter.IsLittleEndian) { Array.Reverse(longbyteData); }
                        size = BitConverter.ToInt64(longbyteData, 0);
                        Array.Reverse(longbyteData);
                        // A zero or negative extended size would not move the walk forward, so
                        // the walk stops here.
                        if (size <= 0) { return false; }
                    }

                    fs.Seek(location + 4, SeekOrigin.Begin);
                    for (int i = 0; i < 4; i++) { typebyteData[i] = Convert.ToByte(fs.ReadByte()); }
                    // Names with bytes above 0x7F depend on this decoding, so ParseMetaData must
                    // build its lookup names with the same encoding.
                    string typestring = System.Text.Encoding.Default.GetString(typebyteData);

                    if (!string.IsNullOrEmpty(typestring))
                    {
                        AtomStructure m = new AtomStructure
                        {
                            location = location + 4,
                            size = size,
                            type = typestring,
                            group = fileAtomGroup
                        };
                        // The group only changes when a container is entered, so atoms after a
                        // container's end are still recorded under that container's group.
                        if (fileAtomGroup == "root")
                        {
                            if (!RootAtomData.ContainsKey(typestring))
                            { RootAtomData.Add(typestring, m); }
                        }
                        else if (fileAtomGroup == "moov")
                        {
                            if (!MoovAtomData.ContainsKey(typestring))
                            { MoovAtomData.Add(typestring, m); }
                        }
                        else if (fileAtomGroup == "udta")
                        {
                            if (!UdtaAtomData.ContainsKey(typestring))
                            { UdtaAtomData.Add(typestring, m); }
                        }
                    }

                    // Stepping only 8 bytes moves past a container's header to its first child
                    // instead of skipping the container.
                    if (typestring == "moov" || typestring == "udta")
                    {
                        location += 8;
                        fileAtomGroup = typestring;
                    }
                    else if (fileAtomGroup == "udta" && typestring == "user")
                    {
                        location += 8;
                    }
                    else
                    {
                        // Any other atom is skipped whole: an atom of size 24 at offset 0 moves
                        // the walk to 24.
                        location += size;
                    }

                }
                catch
                {
                    // A header that cannot be read would be read again forever.
                    return false;
                }
            } while (location < fs.Length);

            // With a file length of 100, an atom at 90 claiming size 20 leaves location at 110, so
            // the walk reports failure.
            if (location > fs.Length)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// All errors are swallowed, so callers can tell what was found only by which properties
        /// are non-empty.
        /// </summary>
        public void ParseMetaData(string Path)
        {
            initVideoMetaData();
            // Built with Encoding.Default, like the keys in retriveAtomData, so the dictionary
            // lookups match.
            string ModelAtomName = Encoding.Default.GetString(new byte[]{ 0xA9, 0x69, 0x6E, 0x66});
            string OSAtomName = Encoding.Default.GetString(new byte[] { 0xA9, 0x66, 0x6D, 0x74 });
            try
            {
                using (FileStream fs = new FileStream(Path, FileMode.Open, FileAccess.Read))
                {
                    // The lookups below use whatever atoms were recorded before the walk stopped,
                    // whatever it returned.
                    retriveAtomData(fs);
                    // Both moov at the root and udta inside it are required; otherwise every
                    // property stays empty.
                    if (!RootAtomData.ContainsKey("moov"))
                    { return; }
                    if (!MoovAtomData.ContainsKey("udta"))
                    { return; }
                    // VGPS comes before SGPS because SGPS adds signs to the coordinates that VGPS
                    // has just written.
                    List<string> atomNames = new List<string>{ "FLAG", "TRIG", "VGPS", "SGPS", "CATE", "USER", "SNSN", "DUAL" , ModelAtomName, OSAtomName };
                    foreach (string eachAtomName in atomNames )
                    {
                        string data = string.Empty;
                        int dataindex = 0;
                        AtomStructure m;
                        if(UdtaAtomData.TryGetValue(eachAtomName, out m))
                        {
                            try
                            {
                                // Sizes beyond int range make Convert.ToInt32 throw, and the catch
                                // below then skips this atom; reading starts 8 bytes after the
                                // type field, 12 bytes into the atom.
                                int datasize = Convert.ToInt32(m.size) - 8;
                                // Negative lengths, or lengths that would run past the end of the
                                // file, skip the atom.
                                if (datasize < 0 || datasize > fs.Length - (m.location + 8))
                                {
                                    continue;
                                }
                                byte[] bytedata = new byte[datasize];
                                fs.Seek(m.location + 8, SeekOrigin.Begin);
                                for (int i = 0; i < datasize; i++)
                                {
                                    // ReadByte returns -1 at end of file, which Convert.ToByte
                                    // rejects by throwing, and the atom is skipped.
                                    int tmpbyte = fs.ReadByte();
                                    bytedata[i] = Convert.ToByte(tmpbyte);
                                }
                                switch (eachAtomName)
                                {
                                    case "FLAG":
                                        // A first byte of 0x0A gives "A", with no leading zero; an
                                        // empty payload throws on bytedata[0] and leaves Flag
                                        // empty.
                                        Flag = bytedata[0].ToString("X");
                                        break;
                                    case "TRIG":
                                        Trigger = bytedata[0].ToString("X");
                                        break;
                                    case "VGPS":
                                        // Latitude then longitude, as two 4-byte floats in machine
                                        // byte order; ToString formats them with the current
                                        // culture.
                                        byte[] latbyteData = { 0, 0, 0, 0 };
                                        byte[] longbyteData = { 0, 0, 0, 0 };
                                        Array.Copy(bytedata, 0, latbyteData, 0, 4);
                                        Array.Copy(bytedata, 4, longbyteData, 0, 4);
                                        float lat = BitConverter.ToSingle(latbyteData, 0);
                                        float longt = BitConverter.ToSingle(longbyteData, 0);
                                        GPSLatitude = lat.ToString();
                                        GPSLongitude = longt.ToString();
                                        break;
                                    case "SGPS":
                                        // The hemisphere text is cut at its first NUL: S negates
                                        // latitude and W negates longitude, so "SW" turns "12.5"
                                        // into "-12.5". Empty text clears both values, and unknown
                                        // text leaves them unchanged.
                                        data = Encoding.Default.GetString(bytedata);
                                        dataindex = data.IndexOf("\0");
                                        if (dataindex != -1) { data = data.Substring(0, dataindex); }
                                        if (string.IsNullOrEmpty(data))
                                        {
                                            GPSLatitude = string.Empty;
                                            GPSLongitude = string.Empty;
                                        }
                                        else if (data == "NE")
                                        {
                                            GPSLatitude = GPSLatitude;
                                            GPSLongitude = GPSLongitude;
                                        }
                                        else if (data == "NW")
                                        {
                                            GPSLatitude = GPSLatitude;
                                            GPSLongitude = "-" + GPSLongitude;
                                        }
                                        else if (data == "SE")
                                        {
                                            GPSLatitude = "-" + GPSLatitude;
                                            GPSLongitude = GPSLongitude;
                                        }
                                        else if (data == "SW")
                                        {
                                            GPSLatitude = "-" + GPSLatitude;
                                            GPSLongitude = "-" + GPSLongitude;
                                        }
                                        break;
                                    case "CATE":
                                        // Text atoms are cut at the first NUL, since their payload
                                        // may carry padding.
                                        data = Encoding.Default.GetString(bytedata);
                                        dataindex = data.IndexOf("\0");
                                        if (dataindex != -1) { data = data.Substring(0, dataindex); }
                                        Category = data;
                                        break;
                                    case "USER":
                                        data = Encoding.Default.GetString(bytedata);
                                        dataindex = data.IndexOf("\0");
                                        if (dataindex != -1) { data = data.Substring(0, dataindex); }
                                        AgentID = data;
                                        break;
                                    case "SNSN":
                                        data = Encoding.Default.GetString(bytedata);
                                        dataindex = data.IndexOf("\0");
                                        if (dataindex != -1) { data = data.Substring(0, dataindex); }
                                        SerialNumber = data;
                                        break;
                                    case "DUAL":
                                        // Same hex rule as Flag: a first byte of 0x01 gives "1".
                                        WirelessDualCam = bytedata[0].ToString("X");
                                        break;
                                    default:
                                        // The model name is not a constant, so it cannot be a case
                                        // label and is matched here.
                                        if (eachAtomName.Equals(ModelAtomName))
                                        {
                                            data = Encoding.Default.GetString(bytedata);
                                            dataindex = data.IndexOf("\0");
                                            if (dataindex != -1) { data = data.Substring(0, dataindex); }
                                            DeviceModel = data;
                                        }
                                        break;

                                }
                            }
                            catch
                            {
                                // Do Nothing
                                continue;
                            }
                        }
                    }

                    fs.Close();
                }
            }
            catch
            {
                // Do Nothing
            }
        }
    }
}
