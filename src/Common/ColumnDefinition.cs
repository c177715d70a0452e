using System.Windows;

/// <summary>
/// A kimutatás táblázatfejének egy oszlopa: bal és jobb széle (mm), felirata, igazítása és betűstílusa
/// (a hívók ReportColumn néven is írják).
/// </summary>
public class ColumnDefinition
{
    /// <summary>Bal szél (mm)</summary>
    public double Left { get; set; }
    /// <summary>Jobb szél (mm)</summary>
    public double Right { get; set; }
    /// <summary>Felirat</summary>
    public string Desc { get; set; } = string.Empty;
    /// <summary>Igazítás (a TextAlignment értéke: 0 bal, 1 jobb, 2 közép); egészként, hogy a nyomtatási motor WPF nélkül is olvassa</summary>
    public int AlignmentValue { get; set; }
    public System.Windows.TextAlignment Alignment { get { return (System.Windows.TextAlignment)AlignmentValue; } set { AlignmentValue = (int)value; } }
    public TextStyle Style { get; set; }

    // Jobb szél; a "szélesség" nevű tagok is a jobb szél helyét kapják
    public void aiy(double p_Value) { Right = p_Value; }
    public void SetRight(double p_Value) { Right = p_Value; }
    public void SetWidth(double p_Value) { Right = p_Value; }
    public double Width { get { return Right; } set { Right = value; } }

    // Igazítás
    public void aiy(System.Windows.TextAlignment p_Value) { Alignment = p_Value; }
    public void SetAlignment(System.Windows.TextAlignment p_Value) { Alignment = p_Value; }
    public System.Windows.TextAlignment Align { get { return Alignment; } set { Alignment = value; } }
    public System.Windows.TextAlignment TextAlignment { get { return Alignment; } set { Alignment = value; } }

    // Betűstílus
    public TextStyle aix { get { return Style; } set { Style = value; } }
    public TextStyle Font { get { return Style; } set { Style = value; } }
}
