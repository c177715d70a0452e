/// <summary>
/// A kereső ablak (InputDialog) fajtája. A hívók a lista keresését többféle néven írják: mind ugyanaz,
/// a lista kiválasztott sorának oszlopai a mezőkbe kerülnek.
/// </summary>
public enum DialogKind
{
    etpGlobalRecord = 0,
    Select = etpGlobalRecord, Lookup = etpGlobalRecord, Selection = etpGlobalRecord, JustSearch = etpGlobalRecord, Search = etpGlobalRecord,
    Input = etpGlobalRecord, Yes_No = etpGlobalRecord, Information = etpGlobalRecord, Filter = etpGlobalRecord, Modus = etpGlobalRecord,
    si_SingleSelectable = etpGlobalRecord, RuleLine_Button = etpGlobalRecord,
    Edit = etpGlobalRecord, Display = etpGlobalRecord, ReadOnly = etpGlobalRecord, File = etpGlobalRecord,

    /// <summary>Az ablak helye a képernyőn (a színválasztónál)</summary>
    Right = 1, Left = 2, Center = 3
}
