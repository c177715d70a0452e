using System;
using System.Collections.Generic;
using System.Windows.Media;

/// <summary>
/// A listák sorképei: a program képei (Images mappa) név szerint, egyszer betöltve. A lista képfüggvénye
/// (Shared.ImageFunc) a kép sorszámát kéri (obh), és a lista dej listájából adja a képet.
/// </summary>
public static class ColumnIndexer
{
    /// <summary>A betöltött képek, a betöltés sorrendjében</summary>
    public static readonly List<ListImage> Images = new List<ListImage>();

    /// <summary>A kép sorszáma a neve alapján; első kéréskor betölti (-1, ha nincs ilyen kép)</summary>
    public static int obh(string p_Name)
    {
        lock (Images)
        {
            int index = Images.FindIndex(i => string.Equals(i.Name, p_Name, StringComparison.OrdinalIgnoreCase));
            if (index >= 0 || string.IsNullOrEmpty(p_Name))
                return index;
            try
            {
                Images.Add(new ListImage { Name = p_Name, bcm = new Formatter().nww(p_Name) });
                return Images.Count - 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}

/// <summary>
/// Egy sorkép: a neve (a fájl neve az Images mappában) és a kép.
/// </summary>
public sealed class ListImage
{
    public string Name = string.Empty;
    /// <summary>A kép</summary>
    public ImageSource bcm;
}
