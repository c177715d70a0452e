/// <summary>
/// Kijelölhető listaelem (kód, megnevezés, százalék).
/// </summary>
public class CheckableItem
{
    public bool Checked { get; set; }
    public string ID { get; set; }
    public string Desc { get; set; }
    public double Percent { get; set; }
}
