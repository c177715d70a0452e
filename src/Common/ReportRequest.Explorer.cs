using System.Windows.Controls;

/// <summary>
/// A lista további nevei az objektumfában (ObjectExplorer) és a két listás ablakban (ShortcutWindow2): a menügomb,
/// a fában kiválasztott kulcs, és az üzemmódot beállító billentyű sorszáma.
/// </summary>
public partial class ReportRequest
{
    public Button OptionButton { get { return dcw; } set { dcw = value; } }

    /// <summary>A listából nyíló ablakoknak átadott kulcs (a fában kiválasztott cég kódja)</summary>
    public string SelectedKey { get { return Argument; } set { Argument = value ?? string.Empty; } }

    /// <summary>Az üzemmódot beállító billentyű sorszáma a lista billentyűi között (-1: nincs ilyen)</summary>
    public int IndexOfMode(EditMode p_Mode) { return dfd(p_Mode); }
}
