using System.Collections.Generic;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A navigációs panelek (ToolbarControl, SessionPanel, ShortcutPanel2-4, ConfigurationWindow) ablakainak szabályai
    /// WPF nélkül, mindkét motoron: a csoportszerkesztő (számlák besorolása), a tételek törlése, a főkönyvi számlakarton,
    /// az időszak, és a lista sorának kiválasztása érték szerint (a PreviewWindow cége).
    /// </summary>
    public class PanelWindowTests
    {
        const string Company = "Q52", Other = "R52";

        static void Line(MyConnect connection, string company, string account, string batch, string group, string line, string date, string journal, string document, double debit, double credit)
        {
            TestDatabase.Insert(connection, "T001", "T001_01", company, "T001_02", account, "T001_03", batch, "T001_04", group, "T001_05", line,
                "T001_06", debit.ToString(System.Globalization.CultureInfo.InvariantCulture), "T001_07", credit.ToString(System.Globalization.CultureInfo.InvariantCulture),
                "T001_08", date, "T001_10", journal, "T001_11", document, "T001_12", "Szöveg " + batch, "T001_15", "38400000");
        }

        static void Clean(MyConnect connection)
        {
            connection.Execute("DELETE FROM T001 WHERE T001_01 IN ('Q52', 'R52')", new List<QueryParameter>(), null);
            connection.Execute("DELETE FROM SZAMLATUKOR WHERE SZAMLATUKOR_01 IN ('Q52', 'R52')", new List<QueryParameter>(), null);
            connection.Execute("DELETE FROM T103 WHERE T103_01 IN ('Q52', 'R52')", new List<QueryParameter>(), null);
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void GroupEditorSavesOnlyChangedKnownGroupsOfTheCompany(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Clean(connection);
            TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", Company, "SZAMLATUKOR_02", "31100000", "SZAMLATUKOR_03", "Vevők", "SZAMLATUKOR_05", "S");
            TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", Company, "SZAMLATUKOR_02", "38100000", "SZAMLATUKOR_03", "Pénztár");
            TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", Other, "SZAMLATUKOR_02", "38100000", "SZAMLATUKOR_03", "Pénztár");
            try
            {
                // A csoportok a számla szerkesztőjének kódjai, mind különböző; a besorolatlan számla csoportja '50'
                List<ListItem> kinds = AccountGroups.Kinds();
                Assert.Equal(new[] { "S", "F", "P", "J", "G", "M", "U", "Z", "50" }, kinds.ConvertAll(k => k.Item).ToArray());
                List<AccountGroupRow> rows = AccountGroups.Load(connection, Company);
                Assert.Equal(2, rows.Count);
                Assert.Equal("31100000", rows[0].Account);
                Assert.Equal("S", rows[0].Kind);
                Assert.Equal("50", rows[1].Kind);
                Assert.Equal(0, AccountGroups.Save(connection, Company, rows));

                // Ismeretlen csoport: semmi sem mentődik
                rows[0].Kind = "X";
                rows[1].Kind = "P";
                Assert.Equal(-1, AccountGroups.Save(connection, Company, rows));
                Assert.Equal("S", AccountGroups.Load(connection, Company)[0].Kind);
                Assert.Equal("50", AccountGroups.Load(connection, Company)[1].Kind);

                // Csak a megváltozott sor mentődik, csak ennél a cégnél
                rows[0].Kind = "S";
                Assert.Equal(1, AccountGroups.Save(connection, Company, rows));
                Assert.False(rows[1].IsChanged);
                Assert.Equal("P", AccountGroups.Load(connection, Company)[1].Kind);
                Assert.Equal("50", AccountGroups.Load(connection, Other)[0].Kind);
            }
            finally
            {
                Clean(connection);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void DeleteWindowDeletesTheCompanysLinesOfThePeriodAndJournal(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Clean(connection);
            Line(connection, Company, "31100000", "1", "V", "1", "2026-01-31", "001", "A1", 100, 0);
            Line(connection, Company, "31100000", "2", "V", "1", "2026-02-15", "001", "A2", 200, 0);
            Line(connection, Company, "31100000", "3", "V", "1", "2026-02-28", "002", "B1", 300, 0);
            Line(connection, Company, "31100000", "4", "V", "1", "2026-03-01", "001", "A3", 400, 0);
            Line(connection, Other, "31100000", "1", "V", "1", "2026-02-15", "001", "A1", 500, 0);
            try
            {
                // A két nap benne van az időszakban; a napló szűr, üresen minden napló
                Assert.Equal(2, LedgerDeletion.Count(connection, Company, "2026-02-01", "2026-02-28", string.Empty));
                Assert.Equal(1, LedgerDeletion.Count(connection, Company, "2026-02-01", "2026-02-28", "002"));
                Assert.Equal(3, LedgerDeletion.Count(connection, Company, "2026-01-31", "2026-02-28", string.Empty));

                Assert.Equal(1, LedgerDeletion.Delete(connection, Company, "2026-02-01", "2026-02-28", "001"));
                Assert.Equal(1, LedgerDeletion.Count(connection, Company, "2026-02-01", "2026-02-28", string.Empty));
                Assert.Equal(1, LedgerDeletion.Count(connection, Other, "2026-02-01", "2026-02-28", string.Empty));
                Assert.Equal(3, LedgerDeletion.Count(connection, Company, "2026-01-01", "2026-12-31", string.Empty));
                Assert.Equal(0, LedgerDeletion.Delete(connection, Company, "2026-02-01", "2026-02-28", "001"));

                // A törlés bekerül az eseménynaplóba
                MyQuery log = connection.AddQuery("SELECT COUNT(*) AS DARAB FROM ESEMENYNAPLO WHERE ESEMENYNAPLO_05 LIKE @ESEMENYNAPLO_05",
                    new List<QueryParameter> { new QueryParameter { Name = "ESEMENYNAPLO_05", Value = "Könyvelési tételek törlése: Q52 2026-02-01 - 2026-02-28 001, 1 tétel%" } }, true);
                Assert.Equal(1d, log.FieldGetDouble("DARAB"));
                log.FreeQuery();
            }
            finally
            {
                Clean(connection);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void AccountSheetRunsTheBalanceFromTheOpeningOfThePeriod(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Clean(connection);
            Line(connection, Company, "38100000", "1", "V", "1", "2026-01-10", "001", "P1", 1000, 0);
            Line(connection, Company, "38100000", "2", "V", "1", "2026-02-05", "001", "P3", 0, 250.5);
            Line(connection, Company, "38100000", "3", "V", "1", "2026-02-05", "001", "P2", 80, 0);
            Line(connection, Company, "38100000", "4", "V", "1", "2026-03-20", "001", "P4", 0, 30);
            Line(connection, Company, "45400000", "5", "V", "1", "2026-02-10", "001", "P5", 0, 999);
            Line(connection, Other, "38100000", "1", "V", "1", "2026-02-10", "001", "P1", 777, 0);
            try
            {
                AccountSheet sheet = AccountSheet.Build(connection, Company, "38100000", "2026-02-01", "2026-02-28");
                Assert.Equal(1000d, sheet.Opening, 2);
                Assert.Equal(2, sheet.Lines.Count);
                // A nap tételei bizonylatszám szerint; az egyenleg halmozott a nyitótól
                Assert.Equal("P2", sheet.Lines[0].Document);
                Assert.Equal("2026-02-05", sheet.Lines[0].Date);
                Assert.Equal(1080d, sheet.Lines[0].Balance, 2);
                Assert.Equal("P3", sheet.Lines[1].Document);
                Assert.Equal(829.5d, sheet.Lines[1].Balance, 2);
                Assert.Equal(80d, sheet.TotalDebit, 2);
                Assert.Equal(250.5d, sheet.TotalCredit, 2);
                Assert.Equal(829.5d, sheet.Closing, 2);

                AccountSheet empty = AccountSheet.Build(connection, Company, "38100000", "2026-04-01", "2026-04-30");
                Assert.Empty(empty.Lines);
                Assert.Equal(799.5d, empty.Opening, 2);
                Assert.Equal(799.5d, empty.Closing, 2);
            }
            finally
            {
                Clean(connection);
            }
        }

        [Fact]
        public void PeriodIsTwoDatesInOrder()
        {
            Assert.True(LedgerPeriod.IsValid("2026-01-01", "2026-12-31"));
            Assert.True(LedgerPeriod.IsValid("2026-02-28", "2026-02-28"));
            Assert.False(LedgerPeriod.IsValid("2026-03-01", "2026-02-28"));
            Assert.False(LedgerPeriod.IsValid("2026-02-30", "2026-03-31"));
            Assert.False(LedgerPeriod.IsValid("2026.01.01", "2026-12-31"));
            Assert.False(LedgerPeriod.IsValid(string.Empty, "2026-12-31"));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void LocateSelectsTheCompanyRow(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            Clean(connection);
            string company = StringTable.Get(-371555574);
            TestDatabase.Insert(connection, StringTable.Get(-371555577), company, Company, StringTable.Get(-371555588), "Első Kft.");
            TestDatabase.Insert(connection, StringTable.Get(-371555577), company, Other, StringTable.Get(-371555588), "Második Kft.");
            try
            {
                // A cégek listája (a PreviewWindow panelje) a cég kódjára áll
                var companies = new ReportRequest(connection, "admin", "IIIII", "V_CEGLISTA", false) { Condition = company + " IN ('Q52', 'R52')" };
                companies.Refresh();
                Assert.Equal(Company, companies.GetValue(company));
                Assert.True(companies.Locate(company, Other));
                Assert.Equal(1, companies.dcx);
                Assert.Equal("Második Kft.", companies.GetValue(StringTable.Get(-371555588)));
                Assert.False(companies.Locate(company, "ZZZ"));
                Assert.Equal(1, companies.dcx);
            }
            finally
            {
                Clean(connection);
            }
        }
    }
}
