using System.Windows.Controls;

/// <summary>
/// Egy sor a rögzítő ablak mezőtáblázatában: a sor dobozai és az oszlopok (mezők) nevei.
/// </summary>
public class FieldRow
{
    public TextBox NameBox;
    public string NameField = string.Empty;
    public TextBox CodeBox;
    public string CodeField = string.Empty;
    public TextBox DescriptionBox;
    public TextBox AmountBox;
    public string AmountField = string.Empty;
    public TextBox ExtraBox;
    public string ExtraField = string.Empty;
}
