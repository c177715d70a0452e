using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Adatbeviteli ablak mezőinek kezelése: a mezők (ViewItem) és beviteli dobozaik, az ablak indítása,
/// a mező ellenőrzése elhagyásakor és mentés előtt, a mezők billentyűi (F1 ...), az állapotsor és a mentés
/// az elfogadó gombra. A hívók ugyanazt a tagot több néven írják: a második nevek az elsőre mutatnak.
/// </summary>
public partial class FormController
{
    public List<ViewItem> Items = new List<ViewItem>();

    /// <summary>A tábla neve</summary>
    public string TableName;
    /// <summary>Az ablak</summary>
    public Window Window;
    /// <summary>Indításkor futó eljárás</summary>
    public IsReadyCheck Prepare;
    /// <summary>Üzemmód</summary>
    public EditMode Mode;
    /// <summary>Mentés (az elfogadó gombra)</summary>
    public IsEnabledCheck Save;
    /// <summary>Állapotsor</summary>
    public Reports.StatusPanel StatusPanel;
    /// <summary>Elfogadó gomb</summary>
    public Button SaveButton;
    /// <summary>Az éppen szerkesztett (ellenőrzött) mező sorszáma</summary>
    public int CurrentIndex;
    /// <summary>A mezőknek van beviteli dobozuk (az ablakon)</summary>
    bool boxes;

    readonly Formatter formatter = new Formatter();

    /// <summary>A mezők listája</summary>
    public List<ViewItem> Fields { get { return Items; } }

    public string Title { get { return TableName; } set { TableName = value; } }
    public string Filter { get { return TableName; } set { TableName = value; } }
    public string ContextText { get { return TableName; } set { TableName = value; } }
    public Window HostWindow { get { return Window; } set { Window = value; } }
    public Window Owner { get { return Window; } set { Window = value; } }
    public Window OwnerWindow { get { return Window; } set { Window = value; } }
    public IsReadyCheck InitHandler { get { return Prepare; } set { Prepare = value; } }
    public IsReadyCheck InitializeHandler { get { return Prepare; } set { Prepare = value; } }
    public IsReadyCheck OnInitialize { get { return Prepare; } set { Prepare = value; } }
    public IsReadyCheck LoadHandler { get { return Prepare; } set { Prepare = value; } }
    public IsEnabledCheck SaveHandler { get { return Save; } set { Save = value; } }
    public IsEnabledCheck OnSave { get { return Save; } set { Save = value; } }
    public Reports.StatusPanel StatusDisplay { get { return StatusPanel; } set { StatusPanel = value; } }
    public Reports.StatusPanel MessagePanel { get { return StatusPanel; } set { StatusPanel = value; } }
    public Reports.StatusPanel Panel { get { return StatusPanel; } set { StatusPanel = value; } }
    public Reports.StatusPanel StatusBar { get { return StatusPanel; } set { StatusPanel = value; } }
    public Reports.StatusPanel Status { get { return StatusPanel; } set { StatusPanel = value; } }
    public Button AcceptButton { get { return SaveButton; } set { SaveButton = value; } }
    public Button ConfirmButton { get { return SaveButton; } set { SaveButton = value; } }
    public Button ActionButton { get { return SaveButton; } set { SaveButton = value; } }
    public string Caption { get { return TableName; } set { TableName = value; } }
    public Window Host { get { return Window; } set { Window = value; } }
    public Window ObjOwner { get { return Window; } set { Window = value; } }
    public IsReadyCheck ctxSelect { get { return Prepare; } set { Prepare = value; } }
    public IsEnabledCheck ctxFocus { get { return Save; } set { Save = value; } }
    public Reports.StatusPanel ObjStatus { get { return StatusPanel; } set { StatusPanel = value; } }
    public Button ObjBtn { get { return SaveButton; } set { SaveButton = value; } }
    public Button RunButton { get { return SaveButton; } set { SaveButton = value; } }
    public List<ViewItem> ctxList { get { return Items; } }
    public string Context { get { return TableName; } set { TableName = value; } }
    public IsReadyCheck AfterLoad { get { return Prepare; } set { Prepare = value; } }
    public IsEnabledCheck RunHandler { get { return Save; } set { Save = value; } }
    public Reports.StatusPanel PreviewPanel { get { return StatusPanel; } set { StatusPanel = value; } }
    public Button PrintButton { get { return SaveButton; } set { SaveButton = value; } }
    public IsReadyCheck ReadyCheck { get { return Prepare; } set { Prepare = value; } }
    public IsReadyCheck OnLoad { get { return Prepare; } set { Prepare = value; } }
    public IsEnabledCheck OnRun { get { return Save; } set { Save = value; } }
    public IsEnabledCheck SaveAction { get { return Save; } set { Save = value; } }
    public Reports.StatusPanel StatusControl { get { return StatusPanel; } set { StatusPanel = value; } }
    public Button CloseControl { get { return SaveButton; } set { SaveButton = value; } }
    public Button CancelButton { get { return SaveButton; } set { SaveButton = value; } }
    public Button CloseButton { get { return SaveButton; } set { SaveButton = value; } }
    public Button OkButton { get { return SaveButton; } set { SaveButton = value; } }
    public Button ExtraButton { get { return SaveButton; } set { SaveButton = value; } }
    public string DefaultText { get { return TableName; } set { TableName = value; } }
    public IsReadyCheck ReadyHandler { get { return Prepare; } set { Prepare = value; } }
    public IsEnabledCheck ExportAction { get { return Save; } set { Save = value; } }
    public int ActiveField { get { return CurrentIndex; } set { CurrentIndex = value; } }

