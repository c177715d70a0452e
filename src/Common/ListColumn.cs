/// <summary>
/// Egy lista (ReportRequest) egy oszlopa, ahogy az export (DataExporter) olvassa: a mező neve a nézetben,
/// a felirata és az adattípusa (D dátum, N szám, C szöveg, mint az űrlapmezők típusa).
/// </summary>
public sealed class ListColumn
{
    /// <summary>A mező (oszlop) neve a nézetben</summary>
    public string Field { get; set; } = string.Empty;

    /// <summary>Az oszlop felirata</summary>
    public string Header { get; set; } = string.Empty;

    /// <summary>Az adattípus: D dátum, N szám, C szöveg</summary>
    public string DataType { get; set; } = StringTable.Get(-371555410);
}
