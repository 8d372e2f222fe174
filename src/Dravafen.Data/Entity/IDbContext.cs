namespace Dravafen.Data.Entity
{
    /// <summary>
    /// The data context that repositories work on.
    /// </summary>
    public interface IDbContext
    {
        System.Data.Entity.Database Database { get; }

        int SaveChanges();
    }
}
