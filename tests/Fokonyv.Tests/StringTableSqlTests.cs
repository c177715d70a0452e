using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A szövegtábla minden SQL szövege lefut a sémán mindkét motoron (visszagörgetett tranzakcióban).
    /// </summary>
    public class StringTableSqlTests
    {
        /// <summary>A string.Format sablonok kitöltése úgy, ahogy a hívóik kitöltik</summary>
        static readonly Dictionary<int, object[]> templateArguments = new Dictionary<int, object[]>
        {
            { -371572192, new object[] { StringTable.Get(-371588604) } },
            { -371560650, new object[] { StringTable.Get(-371472759), StringTable.Get(-371479968) } },
            { -371562485, new object[] { StringTable.Get(-371564631) } },
            { -371564644, new object[] { StringTable.Get(-371564631), StringTable.Get(-371525725), StringTable.Get(-371555462) } },
            { -371564721, new object[] { StringTable.Get(-371564631), StringTable.Get(-371525725) } },
            { -371561843, new object[] { StringTable.Get(-371555577), StringTable.Get(-371555574) } },
            { -371565559, new object[] { 3 } },
            { -371567139, new object[] { StringTable.Get(-371546891) } },
            { -371566722, new object[] { StringTable.Get(-371546891) } },
            { -371563545, new object[] { StringTable.Get(-371546847) } },
            { -371563634, new object[] { StringTable.Get(-371563742) } },
        };

        public static IEnumerable<object[]> Texts()
        {
            using (var reader = new StreamReader(typeof(StringTable).Assembly.GetManifestResourceStream("Fokonyv.StringTable.txt")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int key = int.Parse(line.Substring(0, line.IndexOf('\t')));
                    string text = StringTable.Get(key).Trim();
                    string verb = text.Split(' ')[0].ToUpperInvariant();
                    bool statement = (verb == "SELECT" || verb == "DELETE") && text.ToUpperInvariant().Contains(" FROM ")
                        || (verb == "UPDATE" || verb == "INSERT") && text.Contains("=") || verb == "INSERT" && text.Contains("VALUES");
                    if (statement)
                        yield return new object[] { key };
                }
            }
        }

        public static IEnumerable<object[]> Cases()
        {
            foreach (object[] text in Texts())
                foreach (object[] engine in TestDatabase.Engines())
                    yield return new object[] { engine[0], text[0] };
        }

        [Theory]
        [MemberData(nameof(Cases))]
        public void SqlTextRunsOnSchema(string engine, int key)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string sql = StringTable.Get(key);
            if (templateArguments.ContainsKey(key))
                sql = string.Format(sql, templateArguments[key]);
            Assert.DoesNotMatch(@"\{\d+\}", sql);

            Dictionary<string, string> types = TestDatabase.Columns().Values.SelectMany(c => c).GroupBy(c => c.Key, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First().Value, StringComparer.OrdinalIgnoreCase);
            var parameters = new List<QueryParameter>();
            foreach (Match match in Regex.Matches(sql, @"@([A-Za-z_][A-Za-z0-9_]*)|\?"))
            {
                string name = match.Groups[1].Success ? match.Groups[1].Value : "p" + parameters.Count;
                string type;
                types.TryGetValue(name, out type);
                parameters.Add(new QueryParameter { Name = name, Value = type == "DATE" ? "2024-01-31" : "1" });
            }

            QueryOptions transaction = connection.BeginTransaction();
            try
            {
                if (sql.TrimStart().StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                    connection.AddQuery(sql, parameters, true, transaction).FreeQuery();
                else
                    connection.Execute(sql, parameters, transaction);
                Assert.True(connection.Status, key + ": " + connection.LastError + "\n" + sql);
            }
            finally
            {
                connection.Rollback(transaction);
            }
        }
    }
}
