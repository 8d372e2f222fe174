using System.Collections.Generic;

namespace Dravafen.Common.Domain
{
    /// <summary>
    /// One page of entities and the count of all that matched.
    /// </summary>
    public class EntityPagedResult<T> : EntitySetResult<T>
    {
        public EntityPagedResult(IEnumerable<T> entities, int totalCount, bool success) : base(entities, success)
        {
            TotalCount = totalCount;
        }

        public int TotalCount { get; set; }
    }
}
