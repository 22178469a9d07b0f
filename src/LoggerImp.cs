using System;
using System.Text;

using System.Runtime.InteropServices;

namespace RalroNix
{
    /// <summary>
    /// Logger backed by ManagedLogging. Only the three-argument constructor sets m_bInitLog, and
    /// until it is set, Debug(function, ...) and SetLogParameters do nothing while DebugLvl and
    /// Error still log.
    /// </summary>
    public class EvDebugWrapperManaged : EvDebugWrapper
    {
        public EvDebugWrapperManaged( string virtualMachine, string applicationName, ulong jobId )
        {
            if( _logger == null )
            {
                _logger = new ManagedLogging.ManagedLogger();
                _sLock = new object();
            }

            // Focus and JobId are set before Initialize so that Initialize sees them. An empty or
            // null application name falls back to the logger's current name.
            _logger.Focus = virtualMachine;
            try
            {
                _logger.JobId = jobId;
                _logger.Initialize((applicationName == null || applicationName.Length == 0) ? _logger.LoggerApplicationName : applicationName);
                // Reached only if Initialize did not throw.
                m_bInitLog = true;
            }
            catch (SystemException e)
            {
                Console.WriteLine(string.Concat("SetVMFocus Failed", e.GetType(), e.ToString()));
            }
        }

        public EvDebugWrapperManaged(string virtualMachine)
        {
            _logger = new ManagedLogging.ManagedLogger();
            _sLock = new object();
            _logger.Focus = virtualMachine;
        }

        public EvDebugWrapperManaged( )
        {
            _logger = new ManagedLogging.ManagedLogger();
            _sLock = new object();
        }

        public void setFocus( string virtualMachine )
        {
            _logger.Focus = virtualMachine;
        }

        public void initialize( string logFilePath, string applicationName, string commServer, string version, int logLevel, int maxLogFiles, int logFileSize, bool isShared)
        {
            _logger.Initialize(logFilePath, applicationName, commServer, version, logLevel, maxLogFiles, logFileSize, isShared);
        }

        public ulong GetJobId()
        {
            return _logger.JobId;
        }

        public string GetFocus()
        {
            return _logger.Focus;
        }

        public string GetAppName()
        {
            return _logger.LoggerApplicationName;
        }

        /// <summary>
        /// Ignored unless Initialize succeeded in the three-argument constructor.
        /// </summary>
        public void SetLogParameters( int maxLogFiles, int maxLogFilesDefault, int logFileSize, int logFileSizeDefault)
        {
            if (m_bInitLog)
            {
                _logger.setLoggingParameters(maxLogFiles, maxLogFilesDefault, logFileSize, logFileSizeDefault);
            }
        }

        public void setAccessMethodShared(bool isShared)
        {
            _logger.setAccessMethodShared(isShared);
        }

        public void debug(string umessage, params object[] argList)
        {
            _logger.Log(umessage, argList);
        }

        public void DebugJob(string function, ulong jobID, string umessage, params object[] argList)
        {
            // Only DebugJob and Debug serialize on _sLock; the other log methods call the logger
            // without it.
            lock (_sLock)
            {
                _logger.LogFunction( function, jobID, umessage, argList);
            }
        }

        public void DebugJob(int DebugLvl, string function, ulong jobID, string umessage, params object[] argList)
        {
            lock (_sLock)
            {
                _logger.LogFunction(DebugLvl, function, jobID, umessage, argList);
            }
        }

        public void Debug(string function, string umessage, params object[] argList)
        {
            lock (_sLock)
            {
                if (m_bInitLog)
                {
                    _logger.LogFunction(function, _logger.JobId, umessage, argList);
                }
            }
        }

        public void DebugLvl(string function, int DebugLvl, string umessage, params object[] argList)
        {
            _logger.LogFunction(DebugLvl, function, _logger.JobId, umessage, argList);
        }

        public void DebugLvl(string function, int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            _logger.LogFunction(DebugLvl, function, JobId, umessage, argList);
        }

        public void debugLvl(int DebugLvl, string umessage, params object[] argList)
        {
            _logger.Log(DebugLvl, umessage, argList);
        }
        public void debugLvl(int DebugLvl, ulong JobId, string umessage, params object[] argList)
        {
            _logger.LogFunction(DebugLvl, "", JobId, umessage, argList);
        }

        public void Error(string function, string umessage, params object[] argList)
        {
            _logger.LogFunction(LogLevel.LOG_ERROR, function, _logger.JobId, umessage, argList);
        }
        public void error(string umessage, params object[] argList)
        {
            _logger.Log(LogLevel.LOG_ERROR, umessage, argList);
        }


        readonly ManagedLogging.ManagedLogger _logger;

        bool m_bInitLog = false;

        object _sLock = null;
    }

    /// <summary>
    /// A C# wrapper around the shared unmanaged code
    /// 
    /// This class provides methods to log messages at varying levels.
    /// Forwards to libvslib.so on the platforms IsLinux accepts and to vslib.dll otherwise, chosen
    /// on every call. No method throws; failures are printed to the console. The static flags apply
    /// to every instance.
    /// </summary>
    public class EvDebugWrapperNative : EvDebugWrapper
    {
        /// <summary>
        /// These flags are static, so they apply to every instance in the process.
        /// </summary>
        static bool c_outputToConsole = false;
        /// <summary>
        /// Nothing in this class changes it, so native calls are always made. If it were false, the
        /// getters would return 0 or empty.
        /// </summary>
        static bool c_useVSDebug = true;

