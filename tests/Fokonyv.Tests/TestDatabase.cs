using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Shared;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fokonyv.Tests
{
    /// <summary>
    /// A két adatbázis motor a tesztekhez: SQLite fájl (a fájl típus) és MariaDB (a szerver típus,
    /// a FOKONYV_TEST_MYSQL kapcsolati szövegből). Mindkettőre a src/Database séma és alapadatok töltődnek.
    /// </summary>
    public static class TestDatabase
    {
        public const string Sqlite = "sqlite";
        public const string MariaDb = "mariadb";

        public static IEnumerable<object[]> Engines()
        {
            yield return new object[] { Sqlite };
            yield return new object[] { MariaDb };
        }

        static readonly Dictionary<string, MyConnect> connections = new Dictionary<string, MyConnect>();

        /// <summary>Az adott motor kapcsolata, a sémával és az alapadatokkal (futásonként egyszer töltve)</summary>
        public static MyConnect Open(string engine)
        {
            MyConnect connection;
            if (!connections.TryGetValue(engine, out connection))
            {
                connection = engine == Sqlite ? OpenSqlite() : OpenMariaDb();
                foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Database", "schema.sql")))
                    if (line.StartsWith("CREATE VIEW "))
                        connection.Execute("DROP VIEW IF EXISTS " + line.Split(' ')[2], new List<QueryParameter>(), null);
                foreach (string table in Columns().Keys)
                    connection.Execute("DROP TABLE IF EXISTS " + table, new List<QueryParameter>(), null);
                foreach (string file in new[] { "schema.sql", "seed.sql" })
                    foreach (string statement in Statements(Path.Combine(AppContext.BaseDirectory, "Database", file)))
                        Assert.True(connection.Execute(statement, new List<QueryParameter>(), null) >= 0, file + ": " + connection.LastError + "\n" + statement);
                connections[engine] = connection;
            }
            Formatter.SetGlobal(StringTable.Get(-371555370), connection);
            Formatter.SetGlobal(StringTable.Get(-371555386), "hu");
            return connection;
        }

        /// <summary>A program QueryService-e az adott motoron</summary>
        public static QueryService Service(string engine)
        {
            Open(engine);
            return new QueryService();
        }

        static MyConnect OpenSqlite()
        {
            string file = Path.Combine(Path.GetTempPath(), "fokonyv_test_" + Environment.ProcessId + ".db");
            File.Delete(file);
            MyConnect connection = new MyConnect(StringTable.Get(-371480318), string.Empty, file, string.Empty, string.Empty, "Mode=ReadWriteCreate");
            Assert.True(connection.Connect(string.Empty, string.Empty), connection.LastError);
            return connection;
        }

        static MyConnect OpenMariaDb()
        {
            string text = Environment.GetEnvironmentVariable("FOKONYV_TEST_MYSQL");
            Assert.False(string.IsNullOrEmpty(text), "FOKONYV_TEST_MYSQL is not set (see README)");
            DbConnectionStringBuilder settings = new DbConnectionStringBuilder { ConnectionString = text };
            string server = (string)settings["Server"] + (settings.ContainsKey("Port") ? ":" + settings["Port"] : string.Empty);
            MyConnect connection = new MyConnect(StringTable.Get(-371565134), server, (string)settings["Database"], (string)settings["User ID"], (string)settings["Password"], string.Empty);
            Assert.True(connection.Connect((string)settings["User ID"], (string)settings["Password"]), connection.LastError);
            return connection;
        }

        /// <summary>Egy sor beszúrása a program adatrétegével (mező, érték, mező, érték, ...)</summary>
        public static void Insert(MyConnect connection, string table, params object[] fieldsAndValues)
        {
            MyQuery query = connection.AddQuery("SELECT * FROM " + table + " WHERE 1 = 0", new List<QueryParameter>(), true);
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
                query.FieldPut((string)fieldsAndValues[i], Convert.ToString(fieldsAndValues[i + 1]));
            Assert.True(query.Insert(table, null) == 1, connection.LastError);
        }

        /// <summary>A séma táblái, oszlopaik típusával (tábla -> oszlop -> típus)</summary>
        public static Dictionary<string, Dictionary<string, string>> Columns()
        {
            var tables = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> columns = null;
            foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Database", "schema.sql")))
            {
                string[] words = line.Trim().TrimEnd(',').Split(' ');
                if (line.StartsWith("CREATE TABLE "))
                    tables[words[2]] = columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                else if (line.StartsWith("    ") && words.Length == 2)
                    columns[words[0]] = words[1];
            }
            return tables;
        }

        /// <summary>Egy SQL fájl utasításai (a sor végi pontosvessző zár egy utasítást; -- megjegyzés)</summary>
        public static IEnumerable<string> Statements(string file)
        {
            var statement = new System.Text.StringBuilder();
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.TrimStart().StartsWith("--"))
                    continue;
                statement.AppendLine(line);
                if (line.TrimEnd().EndsWith(";"))
                {
                    yield return statement.ToString().Trim().TrimEnd(';');
                    statement.Clear();
                }
            }
            if (statement.ToString().Trim().Length > 0)
                yield return statement.ToString().Trim();
        }
    }
}
