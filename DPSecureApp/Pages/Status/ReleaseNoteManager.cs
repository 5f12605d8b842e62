/*
 * Keeps a model name plus local and web checksum strings as static fields shared app-wide.
 */
using System.Security.Cryptography;
using System.Windows.Forms;

namespace DPSecureApp.Pages.Status
{
    class ReleaseNoteManager
    {
        public static string DeviceModel = "ReleaseNote";
        public static string localXmlChecksum = "";
        public static string webXmlChecksum = "";
    }
}
