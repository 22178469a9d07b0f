using System;
using System.Runtime.InteropServices;
using System.Text;

namespace RalroNix
{
    /// <summary>
    /// Class to handle logging
    /// </summary>
    public class LogLevel
    {
        /// <summary>
        /// Lower numbers are more severe. Several names share a value, so LOG_DEBUG_LOW and LOG_LOW
        /// are both 2, and LOG_TRACE, LOG_TRACING and LOG_VERBOSE are all 5.
        /// </summary>
        public const int LOG_ERROR      = -1;
        public const int LOG_INFO       =  0;
        public const int LOG_DEBUG      =  1;
        public const int LOG_DEBUG_LOW  =  2;
        public const int LOG_LOW        =  2;
        public const int LOG_DETAILS    =  3;
        public const int LOG_TRACE      =  5;
        public const int LOG_TRACING    =  5;
        public const int LOG_VERBOSE    =  5;
        public const int LOG_DIAGNOSE   = 10;
    }

	/// <summary>
	/// A C# wrapper around the shared unmanaged code
    /// 
    /// This class provides methods to log messages at varying levels.
    /// </summary>
    public class EvDebugWrapperNative : EvDebugWrapper
    {
		/// <summary>
		/// These flags are static, so they apply to every instance in the process.
		/// </summary>
		static bool c_outputToConsole = false;
		/// <summary>
		/// Nothing shown ever sets this to false. Every native call below depends on it.
		/// </summary>
		static bool c_useVSDebug = true;

        /// <summary>
        /// Set to true if logged messages should also be written to the console.
        /// </summary>
        /// <param name="outputToConsole">
        /// True to also write messages to the console; otherwise false.
        /// </param>
		public static void InitForTester(bool outputToConsole)
		{
            // This is static, so it changes console echo for all logger instances at once.
            c_outputToConsole = outputToConsole;
		}
		private class EvDebugWrapperLinux
		{
			[DllImport ("libvslib.so", EntryPoint="VSDebugInit")]
			public static extern void VSDebugInit([MarshalAs(UnmanagedType.LPStr)] string instance, [MarshalAs(UnmanagedType.LPStr)] string appName, ulong jobId);

			[DllImport ("libvslib.so", EntryPoint="VSDebugLog")]
			public static extern void VSDebugLog([MarshalAs(UnmanagedType.LPStr)] string function, [MarshalAs(UnmanagedType.LPStr)] string message);

			[DllImport ("libvslib.so", EntryPoint="VSDebugLogLvl")]
			public static extern void VSDebugLogLvl([MarshalAs(UnmanagedType.LPStr)] string function, int level, [MarshalAs(UnmanagedType.LPStr)] string message);

			[DllImport ("libvslib.so", EntryPoint="VSDebugGetFocus")]
			public static extern void VSDebugGetFocus([MarshalAs(UnmanagedType.LPStr)] StringBuilder focus, int len);
		
			[DllImport ("libvslib.so", EntryPoint="VSDebugGetAppName")]
			public static extern void VSDebugGetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder appName, int len);

			[DllImport ("libvslib.so", EntryPoint="VSDebugGetJobId")]
			public static extern void VSDebugGetJobId(out ulong jobid);
		}

		private class EvDebugWrapperWindows
		{
			[DllImport ("vslib.dll", EntryPoint="VSDebugInit")]
			public static extern void VSDebugInit([MarshalAs(UnmanagedType.LPStr)] string instance, [MarshalAs(UnmanagedType.LPStr)] string appName, ulong jobId);

			[DllImport ("vslib.dll", EntryPoint="VSDebugLog")]
			public static extern void VSDebugLog([MarshalAs(UnmanagedType.LPStr)] string function, [MarshalAs(UnmanagedType.LPStr)] string message);

			[DllImport ("vslib.dll", EntryPoint="VSDebugLogLvl")]
			public static extern void VSDebugLogLvl([MarshalAs(UnmanagedType.LPStr)] string function, int level, [MarshalAs(UnmanagedType.LPStr)] string message);

			[DllImport ("vslib.dll", EntryPoint="VSDebugGetFocus")]
			public static extern void VSDebugGetFocus([MarshalAs(UnmanagedType.LPStr)] StringBuilder focus, int len);
		
			[DllImport ("vslib.dll", EntryPoint="VSDebugGetAppName")]
			public static extern void VSDebugGetAppName([MarshalAs(UnmanagedType.LPStr)] StringBuilder appName, int len);

			[DllImport ("vslib.dll", EntryPoint="VSDebugGetJobId")]
			public static extern void VSDebugGetJobId(out ulong jobid);
		}

		public static bool IsLinux()
		{
			int p = (int) System.Environment.OSVersion.Platform;
			// These are the numeric PlatformID values for Unix, MacOSX and 128. Using numbers lets
			// the check compile against frameworks whose enum lacks some of these names.
			if ((p == 4) || (p == 6) || (p == 128))
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Initializes the native debug log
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
            // The focus string is limited to 1024 characters.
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
        /// </summary>
        private string FormatMessage(string format, params Object[] argList)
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
		public void Debug(string function, string format, params Object[] argList)
        {
            try
			{
				// The message is formatted before anything is written, so the native log and the
				// console get the same text.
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
		public void DebugLvl(string function, int level, string format, params Object[] argList)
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

		/// <summary>
		/// Sends a message to the debugger and if the log level of the message is 
		/// less than or equal to the level specified at install time then the message is logged
        /// An empty function name is sent.
		/// </summary>
		/// <param name="format">Formatting of the message. This text gets added as the log message</param>
		/// <param name="argList">The parameters to use as the arguments for the formatting</param>
		public void debug(string format, params Object[] argList)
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
		public void debugLvl(int level, string format, params Object[] argList)
		{
			DebugLvl("", level, format, argList);
		}

		/// <summary>
		/// Sends an error message to the debugger
		/// </summary>
		/// <param name="function">The function/subroutine/method the message is being sent. This can optionally be used as part of the prefix in the log message</param>
		/// <param name="format">Formatting of the message. This text gets added as the log message</param>
		/// <param name="argList">The parameters to use as the arguments for the formatting</param>
		public void Error(string function, string format, params Object[] argList)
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
		public void error(string format, params Object[] argList)
		{
			DebugLvl("", LogLevel.LOG_ERROR, format, argList);
		}
	}
}
