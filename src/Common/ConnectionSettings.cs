/// <summary>
/// A kapcsolat beállításai a bejelentkezés előtt.
/// </summary>
public static class ConnectionSettings
{
    /// <summary>A szerver címe (a bejelentkező ablak a registryből adja); üres szövegre nem változik</summary>
    public static void cbp(string p_Server)
    {
        if (!string.IsNullOrEmpty(p_Server))
            Formatter.SetGlobal(StringTable.Get(-371484211), p_Server);
    }
}
