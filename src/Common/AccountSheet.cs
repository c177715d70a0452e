using System.Collections.Generic;

/// <summary>A főkönyvi számlakarton egy sora: a tétel, és a számla egyenlege a tétel után</summary>
public sealed class AccountSheetLine
{
    public string Date { get; set; }
    public string Journal { get; set; }
    public string Document { get; set; }
    public string Text { get; set; }
    public double Debit { get; set; }
    public double Credit { get; set; }
    public double Balance { get; set; }
    public string Contra { get; set; }
}

/// <summary>
/// Főkönyvi számlakarton: egy cég egy főkönyvi számlájának tételei (T001) egy időszakban, a könyvelés dátuma és a
/// bizonylatszám szerint, a halmozott (tartozik - követel) egyenleggel. A nyitó egyenleg az időszak előtti tételek
/// egyenlege, a záró a nyitó és az időszak forgalma.
/// </summary>
public sealed class AccountSheet
{
    public double Opening { get; private set; }
    public double TotalDebit { get; private set; }
    public double TotalCredit { get; private set; }
    public double Closing { get { return Opening + TotalDebit - TotalCredit; } }
    public List<AccountSheetLine> Lines { get; private set; }

    AccountSheet()
    {
        Lines = new List<AccountSheetLine>();
    }

    /// <summary>A karton a cég (T001_01), a számla (T001_02) és az időszak (éééé-hh-nn, mindkét nap benne van) szerint</summary>
    public static AccountSheet Build(Shared.MyConnect p_Connection, string p_Company, string p_Account, string p_From, string p_To)
    {
        var sheet = new AccountSheet();
        var parameters = new List<QueryParameter>
        {
            new QueryParameter { Name = "T001_01", Value = p_Company ?? string.Empty },
            new QueryParameter { Name = "T001_02", Value = p_Account ?? string.Empty },
            new QueryParameter { Name = "T001_08", Value = p_To }
        };
        Shared.MyQuery query = p_Connection.AddQuery("SELECT T001_08, T001_10, T001_11, T001_12, T001_06, T001_07, T001_15 FROM T001 WHERE T001_01 = @T001_01 AND T001_02 = @T001_02 AND T001_08 <= @T001_08 ORDER BY T001_08, T001_11, T001_05", parameters, true);
        double balance = 0d;
        for (; query.Status; query.Skip())
        {
            double debit = query.FieldGetDouble("T001_06"), credit = query.FieldGetDouble("T001_07");
            string date = query.FieldGet("T001_08");
            balance += debit - credit;
            if (string.CompareOrdinal(date, p_From ?? string.Empty) < 0)
            {
                sheet.Opening = balance;
                continue;
            }
            sheet.TotalDebit += debit;
            sheet.TotalCredit += credit;
            sheet.Lines.Add(new AccountSheetLine
            {
                Date = date,
                Journal = query.FieldGet("T001_10"),
                Document = query.FieldGet("T001_11"),
                Text = query.FieldGet("T001_12"),
                Debit = debit,
                Credit = credit,
                Balance = balance,
                Contra = query.FieldGet("T001_15")
            });
        }
        query.FreeQuery();
        return sheet;
    }
}
