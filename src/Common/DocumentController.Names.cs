using System.Windows.Controls;

/// <summary>
/// A DocumentController tagjai azon a néven, ahogy egyes hívók írják őket.
/// </summary>
public sealed partial class DocumentController
{
    public bool dlc(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ValidateLinkedCode(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ValidateAccountCode(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
    public bool ShowMessageDialog(string p_Company, TextBox p_CodeBox, TextBox p_NameBox, bool p_MustMatch) { return VerifyCodeState(p_Company, p_CodeBox, p_NameBox, p_MustMatch); }
}
