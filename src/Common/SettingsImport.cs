using System.Collections.Generic;

/// <summary>
/// A program beállításainak (PARAMETEREK) átvétele tabulátorral tagolt szövegből, amilyet a beállítások listájának
/// (V_PARAMETEREK) tagolt szöveges exportja ír: az első sor a fejléc, utána soronként név, típus, érték, leírás.
/// Új beállítást a felvitel, meglévőt a módosítás joga enged átvenni (a jogok első és második betűje I).
/// </summary>
public static class SettingsImport
{
    /// <summary>A szöveg beállításai (név, típus, érték, leírás); a fejléc, az üres és a név nélküli sorok kimaradnak</summary>
    public static List<string[]> Read(string p_Text)
    {
        var rows = new List<string[]>();
        string[] lines = (p_Text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split('\t');
            if (cells[0].Trim().Length == 0)
                continue;
            string[] row = new string[4];
            for (int c = 0; c < row.Length; c++)
                row[c] = c < cells.Length ? cells[c] : string.Empty;
            row[0] = row[0].Trim();
            row[1] = row[1].Trim();
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// A beállítások írása egy tranzakcióban: a meglévő név típusa, értéke és leírása módosul, az új név felvitelre
    /// kerül, ha a jogok engedik; a többi sor kimarad. Az átvett sorok száma; hibánál -1, és semmi sem íródik.
    /// </summary>
    public static int Apply(Shared.MyConnect p_Connection, List<string[]> p_Rows, string p_Rights)
    {
        string rights = p_Rights ?? string.Empty;
        bool canInsert = rights.Length > 0 && rights[0] == 'I';
        bool canModify = rights.Length > 1 && rights[1] == 'I';
        QueryOptions transaction = p_Connection.BeginTransaction();
        if (transaction == null)
            return -1;
        int count = 0;
        foreach (string[] row in p_Rows)
        {
            var key = new List<QueryParameter> { new QueryParameter { Name = "PARAMETEREK_01", Value = row[0] } };
            Shared.MyQuery query = p_Connection.AddQuery(transaction, "SELECT PARAMETEREK_01 FROM PARAMETEREK WHERE PARAMETEREK_01 = @PARAMETEREK_01", key, true);
            bool exists = query.Status;
            query.FreeQuery();
            if (exists ? !canModify : !canInsert)
                continue;
            Shared.MyQuery write = p_Connection.AddQuery(string.Empty, null, false);
            if (!exists)
                write.FieldPut("PARAMETEREK_01", row[0]);
            write.FieldPut("PARAMETEREK_02", row[1]);
            write.FieldPut("PARAMETEREK_03", row[2]);
            write.FieldPut("PARAMETEREK_04", row[3]);
            if ((exists ? write.Update("PARAMETEREK", "PARAMETEREK_01 = @PARAMETEREK_01", key, transaction) : write.Insert("PARAMETEREK", transaction)) < 0)
            {
                p_Connection.Rollback(transaction);
                return -1;
            }
            count++;
        }
        return p_Connection.Commit(transaction) ? count : -1;
    }
}
