using System;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// Converts every element, in order, into a new list.
        /// </summary>
        public static IEnumerable<TResult> Convert<T, TResult>(this IEnumerable<T> source, Func<T, TResult> converter)
        {
            return source.Select(converter).ToList();
        }
    }
}
