/// <summary>
/// Egy tábla és a mezője, amelyben egy kód előfordul.
/// </summary>
public class FieldMapping
{
    string field = string.Empty;

    public string Table { get; set; }

    public string Field() { return field; }
    public void Field(string p_Field) { field = p_Field; }
}
