using System;
using System.Collections.Generic;

namespace Dravafen.Common.Domain
{
    /// <summary>
    /// The errors of an operation's result.
    /// </summary>
    public interface IEntityResult
    {
        ICollection<EntityError> Errors { get; }
    }

    /// <summary>
    /// The outcome of an operation on one entity: whether it succeeded, the entity and the errors.
    /// </summary>
    public class EntityResult<T> : IEntityResult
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

        public static EntityResult<T> Succeeded(T entity = default(T))
        {
            return new EntityResult<T>(entity, true);
        }

        public static EntityResult<T> Failed()
        {
            return new EntityResult<T>(default(T), false);
        }

        public static EntityResult<T> Failed(Exception exception)
        {
            return Failed().AddError(exception.Message);
        }

        public void AddErrors(IEnumerable<EntityError> errors)
        {
            foreach (var error in errors)
            {
                Errors.Add(error);
            }
        }
    }

    public static class EntityResultExtensions
    {
        /// <summary>
        /// Adds an error with the message and gives the same result back.
        /// </summary>
        public static TResult AddError<TResult>(this TResult result, string message) where TResult : IEntityResult
        {
            result.Errors.Add(new EntityError { Message = message });
            return result;
        }
    }
}
