namespace Cyretix.As.Oib.Common.Proxy.Logging
{
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Writes the proxy's log lines to System.Diagnostics.Trace, each tagged with its level.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Levels of a log line.
        /// </summary>
        public enum LogLevel
        {
            Trace,
            Debug,
            Warn,
            Error,
            Exception,
        }

        /// <summary>
        /// Logs a formatted message at Debug level.
        /// </summary>
        public static void DoLog(string format, params object[] args)
        {
            DoLog(LogLevel.Debug, format, args);
        }

        /// <summary>
        /// Logs a message, and the exception when one is given.
        /// </summary>
        public static void DoLog(string message, LogLevel level, Exception exception = null)
        {
            Write(level, exception == null ? message : message + Environment.NewLine + exception);
        }

        /// <summary>
        /// Logs a formatted message at the given level.
        /// </summary>
        public static void DoLog(LogLevel level, string format, params object[] args)
        {
            string message = format;
            if (args != null && args.Length > 0)
            {
                try
                {
                    message = string.Format(CultureInfo.InvariantCulture, format, args);
                }
                catch (FormatException)
                {
                    message = format + " [" + string.Join(", ", args) + "]";
                }
            }
            Write(level, message);
        }

        private static void Write(LogLevel level, string message)
        {
            Trace.WriteLine(DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) + " " + message, level.ToString());
        }
    }
}
