using System;
using System.Globalization;

/// <summary>A könyvelési tételek időszaka (a könyvelés dátuma, T001_08) a kartonhoz és a törléshez</summary>
public static class LedgerPeriod
{
    /// <summary>Érvényes időszak-e: két dátum (éééé-hh-nn), az első nem későbbi a másodiknál</summary>
    public static bool IsValid(string p_From, string p_To)
    {
        DateTime from, to;
        return DateTime.TryParseExact(p_From, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out from)
            && DateTime.TryParseExact(p_To, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out to)
            && from <= to;
    }
}
