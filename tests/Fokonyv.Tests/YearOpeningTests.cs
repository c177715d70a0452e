using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// Az évnyitás (SetupWindow) és az adatátvétel (DatabaseCopyWindow, TableCopyWindow) adatrétege mindkét motoron:
    /// új adatbázis a séma tábladefinícióiból, táblamásolás oszlopsorszám szerint.
    /// </summary>
    public class YearOpeningTests
    {
        static List<QueryParameter> Parameter(string p_Name, string p_Value)
        {
            return new List<QueryParameter> { new QueryParameter { Name = p_Name, Value = p_Value } };
        }

        /// <summary>
        /// Új adatbázis úgy, ahogy a SetupWindow létrehozza: a mostani kapcsolat CreateDatabase-e (fájl típusnál a fájl,
        /// szerver típusnál CREATE DATABASE), kapcsolódás hozzá, majd a séma minden táblája és nézete CreateTable-lel,
        /// egyenként a saját tranzakciójában.
        /// </summary>
        static MyConnect CreateYearDatabase(string p_Engine, string p_Name, out string p_Database)
        {
            MyConnect current = TestDatabase.Open(p_Engine);
            MyConnect created;
            if (p_Engine == TestDatabase.Sqlite)
            {
                p_Database = Path.Combine(Path.GetTempPath(), "fokonyv_" + p_Name + "_" + Environment.ProcessId + ".db");
                File.Delete(p_Database);
                Assert.True(current.CreateDatabase(p_Database), current.LastError);
                Assert.False(current.CreateDatabase(p_Database));
                created = new MyConnect(StringTable.Get(-371480318), string.Empty, p_Database, string.Empty, string.Empty, string.Empty);
            }
            else
            {
                p_Database = "fokonyv_" + p_Name + "_" + Environment.ProcessId;
                current.Execute("DROP DATABASE IF EXISTS " + p_Database, new List<QueryParameter>(), null);
                Assert.True(current.CreateDatabase(p_Database), current.LastError);
                created = new MyConnect(StringTable.Get(-371565134), current.GetServerAddress(), p_Database, current.GetLoginName(), current.GetPassword(), string.Empty);
            }
            Assert.True(created.Connect(current.GetLoginName(), current.GetPassword(), string.Empty, string.Empty), created.LastError);
            created.Reconnect = false;

            ItemCollection definitions = new ItemCollection();
            foreach (TableDefinition definition in definitions.vm())
            {
                QueryOptions transaction = created.BeginTransaction();
                Assert.True(created.CreateTable(definition, transaction), definition.Table + ": " + created.LastError);
                Assert.True(created.Commit(transaction), created.LastError);
            }
            return created;
        }

        static void DropYearDatabase(string p_Engine, MyConnect p_Created, string p_Database)
        {
            p_Created.Disconnect();
            p_Created.FreeResource();
            if (p_Engine == TestDatabase.Sqlite)
                File.Delete(p_Database);
            else
                TestDatabase.Open(p_Engine).Execute("DROP DATABASE IF EXISTS " + p_Database, new List<QueryParameter>(), null);
        }

        [Fact]
        public void TableDefinitionsListEveryTableOfTheSchema()
        {
            ItemCollection definitions = new ItemCollection();
            Dictionary<string, Dictionary<string, string>> schema = TestDatabase.Columns();
            foreach (KeyValuePair<string, Dictionary<string, string>> table in schema)
            {
                TableDefinition definition = definitions.vm(table.Key.ToLowerInvariant());
                Assert.NotNull(definition);
                Assert.Equal(table.Key, definition.Table);
                Assert.Equal(table.Value.Keys, definition.Columns.Select(c => c.Key));
                Assert.Equal(table.Value.Values, definition.Columns.Select(c => c.Value));
                Assert.All(definition.PrimaryKey, key => Assert.Contains(key, table.Value.Keys));
            }
            Assert.Null(definitions.vm("NINCS_ILYEN_TABLA"));
            // a nézetek a táblák után jönnek
            Assert.Equal(schema.Count, definitions.vm().TakeWhile(d => d.Query == null).Count());
            Assert.All(definitions.vm().Skip(schema.Count), d => Assert.StartsWith("SELECT", d.Query, StringComparison.OrdinalIgnoreCase));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void NewDatabaseHoldsEveryTableOfTheSchema(string engine)
        {
            string database;
            MyConnect created = CreateYearDatabase(engine, "ujev", out database);
            try
            {
                foreach (KeyValuePair<string, Dictionary<string, string>> table in TestDatabase.Columns())
                {
                    MyQuery query = created.AddQuery("SELECT * FROM " + table.Key + " WHERE 1 = 0", new List<QueryParameter>(), true);
                    Assert.True(created.Status, table.Key + ": " + created.LastError);
                    Assert.Equal(table.Value.Keys.ToList(), Enumerable.Range(0, query.FieldCount).Select(query.FieldName).ToList());
                    query.FreeQuery();
                }
                foreach (TableDefinition view in new ItemCollection().vm().Where(d => d.Query != null))
                {
                    created.AddQuery("SELECT * FROM " + view.Table + " WHERE 1 = 0", new List<QueryParameter>(), true).FreeQuery();
                    Assert.True(created.Status, view.Table + ": " + created.LastError);
                }

                // a séma ellenőrzése újra: a meglévő táblák maradnak (IF NOT EXISTS), a soraik is
                TestDatabase.Insert(created, "DEVIZANEMEK", "DEVIZANEMEK_01", "EUR", "DEVIZANEMEK_02", "Euró");
                foreach (TableDefinition definition in new ItemCollection().vm())
                    Assert.True(created.CreateTable(definition, null), definition.Table + ": " + created.LastError);
                MyQuery kept = created.AddQuery("SELECT * FROM DEVIZANEMEK", new List<QueryParameter>(), true);
                Assert.True(kept.Status);
                Assert.Equal("Euró", kept.FieldGet("DEVIZANEMEK_02"));
                kept.FreeQuery();
            }
            finally
            {
                DropYearDatabase(engine, created, database);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void GetTypeNamesTheColumnTypes(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            MyQuery query = connection.AddQuery("SELECT T016_04, T016_06, T016_07, T016_08 FROM T016 WHERE 1 = 0", new List<QueryParameter>(), true);
            Assert.True(connection.Status, connection.LastError);
            Assert.Equal("VARCHAR", query.GetType(0));
            Assert.Equal("DATE", query.GetType(1));
            Assert.Equal("DECIMAL", query.GetType(2));
            Assert.Equal(engine == TestDatabase.Sqlite ? "INTEGER" : "INT", query.GetType(3));
            Assert.Equal(2, query.FieldPos("t016_07"));
            Assert.Equal(-1, query.FieldPos("T016_99"));
            query.FreeQuery();
        }

        /// <summary>Egy tábla kiválasztott sorai úgy, ahogy a DatabaseCopyWindow másol: a cél ugyanazzal a lekérdezéssel
        /// nyílik (sor nélkül, csak az oszlopai kellenek), minden forrássor minden mezője sorszám szerint kerül át</summary>
        static void CopyRows(MyConnect p_Source, MyConnect p_Target, string p_Table, string p_KeyColumn, string p_Key)
        {
            string select = "SELECT * FROM " + p_Table + " WHERE " + p_KeyColumn + " = @" + p_KeyColumn;
            QueryOptions transaction = p_Target.BeginTransaction();
            MyQuery insertQuery = p_Target.AddQuery(select, Parameter(p_KeyColumn, "#"), true, transaction);
            MyQuery readQuery = p_Source.AddQuery(select, Parameter(p_KeyColumn, p_Key), true);
            Assert.True(readQuery.Status);
            bool success = true;
            while (readQuery.Status && success)
            {
                for (int index = 0; index < readQuery.FieldCount; index++)
                    insertQuery.FieldPut(index, readQuery.FieldGet(index));
                success = insertQuery.Insert(p_Table, transaction) >= 0;
                Assert.True(success, p_Target.LastError);
                readQuery.Skip();
            }
            Assert.True(p_Target.Commit(transaction), p_Target.LastError);
            p_Target.FreeQuery(insertQuery);
            p_Source.FreeQuery(readQuery);
        }

        /// <summary>
        /// A tábla sorai összehasonlítható szövegként (szám: invariáns szám, dátum: éééé-hh-nn, szám és dátum NULL-ja:
        /// &lt;NULL&gt;). Szöveges oszlopban a NULL és az üres szöveg egyaránt üres: a program (FieldGet) sem különbözteti meg,
        /// és a másolás szövegként viszi át a mezőket.
        /// </summary>
        static List<string> Rows(MyConnect p_Connection, string p_Table, string p_Order)
        {
            Dictionary<string, string> types = TestDatabase.Columns()[p_Table];
            var rows = new List<string>();
            MyQuery query = p_Connection.AddQuery("SELECT * FROM " + p_Table + " ORDER BY " + p_Order, new List<QueryParameter>(), true);
            Assert.True(p_Connection.Status, p_Connection.LastError);
            for (; query.Status; query.Skip())
            {
                var fields = new List<string>();
                foreach (KeyValuePair<string, string> column in types)
                {
                    if (column.Value.StartsWith("VARCHAR"))
                    {
                        fields.Add(query.FieldGet(column.Key));
                        continue;
                    }
                    MyQuery isNull = p_Connection.AddQuery("SELECT COUNT(*) AS DARAB FROM " + p_Table + " WHERE " + p_Order + " = @" + p_Order + " AND " + column.Key + " IS NULL", Parameter(p_Order, query.FieldGet(p_Order)), true);
                    bool nullValue = isNull.FieldGetDouble("DARAB") > 0;
                    isNull.FreeQuery();
                    if (nullValue)
                        fields.Add("<NULL>");
                    else if (column.Value == "DATE")
                        fields.Add(query.FieldGet(column.Key));
                    else
                        fields.Add(query.FieldGetDouble(column.Key).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
                }
                rows.Add(string.Join("|", fields));
            }
            query.FreeQuery();
            return rows;
        }

        [Fact]
        public void TableCopiedFromSqliteToMariaDbAndBackKeepsItsRows()
        {
            string sqliteFile, mariaDatabase, backFile;
            MyConnect sqlite = CreateYearDatabase(TestDatabase.Sqlite, "masolas", out sqliteFile);
            MyConnect mariaDb = CreateYearDatabase(TestDatabase.MariaDb, "masolas", out mariaDatabase);
            MyConnect back = CreateYearDatabase(TestDatabase.Sqlite, "vissza", out backFile);
            try
            {
                TestDatabase.Insert(sqlite, "T016", "T016_01", "001", "T016_02", "S000001", "T016_03", "0000001", "T016_04", "Árvíztűrő 'tükör' ő ű",
                    "T016_05", "AB", "T016_06", "2024-03-15", "T016_07", "12345.67", "T016_08", "42", "T016_09", "HUF", "T016_10", "392.123456",
                    "T016_11", "-0.01", "T016_12", "SZ1", "T016_13", "x", "T016_14", "7");
                // csak a kulcs: a többi mező NULL (szám, dátum és szöveg is); a szám és a dátum NULL marad
                TestDatabase.Insert(sqlite, "T016", "T016_01", "001", "T016_02", "S000002", "T016_03", "0000002", "T016_12", "SZ1");
                TestDatabase.Insert(sqlite, "T016", "T016_01", "001", "T016_02", "S000003", "T016_03", "0000003", "T016_12", "SZ2",
                    "T016_06", "2024-12-31", "T016_07", "0", "T016_08", "0", "T016_10", "1");
                // más cég sora: nem kerül át
                TestDatabase.Insert(sqlite, "T016", "T016_01", "002", "T016_02", "S000004", "T016_03", "0000004", "T016_12", "SZ1");

                List<string> original = Rows(sqlite, "T016", "T016_02").Take(3).ToList();
                Assert.Equal(3, original.Count);
                Assert.Contains("<NULL>", original[1]);

                CopyRows(sqlite, mariaDb, "T016", "T016_01", "001");
                Assert.Equal(original, Rows(mariaDb, "T016", "T016_02"));

                CopyRows(mariaDb, back, "T016", "T016_01", "001");
                Assert.Equal(original, Rows(back, "T016", "T016_02"));
            }
            finally
            {
                DropYearDatabase(TestDatabase.Sqlite, sqlite, sqliteFile);
                DropYearDatabase(TestDatabase.MariaDb, mariaDb, mariaDatabase);
                DropYearDatabase(TestDatabase.Sqlite, back, backFile);
            }
        }
    }
}
