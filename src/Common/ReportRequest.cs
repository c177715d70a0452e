using System.Windows;

/// <summary>
/// Egy lista (tábla) az ablakán: a tulajdonos ablak, mentés eredménye, újratöltés.
/// </summary>
public class ReportRequest
{
    /// <summary>Az ablak, amelyen a lista van</summary>
    public Window Owner { get; set; }

    /// <summary>Az utolsó mentés sikeres volt-e</summary>
    public bool Saved { get; set; }

    /// <summary>A lista adatainak betöltése (a listát kezelő ablak adja)</summary>
    public Shared.SelectionChanged Loader;

    /// <summary>A lista adatainak újratöltése</summary>
    public void Reload()
    {
        if (Loader != null)
            Loader(this);
    }
}
