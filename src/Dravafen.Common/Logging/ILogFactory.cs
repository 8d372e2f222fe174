using System;

namespace Dravafen.Common.Logging
{
    /// <summary>
    /// Makes the loggers of one kind of log.
    /// </summary>
    public interface ILogFactory
    {
        /// <summary>
        /// Gives a logger whose messages name the given type as their source.
        /// </summary>
        ILogger GetLogger(Type type);
    }
}
