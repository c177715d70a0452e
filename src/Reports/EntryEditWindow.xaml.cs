using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Pénztárbizonylat rögzítése (NYOMTATVANYSOR fej, BIZONYLATTETELEK tételek) a pénztárbizonylatok listájából, a
    /// lista kiválasztott bizonylatára és üzemmódja szerint:
    /// - felvitel: egy új tétel; ha a bizonylatok alatt a tételeik listája is látszik (gyermek lista), a kiválasztott
    ///   bizonylatra, különben új bizonylatra (üres sorszám: a pénztár következő sorszáma);
    /// - módosítás: a bizonylat fejének (bevétel / kiadás, cím) módosítása, és ha a tétel mezői ki vannak töltve, egy
    ///   új tétel;
    /// - törlés: a bizonylat a tételeivel és a könyvelésével együtt.
    /// A már könyvelt bizonylat könyvelése követi a változást (CashVoucherPosting). A meglévő tételeket a tételek
    /// listájából a RecordEditPage módosítja és törli, a könyvelést a PostLine követi; a bizonylatot a PostDocument könyveli.
    /// </summary>
    public sealed partial class EntryEditWindow : BaseWindow
    {
        private FormController controller;
        private readonly ReportRequest request;
        private readonly EditMode mode;
        private readonly bool addToSelected;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A pénztárbizonylatok listájából (a lista kiválasztott bizonylatára és üzemmódjában); megjelenik</summary>
        public EntryEditWindow(ReportRequest p_Request)
        {
            request = p_Request;
            mode = request != null ? request.Mode : EditMode.Insert;
            if (mode != EditMode.Modify && mode != EditMode.Delete)
                mode = EditMode.Insert;
            addToSelected = mode != EditMode.Insert || request != null && request.dcb.Count > 0;
            if (request != null)
                Owner = request.OwnerWindow;
            InitializeComponent();
            InitializeForm();
            Closed += (sender, e) =>
            {
                // A törlés után a lista üzemmódja módosítás: a tételek listájából nyitva ne törlésre nyíljon újra
                if (request != null && request.Mode == EditMode.Delete)
                    request.Mode = EditMode.Modify;
            };
            Show();
        }

        private string RowValue(string p_Column)
        {
            return request == null ? string.Empty : request.GetValue(p_Column);
        }

        private void InitializeForm()
        {
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = localizer.Translate(StringTable.Get(-371400566)) + StringTable.Get(-371551719) + modeTitles[(int)mode];

            string company = RowValue("NYOMTATVANYSOR_01");
            if (company.Length == 0 && request != null && request.Parent != null)
                company = request.Parent.GetValue(StringTable.Get(-371555574));
            if (company.Length == 0 && request != null)
                company = request.Argument;
            bool selected = addToSelected && RowValue("NYOMTATVANYSOR_03").Length > 0;

            controller = new FormController
            {
                TableName = "NYOMTATVANYSOR",
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = SaveButton
            };
            string text = StringTable.Get(-371555410), number = StringTable.Get(-371548330), date = StringTable.Get(-371555547);
            controller.Fields.Add(controller.CreateField("NYOMTATVANYSOR_01", company, localizer.Translate(StringTable.Get(-371532421)), text, 3, 0, string.Empty, new ActionHandler(ValidateCompany), CompanyLabel, CompanyBox, Keys(ShowCompanyLookup, CompanyButton), CompanyNameBox));
            controller.Fields.Add(controller.CreateField("NYOMTATVANYSOR_02", RowValue("NYOMTATVANYSOR_02"), localizer.Translate(StringTable.Get(-371538980)), text, 3, 0, string.Empty, new ActionHandler(ValidateDesk), DeskLabel, DeskBox, Keys(ShowDeskLookup, DeskButton), DeskNameBox));
            controller.Fields.Add(controller.CreateField("NYOMTATVANYSOR_03", selected ? RowValue("NYOMTATVANYSOR_03") : string.Empty, localizer.Translate(StringTable.Get(-371539011)), text, 6, 0, string.Empty, new ActionHandler(ValidateSerial), SerialLabel, SerialBox, Keys(ShowVoucherLookup, SerialButton)));
            controller.Fields.Add(controller.CreateField("NYOMTATVANYSOR_04", RowValue("NYOMTATVANYSOR_04").Length > 0 ? RowValue("NYOMTATVANYSOR_04") : StringTable.Get(-371539228), localizer.Translate(StringTable.Get(-371532435)), text, 2, 0, string.Empty, new ActionHandler(ValidateDirection), DirectionLabel, DirectionBox));
            controller.Fields.Add(controller.CreateField("NYOMTATVANYSOR_07", selected ? VoucherAddress(company, RowValue("NYOMTATVANYSOR_02"), RowValue("NYOMTATVANYSOR_03")) : string.Empty, localizer.Translate(StringTable.Get(-371532697)), text, 100, 0, string.Empty, new ActionHandler(controller.ValidateValue), AddressLabel, AddressBox));

            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_25", DateTime.Today, localizer.Translate(StringTable.Get(-371532695)), date, 10, 0, StringTable.Get(-371555539), new ActionHandler(ValidateLineDate), DateLabel, DateBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }));
            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_07", string.Empty, localizer.Translate(StringTable.Get(-371531800)), text, 40, 0, string.Empty, new ActionHandler(ValidateLineRequired), TextLabel, LineTextBox));
            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_24", string.Empty, localizer.Translate(StringTable.Get(-371461247)), text, 30, 0, string.Empty, new ActionHandler(controller.ValidateValue), PartnerLabel, PartnerBox));
            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_08", string.Empty, localizer.Translate(StringTable.Get(-371532798)), number, 14, 2, StringTable.Get(-371467824), new ActionHandler(ValidateLineRequired), AmountLabel, AmountBox));
            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_09", string.Empty, localizer.Translate(StringTable.Get(-371461281)), text, 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateAccount), AccountLabel, AccountBox, Keys(ShowAccountLookup, AccountButton), AccountNameBox));
            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_06", string.Empty, localizer.Translate(StringTable.Get(-371564901)), text, 5, 0, StringTable.Get(-371467881), new ActionHandler(ValidateVatCode), VatCodeLabel, VatCodeBox, Keys(ShowVatCodeLookup, VatCodeButton), VatCodeNameBox));
            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_10", string.Empty, localizer.Translate(StringTable.Get(-371531802)), number, 14, 2, StringTable.Get(-371467824), new ActionHandler(controller.ValidateValue), VatAmountLabel, VatAmountBox));
            controller.Fields.Add(controller.CreateField("BIZONYLATTETELEK_11", string.Empty, localizer.Translate(StringTable.Get(-371461325)), text, 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateVatAccount), VatAccountLabel, VatAccountBox, Keys(ShowVatAccountLookup, VatAccountButton), VatAccountNameBox));
            controller.Start();
        }

        private static List<KeyBinding> Keys(IsValidCheck p_Command, Button p_Button)
        {
            return new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = p_Command, Button = p_Button } };
        }

        /// <summary>Felvitelnél a kiválasztott bizonylat, módosításnál és törlésnél a bizonylat kulcsa nem változik; törlésnél semmi sem</summary>
        private bool PrepareFields()
        {
            if (mode == EditMode.Insert)
            {
                if (addToSelected && RowValue("NYOMTATVANYSOR_01").Length > 0)
                    CompanyBox.IsEnabled = CompanyButton.IsEnabled = false;
                return true;
            }
            CompanyBox.IsEnabled = CompanyButton.IsEnabled = DeskBox.IsEnabled = DeskButton.IsEnabled = SerialBox.IsEnabled = SerialButton.IsEnabled = false;
            if (mode == EditMode.Delete)
                controller.SetEditable(false);
            return true;
        }

        private static string Quote(string p_Text)
        {
            return "'" + (p_Text ?? string.Empty).Replace("'", "''") + "'";
        }

        private bool Lookup(string p_List, string p_Filter, TextBox p_CodeBox, string p_CodeColumn, TextBox p_NameBox, string p_NameColumn)
        {
            var fields = new List<DialogField> { new DialogField { Caption = p_CodeColumn, InputBox = p_CodeBox } };
            if (p_NameBox != null)
                fields.Add(new DialogField { Caption = p_NameColumn, InputBox = p_NameBox });
            new InputDialog(p_List, fields, p_Filter, DialogKind.Select) { Owner = this }.ShowDialog();
            return true;
        }

        private string Company() { return controller.GetText("NYOMTATVANYSOR_01"); }
        private string Desk() { return controller.GetText("NYOMTATVANYSOR_02"); }

        private bool ShowCompanyLookup() { return Lookup("V_CEGEK", string.Empty, CompanyBox, "T103_01", CompanyNameBox, "T103_02"); }
        private bool ShowDeskLookup() { return Lookup("V_KODLISTA", "KODLISTA_01 = " + Quote(Company()), DeskBox, "KODLISTA_02", DeskNameBox, "KODLISTA_03"); }
        private bool ShowVoucherLookup() { return Lookup("V_PENZTARBIZONYLATOK", "NYOMTATVANYSOR_01 = " + Quote(Company()) + " AND NYOMTATVANYSOR_02 = " + Quote(Desk()), SerialBox, "NYOMTATVANYSOR_03", null, null); }
        private bool ShowAccountLookup() { return Lookup("V_FOKONYVI_SZAMLAK", "SZAMLATUKOR_01 = " + Quote(Company()), AccountBox, "SZAMLATUKOR_02", AccountNameBox, "SZAMLATUKOR_03"); }
        private bool ShowVatAccountLookup() { return Lookup("V_FOKONYVI_SZAMLAK", "SZAMLATUKOR_01 = " + Quote(Company()), VatAccountBox, "SZAMLATUKOR_02", VatAccountNameBox, "SZAMLATUKOR_03"); }
        private bool ShowVatCodeLookup() { return Lookup("V_AFAKODOK", string.Empty, VatCodeBox, "AFAKODOK_01", VatCodeNameBox, "AFAKODOK_02"); }

        /// <summary>A cég kötelező és létezik (T103)</summary>
        private bool ValidateCompany()
        {
            return configStore.Validate(controller, "NYOMTATVANYSOR_01", Company(), 3, ValidationMode.Default, "T103", new List<QueryParameter> { new QueryParameter { Name = "T103_01", Value = string.Empty } }, "T103_02", CompanyNameBox);
        }

        /// <summary>A pénztár kötelező és a cég pénztára (KODLISTA)</summary>
        private bool ValidateDesk()
        {
            return configStore.Validate(controller, "NYOMTATVANYSOR_02", Desk(), 3, ValidationMode.Default, "KODLISTA", new List<QueryParameter> { new QueryParameter { Name = "KODLISTA_02", Value = string.Empty }, new QueryParameter { Name = "KODLISTA_01", Value = Company() } }, "KODLISTA_03", DeskNameBox);
        }

        /// <summary>A sorszám üres (új bizonylat a következő sorszámmal) vagy csupa számjegy, balról nullákkal 6 jegyre</summary>
        private bool ValidateSerial()
        {
            return controller.GetText("NYOMTATVANYSOR_03").Length == 0 || controller.cuu();
        }

        /// <summary>Bevétel (BE) vagy kiadás (KI)</summary>
        private bool ValidateDirection()
        {
            string direction = controller.GetText("NYOMTATVANYSOR_04").ToUpperInvariant();
            if (direction != StringTable.Get(-371539228) && direction != StringTable.Get(-371532449))
            {
                controller.ShowStatus(localizer.Translate(StringTable.Get(-371400567)));
                return false;
            }
            controller.SetValue("NYOMTATVANYSOR_04", direction);
            return true;
        }

        /// <summary>Van-e új tétel: felvitelnél mindig, módosításnál ha a szövege vagy az összege ki van töltve</summary>
        private bool HasLine()
        {
            return mode == EditMode.Insert || mode == EditMode.Modify && (controller.GetText("BIZONYLATTETELEK_07").Length > 0 || controller.GetText("BIZONYLATTETELEK_08").Length > 0);
        }

        private bool ValidateLineRequired() { return !HasLine() || controller.ValidateRequired(); }
        private bool ValidateLineDate() { return !HasLine() || controller.ValidateDate(); }

        private bool ValidateAccountCode(string p_Field, TextBox p_NameBox, bool p_Required)
        {
            if (!HasLine() || !p_Required && controller.GetText(p_Field).Length == 0)
                return true;
            return configStore.Validate(controller, p_Field, controller.GetText(p_Field), 8, ValidationMode.Default, "SZAMLATUKOR", new List<QueryParameter> { new QueryParameter { Name = "SZAMLATUKOR_02", Value = string.Empty }, new QueryParameter { Name = "SZAMLATUKOR_01", Value = Company() } }, "SZAMLATUKOR_03", p_NameBox);
        }

        /// <summary>A tétel számlája kötelező, a cég számlatükrében</summary>
        private bool ValidateAccount() { return ValidateAccountCode("BIZONYLATTETELEK_09", AccountNameBox, true); }

        /// <summary>Az áfa számlája kötelező, ha van áfa összeg</summary>
        private bool ValidateVatAccount() { return ValidateAccountCode("BIZONYLATTETELEK_11", VatAccountNameBox, controller.GetNumber("BIZONYLATTETELEK_10") != 0d); }

        /// <summary>Az áfakód üres, vagy létező áfakód (AFAKODOK)</summary>
        private bool ValidateVatCode()
        {
            if (!HasLine() || controller.GetText("BIZONYLATTETELEK_06").Length == 0)
                return true;
            return configStore.Validate(controller, "BIZONYLATTETELEK_06", controller.GetText("BIZONYLATTETELEK_06"), 5, ValidationMode.Default, "AFAKODOK", new List<QueryParameter> { new QueryParameter { Name = "AFAKODOK_01", Value = string.Empty } }, "AFAKODOK_02", VatCodeNameBox);
        }

        private List<QueryParameter> VoucherKeys(string p_Serial)
        {
            return new List<QueryParameter>
            {
                new QueryParameter { Name = "NYOMTATVANYSOR_01", Value = Company() },
                new QueryParameter { Name = "NYOMTATVANYSOR_02", Value = Desk() },
                new QueryParameter { Name = "NYOMTATVANYSOR_03", Value = p_Serial }
            };
        }

        private const string VoucherFilter = "NYOMTATVANYSOR_01 = @NYOMTATVANYSOR_01 AND NYOMTATVANYSOR_02 = @NYOMTATVANYSOR_02 AND NYOMTATVANYSOR_03 = @NYOMTATVANYSOR_03";

        /// <summary>A bizonylat befizetőjének / átvevőjének címe (a lista nem mutatja)</summary>
        private string VoucherAddress(string p_Company, string p_Desk, string p_Serial)
        {
            Shared.MyQuery query = connection.AddQuery("SELECT NYOMTATVANYSOR_07 FROM NYOMTATVANYSOR WHERE " + VoucherFilter, new List<QueryParameter>
            {
                new QueryParameter { Name = "NYOMTATVANYSOR_01", Value = p_Company },
                new QueryParameter { Name = "NYOMTATVANYSOR_02", Value = p_Desk },
                new QueryParameter { Name = "NYOMTATVANYSOR_03", Value = p_Serial }
            }, true);
            string address = query.FieldGet("NYOMTATVANYSOR_07");
            query.FreeQuery();
            return address;
        }

        /// <summary>Egy oszlop legnagyobb értéke a feltételnek megfelelő sorok között (üres, ha nincs sor)</summary>
        private string MaxValue(string p_Column, string p_Table, string p_Filter, List<QueryParameter> p_Params, QueryOptions p_Transaction)
        {
            Shared.MyQuery query = connection.AddQuery("SELECT MAX(" + p_Column + ") AS MAXERTEK FROM " + p_Table + " WHERE " + p_Filter, p_Params, true, p_Transaction);
            string value = query.FieldGet("MAXERTEK");
            query.FreeQuery();
            return value;
        }

        /// <summary>Mentés: a bizonylat feje, az új tétel, a könyvelt bizonylat újrakönyvelése; törlésnél a bizonylat mindenestül</summary>
        private bool SaveRecord()
        {
            QueryOptions transaction = connection.BeginTransaction();
            string serial = controller.GetText("NYOMTATVANYSOR_03");
            string error = StringTable.Get(-371400568);
            bool success;
            if (mode == EditMode.Delete)
                success = DeleteVoucher(serial, transaction);
            else
            {
                bool exists = serial.Length > 0 && MaxValue("NYOMTATVANYSOR_03", "NYOMTATVANYSOR", VoucherFilter, VoucherKeys(serial), transaction).Length > 0;
                if (serial.Length == 0)
                    serial = CashVoucherPosting.NextSerial(MaxValue("NYOMTATVANYSOR_03", "NYOMTATVANYSOR", "NYOMTATVANYSOR_01 = @NYOMTATVANYSOR_01 AND NYOMTATVANYSOR_02 = @NYOMTATVANYSOR_02", VoucherKeys(string.Empty).GetRange(0, 2), transaction), 6);
                Shared.MyQuery voucher = connection.AddQuery("SELECT * FROM NYOMTATVANYSOR WHERE 1 = 0", new List<QueryParameter>(), true, transaction);
                voucher.FieldPut("NYOMTATVANYSOR_04", controller.GetText("NYOMTATVANYSOR_04"));
                voucher.FieldPut("NYOMTATVANYSOR_07", controller.GetRawText("NYOMTATVANYSOR_07"), true);
                if (exists)
                    success = voucher.Update("NYOMTATVANYSOR", VoucherFilter, VoucherKeys(serial), transaction) >= 0;
                else
                {
                    voucher.FieldPut("NYOMTATVANYSOR_01", Company());
                    voucher.FieldPut("NYOMTATVANYSOR_02", Desk());
                    voucher.FieldPut("NYOMTATVANYSOR_03", serial);
                    voucher.FieldPut("NYOMTATVANYSOR_05", StringTable.Get(-371548330));
                    voucher.FieldPut("NYOMTATVANYSOR_06", 0d, 0, false);
                    success = voucher.Insert("NYOMTATVANYSOR", transaction) >= 0;
                }
                voucher.FreeQuery();
                if (success && HasLine())
                    success = InsertLine(serial, transaction);
                if (success && exists && IsPosted(serial, transaction))
                    success = CashVoucherPosting.Post(connection, Company(), Desk(), serial, true, transaction, out error);
            }
            if (!success)
            {
                connection.Rollback(transaction);
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(error), MessageKind.Error);
                return false;
            }
            bool saved = connection.Commit(transaction);
            if (request != null)
            {
                request.Saved = saved;
                if (saved)
                    request.Refresh();
            }
            return saved;
        }

        /// <summary>Könyvelt (véglegesített) bizonylat-e</summary>
        private bool IsPosted(string p_Serial, QueryOptions p_Transaction)
        {
            Shared.MyQuery query = connection.AddQuery("SELECT NYOMTATVANYSOR_05 FROM NYOMTATVANYSOR WHERE " + VoucherFilter, VoucherKeys(p_Serial), true, p_Transaction);
            bool posted = query.FieldGet("NYOMTATVANYSOR_05").Trim() == StringTable.Get(-371548322);
            query.FreeQuery();
            return posted;
        }

        /// <summary>Az új tétel a bizonylat következő tételszámával</summary>
        private bool InsertLine(string p_Serial, QueryOptions p_Transaction)
        {
            var keys = new List<QueryParameter>
            {
                new QueryParameter { Name = "BIZONYLATTETELEK_01", Value = Company() },
                new QueryParameter { Name = "BIZONYLATTETELEK_02", Value = Desk() },
                new QueryParameter { Name = "BIZONYLATTETELEK_03", Value = p_Serial }
            };
            string line = CashVoucherPosting.NextSerial(MaxValue("BIZONYLATTETELEK_04", "BIZONYLATTETELEK", "BIZONYLATTETELEK_01 = @BIZONYLATTETELEK_01 AND BIZONYLATTETELEK_02 = @BIZONYLATTETELEK_02 AND BIZONYLATTETELEK_03 = @BIZONYLATTETELEK_03", keys, p_Transaction), 6);
            string vatCode = controller.GetText("BIZONYLATTETELEK_06");
            Shared.MyQuery record = connection.AddQuery("SELECT * FROM BIZONYLATTETELEK WHERE 1 = 0", new List<QueryParameter>(), true, p_Transaction);
            record.FieldPut("BIZONYLATTETELEK_01", Company());
            record.FieldPut("BIZONYLATTETELEK_02", Desk());
            record.FieldPut("BIZONYLATTETELEK_03", p_Serial);
            record.FieldPut("BIZONYLATTETELEK_04", line);
            record.FieldPut("BIZONYLATTETELEK_06", vatCode.Length == 0 ? string.Empty.PadLeft(5, ' ') : vatCode);
            record.FieldPut("BIZONYLATTETELEK_07", controller.GetRawText("BIZONYLATTETELEK_07"));
            record.FieldPut("BIZONYLATTETELEK_08", controller.GetNumber("BIZONYLATTETELEK_08"), 2, false);
            record.FieldPut("BIZONYLATTETELEK_09", controller.GetText("BIZONYLATTETELEK_09"));
            record.FieldPut("BIZONYLATTETELEK_10", controller.GetNumber("BIZONYLATTETELEK_10"), 2, false);
            record.FieldPut("BIZONYLATTETELEK_11", controller.GetText("BIZONYLATTETELEK_11"), true);
            record.FieldPut("BIZONYLATTETELEK_13", vatCode.Length == 0 ? 0d : queryService.GetAmountTotal(vatCode, p_Transaction), 0, false);
            record.FieldPut("BIZONYLATTETELEK_24", controller.GetRawText("BIZONYLATTETELEK_24"), true);
            record.FieldPutDate("BIZONYLATTETELEK_25", controller.GetDate("BIZONYLATTETELEK_25"));
            record.FieldPut("BIZONYLATTETELEK_26", StringTable.Get(-371548330));
            bool success = record.Insert("BIZONYLATTETELEK", p_Transaction) >= 0;
            record.FreeQuery();
            return success;
        }

        /// <summary>A bizonylat törlése a tételeivel és a könyvelésével</summary>
        private bool DeleteVoucher(string p_Serial, QueryOptions p_Transaction)
        {
            bool success = CashVoucherPosting.Unpost(connection, Company(), CashVoucherPosting.DocumentNumber(Desk(), p_Serial), p_Transaction);
            if (success)
                success = connection.Execute("DELETE FROM BIZONYLATTETELEK WHERE BIZONYLATTETELEK_01 = @NYOMTATVANYSOR_01 AND BIZONYLATTETELEK_02 = @NYOMTATVANYSOR_02 AND BIZONYLATTETELEK_03 = @NYOMTATVANYSOR_03", VoucherKeys(p_Serial), p_Transaction) >= 0;
            if (success)
                success = connection.Execute("DELETE FROM NYOMTATVANYSOR WHERE " + VoucherFilter, VoucherKeys(p_Serial), p_Transaction) >= 0;
            return success;
        }

        /// <summary>
        /// Egy könyvelt bizonylat tételének módosítása vagy törlése után (a hívó tranzakciójában): a bizonylat könyvelése
        /// követi a tételeit. p_Posted: a bizonylat könyvelt (véglegesített); p_Linked: a könyvelése számlához kapcsolódik,
        /// a számlaszám (T136_14) megmarad. Nem könyvelt bizonylatnál nincs teendő.
        /// </summary>
        public static bool PostLine(string p_Company, string p_Desk, string p_Number, EditMode p_Mode, bool p_Posted, bool p_Linked, QueryOptions p_Transaction)
        {
            string error;
            return CashVoucherPosting.Repost((Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370)), p_Company, p_Desk, p_Number, p_Posted, p_Linked, p_Transaction, out error);
        }

        /// <summary>
        /// A bizonylatok listájának kiválasztott pénztárbizonylata könyvelése (véglegesítése); a lista újratöltődik.
        /// Hibánál üzenet, és a változások visszavonva.
        /// </summary>
        public static void PostDocument(Window p_Owner, ReportRequest p_Vouchers)
        {
            Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            string company = p_Vouchers == null ? string.Empty : p_Vouchers.GetValue("NYOMTATVANYSOR_01");
            string error = StringTable.Get(-371400564);
            bool success = company.Length > 0;
            if (success)
            {
                Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
                QueryOptions transaction = connection.BeginTransaction();
                success = CashVoucherPosting.Post(connection, company, p_Vouchers.GetValue("NYOMTATVANYSOR_02"), p_Vouchers.GetValue("NYOMTATVANYSOR_03"), true, transaction, out error);
                if (success)
                    success = connection.Commit(transaction);
                else
                    connection.Rollback(transaction);
            }
            if (!success)
            {
                DialogHelper.Show(p_Owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(error), MessageKind.Error);
                return;
            }
            p_Vouchers.Saved = true;
            p_Vouchers.Refresh();
            DialogHelper.Show(p_Owner, localizer.Translate(StringTable.Get(-371400566)), localizer.Translate(StringTable.Get(-371400569)), MessageKind.Information);
        }
    }
}
