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

        public static string EmptyIfNull(this string text)
        {
            return text ?? string.Empty;
        }

        /// <summary>
        /// The text cut to at most the given length.
        /// </summary>
        public static string Substring(this string text, int maxLength)
        {
            return text.Length > maxLength ? text.Substring(0, maxLength) : text;
        }

        public static bool Contains(this string text, string value, StringComparison comparison)
        {
            return text.IndexOf(value, comparison) >= 0;
        }
    }
}
