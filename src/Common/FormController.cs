using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Adatbeviteli ablak mezőinek kezelése: a mezők (ViewItem) és beviteli dobozaik, az ablak indítása,
/// a mezők ellenőrzése és a mentés az elfogadó gombra.
/// </summary>
public class FormController
{
    public List<ViewItem> Items = new List<ViewItem>();

    /// <summary>A tábla neve</summary>
    public string ctx;
    /// <summary>Az ablak</summary>
    public Window cug;
    /// <summary>Indításkor futó eljárás</summary>
    public IsReadyCheck cuk;
    /// <summary>Üzemmód</summary>
    public EditMode cup;
    /// <summary>Mentés (az elfogadó gombra)</summary>
    public IsEnabledCheck cuj;
    /// <summary>Állapotkijelző</summary>
    public FrameworkElement cul;
    /// <summary>Elfogadó gomb</summary>
    public Button cum;

    /// <summary>Az éppen ellenőrzött mező</summary>
    ViewItem current;

    /// <summary>A mezők listája</summary>
    public List<ViewItem> cun { get { return Items; } }

    ViewItem Find(string p_Name)
    {
        return Items.Find(i => i.Name == p_Name);
    }

    /// <summary>
    /// Mező létrehozása: név, kezdőérték, felirat, típus (C, N, D), hossz, tizedesek, súgó szöveg,
    /// ellenőrző eljárás, a felirat és a beviteli doboz
    /// </summary>
    public ViewItem cur(string p_Name, string p_Value, string p_Caption, string p_Type, int p_Width, int p_Decimals, string p_Hint, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box)
    {
        ViewItem item = new ViewItem { Name = p_Name, Host = p_Validator, TitleBlock = p_Label, ValueBox = p_Box };
        item.SetCaption(p_Caption);
        item.SetLabel(p_Type);
        item.SetWidth(p_Width);
        item.SetHint(p_Hint);
        item.SetVisible(true);
        if (p_Box != null)
            p_Box.Text = p_Value;
        return item;
    }

    /// <summary>
    /// Az ablak indítása: feliratok, az elfogadó gomb, majd az indító eljárás
    /// </summary>
    public void cur()
    {
        Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        foreach (ViewItem item in Items)
        {
            if (item.TitleBlock != null)
                item.TitleBlock.Text = item.GetCaption();
            if (item.ValueBox != null)
            {
                item.ValueBox.MaxLength = item.GetWidth();
                item.ValueBox.ToolTip = localizer.Translate(item.GetHint());
            }
        }
        if (cum != null)
        {
            cum.Content = localizer.Translate("Mod_" + cup);
            cum.IsDefault = true;
            cum.Click += (sender, e) => Accept();
        }
        if (cuk != null)
            cuk();
    }

    /// <summary>Mezők ellenőrzése, majd mentés; az első hibás mezőre áll</summary>
    bool Accept()
    {
        foreach (ViewItem item in Items)
        {
            current = item;
            if (item.Host != null && !item.Host())
            {
                if (item.ValueBox != null)
                    item.ValueBox.Focus();
                return false;
            }
        }
        return cuj == null || cuj();
    }

    /// <summary>Ellenőrzés: az éppen ellenőrzött mező nem üres</summary>
    public bool cvb()
    {
        return current == null || current.ValueBox == null || current.ValueBox.Text.Trim().Length > 0;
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

    /// <summary>A mező értéke dátumként (hibás szövegre DateTime.MinValue)</summary>
    public DateTime GetDate(string p_Name)
    {
        return new Formatter().nwr(GetText(p_Name));
    }
}