    /// <summary>A mező sorszáma a neve alapján (-1, ha nincs)</summary>
    public int odz(string p_Name)
    {
        return Items.FindIndex(i => i.Name == p_Name);
    }

    public int IndexOf(string p_Name) { return odz(p_Name); }
    public int FindField(string p_Name) { return odz(p_Name); }
    public int IndexOfField(string p_Name) { return odz(p_Name); }

    ViewItem Find(string p_Name)
    {
        int index = odz(p_Name);
        return index < 0 ? null : Items[index];
    }

    /// <summary>
    /// Mező létrehozása: név, kezdőérték, felirat, típus (C, N, D), hossz, tizedesek, súgó szöveg,
    /// ellenőrző eljárás, a felirat és a beviteli doboz, a mező billentyűi és a kiegészítő (név) doboz
    /// </summary>
    public ViewItem CreateField(string p_Name, string p_Value, string p_Caption, string p_Type, int p_Width, int p_Decimals, string p_Hint, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box, List<KeyBinding> p_Keys = null, TextBox p_HintBox = null)
    {
        ViewItem item = new ViewItem { Name = p_Name, Host = p_Validator, TitleBlock = p_Label, ValueBox = p_Box, HintBox = p_HintBox, Choices = p_Keys };
        boxes = boxes || p_Box != null;
        item.sz(p_Value);
        item.SetCaption(p_Caption);
        item.SetLabel(p_Type);
        item.SetWidth(p_Width);
        item.SetOrder(p_Decimals);
        item.SetHint(p_Hint);
        item.SetVisible(true);
        if (p_Box != null)
            p_Box.Text = p_Value ?? string.Empty;
        return item;
    }

    /// <summary>Számmező a tizedesjegyeivel formázott kezdőértékkel</summary>
    public ViewItem CreateField(string p_Name, double p_Value, string p_Caption, string p_Type, int p_Width, int p_Decimals, string p_Hint, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box, List<KeyBinding> p_Keys = null, TextBox p_HintBox = null)
    {
        return CreateField(p_Name, formatter.FormatValue(p_Value, p_Decimals), p_Caption, p_Type, p_Width, p_Decimals, p_Hint, p_Validator, p_Label, p_Box, p_Keys, p_HintBox);
    }

