/*
 * Keeps a registry of Database objects keyed by name, with one reserved name for the default
 * connection. AddConnection creates and opens a Database and rejects a name that is already taken.
 * Lookups return null for unknown names. Removal and Dispose dispose the Database objects they
 * drop. Subclasses supply the Entity Framework initializer and may replace the connection factory,
 * which is built lazily and defaults to a SQL Server factory.
 */
namespace Dravafen.Data {
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;

    public abstract class DatabaseProviderBase : IDatabaseProvider, IDisposable {
        /// <summary>
        /// Keys use the default case-sensitive comparer, so "Main" and "main" are separate
        /// connections.
        /// </summary>
        private IDictionary<string, Database> _connections = new Dictionary<string, Database>(5);

        private System.Data.Entity.Infrastructure.IDbConnectionFactory _defaultConnectionFactory;
        private const string DefaultConnectionName = "DefaultConnection";

        #region constructors
        protected DatabaseProviderBase() {
        }
        #endregion

        #region IDatabaseProvider implementation
        public abstract void SetDatabaseInitializer<T>(IDatabaseInitializer<T> initializer) where T : DbContext;
        public bool IsInitialized(string connectionName) {
            return _connections.ContainsKey(connectionName);
        }

        public bool DefaultConnectionInitialized { get; private set; }

        public bool IsInitialized(Database database) {
            return _connections.Values.Contains(database);
        }

        public System.Data.Entity.Infrastructure.IDbConnectionFactory ConnectionFactory {
            get {
                return _defaultConnectionFactory ?? (_defaultConnectionFactory = CreateDefaultConnectionFactory());
            }
        }

        protected virtual System.Data.Entity.Infrastructure.IDbConnectionFactory CreateDefaultConnectionFactory() {
            return new System.Data.Entity.Infrastructure.SqlConnectionFactory();
        }

        /// <summary>
        /// On any failure the flag tells whether a default connection is registered, and the
        /// exception is rethrown. AddConnection throws for an existing name, so a second call throws
        /// and leaves the flag true while the first default connection is still registered.
        /// </summary>
        public virtual void InitializeDefaultConnection(string provider, string connectionString) {
            try {
                AddConnection(provider, DefaultConnectionName, connectionString);
                DefaultConnectionInitialized = true;
            }
            catch {
                DefaultConnectionInitialized = GetDefaultConnection() != null;
                throw;
            }
        }

        public Database GetConnection(string connectionName) {
            if (_connections.ContainsKey(connectionName)) {
                return _connections[connectionName];
            }

            return null;
        }

        public Database GetDefaultConnection() {
            return GetConnection(DefaultConnectionName);
        }

        public void AddConnection(string provider, string connectionName, string connectionString) {
            if (GetConnection(connectionName) != null)
                throw new InvalidOperationException("Connection exists");

            // The Database constructor opens the connection, so an unreachable server fails here
            // and nothing is added.
            _connections.Add(connectionName, new Database(provider, connectionString));
        }

        public void RemoveConnection(string connectionName) {
            if (_connections.ContainsKey(connectionName)) {
                _connections[connectionName].Dispose();
                _connections.Remove(connectionName);
            }
        }

        public void Dispose() {
            if (_connections == null) return;
            foreach (var connection in _connections.Values) {
                connection.Dispose();
            }

            _connections.Clear();
            // After Dispose the dictionary is null, so any later call that uses it, other than
            // Dispose itself, throws NullReferenceException.
            _connections = null;
            DefaultConnectionInitialized = false;
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
