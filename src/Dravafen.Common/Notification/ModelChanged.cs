namespace Dravafen.Common.Notification
{
    /// <summary>
    /// Tells that an entity was inserted, updated or deleted.
    /// </summary>
    public class ModelChanged<T>
    {
        public ModelChanged(T model)
        {
            Model = model;
        }

        public T Model { get; private set; }
    }
}
