/// <summary>
/// Az adatbeviteli ablak üzemmódja. A lista billentyűi ezt állítják be (Insert: felvitel, Return: módosítás,
/// Delete: törlés, F9: a lista saját művelete); a szerkesztő ablakok címe és gombja ez szerint készül.
/// Ugyanaz az érték több néven is áll: a hívók így is, úgy is írják.
/// </summary>
public enum EditMode
{
    /// <summary>Nincs megadva (a hívó nem adott üzemmódot)</summary>
    None = -1,
    /// <summary>Felvitel</summary>
    etpAdd = 0,
    Insert = etpAdd, Hozzaad = etpAdd, LOW = etpAdd, New = etpAdd, Add = etpAdd, add = etpAdd, Uj = etpAdd, UjFelvetel = etpAdd, UJ_REKORD = etpAdd,

    /// <summary>Módosítás</summary>
    etpModify = 1,
    Modify = etpModify, HIGH = etpModify, Update = etpModify, Edit = etpModify, edit = etpModify, Modosit = etpModify, MO_REKORD = etpModify, Right = etpModify, Modositas = etpModify,

    /// <summary>Törlés (a mezők csak olvashatók)</summary>
    etpDelete = 2,
    Delete = etpDelete, Tolt = etpDelete, delete = etpDelete, Torol = etpDelete, RE_KORD = etpDelete, ReadOnly = etpDelete, List = etpDelete, Torles = etpDelete,

    /// <summary>A lista saját művelete (F9): jóváhagyás, feldolgozás</summary>
    etpCall = 3,
    Call = etpCall, Approve = etpCall, Process = etpCall, Mindketto = etpCall, Select = etpCall, Bizonylat = etpCall, Copy = etpCall,

    /// <summary>Kimutatás, nyomtatás</summary>
    etpPrint = 4,
    Print = etpPrint, Report = etpPrint, IDF = etpPrint, Month = etpPrint, Szam = etpPrint, Query = etpPrint, Export = etpPrint, DbFilterCancel = etpPrint, View = etpPrint,

    /// <summary>Bejelentkezés a szerverre</summary>
    etpGetServer = 5,

    /// <summary>A lista billentyűinek üzemmódja a QueryDialog nevein</summary>
    LNF_Insert = etpAdd, LNF_Edit = etpModify, LNF_Delete = etpDelete, LNF_Process = etpCall,

    /// <summary>Keresés a lista egy oszlopában (a kereső ablak állítja be)</summary>
    TablaOszlop = 6
}
