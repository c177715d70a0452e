/// <summary>
/// Választólistában a keresett érték helye, ha nincs a listában.
/// </summary>
public enum DefaultPosition
{
    /// <summary>Az első elem</summary>
    First = 0
}
