/*
 * Part of the SQL Server replacement (MariaDB through MySql.Data.Entity 6.9). Registered as an
 * Entity Framework interceptor in the configuration, this mends two faults in the derived tables
 * (subqueries in FROM) of the SQL that provider writes:
 * - When a LINQ GroupBy key is an expression (x.CreatedOn.Month), the provider groups by it but
 *   leaves it out of the grouping subquery's columns, while the outer query reads it as
 *   `GroupBy1`.`K2` ("Unknown column"). Each key that the outer query reads and the subquery
 *   lacks is added, taken from its GROUP BY list (K1, K2, ... in order).
 * - An Include of several collections is a chain of UNION ALL subqueries padded with NULL
 *   columns. MariaDB types a column that is NULL in every branch of a derived UNION as text, so
 *   the next UNION turns the numbers and flags of that column into text, which the provider
 *   cannot read back as bool ("String was not recognized as a valid Boolean"). Such a column is
 *   read as NULL itself.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Linq;
using System.Text.RegularExpressions;

namespace MariaDbCollation
{
    public class DerivedTableInterceptor : IDbCommandInterceptor
    {
        private static readonly Regex GroupAlias = new Regex(@"\) AS `(GroupBy\d+)`");
        private static readonly Regex UnionAlias = new Regex(@"\) AS `(UnionAll\d+)`");

        private static void Mend(DbCommand command)
        {
            command.CommandText = MendUnions(MendGroupKeys(command.CommandText));
        }

        private static string MendUnions(string sql)
        {
            var position = 0;
            Match alias;
            while ((alias = UnionAlias.Match(sql, position)).Success)
            {
                position = alias.Index + alias.Length;
                var start = OpeningParenthesis(sql, alias.Index);
                var branches = TopLevelSplit(sql.Substring(start + 1, alias.Index - start - 1), "UNION ALL")
                    .Select(b => b.Trim()).Where(b => b.StartsWith("(SELECT")).Select(Columns).ToList();
                if (start < 0 || branches.Count < 2)
                {
                    continue;
                }
                // A union's columns are named by its first branch.
                var nullColumns = new HashSet<string>(branches[0]
                    .Select((c, i) => branches.All(b => i < b.Count && Regex.IsMatch(b[i], @"^NULL( AS `\w+`)?$")) ? Regex.Match(c, @"`(\w+)`$").Groups[1].Value : null)
                    .Where(c => !string.IsNullOrEmpty(c)));
                // Each select-list item stands on a line of its own.
                var reference = new Regex("`" + alias.Groups[1].Value + @"`\.`(\w+)`( AS `\w+`)?(?=,? ?\r?\n)");
                MatchEvaluator evaluator = m => !nullColumns.Contains(m.Groups[1].Value) ? m.Value
                    : "NULL" + (m.Groups[2].Success ? m.Groups[2].Value : " AS `" + m.Groups[1].Value + "`");
                var before = reference.Replace(sql.Substring(0, start), evaluator);
                sql = before + sql.Substring(start, position - start) + reference.Replace(sql.Substring(position), evaluator);
                position += before.Length - start;
            }
            return sql;
        }

        // The select-list items of a "(SELECT ... FROM ...)" branch.
        private static List<string> Columns(string branch)
        {
            var select = branch.Substring("(SELECT".Length, branch.Length - "(SELECT".Length - 1);
            var from = TopLevelIndex(select, "FROM ");
            return TopLevelSplit(select.Substring(0, from < 0 ? 0 : from), ",").Select(c => c.Trim()).ToList();
        }

        private static string MendGroupKeys(string sql)
        {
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
                var keys = TopLevelSplit(inner.Substring(groupBy + "GROUP BY".Length, (having < groupBy ? inner.Length : having) - groupBy - "GROUP BY".Length), ",");
                var missing = string.Concat(Regex.Matches(sql, "`" + alias.Groups[1].Value + @"`\.`K(\d+)`").Cast<Match>()
                    .Select(m => int.Parse(m.Groups[1].Value)).Distinct()
                    .Where(k => k <= keys.Count && !inner.Contains("AS `K" + k + "`"))
                    .Select(k => "\n" + keys[k - 1].Trim() + " AS `K" + k + "`,"));
                sql = sql.Insert(start + 1 + "SELECT".Length, missing);
                position += missing.Length;
            }
            return sql;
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

        private static List<string> TopLevelSplit(string list, string separator)
        {
            var parts = new List<string>();
            var depth = 0;
            var from = 0;
            for (var i = 0; i < list.Length; i++)
            {
                if (list[i] == '(') depth++;
                else if (list[i] == ')') depth--;
                else if (depth == 0 && string.CompareOrdinal(list, i, separator, 0, separator.Length) == 0)
                {
                    parts.Add(list.Substring(from, i - from));
                    from = i + separator.Length;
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
