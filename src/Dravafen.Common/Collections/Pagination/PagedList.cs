using System.Collections.Generic;
using System.Linq;

namespace Dravafen.Common.Collections.Pagination
{
    /// <summary>
    /// One page of a list: its items, where it starts and the count of the whole list.
    /// </summary>
    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public PagedList(IEnumerable<T> items, int pageIndex, int pageSize, int totalCount) : base(items)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalCount = totalCount;
        }

        /// <summary>
        /// The page of the given index and size from the query, with the count of all its rows.
        /// </summary>
        public PagedList(IQueryable<T> source, int pageIndex, int pageSize)
            : this(source.Skip(pageIndex * pageSize).Take(pageSize).ToList(), pageIndex, pageSize, source.Count())
        {
        }

        public int PageIndex { get; private set; }

        public int PageSize { get; private set; }

        public int TotalCount { get; private set; }
    }
}
