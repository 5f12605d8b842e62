/*
 * Holds the state of one attached drive as public fields, plus a smaller record of a device's
 * identifiers, and both sort by instance ID. Callers fill the fields directly, and clear() returns
 * a DiskDriver_Parameter to its empty defaults before it is reused.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace DPSecureApp
{
    public class DiskDriver_Parameter : IComparable
    {
        public String diskLetter;
        public String diskControllerName;
        public String diskControllerPort;
        public String diskPhysicalDrive;
        public String diskInstanceID;
        public System.IO.DriveInfo diskDrvCapacity;
        public String ModelName;
        public bool isDeviceEncryption; //Flag

        public bool isReady;
        public bool isLockStatus;
        public bool isNeedBackup;
        public bool isFormatBlock;

        public int DeviceActCmd;
        public String UID;
        public String FWVersion;
        public String UserLabel;
        public String DeviceInfo_Name;
        public string password;
        public int Usb_Insert_RetryCnt;

        public bool isOldFirmware;
        public uint clusterSize;
        public bool isSupportRussian;
        public bool isBindingSW;
        public bool isCustomizedFW;
        public bool isReset;
        public bool isFormat;

        public int intVendorCmd;

        /// <summary>
        /// Orders by diskInstanceID, with null and empty treated alike and placed after any
        /// non-empty ID. Comparing an empty ID with "A" returns 1, the reverse returns -1, and two
        /// empties return 0. Non-empty IDs use culture-sensitive String.Compare. An argument of
        /// another type throws InvalidCastException, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            DiskDriver_Parameter tmp = (DiskDriver_Parameter)obj;

            if (((tmp.diskInstanceID == null) || tmp.diskInstanceID.Equals("")) &&
                ((diskInstanceID == null) || diskInstanceID.Equals("")))
                return (0);
            if ((diskInstanceID == null) || diskInstanceID.Equals(""))
                return (1);
            if ((tmp.diskInstanceID == null) || tmp.diskInstanceID.Equals(""))
                return (-1);
            return (String.Compare(diskInstanceID, tmp.diskInstanceID));
        }

        /// <summary>
        /// Resets strings to empty rather than null, so the CompareTo checks treat a cleared entry
        /// as having no ID. isLockStatus becomes true and DeviceActCmd becomes -1, while the other
        /// listed flags become false. password, isOldFirmware, clusterSize, isSupportRussian,
        /// isReset and isFormat keep their previous values.
        /// </summary>
        public void clear()
        {
            diskLetter = "";
            diskControllerName = "";
            diskControllerPort = "";
            diskPhysicalDrive = "";
            diskInstanceID = "";
            diskDrvCapacity = null;
            ModelName = "";
            isDeviceEncryption = false;

            isReady = false;
            isFormatBlock = false;
            isNeedBackup = false;
            isLockStatus = true;

            DeviceActCmd = -1;
            FWVersion = "";
            UID = "";
            UserLabel = "";
            DeviceInfo_Name = "";
            Usb_Insert_RetryCnt = 0;

            isBindingSW = false;
            isCustomizedFW = false;

            intVendorCmd = 0;
        }
    }

    public class Device_macUID : IComparable
    {
        public String strPidVid;
        public String strPhysicalDrive;
        public String strInstanceID;
        public bool isRemove; // Remove but not insert.

        /// <summary>
        /// Uses the same ordering as DiskDriver_Parameter, so entries without a strInstanceID sort
        /// after all others.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            Device_macUID tmp = (Device_macUID)obj;

            if (((tmp.strInstanceID == null) || tmp.strInstanceID.Equals("")) &&
                ((strInstanceID == null) || strInstanceID.Equals("")))
                return (0);
            if ((strInstanceID == null) || strInstanceID.Equals(""))
                return (1);
            if ((tmp.strInstanceID == null) || tmp.strInstanceID.Equals(""))
                return (-1);
            return (String.Compare(strInstanceID, tmp.strInstanceID));
        }
        /// <summary>
        /// Empties the three strings but leaves isRemove unchanged.
        /// </summary>
        public void clean() { strPidVid = ""; strPhysicalDrive = ""; strInstanceID = ""; }
    }
}
