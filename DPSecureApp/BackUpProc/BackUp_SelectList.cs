/*
 * Tracks one device's backup state and progress, and carries the identifiers and per-type file
 * lists that a backup worker needs. BackUp_DeviceInfo holds status, counters, sizes and a
 * cancellation source; its Status setter is the only member with a rule beyond plain storage.
 * ThreadProcessData is filled through setters and read back through getters, and it starts with an
 * empty file list for every FileType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DPSecureApp.BackUpProc
{
    public class BackUp_DeviceInfo
    {
        /// <summary>
        /// Written only through the Status setter, so the WaitStop latch below always applies to
        /// it.
        /// </summary>
        private BackupProcStatus m_status;
        private int m_waitingDevice;
        private int m_completeFile;
        private int m_totalFile;

        private long m_totalCapacity { get; set; }

        private long m_completeCapacity { get; set; }

        private BackupThreadPoolStatus m_threadpool_status { get; set; }

        private double m_progress { get; set; }

        private bool isDoingBackup { get; set; }

        private string m_fileName { get; set; }

        private string m_count { get; set; }
        /// <summary>
        /// One source per instance: Cancel signals it and Dispose releases it, so Cancel has to
        /// come before Dispose, because a disposed source throws ObjectDisposedException on Cancel.
        /// </summary>
        public System.Threading.CancellationTokenSource cancellationTokenSource = new System.Threading.CancellationTokenSource();


        /// <summary>m_userName이 "" 일 때는 free state임</summary>
        private string m_userName = "";

        public BackUp_DeviceInfo()
        {
            m_status = BackupProcStatus.BackUpProc_None;
            m_waitingDevice = 0;
            m_completeFile = 0;
            m_totalFile = 0;
            m_totalCapacity = 0;
            m_completeCapacity = 0;
            m_progress = 0;
            m_userName = "";

            isDoingBackup = false;
        }

        public BackupProcStatus Status
        {
            get
            {
                return m_status;
            }

            set
            {
                // Once the status is WaitStop, only Stop can replace it and any other write is
                // silently dropped. For example, WaitStop then Cmplt stays WaitStop, and a later
                // Stop gives Stop. From any other state every value is accepted.
                if (m_status == BackupProcStatus.BackUpProc_WaitStop && value != BackupProcStatus.BackUpProc_Stop)
                {
                    // do noting
                }
                else
                {
                    m_status = value;
                }
            }
        }

        public int WaitingDevice
        {
            get
            {
                return m_waitingDevice;
            }

            set
            {
                m_waitingDevice = value;
            }
        }
        
       

        public int CompleteFile
        {
            get
            {
                return m_completeFile;
            }

            set
            {
                m_completeFile = value;
            }
        }
        public int TotalFile
        {
            get
            {
                return m_totalFile;
            }

            set
            {
                m_totalFile = value;
            }
        }
        public string UserName
        {
            get
            {
                return m_userName;
            }

            set
            {
                m_userName = value;
            }
        }
        /// <summary>
        /// Reads and writes the same field as CompleteFile, so the two properties always hold the
        /// same count.
        /// </summary>
        public int CompleteFileNum
        {
            get
            {
                return m_completeFile;
            }

            set
            {
                m_completeFile = value;
            }
        }
        public long TotalCapacity
        {
            get
            {
                return m_totalCapacity;
            }

            set
            {
                m_totalCapacity = value;
            }
        }
        public long CompleteCapacity
        {
            get
            {
                return m_completeCapacity;
            }

            set
            {
                m_completeCapacity = value;
            }
        }
        /// <summary>
        /// Stored exactly as given; no range is checked here.
        /// </summary>
        public double Progress
        {
            get
            {
                return m_progress;
            }

            set
            {
                m_progress = value;
            }
        }

        /// <summary>
        /// Not set in the constructor, so it stays null until it is assigned.
        /// </summary>
        public string FileName
        {
            get
            {
                return m_fileName;
            }

            set
            {
                m_fileName = value;
            }
        }

        public bool IsDoingBackup
        {
            get
            {
                return isDoingBackup;
            }

            set
            {
                isDoingBackup = value;
            }
        }

        /// <summary>
        /// Not set in the constructor, so it starts at the enum's zero value, BackupThreadCmplete.
        /// </summary>
        public BackupThreadPoolStatus ThreadPoolStatus
        {
            get
            {
                return m_threadpool_status;
            }

            set
            {
                m_threadpool_status = value;

            }
        }
       public void Cancel()
        {
            cancellationTokenSource.Cancel();
        }
       /// <summary>
       /// Has to be called explicitly: the class declares no interface, so a using block will not
       /// call it.
       /// </summary>
       public void Dispose()
        {
            cancellationTokenSource.Dispose();
        }
    }

   

    

    public class ThreadProcessData
    {
        public Dictionary<FileType, string[]> FileCollection { get; set; }

        private string m_diskDriveName;
        private string m_macAddress;
        private string m_agentID;
        private string m_category;
        private string m_foldername;
        
        /// <summary>
        /// Agent ID and category start as empty strings, but the folder name is not set here and
        /// stays null until SetFolderName is called.
        /// </summary>
        public ThreadProcessData(string diskDriveName = "", string macAddress = "")
        {
            m_diskDriveName = diskDriveName;
            m_macAddress = macAddress;
            m_agentID = "";
            m_category = "";

            // Pre-filled so that indexing by any FileType finds a key. The public setter can still
            // replace the whole dictionary, and then that guarantee no longer holds.
            FileCollection = InitFileCollection();
        }

        public void SetDiskDriveName(string diskDriveName)
        {
            m_diskDriveName = diskDriveName;
        }

        public void SetMacAddress(string macAddress)
        {
            m_macAddress = macAddress;
        }

        public void SetAgentID(string agentID)
        {
            m_agentID = agentID;
        }

        public void SetCategory(string category)
        {
            m_category = category;
        }

        public void SetFolderName(string folderName)
        {
            m_foldername = folderName;
        }

        public string GetDiskDriveName()
        {
            return m_diskDriveName;
        }

        public string GetMacAddress()
        {
            return m_macAddress;
        }

        public string GetAgentID()
        {
            return m_agentID;
        }

        public string GetCategory()
        {
            return m_category;
        }

        public string GetFolderName()
        {
            return m_foldername;
        }

        /// <summary>
        /// Enum.GetValues gives one key per FileType member (five now, VIDEO through TIMELAPSE),
        /// each mapped to its own zero-length array, so a member added to the enum gets a key here
        /// automatically.
        /// </summary>
        private static Dictionary<FileType, string[]> InitFileCollection()
        {
            return Enum.GetValues(typeof(FileType))
                         .Cast<FileType>()
                         .ToDictionary(ft => ft, ft => new string[] { });
        }
    }

}
