using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Shared
{
    /// <summary>
    /// Egy bizonylat (számla) feje a T171 táblából, a megjelenítéshez kiegészítve (a partner neve,
    /// a kódok szövegei, összegek forintban és devizában, szín, ikon, szűrőszöveg), a könyvelési
    /// tételeivel (T136) és áfa / nyitott tétel soraival (T016).
    /// </summary>
    public class t171_rec
    {
        /// <summary>Bizonylattípus (S: szállítói, V: vevői számla)</summary>
        public string t171_01 { get; set; }
        /// <summary>Bizonylatszám</summary>
        public string t171_02 { get; set; }
        /// <summary>Számlaszám</summary>
        public string t171_03 { get; set; }
        /// <summary>Partnerkód</summary>
        public string t171_04 { get; set; }
        /// <summary>A partner neve</summary>
        public string t171_04Desc { get; set; }
        /// <summary>A bizonylat dátuma (szövegként)</summary>
        public string t171_05 { get; set; }
        /// <summary>Teljesítés dátuma (szövegként)</summary>
        public string t171_06 { get; set; }
        /// <summary>Fizetési határidő (szövegként)</summary>
        public string t171_07 { get; set; }
        /// <summary>Devizanem</summary>
        public string t171_08 { get; set; }
        /// <summary>Árfolyam</summary>
        public double t171_10 { get; set; }
        /// <summary>Bruttó összeg forintban</summary>
        public double t171_11 { get; set; }
        /// <summary>Bruttó összeg devizában</summary>
        public double t171_12 { get; set; }
        /// <summary>Nettó összeg forintban</summary>
        public double t171_12_huf_netto { get; set; }
        /// <summary>Áfa összege forintban</summary>
        public double t171_12_huf_afa { get; set; }
        /// <summary>Nettó összeg devizában</summary>
        public double t171_12_dev_netto { get; set; }
        /// <summary>Áfa összege devizában</summary>
        public double t171_12_dev_afa { get; set; }
        /// <summary>Bruttó összeg devizában (negatív: jóváíró számla)</summary>
        public double t171_12_dev_brutto { get; set; }
        /// <summary>Kiegyenlített összeg forintban</summary>
        public double t171_13 { get; set; }
        /// <summary>Kiegyenlített összeg devizában</summary>
        public double t171_14 { get; set; }
        /// <summary>Hivatkozás</summary>
        public string t171_15 { get; set; }
        /// <summary>Kiegyenlítés kódja; S: a bizonylat a rögzítéskor kiegyenlítettnek számít</summary>
        public string t171_16 { get; set; }
        /// <summary>A kiegyenlítés kódjának megnevezése</summary>
        public string t171_16Desc { get; set; }
        /// <summary>Cégkód</summary>
        public string t171_17 { get; set; }
        public string t171_18 { get; set; }
        /// <summary>Az eredeti bizonylat száma; ha nem üres, a bizonylat fordított (sztornó) tételekkel készül</summary>
        public string t171_21 { get; set; }
        public string t171_22 { get; set; }
        public string t171_29 { get; set; }
        public string t171_30 { get; set; }
        /// <summary>A partnertörzs (T111) 09-es mezője, a szűrőszövegbe kerül</summary>
        public string t111_09 { get; set; }

        /// <summary>A tételek könyvelési dátuma (T136_04)</summary>
        public DateTime t136_04 { get; set; }
        /// <summary>A tételekbe kerülő T136_06 érték</summary>
        public string t136_06 { get; set; }
        /// <summary>A tételekbe kerülő T136_13 érték</summary>
        public string t136_13 { get; set; }
        /// <summary>A bizonylat könyvelési tételei (T136)</summary>
        public ObservableCollection<InvoiceLine> t136_records { get; set; } = new ObservableCollection<InvoiceLine>();
        /// <summary>A bizonylat áfa / nyitott tétel sorai (T016); null, ha nincsenek</summary>
        public List<t016_rec> t016_record { get; set; }

        /// <summary>A bizonylat módosult (újra kell menteni)</summary>
        public bool t171_modify { get; set; }
        /// <summary>Ki van jelölve (feldolgozásra)</summary>
        public bool Checked { get; set; }
        /// <summary>A sor háttérszíne a listában</summary>
        public Brush brush { get; set; }
        /// <summary>Az állapot ikonja a listában</summary>
        public ImageSource Icon { get; set; }
        /// <summary>A szűréshez összefűzött mezők szövege</summary>
        public string Filter { get; set; }
        /// <summary>A számla adatainak XML fájlja (nyomtatáshoz)</summary>
        public string InvoiceDataFileName { get; set; }
    }
}
