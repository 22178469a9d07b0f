namespace RalroNix
{
    /// <summary>
    /// Class to handle logging
    /// Some names share a value: LOW equals DEBUG_LOW (2), and TRACE, TRACING and VERBOSE equal 5.
    /// A switch cannot list two aliases of the same value.
    /// </summary>
    public class LogLevel
    {
        /// <summary>
        /// Lower numbers are more severe. Several names share a value, so LOG_DEBUG_LOW and LOG_LOW
        /// are both 2, and LOG_TRACE, LOG_TRACING and LOG_VERBOSE are all 5.
        /// </summary>
        public const int LOG_ERROR       = -1;
        public const int LOG_INFO        = 0;
        public const int LOG_DEBUG       = 1;
        public const int LOG_DEBUG_LOW   = 2;
        public const int LOG_LOW         = 2;
        public const int LOG_DETAILS     = 3;
        public const int LOG_TRACE       = 5;
        public const int LOG_TRACING     = 5;
        public const int LOG_VERBOSE     = 5;
        public const int LOG_DIAGNOSE    = 10;
    }
}
