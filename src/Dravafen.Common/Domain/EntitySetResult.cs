using System;
using System.Collections.Generic;
using System.Linq;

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

        public IEnumerable<T> Set
        {
            get { return Entity; }
        }

        /// <summary>
        /// A succeeded result of the set, read now: a query is not left open while its entities
        /// are used (MariaDB runs one reader at a time on a connection).
        /// </summary>
        public static EntitySetResult<T> Succeeded(IEnumerable<T> entities)
        {
            return new EntitySetResult<T>(entities == null ? null : entities.ToList(), true);
        }

        public new static EntitySetResult<T> Failed(Exception exception)
        {
            return new EntitySetResult<T>(null, false).AddError(exception.Message);
        }
    }
}
