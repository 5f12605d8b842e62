/*
 * Builds minimal MP4 files from hand-made atoms: ftyp, then moov holding mvhd and udta, then free.
 * It checks that VideoMetaData.ParseMetaData reads the udta fields into its properties. It also
 * checks that parsing a file without udta resets values left from the previous file, and that an
 * atom with a size of zero ends the walk. The assembly attribute turns off parallel test runs for
 * every test class here, because the other classes share static state and environment variables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VelvoVia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DPSecureApp.Tests
{
    public class MetaDataTests
    {
        // An MP4 atom: 4-byte big-endian size, 4-byte type, payload.
        public static byte[] Atom(string type, params byte[][] payload)
        {
            // The size counts the 8-byte header, so an atom with a 4-byte body gets size 12,
            // written as 00 00 00 0C.
            byte[] body = payload.SelectMany(p => p).ToArray();
            byte[] size = BitConverter.GetBytes(body.Length + 8);
            // BitConverter writes in host byte order; on a little-endian host, reversing the bytes
            // gives the big-endian order MP4 uses.
            Array.Reverse(size);
            return size.Concat(Encoding.ASCII.GetBytes(type)).Concat(body).ToArray();
        }

        // A udta field: the camera's fields carry a 4-byte text header (length, language) before
        // the value, which VideoMetaData skips.
        public static byte[] Field(string type, byte[] value) => Atom(type, new byte[4], value);

        /// <summary>
        /// Strings end with a zero byte, the same way the camera's text fields do.
        /// </summary>
        public static byte[] Text(string s) => Encoding.ASCII.GetBytes(s + "\0");

        /// <summary>
        /// Latitude comes first, then longitude, each as a 4-byte float in host byte order.
        /// </summary>
        public static byte[] Gps(float lat, float lon) => BitConverter.GetBytes(lat).Concat(BitConverter.GetBytes(lon)).ToArray();

        public static string WriteMp4(string folder, string name, params byte[][] udtaAtoms)
        {
            string path = Path.Combine(folder, name);
            // The udta fields sit inside moov after mvhd, and a free atom follows moov, so the
            // parser has to step over atoms on either side.
            byte[] file = Atom("ftyp", Text("isom")).Concat(Atom("moov", Atom("mvhd", new byte[16]), Atom("udta", udtaAtoms))).Concat(Atom("free", new byte[8])).ToArray();
            File.WriteAllBytes(path, file);
            return path;
        }

        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dps-meta-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void ParseMetaData_ReadsGpsCategoryOwnerAndSerial()
        {
            string path = WriteMp4(NewFolder(), "a.MP4",
                Field("VGPS", Gps(25.5f, 121.25f)), Field("SGPS", Text("SW")), Field("CATE", Text("Traffic")),
                Field("USER", Text("Officer 7")), Field("SNSN", Text("SN0001")), Field("FLAG", new byte[] { 10 }));

            VideoMetaData meta = new VideoMetaData();
            meta.ParseMetaData(path);

            // With SGPS set to "SW", both coordinates are expected to come back with a leading
            // minus sign, using the current culture's float format.
            Assert.Equal("-" + 25.5f.ToString(), meta.GPSLatitude);
            Assert.Equal("-" + 121.25f.ToString(), meta.GPSLongitude);
            Assert.Equal("Traffic", meta.Category);
            Assert.Equal("Officer 7", meta.AgentID);
            Assert.Equal("SN0001", meta.SerialNumber);
            Assert.Equal("A", meta.Flag);
        }

        [Fact]
        public void ParseMetaData_MissingUdtaLeavesEverythingEmptyAndClearsTheLastFile()
        {
            string folder = NewFolder();
            VideoMetaData meta = new VideoMetaData();
            // The same instance is reused on the next file, to show that values do not carry over.
            meta.ParseMetaData(WriteMp4(folder, "a.MP4", Field("CATE", Text("Traffic"))));
            Assert.Equal("Traffic", meta.Category);

            string bare = Path.Combine(folder, "b.MP4");
            // This file's moov has no udta atom.
            File.WriteAllBytes(bare, Atom("ftyp", Text("isom")).Concat(Atom("moov", Atom("mvhd", new byte[16]))).ToArray());
            meta.ParseMetaData(bare);

            Assert.Equal(string.Empty, meta.Category);
            Assert.Equal(string.Empty, meta.GPSLatitude);
        }

        [Fact]
        public void ParseMetaData_ZeroSizeAtomEndsTheWalk()
        {
            // The header is complete, but its size of 0 gives the walk nothing to advance by.
            byte[] zero = { 0, 0, 0, 0, (byte)'F', (byte)'R', (byte)'E', (byte)'E' };
            // USER comes before the zero-size atom and CATE after it, so only USER should be read.
            string path = WriteMp4(NewFolder(), "a.MP4", Field("USER", Text("Officer 7")), zero, Field("CATE", Text("Traffic")));

            VideoMetaData meta = new VideoMetaData();
            meta.ParseMetaData(path);

            Assert.Equal("Officer 7", meta.AgentID);
            Assert.Equal(string.Empty, meta.Category);

            // The 64-bit size marker with an extended size of 0: the walk stops there too, and
            // a hang fails the wait instead of blocking the run.
            byte[] zero64 = { 0, 0, 0, 1, (byte)'F', (byte)'R', (byte)'E', (byte)'E', 0, 0, 0, 0, 0, 0, 0, 0 };
            path = WriteMp4(NewFolder(), "b.MP4", Field("USER", Text("Officer 7")), zero64, Field("CATE", Text("Traffic")));
            meta = new VideoMetaData();
            // The parse runs on another task with a 10-second limit, so a walk that never advances
            // fails the assertion instead of hanging the test run.
            Assert.True(Task.Run(() => meta.ParseMetaData(path)).Wait(10000));
            Assert.Equal("Officer 7", meta.AgentID);
            Assert.Equal(string.Empty, meta.Category);
        }
    }
}
