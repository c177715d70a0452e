/// <summary>
/// A nyomtatott kimutatások betűstílusa; a tagjait a nyomtatási motor adja.
/// </summary>
public sealed class TextStyle
{
    /// <summary>A betűtípus neve</summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>A betűcsalád a képernyőhöz</summary>
    public System.Windows.Media.FontFamily Family { get; set; }
    public bool Bold { get; set; }
    public bool Italic { get; set; }
    public bool Underline { get; set; }
    /// <summary>Betűméret (pont)</summary>
    public double Size { get; set; }
    /// <summary>A nyomtatási motor betűje (a motor betűkészítő függvénye adja)</summary>
    public PdfSharp.Drawing.XFont Font { get; set; }

    // Betűcsalád
    public System.Windows.Media.FontFamily FontFamily { get { return Family; } set { Family = value; } }
    public System.Windows.Media.FontFamily fteUnicode { get { return Family; } set { Family = value; } }

    // Félkövér, dőlt, aláhúzott
    public void SetBold(bool p_Value) { Bold = p_Value; }
    public void SetItalic(bool p_Value) { Italic = p_Value; }
    public void SetUnderline(bool p_Value) { Underline = p_Value; }

    // A nyomtatási motor betűje
    public PdfSharp.Drawing.XFont PdfFont { get { return Font; } set { Font = value; } }
    public PdfSharp.Drawing.XFont Handle { get { return Font; } set { Font = value; } }
    public PdfSharp.Drawing.XFont fntSign { get { return Font; } set { Font = value; } }
    public PdfSharp.Drawing.XFont Color { get { return Font; } set { Font = value; } }
}
