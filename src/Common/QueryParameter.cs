/// <summary>
/// Egy SQL paraméter: a neve az oszlop neve, amelyhez kötődik (@név az SQL szövegben).
/// </summary>
public class QueryParameter
{
    string name = string.Empty;
    object value;

    public string Name { get { return name; } set { name = value; } }
    public object Value { get { return value; } set { this.value = value; } }

    public string cqz { get { return name; } set { name = value; } }
    public object cra { get { return value; } set { this.value = value; } }

    public void SetName(string p_Name) { name = p_Name; }
    public void SetValue(object p_Value) { value = p_Value; }

    public void SetField(string p_Name) { SetName(p_Name); }
}
