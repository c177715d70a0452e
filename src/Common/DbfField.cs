/// <summary>
/// A dBase tábla egy mezője: a fejléc mezőleírója és a mező értéke az aktuális rekordban.
/// </summary>
public class DbfField
{
    /// <summary>A mező neve</summary>
    public string dfy;

    /// <summary>A mező típusa: C szöveg, N szám, L logikai, D dátum (ÉÉÉÉHHNN), M memó</summary>
    public char dfz;

    /// <summary>A mező helye a rekordban (az 1. bájt a törlésjel)</summary>
    public int dga;

    /// <summary>A mező hossza</summary>
    public int dgb;

    /// <summary>A tizedesjegyek száma</summary>
    public int dgc;

    /// <summary>A mező jelzőbájtja</summary>
    public byte dgd;

    /// <summary>A többfelhasználós fenntartott bájtok</summary>
    public int dge;

    /// <summary>A "set fields" jelző</summary>
    public byte dgf;

    /// <summary>A mező értéke az aktuális rekordban, teljes hosszán</summary>
    public string dgg = string.Empty;
}
