using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// A navigációs panelek (ToolbarControl, SessionPanel, ShortcutPanel2-4, ConfigurationWindow) nevei a lista
/// tagjaira: a lista menügombja (F9), a hat összesítő doboz, a szülő és a gyermek listák, és a listából nyíló
/// ablakoknak átadott érték.
/// </summary>
public partial class ReportRequest
{
    /// <summary>A lista menügombja: az F9 függvénye (ConfigurationWindow.OpenContextMenu ...) ennek a helyi menüjét nyitja meg</summary>
    public Button dcw;
    public Button MenuButton { get { return dcw; } set { dcw = value; } }
    public Button ActionButton { get { return dcw; } set { dcw = value; } }
    public Button LockButton { get { return dcw; } set { dcw = value; } }

    /// <summary>A kiválasztott sor összesítő dobozai (ConfigurationWindow.RefreshQueryTotals tölti): devizás tartozik, követel, egyenleg, majd forintos tartozik, követel, egyenleg</summary>
    public TextBox dcq, dcr, dcs, dct, dcu, dcv;
    public TextBox SubtotalInBox { get { return dcq; } set { dcq = value; } }
    public TextBox SubtotalOutBox { get { return dcr; } set { dcr = value; } }
    public TextBox SubtotalBalanceBox { get { return dcs; } set { dcs = value; } }
    public TextBox TotalInBox { get { return dct; } set { dct = value; } }
    public TextBox TotalOutBox { get { return dcu; } set { dcu = value; } }
    public TextBox TotalBalanceBox { get { return dcv; } set { dcv = value; } }

    public string FilterValue { get { return Argument; } set { Argument = value; } }
    public string BrowseValue { get { return Argument; } set { Argument = value; } }
    public string SelectedValue { get { return Argument; } set { Argument = value; } }
    public string Selection { get { return Argument; } set { Argument = value; } }
    public string GetSelection(string p_Column) { return GetValue(p_Column); }

    public Window HostWindow { get { return Window; } }
    public List<ShortcutBinding> Shortcuts { get { return ddu; } }
    public int SelectedShortcutIndex { get { return dds; } }
    public ReportRequest ParentContext { get { return Parent; } }
    /// <summary>A lista rácsa (a helyi menü ehhez igazodik)</summary>
    public UIElement ListControl { get { return dbz; } }
    /// <summary>A kiválasztott sor sorszáma</summary>
    public int Current { get { return dcx; } }
    /// <summary>A rácsban kiválasztott oszlop neve</summary>
    public string GetSelectionState() { return ofs(); }

    public void SetDetails(List<ReportRequest> p_Children) { SetChildren(p_Children); }
    public void SetMaster(ReportRequest p_Parent) { SetParent(p_Parent); }

    /// <summary>A felhasználó, akinek a lista a sorait mutatja</summary>
    public string UserCode { get { return user; } }

    /// <summary>Az első sor kiválasztása, amelynek az oszlopa az adott érték (hamis, ha nincs ilyen sor)</summary>
    public bool Locate(string p_Column, string p_Value)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            for (int j = 0; j < rows[i].FieldCount; j++)
            {
                if (string.Equals(rows[i].GetName(j), p_Column, StringComparison.OrdinalIgnoreCase)
                    && Shared.MyQuery.AsText(rows[i].GetValue(j)) == (p_Value ?? string.Empty))
                {
                    dcx = i;
                    if (grid)
                        SelectGridRow(i);
                    return true;
                }
            }
        }
        return false;
    }

    void SelectGridRow(int p_Index)
    {
        dbz.SelectedIndex = p_Index;
    }
}
