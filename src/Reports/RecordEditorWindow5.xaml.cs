using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Cég felvitele, módosítása, törlése (T103) a cégek listájából, a lista kiválasztott sora és üzemmódja szerint:
    /// a cég fő adatai (kód, név, devizanem, üzleti év, adószám, cím, bankszámla, telefon, e-mail, a költségek
    /// számlaosztálya). Felvitelkor az üzleti év a tárgyév (TARGYEV beállítás); törölni csak olyan céget lehet, amelyre
    /// még nem könyveltek és amelynek nincs számlája (T001, T136, T171).
    /// </summary>
    public sealed partial class RecordEditorWindow5 : BaseWindow
    {
        private FormController controller;
        private readonly ReportRequest request;
        private readonly Formatter formatter = new Formatter();
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A szöveges mezők (T103 oszlopok kulcsai), ahogy begépelték, kerülnek a táblába</summary>
        private static readonly int[] textFields = { -371555588, -371585680, -371540030, -371540044, -371540058, -371585707, -371527302, -371527316 };

        /// <summary>A cégek listájából (a hívó jeleníti meg)</summary>
        public RecordEditorWindow5(ReportRequest p_Request)
        {
            request = p_Request;
            if (request != null)
                Owner = request.OwnerWindow;
            InitializeComponent();
            InitializeForm();
        }

        private void InitializeForm()
        {
            EditMode mode = request != null ? request.Mode : EditMode.Insert;
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = (request != null ? request.GetTitle() : localizer.Translate(StringTable.Get(-371400575))) + StringTable.Get(-371551719) + modeTitles[(int)mode];

            controller = new FormController
            {
                TableName = StringTable.Get(-371555577),
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = SaveButton
            };
            string code = StringTable.Get(-371555574);
            Shared.MyQuery record = null;
            if (mode != EditMode.Insert)
                record = connection.AddQuery("SELECT * FROM " + controller.TableName + " WHERE " + code + " = @" + code, new List<QueryParameter> { new QueryParameter { Name = code, Value = request.GetValue(code) } }, true);
            Func<int, string> value = key => record != null ? record.FieldGet(StringTable.Get(key)) : string.Empty;
            int year = formatter.ToInt(queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null));
            if (year < 1900)
                year = DateTime.Today.Year;
            string text = StringTable.Get(-371555410), date = StringTable.Get(-371555547);

            controller.Fields.Add(Field(-371555574, value(-371555574), text, 3, new ActionHandler(ValidateCode), CodeLabel, CodeBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(ShowCompanyLookup), Button = CodeButton } }));
            controller.Fields.Add(Field(-371555588, value(-371555588), text, 50, new ActionHandler(controller.ValidateRequired), NameLabel, NameBox));
            controller.Fields.Add(Field(-371549322, record != null ? value(-371549322) : StringTable.Get(-371539712), text, 3, new ActionHandler(ValidateCurrency), CurrencyLabel, CurrencyBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(ShowCurrencyLookup), Button = CurrencyButton } }, CurrencyNameBox));
            controller.Fields.Add(Field(-371487959, record != null ? value(-371487959) : formatter.FormatDate(new DateTime(year, 1, 1)), date, 10, new ActionHandler(controller.ValidateDate), YearStartLabel, YearStartBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }));
            controller.Fields.Add(Field(-371487973, record != null ? value(-371487973) : formatter.FormatDate(new DateTime(year, 12, 31)), date, 10, new ActionHandler(ValidateYearEnd), YearEndLabel, YearEndBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }));
            controller.Fields.Add(Field(-371585680, value(-371585680), text, 13, new ActionHandler(controller.ValidateValue), TaxNumberLabel, TaxNumberBox));
            controller.Fields.Add(Field(-371540030, value(-371540030), text, 10, new ActionHandler(controller.ValidateValue), ZipLabel, ZipBox));
            controller.Fields.Add(Field(-371540044, value(-371540044), text, 30, new ActionHandler(controller.ValidateValue), CityLabel, CityBox));
            controller.Fields.Add(Field(-371540058, value(-371540058), text, 30, new ActionHandler(controller.ValidateValue), StreetLabel, StreetBox));
            controller.Fields.Add(Field(-371585707, value(-371585707), text, 30, new ActionHandler(controller.ValidateValue), BankAccountLabel, BankAccountBox));
            controller.Fields.Add(Field(-371527302, value(-371527302), text, 20, new ActionHandler(controller.ValidateValue), PhoneLabel, PhoneBox));
            controller.Fields.Add(Field(-371527316, value(-371527316), text, 40, new ActionHandler(controller.ValidateValue), EmailLabel, EmailBox));
            controller.Fields.Add(Field(-371549320, record != null ? value(-371549320) : "5", text, 1, new ActionHandler(ValidateCostClass), CostClassLabel, CostClassBox));
            if (record != null)
                record.FreeQuery();
            controller.Start();
        }

        private ViewItem Field(int p_Key, string p_Value, string p_Type, int p_Width, ActionHandler p_Validator, System.Windows.Controls.TextBlock p_Label, System.Windows.Controls.TextBox p_Box, List<KeyBinding> p_Keys = null, System.Windows.Controls.TextBox p_NameBox = null)
        {
            string name = StringTable.Get(p_Key);
            return controller.CreateField(name, p_Value, localizer.Translate(name), p_Type, p_Width, 0, string.Empty, p_Validator, p_Label, p_Box, p_Keys, p_NameBox);
        }

        /// <summary>F1 a kódon: a meglévő cégek listája</summary>
        private bool ShowCompanyLookup()
        {
            new LookupDialog(StringTable.Get(-371488706), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371555574), InputBox = CodeBox } }, DialogMode.Select) { Owner = this }.ShowDialog();
            return true;
        }

        /// <summary>F1 a devizanemen: a devizanemek listája</summary>
        private bool ShowCurrencyLookup()
        {
            new LookupDialog(StringTable.Get(-371467984), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371562403), InputBox = CurrencyBox }, new TextInputHolder { Caption = StringTable.Get(-371562417), InputBox = CurrencyNameBox } }, DialogMode.Select) { Owner = this }.ShowDialog();
            return true;
        }

        /// <summary>A kód kötelező, legfeljebb 3 karakter; felvitelkor még nem létezhet</summary>
        private bool ValidateCode()
        {
            string code = StringTable.Get(-371555574);
            return controller.ValidateRequired() && configStore.Validate(controller, code, controller.GetText(code), 3, ValidationMode.Default, controller.TableName, new List<QueryParameter> { new QueryParameter { Name = code, Value = string.Empty } });
        }

        /// <summary>A devizanem létező devizanem (DEVIZANEMEK)</summary>
        private bool ValidateCurrency()
        {
            string currency = StringTable.Get(-371549322);
            return configStore.Validate(controller, currency, controller.GetText(currency).ToUpperInvariant(), 3, ValidationMode.Default, StringTable.Get(-371478104), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371562403), Value = string.Empty } }, StringTable.Get(-371562417), CurrencyNameBox);
        }

        /// <summary>Az üzleti év vége érvényes dátum, nem korábbi a kezdeténél</summary>
        private bool ValidateYearEnd()
        {
            if (!controller.ValidateDate())
                return false;
            if (controller.GetDate(StringTable.Get(-371487973)) < controller.GetDate(StringTable.Get(-371487959)))
            {
                controller.ShowStatus(localizer.Translate(StringTable.Get(-371400510)));
                return false;
            }
            return true;
        }

        /// <summary>A költségek számlaosztálya 5 vagy 6</summary>
        private bool ValidateCostClass()
        {
            string costClass = controller.GetText(StringTable.Get(-371549320));
            if (costClass != "5" && costClass != "6")
            {
                controller.ShowStatus(localizer.Translate(StringTable.Get(-371549320)));
                return false;
            }
            return true;
        }

        /// <summary>Módosításnál a kód, törlésnél minden mező csak olvasható; a devizanem neve a név-dobozba</summary>
        private bool PrepareFields()
        {
            CurrencyNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371478104), StringTable.Get(-371562403), CurrencyBox.Text, StringTable.Get(-371562417), null);
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                CodeBox.IsEnabled = CodeButton.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                    controller.SetEditable(false);
            }
            return true;
        }

        /// <summary>Van-e a cégnek könyvelése vagy számlája</summary>
        private bool IsUsed(string p_Code, QueryOptions p_Transaction)
        {
            foreach (string sql in new[] { "SELECT T001_01 FROM T001 WHERE T001_01 = @T103_01", "SELECT T136_22 FROM T136 WHERE T136_22 = @T103_01", "SELECT T171_17 FROM T171 WHERE T171_17 = @T103_01" })
            {
                Shared.MyQuery query = connection.AddQuery(sql + " LIMIT 1", new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371555574), Value = p_Code } }, true, p_Transaction);
                bool used = query.Status;
                query.FreeQuery();
                if (used)
                    return true;
            }
            return false;
        }

        /// <summary>Mentés a T103 táblába</summary>
        private bool SaveRecord()
        {
            string code = StringTable.Get(-371555574);
            return controller.SaveListRecord(request, code + " = @" + code, new List<QueryParameter> { new QueryParameter { Name = code, Value = controller.GetText(code) } }, query =>
            {
                foreach (int key in textFields)
                    query.FieldPut(StringTable.Get(key), controller.GetRawText(StringTable.Get(key)));
                query.FieldPut(StringTable.Get(-371549322), controller.GetText(StringTable.Get(-371549322)));
                query.FieldPutDate(StringTable.Get(-371487959), controller.GetDate(StringTable.Get(-371487959)));
                query.FieldPutDate(StringTable.Get(-371487973), controller.GetDate(StringTable.Get(-371487973)));
                query.FieldPut(StringTable.Get(-371549320), controller.GetText(StringTable.Get(-371549320)));
                if (controller.Mode == EditMode.Insert)
                {
                    query.FieldPut(code, controller.GetText(code));
                    query.FieldPut(StringTable.Get(-371539219), StringTable.Get(-371548330));
                }
            }, transaction =>
            {
                if (!IsUsed(controller.GetText(code), transaction))
                    return 0;
                controller.ShowStatus(localizer.Translate(StringTable.Get(-371400576)));
                return -1;
            });
        }
    }
}
