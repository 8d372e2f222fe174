namespace Dravafen.Common.Logging
{
    /// <summary>
    /// Writes messages of one source to a log.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes an information message.
        /// </summary>
        void Info(string message);

        /// <summary>
        /// Writes an information message built with <see cref="string.Format(string, object[])"/>;
        /// with no arguments the format is written as it is.
        /// </summary>
        void InfoFormat(string format, params object[] args);

        /// <summary>
        /// Writes a warning.
        /// </summary>
        void Warn(string message);

        /// <summary>
        /// Writes an error message built with <see cref="string.Format(string, object[])"/>; with no
        /// arguments the format is written as it is.
        /// </summary>
        void ErrorFormat(string format, params object[] args);
    }
}
