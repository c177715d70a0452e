using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A pénztárbizonylat (NYOMTATVANYSOR fej, BIZONYLATTETELEK tételek) könyvelése a könyvelési tételek közé (T136).
/// Egy bizonylat könyvelése egy könyvelési bizonylat: T136_22 a cég, T136_01 a PT (pénztárbizonylat) típus, T136_02 a
/// bizonylatszám (pénztár/sorszám), az eredeti bizonylat (T136_38..40) a pénztárbizonylat és a tétele. Minden tétel a nettó összegét
/// a tétel számlájára, az áfáját az áfa számlájára könyveli, a pénztár főkönyvi számlájával (KODLISTA_05) szemben:
/// bevételnél (BE) a pénztár tartozik, kiadásnál (KI) követel. A tétel összege nettó (BIZONYLATTETELEK_26 = N: az áfa
/// még hozzájön) vagy bruttó (I: az áfát tartalmazza). A könyvelt tételek BIZONYLATTETELEK_05-be a bizonylatszámot,
/// a bizonylat NYOMTATVANYSOR_05-be I-t kap (véglegesítve: ettől nyomtatható).
/// WPF nélkül is működik.
/// </summary>
public static class CashVoucherPosting
{
    /// <summary>A pénztárbizonylatok könyvelési bizonylattípusa (T136_01, BIZONYLATTIPUSOK)</summary>
    public const string DocumentType = "PT";
    /// <summary>A tartozik és a követel sor fajtája (T136_21), ahogy a kézi könyvelés is írja</summary>
    public const int DebitRow = 21, CreditRow = 22;

    /// <summary>Egy pénztárbizonylat-tétel, amennyit a könyveléséhez tudni kell</summary>
    public sealed class VoucherLine
    {
        /// <summary>A tétel sorszáma (BIZONYLATTETELEK_04)</summary>
        public string LineNumber = string.Empty;
        /// <summary>Kelte (BIZONYLATTETELEK_25)</summary>
        public DateTime Date;
        /// <summary>Szövege (BIZONYLATTETELEK_07)</summary>
        public string Text = string.Empty;
        /// <summary>Az összeg és számlája, munkaszáma (BIZONYLATTETELEK_08, _09, _16)</summary>
        public double Amount;
        public string Account = string.Empty;
        public string WorkNumber = string.Empty;
        /// <summary>Az áfa összege, áfakódja, számlája, munkaszáma (BIZONYLATTETELEK_10, _06, _11, _17)</summary>
        public double VatAmount;
        public string VatCode = string.Empty;
        public string VatAccount = string.Empty;
        public string VatWorkNumber = string.Empty;
        /// <summary>Az összeg bruttó, az áfát már tartalmazza (BIZONYLATTETELEK_26 = I)</summary>
        public bool Gross;
    }

    /// <summary>Egy könyvelési tétel (T136 sor)</summary>
    public sealed class PostingRow
    {
        /// <summary>A könyvelési tétel sorszáma a bizonylaton belül (T136_03), tartozik és követel sora ugyanaz</summary>
        public int Entry;
        /// <summary>T: tartozik, K: követel (T136_07)</summary>
        public string Side = string.Empty;
        public string Account = string.Empty;
        public string CounterAccount = string.Empty;
        public double Amount;
        public string VatCode = string.Empty;
        public double VatAmount;
        public string WorkNumber = string.Empty;
        public string Text = string.Empty;
        public DateTime Date;
        public string LineNumber = string.Empty;
    }

    /// <summary>A bizonylat könyvelési száma: pénztár/sorszám (T136_02, BIZONYLATTETELEK_05)</summary>
    public static string DocumentNumber(string p_Desk, string p_Serial)
    {
        return (p_Desk ?? string.Empty).Trim() + StringTable.Get(-371532532) + (p_Serial ?? string.Empty).Trim();
    }

