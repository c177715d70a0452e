using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;

/// <summary>
/// A folyószámla tételek exportja dBase (DBF) táblába (ReportWindow8): a cég főkönyvi tételei (T001) a vevő (V) vagy
/// szállító (S) bizonylatairól (T171), a számla-, a partner- és a teljesítési dátum tartományból, a fizetési határidő
/// napjáig (vagy határidőtől függetlenül mind), a nyitott, a kiegyenlített vagy minden tétel, a kijelölt tulajdonosok
/// bizonylatairól. A sorok számlánként (vagy partnerenként) rendezve, összevonva, rész- és végösszeggel is kérhetők.
/// A tábla a DbfTable magyar kódlapjával íródik. A szűrés és az írás WPF nélkül is fut (Write).
/// </summary>
public sealed class ReportExporter2
{
    /// <summary>A cég kódja</summary>
    public string Company = string.Empty;
    /// <summary>A bizonylatok fajtája: V vevő, S szállító</summary>
    public string Kind = string.Empty;
    /// <summary>Főkönyvi számla tartomány</summary>
    public string AccountFrom = string.Empty, AccountTo = string.Empty;
    /// <summary>Partnerkód tartomány</summary>
    public string PartnerFrom = string.Empty, PartnerTo = string.Empty;
    /// <summary>Teljesítési dátum tartomány</summary>
    public DateTime DateFrom = DateTime.MinValue, DateTo = DateTime.MaxValue;
    /// <summary>A fizetési határidő utolsó napja (DateTime.MaxValue: határidőtől függetlenül minden tétel)</summary>
    public DateTime DueDate = DateTime.MaxValue;
    /// <summary>A tételek állapota: 0 nyitott, 1 kiegyenlített, 2 minden tétel (a TypeCombo sorrendje)</summary>
    public int State = 2;
    /// <summary>A kijelölt tulajdonosok kódjai (null: minden bizonylat, tulajdonostól függetlenül)</summary>
    public List<string> Owners;
    /// <summary>A cég, a számla és a partner neve is a sorokba kerül</summary>
    public bool Names;
    /// <summary>A számla és partner szerinti tételek egy sorba összevonva</summary>
    public bool Grouped;
    /// <summary>Részösszeg sor a számla (partner szerinti rendezésnél a partner) tételei után</summary>
    public bool Subtotals;
    /// <summary>Végösszeg sor a tábla végén</summary>
    public bool Totals;
    /// <summary>Partner, azon belül számla szerinti rendezés (különben számla, azon belül partner)</summary>
    public bool ByPartner;

    readonly Formatter formatter = new Formatter();

    // A sor oszlopai a lekérdezésben és a táblában
    const int CompanyColumn = 0, AccountColumn = 1, PartnerColumn = 2, DocumentColumn = 3, NumberColumn = 4, TextColumn = 5,
        DateColumn = 6, DueColumn = 7, DebitColumn = 8, CreditColumn = 9, RowKindColumn = 10, CompanyNameColumn = 11,
        AccountNameColumn = 12, PartnerNameColumn = 13;

    /// <summary>Export a szűrő mindegyik tételéről a fordulónapig, a fizetési határidőtől és a kiegyenlítéstől függetlenül (ReportWindow8: „mind” jelölve)</summary>
    public bool Export(Window p_Owner, DocumentController p_Form, string p_CompanyName, Reports.SelectionPanel p_Format, string p_Kind, bool p_Names, bool p_Open, ObservableCollection<CheckableItem> p_Owners)
    {
        return Export(p_Owner, p_Form, p_CompanyName, p_Format, p_Kind, p_Names, false, false, false, p_Open, false, 2, p_Owners, true);
    }