        /// <summary>
        /// Set to true if logged messages should also be written to the console.
        /// Process-wide: turns on console echo for all native logger instances.
        /// </summary>
        /// <param name="outputToConsole">
        /// True to also write messages to the console; otherwise false.
        /// </param>
        public static void InitForTester(bool outputToConsole)
        {
            c_outputToConsole = outputToConsole;
        }

        private class EvDebugWrapperLinux
        {
            [DllImport("libvslib.so", EntryPoint = "VSDebugInit")]
            public static extern void VSDebugInit([MarshalAs(UnmanagedType.LPStr)] string instance, [MarshalAs(UnmanagedType.LPStr)] string appName, ulong jobId);

            [DllImport("libvslib.so", EntryPoint = "VSDebugLog")]
            public static extern void VSDebugLog([MarshalAs(UnmanagedType.LPStr)] string function, [MarshalAs(UnmanagedType.LPStr)] string message);

            [DllImport("libvslib.so", EntryPoint = "VSDebugLogLvl")]
            public static extern void VSDebugLogLvl([MarshalAs(UnmanagedType.LPStr)] string function, int level, [MarshalAs(UnmanagedType.LPStr)] string message);

            [DllImport("libvslib.so", EntryPoint = "VSDebugGetFocus")]
            public static extern void VSDebugGetFocus([MarshalAs(UnmanagedType.LPStr)] StringBuilder focus, int len);

            [DllImport("libvslib.so", EntryPoint = "VSDebugGetAppName")]
            public static extern void VSDebugGetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder appName, int len);

            [DllImport("libvslib.so", EntryPoint = "VSDebugGetJobId")]
            public static extern void VSDebugGetJobId(out ulong jobid);
        }

        private class EvDebugWrapperWindows
        {
            [DllImport("vslib.dll", EntryPoint = "VSDebugInit")]
            public static extern void VSDebugInit([MarshalAs(UnmanagedType.LPStr)] string instance, [MarshalAs(UnmanagedType.LPStr)] string appName, ulong jobId);

            [DllImport("vslib.dll", EntryPoint = "VSDebugLog")]
            public static extern void VSDebugLog([MarshalAs(UnmanagedType.LPStr)] string function, [MarshalAs(UnmanagedType.LPStr)] string message);

            [DllImport("vslib.dll", EntryPoint = "VSDebugLogLvl")]
            public static extern void VSDebugLogLvl([MarshalAs(UnmanagedType.LPStr)] string function, int level, [MarshalAs(UnmanagedType.LPStr)] string message);

            [DllImport("vslib.dll", EntryPoint = "VSDebugGetFocus")]
            public static extern void VSDebugGetFocus([MarshalAs(UnmanagedType.LPStr)] StringBuilder focus, int len);

            [DllImport("vslib.dll", EntryPoint = "VSDebugGetAppName")]
            public static extern void VSDebugGetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder appName, int len);