    /// <summary>A következő sorszám a legnagyobb eddiginél eggyel több, balról nullákkal a hosszára</summary>
    public static string NextSerial(string p_Last, int p_Width)
    {
        long last;
        if (!long.TryParse((p_Last ?? string.Empty).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out last))
            last = 0;
        return (last + 1).ToString(CultureInfo.InvariantCulture).PadLeft(p_Width, '0');
    }

    /// <summary>
    /// A könyvelési tételek a bizonylat tételeiből: tételenként a nettó rész (bruttó összegnél az áfa nélkül) a tétel
    /// számlájára, az áfa (ha van) az áfa számlájára, a pénztár számlájával szemben; bevételnél (BE) a pénztár a
    /// tartozik, kiadásnál a követel oldal. Nulla összegű rész nem kerül könyvelésre.
    /// </summary>
    public static List<PostingRow> Rows(string p_Direction, string p_CashAccount, IEnumerable<VoucherLine> p_Lines)
    {
        bool receipt = (p_Direction ?? string.Empty).Trim() == StringTable.Get(-371539228);
        var rows = new List<PostingRow>();
        int entry = 0;
        foreach (VoucherLine line in p_Lines)
        {
            double vat = Math.Round(line.VatAmount, 2, MidpointRounding.AwayFromZero);
            double net = Math.Round(line.Gross ? line.Amount - vat : line.Amount, 2, MidpointRounding.AwayFromZero);
            if (net != 0d)
                AddEntry(rows, ++entry, receipt, p_CashAccount, line.Account, net, string.Empty, 0d, line.WorkNumber, line);
            if (vat != 0d)
                AddEntry(rows, ++entry, receipt, p_CashAccount, line.VatAccount, vat, line.VatCode, vat, line.VatWorkNumber, line);
        }
        return rows;
    }

    static void AddEntry(List<PostingRow> p_Rows, int p_Entry, bool p_Receipt, string p_CashAccount, string p_Account, double p_Amount, string p_VatCode, double p_Vat, string p_WorkNumber, VoucherLine p_Line)
    {
        string debit = p_Receipt ? p_CashAccount : p_Account;
        string credit = p_Receipt ? p_Account : p_CashAccount;
        p_Rows.Add(new PostingRow { Entry = p_Entry, Side = StringTable.Get(-371548163), Account = debit, CounterAccount = credit, Amount = p_Amount, VatCode = p_VatCode, VatAmount = p_Vat, WorkNumber = p_WorkNumber, Text = p_Line.Text, Date = p_Line.Date, LineNumber = p_Line.LineNumber });
        p_Rows.Add(new PostingRow { Entry = p_Entry, Side = StringTable.Get(-371549568), Account = credit, CounterAccount = debit, Amount = p_Amount, VatCode = p_VatCode, VatAmount = p_Vat, WorkNumber = p_WorkNumber, Text = p_Line.Text, Date = p_Line.Date, LineNumber = p_Line.LineNumber });
    }

    static List<QueryParameter> Parameters(params string[] p_NamesAndValues)
    {
        var parameters = new List<QueryParameter>();
        for (int i = 0; i < p_NamesAndValues.Length; i += 2)
            parameters.Add(new QueryParameter { Name = p_NamesAndValues[i], Value = p_NamesAndValues[i + 1] });
        return parameters;
    }

