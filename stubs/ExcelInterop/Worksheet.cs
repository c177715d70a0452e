// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el): egy munkalap,
// csak a Főkönyv által hívott tagokkal. A cellák értékei a memóriában vannak, a munkafüzet SaveAs-a írja ki őket.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Egy munkalap: a cellái és az oszlopai</summary>
    public class Worksheet
    {
        /// <summary>A kitöltött cellák soronként (sor -> oszlop -> érték), 1-től számozva</summary>
        internal readonly SortedDictionary<int, SortedDictionary<int, object>> Rows = new SortedDictionary<int, SortedDictionary<int, object>>();
        /// <summary>Az oszlopok szélessége pontban (az AutoFit állítja be)</summary>
        internal readonly SortedDictionary<int, double> ColumnWidths = new SortedDictionary<int, double>();
        internal readonly Workbook Workbook;
        internal readonly string Name;

        internal Worksheet(Workbook workbook, string name)
        {
            Workbook = workbook;
            Name = name;
            Cells = new Range(this);
            Columns = new Range(this);
        }

        /// <summary>A munkalap összes cellája: Cells[sor, oszlop] = érték</summary>
        public Range Cells { get; }

        /// <summary>A munkalap összes oszlopa: Columns.AutoFit()</summary>
        public Range Columns { get; }

        internal void SetValue(int row, int column, object value)
        {
            if (!Rows.TryGetValue(row, out SortedDictionary<int, object> cells))
                Rows[row] = cells = new SortedDictionary<int, object>();
            if (value == null)
                cells.Remove(column);
            else
                cells[column] = value;
            Workbook.Changed = true;
        }
    }
}
