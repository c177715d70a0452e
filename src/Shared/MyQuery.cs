using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;

namespace Shared
{
    /// <summary>
    /// Egy lekérdezés eredménye a memóriában, soronként bejárva, és a kiírandó (put) mezők listája
    /// az Insert / Update parancsokhoz.
    /// </summary>
    public partial class MyQuery
    {
        private readonly MyConnect connect;
        private readonly List<string> names = new List<string>();
        private readonly List<string> types = new List<string>();
        private readonly List<object[]> rows = new List<object[]>();
        private readonly List<KeyValuePair<string, object>> putFields = new List<KeyValuePair<string, object>>();
        private int position;
        private bool forced;

        internal MyQuery(MyConnect p_Connect)
        {
            connect = p_Connect;
        }

        /// <summary>Van-e aktuális sor; beállítva: a lekérdezés sor nélkül is használható (pl. új sor írásához)</summary>
        public bool Status { get { return forced || position < rows.Count; } set { forced = value; } }

        public int FieldCount { get { return names.Count; } }

        internal bool Open(string p_Query, List<QueryParameter> p_Params, QueryOptions p_Transaction)
        {
            names.Clear();
            types.Clear();
            rows.Clear();
            position = 0;
            try
            {
                using (DbCommand command = connect.CreateCommand(p_Query, p_Params, p_Transaction))
                using (DbDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        names.Add(reader.GetName(i));
                        types.Add(TypeName(reader, i));
                    }
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
                return connect.SetStatus(true, string.Empty);
            }
            catch (Exception ex)
            {
                return connect.SetStatus(false, ex.Message);
            }
        }

        /// <summary>Következő sor</summary>
        public void Skip()
        {
            forced = false;
            if (position < rows.Count)
                position++;
        }

        public void FreeQuery()
        {
            rows.Clear();
            names.Clear();
            types.Clear();
            putFields.Clear();
            position = 0;
        }

