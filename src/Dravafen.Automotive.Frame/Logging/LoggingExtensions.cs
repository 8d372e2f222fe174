/*
 * Gives ILoggerService one extension method per log level, each sending its call through one
 * shared filter. The filter drops thread-abort exceptions and levels the logger has turned off,
 * and stores everything else with the exception's full text and the optional user.
 */
using System;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Common.Logging;

namespace Dravafen.Automotive.Frame.Logging
{
    public static class LoggingExtensions
    {
        public static void Debug(this ILoggerService logger, string message, Exception exception = null,
            ApplicationUser userBase = null)
        {
            FilteredLog(logger, LogLevel.Debug, message, exception, userBase);
        }

        public static void Information(this ILoggerService logger, string message, Exception exception = null,
            ApplicationUser userBase = null)
        {
            FilteredLog(logger, LogLevel.Information, message, exception, userBase);
        }

        public static void Warning(this ILoggerService logger, string message, Exception exception = null,
            ApplicationUser userBase = null)
        {
            FilteredLog(logger, LogLevel.Warning, message, exception, userBase);
        }

        public static void Error(this ILoggerService logger, string message, Exception exception = null,
            ApplicationUser userBase = null)
        {
            FilteredLog(logger, LogLevel.Error, message, exception, userBase);
        }

        public static void Fatal(this ILoggerService logger, string message, Exception exception = null,
            ApplicationUser userBase = null)
        {
            FilteredLog(logger, LogLevel.Fatal, message, exception, userBase);
        }


        /// <summary>
        /// Returns before logging for a ThreadAbortException or any subclass of it, and does so
        /// before the logger is asked anything.
        /// </summary>
        private static void FilteredLog(ILoggerService logger, LogLevel level, string message, Exception exception = null,
            ApplicationUser userBase = null)
        {
            // don't log thread abort exception

            if (exception is System.Threading.ThreadAbortException)
            {
                return;
            }

            // Checked before the message is built, so a disabled level never pays for formatting
            // the exception.
            if (!logger.IsEnabled(level))
            {
                return;
            }

            // With no exception the details argument is an empty string, never null. With one, it
            // is ToString(), which holds the type, message and stack trace.
            var fullMessage = exception != null ? exception.ToString() : string.Empty;

            logger.InsertLog(level, message, fullMessage, userBase);
        }
    }
}
