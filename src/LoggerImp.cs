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
                string.Concat("SetVMFocus Failed", e.GetType(), e.ToString());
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
            _logger.Log(DebugLvl, umessage, argList);
        }

        public void Error(string function, string umessage, params object[] argList)
        {
            _logger.LogFunction(LogLevel.LOG_ERROR, function, _logger.JobId, umessage, argList);
        }
        public void error(string umessage, params object[] argList)
        {
            _logger.Log(umessage, argList);
        }


        readonly ManagedLogging.ManagedLogger _logger;

        bool m_bInitLog = false;

        object _sLock = null;
    }

    /// <summary>
    /// Forwards to libvslib.so on the platforms IsLinux accepts and to vslib.dll otherwise, chosen
    /// on every call. No method throws; failures are printed to the console. The static flags apply
    /// to every instance.
    /// </summary>
    public class EvDebugWrapperNative : EvDebugWrapper
    {
        
        /// <summary>
        /// Process-wide: turns on console echo for all native logger instances.
        /// </summary>
        public static void InitForTester(bool outputToConsole)
        {
            c_outputToConsole = outputToConsole;
        }

        public static bool IsLinux()
        {
            int p = (int)Environment.OSVersion.Platform;
            // 4 and 6 are PlatformID.Unix and PlatformID.MacOSX, and 128 is the value older Mono
            // runtimes report for Unix. All three use libvslib.so.
            return (p == 4) || (p == 6) || (p == 128);
        }

        static bool c_outputToConsole = false;
        /// <summary>
        /// Nothing in this class changes it, so native calls are always made. If it were false, the
        /// getters would return 0 or empty.
        /// </summary>
        static bool c_useVSDebug = true;

        class EvDebugWrapperLinux
        {
            [DllImport("libvslib.so", EntryPoint = "VSDebugInit")]
            public static extern void VSDebugInit( [MarshalAs(UnmanagedType.LPStr)]string instance, [MarshalAs(UnmanagedType.LPStr)]string appName, UInt64 jobId );
            [DllImport("libvslib.so", EntryPoint = "VSDebugLog")]
            public static extern void VSDebugLog( [MarshalAs(UnmanagedType.LPStr)]string function, [MarshalAs(UnmanagedType.LPStr)]string message );
            [DllImport("libvslib.so", EntryPoint = "VSDebugLogLvl")]
            public static extern void VSDebugLogLvl([MarshalAs(UnmanagedType.LPStr)]string function, int level, [MarshalAs(UnmanagedType.LPStr)]string message);
            [DllImport("libvslib.so", EntryPoint = "VSDebugGetFocus")]
            public static extern void VSDebugGetFocus( [MarshalAs(UnmanagedType.LPStr)]StringBuilder focus, int len );
            [DllImport("libvslib.so", EntryPoint = "VSDebugGetAppName")]
            public static extern void VSDebugGetAppName([MarshalAs(UnmanagedType.LPStr)]StringBuilder appName, int len);
            [DllImport("libvslib.so", EntryPoint = "VSDebugGetJobId")]
            public static extern void VSDebugGetJobId(out UInt64 jobid);
        }

        class EvDebugWrapperWindows
        {
            [DllImport("vslib.dll", EntryPoint = "VSDebugInit")]
            public static extern void VSDebugInit( [MarshalAs(UnmanagedType.LPStr)]string instance, [MarshalAs(UnmanagedType.LPStr)]string appName, UInt64 jobId );
            [DllImport("vslib.dll", EntryPoint = "VSDebugLog")]
            public static extern void VSDebugLog( [MarshalAs(UnmanagedType.LPStr)]string function, [MarshalAs(UnmanagedType.LPStr)]string message );
            [DllImport("vslib.dll", EntryPoint = "VSDebugLogLvl")]
            public static extern void VSDebugLogLvl([MarshalAs(UnmanagedType.LPStr)]string function, int level, [MarshalAs(UnmanagedType.LPStr)]string message);
            [DllImport("vslib.dll", EntryPoint = "VSDebugGetFocus")]
            public static extern void VSDebugGetFocus( [MarshalAs(UnmanagedType.LPStr)]StringBuilder focus, int len );
            [DllImport("vslib.dll", EntryPoint = "VSDebugGetAppName")]
            public static extern void VSDebugGetAppName([MarshalAs(UnmanagedType.LPStr)]StringBuilder appName, int len);
            [DllImport("vslib.dll", EntryPoint = "VSDebugGetJobId")]
            public static extern void VSDebugGetJobId(out UInt64 jobid);
        }

        /// <summary>
        /// Each construction calls VSDebugInit again with these values; a failure is only printed.
        /// </summary>
        public EvDebugWrapperNative( string virtualMachine, string applicationName, ulong jobId )
        {
            try
            {
                if( c_useVSDebug )
                {
                    if( IsLinux() )
                    {
                        EvDebugWrapperLinux.VSDebugInit( virtualMachine, applicationName, jobId );
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugInit( virtualMachine, applicationName, jobId );
                    }
                }
            }
            catch( Exception e )
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        public ulong GetJobId()
        {
            // Stays 0 if the native call fails.
            ulong job_id = 0;
            try
            {
                if( c_useVSDebug )
                {
                    if( IsLinux() )
                    {
                        EvDebugWrapperLinux.VSDebugGetJobId( out job_id );
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugGetJobId( out job_id );
                    }
                }
            }
            catch( Exception e )
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
            return job_id;
        }

        public string GetFocus()
        {
            int len = 1024;
            // Up to 1024 characters; empty on failure.
            StringBuilder result = new StringBuilder(len);
            try
            {
                if( c_useVSDebug )
                {
                    if( IsLinux() )
                    {
                        EvDebugWrapperLinux.VSDebugGetFocus( result, len );
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugGetFocus( result, len );
                    }
                }
            }
            catch( Exception e )
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
            return result.ToString();
        }

        public string GetAppName()
        {
            int len = 1024;
            StringBuilder result = new StringBuilder(len);
            try
            {
                if( c_useVSDebug )
                {
                    if( IsLinux() )
                    {
                        EvDebugWrapperLinux.VSDebugGetAppName( result, len );
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugGetAppName( result, len );
                    }
                }
            }
            catch( Exception e )
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
            return result.ToString();
        }

        /// <summary>
        /// Does nothing for the native logger.
        /// </summary>
        public void SetLogParameters( int maxLogFiles, int maxLogFilesDefault, int logFileSize, int logFileSizeDefault)
        {

        }

        /// <summary>
        /// Formatting errors never propagate. For "{0}" with no arguments, the exception message
        /// and the raw format are logged instead.
        /// </summary>
        private string FormatMessage(string format, params object[] argList)
        {
            try
            {
                return String.Format(format, argList);
            }
            catch (Exception e)
            {
                return String.Format("Exception formatting message - {0} \"{1}\"", e.Message, format);
            }
        }

        public void Debug(string function, string format, params object[] argList)
        {
            try
            {
                string message = this.FormatMessage(format, argList);

                // Sent without a level; the console echo is independent of native logging.
                if (c_useVSDebug)
                {
                    if (EvDebugWrapperNative.IsLinux())
                    {
                        EvDebugWrapperLinux.VSDebugLog(function, message);
                    }
                    else
                    {
                        EvDebugWrapperWindows.VSDebugLog(function, message);
                    }
                }

                if (c_outputToConsole)
                {
                    Console.WriteLine(message);
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        public void DebugLvl(string function, int level, string format, params object[] argList)
        {
            try
            {
                string message = this.FormatMessage(format, argList);

                if (c_useVSDebug)
                {
                    if (EvDebugWrapperNative.IsLinux())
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
                System.Console.WriteLine("Exception - {0}", e.ToString());
            }
        }

        //compatibility with wrapperlib Managed interface Logger
        public void debug(string format, params object[] argList)
        {
            this.Debug("", format, argList);
        }
        public void debugLvl(int level, string format, params object[] argList)
        {
            this.DebugLvl("", level, format, argList);
        }
        /// <summary>
        /// Logs at LOG_ERROR (-1).
        /// </summary>
        public void Error(string function, string format, params object[] argList)
        {
            this.DebugLvl(function, LogLevel.LOG_ERROR, format, argList);
        }
        public void error(string format, params object[] argList)
        {
            this.DebugLvl("", LogLevel.LOG_ERROR, format, argList);
        }
    }
}
