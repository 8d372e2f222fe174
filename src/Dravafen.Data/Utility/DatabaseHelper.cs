using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using Dravafen.Common.Data;
using Dravafen.Configuration;

namespace Dravafen.Data.Utility
{
    /// <summary>
    /// Provides utility methods for interacting with the database.
    /// </summary>
    public static class DatabaseHelper
    {
        #region Public Methods

        /// <summary>
        /// Gets a list of the names of all tables in the database.
        /// </summary>
        /// <param name="connection">The database connection.</param>
        /// <returns>A collection of the names of all tables in the database.</returns>
        public static List<string> GetTables(Database connection)
        {
            // Get the schema of tables from the database.
            DataTable schema = connection.DbConnection.GetSchema("Tables");

            // Create a list object to store the table names.
            List<string> tables = new List<string>();

            // Enumerate each row in the tables schema and add each table name to the table list.
            foreach (DataRow row in schema.Rows)
            {
                if (String.Equals(row["Table_Type"].ToString(), "Table", StringComparison.InvariantCultureIgnoreCase))
                {
                    tables.Add(row["Table_Name"].ToString());
                }
            }

            // Clear the schema, release resources and return the list.
            schema.Clear();
            schema.Dispose();
            return tables;
        }

        /// <summary>
        /// Gets a list of the names of all views in the database.
        /// </summary>
        /// <param name="connection">The db connection.</param>
        /// <returns>A collection of the names of all views in the database.</returns>
        public static List<string> GetViews(Database connection)
        {
            // Get the schema of views from the database.
            DataTable schema = connection.DbConnection.GetSchema("Views");

            // Create a list object to store the view names.
            List<string> views = new List<string>();

            // Enumerate each row in the views schema and add each view name to the view list.
            foreach (DataRow row in schema.Rows)
            {
                if (String.Equals(row["Table_Type"].ToString(), "View", StringComparison.InvariantCultureIgnoreCase))
                {
                    views.Add(row["Table_Name"].ToString());
                }
            }

            // Clear the schema, release resources and return the list.
            schema.Clear();
            schema.Dispose();
            return views;
        }

        /// <summary>
        /// Gets a list of the names of all stored procedures in the database.
        /// </summary>
        /// <param name="connection">The db connection.</param>
        /// <returns>A collection of the names of all stored procedures in the database.</returns>
        public static List<string> GetProcedures(Database connection)
        {
            // Get the schema of procedures from the database.
            DataTable schema = connection.DbConnection.GetSchema("Procedures");

            // Create a list object to store the stored procedure names.
            List<string> procedures = new List<string>();

            // Enumerate each row in the stored procedures schema and add each stored
            // procedure name of procedure type 1 to the stored procedure list.
            foreach (DataRow row in schema.Rows)
            {
                if (Convert.ToInt16(row["Procedure_Type"]) == 1)
                {
                    procedures.Add(row["Procedure_Name"].ToString());
                }
            }

            // Clear the schema, release resources and return the list.
            schema.Clear();
            schema.Dispose();
            return procedures;
        }

        /// <summary>
        /// Retrieves parameter information from the stored procedure specified
        /// in the SqlCommand and populates the Parameters collection of the
        /// specified SqlCommand object.
        /// </summary>
        /// <param name="command">The ISqlCommand on which to perform the Derive Parameters.</param>
        /// <exception cref="InvalidOperationException">
        /// Thrown if SqlCommand does not point to a valid stored procedure.
        /// </exception>
        public static void DeriveParameters(IDbCommand command)
        {
            // Ensure the command is a sroted procedure.
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Clear();
            var sb = new StringBuilder();

            switch (command.Connection.GetType().Namespace)
            {
                case "System.Data.Odbc":
                    {
                        // Refresh the parameters for the command.
                        OdbcCommand odbccmd = command as OdbcCommand;
                        OdbcCommandBuilder.DeriveParameters(odbccmd);
                        NormalizeParameters(odbccmd.Parameters);
                        sb.AppendFormat("execute {0} ", command.CommandText);
                        var items = command.Parameters.Cast<IDbDataParameter>();
                        sb.Append(String.Join(",", items.Select(x => "?")));

                        command.CommandText = sb.ToString();
                        break;
                    }

                case "System.Data.SqlClient":
                    {
                        // Refresh the parameters for the command.
                        SqlCommandBuilder.DeriveParameters(command as SqlCommand);

                        // Remove the first item because it is always the return value.
                        if (command.Parameters.Contains("@RETURN_VALUE"))
                        {
                            command.Parameters.Remove(command.Parameters["@RETURN_VALUE"]);
                        }
                        break;
                    }

                case "System.Data.OleDb":
                    {
                        // Refresh the parameters for the command.
                        OleDbCommandBuilder.DeriveParameters(command as OleDbCommand);
                        break;
                    }
            }
        }
        
