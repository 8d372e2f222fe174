/*
 * Wraps one ADO.NET connection together with the provider factory that created it, and runs
 * commands on that connection. Most execute and load methods first call Prepare, which reopens the
 * connection when it is closed or broken, so one connection is reused for every call. Stored
 * procedures have their parameters derived through DatabaseHelper and filled by position from a
 * values array. For the Odbc and SqlClient providers, scalar functions are rewritten into a SELECT
 * call. Results can be returned as a reader or copied into a DataTable whose columns are rebuilt
 * from the reader.
 */
using System.Linq;
using Dravafen.Data.Utility;

namespace Dravafen.Data {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Text;
    using Common.Collections;

    ///<summary>
    /// The Database class is intended to encapsulate high performance, 
    /// scalable best practices for common uses of SqlClient, OleDb, Odbc, Oracle.
    ///</summary>
    public sealed class Database : IDisposable {
        #region Private members

        /// <summary>
        /// Holds the connection string as parsed by the provider's own builder.
        /// </summary>
        private readonly DbConnectionStringBuilder _connStringBuilder;
        /// <summary>
        /// AdvancedDatabaseAdapter takes its adapter, commands and parameters from this factory.
        /// </summary>
        private readonly DbProviderFactory _dbfactory;
        /// <summary>
        /// The single connection this object holds. Dispose closes and then disposes it.
        /// </summary>
        private readonly DbConnection _dbConnection;

        #endregion

        #region Constructors

        public Database(DbConnection connection) {
            _dbConnection = connection;
            // The factory is looked up by the namespace of the connection's type, for example
            // System.Data.SqlClient for a SqlConnection. A provider must be registered under that
            // invariant name. Unlike the other constructor, this one does not open the connection.
            _dbfactory = DbProviderFactories.GetFactory(connection.GetType().Namespace);
            _connStringBuilder = _dbfactory.CreateConnectionStringBuilder();

            _connStringBuilder.ConnectionString = connection.ConnectionString;
        }

        public Database(string providerName, string connectionString) {
            // providerName must be an invariant name registered with DbProviderFactories; an
            // unknown name makes GetFactory throw.
            _dbfactory = DbProviderFactories.GetFactory(providerName);
            _dbConnection = _dbfactory.CreateConnection();
            _dbConnection.ConnectionString = connectionString;

            _connStringBuilder = _dbfactory.CreateConnectionStringBuilder();
            _connStringBuilder.ConnectionString = connectionString;
            // The connection is opened right away, so a bad connection string or an unreachable
            // server fails at construction.
            _dbConnection.Open();
        }


        #endregion

        #region Public members

        public DbProviderFactory ProviderFactory {
            get { return _dbfactory; }
        }

        public DbConnection DbConnection {
            get { return _dbConnection; }
        }

        /// <summary>
        /// Opens connection to database.
        /// </summary>
        public void Prepare() {
            // Only Closed and Broken trigger Open. A connection that is open or busy is left as it
            // is, so repeated calls add nothing.
            if ((_dbConnection.State == ConnectionState.Closed) || (_dbConnection.State == ConnectionState.Broken)) {
                // A broken connection must be closed before it can be opened again.
                if (_dbConnection.State == ConnectionState.Broken) _dbConnection.Close();
                _dbConnection.Open();
            }
        }

        /// <summary>
        /// Close connection to database.
        /// </summary>
        public void CloseConnection() {
            _dbConnection.Close();
        }

        /// <summary>
        /// Creates a database specific command.
        /// </summary>
        /// <returns>a typed command</returns>
        public DbCommand CreateCommand() {
            // The command is created by the held connection and bound to it.
            return DbConnection.CreateCommand();
        }

        /// <summary>
        /// Copies every row of the reader into a new table. The column rules are described at the
        /// LoadToTable reader overload.
        /// </summary>
        public DataTable GetDataFromReader(IDataReader reader) {
            var result = new DataTable();
            LoadToTable(reader, result);
            return result;
        }

