using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A folyószámla tételek DBF exportja (ReportExporter2, ReportWindow8) ékezetes szöveggel, DbfTable-lel visszaolvasva;
    /// a program és a felhasználó beállításai (QueryService.ReadOrWriteSetting, UserSetting), ahogy a beállító ablakok és
    /// az évzárás ablak (SettlementWindow) írják és olvassák.
    /// </summary>
    public class SettingsAndLedgerExportTests : IDisposable
    {
        const string Company = "946";
        readonly string folder = Path.Combine(Path.GetTempPath(), "h46" + Guid.NewGuid().ToString("N"));

        public SettingsAndLedgerExportTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        static void Delete(MyConnect connection, string table, string column, string value)
        {
            connection.Execute("DELETE FROM " + table + " WHERE " + column + " = @" + column, new List<QueryParameter> { new QueryParameter { Name = column, Value = value } }, null);
        }

        static void Cleanup(MyConnect connection)
        {
            Delete(connection, "T001", "T001_01", Company);
            Delete(connection, "T171", "T171_17", Company);
            Delete(connection, "PARTNEREK", "PARTNEREK_01", Company);
            Delete(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", Company);
            Delete(connection, "T103", "T103_01", Company);
        }

        // Egy cég, egy vevő számla, két vevő (ékezetes nevek); két számla: a nyitott 1000-ről, a kiegyenlített 500-ról és a fizetése
        static void Ledger(MyConnect connection)
        {
            Cleanup(connection);
            TestDatabase.Insert(connection, "T103", "T103_01", Company, "T103_02", "Őrségi Tűzifa Kft.");
            TestDatabase.Insert(connection, "SZAMLATUKOR", "SZAMLATUKOR_01", Company, "SZAMLATUKOR_02", "31100000", "SZAMLATUKOR_03", "Belföldi vevők");
            TestDatabase.Insert(connection, "PARTNEREK", "PARTNEREK_01", Company, "PARTNEREK_02", "00012", "PARTNEREK_03", "Kőműves Ödön");
            TestDatabase.Insert(connection, "PARTNEREK", "PARTNEREK_01", Company, "PARTNEREK_02", "00013", "PARTNEREK_03", "Szűcs Árpád");
            TestDatabase.Insert(connection, "T171", "T171_17", Company, "T171_01", "V", "T171_02", "0000001", "T171_04", "00012", "T171_11", "1000", "T171_13", "0", "T171_16", "01");
            TestDatabase.Insert(connection, "T171", "T171_17", Company, "T171_01", "V", "T171_02", "0000002", "T171_04", "00013", "T171_11", "500", "T171_13", "500", "T171_16", "02");
            TestDatabase.Insert(connection, "T001", "T001_01", Company, "T001_02", "31100000", "T001_03", "0000001", "T001_04", "V", "T001_05", "1",
                "T001_06", "1000", "T001_07", "0", "T001_09", "2026-01-15", "T001_11", "SZ-2026/1", "T001_12", "Árvíztűrő tükörfúrógép", "T001_23", "2026-02-15");
            TestDatabase.Insert(connection, "T001", "T001_01", Company, "T001_02", "31100000", "T001_03", "0000002", "T001_04", "V", "T001_05", "1",
                "T001_06", "500", "T001_07", "0", "T001_09", "2026-01-20", "T001_11", "SZ-2026/2", "T001_12", "Őszi árú", "T001_23", "2026-03-20");
            TestDatabase.Insert(connection, "T001", "T001_01", Company, "T001_02", "31100000", "T001_03", "0000002", "T001_04", "V", "T001_05", "2",
                "T001_06", "0", "T001_07", "500", "T001_09", "2026-01-25", "T001_11", "SZ-2026/2", "T001_12", "Fizetés", "T001_23", "2026-03-20");
        }

        static ReportExporter2 Exporter()
        {
            return new ReportExporter2
            {
                Company = Company, Kind = "V", AccountFrom = "10000000", AccountTo = "99999999", PartnerFrom = "00001", PartnerTo = "99999",
                DateFrom = new DateTime(2026, 1, 1), DateTo = new DateTime(2026, 12, 31)
            };
        }

        // A tábla minden rekordja: mezőnév -> érték
        static List<Dictionary<string, string>> Read(string path, params string[] fields)
        {
            var rows = new List<Dictionary<string, string>>();
            var table = new DbfTable(path);
            Assert.True(table.Reopen());
            while (!table.IsAtEnd())
            {
                var row = new Dictionary<string, string>();
                foreach (string field in fields)
                    row[field] = table.GetFieldValueByName(field);
                rows.Add(row);
                table.MoveBy(1);
            }
            table.Close();
            return rows;
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void LedgerRowsWithAccentedTextAreExportedToDbfAndReadBack(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            try
            {
                Ledger(connection);
                string path = Path.Combine(folder, "tetelek.dbf");
                ReportExporter2 exporter = Exporter();
                exporter.Names = true;
                Assert.Equal(3, exporter.Write(path));

                List<Dictionary<string, string>> rows = Read(path, "CEG", "SZAMLA", "PARTNER", "BIZONYLAT", "SZAMLASZAM", "SZOVEG", "TELJESITES", "HATARIDO", "TARTOZIK", "KOVETEL", "SOR", "CEGNEV", "SZAMLANEV", "PARTNERNEV");
                Assert.Equal(3, rows.Count);
                Assert.Equal(new[] { "0000001", "0000002", "0000002" }, rows.ConvertAll(r => r["BIZONYLAT"]));
                Dictionary<string, string> first = rows[0];
                Assert.Equal(Company, first["CEG"]);
                Assert.Equal("31100000", first["SZAMLA"]);
                Assert.Equal("00012", first["PARTNER"]);
                Assert.Equal("SZ-2026/1", first["SZAMLASZAM"]);
                Assert.Equal("Árvíztűrő tükörfúrógép", first["SZOVEG"]);
                Assert.Equal("20260115", first["TELJESITES"]);
                Assert.Equal("20260215", first["HATARIDO"]);
                Assert.Equal("1000.00", first["TARTOZIK"]);
                Assert.Equal("0.00", first["KOVETEL"]);
                Assert.Equal("T", first["SOR"]);
                Assert.Equal("Őrségi Tűzifa Kft.", first["CEGNEV"]);
                Assert.Equal("Belföldi vevők", first["SZAMLANEV"]);
                Assert.Equal("Kőműves Ödön", first["PARTNERNEV"]);
                Assert.Equal("Őszi árú", rows[1]["SZOVEG"]);
                Assert.Equal("500.00", rows[2]["KOVETEL"]);

                // Egy betű egy bájt (1250-es kódlap): minden rekord a fejléc szerinti hosszú, a fájl hossza pontos
                byte[] data = File.ReadAllBytes(path);
                Assert.Equal(3, BitConverter.ToInt32(data, 4));
                short headerLength = BitConverter.ToInt16(data, 8), recordLength = BitConverter.ToInt16(data, 10);
                Assert.Equal(1 + 3 + 8 + 5 + 10 + 30 + 40 + 8 + 8 + 15 + 15 + 1 + 50 + 50 + 50, recordLength);
                Assert.Equal(headerLength + 3 * recordLength, data.Length);
                int text = headerLength + 1 + 3 + 8 + 5 + 10 + 30;
                Assert.Equal(new byte[] { 0xC1, (byte)'r', (byte)'v', 0xED, (byte)'z', (byte)'t', 0xFB, (byte)'r', 0xF5 }, new ArraySegment<byte>(data, text, 9).ToArray());
            }
            finally
            {
                Cleanup(connection);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ExportFiltersOpenItemsDueDateAndOwnersAndAddsSums(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            try
            {
                Ledger(connection);
                string path = Path.Combine(folder, "nyitott.dbf");

                // Nyitott tételek: csak az első számla, részösszeggel (számlánként) és végösszeggel
                ReportExporter2 exporter = Exporter();
                exporter.State = 0;
                exporter.Subtotals = true;
                exporter.Totals = true;
                Assert.Equal(3, exporter.Write(path));
                List<Dictionary<string, string>> rows = Read(path, "SZAMLA", "BIZONYLAT", "TARTOZIK", "SOR");
                Assert.Equal(new[] { "T", "R", "O" }, rows.ConvertAll(r => r["SOR"]));
                Assert.Equal("0000001", rows[0]["BIZONYLAT"]);
                Assert.Equal("31100000", rows[1]["SZAMLA"]);
                Assert.Equal(new[] { "1000.00", "1000.00", "1000.00" }, rows.ConvertAll(r => r["TARTOZIK"]));

                // Kiegyenlített tételek, összevonva számla és partner szerint: a második számla két sora egy sor
                exporter = Exporter();
                exporter.State = 1;
                exporter.Grouped = true;
                Assert.Equal(1, exporter.Write(path));
                rows = Read(path, "PARTNER", "BIZONYLAT", "TARTOZIK", "KOVETEL");
                Assert.Equal("00013", rows[0]["PARTNER"]);
                Assert.Equal(string.Empty, rows[0]["BIZONYLAT"]);
                Assert.Equal("500.00", rows[0]["TARTOZIK"]);
                Assert.Equal("500.00", rows[0]["KOVETEL"]);

                // Fizetési határidő a fordulónapig; a kijelölt tulajdonosok bizonylatai; partner szerinti rendezés
                exporter = Exporter();
                exporter.DueDate = new DateTime(2026, 2, 28);
                Assert.Equal(1, exporter.Write(path));
                exporter = Exporter();
                exporter.Owners = new List<string> { "02" };
                exporter.ByPartner = true;
                Assert.Equal(2, exporter.Write(path));
                Assert.Equal(new[] { "00013", "00013" }, Read(path, "PARTNER").ConvertAll(r => r["PARTNER"]));
                exporter.Owners = new List<string>();
                Assert.Equal(0, exporter.Write(path));
            }
            finally
            {
                Cleanup(connection);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ProgramSettingWrittenLikeTheSettingsWindowIsReadBack(string engine)
        {
            QueryService service = TestDatabase.Service(engine);
            const string key = "TESZT_JEGYZETEK";
            // A beállító ablak (SettingsWindow.WriteSetting) a meglévő sort írja át: ReadFieldAndUpdate
            service.SaveRecordFields(key, "C", string.Empty, "Jegyzetek (teszt)");
            service.ReadFieldAndUpdate(null, key, "Évvégi zárás előtt: leltár, áfa-egyeztetés");
            Assert.Equal("Évvégi zárás előtt: leltár, áfa-egyeztetés", service.ReadOrWriteSetting(key, null, null));

            // Az InfoWindow írása: az eredmény a korábbi érték, utána az új olvasható mindkét úton
            Assert.Equal("Évvégi zárás előtt: leltár, áfa-egyeztetés", service.ReadOrWriteSetting(key, "Kész.", null));
            Assert.Equal("Kész.", service.ReadFieldAndUpdate(null, key, null));
            // A választó ablak (ItemPickerDialog) a SaveRecordFields-szel írja át: az eredmény a korábbi érték
            Assert.Equal("Kész.", service.SaveRecordFields(key, "C", "2", null));
            Assert.Equal("2", service.SaveRecordFields(key, null, null, null));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void UserSettingKeepsTheSettlementListOfEachUser(string engine)
        {
            QueryService service = TestDatabase.Service(engine);
            string userKey = StringTable.Get(-371586104);
            object previousUser = Formatter.GetGlobal(userKey);
            const string key = "TESZT_ZARAS_CEGEK";
            try
            {
                // Ahogy a SettlementWindow menti (Window_Unloaded) és betölti (Load_Stack) a cégek listáját
                var stack = new List<LedgerRow>
                {
                    new LedgerRow { t103_01 = "081", t103_02 = "Első Kft.", t002_02Start = "10000000", t002_02End = "99999999", t002_02Ellenszamla = "492", Checked = true },
                    new LedgerRow { t103_01 = "082", t103_02 = "Második Kft.", t002_02Start = "10000000", t002_02End = "49999999", t002_02Ellenszamla = "492", t002_02Eredmeny = "419" }
                };
                Formatter.SetGlobal(userKey, "h46elso");
                Assert.Equal(string.Empty, service.UserSetting(key, null, null));
                service.UserSetting(key, JsonConvert.SerializeObject(stack), null);

                Formatter.SetGlobal(userKey, "h46masodik");
                Assert.Equal(string.Empty, service.UserSetting(key, null, null));

                Formatter.SetGlobal(userKey, "h46elso");
                IList<LedgerRow> read = JsonConvert.DeserializeObject<IList<LedgerRow>>(service.UserSetting(key, null, null), new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                Assert.Equal(2, read.Count);
                Assert.Equal("Második Kft.", read[1].t103_02);
                Assert.Equal("419", read[1].t002_02Eredmeny);
                Assert.True(read[0].Checked);
                Assert.False(read[1].Checked);
            }
            finally
            {
                Formatter.SetGlobal(userKey, previousUser);
            }
        }
    }
}
