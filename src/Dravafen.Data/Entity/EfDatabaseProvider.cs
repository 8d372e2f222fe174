/*
 * The Entity Framework database provider: its default connection is the one that the settings
 * name, opened when the settings hold a connection string.
 */
namespace Dravafen.Data.Entity
{
    using System;
    using System.Data.Entity;
    using Configuration;

    public class EfDatabaseProvider : DatabaseProviderBase
    {
        public EfDatabaseProvider(DatabaseSettings settings)
        {
            if (settings != null && !String.IsNullOrEmpty(settings.DataConnectionString))
            {
                InitializeDefaultConnection(settings.DataProvider, settings.DataConnectionString);
            }
        }

        public override void SetDatabaseInitializer<T>(IDatabaseInitializer<T> initializer)
        {
            System.Data.Entity.Database.SetInitializer(initializer);
        }
    }
}
