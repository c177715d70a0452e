global using FieldValue = FieldValue2;

/// <summary>
/// Egy lekérdezett mező neve, értéke és sorszáma (a hívók egy része FieldValue néven írja).
/// </summary>
public class FieldValue2
{
    string field = string.Empty;
    string value = string.Empty;
    int index;

    public void SetField(string p_Field) { field = p_Field; }
    public void SetField(int p_Index) { index = p_Index; }

    public void SetValue(string p_Value) { value = p_Value; }

    public string djo() { return field; }
    public string djp() { return value; }
    public int ogq() { return index; }

    public string chy() { return djp(); }
}
