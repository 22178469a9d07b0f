/*
 * Managed log lines end with level, job id, focus, function and message. Error writes level -1 and
 * Debug writes 1.
 */
using System;
using System.IO;
using RalroNix;
using Xunit;

namespace RalroNix.Tests
{
    public class EvDebugWrapperManagedTests
    {
        [Fact]
        public void LinesLandInTheApplicationLogWithFocusAndJobId()
        {
            // A GUID in the application name gives each run its own file under the temp folder.
            string appName = "RalroNixManaged" + Guid.NewGuid().ToString("N");
            string path = Path.Combine(Path.GetTempPath(), appName + ".log");
            var logger = new EvDebugWrapperManaged("vm1", appName, 42);

            logger.Debug("Backup", "debug {0}", 1);
            logger.DebugLvl("Backup", LogLevel.LOG_DEBUG, "level {0}", 2);
            // LOG_TRACE is above the logger's level and writes nothing, so five of the six calls
            // land.
            logger.DebugLvl("Backup", LogLevel.LOG_TRACE, "too detailed");
            logger.Error("Backup", "error {0}", 3);
            logger.error("plain error");
            // Passing 7 here overrides the job id of 42 for this one line.
            logger.debugLvl(LogLevel.LOG_DEBUG, 7UL, "other job");

            Assert.Equal("vm1", logger.GetFocus());
            Assert.Equal(appName, logger.GetAppName());
            Assert.Equal(42UL, logger.GetJobId());
            string[] lines = File.ReadAllLines(path);
            // The file is removed before the asserts, so a failing assert leaves no log behind.
            File.Delete(path);
            Assert.Equal(5, lines.Length);
            Assert.EndsWith(" 1 42 vm1 Backup debug 1", lines[0]);
            Assert.EndsWith(" 1 42 vm1 Backup level 2", lines[1]);
            Assert.EndsWith(" -1 42 vm1 Backup error 3", lines[2]);
            // error has no function name, so an empty field leaves two spaces before the message.
            Assert.EndsWith(" -1 42 vm1  plain error", lines[3]);
            Assert.EndsWith(" 1 7 vm1  other job", lines[4]);
        }

        [Fact]
        public void DebugWritesNothingBeforeTheLogIsInitialized()
        {
            // Built with a focus only, the logger is not initialized; Debug must then write
            // nothing.
            var logger = new EvDebugWrapperManaged("vm2");
            string path = Path.Combine(Path.GetTempPath(), logger.GetAppName() + ".log");
            string message = Guid.NewGuid().ToString();

            logger.Debug("Backup", message);

            Assert.False(File.Exists(path) && File.ReadAllText(path).Contains(message));
        }
    }
}
