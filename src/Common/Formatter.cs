using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// A program globális értékei (név -> érték), a megnyitott ablakok listája,
/// és a formázó / átalakító segédfüggvények.
/// </summary>
public partial class Formatter
{
    static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
    static readonly List<ActivityEntry> windows = new List<ActivityEntry>();
    static readonly CultureInfo hungarian = new CultureInfo("hu-HU");

    /// <summary>A könyvelési tételek fajtái (T136_31): vevő számla, befizetései, vevő oldali tétel, alapértelmezett
    /// rekordtípus, kapcsolt tétel, szállítói számla, kifizetései, szállítói oldali tétel, negált összegű tétel</summary>
    public const int bkq = 1, bkr = 2, bks = 3, bkt = 4, bku = 5, bkx = 8, bkz = 10, bla = 11, blb = 12, blc = 13, ble = 15;
    public const int DebitInvoice = bkq, DebitSide = bkt, BaseValue = bku, CreditInvoice = bkz, CreditSide = blc;
    /// <summary>A szállítói (S) tétel oldala a követel, a vevői a tartozik</summary>
    public const int PrimarySide = CreditSide, SecondarySide = DebitSide;
    /// <summary>Tételfajta: számlát kiegyenlítő (8) vagy közönséges (5) tétel</summary>
    public const int ActiveMark = bkx, InactiveMark = bku;
    /// <summary>A tétel fajtája a könyvelt tételekben (T001_34), mint az InvoiceController könyvelésénél</summary>
    public const int CurrentUserId = bku;
    /// <summary>Bizonylatfajták a kiegyenlítő ablakban</summary>
    public const int OutgoingInvoice = bkr, InventoryCount = bks, GoodsReceipt = bla, Correction = blb;
    /// <summary>A vevő (V) és a szállító (S) számlájának tételfajtája</summary>
    public const int DomesticKind = bkq, ForeignKind = bkz, PrimaryLedger = bkq, SecondaryLedger = bkz;
    /// <summary>A vevő és a szállító kiegyenlítése (ugyanaz, mint a kimenő számla és a beérkezés)</summary>
    public const int SalesInvoice = bkr, PurchaseInvoice = bla;
    /// <summary>Kiegyenlítés tételfajtája: árfolyamkülönbözet (15), illetve még nincs megadva (0)</summary>
    public const int ExchangeDifference = ble, EmptyNumber = 0;
    /// <summary>Igaz jelző (ParseFlag eredménye)</summary>
    public const bool TrueValue = true;

    /// <summary>Globális érték beállítása</summary>
    public static void SetGlobal(string p_Name, object p_Value)
    {
        lock (globals)
            globals[p_Name] = p_Value;
    }

    /// <summary>Globális érték lekérdezése (null, ha nincs)</summary>
    public static object GetGlobal(string p_Name)
    {
        object value;
        lock (globals)
            return globals.TryGetValue(p_Name, out value) ? value : null;
    }

    public static object GetSetting(string p_Name) { return GetGlobal(p_Name); }
    public static object GetResource(string p_Name) { return GetGlobal(p_Name); }
    public static object GetValue(string p_Name) { return GetGlobal(p_Name); }
    public static object GetShared(string p_Name) { return GetGlobal(p_Name); }
    public static object GetService(string p_Name) { return GetGlobal(p_Name); }
    public static object GetGlobalValue(string p_Name) { return GetGlobal(p_Name); }
    public static object GetProperty(string p_Name) { return GetGlobal(p_Name); }
    public static object FindResource(string p_Name) { return GetGlobal(p_Name); }
    public static object Resolve(string p_Name) { return GetGlobal(p_Name); }

    /// <summary>A megnyitott ablakok listája (másolat)</summary>
    public static List<ActivityEntry> bli()
    {
        lock (windows)
            return new List<ActivityEntry>(windows);
    }

    /// <summary>Egy [szakasz] sorai egy kulcsfájl szövegéből (üres, ha nincs ilyen szakasz)</summary>
    public static string bli(string p_Text, string p_Section)
    {
        var result = new System.Text.StringBuilder();
        bool inside = false;
        foreach (string line in (p_Text ?? string.Empty).Split('\n'))
        {
            string text = line.Trim();
            if (text.StartsWith("[") && text.EndsWith("]"))
                inside = string.Equals(text.Substring(1, text.Length - 2).Trim(), p_Section, StringComparison.OrdinalIgnoreCase);
            else if (inside && text.Length > 0)
                result.AppendLine(text);
        }
        return result.ToString();
    }

