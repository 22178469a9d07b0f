/*
 * Native log lines put the job id first, then the level, function and message, the reverse of the
 * managed order. DebugLevel=2 in the Base section admits levels up to 2 and drops LOG_TRACE.
 */
using System;
using System.IO;
using RalroNix;
using Xunit;

namespace RalroNix.Tests
{
    public class EvDebugWrapperNativeTests
    {
        [Fact]
        public void LinesUpToTheDebugLevelLandInTheLog()
        {
            string logDirectory = Directory.CreateTempSubdirectory().FullName;
            NativeSettings.Write("[Base]", "LogDirectory=" + logDirectory, "DebugLevel=2");
            var logger = new EvDebugWrapperNative("vm1", "NativeApp", 42);

            logger.Debug("Backup", "debug {0}", 1);
            // LOG_DEBUG_LOW is written as level 2, which the DebugLevel of 2 still admits.
            logger.DebugLvl("Backup", LogLevel.LOG_DEBUG_LOW, "low {0}", 2);
            logger.DebugLvl("Backup", LogLevel.LOG_TRACE, "too detailed");
            logger.Error("Backup", "error {0}", 3);
            logger.debug("plain {0}", 4);
            logger.debugLvl(LogLevel.LOG_TRACE, "plain too detailed");
            logger.error("plain error");
            // The unbalanced brace makes formatting fail; the line is still written, with an
            // exception notice and the quoted format string.
            logger.Debug("Backup", "bad {0");

            Assert.Equal("vm1", logger.GetFocus());
            Assert.Equal("NativeApp", logger.GetAppName());
            Assert.Equal(42UL, logger.GetJobId());
            string[] lines = File.ReadAllLines(Path.Combine(logDirectory, "NativeApp.log"));
            // Eight calls, minus the two trace calls, leave six lines.
            Assert.Equal(6, lines.Length);
            Assert.EndsWith(" 42 1 Backup debug 1", lines[0]);
            Assert.EndsWith(" 42 2 Backup low 2", lines[1]);
            Assert.EndsWith(" 42 -1 Backup error 3", lines[2]);
            Assert.EndsWith(" 42 1  plain 4", lines[3]);
            Assert.EndsWith(" 42 -1  plain error", lines[4]);
            Assert.Contains(" 42 1 Backup Exception formatting message - ", lines[5]);
            Assert.EndsWith("\"bad {0\"", lines[5]);

            // The console is swapped so the echo can be captured.
            var console = Console.Out;
            var echo = new StringWriter();
            Console.SetOut(echo);
            // With tester mode on, the message alone is echoed to the console, without the level
            // or job id fields.
            EvDebugWrapperNative.InitForTester(true);
            logger.debug("echo {0}", 5);
            // Tester mode is switched off before the console is restored, so later calls in the
            // process do not echo.
            EvDebugWrapperNative.InitForTester(false);
            Console.SetOut(console);
            Assert.Equal("echo 5" + Environment.NewLine, echo.ToString());
        }
    }
}