        public void LoadToTable(string commandText, DataTable dataTable) {
            // The command is disposed after loading ends, and by then the reader has been fully
            // consumed. The command runs on the held connection, so that is opened first.
            Prepare();
            using (var command = _dbConnection.CreateCommand()) {
                command.CommandText = commandText;
                LoadToTable(command, dataTable);
            }
        }

        public void LoadToTable(IDbCommand command, DataTable dataTable) {
            // ExecuteReader runs before the reader overload calls Prepare, so the command's
            // connection must already be open.
            using (var reader = command.ExecuteReader()) {
                LoadToTable(reader, dataTable);
            }
        }

        public void LoadToTable(IDataReader reader, DataTable dataTable) {
            // The default view's sort and filter are reset along with the rows and columns, so the
            // table comes back showing all loaded rows in load order.
            Prepare();
            dataTable.DefaultView.Sort = string.Empty;
            dataTable.DefaultView.RowFilter = string.Empty;
            dataTable.Clear();

            var fieldCount = reader.FieldCount;
            var values = new object[fieldCount];

            // Columns are rebuilt from the reader's schema each time, which discards the table's
            // previous shape. For example, fields Id (int) and Name (string) leave exactly those
            // two columns with those types.
            dataTable.Columns.Clear();
            for (var i = 0; i < fieldCount; i++) {
                var column = new DataColumn {
                    ColumnName = reader.GetName(i),
                    DataType = reader.GetFieldType(i)
                };
                dataTable.Columns.Add(column);
            }

            // One values buffer is reused for every row. Rows.Add copies the values into a new
            // row, so reusing the buffer does not make rows share data.
            while (reader.Read()) {
                reader.GetValues(values);
                dataTable.Rows.Add(values);
            }
        }

