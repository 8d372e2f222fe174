/*
 * Maps fixed provider names to provider instances and returns the one matching a configured name.
 * "sqlserver" and "sqlce" each get their own EfDatabaseProvider built from the same settings.
 * Lookups are case-sensitive, and a blank or unknown name raises CommonException.
 */
namespace Dravafen.Data {
    using System;
    using System.Collections.Generic;
    using Common.ErrorHandling;
    using Configuration;
    using Entity;

    public class DatabaseProviderFactory : IDatabaseProviderFactory {
        private readonly IDictionary<string, IDatabaseProvider> _providers
            = new Dictionary<string, IDatabaseProvider>();

        /// <summary>
        /// Protected, so outside code obtains instances through Create.
        /// </summary>
        protected DatabaseProviderFactory(DatabaseSettings settings) {
            _providers.Add("sqlserver", new EfDatabaseProvider(settings));
            _providers.Add("sqlce", new EfDatabaseProvider(settings));
        }

        public IDatabaseProvider GetProvider(string providerName) {
            if (String.IsNullOrWhiteSpace(providerName)) {
                throw new CommonException("Data Settings doesn't contain a providerName");
            }

            if (!_providers.ContainsKey(providerName)) {
                throw new CommonException(String.Format("Not supported dataprovider name: {0}", providerName));
            }

            return _providers[providerName];
        }

        public IEnumerable<IDatabaseProvider> GetProviders() {
            return _providers.Values;
        }

        public static DatabaseProviderFactory Create(DatabaseSettings settings) {
            return new DatabaseProviderFactory(settings);
        }
    }
}
