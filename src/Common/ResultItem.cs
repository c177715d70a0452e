/// <summary>
/// Az átlagár-számítás egy sora: a készletszámla egy tétele (T136) és a tétel utáni
/// készletérték, mennyiség és átlagár.
/// </summary>
public class ResultItem
{
    string documentType;
    string documentNumber;

    /// <summary>Teljesítés dátuma (szövegként)</summary>
    public string t136_05 { get; set; }
    public string t136_06 { get; set; }
    /// <summary>Oldal (T: tartozik, K: követel)</summary>
    public string t136_07 { get; set; }
    /// <summary>Tartozik összeg</summary>
    public double t136_10 { get; set; }
    /// <summary>Követel összeg</summary>
    public double t136_26 { get; set; }
    /// <summary>Tartozik mennyiség (deviza oszlop)</summary>
    public double t136_28 { get; set; }
    /// <summary>Követel mennyiség (deviza oszlop)</summary>
    public double t136_29 { get; set; }
    /// <summary>Egységár (könyvelési árfolyam)</summary>
    public double t136_37 { get; set; }
    /// <summary>A készlet értéke a tétel után</summary>
    public double StockValue { get; set; }
    /// <summary>A készlet mennyisége a tétel után</summary>
    public double StockQuantity { get; set; }
    /// <summary>Átlagár a tétel után</summary>
    public double AveragePrice { get; set; }

    /// <summary>A tétel bizonylattípusa (T136_01)</summary>
    public void bpw(string p_Type) { documentType = p_Type; }
    /// <summary>A tétel bizonylatszáma (T136_02)</summary>
    public void bpx(string p_Number) { documentNumber = p_Number; }
}
