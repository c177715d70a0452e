/// <summary>
/// Választólistában a keresett érték helye, ha nincs a listában.
/// </summary>
public enum DefaultPosition
{
    /// <summary>Az első elem</summary>
    First = 0,
    /// <summary>Nincs alapértelmezés: -1, ha nincs egyező elem</summary>
    Exact = -1
}
