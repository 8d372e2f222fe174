/*
 * Part of the SQL Server replacement (MariaDB through MySql.Data.Entity 6.9): when a LINQ GroupBy
 * key is an expression (x.CreatedOn.Month), that provider groups by it but leaves it out of the
 * grouping subquery's columns, while the outer query reads it as `GroupBy1`.`K2` ("Unknown column").
 * Registered as an Entity Framework interceptor in the configuration, this adds each key that
 * the outer query reads and the subquery lacks, taken from its GROUP BY list (K1, K2, ... in order).
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Text.RegularExpressions;

namespace MariaDbCollation
{
    public class GroupKeyInterceptor : IDbCommandInterceptor
    {
        private static readonly Regex GroupAlias = new Regex(@"\) AS `(GroupBy\d+)`");

        private static void Mend(DbCommand command)
        {
            var sql = command.CommandText;
            var position = 0;
            Match alias;
            while ((alias = GroupAlias.Match(sql, position)).Success)
            {
                position = alias.Index + alias.Length;
                var start = OpeningParenthesis(sql, alias.Index);
                var inner = start < 0 ? string.Empty : sql.Substring(start + 1, alias.Index - start - 1);
                var groupBy = TopLevelIndex(inner, "GROUP BY");
                if (!inner.StartsWith("SELECT") || groupBy < 0)
                {
                    continue;
                }
                var having = TopLevelIndex(inner, "HAVING");
                var keys = TopLevelSplit(inner.Substring(groupBy + "GROUP BY".Length, (having < groupBy ? inner.Length : having) - groupBy - "GROUP BY".Length));
                var missing = string.Concat(Regex.Matches(sql, "`" + alias.Groups[1].Value + @"`\.`K(\d+)`").Cast<Match>()
                    .Select(m => int.Parse(m.Groups[1].Value)).Distinct()
                    .Where(k => k <= keys.Count && !inner.Contains("AS `K" + k + "`"))
                    .Select(k => "\n" + keys[k - 1].Trim() + " AS `K" + k + "`,"));
                sql = sql.Insert(start + 1 + "SELECT".Length, missing);
                position += missing.Length;
            }
            command.CommandText = sql;
        }

        private static int OpeningParenthesis(string sql, int closing)
        {
            for (int i = closing - 1, depth = 0; i >= 0; i--)
            {
                if (sql[i] == ')') depth++;
                else if (sql[i] == '(' && depth-- == 0) return i;
            }
            return -1;
        }

        private static int TopLevelIndex(string sql, string word)
        {
            for (int i = 0, depth = 0; i < sql.Length; i++)
            {
                if (sql[i] == '(') depth++;
                else if (sql[i] == ')') depth--;
                else if (depth == 0 && string.CompareOrdinal(sql, i, word, 0, word.Length) == 0) return i;
            }
            return -1;
        }

        private static List<string> TopLevelSplit(string list)
        {
            var parts = new List<string>();
            var depth = 0;
            var from = 0;
            for (var i = 0; i < list.Length; i++)
            {
                if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
                else if (list[i] == ',' && depth == 0)
                {
                    parts.Add(list.Substring(from, i - from));
                    from = i + 1;
                }
            }
            parts.Add(list.Substring(from));
            return parts;
        }

        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            Mend(command);
        }

        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
        {
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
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
