using System;
using Dravafen.Common.Logging;

namespace Dravafen.Automotive.Frame.Logging
{
    /// <summary>
    /// Makes loggers that write to the database log. Each finds the logger service of the
    /// current request (or the engine's) when it writes, so one may be kept for the life of the
    /// application.
    /// </summary>
    public class DatabaseLogFactory : ILogFactory
    {
        public ILogger GetLogger(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            return new DatabaseLogger(type);
        }
    }
}
