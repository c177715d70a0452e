using System.Collections.Generic;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A listák szabályai WPF nélkül: a definíció (LISTAK), a kiválasztott sor értékei, a billentyűk üzemmódja,
    /// és a gyermek lista, amely a szülő sorának kulcsára szűr.
    /// </summary>
    public class ListTests
    {
        static void Definition(MyConnect connection, string list, string kind, int order, string name, string caption, int number, string function)
        {
            TestDatabase.Insert(connection, "LISTAK", "LISTAK_01", list, "LISTAK_02", kind, "LISTAK_03", order, "LISTAK_04", name, "LISTAK_05", caption, "LISTAK_06", number, "LISTAK_07", function);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ListReadsItsDefinitionRowsKeysAndChildRows(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string company = StringTable.Get(-371555574);
            TestDatabase.Insert(connection, StringTable.Get(-371555577), company, "081", StringTable.Get(-371555588), "Első Kft.");
            TestDatabase.Insert(connection, StringTable.Get(-371555577), company, "082", StringTable.Get(-371555588), "Második Kft.");
            TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", "081", "SZAMLATUKOR_02", "45400000", "SZAMLATUKOR_03", "Szállítók");
            TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", "081", "SZAMLATUKOR_02", "38400000", "SZAMLATUKOR_03", "Pénztár");
            TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", "082", "SZAMLATUKOR_02", "11100000", "SZAMLATUKOR_03", "Gépek");
            connection.Execute("DELETE FROM LISTAK WHERE LISTAK_02 IN ('B', 'K') AND LISTAK_01 IN ('V_CEGEK', 'V_SZAMLATUKOR')", new List<QueryParameter>(), null);
            Definition(connection, "V_CEGEK", "B", 1, "Return", string.Empty, (int)EditMode.etpModify, string.Empty);
            Definition(connection, "V_CEGEK", "B", 2, "F9", string.Empty, (int)EditMode.etpCall, "Nincs.Ilyen");
            Definition(connection, "V_SZAMLATUKOR", "K", 1, "SZAMLATUKOR_01", company, 0, string.Empty);
            try
            {
                var companies = new ReportRequest(connection, "admin", "IIIII", "V_CEGEK", false);
                companies.Condition = company + " IN ('081', '082')";
                companies.ofr();
                Assert.Equal("Cégek", companies.dfg());
                Assert.Equal(2, companies.GetCount());
                Assert.Equal("081", companies.dfd(company));
                Assert.Equal("Első Kft.", companies.GetValue(StringTable.Get(-371555588)));

                // A gyermek lista a szülő nélkül üres, a szülő sorára szűr, és a szülő sorával együtt vált
                var accounts = new ReportRequest(connection, "admin", "IIIII", "V_SZAMLATUKOR", true);
                Assert.Equal(0, accounts.GetCount());
                accounts.SetParent(companies);
                Assert.Equal(2, accounts.GetCount());
                Assert.Equal("38400000", accounts.dfd("SZAMLATUKOR_02"));
                companies.dcx = 1;
                Assert.Equal(1, accounts.GetCount());
                Assert.Equal("Gépek", accounts.dfd("SZAMLATUKOR_03"));
                Assert.Equal(string.Empty, accounts.dfd("NINCS_ILYEN_OSZLOP"));

                // A billentyű a definíciója szerinti üzemmódot állítja; a definíció nélküli billentyű semmit
                companies.RunKey("Return");
                Assert.Equal(EditMode.etpModify, companies.Mode);
                Assert.Equal(string.Empty, companies.RunKey("F9"));
                Assert.Equal(EditMode.etpCall, companies.dbw);
                Assert.False(companies.HasKey("F9"));
                companies.RunKey("Delete");
                Assert.Equal(EditMode.etpCall, companies.dbw);
            }
            finally
            {
                connection.Execute("DELETE FROM LISTAK WHERE LISTAK_02 IN ('B', 'K') AND LISTAK_01 IN ('V_CEGEK', 'V_SZAMLATUKOR')", new List<QueryParameter>(), null);
            }
        }

        [Fact]
        public void EveryMenuRowAndListDefinitionNamesARegisteredFunction()
        {
            // a szállított seed.sql sorai (a többi teszt a közös adatbázisba saját sorokat is ír)
            string seed = System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Database", "seed.sql"));
            // a menüsor parancsa: AKCIO(első,második), ahogy a MenuBuilder.RunMenuAction bontja
            var menus = System.Text.RegularExpressions.Regex.Matches(seed, @"INSERT INTO MENU \(.*\) VALUES \((\d+), '(?:[^']|'')*', '\d+', '\d+', '([^'(]*)");
            Assert.NotEmpty(menus);
            foreach (System.Text.RegularExpressions.Match menu in menus)
                if (menu.Groups[2].Value.Trim().Length > 0)
                    Assert.True(ActionRegistry.nyi(menu.Groups[2].Value.Trim().ToUpper()) != null, menu.Groups[1].Value + ": " + menu.Groups[2].Value);
            // a lista billentyűinek (B) és szín-, kép-, sorváltás függvényeinek (F) neve
            var lists = System.Text.RegularExpressions.Regex.Matches(seed, @"INSERT INTO LISTAK \(.*\) VALUES \('([^']*)', '([BF])', \d+, '([^']*)', '(?:[^']|'')*', -?\d+, '([^']*)'\);");
            Assert.NotEmpty(lists);
            foreach (System.Text.RegularExpressions.Match list in lists)
            {
                string name = list.Groups[2].Value == "B" ? list.Groups[4].Value : list.Groups[3].Value;
                bool registered = ListRegistry.Function(name) != null || ListRegistry.Color(name) != null || ListRegistry.Image(name) != null || ListRegistry.Selection(name) != null;
                Assert.True(registered || list.Groups[2].Value == "B" && name.Length == 0, list.Groups[1].Value + ": " + name);
            }
        }
    }
}
