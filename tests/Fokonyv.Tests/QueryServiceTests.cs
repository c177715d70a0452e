using System.Collections.Generic;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A QueryService szabályai mindkét motoron: napló, sorszámok, egyediség, listák.
    /// </summary>
    public class QueryServiceTests
    {
        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void WriteLogEntryStoresMessageUserAndTime(string engine)
        {
            QueryService service = TestDatabase.Service(engine);
            MyConnect connection = TestDatabase.Open(engine);
            Formatter.SetGlobal(StringTable.Get(-371586104), "naplozo");
            service.WriteLogEntry("Belépés " + engine, null);

            string message = StringTable.Get(-371571464);
            MyQuery query = connection.AddQuery("SELECT * FROM " + StringTable.Get(-371571494) + " WHERE " + message + " = @" + message,
                new List<QueryParameter> { new QueryParameter { Name = message, Value = "Belépés " + engine } }, true);
            Assert.True(query.Status);
            Assert.Equal("naplozo", query.FieldGet(StringTable.Get(-371571447)));
            Assert.Equal(System.DateTime.Today, query.FieldGetDate(StringTable.Get(-371571420)));
            Assert.Equal(StringTable.Get(-371548330), query.FieldGet(StringTable.Get(-371571477)));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void NumberingRules(string engine)
        {
            QueryService service = TestDatabase.Service(engine);
            MyConnect connection = TestDatabase.Open(engine);

            // Bizonylatszám a típus számlálójából (a 90 fölötti kódoké 7 jegyű); ismeretlen típusnál 1, számláló nélkül
            QueryOptions transaction = connection.BeginTransaction();
            string first = service.NextNumberCode(StringTable.Get(-371546903), transaction);
            string second = service.NextNumberCode(StringTable.Get(-371546903), transaction);
            connection.Rollback(transaction);
            Assert.Equal("0000001", first);
            Assert.Equal("0000002", second);
            Assert.Equal("000001", service.NextNumberCode("01", null));

            // Partner számlaszáma: az előtag utáni első, majd a legnagyobb + 1
            string company = "B" + engine.Substring(0, 2).ToUpperInvariant();
            string account = service.BuildNextCode(company, StringTable.Get(-371546177), StringTable.Get(-371565503));
            Assert.Equal("45410000", account);
            TestDatabase.Insert(connection, StringTable.Get(-371561712), StringTable.Get(-371555396), company, StringTable.Get(-371548411), account);
            Assert.Equal("45410001", service.BuildNextCode(company, StringTable.Get(-371546177), StringTable.Get(-371565503)));
            Assert.Equal("31110000", service.BuildNextCode(company, StringTable.Get(-371546177), "VEVO"));

            // Tartozás sorszáma: a legnagyobb sorszám
            Assert.Equal(0, service.CountByKey(company));
            TestDatabase.Insert(connection, StringTable.Get(-371564895), StringTable.Get(-371588322), company, StringTable.Get(-371581450), "000007");
            Assert.Equal(7, service.CountByKey(company));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void VerifyFieldPairUniqueSeesUsedJournals(string engine)
        {
            QueryService service = TestDatabase.Service(engine);
            string company = "J" + engine.Substring(0, 2).ToUpperInvariant();
            Assert.True(service.VerifyFieldPairUnique(null, company, "N01"));
            TestDatabase.Insert(TestDatabase.Open(engine), StringTable.Get(-371564631), StringTable.Get(-371525725), company, StringTable.Get(-371525681), "V",
                StringTable.Get(-371525711), "1", StringTable.Get(-371564541), "000001", StringTable.Get(-371563531), "1", StringTable.Get(-371555462), "N01");
            Assert.False(service.VerifyFieldPairUnique(null, company, "N01"));
            Assert.True(service.VerifyFieldPairUnique(null, company, "N02"));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void LoadFilteredItemsFiltersOrdersAndAddsTheBlankItem(string engine)
        {
            QueryService service = TestDatabase.Service(engine);
            string code = StringTable.Get(-371572162), percent = StringTable.Get(-371588604);
            List<ListItem> items = service.LoadFilteredItems(StringTable.Get(-371479902), code, percent + " > @" + percent,
                new List<QueryParameter> { new QueryParameter { Name = percent, Value = 10 } }, new[] { code, StringTable.Get(-371551662) }, true);
            Assert.Equal(new[] { string.Empty, "18", "27" }, items.ConvertAll(i => i.Item).ToArray());
            Assert.Equal(StringTable.Get(-371561521), items[0].Desc);
            Assert.Equal("Általános adókulcs (27%)", items[2].Desc);

            Assert.Equal("HUF", service.LoadItemsFromQuery().Find(i => i.Desc == "Magyar forint").Item);
        }
    }
}
