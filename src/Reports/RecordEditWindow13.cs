using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    /// <summary>
    /// Projektkód felvitele, módosítása, törlése (PROJEKTKODOK): a költséghely ablaka (GroupDetailDialog) a projektkódok
    /// tábla- és oszlopkulcsaival; a projektkódok listájából, vagy egy könyvelő ablak projektkód mezőjéről (F2: új
    /// projektkód, amely mentés után a mezőbe és a név-dobozába kerül).
    /// </summary>
    public sealed class RecordEditWindow13 : GroupDetailDialog
    {
        // A kulcsok: cím (lista nélkül), tábla, kód, név, keresőlista, a kódot használó tételek vizsgálata, a kiegészítő mező
        private static readonly int[] projectKeys = { -371400574, -371541606, -371541532, -371541631, -371541506, -371540299, -371541660 };

        /// <summary>A projektkódok listájából (a lista jeleníti meg)</summary>
        public RecordEditWindow13(ReportRequest p_Request) : base(p_Request, null, null, null, projectKeys)
        {
        }

        /// <summary>Új projektkód egy könyvelő ablak mezőjéről; mentés után a kód és a név a két dobozba kerül</summary>
        public RecordEditWindow13(Window p_Owner, TextBox p_CodeBox, TextBox p_NameBox) : base(null, p_Owner, p_CodeBox, p_NameBox, projectKeys)
        {
        }

        protected override Shared.MyQuery OpenRecord(string p_Code)
        {
            return queryService.OpenByClassKey(p_Code);
        }
    }
}
