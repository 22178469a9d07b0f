using System.Diagnostics;

namespace RalroNix
{
    /// <summary>
    /// A class to track throughput for a given task
    /// </summary>
    public class ThroughputStopwatch : Stopwatch
    {
        private long m_bytes = 0;
        const int c_BytesPerMB = 1024 * 1024;

        /// <summary>
        /// Add to the ongoing byte count and stop timing
        /// </summary>
        /// <param name="bytes">Bytes processed</param>
        public void Stop(long bytes)
        {
            // Each Stop adds bytes, so the total and the elapsed time both build up over repeated
            // Start and Stop cycles until Reset or Restart, which clear both.
            this.Stop();
            this.m_bytes += bytes;
        }

        /// <summary>
        /// Stop timing and clear the elapsed time and the byte count
        /// </summary>
        public new void Reset()
        {
            base.Reset();
            this.m_bytes = 0;
        }

        /// <summary>
        /// Clear the elapsed time and the byte count and start timing
        /// </summary>
        public new void Restart()
        {
            base.Restart();
            this.m_bytes = 0;
        }

        /// <summary>
        /// Get average transfer rate in MBps
        /// </summary>
        /// <returns></returns>
        public double Speed()
        {
            // handle if we are asked for the speed before any stopwatch time was recorded (i.e. divide by zero)
            if (this.Elapsed.TotalSeconds == 0)
            {
                return 0;
            }

            // The rate is in MiB per second. For example, 10485760 bytes over 2 seconds gives
            // 5242880 bytes per second, divided by 1048576, which is 5.0.
            return (m_bytes / this.Elapsed.TotalSeconds) / c_BytesPerMB;
        }
    }
}
