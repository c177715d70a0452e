using System.Collections.Generic;

/// <summary>
/// Egy főkönyvi számla besorolása (SZAMLATUKOR_05) a csoportszerkesztőben: a számla, a neve, a besorolása,
/// és a betöltéskori besorolása (mentéskor csak a megváltozott sorok íródnak vissza).
/// </summary>
public sealed class AccountGroupRow
{
    public string Account { get; set; }
    public string Name { get; set; }
    public string Kind { get; set; }
    public string OriginalKind { get; set; }

    public bool IsChanged { get { return Kind != OriginalKind; } }

    /// <summary>A számla a nevével (a választólistákban így látszik)</summary>
    public override string ToString() { return Account + " " + Name; }
}

/// <summary>
/// A cég főkönyvi számláinak csoportjai (besorolása, SZAMLATUKOR_05), ahogy a számla szerkesztője
/// (RecordEditWindow18) és az adatcsere (ExportWindow2) ismeri őket: vevő, szállító, pénztár, bank, előzetesen
/// felszámított áfa, fizetendő áfa, árbevétel, költség, vagy nincs besorolva.
/// </summary>
public static class AccountGroups
{
    /// <summary>A csoportok: kód (Item) és megnevezés (Desc), a szerkesztő választólistája</summary>
    public static List<ListItem> Kinds()
    {
        Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        return new List<ListItem>
        {
            new ListItem { Item = StringTable.Get(-371546903), Desc = localizer.Translate(StringTable.Get(-371400548)) },
            new ListItem { Item = StringTable.Get(-371489001), Desc = localizer.Translate(StringTable.Get(-371400549)) },
            new ListItem { Item = StringTable.Get(-371489263), Desc = localizer.Translate(StringTable.Get(-371461919)) },
            new ListItem { Item = StringTable.Get(-371485589), Desc = localizer.Translate(StringTable.Get(-371400550)) },
            new ListItem { Item = StringTable.Get(-371485616), Desc = localizer.Translate(StringTable.Get(-371400551)) },
            new ListItem { Item = StringTable.Get(-371485607), Desc = localizer.Translate(StringTable.Get(-371400552)) },
            new ListItem { Item = StringTable.Get(-371485618), Desc = localizer.Translate(StringTable.Get(-371400553)) },
            new ListItem { Item = StringTable.Get(-371485641), Desc = localizer.Translate(StringTable.Get(-371400554)) },
            new ListItem { Item = StringTable.Get(-371581038), Desc = localizer.Translate(StringTable.Get(-371400555)) }
        };
    }

    /// <summary>Ismert csoport-e (a besorolás csak ezek egyike lehet)</summary>
    public static bool IsKind(string p_Kind)
    {
        return Kinds().Exists(k => k.Item == p_Kind);
    }

    /// <summary>A cég számlái számlaszám szerint, a besorolásukkal (üres besorolás: nincs besorolva)</summary>
    public static List<AccountGroupRow> Load(Shared.MyConnect p_Connection, string p_Company)
    {
        var rows = new List<AccountGroupRow>();
        Shared.MyQuery query = p_Connection.AddQuery("SELECT SZAMLATUKOR_02, SZAMLATUKOR_03, SZAMLATUKOR_05 FROM SZAMLATUKOR WHERE SZAMLATUKOR_01 = @SZAMLATUKOR_01 ORDER BY SZAMLATUKOR_02",
            new List<QueryParameter> { new QueryParameter { Name = "SZAMLATUKOR_01", Value = p_Company ?? string.Empty } }, true);
        for (; query.Status; query.Skip())
        {
            string kind = query.FieldGet("SZAMLATUKOR_05").Trim();
            if (kind.Length == 0)
                kind = StringTable.Get(-371581038);
            rows.Add(new AccountGroupRow { Account = query.FieldGet("SZAMLATUKOR_02"), Name = query.FieldGet("SZAMLATUKOR_03"), Kind = kind, OriginalKind = kind });
        }
        query.FreeQuery();
        return rows;
    }

    /// <summary>
    /// A megváltozott besorolások mentése egy tranzakcióban; a mentett sorok száma, vagy -1, ha egy besorolás nem
    /// ismert csoport, vagy a mentés nem sikerült (ekkor semmi sem változik). Sikeres mentés után a sorok
    /// betöltéskori besorolása a mentett lesz.
    /// </summary>
    public static int Save(Shared.MyConnect p_Connection, string p_Company, List<AccountGroupRow> p_Rows)
    {
        List<AccountGroupRow> changed = p_Rows.FindAll(r => r.IsChanged);
        if (changed.Exists(r => !IsKind(r.Kind)))
            return -1;
        if (changed.Count == 0)
            return 0;
        QueryOptions transaction = p_Connection.BeginTransaction();
        if (transaction == null)
            return -1;
        foreach (AccountGroupRow row in changed)
        {
            var parameters = new List<QueryParameter>
            {
                new QueryParameter { Name = "SZAMLATUKOR_05", Value = row.Kind },
                new QueryParameter { Name = "SZAMLATUKOR_01", Value = p_Company ?? string.Empty },
                new QueryParameter { Name = "SZAMLATUKOR_02", Value = row.Account }
            };
            if (p_Connection.Execute("UPDATE SZAMLATUKOR SET SZAMLATUKOR_05 = @SZAMLATUKOR_05 WHERE SZAMLATUKOR_01 = @SZAMLATUKOR_01 AND SZAMLATUKOR_02 = @SZAMLATUKOR_02", parameters, transaction) != 1)
            {
                p_Connection.Rollback(transaction);
                return -1;
            }
        }
        if (!p_Connection.Commit(transaction))
            return -1;
        foreach (AccountGroupRow row in changed)
            row.OriginalKind = row.Kind;
        return changed.Count;
    }
}
