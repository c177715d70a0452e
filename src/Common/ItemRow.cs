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
    public string l1lilliIililI { get; set; }
    /// <summary>Összeg forintban (a tartozik vagy a követel oszlopból, az oldal szerint)</summary>
    public double ii1i1i1IIlll { get; set; }
    /// <summary>Ellenszámla</summary>
    public string I1iIil1Il1II { get; set; }
    /// <summary>Bizonylatszám (T001_11)</summary>
    public string l11iIIlIi1iI1 { get; set; }
    /// <summary>Csoport: a kiegyenlített számla száma, az összetartozó sorok közös kulcsa</summary>
    public string l1IllliilI1li { get; set; }
    /// <summary>Szöveg (T001_12)</summary>
    public string iilIIiiiliIl { get; set; }
    /// <summary>Áfakód</summary>
    public string IiIIIiIi11lI { get; set; }
    /// <summary>Az áfakód kulcsa (AFAKODOK_03)</summary>
    public double IllliIiiilli { get; set; }
    /// <summary>Fizetési határidő (szövegként, üres: nincs)</summary>
    public string l11ii11Il1iI1 { get; set; }
    /// <summary>Teljesítés dátuma (szövegként, üres: nincs)</summary>
    public string li1lll1i1IIl { get; set; }
    /// <summary>Első elemzőkód (a költséghelyek között ellenőrzik)</summary>
    public string Illi1lIi11i1 { get; set; }
    /// <summary>Második elemzőkód (a projektkódok között ellenőrzik)</summary>
    public string lIi1iIlIIIII { get; set; }
    /// <summary>Harmadik elemzőkód (a munkaszámok között ellenőrzik)</summary>
    public string l1li1iill1Il { get; set; }
    /// <summary>A sor forrásának jele (betöltéskor az ablak üzemmódja szerint)</summary>
    public string lIl11lilI1ll { get; set; }
    /// <summary>Devizanem</summary>
    public string IlIiI1IlI1lI { get; set; }
    /// <summary>Összeg devizában</summary>
    public double l1lIiIillIii1 { get; set; }
    /// <summary>Árfolyam</summary>
    public double ii1Ilillli1l { get; set; }
    /// <summary>Bizonylattípus (T001_04)</summary>
    public string lIiIlili1l1i { get; set; }
    /// <summary>Kapcsolt tétel</summary>
    public string ill1lIlIIlI1 { get; set; }
    /// <summary>Rekordtípus (Formatter rekordtípus-állandói)</summary>
    public int il1IIi11ll1l { get; set; }
    /// <summary>Rögzítés dátuma (szövegként)</summary>
    public string II11IliI1lI1 { get; set; }
    /// <summary>Sorszám (T001_05)</summary>
    public string l1I1il1I1lI1i { get; set; }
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
    public string CodeName { get => l1lilliIililI; set => l1lilliIililI = value; }
    /// <summary>Összeg forintban</summary>
    public double Price { get => ii1i1i1IIlll; set => ii1i1i1IIlll = value; }
    /// <summary>Ellenszámla (több is, vesszővel elválasztva)</summary>
    public string Tags { get => I1iIil1Il1II; set => I1iIil1Il1II = value; }
    /// <summary>Bizonylatszám (T001_11)</summary>
    public string Notes { get => l11iIIlIi1iI1; set => l11iIIlIi1iI1 = value; }
    /// <summary>Hivatkozás (T001_13): a kiegyenlített számla száma</summary>
    public string OwnerCode { get => l1IllliilI1li; set => l1IllliilI1li = value; }
    /// <summary>Szöveg (T001_12)</summary>
    public string Location { get => iilIIiiiliIl; set => iilIIiiiliIl = value; }
    /// <summary>Áfakód (T001_20)</summary>
    public string ContactCode { get => IiIIIiIi11lI; set => IiIIIiIi11lI = value; }
    /// <summary>Az áfakód kulcsa (T001_14)</summary>
    public double ContactValue { get => IllliIiiilli; set => IllliIiiilli = value; }
    /// <summary>Fizetési határidő (T001_23)</summary>
    public string Reference { get => l11ii11Il1iI1; set => l11ii11Il1iI1 = value; }
    /// <summary>Számla kelte (T001_24)</summary>
    public string Comment { get => li1lll1i1IIl; set => li1lll1i1IIl = value; }
    /// <summary>Költséghely (T001_16)</summary>
    public string GroupCode { get => Illi1lIi11i1; set => Illi1lIi11i1 = value; }
    /// <summary>Projektkód (T001_17)</summary>
    public string CategoryCode { get => lIi1iIlIIIII; set => lIi1iIlIIIII = value; }
    /// <summary>Munkaszám (T001_18)</summary>
    public string SubcategoryCode { get => l1li1iill1Il; set => l1li1iill1Il = value; }
    /// <summary>Devizanem (T001_25)</summary>
    public string AltName { get => IlIiI1IlI1lI; set => IlIiI1IlI1lI = value; }
    /// <summary>Összeg devizában</summary>
    public double Quantity { get => l1lIiIillIii1; set => l1lIiIillIii1 = value; }
    /// <summary>Árfolyam (T001_28)</summary>
    public double UnitFactor { get => ii1Ilillli1l; set => ii1Ilillli1l = value; }
    /// <summary>Bizonylattípus (T001_04)</summary>
    public string Kind { get => lIiIlili1l1i; set => lIiIlili1l1i = value; }
    /// <summary>Kapcsolt tétel (T001_29)</summary>
    public string SourceTag { get => ill1lIlIIlI1; set => ill1lIlIIlI1 = value; }
    /// <summary>Teljesítés dátuma (T001_09)</summary>
    public string Remarks { get => II11IliI1lI1; set => II11IliI1lI1 = value; }
    /// <summary>Sorszám (T001_05)</summary>
    public string SequenceCode { get => l1I1il1I1lI1i; set => l1I1il1I1lI1i = value; }
    /// <summary>Tétel fajtája (T001_34)</summary>
    public int ActiveFlag { get => il1IIi11ll1l; set => il1IIi11ll1l = value; }

    // A vegyes könyvelés ablakának (DetailWindow) oszlopai és rendezésük (InvoiceController.SortListViewOnHeaderClick)
    // ugyanezeket a mezőket az oszlopuk nevén olvassák.
    public string T001_02Desc => l1lilliIililI;
    public double TETEL_OSSZEG => ii1i1i1IIlll;
    public string T001_15 => I1iIil1Il1II;
    public string T001_11 => l11iIIlIi1iI1;
    public string T001_13 => l1IllliilI1li;
    public string T001_12 => iilIIiiiliIl;
    public string T001_20 => IiIIIiIi11lI;
    public double T001_14 => IllliIiiilli;
    public string T001_23 => l11ii11Il1iI1;
    public string T001_24 => li1lll1i1IIl;
    public string T001_16 => Illi1lIi11i1;
    public string T001_17 => lIi1iIlIIIII;
    public string T001_18 => l1li1iill1Il;
    public string T001_09 => II11IliI1lI1;

    /// <summary>A tétel kiegyenlítés (a hivatkozott számlát egyenlíti ki): a fajtája Formatter.bkx</summary>
    public bool IsActive() { return il1IIi11ll1l == Formatter.bkx; }
    /// <summary>Kiegyenlítő tétel (Formatter.bkx) vagy alaptétel (Formatter.bku)</summary>
    public void SetActive(bool p_Active) { il1IIi11ll1l = p_Active ? Formatter.bkx : Formatter.bku; }

    public string GetListType() { return cwv(); }
    public void SetListType(string p_Side) { cwv(p_Side); }
    public void SetState(int p_State) { cwk(p_State); }
}
