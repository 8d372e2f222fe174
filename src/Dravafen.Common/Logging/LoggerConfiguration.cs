namespace Dravafen.Common.Logging
{
    /// <summary>
    /// Where the text loggers write.
    /// </summary>
    public static class LoggerConfiguration
    {
        private static volatile string _filePath;

        /// <summary>
        /// The file that text loggers append to; null until <see cref="WriteTo"/> is called.
        /// </summary>
        internal static string FilePath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Makes every text logger, made before or after, append its lines to the given file. The
        /// file and its folder are created on the first write.
        /// </summary>
        public static void WriteTo(string filePath)
        {
            _filePath = filePath;
        }
    }
}
