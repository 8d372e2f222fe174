/*
 * Inserted, updated and deleted entities are all published as the same ModelChanged<T> carrying
 * the entity. A consumer of that type receives all three, and the event alone does not tell which
 * one happened.
 */
namespace Dravafen.Common.Notification
{
    /// <summary>
    /// Hands an event to every consumer of its type.
    /// </summary>
    public interface IEventPublisher
    {
        void Publish<T>(T eventMessage);
    }

    public static class EventPublisherExtensions
    {
        public static void EntityInserted<T>(this IEventPublisher publisher, T entity)
        {
            publisher.Publish(new ModelChanged<T>(entity));
        }

        public static void EntityUpdated<T>(this IEventPublisher publisher, T entity)
        {
            publisher.Publish(new ModelChanged<T>(entity));
        }

        public static void EntityDeleted<T>(this IEventPublisher publisher, T entity)
        {
            publisher.Publish(new ModelChanged<T>(entity));
        }
    }
}
