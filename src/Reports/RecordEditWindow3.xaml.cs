/*
 * Drives an edit window for a pair of rows keyed by a period value and a code: a main row holding
 * an account number and amount, and an optional second row whose code is one higher, holding a
 * second account and the TaxBox amount. The constructor builds the helpers, then LoadRecord works
 * out which stored row is the main one and which is the second, fills the private code and value
 * fields, and registers each input with a FormController that calls back into the validate,
 * lookup, tax and InitializeForm methods. ValidateNumber and ValidateSecondNumber keep the second
 * account in step with the first and switch the dependent controls on or off. SaveRecord writes
 * both rows inside one transaction, using the codes found by LoadRecord or fresh ones for an
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;

namespace Reports {
    public sealed partial class RecordEditWindow3 : BaseWindow {
        private readonly Formatter formatter;
        private readonly CodeValidator codeValidator;
        /// <summary>
        /// Shared connection taken from a global at construction; SaveRecord runs its query,
        /// transaction, commit and rollback through it.
        /// </summary>
        private readonly Shared.MyConnect connection;
        /// <summary>
        /// Not readonly because LoadRecord creates it after the controls exist; every validator and
        /// handler below reads field values through it.
        /// </summary>
        private FormController controller;
        private readonly Localizer localizer;
        private readonly CalculationContext context;
        private readonly QueryService queryService;
        /// <summary>
        /// Code of the main row of the pair; LoadRecord fills it in edit modes and SaveRecord
        /// assigns a new one on insert before using it as a key.
        /// </summary>
        private string firstCode;
        /// <summary>
        /// Code of the second row, or empty when the pair has only a main row; it keys secondFilter
        /// in SaveRecord.
        /// </summary>
        private string secondCode;
        /// <summary>
        /// Account number of the second row as loaded; InitializeForm reads it to decide whether
        /// the second-account controls start disabled.
        /// </summary>
        private string secondNumber;
        /// <summary>
        /// The context must not be null: LoadRecord reads context.Mode and other values without a
        /// check, so only the Owner assignment is guarded.
        /// </summary>
        public RecordEditWindow3(CalculationContext context) {
            codeValidator = new CodeValidator();
            this.context = context;
            formatter = new Formatter();
            connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            queryService = new QueryService();
            if (context != null) { Owner = context.OwnerWindow; }
            // Must come before LoadRecord, which hands MonthBox, AmountBox and the other controls
            // to the FormController and would otherwise pass nulls.
            InitializeComponent();
            LoadRecord();
            Show();
        }
        /// <summary>
        /// Resolves the pair around the row the context points at, then builds the title and the
        /// controller. In edit modes two rows are opened by period and code: with the context's
        /// flag value set, the context row is the main row and code + 1 is the second; otherwise
        /// code - 1 is checked as a possible main row.
        /// </summary>
        private void LoadRecord() {
            Shared.MyQuery current, next; double secondAmount;
            Shared.MyQuery record; string number; double amount;
            Shared.MyQuery previous;
            if (context.Mode != EditMode.Insert) {
                // The context row carries the flag, so it is the main row and the row after it is
                // its second row, if it exists.
                if (context.GetValue(StringTable.Get(-371581175)) == StringTable.Get(-371548322)) {
                    firstCode = context.GetValue(StringTable.Get(-371581450));
                    record = queryService.OpenByStringPair(context.GetValue(StringTable.Get(-371588322)), context.GetValue(StringTable.Get(-371581450)));
                    // The next code comes from parsing the current one and adding one, then
                    // PadNumber with width 6: for a code parsing to 41 the lookup uses
                    // PadNumber(42, 6).
                    next = queryService.OpenByStringPair(context.GetValue(StringTable.Get(-371588322)), formatter.PadNumber(formatter.ToInt(context.GetValue(StringTable.Get(-371581450))) + 1, 6));
                    number = record.FieldGet(StringTable.Get(-371588740));
                    amount = record.FieldGetDouble(StringTable.Get(-371588590));
                    // Status false means no row has the next code; the pair then has only its main
                    // row and the second values are blanked.
                    if (next.Status) {
                        secondCode = next.FieldGet(StringTable.Get(-371581450));
                        secondNumber = next.FieldGet(StringTable.Get(-371588740));
                        secondAmount = next.FieldGetDouble(StringTable.Get(-371588590));
                    }
                    else {
                        secondCode = string.Empty;
                        secondNumber = string.Empty;
                        secondAmount = 0;
                    }
                    // Both queries are released once their values are copied into locals and
                    // fields.
                    record.FreeQuery();
                    next.FreeQuery();
                }
                else {
                    // The context row is not flagged, so it may be the second row of a pair whose
                    // main row sits at code - 1.
                    previous = queryService.OpenByStringPair(context.GetValue(StringTable.Get(-371588322)), formatter.PadNumber(formatter.ToInt(context.GetValue(StringTable.Get(-371581450))) - 1, 6));
                    current = queryService.OpenByStringPair(context.GetValue(StringTable.Get(-371588322)), context.GetValue(StringTable.Get(-371581450)));
                    secondCode = context.GetValue(StringTable.Get(-371581450));
                    // Only a previous row that exists and carries the flag makes the context row
                    // its second row; the main row's number and amount then come from the previous
                    // row.
                    if (previous.Status) {
                        firstCode = previous.FieldGet(StringTable.Get(-371581450));
                        if (previous.FieldGet(StringTable.Get(-371581175)) == StringTable.Get(-371548322)) {
                            number = previous.FieldGet(StringTable.Get(-371588740));
                            amount = previous.FieldGetDouble(StringTable.Get(-371588590));
                            secondNumber = current.FieldGet(StringTable.Get(-371588740));
                            secondAmount = current.FieldGetDouble(StringTable.Get(-371588590));
                        }
                        else {
                            // The previous row exists but is not flagged, so the context row
                            // stands alone and becomes the main row with no second row.
                            secondCode = string.Empty;
                            firstCode = current.FieldGet(StringTable.Get(-371581450));
                            number = current.FieldGet(StringTable.Get(-371588740));
                            amount = current.FieldGetDouble(StringTable.Get(-371588590));
                            secondNumber = string.Empty;
                            secondAmount = 0;
                        }
                    }
                    else {
                        // No row at code - 1, so the context row is treated as a main row without
                        // a second row.
                        secondCode = string.Empty;
                        firstCode = current.FieldGet(StringTable.Get(-371581450));
                        number = current.FieldGet(StringTable.Get(-371588740));
                        amount = current.FieldGetDouble(StringTable.Get(-371588590));
                        secondNumber = string.Empty;
                        secondAmount = 0;
                    }
                    previous.FreeQuery();
                    current.FreeQuery();
                }
            }
            else {
                // Insert starts from blank values; the codes are assigned only when SaveRecord
                // runs.
                firstCode = string.Empty;
                secondCode = string.Empty;
                number = string.Empty;
                amount = 0;
                secondNumber = string.Empty;
                secondAmount = 0;
            }
            // The title picks one of these three entries by the numeric value of context.Mode, so
            // that value has to be 0, 1 or 2.
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = context.GetTitle() + StringTable.Get(-371551719) + modeTitles[(int)context.Mode];
            // Handing InitializeForm and SaveRecord to the controller lets it call them when it
            // initialises the form and when the user confirms.
            controller = new FormController() { TableName = StringTable.Get(-371564895), Window = this, InitHandler = InitializeForm, Mode = context.Mode, SaveHandler = SaveRecord, StatusDisplay = StatusIndicator, AcceptButton = ConfirmButton };
            // Each field starts empty in Insert mode and otherwise takes the context's value,
            // except the number and amount fields, which use the main row's values found above.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371588352), context.Mode == EditMode.Insert ? string.Empty : context.GetValue(StringTable.Get(-371588352)), ValidateMonth, MonthLabel, MonthBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371581448), context.Mode == EditMode.Insert ? string.Empty : context.GetValue(StringTable.Get(-371581448)), controller.ValidateText, NameLabel, NameBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = controller.PickText } }));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371581462), context.Mode == EditMode.Insert ? string.Empty : context.GetValue(StringTable.Get(-371581462)), controller.ValidateText, RefLabel, RefBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371581476), context.Mode == EditMode.Insert ? string.Empty : context.GetValue(StringTable.Get(-371581476)), controller.ValidateText, TypeLabel, TypeBox));
            // The initial number is the main row's account even when the context pointed at the
            // second row, so editing either row shows the same pair.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371588740), context.Mode == EditMode.Insert ? string.Empty : number, ValidateNumber, NumberLabel, NumberBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = LookupNumber, Button = NumberSearchButton } }));
            // Both tax keys are bound to the amount field: F1 runs ExcludeTax and F2 runs
            // IncludeTax, each paired with its button.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371588590), context.Mode == EditMode.Insert ? 0 : amount, localizer.Translate(StringTable.Get(-371588590)), StringTable.Get(-371548330), 12, 2, StringTable.Get(-371458854), controller.ValidateDecimal, AmountLabel, AmountBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = ExcludeTax, Button = ExcludeTaxButton }, new KeyBinding { Key = System.Windows.Input.Key.F2, Handler = IncludeTax, Button = IncludeTaxButton } }));
            // Starts from secondNumber, which is empty when no second row was found;
            // LookupSecondNumber on F1 fills it.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371458891), context.Mode == EditMode.Insert ? string.Empty : secondNumber, localizer.Translate(StringTable.Get(-371458909)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), ValidateSecondNumber, SecondNumberLabel, SecondNumberBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = LookupSecondNumber, Button = SecondNumberSearchButton } }));
            // The TaxBox value is the second row's amount and is written into that row by
            // SaveRecord.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371458923), context.Mode == EditMode.Insert ? 0 : secondAmount, localizer.Translate(StringTable.Get(-371458923)), StringTable.Get(-371548330), 12, 2, StringTable.Get(-371458854), controller.ValidateDecimal, TaxLabel, TaxBox));
            // Called only after all fields are added, so activation sees the full field list.
            controller.Activate();
        }
        /// <summary>
        /// Accepts seven characters where the first four parse to a year from 2000 to 2200 and
        /// characters 5 and 6 parse to a month from 1 to 12; the character at index 4 is not
        /// checked. For example "2024-03" passes, while "2024-13" and "1999-05" fail. Every failure
        /// shows the same translated message.
        /// </summary>
        private bool ValidateMonth() {
            bool valid = MonthBox.Text.Length == 7;
            if (valid) {
                valid = formatter.ToInt(MonthBox.Text.Substring(0, 4)) >= 2000 && formatter.ToInt(MonthBox.Text.Substring(0, 4)) <= 2200;
                if (valid) {
                    valid = formatter.ToInt(MonthBox.Text.Substring(5, 2)) >= 1 && formatter.ToInt(MonthBox.Text.Substring(5, 2)) <= 12;
                    if (!valid) {
                        StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371458941));
                    }
                }
                else {
                    StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371458941));
                }
            }
            else {
                StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371458941));
            }
            return valid;
        }
        /// <summary>
        /// Opens a select dialog bound to NumberBox and ResultNumberBox so the chosen account and
        /// its description land directly in those boxes; it always returns true.
        /// </summary>
        private bool LookupNumber() {
            InputDialog dialog = new InputDialog(StringTable.Get(-371488732), new List<DialogField>() {
                new DialogField { Caption = StringTable.Get(-371571746), InputBox = NumberBox },
                new DialogField { Caption = StringTable.Get(-371588557), InputBox = ResultNumberBox }
            }, DialogKind.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }
        /// <summary>
        /// Checks that the main account exists and has at most eight characters, then copies that
        /// account's linked second account into SecondNumberBox, so changing the main account
        /// replaces any second account typed before.
        /// </summary>
        private bool ValidateNumber() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter() { Name = StringTable.Get(-371571746), Value = string.Empty });
            bool valid; string category, linkedNumber; List<QueryParameter> filter;
            // ValidateCode returns the description through the out parameter; it is shown in
            // ResultNumberBox even when validation fails.
            string linkedName, description; valid = codeValidator.ValidateCode(controller, StringTable.Get(-371588740), controller.GetText(StringTable.Get(-371588740)), 8, ValidationMode.MustExist, StringTable.Get(-371564915), filter = parameters, StringTable.Get(-371588557), out description);
            ResultNumberBox.Text = description;
            if (valid) {
                // Three lookups on the same table: the account's category, its linked account, and
                // the name of that linked account.
                category = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), NumberBox.Text, StringTable.Get(-371564944), null);
                linkedNumber = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), NumberBox.Text, StringTable.Get(-371458909), null);
                linkedName = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), linkedNumber, StringTable.Get(-371588557), null);
                SecondNumberBox.Text = linkedNumber;
                SecondResultBox.Text = linkedName;
                // Accounts in either of these two categories are refused with a message; the
                // dependent controls below are still updated.
                if (category == StringTable.Get(-371581038) || category == StringTable.Get(-371581029)) {
                    valid = false;
                    StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371458950));
                }
                else {
                    StatusIndicator.MessageText.Text = string.Empty;
                }
                // With no linked account, the second account, its description and TaxBox are
                // cleared and every second-row control, including both tax buttons, is disabled;
                // otherwise they are all enabled.
                if (SecondNumberBox.Text == string.Empty) {
                    SecondResultBox.Text = string.Empty;
                    TaxBox.Text = string.Empty;
                    SecondNumberBox.IsEnabled = false;
                    SecondNumberSearchButton.IsEnabled = false;
                    TaxBox.IsEnabled = false;
                    ExcludeTaxButton.IsEnabled = false;
                    IncludeTaxButton.IsEnabled = false;
                }
                else {
                    SecondNumberBox.IsEnabled = true;
                    SecondNumberSearchButton.IsEnabled = true;
                    TaxBox.IsEnabled = true;
                    ExcludeTaxButton.IsEnabled = true;
                    IncludeTaxButton.IsEnabled = true;
                }
            }
            return valid;
        }
        /// <summary>
        /// Treats the amount as a gross value and splits it using the account's rate field: net =
        /// gross / (100 + rate) * 100 and tax = gross - net. With gross 121 and rate 21, net is 100
        /// and tax 21, so the amount field becomes 100 and TaxBox 21.
        /// </summary>
        private bool ExcludeTax() {
            Shared.MyQuery account;
            account = queryService.OpenByName(NumberBox.Text);
            // Nothing changes when the account is not found, its rate is zero or the button is
            // disabled; checking IsEnabled also blocks the calculation when it is reached through
            // its key after ValidateNumber or InitializeForm disabled the button.
            if (account.Status && account.FieldGetDouble(StringTable.Get(-371588604)) != 0 && ExcludeTaxButton.IsEnabled) {
                double gross; double net;
                gross = controller.GetDouble(StringTable.Get(-371588590));
                net = gross / (100 + account.FieldGetDouble(StringTable.Get(-371588604))) * 100;
                double tax;
                tax = gross - net;
                controller.SetFieldValue(StringTable.Get(-371588590), net.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture));
                controller.SetFieldValue(StringTable.Get(-371458923), tax.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture));
            }
            account.FreeQuery();
            return true;
        }
        /// <summary>
        /// Adds a tax on top of the amount without changing it: tax = amount / 100 * rate, so an
        /// amount of 100 at rate 21 puts 21 into TaxBox. It has the same guards as ExcludeTax and
        /// always returns true.
        /// </summary>
        private bool IncludeTax() {
            Shared.MyQuery account;
            account = queryService.OpenByName(NumberBox.Text);
            if (account.Status && account.FieldGetDouble(StringTable.Get(-371588604)) != 0 && IncludeTaxButton.IsEnabled) {
                double tax;
                tax = controller.GetDouble(StringTable.Get(-371588590)) / 100 * account.FieldGetDouble(StringTable.Get(-371588604));
                controller.SetFieldValue(StringTable.Get(-371458923), tax.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture));
            }
            account.FreeQuery();
            return true;
        }
        /// <summary>
        /// Same select dialog as LookupNumber, bound to SecondNumberBox and SecondResultBox.
        /// </summary>
        private bool LookupSecondNumber() {
            InputDialog dialog = new InputDialog(StringTable.Get(-371488732), new List<DialogField>() {
                new DialogField { Caption = StringTable.Get(-371571746), InputBox = SecondNumberBox },
                new DialogField { Caption = StringTable.Get(-371588557), InputBox = SecondResultBox }
            }, DialogKind.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }
        /// <summary>
        /// Checks the second account in four steps, each reached only if the one before passed: it
        /// exists and has at most eight characters, its account row opens, its category row opens
        /// and carries the flag value, and that category's group equals the group of the main
        /// account's category. A failed group comparison shows its own message.
        /// </summary>
        private bool ValidateSecondNumber() {
            bool valid; Shared.MyQuery categoryRecord; Shared.MyQuery secondAccount; string firstCategory;
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter() { Name = StringTable.Get(-371571746), Value = string.Empty });
            string secondGroup, number, description, firstGroup; List<QueryParameter> filter;
            valid = codeValidator.ValidateCode(controller, StringTable.Get(-371458891), controller.GetText(StringTable.Get(-371458891)), 8, ValidationMode.MustExist, StringTable.Get(-371564915), filter = parameters, StringTable.Get(-371588557), out description);
            SecondResultBox.Text = description;
            if (valid) {
                // The account and category queries are freed only on the paths where they were
                // opened.
                secondAccount = queryService.OpenByName(SecondNumberBox.Text); valid = secondAccount.Status;
                if (valid) {
                    categoryRecord = queryService.OpenByKey(secondAccount.FieldGet(StringTable.Get(-371564944))); valid = categoryRecord.Status;
                    if (valid) {
                        valid = categoryRecord.FieldGet(StringTable.Get(-371458968)) == StringTable.Get(-371548322);
                        if (valid) {
                            secondGroup = categoryRecord.FieldGet(StringTable.Get(-371581002));
                            number = NumberBox.Text;
                            firstCategory = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), number, StringTable.Get(-371564944), null);
                            // An empty main-account category shows a message, but the group
                            // comparison is skipped and the earlier result is returned as it
                            // stands.
                            if (firstCategory != string.Empty) {
                                firstGroup = queryService.BuildSelectedFieldValue(StringTable.Get(-371479946), StringTable.Get(-371580988), firstCategory, StringTable.Get(-371581002), null);
                                valid = secondGroup == firstGroup;
                                if (!valid) {
                                    StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371458982));
                                }
                            }
                            else {
                                StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371459000));
                            }
                        }
                        else {
                            StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371459034));
                        }
                    }
                    else {
                        StatusIndicator.MessageText.Text = localizer.Translate(StringTable.Get(-371459052));
                    }
                    categoryRecord.FreeQuery();
                }
                secondAccount.FreeQuery();
            }
            return valid;
        }
        /// <summary>
        /// Clears every input except MonthBox, PeriodBox and UserBox, so the month stays set for
        /// the next entry after a save.
        /// </summary>
        private void ClearFields() {
            NameBox.Text = string.Empty;
            RefBox.Text = string.Empty;
            TypeBox.Text = string.Empty;
            NumberBox.Text = string.Empty;
            ResultNumberBox.Text = string.Empty;
            AmountBox.Text = string.Empty;
            SecondNumberBox.Text = string.Empty;
            SecondResultBox.Text = string.Empty;
            TaxBox.Text = string.Empty;
        }
        /// <summary>
        /// Period and user always come from the parent context, whatever the mode; the rest applies
        /// only to Update and Delete.
        /// </summary>
        private bool InitializeForm() {
            PeriodBox.Text = context.Parent.GetValue(StringTable.Get(-371555574));
            UserBox.Text = context.Parent.GetValue(StringTable.Get(-371555588));
            if (controller.Mode == EditMode.Update || controller.Mode == EditMode.Delete) {
                // A pair loaded without a second row starts with its second-account controls
                // disabled; the tax buttons stay as they were.
                if (secondNumber.Trim() == string.Empty) {
                    SecondNumberBox.IsEnabled = false;
                    TaxBox.IsEnabled = false;
                    SecondNumberSearchButton.IsEnabled = false;
                }
                // Description boxes are filled from the account table because the stored values
                // hold only the account numbers.
                ResultNumberBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), NumberBox.Text, StringTable.Get(-371588557), null);
                SecondResultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), SecondNumberBox.Text, StringTable.Get(-371588557), null);
                // Delete shows the loaded values read-only, with every input and button disabled.
                if (controller.Mode == EditMode.Delete) {
                    MonthBox.IsEnabled = false;
                    NameBox.IsEnabled = false;
                    RefBox.IsEnabled = false;
                    TypeBox.IsEnabled = false;
                    NumberBox.IsEnabled = false;
                    AmountBox.IsEnabled = false;
                    SecondNumberBox.IsEnabled = false;
                    TaxBox.IsEnabled = false;
                    NumberSearchButton.IsEnabled = false;
                    ExcludeTaxButton.IsEnabled = false;
                    IncludeTaxButton.IsEnabled = false;
                    SecondNumberSearchButton.IsEnabled = false;
                }
            }
            return true;
        }
        /// <summary>
        /// Writes the main row and then, when there is a second account, the second row, all in one
        /// transaction that is committed only when every write succeeded. Both rows are addressed
        /// by period plus their code.
        /// </summary>
        private bool SaveRecord() {
            Shared.MyQuery query; DbTransaction transaction;
            bool saved;
            string condition = StringTable.Get(-371459070); string category, number, group; List<QueryParameter> firstKeys = new List<QueryParameter>();
            firstKeys.Add(new QueryParameter() { Name = StringTable.Get(-371588322), Value = PeriodBox.Text });
            firstKeys.Add(new QueryParameter() { Name = StringTable.Get(-371581450), Value = firstCode });
            List<QueryParameter> firstFilter = firstKeys;
            List<QueryParameter> secondKeys = new List<QueryParameter>();
            secondKeys.Add(new QueryParameter() { Name = StringTable.Get(-371588322), Value = PeriodBox.Text });
            secondKeys.Add(new QueryParameter() { Name = StringTable.Get(-371581450), Value = secondCode });
            List<QueryParameter> secondFilter = secondKeys;
            // The query is opened with the main row's keys; in Insert mode its Status is not
            // needed because the row is created below.
            query = connection.AddQuery(StringTable.Get(-371458068) + condition, firstFilter, true);
            if (query.Status || context.Mode == EditMode.Insert) {
                // A new pair takes the next two codes after the period's row count: with 40 rows,
                // firstCode comes from PadNumber(41, 6) and secondCode from PadNumber(42, 6).
                if (context.Mode == EditMode.Insert) {
                    firstCode = formatter.PadNumber(queryService.CountByKey(PeriodBox.Text) + 1, 6);
                    secondCode = formatter.PadNumber(formatter.ToInt(firstCode) + 1, 6);
                }
            }
            // These lookups run before the transaction starts, so they pass null rather than the
            // transaction.
            number = NumberBox.Text;
            category = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), number, StringTable.Get(-371564944), null);
            string linkedNumber = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), number, StringTable.Get(-371458909), null);
            string accountKind = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), number, StringTable.Get(-371458100), null);
            group = queryService.BuildSelectedFieldValue(StringTable.Get(-371479946), StringTable.Get(-371580988), category, StringTable.Get(-371581002), null);
            // The transaction begins after all lookups for the main row, and each write below is
            // passed it.
            transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            query.FieldPut(StringTable.Get(-371581450), firstCode);
            query.FieldPut(StringTable.Get(-371581448), controller.GetFieldValue(StringTable.Get(-371581448)));
            query.FieldPut(StringTable.Get(-371581462), RefBox.Text);
            query.FieldPut(StringTable.Get(-371581476), TypeBox.Text);
            query.FieldPut(StringTable.Get(-371588740), NumberBox.Text);
            // The amount is written through the double overload with 2 and false as extra
            // arguments.
            query.FieldPut(StringTable.Get(-371588590), controller.GetDouble(StringTable.Get(-371588590)), 2, false);
            query.FieldPut(StringTable.Get(-371581165), category);
            query.FieldPut(StringTable.Get(-371581557), group);
            query.FieldPut(StringTable.Get(-371458114), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
            query.FieldPut(StringTable.Get(-371458144), DateTime.Now);
            // The flag that LoadRecord uses to recognise a main row is set when there is a linked
            // account and a nonzero TaxBox value; an update with a zero TaxBox clears it, and in
            // all other cases the field is not written.
            if (linkedNumber != string.Empty && controller.GetDouble(StringTable.Get(-371458923)) != 0) {
                query.FieldPut(StringTable.Get(-371581175), StringTable.Get(-371548322));
            }
            else if (controller.Mode == EditMode.Update && controller.GetDouble(StringTable.Get(-371458923)) == 0) {
                query.FieldPut(StringTable.Get(-371581175), string.Empty);
            }
            query.FieldPut(StringTable.Get(-371588352), MonthBox.Text);
            query.FieldPut(StringTable.Get(-371588322), PeriodBox.Text);
            // A blank account kind is replaced by a fixed default; the second row always gets that
            // default.
            query.FieldPut(StringTable.Get(-371581490), accountKind.Trim() == string.Empty ? StringTable.Get(-371562802) : accountKind);
            // A negative return counts as failure; zero or more counts as success for Insert,
            // Update and Delete.
            if (controller.Mode == EditMode.Insert) { saved = query.Insert(controller.TableName, transaction) >= 0; }
            else if (controller.Mode == EditMode.Update) { saved = query.Update(controller.TableName, condition, firstFilter, transaction) >= 0; }
            else { saved = query.Delete(controller.TableName, condition, firstFilter, transaction) >= 0; }
            if (saved) {
                // The second row is written only when SecondNumberBox is filled and either TaxBox
                // is nonzero or the mode is Update, so an insert with zero tax creates no second
                // row.
                if (SecondNumberBox.Text.Trim() != string.Empty && (controller.GetDouble(StringTable.Get(-371458923)) != 0 || controller.Mode == EditMode.Update)) {
                    query.ClearFieldsInfo();
                    query.FieldPut(StringTable.Get(-371581450), secondCode);
                    query.FieldPut(StringTable.Get(-371581448), controller.GetFieldValue(StringTable.Get(-371581448)));
                    query.FieldPut(StringTable.Get(-371581462), RefBox.Text);
                    query.FieldPut(StringTable.Get(-371581476), TypeBox.Text);
                    query.FieldPut(StringTable.Get(-371588740), SecondNumberBox.Text);
                    // The second row's amount is the TaxBox value, not the main amount.
                    query.FieldPut(StringTable.Get(-371588590), controller.GetDouble(StringTable.Get(-371458923)), 2, false);
                    // These lookups run inside the open transaction, unlike those for the main
                    // row.
                    category = queryService.BuildSelectedFieldValue(StringTable.Get(-371564915), StringTable.Get(-371571746), SecondNumberBox.Text, StringTable.Get(-371564944), transaction);
                    group = queryService.BuildSelectedFieldValue(StringTable.Get(-371479946), StringTable.Get(-371580988), category, StringTable.Get(-371581002), transaction);
                    query.FieldPut(StringTable.Get(-371581165), category);
                    query.FieldPut(StringTable.Get(-371581557), group);
                    query.FieldPut(StringTable.Get(-371458114), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
                    query.FieldPut(StringTable.Get(-371458144), DateTime.Now);
                    query.FieldPut(StringTable.Get(-371588352), MonthBox.Text);
                    query.FieldPut(StringTable.Get(-371588322), PeriodBox.Text);
                    query.FieldPut(StringTable.Get(-371581490), StringTable.Get(-371562802));
                    // Insert adds the second row, Update with a nonzero TaxBox updates it by
                    // secondFilter, and every other case deletes it, which covers Delete mode and
                    // an update that set TaxBox to zero.
                    if (controller.Mode == EditMode.Insert) { saved = query.Insert(controller.TableName, transaction) >= 0; }
                    else if (controller.Mode == EditMode.Update && controller.GetDouble(StringTable.Get(-371458923)) != 0) { saved = query.Update(controller.TableName, condition, secondFilter, transaction) >= 0; }
                    else { saved = query.Delete(controller.TableName, condition, secondFilter, transaction) >= 0; }
                }
                // Commit is attempted only if both writes reported success.
                if (saved) {
                    // The commit result is stored on the context; only a successful commit
                    // refreshes the caller, clears the form and returns focus to the month.
                    context.Saved = connection.Commit(transaction);
                    if (context.Saved) {
                        context.Refresh();
                        ClearFields();
                        MonthBox.Focus();
                    }
                    else {
                        connection.Rollback(transaction);
                    }
                }
            }
            // Returns true only for a saved Update or Delete; an Insert returns false here even
            // after a successful commit.
            return context.Mode != EditMode.Insert && saved;
        }
    }
}
