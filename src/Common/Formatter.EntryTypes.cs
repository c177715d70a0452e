/// <summary>
/// A könyvelési tételek fajtái (T001_34) a tétel csoportja (T001_04) szerint, ahogy a ConfigurationWindow
/// megnyitja őket (mint a RecordListWindow): az S csoport a szállítói, a V csoport a vevő oldal.
/// </summary>
public partial class Formatter
{
    /// <summary>Az S csoport: szállítói számla (EntryWindow), kifizetései (TransactionEntryWindow), negált összegű tétel (RecordEditorWindow4)</summary>
    public const int FirstGroupEntryType = bkz, FirstGroupTransactionType = bla, FirstGroupRecordType = blc;
    /// <summary>A V csoport: vevő számla, befizetései, alapértelmezett rekordtípus</summary>
    public const int SecondGroupEntryType = bkq, SecondGroupTransactionType = bkr, SecondGroupRecordType = bkt;
}