            [DllImport("vslib.dll", EntryPoint = "VSDebugGetJobId")]
            public static extern void VSDebugGetJobId(out ulong jobid);
        }

        public static bool IsLinux()
        {
            PlatformID p = Environment.OSVersion.Platform;
            // Unix, MacOSX and 128, the value older Mono runtimes report for Unix, use libvslib.so.
            return (p == PlatformID.Unix) || (p == PlatformID.MacOSX) || ((int)p == 128);
        }

        /// <summary>
        /// Initializes the native debug log
        /// Each construction calls VSDebugInit again with these values; a failure is only printed.
        /// </summary>
        /// <param name="virtualMachine">The instance to log for</param>
        /// <param name="applicationName">The application name</param>
        /// <param name="jobId">The job id</param>
        public EvDebugWrapperNative(string virtualMachine, string applicationName, ulong jobId)
        {
            // Native init failures are written to the console only. The object is still created,
            // and later calls still go to the native library.
            try
            {
                if (c_useVSDebug)
                {
                    if (IsLinux())
                    {
                        EvDebugWrapperLinux.VSDebugInit(virtualMachine, applicationName, jobId);
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugInit(virtualMachine, applicationName, jobId);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        /// <summary>
        /// Gets the Job Id for the current process.
        /// </summary>
        /// <returns>The current process Job Id.</returns>
        public ulong GetJobId()
        {
            // Stays 0 if the native call is skipped or throws.
            ulong jobId = 0;
            try
            {
                if (c_useVSDebug)
                {
                    if (IsLinux())
                    {
                        EvDebugWrapperLinux.VSDebugGetJobId(out jobId);
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugGetJobId(out jobId);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
            return jobId;
        }

        /// <summary>
        /// Gets the SubStore for the current calling thread
        /// </summary>
        /// <returns>The current SubStore</returns>
        public string GetFocus()
        {
            // The focus string is limited to 1024 characters; empty on failure.
            int focusLength = 1024;
            System.Text.StringBuilder sbFocus = new System.Text.StringBuilder(focusLength);
            try
            {
                if (c_useVSDebug)
                {
                    if (IsLinux())
                    {
                        EvDebugWrapperLinux.VSDebugGetFocus(sbFocus, focusLength);
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugGetFocus(sbFocus, focusLength);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
            return sbFocus.ToString();
        }

        /// <summary>
        /// Gets the application name
        /// </summary>
        /// <returns>The application name</returns>
        public string GetAppName()
        {
            int nameLength = 1024;
            System.Text.StringBuilder sbAppName = new System.Text.StringBuilder(nameLength);
            try
            {
                if (c_useVSDebug)
                {
                    if (IsLinux())
                    {
                        EvDebugWrapperLinux.VSDebugGetAppName(sbAppName, nameLength);
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugGetAppName(sbAppName, nameLength);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
            return sbAppName.ToString();
        }

        /// <summary>
        /// Sets the debug log files parameters
        /// Does nothing for the native logger.
        /// </summary>
        /// <param name="maxLogFiles">Maximum number of log files</param>
        /// <param name="maxLogFilesDefault">Maximum number of log files if maxFiles is 0</param>
        /// <param name="logFileSize">File size of each log file</param>
        /// <param name="logFileSizeDefault">Default file size of each log file if logFileSize is 0</param>
        public void SetLogParameters(int maxLogFiles, int maxLogFilesDefault, int logFileSize, int logFileSizeDefault)
        {
        }

        /// <summary>
        /// A bad format string or too few arguments makes string.Format throw. This catch turns
        /// that into a readable log line instead of losing the message.
        /// Formatting errors never propagate. For "{0}" with no arguments, the exception message
        /// and the raw format are logged instead.
        /// </summary>
        private string FormatMessage(string format, params object[] argList)
        {
            try
            {
                return string.Format(format, argList);
            }
            catch (Exception e)
            {
                // The raw format string is kept in the output so the faulty call site can be
                // found.
                return string.Format("Exception formatting message - {0} \"{1}\"", e.Message, format);
            }
        }

        /// <summary>
        /// Sends a message to the debugger and if the log level of the message is 
        /// less than or equal to the level specified at install time then the message is logged.
        /// </summary>
        /// <param name="function">The function/subroutine/method the message is being sent. This can optionally be used as part of the prefix in the log message</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        public void Debug(string function, string format, params object[] argList)
        {
            try
            {
                // The message is formatted before anything is written, so the native log and the
                // console get the same text. It is sent without a level.
                string message = FormatMessage(format, argList);
                if (c_useVSDebug)
                {
                    if (IsLinux())
                    {
                        EvDebugWrapperLinux.VSDebugLog(function, message);
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugLog(function, message);
                    }
                }

                // Console echo is separate from the native log and happens even when the native
                // call is skipped.
                if (c_outputToConsole)
                {
                    Console.WriteLine(message);
                }
            }
            catch (Exception e)
            {
                // Logging never throws to the caller. Failures only appear on the console.
                Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        /// <summary>
        /// Sends a message to the debugger
        /// </summary>
        /// <param name="function">The function/subroutine/method the message is being sent. This can optionally be used as part of the prefix in the log message</param>
        /// <param name="level">The log level of the message being logged. This value decides if the message gets logged or not.</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        public void DebugLvl(string function, int level, string format, params object[] argList)
        {
            try
            {
                string message = FormatMessage(format, argList);
                if (c_useVSDebug)
                {
                    if (IsLinux())
                    {
                        EvDebugWrapperLinux.VSDebugLogLvl(function, level, message);
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugLogLvl(function, level, message);
                    }
                }
                if (c_outputToConsole)
                {
                    Console.WriteLine(message);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        //compatibility with wrapperlib Managed interface Logger
        /// <summary>
        /// Sends a message to the debugger and if the log level of the message is 
        /// less than or equal to the level specified at install time then the message is logged
        /// An empty function name is sent.
        /// </summary>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        public void debug(string format, params object[] argList)
        {
            Debug("", format, argList);
        }

        /// <summary>
        /// Sends a message to the debugger
        /// An empty function name is sent.
        /// </summary>
        /// <param name="level">The log level of the message being logged. This value decides if the message gets logged or not.</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        public void debugLvl(int level, string format, params object[] argList)
        {
            DebugLvl("", level, format, argList);
        }

        /// <summary>
        /// Sends an error message to the debugger
        /// Logs at LOG_ERROR (-1).
        /// </summary>
        /// <param name="function">The function/subroutine/method the message is being sent. This can optionally be used as part of the prefix in the log message</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        public void Error(string function, string format, params object[] argList)
        {
            // Errors go out at level -1, which is below every other level.
            DebugLvl(function, LogLevel.LOG_ERROR, format, argList);
        }

        /// <summary>
        /// Sends an error message to the debugger
        /// An empty function name is sent.
        /// </summary>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        public void error(string format, params object[] argList)
        {
            DebugLvl("", LogLevel.LOG_ERROR, format, argList);
        }
    }
}
