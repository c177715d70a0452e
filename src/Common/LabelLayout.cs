/*
 * A mutable layout record for a label, holding position, size, spacing, text and alignment values
 * with no validation or defaults beyond zero and null. Left and Desc are properties. The other
 * values are reached through get/set method pairs overloaded by name. The header and footer styles
 * are public fields that callers assign directly.
 */
using System.Windows;

public sealed class LabelLayout
{
    private int order;
    private double left;
    private double top;
    private string desc;
    private string caption;
    private double width;
    private double height;
    private double margin;
    private double padding;
    /// <summary>
    /// Both alignments use the WPF TextAlignment enum, so the vertical setting takes the same
    /// values as the horizontal one.
    /// </summary>
    private TextAlignment horizontalAlign;
    private TextAlignment verticalAlign;
    /// <summary>
    /// These have no accessors and may be null until a caller sets them.
    /// </summary>
    public TextStyle header;
    public TextStyle footer;

    public int Order() => this.order;

    public void Order(int value) => this.order = value;

    public double Left
    {
        get => this.left;
        set => this.left = value;
    }

    public double Top() => this.top;

    public void Top(double value) => this.top = value;

    public string Desc
    {
        get => this.desc;
        set => this.desc = value;
    }

    public string Caption() => this.caption;

    public void Caption(string value) => this.caption = value;

    public double Width() => this.width;

    public void Width(double value) => this.width = value;

    public double Height() => this.height;

    public void Height(double value) => this.height = value;

    public double Margin() => this.margin;

    public void Margin(double value) => this.margin = value;

    public double Padding() => this.padding;

    public void Padding(double value) => this.padding = value;

    public TextAlignment HorizontalAlign() => this.horizontalAlign;

    public void HorizontalAlign(TextAlignment value) => this.horizontalAlign = value;

    public TextAlignment VerticalAlign() => this.verticalAlign;

    public void VerticalAlign(TextAlignment value) => this.verticalAlign = value;
}
