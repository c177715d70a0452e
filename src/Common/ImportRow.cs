/// <summary>
/// Átszámozás egy sora: a régi kód, az átmeneti kód és az új kód.
/// </summary>
public class ImportRow
{
    string newCode = string.Empty;
    string tempCode = string.Empty;
    string oldCode = string.Empty;

    public string NewCode() { return newCode; }
    public void NewCode(string p_Code) { newCode = p_Code; }

    public string TempCode() { return tempCode; }
    public void TempCode(string p_Code) { tempCode = p_Code; }

    public string OldCode() { return oldCode; }
    public void OldCode(string p_Code) { oldCode = p_Code; }
}
