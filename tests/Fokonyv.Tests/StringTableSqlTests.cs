using System;
using System.Collections.Generic;
using System.Data.Common;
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
            { -371535374, new object[] { StringTable.Get(-371536796) } },
            { -371535555, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371534903, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371535297, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371528344, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371528562, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371527770, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371529221, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371529684, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371528925, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371529177, new object[] { StringTable.Get(-371543802), StringTable.Get(-371536805) } },
            { -371535785, new object[] { StringTable.Get(-371543988), StringTable.Get(-371536796) } },
            { -371535124, new object[] { StringTable.Get(-371543988), StringTable.Get(-371536796) } },
            { -371528015, new object[] { StringTable.Get(-371543988), StringTable.Get(-371536796) } },
            { -371529480, new object[] { StringTable.Get(-371543988), StringTable.Get(-371536796) } },
            { -371588875, new object[] { StringTable.Get(-371588286) } },
            { -371529784, new object[] { StringTable.Get(-371529981) } },
            { -371541735, new object[] { StringTable.Get(-371541554), StringTable.Get(-371549147), StringTable.Get(-371541554), StringTable.Get(-371540449), StringTable.Get(-371541606), StringTable.Get(-371549161), StringTable.Get(-371541606), StringTable.Get(-371541532), StringTable.Get(-371541674), StringTable.Get(-371549159), StringTable.Get(-371541674), StringTable.Get(-371541540), StringTable.Get(-371540449), StringTable.Get(-371541532), StringTable.Get(-371541540) } },
            { -371541029, new object[] { StringTable.Get(-371541554), StringTable.Get(-371541592), StringTable.Get(-371540449) } },
            { -371547650, new object[] { 1 } },
            { -371521884, new object[] { StringTable.Get(-371522697) } },
            { -371521959, new object[] { StringTable.Get(-371555223), StringTable.Get(-371523179) } },
            { -371527500, new object[] { StringTable.Get(-371585610), "HUF", StringTable.Get(-371527330), StringTable.Get(-371526981) } },
            { -371545614, new object[] { StringTable.Get(-371545375), string.Format(StringTable.Get(-371545415), "100000", "100000"), "100000", "100000", "100000", "100000" } },
            { -371545975, new object[] { StringTable.Get(-371545375), "100000" } },
            { -371577990, new object[] { StringTable.Get(-371546891), StringTable.Get(-371546891) } },
            { -371578509, new object[] { StringTable.Get(-371546891), StringTable.Get(-371546891) } },
            { -371579523, new object[] { StringTable.Get(-371546891), StringTable.Get(-371546891) } },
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
            { -371464432, new object[] { StringTable.Get(-371465764) } },
            { -371465837, new object[] { StringTable.Get(-371465764) } },
            { -371517605, new object[] { StringTable.Get(-371522697) } },
            { -371465283, new object[] { string.Empty } },
            { -371466193, new object[] { string.Empty } },
            { -371517742, new object[] { string.Empty } },
            { -371516561, new object[] { 1, 0, string.Format(StringTable.Get(-371516760), string.Empty, string.Empty) } },
            { -371516671, new object[] { 1, string.Format(StringTable.Get(-371516760), string.Empty, string.Empty) } },
            { -371558687, new object[] { StringTable.Get(-371546891), StringTable.Get(-371523840) } },
            { -371488522, new object[] { StringTable.Get(-371488405) } },
            { -371488306, new object[] { StringTable.Get(-371487079) } },
            { -371488350, new object[] { StringTable.Get(-371487079) } },
            { -371558268, new object[] { StringTable.Get(-371531540) } },
            { -371482237, new object[] { StringTable.Get(-371555223) } },
            { -371475069, new object[] { StringTable.Get(-371555223) } },
            { -371478283, new object[] { "2026" } },
        };

        /// <summary>Az SQL eleje és a feltétel, amelyet a hívói hozzáfűznek (a feltételt a Update / Delete is kapja)</summary>
        static readonly Dictionary<int, int> conditions = new Dictionary<int, int>
        {
            { -371458068, -371459070 }, { -371458252, -371458216 }, { -371458521, -371458485 }, { -371458772, -371458714 },
            { -371459719, -371459681 }, { -371459862, -371459842 }, { -371460456, -371460416 }, { -371460497, -371459160 },
            { -371461687, -371461667 }, { -371462595, -371462591 }, { -371463257, -371463221 }, { -371463677, -371463605 },
            { -371463830, -371463808 }, { -371464805, -371464783 }, { -371465086, -371465066 }, { -371467266, -371468268 },
            { -371468299, -371469269 }, { -371513729, -371513705 }, { -371522118, -371522098 }, { -371522229, -371522209 },
            { -371522358, -371522338 }, { -371680438, -371571923 },
            { -371462723, -371462719 }, { -371462389, -371462367 }, { -371464142, -371464070 }, { -371462027, -371461973 },
            { -371458604, -371465718 }, { -371462866, -371462862 },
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
            if (conditions.ContainsKey(key))
                sql += StringTable.Get(conditions[key]);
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
                // a partnerátvétel átmeneti táblája: a DatabaseCopyWindow hozza létre a kapcsolat idejére
                if (sql.Contains("PARTNEREK_ATMENETI"))
                    connection.Execute(StringTable.Get(engine == TestDatabase.Sqlite ? -371474841 : -371474436), new List<QueryParameter>(), transaction);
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

        /// <summary>A hívók lépései: paraméterlista, paraméter és neve, hozzáadás, SQL szöveg változóban, hívás</summary>
        static readonly Regex step = new Regex(
            @"(?<list>\w+)\s*=\s*new\s+(?:System\.Collections\.Generic\.)?List<QueryParameter>\s*\(\s*\)\s*;|(?<clear>\w+)\.Clear\(\s*\)"
            + @"|(?<param>\w+)\s*=\s*new\s+QueryParameter\b(?:\s*\(\s*\))?(?:\s*\{\s*Name\s*=\s*StringTable\.Get\((?<init>-?\d+)\))?"
            + @"|(?<named>\w+)(?:\[(?<index>\d+)\])?\.(?:asl|SetName)\(\s*(?:StringTable\.Get\((?<name>-?\d+)\)\s*\))?"
            + @"|(?<to>\w+)\.Add\(\s*(?<item>\w+)\s*\)\s*;|(?<sql>\w+)\s*=\s*StringTable\.Get\((?<text>-?\d+)\)\s*;"
            + @"|\.(?:AddQuery|Execute|Update|Delete)\((?<args>[^;]*)|(?<other>\w+)\s*=(?!=)");

        /// <summary>A helyben felsorolt paraméterek nevei (new QueryParameter { Name = ... }, segédfüggvény (név, érték), változó; más: null)</summary>
        static List<string> InlineNames(string items, Dictionary<string, string> names)
        {
            var result = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= items.Length; i++)
            {
                if (i < items.Length && items[i] != ',')
                    depth += "({".IndexOf(items[i]) >= 0 ? 1 : ")}".IndexOf(items[i]) >= 0 ? -1 : 0;
                else if (depth == 0)
                {
                    string item = items.Substring(start, i - start).Trim();
                    Match key = Regex.Match(item, @"^(?:new\s+QueryParameter\s*(?:\(\s*\))?\s*\{\s*Name\s*=\s*|\w+\(\s*)StringTable\.Get\((-?\d+)\)");
                    if (item.Length > 0)
                        result.Add(key.Success ? StringTable.Get(int.Parse(key.Groups[1].Value)) : names.GetValueOrDefault(item));
                    start = i + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Ahol a hívó a szövegtábla SQL szövegét egy paraméterlistával adja át, a program kötése (MyConnect.CreateCommand)
        /// minden @nevet a hívó egy paraméteréhez köt, és nem köt egy paramétert kétszer, miközben egy másikat kihagy.
        /// </summary>
        [Fact]
        public void CallersPassTheParameterNamesOfTheirSqlTexts()
        {
            MyConnect connection = TestDatabase.Open(TestDatabase.Sqlite);
            var failures = new List<string>();
            foreach (string file in CoreTests.BuildFiles())
            {
                var lists = new Dictionary<string, List<string>>();
                var names = new Dictionary<string, string>();
                var sqls = new Dictionary<string, int>();
                string source = File.ReadAllText(file);
                foreach (Match m in step.Matches(source))
                {
                    Func<string, string> text = group => m.Groups[group].Success ? StringTable.Get(int.Parse(m.Groups[group].Value)) : null;
                    if (m.Groups["list"].Success)
                        lists[m.Groups["list"].Value] = new List<string>();
                    else if (m.Groups["clear"].Success && lists.ContainsKey(m.Groups["clear"].Value))
                        lists[m.Groups["clear"].Value].Clear();
                    else if (m.Groups["param"].Success)
                        names[m.Groups["param"].Value] = text("init");
                    else if (m.Groups["index"].Success && lists.GetValueOrDefault(m.Groups["named"].Value)?.Count > int.Parse(m.Groups["index"].Value))
                        lists[m.Groups["named"].Value][int.Parse(m.Groups["index"].Value)] = text("name");
                    else if (m.Groups["named"].Success)
                        names[m.Groups["named"].Value] = text("name");
                    else if (m.Groups["to"].Success && lists.ContainsKey(m.Groups["to"].Value))
                        lists[m.Groups["to"].Value].Add(names.GetValueOrDefault(m.Groups["item"].Value));
                    else if (m.Groups["sql"].Success)
                        sqls[m.Groups["sql"].Value] = int.Parse(m.Groups["text"].Value);
                    else if (m.Groups["other"].Success)
                        sqls.Remove(m.Groups["other"].Value);
                    else if (m.Groups["args"].Success)
                    {
                        // Az SQL: az első argumentum, amelynek szövege paramétert köt; a lista: változó vagy helyben felsorolt paraméterek
                        string args = m.Groups["args"].Value;
                        string sql = Regex.Matches(args, @"StringTable\.Get\((-?\d+)\)|\w+")
                            .Select(t => t.Groups[1].Success ? int.Parse(t.Groups[1].Value) : sqls.GetValueOrDefault(t.Value))
                            .Where(key => key != 0).Select(key => StringTable.Get(key)).FirstOrDefault(t => Regex.IsMatch(t, @"@\w|\?"));
                        Match inline = Regex.Match(args, @"List<QueryParameter>\s*(?:\(\s*\))?\s*\{(?<items>(?:[^{}]|\{[^{}]*\})*)\}");
                        List<string> passed = inline.Success
                            ? InlineNames(inline.Groups["items"].Value, names)
                            : Regex.Matches(args, @"\w+").Select(t => t.Value).Where(lists.ContainsKey).Select(t => lists[t]).FirstOrDefault();
                        if (sql == null || sql.Contains("@{") || passed == null || passed.Count == 0 || passed.Contains(null))
                            continue;
                        var parameters = passed.Select((name, i) => new QueryParameter { Name = name, Value = "v" + i }).ToList();
                        using (DbCommand command = connection.CreateCommand(Regex.Replace(sql, @"\{\d+\}", string.Empty), parameters, null))
                        {
                            var used = command.Parameters.Cast<DbParameter>().Select(p => (string)p.Value).ToList();
                            if (Regex.IsMatch(command.CommandText, @"@(?!p\d)\w") || used.Count > used.Distinct().Count() && used.Distinct().Count() < parameters.Count)
                                failures.Add(Path.GetFileName(file) + ":" + (source.Take(m.Index).Count(c => c == '\n') + 1) + ": " + sql + " <- " + string.Join(", ", passed));
                        }
                    }
                }
            }
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
