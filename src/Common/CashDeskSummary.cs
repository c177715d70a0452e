using System;
using System.Collections.Generic;

/// <summary>
/// Egy cég egy pénztárának (KODLISTA sora) forgalma a pénztárbizonylataiból (V_PENZTARBIZONYLATOK): a nyitó
/// egyenleg (KODLISTA_07), a bevételi (BE) és kiadási (KI) bizonylatok összege havonta, a záró egyenleg, és a
/// pénztár főkönyvi számlájának (KODLISTA_05) tárgyévi egyenlege (V_SZAMLAFORGALOM) az eltéréssel együtt.
/// A pénztár egyeztetése (ShortcutCompareWindow) és havi összesítése (ShortcutMergeWindow) ebből dolgozik.
/// </summary>
public sealed class CashDeskSummary
{
    /// <summary>Egy hónap forgalma: a hónap (éééé-hh), a bevételek, a kiadások és a hónap végi egyenleg</summary>
    public sealed class Month
    {
        public string Name { get; set; } = string.Empty;
        public double Receipts { get; set; }
        public double Payments { get; set; }
        public double Closing { get; set; }
    }

    public string Company { get; private set; } = string.Empty;
    public string CashDesk { get; private set; } = string.Empty;
    /// <summary>A pénztár megnevezése (KODLISTA_03)</summary>
    public string Name { get; private set; } = string.Empty;
    /// <summary>A pénztár főkönyvi számlája (KODLISTA_05)</summary>
    public string Account { get; private set; } = string.Empty;
    /// <summary>Nyitó egyenleg (KODLISTA_07)</summary>
    public double Opening { get; private set; }
    public double Receipts { get; private set; }
    public double Payments { get; private set; }
    /// <summary>A főkönyvi számla tárgyévi tartozik és követel forgalma</summary>
    public double LedgerDebit { get; private set; }
    public double LedgerCredit { get; private set; }
    /// <summary>A bizonylatok száma</summary>
    public int Documents { get; private set; }
    public List<Month> Months { get; private set; } = new List<Month>();

    /// <summary>Záró egyenleg a bizonylatok szerint</summary>
    public double Closing { get { return Math.Round(Opening + Receipts - Payments, 2); } }
    /// <summary>A főkönyvi számla egyenlege (tartozik - követel)</summary>
    public double LedgerBalance { get { return Math.Round(LedgerDebit - LedgerCredit, 2); } }
    /// <summary>Eltérés: a bizonylatok szerinti záró egyenleg és a főkönyvi egyenleg különbsége</summary>
    public double Difference { get { return Math.Round(Closing - LedgerBalance, 2); } }

    /// <summary>A pénztár adatai, bizonylatai és főkönyvi forgalma az adatbázisból (a program kapcsolatán)</summary>
    public static CashDeskSummary Read(string p_Company, string p_CashDesk)
    {
        Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        CashDeskSummary summary = new CashDeskSummary { Company = p_Company ?? string.Empty, CashDesk = p_CashDesk ?? string.Empty };
        Shared.MyQuery desk = new QueryService().OpenByPrimaryPair(summary.Company, summary.CashDesk);
        if (desk.Status)
        {
            summary.Name = desk.FieldGet(StringTable.Get(-371539107));
            summary.Account = desk.FieldGet(StringTable.Get(-371488726));
            summary.Opening = desk.FieldGetDouble(StringTable.Get(-371533738));
        }
        desk.FreeQuery();

        var documents = new List<string[]>();
        Shared.MyQuery query = connection.AddQuery("SELECT * FROM V_PENZTARBIZONYLATOK WHERE NYOMTATVANYSOR_01 = @NYOMTATVANYSOR_01 AND NYOMTATVANYSOR_02 = @NYOMTATVANYSOR_02 ORDER BY BIZONYLATTETELEK_25, NYOMTATVANYSOR_03",
            new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371532421), Value = summary.Company }, new QueryParameter { Name = StringTable.Get(-371538980), Value = summary.CashDesk } }, true);
        for (; query.Status; query.Skip())
            documents.Add(new[] { query.FieldGet(StringTable.Get(-371532695)), query.FieldGet(StringTable.Get(-371532435)), query.FieldGet(StringTable.Get(-371544472)) });
        query.FreeQuery();
        summary.Add(documents);

        Shared.MyQuery ledger = connection.AddQuery("SELECT * FROM V_SZAMLAFORGALOM WHERE SZAMLATUKOR_01 = @SZAMLATUKOR_01 AND SZAMLATUKOR_02 = @SZAMLATUKOR_02",
            new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371555396), Value = summary.Company }, new QueryParameter { Name = StringTable.Get(-371548411), Value = summary.Account } }, true);
        if (ledger.Status)
        {
            summary.LedgerDebit = ledger.FieldGetDouble(StringTable.Get(-371548201));
            summary.LedgerCredit = ledger.FieldGetDouble(StringTable.Get(-371548187));
        }
        ledger.FreeQuery();
        return summary;
    }

    /// <summary>A bizonylatok (kelte éééé-hh-nn, BE / KI, összeg) hozzáadása havonta, a kelte sorrendjében; kelte nélkül a "----" hónapba</summary>
    void Add(IEnumerable<string[]> p_Documents)
    {
        var months = new SortedDictionary<string, Month>(StringComparer.Ordinal);
        foreach (string[] document in p_Documents)
        {
            string date = document[0] ?? string.Empty;
            string name = date.Length >= 7 ? date.Substring(0, 7) : "----";
            double amount;
            if (!double.TryParse(document[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out amount))
                amount = 0;
            Month month;
            if (!months.TryGetValue(name, out month))
                months[name] = month = new Month { Name = name };
            string direction = (document[1] ?? string.Empty).Trim().ToUpperInvariant();
            if (direction == StringTable.Get(-371539228))
            {
                month.Receipts += amount;
                Receipts += amount;
            }
            else if (direction == StringTable.Get(-371532449))
            {
                month.Payments += amount;
                Payments += amount;
            }
            Documents++;
        }
        double balance = Opening;
        Months = new List<Month>();
        foreach (Month month in months.Values)
        {
            month.Receipts = Math.Round(month.Receipts, 2);
            month.Payments = Math.Round(month.Payments, 2);
            balance = Math.Round(balance + month.Receipts - month.Payments, 2);
            month.Closing = balance;
            Months.Add(month);
        }
        Receipts = Math.Round(Receipts, 2);
        Payments = Math.Round(Payments, 2);
    }
}
