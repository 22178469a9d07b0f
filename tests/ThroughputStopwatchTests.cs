/*
 * Times two cycles of about 20 ms that stop with 1 MiB and 3 MiB.
 */
using System.Threading;
using RalroNix;
using Xunit;

namespace RalroNix.Tests
{
    public class ThroughputStopwatchTests
    {
        [Fact]
        public void SpeedIsTheBytesOfAllCyclesInMiBPerSecond()
        {
            var watch = new ThroughputStopwatch();
            // With no cycle recorded, Speed returns 0 rather than dividing by zero.
            Assert.Equal(0, watch.Speed());

            watch.Start();
            Thread.Sleep(20);
            watch.Stop(1024 * 1024);
            watch.Start();
            Thread.Sleep(20);
            watch.Stop(3 * 1024 * 1024);

            // 4 MiB over the summed elapsed time of both cycles, compared to 9 decimal places.
            Assert.Equal(4 / watch.Elapsed.TotalSeconds, watch.Speed(), 9);
        }
    }
}
