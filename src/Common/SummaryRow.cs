using System.Windows;

/// <summary>
/// A kimutatás fejlécének egy szövegsora (a hívók ReportCell néven is írják): bal és jobb széle (mm),
/// szövege, igazítása, betűstílusa és hogy a fejléc hányadik sorába kerül.
/// </summary>
public class SummaryRow
{
    /// <summary>Bal szél (mm)</summary>
    public double Left { get; set; }
    /// <summary>Jobb szél (mm)</summary>
    public double Right { get; set; }
    /// <summary>Szöveg</summary>
    public string Desc { get; set; } = string.Empty;
    /// <summary>Igazítás (a TextAlignment értéke: 0 bal, 1 jobb, 2 közép); egészként, hogy a nyomtatási motor WPF nélkül is olvassa</summary>
    public int AlignmentValue { get; set; }
    public System.Windows.TextAlignment Alignment { get { return (System.Windows.TextAlignment)AlignmentValue; } set { AlignmentValue = (int)value; } }
    public TextStyle Style { get; set; }
    /// <summary>A fejléc sora, ahová kerül (0-tól)</summary>
    public int RowIndex { get; set; }

    // Jobb szél; a "szélesség" nevű tagok is a jobb szél helyét kapják
    public void atg(double p_Value) { Right = p_Value; }
    public void SetRight(double p_Value) { Right = p_Value; }
    public void SetWidth(double p_Value) { Right = p_Value; }
    public double Width { get { return Right; } set { Right = value; } }

    // Igazítás
    public void atg(System.Windows.TextAlignment p_Value) { Alignment = p_Value; }
    public void SetAlignment(System.Windows.TextAlignment p_Value) { Alignment = p_Value; }
    public System.Windows.TextAlignment Align { get { return Alignment; } set { Alignment = value; } }
    public System.Windows.TextAlignment TextAlignment { get { return Alignment; } set { Alignment = value; } }

    // Betűstílus
    public TextStyle atf { get { return Style; } set { Style = value; } }
    public TextStyle Font { get { return Style; } set { Style = value; } }

    // A fejléc sora
    public void atg(int p_Value) { RowIndex = p_Value; }
    public void SetRowIndex(int p_Value) { RowIndex = p_Value; }
    public void SetRow(int p_Value) { RowIndex = p_Value; }
    public void SetLine(int p_Value) { RowIndex = p_Value; }
    public void SetIndex(int p_Value) { RowIndex = p_Value; }
    public int Row { get { return RowIndex; } set { RowIndex = value; } }
    public int Line { get { return RowIndex; } set { RowIndex = value; } }
    public int Index { get { return RowIndex; } set { RowIndex = value; } }
}
