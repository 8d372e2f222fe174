using System;

namespace Dravafen.Common.Utility
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits the text at every occurrence of the separator, leaving out empty parts.
        /// </summary>
        public static string[] Split(this string text, string separator)
        {
            return text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