        /// <summary>
        /// Converts the specified list to a data table.
        /// </summary>
        /// <typeparam name="T">System type of the object in the list.</typeparam>
        /// <param name="data">The list to be converted.</param>
        /// <returns>A <see cref="DataTable"/> that represents the contents of the specified list.</returns>
        public static DataTable ToDataTable<T>(this IList<T> data)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }
            return table;
        }
        
        /// <summary>
        /// Gets a lambda expression for the passed filter.
        /// </summary>
        public static Expression<Func<T, bool>> GetExpression<T>(Filter filter)
        {
            if (filter == null)
            {
                return null;
            }

            ParameterExpression param = Expression.Parameter(typeof(T), "parm");
            Expression exp = GetExpression(param, filter);
            return Expression.Lambda<Func<T, bool>>(exp, param);
        }
        
        /// <summary>
        /// Gets the lambda expression of the passed group of filters.
        /// Use "AndAlso" to later combine more than there is one group of filters.
        /// </summary>
        public static Expression<Func<T, bool>> GetExpression<T>(IList<Filter> filters)
        {
            if (!filters.Any())
            {
                return null;
            }

            ParameterExpression param = Expression.Parameter(typeof(T), "parm");
            Expression exp = null;

            if (filters.Count == 1)
                exp = GetExpression(param, filters.First());
            else if (filters.Count == 2)
                exp = GetExpression(param, filters.ElementAt(0), filters.ElementAt(1));
            else
            {
                int index = 0;
                while (filters.Count - index > 1)
                {
                    Filter f1 = filters.ElementAt(index);
                    Filter f2 = filters.ElementAt(index + 1);

                    exp = exp == null ? GetExpression(param, f1, f2) : Expression.AndAlso(exp, GetExpression(param, f1, f2));
                    index += 2;
                    
                    if (filters.Count - index == 1)
                        exp = Expression.AndAlso(exp, GetExpression(param, filters.ElementAt(index)));
                }
            }

            return Expression.Lambda<Func<T, bool>>(exp, param);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Normalizes the parameters.
        /// </summary>
        /// <param name="collection">The collection.</param>
        private static void NormalizeParameters(DbParameterCollection collection)
        {
            DbParameter[] parameters = new DbParameter[collection.Count];
            collection.CopyTo(parameters, 0);
            collection.Clear();

            foreach (DbParameter parameter in parameters)
            {
                if (parameter.ParameterName.StartsWith("@"))
                {
                    collection.Add(parameter);
                }
            }
        }
                
        static readonly MethodInfo ContainsMethod = typeof(string).GetMethod("Contains", new[] { typeof(string) });
        static readonly MethodInfo StartsWithMethod = typeof(string).GetMethod("StartsWith", new[] { typeof(string) });
        static readonly MethodInfo EndsWithMethod = typeof(string).GetMethod("EndsWith", new[] { typeof(string) });

        private static Expression GetExpression(Expression param, Filter filter)
        {
            MemberExpression member = Expression.Property(param, filter.PropertyName);
            ConstantExpression constant = Expression.Constant(filter.Value);
            switch (filter.Operator)
            {
                case FilterOperator.Equals:
                    return Expression.Equal(member, constant);

                case FilterOperator.Contains:
                    return Expression.Call(member, ContainsMethod, constant);

                case FilterOperator.GreaterThan:
                    return Expression.GreaterThan(member, constant);

                case FilterOperator.GreaterThanOrEqual:
                    return Expression.GreaterThanOrEqual(member, constant);

                case FilterOperator.LessThan:
                    return Expression.LessThan(member, constant);

                case FilterOperator.LessThanOrEqual:
                    return Expression.LessThanOrEqual(member, constant);

                case FilterOperator.StartsWith:
                    return Expression.Call(member, StartsWithMethod, constant);

                case FilterOperator.EndsWith:
                    return Expression.Call(member, EndsWithMethod, constant);
            }

            return null;
        }

        private static BinaryExpression GetExpression(Expression param, Filter filter1, Filter filter2)
        {
            Expression binary1 = GetExpression(param, filter1);
            Expression binary2 = GetExpression(param, filter2);

            return Expression.AndAlso(binary1, binary2);
        }
        #endregion
    }
}
