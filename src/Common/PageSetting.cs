/// <summary>
/// A nyomtatási motor (PageWriter) harmadik beállítása (a hívók PageMargin néven is írják);
/// a nevek nem mondanak megbízhatót a jelentéséről, ezért egyszerű sorszámok.
/// </summary>
public enum PageSetting
{
    Default,
    Normal,
    None,
    Narrow,
    A4,
    Landscape,
    Custom,
    Free,
    Export
}
