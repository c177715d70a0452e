/// <summary>
/// Egy téglalap a lapon (mm), amelybe a nyomtatási motor egy szöveget ír (a hívók ReportCell2 néven is írják).
/// </summary>
public class CellBox
{
    public double Left { get; set; }
    public double Top { get; set; }
    public double Right { get; set; }
    public double Bottom { get; set; }

    // Jobb szél; a "szélesség" nevű tagok is a jobb szél helyét kapják
    public void dbs(double p_Value) { Right = p_Value; }
    public void SetRight(double p_Value) { Right = p_Value; }
    public void SetWidth(double p_Value) { Right = p_Value; }
    public void SetSize(double p_Value) { Right = p_Value; }
    public double Width { get { return Right; } set { Right = value; } }

    // Alsó szél; a "magasság" nevű tag is az alsó szél helyét kapja
    public void dbt(double p_Value) { Bottom = p_Value; }
    public void SetBottom(double p_Value) { Bottom = p_Value; }
    public void SetHeight(double p_Value) { Bottom = p_Value; }
}
