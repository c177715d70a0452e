using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

/// <summary>
/// A kód ellenőrzésének módja. Ugyanaz az érték több néven is áll.
/// </summary>
public enum ValidationMode
{
    /// <summary>A kód a megadott hosszúságú lehet</summary>
    mdcDefault = 0,
    Default = mdcDefault, Normal = mdcDefault, Standard = mdcDefault, None = mdcDefault, MustExist = mdcDefault, Required = mdcDefault,
    Lookup = mdcDefault, Kod = mdcDefault, NotExists = mdcDefault, MustNotExist = mdcDefault, Unique = mdcDefault, mdcOwnName = mdcDefault,
    Extended = mdcDefault, Strict = mdcDefault, Success = mdcDefault, Validate = mdcDefault,
    /// <summary>Számkód: balról nullákkal a hosszára kiegészítve</summary>
    Integer = 1,
    /// <summary>Csupa számjegyből álló kód balról nullákkal a hosszára kiegészítve; más kód (pl. felhasználónév) úgy, ahogy beírták</summary>
    LeadingZeros = 3,
    /// <summary>Üresen is elfogadható</summary>
    Optional = 2
}

/// <summary>
/// Kódmezők ellenőrzése: a kód hossza (számkódnál a bevezető nullák), és hogy szerepel-e a táblájában.
/// A tábla a paraméterlista első, üres értékű paraméterének oszlopában keresi a kódot, a többi paraméter
/// szűrő. A szerkesztő ablak saját táblájában (a FormController táblája) felvitelkor a kód még nem
/// létezhet; minden más esetben léteznie kell. Hibánál az állapotsor mondja meg, mi a baj.
/// </summary>
public class CodeValidator
{
    /// <summary>
    /// A kód ellenőrzése; sikeres ellenőrzésnél a (kiegészített) kód a mezőbe, a megnevezés oszlop értéke a p_Name-be kerül
    /// </summary>
    /// <param name="p_Form">Az adatbeviteli ablak mezői</param>
    /// <param name="p_Field">A mező neve</param>
    /// <param name="p_Text">A mező szövege</param>
    /// <param name="p_Length">A kód hossza</param>
    /// <param name="p_Mode">Ellenőrzés módja</param>
    /// <param name="p_Table">A tábla, amelyben a kódot keresi</param>
    /// <param name="p_Params">A kód oszlopa (üres értékkel) és a szűrő oszlopok értékeikkel</param>
    /// <param name="p_NameField">A megnevezés oszlopa (üres: nincs)</param>
    public bool Validate(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, out string p_Name)
    {
        p_Name = string.Empty;
        Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        string code = (p_Text ?? string.Empty).Trim();
        if (code.Length == 0)
            return p_Mode == ValidationMode.Optional || Fail(p_Form, localizer.Translate(StringTable.Get(-371400559)));
        if (p_Mode == ValidationMode.Integer || p_Mode == ValidationMode.LeadingZeros && code.All(char.IsDigit))
        {
            foreach (char c in code)
                if (!char.IsDigit(c))
                    return Fail(p_Form, localizer.Translate(StringTable.Get(-371400560)) + StringTable.Get(-371548970) + code);
            code = code.PadLeft(p_Length, '0');
        }
        if (code.Length > p_Length)
            return Fail(p_Form, string.Format(localizer.Translate(StringTable.Get(-371400561)), p_Length) + StringTable.Get(-371548970) + code);

        var parameters = new List<QueryParameter>();
        var conditions = new List<string>();
        bool codeSet = false;
        foreach (QueryParameter parameter in p_Params ?? new List<QueryParameter>())
        {
            object value = parameter.Value;
            if (!codeSet && (value == null || value.ToString() == string.Empty))
            {
                value = code;
                codeSet = true;
            }
            parameters.Add(new QueryParameter { Name = parameter.Name, Value = value });
            conditions.Add(parameter.Name + " = @" + parameter.Name);
        }
        Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        Shared.MyQuery query = connection.AddQuery("SELECT * FROM " + p_Table + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : string.Empty), parameters, true);
        bool exists = query.Status;
        if (exists && !string.IsNullOrEmpty(p_NameField))
            p_Name = query.FieldGet(p_NameField);
        query.FreeQuery();

        if (p_Form != null)
            p_Form.SetValue(p_Field, code);
        bool ownTable = p_Form != null && p_Form.TableName == p_Table && p_Form.Mode == EditMode.etpAdd;
        if (ownTable && exists)
            return Fail(p_Form, localizer.Translate(StringTable.Get(-371400562)) + StringTable.Get(-371548970) + code);
        if (!ownTable && !exists)
            return Fail(p_Form, localizer.Translate(StringTable.Get(-371400563)) + StringTable.Get(-371548970) + code);
        if (p_Form != null)
            p_Form.ShowStatus(string.Empty);
        return true;
    }

    public bool Validate(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params)
    {
        string name;
        return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, string.Empty, out name);
    }

    /// <summary>Ellenőrzés, a megnevezés a megadott dobozba kerül</summary>
    public bool Validate(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, TextBox p_NameBox)
    {
        string name;
        bool result = Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, out name);
        if (p_NameBox != null)
            p_NameBox.Text = name;
        return result;
    }

    static bool Fail(FormController p_Form, string p_Message)
    {
        if (p_Form != null)
            p_Form.ShowStatus(p_Message);
        return false;
    }

    public bool ValidateCode(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params); }
    public bool ValidateCode(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, out string p_Name) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, out p_Name); }
    public bool CheckCode(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params); }
    public bool CheckCode(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, out string p_Name) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, out p_Name); }
    public bool IsUnique(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params); }
    public bool ValidateCode(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, TextBox p_NameBox) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, p_NameBox); }
    public bool CheckCode(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, TextBox p_NameBox) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, p_NameBox); }
    public bool CheckLookup(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, TextBox p_NameBox) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, p_NameBox); }
    public bool OpenLookup(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, TextBox p_NameBox) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, p_NameBox); }
    public bool ValidateLookup(FormController p_Form, string p_Field, string p_Text, int p_Length, ValidationMode p_Mode, string p_Table, List<QueryParameter> p_Params, string p_NameField, TextBox p_NameBox) { return Validate(p_Form, p_Field, p_Text, p_Length, p_Mode, p_Table, p_Params, p_NameField, p_NameBox); }
}
