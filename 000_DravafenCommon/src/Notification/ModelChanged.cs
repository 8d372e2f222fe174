namespace Dravafen.Common.Notification
{
    public enum ChangeKind
    {
        Inserted,
        Updated,
        Deleted
    }

    /// <summary>
    /// Tells that an entity was inserted, updated or deleted.
    /// </summary>
    public class ModelChanged<T>
    {
        public ModelChanged(T model, ChangeKind kind)
        {
            Model = model;
            Kind = kind;
        }

        public T Model { get; private set; }

        public ChangeKind Kind { get; private set; }
    }
}
