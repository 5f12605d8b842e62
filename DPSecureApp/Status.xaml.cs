/*
 * Keeps a status panel of connected cameras in step with USBCamera.CamerasList. A 3-second
 * DispatcherTimer raises UpdateDPBEvent, and its handler compares the previous snapshot with the
 * current one. It starts background threads that remove the cards of cameras whose disk letter has
 * gone and draw or refresh a card for every camera present. Each card is a DriveInfo control added
 * to DeviceInfo and registered under the name productname_order, which is how later passes find
 * it. Slow device queries run on the worker thread, and all control changes are passed to the UI
 * dispatcher. Errors in drawing and removal are reported to App Center and Sentry instead of being
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using FirstFloor.ModernUI.Windows.Controls;
using static DriveProBody.DPBClass;
using System.Windows.Media.Imaging;
using Microsoft.AppCenter.Crashes;
using DPSecureApp.BackUpProc;
using static DPSecureApp.BackUpProc.Backup_Thread;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading.Tasks;
using DPSecureApp.Resources;
using static DPSecureApp.Pages.Preference.Preference;
using DPSecureApp.Pages.NewTools;
using DPSecureApp.Pages.Status;
using System.Data.SQLite;


namespace DPSecureApp
{
    using static USBCamera;

    public partial class Status : UserControl
    {
        
        /// <summary>
        /// Fires on the UI thread every 3 seconds and drives the whole refresh cycle.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Holds the camera snapshot from the previous pass and is compared by disk letter to find
        /// removed cameras. It starts empty, so the first pass removes nothing.
        /// </summary>
        private List<DPBInfo> DPBList = new List<DPBInfo>();
        /// <summary>
        /// True while ShowCardErrorDialog is formatting a card, so newly drawn cards with an SD
        /// error don't open a second dialog.
        /// </summary>
        private bool isFormating = false;
        public Status()
        {
            InitializeComponent();
            // The handler must be attached before the next line, because invoking an event with no
            // subscribers throws NullReferenceException. The direct call draws the cards at once
            // instead of waiting 3 seconds for the first tick.
            UpdateDPBEvent += USBDevice_UpdateDPBEvent;
            UpdateDPBEvent.Invoke(null, null);
            // UpdateDPBEvent.Invoke binds the delegate as it stands at this moment, so handlers
            // added to UpdateDPBEvent later are not run by the timer.
            timer.Tick += new EventHandler(UpdateDPBEvent.Invoke);
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Start();
        }
        public event UpdateDPBEventHandler UpdateDPBEvent;
        public delegate void UpdateDPBEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Runs on the UI thread, both from the constructor and from timer ticks. Each pass starts
        /// one thread per removed camera and one per present camera, so two connected cameras mean
        /// two draw threads every 3 seconds.
        /// </summary>
        private void USBDevice_UpdateDPBEvent(object sender, EventArgs e)
        {
           // ToList takes a separate list, so this pass works on a fixed set even if CamerasList
           // changes meanwhile.
           List<DPBInfo> DeviceList = USBCamera.CamerasList.ToList();
           if (DeviceList.Count > 0)
            {
                emptyDPB.Visibility = Visibility.Collapsed;
            }

            // A camera counts as gone when no current entry has its disk letter. A camera whose
            // isSwitchingToWebcam flag is set keeps its card even though its letter disappeared.
            foreach (var dpbInfo in DPBList)
            {
                var deviceExists = DeviceList.Any(x => x.camera.diskletter == dpbInfo.camera.diskletter);
                if ((deviceExists == false))
                {
                    if (!dpbInfo.status.isSwitchingToWebcam)
                    {
                        var removeDPBThread = new Thread(() =>
                        {
                            Thread.CurrentThread.IsBackground = true;
                            RemoveDPB(dpbInfo);
                        });
                        removeDPBThread.Start();
                    }
                }
            }

            // Every present camera is redrawn, not only new ones. DrawDPB decides between creating
            // and updating a card by looking up its registered name.
            foreach (var camera in DeviceList)
            {
                var drawDPBThread = new Thread(() =>
                {
                    Thread.CurrentThread.IsBackground = true;
                    DrawDPB(camera);
                });
                drawDPBThread.Start();
            }

            // The placeholder is shown only when no camera is present. It was hidden above when at
            // least one is.
            if (DeviceList.Count() == 0)
            { 
                emptyDPB.Visibility=Visibility.Visible;
            }

            // The snapshot is replaced only after the threads have started. Each lambda captured
            // its own loop variable, so they are unaffected.
            DPBList = DeviceList;
        }

        /// <summary>
        /// Splits seconds into whole hours and minutes and drops leftover seconds. For example,
        /// 3725 gives Hour 1 and Minute 2 (3725 % 3600 = 125, and 125 / 60 = 2). Hours are not
        /// capped at 24.
        /// </summary>
        private string GetRemainingTimeInfo(uint remainingSeconds)
        {
            string remainingTimeInfo = "";
            string hour = "";
            string minute = "";
            uint Hour = remainingSeconds / 3600;
            uint Minute = (remainingSeconds % 3600) / 60;
            hour = Hour.ToString();
            minute = Minute.ToString();
            remainingTimeInfo = hour + DPSecureApp.Resources.Resources.strHour + " " + minute + DPSecureApp.Resources.Resources.strMin;
            return remainingTimeInfo;
        }

        /// <summary>
        /// Returns the LastBackupDate stored for this UID, or an empty string in lite mode or when
        /// no row matches.
        /// </summary>
        private string GetLastBackupDate(string UID)
        {
            if (!global_var.islite)
            {
                string LastBackupDate = String.Empty;
                BackUpProc.DatabaseStructure DB_System = new BackUpProc.DatabaseStructure(global_var.DB_Name);
                // Single quotes in the UID are doubled, so a quote inside the UID stays part of
                // the SQL string literal.
                String SQLCmd = "select LastBackupDate" + " from " + global_var.BACKUP_TABLE + " where UID=" + "'" + UID?.Replace("'", "''") + "'" + ";";
                SQLiteDataReader sqrdr = DB_System.SQLiteCmdResultData(global_var.DB_Name, SQLCmd);
                // If several rows match, the value from the last row read is returned.
                while (sqrdr.Read())
                {
                    LastBackupDate = sqrdr["LastBackupDate"].ToString();
                }
                sqrdr.Close();
                return LastBackupDate;
            }
            else 
            {
                //do nothing as default setting is "" for LastBackupBackupDate
                return "";
            }
        }

        /// <summary>
        /// Runs on a worker thread. It queries the camera first, then creates or updates the card
        /// on the UI thread, so the device calls never block the UI.
        /// </summary>
        private void DrawDPB(DPBInfo dpbInfo)
        {
            try
            {
                var dpb = dpbInfo.camera;
                string uuid = "";
                // These defaults are what the card shows in webcam mode or when a query fails:
                // unknown battery level, capacity -1, 0 GB, 0 seconds and empty text.
                DriveProBody.DPBClass.BATTERYLEVEL batteryLevel = BATTERYLEVEL.BATTERYLEVEL_UNKNOWN;
                int batteryCapacity = -1;
                double freeSpaceInGB = 0;
                uint remainingSeconds = 0;
                string storageInfo = "";
                string remainingTimeInfo = "";
                int timeLapseIndex = 0;

                uuid = dpb.uuid;
                int index = dpbInfo.status.order;
                string fwver = dpb.version;

                // In webcam mode none of the battery, storage or time-lapse queries are made.
                if (!dpb.isWebcamMode)
                {
                    if (dpb.GetBatteryStatus(ref batteryLevel, ref batteryCapacity))
                    {
                        Console.WriteLine(batteryLevel);
                        Console.WriteLine(batteryCapacity);
                    }

                    // The storage and remaining-time text is built only when the query succeeds.
                    // Otherwise it stays empty and the numbers stay 0.
                    if (CheckRemainingRecordingTime.GetRecordingTimeInSecs(dpb, out freeSpaceInGB, out remainingSeconds))
                    {
                        remainingTimeInfo = GetRemainingTimeInfo(remainingSeconds);
                        storageInfo = freeSpaceInGB.ToString("0.##") + " " + DPSecureApp.Resources.Resources.strGB + " " + DPSecureApp.Resources.Resources.strFree;
                        Console.WriteLine(storageInfo);
                    }

                    // The card shows time lapse only when this index is above 0.
                    timeLapseIndex = USBCamera.GetTimeLapseExclusiveIndex(dpbInfo.camera.settings.TIME_LAPSE);
                }

                // Dispatcher.Invoke blocks this worker until the UI work, including any modal
                // dialog opened inside it, has finished.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // This key must match the one built in RemoveDPB and updateLanguage. A camera
                    // with a different order value is treated as a new card.
                    string devicename = dpb.productname + "_" + dpbInfo.status.order;
                    DriveInfo driveInfo = DeviceInfo.FindName(devicename) as DriveInfo;
                    // No registered control under the key means this is the first draw for this
                    // camera.
                    if (driveInfo == null)
                    {
                        string Productimagepath = string.Empty;
                        // Product names not listed here fall to the default branch, which sets no
                        // image path.
                        switch (dpbInfo.camera.productname)
                        {
                            case "DPB10A":
                            case "DPB10B":
                            case "DPB10C":
                            case "DPB10D":
                                Productimagepath = "/Images/img_Status_DPB10.png";
                                break;
                            case "DPB20A":
                                Productimagepath = "/Images/img_Status_DPB20.png";
                                break;
                            case "DPB30A":
                                Productimagepath = "/Images/img_Status_DPB30.png";
                                break;
                            case "DPB40A":
                                Productimagepath = "/Images/img_Status_DPB40.png";
                                break;
                            case "DPB52A":
                                Productimagepath = "/Images/img_Status_DPB52.png";
                                break;
                            case "DPB60A":
                                Productimagepath = "/Images/img_Status_DPB60.png";
                                break;
                            case "DPB70A":
                                Productimagepath = "/Images/img_Status_DPB70.png";
                                break;
                            default:
                                break;
                        }

                        // The control's own Name is "Device" plus the order, but lookups use the
                        // separately registered devicename.
                        DriveInfo Device = new DriveInfo()
                        {
                            Margin = new Thickness(00, 0, 00, 0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            DeviceNameInfo = dpbInfo.camera.userlabel,
                            Tag = index,
                            Name = "Device" + index.ToString(),
                            DriveSNInfo = dpbInfo.camera.uuid,
                            DriveModelName = dpbInfo.camera.productname,
                            DriveCameraName = dpbInfo.camera.webcamDeviceObject.CameraName,
                            DriveMicName = dpbInfo.camera.webcamDeviceObject.MicName,
                            BackupProcProgress = 0,
                            DriveFreeSpaceInGB = freeSpaceInGB,
                            DriveRemainingSeconds = remainingSeconds,
                            DriveRemainingTime = remainingTimeInfo,
                            DriveTimeLapseShow = (timeLapseIndex > 0) ? (true) : (false),
                            DriveStorage = storageInfo,
                            DriveLastBackupDate = GetLastBackupDate(dpbInfo.camera.uuid),
                            DriveBatteryLevel = batteryLevel,
                            DriveBatteryCapacity = batteryCapacity
                        };

                        Device.DPB_Device_Icon.Source = new BitmapImage(new Uri(Productimagepath, UriKind.Relative));
                        Device.BtnEditEnName.IconData = Geometry.Parse(global_var.EditDevIconData);
                        Device.BtnNotifiy.IconData = Geometry.Parse(global_var.InfoIconData);
                        Device.BntBuzzer.IconData = Geometry.Parse(global_var.BuzzerIconData);
                        Device.BtnWebcam.IconData = Geometry.Parse(global_var.WebcamIconData);
                        Device.DriveWebcamInfo = dpbInfo.camera.isWebcamMode ? true:false;
                        Device.DriveFirstDraw = true;
                        // On first draw the reminder is shown when UpdateVersionCompare returns
                        // true for the published version against the camera's version. The update
                        // branch below can only hide it.
                        if(FirmwareManager.ModelFWDataDic.TryGetValue(dpbInfo.camera.model, out FirmwareManager.VersionInfo firmware) && FirmwareManager.UpdateVersionCompare(firmware.version, fwver))
                        {
                            Device.FWUpgradeReminderImage.Visibility = Visibility.Visible;
                        }

                        // The lock flag is the inverse of diskStatus: a false diskStatus shows the
                        // card as locked.
                        Device.DriveLockStatus = (!dpbInfo.camera.diskStatus) ? true : false;
                        Device.DriveWebcamStatus = (dpbInfo.camera.isWebcamMode) ? true : false;
                        Device.DriveSupportWebcam = (dpbInfo.camera.isSupportWebcamMode) ? true : false;
                        if (!dpbInfo.camera.isWebcamMode)
                        {
                            Device.DriveFWInfo = dpbInfo.camera.version;
                        }
                        Device.DriveSdCardErrorStatus = dpbInfo.camera.isSdCardStatusError ? true : false;

                        DeviceInfo.Children.Add(Device);
                        // RegisterName throws if the name is already registered, so any stale
                        // registration under this key is removed first.
                        if(DeviceInfo.FindName(devicename) != null)
                        {
                            DeviceInfo.UnregisterName(devicename);
                        }
                        DeviceInfo.RegisterName(devicename, Device);

                        // The error dialog is offered only when the card is first drawn, not on
                        // every tick. It is modal, so this worker waits until it closes.
                        if (dpbInfo.camera.isSdCardStatusError && !isFormating)
                        {
                            ShowCardErrorDialog(dpbInfo);
                        }
                        // Tracking events are sent once per card creation, not on each refresh.
                        global_var.Gtracker.trackEventAsync(TrackingClasses.Category.Device, dpbInfo.camera.model, dpbInfo.camera.version, null);

                        Dictionary<string, object> parameter = new Dictionary<string, object>();
                        parameter[TrackingClasses_GA4.EventParameter.Model] = dpbInfo.camera.model;
                        parameter[TrackingClasses_GA4.EventParameter.FWVersion] = dpbInfo.camera.version;
                        global_var.GA4tracker.trackEventAsync(parameter, TrackingClasses_GA4.EventName.Device, null);
                    }
                    else
                    {
                        // Refresh path: the values gathered on the worker thread overwrite the
                        // existing card's fields.
                        driveInfo.DriveSNInfo = uuid;
                        driveInfo.DeviceNameInfo = dpbInfo.camera.userlabel;
                        driveInfo.DriveCameraName = dpbInfo.camera.webcamDeviceObject.CameraName;
                        driveInfo.DriveMicName = dpbInfo.camera.webcamDeviceObject.MicName;
                        driveInfo.DriveFreeSpaceInGB = freeSpaceInGB;
                        driveInfo.DriveRemainingSeconds = remainingSeconds;
                        driveInfo.DriveTimeLapseShow = (timeLapseIndex > 0) ? (true) : (false);
                        driveInfo.DriveRemainingTime = remainingTimeInfo;
                        driveInfo.DriveStorage = storageInfo;
                        // While a backup is running the date is blanked and the database is not
                        // queried.
                        if (dpbInfo.status.isDoingBackup)
                        {
                            driveInfo.DriveLastBackupDate = "";
                        }
                        else
                        {
                            driveInfo.DriveLastBackupDate = GetLastBackupDate(uuid);
                        }
                        driveInfo.DriveWebcamInfo = (dpbInfo.camera.isWebcamMode) ? true : false;
                        driveInfo.DriveBatteryLevel = batteryLevel;
                        driveInfo.DriveBatteryCapacity = batteryCapacity;

                        driveInfo.DriveFirstDraw = false;

                        // Backup progress is updated only when diskStatus is true, which is the
                        // unlocked state according to DriveLockStatus below.
                        if (dpbInfo.camera.diskStatus)
                        {
                            var CurrentBackupProcStatus = dpbInfo.status.CurrentBackupProcStatus;

                            switch (CurrentBackupProcStatus)
                            {
                                // While work is in progress, the progress value, current file name
                                // and count are copied from the camera's status.
                                case BackupProcStatus.BackUpProc_DoWork:
                                    driveInfo.BackupProcProgress = (int)dpbInfo.status.BackupProgress;
                                    driveInfo.BackupFileName = dpbInfo.status.BackupFileName;
                                    driveInfo.CurrentCount = dpbInfo.status.CurrentCount;

                                    break;

                                // A completed backup is always shown at 100 regardless of the
                                // stored progress value.
                                case BackupProcStatus.BackUpProc_Cmplt:
                                    driveInfo.BackupProcProgress = 100;
                                    break;

                                // When a file or folder is missing, the card keeps the file name
                                // but resets progress to 0.
                                case BackupProcStatus.BackUpProc_FileNotFound:
                                case BackupProcStatus.BackUpProc_DirectoryNotFound:
                                    driveInfo.BackupFileName = dpbInfo.status.BackupFileName;
                                    driveInfo.BackupProcProgress = 0;
                                    break;

                                // Any other status clears the file name and shows the stored
                                // progress.
                                default:
                                    driveInfo.BackupFileName = string.Empty;
                                    driveInfo.BackupProcProgress = (int)dpbInfo.status.BackupProgress;
                                    break;
                            }

                            // The backup status lookup is keyed by the camera uuid. Cameras with
                            // no entry keep their previous UpdateBackupUI value.
                            if (macAddressToDeviceInfo.TryGetValue(dpbInfo.camera.uuid, out BackUp_DeviceInfo devInfo))
                            {
                                driveInfo.UpdateBackupUI = devInfo.Status;                             
                            }
                        }

                        driveInfo.DriveLockStatus = (!dpbInfo.camera.diskStatus) ? true : false;
                        driveInfo.DriveWebcamStatus = (dpbInfo.camera.isWebcamMode) ? true : false;
                        driveInfo.DriveSupportWebcam = (dpbInfo.camera.isSupportWebcamMode) ? true : false;
                        if (!dpbInfo.camera.isWebcamMode)
                        {
                            driveInfo.DriveFWInfo = dpbInfo.camera.version;
                        }
                        driveInfo.DriveSdCardErrorStatus = dpbInfo.camera.isSdCardStatusError ? true : false;
                       
                        // The reminder is hidden once the comparison no longer reports a newer
                        // version, for example after a firmware update.
                        if (FirmwareManager.ModelFWDataDic.TryGetValue(dpbInfo.camera.model, out FirmwareManager.VersionInfo firmware) && !FirmwareManager.UpdateVersionCompare(firmware.version, fwver))
                        {
                            driveInfo.FWUpgradeReminderImage.Visibility = Visibility.Collapsed;
                        }
                    }
                });
            }catch(Exception ex)
            {
                HandleException(ex);
            }

        }

        /// <summary>
        /// Builds a Confirm/Cancel dialog but does not show it. The caller reads DialogResult after
        /// showing it: true for Confirm, false for Cancel.
        /// </summary>
        private ModernDialog modernDialog(String text, String title)
        {
            var dialog = new ModernDialog();
            var msgDialog = new MsgDialog();
            // FindResource throws if no "PawButton" style is reachable from this control, so the
            // style must exist in its resources.
            var btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
            var btn_Cancel = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialog.Title = title;
            dialog.Content = msgDialog;
            msgDialog.MsgText.Text = text;
            btn_Cancel.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = false;
                dialog.Close();
            };
            btn_OK.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = true;
                dialog.Close();
            };
            return (dialog);
        }

        /// <summary>
        /// Runs on a worker thread and removes the card registered under the same productname_order
        /// key that DrawDPB used.
        /// </summary>
        private void RemoveDPB(DPBInfo dpbInfo)
        {
            try
            {
                var dpb = dpbInfo.camera;
                var devicename = dpb.productname + "_" + dpbInfo.status.order;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DriveInfo driveInfo = DeviceInfo.FindName(devicename) as DriveInfo;
                    if (driveInfo != null)
                    {
                        DeviceInfo.Children.Remove(driveInfo);
                        // The name is unregistered as well as removed, so a later DrawDPB for the
                        // same key creates a fresh card.
                        DeviceInfo.UnregisterName(devicename);
                    }
                });
            }catch(Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Rebuilds only the localized text from the card's stored seconds and free space, without
        /// querying the device. Unlike DrawDPB it has no exception handling.
        /// </summary>
        private void updateLanguage(DPBInfo dpbInfo)
        {
            var dpb = dpbInfo.camera;
            string uuid = dpb.uuid;
            var devicename = dpb.productname + "_" + dpbInfo.status.order;
            Application.Current.Dispatcher.Invoke(() =>
            {
                DriveInfo driveInfo = DeviceInfo.FindName(devicename) as DriveInfo;
                if (driveInfo != null)
                {
                    driveInfo.DriveSNInfo = uuid;
                    driveInfo.DriveRemainingTime = GetRemainingTimeInfo(driveInfo.DriveRemainingSeconds);
                    driveInfo.DriveStorage = driveInfo.DriveFreeSpaceInGB.ToString("0.##") + " " + DPSecureApp.Resources.Resources.strGB + " " + DPSecureApp.Resources.Resources.strFree;
                }
            });
        }

        /// <summary>
        /// LayoutUpdated fires very often. The flag is cleared before the threads start, so each
        /// language change triggers a single refresh.
        /// </summary>
        private void UserControl_LayoutUpdated(object sender, EventArgs e)
        {
            if (isLangChangedForDriveInfo)
            {
                isLangChangedForDriveInfo = false;
                // This refresh uses the current camera list, not the stored snapshot, and starts
                // one thread per camera.
                var DeviceList = USBCamera.CamerasList.ToList();
                foreach (var camera in DeviceList)
                {
                    var updateLanguageThread = new Thread(() =>
                    {
                        Thread.CurrentThread.IsBackground = true;
                        updateLanguage(camera);
                    });
                    updateLanguageThread.Start();
                }
            }
        }

        /// <summary>
        /// Asks whether to format a camera with an SD card error. Confirm runs FormatDisk and
        /// reports the result in the same dialog. On success the buttons are replaced by a single
        /// Finish button.
        /// </summary>
        private void ShowCardErrorDialog(DPBInfo dpbInfo)
        {
            var dialog = new ModernDialog();
            var msgDialog = new MsgDialog();
            var btn_OK = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
            var btn_Cancel = new Button() { Content = DPSecureApp.Resources.Resources.strCancel, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };
            // btn_Finish is not in the initial button set. It is swapped in only after a
            // successful format.
            var btn_Finish = new Button() { Content = DPSecureApp.Resources.Resources.strConfirm, Style = new Style(typeof(Button), this.FindResource("PawButton") as Style) };

            dialog.Buttons = new Button[] { btn_OK, btn_Cancel };
            dialog.Title = DPSecureApp.Resources.Resources.strFmtDevice;
            dialog.Content = msgDialog;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            // The message identifies the camera by product name and uuid before the localized
            // error and the reset and backup questions.
            msgDialog.MsgText.Text = dpbInfo.camera.productname + " " + "(" + dpbInfo.camera.uuid + ")" + "\n" +  DPSecureApp.Resources.Resources.strStorageError + "\r\n\r\n";

            msgDialog.MsgText.Text += DPSecureApp.Resources.Resources.Msg_Reset_Query + "\r\n" + DPSecureApp.Resources.Resources.Msg_BackupCont_Query;
            btn_Cancel.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = false;
                dialog.Close();
            };

            btn_Finish.Click += delegate (object ss, RoutedEventArgs ee)
            {
                dialog.DialogResult = true;
                dialog.Close();
            };

            // The handler is async, so the dialog stays responsive while formatting. Hiding OK and
            // Cancel first prevents a second format from starting.
            btn_OK.Click += async delegate (object ss, RoutedEventArgs ee)
            {
                int formatResult = 0;
                btn_OK.Visibility = Visibility.Hidden;
                btn_Cancel.Visibility = Visibility.Hidden;
                msgDialog.waitingButton_Click();
                // Set before formatting starts, so DrawDPB calls during the format don't open
                // another error dialog.
                isFormating = true;
                msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.Msg_Wait;

                // FormatDisk runs on a thread-pool thread. Its bool result is mapped to 1 for
                // success and -1 for failure.
                bool result = await Task<bool>.Factory.StartNew(() =>
                {
                    return dpbInfo.camera.FormatDisk(null, true);
                });

                if (result)
                {
                    formatResult = 1;
                }
                else
                {
                    formatResult = -1;
                }

                // Waits one second after the format before clearing isFormating and showing the
                // outcome.
                await Task.Delay(1000);
                isFormating = false;
                if (formatResult > 0)
                {
                    msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.strSuccess;
                    msgDialog.finishButton_Click();
                    dialog.Buttons = new Button[] { btn_Finish };
                }
                else if (formatResult < 0)
                {
                    msgDialog.MsgText.Text = DPSecureApp.Resources.Resources.strFail;
                }
            };
            // Modal. When called from DrawDPB's dispatcher callback, the drawing worker stays
            // blocked until the dialog closes.
            dialog.ShowDialog();
        }

        /// <summary>
        /// Reports a caught exception to both App Center and Sentry. The exception message is
        /// attached as an Info.txt text file to each report.
        /// </summary>
        static void HandleException(Exception ex)
        {
            // Falls back to fixed text so the attachment always has content.
            var errorMessage = ex.Message ?? "Unknown error";

            var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
            var attachments = new[] { attachment };

            Crashes.TrackError(ex, null, attachments);

            Sentry.SentrySdk.CaptureMessage(
             ex.Message,
             configureScope: (Sentry.Scope configureScope) =>
             {
                 // The scope level is set here while an explicit level is also passed to
                 // CaptureMessage below. The attached bytes are the UTF-8 form of the same message
                 // sent to App Center.
                 configureScope.Level = Sentry.SentryLevel.Warning;

                 // Attach information about the error to the scope.
                 byte[] fileBytes = System.Text.Encoding.UTF8.GetBytes(errorMessage);
                 configureScope.AddAttachment(fileBytes, "Info.txt");

             },
             level: Sentry.SentryLevel.Info);
        }
    }
}
