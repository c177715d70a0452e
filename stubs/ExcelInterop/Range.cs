// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el): egy munkalap
// cellatartománya (a helyettesítőben mindig az egész munkalap), csak a Főkönyv által hívott tagokkal.
using System;
using System.Globalization;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A munkalap cellái (Cells) vagy oszlopai (Columns)</summary>
    public class Range
    {
        private readonly Worksheet sheet;

        internal Range(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>Egy cella értékének beírása: Cells[sor, oszlop] = érték (1-től számozva)</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            set
            {
                int row = Convert.ToInt32(RowIndex, CultureInfo.InvariantCulture);
                int column = Convert.ToInt32(ColumnIndex, CultureInfo.InvariantCulture);
                if (row < 1 || column < 1)
                    throw new ArgumentOutOfRangeException(row < 1 ? nameof(RowIndex) : nameof(ColumnIndex));
                sheet.SetValue(row, column, value);
            }
        }

        /// <summary>Az oszlopok szélessége a leghosszabb szövegükhöz (pontban, kb. 5,5 pont egy karakter)</summary>
        public object AutoFit()
        {
            sheet.ColumnWidths.Clear();
            foreach (var row in sheet.Rows)
                foreach (var cell in row.Value)
                {
                    string text = Convert.ToString(cell.Value, CultureInfo.InvariantCulture) ?? string.Empty;
                    double width = Math.Min(409, 10 + 5.5 * text.Length);
                    if (!sheet.ColumnWidths.TryGetValue(cell.Key, out double current) || width > current)
                        sheet.ColumnWidths[cell.Key] = width;
                }
            sheet.Workbook.Changed = true;
            return true;
        }
    }
}
