/*
 * Tracks the connected cameras through the DriveProBody library and drives their automatic
 * backups. The static constructor starts WMI arrival and removal watchers, runs a first scan and
 * starts a 5-second timer, and each watcher event triggers a full rescan. A rescan rebuilds the
 * shared CamerasList from the library and carries each device's DPBStatus over by uuid. The timer
 * reads that list to start backup threads and copy GPS assist files, and checkBackupStatus mirrors
 * the backup worker's state onto DPBStatus and the device LED. The list and the status objects are
 * touched from the watcher, timer, thread-pool and background threads.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenCvSharp;
using Sentry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using VelvoVia;
using DriveProBody;
using DPSecureApp.BackUpProc;

namespace DPSecureApp
{
    public class USBCamera
    {
        /// <summary>
        /// Mutable per-device state that outlives rescans: CheckUSBCamerasStatus gives the same
        /// instance to each new DPBInfo for a known uuid, so busy flags, slot order and backup
        /// progress persist.
        /// </summary>
        public class DPBStatus
        {
            public string password = string.Empty;
            bool IsUpgrading = false;
            bool IsFormating = false;
            bool IsSetting = false;
            bool IsSwitchingToWebcam = false;
            bool IsUnassign = false;

            int Order = -1;
            /// <summary>
            /// A busy device is skipped by the timer and stays in CamerasList when it disappears
            /// from a scan. IsUnassign does not count toward busy.
            /// </summary>
            public bool isbusy => IsSetting || IsFormating || IsUpgrading || IsSwitchingToWebcam;

            /// <summary>
            /// These fields latch: HasFormated and HasSet are set only through the |= in the
            /// setters below, so once true they stay true for the life of the status object.
            /// </summary>
            bool HasFormated = false;
            bool HasSet = false;
            bool HasUnassigned = false;

            /// <summary>
            /// Set to 0 when a backup job is created, to the worker's progress while it copies, and
            /// to 100 on completion.
            /// </summary>
            double backupprogress = 0;
            public double BackupProgress
            {
                get { return backupprogress; }
                set { backupprogress = value;  }
            }

            /// <summary>
            /// While true, the timer skips copying GPS assist files. It is reset after an automatic
            /// format so that the files are copied again.
            /// </summary>
            public bool HasGPSOfflineData = false;

            DriveProBody.DPBClass.BackupStatus backupLEDStatus = DriveProBody.DPBClass.BackupStatus.Plugged;
            public DriveProBody.DPBClass.BackupStatus BackupLEDStatus
            {
                get { return backupLEDStatus; }
                set { backupLEDStatus = value; }
            }

            string backFileName = "";
            public string BackupFileName
            {
                get { return backFileName; }
                set { backFileName = value; }
            }

            /// <summary>
            /// Written as "completed / total", for example "3 / 10".
            /// </summary>
            string currentCount = "";
            public string CurrentCount
            {
                get { return currentCount; }
                set { currentCount = value; }
            }

            public bool isFormating
            {
                get { return IsFormating; }
                // Assigning false clears IsFormating but leaves HasFormated true, which is what
                // stops checkBackupStatus from formatting the same device twice.
                set { HasFormated |= value; IsFormating = value; }
            }

            public bool isSetting
            {
                get { return IsSetting; }
                set { HasSet |= value; IsSetting = value; }
            }

            public bool isUpgrading
            {
                get { return IsUpgrading; }
                set { IsUpgrading = value; }
            }

            public bool isSwitchingToWebcam
            {
                get { return IsSwitchingToWebcam; }
                set { IsSwitchingToWebcam = value; }
            }

            public BackupProcStatus CurrentBackupProcStatus = BackupProcStatus.BackUpProc_None;

            public bool hasFormated => HasFormated;

            public bool hasSet => HasSet;

            public bool hasUnassigned => HasUnassigned;

            /// <summary>
            /// A value of -1 means no slot yet. CheckUSBCamerasStatus gives such a device the
            /// lowest free slot from 0 to 21.
            /// </summary>
            public int order
            {
                get { return Order; }
                set { Order = value; }
            }

            /// <summary>
            /// Cleared by checkBackupStatus when the backup completes, finds no files, is unplugged
            /// or fails. While it is true, each timer tick calls Backup.
            /// </summary>
            public bool isDoingBackup = false;
        }

        /// <summary>
        /// Pairs the camera snapshot from the latest scan with its carried-over status and with
        /// feature flags derived from the firmware version and model.
        /// </summary>
        public class DPBInfo
        {
            public DriveProBody.DPBClass.DPBCamera camera
            {
                get; set;
            }
            public DPBStatus status
            {
                get;
                set;
            }
            public bool isCustomizedFW
            {
                get;
                set;
            }
            public bool isBindingSW
            {
                get;
                set;
            }
            public bool isSupportRussian
            {
                get;
                set;
            }
        }
        /// <summary>
        /// Serializes the WMI event handlers so that two device-change events never rescan at once.
        /// </summary>
        private static object usbObject = new object();
        /// <summary>
        /// Runs once, on first use of USBCamera. The watchers start before the first scan, so
        /// device changes during startup also cause a rescan.
        /// </summary>
        static USBCamera()
        {
            USBEventWatcher();
            CheckUSBCamerasStatus();
            CheckBackUpStatus();
        }
        /// <summary>
        /// Merged device list. Entries are replaced rather than edited on each rescan, so follow a
        /// device by its status object rather than by a DPBInfo.
        /// </summary>
        public static List<DPBInfo> CamerasList = new List<DPBInfo>();
        public static List<DriveProBody.DPBClass.DPBCamera> originalCamerasList = new List<DriveProBody.DPBClass.DPBCamera>();
        static bool bUpdateUI = false;
        /// <summary>
        /// A locked device with no mounted disk is skipped by the timer when its uuid is listed
        /// here.
        /// </summary>
        static List<string> unlockWaitingList = new List<string>();
        static object lockobj = new object();

        /// <summary>
        /// In Win32_DeviceChangeEvent, EventType 2 is device arrival and 3 is removal. Both
        /// watchers call the same handler, which does not tell them apart.
        /// </summary>
        private static void USBEventWatcher()
        {
            ManagementEventWatcher watcherAdd = new ManagementEventWatcher();
            ManagementEventWatcher watcherRemove = new ManagementEventWatcher();
            WqlEventQuery q1 = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
            WqlEventQuery q2 = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
            watcherAdd.EventArrived += new EventArrivedEventHandler(USBEventArrived);
            watcherAdd.Query = q1;
            watcherRemove.EventArrived += new EventArrivedEventHandler(USBEventArrived);
            watcherRemove.Query = q2;
            watcherAdd.Start();
            watcherRemove.Start();
        }

        private static void USBEventArrived(object sender, EventArrivedEventArgs e)
        {
            lock (usbObject)
            {
                CheckUSBCamerasStatus();
            }
        }

        /// <summary>
        /// Starts with no dpbInfo, so its CameraUUID is empty until it is set.
        /// </summary>
        public static USBCamera.ComboBoxItem selectCamera = new USBCamera.ComboBoxItem();

        /// <summary>
        /// Rescans in four passes: build fresh DPBInfo objects from the library, drop vanished
        /// devices that are not busy, merge the rest into CamerasList, then give slot numbers to
        /// devices without one. bUpdateUI records whether anything visible changed, and only then
        /// are the settings, tools and webcam views told to refresh.
        /// </summary>
        public static void CheckUSBCamerasStatus()
        {
            bUpdateUI = false;

            originalCamerasList = DriveProBody.DPBClass.GetCameras().ToList();
            List<DriveProBody.DPBClass.DPBCamera> list = originalCamerasList;
            List<DPBInfo> LiveCamerasList = new List<DPBInfo>();
            foreach (var camera in list)
            {
                int index = -1;

                DPBStatus status = new DPBStatus();
                // Reusing the existing status keeps progress, flags and order across rescans. A
                // new uuid starts with a fresh status whose order is -1.
                if ((index = CamerasList.FindIndex(x => x.camera.uuid == camera.uuid)) >= 0)
                {
                    status = CamerasList[index].status;
                }

                bool isCustomizedFW = false;
                bool isBindingSW = false;
                try
                {
                    // More than two dots marks customized firmware, and the first character after
                    // the last dot picks the binding mode. Example: "1.2.3.S1" has 3 dots, so it
                    // is customized, and "S" makes isBindingSW true; "F" or any other letter
                    // leaves it false. A version ending in a dot throws in Substring after
                    // isCustomizedFW is already true, so that device keeps customized true and
                    // binding false.
                    if (camera.version.Length - camera.version.Replace(".", string.Empty).Length > 2)
                    {
                        isCustomizedFW = true;

                        int pos = camera.version.LastIndexOf(".");
                        string flag = camera.version.Substring(pos + 1, 1).ToString();
                        if (flag == "S")
                        {
                            isBindingSW = true;
                        }
                        else if (flag == "F")
                        {
                            isBindingSW = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    string errorMessage = "isBindingSW exception.\n" + e.Message;
                    var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                    Crashes.TrackError(e, null, attachment);
                    SentrySdk.CaptureMessage(e.Message, configureScope =>
                    {
                        configureScope.Level = SentryLevel.Warning;
                        byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
                        configureScope.AddAttachment(bytes, "Info.txt");
                    });
                }

                bool isSupportRussian = false;
                try
                {
                    int originValue = 0;
                    // Support counts if either user-label command is known for this model and
                    // firmware. A throw is reported and counts as no support.
                    if (DriveProBody.DPBClass.TryGetDeviceCmd(camera.model, camera.version, "DPB_UTF8_USERLABEL", ref originValue))
                        isSupportRussian = true;
                    else
                    {
                        if (DriveProBody.DPBClass.TryGetDeviceCmd(camera.model, camera.version, "DPB_UNICODE_USERLABEL", ref originValue))
                            isSupportRussian = true;
                    }

                }
                catch (Exception e)
                {
                    isSupportRussian = false;
                    string errorMessage = "isSupportRussian exception.\n" + e.Message;
                    var attachment = ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt");
                    Crashes.TrackError(e, null, attachment);
                    SentrySdk.CaptureMessage(e.Message, configureScope =>
                    {
                        configureScope.Level = SentryLevel.Warning;
                        byte[] bytes = Encoding.UTF8.GetBytes(errorMessage);
                        configureScope.AddAttachment(bytes, "Info.txt");
                    });
                }

                LiveCamerasList.Add(new DPBInfo() { camera = camera, status = status, isCustomizedFW = isCustomizedFW, isBindingSW = isBindingSW, isSupportRussian = isSupportRussian });
            }


            List<DPBInfo> removeList = new List<DPBInfo>();
            // A device missing from the scan is dropped only when idle. A busy one stays listed
            // until a later scan finds it gone while idle.
            foreach (var d1 in CamerasList)
            {
                var uuid = d1.camera.uuid;
                if (!LiveCamerasList.Any(x => x.camera.uuid == uuid))
                {
                    if (d1.status.isbusy == false)
                    {
                        removeList.Add(d1);
                    }
                }
            }
            foreach (var item in removeList)
            {
                var itemuuid = item.camera.uuid;
                // The device's pending waiting item and backup worker entry are cleared along with
                // its list entry.
                global_var.SafeRemoveDeviceWaitingItem(itemuuid);                                       
                Backup_Thread.RemoveDeviceInfo(itemuuid);                
                if (CamerasList.Contains(item))
                {
                    CamerasList.Remove(item);
                }
                bUpdateUI = true;
            }

            foreach (var dpbInfo in LiveCamerasList)
            {
                var newDPBInfo = CamerasList.FirstOrDefault(x => x.camera.uuid == dpbInfo.camera.uuid);

                if (newDPBInfo == null)
                {
                    // A newly seen device may have its clock set before it is added, and
                    // SyncTime's result is not checked.
                    if (global_var.AutoSyncTime)
                        SyncTime(dpbInfo);

                    CamerasList.Add(dpbInfo);
                    bUpdateUI = true;
                }
                else
                {
                    // For a device that was already listed, only a change in webcam mode forces a
                    // UI refresh.
                    if (dpbInfo.camera.isWebcamMode != newDPBInfo.camera.isWebcamMode)
                    {
                        dpbInfo.status.order = newDPBInfo.status.order;
                        bUpdateUI = true;
                    }
                    
                    // Remove followed by Add moves the entry to the end, so list position is not
                    // stable; display order is kept in status.order.
                    CamerasList.Remove(newDPBInfo);
                    CamerasList.Add(dpbInfo);
                }
            }

            //序号初始化
            foreach (var dpbInfo in CamerasList)
            {
                // Picks the lowest slot that no device holds. Example: with slots 0, 1 and 3
                // taken, the device gets 2. If all 22 slots are taken, the order stays -1.
                if (dpbInfo.status.order < 0)
                {
                    for (int i = 0; i < 22; i++)
                    {
                        if (!CamerasList.Any(device => device.status.order == i))
                        {
                            dpbInfo.status.order = i;
                            break;
                        }
                    }
                }
            }

            // Runs on every rescan with the whole merged list.
            FirmwareManager.GetAWSIniData(CamerasList);
            
            if (bUpdateUI)
            {
                NewSettings.Refresh = true;
                NewTools.Refresh = true;
                WebCamTool.Refresh = true;
            }
            bUpdateUI = false;           
        }

        private static void CheckBackUpStatus()
        {
            // System.Timers.Timer raises Elapsed on thread-pool threads and repeats by default, so
            // a slow tick can overlap the next one.
            System.Timers.Timer aTimer = new System.Timers.Timer();

            // Hook up the Elapsed event for the timer. 
            aTimer.Elapsed += OnTimedEvent;

            // Set the Interval to 5 seconds (5000 milliseconds).
            aTimer.Interval = 5000;
            aTimer.Enabled = true;
        }

        /// <summary>
        /// Keeps the low four bits of a non-negative value, so 0x23 gives 3. Any negative value
        /// gives -1.
        /// </summary>
        public static int GetTimeLapseExclusiveIndex(int timeLapseValue)
        {
            if (timeLapseValue >= 0)
                return timeLapseValue & 0x0f;
            return -1;
        }

        static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Iterates a copy so that a rescan replacing entries on another thread does not break
            // the loop. Busy devices are skipped entirely.
            foreach (DPBInfo dpbInfo in CamerasList.ToList())
            {
                if (dpbInfo.status.isbusy == false)
                {
                    DPBClass.DPBCamera dpb = dpbInfo.camera;

                    //如果设备没解锁，且DISKSTATUS为False，则认为设备还没挂盘
                    if (dpb.islock && dpb.diskStatus == false)
                    {
                        // A locked device with no mounted disk is skipped only when its uuid is in
                        // unlockWaitingList. Otherwise it falls through but starts no backup, and
                        // because it is locked it gets no GPS copy either.
                        if (unlockWaitingList.Any(s => s == dpb.uuid))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Each tick starts a new background thread while isDoingBackup holds.
                        // Backup creates a job only once per uuid, so later ticks just poll and
                        // update status.
                        if (dpbInfo.status.isDoingBackup)
                        {
                            Thread aThread = new Thread(
                            new ThreadStart(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                Backup(dpbInfo);
                            }));
                            aThread.Start();
                        }
                    }
                    //判断DPB备份     
                    if (dpbInfo.status.isDoingBackup == false)
                    {
                        // GPS assist data goes only to unlocked devices that are not backing up.
                        // The flag is set before copying, so each reset allows one attempt. The
                        // model picks the data type, and other models get nothing.
                        if (dpb.islock == false)
                        {
                            switch (dpb.model)
                            {
                                
                                case "DB5051":
                                case "DB5052":
                                case "DPB60A":
                                    if (!dpbInfo.status.HasGPSOfflineData)
                                    {
                                        dpbInfo.status.HasGPSOfflineData = true;                                        
                                        GPSAssistNow.copyAssistFilesToDPB(dpb.diskletter, GPSAssistNow.GPSDataType.UBloxAssistNow);
                                    }
                                    break;
                                case "DB5060":
                                case "DB5070":
                                case "DB5071":                                
                                    if (!dpbInfo.status.HasGPSOfflineData)
                                    {
                                        dpbInfo.status.HasGPSOfflineData = true;
                                        GPSAssistNow.copyAssistFilesToDPB(dpb.diskletter, GPSAssistNow.GPSDataType.EPOData);
                                    }
                                    break;
                                default:
                                    break;

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless a backup is on, the uuid is non-empty, the device is not an old
        /// DPB10 and its disk is mounted. If the worker has no entry for the uuid, it prepares a
        /// job on the drive root (letter E gives "E:"). The folder is named by uuid when
        /// backupFolderType is "0" and by user label otherwise, and the job is queued only when
        /// init returns Wait. Status is then read back on each such call.
        /// </summary>
        public static void Backup(DPBInfo dpbInfo)
        {
            if (dpbInfo.status.isDoingBackup)
            {                
                DPBClass.DPBCamera dpb = dpbInfo.camera;
                if (string.IsNullOrEmpty(dpb.uuid))
                {
                    return;
                }
                if (dpbInfo.camera.isOldDPB10) return;

                Console.WriteLine(" Backup_BW_DoWork instance = " + dpb.uuid);
                if (dpb.diskStatus)
                {
                    if (Backup_Thread.macAddressToDeviceInfo.ContainsKey(dpb.uuid) == false)
                    {
                        dpbInfo.status.BackupProgress = 0;
                        ThreadProcessData threadProcessData = new ThreadProcessData(dpb.diskletter + ":", dpb.uuid);
                        
                        if (global_var.backupFolderType == "0")
                        {
                            threadProcessData.SetFolderName(dpb.uuid);
                        }
                        else
                        {
                            threadProcessData.SetFolderName(dpb.userlabel);
                        }

                        if (Backup_Thread.ThreadBackupInit(dpb.model, ref threadProcessData).Equals(BackupProcStatus.BackUpProc_Wait))
                        {
                            Backup_ThreadPool(threadProcessData, dpbInfo);
                        }
                    }
                    dpbInfo.status.CurrentBackupProcStatus = checkBackupStatus(dpbInfo);
                }
            }
        }

        /// <summary>
        /// Maps the worker's status for this uuid onto DPBStatus and the LED and returns it,
        /// writing the LED to the device at the end only when it differs. With no worker entry, a
        /// DoingBackup LED falls back to Plugged and Err is returned.
        /// </summary>
        private static BackupProcStatus checkBackupStatus(DPBInfo dpbInfo)
        {
            DPBClass.DPBCamera dpb = dpbInfo.camera;

            if (Backup_Thread.macAddressToDeviceInfo.TryGetValue(dpb.uuid, out BackUp_DeviceInfo inUseInfo))
            {
                BackupProcStatus procStatus = inUseInfo.Status;
                switch (procStatus)
                {
                    case BackupProcStatus.BackUpProc_DoWork:
                        dpbInfo.status.BackupProgress = inUseInfo.Progress;
                        dpbInfo.status.BackupFileName = inUseInfo.FileName;
                        dpbInfo.status.CurrentCount = inUseInfo.CompleteFileNum + " / " + inUseInfo.TotalFile;
                        dpbInfo.status.BackupLEDStatus = DPBClass.BackupStatus.DoingBackup;
                        break;
                    case BackupProcStatus.BackUpProc_Cmplt:
                        // The LED check keeps later ticks from starting the finishing thread again
                        // once Finish is set.
                        if (dpbInfo.status.BackupLEDStatus != DPBClass.BackupStatus.Finish)
                        {
                            Thread aThread = new Thread(
                            new ThreadStart(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                dpbInfo.status.isDoingBackup = false;
                                dpbInfo.status.BackupProgress = 100;
                                dpbInfo.status.BackupLEDStatus = DPBClass.BackupStatus.Finish;
                                dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                            }));
                            aThread.Start();
                        }

                        // Automatic formatting follows only when BackupAndFormat is on and this
                        // status object has never formatted.
                        if (global_var.BackupAndFormat == false)
                            break;

                        if (dpbInfo.status.hasFormated)
                        {
                            break;
                        }

                        // AutoFormat sets isFormating before its first await, so the device turns
                        // busy at once. HasGPSOfflineData is reset as soon as AutoFormat yields,
                        // yet the timer copies no GPS files until formatting ends.
                        Thread aFormatThread = new Thread(
                            new ThreadStart(() =>
                            {
                                Thread.CurrentThread.IsBackground = true;
                                AutoFormat(dpbInfo);
                                //备份完毕后，可能会插入订阅的信息文件，
                                //需重新复制A-GPS和某些型号的EPO进DPB。
                                dpbInfo.status.HasGPSOfflineData = false;                                
                            }));
                        aFormatThread.Start();
                        break;
                    case BackupProcStatus.BackUpProc_Unplugged:
                    case BackupProcStatus.BackUpProc_NoFile:
                        dpbInfo.status.isDoingBackup = false;
                        dpbInfo.status.BackupLEDStatus = DPBClass.BackupStatus.Finish;
                        break;
                    case BackupProcStatus.BackUpProc_Wait:     
                        dpbInfo.status.BackupLEDStatus = DPBClass.BackupStatus.Idle;
                        break;
                    case BackupProcStatus.BackUpProc_None:
                        break;
                    // Any other status is treated as an error: the worker's file name field
                    // carries the message and the LED returns to Plugged.
                    default:

                        dpbInfo.status.isDoingBackup = false;
                        dpbInfo.status.BackupFileName = inUseInfo.FileName;//Error Message
                        dpbInfo.status.BackupLEDStatus = DPBClass.BackupStatus.Plugged;
                        break;
                }
                if (dpb.backupStatus != dpbInfo.status.BackupLEDStatus)
                {
                    dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                }

                return procStatus;
            }
            else
            {
                if (dpbInfo.status.BackupLEDStatus == DPBClass.BackupStatus.DoingBackup)
                {
                    dpbInfo.status.BackupLEDStatus = DPBClass.BackupStatus.Plugged;
                    dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                }
            }

            return BackupProcStatus.BackUpProc_Err;
        }

        /// <summary>
        /// Setting isFormating makes the device busy for the timer and rescans and latches
        /// hasFormated. After a 2-second pause the format runs on a task, using the stored password
        /// for a locked device. The busy flag is then held 5 seconds more before it is cleared.
        /// </summary>
        static async void AutoFormat(DPBInfo dpbInfo)
        {
            dpbInfo.status.isFormating = true;
            await Task.Delay(2000);
            if (dpbInfo.camera.islock)
            {
                string password = "";
                global_var.PasswordList.TryGetValue(dpbInfo.camera.uuid, out password);
                await Task.Factory.StartNew(() => dpbInfo.camera.FormatDisk(password, true));
            }
            else
            {
                await Task.Factory.StartNew(() => dpbInfo.camera.FormatDisk(null, true));
            }
            await Task.Delay(5000);
            dpbInfo.status.isFormating = false;
        }

        /// <summary>
        /// Sends the local time with the current UTC offset converted to the library's TIME_ZONE,
        /// and returns the device's success flag.
        /// </summary>
        public static bool SyncTime(DPBInfo dpbInfo)
        {
            DateTime now = DateTime.Now;
            TimeSpan timeZoneSpan = TimeZoneHelper.getCurrentTimeSpan();
            DriveProBody.DPBClass.TIME_ZONE timeZone = TimeZoneHelper.ParseIntoTIME_ZONE(timeZoneSpan.ToString());
            return dpbInfo.camera.SetDateTime(now, timeZone);
        }

        private static void Backup_ThreadPool(ThreadProcessData threadProcessData, DPBInfo dpbInfo)
        {
            ThreadPool.QueueUserWorkItem(o => DPB_Backup_DoWork_Proc(threadProcessData, dpbInfo));
        }

        /// <summary>
        /// Holds a semaphore slot for the whole copy and shows DoingBackup once the slot is taken.
        /// tStatus starts as Error, so a throw from ThreadBackup also ends with the LED set to
        /// Idle, as a WaitLine result does.
        /// </summary>
        private static void DPB_Backup_DoWork_Proc(ThreadProcessData threadProcessData, DPBInfo dpbInfo)
        {
            BackupThreadPoolStatus tStatus = BackupThreadPoolStatus.BackupThreadError;
            DPBClass.DPBCamera dpb = dpbInfo.camera;
            try
            {
                // global_var.BackupSemaphore limits how many backups copy at once. Release sits in finally so a
                // throwing backup cannot leak a slot.
                global_var.BackupSemaphore.WaitOne();
                dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.DoingBackup;
                dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);

                tStatus = Backup_Thread.ThreadBackup(threadProcessData);
            }
            finally
            {
                global_var.BackupSemaphore.Release();
                if ((tStatus == BackupThreadPoolStatus.BackupThreadWaitLine) ||
                    (tStatus == BackupThreadPoolStatus.BackupThreadError))
                {
                    dpbInfo.status.BackupLEDStatus = DriveProBody.DPBClass.BackupStatus.Idle;
                    dpb.SetBackupStatus(dpbInfo.status.BackupLEDStatus);
                }
                else
                {

                }
            }
        }

        /// <summary>
        /// Entry for a combo box. ToString returns Text, which WPF displays when no template is
        /// set.
        /// </summary>
        public class ComboBoxItem
        {
            public string Text { get; set; }
            public int WaveInDeviceIndex { get; set; } = -1;
            private string UUID = "";
            /// <summary>
            /// An explicit value wins. While none is set and dpbInfo is attached, the camera's uuid
            /// is returned.
            /// </summary>
            public string CameraUUID
            {
                get
                {
                    if (dpbInfo != null)
                    {
                        if (UUID == "")
                        {
                            return dpbInfo.camera.uuid;
                        }
                    }
                    return UUID;
                }
                set
                {
                    UUID = value;
                }
            }
            public string MicDeviceID { get; set; }
            public string MonikerString { get; set; }
            public DPBInfo dpbInfo { get; set; }

            public override string ToString()
            {
                return Text;
            }
        }
    }
}
