using System.Diagnostics;

namespace RalroNix
{
    public class ThroughputStopwatch : Stopwatch
    {
        private long m_bytes = 0;

        public void Stop(long bytes)
        {
            this.Stop();
            this.m_bytes += bytes;
        }

        public double Speed()
        {
            if (this.Elapsed.TotalSeconds == 0)
            {
                return 0;
            }

            // Result in MiB/s. 104857600 bytes over 2 s gives 50, and it gives 0 until some time
            // has elapsed.
            return (this.m_bytes / this.Elapsed.TotalSeconds) / (1024.0 * 1024.0);
        }
    }
}
