using System.Collections.Generic;
using System.Linq;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// Az objektumfa (ObjectExplorer) adatai: a fa a cégek soraiból, a részletező sorai a kiválasztott cég listasorából;
    /// a pénztár egyeztetése és havi összesítése (ShortcutCompareWindow, ShortcutMergeWindow) a pénztár bizonylataiból
    /// és főkönyvi számlájából.
    /// </summary>
    public class ExplorerAndCashDeskTests
    {
        const string First = "531", Second = "532";

        static void Delete(MyConnect connection, string table, string column, string value)
        {
            connection.Execute("DELETE FROM " + table + " WHERE " + column + " = @" + column, new List<QueryParameter> { new QueryParameter { Name = column, Value = value } }, null);
        }

        static void Cleanup(MyConnect connection)
        {
            foreach (string company in new[] { First, Second })
            {
                Delete(connection, "T001", "T001_01", company);
                Delete(connection, "BIZONYLATTETELEK", "BIZONYLATTETELEK_01", company);
                Delete(connection, "NYOMTATVANYSOR", "NYOMTATVANYSOR_01", company);
                Delete(connection, "KODLISTA", "KODLISTA_01", company);
                Delete(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", company);
                Delete(connection, "T103", "T103_01", company);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ExplorerReadsTheCompaniesAndDetailsTheSelectedCompanysListRow(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Cleanup(connection);
            try
            {
                TestDatabase.Insert(connection, "T103", "T103_01", Second, "T103_02", "Második Zrt.", "T103_06", "2026-01-01", "T103_07", "2026-12-31");
                TestDatabase.Insert(connection, "T103", "T103_01", First, "T103_02", "Első Kft.", "T103_06", "2026-01-01", "T103_07", "2026-12-31");
                TestDatabase.Insert(connection, "T001", "T001_01", First, "T001_02", "38100000", "T001_03", "0000001", "T001_04", "VK", "T001_05", "1", "T001_06", "1000", "T001_07", "0", "T001_08", "2026-03-01");
                TestDatabase.Insert(connection, "T001", "T001_01", First, "T001_02", "46600000", "T001_03", "0000001", "T001_04", "VK", "T001_05", "2", "T001_06", "0", "T001_07", "250", "T001_08", "2026-03-01");

                // A fa a cégek kód szerint; a két új cég egymás után, az első előbb
                List<string> keys = new ExplorerModel().RootItem.Items.Select(i => i.GetKey()).ToList();
                Assert.Equal(keys.IndexOf(First) + 1, keys.IndexOf(Second));
                TreeItem item = new ExplorerModel().RootItem.Items.First(i => i.GetKey() == First);
                Assert.Equal(First + " - Első Kft.", item.Text);

                // A részletező: a tárgyév, és a cég listasorának oszlopai a lista feliratával
                var list = new ReportRequest(connection, "admin", "IIIII", "V_CEGFORGALOM", false);
                list.Condition = "T103_01 IN ('" + First + "', '" + Second + "')";
                list.Refresh();
                Assert.Equal(0, list.dcx);
                List<string> lines = ExplorerModel.DetailLines(list, item, "2026");
                Assert.Equal("Tárgyév: 2026", lines[0]);
                Assert.Contains("Cégnév: Első Kft.", lines);
                Assert.Contains(lines, l => l.StartsWith("Tartozik forgalom: 1000"));
                Assert.Contains(lines, l => l.StartsWith("Követel forgalom: 250"));

                // Ha a lista sora másik cégé, csak a fa eleme; elem nélkül semmi
                list.dcx = 1;
                Assert.Equal(new List<string> { "Tárgyév: 2026", item.Text }, ExplorerModel.DetailLines(list, item, "2026"));
                Assert.Empty(ExplorerModel.DetailLines(list, null, "2026"));
            }
            finally
            {
                Cleanup(connection);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void CashDeskIsComparedWithTheLedgerBalanceOfItsAccount(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Cleanup(connection);
            try
            {
                TestDatabase.Insert(connection, "T103", "T103_01", First, "T103_02", "Első Kft.");
                TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", First, "SZAMLATUKOR_02", "38100000", "SZAMLATUKOR_03", "Pénztár");
                TestDatabase.Insert(connection, "KODLISTA", "KODLISTA_01", First, "KODLISTA_02", "01", "KODLISTA_03", "Házipénztár", "KODLISTA_05", "38100000", "KODLISTA_07", "100");
                TestDatabase.Insert(connection, "KODLISTA", "KODLISTA_01", First, "KODLISTA_02", "02", "KODLISTA_03", "Másik pénztár", "KODLISTA_05", "38200000", "KODLISTA_07", "0");
                string[,] documents = { { "000001", "BE", "2026-01-10", "800", "200", "N" }, { "000002", "KI", "2026-01-20", "300", "81", "I" }, { "000003", "BE", "2026-02-05", "500", "0", "N" } };
                for (int i = 0; i < documents.GetLength(0); i++)
                {
                    TestDatabase.Insert(connection, "NYOMTATVANYSOR", "NYOMTATVANYSOR_01", First, "NYOMTATVANYSOR_02", "01", "NYOMTATVANYSOR_03", documents[i, 0], "NYOMTATVANYSOR_04", documents[i, 1]);
                    TestDatabase.Insert(connection, "BIZONYLATTETELEK", "BIZONYLATTETELEK_01", First, "BIZONYLATTETELEK_02", "01", "BIZONYLATTETELEK_03", documents[i, 0], "BIZONYLATTETELEK_04", "1",
                        "BIZONYLATTETELEK_25", documents[i, 2], "BIZONYLATTETELEK_08", documents[i, 3], "BIZONYLATTETELEK_10", documents[i, 4], "BIZONYLATTETELEK_26", documents[i, 5]);
                }
                TestDatabase.Insert(connection, "NYOMTATVANYSOR", "NYOMTATVANYSOR_01", First, "NYOMTATVANYSOR_02", "02", "NYOMTATVANYSOR_03", "000001", "NYOMTATVANYSOR_04", "BE");
                TestDatabase.Insert(connection, "BIZONYLATTETELEK", "BIZONYLATTETELEK_01", First, "BIZONYLATTETELEK_02", "02", "BIZONYLATTETELEK_03", "000001", "BIZONYLATTETELEK_04", "1",
                    "BIZONYLATTETELEK_25", "2026-01-11", "BIZONYLATTETELEK_08", "7000", "BIZONYLATTETELEK_26", "I");
                TestDatabase.Insert(connection, "T001", "T001_01", First, "T001_02", "38100000", "T001_03", "0000001", "T001_04", "VK", "T001_05", "1", "T001_06", "1500", "T001_07", "0", "T001_08", "2026-01-10");
                TestDatabase.Insert(connection, "T001", "T001_01", First, "T001_02", "38100000", "T001_03", "0000002", "T001_04", "VK", "T001_05", "1", "T001_06", "0", "T001_07", "300", "T001_08", "2026-01-20");
                TestDatabase.Insert(connection, "T001", "T001_01", First, "T001_02", "38100000", "T001_03", "0000003", "T001_04", "VK", "T001_05", "1", "T001_06", "9000", "T001_07", "0", "T001_08", "2025-12-31");

                CashDeskSummary summary = CashDeskSummary.Read(First, "01");
                Assert.Equal("Házipénztár", summary.Name);
                Assert.Equal("38100000", summary.Account);
                Assert.Equal(100, summary.Opening);
                Assert.Equal(3, summary.Documents);
                // Bruttó összeg nélküli (N) tételnél az áfa is a bizonylat összege
                Assert.Equal(1500, summary.Receipts);
                Assert.Equal(300, summary.Payments);
                Assert.Equal(1300, summary.Closing);
                // A főkönyvi számla tárgyévi egyenlege: az előző évi tétel nem számít
                Assert.Equal(1200, summary.LedgerBalance);
                Assert.Equal(100, summary.Difference);
                Assert.Equal(new[] { "2026-01", "2026-02" }, summary.Months.Select(m => m.Name).ToArray());
                Assert.Equal(new[] { 800d, 1300d }, summary.Months.Select(m => m.Closing).ToArray());

                // Ismeretlen pénztár: a nyitó egyenleg és a forgalom nulla
                CashDeskSummary unknown = CashDeskSummary.Read(First, "99");
                Assert.Equal(0, unknown.Documents);
                Assert.Equal(0, unknown.Closing);
                Assert.Equal(string.Empty, unknown.Account);
            }
            finally
            {
                Cleanup(connection);
            }
        }
    }
}
