using System;

/// <summary>
/// Egy tárgyi eszköz adatai az értékcsökkenés számításához: az eszköz, csoportja és tétele, a két nyilvántartás
/// (számviteli: Paid..., adózási: Pending...) leírási módja, utolsó elszámolása, összegei és kezdete, az aktiválás
/// dátuma és a gyakoriság (hónap).
/// </summary>
public class InterestRecord
{
    public string EditorId { get; set; } = string.Empty;
    public string CardId { get; set; } = string.Empty;
    public string GroupCode { get; set; } = string.Empty;
    public string ItemCode { get; set; } = string.Empty;
    public string PaidType { get; set; } = string.Empty;
    public DateTime PaidDate { get; set; }
    public double PaidSum { get; set; }
    public double PaidTotal { get; set; }
    public DateTime PaidStart { get; set; }
    public double PaidPrevious { get; set; }
    public string PendingType { get; set; } = string.Empty;
    public DateTime PendingDate { get; set; }
    public double PendingSum { get; set; }
    public double PendingTotal { get; set; }
    public DateTime PendingStart { get; set; }
    public double PendingPrevious { get; set; }
    public DateTime StartDate { get; set; }
    public int Frequency { get; set; }
}