    /// <summary>Egy név=érték sor értéke egy szakasz soraiból (üres, ha nincs)</summary>
    public static string nxd(string p_Section, string p_Name)
    {
        foreach (string line in (p_Section ?? string.Empty).Split('\n'))
        {
            int equal = line.IndexOf('=');
            if (equal > 0 && string.Equals(line.Substring(0, equal).Trim(), p_Name, StringComparison.OrdinalIgnoreCase))
                return line.Substring(equal + 1).Trim();
        }
        return string.Empty;
    }

    static readonly byte[] cipherKey = System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes("Főkönyv"));

    /// <summary>A tárolt (titkosított, base64) jelszó visszafejtése; hibás szövegre üres</summary>
    public static string nwz(string p_Text)
    {
        try
        {
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = cipherKey;
                return System.Text.Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(p_Text ?? string.Empty), new byte[16]));
            }
        }
        catch (Exception ex) when (ex is FormatException || ex is System.Security.Cryptography.CryptographicException)
        {
            return string.Empty;
        }
    }

    public static string Decrypt(string p_Text) { return nwz(p_Text); }

    /// <summary>A jelszó titkosítva (base64), ahogy a felhasználók táblája tárolja; az nwz fejti vissza</summary>
    public static string Encrypt(string p_Text)
    {
        using (var aes = System.Security.Cryptography.Aes.Create())
        {
            aes.Key = cipherKey;
            return Convert.ToBase64String(aes.EncryptCbc(System.Text.Encoding.UTF8.GetBytes(p_Text ?? string.Empty), new byte[16]));
        }
    }

    /// <summary>Megnyitott ablak felvétele az ablaklistába</summary>
    public static void bli(string p_ID, string p_Desc, System.Windows.Window p_Window)
    {
        ActivityEntry entry = new ActivityEntry { ID = p_ID, Desc = p_Desc };
        entry.clg(p_Window);
        lock (windows)
            windows.Add(entry);
    }

    /// <summary>Bezárt ablak törlése az ablaklistából</summary>
    public static void blj(ActivityEntry p_Entry)
    {
        lock (windows)
            windows.RemoveAll(w => w.clg() == p_Entry.clg());
    }

    /// <summary>Menüparancs argumentuma: a körülvevő idézőjelek nélkül</summary>
    public void bli(ref string p_Argument)
    {
        if (p_Argument.Length >= 2 && (p_Argument[0] == '"' || p_Argument[0] == '\'') && p_Argument[p_Argument.Length - 1] == p_Argument[0])
            p_Argument = p_Argument.Substring(1, p_Argument.Length - 2);
    }

    /// <summary>Számjegy-e a karakter</summary>
    public bool bli(char p_Char) { return char.IsDigit(p_Char); }

    /// <summary>Szöveg egész számként; hibás szövegre 0</summary>
    public int ToInt(string p_Text)
    {
        return (int)ParseNumber(p_Text);
    }

    public int GetYear(string p_Text) { return ToInt(p_Text); }
    public int ToInt32(string p_Text) { return ToInt(p_Text); }
    public double ParseDouble(string p_Text) { return ParseNumber(p_Text); }
    public double ParseInvariant(string p_Text) { return ParseNumber(p_Text); }

    /// <summary>A program képei közül a megadott nevű (ablak ikonja)</summary>
    public System.Windows.Media.ImageSource nww(string p_Name)
    {
        return System.Windows.Media.Imaging.BitmapFrame.Create(new Uri("pack://application:,,,/Fokonyv;component/Images/" + p_Name, UriKind.Absolute));
    }
    public double nxq(object p_Value) { return ParseNumber(Convert.ToString(p_Value, CultureInfo.InvariantCulture)); }
    /// <summary>Egész szám szövegként (pl. az évszám)</summary>
    public string bli(int p_Value) { return p_Value.ToString(CultureInfo.InvariantCulture); }
    public int ParseYear(string p_Text) { return ToInt(p_Text); }
    /// <summary>Dátum az adatbázis formájában (éééé-hh-nn) a szövegből (éééé-hh-nn, éééé.hh.nn., ééééhhnn)</summary>
    public string Clean(string p_Text) { return FormatDate(ParseDate(p_Text)); }
    /// <summary>Időpont az adatbázis formájában (éééé-hh-nn óó:pp:mm), a FieldPutDateTime-nak</summary>
    public string ToDate(DateTime p_Time) { return nxn(p_Time); }
    public double ToNumber(string p_Text) { return ParseNumber(p_Text); }

    /// <summary>I/N jelző: igaz, ha I</summary>
    public bool ParseFlag(string p_Text) { return (p_Text ?? string.Empty).Trim() == StringTable.Get(-371548322); }

    /// <summary>Jelölőnégyzet állapota I/N jelzőként</summary>
    public string bli(System.Windows.Controls.CheckBox p_Box) { return p_Box.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330); }

    /// <summary>A választólista elemének sorszáma a kódja alapján; ha nincs ilyen, az első elem</summary>
    public int bli(string p_Item, List<ListItem> p_Items, DefaultPosition p_Default = DefaultPosition.First)
    {
        int index = p_Items == null ? -1 : p_Items.FindIndex(i => i.Item == p_Item);
        return index >= 0 ? index : (int)p_Default;
    }

    public int FindIndex(string p_Item, List<ListItem> p_Items, DefaultPosition p_Default) { return bli(p_Item, p_Items, p_Default); }
    public int IndexOfValue(string p_Item, List<ListItem> p_Items, DefaultPosition p_Default) { return bli(p_Item, p_Items, p_Default); }
    public int IndexOf(string p_Item, List<ListItem> p_Items, DefaultPosition p_Default) { return bli(p_Item, p_Items, p_Default); }

    /// <summary>A kódú és címkéjű elem sorszáma a listában (nincs ilyen: az első)</summary>
    public int bli(string p_Item, string p_Tag, List<ListItem> p_Items)
    {
        int index = p_Items.FindIndex(i => i.Item == p_Item && i.aka() == p_Tag);
        return index >= 0 ? index : 0;
    }

    /// <summary>Dátum az adatbázis és a lista formájában (éééé-hh-nn)</summary>
    public string FormatDate(DateTime p_Date)
    {
        return p_Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    public string ToDbDate(DateTime p_Date) { return FormatDate(p_Date); }
    public string FormatDbDate(DateTime p_Date) { return FormatDate(p_Date); }
    public string FormatIsoDate(DateTime p_Date) { return FormatDate(p_Date); }
    public string ToQueryDate(DateTime p_Date) { return FormatDate(p_Date); }
    public string DateToString(DateTime p_Date) { return FormatDate(p_Date); }
    public string FormatSqlDate(DateTime p_Date) { return FormatDate(p_Date); }
    public string ToSqlDate(DateTime p_Date) { return FormatDate(p_Date); }
    /// <summary>Dátum az adatcsere fájlban és a kimutatás fejlécében (éééé-hh-nn)</summary>
    public string FormatDateTime(DateTime p_Date) { return FormatDate(p_Date); }

    /// <summary>Időbélyeg a fájlnévben (ééééhhnnóóppmm)</summary>
    public string blj(DateTime p_Time)
    {
        return p_Time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
    }

    public string FormatTimestamp(DateTime p_Time) { return blj(p_Time); }
    public string ToTimeStamp(DateTime p_Time) { return blj(p_Time); }
    public string DateStamp(DateTime p_Time) { return blj(p_Time); }
    public string FormatValue(DateTime p_Time) { return blj(p_Time); }
    public string FileDate(DateTime p_Time) { return blj(p_Time); }

    /// <summary>A dátum szövege tömören (ééééhhnn), pl. fájlnévben</summary>
    public string ToCompactDate(string p_Date)
    {
        return ParseDate(p_Date).ToString("yyyyMMdd", CultureInfo.InvariantCulture);
    }

    /// <summary>Az adószám, bankszámlaszám csak a betűivel és számjegyeivel (kötőjelek, szóközök nélkül)</summary>
    public string StripSeparators(string p_Text)
    {
        return new string((p_Text ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
    }

    public string CleanFileName(string p_Text) { return ToFileName(p_Text); }
    public string Normalize(string p_Text) { return ToFileName(p_Text); }
    public string SafeFileName(string p_Text) { return ToFileName(p_Text); }
    public string ToSafeName(string p_Text) { return ToFileName(p_Text); }

    /// <summary>A szöveg fájlnévként: a fájlnévben nem állható karakterek helyett aláhúzás</summary>
    public string ToFileName(string p_Text)
    {
        char[] invalid = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|").ToArray();
        return new string((p_Text ?? string.Empty).Trim().Select(c => invalid.Contains(c) ? '_' : c).ToArray());
    }

    /// <summary>Érvényes dátum-e (nem DateTime.MinValue)</summary>
    public bool nxm(DateTime p_Date) { return p_Date != DateTime.MinValue; }
    public bool IsValidDate(DateTime p_Date) { return nxm(p_Date); }

    /// <summary>Érvényes dátum-e a szöveg</summary>
    public bool nxg(string p_Text) { return nxm(ParseDate(p_Text)); }
    /// <summary>Üres vagy érvénytelen dátum-e a szöveg</summary>
    public bool nxa(string p_Text) { return !nxg(p_Text); }
    public DateTime ToDate(string p_Text) { return ParseDate(p_Text); }

    /// <summary>Szám szövege az adatbázis formájában (tizedespont, kerekítés nélkül)</summary>
    public string blm(string p_Number) { return ParseNumber(p_Number).ToString(CultureInfo.InvariantCulture); }

    /// <summary>Dátum és idő az adatbázis formájában (éééé-hh-nn óó:pp:mm)</summary>
    public string nxn(DateTime p_Time)
    {
        return p_Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>Dátum a magyar írásmóddal (éééé.hh.nn.)</summary>
    public string ToDateText(DateTime p_Date)
    {
        return p_Date.ToString("yyyy.MM.dd.", CultureInfo.InvariantCulture);
    }

    public string FormatPrintDate(DateTime p_Date) { return ToDateText(p_Date); }
    public string ToDateTimeText(DateTime p_Date) { return ToDateText(p_Date); }

    /// <summary>Szöveg dátumként (éééé-hh-nn, éééé.hh.nn., ééééhhnn, időponttal is); hibás szövegre DateTime.MinValue</summary>
    public DateTime ParseDate(string p_Text)
    {
        DateTime result;
        string text = (p_Text ?? string.Empty).Trim().TrimEnd('.');
        if (DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "yyyy.MM.dd", "yyyy. MM. dd", "yyyyMMdd", "yyyy-MM-dd HH:mm:ss", "yyyy.MM.dd HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            return result;
        return DateTime.MinValue;
    }

    /// <summary>Időpont (óó:pp:mm)</summary>
    public string FormatTime(DateTime p_Time)
    {
        return p_Time.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
    }

    /// <summary>A hónap neve</summary>
    public string FormatValue(int p_Month)
    {
        return hungarian.DateTimeFormat.GetMonthName(p_Month);
    }

    /// <summary>Főkönyvi számlaszám a 8 jegyre kiegészítő nullák nélkül</summary>
    public string TrimCode(string p_Account) { return FormatValue(p_Account); }

    /// <summary>Számlaszám a kiegészítő nullák nélkül (a számlatükör kereséséhez)</summary>
    public string FormatValue(string p_Account)
    {
        return (p_Account ?? string.Empty).Trim().TrimEnd('0');
    }

    /// <summary>Szám szövegként, adott számú tizedesjeggyel (tizedespont, ezres tagolás nélkül)</summary>
    public string FormatValue(double p_Value, int p_Decimals)
    {
        return Math.Round(p_Value, p_Decimals, MidpointRounding.AwayFromZero).ToString("F" + p_Decimals, CultureInfo.InvariantCulture);
    }

    public string FormatNumber(double p_Value, int p_Decimals) { return FormatValue(p_Value, p_Decimals); }
    public string blj(int p_Value, int p_Length) { return PadNumber(p_Value, p_Length); }
    public string ToText(double p_Value, int p_Decimals) { return FormatValue(p_Value, p_Decimals); }
    public string ToPaddedText(double p_Value, int p_Length) { return PadNumber(p_Value, p_Length); }
    public string RoundToString(double p_Value, int p_Decimals) { return FormatValue(p_Value, p_Decimals); }
    public string FormatPlain(double p_Value, int p_Decimals) { return FormatValue(p_Value, p_Decimals); }
    public double RoundTo(double p_Value, int p_Decimals) { return Math.Round(p_Value, p_Decimals, MidpointRounding.AwayFromZero); }

    /// <summary>Szám a magyar írásmóddal (ezres tagolás, tizedesvessző), a képernyőre</summary>
    public string FormatDisplay(double p_Value, int p_Decimals) { return p_Value.ToString("N" + p_Decimals, hungarian); }
    /// <summary>Egész szám (sorszám) kódként: balról nullákkal a hosszára kiegészítve</summary>
    public string FormatDisplay(int p_Value, int p_Length) { return PadNumber(p_Value, p_Length); }
    public double ToDouble(string p_Text) { return ParseNumber(p_Text); }

    /// <summary>Egész szám balról nullákkal kiegészítve</summary>
    public string PadNumber(double p_Value, int p_Length)
    {
        return ((long)p_Value).ToString(CultureInfo.InvariantCulture).PadLeft(p_Length, '0');
    }

    /// <summary>Szöveg számmá; tizedesvessző és -pont, szóközös tagolás is; hibás szövegre 0</summary>
    public double ParseNumber(string p_Text)
    {
        double result;
        string text = (p_Text ?? string.Empty).Replace(" ", string.Empty).Replace('\u00a0'.ToString(), string.Empty).Replace(',', '.');
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
    }
}
