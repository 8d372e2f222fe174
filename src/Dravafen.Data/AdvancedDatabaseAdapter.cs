/*
 * Wraps a provider-specific DbDataAdapter taken from a Database and exposes its four commands,
 * Fill, Update and table mapping as a designer component. The adapter is created lazily the first
 * time Adapter is read, so every command property, Fill and Update goes through that getter. The
 * Connection and Transaction setters push the new value onto the adapter's insert, delete and
 * update commands and onto each entry of Commands, so those commands share one connection and one
 * transaction. Commands and parameters are built from the same provider factory as the adapter, so
 * their concrete types match its provider.
 */
namespace Dravafen.Data {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// Класс-оболочка над классом <see cref="DbDataAdapter"/>.
    /// Содержит только необходимые методы.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Вверху файла не использую директивы using, т.к. ResGen не понимает их и генерирует ошибку.
    /// </para>
    /// </remarks>
    [ToolboxItem(false)]
    public class AdvancedDatabaseAdapter : Component {
        /// <summary>
        /// Source of the provider factory and the default connection. The public constructors set
        /// it once and it is never replaced afterwards.
        /// </summary>
        private readonly Database _database;

        /// <summary>
        /// Cached connection. The first read of Connection fills it with the Database's own
        /// DbConnection object.
        /// </summary>
        private DbConnection _connection;
        /// <summary>
        /// Stays null until the Adapter getter builds it.
        /// </summary>
        private DbDataAdapter _adapter;

        /// <summary>
        /// Last transaction assigned through Transaction. Dispose also disposes it.
        /// </summary>
        private DbTransaction _transaction;

        /// <summary>
        /// Extra commands beyond the adapter's standard four. The Commands getter fills this from
        /// CreateCommands and keeps it once the result is non-null.
        /// </summary>
        private IEnumerable<DbCommand> _commands;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="provider">Соединение с БД.</param>
        public AdvancedDatabaseAdapter(IDatabaseProvider provider) {
            // The default connection is resolved once, here. Later changes to the provider's
            // connections do not affect this adapter, because the field is readonly.
            _database = provider.GetDefaultConnection();
        }

        /// <summary>
        /// Uses the given Database directly, for callers that already hold one instead of a
        /// provider.
        /// </summary>
        public AdvancedDatabaseAdapter(Database database) {
            _database = database;
        }

        /// <summary>
        /// Закрытый конструктор.
        /// </summary>
        private AdvancedDatabaseAdapter() {}

        /// <summary>
        /// Свойство класса - по умолчанию реализует инициализацию объекта <see cref="DbDataAdapter"/>
        /// и генерацию команд.
        /// </summary>
        protected virtual DbDataAdapter Adapter {
            get {
                // On first access the adapter is built from the provider factory. CreateCommands
                // is also invoked here, and Commands fills its own field through its getter.
                if (_adapter == null) {
                    InitAdapter();
                    CreateCommands();
                }
                return _adapter;
            }
        }

