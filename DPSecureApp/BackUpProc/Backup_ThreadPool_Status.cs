using System.Runtime.ExceptionServices;
using System.Windows;
using DPSecureApp.Device;
using static DPSecureApp.Device.Architecture;

namespace DPSecureApp.BackUpProc
{
    public enum Backup_ThreadPool_Status : short
    {
        /// <summary>
        /// Only the error state is negative; zero marks a thread that may be started.
        /// </summary>
        BACKUP_THREAD_ERR = -1,     //실패
        BACKUP_THREAD_CMPLT = 0,    //백업 스레드가 시작 가능한 상태
        BACKUP_THREAD_WAITLINE = 1, //대기 상태의 스레드
        BACKUP_THREAD_STOP = 2,     //백업 스레드 정지 상태
        /// <summary>
        /// Three is the initial state, so a new thread is not startable until set to zero.
        /// </summary>
        BACKUP_THREAD_NONE = 3,     //초기 상태
    }
}
