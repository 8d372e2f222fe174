using System;

namespace Dravafen.Common.Logging
{
    /// <summary>
    /// Makes loggers that write lines of text to the file named by
    /// <see cref="LoggerConfiguration.WriteTo"/>.
    /// </summary>
    public class TextLoggerFactory : ILogFactory
    {
        public ILogger GetLogger(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            return new TextLogger(type.Name);
        }
    }
}
