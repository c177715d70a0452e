using System;
using System.Collections.Generic;

/// <summary>
/// A listák függvényei (a lista definíciójában név szerint állnak, LISTAK tábla): a billentyűk függvényei
/// (Shared.PreDefinedFunc), a sorok színe (Shared.ColorFunc), a sorok képe (Shared.ImageFunc) és a kiválasztott
/// sor változásakor futó függvény (Shared.SelectionChanged). A függvények ablakai csak híváskor töltődnek be.
/// </summary>
public static class ListRegistry
{
    static readonly Dictionary<string, Shared.PreDefinedFunc> functions = new Dictionary<string, Shared.PreDefinedFunc>(StringComparer.OrdinalIgnoreCase)
    {
        { "InterestWindow.ShowFromContext", r => Reports.InterestWindow.ShowFromContext(r) },
        { "PaymentEntryWindow.OpenFor", r => Reports.PaymentEntryWindow.OpenFor(r) },
        { "ReportWindow5.Open", r => Reports.ReportWindow5.Open(r) },
        { "ReportWindow16.OpenReport", r => Reports.ReportWindow16.OpenReport(r) },
        { "ReportWindow18.OpenFromArguments", r => Reports.ReportWindow18.OpenFromArguments(r) },
        { "ReportWindow13.ShowReport", r => Reports.ReportWindow13.ShowReport(r) },
        { "ReportWindow21.OpenFromArgs", r => Reports.ReportWindow21.OpenFromArgs(r) },
        { "ReportWindow17.OpenFromArgs", r => Reports.ReportWindow17.OpenFromArgs(r) },
        { "ReportWindow11.CreateFromArgs", r => Reports.ReportWindow11.CreateFromArgs(r) },
        { "ReportWindow3.ShowReport", r => Reports.ReportWindow3.ShowReport(r) },
        { "StatementWindow.OpenStatement", r => Reports.StatementWindow.OpenStatement(r) },
        { "ReportWindow4.ShowFromRequest", r => Reports.ReportWindow4.ShowFromRequest(r) },
        { "ReportWindow20.Open", r => Reports.ReportWindow20.Open(r) },
        { "ReportWindow7.Open", r => Reports.ReportWindow7.Open(r) },
        { "ReportWindow.OpenReportRequest", r => Reports.ReportWindow.OpenReportRequest(r) },
        { "ReportWindow2.OpenFromRequest", r => Reports.ReportWindow2.OpenFromRequest(r) },
        { "ReportWindow9.OpenReport", r => Reports.ReportWindow9.OpenReport(r) },
        { "ReportWindow12.ShowFromRequest", r => Reports.ReportWindow12.ShowFromRequest(r) },
        { "ReportPreviewWindow.ShowForRequest", r => Reports.ReportPreviewWindow.ShowForRequest(r) },
        { "ExportWindow2.ShowFromRequest", r => Reports.ExportWindow2.ShowFromRequest(r) },
        { "QueryResultWindow.Launch", r => Reports.QueryResultWindow.Launch(r) },
        { "ReportWindow15.ShowForRecord", r => Reports.ReportWindow15.ShowForRecord(r) },
        { "QueryWindow.SaveRecord", r => Reports.QueryWindow.SaveRecord(r) },
        { "QueryWindow.ShowPreview", r => Reports.QueryWindow.ShowPreview(r) },
        { "ReportWindow8.OpenFromRequest", r => Reports.ReportWindow8.OpenFromRequest(r) },
        { "InfoWindow.OpenModal", r => Reports.InfoWindow.OpenModal(r) },
        { "ExportDialog.Display", r => Reports.ExportDialog.Display(r) },
        { "RecordListWindow.CloseWindow", r => Reports.RecordListWindow.CloseWindow(r) },
        { "RecordListWindow.OpenActionDialog", r => Reports.RecordListWindow.OpenActionDialog(r) },
        { "RecordListWindow.OpenApprovalWindow", r => Reports.RecordListWindow.OpenApprovalWindow(r) },
        { "RecordListWindow.OpenArchiveWindow", r => Reports.RecordListWindow.OpenArchiveWindow(r) },
        { "RecordListWindow.OpenAuditWindow", r => Reports.RecordListWindow.OpenAuditWindow(r) },
        { "RecordListWindow.OpenCompareWindow", r => Reports.RecordListWindow.OpenCompareWindow(r) },
        { "RecordListWindow.OpenContactWindow", r => Reports.RecordListWindow.OpenContactWindow(r) },
        { "RecordListWindow.OpenDefaultWindow", r => Reports.RecordListWindow.OpenDefaultWindow(r) },
        { "RecordListWindow.OpenDetailWindow", r => Reports.RecordListWindow.OpenDetailWindow(r) },
        { "RecordListWindow.OpenDraftWindow", r => Reports.RecordListWindow.OpenDraftWindow(r) },
        { "RecordListWindow.OpenEditWindow", r => Reports.RecordListWindow.OpenEditWindow(r) },
        { "RecordListWindow.OpenExportWindow", r => Reports.RecordListWindow.OpenExportWindow(r) },
        { "RecordListWindow.OpenFilterWindow", r => Reports.RecordListWindow.OpenFilterWindow(r) },
        { "RecordListWindow.OpenHistoryWindow", r => Reports.RecordListWindow.OpenHistoryWindow(r) },
        { "RecordListWindow.OpenImportWindow", r => Reports.RecordListWindow.OpenImportWindow(r) },
        { "RecordListWindow.OpenLogWindow", r => Reports.RecordListWindow.OpenLogWindow(r) },
        { "RecordListWindow.OpenLookupWindow", r => Reports.RecordListWindow.OpenLookupWindow(r) },
        { "RecordListWindow.OpenMergeWindow", r => Reports.RecordListWindow.OpenMergeWindow(r) },
        { "RecordListWindow.OpenNotesWindow", r => Reports.RecordListWindow.OpenNotesWindow(r) },
        { "RecordListWindow.OpenPreviewWindow", r => Reports.RecordListWindow.OpenPreviewWindow(r) },
        { "RecordListWindow.OpenPrintWindow", r => Reports.RecordListWindow.OpenPrintWindow(r) },
        { "RecordListWindow.OpenReportWindow", r => Reports.RecordListWindow.OpenReportWindow(r) },
        { "RecordListWindow.OpenRequestWindow", r => Reports.RecordListWindow.OpenRequestWindow(r) },
        { "RecordListWindow.OpenRuleWindow", r => Reports.RecordListWindow.OpenRuleWindow(r) },
        { "RecordListWindow.OpenScheduleWindow", r => Reports.RecordListWindow.OpenScheduleWindow(r) },
        { "RecordListWindow.OpenSearchWindow", r => Reports.RecordListWindow.OpenSearchWindow(r) },
        { "RecordListWindow.OpenSettingsWindow", r => Reports.RecordListWindow.OpenSettingsWindow(r) },
        { "RecordListWindow.OpenSummaryWindow", r => Reports.RecordListWindow.OpenSummaryWindow(r) },
        { "RecordListWindow.OpenTemplateWindow", r => Reports.RecordListWindow.OpenTemplateWindow(r) },
        { "RecordListWindow.OpenTransferWindow", r => Reports.RecordListWindow.OpenTransferWindow(r) },
        { "RecordListWindow.RefreshContext", r => Reports.RecordListWindow.RefreshContext(r) },
        { "RecordListWindow.ReportResult", r => Reports.RecordListWindow.ReportResult(r) },
        { "RecordListWindow.SetModeFromSelection", r => Reports.RecordListWindow.SetModeFromSelection(r) },
        { "RecordListWindow.SetModeOne", r => Reports.RecordListWindow.SetModeOne(r) },
        { "RecordListWindow.SetModeTwo", r => Reports.RecordListWindow.SetModeTwo(r) },
        { "InterestReportWindow.OpenReport", r => Reports.InterestReportWindow.OpenReport(r) },
        { "ConfigurationWindow.RunMenuAction", r => Reports.ConfigurationWindow.RunMenuAction(r) },
        { "ConfigurationWindow.OpenContextMenu", r => Reports.ConfigurationWindow.OpenContextMenu(r) },
        { "ConfigurationWindow.OpenEditMenu", r => Reports.ConfigurationWindow.OpenEditMenu(r) },
        { "ConfigurationWindow.OpenViewMenu", r => Reports.ConfigurationWindow.OpenViewMenu(r) },
        { "ConfigurationWindow.OpenListMenu", r => Reports.ConfigurationWindow.OpenListMenu(r) },
        { "ConfigurationWindow.OpenNestedMenu", r => Reports.ConfigurationWindow.OpenNestedMenu(r) },
        { "ConfigurationWindow.OpenNestedEditMenu", r => Reports.ConfigurationWindow.OpenNestedEditMenu(r) },
        { "ConfigurationWindow.OpenNestedListMenu", r => Reports.ConfigurationWindow.OpenNestedListMenu(r) },
        { "ActionWindow.OpenPrimaryView", r => Reports.ActionWindow.OpenPrimaryView(r) },
        { "ActionWindow.OpenSecondaryView", r => Reports.ActionWindow.OpenSecondaryView(r) },
        { "ActionWindow.OpenTertiaryView", r => Reports.ActionWindow.OpenTertiaryView(r) },
        { "ActionWindow.OpenQuaternaryView", r => Reports.ActionWindow.OpenQuaternaryView(r) },
        { "ActionWindow.OpenQuinaryView", r => Reports.ActionWindow.OpenQuinaryView(r) },
        { "RecordEditWindow3.Open", r => { new Reports.RecordEditWindow3(r); return string.Empty; } },
        { "RecordEditWindow6.Open", r => { new Reports.RecordEditWindow6(r); return string.Empty; } },
        { "DataEntryWindow.Open", r => { new Reports.DataEntryWindow(r); return string.Empty; } },
        { "DetailEditWindow.Open", r => { new Reports.DetailEditWindow(r); return string.Empty; } },
        { "QueryEditWindow.Open", r => { new Editors.QueryEditWindow(r); return string.Empty; } },
        { "QueryDialog.RunCommand", r => Reports.QueryDialog.RunCommand(r) },
        { "QueryDialog.OpenFromContext", r => Reports.QueryDialog.OpenFromContext(r) },
        { "RecordSearchWindow.ShowSearchWindow", r => Reports.RecordSearchWindow.ShowSearchWindow(r) },
    };

