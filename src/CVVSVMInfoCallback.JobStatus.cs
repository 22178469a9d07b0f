/*
 * Reports whether the unmanaged job tied to a stored handle has been cancelled, using the Linux
 * library import when the platform check says Linux and the Windows import class otherwise. The
 * readonly handle is set once in the constructor and passed unchanged to each check.
 */
using System;
using System.Runtime.InteropServices;

namespace RalroNix
{
    /// <summary>
    /// A C# wrapper around the shared unmanaged code that allows for checking the job status
    /// </summary>
    public partial class CVVSVMInfoCallback
    {
        readonly UInt64 m_infoHandle;
        public UInt64 InfoHandle => m_infoHandle;

        class CVVSVMInfoCallbackLinux
        {
            [DllImport("libvminfo.so", EntryPoint = "CheckIsJobCancelledByHandle")]
            public static extern bool CheckIsJobCancelledByHandle(UInt64 infoHandle);
        }

        public CVVSVMInfoCallback(UInt64 infoHandle)
        {
            m_infoHandle = infoHandle;
        }

        public bool IsJobCancelled()
        {
            // Each call asks the native side again and caches nothing, so a cancellation made
            // after construction is still seen.
            if (EvDebugWrapperNative.IsLinux())
            {
                return CVVSVMInfoCallbackLinux.CheckIsJobCancelledByHandle(m_infoHandle);
            }
            return CVVSVMInfoCallbackWindows.CheckIsJobCancelledByHandle(m_infoHandle);
        }
    }
}
