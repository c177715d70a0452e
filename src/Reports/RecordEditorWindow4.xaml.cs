using Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Reports {
    public sealed partial class RecordEditorWindow4 : BaseWindow 
    {
        private readonly Formatter formatter = new Formatter();
        private readonly CodeValidator codeValidator = new CodeValidator();
        private readonly MyConnect connection = (MyConnect) Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly ItemRegistry itemRegistry = new ItemRegistry();
        private readonly NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
        private readonly Localizer localizer = new Localizer((string) Formatter.GetGlobal(StringTable.Get(-371555386)));
        private BindingHost bindingHost;
        private readonly CalculationContext context;
        private double originalRate;
        private double currentRate;
        private string accountCode;
        private string lineCode;
        private string reference = string.Empty;
        private string recordKey;
        private string sourceKey;
        private EditMode editMode;
        private readonly int side;
        private string titlePrefix;
        private string yearText;

        public RecordEditorWindow4( CalculationContext context, int side, EditMode mode, string accountCode, string lineCode, string reference, string recordKey, string sourceKey) 
        {
            InitializeComponent();
            Owner = context.OwnerWindow;
            this.context = context;
            this.side = side;
            editMode = mode;
            this.accountCode = accountCode;
            this.lineCode = lineCode;
            this.reference = reference;
            this.recordKey = recordKey;
            this.sourceKey = sourceKey;
            reasonBox.Text = reference;
            Show();
            InitializeFields();
        }
        private void InitializeFields() 
        {
            string[] modeNames = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            yearText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            if (side == Formatter.DebitSide) 
            {
                titlePrefix = localizer.Translate(StringTable.Get(-371511617));
            }
            else 
            {
                titlePrefix = localizer.Translate(StringTable.Get(-371511637));
            }
            Title = titlePrefix + StringTable.Get(-371551719) + modeNames[(int) editMode];
            MyQuery query = queryService.OpenByThreeFields(accountCode, lineCode, reference);
            if (query.Status) {
                currentRate = query.FieldGetDouble(StringTable.Get(-371587775));
                originalRate = query.FieldGetDouble(StringTable.Get(-371477185));
            }
            else {
                currentRate = (originalRate = 0.0);
            }
            query.FreeQuery();
            bindingHost = new BindingHost(this) {
                ContextText = string.Empty,
                HostWindow = this,
                InitializeHandler = new InitializeCallback(LoadRecord),
                Mode = editMode,
                SaveHandler = new SaveCallback(SaveRecord),
                StatusBar = statusBar,
                SaveButton = reasonButton
            };
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371525725), accountCode, localizer.Translate(StringTable.Get(-371525725)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(ValidateCode), headerLabel, codeBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = codeLookupButton,
                    Handler = new CommandHandler(ShowCodeLookup)
                },
                new KeyBinding {
                    Shortcut = Key.F2,
                    Button = codeDetailButton,
                    Handler = new CommandHandler(ShowCodeDetails)
                }
            }, nameBox));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371525681), lineCode, localizer.Translate(StringTable.Get(-371525681)), StringTable.Get(-371555410), 2, 0, StringTable.Get(-371468394), new ValidationHandler(ValidateLineCode), lineLabel, lineCodeBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = lineLookupButton,
                    Handler = new CommandHandler(ShowLineLookup)
                }
            }, lineNameBox));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371555462), editMode == EditMode.New ? string.Empty : ResolveValue(StringTable.Get(-371555462), StringTable.Get(-371555837)), localizer.Translate(StringTable.Get(-371555462)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(ValidateDate), dateLabel, dateBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = dateLookupButton,
                    Handler = new CommandHandler(ShowDateLookup)
                },
                new KeyBinding {
                    Shortcut = Key.F2,
                    Button = dateDetailButton,
                    Handler = new CommandHandler(ShowDateDetails)
                }
            }, referenceBox));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371555533), editMode == EditMode.New ? queryService.SaveFieldPair(StringTable.Get(-371519061), ( string )Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null) : ResolveValue(StringTable.Get(-371555533), StringTable.Get(-371548683)), localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(ValidateQuantity), quantityLabel, quantityBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Handler = new CommandHandler(ShowQuantityLookup)
                }
            }, null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371586891), editMode == EditMode.New ? string.Empty : ResolveValue(StringTable.Get(-371586891), StringTable.Get(-371549098)), localizer.Translate(StringTable.Get(-371586891)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ValidationHandler(ValidateRemarks), remarksLabel, remarksBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = remarksButton,
                    Handler = new CommandHandler(ShowRemarksLookup)
                }
            }, null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371551166), editMode == EditMode.New ? string.Empty : ResolveValue(StringTable.Get(-371551166), StringTable.Get(-371549070)), localizer.Translate(StringTable.Get(-371551166)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ValidationHandler(ValidateNote), noteLabel, noteBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = noteButton,
                    Handler = new CommandHandler(ShowNoteLookup)
                }
            }, null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371586683), editMode == EditMode.New ? string.Empty : GetLineValue(21, StringTable.Get(-371586683)), localizer.Translate(StringTable.Get(-371560278)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371467791), new ValidationHandler(ValidateDueDate), dueDateLabel, dueDateBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = dueDateButton,
                    Handler = new CommandHandler(ShowDueDateLookup)
                }
            }, null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371586819), editMode == EditMode.New ? 0.0 : originalRate, localizer.Translate(StringTable.Get(-371586819)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371518155), new ValidationHandler(ValidatePrice), priceLabel, priceBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Handler = new CommandHandler(ShowPriceLookup)
                }
            }, null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371560390), editMode == EditMode.New ? 0.0 : currentRate, localizer.Translate(StringTable.Get(-371560390)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371518155), new ValidationHandler(ValidatePriceEdit), priceEditLabel, priceEditBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Handler = new CommandHandler(ShowPriceEditLookup)
                }
            }, null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371518167), editMode == EditMode.New ? string.Empty : GetLineValue(21, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(ValidateCostCode), costCodeLabel, costCodeBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = costLookupButton,
                    Handler = new CommandHandler(ShowCostLookup)
                },
                new KeyBinding {
                    Shortcut = Key.F2,
                    Button = costDetailButton,
                    Handler = new CommandHandler(ShowCostDetails)
                }
            }, costCodeNameBox));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371518183), editMode == EditMode.New ? string.Empty : GetLineValue(21, StringTable.Get(-371586793)), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ValidationHandler(ValidateCost), costLabel, costBox, null, null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371518315), editMode == EditMode.New ? string.Empty : GetLineValue(22, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(ValidateSecondCode), secondCodeLabel, secondCodeBox, new List<KeyBinding> {
                new KeyBinding {
                    Shortcut = Key.F1,
                    Button = secondLookupButton,
                    Handler = new CommandHandler(ShowSecondLookup)
                },
                new KeyBinding {
                    Shortcut = Key.F2,
                    Button = secondDetailButton,
                    Handler = new CommandHandler(ShowSecondDetails)
                }
            }, secondCodeNameBox));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371518331), editMode == EditMode.New ? string.Empty : GetLineValue(22, StringTable.Get(-371586805)), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ValidationHandler(ValidateAmount), amountLabel, amountBox, null, null));
            bindingHost.Start();
        }
        private string GetLineValue( int column, string key)
        {
            return itemRegistry.GetInvoiceLineValue(column, key, accountCode, lineCode, reference, recordKey, null);
        }
        private string ResolveValue(string key, string field)
        {
            return itemRegistry.ResolveFieldValue(key, field, sourceKey, accountCode, lineCode, reference, recordKey, null, context);
        }
        private bool ValidateCode()
        {
            return codeValidator.CheckCode(bindingHost, StringTable.Get(-371525725), bindingHost.GetText(StringTable.Get(-371525725)), 3, ValidationMode.Required, StringTable.Get(-371555577), new List<QueryParameter> {
                new QueryParameter {
                    Name = StringTable.Get(-371555574),
                    Value = string.Empty
                }
            }, StringTable.Get(-371555588), nameBox);
        }
        private bool ShowCodeLookup()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371488706), new List<DialogField> {
                new DialogField {
                    Caption = StringTable.Get(-371555574),
                    InputBox = codeBox
                },
                new DialogField {
                    Caption = StringTable.Get(-371555588),
                    InputBox = nameBox
                }
            }, DialogKind.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        private bool ShowCodeDetails()
        {
            return true;
        }
        private bool ValidateLineCode()
        {
            return true;
        }
        private bool ShowLineLookup()
        {
            return true;
        }
        private bool ValidateDate()
        {
            return bindingHost.VerifyPageNumber(codeBox.Text, dateBox, referenceBox);
        }
        private bool ShowDateLookup()
        {
            return bindingHost.ShowMessageDialog(codeBox.Text, dateBox, referenceBox);
        }
        private bool ShowDateDetails()
        {
            new RecordEditWindow5(this, codeBox.Text, dateBox, referenceBox);
            return true;
        }
        private bool ValidateQuantity()
        {
            return bindingHost.ValidateDateRange(codeBox.Text);
        }
        private bool ShowQuantityLookup()
        {
            return bindingHost.ShowCalendar();
        }
        private bool ValidateRemarks()
        {
            return bindingHost.ValidateText();
        }
        private bool ShowRemarksLookup()
        {
            string filter = string.Format(StringTable.Get(-371517554), remarksBox.Text.Replace(StringTable.Get(-371553918), string.Empty));
            InputDialog dialog = new InputDialog(StringTable.Get( -371517597), new List<DialogField>() {
                new DialogField() {
                    Caption = StringTable.Get(-371517591),
                    InputBox = remarksBox
                }
            }, filter, DialogKind.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateNote()
        {
            bool usePostedYear = isPostedCheck.IsChecked == true;
            DateTime yearStart = new DateTime(formatter.ToInt(yearText), 1, 1);
            string yearFilter = StringTable.Get(-371511673) + string.Format(StringTable.Get(-371511683), formatter.FormatDate(yearStart)) + StringTable.Get(-371486885);
            string template = StringTable.Get(-371517605);
            string code = codeBox.Text;
            string line = lineCodeBox.Text;
            string note = noteBox.Text;
            bool result;
            if (side == Formatter.DebitSide || side == Formatter.CreditSide) {
                List<QueryParameter> parameters = new List<QueryParameter> {
                    new QueryParameter { Name = StringTable.Get(-371524298), Value = code },
                    new QueryParameter { Name = StringTable.Get(-371546905), Value = line },
                    new QueryParameter { Name = StringTable.Get(-371546891), Value = note }
                };
                string sql = string.Format(template, StringTable.Get(-371522697));
                if (usePostedYear) {
                    sql += yearFilter;
                }
                MyQuery countQuery = connection.AddQuery(sql, parameters, true);
                if (countQuery.FieldGetDouble(StringTable.Get(-371466351)) == 0.0) {
                    statusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371511698));
                    ClearBalances();
                    result = false;
                }
                else if (countQuery.FieldGetDouble(StringTable.Get(-371466351)) == 1.0) {
                    sql = string.Format(template, StringTable.Get(-371555223));
                    if (usePostedYear) {
                        sql += yearFilter;
                    }
                    MyQuery itemQuery = connection.AddQuery(sql, parameters, true);
                    if (itemQuery.Status) {
                        reference = itemQuery.FieldGet(StringTable.Get(-371523756));
                        reasonBox.Text = reference;
                        LoadBalances(code, line, reference, yearFilter);
                    }
                    connection.FreeQuery(itemQuery);
                    result = true;
                }
                else if (reference == string.Empty) {
                    statusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371511738));
                    ClearBalances();
                    result = false;
                }
                else {
                    LoadBalances(code, line, reference, yearFilter);
                    result = true;
                }
                connection.FreeQuery(countQuery);
            }
            else {
                result = false;
            }
            return result;
        }
        private void LoadBalances( string code, string line, string note, string yearFilter)
        {
            string currency = queryService.ReadFieldByKey(code, null);
            userBox.Text = ( string )Formatter.GetGlobal(StringTable.Get(-371586104));
            machineBox.Text = Environment.MachineName;
            string filter;
            if (isPostedCheck.IsChecked == true) {
                filter = yearFilter;
            }
            else {
                filter = string.Empty;
            }
            MyQuery itemQuery = connection.AddQuery(string.Format(StringTable.Get(-371517742), filter), new List<QueryParameter> {
                new QueryParameter { Name = StringTable.Get(-371524298), Value = code },
                new QueryParameter { Name = StringTable.Get(-371546905), Value = line },
                new QueryParameter { Name = StringTable.Get(-371546891), Value = note }
            }, true);
            if (editMode == EditMode.Modify || editMode == EditMode.Delete) {
                if (itemQuery.Status) {
                    noteBox.Text = itemQuery.FieldGet(StringTable.Get(-371546891));
                }
            }
            if (quantityBox.Text == string.Empty) {
                bindingHost.SetValue(StringTable.Get(-371555533), formatter.ToDate(queryService.SaveFieldPair(StringTable.Get(-371519061), ( string )Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null)));
            }
            if (itemQuery.Status) {
                MyQuery rateQuery = connection.AddQuery(StringTable.Get(-371511755), new List<QueryParameter> {
                    new QueryParameter { Name = StringTable.Get(-371525725), Value = code },
                    new QueryParameter { Name = StringTable.Get(-371525681), Value = line },
                    new QueryParameter { Name = StringTable.Get(-371525711), Value = note },
                    new QueryParameter { Name = StringTable.Get(-371560350), Value = formatter.FormatNumber(Formatter.DebitInvoice, 0) },
                    new QueryParameter { Name = StringTable.Get(-371560350), Value = formatter.FormatNumber(Formatter.CreditInvoice, 0) },
                    new QueryParameter { Name = StringTable.Get(-371586683), Value = itemQuery.FieldGet(StringTable.Get(-371523656)) }
                }, true);
                if (rateQuery.Status) {
                    double rate;
                    if (currency == itemQuery.FieldGet(StringTable.Get(-371523656))) {
                        rate = rateQuery.FieldGetDouble(StringTable.Get(-371519078));
                    }
                    else {
                        rate = rateQuery.FieldGetDouble(StringTable.Get(-371558443));
                    }
                    rateBox.Text = formatter.FormatDisplay(rate, 2);
                    if (editMode == EditMode.New) {
                        if (formatter.ToInt(dateBox.Text) == 0) {
                            dateBox.Text = rateQuery.FieldGet(StringTable.Get(-371555462));
                        }
                        if (remarksBox.Text == string.Empty) {
                            remarksBox.Text = queryService.SaveRecordFields(StringTable.Get(-371523438), null, null, null);
                        }
                    }
                }
                else {
                    rateBox.Text = formatter.FormatDisplay(0.0, 2);
                }
                rateQuery.FreeQuery();
                double opening;
                if (currency == itemQuery.FieldGet(StringTable.Get(-371523656))) {
                    opening = itemQuery.FieldGetDouble(StringTable.Get(-371523670));
                }
                else {
                    double storedPrice = bindingHost.GetDouble(StringTable.Get(-371586819));
                    if (storedPrice == 0.0 || storedPrice == 1.0) {
                        bindingHost.SetValue(StringTable.Get(-371586819), itemQuery.FieldGetDouble(StringTable.Get(-371587775)), 6);
                    }
                    opening = itemQuery.FieldGetDouble(StringTable.Get(-371523684));
                }
                openingBalanceBox.Text = formatter.FormatDisplay(opening, 2);
                dueDateBox.Text = itemQuery.FieldGet(StringTable.Get(-371523656));
                if (editMode == EditMode.New) {
                    double enteredPrice = bindingHost.GetDouble(StringTable.Get(-371586819));
                    if (enteredPrice == 0.0 || enteredPrice == 1.0) {
                        priceBox.Text = formatter.FormatDisplay(itemQuery.FieldGetDouble(StringTable.Get(-371587775)), 6);
                    }
                }
                double closing;
                if (currency == itemQuery.FieldGet(StringTable.Get(-371523656))) {
                    closing = itemQuery.FieldGetDouble(StringTable.Get(-371523670)) - itemQuery.FieldGetDouble(StringTable.Get(-371558437));
                }
                else {
                    closing = itemQuery.FieldGetDouble(StringTable.Get(-371523684)) - itemQuery.FieldGetDouble(StringTable.Get(-371558451));
                }
                closingBalanceBox.Text = formatter.FormatDisplay(closing, 2);
            }
            connection.FreeQuery(itemQuery);
            nameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), codeBox.Text, StringTable.Get(-371555588), null);
            lineNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371562916), StringTable.Get(-371562893), lineCodeBox.Text, StringTable.Get(-371544354), null);
            string referenceText;
            queryService.TryGetFieldValue(codeBox.Text, dateBox.Text, out referenceText);
            referenceBox.Text = referenceText;
        }
        private void ClearBalances()
        {
            openingBalanceBox.Text = string.Empty;
            closingBalanceBox.Text = string.Empty;
            rateBox.Text = string.Empty;
            dueDateBox.Text = string.Empty;
            priceBox.Text = string.Empty;
            priceEditBox.Text = string.Empty;
            costCodeBox.Text = string.Empty;
            costCodeNameBox.Text = string.Empty;
            costBox.Text = string.Empty;
            secondCodeBox.Text = string.Empty;
            secondCodeNameBox.Text = string.Empty;
            amountBox.Text = string.Empty;
        }
        private bool ShowNoteLookup()
        {
            string previousNote = noteBox.Text;
            itemRegistry.ShowInfoDialog(this, codeBox.Text, lineCodeBox.Text, noteBox, reasonBox, isPostedCheck.IsChecked == true, yearText);
            if (previousNote != noteBox.Text) {
                LoadBalances(codeBox.Text, lineCodeBox.Text, reasonBox.Text, yearText);
            }
            return true;
        }
        private bool ValidateDueDate()
        {
            return codeValidator.CheckCode(bindingHost, StringTable.Get(-371586683), bindingHost.GetText(StringTable.Get(-371586683)), 3, ValidationMode.Optional, StringTable.Get(-371478104), new List<QueryParameter> {
                new QueryParameter {
                    Name = StringTable.Get(-371562403),
                    Value = string.Empty
                }
            }, StringTable.Get(-371562417), null);
        }
        private bool ShowDueDateLookup()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371467984), new List<DialogField> {
                new DialogField {
                    Caption = StringTable.Get(-371562403),
                    InputBox = dueDateBox
                }
            }, DialogKind.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        private bool ValidatePrice()
        {
            double newPrice = bindingHost.GetDouble(StringTable.Get(-371560390));
            if (newPrice == 0.0 || newPrice == 1.0) {
                priceEditBox.Text = priceBox.Text;
            }
            return true;
        }
        private bool ShowPriceLookup()
        {
            return true;
        }
        private bool ValidatePriceEdit()
        {
            bool result = true;
            double difference = 0.0;
            double oldRate = bindingHost.GetDouble(StringTable.Get(-371586819));
            double newRate = bindingHost.GetDouble(StringTable.Get(-371560390));
            MyQuery itemQuery = connection.AddQuery(StringTable.Get(-371512951), new List<QueryParameter> {
                new QueryParameter { Name = StringTable.Get(-371524298), Value = codeBox.Text },
                new QueryParameter { Name = StringTable.Get(-371546905), Value = lineCodeBox.Text },
                new QueryParameter { Name = StringTable.Get(-371523756), Value = reasonBox.Text }
            }, true);
            if (itemQuery.Status) {
                if (oldRate.ToString(StringTable.Get(-371586905)) == newRate.ToString(StringTable.Get(-371586905))) {
                    statusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371513091));
                    result = false;
                }
                else {
                    string debitAccount = string.Empty;
                    string creditAccount = string.Empty;
                    if (side == Formatter.DebitSide) {
                        if (oldRate > newRate) {
                            debitAccount = queryService.SaveRecordFields(StringTable.Get(-371522520), null, null, null);
                            creditAccount = itemQuery.FieldGet(StringTable.Get(-371531540));
                            difference = (itemQuery.FieldGetDouble(StringTable.Get(-371523684)) - itemQuery.FieldGetDouble(StringTable.Get(-371558451))) * (oldRate - newRate);
                        }
                        else {
                            debitAccount = itemQuery.FieldGet(StringTable.Get(-371531540));
                            creditAccount = queryService.SaveRecordFields(StringTable.Get(-371521554), null, null, null);
                            difference = (itemQuery.FieldGetDouble(StringTable.Get(-371523684)) - itemQuery.FieldGetDouble(StringTable.Get(-371558451))) * (newRate - oldRate);
                        }
                    }
                    else if (side == Formatter.CreditSide) {
                        if (oldRate > newRate) {
                            debitAccount = itemQuery.FieldGet(StringTable.Get(-371531554));
                            creditAccount = queryService.SaveRecordFields(StringTable.Get(-371519463), null, null, null);
                            difference = (itemQuery.FieldGetDouble(StringTable.Get(-371523684)) - itemQuery.FieldGetDouble(StringTable.Get(-371558451))) * (oldRate - newRate);
                        }
                        else {
                            debitAccount = queryService.SaveRecordFields(StringTable.Get(-371519479), null, null, null);
                            creditAccount = itemQuery.FieldGet(StringTable.Get(-371531554));
                            difference = (itemQuery.FieldGetDouble(StringTable.Get(-371523684)) - itemQuery.FieldGetDouble(StringTable.Get(-371558451))) * (newRate - oldRate);
                        }
                    }
                    if (formatter.ToInt(costCodeBox.Text) == 0) {
                        costCodeBox.Text = debitAccount;
                    }
                    if (costBox.Text == string.Empty) {
                        costBox.Text = formatter.FormatDisplay(difference, 2);
                    }
                    if (formatter.ToInt(secondCodeBox.Text) == 0) {
                        secondCodeBox.Text = creditAccount;
                    }
                    if (amountBox.Text == string.Empty) {
                        amountBox.Text = formatter.FormatDisplay(difference, 2);
                    }
                    string accountName;
                    queryService.TryGetFieldWithTransaction(codeBox.Text, costCodeBox.Text, out accountName, null);
                    costCodeNameBox.Text = accountName;
                    queryService.TryGetFieldWithTransaction(codeBox.Text, secondCodeBox.Text, out accountName, null);
                    secondCodeNameBox.Text = accountName;
                }
            }
            else {
                statusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371513130));
                result = false;
            }
            return result;
        }
        private bool ShowPriceEditLookup()
        {
            return true;
        }
        private bool ValidateCostCode()
        {
            return bindingHost.ValidateLinkedCode(codeBox.Text, costCodeBox, costCodeNameBox, false);
        }
        private bool ShowCostLookup()
        {
            return bindingHost.ShowLinkedMessage(codeBox.Text, costCodeBox.Text, costCodeBox, costCodeNameBox, false);
        }
        private bool ShowCostDetails()
        {
            new RecordEditWindow18(this, codeBox.Text, costCodeBox, costCodeNameBox, null, null, null);
            return true;
        }
        private bool ValidateCost()
        {
            return true;
        }
        private bool ValidateSecondCode()
        {
            return bindingHost.ValidateLinkedCode(codeBox.Text, secondCodeBox, secondCodeNameBox, false);
        }
        private bool ShowSecondLookup()
        {
            return bindingHost.ShowLinkedMessage(codeBox.Text, secondCodeBox.Text, secondCodeBox, secondCodeNameBox, false);
        }
        private bool ShowSecondDetails()
        {
            new RecordEditWindow18(this, codeBox.Text, secondCodeBox, secondCodeNameBox, null, null, null);
            return true;
        }
        private bool ValidateAmount()
        {
            double cost = bindingHost.GetDouble(StringTable.Get(-371518183));
            double amount = bindingHost.GetDouble(StringTable.Get(-371518331));
            bool balanced = formatter.FormatNumber(cost, 2) == formatter.FormatNumber(amount, 2);
            if (!balanced) {
                statusBar.MessageText.Text = string.Format(localizer.Translate(StringTable.Get(-371518541)), cost.ToString(StringTable.Get(-371549110)), amount.ToString(StringTable.Get(-371549110)));
            }
            return balanced;
        }
        private bool LoadRecord()
        {
            isPostedCheck.IsChecked = queryService.SaveFieldPair(StringTable.Get(-371472900), ( string )Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null) == StringTable.Get(-371548322);
            lineCodeBox.IsEnabled = false;
            lineNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371562916), StringTable.Get(-371562893), lineCodeBox.Text, StringTable.Get(-371544354), null);
            if (editMode != EditMode.New) {
                LoadBalances(codeBox.Text, lineCodeBox.Text, recordKey, yearText);
                codeBox.IsEnabled = false;
                codeLookupButton.IsEnabled = false;
                codeDetailButton.IsEnabled = false;
                lineCodeBox.IsEnabled = false;
                lineLookupButton.IsEnabled = false;
                lineDetailButton.IsEnabled = false;
                string accountName;
                queryService.TryGetFieldWithTransaction(codeBox.Text, costCodeBox.Text, out accountName, null);
                costCodeNameBox.Text = accountName;
                queryService.TryGetFieldWithTransaction(codeBox.Text, secondCodeBox.Text, out accountName, null);
                secondCodeNameBox.Text = accountName;
                if (editMode == EditMode.Delete) {
                    dateBox.IsEnabled = false;
                    dateLookupButton.IsEnabled = false;
                    dateDetailButton.IsEnabled = false;
                    quantityBox.IsEnabled = false;
                    remarksBox.IsEnabled = false;
                    remarksButton.IsEnabled = false;
                    noteBox.IsEnabled = false;
                    noteButton.IsEnabled = false;
                    dueDateBox.IsEnabled = false;
                    dueDateButton.IsEnabled = false;
                    priceBox.IsEnabled = false;
                    priceEditBox.IsEnabled = false;
                    costCodeBox.IsEnabled = false;
                    costLookupButton.IsEnabled = false;
                    costDetailButton.IsEnabled = false;
                    costBox.IsEnabled = false;
                    secondCodeBox.IsEnabled = false;
                    secondLookupButton.IsEnabled = false;
                    secondDetailButton.IsEnabled = false;
                    amountBox.IsEnabled = false;
                    isPostedCheck.IsEnabled = false;
                }
            }
            return true;
        }
        private bool SaveRecord()
        {
            string insertSql = StringTable.Get(-371523227);
            string deleteSql = StringTable.Get(-371560103);
            string itemSql = StringTable.Get(-371571096);
            string updateSql = StringTable.Get(-371523275);
            DateTime date = bindingHost.GetDate(StringTable.Get(-371555533));
            bool success = true;
            string code = codeBox.Text;
            string line = lineCodeBox.Text;
            string referenceText = reasonBox.Text;
            string currency = queryService.ReadFieldByKey(code, null);
            DbTransaction transaction = connection.BeginTransaction();
            if (editMode != EditMode.New) {
                success = connection.Execute(deleteSql, new List<QueryParameter> {
                    new QueryParameter { Name = StringTable.Get(-371525725), Value = code },
                    new QueryParameter { Name = StringTable.Get(-371525681), Value = line },
                    new QueryParameter { Name = StringTable.Get(-371525711), Value = referenceText },
                    new QueryParameter { Name = StringTable.Get(-371564541), Value = recordKey }
                }, transaction) >= 0;
            }
            if (success && editMode != EditMode.Delete) {
                MyQuery record = connection.AddQuery(insertSql, new List<QueryParameter>(), true, transaction);
                record.ClearFieldsInfo();
                record.FieldPut(StringTable.Get(-371525681), lineCodeBox.Text);
                record.FieldPut(StringTable.Get(-371525711), reasonBox.Text);
                int sequence = itemRegistry.NextSequenceNumber(codeBox.Text, lineCodeBox.Text, reasonBox.Text, transaction);
                record.FieldPut(StringTable.Get(-371564541), formatter.FormatDisplay(sequence, 6));
                record.FieldPut(StringTable.Get(-371555533), date);
                record.FieldPut(StringTable.Get(-371586863), date);
                record.FieldPut(StringTable.Get(-371586891), remarksBox.Text);
                record.FieldPut(StringTable.Get(-371560266), StringTable.Get(-371548163));
                record.FieldPut(StringTable.Get(-371585877), costCodeBox.Text);
                record.FieldPut(StringTable.Get(-371586833), secondCodeBox.Text);
                record.FieldPut(StringTable.Get(-371586779), bindingHost.GetDouble(StringTable.Get(-371518183)), 2, false);
                record.FieldPut(StringTable.Get(-371586913), string.Empty.PadLeft(5, ' '));
                record.FieldPut(StringTable.Get(-371586943), 0.0, 0, false);
                record.FieldPut(StringTable.Get(-371555462), dateBox.Text);
                record.FieldPut(StringTable.Get(-371551166), noteBox.Text);
                record.FieldPut(StringTable.Get(-371586877), string.Empty);
                record.FieldPut(StringTable.Get(-371560264), DateTime.Now);
                record.FieldPut(StringTable.Get(-371560278), string.Empty);
                record.FieldPut(StringTable.Get(-371560292), ( string )Formatter.GetGlobal(StringTable.Get(-371586104)));
                record.FieldPut(StringTable.Get(-371560306), Environment.MachineName);
                record.FieldPut(StringTable.Get(-371560336), StringTable.Get(-371548322));
                record.FieldPut(StringTable.Get(-371563531), StringTable.Get(-371540786));
                record.FieldPut(StringTable.Get(-371525725), codeBox.Text);
                record.FieldPut(StringTable.Get(-371540201), string.Empty);
                record.FieldPut(StringTable.Get(-371540299), string.Empty);
                record.FieldPut(StringTable.Get(-371540356), string.Empty);
                record.FieldPut(StringTable.Get(-371586791), 0.0, 0, false);
                record.FieldPut(StringTable.Get(-371586683), currency);
                record.FieldPut(StringTable.Get(-371586793), bindingHost.GetDouble(StringTable.Get(-371518183)), 2, false);
                record.FieldPut(StringTable.Get(-371586805), 0.0, 0, false);
                record.FieldPut(StringTable.Get(-371586819), 1.0, 0, false);
                if (line == StringTable.Get(-371546903)) {
                    record.FieldPut(StringTable.Get(-371560350), formatter.FormatNumber(Formatter.CreditSide, 0));
                }
                else {
                    record.FieldPut(StringTable.Get(-371560350), formatter.FormatNumber(Formatter.DebitSide, 0));
                }
                record.FieldPut(StringTable.Get(-371560364), queryService.NextNumberCode(StringTable.Get(-371556359), transaction));
                record.FieldPut(StringTable.Get(-371525739), StringTable.Get(-371548330));
                record.FieldPut(StringTable.Get(-371560378), string.Empty);
                record.FieldPut(StringTable.Get(-371551113), string.Empty);
                record.FieldPut(StringTable.Get(-371560376), StringTable.Get(-371548330));
                record.FieldPut(StringTable.Get(-371560390), bindingHost.GetDouble(StringTable.Get(-371560390)), 6, false);
                success = record.Insert(StringTable.Get(-371564631), transaction) >= 0;
                if (success) {
                    record.FieldPut(StringTable.Get(-371560266), StringTable.Get(-371549568));
                    record.FieldPut(StringTable.Get(-371585877), secondCodeBox.Text);
                    record.FieldPut(StringTable.Get(-371586833), costCodeBox.Text);
                    record.FieldPut(StringTable.Get(-371586779), 0.0, 0, false);
                    record.FieldPut(StringTable.Get(-371563531), StringTable.Get(-371513148));
                    record.FieldPut(StringTable.Get(-371586791), bindingHost.GetDouble(StringTable.Get(-371518331)), 2, false);
                    record.FieldPut(StringTable.Get(-371586793), 0.0, 0, false);
                    record.FieldPut(StringTable.Get(-371586805), bindingHost.GetDouble(StringTable.Get(-371518331)), 2, false);
                    record.FieldPut(StringTable.Get(-371560364), queryService.NextNumberCode(StringTable.Get(-371556359), transaction));
                    success = record.Insert(StringTable.Get(-371564631), transaction) >= 0;
                    if (success) {
                        MyQuery item = connection.AddQuery(itemSql, new List<QueryParameter> {
                            new QueryParameter { Name = StringTable.Get(-371524298), Value = code },
                            new QueryParameter { Name = StringTable.Get(-371546905), Value = line },
                            new QueryParameter { Name = StringTable.Get(-371523756), Value = referenceText }
                        }, true, transaction);
                        success = item.Status;
                        if (success) {
                            double oldRate = bindingHost.GetDouble(StringTable.Get(-371586819));
                            double newRate = bindingHost.GetDouble(StringTable.Get(-371560390));
                            double balance = item.FieldGetDouble(StringTable.Get(-371558451)) * oldRate + (item.FieldGetDouble(StringTable.Get(-371523684)) - item.FieldGetDouble(StringTable.Get(-371558451))) * newRate;
                            double total = item.FieldGetDouble(StringTable.Get(-371523684)) * oldRate;
                            success = connection.Execute(updateSql, new List<QueryParameter> {
                                new QueryParameter {
                                    Name = StringTable.Get(-371477185),
                                    Value = connection.GetDatabaseType() == StringTable.Get(-371565134) ? formatter.FormatNumber(oldRate, 6) : oldRate.ToString(StringTable.Get(-371586905)).Replace(numberFormat.NumberGroupSeparator, string.Empty)
                                },
                                new QueryParameter {
                                    Name = StringTable.Get(-371587775),
                                    Value = connection.GetDatabaseType() == StringTable.Get(-371565134) ? formatter.FormatNumber(newRate, 6) : newRate.ToString(StringTable.Get(-371586905)).Replace(numberFormat.NumberGroupSeparator, string.Empty)
                                },
                                new QueryParameter {
                                    Name = StringTable.Get(-371477215),
                                    Value = connection.GetDatabaseType() == StringTable.Get(-371565134) ? formatter.FormatNumber(total, 2) : total.ToString(StringTable.Get(-371549110)).Replace(numberFormat.NumberGroupSeparator, string.Empty)
                                },
                                new QueryParameter {
                                    Name = StringTable.Get(-371523670),
                                    Value = connection.GetDatabaseType() == StringTable.Get(-371565134) ? formatter.FormatNumber(balance, 2) : balance.ToString(StringTable.Get(-371549110)).Replace(numberFormat.NumberGroupSeparator, string.Empty)
                                },
                                new QueryParameter { Name = StringTable.Get(-371524298), Value = item.FieldGet(StringTable.Get(-371524298)) },
                                new QueryParameter { Name = StringTable.Get(-371546905), Value = item.FieldGet(StringTable.Get(-371546905)) },
                                new QueryParameter { Name = StringTable.Get(-371523756), Value = item.FieldGet(StringTable.Get(-371523756)) }
                            }, transaction) >= 0;
                            if (success) {
                                ClearBalances();
                                noteBox.Text = string.Empty;
                                context.Saved = connection.Commit(transaction);
                                if (context.Saved) {
                                    context.Refresh();
                                }
                            }
                            else {
                                connection.Rollback(transaction);
                                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371513139)), MessageKind.Error);
                            }
                        }
                        else {
                            connection.Rollback(transaction);
                            DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371513130)), MessageKind.Error);
                        }
                        item.FreeQuery();
                    }
                    else {
                        connection.Rollback(transaction);
                        DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371513157)), MessageKind.Error);
                    }
                }
                else {
                    connection.Rollback(transaction);
                    DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371513157)), MessageKind.Error);
                }
                connection.FreeQuery(record);
            }
            else if (success) {
                context.Saved = connection.Commit(transaction);
                if (context.Saved) {
                    context.Refresh();
                }
            }
            else {
                connection.Rollback(transaction);
            }
            if (success && editMode == EditMode.New) {
                ClearBalances();
            }
            return editMode != EditMode.New;
        }
    }
}