    /// <summary>Export a rendezés megadásával (partner szerint)</summary>
    public bool Export(Window p_Owner, DocumentController p_Form, string p_CompanyName, Reports.SelectionPanel p_Format, string p_Kind, bool p_Names, bool p_Totals, bool p_Subtotals, bool p_Grouped, bool p_Open, bool p_ByPartner, int p_State, ObservableCollection<CheckableItem> p_Owners)
    {
        return Export(p_Owner, p_Form, p_CompanyName, p_Format, p_Kind, p_Names, p_Totals, p_Subtotals, p_Grouped, p_Open, p_ByPartner, p_State, p_Owners, false);
    }

    /// <summary>Export számla szerinti rendezéssel</summary>
    public bool Export(Window p_Owner, DocumentController p_Form, string p_CompanyName, Reports.SelectionPanel p_Format, string p_Kind, bool p_Names, bool p_Totals, bool p_Subtotals, bool p_Grouped, bool p_Open, int p_State, ObservableCollection<CheckableItem> p_Owners)
    {
        return Export(p_Owner, p_Form, p_CompanyName, p_Format, p_Kind, p_Names, p_Totals, p_Subtotals, p_Grouped, p_Open, false, p_State, p_Owners, false);
    }

    /// <summary>
    /// A szűrő az ablak mezőiből, a fájl a cég nyomtatási mappájába (a formátum panel szerint időbélyeggel a nevében);
    /// kész fájl: megnyitás (p_Open), különben kérdés, hogy megnyissa-e
    /// </summary>
    bool Export(Window p_Owner, DocumentController p_Form, string p_CompanyName, Reports.SelectionPanel p_Format, string p_Kind, bool p_Names, bool p_Totals, bool p_Subtotals, bool p_Grouped, bool p_Open, bool p_ByPartner, int p_State, ObservableCollection<CheckableItem> p_Owners, bool p_All)
    {
        Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        Company = p_Form.GetText(StringTable.Get(-371555396));
        AccountFrom = p_Form.GetText(StringTable.Get(-371548378));
        AccountTo = p_Form.GetText(StringTable.Get(-371548446));
        PartnerFrom = p_Form.GetText(StringTable.Get(-371531269));
        PartnerTo = p_Form.GetText(StringTable.Get(-371531335));
        DateFrom = p_Form.GetDate(StringTable.Get(-371531365));
        DateTo = p_Form.GetDate(StringTable.Get(-371531401));
        // A dátum mező a fizetési határidő; „mind” jelölve a fordulónap: minden tétel, amelynek teljesítése addig esik
        DateTime date = p_Form.GetDate(StringTable.Get(-371546958));
        DueDate = p_All ? DateTime.MaxValue : date;
        if (p_All && date != DateTime.MinValue && date < DateTo)
            DateTo = date;
        Kind = p_Kind ?? string.Empty;
        State = p_State;
        Names = p_Names;
        Totals = p_Totals;
        Subtotals = p_Subtotals;
        Grouped = p_Grouped;
        ByPartner = p_ByPartner;
        Owners = null;
        if (p_Owners != null && p_Owners.Count > 0 && !AllChecked(p_Owners))
        {
            Owners = new List<string>();
            foreach (CheckableItem item in p_Owners)
                if (item.Checked)
                    Owners.Add(item.ID);
        }
        string folder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371532021), formatter.ToFileName(p_CompanyName)));
        string name = formatter.ToFileName(p_CompanyName) + StringTable.Get(-371548739) + Kind + StringTable.Get(-371548739) + formatter.FormatDate(DateFrom) + StringTable.Get(-371548739) + formatter.FormatDate(DateTo)
            + (p_Format != null && (string)p_Format.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + formatter.FileDate(DateTime.Now) : string.Empty);
        string path = Path.Combine(folder, name + StringTable.Get(-371507688));
        try
        {
            Directory.CreateDirectory(folder);
        }
        catch (Exception)
        {
        }
        if (Write(path) < 0)
        {
            DialogHelper.Show(p_Owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371569685)), path), MessageKind.Error);
            return false;
        }
        if (p_Open || DialogHelper.Confirm(p_Owner, localizer.Translate(StringTable.Get(-371523883)), string.Format(localizer.Translate(StringTable.Get(-371550730)), path), MessageKind.Question))
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        return true;
    }

    static bool AllChecked(IEnumerable<CheckableItem> p_Items)
    {
        foreach (CheckableItem item in p_Items)
            if (!item.Checked)
                return false;
        return true;
    }

    /// <summary>A tábla mezői: a sor fajtája T tétel, R részösszeg, O végösszeg; a nevek csak kérésre</summary>
    List<DbfField> Fields()
    {
        var fields = new List<DbfField>
        {
            new DbfField { dfy = "CEG", dfz = 'C', dgb = 3 },
            new DbfField { dfy = "SZAMLA", dfz = 'C', dgb = 8 },
            new DbfField { dfy = "PARTNER", dfz = 'C', dgb = 5 },
            new DbfField { dfy = "BIZONYLAT", dfz = 'C', dgb = 10 },
            new DbfField { dfy = "SZAMLASZAM", dfz = 'C', dgb = 30 },
            new DbfField { dfy = "SZOVEG", dfz = 'C', dgb = 40 },
            new DbfField { dfy = "TELJESITES", dfz = 'D', dgb = 8 },
            new DbfField { dfy = "HATARIDO", dfz = 'D', dgb = 8 },
            new DbfField { dfy = "TARTOZIK", dfz = 'N', dgb = 15, dgc = 2 },
            new DbfField { dfy = "KOVETEL", dfz = 'N', dgb = 15, dgc = 2 },
            new DbfField { dfy = "SOR", dfz = 'C', dgb = 1 }
        };
        if (Names)
        {
            fields.Add(new DbfField { dfy = "CEGNEV", dfz = 'C', dgb = 50 });
            fields.Add(new DbfField { dfy = "SZAMLANEV", dfz = 'C', dgb = 50 });
            fields.Add(new DbfField { dfy = "PARTNERNEV", dfz = 'C', dgb = 50 });
        }
        return fields;
    }

    /// <summary>
    /// A szűrő tételei a fájlba (a régi fájl helyett új tábla); az eredmény a kiírt sorok száma, -1, ha a lekérdezés
    /// vagy a fájl írása nem sikerült
    /// </summary>
    public int Write(string p_Path)
    {
        List<string[]> rows = Rows();
        if (rows == null)
            return -1;
        List<DbfField> fields = Fields();
        try
        {
            File.Delete(p_Path);
        }
        catch (Exception)
        {
            return -1;
        }
        DbfTable table = new DbfTable(p_Path);
        if (!table.CreateFile(fields, DbfKind.DBase) || !table.Open())
            return -1;
        bool success = table.CaptureFileBuffer();
        foreach (string[] row in rows)
        {
            if (!success)
                break;
            success = table.AppendRecord();
            for (int i = 0; success && i < fields.Count; i++)
                success = table.SetFieldValue(i, Fit(fields[i], row[i]));
            success = success && table.WriteCurrentRecord();
        }
        table.RestoreFileBuffer();
        table.Close();
        return success ? rows.Count : -1;
    }

    /// <summary>Az érték a mező hosszára: a szöveg levágva, a dátum ééééhhnn, a szám a tizedesjegyeivel</summary>
    string Fit(DbfField p_Field, string p_Value)
    {
        string value = p_Value ?? string.Empty;
        if (p_Field.dfz == 'D')
            return value.Replace("-", string.Empty);
        if (p_Field.dfz == 'N')
            value = formatter.FormatValue(formatter.ParseNumber(value), p_Field.dgc);
        return value.Length > p_Field.dgb ? value.Substring(0, p_Field.dgb) : value;
    }

    /// <summary>A tételek a szűrő szerint, rendezve; összevonva, rész- és végösszeggel, ha kérték (null: a lekérdezés hibás)</summary>
    List<string[]> Rows()
    {
        Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        if (connection == null)
            return null;
        var parameters = new List<QueryParameter>();
        string sql = "SELECT T001.T001_01 AS T001_01, T001.T001_02 AS T001_02, T171.T171_04 AS T171_04, T001.T001_03 AS T001_03, T001.T001_11 AS T001_11, T001.T001_12 AS T001_12, T001.T001_09 AS T001_09, T001.T001_23 AS T001_23, T001.T001_06 AS T001_06, T001.T001_07 AS T001_07, T103.T103_02 AS T103_02, SZAMLATUKOR.SZAMLATUKOR_03 AS SZAMLATUKOR_03, PARTNEREK.PARTNEREK_03 AS PARTNEREK_03"
            + " FROM T001 INNER JOIN T171 ON T171.T171_17 = T001.T001_01 AND T171.T171_01 = T001.T001_04 AND T171.T171_02 = T001.T001_03"
            + " LEFT JOIN T103 ON T103.T103_01 = T001.T001_01"
            + " LEFT JOIN SZAMLATUKOR ON SZAMLATUKOR.SZAMLATUKOR_01 = T001.T001_01 AND SZAMLATUKOR.SZAMLATUKOR_02 = T001.T001_02"
            + " LEFT JOIN PARTNEREK ON PARTNEREK.PARTNEREK_01 = T171.T171_17 AND PARTNEREK.PARTNEREK_02 = T171.T171_04"
            + " WHERE T001.T001_01 = @T001_01 AND T001.T001_04 = @T001_04 AND T001.T001_02 >= @T001_02 AND T001.T001_02 <= @T001_02"
            + " AND T171.T171_04 >= @T171_04 AND T171.T171_04 <= @T171_04 AND T001.T001_09 >= @T001_09 AND T001.T001_09 <= @T001_09";
        parameters.Add(new QueryParameter { Name = "T001_01", Value = Company });
        parameters.Add(new QueryParameter { Name = "T001_04", Value = Kind });
        parameters.Add(new QueryParameter { Name = "T001_02", Value = AccountFrom });
        parameters.Add(new QueryParameter { Name = "T001_02", Value = AccountTo });
        parameters.Add(new QueryParameter { Name = "T171_04", Value = PartnerFrom });
        parameters.Add(new QueryParameter { Name = "T171_04", Value = PartnerTo });
        parameters.Add(new QueryParameter { Name = "T001_09", Value = formatter.FormatDate(DateFrom) });
        parameters.Add(new QueryParameter { Name = "T001_09", Value = formatter.FormatDate(DateTo) });
        if (DueDate != DateTime.MaxValue)
        {
            sql += " AND COALESCE(T001.T001_23, T001.T001_09) <= @T001_23";
            parameters.Add(new QueryParameter { Name = "T001_23", Value = formatter.FormatDate(DueDate) });
        }
        if (State == 0)
            sql += " AND COALESCE(T171.T171_13, 0) <> COALESCE(T171.T171_11, 0)";
        else if (State == 1)
            sql += " AND COALESCE(T171.T171_13, 0) = COALESCE(T171.T171_11, 0)";
        if (Owners != null)
        {
            var names = new List<string>();
            foreach (string owner in Owners)
            {
                names.Add("@T171_16");
                parameters.Add(new QueryParameter { Name = "T171_16", Value = owner });
            }
            sql += names.Count == 0 ? " AND 1 = 0" : " AND T171.T171_16 IN (" + string.Join(", ", names) + ")";
        }
        sql += ByPartner ? " ORDER BY T171.T171_04, T001.T001_02, T001.T001_09, T001.T001_03, T001.T001_05" : " ORDER BY T001.T001_02, T171.T171_04, T001.T001_09, T001.T001_03, T001.T001_05";

        Shared.MyQuery query = connection.AddQuery(sql, parameters, true);
        if (!connection.Status)
        {
            query.FreeQuery();
            return null;
        }
        var rows = new List<string[]>();
        for (; query.Status; query.Skip())
            rows.Add(new[]
            {
                query.FieldGet("T001_01"), query.FieldGet("T001_02"), query.FieldGet("T171_04"), query.FieldGet("T001_03"), query.FieldGet("T001_11"),
                query.FieldGet("T001_12"), query.FieldGet("T001_09"), query.FieldGet("T001_23"), query.FieldGet("T001_06"), query.FieldGet("T001_07"), "T",
                query.FieldGet("T103_02"), query.FieldGet("SZAMLATUKOR_03"), query.FieldGet("PARTNEREK_03")
            });
        query.FreeQuery();
        return Summarize(rows);
    }

    /// <summary>Összevonás (számla és partner szerint), részösszeg a csoport váltásakor, végösszeg a végén</summary>
    List<string[]> Summarize(List<string[]> p_Rows)
    {
        var result = new List<string[]>();
        int groupColumn = ByPartner ? PartnerColumn : AccountColumn;
        double debit = 0d, credit = 0d, totalDebit = 0d, totalCredit = 0d;
        for (int i = 0; i < p_Rows.Count; i++)
        {
            string[] row = p_Rows[i];
            if (Grouped && result.Count > 0 && result[result.Count - 1][RowKindColumn] == "T"
                && result[result.Count - 1][AccountColumn] == row[AccountColumn] && result[result.Count - 1][PartnerColumn] == row[PartnerColumn])
            {
                string[] last = result[result.Count - 1];
                last[DebitColumn] = Sum(last[DebitColumn], row[DebitColumn]);
                last[CreditColumn] = Sum(last[CreditColumn], row[CreditColumn]);
            }
            else
            {
                if (Grouped)
                    row[DocumentColumn] = row[NumberColumn] = row[TextColumn] = row[DateColumn] = row[DueColumn] = string.Empty;
                result.Add(row);
            }
            debit += formatter.ParseNumber(row[DebitColumn]);
            credit += formatter.ParseNumber(row[CreditColumn]);
            if (Subtotals && (i == p_Rows.Count - 1 || p_Rows[i + 1][groupColumn] != row[groupColumn]))
            {
                result.Add(SumRow(row, "R", groupColumn, debit, credit));
                totalDebit += debit;
                totalCredit += credit;
                debit = credit = 0d;
            }
        }
        if (Totals)
            result.Add(SumRow(p_Rows.Count > 0 ? p_Rows[0] : new string[PartnerNameColumn + 1], "O", -1, totalDebit + debit, totalCredit + credit));
        return result;
    }

    string Sum(string p_First, string p_Second)
    {
        return formatter.FormatValue(formatter.ParseNumber(p_First) + formatter.ParseNumber(p_Second), 2);
    }

    /// <summary>Összeg sor: a cég, a csoport kulcsa (és neve), a tartozik és a követel összege</summary>
    string[] SumRow(string[] p_Row, string p_Kind, int p_GroupColumn, double p_Debit, double p_Credit)
    {
        string[] row = new string[PartnerNameColumn + 1];
        for (int i = 0; i < row.Length; i++)
            row[i] = string.Empty;
        row[CompanyColumn] = p_Row[CompanyColumn] ?? string.Empty;
        row[CompanyNameColumn] = p_Row[CompanyNameColumn] ?? string.Empty;
        if (p_GroupColumn >= 0)
        {
            row[p_GroupColumn] = p_Row[p_GroupColumn];
            int nameColumn = p_GroupColumn == AccountColumn ? AccountNameColumn : PartnerNameColumn;
            row[nameColumn] = p_Row[nameColumn];
        }
        row[DebitColumn] = formatter.FormatValue(p_Debit, 2);
        row[CreditColumn] = formatter.FormatValue(p_Credit, 2);
        row[RowKindColumn] = p_Kind;
        return row;
    }
}
