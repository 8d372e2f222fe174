namespace Dravafen.Data
{
    using System.Data.Entity;

    /// <summary>
    /// Holds the named database connections of one provider.
    /// </summary>
    public interface IDatabaseProvider
    {
        void SetDatabaseInitializer<T>(IDatabaseInitializer<T> initializer) where T : DbContext;
        void InitializeDefaultConnection(string provider, string connectionString);
        Database GetConnection(string connectionName);
        Database GetDefaultConnection();
    }
}
