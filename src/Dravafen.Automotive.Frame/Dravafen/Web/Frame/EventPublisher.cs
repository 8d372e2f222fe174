using System.Collections.Generic;
using Dravafen.Common.Notification;

namespace Dravafen.Web.Frame
{
    /// <summary>
    /// Hands each event to every consumer of its type that the container holds.
    /// </summary>
    public class EventPublisher : IEventPublisher
    {
        public void Publish<T>(T eventMessage)
        {
            foreach (var consumer in EngineContext.Current.Resolve<IEnumerable<IConsumer<T>>>())
            {
                consumer.HandleEvent(eventMessage);
            }
        }
    }
}
