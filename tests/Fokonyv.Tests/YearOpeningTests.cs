using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// Az évnyitás (SetupWindow) adatrétege mindkét motoron: új adatbázis a séma tábladefinícióiból.
    /// </summary>
    public class YearOpeningTests
    {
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
    }
}
