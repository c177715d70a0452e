using System.Windows.Media;

/// <summary>
/// Egy vegyes könyvelési tétel sora (T001) a tartozik vagy a követel oldal listájában: a mezők értékei,
/// az oldal, a sor állapota (új, módosított, törölt) és a szűréshez összefűzött szöveg.
/// </summary>
public class ItemRow
{
    string side = string.Empty;
    int state;
    int originalState = -1;
    string filterText = string.Empty;
    string extraText = string.Empty;
    double extraAmount;

    /// <summary>Főkönyvi számla</summary>
    public string T001_02 { get; set; }
    /// <summary>A főkönyvi számla neve</summary>
    public string AccountName { get; set; }
    /// <summary>Összeg forintban (a tartozik vagy a követel oszlopból, az oldal szerint)</summary>
    public double Amount { get; set; }
    /// <summary>Ellenszámla</summary>
    public string CounterAccount { get; set; }
    /// <summary>Bizonylatszám (T001_11)</summary>
    public string DocumentNumber { get; set; }
    /// <summary>Csoport: a kiegyenlített számla száma, az összetartozó sorok közös kulcsa</summary>
    public string Group { get; set; }
    /// <summary>Szöveg (T001_12)</summary>
    public string Text { get; set; }
    /// <summary>Áfakód</summary>
    public string VatCode { get; set; }
    /// <summary>Az áfakód kulcsa (AFAKODOK_03)</summary>
    public double VatRate { get; set; }
    /// <summary>Fizetési határidő (szövegként, üres: nincs)</summary>
    public string DueDate { get; set; }
    /// <summary>Teljesítés dátuma (szövegként, üres: nincs)</summary>
    public string FulfilmentDate { get; set; }
    /// <summary>Első elemzőkód (a költséghelyek között ellenőrzik)</summary>
    public string CostCentre { get; set; }
    /// <summary>Második elemzőkód (a projektkódok között ellenőrzik)</summary>
    public string Project { get; set; }
    /// <summary>Harmadik elemzőkód (a munkaszámok között ellenőrzik)</summary>
    public string JobNumber { get; set; }
    /// <summary>A sor forrásának jele (betöltéskor az ablak üzemmódja szerint)</summary>
    public string Source { get; set; }
    /// <summary>Devizanem</summary>
    public string Currency { get; set; }
    /// <summary>Összeg devizában</summary>
    public double CurrencyAmount { get; set; }
    /// <summary>Árfolyam</summary>
    public double Rate { get; set; }
    /// <summary>Bizonylattípus (T001_04)</summary>
    public string DocumentType { get; set; }
    /// <summary>Kapcsolt tétel</summary>
    public string LinkedItem { get; set; }
    /// <summary>Rekordtípus (Formatter rekordtípus-állandói)</summary>
    public int RecordType { get; set; }
    /// <summary>Rögzítés dátuma (szövegként)</summary>
    public string EntryDate { get; set; }
    /// <summary>Sorszám (T001_05)</summary>
    public string Sequence { get; set; }
    /// <summary>Az állapot ikonja a listában</summary>
    public ImageSource Icon { get; set; }

    /// <summary>Az oldal (T: tartozik, K: követel)</summary>
    public string cwv() { return side; }
    public void cwv(string p_Side) { side = p_Side; }

    /// <summary>
    /// A sor állapota, a mentési művelet: 0: felvitel, 1: módosítás, 3: törlésre jelölt (kimarad az összesítésből,
    /// mentéskor törlődik), 2: a törlési jel visszavonva (a sor nem változik).
    /// </summary>
    public int oed() { return state; }
    public void cwk(int p_State) { state = p_State; }

    /// <summary>
    /// A sor betöltéskori állapota; ha eltér az állapottól, a sort menteni kell. Alapértéke -1,
    /// így a betöltés nélkül felvett sor mindig mentésre kerül.
    /// </summary>
    public int oee() { return originalState; }
    public void cwl(int p_State) { originalState = p_State; }

    /// <summary>A szűréshez összefűzött mezők szövege</summary>
    public string cxc() { return filterText; }
    public void cxc(string p_Text) { filterText = p_Text; }

    /// <summary>Kísérő szöveg (a hívók csak alaphelyzetbe állítják)</summary>
    public void cxb(string p_Text) { extraText = p_Text; }

    /// <summary>Kísérő összeg (a hívók csak alaphelyzetbe állítják)</summary>
    public void cwn(double p_Amount) { extraAmount = p_Amount; }

