using System;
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

        public IEnumerable<T> Set
        {
            get { return Entity; }
        }

        public static EntitySetResult<T> Succeeded(IEnumerable<T> entities)
        {
            return new EntitySetResult<T>(entities, true);
        }

        public new static EntitySetResult<T> Failed(Exception exception)
        {
            return new EntitySetResult<T>(null, false).AddError(exception.Message);
        }
    }
}
