namespace Dravafen.Common.Logging
{
    /// <summary>
    /// Holds the log factory that the application chose at start.
    /// </summary>
    public static class LogManager
    {
        public static ILogFactory LogFactory { get; set; }
    }
}
