// Stand-in for the platform's managed logging assembly (CvManagedLogger), which is not part of
// this project. It holds only the members that RalroNix calls and writes plain text log files.
using System;
using System.Diagnostics;
using System.IO;

namespace ManagedLogging
{
    public class ManagedLogger
    {
        const int LOG_DEBUG = 1;
        const int c_defaultMaxLogFiles = 5;
        const int c_defaultLogFileSizeMB = 5;
        // One lock for every instance, so lines from loggers that share a file do not interleave.
        static readonly object s_fileLock = new object();

        string m_folder = Path.GetTempPath();
        int m_logLevel = LOG_DEBUG;
        int m_maxLogFiles = c_defaultMaxLogFiles;
        int m_logFileSizeMB = c_defaultLogFileSizeMB;
        bool m_isShared = false;

        public string Focus { get; set; }

        public ulong JobId { get; set; }

        public string LoggerApplicationName { get; private set; } = Process.GetCurrentProcess().ProcessName;

        /// <summary>
        /// Logs to <temp folder>/<applicationName>.log.
        /// </summary>
        public void Initialize(string applicationName)
        {
            LoggerApplicationName = applicationName;
        }

        /// <summary>
        /// commServer and version are accepted for the caller's sake and not used.
        /// </summary>
        public void Initialize(string logFilePath, string applicationName, string commServer, string version, int logLevel, int maxLogFiles, int logFileSize, bool isShared)
        {
            m_folder = logFilePath;
            LoggerApplicationName = applicationName;
            m_logLevel = logLevel;
            m_isShared = isShared;
            setLoggingParameters(maxLogFiles, c_defaultMaxLogFiles, logFileSize, c_defaultLogFileSizeMB);
        }

        /// <summary>
        /// A value of 0 takes its default. logFileSize is in MB; the file rolls over past it, and
        /// at most maxLogFiles files are kept (name.log, name.log.1, ...).
        /// </summary>
        public void setLoggingParameters(int maxLogFiles, int maxLogFilesDefault, int logFileSize, int logFileSizeDefault)
        {
            m_maxLogFiles = maxLogFiles == 0 ? maxLogFilesDefault : maxLogFiles;
            m_logFileSizeMB = logFileSize == 0 ? logFileSizeDefault : logFileSize;
        }

        /// <summary>
        /// True lets other processes write to the same file while this one has it open.
        /// </summary>
        public void setAccessMethodShared(bool isShared)
        {
            m_isShared = isShared;
        }

        public void Log(string format, params object[] args)
        {
            LogFunction(LOG_DEBUG, "", JobId, format, args);
        }

        public void Log(int level, string format, params object[] args)
        {
            LogFunction(level, "", JobId, format, args);
        }

        public void LogFunction(string function, ulong jobId, string format, params object[] args)
        {
            LogFunction(LOG_DEBUG, function, jobId, format, args);
        }

        /// <summary>
        /// Appends one line unless level is above the logger's level.
        /// </summary>
        public void LogFunction(int level, string function, ulong jobId, string format, params object[] args)
        {
            if (level > m_logLevel)
            {
                return;
            }

            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} {3} {4} {5}", DateTime.Now, level, jobId, Focus, function, string.Format(format, args));
            string path = Path.Combine(m_folder, LoggerApplicationName + ".log");
            lock (s_fileLock)
            {
                if (File.Exists(path) && new FileInfo(path).Length > m_logFileSizeMB * 1024L * 1024L)
                {
                    for (int i = m_maxLogFiles - 1; i > 0; i--)
                    {
                        string older = i == 1 ? path : path + "." + (i - 1);
                        if (File.Exists(older))
                        {
                            File.Move(older, path + "." + i, true);
                        }
                    }
                    File.Delete(path);
                }

                using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write, m_isShared ? FileShare.ReadWrite : FileShare.Read))
                using (var writer = new StreamWriter(stream))
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}
