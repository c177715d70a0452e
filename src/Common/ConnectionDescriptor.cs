using System;

/// <summary>
/// Név=érték bejegyzések egy szövegben (pl. egy beállítás értékében), adott elválasztóval.
/// </summary>
public class ConnectionDescriptor
{
    readonly string[] entries;

    public ConnectionDescriptor(string p_Separator, string p_Text)
    {
        entries = (p_Text ?? string.Empty).Split(new[] { p_Separator }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>A bejegyzés értéke (üres, ha nincs)</summary>
    public string vz(string p_Name)
    {
        foreach (string entry in entries)
        {
            int equal = entry.IndexOf('=');
            if (equal > 0 && string.Equals(entry.Substring(0, equal).Trim(), p_Name, StringComparison.OrdinalIgnoreCase))
                return entry.Substring(equal + 1).Trim();
        }
        return string.Empty;
    }

    public string GetValue(string p_Name) { return vz(p_Name); }
}
