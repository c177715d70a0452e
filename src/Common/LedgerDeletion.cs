using System.Collections.Generic;

/// <summary>
/// Egy cég könyvelési tételeinek (T001) törlése egy időszakra (a könyvelés dátuma szerint, a két nap is benne van),
/// egy naplóra vagy minden naplóra (üres naplókód). A törlés egy tranzakció, és bekerül az eseménynaplóba.
/// </summary>
public static class LedgerDeletion
{
    const string Condition = "T001_01 = @T001_01 AND T001_08 >= @T001_08 AND T001_08 <= @T001_08";

    static List<QueryParameter> Parameters(string p_Company, string p_From, string p_To, string p_Journal, out string p_Condition)
    {
        var parameters = new List<QueryParameter>
        {
            new QueryParameter { Name = "T001_01", Value = p_Company ?? string.Empty },
            new QueryParameter { Name = "T001_08", Value = p_From },
            new QueryParameter { Name = "T001_08", Value = p_To }
        };
        p_Condition = Condition;
        if (!string.IsNullOrEmpty(p_Journal))
        {
            p_Condition += " AND T001_10 = @T001_10";
            parameters.Add(new QueryParameter { Name = "T001_10", Value = p_Journal });
        }
        return parameters;
    }

    /// <summary>A törlendő tételek száma (-1, ha a lekérdezés nem sikerült)</summary>
    public static int Count(Shared.MyConnect p_Connection, string p_Company, string p_From, string p_To, string p_Journal)
    {
        string condition;
        List<QueryParameter> parameters = Parameters(p_Company, p_From, p_To, p_Journal, out condition);
        Shared.MyQuery query = p_Connection.AddQuery("SELECT COUNT(*) AS DARAB FROM T001 WHERE " + condition, parameters, true);
        int count = query.Status ? (int)query.FieldGetDouble("DARAB") : -1;
        query.FreeQuery();
        return count;
    }

    /// <summary>A tételek törlése; a törölt tételek száma, vagy -1, ha nem sikerült (ekkor semmi sem törlődik)</summary>
    public static int Delete(Shared.MyConnect p_Connection, string p_Company, string p_From, string p_To, string p_Journal)
    {
        string condition;
        List<QueryParameter> parameters = Parameters(p_Company, p_From, p_To, p_Journal, out condition);
        QueryOptions transaction = p_Connection.BeginTransaction();
        if (transaction == null)
            return -1;
        int deleted = p_Connection.Execute("DELETE FROM T001 WHERE " + condition, parameters, transaction);
        if (deleted < 0)
        {
            p_Connection.Rollback(transaction);
            return -1;
        }
        Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        p_Connection.Log(string.Format(localizer.Translate(StringTable.Get(-371400546)), p_Company, p_From, p_To,
            string.IsNullOrEmpty(p_Journal) ? string.Empty : StringTable.Get(-371548964) + p_Journal, deleted), transaction);
        return p_Connection.Commit(transaction) ? deleted : -1;
    }
}
