using System;
using System.Windows.Media;

/// <summary>
/// Egy bizonylat egy könyvelési tétele a T136 táblából, a kódok szövegeivel, a hibajelzővel és a
/// sor színével (a bizonylat tételeinek listájához).
/// </summary>
public class InvoiceLine
{
    /// <summary>Bizonylattípus</summary>
    public string t136_01 { get; set; }
    /// <summary>Bizonylatszám</summary>
    public string t136_02 { get; set; }
    /// <summary>Tételszám (6 jegyű; az egy tételhez tartozó sorokban azonos)</summary>
    public string t136_03 { get; set; }
    /// <summary>Könyvelés dátuma</summary>
    public DateTime t136_04 { get; set; }
    /// <summary>Teljesítés dátuma</summary>
    public DateTime t136_05 { get; set; }
    public string t136_06 { get; set; }
    /// <summary>Oldal (T: tartozik, K: követel)</summary>
    public string t136_07 { get; set; }
    /// <summary>Főkönyvi számla</summary>
    public string t136_08 { get; set; }
    /// <summary>A főkönyvi számla neve</summary>
    public string t136_08Desc { get; set; }
    /// <summary>Ellenszámla</summary>
    public string t136_09 { get; set; }
    /// <summary>Tartozik összeg (forint)</summary>
    public double t136_10 { get; set; }
    /// <summary>Áfakód</summary>
    public string t136_11 { get; set; }
    /// <summary>Az áfakód megnevezése</summary>
    public string t136_11Desc { get; set; }
    /// <summary>Áfa összege</summary>
    public double t136_12 { get; set; }
    public string t136_13 { get; set; }
    public string t136_13Desc { get; set; }
    /// <summary>Számlaszám</summary>
    public string t136_14 { get; set; }
    /// <summary>Hivatkozás</summary>
    public string t136_15 { get; set; }
    /// <summary>Rögzítés ideje</summary>
    public DateTime t136_16 { get; set; }
    /// <summary>Módosítás ideje</summary>
    public DateTime t136_17 { get; set; }
    /// <summary>Felhasználó</summary>
    public string t136_18 { get; set; }
    /// <summary>Számítógép</summary>
    public string t136_19 { get; set; }
    /// <summary>Gépi tétel (I / N)</summary>
    public string t136_20 { get; set; }
    /// <summary>A sor száma a tételen belül</summary>
    public int t136_21 { get; set; }
    /// <summary>Cégkód</summary>
    public string t136_22 { get; set; }
    /// <summary>Költséghely</summary>
    public string t136_23 { get; set; }
    public string t136_23Desc { get; set; }
    /// <summary>Projektkód</summary>
    public string t136_24 { get; set; }
    public string t136_24Desc { get; set; }
    /// <summary>Munkaszám</summary>
    public string t136_25 { get; set; }
    public string t136_25Desc { get; set; }
    /// <summary>Követel összeg (forint)</summary>
    public double t136_26 { get; set; }
    /// <summary>Devizanem</summary>
    public string t136_27 { get; set; }
    /// <summary>Tartozik összeg (deviza)</summary>
    public double t136_28 { get; set; }
    /// <summary>Követel összeg (deviza)</summary>
    public double t136_29 { get; set; }
    /// <summary>Árfolyam</summary>
    public double t136_30 { get; set; }
    /// <summary>Tétel fajtája</summary>
    public int t136_31 { get; set; }
    /// <summary>Könyvelési sorszám</summary>
    public string t136_32 { get; set; }
    /// <summary>Fordított tétel (I / N)</summary>
    public string t136_33 { get; set; }
    /// <summary>Fizetési határidő</summary>
    public DateTime t136_34 { get; set; }
    /// <summary>Számla kelte</summary>
    public DateTime t136_35 { get; set; }
    /// <summary>Jelző</summary>
    public string t136_36 { get; set; }
    /// <summary>Könyvelési árfolyam</summary>
    public double t136_37 { get; set; }
    public string t136_38 { get; set; }
    public string t136_39 { get; set; }
    public string t136_40 { get; set; }
    /// <summary>Áfasornál az alapsor áfakódja</summary>
    public string t136_41 { get; set; }
    /// <summary>Áfasornál az áfa alapja</summary>
    public double t136_42 { get; set; }
    /// <summary>Az eredeti (sztornózott) bizonylat száma</summary>
    public string t136_43 { get; set; }
    /// <summary>Jelölés (I: megjelölt sor)</summary>
    public string t136_44 { get; set; }

    /// <summary>Az ellenőrzés hibát talált a sorban</summary>
    public bool Error { get; set; }
    /// <summary>A sor háttérszíne a listában</summary>
    public Brush brush { get; set; }
}
