using System.Management;
using System.Timers;
using System.Runtime.Remoting.Messaging;
using System.Windows.Threading;
using System.IO.Compression;
using System.Security.Cryptography;

namespace DPSecureApp.BackUpProc
{
    //백업 프로세스의 현재 상태
    public enum BackUpProc_Status : short
    {
        /// <summary>
        /// Negative values are error states, so a sign check separates failures from progress.
        /// </summary>
        BackUpProc_Unplugged = -7,      //메인기기 USB Unplugged error
        BackUpProc_NotEnoughSpace = -6, //메인기기 수량 부족 error
        BackUpProc_FileNotFound = -5,   //메인기기 파일 not found
        BackUpProc_DirectoryNotFound = -4,  //메인기기 디렉토리 not found
        BackUpProc_DestinationNotFound = -3,    //목적지 not found
        BackUpProc_NoFile = -2, //백업할 파일 없음 
        BackUpProc_Err = -1,    //백업 프로세스 초기화 실패
        /// <summary>
        /// Zero is the idle state: the initial state, after a finished backup, or while no backup
        /// is requested.
        /// </summary>
        BackUpProc_None = 0,    //백업 대기 상태 (초기 상태, 백업이 끝난 후, 백업 요청이 없는 대기 상태)
        /// <summary>
        /// Positive values follow the run in order: requested, working, stop requested, stopped,
        /// complete.
        /// </summary>
        BackUpProc_Wait = 2,    //백업 요청이 된 상태 

        BackUpProc_DoWork = 3,  //백업 thread 진행 중
        BackUpProc_WaitStop = 4, //백업 스레드 중지 요청이 된 상태
        BackUpProc_Stop = 5,    //백업 스레드가 멈춘 상태
        BackUpProc_Cmplt = 6,   //모든 백업 완료
    }

}
