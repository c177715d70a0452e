using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A választók és a keresés szabályai WPF nélkül: a lista keresése (RecordSearchWindow: az oszlop típusa, a feltétel
    /// SQL-je és az "összes ilyen sor" kijelölése), a beállítások átvétele fájlból (ImportWindow), az adatbázis-szolgáltatók
    /// (ItemPickerView) és a mappaválasztók mappalistája egy ideiglenes mappán.
    /// </summary>
    public class PickerTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "h54" + Guid.NewGuid().ToString("N"));

        public PickerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        static void Execute(MyConnect connection, string sql)
        {
            connection.Execute(sql, new List<QueryParameter>(), null);
        }

        static void Cleanup(MyConnect connection)
        {
            Execute(connection, "DELETE FROM LISTAK WHERE LISTAK_01 = 'V_CEGEK' AND LISTAK_02 = 'J'");
            Execute(connection, "DELETE FROM T103 WHERE T103_01 IN ('961', '962', '963')");
            Execute(connection, "DELETE FROM ARFOLYAMOK WHERE ARFOLYAMOK_02 = 'ZZZ'");
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void SearchConditionBecomesItsQueryAndMarksTheFoundRows(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Cleanup(connection);
            TestDatabase.Insert(connection, "T103", "T103_01", "961", "T103_02", "Alfa Kft.");
            TestDatabase.Insert(connection, "T103", "T103_01", "962", "T103_02", "Béta Bt.");
            TestDatabase.Insert(connection, "T103", "T103_01", "963", "T103_02", "Gamma Kft.");
            TestDatabase.Insert(connection, "ARFOLYAMOK", "ARFOLYAMOK_01", "EUR", "ARFOLYAMOK_02", "ZZZ", "ARFOLYAMOK_03", "2026-01-15", "ARFOLYAMOK_04", "400.5");
            TestDatabase.Insert(connection, "ARFOLYAMOK", "ARFOLYAMOK_01", "EUR", "ARFOLYAMOK_02", "ZZZ", "ARFOLYAMOK_03", "2026-01-16", "ARFOLYAMOK_04", "401");
            TestDatabase.Insert(connection, "LISTAK", "LISTAK_01", "V_CEGEK", "LISTAK_02", "J", "LISTAK_03", 1, "LISTAK_04", "T103_01", "LISTAK_05", string.Empty, "LISTAK_06", 0, "LISTAK_07", string.Empty);
            try
            {
                var companies = new ReportRequest(connection, "admin", "IIIII", "V_CEGEK", false);
                companies.Condition = "T103_01 IN ('961', '962', '963')";
                companies.Refresh();
                Assert.Equal(0, companies.dfd());
                Assert.Equal("VARCHAR", companies.dfe("T103_02"));
                Assert.Equal(1, companies.ofw("T103_02"));
                Assert.Equal(-1, companies.ofw("NINCS_ILYEN"));

                // Az összes ilyen sor: a talált sorok kijelölve a kijelölő oszlop (J) értékével, a lista szűrésén belül
                Assert.Equal(2, companies.dfd("T103_02", "VARCHAR", "kft", 6, string.Empty));
                Assert.Equal(new[] { "961", "963" }, companies.ddm.Select(m => m.dqq).OrderBy(c => c).ToArray());
                Assert.Contains("T103_02 LIKE @T103_02", companies.ddl);
                companies.ddm.Clear();
                Assert.Equal(1, companies.dfd("T103_02", "VARCHAR", "kft", 6, "T103_01 <> '961'"));
                Assert.Equal("963", companies.ddm.Single().dqq);
                Assert.Equal("T103_01 <> '961'", companies.dev);
                companies.ddm.Clear();
                companies.dby = ShowMode.RadioButton;
                Assert.Equal(2, companies.dfd("T103_02", "VARCHAR", "KFT", 6, string.Empty));
                Assert.Single(companies.ddm);
                Assert.Equal(-1, companies.dfd("NINCS_ILYEN", "VARCHAR", "x", 0, string.Empty));

                // Dátum és szám oszlop: a keresés típusa és a keresés
                var rates = new ReportRequest(connection, "admin", "IIIII", "V_ARFOLYAMOK", false);
                rates.Condition = "ARFOLYAMOK_02 = 'ZZZ'";
                rates.Refresh();
                Assert.Equal("INTEGER", rates.dfe("ARFOLYAMOK_03"));
                Assert.Equal("FLOAT", rates.dfe("ARFOLYAMOK_04"));
                Assert.Equal(1, rates.dfd("ARFOLYAMOK_03", "INTEGER", "2026-01-16", 0, string.Empty));
                Assert.Equal(1, rates.dfd("ARFOLYAMOK_04", "FLOAT", "400,5", 0, string.Empty));
                Assert.Equal(2, rates.dfd("ARFOLYAMOK_04", "FLOAT", "400", 4, string.Empty));
                Assert.Empty(rates.ddm);
            }
            finally
            {
                Cleanup(connection);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void SettingsFileIsImportedAsTheRightsAllow(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Execute(connection, "DELETE FROM PARAMETEREK WHERE PARAMETEREK_01 IN ('H54_UJ', 'H54_REGI')");
            TestDatabase.Insert(connection, "PARAMETEREK", "PARAMETEREK_01", "H54_REGI", "PARAMETEREK_02", "C", "PARAMETEREK_03", "régi", "PARAMETEREK_04", "Régi beállítás");
            try
            {
                // A beállítások listájának tagolt exportja: fejléc, cellánként záró tabulátor, üres és név nélküli sor
                string text = "Név\tTípus\tÉrték\tLeírás\t\r\n" + "H54_UJ\tC\túj érték\tÚj beállítás\t\r\n" + " H54_REGI \tC\tfrissített\tRégi beállítás\t\r\n" + "\r\n" + "\t\tárva\t\r\n";
                List<string[]> rows = SettingsImport.Read(text);
                Assert.Equal(2, rows.Count);
                Assert.Equal(new[] { "H54_UJ", "C", "új érték", "Új beállítás" }, rows[0]);
                Assert.Equal("H54_REGI", rows[1][0]);
                Assert.Empty(SettingsImport.Read("H54_UJ\tC\tx\tcsak fejléc\t"));

                Func<string, string> value = name =>
                {
                    MyQuery query = connection.AddQuery("SELECT PARAMETEREK_03 FROM PARAMETEREK WHERE PARAMETEREK_01 = @PARAMETEREK_01", new List<QueryParameter> { new QueryParameter { Name = "PARAMETEREK_01", Value = name } }, true);
                    string result = query.Status ? query.FieldGet("PARAMETEREK_03") : null;
                    query.FreeQuery();
                    return result;
                };

                // Csak módosítási jog: a meglévő módosul, az új kimarad
                Assert.Equal(1, SettingsImport.Apply(connection, rows, "NINNN"));
                Assert.Equal("frissített", value("H54_REGI"));
                Assert.Null(value("H54_UJ"));
                // Csak felviteli jog: az új felvitelre kerül, a meglévő nem változik
                rows[1][2] = "nem íródik";
                Assert.Equal(1, SettingsImport.Apply(connection, rows, "INNNN"));
                Assert.Equal("új érték", value("H54_UJ"));
                Assert.Equal("frissített", value("H54_REGI"));
                // Mindkét jog: mindkettő íródik; jog nélkül semmi
                rows[0][2] = "második";
                Assert.Equal(2, SettingsImport.Apply(connection, rows, "IIIIN"));
                Assert.Equal("második", value("H54_UJ"));
                Assert.Equal("nem íródik", value("H54_REGI"));
                Assert.Equal(0, SettingsImport.Apply(connection, rows, string.Empty));
            }
            finally
            {
                Execute(connection, "DELETE FROM PARAMETEREK WHERE PARAMETEREK_01 IN ('H54_UJ', 'H54_REGI')");
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ProvidersStartWithTheConnectionsOwnTypeAndOpen(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            List<ListItem2> providers = connection.Provider();
            Assert.Equal(connection.GetDatabaseType(), providers[0].Name);
            Assert.Equal(new[] { StringTable.Get(-371480318), StringTable.Get(-371565134) }, providers.Select(p => p.Name).OrderByDescending(n => n == StringTable.Get(-371480318)).ToArray());
            // A fájl típus szolgáltatója új SQLite fájlt nyit
            string file = Path.Combine(folder, "szolgaltato.db");
            MyConnect created = new MyConnect(providers.Single(p => p.Name == StringTable.Get(-371480318)).Name, string.Empty, file, string.Empty, string.Empty, "Mode=ReadWriteCreate");
            Assert.True(created.Connect(string.Empty, string.Empty), created.LastError);
            created.Disconnect();
        }

        [Fact]
        public void FolderListShowsTheParentRowThenTheSubfolders()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Alfa"));
            Directory.CreateDirectory(Path.Combine(folder, "Béta"));
            File.WriteAllText(Path.Combine(folder, "fajl.txt"), "x");
            string error;
            List<string> items = FolderList.Read(folder, out error);
            Assert.Equal(string.Empty, error);
            Assert.Equal(StringTable.Get(-371679290), items[0]);
            Assert.Equal(new[] { "Alfa", "Béta" }, items.Skip(1).OrderBy(n => n, StringComparer.Ordinal).ToArray());
            Assert.Equal(Path.GetDirectoryName(folder), FolderList.Parent(folder));
            Assert.Equal(folder, FolderList.Parent(Path.Combine(folder, "Alfa")));

            // Üres mappa: csak a szülő sora; a gyökérnek és az üres útvonalnak nincs szülője
            Assert.Equal(new[] { StringTable.Get(-371679290) }, FolderList.Read(Path.Combine(folder, "Alfa"), out error).ToArray());
            Assert.Equal(string.Empty, FolderList.Parent(Path.GetPathRoot(folder)));
            Assert.Equal(string.Empty, FolderList.Parent(string.Empty));
            Assert.DoesNotContain(StringTable.Get(-371679290), FolderList.Read(Path.GetPathRoot(folder), out error));

            // Nem létező mappa: a szülő sora marad (vissza lehet lépni), a hiba szövege az állapotsorba kerül
            items = FolderList.Read(Path.Combine(folder, "Nincs"), out error);
            Assert.Equal(new[] { StringTable.Get(-371679290) }, items.ToArray());
            Assert.NotEqual(string.Empty, error);
        }
    }
}
