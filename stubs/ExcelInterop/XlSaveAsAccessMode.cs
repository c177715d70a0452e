// A Microsoft.Office.Interop.Excel interop szerelvény helyettesítője (a csomag nem érhető el): a mentett fájl
// hozzáférési módja, csak a Főkönyv által használt értékkel.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A fájl hozzáférési módja a SaveAs-ban</summary>
    public enum XlSaveAsAccessMode
    {
        /// <summary>Kizárólagos hozzáférés: írás közben más nem nyithatja meg a fájlt</summary>
        xlExclusive = 3,
    }
}
