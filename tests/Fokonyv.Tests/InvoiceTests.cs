using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Reports;
using RateService;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A számlák könyvelése az InvoiceController-rel, ahogy az ablakok hívják: a számla tételei (T136) egy tranzakcióban,
    /// áfakódonként egy tétellel; a vegyes könyvelés (T001); a devizás számla árfolyama a helyettesítő
    /// árfolyam-szolgáltatástól (stubs/RateService); az átlagár; a félúton elakadt könyvelés; egy tétel módosítása és
    /// törlése; és a számla adatainak (NAV XML) sorai, ahogy a számla nyomtatása olvassa (InvoiceExporter).
    /// </summary>
    public class InvoiceTests
    {
        const string Supplier = "45400000", Cost = "52100000", Vat = "46600000", Stock = "26100000";

        static List<QueryParameter> Parameters(params string[] namesAndValues)
        {
            var parameters = new List<QueryParameter>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                parameters.Add(new QueryParameter { Name = namesAndValues[i], Value = namesAndValues[i + 1] });
            return parameters;
        }

        /// <summary>Az első sor egy mezője számként</summary>
        static double Number(MyConnect connection, string sql, params string[] namesAndValues)
        {
            MyQuery query = connection.AddQuery(sql, Parameters(namesAndValues), true);
            Assert.True(query.Status, connection.LastError + "\n" + sql);
            double value = query.FieldGetDouble(query.FieldName(0));
            query.FreeQuery();
            return value;
        }

        static double Counter(MyConnect connection, string key)
        {
            return Number(connection, "SELECT BIZONYLATTIPUSOK_02 FROM BIZONYLATTIPUSOK WHERE BIZONYLATTIPUSOK_01 = @BIZONYLATTIPUSOK_01", "BIZONYLATTIPUSOK_01", key);
        }

        static string Setting(MyConnect connection, string key, string value)
        {
            MyQuery query = connection.AddQuery("SELECT PARAMETEREK_03 FROM PARAMETEREK WHERE PARAMETEREK_01 = @PARAMETEREK_01", Parameters("PARAMETEREK_01", key), true);
            string old = query.FieldGet("PARAMETEREK_03");
            query.FreeQuery();
            Assert.True(connection.Execute("UPDATE PARAMETEREK SET PARAMETEREK_03 = @PARAMETEREK_03 WHERE PARAMETEREK_01 = @PARAMETEREK_01",
                Parameters("PARAMETEREK_03", value, "PARAMETEREK_01", key), null) == 1, connection.LastError);
            return old;
        }

        static void Company(MyConnect connection, string company)
        {
            connection.Execute("DELETE FROM T103 WHERE T103_01 = @T103_01", Parameters("T103_01", company), null);
            TestDatabase.Insert(connection, "T103", "T103_01", company, "T103_02", "Számla Teszt Kft.", "T103_03", "HUF");
        }

        /// <summary>Egy szállítói számla feje, ahogy a számlaablak kitölti</summary>
        static t171_rec Invoice(string company, string currency, double rate)
        {
            return new t171_rec
            {
                t171_01 = "S", t171_03 = "SZ-" + company, t171_04 = "P0001", t171_05 = "2026-03-02", t171_06 = "2026-03-01", t171_07 = "2026-03-16",
                t171_08 = currency, t171_10 = rate, t171_15 = string.Empty, t171_16 = string.Empty, t171_17 = company, t171_18 = "SZ-" + company,
                t171_21 = string.Empty, t171_22 = "N", t171_29 = string.Empty, t171_30 = string.Empty,
                t136_04 = new DateTime(2026, 3, 2), t136_06 = string.Empty, t136_13 = "SZN"
            };
        }

        /// <summary>A számla feje, ahogy a számla szerkesztője (RecordEditorWindow6) már felvette; a száma a cég kódjából</summary>
        static void Header(MyConnect connection, t171_rec record)
        {
            record.t171_02 = "0000" + record.t171_17;
            TestDatabase.Insert(connection, "T171", "T171_17", record.t171_17, "T171_01", record.t171_01, "T171_02", record.t171_02, "T171_03", record.t171_03, "T171_04", record.t171_04, "T171_08", record.t171_08);
        }

        /// <summary>Egy áfakód nettó, áfa és bruttó összege forintban és devizában, kerekítés nélkül (a mentés kerekít)</summary>
        static double[] Amounts(double netForeign, double rate, double vatRate)
        {
            double netHuf = netForeign * rate, vatHuf = netHuf * vatRate / 100d, vatForeign = netForeign * vatRate / 100d;
            return new[] { netHuf, vatHuf, netHuf + vatHuf, netForeign, vatForeign, netForeign + vatForeign };
        }

        /// <summary>
        /// Egy áfakód tételének sorai a szállítói számlán, ahogy a számlatétel ablak (EntryWindow) könyveli: ráfordítás (nettó,
        /// az áfakóddal és kulcsával), levonható áfa (az áfakód és az áfa alapja a 41-es, 42-es mezőben), szállító (bruttó); a
        /// megadott tételszámmal (a felvitel új számot kér, a módosítás és a törlés a tételét adja)
        /// </summary>
        static void BuildEntry(InvoiceController controller, QueryService queries, t171_rec record, string vatCode, double netForeign, int entry, QueryOptions transaction)
        {
            double vatRate = queries.GetAmountTotal(vatCode, transaction);
            double[] a = Amounts(netForeign, record.t171_10, vatRate);
            record.t136_records.Clear();
            controller.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.CreditInvoice, 1, "T", Cost, Supplier, a[0], 0d, a[3], 0d, record.t171_08, record.t171_10, record.t171_10, vatCode, vatRate, string.Empty, 0d, "N", entry, string.Empty, string.Empty, string.Empty, "db", record.t171_03, string.Empty, false, transaction, false);
            controller.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.CreditInvoice, 2, "T", Vat, Supplier, a[1], 0d, a[4], 0d, record.t171_08, record.t171_10, record.t171_10, string.Empty.PadLeft(5, ' '), 0d, vatCode, a[0], "N", entry, string.Empty, string.Empty, string.Empty, "db", record.t171_03, string.Empty, false, transaction, false);
            controller.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.CreditInvoice, 3, "K", Supplier, Cost + "," + Vat, 0d, a[2], 0d, a[5], record.t171_08, record.t171_10, record.t171_10, string.Empty, 0d, string.Empty, 0d, "N", entry, string.Empty, string.Empty, string.Empty, "db", record.t171_03, string.Empty, false, transaction, false);
        }

        /// <summary>A számla feje, és áfakódonként egy tétele egy tranzakcióban; hibánál visszagörgetve</summary>
        static bool PostInvoice(MyConnect connection, t171_rec record, Dictionary<string, double> netByVatCode)
        {
            var controller = new InvoiceController();
            var queries = new QueryService();
            Header(connection, record);
            QueryOptions transaction = connection.BeginTransaction();
            bool ok = true;
            foreach (KeyValuePair<string, double> net in netByVatCode)
            {
                BuildEntry(controller, queries, record, net.Key, net.Value, controller.NextSequenceNumber(record.t171_17, record.t171_01, record.t171_02, transaction), transaction);
                ok = ok && controller.SaveInvoiceRecord(record, EditMode.New, false, false, transaction);
            }
            if (ok)
                Assert.True(connection.Commit(transaction), connection.LastError);
            else
                connection.Rollback(transaction);
            return ok;
        }

        static MyQuery Lines(MyConnect connection, t171_rec record, string condition, params string[] namesAndValues)
        {
            var parameters = Parameters("T136_22", record.t171_17, "T136_01", record.t171_01, "T136_02", record.t171_02);
            parameters.AddRange(Parameters(namesAndValues));
            MyQuery query = connection.AddQuery("SELECT * FROM T136 WHERE T136_22 = @T136_22 AND T136_01 = @T136_01 AND T136_02 = @T136_02" + condition + " ORDER BY T136_03, T136_21", parameters, true);
            Assert.True(query.Status, connection.LastError);
            return query;
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void InvoiceWithSeveralVatCodesPostsAnEntryPerCodeWithItsRateAndRoundedVat(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "361");
            var nets = new Dictionary<string, double> { { "27", 10000d }, { "18", 4999.99d }, { "5", 1234.56d }, { "AAM", 800d } };
            t171_rec record = Invoice("361", "HUF", 1d);

            Assert.True(PostInvoice(connection, record, nets), connection.LastError);

            // Áfakódonként egy tétel (T136_03) három sorral
            MyQuery entries = connection.AddQuery("SELECT COUNT(*) AS N FROM T136 WHERE T136_22 = @T136_22 GROUP BY T136_03", Parameters("T136_22", "361"), true);
            int count = 0;
            for (; entries.Status; entries.Skip(), count++)
                Assert.Equal(3d, entries.FieldGetDouble("N"));
            Assert.Equal(nets.Count, count);

            // A ráfordítás sora a kód kulcsát viszi, ahogy a program az áfakódok közül kikereste; az áfa sora a kulcs szerinti
            // áfát, ahogy a mentés két tizedesre kerekítette (4999,99 × 18 % = 899,9982; 1234,56 × 5 % = 61,728)
            var expected = new Dictionary<string, double[]> { { "27", new[] { 27d, 2700d } }, { "18", new[] { 18d, 900d } }, { "5", new[] { 5d, 61.73d } }, { "AAM", new[] { 0d, 0d } } };
            foreach (KeyValuePair<string, double[]> code in expected)
            {
                Assert.Equal(code.Value[0], Lines(connection, record, " AND T136_08 = @T136_08 AND T136_11 = @T136_11", "T136_08", Cost, "T136_11", code.Key).FieldGetDouble("T136_12"), 2);
                Assert.Equal(code.Value[1], Lines(connection, record, " AND T136_08 = @T136_08 AND T136_41 = @T136_41", "T136_08", Vat, "T136_41", code.Key).FieldGetDouble("T136_10"), 2);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public async Task ForeignCurrencyInvoiceUsesTheRateOfTheRateService(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string rates = Path.Combine(Path.GetTempPath(), "fokonyv_rates_" + Environment.ProcessId + ".csv");
            File.WriteAllText(rates, "# devizanem;dátum;árfolyam\nEUR;2026-03-02;395,12\n");
            using (RateServer server = new RateServer(rates, RateServer.FreePort()).Start())
            {
                string saved = Setting(connection, "ARFOLYAM_SZOLGALTATAS", server.Address);
                try
                {
                    // A számla ablakai a beállításban megadott szolgáltatástól kérik az árfolyamot, tizedesponttal; érvénytelen
                    // dátumra nincs árfolyam
                    var controller = new InvoiceController();
                    Assert.Equal("395.12", await controller.GetExchangeRateAsync("EUR", new DateTime(2026, 3, 2)));
                    Assert.Equal(string.Empty, await controller.GetExchangeRateAsync("EUR", DateTime.MinValue));
                }
                finally
                {
                    Setting(connection, "ARFOLYAM_SZOLGALTATAS", saved);
                    File.Delete(rates);
                }
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void SettlementRowsSetThePaidAmountOfTheInvoice(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "367");
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // A program magyar környezetben fut (tizedesvessző): a kiegyenlített összeg ettől függetlenül számként kerül a fejbe
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("hu-HU");
            try
            {
                // A számlatétel ablak a rögzítéskor kiegyenlített számlához egy kiegyenlítési sort (T016) is ad a tétellel
                t171_rec record = Invoice("367", "HUF", 1d);
                record.t016_record = new List<t016_rec>
                {
                    new t016_rec
                    {
                        t016_01 = "S", t016_02 = string.Empty, t016_03 = string.Empty, t016_04 = "SZ-367", t016_05 = "S", t016_06 = new DateTime(2026, 3, 2),
                        t016_07 = 1270.51d, t016_08 = 0d, t016_09 = "HUF", t016_10 = 1d, t016_11 = 1270.51d, t016_12 = "367", t016_13 = "000001", t016_14 = Formatter.PrimarySide
                    }
                };
                Assert.True(PostInvoice(connection, record, new Dictionary<string, double> { { "27", 1000.40d } }), connection.LastError);
                Assert.Equal(record.t171_02, new QueryService().BuildSelectedFieldValue("T016", "T016_12", "367", "T016_02", null));
                // A fej kifizetett összege (T171_13, devizában T171_14) a kiegyenlítési sorokból
                MyQuery query = connection.AddQuery("SELECT * FROM T171 WHERE T171_17 = @T171_17", Parameters("T171_17", "367"), true);
                Assert.Equal(1270.51d, query.FieldGetDouble("T171_13"), 2);
                Assert.Equal(1270.51d, query.FieldGetDouble("T171_14"), 2);
                query.FreeQuery();
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void SettlementRowOfANewEntryIsFoundAgainOnModify(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            var controller = new InvoiceController();
            QueryOptions transaction = connection.BeginTransaction();
            t016_rec Row(double amount, string line) => new t016_rec
            {
                t016_01 = "S", t016_02 = "0000370", t016_03 = string.Empty, t016_04 = "SZ-370", t016_05 = "S", t016_06 = new DateTime(2026, 3, 2),
                t016_07 = amount, t016_08 = 0d, t016_09 = "HUF", t016_10 = 1d, t016_11 = amount, t016_12 = "370", t016_13 = line, t016_14 = Formatter.PrimarySide
            };
            // A tétel ablak (TransactionEntryWindow) felvitelkor a tétel új számát írja a kiegyenlítési sorba; a módosítás a
            // tétel T136_03-ával ("000001") törli a régi sort, mielőtt az újat beírja
            string line = new Formatter().PadNumber(controller.NextSequenceNumber("370", "S", "0000370", transaction), 6);
            Assert.True(controller.PersistTaxRows(new List<t016_rec> { Row(1000d, line) }, EditMode.New, transaction), connection.LastError);
            Assert.True(controller.PersistTaxRows(new List<t016_rec> { Row(1500d, "000001") }, EditMode.Modify, transaction), connection.LastError);
            MyQuery rows = connection.AddQuery("SELECT COUNT(*) AS N, SUM(T016_07) AS OSSZEG FROM T016 WHERE T016_12 = @T016_12", Parameters("T016_12", "370"), true, transaction);
            Assert.Equal(1d, rows.FieldGetDouble("N"));
            Assert.Equal(1500d, rows.FieldGetDouble("OSSZEG"), 2);
            rows.FreeQuery();
            Assert.True(connection.Rollback(transaction), connection.LastError);
        }

        /// <summary>Egy készletmozgás (a készletszámla és az ellenszámla tétele), ahogy a készletmozgás ablak könyveli és menti</summary>
        static void Movement(InvoiceController controller, t171_rec record, string account, string product, int day, int entry, bool receipt, double quantity, double price, QueryOptions transaction)
        {
            record.t136_04 = new DateTime(2026, 4, day);
            record.t136_records.Clear();
            double amount = Math.Round(quantity * price, 2);
            if (receipt)
            {
                controller.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.bkr, 1, "T", account, Supplier, amount, 0d, quantity, 0d, product, 1d, price, string.Empty, 0d, string.Empty, 0d, "N", entry, string.Empty, string.Empty, string.Empty, "db", "BEV-" + entry, string.Empty, false, transaction, false);
                controller.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.bkq, 3, "K", Supplier, account, 0d, amount, 0d, amount, "HUF", 1d, 1d, string.Empty, 0d, string.Empty, 0d, "N", entry, string.Empty, string.Empty, string.Empty, "db", "BEV-" + entry, string.Empty, false, transaction, false);
            }
            else
            {
                controller.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.bkq, 1, "T", "81400000", account, amount, 0d, amount, 0d, "HUF", 1d, 1d, string.Empty, 0d, string.Empty, 0d, "N", entry, string.Empty, string.Empty, string.Empty, "db", "KIA-" + entry, string.Empty, false, transaction, false);
                controller.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.bks, 3, "K", account, "81400000", 0d, amount, 0d, quantity, product, 1d, price, string.Empty, 0d, string.Empty, 0d, "N", entry, string.Empty, string.Empty, string.Empty, "db", "KIA-" + entry, string.Empty, false, transaction, false);
            }
            Assert.True(controller.SaveInvoiceRecord(record, EditMode.New, false, false, transaction));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void AverageCostFollowsReceiptsAndIssues(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "364");
            var controller = new InvoiceController();
            t171_rec record = Invoice("364", "HUF", 1d);
            record.t171_01 = "L";
            record.t171_02 = new QueryService().NextNumberCode("L", null);
            QueryOptions transaction = connection.BeginTransaction();
            // 10 db 100-ért, 10 db 130-ért (átlag 115), 5 db ki, 5 db 155-ért (átlag 125), 8 db ki: marad 12 db 125-ön
            Movement(controller, record, Stock, "A01", 1, 1, true, 10, 100, transaction);
            Movement(controller, record, Stock, "A01", 2, 2, true, 10, 130, transaction);
            Movement(controller, record, Stock, "A01", 3, 3, false, 5, 115, transaction);
            Movement(controller, record, Stock, "A01", 4, 4, true, 5, 155, transaction);
            Movement(controller, record, Stock, "A01", 5, 5, false, 8, 125, transaction);
            // Másik számla: 2 db 50-ért, 3 db ki (a készlet negatívba fordulna); harmadik: 4 db 80-ért, 4 db ki (elfogy)
            Movement(controller, record, "26200000", "B01", 1, 6, true, 2, 50, transaction);
            Movement(controller, record, "26200000", "B01", 2, 7, false, 3, 50, transaction);
            Movement(controller, record, "26300000", "C01", 1, 8, true, 4, 80, transaction);
            Movement(controller, record, "26300000", "C01", 2, 9, false, 4, 80, transaction);
            Assert.True(connection.Commit(transaction), connection.LastError);

            var messages = new List<MessageKind>();
            var rows = new ObservableCollection<ResultItem>();
            Assert.Equal("125.000000", controller.CalculateAverageCost(rows, "364", Stock, 0d, 0d, (title, text, kind) => messages.Add(kind)));
            Assert.Empty(messages);
            Assert.Equal(5, rows.Count);
            double[][] expected = { new[] { 1000d, 10d, 100d }, new[] { 2300d, 20d, 115d }, new[] { 1725d, 15d, 115d }, new[] { 2500d, 20d, 125d }, new[] { 1500d, 12d, 125d } };
            for (int i = 0; i < expected.Length; i++)
            {
                Assert.Equal(expected[i][0], rows[i].StockValue, 6);
                Assert.Equal(expected[i][1], rows[i].StockQuantity, 6);
                Assert.Equal(expected[i][2], rows[i].AveragePrice, 6);
            }
            Assert.Equal(expected.Length, rows.Count);

            // Nyitó készlettel (10 db 90-en): 3200 Ft / 30 db a két beszerzés után, 5 db ki, 5 db 155-ért be; az utolsó kiadás
            // nem változtat az átlagon
            Assert.Equal(Math.Round((3200d - 5 * 3200d / 30 + 775d) / 30, 6).ToString("F6", System.Globalization.CultureInfo.InvariantCulture),
                controller.CalculateAverageCost(null, "364", Stock, 10d, 90d, (title, text, kind) => messages.Add(kind)));
            Assert.Empty(messages);

            // Negatívba forduló készlet: hibaüzenet; elfogyó készlet: tájékoztatás, az utolsó átlagár marad
            controller.CalculateAverageCost(null, "364", "26200000", 0d, 0d, (title, text, kind) => messages.Add(kind));
            Assert.Equal(new[] { MessageKind.Error }, messages);
            messages.Clear();
            Assert.Equal("80.000000", controller.CalculateAverageCost(null, "364", "26300000", 0d, 0d, (title, text, kind) => messages.Add(kind)));
            Assert.Equal(new[] { MessageKind.Information }, messages);
            // Mozgás nélküli számla: a nyitó ár
            Assert.Equal("90.000000", controller.CalculateAverageCost(null, "364", "26900000", 5d, 90d, (title, text, kind) => messages.Add(kind)));
        }

        /// <summary>Egy vegyes könyvelési tétel sor (T001), ahogy a vegyes könyvelés ablaka felveszi</summary>
        static ItemRow Item(string side, string account, double amount, string sequence)
        {
            var item = new ItemRow
            {
                T001_02 = account, Amount = amount, CounterAccount = side == "T" ? Supplier : Cost, DocumentNumber = "VK-1", Group = string.Empty,
                Text = "Vegyes tétel", VatCode = string.Empty, DueDate = string.Empty, FulfilmentDate = string.Empty,
                CostCentre = string.Empty, Project = string.Empty, JobNumber = string.Empty, Currency = "HUF", CurrencyAmount = amount,
                Rate = 1d, DocumentType = "VK", LinkedItem = "000000", RecordType = Formatter.bku, EntryDate = "2026-03-02", Sequence = sequence
            };
            item.cwv(side);
            item.cwk(0);
            return item;
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void PostingThatFailsHalfWayLeavesNothingBehind(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "365");
            var controller = new InvoiceController();
            double items = Counter(connection, "KT"), documents = Counter(connection, "VK");

            // Számla: a tétel első sorai már bent vannak, amikor a tétel egy sora a kulcsa miatt nem írható
            t171_rec record = Invoice("365", "HUF", 1d);
            record.t171_02 = "0000365";
            QueryOptions transaction = connection.BeginTransaction();
            controller.BuildInvoiceLine(record, "S", record.t171_02, record.t136_04, Formatter.CreditInvoice, 1, "T", Cost, Supplier, 1000d, 0d, 1000d, 0d, "HUF", 1d, 1d, "27", 27d, string.Empty, 0d, "N", 1, string.Empty, string.Empty, string.Empty, "db", "SZ-365", string.Empty, false, transaction, false);
            controller.BuildInvoiceLine(record, "S", record.t171_02, record.t136_04, Formatter.CreditInvoice, 2, "T", Vat, Supplier, 270d, 0d, 270d, 0d, "HUF", 1d, 1d, "     ", 0d, "27", 1000d, "N", 1, string.Empty, string.Empty, string.Empty, "db", "SZ-365", string.Empty, false, transaction, false);
            controller.BuildInvoiceLine(record, "S", record.t171_02, record.t136_04, Formatter.CreditInvoice, 2, "K", Supplier, Cost, 0d, 1270d, 0d, 1270d, "HUF", 1d, 1d, string.Empty, 0d, string.Empty, 0d, "N", 1, string.Empty, string.Empty, string.Empty, "db", "SZ-365", string.Empty, false, transaction, false);
            Assert.False(controller.SaveInvoiceRecord(record, EditMode.New, false, false, transaction));
            Assert.True(connection.Rollback(transaction), connection.LastError);
            Assert.Equal(0d, Number(connection, "SELECT COUNT(*) FROM T136 WHERE T136_22 = @T136_22", "T136_22", "365"));
            Assert.Equal(items, Counter(connection, "KT"));

            // Vegyes könyvelés: a tartozik oldal sorai már bent vannak, amikor a követel oldal egy sora ütközik; a
            // vezérlő a saját tranzakcióját görgeti vissza
            var debit = new ObservableCollection<ItemRow> { Item("T", Cost, 600d, "0000001"), Item("T", Vat, 400d, "0000002") };
            var credit = new ObservableCollection<ItemRow> { Item("K", Supplier, 1000d, "0000002") };
            Assert.False(controller.PersistItems("365", "VKN", new DateTime(2026, 3, 2), string.Empty, debit, credit, EditMode.New, "VK"));
            Assert.Equal(0d, Number(connection, "SELECT COUNT(*) FROM T001 WHERE T001_01 = @T001_01", "T001_01", "365"));
            Assert.Equal(documents, Counter(connection, "VK"));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void NewMixedEntryReadsBackAsTheEntryWindowLoadsIt(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            double documents = Counter(connection, "VK");

            // A vegyes könyvelés ablaka (DetailWindow) felvitelben menti: két tartozik és egy követel sor, üres bizonylatszámmal
            var debit = new ObservableCollection<ItemRow> { Item("T", Cost, 600d, "0000001"), Item("T", Vat, 400d, "0000002") };
            var credit = new ObservableCollection<ItemRow> { Item("K", Supplier, 1000d, "0000003") };
            Assert.True(new InvoiceController().PersistItems("371", "VKN", new DateTime(2026, 3, 2), string.Empty, debit, credit, EditMode.New, "VK"), connection.LastError);
            Assert.Equal(documents + 1, Counter(connection, "VK"));

            // Újra megnyitva a LoadItemsFromQuery lekérdezése adja vissza a sorokat: oldal, számla, összeg, dátum, napló
            var queries = new QueryService();
            MyQuery query = queries.OpenByTripleValues("371", queries.BuildSelectedFieldValue("T001", "T001_01", "371", "T001_03", null), "VK");
            var lines = new List<string>();
            while (query.Status)
            {
                lines.Add(string.Join(" ", query.FieldGet("T001_19"), query.FieldGet("T001_02"), query.FieldGetDouble("T001_06") + query.FieldGetDouble("T001_07"),
                    query.FieldGetDate("T001_08").ToString("yyyy-MM-dd"), query.FieldGet("T001_10")));
                query.Skip();
            }
            query.FreeQuery();
            Assert.Equal(new[] { "T 52100000 600 2026-03-02 VKN", "T 46600000 400 2026-03-02 VKN", "K 45400000 1000 2026-03-02 VKN" }, lines);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ModifyingOrDeletingAnEntryReplacesOnlyItsLinesInOneTransaction(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "369");
            var controller = new InvoiceController();
            var queries = new QueryService();
            t171_rec record = Invoice("369", "HUF", 1d);
            Assert.True(PostInvoice(connection, record, new Dictionary<string, double> { { "27", 1000d }, { "5", 2000d } }), connection.LastError);
            string lines = "SELECT COUNT(*) FROM T136 WHERE T136_22 = @T136_22 AND T136_03 = @T136_03";
            string cost = "SELECT T136_10 FROM T136 WHERE T136_22 = @T136_22 AND T136_03 = @T136_03 AND T136_21 = 1";
            string number = "SELECT COUNT(*) FROM T171 WHERE T171_17 = @T171_17 AND T171_03 = @T171_03";

            // Módosítás, ahogy a számlatétel ablakok mentik (a tétel sorai újra a tétel számával; új számlaszámnál a fej és a
            // sorok száma is): ha a tétel egy sora nem írható, a visszagörgetés után a régi sorok és a régi szám maradnak
            record.t171_03 = "SZ-369-M";
            QueryOptions transaction = connection.BeginTransaction();
            BuildEntry(controller, queries, record, "27", 1500d, 1, transaction);
            record.t136_records.Add(record.t136_records[2]);
            Assert.False(controller.SaveInvoiceRecord(record, EditMode.Modify, true, false, transaction));
            Assert.True(connection.Rollback(transaction), connection.LastError);
            Assert.Equal(3d, Number(connection, lines, "T136_22", "369", "T136_03", "000001"));
            Assert.Equal(1000d, Number(connection, cost, "T136_22", "369", "T136_03", "000001"), 2);
            Assert.Equal(1d, Number(connection, number, "T171_17", "369", "T171_03", "SZ-369"));

            // Hiba nélkül: a tétel sorai kicserélődnek, a másik tétel marad; a fej és minden sor az új számot viseli
            transaction = connection.BeginTransaction();
            BuildEntry(controller, queries, record, "27", 1500d, 1, transaction);
            Assert.True(controller.SaveInvoiceRecord(record, EditMode.Modify, true, false, transaction), connection.LastError);
            Assert.True(connection.Commit(transaction), connection.LastError);
            Assert.Equal(3d, Number(connection, lines, "T136_22", "369", "T136_03", "000001"));
            Assert.Equal(1500d, Number(connection, cost, "T136_22", "369", "T136_03", "000001"), 2);
            Assert.Equal(2000d, Number(connection, cost, "T136_22", "369", "T136_03", "000002"), 2);
            Assert.Equal(1d, Number(connection, number, "T171_17", "369", "T171_03", "SZ-369-M"));
            Assert.Equal(0d, Number(connection, "SELECT COUNT(*) FROM T136 WHERE T136_22 = @T136_22 AND T136_14 <> @T136_14", "T136_22", "369", "T136_14", "SZ-369-M"));

            // Törlés: csak a tétel sorai törlődnek
            transaction = connection.BeginTransaction();
            BuildEntry(controller, queries, record, "5", 2000d, 2, transaction);
            Assert.True(controller.SaveInvoiceRecord(record, EditMode.Delete, false, false, transaction), connection.LastError);
            Assert.True(connection.Commit(transaction), connection.LastError);
            Assert.Equal(0d, Number(connection, lines, "T136_22", "369", "T136_03", "000002"));
            Assert.Equal(3d, Number(connection, lines, "T136_22", "369", "T136_03", "000001"));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void MixedPostingSettlesTheLinkedInvoiceAndDeletesMarkedRows(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "368");
            connection.Execute("DELETE FROM PARTNEREK WHERE PARTNEREK_01 = '368'", new List<QueryParameter>(), null);
            TestDatabase.Insert(connection, "PARTNEREK", "PARTNEREK_01", "368", "PARTNEREK_02", "P0001", "PARTNEREK_03", "Szállító Kft.", "PARTNEREK_06", Supplier);
            var controller = new InvoiceController();
            t171_rec record = Invoice("368", "HUF", 1d);
            Header(connection, record);
            string paid = "SELECT COALESCE(T171_13, 0) FROM T171 WHERE T171_17 = @T171_17", rows = "SELECT COUNT(*) FROM T001 WHERE T001_01 = @T001_01";

            // A szállító kifizetése: a kapcsolt (a számla számával csoportosított) sor kiegyenlíti a számlát
            var debit = new ObservableCollection<ItemRow> { Item("T", Supplier, 1270d, "0000001") };
            debit[0].RecordType = Formatter.bkx;
            debit[0].Group = record.t171_03;
            var credit = new ObservableCollection<ItemRow> { Item("K", "38400000", 1270d, "0000002") };

            // Egy sor nem írható (a sorszáma ütközik): a bizonylat és a kapcsolt sor kiegyenlítése sem marad bent
            var failing = new ObservableCollection<ItemRow> { debit[0], Item("T", Cost, 0d, "0000001") };
            Assert.False(controller.PersistItems("368", "BAN", new DateTime(2026, 3, 5), string.Empty, failing, credit, EditMode.New, "VK"));
            Assert.Equal(0d, Number(connection, rows, "T001_01", "368"));
            Assert.Equal(0d, Number(connection, paid, "T171_17", "368"));
            Assert.True(controller.PersistItems("368", "BAN", new DateTime(2026, 3, 5), string.Empty, debit, credit, EditMode.New, "VK"), connection.LastError);
            Assert.Equal(1270d, Number(connection, paid, "T171_17", "368"), 2);
            Assert.Equal(1d, Number(connection, "SELECT COUNT(*) FROM T016 WHERE T016_12 = @T016_12", "T016_12", "368"));
            string document = new QueryService().BuildSelectedFieldValue("T001", "T001_01", "368", "T001_03", null);

            // Módosítás: a változatlan tartozik oldal nem hiba, a törlésre jelölt követel sor törlődik
            foreach (ItemRow item in debit)
                item.cwl(0);
            credit[0].cwl(0);
            credit[0].cwk(3);
            Assert.True(controller.PersistItems("368", "BAN", new DateTime(2026, 3, 5), document, debit, credit, EditMode.Modify, "VK"), connection.LastError);
            Assert.Equal(1d, Number(connection, rows, "T001_01", "368"));

            // A bizonylat törlése: a kiegyenlítés is törlődik, a számla újra nyitott
            Assert.True(controller.PersistItems("368", "BAN", new DateTime(2026, 3, 5), document, debit, credit, EditMode.Delete, "VK"), connection.LastError);
            Assert.Equal(0d, Number(connection, rows, "T001_01", "368"));
            Assert.Equal(0d, Number(connection, "SELECT COUNT(*) FROM T016 WHERE T016_12 = @T016_12", "T016_12", "368"));
            Assert.Equal(0d, Number(connection, paid, "T171_17", "368"));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void TeDocumentTakesItsNewLinesAndIsDeletedWithoutTheVkDocumentOfItsNumber(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "372");
            connection.Execute("DELETE FROM T001 WHERE T001_01 = '372'", new List<QueryParameter>(), null);
            var controller = new InvoiceController();
            var date = new DateTime(2026, 3, 6);
            string rows = "SELECT COUNT(*) FROM T001 WHERE T001_01 = @T001_01 AND T001_04 = @T001_04";

            // Egy VK és egy TE bizonylat ugyanazzal a számmal; a sorok fajtája VK, ahogy a sorablakok felveszik
            Assert.True(controller.PersistItems("372", "VKN", date, string.Empty, new ObservableCollection<ItemRow> { Item("T", Cost, 500d, "0000001") },
                new ObservableCollection<ItemRow> { Item("K", Supplier, 500d, "0000002") }, EditMode.New, "VK"), connection.LastError);
            string document = new QueryService().BuildSelectedFieldValue("T001", "T001_01", "372", "T001_03", null);
            var debit = new ObservableCollection<ItemRow> { Item("T", Cost, 800d, "0000001") };
            var credit = new ObservableCollection<ItemRow> { Item("K", Supplier, 800d, "0000002") };
            Assert.True(controller.PersistItems("372", "VKN", date, document, debit, credit, EditMode.New, "TE"), connection.LastError);

            // Módosítás: a TE bizonylat új sorai (a sorablak áfa nélküli kódjával) a TE bizonylatba kerülnek
            debit[0].cwl(0);
            credit[0].cwl(0);
            debit.Add(Item("T", Vat, 100d, "0000003"));
            credit.Add(Item("K", Supplier, 100d, "0000004"));
            debit[1].VatCode = "00000";
            MyQuery vat = new QueryService().OpenByRateCode(debit[1].VatCode);
            Assert.True(vat.Status);
            vat.FreeQuery();
            Assert.True(controller.PersistItems("372", "VKN", date, document, debit, credit, EditMode.Modify, "TE"), connection.LastError);
            Assert.Equal(4d, Number(connection, rows, "T001_01", "372", "T001_04", "TE"));
            Assert.Equal(2d, Number(connection, rows, "T001_01", "372", "T001_04", "VK"));

            // A TE bizonylat törlése a VK bizonylatot meghagyja
            Assert.True(controller.PersistItems("372", "VKN", date, document, debit, credit, EditMode.Delete, "TE"), connection.LastError);
            Assert.Equal(0d, Number(connection, rows, "T001_01", "372", "T001_04", "TE"));
            Assert.Equal(2d, Number(connection, rows, "T001_01", "372", "T001_04", "VK"));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void MixedPostingFromADraftIsBalancedAndNumbersItsItems(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Company(connection, "366");
            double items = Counter(connection, "KT"), assets = Counter(connection, "TE");

            // A könyvelési adatcsere fája, ahogy az értékcsökkenés feladása (PaymentEntryWindow) építi
            var draft = new InvoiceDraft();
            draft.Create("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            var group = draft.AddNode(draft.AddNode(null, new TreeNode("Fokonyv")), new TreeNode("konyveles"));
            draft.AddNode(group, new TreeNode("ceg", "366"));
            var batch = draft.AddNode(group, new TreeNode("bizonylat"));
            draft.AddNode(batch, new TreeNode("bizonylattipus", "TE"));
            draft.AddNode(batch, new TreeNode("naplo", "ECS"));
            draft.AddNode(batch, new TreeNode("deviza", "HUF"));
            draft.AddNode(batch, new TreeNode("arfolyam", "1"));
            draft.AddNode(batch, new TreeNode("konyvelesi_arfolyam", "1"));
            draft.AddNode(batch, new TreeNode("rekordtipus", "5"));
            var entries = draft.AddNode(batch, new TreeNode("tetelek"));
            foreach (string[] e in new[] { new[] { "57100000", "T", "1500.50", "0" }, new[] { "11900000", "K", "0", "1500.50" }, new[] { "57200000", "T", "99.50", "0" }, new[] { "12900000", "K", "0", "99.50" } })
            {
                var entry = draft.AddNode(entries, new TreeNode("tetel"));
                draft.AddNode(entry, new TreeNode("szamla", e[0]));
                draft.AddNode(entry, new TreeNode("datum", "2026-03-31"));
                draft.AddNode(entry, new TreeNode("rogzitve", "2026-03-31"));
                draft.AddNode(entry, new TreeNode("hivatkozas", "ECS-03"));
                draft.AddNode(entry, new TreeNode("bizonylatszam", "ECS"));
                draft.AddNode(entry, new TreeNode("ellenszamla", e[1] == "T" ? "11900000" : "57100000"));
                draft.AddNode(entry, new TreeNode("oldal", e[1]));
                draft.AddNode(entry, new TreeNode("tartozik", e[2]));
                draft.AddNode(entry, new TreeNode("kovetel", e[3]));
                draft.AddNode(entry, new TreeNode("afaosszeg", "0"));
                draft.AddNode(entry, new TreeNode("afakod", string.Empty));
                draft.AddNode(entry, new TreeNode("csoport", string.Empty));
                draft.AddNode(entry, new TreeNode("kapcsolt_tetel", "000000"));
            }

            QueryOptions transaction = connection.BeginTransaction();
            Assert.True(new InvoiceController().SaveInvoice(draft, false, transaction), connection.LastError);
            Assert.True(connection.Commit(transaction), connection.LastError);

            Assert.Equal(4d, Number(connection, "SELECT COUNT(*) FROM T001 WHERE T001_01 = @T001_01 AND T001_04 = @T001_04", "T001_01", "366", "T001_04", "TE"));
            Assert.Equal(1600d, Number(connection, "SELECT SUM(T001_06) FROM T001 WHERE T001_01 = @T001_01", "T001_01", "366"), 2);
            Assert.Equal(1600d, Number(connection, "SELECT SUM(T001_07) FROM T001 WHERE T001_01 = @T001_01", "T001_01", "366"), 2);
            // A tételek sorszámai a KT számlálóból, egymás után; a számláló az utolsó kiadott számon áll, a TE számláló nem változik
            Assert.Equal(items + 1, Number(connection, "SELECT MIN(T001_05) FROM T001 WHERE T001_01 = @T001_01", "T001_01", "366"));
            Assert.Equal(items + 4, Number(connection, "SELECT MAX(T001_05) FROM T001 WHERE T001_01 = @T001_01", "T001_01", "366"));
            Assert.Equal(items + 4, Counter(connection, "KT"));
            Assert.Equal(assets, Counter(connection, "TE"));
        }

        /// <summary>A számla adatai (NAV Online Számla XML) a számlasorokkal: 12 %-os sor megadott áfával, 27 %-os sor áfa
        /// nélkül, egyszerűsített (áfatartalmú) sor és adómentes sor; a sorok közti más elemet a beolvasás átlépi</summary>
        const string InvoiceData = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><data:InvoiceData xmlns:data=\"http://schemas.nav.gov.hu/OSA/3.0/data\" xmlns:base=\"http://schemas.nav.gov.hu/OSA/3.0/base\">"
            + "<data:invoiceNumber>SZ-370</data:invoiceNumber><data:invoiceIssueDate>2026-03-02</data:invoiceIssueDate><data:invoiceMain><data:invoice>"
            + "<data:invoiceHead><data:supplierInfo><data:supplierTaxNumber><base:taxpayerId>12345678</base:taxpayerId></data:supplierTaxNumber></data:supplierInfo></data:invoiceHead>"
            + "<data:invoiceLines><data:mergedItemIndicator>false</data:mergedItemIndicator>"
            + "<data:line><data:lineNumber>1</data:lineNumber><data:lineAmountsNormal><data:lineNetAmountData><data:lineNetAmount>10000.00</data:lineNetAmount></data:lineNetAmountData>"
            + "<data:lineVatRate><data:vatPercentage>0.12</data:vatPercentage></data:lineVatRate><data:lineVatData><data:lineVatAmount>1200.00</data:lineVatAmount></data:lineVatData></data:lineAmountsNormal></data:line>"
            + "<data:line><data:lineNumber>2</data:lineNumber><data:lineAmountsNormal><data:lineNetAmountData><data:lineNetAmount>1234.56</data:lineNetAmount></data:lineNetAmountData>"
            + "<data:lineVatRate><data:vatPercentage>0.27</data:vatPercentage></data:lineVatRate></data:lineAmountsNormal></data:line>"
            + "<data:line><data:lineNumber>3</data:lineNumber><data:lineAmountsSimplified><data:lineVatRate><data:vatContent>0.1071</data:vatContent></data:lineVatRate>"
            + "<data:lineGrossAmountSimplified>1120.00</data:lineGrossAmountSimplified></data:lineAmountsSimplified></data:line>"
            + "<data:line><data:lineNumber>4</data:lineNumber><data:lineAmountsNormal><data:lineNetAmountData><data:lineNetAmount>500</data:lineNetAmount></data:lineNetAmountData>"
            + "<data:lineVatRate><data:vatExemption><data:case>AAM</data:case></data:vatExemption></data:lineVatRate></data:lineAmountsNormal></data:line>"
            + "</data:invoiceLines></data:invoice></data:invoiceMain></data:InvoiceData>";

        /// <summary>A számla sorai könyvelési blokkokként, ahogy a számla nyomtatása (ReportPrinter.PrintReport) olvassa</summary>
        static string[] Blocks(string xml, string accountColumn, out bool allFound)
        {
            var invoice = new InvoiceDraft();
            Assert.True(invoice.nzc(xml));
            var exporter = new InvoiceExporter("370");
            exporter.LoadXmlPaths(invoice.bpc());
            List<TreeNode> data = invoice.bpc(null, exporter.FormatQueryKey(exporter.summaryElementPath, "InvoiceData"));
            var blocks = new List<BodyBlock>();
            allFound = false;
            Assert.True(exporter.bhp(invoice, invoice.bpc(data, exporter.FormatQueryKey(exporter.summaryElementPath, "invoiceLines")), blocks, ref allFound, accountColumn));
            return blocks.ConvertAll(b => FormattableString.Invariant($"{b.LineNumber}|{b.NetAmount}|{b.VatRate}|{b.VatAmount}|{b.VatAccount}")).ToArray();
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void InvoiceDataLinesReadBackWithTheirAmountsAndVatAccounts(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            TestDatabase.Insert(connection, "AFAKODOK", "AFAKODOK_01", "T12", "AFAKODOK_02", "Teszt 12 %", "AFAKODOK_03", 12, "AFAKODOK_04", "46612000", "AFAKODOK_05", "46712000");
            try
            {
                // Szállítói számla (S): a levonható áfa számlája (AFAKODOK_04); a 27 %-os kódnak nincs áfaszámlája
                bool allFound;
                string[] supplier = Blocks(InvoiceData, "AFAKODOK_04", out allFound);
                Assert.Equal(new[] { "1|10000|12|1200|46612000", "2|1234.56|27|333.33|", "3|1000|12|120|46612000", "4|500|0|0|" }, supplier);
                Assert.False(allFound);
                // Vevői számla: a fizetendő áfa számlája (AFAKODOK_05)
                Assert.Equal("1|10000|12|1200|46712000", Blocks(InvoiceData, "AFAKODOK_05", out allFound)[0]);
                // Előtag nélküli (alapértelmezett névterű) adatelemekkel ugyanaz
                Assert.Equal(supplier, Blocks(InvoiceData.Replace("data:", string.Empty).Replace("xmlns:data=", "xmlns="), "AFAKODOK_04", out allFound));
            }
            finally
            {
                connection.Execute("DELETE FROM AFAKODOK WHERE AFAKODOK_01 = 'T12'", new List<QueryParameter>(), null);
            }
        }
    }
}
