/*
 * Copies media files from a device drive into a backup folder and records each copied file in a
 * SQLite table. ThreadBackupInit registers a device by MAC address in macAddressToDeviceInfo. It
 * maps the model to source folders, lists the files to copy for each FileType into the
 * ThreadProcessData, sums the folder sizes and appends the MAC to global_var.deviceWaitingList.
 * ThreadBackup later takes the same ThreadProcessData, checks the waiting list, and has
 * DoBackupFiles copy one type after another, skipping files the database already lists.
 * Stop2Backup cancels a token that Copy and DoBackupFiles check between chunks and between files,
 * and the shared BackUp_DeviceInfo carries status, counters and progress between all these calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Reflection;
using AForge.Video.DirectShow;
using System.Collections.Concurrent;
using System.Text;
using System.Linq.Expressions;
using System.Security.Principal;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Data.SQLite;
using Sentry;

namespace DPSecureApp.BackUpProc
{
    /// <summary>
    /// Static, so every device shares DESTINATION_ROOT, DB and the locks; per-device state lives
    /// only in the BackUp_DeviceInfo entries of macAddressToDeviceInfo.
    /// </summary>
    public static class Backup_Thread
    {
        #region Const

        /// <summary>
        /// Win32 error codes compared with the low 16 bits of an exception's HResult in
        /// DoBackupFiles, to choose a specific stop status instead of a plain error.
        /// </summary>
        private const int ERROR_HANDLE_DISK_FULL = 0x27;
        private const int ERROR_DISK_FULL = 0x70;
        private const int ERROR_DESPATH_NOT_EXIST = 0x1B1;  

        /// <summary>
        /// Shared by all devices and reassigned by every InitDestinationFolder call;
        /// CheckFolderandGetFileList and DoBackupFiles read it at the moment they build paths.
        /// </summary>
        private static string DESTINATION_ROOT = global_var.BackupPath;

        /// <summary>
        /// Top-level folder names on the device drive, one of which TryGetSourceFilePath picks by
        /// product code.
        /// </summary>
        private const string DPB10_ROOT = "DPB10";
        private const string DPB20_ROOT = "DPB20";
        private const string DPB52_ROOT = "DPB52";
        private const string DPB30_ROOT = "DPB30";
        private const string DPB40_ROOT = "DPB40";
        private const string DPB60_ROOT = "DPB60";
        private const string DPB70_ROOT = "DPB70";

        /// <summary>
        /// Separate roots for event recordings on models that have them; the event files sit in the
        /// VIDEO subfolder of these roots.
        /// </summary>
        private const string DPB10_EMR_ROOT = "DPB10_EMR";
        private const string DPB20_EMR_ROOT = "DPB20_EMR";
        private const string DPB52_EMR_ROOT = "DPB52_EMR";
        
        /// <summary>
        /// Subfolder names under a model root, one per FileType; EVENT is used under the main root
        /// only for DPB10C and DPB10D.
        /// </summary>
        private const string TRANSCEND_MOVIE_FOLDER = "VIDEO";
        private const string TRANSCEND_PHOTO_FOLDER = "PHOTO";
        private const string TRANSCEND_AUDIO_FOLDER = "AUDIO";
        private const string TRANSCEND_EMR_FOLDER = "EVENT";
        private const string TRANSCEND_TIMELAPSE_FOLDER = "TIMELAPSE";
        /// <summary>
        /// Passed to DatabaseStructure, which prefixes it with the Windows account name, so each
        /// account gets its own database file.
        /// </summary>
        public const string DB_FILE_NAME = "data.db";

        #endregion Const

        #region Static member

        /// <summary>
        /// Makes the check-and-add in ThreadBackupInit atomic, so two inits for one MAC cannot both
        /// register it.
        /// </summary>
        private static object lockerForDeviceDic = new object();
        /// <summary>
        /// Serialises ThreadBackup's look at the head of the waiting list and its status change to
        /// DoWork.
        /// </summary>
        private static object lockerForDeviceList = new object();
        /// <summary>
        /// Held around every database query and insert in this class; it is public, so code
        /// elsewhere can take the same lock around the same database.
        /// </summary>
        public  static readonly object lockerForSqliteCmd = new object();
        /// <summary>
        /// Replaced with a new DatabaseStructure at the start of each ThreadBackup call and then
        /// used by DoBackupFiles for that run.
        /// </summary>
        private static DatabaseStructure DB = null;
        /// <summary>
        /// Keyed by MAC address; an entry lives from ThreadBackupInit until RemoveDeviceInfo, and
        /// while it exists a new init for that MAC is refused with None.
        /// </summary>
        public static readonly ConcurrentDictionary<string, BackUp_DeviceInfo> macAddressToDeviceInfo = new ConcurrentDictionary<string, BackUp_DeviceInfo>();

        #endregion Static member

        #region Remove DeviceInfo from MacAddress2DeviceInfo dictionary
        /// <summary>
        /// Returns false on a null address instead of letting ConcurrentDictionary throw; an unknown
        /// address also returns false.
        /// </summary>
        public static bool RemoveDeviceInfo(string macAddress)
        {
            if (macAddress == null)
            {
                return false;
            }
            return macAddressToDeviceInfo.TryRemove(macAddress, out _);
        }

        #endregion Remove DeviceInfo from MacAddress2DeviceInfo dictionary
        
        #region Stop the backup process and change status

        /// <summary>
        /// Returns false only when the MAC is unknown, since currentStatus then stays Err, or when
        /// the device status already is Err. A running copy is only asked to stop: the status
        /// becomes WaitStop and the token is cancelled, and DoBackupFiles or ThreadBackup sets Stop
        /// once they see the token. A queued device, or one that ended on a disk or path error, is
        /// dropped from the waiting list and set to Stop at once. Any other status is handed back
        /// unchanged. A null address throws from TryGetValue.
        /// </summary>
        public static bool Stop2Backup(string macAddress, out BackupProcStatus currentStatus)
        {
            currentStatus = BackupProcStatus.BackUpProc_Err;
            BackUp_DeviceInfo deviceInfo;
            if (macAddressToDeviceInfo.TryGetValue(macAddress, out deviceInfo))
            {
                BackupProcStatus backupStatus = deviceInfo.Status;
                switch (backupStatus)
                {
                    case BackupProcStatus.BackUpProc_DoWork:
                        deviceInfo.Status = BackupProcStatus.BackUpProc_WaitStop;
                        deviceInfo.Cancel();
                        currentStatus = BackupProcStatus.BackUpProc_WaitStop;
                        break;
                    case BackupProcStatus.BackUpProc_NotEnoughSpace:
                    case BackupProcStatus.BackUpProc_FileNotFound:
                    case BackupProcStatus.BackUpProc_DirectoryNotFound:
                    case BackupProcStatus.BackUpProc_DestinationNotFound:
                    case BackupProcStatus.BackUpProc_Wait:
                        // With the MAC gone from the queue, ThreadBackup never finds it at the
                        // head; it then sees status Stop and returns BackupThreadStop without
                        // copying.
                        global_var.SafeRemoveDeviceWaitingItem(macAddress);
                        deviceInfo.Status = BackupProcStatus.BackUpProc_Stop;
                        currentStatus = BackupProcStatus.BackUpProc_Stop;
                        break;
                    default:
                        currentStatus = backupStatus;
                        break;
                }
            }

            if (currentStatus == BackupProcStatus.BackUpProc_Err)
                return false;
            return true;
        }

        #endregion Stop the backup process and change status

        #region Execute copy one file
        /// <summary>
        /// Copies in 1 MiB chunks and checks the device's cancellation token before it writes each
        /// chunk. On cancel both streams are closed, the partial output file is deleted and false
        /// is returned. Errors from opening, reading or writing are not caught here and reach
        /// DoBackupFiles' handlers. The destination folder must already exist;
        /// CheckFolderandGetFileList creates it.
        /// </summary>
        public static bool Copy(string inputFilePath, string outputFilePath, BackUp_DeviceInfo deviceInfo)
        {
            int bufferSize = 1024 * 1024;
            using FileStream fileStreamWrite = new FileStream(outputFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
            using FileStream fileStreamRead = new FileStream(inputFilePath, FileMode.Open, FileAccess.Read);  //一样的读取模式 
            // Setting the length to the source size also cuts off any longer file already at the
            // destination, so no old tail stays behind the new bytes.
            fileStreamWrite.SetLength(fileStreamRead.Length);
            int readSize = -1;
            byte[] buffer = new byte[bufferSize];//设置下缓存

            // A 0-byte source never enters the loop and leaves an empty output file, which counts
            // as a finished copy.
            while ((readSize = fileStreamRead.Read(buffer, 0, bufferSize)) > 0)  //循环读取，知道文件最后；此处并非一次读取完，可以是多次完成整个程序；
            {
                // If cancel
                if (deviceInfo.cancellationTokenSource.IsCancellationRequested)
                {
                    // Closing before File.Delete releases the write handle that would otherwise
                    // hold the file; the using declarations dispose the streams again at return.
                    fileStreamRead.Close();
                    fileStreamWrite.Close();
                    File.Delete(outputFilePath);
                    return false;
                }
                fileStreamWrite.Write(buffer, 0, readSize);   //一次写这么大
            }
            //关闭流啊；
            fileStreamRead.Close();
            fileStreamWrite.Close();
            return true;
        }

        #endregion Copy one file

        #region ThreadBackupInit
        /// <summary>
        /// Registers the MAC and prepares its file lists. It returns None if the MAC is already
        /// registered, Err if the product code is not handled or the setup throws, Wait with the
        /// MAC queued when any file is found, and NoFile otherwise. On Err the entry added here
        /// stays in macAddressToDeviceInfo, so later inits for that MAC return None until
        /// RemoveDeviceInfo is called.
        /// </summary>
        public static BackupProcStatus ThreadBackupInit(string Modelname, ref ThreadProcessData threadProcessData)
        {
            Dictionary<FileType, string> SourceFilePath;
            string diskDriveName = threadProcessData.GetDiskDriveName();
            string macAddress = threadProcessData.GetMacAddress();

            lock (lockerForDeviceDic)
            {
                if (macAddressToDeviceInfo.ContainsKey(macAddress))
                {
                    return BackupProcStatus.BackUpProc_None;
                }
                // Added under the lock before the slow disk scan, so a concurrent init for the
                // same MAC already sees it and returns None.
                macAddressToDeviceInfo[macAddress] = new BackUp_DeviceInfo();
            }

            if (!InitSourceFilePath(Modelname, diskDriveName, out SourceFilePath))
                return BackupProcStatus.BackUpProc_Err;

            // Must run before the file lists are built, because CheckFolderandGetFileList creates
            // the destination folders under DESTINATION_ROOT.
            InitDestinationFolder();

            Dictionary<FileType, String[]> FileCollection = new Dictionary<FileType, string[]>();
            // A type with no source path gets an empty array; for the others
            // CheckFolderandGetFileList also stores the list in threadProcessData.FileCollection,
            // which DoBackupFiles reads later.
            foreach (FileType type in Enum.GetValues(typeof(FileType)))
            {
                FileCollection[type] =
                    string.IsNullOrEmpty(SourceFilePath[type]) ? new String[0] : CheckFolderandGetFileList(SourceFilePath, type, ref threadProcessData);
            }

            BackUp_DeviceInfo deviceInfo;
            // The entry can be gone here if RemoveDeviceInfo ran during the file scan.
            if (!macAddressToDeviceInfo.TryGetValue(macAddress, out deviceInfo))
                return BackupProcStatus.BackUpProc_Err;

            try
            {
                int totalFileCount = 0;
                foreach (FileType type in Enum.GetValues(typeof(FileType)))
                {
                    totalFileCount += FileCollection[type].Length;
                }
                
                if (totalFileCount != 0)
                {
                    deviceInfo.TotalFile = totalFileCount;
                    deviceInfo.CompleteFileNum = 0;
                    deviceInfo.Status = BackupProcStatus.BackUpProc_Wait;
                    deviceInfo.CompleteCapacity = 0;
                    deviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadWaitLine;
                    // Measures whole existing source folders through GetFolderSize, including
                    // files the extension and hidden filters skip, so this is the progress
                    // denominator rather than the sum of the listed file sizes.
                    deviceInfo.TotalCapacity = Enum.GetValues(typeof(FileType)).Cast<FileType>().
                        Where(fileType => Directory.Exists(SourceFilePath[fileType])).Sum(fileType => GetFolderSize(SourceFilePath[fileType]));
                    // ThreadBackup starts copying for a device only once its MAC is at index 0 of
                    // this list.
                    global_var.deviceWaitingList.Add(macAddress);//add to waiting list
                    return BackupProcStatus.BackUpProc_Wait;
                }

                // Reached only when every list is empty, so TotalFile is 0 here.
                deviceInfo.TotalFile = FileCollection[FileType.VIDEO].Length +
                                       FileCollection[FileType.EVENT].Length +
                                       FileCollection[FileType.PHOTO].Length;
                deviceInfo.CompleteFileNum = 0;
                deviceInfo.Status = BackupProcStatus.BackUpProc_NoFile;
                deviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadCmplete;
                return BackupProcStatus.BackUpProc_NoFile;
            }
            catch (Exception e)
            {
                // Covers failures such as a COM error in GetFolderSize; the device entry keeps
                // whatever fields had already been set.
                string errorMsg = "Backup process status error! \n " + e.Message;
                HandleException(e, errorMsg);
                return BackupProcStatus.BackUpProc_Err;
            }
        }

        private static bool InitSourceFilePath(string modelName, string diskDriveName, out Dictionary<FileType, string> sourceFilePath)
        {
            // Every FileType starts as an empty string, which later means there is nothing to scan
            // for that type.
            sourceFilePath = Enum.GetValues(typeof(FileType)).Cast<FileType>().ToDictionary(ft => ft, ft => string.Empty);

            if (!TryGetSourceFilePath(modelName, diskDriveName, ref sourceFilePath))
                return false;
            return true;
        }

        /// <summary>
        /// Maps the model name through DriveProBody.Constants.dicProductName to a product code and
        /// then to folder roots on the drive. For example, code DPB20A on drive E:\ gives
        /// E:\DPB20\VIDEO for VIDEO and E:\DPB20_EMR\VIDEO for EVENT. A code not handled by the
        /// switch returns false, which makes the init return Err. A model name missing from the
        /// dictionary returns true with every path empty, which ends as NoFile.
        /// </summary>
        private static bool TryGetSourceFilePath(string modelName, string diskDriveName, ref Dictionary<FileType, string> sourceFilePath)
        {
            var Tprodcut = string.Empty;
            var TprodcutET = string.Empty;
            string dicProductNameValue;
            if (DriveProBody.Constants.dicProductName.TryGetValue(modelName, out dicProductNameValue))
            {
                switch (dicProductNameValue)
                {
                    case "DPB10A":
                    case "DPB10B":
                        Tprodcut   = DPB10_ROOT;
                        TprodcutET = DPB10_EMR_ROOT;
                        break;
                    case "DPB10C":
                    case "DPB10D":
                        Tprodcut = DPB10_ROOT;
                        break;
                    case "DPB20A":
                        Tprodcut   = DPB20_ROOT;
                        TprodcutET = DPB20_EMR_ROOT;
                        break;
                    case "DPB52A":
                        Tprodcut   = DPB52_ROOT;
                        TprodcutET = DPB52_EMR_ROOT;
                        break;
                    case "DPB30A":
                        Tprodcut = DPB30_ROOT;
                        break;
                    case "DPB40A":
                        Tprodcut = DPB40_ROOT;
                        break;
                    case "DPB60A":
                        Tprodcut = DPB60_ROOT;
                        break;
                    case "DPB70A":
                        Tprodcut = DPB70_ROOT;
                        break;
                    default:
                        return false;
                }            
             }

            // Only a model with a main root gets VIDEO, PHOTO, AUDIO and TIMELAPSE paths; the
            // folders need not exist, since callers check Directory.Exists before scanning.
            if ((!string.IsNullOrEmpty(Tprodcut)) && (!string.IsNullOrWhiteSpace(Tprodcut)))
            {
                string TprodcutPath = Path.Combine(diskDriveName, Tprodcut);

                sourceFilePath[FileType.VIDEO] =
                    Path.Combine(TprodcutPath, TRANSCEND_MOVIE_FOLDER);

                sourceFilePath[FileType.PHOTO] =
                    Path.Combine(TprodcutPath, TRANSCEND_PHOTO_FOLDER);

                sourceFilePath[FileType.AUDIO] =
                    Path.Combine(TprodcutPath, TRANSCEND_AUDIO_FOLDER);

                sourceFilePath[FileType.TIMELAPSE] =
                    Path.Combine(TprodcutPath, TRANSCEND_TIMELAPSE_FOLDER);

                // DPB10C and DPB10D have no EMR root, so their events come from an EVENT folder
                // inside the main root.
                if ((dicProductNameValue == "DPB10C") || (dicProductNameValue == "DPB10D"))
                {
                        sourceFilePath[FileType.EVENT] =
                            Path.Combine(TprodcutPath, TRANSCEND_EMR_FOLDER);
                }
            }

            // For a model with an EMR root, EVENT points at that root's VIDEO folder, for example
            // E:\DPB10_EMR\VIDEO for DPB10A.
            if ((!string.IsNullOrEmpty(TprodcutET)) && (!string.IsNullOrWhiteSpace(TprodcutET)))
            {
                sourceFilePath[FileType.EVENT] =
                    Path.Combine(diskDriveName, TprodcutET, TRANSCEND_MOVIE_FOLDER);
            }
            
            return true;
        }

        /// <summary>
        /// Recomputes the shared DESTINATION_ROOT from global_var.BackupPath and adds a subfolder
        /// named after the Windows user when DataEncrypt is on. A newly created folder is
        /// EFS-encrypted with File.Encrypt, so files created inside it later are encrypted too; a
        /// folder that already exists is left as it is. A failure is reported to App Center and
        /// Sentry but not rethrown, so the init goes on.
        /// </summary>
        private static void InitDestinationFolder()
        {
            string userName = Environment.UserName;
            DESTINATION_ROOT = global_var.BackupPath;
            if (global_var.DataEncrypt)
                DESTINATION_ROOT = DESTINATION_ROOT + "\\" + userName;

            if (!Directory.Exists(DESTINATION_ROOT))
            {
                try
                {
                    Directory.CreateDirectory(DESTINATION_ROOT);
                    if (global_var.DataEncrypt) File.Encrypt(DESTINATION_ROOT);
                }
                catch (Exception e)
                {
                    string errorMessage = "EFS Encryption fail!\n" + e.Message;
                    ErrorAttachmentLog[] logs = { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
                    Crashes.TrackError(e, null, logs);
                    SentrySdk.CaptureMessage(e.Message, configureScope: (scope =>
                    {
                        byte[] attachment = Encoding.UTF8.GetBytes(errorMessage);
                        scope.AddAttachment(new MemoryStream(attachment), "Info.txt");
                    }), level: SentryLevel.Info);
                }
            }
        }

        /// <summary>
        /// Creates DESTINATION_ROOT\&lt;folder name&gt;\&lt;type&gt; and returns the source files
        /// of that type that are not hidden, also storing them in threadProcessData.FileCollection.
        /// VIDEO and EVENT also search subfolders and keep names ending in .MOV or .MP4, matched
        /// case-sensitively by EndsWith. PHOTO, AUDIO and TIMELAPSE search only the top folder with
        /// the *.jpg, *.wav and *.avi patterns. A missing source folder or any exception gives an
        /// empty array, and after an exception FileCollection is left as it was.
        /// </summary>
        private static string[] CheckFolderandGetFileList(Dictionary<FileType, string> SourceFilePath, FileType type, ref ThreadProcessData threadProcessData)
        {
            string[] fileList = new string[0];
            string sourceFolder = SourceFilePath[type];

            if (Directory.Exists(sourceFolder))
            {
                string destinationFolder = DESTINATION_ROOT + "\\" + threadProcessData.GetFolderName() + "\\" + type.ToString();
                try
                {
                    Directory.CreateDirectory(destinationFolder);
                    switch (type)
                    {
                        case FileType.VIDEO:
                            fileList =
                                Directory
                                    .GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories)
                                    .Where(x => (x.EndsWith(".MOV") || x.EndsWith(".MP4"))&&
                                                ((new FileInfo(x).Attributes & FileAttributes.Hidden) == 0))
                                    .ToArray();
                            threadProcessData.FileCollection[FileType.VIDEO] = fileList;
                            break;
                        case FileType.EVENT:
                            fileList =
                                Directory
                                    .GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories)
                                    .Where(x => (x.EndsWith(".MOV") || x.EndsWith(".MP4")) &&
                                        ((new FileInfo(x).Attributes & FileAttributes.Hidden) == 0))
                                    .ToArray();
                            threadProcessData.FileCollection[FileType.EVENT] = fileList;
                            break;
                        case FileType.PHOTO:
                            fileList =
                                Directory
                                    .GetFiles(sourceFolder, "*.jpg")
                                    .Where(x => ((new FileInfo(x).Attributes & FileAttributes.Hidden) == 0))
                                    .ToArray();
                            threadProcessData.FileCollection[FileType.PHOTO] = fileList;
                            break;
                        case FileType.AUDIO:
                            fileList =
                                Directory
                                    .GetFiles(sourceFolder, "*.wav")
                                    .Where(x => ((new FileInfo(x).Attributes & FileAttributes.Hidden) == 0))
                                    .ToArray();
                            threadProcessData.FileCollection[FileType.AUDIO] = fileList;
                            break;
                        case FileType.TIMELAPSE:
                            fileList =
                                Directory
                                    .GetFiles(sourceFolder, "*.avi")
                                    .Where(x => ((new FileInfo(x).Attributes & FileAttributes.Hidden) == 0))
                                    .ToArray();
                            threadProcessData.FileCollection[FileType.TIMELAPSE] = fileList;
                            break;
                    }
                }
                catch (Exception)
                {
                    fileList = new String[0];
                }
            }
            return fileList;
        }
        #endregion ThreadBackupInit
        
        #region ThreadBackup -- Do backup
        /// <summary>
        /// Runs one device's backup. It proceeds only if this MAC is at the head of
        /// deviceWaitingList. Otherwise a device still in Wait or DoWork returns WaitLine so it can
        /// be tried again later, a device stopped while waiting returns Stop, and other statuses go
        /// on to copy anyway.
        /// </summary>
        public static BackupThreadPoolStatus ThreadBackup(object param)
        {
            ThreadProcessData TPdata = (ThreadProcessData)param;
            String macAddress = TPdata.GetMacAddress();

            // The constructor opens and closes the per-user database file once; this DB then
            // serves every query and insert in the run.
            DB = new DatabaseStructure(DB_FILE_NAME);
            BackupThreadPoolStatus backupStaus;

            lock (lockerForDeviceList)
            {
                // An empty queue counts as an error even when the device is registered.
                if (global_var.deviceWaitingList.Count == 0)
                {
                    return BackupThreadPoolStatus.BackupThreadError;
                }
                BackUp_DeviceInfo deviceInfo;
                if (!macAddressToDeviceInfo.TryGetValue(macAddress, out deviceInfo))
                {
                    return BackupThreadPoolStatus.BackupThreadError;
                }
                // The MAC is removed while the lock is still held, so the next queued device can
                // become head only after this one is marked DoWork.
                if (global_var.deviceWaitingList[0] == macAddress)
                {
                    deviceInfo.Status = BackupProcStatus.BackUpProc_DoWork;
                    global_var.SafeRemoveDeviceWaitingItem(macAddress);
                }
                else
                {
                    BackupProcStatus status = deviceInfo.Status;
                    if (status == BackupProcStatus.BackUpProc_DoWork ||
                        status == BackupProcStatus.BackUpProc_Wait)
                    {
                        deviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadWaitLine;
                        return BackupThreadPoolStatus.BackupThreadWaitLine;
                    }
                    if (status == BackupProcStatus.BackUpProc_Stop)
                    {
                        deviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadStop;
                        return BackupThreadPoolStatus.BackupThreadStop;
                    }
                }
            }

            // Order of copying: EVENT first, then VIDEO, PHOTO, AUDIO and TIMELAPSE; the first
            // type that fails or is cancelled ends the run with the status it reports.
            List<FileType> fileTypes = new List<FileType>();
            fileTypes.Add(FileType.EVENT);
            fileTypes.Add(FileType.VIDEO);
            fileTypes.Add(FileType.PHOTO);
            fileTypes.Add(FileType.AUDIO);
            fileTypes.Add(FileType.TIMELAPSE);

            foreach (FileType fileType in fileTypes)
            {
                if (!DoBackupFiles(TPdata, fileType, out backupStaus))
                {
                    return backupStaus;
                }
            }

            BackUp_DeviceInfo DeviceInfo;
            if (macAddressToDeviceInfo.TryGetValue(macAddress, out DeviceInfo))
            {
                // A stop during the last file is seen by no later file: it ends here as Stop,
                // since WaitStop would ignore Cmplt.
                if (DeviceInfo.cancellationTokenSource.IsCancellationRequested)
                {
                    DeviceInfo.Status = BackupProcStatus.BackUpProc_Stop;
                    DeviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadStop;
                    return BackupThreadPoolStatus.BackupThreadStop;
                }
                DeviceInfo.Status = BackupProcStatus.BackUpProc_Cmplt;
                DeviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadCmplete;

                return BackupThreadPoolStatus.BackupThreadCmplete;
            }
            
            // Reached when the device entry was removed while its files were being copied.
            return BackupThreadPoolStatus.BackupThreadError;
        }

        private static bool DoBackupFiles(ThreadProcessData threadProcessData, FileType fileType, out BackupThreadPoolStatus backupStaus)
        {
            String macAddress = threadProcessData.GetMacAddress();
            String fileTypeLog = "[" + fileType.ToString() + "] ";

            BackUp_DeviceInfo deviceInfo;
            foreach (string item in threadProcessData.FileCollection[fileType])
            {
                if (macAddressToDeviceInfo.TryGetValue(macAddress, out deviceInfo))
                {
                    if (deviceInfo.cancellationTokenSource.IsCancellationRequested)
                    {
                        deviceInfo.Status = BackupProcStatus.BackUpProc_Stop;
                        deviceInfo.ThreadPoolStatus = BackupThreadPoolStatus.BackupThreadStop;
                        backupStaus = BackupThreadPoolStatus.BackupThreadStop;
                        return false;
                    }

                    try
                    {
                        FileInfo file = new FileInfo(item);
                        String fileNameWithoutExt = Path.GetFileNameWithoutExtension(file.Name);
                        // For example, root D:\Backup with folder name CAM1 and the VIDEO file
                        // X.MP4 gives D:\Backup\CAM1\VIDEO\X.MP4; this full path is also the URL
                        // stored in the database.
                        String destinationFullName = Path.Combine(Path.Combine(DESTINATION_ROOT, threadProcessData.GetFolderName(), fileType.ToString()), file.Name);

                        String destinationFileName = Path.GetFileName(destinationFullName) ?? string.Empty;
                        bool exist = false;
                        // The database is asked only when the destination file is already on disk;
                        // a file that is present but has no row is copied again over it.
                        if (File.Exists(destinationFullName))
                        {
                            lock (lockerForSqliteCmd)
                            {
                                // IS compares like = but also matches NULL; SQLiteCmdResult turns
                                // a count of at least 1 into true.
                                string sqlQuery = "SELECT COUNT(*) FROM DATA WHERE camera IS @camera AND URL IS @url;";
                                SQLiteParameter[] queryParameters =
                                {
                                    new SQLiteParameter("@camera", macAddress),
                                    new SQLiteParameter("@url", destinationFullName)
                                };
                                exist = DB.SQLiteCmdResult(DB_FILE_NAME, sqlQuery, queryParameters);
                            }
                        }

                        if (exist)
                        {
                            deviceInfo.FileName = destinationFileName;
                            deviceInfo.CompleteFileNum += 1;
                            deviceInfo.CompleteCapacity += file.Length;
                            // Integer percentage of bytes, e.g. 250 MB done of 1000 MB gives 25.
                            // TotalCapacity is never 0 here, because a device with files is only
                            // queued with nonzero folder sizes counted. A zero total would throw
                            // DivideByZeroException into the outer catch, which ends with Err.
                            deviceInfo.Progress = deviceInfo.CompleteCapacity * 100 / deviceInfo.TotalCapacity;
                            Console.WriteLine(String.Format("{0} {1} : {2} File Exist, item = {3}", fileTypeLog, deviceInfo.CompleteFileNum, macAddress, item));
                        }
                        else
                        {
                            try
                            {
                                #region Check Source File
                                Console.WriteLine("{0} destinationFullName = {1} begins", fileTypeLog, destinationFullName);

                                deviceInfo.FileName = Path.GetFileName(destinationFullName);
                                DateTime uploadDate = DateTime.Now;
                                // False means the copy was cancelled and the partial file deleted;
                                // continue goes to the next item, whose cancellation check ends
                                // the loop with Stop. When no item follows, ThreadBackup's final
                                // check sets Stop.
                                if (!Copy(file.FullName, destinationFullName, deviceInfo))
                                {
                                    continue;
                                }

                                deviceInfo.CompleteFileNum += 1;
                                deviceInfo.CompleteCapacity += file.Length;
                                // Progress is recomputed only after a finished copy, so while a
                                // large file copies it shows the value from the file before.
                                deviceInfo.Progress = deviceInfo.CompleteCapacity * 100 / deviceInfo.TotalCapacity;
                                Console.WriteLine("{0} Progress = {1}", fileTypeLog, deviceInfo.Progress);
                                Console.WriteLine("{0} destinationFullName = {1} ends", fileTypeLog, destinationFullName);

                                // Metadata and hash are read from the source after the copy;
                                // computeSHA2 returns an empty string on failure, and that is
                                // stored as it is.
                                VelvoVia.VideoMetaData metaData= new VelvoVia.VideoMetaData();
                                metaData.ParseMetaData(file.FullName);
                                string sha2 = computeSHA2(file.FullName);

                                // The lock keeps device threads from running inserts against the
                                // same database file at the same moment.
                                lock (lockerForSqliteCmd)
                                {
                                    Console.WriteLine("{0} destinationFullName = {1} database begins", fileTypeLog, destinationFullName);

                                    // Description and Retention are written as empty literals; the
                                    // "" + prefixes on the parameters turn null metadata values
                                    // into empty strings.
                                    string sqlCommand =
                                        "INSERT INTO DATA (FileName, Camera,AgentID,GPSLatitude,GPSLongitude, UploadDate, URL, Category, Description, Retention, SHA2, CreateDate) " +
                                        "VALUES (@FileName, @Camera, @AgentID, @GPSLatitude, @GPSLongitude, @UploadDate, @URL, @Category, '', '', @SHA2, @CreateDate)  ";
                                    SQLiteParameter[] commandParameters =
                                    {
                                        new SQLiteParameter("@FileName", "" + fileNameWithoutExt),
                                        new SQLiteParameter("@Camera", "" + macAddress),
                                        new SQLiteParameter("@AgentID", "" + metaData.AgentID),
                                        new SQLiteParameter("@GPSLatitude", "" + metaData.GPSLatitude),
                                        new SQLiteParameter("@GPSLongitude", "" + metaData.GPSLongitude),
                                        new SQLiteParameter("@UploadDate", uploadDate.ToString("yyyy/MM/dd HH:mm:ss")),
                                        new SQLiteParameter("@URL", "" + destinationFullName),
                                        new SQLiteParameter("@Category", "" + metaData.Category),
                                        new SQLiteParameter("@SHA2", "" + sha2),
                                        new SQLiteParameter("@CreateDate", file.CreationTime.ToString("yyyy/MM/dd HH:mm:ss"))
                                    };
                                    // An insert error is rethrown by SQLiteCmdExecution and
                                    // reaches the general catch below, after the file has already
                                    // been copied and counted.
                                    DB.SQLiteCmdExecution(DB_FILE_NAME, sqlCommand, commandParameters);

                                    Console.WriteLine("{0} destinationFullName = {1} database ends", fileTypeLog, destinationFullName);
                                }
                                
                                #endregion Check Source File
                            }
                            catch (DirectoryNotFoundException e)
                            {
                                string errorMsg = "Backup " + fileType.ToString() + " == DirectoryNotFoundException. : \n" + e.Message;
                                HandleException(e, errorMsg);
                                deviceInfo.Status = BackupProcStatus.BackUpProc_DirectoryNotFound;
                                backupStaus = BackupThreadPoolStatus.BackupThreadStop;
                                return false;
                            }
                            catch (FileNotFoundException e)
                            {
                                string errorMsg = "Backup " + fileType.ToString() + " == FileNotFoundException. : \n" + e.Message;
                                HandleException(e, errorMsg);
                                deviceInfo.Status = BackupProcStatus.BackUpProc_FileNotFound;
                                backupStaus = BackupThreadPoolStatus.BackupThreadStop;
                                return false;
                            }
                            catch (Exception e)
                            {
                                // The low 16 bits of an HResult built from a Win32 error hold that
                                // error code. A full disk or a missing destination ends the run
                                // with BackupThreadStop and a status that Stop2Backup can clear.
                                // Anything else counts the file as done and ends with
                                // BackupThreadError.
                                int errorCode = e.HResult & 0xffff;
                                string errorMsg = e.Message;
                                switch (errorCode)
                                {
                                    case ERROR_HANDLE_DISK_FULL:
                                    case ERROR_DISK_FULL:
                                        errorMsg = "Backup " + fileType.ToString() + " == Not enough space. : \n" + e.Message;
                                        deviceInfo.Status = BackupProcStatus.BackUpProc_NotEnoughSpace;
                                        backupStaus = BackupThreadPoolStatus.BackupThreadStop;
                                        break;
                                    case ERROR_DESPATH_NOT_EXIST:
                                        errorMsg = "Backup " + fileType.ToString() + " == Destination not found : \n" + e.Message;
                                        deviceInfo.Status = BackupProcStatus.BackUpProc_DestinationNotFound;
                                        backupStaus = BackupThreadPoolStatus.BackupThreadStop;
                                        break;
                                    default:
                                        deviceInfo.CompleteFileNum += 1;
                                        deviceInfo.Progress = deviceInfo.CompleteCapacity * 100 / deviceInfo.TotalCapacity;
                                        Console.WriteLine("{0}  {0} Exist ThreadPoolCallback", fileTypeLog, e.GetType().Name);
                                        errorMsg = "Backup video. IOException (copy video). \n" + e.Message;
                                        deviceInfo.Status = BackupProcStatus.BackUpProc_Err;
                                        backupStaus = BackupThreadPoolStatus.BackupThreadError;
                                        break;
                                }
                                HandleException(e, errorMsg);
                                return false;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0}  FileInfo Exception : {1}", fileTypeLog, ex.Message);
                        deviceInfo.Status = BackupProcStatus.BackUpProc_Err;
                        backupStaus = BackupThreadPoolStatus.BackupThreadError;
                        return false;
                    }
                }

                // Update
                if (macAddressToDeviceInfo.ContainsKey(macAddress))
                    macAddressToDeviceInfo[macAddress] = deviceInfo;
                else
                {
                    Console.WriteLine("{0}  Exist ThreadPoolCallback", " KeyNotFound : {1}", fileTypeLog, macAddress);
                    backupStaus = BackupThreadPoolStatus.BackupThreadError;
                    return false;
                }
            }

            backupStaus = BackupThreadPoolStatus.BackupThreadNone;
            return true;
        }
        #endregion ThreadBackup
        
        #region GetFolderSize
        /// <summary>
        /// Reads a folder's total size in bytes, subfolders included, from the Windows
        /// Scripting.FileSystemObject COM object through late binding, and releases both COM
        /// objects on success. A missing folder or an unavailable ProgID throws, and
        /// ThreadBackupInit catches it.
        /// </summary>
        private static long GetFolderSize(string folder)
        {
            Type fsoType = Type.GetTypeFromProgID("Scripting.FileSystemObject");
            dynamic fso = Activator.CreateInstance(fsoType);
            dynamic objfolder = fsoType.InvokeMember("GetFolder", BindingFlags.InvokeMethod, null, fso, new object[] { folder });
            long size = Convert.ToInt64(fsoType.InvokeMember("Size", BindingFlags.GetProperty, null, objfolder, null));
            Marshal.ReleaseComObject(objfolder);
            Marshal.ReleaseComObject(fso);
            return size;
        }
        #endregion GetFolderSize
        
        #region SHA2 computation
        /// <summary>
        /// Returns the SHA-256 of the file as 64 uppercase hex characters; BitConverter gives AB-01
        /// for the bytes 0xAB and 0x01, and the Replace turns it into AB01. On a read error it
        /// reports the exception and returns an empty string.
        /// </summary>
        public static String computeSHA2(String filePath)
        {
            String path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            using SHA256 SHA2 = SHA256.Create();
            try
            {
                using FileStream fileCheckSum = new FileStream(filePath, FileMode.Open, FileAccess.Read);

                fileCheckSum.Position = 0;
                string SHA2string = BitConverter.ToString(SHA2.ComputeHash(fileCheckSum)).Replace("-", string.Empty);
                fileCheckSum.Close();
                return SHA2string;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message.ToString());
                string errorMsg = "computeSHA2 Fail.\n" + e.Message;
                HandleException(e, errorMsg);
            }
            return string.Empty;
        }
        #endregion Compute SHA2
        #region HandleException
        /// <summary>
        /// Sends the exception to App Center Crashes and to Sentry as a message, each with the text
        /// attached as Info.txt; a null or empty errorMessage falls back to the exception's own
        /// message.
        /// </summary>
        private static void HandleException(Exception ex, string errorMessage=null)
        {
            if (string.IsNullOrEmpty(errorMessage))
                errorMessage = ex.Message ?? "Unknown error";
            ErrorAttachmentLog[] logs = { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
            Crashes.TrackError(ex, null, logs);
            SentrySdk.CaptureMessage(ex.Message, configureScope: (scope =>
            {
                scope.Level = SentryLevel.Warning;
                byte[] attachment = Encoding.UTF8.GetBytes(errorMessage);
                scope.AddAttachment(new MemoryStream(attachment), "Info.txt");
            }), level: SentryLevel.Info);
        }
        #endregion HandleException
    }
}
