using System;
using System.Globalization;
using System.IO;

namespace Dravafen.Common.Logging
{
    /// <summary>
    /// Appends one line per message, "time [LEVEL] [source] message", to the file that
    /// <see cref="LoggerConfiguration"/> names at the time of the write, or to the console while no
    /// file is named. All text loggers share one lock, so lines from several threads do not mix.
    /// </summary>
    public class TextLogger : ILogger
    {
        private static readonly object WriteLock = new object();

        private readonly string _source;

        public TextLogger(string source)
        {
            _source = source;
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            Write("INFO", Format(format, args));
        }

        public void Warn(string message)
        {
            Write("WARN", message);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Write("ERROR", Format(format, args));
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

        private void Write(string level, string message)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}",
                DateTime.Now, level, _source, message);

            var filePath = LoggerConfiguration.FilePath;
            lock (WriteLock)
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    Console.WriteLine(line);
                    return;
                }

                var directory = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.AppendAllText(filePath, line + Environment.NewLine);
            }
        }
    }
}
