namespace Dravafen.Common.Notification
{
    /// <summary>
    /// Handles the events of one type that the event publisher publishes.
    /// </summary>
    public interface IConsumer<T>
    {
        void HandleEvent(T eventMessage);
    }
}
