/*
 * Log severities numbered in steps of ten, from Debug 10 to Fatal 50.
 */
namespace Dravafen.Common.Logging
{
    public enum LogLevel
    {
        Debug = 10,
        Information = 20,
        Warning = 30,
        Error = 40,
        Fatal = 50
    }
}
