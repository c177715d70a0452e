/// <summary>
/// Egy megnyitott ablak a program ablaklistájában.
/// </summary>
public class ActivityEntry
{
    System.Windows.Window window;

    public string ID { get; set; }
    public string Desc { get; set; }

    public System.Windows.Window clg() { return window; }
    public void clg(System.Windows.Window p_Window) { window = p_Window; }
}
