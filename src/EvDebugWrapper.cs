namespace RalroNix
{
    /// <summary>
    /// An interface representing the functionality in the wrapper around the shared unmanaged logging code
    /// 
    /// This interface represents the set of methods required for overriding the default logging method with
    /// one that implements all of the specified methods.
    /// </summary>
    public interface EvDebugWrapper
    {
        /// <summary>
        /// Gets the SubStore for the current calling thread
        /// </summary>
        /// <returns>The current SubStore</returns>
        string GetFocus();

        /// <summary>
        /// Gets the application name
        /// </summary>
        /// <returns>The application name</returns>
        string GetAppName();

        /// <summary>
        /// Gets the Job Id for the current process.
        /// </summary>
        /// <returns>The current process Job Id.</returns>
        ulong GetJobId();

        /// <summary>
        /// Sets the debug log files parameters
        /// Each limit arrives with its own default, so callers pass both values on every call.
        /// </summary>
        /// <param name="maxLogFiles">Maximum number of log files</param>
        /// <param name="maxLogFilesDefault">Maximum number of log files if maxFiles is 0</param>
        /// <param name="logFileSize">File size of each log file</param>
        /// <param name="logFileSizeDefault">Default file size of each log file if logFileSize is 0</param>
        void SetLogParameters(int maxLogFiles, int maxLogFilesDefault, int logFileSize, int logFileSizeDefault);

        /// <summary>
        /// Sends a message to the debugger and if the log level of the message is 
        /// less than or equal to the level specified at install time then the message is logged.
        /// </summary>
        /// <param name="function">The function/subroutine/method the message is being sent. This can optionally be used as part of the prefix in the log message</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        void Debug(string function, string format, params object[] argList);

        /// <summary>
        /// Sends a message to the debugger
        /// </summary>
        /// <param name="function">The function/subroutine/method the message is being sent. This can optionally be used as part of the prefix in the log message</param>
        /// <param name="level">The log level of the message being logged. This value decides if the message gets logged or not.</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        void DebugLvl(string function, int level, string format, params object[] argList);

        /// <summary>
        /// Sends a message to the debugger and if the log level of the message is 
        /// less than or equal to the level specified at install time then the message is logged.
        /// No function name is given.
        /// The lowercase overloads take no function name, unlike Debug and DebugLvl.
        /// </summary>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        void debug(string format, params object[] argList);

        /// <summary>
        /// Sends a message to the debugger.
        /// No function name is given.
        /// </summary>
        /// <param name="level">The log level of the message being logged. This value decides if the message gets logged or not.</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        void debugLvl(int level, string format, params object[] argList);

        /// <summary>
        /// Sends an error message to the debugger.
        /// </summary>
        /// <param name="function">The function/subroutine/method the message is being sent. This can optionally be used as part of the prefix in the log message</param>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        void Error(string function, string format, params object[] argList);

        /// <summary>
        /// Sends an error message to the debugger.
        /// No function name is given.
        /// </summary>
        /// <param name="format">Formatting of the message. This text gets added as the log message</param>
        /// <param name="argList">The parameters to use as the arguments for the formatting</param>
        void error(string format, params object[] argList);
    }
}