    // A tételszerkesztő (RecordEditWindow16) ugyanezeket a mezőket RecordItem néven, olvasható nevekkel írja.
    /// <summary>A főkönyvi számla neve</summary>
    public string CodeName { get => AccountName; set => AccountName = value; }
    /// <summary>Összeg forintban</summary>
    public double Price { get => Amount; set => Amount = value; }
    /// <summary>Ellenszámla (több is, vesszővel elválasztva)</summary>
    public string Tags { get => CounterAccount; set => CounterAccount = value; }
    /// <summary>Bizonylatszám (T001_11)</summary>
    public string Notes { get => DocumentNumber; set => DocumentNumber = value; }
    /// <summary>Hivatkozás (T001_13): a kiegyenlített számla száma</summary>
    public string OwnerCode { get => Group; set => Group = value; }
    /// <summary>Szöveg (T001_12)</summary>
    public string Location { get => Text; set => Text = value; }
    /// <summary>Áfakód (T001_20)</summary>
    public string ContactCode { get => VatCode; set => VatCode = value; }
    /// <summary>Az áfakód kulcsa (T001_14)</summary>
    public double ContactValue { get => VatRate; set => VatRate = value; }
    /// <summary>Fizetési határidő (T001_23)</summary>
    public string Reference { get => DueDate; set => DueDate = value; }
    /// <summary>Számla kelte (T001_24)</summary>
    public string Comment { get => FulfilmentDate; set => FulfilmentDate = value; }
    /// <summary>Költséghely (T001_16)</summary>
    public string GroupCode { get => CostCentre; set => CostCentre = value; }
    /// <summary>Projektkód (T001_17)</summary>
    public string CategoryCode { get => Project; set => Project = value; }
    /// <summary>Munkaszám (T001_18)</summary>
    public string SubcategoryCode { get => JobNumber; set => JobNumber = value; }
    /// <summary>Devizanem (T001_25)</summary>
    public string AltName { get => Currency; set => Currency = value; }
    /// <summary>Összeg devizában</summary>
    public double Quantity { get => CurrencyAmount; set => CurrencyAmount = value; }
    /// <summary>Árfolyam (T001_28)</summary>
    public double UnitFactor { get => Rate; set => Rate = value; }
    /// <summary>Bizonylattípus (T001_04)</summary>
    public string Kind { get => DocumentType; set => DocumentType = value; }
    /// <summary>Kapcsolt tétel (T001_29)</summary>
    public string SourceTag { get => LinkedItem; set => LinkedItem = value; }
    /// <summary>Teljesítés dátuma (T001_09)</summary>
    public string Remarks { get => EntryDate; set => EntryDate = value; }
    /// <summary>Sorszám (T001_05)</summary>
    public string SequenceCode { get => Sequence; set => Sequence = value; }
    /// <summary>Tétel fajtája (T001_34)</summary>
    public int ActiveFlag { get => RecordType; set => RecordType = value; }

    // A vegyes könyvelés ablakának (DetailWindow) oszlopai és rendezésük (InvoiceController.SortListViewOnHeaderClick)
    // ugyanezeket a mezőket az oszlopuk nevén olvassák.
    public string T001_02Desc => AccountName;
    public double TETEL_OSSZEG => Amount;
    public string T001_15 => CounterAccount;
    public string T001_11 => DocumentNumber;
    public string T001_13 => Group;
    public string T001_12 => Text;
    public string T001_20 => VatCode;
    public double T001_14 => VatRate;
    public string T001_23 => DueDate;
    public string T001_24 => FulfilmentDate;
    public string T001_16 => CostCentre;
    public string T001_17 => Project;
    public string T001_18 => JobNumber;
    public string T001_09 => EntryDate;

    /// <summary>A tétel kiegyenlítés (a hivatkozott számlát egyenlíti ki): a fajtája Formatter.bkx</summary>
    public bool IsActive() { return RecordType == Formatter.bkx; }
    /// <summary>Kiegyenlítő tétel (Formatter.bkx) vagy alaptétel (Formatter.bku)</summary>
    public void SetActive(bool p_Active) { RecordType = p_Active ? Formatter.bkx : Formatter.bku; }

    public string GetListType() { return cwv(); }
    public void SetListType(string p_Side) { cwv(p_Side); }
    public void SetState(int p_State) { cwk(p_State); }
}
