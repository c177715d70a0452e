/*
 * Callback signatures, most taking the ReportRequest being handled, sometimes with a data record
 * or grid row event.
 */
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;

namespace Shared
{
    public delegate string PreDefinedFunc(ReportRequest tbl);
    /// <summary>
    /// Returns object, so callers must handle whatever image value comes back.
    /// </summary>
    public delegate object ImageFunc(DbDataRecord record, ReportRequest tbl);
    public delegate void MenuPrg(string UserID,string Rights,string Param1, string Param2, int MenuID);
    public delegate void ColorFunc(ReportRequest tbl, DataGridRowEventArgs e);
    public delegate void SelectionChanged(ReportRequest tbl);
}
