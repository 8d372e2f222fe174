using System.Collections.Generic;

namespace Dravafen.Common.Collections.Pagination
{
    /// <summary>
    /// One page of a list and the count of the whole list.
    /// </summary>
    public interface IPagedList<T> : IList<T>
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
    }
}
