using System.Windows.Controls;

/// <summary>
/// A DocumentController tagjai azon a néven, ahogy egyes hívók írják őket.
/// </summary>
public sealed partial class DocumentController
{
    public bool ValidateLinkedCode(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ValidateAccount(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool LookupAccountName(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ValidateAccountCode(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool LookupAndFill() { return RunReportProcedure(); }
    public bool LookupCode() { return RunReportProcedure(); }
    public bool OpenHelp() { return ShowDetailsDialog(); }
    /// <summary>Főkönyvi számlaszám: csupa számjegy, jobbról nullákkal a mező hosszára</summary>
    public bool ValidateLongCode() { return cuv(); }
    /// <summary>Partnerkód: csupa számjegy, balról nullákkal a mező hosszára</summary>
    public bool ValidateShortCode() { return cuu(); }
    public Reports.StatusPanel StatusArea { get { return StatusPanel; } set { StatusPanel = value; } }
    public Button ExitButton { get { return SaveButton; } set { SaveButton = value; } }
    public bool ShowMessageDialog(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
}
