/*
 * Declares a P/Invoke binding to VmInfo.dll's CheckIsJobCancelledByHandle, which takes a 64-bit
 * handle and returns bool.
 */
using System.Runtime.InteropServices;

namespace RalroNix
{
    public partial class CVVSVMInfoCallback
    {
        class CVVSVMInfoCallbackWindows
        {
            [DllImport("VmInfo.dll", EntryPoint = "CheckIsJobCancelledByHandle")]
            public static extern bool CheckIsJobCancelledByHandle(ulong infoHandle);
        }
    }
}
