using System.Collections.Generic;
using System.Data.Common;

/// <summary>
/// Egy könyvelési tétel (T001) sorai: a cég (T001_01), a tételszám (T001_03) és a tétel csoportja (T001_04)
/// szerint, soronként (T001_05); a részletek ablak (DetailWindow) ezeket mutatja.
/// </summary>
public static class LedgerBatch
{
    /// <summary>A megmutatott oszlopok, a sor sorrendjében</summary>
    public static readonly string[] Columns = { "T001_05", "T001_08", "T001_10", "T001_11", "T001_02", "T001_15", "T001_12", "T001_06", "T001_07", "T001_25", "T001_26", "T001_27", "T001_20", "T001_22" };

    /// <summary>A tétel sorai (üres, ha a tétel nem létezik)</summary>
    public static List<DbDataRecord> Load(Shared.MyConnect p_Connection, string p_Company, string p_Batch, string p_Group)
    {
        return p_Connection.ReadRecords("SELECT " + string.Join(", ", Columns) + " FROM T001 WHERE T001_01 = @T001_01 AND T001_03 = @T001_03 AND T001_04 = @T001_04 ORDER BY T001_05",
            new List<QueryParameter>
            {
                new QueryParameter { Name = "T001_01", Value = p_Company ?? string.Empty },
                new QueryParameter { Name = "T001_03", Value = p_Batch ?? string.Empty },
                new QueryParameter { Name = "T001_04", Value = p_Group ?? string.Empty }
            });
    }
}
