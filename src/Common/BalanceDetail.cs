/// <summary>
/// A beszámoló egy sorának főkönyvi számlatartománya: számlától, számláig (üres: egy számla), és hogy
/// ellenkező előjellel számít-e.
/// </summary>
public class BalanceDetail
{
    public string Value { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public bool IsChecked { get; set; }

    public string dnv() { return Value; }
    public string dnw() { return Text; }
    public bool ohe() { return IsChecked; }
}
