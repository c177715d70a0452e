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
    /// A sor állapota: az EditMode számértéke szerinti mentési művelet (0: felvitel, 1: módosítás,
    /// 2: törlés); a 3-as állapotú sor kimarad az összesítésből.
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
}
