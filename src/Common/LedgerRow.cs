/// <summary>
/// Egy sor a folyószámla rendezés (egyeztetés) listájában: a cég, a számlatartomány (tól, ig), az ellenszámla és
/// az eredmény számla, a folyószámla kódja és neve, és hogy kijelölt-e.
/// </summary>
public class LedgerRow
{
    public string t103_01 { get; set; } = string.Empty;
    public string t103_02 { get; set; } = string.Empty;
    public string t002_02Start { get; set; } = string.Empty;
    public string t002_02End { get; set; } = string.Empty;
    public string t002_02Ellenszamla { get; set; } = string.Empty;
    public string t002_02Eredmeny { get; set; } = string.Empty;
    public string t003_02 { get; set; } = string.Empty;
    public string t003_03 { get; set; } = string.Empty;
    public bool Checked { get; set; }

    /// <summary>A cég kódja (t103_01)</summary>
    public string ValueOne { get { return t103_01; } set { t103_01 = value; } }
    /// <summary>A folyószámla kódja (t003_02)</summary>
    public string ValueThree { get { return t003_02; } set { t003_02 = value; } }
    /// <summary>A folyószámla neve (t003_03)</summary>
    public string ValueFour { get { return t003_03; } set { t003_03 = value; } }
}
