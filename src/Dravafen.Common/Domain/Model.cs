namespace Dravafen.Common.Domain
{
    /// <summary>
    /// Base class of the persisted entities.
    /// </summary>
    public abstract class Model : IModel
    {
    }
}
