/*
 * Lets the user pick a connected camera that is not in webcam mode and shows the tools panel
 * layout that fits it. OnLoaded fills the device list and restores the earlier selection. A
 * selection change stores the choice in USBCamera.selectCamera, shows a progress ring through
 * RefreshUI, asks UIRefreshIndex for a layout index and then applies it. While the camera's backup
 * is running, UIRefreshIndex shows a stop-backup panel instead, and Backup_RefreshUI polls through
 * checkStop until the backup ends, then runs the selection handling again. Every layout pass works
 * out again whether the list and panels are enabled, and rebuilds the list once after the static
 * Refresh property was set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using static DriveProBody.DPBClass;

namespace DPSecureApp
{
    /// <summary>
    /// NewTools.xaml 的互動邏輯
    /// </summary>
    public partial class NewTools : UserControl
    {
        /// <summary>
        /// The one tools panel hosted in FrameToolsPanel; RefreshUI and isEnableUI change the
        /// enabled state, visibility and height of its four sub-panels.
        /// </summary>
        private DPSecureApp.Pages.NewTools.ToolsPanel toolsPanel = new DPSecureApp.Pages.NewTools.ToolsPanel();
        /// <summary>
        /// Set from the camera's passwordRemovable in UIRefreshIndex and read there to choose
        /// Lock_UI; it keeps its last value between calls.
        /// </summary>
        private bool isLock;

        /// <summary>
        /// Static, so shared by all instances: bInitial turns true in the first constructor, and
        /// bRefresh holds a pending request to rebuild the device list that the next layout pass
        /// consumes.
        /// </summary>
        private static bool bInitial = false;
        private static bool bRefresh = false;

        public delegate void ButtonDelegate();

        /// <summary>
        /// Layout indices passed to RefreshUI. UIRefreshIndex can also return -1 while a backup
        /// runs, which RefreshUI ignores so the stop-backup panel stays.
        /// </summary>
        private const int HiddenUI = 0;
        private const int DPB10_Old_UI = 1;
        private const int Lock_UI = 2;
        private const int Normal_UI = 3;
        private const int Customized_UI = 4;

        /// <summary>
        /// Write-only switch for other code. The &amp; with bInitial drops requests made before any
        /// NewTools was constructed: Refresh = true before then leaves bRefresh false, and after it
        /// sets bRefresh true.
        /// </summary>
        public static bool Refresh
        {
            set
            {
                bRefresh = value & bInitial;
            }
        }

        /// <summary>
        /// Ends the polling loop of the current stop-backup panel; Backup_RefreshUI cancels and
        /// replaces it each time it shows the panel.
        /// </summary>
        System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();

        public NewTools()
        {
            InitializeComponent();
            // Backup_RefreshUI tests for Visibility.Hidden exactly, so the panel must start Hidden
            // rather than Collapsed to be shown the first time.
            BackupBusy.Visibility = Visibility.Hidden;

            FrameToolsPanel.Content = toolsPanel;
            // OnLoaded also runs again from the layout handler whenever a refresh was requested.
            this.Loaded += OnLoaded;
            bInitial = true;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the list resets the selection to -1; the selection handler returns
                // early on a negative index, so nothing is refreshed until an index is set below.
                DeviceCombo.Items.Clear();
                // ToList makes a new list, so the loop walks a snapshot of the shared camera list.
                foreach (USBCamera.DPBInfo dpbInfo in USBCamera.CamerasList.ToList())
                {
                    if (dpbInfo.camera.isWebcamMode == false)
                    {
                        USBCamera.ComboBoxItem tmpItem = new USBCamera.ComboBoxItem();
                        tmpItem.dpbInfo = dpbInfo;
                        // Old DPB10 units always show their user label. Others show the uuid when
                        // the label is empty or still equals the model's default label from
                        // DefaultLabelDic, and the user label otherwise.
                        if (dpbInfo.camera.isOldDPB10)
                        {
                            tmpItem.Text = dpbInfo.camera.userlabel;
                        }
                        else
                        {
                            string userlabel = dpbInfo.camera.userlabel;
                            string defaultLabel = "";
                            if (Constants_.DefaultLabelDic.TryGetValue(dpbInfo.camera.model, out defaultLabel))
                            {
                                if (defaultLabel == userlabel || string.IsNullOrEmpty(userlabel))
                                {
                                    tmpItem.Text = dpbInfo.camera.uuid;
                                }
                                else
                                {
                                    tmpItem.Text = dpbInfo.camera.userlabel;
                                }
                            }
                        }
                        DeviceCombo.Items.Add(tmpItem);
                    }
                }
                if (DeviceCombo.Items.Count > 0)
                {
                    try
                    {
                        // Restores the camera selected before the rebuild by matching uuid;
                        // FindIndex gives -1 when that camera is gone, and the first item is
                        // selected instead. Setting SelectedIndex after the clear raises
                        // SelectionChanged, which starts the layout refresh.
                        List<USBCamera.ComboBoxItem> myList = DeviceCombo.Items.OfType<USBCamera.ComboBoxItem>().ToList();
                        if (USBCamera.selectCamera.dpbInfo == null)
                            DeviceCombo.SelectedIndex = 0;
                        else
                        {
                            DeviceCombo.SelectedIndex = myList.FindIndex(o => o.dpbInfo.camera.uuid == USBCamera.selectCamera.dpbInfo.camera.uuid);
                            if (DeviceCombo.SelectedIndex < 0)
                            {
                                DeviceCombo.SelectedIndex = 0;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // On any error while restoring the selection the first device is chosen,
                        // and the exception goes to App Center and Sentry, each with the message
                        // attached as Info.txt.
                        DeviceCombo.SelectedIndex = 0;
                        #region App center error handling
                        // Set the error log information 
                        string errorMessage = ex.Message;
                        var attachments = new Microsoft.AppCenter.Crashes.ErrorAttachmentLog[]
                        {
                                Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                        };
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
                        // attach Sentry event.
                        Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                        {
                            configureScope.Level = Sentry.SentryLevel.Warning;
                            byte[] content = Encoding.UTF8.GetBytes(errorMessage);
                            configureScope.AddAttachment(content, "Info.txt");
                        }, level: Sentry.SentryLevel.Info);

                        #endregion
                    }
                    // A non-empty list clears the busy flag, so the layout handler can enable the
                    // controls again.
                    global_var.isDPBToolBusy = false;
                }
                else if (global_var.isDPBToolBusy == false)
                {
                    // With no devices and no tool busy, every tool is disabled, the firmware and
                    // password panels are collapsed, isRefreshResetTools is raised and format and
                    // reset get the taller heights 195 and 200.
                    DeviceCombo.Items.Clear();

                    DeviceCombo.IsEnabled = false;
                    DeviceCombo.IsEnabled = false;
                    toolsPanel.FWupgardPanel.IsEnabled = false;
                    toolsPanel.FWupgardPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.PWDchangePanel.IsEnabled = false;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Collapsed;
                    toolsPanel.FormatPanel.IsEnabled = false;
                    toolsPanel.ResetPanel.IsEnabled = false;
                    global_var.isRefreshResetTools = true;


                    toolsPanel.FormatPanel.Height = 195;
                    toolsPanel.ResetPanel.Height = 200;
                }
            }
            catch(Exception ex)
            {
                #region App center error handling
                // Set the error log information 
                string errorMessage = ex.Message;
                // Errors anywhere in building the list are reported the same way and otherwise
                // swallowed, leaving the list as far as it got.
                var attachments = new Microsoft.AppCenter.Crashes.ErrorAttachmentLog[]
                {
                                Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
                // attach Sentry event.
                Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = Sentry.SentryLevel.Warning;
                    byte[] content = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(content, "Info.txt");
                }, level: Sentry.SentryLevel.Info);

                #endregion
            }
        }

        /// <summary>
        /// Its callers do not await it. It records the choice in USBCamera.selectCamera and
        /// global_var.selectIndex, shows the progress ring, and once UIRefreshIndex finishes
        /// applies the index it returns; for -1 RefreshUI does nothing, so the stop-backup panel
        /// stays.
        /// </summary>
        private async void HandleDeviceSelectionChanged()
        {
            if (DeviceCombo.SelectedIndex < 0)
                return;
            USBCamera.selectCamera = DeviceCombo.SelectedItem as USBCamera.ComboBoxItem;
            global_var.selectIndex = DeviceCombo.SelectedIndex;
            var dpbInfo = USBCamera.selectCamera.dpbInfo;

            RefreshUI(HiddenUI);
            int refreshUIidx = await UIRefreshIndex(dpbInfo);

            global_var.isRefreshResetTools = true;
            RefreshUI(refreshUIidx);
        }

        /// <summary>
        /// Chooses the layout in this order: old DPB10, running backup (-1), customized firmware,
        /// removable password (Lock_UI), else Normal_UI. Example: a customized-firmware camera with
        /// passwordRemovable true gets Customized_UI, because that test comes first.
        /// </summary>
        private async Task<int> UIRefreshIndex(USBCamera.DPBInfo dpbInfo)
        {
            DPBCamera camera = dpbInfo.camera;
            //wait until DriveSelectList is generated.
            await Task.Delay(10);
            int UIIdx = Normal_UI;
            try
            {
                if (camera.isOldDPB10)
                {
                    // This return skips the one-second delay at the end, so old DPB10 units get
                    // their layout after about 10 ms.
                    return DPB10_Old_UI;
                }

                isLock = camera.passwordRemovable;

                bool isBackupBusy = false;
                DPSecureApp.BackUpProc.BackUp_DeviceInfo device;
                // A DoWork, Wait or WaitStop status for this uuid counts as a running backup.
                // Backup_RefreshUI(true) runs up to its first await before returning here, so the
                // stop-backup panel is already visible when this method goes on.
                if (DPSecureApp.BackUpProc.Backup_Thread.macAddressToDeviceInfo.TryGetValue(camera.uuid, out device))
                {
                    DPSecureApp.BackUpProc.BackupProcStatus status = device.Status;
                    switch (status)
                    {
                        case DPSecureApp.BackUpProc.BackupProcStatus.BackUpProc_DoWork:
                        case DPSecureApp.BackUpProc.BackupProcStatus.BackUpProc_Wait:
                        case DPSecureApp.BackUpProc.BackupProcStatus.BackUpProc_WaitStop:
                            {
                                Backup_RefreshUI(true);
                                //if Backup is in process, hide UI
                                isBackupBusy = true;
                                break;
                            }
                        default:
                            break;
                    }
                }

                if (isBackupBusy)
                {
                    // -1 tells RefreshUI to leave the screen as Backup_RefreshUI set it.
                    UIIdx = -1;
                }
                else if (USBCamera.selectCamera.dpbInfo.isCustomizedFW)
                {
                    UIIdx = Customized_UI;
                }
                else if (isLock)
                {
                    UIIdx = Lock_UI;
                }
                else
                {
                    UIIdx = Normal_UI;
                }
            }
            catch (Exception ex)
            {
                #region App center error handling
                // Set the error log information 
                string errorMessage = "DiskList_SelectionChanged exception.\n" + ex.Message;
                var attachments = new Microsoft.AppCenter.Crashes.ErrorAttachmentLog[]
                {
                                Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt"),
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null, attachments);
                // attach Sentry event.
                Sentry.SentrySdk.CaptureMessage(ex.Message, configureScope: (configureScope) =>
                {
                    configureScope.Level = Sentry.SentryLevel.Warning;
                    byte[] content = Encoding.UTF8.GetBytes(errorMessage);
                    configureScope.AddAttachment(content, "Info.txt");
                }, level: Sentry.SentryLevel.Info);

                #endregion

                // After an error the index comes from the same customized and lock tests without
                // the backup check; isLock keeps its earlier value if the error came before it was
                // set. The list is then cleared and the tools disabled.
                if (USBCamera.selectCamera.dpbInfo.isCustomizedFW)
                {
                    UIIdx = Customized_UI;
                }
                else if (isLock)
                {
                    UIIdx = Lock_UI;
                }
                else
                {
                    UIIdx = Normal_UI;
                }

                DeviceCombo.Items.Clear();

                DeviceCombo.IsEnabled = false;
                toolsPanel.FWupgardPanel.IsEnabled = false;
      
                toolsPanel.PWDchangePanel.IsEnabled = false;

                toolsPanel.FormatPanel.IsEnabled = false;
                toolsPanel.ResetPanel.IsEnabled = false;
                
            }

            // Every camera but an old DPB10 waits one more second here, so the progress ring stays
            // up at least that long.
            await Task.Delay(1000);
            return UIIdx;
        }
        #region bottom "refresh" button action
        /// <summary>
        /// Starts the layout refresh without waiting for it, and at once flags the firmware and
        /// password pages to refresh through their static Refresh properties.
        /// </summary>
        private void DeviceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DeviceCombo.SelectedIndex < 0)
                return;
            USBCamera.selectCamera = DeviceCombo.SelectedItem as USBCamera.ComboBoxItem;

            HandleDeviceSelectionChanged();
            DPSecureApp.Pages.NewTools.NewFWUpgrade.Refresh = true;
            DPSecureApp.Pages.NewSettings.NewPwdSettings.Refresh = true;
        }

        /// <summary>
        /// Runs on every layout pass. It turns the tools on or off from the busy flag, item count
        /// and progress ring, and rebuilds the list once when a refresh was requested.
        /// </summary>
        private void UserControl_LayoutUpdated_1(object sender, EventArgs e)
        {
            // This runs after RefreshUI on every layout pass, so it can enable panels that a
            // layout disabled, for example PWDchangePanel in Normal_UI. While HiddenUI's progress
            // ring turns, the list stays disabled until the layout index is applied.
            if (global_var.isDPBToolBusy || DeviceCombo.Items.Count == 0 || ProgressRing.IsActive)
            {
                isEnableUI(false);
            }
            else
            {
                isEnableUI(true);
            }

            if (bRefresh == true)
            {
                // The flag is cleared before OnLoaded runs, so the layout passes that OnLoaded
                // itself causes do not rebuild the list again.
                bRefresh = false;
                OnLoaded(null, null);
            }
        }

        /// <summary>
        /// Sets the list and all four sub-panels alike; visibility is not touched, so collapsed
        /// panels stay collapsed.
        /// </summary>
        private void isEnableUI(bool isEnable)
        {
            if (isEnable)
            {
                DeviceCombo.IsEnabled = true;
                toolsPanel.FWupgardPanel.IsEnabled = true;
                toolsPanel.PWDchangePanel.IsEnabled = true;
                toolsPanel.FormatPanel.IsEnabled = true;
                toolsPanel.ResetPanel.IsEnabled = true;
            }
            else
            {
                DeviceCombo.IsEnabled = false;
                toolsPanel.FWupgardPanel.IsEnabled = false;
                toolsPanel.PWDchangePanel.IsEnabled = false;
                toolsPanel.FormatPanel.IsEnabled = false;
                toolsPanel.ResetPanel.IsEnabled = false;
            }
        }
        #endregion
        /// <summary>
        /// Applies a layout index: it switches between the progress ring in StatusFrame and the
        /// tools panel, and sets which sub-panels are enabled, visible and how tall. Negative
        /// indices return before anything changes; an index outside 0 to 4 matches no case but
        /// still hides BackupBusy.
        /// </summary>
        private void RefreshUI(int style)
        {
            if (style < 0) return;
            switch (style)
            {
                // Busy state while UIRefreshIndex runs: ring on, tools panel hidden, list disabled
                // and every sub-panel collapsed.
                case HiddenUI:
                    ProgressRing.IsActive = true;
                    StatusFrame.Visibility = Visibility.Visible;
                    toolsPanel.Visibility = Visibility.Hidden;
                    BackupBusy.Visibility = Visibility.Hidden;

                    DeviceCombo.IsEnabled = false;
                    toolsPanel.IsEnabled = false;
                    toolsPanel.FWupgardPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Collapsed;
                    toolsPanel.FormatPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.ResetPanel.Visibility = Visibility.Collapsed;
                    break;
                // Firmware, format and reset only; the password panel is collapsed.
                case Normal_UI:
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;

                    DeviceCombo.IsEnabled = true;
                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    toolsPanel.PWDchangePanel.IsEnabled = false;
                    toolsPanel.FormatPanel.IsEnabled = true;
                    toolsPanel.ResetPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.Visibility = Visibility.Visible;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Collapsed;
                    toolsPanel.FormatPanel.Visibility = Visibility.Visible;
                    toolsPanel.ResetPanel.Visibility = Visibility.Visible;

                    toolsPanel.FWupgardPanel.Height = 105;
                    toolsPanel.FormatPanel.Height = 105;
                    toolsPanel.ResetPanel.Height = 182;
                    break;
                // All four panels are shown, with shorter heights (86, 86, 142) than in Normal_UI
                // (105, 105, 182) to make room for the password panel.
                case Lock_UI:
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;

                    DeviceCombo.IsEnabled = true;
                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    toolsPanel.PWDchangePanel.IsEnabled = true;
                    toolsPanel.FormatPanel.IsEnabled = true;
                    toolsPanel.ResetPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.Visibility = Visibility.Visible;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Visible;
                    toolsPanel.FormatPanel.Visibility = Visibility.Visible;
                    toolsPanel.ResetPanel.Visibility = Visibility.Visible;



                    toolsPanel.FWupgardPanel.Height = 86;
                    toolsPanel.FormatPanel.Height = 86;
                    toolsPanel.ResetPanel.Height = 142;
                    break;
                // Only firmware upgrade is shown for an old DPB10; the format, reset and password
                // panels are collapsed and disabled.
                case DPB10_Old_UI:
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;

                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    toolsPanel.PWDchangePanel.IsEnabled = false;
                    toolsPanel.FormatPanel.IsEnabled = false;
                    toolsPanel.ResetPanel.IsEnabled = false;
                    toolsPanel.FWupgardPanel.Visibility = Visibility.Visible;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Collapsed;
                    toolsPanel.FormatPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.ResetPanel.Visibility = Visibility.Collapsed;
                    DeviceCombo.IsEnabled = true;
                    break;
                // Firmware upgrade is collapsed for customized firmware. No heights are set here,
                // so the panels keep those of the last layout that set them.
                case Customized_UI:
                    ProgressRing.IsActive = false;
                    StatusFrame.Visibility = Visibility.Hidden;
                    toolsPanel.Visibility = Visibility.Visible;

                    DeviceCombo.IsEnabled = true;
                    toolsPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.IsEnabled = true;
                    toolsPanel.PWDchangePanel.IsEnabled = true;
                    toolsPanel.FormatPanel.IsEnabled = true;
                    toolsPanel.ResetPanel.IsEnabled = true;
                    toolsPanel.FWupgardPanel.Visibility = Visibility.Collapsed;
                    toolsPanel.PWDchangePanel.Visibility = Visibility.Visible;
                    toolsPanel.FormatPanel.Visibility = Visibility.Visible;
                    toolsPanel.ResetPanel.Visibility = Visibility.Visible;
                    break;
            }
            // Each applied layout hides the stop-backup panel, so a running backup must return -1
            // to keep it.
            BackupBusy.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the stop-backup panel while the selected camera's backup is running, and hides it
        /// again once the backup has ended. The visibility checks keep repeated calls from stacking
        /// a second panel, and a new polling loop cancels the one before it. When the panel is
        /// hidden again, the device selection is handled once more so the normal tools come back.
        /// </summary>
        private async void Backup_RefreshUI(bool isBusy)
        {
            if (isBusy && BackupBusy.Visibility == Visibility.Hidden)
            {
                ProgressRing.IsActive = false;
                StatusFrame.Visibility = Visibility.Hidden;
                DPSecureApp.Pages.DPBTools.StopBackup stopBackup = new DPSecureApp.Pages.DPBTools.StopBackup();
                BackupBusy.Children.Clear();
                BackupBusy.Children.Add(stopBackup);
                BackupBusy.Visibility = Visibility.Visible;

                // A loop started for an earlier panel is stopped before its token source is
                // replaced.
                cts.Cancel();
                cts = new System.Threading.CancellationTokenSource();
                var WaitTask = checkStop(cts);
                // Task.Delay(-1, token) never finishes on its own and ends only when cts is
                // cancelled. WhenAny therefore returns either when checkStop returns or when a
                // later call cancels this token, and in that second case this call stops without
                // touching the UI.
                var task = await Task.WhenAny(WaitTask, Task.Delay(-1, cts.Token));

                if (task == WaitTask)
                {   // it finished
                    // Cancelling ends the endless delay task; the call below then hides the panel.
                    cts.Cancel();
                    Backup_RefreshUI(false);
                }
            }
            else if (!isBusy && BackupBusy.Visibility == Visibility.Visible)
            {
                // Handling the selection again rebuilds the layout for the same camera, now
                // without a running backup unless a new one has started.
                BackupBusy.Visibility = Visibility.Hidden;

                HandleDeviceSelectionChanged();
            }
        }

        /// <summary>
        /// Polls the selected camera's backup status every 500 ms while the status is DoWork,
        /// Wait or WaitStop. It returns on any other status, once the status entry is gone, or
        /// once cts is cancelled. The camera is read once at the start, so a later change of
        /// selection does not change which uuid is polled.
        /// </summary>
        async Task checkStop(System.Threading.CancellationTokenSource cts)
        {
            var dpbInfo = USBCamera.selectCamera.dpbInfo;
            DPBCamera camera = dpbInfo.camera;
            while (true)
            {
                // Cancellation is only checked here, so after Cancel the loop may still finish one
                // 500 ms wait before it returns.
                if (cts.IsCancellationRequested)
                    return;

                DPSecureApp.BackUpProc.BackUp_DeviceInfo device;
                if (DPSecureApp.BackUpProc.Backup_Thread.macAddressToDeviceInfo.TryGetValue(camera.uuid, out device))
                {
                    DPSecureApp.BackUpProc.BackupProcStatus status = device.Status;
                    switch (status)
                    {
                        case DPSecureApp.BackUpProc.BackupProcStatus.BackUpProc_DoWork:
                        case DPSecureApp.BackUpProc.BackupProcStatus.BackUpProc_Wait:
                        case DPSecureApp.BackUpProc.BackupProcStatus.BackUpProc_WaitStop:
                            {
                                // continue goes back to the cancellation check before the next
                                // lookup.
                                await Task.Delay(500);
                                continue;
                            }
                        default:
                            return;
                    }
                }
                // With no backup entry for this uuid the backup has ended, so this returns as for
                // any other status and Backup_RefreshUI hides the panel.
                return;
            }
        }
    }
}
