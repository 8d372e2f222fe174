using System.Collections.Generic;

namespace Dravafen.Common.Collections
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Joins the lines into one, separated by a space.
        /// </summary>
        public static string ToJoinedLine(this IEnumerable<string> lines)
        {
            return string.Join(" ", lines);
        }
    }
}
