using System.Collections.Generic;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A listák szabályai WPF nélkül: a definíció (LISTAK), a kiválasztott sor értékei, a billentyűk üzemmódja,
    /// és a gyermek lista, amely a szülő sorának minden kötő oszlopára szűr.
    /// </summary>
    public class ListTests
    {
        static void Definition(MyConnect connection, string list, string kind, int order, string name, string caption, int number, string function)
        {
            TestDatabase.Insert(connection, "LISTAK", "LISTAK_01", list, "LISTAK_02", kind, "LISTAK_03", order, "LISTAK_04", name, "LISTAK_05", caption, "LISTAK_06", number, "LISTAK_07", function);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ListReadsItsDefinitionRowsAndKeys(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string company = StringTable.Get(-371555574);
            TestDatabase.Insert(connection, StringTable.Get(-371555577), company, "081", StringTable.Get(-371555588), "Első Kft.");
            TestDatabase.Insert(connection, StringTable.Get(-371555577), company, "082", StringTable.Get(-371555588), "Második Kft.");
            connection.Execute("DELETE FROM LISTAK WHERE LISTAK_02 = 'B' AND LISTAK_01 = 'V_CEGEK'", new List<QueryParameter>(), null);
            Definition(connection, "V_CEGEK", "B", 1, "Return", string.Empty, (int)EditMode.etpModify, string.Empty);
            Definition(connection, "V_CEGEK", "B", 2, "F9", string.Empty, (int)EditMode.etpCall, "Nincs.Ilyen");
            try
            {
                var companies = new ReportRequest(connection, "admin", "IIIII", "V_CEGEK", false);
                companies.Condition = company + " IN ('081', '082')";
                companies.Refresh();
                Assert.Equal("Cégek", companies.Caption());
                Assert.Equal("081", companies.GetValue(company));
                Assert.Equal("Első Kft.", companies.GetValue(StringTable.Get(-371555588)));

                Assert.Equal(string.Empty, companies.GetValue("NINCS_ILYEN_OSZLOP"));

                // A billentyű a definíciója szerinti üzemmódot állítja; a definíció nélküli billentyű semmit
                companies.RunKey("Return");
                Assert.Equal(EditMode.etpModify, companies.Mode);
                Assert.Equal(string.Empty, companies.RunKey("F9"));
                Assert.Equal(EditMode.etpCall, companies.Mode);
                Assert.False(companies.HasKey("F9"));
                companies.RunKey("Delete");
                Assert.Equal(EditMode.etpCall, companies.Mode);
            }
            finally
            {
                connection.Execute("DELETE FROM LISTAK WHERE LISTAK_02 = 'B' AND LISTAK_01 = 'V_CEGEK'", new List<QueryParameter>(), null);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ChildListShowsOnlyTheRowsOfItsParentsCompany(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            foreach (string company in new[] { "191", "192" })
            {
                TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", company, "SZAMLATUKOR_02", "31100000", "SZAMLATUKOR_03", "Vevők");
                TestDatabase.Insert(connection, "T001", "T001_01", company, "T001_02", "31100000", "T001_03", "0000001", "T001_04", "S", "T001_05", "1", "T001_06", "100", "T001_07", "0", "T001_08", "2026-03-01", "T001_33", "1", "T001_34", "3");
            }
            try
            {
                // A számlák forgalma és alatta a számla tételei, ahogy a SessionPanel köti őket: a tételek a szülő sorának
                // cégére és számlájára szűrnek, és hozzák a tétel állapotát és fajtáját (ConfigurationWindow.RunMenuAction)
                var accounts = new ReportRequest(connection, "admin", "IIIII", "V_SZAMLAFORGALOM", false);
                var items = new ReportRequest(connection, "admin", "IIIII", "V_SZAMLATETELEK", true);
                accounts.SetChildren(new List<ReportRequest> { items });
                items.SetParent(accounts);
                Assert.True(accounts.Locate("SZAMLATUKOR_01", "192"));
                Assert.Equal("192", items.GetValue("T001_01"));
                Assert.False(items.Locate("T001_01", "191"));
                Assert.Equal("1", items.GetValue("T001_33"));
                Assert.Equal("3", items.GetValue("T001_34"));
            }
            finally
            {
                connection.Execute("DELETE FROM T001 WHERE T001_01 IN ('191', '192')", new List<QueryParameter>(), null);
                connection.Execute("DELETE FROM SZAMLATUKOR WHERE SZAMLATUKOR_01 IN ('191', '192')", new List<QueryParameter>(), null);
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
