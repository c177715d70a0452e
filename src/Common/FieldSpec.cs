/// <summary>
/// Egy beolvasott DBF mező és a táblamező, amelybe kerül: a forrásmező neve és sorszáma, a célmező neve, a hossza.
/// </summary>
public class FieldSpec
{
    string source = string.Empty;
    string target = string.Empty;
    int index = -1;
    int length;

    /// <summary>A forrásmező neve</summary>
    public void ash(string p_Name) { source = p_Name; }
    public string ash() { return source; }
    /// <summary>A forrásmező sorszáma a DBF fájlban</summary>
    public void ash(int p_Index) { index = p_Index; }
    public int num() { return index; }
    /// <summary>A célmező neve</summary>
    public void asi(string p_Name) { target = p_Name; }
    public string asi() { return target; }
    /// <summary>A célmező hossza (a hosszabb érték levágódik)</summary>
    public void asi(int p_Length) { length = p_Length; }
    public int nun() { return length; }
}
