using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A dBase tábla (DbfTable): létrehozás minden mezőfajtával, rekordok írása memóval, visszaolvasás;
    /// a törölt rekordot az olvasás átlépi.
    /// </summary>
    public class DbfTableTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "dbf" + Guid.NewGuid().ToString("N"));
        readonly string path;

        public DbfTableTests()
        {
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, "tetelek.dbf");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        // Kód, összeg, dátum, lezárt, megjegyzés (memó)
        static List<DbfField> Fields()
        {
            return new List<DbfField>
            {
                new DbfField { dfy = "KOD", dfz = 'C', dgb = 10 },
                new DbfField { dfy = "OSSZEG", dfz = 'N', dgb = 12, dgc = 2 },
                new DbfField { dfy = "DATUM", dfz = 'D', dgb = 8 },
                new DbfField { dfy = "LEZART", dfz = 'L', dgb = 1 },
                new DbfField { dfy = "MEGJEGYZES", dfz = 'M', dgb = 10 }
            };
        }

        void Create(params string[][] rows)
        {
            var table = new DbfTable(path);
            Assert.True(table.CreateFile(Fields(), DbfKind.DBase));
            Assert.True(table.Open());
            Assert.True(table.CaptureFileBuffer());
            foreach (string[] row in rows)
            {
                Assert.True(table.AppendRecord());
                for (int i = 0; i < 4; i++)
                    Assert.True(table.SetFieldValue(i, row[i]));
                Assert.True(table.WriteCurrentRecord());
                Assert.True(table.WriteMemoField(4, row[4]));
            }
            table.RestoreFileBuffer();
            table.Close();
        }

        List<string[]> ReadAll()
        {
            var rows = new List<string[]>();
            var table = new DbfTable(path);
            Assert.True(table.Reopen());
            while (!table.IsAtEnd())
            {
                rows.Add(new[]
                {
                    table.GetFieldValueByName("KOD"), table.GetFieldValueByName("OSSZEG"), table.GetFieldValueByName("DATUM"),
                    table.GetFieldValueByName("LEZART"), table.ReadMemo(table.GetFieldValueByName("MEGJEGYZES"))
                });
                table.MoveBy(1);
            }
            table.Close();
            return rows;
        }

        [Fact]
        public void RecordsOfEveryFieldKindAreWrittenAsDBaseAndReadBack()
        {
            string[] first = { "A-001", "1234.50", "20260131", "T", "rovid megjegyzes" };
            string[] second = { "B-002", "-7.25", "20251231", "F", new string('x', 700) + "vege" };
            Create(first, second);

            List<string[]> rows = ReadAll();
            Assert.Equal(2, rows.Count);
            Assert.Equal(first, rows[0]);
            Assert.Equal(second, rows[1]);

            // A dBase III fájl: 0x83 (memóval), 2 rekord, fejléchossz, rekordhossz, mezőleírók, 0x0D záró
            byte[] data = File.ReadAllBytes(path);
            Assert.Equal(0x83, data[0]);
            Assert.Equal(2, BitConverter.ToInt32(data, 4));
            short headerLength = BitConverter.ToInt16(data, 8), recordLength = BitConverter.ToInt16(data, 10);
            Assert.Equal(1 + 10 + 12 + 8 + 1 + 10, recordLength);
            Assert.Equal(0x0D, data[32 * 6]);
            Assert.Equal("OSSZEG\0\0\0\0\0N", System.Text.Encoding.ASCII.GetString(data, 64, 12));
            Assert.Equal(12, data[64 + 16]);
            Assert.Equal(2, data[64 + 17]);
            Assert.Equal(headerLength + 2 * recordLength, data.Length);
            Assert.Equal(" B-002     ", System.Text.Encoding.ASCII.GetString(data, headerLength + recordLength, 11));
            Assert.True(File.Exists(Path.Combine(folder, "tetelek.dbt")));
        }

        [Fact]
        public void DeletedRecordIsSkippedWhenReading()
        {
            Create(new[] { "A", "1", "20260101", "T", "egy" }, new[] { "B", "2", "20260102", "F", "ketto" }, new[] { "C", "3", "20260103", "T", "harom" });

            var table = new DbfTable(path);
            Assert.True(table.Open());
            Assert.True(table.CaptureFileBuffer());
            table.MoveBy(1);
            Assert.Equal("B", table.GetFieldValue(0));
            Assert.True(table.Delete());
            table.RestoreFileBuffer();
            Assert.Equal(3, table.GetRecordCount());
            table.Close();

            List<string[]> rows = ReadAll();
            Assert.Equal(new[] { "A", "C" }, rows.ConvertAll(row => row[0]));
            Assert.Equal("harom", rows[1][4]);
        }
    }
}
