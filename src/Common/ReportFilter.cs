/// <summary>
/// Holds report filter settings as independent get/set string properties plus one flag, with no
/// validation, defaults or derived values, so every field stays null or false until a caller sets
/// it.
/// </summary>
public sealed class ReportFilter
{
    string valueOne;
    string valueTwo;
    string valueThree;
    string valueFour;
    string start;
    string end;
    string ellenszamla;
    string eredmeny;
    string ev;
    bool chcked;
    public ReportFilter()
    {

    }
    public string ValueOne
    {
        get { return valueOne; }
        set { valueOne = value; }
    }
    public string ValueTwo
    {
        get { return valueTwo; }
        set { valueTwo = value; }
    }
    public string ValueThree
    {
        get { return valueThree; }
        set { valueThree = value; }
    }
    public string ValueFour
    {
        get { return valueFour; }
        set { valueFour = value; }
    }
    /// <summary>
    /// Each t002_02 property passes its value straight through to the field its suffix names, with
    /// no checks.
    /// </summary>
    public string t002_02Start
    {
        get { return start; }
        set { start = value; }
    }
    public string t002_02End
    {
        get { return end; }
        set { end = value; }
    }
    public string t002_02Ellenszamla
    {
        get { return ellenszamla; }
        set { ellenszamla = value; }
    }
    public string t002_02Eredmeny
    {
        get { return eredmeny; }
        set { eredmeny = value; }
    }
    /// <summary>
    /// Year keeps the text as given in ev, and nothing here parses it.
    /// </summary>
    public string Year
    {
        get { return ev; }
        set { ev = value; }
    }
    public bool Checked
    {
        get { return chcked; }
        set { chcked = value; }
    }
}