        /// <summary>
        /// Реализует доступ для записи и чтения к внутреннему соединению.
        /// </summary>
        protected DbConnection Connection {
            get {
                // Taken from the Database's connection on first read and reused after that.
                if (_connection == null) {
                    InitConnection();
                }
                return _connection;
            }
            set {
                // Reading Adapter below creates the adapter if it does not exist yet, so setting a
                // connection always instantiates it. Each standard write command that is present
                // is rebound to the new connection.
                _connection = value;

                #region standard commands
                if (Adapter.InsertCommand != null) Adapter.InsertCommand.Connection = value;
                if (Adapter.DeleteCommand != null) Adapter.DeleteCommand.Connection = value;
                if (Adapter.UpdateCommand != null) Adapter.UpdateCommand.Connection = value;
                #endregion

                // Null entries are skipped, so a CreateCommands override may return a collection
                // containing nulls.
                if (Commands != null) {
                    foreach (var command in Commands) {
                        if (command != null) {
                            command.Connection = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Устанавливает транзакцию для команд по умолчанию - SelectCommand,
        /// InsertCommand, DeleteCommand и UpdateCommand.
        /// </summary>
        public DbTransaction Transaction {
            get { return _transaction; }
            set {
                // Dispose later disposes the stored transaction, so assigning one here hands its
                // disposal over to this component.
                _transaction = value;

                if (Commands != null) {
                    foreach (var command in Commands) {
                        command.Transaction = _transaction;
                    }
                }

                // Reading Adapter creates it if needed, so it is null only if the provider factory
                // or an override returns null. Each command is checked separately because a fresh
                // adapter has none of them set.
                if (Adapter != null && Adapter.DeleteCommand != null)
                    Adapter.DeleteCommand.Transaction = _transaction;

                if (Adapter != null && Adapter.InsertCommand != null)
                    Adapter.InsertCommand.Transaction = _transaction;

                if (Adapter != null && Adapter.UpdateCommand != null)
                    Adapter.UpdateCommand.Transaction = _transaction;
            }
        }

        /// <summary>
        /// Возвращает коллекцию расширенных команд.
        /// </summary>
        public IEnumerable<DbCommand> Commands {
            get {
                // A null result is not cached, so CreateCommands runs again on every read until it
                // returns a collection.
                if (_commands == null) {
                    _commands = CreateCommands();
                }
                return _commands;
            }
        }

        /// <summary>
        /// Gets or sets whether data should be deleted before fill it with new data.
        /// </summary>
        /// <value>Default value is <b>False</b>.</value>
        public bool ClearBeforeFill { get; set; }

        /// <summary>
        /// Gets the database object.
        /// </summary>
        public Database Database {
            get { return _database; }
        }

        /// <summary>
        /// Select command.
        /// </summary>
        public DbCommand SelectCommand {
            // Every command property reads through Adapter, so the first get or set of any of them
            // creates the adapter.
            get { return Adapter.SelectCommand; }
            set { Adapter.SelectCommand = value; }
        }

        /// <summary>
        /// Insert command.
        /// </summary>
        public DbCommand InsertCommand {
            get { return Adapter.InsertCommand; }
            set { Adapter.InsertCommand = value; }
        }

        /// <summary>
        /// Delete command.
        /// </summary>
        public DbCommand DeleteCommand {
            get { return Adapter.DeleteCommand; }
            set { Adapter.DeleteCommand = value; }
        }

        /// <summary>
        /// Update command.
        /// </summary>
        public DbCommand UpdateCommand {
            get { return Adapter.UpdateCommand; }
            set { Adapter.UpdateCommand = value; }
        }

        /// <summary>
        /// Creates a command.
        /// </summary>
        /// <returns></returns>
        protected virtual DbCommand CreateCommand() {
            // A command from the provider factory is not attached to any connection. A connection
            // must be assigned before it can execute.
            return _database.ProviderFactory.CreateCommand();
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <returns></returns>
        protected virtual DbParameter CreateParameter(string name, object value) {
            // Input parameter with size 0 and the given value. Its DbType is String whatever the
            // value's runtime type.
            return CreateParameter(name, DbType.String, 0, ParameterDirection.Input, null, DataRowVersion.Current, false, value);
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <returns></returns>
        protected virtual DbParameter CreateParameter(string name, DbType type) {
            // Input parameter of the given type with no source column. Its Value stays null until
            // it is set later, for example by AssignValues.
            return CreateParameter(name, type, 0, ParameterDirection.Input, null, DataRowVersion.Current, false, null);
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <returns></returns>
        public DbParameter CreateParameter(string name, DbType type, int size) {
            return CreateParameter(name, type, size, ParameterDirection.Input, null, DataRowVersion.Current, false, null);
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <returns></returns>
        public DbParameter CreateParameter(string name, DbType type, int size, string sourcecolumn) {
            // With a source column, the adapter's Update copies that column's current-version
            // value from each row into the parameter before running the command.
            return CreateParameter(name, type, size, ParameterDirection.Input, sourcecolumn, DataRowVersion.Current, false, null);
        }


        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <returns></returns>
        public DbParameter CreateParameter(string name, DbType type, int size, ParameterDirection parameterDirection,
            string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping,
            object value) {
            // All overloads end here. The parameter comes from the same factory as the adapter and
            // commands, so its concrete type matches the provider's parameter collection.
            var parameter = _database.ProviderFactory.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = type;
            parameter.Size = size;
            parameter.Direction = parameterDirection;
            parameter.SourceColumn = sourceColumn;
            parameter.SourceVersion = sourceVersion;
            parameter.SourceColumnNullMapping = sourceColumnNullMapping;
            parameter.Value = value;

            return parameter;
        }

        /// <summary>
        /// Assign parameter values to command.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="values"></param>
        protected virtual void AssignValues(DbCommand command, params object[] values) {
            // Values match parameters by position: values[0] goes to Parameters[0], values[1] to
            // Parameters[1], and so on. More values than parameters makes the indexer throw. Fewer
            // values leave the trailing parameters unchanged. Null or empty input does nothing.
            if ((values != null) && (values.Length > 0)) {
                for (var i = 0; i < values.Length; i++) {
                    command.Parameters[i].Value = values[i];
                }
            }
        }

        /// <summary>
        /// Инициализирует объект указанным классом-провайдером.
        /// </summary>
        protected virtual void InitAdapter() {
            // Virtual so a subclass can supply a different adapter. The Adapter getter calls it
            // only while _adapter is null.
            _adapter = _database.ProviderFactory.CreateDataAdapter();
        }

        /// <summary>
        /// Инициализирует соединение по умолчанию - из конфига.
        /// </summary>
        private void InitConnection() {
            // The connection object is shared with the Database, so closing or disposing the
            // Database affects this adapter too.
            _connection = _database.DbConnection;
        }

        /// <summary>
        /// The base implementation returns null. Commands, the Connection setter, the Transaction
        /// setter and Dispose all treat null as having no extra commands.
        /// </summary>
        protected virtual IEnumerable<DbCommand> CreateCommands() {
            return null;
        }

        /// <summary>
        /// Обновляет таблицу БД. В качестве параметра выступает набор данных.
        /// </summary>
        /// <param name="dataRow">DataRow, имеющий записать обратно в таблицу SqlDataTable.</param>
        /// <returns>Число обновлённых записей.</returns>
        public int Update(DataRow dataRow) {
            // Wraps the single row in a one-element array so the adapter's array overload handles
            // it. The result is the number of rows the adapter reports as updated.
            return Adapter.Update(new[] {
                dataRow
            });
        }

        /// <summary>
        /// Обновляет таблицу БД. В качестве параметра выступает набор данных.
        /// </summary>
        /// <param name="dataSet">DataRowCollection, который имеет записать обратно в таблицу SqlDataTable.</param>
        /// <returns>Число обновлённых записей.</returns>
        public int Update(DataSet dataSet) {
            // The command run for each row depends on its RowState: added rows use InsertCommand,
            // modified rows use UpdateCommand and deleted rows use DeleteCommand.
            return Adapter.Update(dataSet);
        }

        /// <summary>
        /// Обновляет таблицу БД. В качестве параметра выступает набор данных.
        /// </summary>
        /// <param name="dataRows">Массив DataRow, имеющий записать обратно в таблицу SqlDataTable.</param>
        /// <returns>Число обновлённых записей.</returns>
        public int Update(DataRow[] dataRows) {
            return Adapter.Update(dataRows);
        }

        /// <summary>
        /// Обновляет таблицу БД. В качестве параметра выступает набор данных.
        /// </summary>
        /// <param name="dataTable">Массив DataRow, имеющий записать обратно в таблицу SqlDataTable.</param>
        /// <returns>Число обновлённых записей.</returns>
        public int Update(DataTable dataTable) {
            return Adapter.Update(dataTable);
        }


        /// <summary>
        /// Освобождает используемые ресурсы.
        /// </summary>
        /// <param name="disposing">Следует ли освобождать только управляемые ресурсы.</param>
        protected override void Dispose(bool disposing) {
            // Adapter and Commands are read through their getters, which create them if they were
            // never used and then dispose them. The connection is not disposed, because it belongs
            // to the Database. On the finalizer thread (disposing false) managed objects are left
            // alone.
            base.Dispose(disposing);
            if (!disposing) return;

            if (Adapter != null) Adapter.Dispose();
            if (Transaction != null) Transaction.Dispose();
            if (Commands != null) {
                foreach (var command in Commands) {
                    if (command != null) {
                        command.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Fill runs SelectCommand, so that command must be set, with a connection, beforehand. If
        /// that connection is closed, the adapter opens it and closes it again around the fill.
        /// </summary>
        public void Fill(DataSet dataSet) {
            Adapter.Fill(dataSet);
        }

        /// <summary>
        /// Maps a source table name from the result, for example "Table", to the name of a
        /// DataTable in the DataSet. Fill then loads into that table instead of creating one with
        /// the default name.
        /// </summary>
        public void AddTableMapping(string sourceTable, string dataSetTable) {
            Adapter.TableMappings.Add(sourceTable, dataSetTable);
        }
    }
    
}
