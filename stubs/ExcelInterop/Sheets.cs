// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el): egy munkafüzet
// munkalapjai, csak a Főkönyv által hívott tagokkal.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A munkafüzet munkalapjai; egy új munkafüzetnek egy munkalapja van (Sheet1)</summary>
    public class Sheets
    {
        internal readonly List<Worksheet> Items = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            Items.Add(new Worksheet(workbook, "Sheet1"));
        }

        /// <summary>Egy munkalap a sorszámával (1-től) vagy a nevével</summary>
        public object this[object Index]
        {
            get
            {
                if (Index is string name)
                    return Items.Find(sheet => string.Equals(sheet.Name, name, StringComparison.OrdinalIgnoreCase))
                        ?? throw new ArgumentOutOfRangeException(nameof(Index));
                int number = Convert.ToInt32(Index);
                if (number < 1 || number > Items.Count)
                    throw new ArgumentOutOfRangeException(nameof(Index));
                return Items[number - 1];
            }
        }
    }
}
