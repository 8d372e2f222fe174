using System.Collections.Generic;
using System.Linq;
using Dravafen.Common.Collections.Pagination;

namespace Dravafen.Common.Domain
{
    public static class ResultExtensions
    {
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
