using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Adatbeviteli ablak mezőinek kezelése: a mezők (ViewItem) és beviteli dobozaik értéke.
/// </summary>
public class FormController
{
    public List<ViewItem> Items = new List<ViewItem>();

    ViewItem Find(string p_Name)
    {
        return Items.Find(i => i.Name == p_Name);
    }

    /// <summary>A mező beviteli dobozának szövege</summary>
    public string GetText(string p_Name)
    {
        ViewItem item = Find(p_Name);
        return item == null || item.ValueBox == null ? string.Empty : item.ValueBox.Text.Trim();
    }

    /// <summary>A mező értéke számként</summary>
    public double GetNumber(string p_Name)
    {
        return new Formatter().ParseNumber(GetText(p_Name));
    }

    /// <summary>A mező értéke dátumként (éééé-hh-nn, éééé.hh.nn vagy a gép formájában)</summary>
    public DateTime GetDate(string p_Name)
    {
        DateTime result;
        string text = GetText(p_Name).TrimEnd('.');
        if (DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "yyyy.MM.dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
            || DateTime.TryParse(text, out result))
            return result;
        return DateTime.MinValue;
    }
}
