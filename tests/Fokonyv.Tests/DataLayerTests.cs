using System.Collections.Generic;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// Az adatréteg (MyConnect, MyQuery) mindkét motoron: nevesített paraméterek, beszúrás, módosítás,
    /// törlés, tranzakciók, hibás utasítás.
    /// </summary>
    public class DataLayerTests
    {
        // A program beállítás táblája és oszlopai (kulcs, típus, érték)
        static readonly string Table = StringTable.Get(-371563448), Key = StringTable.Get(-371563225), Value = StringTable.Get(-371563242);

        static List<QueryParameter> Parameter(string name, object value)
        {
            return new List<QueryParameter> { new QueryParameter { Name = name, Value = value } };
        }

        static string Read(MyConnect connection, string key)
        {
            MyQuery query = connection.AddQuery("SELECT * FROM " + Table + " WHERE " + Key + " = @" + Key, Parameter(Key, key), true);
            string result = query.Status ? query.FieldGet(Value) : null;
            query.FreeQuery();
            return result;
        }

        static int Insert(MyConnect connection, string key, string value, QueryOptions transaction)
        {
            MyQuery query = connection.AddQuery("SELECT * FROM " + Table + " WHERE 1 = 0", new List<QueryParameter>(), true, transaction);
            query.ClearFieldsInfo();
            query.FieldPut(Key, key);
            query.FieldPut(Value, value);
            return query.Insert(Table, transaction);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void InsertUpdateDeleteThroughPutFields(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Assert.Equal(1, Insert(connection, "DL_" + engine, "első", null));
            Assert.Equal("első", Read(connection, "DL_" + engine));

            MyQuery query = connection.AddQuery("SELECT * FROM " + Table + " WHERE 1 = 0", new List<QueryParameter>(), true);
            query.FieldPut(Value, "második");
            Assert.Equal(1, query.Update(Table, Key + " = @" + Key, Parameter(Key, "DL_" + engine), null));
            Assert.Equal("második", Read(connection, "DL_" + engine));

            Assert.Equal(1, query.Delete(Table, Key + " = @" + Key, Parameter(Key, "DL_" + engine), null));
            Assert.Null(Read(connection, "DL_" + engine));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void RepeatedParameterNamesBindInOrder(string engine)
        {
            // Az átszámozás mintája: ugyanaz a név kétszer, két értékkel (új sorszám, régi sorszám)
            MyConnect connection = TestDatabase.Open(engine);
            Insert(connection, "RP_" + engine, "régi", null);
            var parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = Value, Value = "új" },
                new QueryParameter { Name = Key, Value = "RP_" + engine },
                new QueryParameter { Name = Value, Value = "régi" },
            };
            Assert.Equal(1, connection.Execute("UPDATE " + Table + " SET " + Value + " = @" + Value + " WHERE " + Key + " = @" + Key + " AND " + Value + " = @" + Value, parameters, null));
            Assert.Equal("új", Read(connection, "RP_" + engine));

            // Egyetlen paraméter többször is felhasználható, a ? a lista következő elemét kapja
            MyQuery query = connection.AddQuery("SELECT * FROM " + Table + " WHERE " + Key + " = @" + Key + " OR " + Key + " = @" + Key, Parameter(Key, "RP_" + engine), true);
            Assert.True(query.Status);
            query = connection.AddQuery("SELECT * FROM " + Table + " WHERE " + Key + " = ?", Parameter(Key, "RP_" + engine), true);
            Assert.Equal("új", query.FieldGet(Value));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void RollbackDiscardsAndCommitKeeps(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            QueryOptions transaction = connection.BeginTransaction();
            Insert(connection, "TR_" + engine, "x", transaction);
            Assert.True(connection.Rollback(transaction));
            Assert.Null(Read(connection, "TR_" + engine));

            DbTransaction second = connection.BeginTransaction();
            Insert(connection, "TR_" + engine, "y", second);
            Assert.True(connection.Commit(second));
            Assert.Equal("y", Read(connection, "TR_" + engine));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void FailingStatementSetsStatusAndLastError(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Assert.Equal(-1, connection.Execute("UPDATE NINCS_ILYEN_TABLA SET A = 1", new List<QueryParameter>(), null));
            Assert.False(connection.Status);
            Assert.NotEqual(string.Empty, connection.LastError);

            MyQuery query = connection.AddQuery("SELECT * FROM NINCS_ILYEN_TABLA", new List<QueryParameter>(), true);
            Assert.False(query.Status);
            Assert.False(connection.Status);

            // A kulcs megsértése: a második beszúrás -1
            Assert.Equal(1, Insert(connection, "PK_" + engine, "a", null));
            Assert.Equal(-1, Insert(connection, "PK_" + engine, "b", null));
            Assert.False(connection.Status);

            Read(connection, "PK_" + engine);
            Assert.True(connection.Status);
            Assert.Equal(string.Empty, connection.LastError);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void StatusAfterAWriteTellsWhetherItSucceeded(string engine)
        {
            // Az új felhasználó mentése a beszúrás után a Status szerint írja a menüjogait
            MyConnect connection = TestDatabase.Open(engine);
            MyQuery query = connection.AddQuery("SELECT * FROM " + Table + " WHERE 1 = 0", new List<QueryParameter>(), true);
            query.FieldPut(Key, "ST_" + engine);
            query.FieldPut(Value, "a");
            Assert.Equal(1, query.Insert(Table, null));
            Assert.True(query.Status);
            Assert.Equal(-1, query.Insert(Table, null));
            Assert.False(query.Status);
            Assert.Equal(1, query.Update(Table, Key + " = @" + Key, Parameter(Key, "ST_" + engine), null));
            Assert.True(query.Status);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void EmptyDateAndEmptyOptionalFieldAreWrittenAsNull(string engine)
        {
            // Üres dátumként a program DateTime.MinValue-t ír: a másolt tárgyi eszköznek így nincs kivezetési dátuma
            MyConnect connection = TestDatabase.Open(engine);
            MyQuery query = connection.AddQuery("SELECT * FROM FOLYOSZAMLAK WHERE 1 = 0", new List<QueryParameter>(), true);
            query.FieldPut(StringTable.Get(-371542214), "N" + engine.Substring(0, 1));
            query.FieldPut(StringTable.Get(-371541306), "1");
            query.FieldPut(StringTable.Get(-371543296), System.DateTime.MinValue);
            // Ahogy a tárgyi eszköz mentése a nem kötelező mezőket: az üres NULL lesz, a kitöltött megmarad
            query.FieldPut(StringTable.Get(-371543400), "P1");
            query.FieldPut(StringTable.Get(-371481689), string.Empty);
            query.SetNull(StringTable.Get(-371543400));
            query.SetNull(StringTable.Get(-371481689));
            // Ahogy az adatátvétel (DatabaseCopyWindow) sorszám szerint másol: a forrás NULL számának üres szövege NULL lesz
            query.FieldPut(query.FieldPos("FOLYOSZAMLAK_19"), string.Empty);
            Assert.True(query.Insert(StringTable.Get(-371564787), null) == 1, connection.LastError);

            query = connection.AddQuery("SELECT * FROM FOLYOSZAMLAK WHERE FOLYOSZAMLAK_01 = @FOLYOSZAMLAK_01 AND FOLYOSZAMLAK_17 IS NULL AND FOLYOSZAMLAK_10 = 'P1' AND FOLYOSZAMLAK_11 IS NULL AND FOLYOSZAMLAK_19 IS NULL", Parameter(StringTable.Get(-371542214), "N" + engine.Substring(0, 1)), true);
            Assert.True(query.Status, connection.LastError);
            query.FreeQuery();
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void TypedReadsAndWrites(string engine)
        {
            // Dátum, szám és egész oszlopok írása és olvasása (könyvelési tétel)
            MyConnect connection = TestDatabase.Open(engine);
            MyQuery query = connection.AddQuery("SELECT * FROM T136 WHERE 1 = 0", new List<QueryParameter>(), true);
            query.FieldPut(StringTable.Get(-371525725), "TY" + engine.Substring(0, 1));
            query.FieldPut(StringTable.Get(-371525681), "V");
            query.FieldPut(StringTable.Get(-371525711), "1");
            query.FieldPut(StringTable.Get(-371564541), "000001");
            query.FieldPut(StringTable.Get(-371563531), 2.0, 0, false);
            query.FieldPutDate(StringTable.Get(-371555533), new System.DateTime(2024, 3, 15, 10, 20, 0));
            query.FieldPut(StringTable.Get(-371586913), string.Empty, true);
            Assert.Equal(1, query.Insert(StringTable.Get(-371564631), null));

            query = connection.AddQuery("SELECT * FROM T136 WHERE T136_22 = @T136_22", Parameter(StringTable.Get(-371525725), "TY" + engine.Substring(0, 1)), true);
            Assert.Equal(new System.DateTime(2024, 3, 15), query.FieldGetDate(StringTable.Get(-371555533)));
            Assert.Equal("2024-03-15", query.FieldGet(StringTable.Get(-371555533)));
            Assert.Equal(2d, query.FieldGetDouble(StringTable.Get(-371563531)));
            Assert.Equal(string.Empty, query.FieldGet(StringTable.Get(-371586913)));
            query.Skip();
            Assert.False(query.Status);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void EventLogEntryKeepsItsOwnCommitAndFollowsTheCallersTransaction(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string log = StringTable.Get(-371571494), text = StringTable.Get(-371571464);
            connection.Log("Saját tranzakció");
            QueryOptions transaction = connection.BeginTransaction();
            connection.Log("Visszavont", transaction);
            connection.Rollback(transaction);
            MyQuery query = connection.AddQuery("SELECT * FROM " + log, new List<QueryParameter>(), true);
            var texts = new List<string>();
            for (; query.Status; query.Skip())
                texts.Add(query.FieldGet(text));
            Assert.Contains("Saját tranzakció", texts);
            Assert.DoesNotContain("Visszavont", texts);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void QueryRowsAreSavedAsAnHtmlTableOrFailOnAFolderThatCannotBeWritten(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Assert.Equal(1, Insert(connection, "HTML_A", "<első> & 1", null));
            Assert.Equal(1, Insert(connection, "HTML_B", "második", null));
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "fokonyv-" + System.Guid.NewGuid().ToString("N") + ".html");
            MyQuery query = connection.AddQuery("SELECT * FROM " + Table + " WHERE " + Key + " LIKE 'HTML_%' ORDER BY " + Key, new List<QueryParameter>(), true);
            Assert.True(query.SaveToHTML(file, "Lista", new[] { "Kulcs", "Érték" }, new[] { Key, Value }, 2, new[] { false, true }));
            Assert.False(query.SaveToHTML(System.IO.Path.Combine(file, "x.html"), "Lista", new[] { "Kulcs", "Érték" }, new[] { Key, Value }, 2, null));
            string html = System.IO.File.ReadAllText(file);
            System.IO.File.Delete(file);
            Assert.Contains("<th>Kulcs</th><th>Érték</th>", html);
            Assert.Contains("<tr><td>HTML_A</td><td align=\"right\">&lt;első&gt; &amp; 1</td></tr><tr><td>HTML_B</td>", html);
        }
    }
}
