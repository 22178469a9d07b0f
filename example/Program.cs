/*
 * Stores three settings in the VirtualServer section and reads them back through the typed
 * getters. It then logs through the native and the managed logger and times eight 16 MiB writes
 * into a memory stream. The values read in the first part feed the log messages. The printed log
 * paths show where each logger writes: the native one under the configured LogDirectory, the
 * managed one under the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalroNix;

namespace RalroNix.Example
{
    /// <summary>
    /// Writes a few settings and reads them back, logs through both loggers and times a copy.
    /// </summary>
    class Program
    {
        static void Main()
        {
            var settings = new CVPIWrapper();
            settings.setRegistryValueInSection(CVPIWrapper.CVPI_VIRTUALSERVER, "ServerName", "vcenter01");
            settings.setRegistryValueInSection(CVPIWrapper.CVPI_VIRTUALSERVER, "MaxStreams", "100");
            settings.setRegistryValueInSection(CVPIWrapper.CVPI_VIRTUALSERVER, "Datastores", "ds1;ds2;;ds3");

            string serverName = settings.getRegistryValue("ServerName", "");
            // 4 is the value kept only if MaxStreams is absent. The stored 100 is above the 1..64
            // bounds, so it comes back as 64, the same clamping that CVPIWrapperTests checks.
            int maxStreams = 4;
            settings.getRegistryValue("MaxStreams", ref maxStreams, 1, 64);
            List<string> datastores = null;
            settings.getRegistryValue("Datastores", new[] { ';' }, ref datastores);
            Console.WriteLine("ServerName = {0}", serverName);
            Console.WriteLine("MaxStreams = {0} (stored 100, bounded to 1..64)", maxStreams);
            Console.WriteLine("Datastores = {0}", string.Join(", ", datastores));

            var nativeLog = new EvDebugWrapperNative("vm01", "RalroNixExample", 1001);
            nativeLog.Debug("Main", "Server {0} has {1} datastores", serverName, datastores.Count);
            nativeLog.Error("Main", "Example error for job {0}", nativeLog.GetJobId());
            var managedLog = new EvDebugWrapperManaged("vm01", "RalroNixExampleManaged", 1001);
            managedLog.Debug("Main", "Using up to {0} streams", maxStreams);
            managedLog.Error("Main", "Example error for job {0}", managedLog.GetJobId());

            var watch = new ThroughputStopwatch();
            // Eight writes of this buffer make up the 128 MiB named in the output line.
            byte[] buffer = new byte[16 * 1024 * 1024];
            using (var copy = new MemoryStream())
            {
                for (int i = 0; i < 8; i++)
                {
                    // Each Start/Stop pair is one cycle; only the write inside it is timed, and
                    // Stop adds the byte count to the running total.
                    watch.Start();
                    copy.Write(buffer, 0, buffer.Length);
                    watch.Stop(buffer.Length);
                }
            }
            // Speed divides all bytes of all cycles, in MiB, by their summed elapsed seconds.
            Console.WriteLine("Copied 128 MiB at {0:F0} MiB/s", watch.Speed());

            // Falls back to the temp path when the Base section has no LogDirectory.
            string logDirectory = settings.getRegistryValueFromSection(CVPIWrapper.CVPI_BASE, "LogDirectory", Path.GetTempPath());
            Console.WriteLine("Native log: {0}", Path.Combine(logDirectory, nativeLog.GetAppName() + ".log"));
            Console.WriteLine("Managed log: {0}", Path.Combine(Path.GetTempPath(), managedLog.GetAppName() + ".log"));
        }
    }
}