    /// <summary>A bizonylat tételei sorszám szerint</summary>
    public static List<VoucherLine> ReadLines(Shared.MyConnect p_Connection, string p_Company, string p_Desk, string p_Serial, QueryOptions p_Transaction)
    {
        var lines = new List<VoucherLine>();
        Shared.MyQuery query = p_Connection.AddQuery("SELECT * FROM BIZONYLATTETELEK WHERE BIZONYLATTETELEK_01 = @BIZONYLATTETELEK_01 AND BIZONYLATTETELEK_02 = @BIZONYLATTETELEK_02 AND BIZONYLATTETELEK_03 = @BIZONYLATTETELEK_03 ORDER BY BIZONYLATTETELEK_04",
            Parameters("BIZONYLATTETELEK_01", p_Company, "BIZONYLATTETELEK_02", p_Desk, "BIZONYLATTETELEK_03", p_Serial), true, p_Transaction);
        for (; query.Status; query.Skip())
            lines.Add(new VoucherLine
            {
                LineNumber = query.FieldGet("BIZONYLATTETELEK_04"),
                Date = query.FieldGetDate("BIZONYLATTETELEK_25"),
                Text = query.FieldGet("BIZONYLATTETELEK_07"),
                Amount = query.FieldGetDouble("BIZONYLATTETELEK_08"),
                Account = query.FieldGet("BIZONYLATTETELEK_09").Trim(),
                WorkNumber = query.FieldGet("BIZONYLATTETELEK_16").Trim(),
                VatAmount = query.FieldGetDouble("BIZONYLATTETELEK_10"),
                VatCode = query.FieldGet("BIZONYLATTETELEK_06").Trim(),
                VatAccount = query.FieldGet("BIZONYLATTETELEK_11").Trim(),
                VatWorkNumber = query.FieldGet("BIZONYLATTETELEK_17").Trim(),
                Gross = query.FieldGet("BIZONYLATTETELEK_26").Trim() == StringTable.Get(-371548322)
            });
        query.FreeQuery();
        return lines;
    }

