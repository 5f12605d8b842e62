/*
 * Prepares a WebView2 control with a browser user data folder under local application data,
 * creating the folder if it is missing. It then binds the control to an environment that uses that
 * folder.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System;

namespace DPSecureApp
{
    public static class Util
    {
        public static async Task SettingCoreWebView2(WebView2 webView2, string savePath)
        {
            var userDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), savePath);
            if (!Directory.Exists(userDataFolder))
            {
                Directory.CreateDirectory(userDataFolder);
            }
            // Passing null for the browser folder selects the installed WebView2 runtime. Callers
            // must await this method before using webView2.CoreWebView2.
            CoreWebView2Environment cwv2Environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, new CoreWebView2EnvironmentOptions());
            await webView2.EnsureCoreWebView2Async(cwv2Environment);
        }
    }
}
