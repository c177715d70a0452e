using System;
using System.Collections.Generic;

/// <summary>
/// A menüparancsok (AKCIO(első,második)) eljárásai: a menü sorában álló akció neve -> az ablakot nyitó eljárás.
/// Minden menüből nyíló ablak a (felhasználó, jogok, első, második, menüazonosító) konstruktorával áll itt.
/// </summary>
public static class ActionRegistry
{
    static readonly Dictionary<string, Shared.MenuPrg> actions = new Dictionary<string, Shared.MenuPrg>(StringComparer.OrdinalIgnoreCase)
    {
        { "REPORTWINDOW3", (user, rights, first, second, id) => new Reports.ReportWindow3(user, rights, first, second, id) },
        { "REPORTWINDOW4", (user, rights, first, second, id) => new Reports.ReportWindow4(user, rights, first, second, id) },
        { "REPORTWINDOW5", (user, rights, first, second, id) => new Reports.ReportWindow5(user, rights, first, second, id) },
        { "REPORTWINDOW7", (user, rights, first, second, id) => new Reports.ReportWindow7(user, rights, first, second, id) },
        { "REPORTWINDOW11", (user, rights, first, second, id) => new Reports.ReportWindow11(user, rights, first, second, id) },
        { "REPORTWINDOW13", (user, rights, first, second, id) => new Reports.ReportWindow13(user, rights, first, second, id) },
        { "REPORTWINDOW16", (user, rights, first, second, id) => new Reports.ReportWindow16(user, rights, first, second, id) },
        { "REPORTWINDOW17", (user, rights, first, second, id) => new Reports.ReportWindow17(user, rights, first, second, id) },
        { "REPORTWINDOW18", (user, rights, first, second, id) => new Reports.ReportWindow18(user, rights, first, second, id) },
        { "REPORTWINDOW20", (user, rights, first, second, id) => new Reports.ReportWindow20(user, rights, first, second, id) },
        { "REPORTWINDOW21", (user, rights, first, second, id) => new Reports.ReportWindow21(user, rights, first, second, id) },
        { "STATEMENTWINDOW", (user, rights, first, second, id) => new Reports.StatementWindow(user, rights, first, second, id) },
        { "REPORTWINDOW", (user, rights, first, second, id) => new Reports.ReportWindow(user, rights, first, second, id) },
        { "REPORTWINDOW2", (user, rights, first, second, id) => new Reports.ReportWindow2(user, rights, first, second, id) },
        { "REPORTWINDOW9", (user, rights, first, second, id) => new Reports.ReportWindow9(user, rights, first, second, id) },
        { "REPORTWINDOW12", (user, rights, first, second, id) => new Reports.ReportWindow12(user, rights, first, second, id) },
        { "REPORTPREVIEWWINDOW", (user, rights, first, second, id) => new Reports.ReportPreviewWindow(user, rights, first, second, id) },
        { "EXPORTWINDOW2", (user, rights, first, second, id) => new Reports.ExportWindow2(user, rights, first, second, id) },
        { "QUERYRESULTWINDOW", (user, rights, first, second, id) => new Reports.QueryResultWindow(user, rights, first, second, id) },
        { "REPORTWINDOW15", (user, rights, first, second, id) => new Reports.ReportWindow15(user, rights, first, second, id) },
        { "REPORTWINDOW19", (user, rights, first, second, id) => new Reports.ReportWindow19(user, rights, first, second, id) },
        { "EXPORTWINDOW", (user, rights, first, second, id) => new Reports.ExportWindow(user, rights, first, second, id) },
        { "REPORTWINDOW8", (user, rights, first, second, id) => new Reports.ReportWindow8(user, rights, first, second, id) },
        { "SETUPWINDOW", (user, rights, first, second, id) => new Reports.SetupWindow(user, rights, first, second, id) },
        { "DATABASECOPYWINDOW", (user, rights, first, second, id) => new Reports.DatabaseCopyWindow(user, rights, first, second, id) },
        { "TABLECOPYWINDOW", (user, rights, first, second, id) => new Reports.TableCopyWindow(user, rights, first, second, id) },
        { "SETTLEMENTWINDOW", (user, rights, first, second, id) => new Reports.SettlementWindow(user, rights, first, second, id) },
        { "SETTINGSWINDOW", (user, rights, first, second, id) => new Reports.SettingsWindow(user, rights, first, second, id) },
        { "QUERYWINDOW", (user, rights, first, second, id) => new Reports.QueryWindow(user, rights, first, second, id) },
        { "INFOWINDOW", (user, rights, first, second, id) => new Reports.InfoWindow(user, rights, first, second, id) },
        { "RECORDLISTWINDOW", (user, rights, first, second, id) => new Reports.RecordListWindow(user, rights, first, second, id) },
        { "INTERESTREPORTWINDOW", (user, rights, first, second, id) => new Reports.InterestReportWindow(user, rights, first, second, id) },
        { "CONFIGURATIONWINDOW", (user, rights, first, second, id) => new Reports.ConfigurationWindow(user, rights, first, second, id) },
        { "PREVIEWWINDOW", (user, rights, first, second, id) => new Reports.PreviewWindow(user, rights, first, second, id) },
        { "ACTIONWINDOW", (user, rights, first, second, id) => new Reports.ActionWindow(user, rights, first, second, id) },
        { "SHORTCUTWINDOW", (user, rights, first, second, id) => new Reports.ShortcutWindow(user, rights, first, second, id) },
        { "SHORTCUTWINDOW2", (user, rights, first, second, id) => new Reports.ShortcutWindow2(user, rights, first, second, id) },
        { "RESULTWINDOW", (user, rights, first, second, id) => new Reports.ResultWindow(user, rights, first, second, id) },
        { "RESULTWINDOW2", (user, rights, first, second, id) => new Reports.ResultWindow2(user, rights, first, second, id) },
        { "LAUNCHERWINDOW", (user, rights, first, second, id) => new Reports.LauncherWindow(user, rights, first, second, id) },
        { "REPORTWINDOW6", (user, rights, first, second, id) => new Reports.ReportWindow6(user, rights, first, second, id) },
        { "VIEWERWINDOW", (user, rights, first, second, id) => new Reports.ViewerWindow(user, rights, first, second, id) },
        { "QUERYDIALOG", (user, rights, first, second, id) => new Reports.QueryDialog(user, rights, first, second, id) },
        { "SETTINGSWINDOW2", (user, rights, first, second, id) => new Reports.SettingsWindow2(user, rights, first, second, id) },
        { "MAILSENDERWINDOW", (user, rights, first, second, id) => Reports.MailSenderWindow.SendReport() },
        { "IMPORTCSVROWS", (user, rights, first, second, id) => InvoiceController.ImportLedgerFile(rights) },
    };

    /// <summary>Az akció eljárása (null, ha nincs ilyen akció)</summary>
    public static Shared.MenuPrg nyi(string p_Action)
    {
        Shared.MenuPrg action;
        return p_Action != null && actions.TryGetValue(p_Action, out action) ? action : null;
    }
}
