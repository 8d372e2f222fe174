using System;
using System.Collections.Generic;
using System.Linq;
using Dravafen.Common.Collections.Pagination;
using Dravafen.Common.Domain;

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

        /// <summary>
        /// Converts every element of the page, keeping where the page stands in the whole list.
        /// </summary>
        public static IPagedList<TResult> Convert<T, TResult>(this IPagedList<T> page, Func<T, TResult> converter)
        {
            return new PagedList<TResult>(page.Select(converter), page.PageIndex, page.PageSize, page.TotalCount);
        }

        /// <summary>
        /// Converts the page and orders the converted elements with the orderer.
        /// </summary>
        public static IPagedList<TResult> Convert<T, TResult>(this IPagedList<T> page, Func<T, TResult> converter, Action<Orderable<TResult>> orderer)
        {
            return new PagedList<TResult>(Linq.QueryableExtensions.Ordered(page.Select(converter).ToList(), orderer),
                page.PageIndex, page.PageSize, page.TotalCount);
        }

        /// <summary>
        /// A succeeded result of the set, read now.
        /// </summary>
        public static EntitySetResult<T> Succeeded<T>(this IEnumerable<T> set)
        {
            return EntitySetResult<T>.Succeeded(set.ToList());
        }

        public static EntityPagedResult<T> Succeeded<T>(this IPagedList<T> page)
        {
            return new EntityPagedResult<T>(page, true);
        }
    }
}
