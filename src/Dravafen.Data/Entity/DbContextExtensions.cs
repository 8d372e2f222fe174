using System;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Dravafen.Data.Entity
{
    public static class DbContextExtensions
    {
        /// <summary>
        /// Deletes the entities that match the predicate and saves at once.
        /// </summary>
        public static int DeleteWhere<T>(this IDbContext context, Expression<Func<T, bool>> predicate) where T : class
        {
            var set = ((DbContext)context).Set<T>();
            set.RemoveRange(set.Where(predicate));
            return context.SaveChanges();
        }

        /// <summary>
        /// Runs the SQL on the database's connection and gives what it returns as a table (empty
        /// for a statement that returns no rows).
        /// </summary>
        public static DataTable RunSql(this System.Data.Entity.Database database, string sql)
        {
            var connection = database.Connection;
            var wasClosed = connection.State != ConnectionState.Open;
            if (wasClosed)
            {
                connection.Open();
            }
            try
            {
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    var table = new DataTable();
                    using (var reader = command.ExecuteReader())
                    {
                        table.Load(reader);
                    }
                    return table;
                }
            }
            finally
            {
                if (wasClosed)
                {
                    connection.Close();
                }
            }
        }
    }
}