        /// <summary>
        /// Executes a procedure that doesn't return a value.
        /// </summary>
        /// <param name="command">The database command object containing a text 
        /// label for command and a list of parameters.</param>
        /// <param name="values">List of parameter values starting from the
        /// value of 0 for the first parameters.</param>
        /// <returns>The number of rows affected</returns>
        public int ExecuteProcedure(DbCommand command, params object[] values) {
            // CommandType is forced to StoredProcedure, so CommandText must already hold the
            // procedure name. Prepare opens only the held connection, which is the one a command
            // from CreateCommand uses.
            command.CommandType = CommandType.StoredProcedure;
            Prepare();
            // Parameters are derived first and then filled by position. For example, values {5,
            // "x"} set Parameters[0] and Parameters[1]. More values than derived parameters makes
            // the indexer throw.
            DatabaseHelper.DeriveParameters(command);
            if ((values != null) && (values.Length > 0)) {
                for (var i = 0; i < values.Length; i++) {
                    command.Parameters[i].Value = values[i];
                }
            }

            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Executes a procedure that doesn't return a value.
        /// </summary>
        /// <param name="procedureName">The procedure name that specifies the type of command to execute.</param>
        /// <param name="values">List of parameter values starting from the
        /// value of 0 for the first parameters.</param>
        /// <returns>The number of rows affected</returns>
        public int ExecuteProcedure(string procedureName, params object[] values) {
            Prepare();
            // The command is created, run and disposed within this call. The result is the
            // rows-affected count from ExecuteNonQuery.
            using (var command = _dbConnection.CreateCommand()) {
                command.CommandText = procedureName;
                command.CommandType = CommandType.StoredProcedure;
                Prepare();
                DatabaseHelper.DeriveParameters(command);
                if ((values != null) && (values.Length > 0)) {
                    for (var i = 0; i < values.Length; i++) {
                        command.Parameters[i].Value = values[i];
                    }
                }

                return command.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// EXECUTE STORED PROCEDURE, RETURN DATA AS READER
        /// </summary>
        /// <param name="procedureName">The procedure name that specifies the type of command to execute.</param>
        /// <param name="values">List of parameter values starting from the
        /// value of 0 for the first parameters.</param>
        /// <returns>A data reader containing the results of the command execution.</returns>
        public DbDataReader ExecuteProcedureWithResult(string procedureName, params object[] values) {
            Prepare();
            // The caller must close the returned reader. The connection stays in use while the
            // reader is open.
            using (var command = _dbConnection.CreateCommand()) {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = procedureName;
                DatabaseHelper.DeriveParameters(command);
                if ((values != null) && (values.Length > 0)) {
                    for (var i = 0; i < values.Length; i++) {
                        command.Parameters[i].Value = values[i];
                    }
                }

                return command.ExecuteReader();
            }
        }


        /// <summary>
        /// Executes the command defined by the commandText parameter and returning a
        /// IDataReader containing the result.
        /// </summary>
        /// <param name="commandText">The SqlDataTable command to execute.</param>
        /// <param name="commandBehavior">The DbDataReader behavior to use.</param>
        /// <returns>A DbDataReader object for the results of the execution.</returns>
        public IDataReader ExecuteReader(string commandText, CommandBehavior commandBehavior) {
            Prepare();
            // The text runs as given on the held connection, and the caller must close the
            // returned reader.
            using (var command = _dbConnection.CreateCommand()) {
                command.CommandText = commandText;
                return command.ExecuteReader(commandBehavior);
            }
        }

        /// <summary>
        /// Executes a function with an scalar type object as a return value.
        /// </summary>
        /// <param name="command"></param>
        /// <returns>The function return value</returns>
        public object ExecuteScalar(IDbCommand command) {
            // CommandText is treated as a function name and rewritten into a call for two
            // providers. For function dbo.F with parameters @a and @b, SqlClient gets SELECT
            // dbo.F(@a,@b) and Odbc gets SELECT dbo.F(?,?). Other providers run CommandText as
            // written.
            Prepare();
            command.CommandType = CommandType.Text;

            StringBuilder builder;
            // The provider is recognised by the namespace of the factory's type.
            switch (ProviderFactory.GetType().Namespace) {
                case "System.Data.Odbc":
                    builder = new StringBuilder();
                    builder.AppendFormat("SELECT {0}(", command.CommandText);
                    // Odbc binds parameters by position, so one ? marker is written for each
                    // parameter, in collection order.
                    var odbcParams = command.Parameters.Cast<IDbDataParameter>();
                    builder.Append(string.Join(",", odbcParams.Select(x => "?")));
                    command.CommandText = builder.ToString();
                    builder.Append(")");
                    command.CommandText = builder.ToString();
                    break;

                case "System.Data.SqlClient":
                    // need to use the parameter names when describing the params, rathern than "?"
                    builder = new StringBuilder();
                    builder.AppendFormat("SELECT {0}(", command.CommandText);
                    var sqlParams = command.Parameters.Cast<IDbDataParameter>();
                    builder.AppendFormat(string.Join(",", sqlParams.Select(x => x.ParameterName)));
                    command.CommandText = builder.ToString();
                    builder.Append(")");
                    command.CommandText = builder.ToString();
                    break;

                case "System.Data.OleDb":
                    break;
                default:
                    break;
            }

            // Get the function return value                
            return command.ExecuteScalar();
        }

        /// <summary>
        /// Builds a text command from the function name and the given parameters, then the other
        /// overload turns it into a SELECT. A null array means no arguments, which gives SELECT
        /// name() under SqlClient.
        /// </summary>
        public object ExecuteScalar(string functionName, params DbParameter[] parameters) {
            Prepare();
            using (var command = _dbConnection.CreateCommand()) {
                command.CommandText = functionName;
                if (parameters != null) {
                    foreach (var parameter in parameters) {
                        command.Parameters.Add(parameter);
                    }
                }

                return ExecuteScalar(command);
            }
        }


        public void Dispose() {
            // Closes and then disposes the held connection. Any AdvancedDatabaseAdapter sharing
            // that connection is left with a disposed one.
            if (_dbConnection != null) {
                _dbConnection.Close();
                _dbConnection.Dispose();
            }
        }

        #endregion
    }
}
