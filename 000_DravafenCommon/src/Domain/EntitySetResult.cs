using System.Collections.Generic;

namespace Dravafen.Common.Domain
{
    /// <summary>
    /// The outcome of an operation that gives a set of entities.
    /// </summary>
    public class EntitySetResult<T> : EntityResult<IEnumerable<T>>
    {
        public EntitySetResult(IEnumerable<T> entities, bool success) : base(entities, success)
        {
        }
    }
}
