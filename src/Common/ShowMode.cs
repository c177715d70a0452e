/// <summary>
/// Egy lista sorainak kijelölése: több sor (jelölőnégyzet) vagy egyetlen sor (választógomb).
/// A nyomtatási motor (PageWriter) kimenete is ez (a hívók SortOrder néven is írják): 0 PDF, 1 táblázat (XLSX);
/// a hívók a választott formátum szerint más-más nevet adnak át, ezért egy értéknek több neve van.
/// </summary>
public enum ShowMode
{
    CheckBox = 0,
    RadioButton = 1,

    /// <summary>PDF</summary>
    None = 0, Default = 0, Portrait = 0, A5 = 0, Preview = 0, Screen = 0, Document = 0, No = 0, No_border = 0, Direct = 0, Ascending = 0,
    /// <summary>Táblázat (XLSX)</summary>
    Alternate = 1, Alternative = 1, A4 = 1, Export = 1, File = 1, Landscape = 1, Print = 1, Save = 1, Spreadsheet = 1, With_cell_border = 1, Yes = 1, Descending = 1
}