    /// <summary>
    /// A bizonylat könyvelése (újrakönyvelése): a bizonylatszám korábbi könyvelési tételei törlődnek, a tételekből újak
    /// készülnek, a tételek és a bizonylat megkapják a könyvelés jelét. Ha a bizonylat egy számlához kapcsolódik
    /// (p_KeepInvoice), a korábbi tételek számlaszáma (T136_14) az új tételekbe is átkerül. Hibánál a p_Error mondja meg,
    /// mi a baj (nyelvi kulcs), a hívó visszavonja a tranzakciót.
    /// </summary>
    public static bool Post(Shared.MyConnect p_Connection, string p_Company, string p_Desk, string p_Serial, bool p_KeepInvoice, QueryOptions p_Transaction, out string p_Error)
    {
        p_Error = string.Empty;
        Shared.MyQuery voucher = p_Connection.AddQuery("SELECT * FROM NYOMTATVANYSOR WHERE NYOMTATVANYSOR_01 = @NYOMTATVANYSOR_01 AND NYOMTATVANYSOR_02 = @NYOMTATVANYSOR_02 AND NYOMTATVANYSOR_03 = @NYOMTATVANYSOR_03",
            Parameters("NYOMTATVANYSOR_01", p_Company, "NYOMTATVANYSOR_02", p_Desk, "NYOMTATVANYSOR_03", p_Serial), true, p_Transaction);
        bool found = voucher.Status;
        string direction = voucher.FieldGet("NYOMTATVANYSOR_04");
        voucher.FreeQuery();
        if (!found)
        {
            p_Error = StringTable.Get(-371400564);
            return false;
        }
        Shared.MyQuery desk = p_Connection.AddQuery("SELECT * FROM KODLISTA WHERE KODLISTA_01 = @KODLISTA_01 AND KODLISTA_02 = @KODLISTA_02",
            Parameters("KODLISTA_01", p_Company, "KODLISTA_02", p_Desk), true, p_Transaction);
        string cashAccount = desk.FieldGet("KODLISTA_05").Trim();
        string currency = desk.FieldGet("KODLISTA_09").Trim();
        desk.FreeQuery();
        if (cashAccount.Length == 0)
        {
            p_Error = StringTable.Get(-371400565);
            return false;
        }
        QueryService queryService = new QueryService();
        if (currency.Length == 0)
            currency = queryService.ReadFieldByKey(p_Company, p_Transaction);

        List<VoucherLine> lines = ReadLines(p_Connection, p_Company, p_Desk, p_Serial, p_Transaction);
        foreach (VoucherLine line in lines)
            if (line.Account.Length == 0 || line.VatAmount != 0d && line.VatAccount.Length == 0)
            {
                p_Error = StringTable.Get(-371488577);
                return false;
            }

        string number = DocumentNumber(p_Desk, p_Serial);
        string invoice = p_KeepInvoice ? LinkedInvoice(p_Connection, p_Company, number, p_Transaction) : string.Empty;
        bool success = Unpost(p_Connection, p_Company, number, p_Transaction);
        string user = Formatter.GetGlobal(StringTable.Get(-371586104)) as string ?? string.Empty;
        foreach (PostingRow row in Rows(direction, cashAccount, lines))
        {
            if (!success)
                break;
            Shared.MyQuery query = p_Connection.AddQuery("SELECT * FROM T136 WHERE 1 = 0", new List<QueryParameter>(), true, p_Transaction);
            bool debit = row.Side == StringTable.Get(-371548163);
            query.FieldPut("T136_22", p_Company);
            query.FieldPut("T136_01", DocumentType);
            query.FieldPut("T136_02", number);
            query.FieldPut("T136_03", row.Entry.ToString(CultureInfo.InvariantCulture).PadLeft(6, '0'));
            query.FieldPut("T136_21", debit ? DebitRow : CreditRow, 0, false);
            query.FieldPutDate("T136_04", row.Date);
            query.FieldPutDate("T136_05", row.Date);
            query.FieldPut("T136_06", row.Text);
            query.FieldPut("T136_07", row.Side);
            query.FieldPut("T136_08", row.Account);
            query.FieldPut("T136_09", row.CounterAccount);
            query.FieldPut("T136_10", debit ? row.Amount : 0d, 2, false);
            query.FieldPut("T136_26", debit ? 0d : row.Amount, 2, false);
            query.FieldPut("T136_28", debit ? row.Amount : 0d, 2, false);
            query.FieldPut("T136_29", debit ? 0d : row.Amount, 2, false);
            query.FieldPut("T136_11", row.VatCode.Length == 0 ? string.Empty.PadLeft(5, ' ') : row.VatCode);
            query.FieldPut("T136_12", row.VatAmount, 2, false);
            query.FieldPut("T136_14", invoice, true);
            query.FieldPut("T136_16", DateTime.Now);
            query.FieldPut("T136_18", user);
            query.FieldPut("T136_19", Environment.MachineName);
            query.FieldPut("T136_20", StringTable.Get(-371548322));
            query.FieldPut("T136_25", row.WorkNumber, true);
            query.FieldPut("T136_27", currency);
            query.FieldPut("T136_30", 1d, 6, false);
            query.FieldPut("T136_31", 0d, 0, false);
            query.FieldPut("T136_32", queryService.NextNumberCode(StringTable.Get(-371556359), p_Transaction));
            query.FieldPut("T136_33", StringTable.Get(-371548330));
            query.FieldPut("T136_36", StringTable.Get(-371548330));
            query.FieldPut("T136_38", DocumentType);
            query.FieldPut("T136_39", number);
            query.FieldPut("T136_40", row.LineNumber);
            success = query.Insert("T136", p_Transaction) >= 0;
            query.FreeQuery();
        }
        if (success)
            success = p_Connection.Execute("UPDATE BIZONYLATTETELEK SET BIZONYLATTETELEK_05 = @BIZONYLATTETELEK_05 WHERE BIZONYLATTETELEK_01 = @BIZONYLATTETELEK_01 AND BIZONYLATTETELEK_02 = @BIZONYLATTETELEK_02 AND BIZONYLATTETELEK_03 = @BIZONYLATTETELEK_03",
                Parameters("BIZONYLATTETELEK_05", number, "BIZONYLATTETELEK_01", p_Company, "BIZONYLATTETELEK_02", p_Desk, "BIZONYLATTETELEK_03", p_Serial), p_Transaction) >= 0;
        if (success)
            success = p_Connection.Execute("UPDATE NYOMTATVANYSOR SET NYOMTATVANYSOR_05 = @NYOMTATVANYSOR_05 WHERE NYOMTATVANYSOR_01 = @NYOMTATVANYSOR_01 AND NYOMTATVANYSOR_02 = @NYOMTATVANYSOR_02 AND NYOMTATVANYSOR_03 = @NYOMTATVANYSOR_03",
                Parameters("NYOMTATVANYSOR_05", StringTable.Get(-371548322), "NYOMTATVANYSOR_01", p_Company, "NYOMTATVANYSOR_02", p_Desk, "NYOMTATVANYSOR_03", p_Serial), p_Transaction) >= 0;
        if (!success)
            p_Error = StringTable.Get(-371513157);
        return success;
    }

