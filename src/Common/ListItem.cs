/// <summary>
/// Egy választólista eleme: kód (Item), megjelenő szöveg (Desc) és egy kísérő érték (Tag).
/// </summary>
public class ListItem
{
    string tag = string.Empty;

    public string Item { get; set; }
    public string Desc { get; set; }

    public void SetTag(string p_Tag) { tag = p_Tag; }
    public string aka() { return tag; }
}
