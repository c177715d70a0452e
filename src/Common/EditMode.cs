/// <summary>
/// Az adatbeviteli ablak üzemmódja.
/// </summary>
public enum EditMode
{
    /// <summary>Bejelentkezés a szerverre</summary>
    etpGetServer
}
