using System;

namespace Shared
{
    /// <summary>
    /// Egy bizonylat egy nyitott tétel / kiegyenlítés sora a T016 táblából (a bizonylattal együtt mentik,
    /// utána a bizonylat kiegyenlített összegét újraszámolják).
    /// </summary>
    public class t016_rec
    {
        /// <summary>Bizonylattípus</summary>
        public string t016_01 { get; set; }
        /// <summary>Bizonylatszám (üres: a mentéskor a bizonylat száma kerül bele)</summary>
        public string t016_02 { get; set; }
        /// <summary>A sor azonosítója (üres: új sor, a mentés sorszámot ad neki)</summary>
        public string t016_03 { get; set; }
        /// <summary>Hivatkozás (bizonylatszám, szöveg)</summary>
        public string t016_04 { get; set; }
        /// <summary>Kiegyenlítés kódja</summary>
        public string t016_05 { get; set; }
        /// <summary>Dátum</summary>
        public DateTime t016_06 { get; set; }
        /// <summary>Összeg forintban</summary>
        public double t016_07 { get; set; }
        /// <summary>Napok száma (késedelem)</summary>
        public double t016_08 { get; set; }
        /// <summary>Devizanem</summary>
        public string t016_09 { get; set; }
        /// <summary>Árfolyam</summary>
        public double t016_10 { get; set; }
        /// <summary>Összeg devizában</summary>
        public double t016_11 { get; set; }
        /// <summary>Cégkód</summary>
        public string t016_12 { get; set; }
        /// <summary>A kapcsolódó könyvelés (tétel) száma</summary>
        public string t016_13 { get; set; }
        /// <summary>A sor fajtája (Formatter sorfajta-konstansai)</summary>
        public double t016_14 { get; set; }
    }
}
