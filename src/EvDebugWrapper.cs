using CvManagedLogger;

namespace RalroNix
{
    public interface EvDebugWrapper
    {
        string GetFocus();

        string GetAppName();

        ulong GetJobId();

        /// <summary>
        /// Each limit arrives with its own default, so callers pass both values on every call.
        /// </summary>
        void SetLogParameters(int maxLogFiles, int maxLogFilesDefault, int logFileSize, int logFileSizeDefault);

        void Debug(string function, string format, params object[] argList);

        void DebugLvl(string function, int level, string format, params object[] argList);

        /// <summary>
        /// The lowercase overloads take no function name, unlike Debug and DebugLvl.
        /// </summary>
        void debug(string format, params object[] argList);

        void debugLvl(int level, string format, params object[] argList);

        void Error(string function, string format, params object[] argList);

        void error(string format, params object[] argList);
    }
}
