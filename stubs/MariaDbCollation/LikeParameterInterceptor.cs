/*
 * Part of the SQL Server replacement (MariaDB through MySql.Data.Entity 6.9): for string
 * Contains, StartsWith and EndsWith on a query parameter that provider writes the parameter's
 * name into a text literal (LIKE '%p__linq__1%'), so the condition never matches. Registered as
 * an Entity Framework interceptor in the configuration, this makes each such literal compare
 * with the parameter's value instead.
 */
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Text.RegularExpressions;

namespace MariaDbCollation
{
    public class LikeParameterInterceptor : IDbCommandInterceptor
    {
        private static readonly Regex ParameterLiteral = new Regex(@"LIKE '(%?)(p__linq__\d+)(%?)'");

        private static void Mend(DbCommand command)
        {
            command.CommandText = ParameterLiteral.Replace(command.CommandText, "LIKE CONCAT('$1', @$2, '$3')");
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Mend(command);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
            Mend(command);
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            Mend(command);
        }

        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
        }

        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
        }

        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
        }
    }
}
