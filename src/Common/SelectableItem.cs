/// <summary>
/// Egy kijelölhető listaelem (tábla, szelvény, nyomtatvány ...): azonosító, megnevezés, bejelölve-e.
/// </summary>
public class SelectableItem
{
    public string ID { get; set; }
    public string Desc { get; set; }
    public bool Checked { get; set; }
}
