/*
 * Sends commands from C# to the map page loaded in one shared WebView2 control. Each WebViewRoute
 * method formats a call to one of the page's JavaScript functions and passes it to
 * ExecuteScriptAsync without awaiting the returned task. The bool result therefore only reports
 * whether building and sending the call threw; an error inside the page script never reaches these
 * catch blocks.
 */
using System.Data.SQLite;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Win32.TaskScheduler;
using DPSecureApp;
using System.Management;
using System.Net.NetworkInformation;
using DPSecureApp.Pages.FileManage;
using DPSecureApp.BackUpProc;
using System.IO.Packaging;
using System.Globalization;

namespace DPSecureApp.Pages.FileManage
{
    public class MapBrowser
    {
        /// <summary>
        /// Static, so every method below drives this same control. The page loaded into it, such as
        /// the one from LoadGoogleMapScriptText, must define each function called.
        /// </summary>
        static public WebView2 routeWebView2 = new WebView2();

        public class WebViewRoute
        {
            /// <summary>
            /// paremeter[0] is latitude and paremeter[1] is longitude. An array shorter than two
            /// throws inside the try and yields false, and the invariant culture keeps the decimal
            /// separator a dot.
            /// </summary>
            public static bool SetVehicle(object[] paremeter)
            {
                try
                {
                    string scriptText = string.Format(CultureInfo.InvariantCulture, "SetVehicle({0},{1});",
                        paremeter[0], paremeter[1]);
                    routeWebView2.ExecuteScriptAsync(scriptText);
                }
                catch
                {
                    return false;
                }

                return true;
            }

            public static bool SetCenter(object[] paremeter)
            {
                try
                {
                    string scriptText = string.Format(CultureInfo.InvariantCulture, "SetCenter({0},{1});",
                        paremeter[0], paremeter[1]);
                    routeWebView2.ExecuteScriptAsync(scriptText);
                }
                catch
                {
                    return false;
                }

                return true;
            }

            public static bool ResetMarker()
            {
                try
                {
                    string scriptText = "resetMarker();";
                    routeWebView2.ExecuteScriptAsync(scriptText);
                }
                catch
                {
                    return false;
                }
                return true;
            }

            public static bool LoseSignal()
            {
                try
                {
                    string scriptText = "LoseSignal();";
                    routeWebView2.ExecuteScriptAsync(scriptText);
                }
                catch
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// number selects the polyline function: AddPoint(2, {25.03, 121.56}) sends
            /// AddPoint2(25.03,121.56). The page only defines AddPoint0 up to one below the count
            /// it was generated with.
            /// </summary>
            public static bool AddPoint(int number, object[] paremeter)
            {
                try
                {
                    string scriptText = string.Format(CultureInfo.InvariantCulture, "AddPoint{0}({1},{2});", 
                        number, paremeter[0], paremeter[1]);
                    routeWebView2.ExecuteScriptAsync(scriptText);
                }
                catch
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// option is inserted as raw JavaScript text, so "true" gives the polyline the
            /// highlighted style and "false" gives it the lighter one.
            /// </summary>
            public static bool SetPolyline(int number, string option)
            {
                try
                {
                    string scriptText = string.Format(CultureInfo.InvariantCulture, "SetPolyline{0}Options({1});",
                        number, option);
                    routeWebView2.ExecuteScriptAsync(scriptText);
                }
                catch
                {
                    return false;
                }

                return true;
            }
        };
    }
}
