using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Mintaszámla (a minta számlatükör sora, SZAMLATUKOR_MINTA) felvitele, módosítása, törlése a mintaszámlák
    /// listájából, a lista kiválasztott sora és üzemmódja szerint: a számlaszám (8 jegy, jobbról nullákkal), a
    /// megnevezés, a kategória (KATEGORIAK), és ha van, az áfa számlája (maga is mintaszámla) és áfakódja.
    /// </summary>
    public sealed partial class ScheduleWindow : BaseWindow
    {
        private FormController controller;
        private readonly ReportRequest request;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A mintaszámlák listájából (a hívó jeleníti meg)</summary>
        public ScheduleWindow(ReportRequest p_Request)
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
            Title = (request != null ? request.GetTitle() : localizer.Translate(StringTable.Get(-371400577))) + StringTable.Get(-371551719) + modeTitles[(int)mode];

            controller = new FormController
            {
                TableName = StringTable.Get(-371564915),
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = SaveButton
            };
            string account = StringTable.Get(-371571746), category = StringTable.Get(-371564944), name = StringTable.Get(-371588557), vatAccount = StringTable.Get(-371458909), vatCode = StringTable.Get(-371458100);
            Shared.MyQuery record = null;
            if (mode != EditMode.Insert)
                record = connection.AddQuery("SELECT * FROM " + controller.TableName + " WHERE " + account + " = @" + account, new List<QueryParameter> { new QueryParameter { Name = account, Value = request.GetValue(account) } }, true);
            string text = StringTable.Get(-371555410);
            controller.Fields.Add(controller.CreateField(account, record != null ? record.FieldGet(account) : string.Empty, localizer.Translate(account), text, 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateAccount), AccountLabel, AccountBox, Keys(ShowAccountLookup, AccountButton)));
            controller.Fields.Add(controller.CreateField(name, record != null ? record.FieldGet(name) : string.Empty, localizer.Translate(name), text, 100, 0, string.Empty, new ActionHandler(controller.ValidateRequired), NameLabel, NameBox));
            controller.Fields.Add(controller.CreateField(category, record != null ? record.FieldGet(category) : string.Empty, localizer.Translate(category), text, 10, 0, StringTable.Get(-371555434), new ActionHandler(ValidateCategory), CategoryLabel, CategoryBox, Keys(ShowCategoryLookup, CategoryButton), CategoryNameBox));
            controller.Fields.Add(controller.CreateField(vatAccount, record != null ? record.FieldGet(vatAccount) : string.Empty, localizer.Translate(vatAccount), text, 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateVatAccount), VatAccountLabel, VatAccountBox, Keys(ShowVatAccountLookup, VatAccountButton), VatAccountNameBox));
            controller.Fields.Add(controller.CreateField(vatCode, record != null ? record.FieldGet(vatCode) : string.Empty, localizer.Translate(vatCode), text, 5, 0, StringTable.Get(-371467881), new ActionHandler(ValidateVatCode), VatCodeLabel, VatCodeBox, Keys(ShowVatCodeLookup, VatCodeButton), VatCodeNameBox));
            if (record != null)
                record.FreeQuery();
            controller.Start();
        }

        private static List<KeyBinding> Keys(IsValidCheck p_Command, Button p_Button)
        {
            return new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = p_Command, Button = p_Button } };
        }

        private bool Lookup(string p_List, TextBox p_CodeBox, string p_CodeColumn, TextBox p_NameBox, string p_NameColumn)
        {
            var fields = new List<TextInputHolder> { new TextInputHolder { Caption = p_CodeColumn, InputBox = p_CodeBox } };
            if (p_NameBox != null)
                fields.Add(new TextInputHolder { Caption = p_NameColumn, InputBox = p_NameBox });
            new LookupDialog(p_List, fields, DialogMode.Select) { Owner = this }.ShowDialog();
            return true;
        }

        private bool ShowAccountLookup() { return Lookup(StringTable.Get(-371488732), AccountBox, StringTable.Get(-371571746), null, null); }
        private bool ShowVatAccountLookup() { return Lookup(StringTable.Get(-371488732), VatAccountBox, StringTable.Get(-371571746), VatAccountNameBox, StringTable.Get(-371588557)); }
        private bool ShowCategoryLookup() { return Lookup(StringTable.Get(-371458222), CategoryBox, StringTable.Get(-371580988), CategoryNameBox, StringTable.Get(-371458208)); }
        private bool ShowVatCodeLookup() { return Lookup(StringTable.Get(-371487965), VatCodeBox, StringTable.Get(-371572162), VatCodeNameBox, StringTable.Get(-371551662)); }

        /// <summary>A számlaszám kötelező, csupa számjegy, jobbról nullákkal 8 jegyre; felvitelkor még nem létezhet</summary>
        private bool ValidateAccount()
        {
            string account = StringTable.Get(-371571746);
            return controller.ValidateRequired() && controller.cuv() && configStore.Validate(controller, account, controller.GetText(account), 8, ValidationMode.Default, controller.TableName, new List<QueryParameter> { new QueryParameter { Name = account, Value = string.Empty } });
        }

        /// <summary>A kategória kötelező és létezik (KATEGORIAK)</summary>
        private bool ValidateCategory()
        {
            string category = StringTable.Get(-371564944);
            return configStore.Validate(controller, category, controller.GetText(category), 10, ValidationMode.Default, StringTable.Get(-371479946), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371580988), Value = string.Empty } }, StringTable.Get(-371458208), CategoryNameBox);
        }

        /// <summary>Az áfa számla üres, vagy létező mintaszámla</summary>
        private bool ValidateVatAccount()
        {
            string vatAccount = StringTable.Get(-371458909);
            if (controller.GetText(vatAccount).Length == 0)
                return true;
            if (!controller.cuv())
                return false;
            // A saját táblában keres, de felvitelkor is léteznie kell (nem a felvitt számla maga)
            VatAccountNameBox.Text = queryService.BuildSelectedFieldValue(controller.TableName, StringTable.Get(-371571746), controller.GetText(vatAccount), StringTable.Get(-371588557), null);
            if (VatAccountNameBox.Text.Length == 0)
            {
                controller.ShowStatus(localizer.Translate(StringTable.Get(-371400563)) + StringTable.Get(-371548970) + controller.GetText(vatAccount));
                return false;
            }
            return true;
        }

        /// <summary>Az áfakód üres, vagy létező áfakód (AFAKODOK)</summary>
        private bool ValidateVatCode()
        {
            string vatCode = StringTable.Get(-371458100);
            if (controller.GetText(vatCode).Length == 0)
                return true;
            return configStore.Validate(controller, vatCode, controller.GetText(vatCode), 5, ValidationMode.Default, StringTable.Get(-371479902), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371572162), Value = string.Empty } }, StringTable.Get(-371551662), VatCodeNameBox);
        }

        /// <summary>Módosításnál a számlaszám, törlésnél minden mező csak olvasható; a nevek a név-dobozokba</summary>
        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                AccountBox.IsEnabled = AccountButton.IsEnabled = false;
                CategoryNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479946), StringTable.Get(-371580988), CategoryBox.Text, StringTable.Get(-371458208), null);
                VatAccountNameBox.Text = VatAccountBox.Text.Length == 0 ? string.Empty : queryService.BuildSelectedFieldValue(controller.TableName, StringTable.Get(-371571746), VatAccountBox.Text, StringTable.Get(-371588557), null);
                VatCodeNameBox.Text = VatCodeBox.Text.Length == 0 ? string.Empty : queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), VatCodeBox.Text, StringTable.Get(-371551662), null);
                if (controller.Mode == EditMode.Delete)
                    controller.SetEditable(false);
            }
            return true;
        }

        /// <summary>Mentés a SZAMLATUKOR_MINTA táblába</summary>
        private bool SaveRecord()
        {
            string account = StringTable.Get(-371571746);
            return controller.SaveListRecord(request, account + " = @" + account, new List<QueryParameter> { new QueryParameter { Name = account, Value = controller.GetText(account) } }, query =>
            {
                query.FieldPut(StringTable.Get(-371564944), controller.GetText(StringTable.Get(-371564944)));
                query.FieldPut(StringTable.Get(-371588557), controller.GetRawText(StringTable.Get(-371588557)));
                query.FieldPut(StringTable.Get(-371458909), controller.GetText(StringTable.Get(-371458909)), true);
                query.FieldPut(StringTable.Get(-371458100), controller.GetText(StringTable.Get(-371458100)), true);
                if (controller.Mode == EditMode.Insert)
                    query.FieldPut(account, controller.GetText(account));
            });
        }
    }
}
