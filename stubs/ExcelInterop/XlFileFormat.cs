// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el): a mentés formája,
// csak a Főkönyv által használt értékkel.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A munkafüzet fájlformája a SaveAs-ban</summary>
    public enum XlFileFormat
    {
        /// <summary>A szokásos Excel-munkafüzet (a helyettesítő XML-táblázatot ír)</summary>
        xlWorkbookNormal = -4143,
    }
}
