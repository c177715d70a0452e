using System;
using System.Collections.Generic;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A pénztárbizonylat könyvelésének szabályai WPF nélkül (CashVoucherPosting, amelyet az EntryEditWindow
    /// PostDocument és PostLine függvénye hív): a könyvelési tételek a bizonylat tételeiből, a bevétel és a kiadás
    /// oldala, a bruttó és a nettó összeg, és a könyvelés az adatbázisban, amely a tételek változását követi.
    /// </summary>
    public class CashVoucherPostingTests
    {
        static CashVoucherPosting.VoucherLine Line(string number, double amount, string account, double vat, string vatAccount, bool gross)
        {
            return new CashVoucherPosting.VoucherLine { LineNumber = number, Date = new DateTime(2026, 3, 2), Text = "Tétel " + number, Amount = amount, Account = account, VatAmount = vat, VatCode = vat != 0d ? "27" : string.Empty, VatAccount = vatAccount, Gross = gross };
        }

        [Fact]
        public void ReceiptDebitsTheCashDeskWithTheNetAmountAndTheVatOnTop()
        {
            List<CashVoucherPosting.PostingRow> rows = CashVoucherPosting.Rows("BE", "38100000", new[] { Line("000001", 1000d, "91100000", 270d, "46700000", false) });

            Assert.Equal(4, rows.Count);
            Assert.Equal(new[] { 1, 1, 2, 2 }, rows.ConvertAll(r => r.Entry).ToArray());
            Assert.Equal(new[] { "T", "K", "T", "K" }, rows.ConvertAll(r => r.Side).ToArray());
            Assert.Equal(new[] { "38100000", "91100000", "38100000", "46700000" }, rows.ConvertAll(r => r.Account).ToArray());
            Assert.Equal(new[] { "91100000", "38100000", "46700000", "38100000" }, rows.ConvertAll(r => r.CounterAccount).ToArray());
            Assert.Equal(new[] { 1000d, 1000d, 270d, 270d }, rows.ConvertAll(r => r.Amount).ToArray());
            Assert.Equal(new[] { string.Empty, string.Empty, "27", "27" }, rows.ConvertAll(r => r.VatCode).ToArray());
        }

        [Fact]
        public void ZeroPartsAreNotPostedAndNumbersFollowTheDeskAndSerial()
        {
            Assert.Empty(CashVoucherPosting.Rows("BE", "38100000", new[] { Line("000001", 0d, "91100000", 0d, string.Empty, false) }));
            Assert.Equal(2, CashVoucherPosting.Rows("BE", "38100000", new[] { Line("000001", 270d, "91100000", 270d, "46700000", true) }).Count);

            Assert.Equal("P01/000012", CashVoucherPosting.DocumentNumber(" P01", "000012 "));
            Assert.Equal("000001", CashVoucherPosting.NextSerial(string.Empty, 6));
            Assert.Equal("000013", CashVoucherPosting.NextSerial("000012", 6));
            Assert.Equal("302", CashVoucherPosting.NextSerial("301", 1));
        }

        static void Clean(MyConnect connection, string company)
        {
            var parameters = new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } };
            foreach (string sql in new[] { "DELETE FROM T136 WHERE T136_22 = @C", "DELETE FROM BIZONYLATTETELEK WHERE BIZONYLATTETELEK_01 = @C", "DELETE FROM NYOMTATVANYSOR WHERE NYOMTATVANYSOR_01 = @C", "DELETE FROM KODLISTA WHERE KODLISTA_01 = @C", "DELETE FROM T103 WHERE T103_01 = @C" })
                connection.Execute(sql, parameters, null);
        }

        static void Voucher(MyConnect connection, string company, string deskAccount)
        {
            TestDatabase.Insert(connection, "T103", "T103_01", company, "T103_02", "Pénztáras Kft.", "T103_03", "HUF");
            TestDatabase.Insert(connection, "KODLISTA", "KODLISTA_01", company, "KODLISTA_02", "P01", "KODLISTA_03", "Házipénztár", "KODLISTA_05", deskAccount);
            TestDatabase.Insert(connection, "NYOMTATVANYSOR", "NYOMTATVANYSOR_01", company, "NYOMTATVANYSOR_02", "P01", "NYOMTATVANYSOR_03", "000001", "NYOMTATVANYSOR_04", "KI", "NYOMTATVANYSOR_05", "N");
            // Az első tétel bruttó (az áfát tartalmazza), a második nettó, áfa nélkül
            foreach (string[] line in new[] { new[] { "000001", "1270", "52100000", "270", "46600000", "I" }, new[] { "000002", "500", "52900000", "0", "", "N" } })
                TestDatabase.Insert(connection, "BIZONYLATTETELEK", "BIZONYLATTETELEK_01", company, "BIZONYLATTETELEK_02", "P01", "BIZONYLATTETELEK_03", "000001", "BIZONYLATTETELEK_04", line[0],
                    "BIZONYLATTETELEK_06", line[3] == "0" ? "     " : "27", "BIZONYLATTETELEK_07", "Kiadás " + line[0], "BIZONYLATTETELEK_08", line[1], "BIZONYLATTETELEK_09", line[2],
                    "BIZONYLATTETELEK_10", line[3], "BIZONYLATTETELEK_11", line[4], "BIZONYLATTETELEK_25", "2026-03-02", "BIZONYLATTETELEK_26", line[5]);
        }

        static List<string> Postings(MyConnect connection, string company)
        {
            var rows = new List<string>();
            MyQuery query = connection.AddQuery("SELECT * FROM T136 WHERE T136_22 = @T136_22 ORDER BY T136_03, T136_21", new List<QueryParameter> { new QueryParameter { Name = "T136_22", Value = company } }, true);
            for (; query.Status; query.Skip())
                rows.Add(string.Join("|", query.FieldGet("T136_01"), query.FieldGet("T136_02"), query.FieldGet("T136_03"), query.FieldGet("T136_07"), query.FieldGet("T136_08"),
                    query.FieldGetDouble("T136_10").ToString(System.Globalization.CultureInfo.InvariantCulture), query.FieldGetDouble("T136_26").ToString(System.Globalization.CultureInfo.InvariantCulture),
                    query.FieldGet("T136_04"), query.FieldGet("T136_14"), query.FieldGet("T136_38"), query.FieldGet("T136_39"), query.FieldGet("T136_40")));
            query.FreeQuery();
            return rows;
        }

        /// <summary>Könyvelés egy tranzakcióban; hibánál visszavonva</summary>
        static void PostInTransaction(MyConnect connection, string company)
        {
            QueryOptions transaction = connection.BeginTransaction();
            string error;
            bool posted = CashVoucherPosting.Post(connection, company, "P01", "000001", false, transaction, out error);
            string lastError = connection.LastError;
            if (posted)
                Assert.True(connection.Commit(transaction));
            else
                connection.Rollback(transaction);
            Assert.True(posted, error + " " + lastError);
        }

        static string Value(MyConnect connection, string sql, string company)
        {
            MyQuery query = connection.AddQuery(sql, new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } }, true);
            string value = query.FieldGet(0);
            query.FreeQuery();
            return value;
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void PostingWritesBalancedEntriesAndMarksTheVoucherAndItsLines(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string company = engine == TestDatabase.Sqlite ? "511" : "512";
            Clean(connection, company);
            try
            {
                Voucher(connection, company, "38100000");
                PostInTransaction(connection, company);

                Assert.Equal(new[]
                {
                    "PT|P01/000001|000001|T|52100000|1000|0|2026-03-02||PT|P01/000001|000001",
                    "PT|P01/000001|000001|K|38100000|0|1000|2026-03-02||PT|P01/000001|000001",
                    "PT|P01/000001|000002|T|46600000|270|0|2026-03-02||PT|P01/000001|000001",
                    "PT|P01/000001|000002|K|38100000|0|270|2026-03-02||PT|P01/000001|000001",
                    "PT|P01/000001|000003|T|52900000|500|0|2026-03-02||PT|P01/000001|000002",
                    "PT|P01/000001|000003|K|38100000|0|500|2026-03-02||PT|P01/000001|000002"
                }, Postings(connection, company).ToArray());
                Assert.Equal("I", Value(connection, "SELECT NYOMTATVANYSOR_05 FROM NYOMTATVANYSOR WHERE NYOMTATVANYSOR_01 = @C", company));
                Assert.Equal("2", Value(connection, "SELECT COUNT(*) FROM BIZONYLATTETELEK WHERE BIZONYLATTETELEK_01 = @C AND BIZONYLATTETELEK_05 = 'P01/000001'", company));

                // Újrakönyvelés: a régi tételek helyére kerülnek az újak, nem duplázódnak
                PostInTransaction(connection, company);
                Assert.Equal(6, Postings(connection, company).Count);
            }
            finally
            {
                Clean(connection, company);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void PostingFollowsAChangedOrDeletedLineAndKeepsTheLinkedInvoice(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string company = engine == TestDatabase.Sqlite ? "513" : "514";
            Clean(connection, company);
            try
            {
                Voucher(connection, company, "38100000");
                PostInTransaction(connection, company);
                string error;
                connection.Execute("UPDATE T136 SET T136_14 = 'SZ-2026/7' WHERE T136_22 = @C", new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } }, null);

                // Nem könyvelt bizonylat (vagy üres könyvelési szám): nincs teendő
                Assert.True(CashVoucherPosting.Repost(connection, company, "P01", "P01/000001", false, true, null, out error));
                Assert.True(CashVoucherPosting.Repost(connection, company, "P01", string.Empty, true, true, null, out error));
                Assert.Equal(6, Postings(connection, company).Count);

                // Az első tétel módosítása (a RecordEditPage menti, a tranzakciójában hívja a PostLine-t)
                QueryOptions transaction = connection.BeginTransaction();
                connection.Execute("UPDATE BIZONYLATTETELEK SET BIZONYLATTETELEK_08 = 2540, BIZONYLATTETELEK_10 = 540 WHERE BIZONYLATTETELEK_01 = @C AND BIZONYLATTETELEK_04 = '000001'", new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } }, transaction);
                bool reposted = CashVoucherPosting.Repost(connection, company, "P01", "P01/000001", true, true, transaction, out error);
                if (reposted)
                    Assert.True(connection.Commit(transaction));
                else
                    connection.Rollback(transaction);
                Assert.True(reposted, error);
                List<string> rows = Postings(connection, company);
                Assert.Equal(6, rows.Count);
                Assert.Equal("PT|P01/000001|000001|T|52100000|2000|0|2026-03-02|SZ-2026/7|PT|P01/000001|000001", rows[0]);
                Assert.Equal("PT|P01/000001|000002|K|38100000|0|540|2026-03-02|SZ-2026/7|PT|P01/000001|000001", rows[3]);

                // Kapcsolat nélkül a számlaszám nem marad meg
                Assert.True(CashVoucherPosting.Repost(connection, company, "P01", "P01/000001", true, false, null, out error), error);
                Assert.Equal("PT|P01/000001|000001|T|52100000|2000|0|2026-03-02||PT|P01/000001|000001", Postings(connection, company)[0]);

                // A tételek törlése után a könyvelés is törlődik
                connection.Execute("DELETE FROM BIZONYLATTETELEK WHERE BIZONYLATTETELEK_01 = @C AND BIZONYLATTETELEK_04 = '000001'", new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } }, null);
                Assert.True(CashVoucherPosting.Repost(connection, company, "P01", "P01/000001", true, false, null, out error), error);
                Assert.Equal(2, Postings(connection, company).Count);
                connection.Execute("DELETE FROM BIZONYLATTETELEK WHERE BIZONYLATTETELEK_01 = @C", new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } }, null);
                Assert.True(CashVoucherPosting.Repost(connection, company, "P01", "P01/000001", true, false, null, out error), error);
                Assert.Empty(Postings(connection, company));
            }
            finally
            {
                Clean(connection, company);
            }
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void PostingNeedsTheCashDeskAccountAndTheLineAccounts(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            string company = engine == TestDatabase.Sqlite ? "515" : "516";
            Clean(connection, company);
            try
            {
                Voucher(connection, company, string.Empty);
                string error;
                Assert.False(CashVoucherPosting.Post(connection, company, "P01", "000001", false, null, out error));
                Assert.Equal("Hiba_PenztarSzamlaNincs", error);
                Assert.False(CashVoucherPosting.Post(connection, company, "P01", "000009", false, null, out error));
                Assert.Equal("Hiba_BizonylatNincs", error);

                connection.Execute("UPDATE KODLISTA SET KODLISTA_05 = '38100000' WHERE KODLISTA_01 = @C", new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } }, null);
                connection.Execute("UPDATE BIZONYLATTETELEK SET BIZONYLATTETELEK_11 = NULL WHERE BIZONYLATTETELEK_01 = @C", new List<QueryParameter> { new QueryParameter { Name = "C", Value = company } }, null);
                Assert.False(CashVoucherPosting.Post(connection, company, "P01", "000001", false, null, out error));
                Assert.Equal("Hiba_SzamlaUres", error);
                Assert.Empty(Postings(connection, company));
                Assert.Equal("N", Value(connection, "SELECT NYOMTATVANYSOR_05 FROM NYOMTATVANYSOR WHERE NYOMTATVANYSOR_01 = @C", company));
            }
            finally
            {
                Clean(connection, company);
            }
        }
    }
}
