namespace Dravafen.Data.Entity
{
    /// <summary>
    /// The data context that repositories work on.
    /// </summary>
    public interface IDbContext
    {
    }
}
