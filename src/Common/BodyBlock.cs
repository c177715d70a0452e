/// <summary>
/// A NAV számla XML egy számlasora (invoiceLines/line) könyveléshez: nettó összeg, áfakulcs, áfa összege
/// és az áfa főkönyvi számlája az áfakódok táblájából (InvoiceExporter.bhp tölti).
/// </summary>
public class BodyBlock
{
    /// <summary>A sor száma (lineNumber)</summary>
    public string LineNumber { get; set; }
    /// <summary>Nettó összeg a számla pénznemében</summary>
    public double NetAmount { get; set; }
    /// <summary>Áfakulcs (%); 0: nincs áfa (mentes, fordított, tárgyi hatályon kívüli)</summary>
    public double VatRate { get; set; }
    /// <summary>Áfa összege a számla pénznemében</summary>
    public double VatAmount { get; set; }
    /// <summary>Az áfa főkönyvi számlája (az áfakulcs áfakódjának AFAKODOK_04 vagy _05 oszlopa); üres, ha nincs</summary>
    public string VatAccount { get; set; }
}