        /// <summary>
        /// A lekérdezés sorai (az aktuálistól) HTML táblázatként a fájlba: cím, a megadott feliratok fejléce, a megadott
        /// mezők oszlopai (p_Right: jobbra igazított oszlopok, null: mind balra). Hamis, ha a fájl nem írható.
        /// </summary>
        public bool SaveToHTML(string p_File, string p_Title, string[] p_Captions, string[] p_Fields, int p_Count, bool[] p_Right)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder("<html><head><meta charset=\"utf-8\"><title>");
            html.Append(Html(p_Title)).Append("</title></head><body><h3>").Append(Html(p_Title)).Append("</h3><table border=\"1\"><tr>");
            for (int i = 0; i < p_Count; i++)
                html.Append("<th>").Append(Html(p_Captions[i])).Append("</th>");
            html.Append("</tr>");
            for (; Status; Skip())
            {
                html.Append("<tr>");
                for (int i = 0; i < p_Count; i++)
                    html.Append(p_Right != null && p_Right[i] ? "<td align=\"right\">" : "<td>").Append(Html(FieldGet(p_Fields[i]))).Append("</td>");
                html.Append("</tr>");
            }
            html.Append("</table></body></html>");
            try
            {
                System.IO.File.WriteAllText(p_File, html.ToString(), new System.Text.UTF8Encoding(false));
                return true;
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        static string Html(string p_Text)
        {
            return (p_Text ?? string.Empty).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        public string FieldName(int p_Index)
        {
            return names[p_Index];
        }

        /// <summary>A mező sorszáma a neve alapján (kis- és nagybetű nem számít); -1, ha nincs ilyen mező</summary>
        public int FieldPos(string p_Name)
        {
            return names.FindIndex(n => string.Equals(n, p_Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A mező adattípusának neve nagybetűvel, hossz és tizedesjegyek nélkül, ahogy a motor adja
        /// (MariaDB: VARCHAR, DECIMAL, INT, DATE ...; SQLite: a séma szerinti VARCHAR, DECIMAL, INTEGER, DATE ...)
        /// </summary>
        public string GetType(int p_Index)
        {
            return types[p_Index];
        }

        /// <summary>Az oszlop típusának neve a motortól, nagybetűvel, a zárójeles hossz nélkül</summary>
        static string TypeName(DbDataReader p_Reader, int p_Index)
        {
            string name = (p_Reader.GetDataTypeName(p_Index) ?? string.Empty).Trim();
            int bracket = name.IndexOf('(');
            return (bracket < 0 ? name : name.Substring(0, bracket).Trim()).ToUpperInvariant();
        }

        private object Value(string p_Name)
        {
            int index = names.FindIndex(n => string.Equals(n, p_Name, StringComparison.OrdinalIgnoreCase));
            return index < 0 || !Status ? null : rows[position][index];
        }

        internal static string AsText(object p_Value)
        {
            if (p_Value == null || p_Value is DBNull)
                return string.Empty;
            if (p_Value is DateTime)
            {
                DateTime date = (DateTime)p_Value;
                return date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd") : date.ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (p_Value is byte[])
                return System.Text.Encoding.UTF8.GetString((byte[])p_Value);
            return Convert.ToString(p_Value, CultureInfo.InvariantCulture);
        }

        public string FieldGet(string p_Name)
        {
            return AsText(Value(p_Name));
        }

        public string FieldGet(int p_Index)
        {
            return Status ? AsText(rows[position][p_Index]) : string.Empty;
        }

        public double FieldGetDouble(string p_Name)
        {
            object value = Value(p_Name);
            if (value == null || value is DBNull)
                return 0d;
            double result;
            return double.TryParse(AsText(value), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0d;
        }

        public bool FieldGetBool(string p_Name)
        {
            string value = FieldGet(p_Name).Trim();
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        public DateTime FieldGetDate(string p_Name)
        {
            object value = Value(p_Name);
            if (value is DateTime)
                return (DateTime)value;
            DateTime result;
            return DateTime.TryParse(AsText(value), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
        }

        /// <summary>A kiírandó mezők listájának törlése</summary>
        public void ClearFieldsInfo()
        {
            putFields.Clear();
        }

        private void Put(string p_Name, object p_Value)
        {
            putFields.RemoveAll(f => string.Equals(f.Key, p_Name, StringComparison.OrdinalIgnoreCase));
            putFields.Add(new KeyValuePair<string, object>(p_Name, p_Value));
        }

        public void FieldPut(string p_Name, string p_Value)
        {
            Put(p_Name, p_Value);
        }

        /// <param name="p_NullIfEmpty">Üres szöveg helyett NULL kerül a mezőbe</param>
        public void FieldPut(string p_Name, string p_Value, bool p_NullIfEmpty)
        {
            Put(p_Name, p_NullIfEmpty && string.IsNullOrEmpty(p_Value) ? null : p_Value);
        }

        /// <param name="p_Decimals">Tizedesjegyek száma</param>
        /// <param name="p_NullIfZero">Nulla helyett NULL kerül a mezőbe</param>
        public void FieldPut(string p_Name, double p_Value, int p_Decimals, bool p_NullIfZero)
        {
            double value = Math.Round(p_Value, p_Decimals, MidpointRounding.AwayFromZero);
            Put(p_Name, p_NullIfZero && value == 0d ? null : (object)(decimal)value);
        }

        /// <summary>Szám szövegként (tizedesvesszővel is), adott számú tizedesjeggyel</summary>
        public void FieldPut(string p_Name, string p_Value, int p_Decimals, bool p_NullIfZero)
        {
            FieldPut(p_Name, new Formatter().ParseNumber(p_Value), p_Decimals, p_NullIfZero);
        }

        /// <summary>
        /// Szöveg a lekérdezés adott sorszámú mezőjébe (másoláshoz: a forrás FieldGet(sorszám) szövege). Üres szöveg
        /// a nem szöveges (szám, dátum) oszlopba NULL-ként kerül, ahogy a forrásban NULL volt.
        /// </summary>
        public void FieldPut(int p_Index, string p_Value)
        {
            Put(names[p_Index], string.IsNullOrEmpty(p_Value) && !IsText(types[p_Index]) ? null : p_Value);
        }

        /// <summary>Érték a lekérdezés adott sorszámú mezőjébe; a szöveg úgy, mint a FieldPut(int, string)-nél</summary>
        public void FieldPut(int p_Index, object p_Value)
        {
            if (p_Value is string || p_Value == null)
                FieldPut(p_Index, (string)p_Value);
            else
                Put(names[p_Index], p_Value is DBNull ? null : p_Value);
        }

        /// <summary>Szám a lekérdezés adott sorszámú mezőjébe, adott számú tizedesjeggyel</summary>
        public void FieldPut(int p_Index, double p_Value, int p_Decimals, bool p_NullIfZero)
        {
            FieldPut(names[p_Index], p_Value, p_Decimals, p_NullIfZero);
        }

        /// <summary>Szöveges-e az adattípus (ismeretlen, üres név: szövegnek veszi)</summary>
        static bool IsText(string p_Type)
        {
            return p_Type.Length == 0 || p_Type.Contains("CHAR") || p_Type.Contains("TEXT") || p_Type.Contains("CLOB");
        }

        /// <summary>Időpont a mezőbe</summary>
        public void FieldPut(string p_Name, DateTime p_Value)
        {
            Put(p_Name, p_Value);
        }

        /// <summary>Szám adott számú tizedesjeggyel</summary>
        public void FieldPut(string p_Name, double p_Value, int p_Decimals)
        {
            FieldPut(p_Name, p_Value, p_Decimals, false);
        }

        /// <summary>NULL a mezőbe</summary>
        /// <summary>A kiírandó (put) mezők között a mező értéke szövegként (üres, ha nincs ilyen)</summary>
        public string FieldGetBuffer(string p_Name)
        {
            int index = putFields.FindLastIndex(f => string.Equals(f.Key, p_Name, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? string.Empty : AsText(putFields[index].Value);
        }

        /// <summary>A mezőbe tett üres szöveg helyett NULL (a kitöltött, nem kötelező mező értéke marad)</summary>
        public void SetNull(string p_Name)
        {
            if (putFields.Exists(f => string.Equals(f.Key, p_Name, StringComparison.OrdinalIgnoreCase) && string.Empty.Equals(f.Value)))
                Put(p_Name, null);
        }

        /// <summary>Időpont (éééé-hh-nn óó:pp:mm szöveg) a mezőbe</summary>
        public void FieldPutDateTime(string p_Name, string p_Value)
        {
            Put(p_Name, p_Value);
        }

        /// <summary>A kapcsolat utolsó hibája</summary>
        public string LastError { get { return connect.LastError; } }

        public void FieldPutDate(string p_Name, DateTime p_Value)
        {
            Put(p_Name, p_Value.Date);
        }

        /// <summary>
        /// Új sor a kiírandó mezőkkel; az érintett sorok száma, hibánál -1. Utána a Status a sikert mutatja.
        /// </summary>
        public int Insert(string p_Table, QueryOptions p_Transaction)
        {
            var parameters = new List<QueryParameter>();
            var columns = new List<string>();
            var values = new List<string>();
            foreach (KeyValuePair<string, object> field in putFields)
            {
                columns.Add(field.Key);
                values.Add("@f" + parameters.Count);
                parameters.Add(new QueryParameter { Name = "f" + parameters.Count, Value = field.Value });
            }
            int result = connect.Execute("INSERT INTO " + p_Table + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", values) + ")", parameters, p_Transaction);
            forced = result >= 0;
            return result;
        }

        /// <summary>
        /// A feltételnek megfelelő sorok kiírandó mezőinek módosítása; utána a Status a sikert mutatja
        /// </summary>
        public int Update(string p_Table, string p_Condition, List<QueryParameter> p_Params, QueryOptions p_Transaction)
        {
            var parameters = new List<QueryParameter>();
            var sets = new List<string>();
            foreach (KeyValuePair<string, object> field in putFields)
            {
                sets.Add(field.Key + " = @f" + parameters.Count);
                parameters.Add(new QueryParameter { Name = "f" + parameters.Count, Value = field.Value });
            }
            parameters.AddRange(p_Params);
            int result = connect.Execute("UPDATE " + p_Table + " SET " + string.Join(", ", sets) + " WHERE " + p_Condition, parameters, p_Transaction);
            forced = result >= 0;
            return result;
        }

        /// <summary>
        /// A feltételnek megfelelő sorok törlése
        /// </summary>
        public int Delete(string p_Table, string p_Condition, List<QueryParameter> p_Params, QueryOptions p_Transaction)
        {
            return connect.Execute("DELETE FROM " + p_Table + " WHERE " + p_Condition, p_Params, p_Transaction);
        }

        public int Execute(string p_Command, List<QueryParameter> p_Params, QueryOptions p_Transaction)
        {
            return connect.Execute(p_Command, p_Params, p_Transaction);
        }
    }
}
