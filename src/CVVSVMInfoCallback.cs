using System.Runtime.InteropServices;

namespace RalroNix
{
    /// <summary>
    /// Only stores the native job info handle; nothing here releases it.
    /// </summary>
    public class CVVSVMInfoCallback
    {
        private readonly ulong m_infoHandle;

        public ulong InfoHandle
        {
            get
            {
                return m_infoHandle;
            }
        }

        public CVVSVMInfoCallback(ulong infoHandle)
        {
            m_infoHandle = infoHandle;
        }

        public bool IsJobCancelled()
        {
            // Every call asks VmInfo.dll again, so the answer is never cached.
            return CheckIsJobCancelledByHandle(m_infoHandle);
        }

        [DllImport("VmInfo.dll", EntryPoint = "CheckIsJobCancelledByHandle")]
        private static extern bool CheckIsJobCancelledByHandle(ulong infoHandle);
    }
}
