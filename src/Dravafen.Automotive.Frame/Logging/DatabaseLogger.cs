/*
 * An ILogger that writes to the database log through ILoggerService, so only the levels that the
 * logger service enables are kept. Made by the container it uses the request's logger service;
 * made by DatabaseLogFactory it resolves one from the engine at each write and names its source
 * type in the message. When the database write fails, the line goes to the text log instead, so
 * logging never breaks the code that logs.
 */
using System;
using System.Globalization;
using Dravafen.Automotive.Common.Logging;
using Dravafen.Common.Logging;
using Dravafen.Web.Frame;

namespace Dravafen.Automotive.Frame.Logging
{
    public class DatabaseLogger : ILogger
    {
        private readonly Func<ILoggerService> _loggerService;

        /// <summary>
        /// The type whose messages this logger writes; null when the container made it.
        /// </summary>
        private readonly Type _source;

        public DatabaseLogger(ILoggerService loggerService)
            : this(() => loggerService, null)
        {
            if (loggerService == null)
            {
                throw new ArgumentNullException("loggerService");
            }
        }

        internal DatabaseLogger(Type source)
            : this(() => EngineContext.Current.Resolve<ILoggerService>(), source)
        {
        }

        private DatabaseLogger(Func<ILoggerService> loggerService, Type source)
        {
            _loggerService = loggerService;
            _source = source;
        }

        public void Info(string message)
        {
            Write(LogLevel.Information, message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            Write(LogLevel.Information, Format(format, args));
        }

        public void Warn(string message)
        {
            Write(LogLevel.Warning, message);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Write(LogLevel.Error, Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            // Messages such as exception texts are passed as the format itself, so braces in them
            // are only read as placeholders when there are arguments to put in.
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private void Write(LogLevel level, string message)
        {
            var text = _source == null ? message : string.Format("[{0}] {1}", _source.Name, message);
            try
            {
                var loggerService = _loggerService();
                if (loggerService.IsEnabled(level))
                {
                    loggerService.InsertLog(level, text);
                }
            }
            catch (Exception exception)
            {
                var fallback = new TextLoggerFactory().GetLogger(_source ?? typeof(DatabaseLogger));
                fallback.ErrorFormat("Could not write to the database log: {0}", exception.Message);
                switch (level)
                {
                    case LogLevel.Error:
                    case LogLevel.Fatal:
                        fallback.ErrorFormat(message);
                        break;
                    case LogLevel.Warning:
                        fallback.Warn(message);
                        break;
                    default:
                        fallback.Info(message);
                        break;
                }
            }
        }
    }
}
