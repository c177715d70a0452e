using System.Windows.Controls;

/// <summary>
/// Egy sor a rögzítő ablak mezőtáblázatában: a sor dobozai és az oszlopok (mezők) nevei.
/// </summary>
public class FieldRow
{
    public TextBox NameBox;
    public string NameField = string.Empty;
    public TextBox CodeBox;
    public string CodeField = string.Empty;
    public TextBox DescriptionBox;
    public TextBox AmountBox;
    public string AmountField = string.Empty;
    public TextBox ExtraBox;
    public string ExtraField = string.Empty;
    /// <summary>A sor gombjai: számla, áfakód, munkaszám választása (a sor tiltásához / engedélyezéséhez)</summary>
    public Button NameButton, CodeButton, ExtraButton;
    /// <summary>A számla doboza</summary>
    public TextBox cmf() { return NameBox; }
    public void cmf(TextBox p_Box) { NameBox = p_Box; }
    public void cmf(string p_Name) { NameField = p_Name; }
    public void cmf(Button p_Button) { NameButton = p_Button; }
    /// <summary>Az áfakód doboza</summary>
    public TextBox cmg() { return CodeBox; }
    public void cmg(TextBox p_Box) { CodeBox = p_Box; }
    public void cmg(string p_Name) { CodeField = p_Name; }
    public void cmg(Button p_Button) { CodeButton = p_Button; }
    /// <summary>Az áfakód megnevezésének doboza</summary>
    public TextBox cmh() { return DescriptionBox; }
    public void cmh(TextBox p_Box) { DescriptionBox = p_Box; }
    /// <summary>Az összeg oszlopának neve</summary>
    public void cmh(string p_Name) { AmountField = p_Name; }
    /// <summary>A harmadik gomb a munkaszám (Extra) választása: Button35 -> Input34 = cmj</summary>
    public void cmh(Button p_Button) { ExtraButton = p_Button; }
    /// <summary>Az összeg doboza</summary>
    public TextBox cmi() { return AmountBox; }
    public void cmi(TextBox p_Box) { AmountBox = p_Box; }
    /// <summary>A kiegészítő (munkaszám) oszlop neve</summary>
    public void cmi(string p_Name) { ExtraField = p_Name; }
    /// <summary>A kiegészítő (munkaszám) doboza</summary>
    public TextBox cmj() { return ExtraBox; }
    public void cmj(TextBox p_Box) { ExtraBox = p_Box; }
    /// <summary>Az oszlopok nevei: számla, áfakód, összeg, kiegészítő</summary>
    public string ocr() { return NameField; }
    public string oct() { return CodeField; }
    public string ocv() { return AmountField; }
    public string ocx() { return ExtraField; }
}
