using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A program globális értékei (név -> érték), a megnyitott ablakok listája,
/// és a formázó / átalakító segédfüggvények.
/// </summary>
public class Formatter
{
    static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
    static readonly List<ActivityEntry> windows = new List<ActivityEntry>();
    static readonly CultureInfo hungarian = new CultureInfo("hu-HU");

    /// <summary>Globális érték beállítása</summary>
    public static void bli(string p_Name, object p_Value)
    {
        lock (globals)
            globals[p_Name] = p_Value;
    }

    /// <summary>Globális érték lekérdezése (null, ha nincs)</summary>
    public static object GetGlobal(string p_Name)
    {
        object value;
        lock (globals)
            return globals.TryGetValue(p_Name, out value) ? value : null;
    }

    /// <summary>Megnyitott ablak felvétele az ablaklistába</summary>
    public static void bli(string p_ID, string p_Desc, System.Windows.Window p_Window)
    {
        ActivityEntry entry = new ActivityEntry { ID = p_ID, Desc = p_Desc };
        entry.clg(p_Window);
        lock (windows)
            windows.Add(entry);
    }

    /// <summary>Bezárt ablak törlése az ablaklistából</summary>
    public static void blj(ActivityEntry p_Entry)
    {
        lock (windows)
            windows.RemoveAll(w => w.clg() == p_Entry.clg());
    }

    /// <summary>Dátum az adatbázis és a lista formájában (éééé-hh-nn)</summary>
    public string FormatDate(DateTime p_Date)
    {
        return p_Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    /// <summary>Időpont (óó:pp:mm)</summary>
    public string FormatTime(DateTime p_Time)
    {
        return p_Time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>A hónap neve</summary>
    public string FormatValue(int p_Month)
    {
        return hungarian.DateTimeFormat.GetMonthName(p_Month);
    }

    /// <summary>Főkönyvi számlaszám a 8 jegyre kiegészítő nullák nélkül</summary>
    public string FormatValue(string p_Account)
    {
        return (p_Account ?? string.Empty).Trim().TrimEnd('0');
    }

    /// <summary>Szám szövegként, adott számú tizedesjeggyel (tizedespont, ezres tagolás nélkül)</summary>
    public string FormatValue(double p_Value, int p_Decimals)
    {
        return Math.Round(p_Value, p_Decimals, MidpointRounding.AwayFromZero).ToString("F" + p_Decimals, CultureInfo.InvariantCulture);
    }

    /// <summary>Egész szám balról nullákkal kiegészítve</summary>
    public string PadNumber(double p_Value, int p_Length)
    {
        return ((long)p_Value).ToString(CultureInfo.InvariantCulture).PadLeft(p_Length, '0');
    }

    /// <summary>Szöveg számmá; tizedesvessző és -pont, szóközös tagolás is; hibás szövegre 0</summary>
    public double ParseNumber(string p_Text)
    {
        double result;
        string text = (p_Text ?? string.Empty).Replace(" ", string.Empty).Replace('\u00a0'.ToString(), string.Empty).Replace(',', '.');
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
    }
}
