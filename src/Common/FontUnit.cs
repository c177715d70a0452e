/// <summary>
/// A nyomtatási motor (PageWriter) második beállítása (a hívók PageOrientation2 néven is írják);
/// a nevek nem mondanak megbízhatót a jelentéséről, ezért egyszerű sorszámok.
/// </summary>
public enum FontUnit
{
    Default,
    Normal,
    Millimeter,
    Point,
    Portrait,
    Landscape,
    Horizontal,
    Vertical,
    Save
}
