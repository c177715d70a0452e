using System;
using System.Collections.Generic;
using System.IO;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A lista exportjának részei WPF nélkül: a lista oszlopai adattípussal és a cellák szövege; az exportok szövegfájljainak
    /// kódlapja (BufferedFile).
    /// </summary>
    public class ExportTests
    {
        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void ListColumnsHaveTheirTypesAndCellsTheirText(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            TestDatabase.Insert(connection, "ARFOLYAMOK", "ARFOLYAMOK_01", "EUR", "ARFOLYAMOK_02", "MNB", "ARFOLYAMOK_03", "2024-01-31", "ARFOLYAMOK_04", 389.5);
            try
            {
                var rates = new ReportRequest(connection, "admin", "IIIII", "V_ARFOLYAMOK", false);
                Assert.Equal(5, rates.Columns.Count);
                ListColumn date = rates.Columns.Find(c => c.Field == "ARFOLYAMOK_03");
                Assert.Equal("D", date.DataType);
                Assert.Equal("Dátum", date.Header);
                Assert.Equal("N", rates.Columns.Find(c => c.Field == "ARFOLYAMOK_04").DataType);
                Assert.Equal("C", rates.Columns.Find(c => c.Field == "ARFOLYAMOK_01").DataType);
                var record = connection.ReadRecords("SELECT * FROM V_ARFOLYAMOK WHERE ARFOLYAMOK_01 = 'EUR'", new List<QueryParameter>())[0];
                Assert.Equal("2024-01-31", rates.FormatCell(record, "ARFOLYAMOK_03"));
                Assert.Equal(389.5, double.Parse(rates.FormatCell(record, "ARFOLYAMOK_04"), System.Globalization.CultureInfo.InvariantCulture));
                Assert.Equal(string.Empty, rates.FormatCell(record, "NINCS_ILYEN"));
            }
            finally
            {
                connection.Execute("DELETE FROM ARFOLYAMOK WHERE ARFOLYAMOK_01 = 'EUR' AND ARFOLYAMOK_02 = 'MNB'", new List<QueryParameter>(), null);
            }
        }

        /// <summary>A szövegfájlok (a 65-ös áfabevallás lapjai, a kimutatások exportja) a magyar Windows kódlapján (1250), ahogy az eredeti program írta</summary>
        [Fact]
        public void TextFilesAreWrittenInTheHungarianWindowsCodePage()
        {
            string path = Path.Combine(Path.GetTempPath(), "fokonyv-" + Guid.NewGuid().ToString("N") + ".imp");
            string text = "Árvíztűrő tükörfúrógép";
            var file = new BufferedFile(path, 512);
            Assert.True(file.Open(FileMode.Create));
            Assert.True(file.Write(text, 0, text.Length));
            file.Close();
            try
            {
                byte[] data = File.ReadAllBytes(path);
                Assert.Equal(text.Length, data.Length);
                Assert.Equal(text, System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1250).GetString(data));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
