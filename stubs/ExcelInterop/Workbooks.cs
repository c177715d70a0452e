// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el): a megnyitott
// munkafüzetek gyűjteménye, csak a Főkönyv által hívott tagokkal.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Az alkalmazás megnyitott munkafüzetei</summary>
    public class Workbooks
    {
        private readonly List<Workbook> items = new List<Workbook>();

        internal Workbooks()
        {
        }

        /// <summary>Új, üres munkafüzet egy munkalappal (a sablont a helyettesítő nem olvassa)</summary>
        public Workbook Add(object Template)
        {
            Workbook workbook = new Workbook(this);
            items.Add(workbook);
            return workbook;
        }

        internal void Remove(Workbook workbook)
        {
            items.Remove(workbook);
        }

        internal void CloseAll()
        {
            foreach (Workbook workbook in items.ToArray())
                workbook.Close(false, System.Type.Missing, System.Type.Missing);
        }
    }
}
