/// <summary>
/// Egy lista lapozása: a lap mérete és sorszáma, a rendezés oszlopa, a szűrés és a további feltételt adó függvény.
/// </summary>
public sealed class dp
{
    /// <summary>Szűrés (WHERE feltétel)</summary>
    public string cpa = string.Empty;
    /// <summary>A rendezés oszlopa</summary>
    public string cpb = string.Empty;
    /// <summary>Egy lap sorainak száma</summary>
    public int cpc;
    /// <summary>Az aktuális lap sorszáma (0-tól)</summary>
    public int cpd;
    /// <summary>További feltételt adó függvény (üres szöveg: nincs)</summary>
    public Shared.PreDefinedFunc cpe;
}
