using System;
using System.Collections.Generic;
using System.Linq;
using Dravafen.Common.Collections.Pagination;

namespace Dravafen.Common.Collections.Linq
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// The query in the order that the orderer gives; as it is when there is no orderer.
        /// </summary>
        public static IQueryable<T> Ordered<T>(this IQueryable<T> source, Action<Orderable<T>> orderer)
        {
            if (orderer == null)
            {
                return source;
            }
            var orderable = new Orderable<T>(source);
            orderer(orderable);
            return orderable.Queryable;
        }

        public static IQueryable<T> Ordered<T>(this IEnumerable<T> source, Action<Orderable<T>> orderer)
        {
            return source.AsQueryable().Ordered(orderer);
        }

        /// <summary>
        /// The items from skip on, take of them (all when take is not positive), with the count of
        /// all items.
        /// </summary>
        public static IPagedList<T> Paged<T>(this IEnumerable<T> source, int skip, int take, int totalCount)
        {
            var page = source.Skip(skip);
            if (take > 0)
            {
                page = page.Take(take);
            }
            return new PagedList<T>(page.ToList(), take > 0 ? skip / take : 0, take, totalCount);
        }
    }
}
