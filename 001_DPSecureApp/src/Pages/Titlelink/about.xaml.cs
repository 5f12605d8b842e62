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
        private string webToolBoxVersion = "";
        private string webToolBoxCheckSum = "";
        private string curToolVer;
        /// <summary>
        /// The web version and checksum given here are kept as the fallback for later upgrade
        /// checks.
        /// </summary>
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
        /// Sets global_var.SWUpgradeReminderIsShow to true only when the web version is numerically
        /// newer than the running one.
        /// </summary>
        public void isSWNeedUpgrade(string webToolBoxVersion, string webToolBoxCheckSum)
        {
            bool returnValue = false;
            // Empty arguments reuse the values stored earlier; non-empty ones replace them.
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
            if (webToolBoxVersion == "" || webToolBoxCheckSum == "")
                returnValue = false;
            else if (curToolVer != webToolBoxVersion)
            {
                // Versions are compared part by part as numbers, a missing part counting as 0, so
                // "2.1" is newer than "2.0.5" and older than "2.1.3".
                returnValue = FirmwareManager.UpdateVersionCompare(webToolBoxVersion, curToolVer);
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

        /// <summary>
        /// Opens the licence statement HTML kept next to the executable, using the default handler
        /// for .html files.
        /// </summary>
        private void StatementLabe_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            global_var.Gtracker.trackEventAsync(TrackingClasses.Category.About, TrackingClasses.Action.About_License, null, null);
            // Folder of the running assembly, cut at the last backslash.
            string cur_path = System.Reflection.Assembly.GetExecutingAssembly().Location.Substring(0, System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf(@"\"));
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = cur_path + @"\StatementText_DPBSecureAppWin.html";
            p.Start();
            p.Dispose();
        }
    }
}