    /// <summary>Dátummező</summary>
    public ViewItem CreateField(string p_Name, DateTime p_Value, string p_Caption, string p_Type, int p_Width, int p_Decimals, string p_Hint, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box, List<KeyBinding> p_Keys = null, TextBox p_HintBox = null)
    {
        return CreateField(p_Name, formatter.FormatDate(p_Value), p_Caption, p_Type, p_Width, p_Decimals, p_Hint, p_Validator, p_Label, p_Box, p_Keys, p_HintBox);
    }

    /// <summary>Mező a nevével mint felirattal (a nyelvi fájlból), hossz nélkül</summary>
    public ViewItem CreateField(string p_Name, string p_Value, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box, List<KeyBinding> p_Keys = null, TextBox p_HintBox = null)
    {
        return CreateField(p_Name, p_Value, Localizer().Translate(p_Name), StringTable.Get(-371555410), 0, 0, string.Empty, p_Validator, p_Label, p_Box, p_Keys, p_HintBox);
    }

    /// <summary>Számmező a nevével mint felirattal</summary>
    public ViewItem CreateField(string p_Name, double p_Value, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box, List<KeyBinding> p_Keys = null, TextBox p_HintBox = null)
    {
        return CreateField(p_Name, formatter.FormatValue(p_Value, 2), Localizer().Translate(p_Name), StringTable.Get(-371548330), 0, 2, string.Empty, p_Validator, p_Label, p_Box, p_Keys, p_HintBox);
    }

    public ViewItem lfAdd(string p_Name, string p_Value, string p_Caption, string p_Type, int p_Width, int p_Decimals, string p_Hint, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box, List<KeyBinding> p_Keys = null, TextBox p_HintBox = null) { return CreateField(p_Name, p_Value, p_Caption, p_Type, p_Width, p_Decimals, p_Hint, p_Validator, p_Label, p_Box, p_Keys, p_HintBox); }
    public ViewItem Build(string p_Name, string p_Value, ActionHandler p_Validator, TextBlock p_Label, TextBox p_Box, List<KeyBinding> p_Keys = null, TextBox p_HintBox = null) { return CreateField(p_Name, p_Value, p_Validator, p_Label, p_Box, p_Keys, p_HintBox); }

    Localizer Localizer()
    {
        return new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
    }

    /// <summary>
    /// Az ablak indítása: feliratok, hosszak, a mezők eseményei (belépés, Enter: ellenőrzés és tovább,
    /// a mező billentyűi és gombjai), az elfogadó gomb, majd az indító eljárás
    /// </summary>
    public void Start()
    {
        Localizer localizer = Localizer();
        for (int i = 0; i < Items.Count; i++)
        {
            ViewItem item = Items[i];
            int index = i;
            if (item.TitleBlock != null)
                item.TitleBlock.Text = item.GetCaption();
            if (item.ValueBox != null)
            {
                item.ValueBox.MaxLength = item.GetWidth();
                item.ValueBox.ToolTip = localizer.Translate(item.GetHint());
                item.ValueBox.GotFocus += (sender, e) => CurrentIndex = index;
                item.ValueBox.PreviewKeyDown += (sender, e) => OnFieldKey(index, e);
            }
            if (item.Choices != null)
                foreach (KeyBinding key in item.Choices)
                    if (key.Button != null)
                    {
                        KeyBinding pressed = key;
                        key.Button.Click += (sender, e) => { CurrentIndex = index; Run(pressed); };
                    }
        }
        if (SaveButton != null)
        {
            SaveButton.Content = localizer.Translate(StringTable.Get(-371400558) + (int)Mode);
            SaveButton.IsDefault = true;
            SaveButton.Click += (sender, e) => Accept();
        }
        if (Prepare != null)
            Prepare();
        if (Items.Count > 0 && Items[0].ValueBox != null)
            Items[0].ValueBox.Focus();
    }

    public void Build() { Start(); }
    public void Initialize() { Start(); }
    public void Activate() { Start(); }
    public void Load() { Start(); }
    public void Setup() { Start(); }
    public void lfInitialize() { Start(); }
    public void BindFields() { Start(); }
    public void FinishFields() { Start(); }
    public void BuildCursorList() { Start(); }

