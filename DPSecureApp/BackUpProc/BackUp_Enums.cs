namespace DPSecureApp.BackUpProc
{
    /// <summary>
    /// Negative values are failures, zero is idle, and positive values are the stages of a queued
    /// or running backup. The value 1 is unused, because Wait is set explicitly to 2.
    /// </summary>
    public enum BackupProcStatus : short
    {
        BackUpProc_Unplugged = -7,           /// <summary>갑자기 장치가 제거됐을 경우</summary>
        BackUpProc_NotEnoughSpace = -6,     /// <summary>목표 장치에 충분한 공간이 없을 때</summary>
        BackUpProc_FileNotFound = -5,
        BackUpProc_DirectoryNotFound = -4,
        BackUpProc_DestinationNotFound = -3,
        BackUpProc_NoFile = -2,              /// <summary>원본이 되는 파일이 없을 때</summary>
        BackUpProc_Err = -1,                 /// <summary>원본 -> 목표 장치로 복제한 결과 folder Md5 가 다를 때</summary>
        BackUpProc_None = 0,                 /// <summary>nothing</summary>

        /* do filebackup */

        BackUpProc_Wait = 2,                 /// <summary>줄서서 대기중인 상태</summary>
        /// <summary>
        /// Implicitly 3; WaitStop, Stop and Cmplt follow as 4, 5 and 6, so inserting a member here
        /// renumbers them.
        /// </summary>
        BackUpProc_DoWork,                  /// <summary>획득 BackupVariables.DevClamp.Num</summary>
        BackUpProc_WaitStop,               /// <summary> user action for cancel </summary>
        BackUpProc_Stop,                   /// <summary> backup stop => stop thread callback function </summary>
        BackUpProc_Cmplt,                   /// <summary>완료</summary>
    }

    /// <summary>
    /// Unlike BackupProcStatus, None here is 3 rather than 0, so a default-initialised value reads
    /// as BackupThreadCmplete.
    /// </summary>
    public enum BackupThreadPoolStatus : short
    {
        BackupThreadError = -1,
        BackupThreadCmplete = 0,
        BackupThreadWaitLine = 1,
        BackupThreadStop = 2,
        BackupThreadNone = 3,
    }




    /// <summary>
    /// InitFileCollection enumerates these values, so adding a member adds a key to every
    /// ThreadProcessData.
    /// </summary>
    public enum FileType : int
    {
        VIDEO = 0,
        EVENT,
        PHOTO,
        AUDIO,
        TIMELAPSE,
    }
}
