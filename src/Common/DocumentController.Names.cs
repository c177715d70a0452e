using System.Windows.Controls;

/// <summary>
/// A DocumentController tagjai azon a néven, ahogy egyes hívók írják őket.
/// </summary>
public sealed partial class DocumentController
{
    public bool dlc(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ValidateLinkedCode(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ValidateAccount(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool LookupAccountName(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ValidateAccountCode(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    /// <summary>A cégkód ellenőrzése (a T103 cégei között); a cég neve a mező név-dobozába kerül</summary>
    public bool dld() { return RunReportProcedure(); }
    public bool LookupAndFill() { return RunReportProcedure(); }
    public bool LookupCode() { return RunReportProcedure(); }
    /// <summary>F1 a cégkódon: választás a cégek listájából</summary>
    public bool dlc() { return ShowDetailsDialog(); }
    public bool OpenHelp() { return ShowDetailsDialog(); }
    /// <summary>F1 a „számlától” mezőn: választás a cég számlatükréből</summary>
    public bool dlm() { return CloseRecord(); }
    /// <summary>F1 a „számláig” mezőn: választás a cég számlatükréből</summary>
    public bool dln() { return ArchiveRecord(); }
    /// <summary>Főkönyvi számlaszám: csupa számjegy, jobbról nullákkal a mező hosszára</summary>
    public bool ValidateLongCode() { return cuv(); }
    /// <summary>Partnerkód: csupa számjegy, balról nullákkal a mező hosszára</summary>
    public bool ValidateShortCode() { return cuu(); }
    public Reports.StatusPanel StatusArea { get { return cul; } set { cul = value; } }
    public Button ExitButton { get { return cum; } set { cum = value; } }
    public bool ShowMessageDialog(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
}
