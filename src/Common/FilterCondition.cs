/// <summary>
/// Egy tábla kulcs- és érték mezője az egyediség vizsgálatához.
/// </summary>
public class FilterCondition
{
    string keyField = string.Empty;
    string valueField = string.Empty;

    public string Table { get; set; }

    public string KeyField() { return keyField; }
    public void KeyField(string p_Field) { keyField = p_Field; }

    public string ValueField() { return valueField; }
    public void ValueField(string p_Field) { valueField = p_Field; }
}