    /// <summary>Billentyű egy mezőn: a mező billentyűje futtatja a parancsát, az Enter ellenőriz és továbblép</summary>
    void OnFieldKey(int p_Index, KeyEventArgs p_Event)
    {
        CurrentIndex = p_Index;
        List<KeyBinding> keys = Items[p_Index].Choices;
        if (keys != null)
            foreach (KeyBinding key in keys)
                if (key.Key == p_Event.Key)
                {
                    p_Event.Handled = true;
                    Run(key);
                    return;
                }
        if (p_Event.Key == Key.Enter && Leave(p_Index))
        {
            p_Event.Handled = true;
            for (int i = p_Index + 1; i < Items.Count; i++)
                if (Items[i].ValueBox != null && Items[i].ValueBox.IsEnabled)
                {
                    Items[i].ValueBox.Focus();
                    return;
                }
            if (SaveButton != null)
                SaveButton.Focus();
        }
    }

    static void Run(KeyBinding p_Key)
    {
        if (p_Key.Handler != null)
            p_Key.Handler();
        else if (p_Key.AsyncHandler != null)
            _ = p_Key.AsyncHandler();
    }

    /// <summary>A mező elhagyása: az ellenőrző eljárása; hibánál az állapotsor mondja meg, mi a baj</summary>
    public bool Leave(int p_Index)
    {
        CurrentIndex = p_Index;
        ViewItem item = Items[p_Index];
        if (item.Host == null || boxes && !BoxEnabled(item) || item.Host())
            return true;
        if (boxes)
            FocusBox(item);
        return false;
    }

    /// <summary>Mentés: minden mező ellenőrzése sorban, majd a mentő eljárás; sikeres mentés után a szerkesztő ablak bezárul</summary>
    public bool Accept()
    {
        for (int i = 0; i < Items.Count; i++)
            if (!Leave(i))
                return false;
        bool saved = Save == null || Save();
        if (saved && boxes && Mode <= EditMode.etpDelete)
            CloseWindow();
        return saved;
    }

    bool BoxEnabled(ViewItem p_Item)
    {
        return p_Item.ValueBox == null || p_Item.ValueBox.IsEnabled;
    }

    void FocusBox(ViewItem p_Item)
    {
        if (p_Item.ValueBox != null)
            p_Item.ValueBox.Focus();
    }

    void CloseWindow()
    {
        if (Window != null && Window.IsLoaded)
            Window.Close();
    }

    static string BoxText(ViewItem p_Item)
    {
        return p_Item.ValueBox == null ? string.Empty : p_Item.ValueBox.Text;
    }

    static void SetBoxText(ViewItem p_Item, string p_Text)
    {
        if (p_Item.ValueBox != null)
            p_Item.ValueBox.Text = p_Text;
    }

    /// <summary>Üzenet az állapotsorba</summary>
    public void ShowStatus(string p_Text)
    {
        if (boxes)
            StatusText(p_Text);
    }

    void StatusText(string p_Text)
    {
        if (StatusPanel != null)
            StatusPanel.MessageText.Text = p_Text;
    }

    string CurrentText()
    {
        return boxes && CurrentIndex >= 0 && CurrentIndex < Items.Count ? BoxText(Items[CurrentIndex]).Trim() : string.Empty;
    }

    bool Fail(string p_Key)
    {
        ShowStatus(Localizer().Translate(p_Key) + (CurrentIndex >= 0 && CurrentIndex < Items.Count ? ": " + Items[CurrentIndex].GetCaption() : string.Empty));
        return false;
    }

    /// <summary>Ellenőrzés: az éppen ellenőrzött mező nem üres, és értéke a típusának megfelelő</summary>
    public bool ValidateRequired()
    {
        return CurrentText().Length == 0 ? Fail(StringTable.Get(-371400559)) : ValidateValue();
    }

