/*
 * Part of the SQL Server replacement (MariaDB through MySql.Data): MariaDB 10.10+ lists its
 * uca1400 collations with NULL ids, and MySql.Data fails reading them when it opens a
 * connection; it also names utf8 "utf8mb3", which the driver does not know. Named in the
 * connection string as "commandinterceptors=MariaDbCollation.CollationInterceptor,
 * MariaDbCollation", this answers the driver's own SHOW COLLATION with the collations that have
 * an id, utf8mb3 under its older name utf8.
 */
using System.Data;
using MySql.Data.MySqlClient;

namespace MariaDbCollation
{
    public class CollationInterceptor : BaseCommandInterceptor
    {
        private const string CollationsWithId =
            "SELECT COLLATION_NAME AS `Collation`, REPLACE(CHARACTER_SET_NAME, 'utf8mb3', 'utf8') AS `Charset`, ID AS `Id`, " +
            "IS_DEFAULT AS `Default`, IS_COMPILED AS `Compiled`, SORTLEN AS `Sortlen` FROM information_schema.COLLATIONS WHERE ID IS NOT NULL";

        public override bool ExecuteReader(string sql, CommandBehavior behavior, ref MySqlDataReader returnValue)
        {
            if (sql != "SHOW COLLATION")
            {
                return false;
            }

            using (var command = new MySqlCommand(CollationsWithId, ActiveConnection))
            {
                returnValue = command.ExecuteReader(behavior);
            }
            return true;
        }
    }
}
