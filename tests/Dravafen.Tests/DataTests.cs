/*
 * Tests for the Dravafen data layer. The tests that need a database use a real one over ODBC.
 * Database runs readers, scalars, functions, table loads and procedure parameter derivation.
 * AdvancedDatabaseAdapter fills a DataSet and writes rows back. EfDatabaseProvider and
 * DatabaseProviderFactory keep named connections and provider names. The rest cover in-memory
 * helpers: filter expressions, ToDataTable, dynamic rows, ListRepository, and a resource manager
 * reading strings from a table. Each database test recreates its own table with CREATE OR REPLACE,
 * so reruns need no cleanup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Dravafen.Common.Collections;
using Dravafen.Common.Data;
using Dravafen.Common.Domain;
using Dravafen.Common.ErrorHandling;
using Dravafen.Data;
using Dravafen.Data.Configuration;
using Dravafen.Data.Entity;
using Dravafen.Data.Extensions;
using Dravafen.Data.Resources;
using Dravafen.Data.Utility;
using Xunit;

namespace Dravafen.Tests
{
    /// <summary>
    /// Runs against the MariaDB test database through the ODBC provider registered with DbProviderFactories.
    /// </summary>
    public class DataTests
    {
        /// <summary>
        /// DRAVAFEN_TEST_DB overrides the connection string; otherwise a local server with the
        /// dravafen_test database and user is assumed.
        /// </summary>
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("DRAVAFEN_TEST_DB")
            ?? "Driver={MariaDB Unicode};Server=localhost;Database=dravafen_test;User=dravafen;Password=dravafen;Option=3;";

        /// <summary>
        /// Recreates the named table with two rows, Id 1 priced 9000 and Id 2 priced 7000, and
        /// returns the open Database for the caller to dispose; each test passes its own table name
        /// so their rows never mix.
        /// </summary>
        private static Database OpenWithCars(string table)
        {
            var db = new Database("System.Data.Odbc", ConnectionString);
            Execute(db, "CREATE OR REPLACE TABLE " + table + " (Id INT PRIMARY KEY, Name VARCHAR(50), Price DECIMAL(10,2))");
            Execute(db, "INSERT INTO " + table + " VALUES (1, 'Volvo', 9000), (2, 'Saab', 7000)");
            return db;
        }

        /// <summary>
        /// Runs a statement for its effect only; the command is disposed but the connection stays
        /// with db.
        /// </summary>
        private static void Execute(Database db, string sql)
        {
            using (var command = db.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ReadsRowsScalarsAndTablesThroughTheProviderName()
        {
            using (var db = OpenWithCars("car_read"))
            {
                using (var reader = db.ExecuteReader("SELECT Name FROM car_read ORDER BY Id", CommandBehavior.Default))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Volvo", reader.GetString(0));
                }

                // The function returns the price for an id; ExecuteScalar gets only the function
                // name and one unnamed parameter, and id 2 traces to 7000.
                Execute(db, "CREATE OR REPLACE FUNCTION car_price(p_id INT) RETURNS DECIMAL(10,2) RETURN (SELECT Price FROM car_read WHERE Id = p_id)");
                var id = db.ProviderFactory.CreateParameter();
                id.Value = 2;
                Assert.Equal(7000m, Convert.ToDecimal(db.ExecuteScalar("car_price", id)));

                // The table starts with an unrelated column "Old" and a row filter on it, which
                // would hide every loaded row if they survived.
                var table = new DataTable();
                table.Columns.Add("Old");
                table.DefaultView.RowFilter = "Old = 'x'";
                db.LoadToTable("SELECT Id, Name FROM car_read ORDER BY Id", table);
                // Afterwards only Id and Name remain and the view shows both rows, so LoadToTable
                // replaces the old columns and the filter no longer applies.
                Assert.Equal(new[] { "Id", "Name" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(2, table.DefaultView.Count);

                // DeriveParameters turns the bare procedure name into an execute call with one "?"
                // per declared parameter, two here.
                Execute(db, "CREATE OR REPLACE PROCEDURE car_add(IN `@id` INT, IN `@name` VARCHAR(50)) INSERT INTO car_read (Id, Name) VALUES (`@id`, `@name`)");
                using (var command = db.CreateCommand())
                {
                    command.CommandText = "car_add";
                    DatabaseHelper.DeriveParameters(command);
                    Assert.Equal("execute car_add ?,?", command.CommandText);
                }

                // With the connection closed, LoadToTable still works, and reloading the same
                // table gives 2 rows rather than 4, so rows are replaced, not appended.
                db.CloseConnection();
                db.LoadToTable("SELECT Id FROM car_read", table);
                Assert.Equal(2, table.Rows.Count);
                // CommandBehavior.SingleRow is passed through, so the reader stops after the first
                // row.
                using (var reader = db.ExecuteReader("SELECT Name FROM car_read ORDER BY Id", CommandBehavior.SingleRow))
                {
                    Assert.True(reader.Read());
                    Assert.False(reader.Read());
                }

                // Prepare reopens a connection that CloseConnection closed.
                db.CloseConnection();
                db.Prepare();
                Assert.Equal(ConnectionState.Open, db.DbConnection.State);
            }
        }

        [Fact]
        public void AdapterFillsADataSetAndWritesNewRowsBack()
        {
            using (var db = OpenWithCars("car_adapter"))
            using (var adapter = new AdvancedDatabaseAdapter(db))
            {
                adapter.SelectCommand = db.CreateCommand();
                adapter.SelectCommand.CommandText = "SELECT Id, Name FROM car_adapter ORDER BY Id";
                // The default result name "Table" is mapped to "Cars", which is the key used to
                // reach the filled table.
                adapter.AddTableMapping("Table", "Cars");
                var data = new DataSet();
                adapter.Fill(data);
                // ORDER BY Id puts Id 2 at index 1.
                Assert.Equal("Saab", data.Tables["Cars"].Rows[1]["Name"]);

                var insert = db.CreateCommand();
                insert.CommandText = "INSERT INTO car_adapter (Id, Name) VALUES (?, ?)";
                // The last argument binds each parameter to a source column for Update; ODBC
                // placeholders are positional, so the Add order follows the VALUES order.
                insert.Parameters.Add(adapter.CreateParameter("Id", DbType.Int32, 0, "Id"));
                insert.Parameters.Add(adapter.CreateParameter("Name", DbType.String, 50, "Name"));
                adapter.InsertCommand = insert;
                data.Tables["Cars"].Rows.Add(3, "Lada");
                // Only the newly added row is in the Added state, so Update runs the insert once
                // and reports 1; the two filled rows are unchanged.
                Assert.Equal(1, adapter.Update(data.Tables["Cars"]));

                var count = db.CreateCommand();
                count.CommandText = "SELECT COUNT(*) FROM car_adapter";
                // Two seeded rows plus the inserted one give 3; Convert.ToInt64 accepts whatever
                // numeric type the driver returns for COUNT(*).
                Assert.Equal(3L, Convert.ToInt64(count.ExecuteScalar()));
            }
        }

        /// <summary>
        /// Overrides CreateCommands to contribute one extra command, which the test expects to find
        /// in Commands.
        /// </summary>
        private class AdapterWithExtraCommand : AdvancedDatabaseAdapter
        {
            private readonly DbCommand _extra;

            public AdapterWithExtraCommand(Database database) : base(database)
            {
                _extra = database.CreateCommand();
            }

            protected override IEnumerable<DbCommand> CreateCommands()
            {
                return new[] { _extra };
            }
        }

        [Fact]
        public void ExtraCommandsOfASubclassJoinTheTransaction()
        {
            using (var db = OpenWithCars("car_extra"))
            using (var adapter = new AdapterWithExtraCommand(db))
            {
                var transaction = db.DbConnection.BeginTransaction();
                adapter.Transaction = transaction;
                // Single() also proves Commands holds exactly that one extra command, and Same
                // proves setting Transaction reached it.
                Assert.Same(transaction, adapter.Commands.Single().Transaction);
            }
        }

        [Fact]
        public void ProviderKeepsNamedConnectionsAndFactoryKnowsItsNames()
        {
            var settings = new DatabaseSettings { DataProvider = "System.Data.Odbc", DataConnectionString = ConnectionString };
            // Building the provider from settings already initializes its default connection.
            var provider = new EfDatabaseProvider(settings);
            Assert.True(provider.DefaultConnectionInitialized);
            using (var adapter = new AdvancedDatabaseAdapter(provider))
            {
                // An adapter built from a provider uses the very instance the provider returns as
                // its default connection.
                Assert.Same(provider.GetDefaultConnection(), adapter.Database);
            }

            provider.AddConnection("System.Data.Odbc", "Second", ConnectionString);
            Assert.Throws<InvalidOperationException>(() => provider.AddConnection("System.Data.Odbc", "Second", ConnectionString));
            // Adding a name twice throws, and looking it up as "second" gives null, so connection
            // names are case-sensitive.
            Assert.Null(provider.GetConnection("second"));
            // The default connection can be initialized only once; the failed second attempt
            // leaves the flag true.
            Assert.Throws<InvalidOperationException>(() => provider.InitializeDefaultConnection("System.Data.Odbc", ConnectionString));
            Assert.True(provider.DefaultConnectionInitialized);
            provider.RemoveConnection("Second");
            Assert.False(provider.IsInitialized("Second"));
            provider.Dispose();

            // A factory made from empty settings lists two providers; "sqlserver" resolves, while
            // whitespace and the differently cased "SqlServer" throw CommonException.
            var factory = DatabaseProviderFactory.Create(new DatabaseSettings());
            Assert.IsType<EfDatabaseProvider>(factory.GetProvider("sqlserver"));
            Assert.Equal(2, factory.GetProviders().Count());
            Assert.Throws<CommonException>(() => factory.GetProvider(" "));
            Assert.Throws<CommonException>(() => factory.GetProvider("SqlServer"));
        }

        /// <summary>
        /// Equality depends only on Id, so repository Update and Delete find a stored car from a
        /// new instance carrying just the same Id; the nullable Year gives ToDataTable a value that
        /// is null in two of three rows.
        /// </summary>
        private class Car : Model
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public decimal Price { get; set; }
            public int? Year { get; set; }

            public override bool Equals(object obj)
            {
                var other = obj as Car;
                return other != null && other.Id == Id;
            }

            public override int GetHashCode()
            {
                return Id;
            }
        }

        [Fact]
        public void FiltersBecomeExpressionsOverTheProperties()
        {
            var cars = new List<Car> { new Car { Id = 1, Name = "Volvo", Price = 9000 }, new Car { Id = 2, Name = "Saab", Price = 7000 }, new Car { Id = 3, Name = "Volga", Price = 3000, Year = 1975 } };
            var filters = new List<Filter>
            {
                new Filter { PropertyName = "Name", Operator = FilterOperator.StartsWith, Value = "Vo" },
                new Filter { PropertyName = "Price", Operator = FilterOperator.GreaterThan, Value = 5000m },
                new Filter { PropertyName = "Id", Operator = FilterOperator.LessThanOrEqual, Value = 2 }
            };
            // The three filters are combined so all must hold: StartsWith "Vo" keeps ids 1 and 3,
            // Price > 5000 drops id 3 at 3000, and Id <= 2 keeps 1, giving [1].
            Assert.Equal(new[] { 1 }, cars.Where(DatabaseHelper.GetExpression<Car>(filters).Compile()).Select(c => c.Id));
            Assert.Equal(new[] { 2 }, cars.Where(DatabaseHelper.GetExpression<Car>(new Filter { PropertyName = "Name", Operator = FilterOperator.EndsWith, Value = "ab" }).Compile()).Select(c => c.Id));
            // An empty filter list or a null filter gives a null expression rather than one
            // matching everything.
            Assert.Null(DatabaseHelper.GetExpression<Car>(new List<Filter>()));
            Assert.Null(DatabaseHelper.GetExpression<Car>((Filter)null));

            // ToDataTable makes one row per car and one column per property typed like it, so
            // Price is decimal and the third row keeps Year 1975.
            var table = cars.ToDataTable();
            Assert.Equal(3, table.Rows.Count);
            Assert.Equal(typeof(decimal), table.Columns["Price"].DataType);
            Assert.Equal(1975, table.Rows[2]["Year"]);
        }

        [Fact]
        public void DynamicRowsReadTableColumnsAndNamesIgnoringCase()
        {
            var table = new DataTable();
            table.Columns.Add("name");
            table.Rows.Add("Volvo");
            // Member names on a dynamic row are matched to columns ignoring case, so row.name
            // reads and row.Name writes the "name" column of the underlying DataRow.
            dynamic row = table.AsDynamicEnumerable().Single();
            Assert.Equal("Volvo", row.name);
            row.Name = "Saab";
            Assert.Equal("Saab", table.Rows[0]["name"]);

            // A standalone DynamicRow stores members by name, also ignoring case, and its indexer
            // returns null for a name never set instead of throwing.
            dynamic bag = new DynamicRow();
            bag.Colour = "red";
            Assert.Equal("red", ((DynamicRow)bag)["colour"]);
            Assert.Null(((DynamicRow)bag)["missing"]);
            Assert.Throws<ArgumentNullException>(() => ((DataTable)null).AsDynamicEnumerable());
        }

        [Fact]
        public void ListRepositoryStoresUpdatesAndQueries()
        {
            // The repository keeps cars in memory.
            var repository = new ListRepository<Car>(null);
            repository.Insert(new Car { Id = 1, Name = "Volvo" });
            repository.Insert(new Car { Id = 2, Name = "Saab" });
            // Update replaces the stored car equal to this one, which is the Id 2 car.
            repository.Update(new Car { Id = 2, Name = "Saab 900" });
            Assert.Equal("Saab 900", repository.Get(c => c.Id == 2).Name);
            Assert.Equal(1, repository.Count(c => c.Name.StartsWith("Volvo")));
            // Delete reports true when it removed a car and false once none equal to it remains.
            Assert.True(repository.Delete(new Car { Id = 1 }));
            Assert.False(repository.Delete(new Car { Id = 1 }));
            // Arguments are predicate, ordering (none), page index 0 and page size 10, leaving
            // only id 2.
            Assert.Equal(new[] { 2 }, repository.Fetch(c => true, null, 0, 10).Select(c => c.Id));
            Assert.Single(repository.Cast<Car>());

            repository.Insert(new Car { Id = 3, Name = "Audi" });
            repository.Insert(new Car { Id = 4, Name = "Lada" });
            // Sorted ascending by Name the ids come out 3, 4, 2; page index 1 with size 1 skips
            // one car and yields 4.
            var byName = Orderable<Car>.CreateHandler("Name", SortDirection.Ascending);
            Assert.Equal(new[] { 3, 4, 2 }, repository.Fetch(c => true, byName).Select(c => c.Id));
            Assert.Equal(new[] { 4 }, repository.Fetch(c => true, byName, 1, 1).Select(c => c.Id));
        }

        /// <summary>
        /// Copies each Name/Value row of the strings table into Resources for the culture given to
        /// the base reader.
        /// </summary>
        private class StringTableReader : DatabaseResourceReader
        {
            private readonly Database _database;

            public StringTableReader(Database database, CultureInfo culture) : base(database, culture)
            {
                _database = database;
            }

            protected override void ReadResources()
            {
                // GetDataFromReader turns the open reader into a DataTable before the rows are
                // copied.
                foreach (DataRow row in _database.GetDataFromReader(_database.ExecuteReader("SELECT Name, Value FROM strings", CommandBehavior.Default)).Rows)
                {
                    Resources[row["Name"]] = row["Value"];
                }
            }
        }

        [Fact]
        public void ResourceManagerReadsStringsFromATable()
        {
            var db = new Database("System.Data.Odbc", ConnectionString);
            Execute(db, "CREATE OR REPLACE TABLE strings (Name VARCHAR(50), Value VARCHAR(200))");
            Execute(db, "INSERT INTO strings VALUES ('Greeting', 'Welcome to the dealer')");
            using (var manager = new DatabaseResourceManager(new StringTableReader(db, CultureInfo.InvariantCulture)))
            {
                Assert.Equal("Welcome to the dealer", manager.GetString("Greeting", CultureInfo.InvariantCulture));
                // A name absent from the table gives null rather than an exception.
                Assert.Null(manager.GetString("Missing", CultureInfo.InvariantCulture));
            }
            // Disposing the manager has left the shared Database's connection closed.
            Assert.Equal(ConnectionState.Closed, db.DbConnection.State);

            using (var manager = new DatabaseResourceManager(new StringTableReader(db, new CultureInfo("de"))))
            {
                // A reader built for "de" answers a request for "de-AT" through its parent
                // culture, while "fr" gets null, with no fallback to the "de" strings.
                Assert.Equal("Welcome to the dealer", manager.GetString("Greeting", new CultureInfo("de-AT")));
                Assert.Null(manager.GetString("Greeting", new CultureInfo("fr")));
            }
        }
    }
}