    /// <summary>Ellenőrzés a mező típusa szerint: szám (N) vagy dátum (D) legyen, ha ki van töltve</summary>
    public bool ValidateValue()
    {
        string text = CurrentText();
        string type = CurrentIndex >= 0 && CurrentIndex < Items.Count ? Items[CurrentIndex].GetLabel() : string.Empty;
        if (text.Length == 0)
            return true;
        if (type == StringTable.Get(-371548330))
        {
            double number;
            if (!double.TryParse(text.Replace(" ", string.Empty).Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                return Fail(StringTable.Get(-371400560));
        }
        else if (type == StringTable.Get(-371555547))
            return cut();
        return true;
    }

    /// <summary>Ellenőrzés: az éppen ellenőrzött mező érvényes dátum (éééé-hh-nn)</summary>
    public bool ValidateDate()
    {
        return formatter.ParseDate(CurrentText()) == DateTime.MinValue ? Fail(StringTable.Get(-371400510)) : Normalize(formatter.FormatDate(formatter.ParseDate(CurrentText())));
    }

    /// <summary>Ellenőrzés: az éppen ellenőrzött mező üres vagy érvényes dátum</summary>
    public bool cut()
    {
        return CurrentText().Length == 0 || ValidateDate();
    }

    /// <summary>Ellenőrzés: csupa számjegy, balról nullákkal a mező hosszára kiegészítve (kódtartomány)</summary>
    public bool cuu() { return Digits(true); }

    /// <summary>Ellenőrzés: főkönyvi számlaszám, csupa számjegy, jobbról nullákkal a mező hosszára kiegészítve</summary>
    public bool cuv() { return Digits(false); }

    /// <summary>Ellenőrzés: az éppen ellenőrzött mező érvényes időszak (év és hónap, éééé.hh)</summary>
    public bool cuw()
    {
        string text = CurrentText();
        int year = 0, month = 0;
        bool valid = text.Length == 7
            && int.TryParse(text.Substring(0, 4), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out year)
            && int.TryParse(text.Substring(5, 2), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out month)
            && year >= 2000 && year <= 2200 && month >= 1 && month <= 12;
        return valid ? Normalize(text.Substring(0, 4) + StringTable.Get(-371552548) + text.Substring(5, 2)) : Fail(StringTable.Get(-371458941));
    }

    /// <summary>Sorszám: csupa számjegy, balról nullákkal a mező hosszára (így is írják)</summary>
    public bool ValidateChoice() { return cuu(); }
    public bool ValidateLookupCode() { return ValidateValue(); }
    public bool ValidateAny() { return ValidateValue(); }
    public bool ValidateCurrent() { return ValidateValue(); }
    public bool CheckValues() { return ValidateValue(); }
    public bool ValidateFields() { return cut(); }
    public bool ValidateLookup() { return ValidateValue(); }
    public bool ValidateOptionalText() { return cut(); }
    public bool OpenTextEditor() { return ShowCalendar(); }
    public bool NoValidation() { return ValidateValue(); }
    public bool ValidateOptionalDate() { return cut(); }

    /// <summary>A mezők beviteli dobozainak és gombjainak engedélyezése / tiltása (törlésnél csak olvashatók)</summary>
    public void SetEditable(bool p_Enabled)
    {
        foreach (ViewItem item in Items)
        {
            if (item.ValueBox != null)
                item.ValueBox.IsEnabled = p_Enabled;
            if (item.Choices != null)
                foreach (KeyBinding key in item.Choices)
                    if (key.Button != null)
                        key.Button.IsEnabled = p_Enabled;
        }
    }

    public void Activate(bool p_Enabled) { SetEditable(p_Enabled); }
    public void SetFieldsEnabled(bool p_Enabled) { SetEditable(p_Enabled); }

    /// <summary>A mezők beviteli dobozainak ürítése a következő felvitelhez (a név-dobozok maradnak, az állapotsor törlődik)</summary>
    public void ClearFields()
    {
        foreach (ViewItem item in Items)
            if (item.ValueBox != null)
                item.ValueBox.Text = string.Empty;
        CurrentIndex = 0;
        StatusText(string.Empty);
    }
    public bool ValidateRangeEnd() { return cuv(); }

    /// <summary>Ellenőrzés: vesszővel elválasztott számlaszám-előtagok (mindegyik 1-8 számjegy); a szóközök kimaradnak</summary>
    public bool ValidateList()
    {
        string text = CurrentText().Replace(" ", string.Empty);
        if (text.Length > 0)
            foreach (string prefix in text.Split(','))
            {
                if (prefix.Length == 0 || prefix.Length > 8)
                    return Fail(StringTable.Get(-371400560));
                foreach (char c in prefix)
                    if (!char.IsDigit(c))
                        return Fail(StringTable.Get(-371400560));
            }
        return Normalize(text);
    }

    bool Digits(bool p_Left)
    {
        string text = CurrentText();
        foreach (char c in text)
            if (!char.IsDigit(c))
                return Fail(StringTable.Get(-371400560));
        int width = Items[CurrentIndex].GetWidth();
        return Normalize(p_Left ? text.PadLeft(width, '0') : text.PadRight(width, '0'));
    }

    bool Normalize(string p_Text)
    {
        if (boxes)
            SetBoxText(Items[CurrentIndex], p_Text);
        ShowStatus(string.Empty);
        return true;
    }

    public bool CheckRequired() { return ValidateRequired(); }
    public bool ValidateNotEmpty() { return ValidateRequired(); }
    public bool ValidateDefault() { return ValidateValue(); }
    public bool ValidateText() { return ValidateValue(); }
    public bool CheckText() { return ValidateValue(); }
    public bool AcceptAny() { return ValidateValue(); }
    public bool CheckOptional() { return ValidateValue(); }
    public bool ValidateNumber() { return ValidateValue(); }
    public bool ValidateDecimal() { return ValidateValue(); }
    public bool ValidateField() { return ValidateValue(); }
    public bool ValidateRecordKey() { return ValidateRequired(); }
    public bool CheckDate() { return ValidateDate(); }
    public bool PickDate() { return ShowCalendar(); }
    public bool PickText() { return ShowCalendar(); }

    /// <summary>Naptár a dátummezőhöz (F1): a kiválasztott nap kerül a mezőbe</summary>
    public bool ShowCalendar()
    {
        ViewItem item = CurrentIndex >= 0 && CurrentIndex < Items.Count ? Items[CurrentIndex] : null;
        if (item == null || item.ValueBox == null)
            return true;
        string date = DialogHelper.EditText(item.ValueBox);
        if (date != string.Empty)
            item.ValueBox.Text = date;
        return true;
    }

    public bool ShowDatePicker() { return ShowCalendar(); }

    /// <summary>A mező beviteli dobozának szövege (szóközök nélkül)</summary>
    public string GetText(string p_Name)
    {
        ViewItem item = Find(p_Name);
        return item == null || !boxes ? string.Empty : BoxText(item).Trim();
    }

    /// <summary>A mező beviteli dobozának szövege, ahogy áll</summary>
    public string GetRawText(string p_Name)
    {
        ViewItem item = Find(p_Name);
        return item == null || !boxes ? string.Empty : BoxText(item);
    }

    public string GetFieldText(string p_Name) { return GetText(p_Name); }
    public string GetKeyValue(string p_Name) { return GetText(p_Name); }
    public string GetFieldValue(string p_Name) { return GetText(p_Name); }
    public string GetValue(string p_Name) { return GetText(p_Name); }
    public string FieldValue(string p_Name) { return GetText(p_Name); }
    public string FieldText(string p_Name) { return GetText(p_Name); }
    public string GetFieldString(string p_Name) { return GetText(p_Name); }

    /// <summary>A mező értéke számként</summary>
    public double GetNumber(string p_Name)
    {
        return formatter.ParseNumber(GetText(p_Name));
    }

    public double GetDouble(string p_Name) { return GetNumber(p_Name); }
    public double GetFieldDouble(string p_Name) { return GetNumber(p_Name); }

    /// <summary>A mező értéke dátumként (hibás szövegre DateTime.MinValue)</summary>
    public DateTime GetDate(string p_Name)
    {
        return formatter.ParseDate(GetText(p_Name));
    }

    public DateTime GetDateValue(string p_Name) { return GetDate(p_Name); }
    public DateTime GetFieldDate(string p_Name) { return GetDate(p_Name); }

    /// <summary>A mező beviteli dobozába írás</summary>
    public void SetValue(string p_Name, string p_Value)
    {
        ViewItem item = Find(p_Name);
        if (item != null && boxes)
            SetBoxText(item, p_Value);
    }

    public void SetFieldValue(string p_Name, string p_Value) { SetValue(p_Name, p_Value); }
    public void SetNumber(string p_Name, double p_Value, int p_Decimals) { SetValue(p_Name, p_Value, p_Decimals); }
    public void SetFieldValue(string p_Name, double p_Value, int p_Decimals) { SetValue(p_Name, p_Value, p_Decimals); }
    public void SetFieldText(string p_Name, string p_Value) { SetValue(p_Name, p_Value); }

    /// <summary>Dátum a mező beviteli dobozába</summary>
    public void SetValue(string p_Name, DateTime p_Value)
    {
        SetValue(p_Name, formatter.FormatDate(p_Value));
    }

    /// <summary>Szám a mező beviteli dobozába, adott számú tizedesjeggyel</summary>
    public void SetValue(string p_Name, double p_Value, int p_Decimals)
    {
        SetValue(p_Name, formatter.FormatValue(p_Value, p_Decimals));
    }

    /// <summary>A sorszámú mező szövege</summary>
    public string GetText(int p_Index)
    {
        return p_Index < 0 || p_Index >= Items.Count ? string.Empty : GetText(Items[p_Index].Name);
    }

    /// <summary>A sorszámú mező értéke számként</summary>
    public double GetNumber(int p_Index)
    {
        return formatter.ParseNumber(GetText(p_Index));
    }

    /// <summary>Az éppen szerkesztett mező ellenőrzése a típusa szerint</summary>
    public bool ApplyCurrent() { return ValidateValue(); }

    /// <summary>
    /// A lista sorának mentése a táblába (TableName) egy tranzakcióban, az üzemmód szerint: törlésnél előbb a p_BeforeDelete (ha
    /// van; negatív eredményre nincs törlés), majd törlés a kulcs szerint; különben a p_Put írja a mezőket, és felvitel vagy
    /// módosítás a kulcs szerint. Hibánál visszagörgetés; sikernél a lista (p_Request) frissül.
    /// </summary>
    public bool SaveListRecord(ReportRequest p_Request, string p_KeyFilter, List<QueryParameter> p_Keys, Action<Shared.MyQuery> p_Put, Func<QueryOptions, int> p_BeforeDelete = null)
    {
        Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        QueryOptions transaction = connection.BeginTransaction();
        Shared.MyQuery query = connection.AddQuery("SELECT * FROM " + TableName + " WHERE 1 = 0", new List<QueryParameter>(), true, transaction);
        int result;
        if (Mode == EditMode.Delete)
        {
            result = p_BeforeDelete != null ? p_BeforeDelete(transaction) : 0;
            if (result >= 0)
                result = query.Delete(TableName, p_KeyFilter, p_Keys, transaction);
        }
        else
        {
            p_Put(query);
            result = Mode == EditMode.Insert ? query.Insert(TableName, transaction) : query.Update(TableName, p_KeyFilter, p_Keys, transaction);
        }
        query.FreeQuery();
        if (result < 0)
        {
            connection.Rollback(transaction);
            return false;
        }
        p_Request.Saved = connection.Commit(transaction);
        if (p_Request.Saved)
            p_Request.Refresh();
        return p_Request.Saved;
    }
}