    static readonly Dictionary<string, Shared.ColorFunc> colors = new Dictionary<string, Shared.ColorFunc>(StringComparer.OrdinalIgnoreCase)
    {
        { "RecordListWindow.ColorEmptyRows", (r, e) => Reports.RecordListWindow.ColorEmptyRows(r, e) },
        { "RecordListWindow.ColorMonthRows", (r, e) => Reports.RecordListWindow.ColorMonthRows(r, e) },
        { "ActionWindow.ColorRow", (r, e) => Reports.ActionWindow.ColorRow(r, e) },
    };

    static readonly Dictionary<string, Shared.ImageFunc> images = new Dictionary<string, Shared.ImageFunc>(StringComparer.OrdinalIgnoreCase)
    {
        { "QueryWindow.ReadColumnValue", (d, r) => Reports.QueryWindow.ReadColumnValue(d, r) },
    };

    static readonly Dictionary<string, Shared.SelectionChanged> selections = new Dictionary<string, Shared.SelectionChanged>(StringComparer.OrdinalIgnoreCase)
    {
        { "ReportWindow19.RenderCharts", r => Reports.ReportWindow19.RenderCharts(r) },
        { "ConfigurationWindow.RefreshQueryTotals", r => Reports.ConfigurationWindow.RefreshQueryTotals(r) },
    };

    static T Find<T>(Dictionary<string, T> p_Table, string p_Name) where T : class
    {
        T item;
        return p_Name != null && p_Table.TryGetValue(p_Name, out item) ? item : null;
    }

    /// <summary>Billentyű függvénye (null, ha nincs ilyen)</summary>
    public static Shared.PreDefinedFunc Function(string p_Name) { return Find(functions, p_Name); }
    /// <summary>Sorszínező függvény (null, ha nincs ilyen)</summary>
    public static Shared.ColorFunc Color(string p_Name) { return Find(colors, p_Name); }
    /// <summary>Sorkép függvény (null, ha nincs ilyen)</summary>
    public static Shared.ImageFunc Image(string p_Name) { return Find(images, p_Name); }
    /// <summary>A kiválasztott sor változásakor futó függvény (null, ha nincs ilyen)</summary>
    public static Shared.SelectionChanged Selection(string p_Name) { return Find(selections, p_Name); }
}