    /// <summary>A bizonylatszám könyvelési tételeinek törlése</summary>
    public static bool Unpost(Shared.MyConnect p_Connection, string p_Company, string p_Number, QueryOptions p_Transaction)
    {
        return p_Connection.Execute("DELETE FROM T136 WHERE T136_22 = @T136_22 AND T136_01 = @T136_01 AND T136_02 = @T136_02",
            Parameters("T136_22", p_Company, "T136_01", DocumentType, "T136_02", p_Number), p_Transaction) >= 0;
    }

    /// <summary>A bizonylatszám könyvelési tételein álló számlaszám (üres, ha nincs)</summary>
    static string LinkedInvoice(Shared.MyConnect p_Connection, string p_Company, string p_Number, QueryOptions p_Transaction)
    {
        Shared.MyQuery query = p_Connection.AddQuery("SELECT T136_14 FROM T136 WHERE T136_22 = @T136_22 AND T136_01 = @T136_01 AND T136_02 = @T136_02 AND T136_14 IS NOT NULL ORDER BY T136_03",
            Parameters("T136_22", p_Company, "T136_01", DocumentType, "T136_02", p_Number), true, p_Transaction);
        string invoice = query.FieldGet("T136_14").Trim();
        query.FreeQuery();
        return invoice;
    }

    /// <summary>
    /// Egy könyvelt bizonylat tételének módosítása vagy törlése után a bizonylat könyvelése követi a tételeit: a
    /// könyvelési szám (BIZONYLATTETELEK_05) tételeiből újra készül; ha már nincs tétele, a könyvelése törlődik.
    /// Nem könyvelt bizonylatnál (üres szám, vagy a bizonylat nincs véglegesítve) nincs teendő.
    /// </summary>
    public static bool Repost(Shared.MyConnect p_Connection, string p_Company, string p_Desk, string p_Number, bool p_Posted, bool p_Linked, QueryOptions p_Transaction, out string p_Error)
    {
        p_Error = string.Empty;
        if (!p_Posted || string.IsNullOrWhiteSpace(p_Number))
            return true;
        Shared.MyQuery query = p_Connection.AddQuery("SELECT BIZONYLATTETELEK_03 FROM BIZONYLATTETELEK WHERE BIZONYLATTETELEK_01 = @BIZONYLATTETELEK_01 AND BIZONYLATTETELEK_02 = @BIZONYLATTETELEK_02 AND BIZONYLATTETELEK_05 = @BIZONYLATTETELEK_05",
            Parameters("BIZONYLATTETELEK_01", p_Company, "BIZONYLATTETELEK_02", p_Desk, "BIZONYLATTETELEK_05", p_Number), true, p_Transaction);
        bool hasLines = query.Status;
        string serial = query.FieldGet("BIZONYLATTETELEK_03");
        query.FreeQuery();
        if (hasLines)
            return Post(p_Connection, p_Company, p_Desk, serial, p_Linked, p_Transaction, out p_Error);
        bool success = Unpost(p_Connection, p_Company, p_Number, p_Transaction);
        if (!success)
            p_Error = StringTable.Get(-371513157);
        return success;
    }
}
