using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace DPSecureApp
{
    /// <summary>
    /// Device helpers for the cards and preferences: open a camera's storage in Explorer, and the
    /// stored form of the default password.
    /// </summary>
    public static class DeviceMgt
    {
        /// <summary>
        /// Opens Explorer on the folder, e.g. "X:" for a camera's storage.
        /// </summary>
        public static void OpenFolder(string folder)
        {
            Process.Start("explorer.exe", folder + "\\");
        }

        /// <summary>
        /// The default password is kept only to be compared with what is typed again, never read
        /// back, so it is stored as its SHA-256 (upper-case hex).
        /// </summary>
        public static string Encypt(string text)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
            }
        }
    }
}
