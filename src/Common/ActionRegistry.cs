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
        { "REPORTWINDOW15", (user, rights, first, second, id) => new Reports.ReportWindow15(user, rights, first, second, id) },
    };

    /// <summary>Az akció eljárása (null, ha nincs ilyen akció)</summary>
    public static Shared.MenuPrg nyi(string p_Action)
    {
        Shared.MenuPrg action;
        return p_Action != null && actions.TryGetValue(p_Action, out action) ? action : null;
    }
}
