/*
 * The cancelled-job list is the file named by VMINFO_CANCELLED_JOBS, one id per line. 12345678901
 * is beyond int range, so 64-bit job ids are checked.
 */
using System;
using System.IO;
using RalroNix;
using Xunit;

namespace RalroNix.Tests
{
    public class CVVSVMInfoCallbackTests
    {
        [Fact]
        public void OnlyListedJobsAreCancelled()
        {
            File.WriteAllLines(Environment.GetEnvironmentVariable("VMINFO_CANCELLED_JOBS"), new[] { "7", "12345678901" });

            Assert.True(new CVVSVMInfoCallback(12345678901).IsJobCancelled());
            Assert.False(new CVVSVMInfoCallback(8).IsJobCancelled());
        }
    }
}
