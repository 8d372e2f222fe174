using System.Collections.Generic;

namespace Dravafen.Common.Domain
{
    /// <summary>
    /// The outcome of an operation on one entity: whether it succeeded, the entity and the errors.
    /// </summary>
    public class EntityResult<T>
    {
        public EntityResult(T entity, bool success)
        {
            Entity = entity;
            Success = success;
            Errors = new List<EntityError>();
        }

        public bool Success { get; set; }

        public T Entity { get; set; }

        public ICollection<EntityError> Errors { get; private set; }

        public static EntityResult<T> FromEntity(T entity)
        {
            return new EntityResult<T>(entity, true);
        }

        public static EntityResult<T> Failed()
        {
            return new EntityResult<T>(default(T), false);
        }

        public void AddErrors(IEnumerable<EntityError> errors)
        {
            foreach (var error in errors)
            {
                Errors.Add(error);
            }
        }
    }
}
