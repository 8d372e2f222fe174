// Lists the tables of a MariaDB database and runs a query, through ODBC:
// ListTables "odbc connection string" "query"
using System;
using System.Data;
using System.Linq;
using Dravafen.Data;

public static class Program
{
    public static void Main(string[] args)
    {
        using (var db = new Database("System.Data.Odbc", args[0]))
        {
            // Mono's ODBC provider has no schema collections, so the tables come from SHOW TABLES.
            var tables = db.GetDataFromReader(db.ExecuteReader("SHOW TABLES", CommandBehavior.Default));
            Console.WriteLine("Tables: " + string.Join(", ", tables.Rows.Cast<DataRow>().Select(r => r[0])));

            var result = db.GetDataFromReader(db.ExecuteReader(args[1], CommandBehavior.Default));
            Console.WriteLine(string.Join(" | ", result.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in result.Rows)
            {
                Console.WriteLine(string.Join(" | ", row.ItemArray));
            }
        }
    }
}
