namespace Dravafen.Common.Domain
{
    /// <summary>
    /// Marks entities and view models that results carry.
    /// </summary>
    public interface IModel
    {
    }
}
