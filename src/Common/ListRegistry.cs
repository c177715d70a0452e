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
    };

    static readonly Dictionary<string, Shared.ColorFunc> colors = new Dictionary<string, Shared.ColorFunc>(StringComparer.OrdinalIgnoreCase)
    {
    };

    static readonly Dictionary<string, Shared.ImageFunc> images = new Dictionary<string, Shared.ImageFunc>(StringComparer.OrdinalIgnoreCase)
    {
        { "QueryWindow.ReadColumnValue", (d, r) => Reports.QueryWindow.ReadColumnValue(d, r) },
    };

    static readonly Dictionary<string, Shared.SelectionChanged> selections = new Dictionary<string, Shared.SelectionChanged>(StringComparer.OrdinalIgnoreCase)
    {
        { "ReportWindow19.RenderCharts", r => Reports.ReportWindow19.RenderCharts(r) },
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

    /// <summary>Van-e ilyen nevű függvény valamelyik fajtából</summary>
    public static bool Contains(string p_Name)
    {
        return Function(p_Name) != null || Color(p_Name) != null || Image(p_Name) != null || Selection(p_Name) != null;
    }
}
