using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using PdfSharp.Drawing;
using UglyToad.PdfPig;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A nyomtatási motor fájlja WPF nélkül: a kimutatás lapjai úgy, ahogy a kimutatások írják (a sor a lap
    /// alján túl új lapot kér, a fejléc-eljárás a fejlécet rajzolja), visszaolvasva.
    /// </summary>
    public class PrintTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "fokonyv-print-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>A kimutatás a hívók módján (ReportWindow11): a sor 999-ről indul, a lap alján új lap, a
        /// fejléc-eljárás lapszámot ír és a fejlécet rajzolja; a végén lezárás, lapszámozás, mentés</summary>
        static PageWriter Report(ShowMode p_Output, string p_Folder, string p_File, int p_Rows)
        {
            ReportLayout layout = new ReportLayout { Row = 999, RowHeight = 4, PageWidth = 285, PageHeight = 195, Title = "Devizás számlalap", Company = "Minta Kft." };
            layout.Columns.Add(new ColumnDefinition { Left = 1d, Right = 40d, Desc = "Számla" });
            layout.Columns.Add(new ColumnDefinition { Left = 40d, Right = 80d, Desc = "Egyenleg", AlignmentValue = 1 });
            PageWriter writer = null;
            writer = new PageWriter(layout.Title, ReportKind.Normal, FontUnit.Millimeter, () =>
            {
                layout.PageNumber++;
                layout.PageText = layout.PageNumber + ". oldal";
                writer.DrawHeader(layout);
            }, PageSetting.Landscape, p_Output, layout.PageWidth, p_Folder, p_File);
            TextStyle style = new TextStyle { Name = "Arial", Size = writer.ToFontSize(8d), Font = writer.CreateFont("Arial", false, false, false) };
            for (int i = 1; i <= p_Rows; i++)
            {
                if (layout.Row > layout.PageHeight - layout.RowHeight)
                    writer.NewPage();
                writer.Write(new CellBox { Left = 1d, Top = layout.Row, Right = 40d, Bottom = layout.Row + layout.RowHeight }, "Sor " + i, style, XColors.Black, 0);
                writer.Write(new CellBox { Left = 40d, Top = layout.Row, Right = 80d, Bottom = layout.Row + layout.RowHeight }, (i * 1000).ToString(), style, XColors.Black, 1);
                layout.Row += layout.RowHeight;
            }
            writer.ClosePage();
            writer.NumberPages();
            writer.Save();
            return writer;
        }

        [Fact]
        public void RowsOverflowingAPageContinueOnANewPageWithItsHeader()
        {
            PageWriter writer = Report(ShowMode.Document, folder, "kimutatas.pdf", 60);
            Assert.Equal(2, writer.PageCount());
            using (PdfDocument pdf = PdfDocument.Open(Path.Combine(folder, "kimutatas.pdf")))
            {
                Assert.Equal(2, pdf.NumberOfPages);
                string first = string.Join(" ", pdf.GetPage(1).GetWords().Select(w => w.Text));
                string second = string.Join(" ", pdf.GetPage(2).GetWords().Select(w => w.Text));
                Assert.Contains("Devizás", first);
                Assert.Contains("Egyenleg", first);
                Assert.Contains("1. oldal", first);
                Assert.Contains("Sor 1 ", first);
                Assert.Contains("1/2", first);
                Assert.Contains("2. oldal", second);
                Assert.Contains("Egyenleg", second);
                Assert.Contains("Sor 60", second);
                // a lap aljára nem fért sor a következő lap első sora
                int lastOnFirst = Enumerable.Range(1, 60).Last(i => first.Contains("Sor " + i + " "));
                Assert.Contains("Sor " + (lastOnFirst + 1) + " ", second);
                Assert.DoesNotContain("Sor " + (lastOnFirst + 1) + " ", first);
            }
        }

        [Fact]
        public void AnEmptyReportWritesNoFileAndHasNoPages()
        {
            PageWriter writer = Report(ShowMode.Document, folder, "ures.pdf", 0);
            Assert.Equal(0, writer.PageCount());
            Assert.False(File.Exists(Path.Combine(folder, "ures.pdf")));
        }

        [Fact]
        public void TheSpreadsheetChoiceWritesTheCellsIntoRowsAndColumns()
        {
            Report(ShowMode.Spreadsheet, folder, "kimutatas.xlsx", 3);
            using (XLWorkbook book = new XLWorkbook(Path.Combine(folder, "kimutatas.xlsx")))
            {
                IXLWorksheet sheet = book.Worksheets.First();
                IXLCell caption = sheet.CellsUsed().First(c => c.GetString() == "Egyenleg");
                IXLCell label = sheet.CellsUsed().First(c => c.GetString() == "Sor 3");
                Assert.Equal(3000d, sheet.Cell(label.Address.RowNumber, caption.Address.ColumnNumber).GetDouble());
            }
        }
    }
}
