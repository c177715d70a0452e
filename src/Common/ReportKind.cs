/// <summary>
/// A nyomtatási motor (PageWriter) első beállítása (a hívók PageOrientation néven is írják);
/// a nevek nem mondanak megbízhatót a jelentéséről, ezért egyszerű sorszámok.
/// </summary>
public enum ReportKind
{
    Default,
    Normal,
    Standard,
    Portrait,
    Portre,
    Landscape,
    A4,
    List,
    Table,
    Pdf
}
