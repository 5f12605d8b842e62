/*
 * Runs the main tab strip of five links for status, settings, tools, files and video. A tab change
 * is deferred to dispatcher idle time, and then the links are recolored and a GA4 view event is
 * sent for the chosen one. The very first change instead starts a worker that waits three seconds,
 * marks Status as selected and clears the global busy flag. Every layout pass refreshes localized
 * names, locks Settings and Tools while no non-webcam camera is listed, and enables the tab
 * control according to that busy flag. A static CoverTabControl action shows or hides a cover over
 * the tabs. Clicking the cover asks the video analytics panel to stop before it switches tabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;

using DPSecureApp;
using DPSecureApp.Pages;
using DPSecureApp.Pages.VideoAnalytics;

using System.ComponentModel;
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Input;
using DriveProBody;
using System.Management;
using FirstFloor.ModernUI.Presentation;
using Microsoft.AppCenter.Crashes;
using Sentry;
using DPSecureApp.Resources; 

namespace DPSecureApp.Content
{
    /// <summary>
    /// LoremIpsumList.xaml 的互動邏輯
    /// </summary>
    public partial class LoremIpsumList : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static, so every instance shares the last applied source string. It stays empty until
        /// the first deferred selection runs.
        /// </summary>
        private static string nowSelectedSource = "";
        public static string NowSelectedSource
        {
            get
            {
                return nowSelectedSource;
            }
        }

        /// <summary>
        /// Keys must match the links' x:Name values, because ApplySelectedSource resolves them
        /// through FindName. Values are the GA4 parameter sent when that tab is viewed.
        /// </summary>
        private Dictionary<string, string> dicLinkGA4Key = new Dictionary<string, string>()
        {
            { "StatusLink", TrackingClasses_GA4.Value.Status },
            { "SettingLink", TrackingClasses_GA4.Value.Settings },
            { "ToolsLink", TrackingClasses_GA4.Value.Tools },
            { "FileLink", TrackingClasses_GA4.Value.FileManager },
            { "VideoLink", TrackingClasses_GA4.Value.SmartDetection }
        };

        public delegate void ApplySelectedSource_Delegate(String str);

        /// <summary>
        /// Its handlers sleep three seconds off the UI thread and then re-enable the tab control on
        /// completion.
        /// </summary>
        BackgroundWorker lockClonePageBW = new BackgroundWorker();
        BackgroundWorker firstTimeToShowBW = new BackgroundWorker();
        private bool firstTimeToShow;

        public LoremIpsumList()
        {
            // Set before any selection event, so the first ApplySelectedSource call takes the
            // initial-styling path.
            firstTimeToShow = true;
            InitializeComponent();

            lockClonePageBW.DoWork += new DoWorkEventHandler(lockClonePageBW_DoWork);
            lockClonePageBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(lockClonePageBW_RunWorkerCompleted);

            firstTimeToShowBW.DoWork += new DoWorkEventHandler(firstTimeToShowBW_DoWork);
            firstTimeToShowBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(firstTimeToShowBW_RunWorkerCompleted);

            // The static action points at this instance's method, so the most recently constructed
            // control receives cover requests.
            CoverTabControl = ChangeTabCoverState;

            // In lite mode the file and video links leave the tab strip, but their fields remain,
            // so later code that sets their colors still works on the detached links.
            if (global_var.islite)
            {
                this.ModernTabControl.Links.Remove(FileLink);
                this.ModernTabControl.Links.Remove(VideoLink);
            }
        }

        private void ModernTabControl_SelectedSourceChanged_1(object sender, SourceEventArgs e)
        {
            string selectSource = e.Source.ToString();
            // ApplicationIdle priority lets pending higher-priority dispatcher work finish before
            // styling and tracking run.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ApplySelectedSource_Delegate(ApplySelectedSource), selectSource);
        }

        private void ApplySelectedSource(String selectSource)
        {           
            nowSelectedSource = selectSource;

            // The first selection skips coloring and tracking. The worker later marks Status as
            // selected regardless of which source was passed in.
            if (firstTimeToShow)
            {
                firstTimeToShow = false;
                this.firstTimeToShowBW.RunWorkerAsync();
            }
            else
            {
                foreach (var item in dicLinkGA4Key)
                {
                    // Keys without a matching named Link yield null and are skipped.
                    var link = this.FindName(item.Key) as FirstFloor.ModernUI.Presentation.Link;
                    if (link is null)
                        continue;

                    try
                    {
                        // Matching compares string forms. For example, if selectSource equals
                        // StatusLink's source, Status turns black with an #EDEDED tab and its GA4
                        // value is tracked, while the other four links turn gray.
                        if (link.Source.ToString() == selectSource)
                        {
                            link.DisplayNameColor = "Black";
                            link.TabSelectColor = "#EDEDED";
                            global_var.GA4tracker.trackEventAsync(new Dictionary<string, object>
                            {
                                {TrackingClasses_GA4.EventParameter.Value,item.Value}
                            }, TrackingClasses_GA4.EventName.View, null);
                        }
                        else
                        {
                            link.DisplayNameColor = "#ceced2";
                            link.TabSelectColor = "";
                        }
                        
                    }
                    catch (Exception e)
                    {
                        // A failure on one link is reported, and the loop goes on with the
                        // remaining links.
                        HandleException(e);
                    }
                }
            }

        }

        public static Action<bool> CoverTabControl;
        /// <summary>
        /// Dispatcher.Invoke runs the visibility change synchronously on the cover's thread, so
        /// callers on other threads can use CoverTabControl.
        /// </summary>
        private void ChangeTabCoverState(bool cover)
        {
            if (cover)
            {
                TabControlCover.Dispatcher.Invoke(new Action(() => TabControlCover.Visibility = Visibility.Visible));

            }
            else
            {
                TabControlCover.Dispatcher.Invoke(new Action(() => TabControlCover.Visibility = Visibility.Collapsed));
            }

        }
        private void lockClonePageBW_DoWork(object sender, DoWorkEventArgs e)
        {
            // The delay runs on a worker thread, so the UI stays responsive. The completed handler
            // runs afterwards.
            Thread.Sleep(3000);
        }

        private void lockClonePageBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.ModernTabControl.IsEnabled = true;
        }

        private void firstTimeToShowBW_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(3000);
        }

        /// <summary>
        /// Hardcodes the initial look: Status is shown as selected and every other link is shown
        /// unselected.
        /// </summary>
        private void firstTimeToShowBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                StatusLink.DisplayNameColor = "Black";
                SettingLink.DisplayNameColor = "#ededed";
                ToolsLink.DisplayNameColor = "#ededed";
                FileLink.DisplayNameColor = "#ededed";
                VideoLink.DisplayNameColor = "#ededed";

                StatusLink.TabSelectColor = "#ededed";
                SettingLink.TabSelectColor = "";
                ToolsLink.TabSelectColor = "";
                FileLink.TabSelectColor = "";
                VideoLink.TabSelectColor = "";

                // Clearing the flag lets the next ListBox_LayoutUpdated pass re-enable the tab
                // control.
                global_var.isDPBToolBusy = false;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// True once the enable branch has run since the last no-camera pass, so Settings and Tools
        /// are re-enabled and recolored only once per transition instead of on every layout update.
        /// </summary>
        private bool firstTime_fromNoDeiveToHasDevice;
        private void ListBox_LayoutUpdated(object sender, EventArgs e)
        {
            // Index 0 is a one-shot flag. It is cleared before the names are reassigned, so later
            // layout passes skip this block until the flag is raised again.
            if (global_var.resx_update[0])
            {
                global_var.resx_update[0] = false;

                /// status,Settings,tools
                StatusLink.DisplayName = DPSecureApp.Resources.Resources.strStatus;
                SettingLink.DisplayName = DPSecureApp.Resources.Resources.strSetting ;
                ToolsLink.DisplayName = DPSecureApp.Resources.Resources.strTools;
                FileLink.DisplayName = DPSecureApp.Resources.Resources.strFileManager ;
                VideoLink.DisplayName = DPSecureApp.Resources.Resources.strSmartDetection;

            }

            // Zero means no camera outside webcam mode. If the user is on Settings or Tools at
            // that point, the selection is moved back to Status before both links are disabled.
            if (USBCamera.CamerasList.Count(o => o.camera.isWebcamMode == false) == 0)
            {
                if (nowSelectedSource == SettingLink.Source.ToString()
                    || nowSelectedSource == ToolsLink.Source.ToString())
                {
                    this.ModernTabControl.SelectedSource = new Uri(StatusLink.Source.ToString(), UriKind.Relative);
                }
                SettingLink.IsEnabled = false;
                ToolsLink.IsEnabled = false;
                SettingLink.DisplayNameColor = "#919191";
                ToolsLink.DisplayNameColor = "#919191";
                firstTime_fromNoDeiveToHasDevice = false;
            }
            else if (!firstTime_fromNoDeiveToHasDevice)
            {
                SettingLink.IsEnabled = true;
                ToolsLink.IsEnabled = true;
                SettingLink.DisplayNameColor = "#ededed";
                ToolsLink.DisplayNameColor = "#ededed";
                firstTime_fromNoDeiveToHasDevice = true;
            }

            // Checked on every layout pass, so the tab control's enabled state follows the busy
            // flag.
            if (global_var.isDPBToolBusy)
            {
                this.ModernTabControl.IsEnabled = false;
            }

            else
            {
                this.ModernTabControl.IsEnabled = true;
            }
               
        }

        private void TabControlCover_Click(object sender, RoutedEventArgs e)
        {
            // Only Button senders are handled, because the target tab is chosen by the button's
            // Name.
            var btn = sender as Button;
            if (btn is null)
                return;

            // The delegate's Target is cast to VideoAnalyticsPanel to show its stop dialog. A
            // false result leaves both the analysis and the current tab untouched.
            bool haveStopAnalyzeVideo =
                ((VideoAnalyticsPanel)VideoAnalyticsPanel.StopVideoAnalyze.Target).ShowStopVideoAnalyticDialog();

            if (!haveStopAnalyzeVideo)
                return;

            VideoAnalyticsPanel.StopVideoAnalyze();

            // Names other than the four listed stop the analysis but keep the current selection.
            switch (btn.Name)
            {
                case "StatusBtn":
                    this.ModernTabControl.SelectedSource = new Uri(StatusLink.Source.ToString(), UriKind.Relative);
                    break;
                case "SettingBtn":
                    this.ModernTabControl.SelectedSource = new Uri(SettingLink.Source.ToString(), UriKind.Relative);
                    break;
                case "ToolsBtn":
                    this.ModernTabControl.SelectedSource = new Uri(ToolsLink.Source.ToString(), UriKind.Relative);
                    break;
                case "FileBtn":
                    this.ModernTabControl.SelectedSource = new Uri(FileLink.Source.ToString(), UriKind.Relative);
                    break;

            }
        }

        private static void HandleException(Exception ex)
        {
            // Supplies a fallback text for the attachment if the message is null.
            string errorMessage = ex.Message ?? "Unknown error";

            // Crashes
            ErrorAttachmentLog[] logs = new ErrorAttachmentLog[]
            {
                ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt")
            };

            // Sends the exception to App Center along with the message as an Info.txt text
            // attachment.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, logs);

            // appendScope
            SentrySdk.CaptureMessage(ex.Message
                , configureScope =>
                {
                    // The scope callback sets the level to Warning and attaches the same message
                    // as UTF-8 bytes named Info.txt, alongside the Info level passed to
                    // CaptureMessage.
                    configureScope.Level = SentryLevel.Warning;
                    var data = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(data, "Info.txt");
                }
                , SentryLevel.Info);
        }
    }
}
