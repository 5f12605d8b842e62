/*
 * Shows the app version and decides whether a newer tool version published on the web calls for an
 * upgrade reminder. The result is stored in global_var.SWUpgradeReminderIsShow. The constructor
 * stores the web version and checksum, fills curToolVer through getAppVersion, then runs the
 * comparison; that order matters because the comparison reads curToolVer. Clicking the statement
 * label opens a local HTML file.
 */
using FirstFloor.ModernUI.Windows.Navigation;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace DPSecureApp.Pages.Titlelink
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl
    {
        private delegate bool DelegateShowForceStopBackupDialog();
        /// <summary>
        /// Last known web version and checksum; empty arguments to isSWNeedUpgrade fall back to
        /// these.
        /// </summary>
        private string webToolBoxVersion = "";
        private string webToolBoxCheckSum = "";
        private string curToolVer;
        public About(string webToolBoxVersion, string webToolBoxCheckSum)
        {
            InitializeComponent();
            this.webToolBoxVersion = webToolBoxVersion;
            this.webToolBoxCheckSum = webToolBoxCheckSum;
            getAppVersion();
            isSWNeedUpgrade(webToolBoxVersion, webToolBoxCheckSum);
        }

        private void getAppVersion()
        {
            string[] fullVer = Assembly.GetExecutingAssembly().GetName().Version.ToString().Split('.');
            if (fullVer[2] != "0")
            {
                curToolVer = fullVer[0] + "." + fullVer[1] + "." + fullVer[2];
            }
            else
            {
                curToolVer = fullVer[0] + "." + fullVer[1];
            }
            versionText.Text = global_var.islite ? curToolVer + " (Lite)" : curToolVer;
        }

        /// <summary>
        /// Gives no return value; its only effect is setting global_var.SWUpgradeReminderIsShow.
        /// </summary>
        public void isSWNeedUpgrade(string webToolBoxVersion, string webToolBoxCheckSum)
        {
            bool returnValue = false;
            // The pair is replaced only as a whole: if either argument is empty, both stored
            // values are used instead.
            if (webToolBoxVersion == "" || webToolBoxCheckSum == "")
            {
                webToolBoxVersion = this.webToolBoxVersion;
                webToolBoxCheckSum = this.webToolBoxCheckSum;
            }
            else
            {
                this.webToolBoxVersion = webToolBoxVersion;
                this.webToolBoxCheckSum = webToolBoxCheckSum;
            }
            // With no web data, or with version strings that match exactly, no reminder is shown
            // and no number is parsed.
            if (webToolBoxVersion == "" || webToolBoxCheckSum == "")
                returnValue = false;
            else if (curToolVer != webToolBoxVersion)
            {
                // Versions are compared as digit strings with the dots removed, filled up to four
                // digits when shorter: "2.1" gives 2100, "2.0.5" gives 2050 and "2.1.3" gives
                // 2130, so both sides are on the same scale.
                int toolver = int.Parse(curToolVer.Replace(".", string.Empty).PadRight(4, '0'));
                // Only a version starting with 0 stays below 1000 here.
                if (toolver < 1000)
                {
                    toolver = toolver * 10;
                }
                int webver = int.Parse(webToolBoxVersion.Replace(".", string.Empty).PadRight(4, '0'));
                if (webver < 1000)
                {
                    webver = webver * 10;
                }
                // E.g. the app at "2.1" (2100) and the web at "2.1.3" (2130) give 2130 > 2100, so
                // the reminder is shown.
                if (webver > toolver)
                {
                    returnValue = true;
                }
                else
                    returnValue = false;
            }
            else returnValue = false;
            if (!returnValue)
            {
                global_var.SWUpgradeReminderIsShow = false;
            }
            else
            {
                global_var.SWUpgradeReminderIsShow = true;
            }
        }

        private void StatementLabe_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.About, TrackingClasses.Action.About_License, null, null);
            // The path is the folder of the running assembly, taken up to its last backslash.
            string cur_path = System.Reflection.Assembly.GetExecutingAssembly().Location.Substring(0, System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf(@"\"));
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = cur_path + @"\StatementText_DPBSecureAppWin.html";
            p.Start();
            // Dispose only frees this Process object; the program that opened the file keeps
            // running.
            p.Dispose();
        }
    }
}
