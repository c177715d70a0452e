using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Key = System.Windows.Input.Key;

namespace Reports
{
    public sealed partial class EntryWindow : BaseWindow
    {
        private DocumentController controller;
        private readonly ReportRequest request;
        private double openAmount;
        private double openAmountForeign;
        private Shared.MyQuery headerQuery;
        private string yearText;
        private int journalId;
        private int lastLineNumber;
        private Shared.t171_rec invoice;
        private EditMode editMode;
        private ListView headerList;
        private ListView lineList;
        private readonly Window parentWindow;
        private List<FieldValue2> fieldValues;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Formatter formatter = new Formatter();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private string documentType = string.Empty;
        private string documentNumber = string.Empty;
        private string lineId = string.Empty;
        private string defaultDate = string.Empty;
        private string defaultLineValue = string.Empty;
        private string storedUser = string.Empty;
        private string storedMachine = string.Empty;
        private string ledgerCode = string.Empty;
        private string invoiceNumber = string.Empty;
        private string currencyCode = string.Empty;
        private string exchangeRateText = string.Empty;
        private string originalNumber = string.Empty;
        private readonly string sourceKind = string.Empty;
        private readonly InvoiceController invoiceController = new InvoiceController();
        private int lineIndex = -1;

        public EntryWindow(ReportRequest reportRequest, Window ownerWindow, int journal, string ledger, string type, string number, string source, EditMode mode, bool show = true)
        {
            sourceKind = source;
            journalId = journal;
            editMode = mode;
            parentWindow = ownerWindow;
            if (type == StringTable.Get(-371546903) || type == StringTable.Get(-371540775))
            {
                if (reportRequest != null)
                {
                    request = reportRequest;
                    Owner = reportRequest.OwnerWindow;
                    documentType = type;
                    documentNumber = number;
                    ledgerCode = ledger;
                    headerQuery = queryService.OpenByThreeFields(ledgerCode, documentType, documentNumber);
                    if (!headerQuery.Status)
                    {
                        headerQuery.FreeQuery();
                        headerQuery = null;
                    }
                    else
                    {
                        invoiceNumber = headerQuery.FieldGet(StringTable.Get(-371546891));
                    }
                    if (mode != EditMode.Hozzaad)
                    {
                        if (source == StringTable.Get(-371487633))
                        {
                            lineId = reportRequest.GetParameter(StringTable.Get(-371564541));
                            originalNumber = reportRequest.GetParameter(StringTable.Get(-371551166));
                            storedUser = reportRequest.GetParameter(StringTable.Get(-371560292));
                            storedMachine = reportRequest.GetParameter(StringTable.Get(-371560306));
                        }
                        else
                        {
                            lineId = reportRequest.GetParameter(StringTable.Get(-371557122));
                            originalNumber = reportRequest.GetParameter(StringTable.Get(-371549070));
                            storedUser = reportRequest.GetParameter(StringTable.Get(-371556623));
                            storedMachine = reportRequest.GetParameter(StringTable.Get(-371556737));
                        }
                        fieldValues = queryService.LoadFieldRows(ledgerCode, documentType, documentNumber, lineId);
                    }
                }
                InitializeComponent();
                yearText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
                SetupFields();
                if (show)
                {
                    Show();
                }
            }
            else
            {
                Close();
            }
        }

        public EntryWindow(Window ownerWindow, int journal, Shared.t171_rec record, string line, EditMode mode, ListView headers, ListView lines)
        {
            journalId = journal;
            editMode = mode;
            parentWindow = ownerWindow;
            if (record.t171_01 == StringTable.Get(-371546903) || record.t171_01 == StringTable.Get(-371540775))
            {
                Owner = ownerWindow;
                invoice = record;
                headerList = headers;
                lineList = lines;
                documentType = record.t171_01;
                documentNumber = record.t171_02;
                lineId = line;
                ledgerCode = record.t171_17;
                if (mode == EditMode.Modosit)
                {
                    for (int i = 0; i < record.t136_records.Count; i++)
                    {
                        if (record.t136_records[i].t136_03 == line)
                        {
                            lineIndex = i;
                            break;
                        }
                    }
                    for (int i = 0; i < record.t136_records.Count; i++)
                    {
                        if (formatter.ToInt(record.t136_records[i].t136_03) > lastLineNumber)
                        {
                            lastLineNumber = formatter.ToInt(record.t136_records[i].t136_03);
                        }
                    }
                }
                else
                {
                    if (record.t136_records.Count > 0)
                    {
                        defaultDate = formatter.FormatDate(record.t136_records[0].t136_04);
                        defaultLineValue = record.t136_records[0].t136_13;
                    }
                    invoiceNumber = record.t171_03;
                    currencyCode = record.t171_08;
                    exchangeRateText = formatter.FormatNumber(record.t171_10, 6);
                }
                InitializeComponent();
                LayoutStore.Restore(this, StringTable.Get(-371518121), false);
                SaveButton.Visibility = Visibility.Visible;
                ShowDetailsCheckBox.Visibility = Visibility.Visible;
                ShowDetailsCheckBox.IsChecked = queryService.SaveRecordFields(StringTable.Get(-371518139), null, null, null) == StringTable.Get(-371548322);
                yearText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
                SetupFields();
                if (mode != EditMode.Hozzaad)
                {
                    Show();
                }
            }
            else
            {
                Close();
            }
        }

        private void SetupFields()
        {
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = localizer.Translate(StringTable.Get(-371487633)) + StringTable.Get(-371551719) + modeTitles[(int)editMode];
            controller = new DocumentController(this) { Context = string.Empty, OwnerWindow = this, OnInitialize = new IsReadyCheck(InitializeForm), Mode = editMode, OnSave = new IsEnabledCheck(SaveEntry), Status = StatusBar, ExtraButton = ConfirmButton };
            bool isNew = editMode == EditMode.Hozzaad;
            bool isE = documentType == StringTable.Get(-371540775);
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371525725), ledgerCode, localizer.Translate(StringTable.Get(-371525725)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(ValidatePartner), ProductCodeCaption, ProductCodeBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = ProductLookupButton, Check = new IsValidCheck(ShowPartnerLookup) }, new KeyBinding { PressedKey = Key.F2, Button = ProductBrowseButton, Check = new IsValidCheck(BrowsePartner) } }, ProductNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371525681), documentType, localizer.Translate(StringTable.Get(-371525681)), StringTable.Get(-371555410), 2, 0, StringTable.Get(-371468394), new ActionHandler(ValidateType), TypeCaption, TypeCodeBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = TypeLookupButton, Check = new IsValidCheck(ShowTypeLookup) } }, TypeNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371551166), isNew ? invoiceNumber : GetHeaderValue(StringTable.Get(-371551166)), localizer.Translate(StringTable.Get(-371551166)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(ValidateInvoiceNumber), QuantityCaption, QuantityBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = QuantityLookupButton, Check = new IsValidCheck(ShowInvoiceLookup) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371546803), string.Empty, localizer.Translate(StringTable.Get(-371546803)), StringTable.Get(-371555410), 20, 0, StringTable.Get(-371527184), new ActionHandler(ValidateFilter), FilterCaption, FilterBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = FilterButton, Check = new IsValidCheck(ShowFilterLookup) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371586877), isNew ? string.Empty : GetHeaderValue(StringTable.Get(-371586877)), localizer.Translate(StringTable.Get(-371586877)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(ValidateDocument), DocumentCaption, DocumentBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = DocumentButton, Check = new IsValidCheck(ShowDocumentLookup) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555462), isNew ? defaultLineValue : GetHeaderValue(StringTable.Get(-371555462)), localizer.Translate(StringTable.Get(-371555462)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(ValidatePair), PairCaption, PairCodeBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = PairLookupButton, Check = new IsValidCheck(ShowPairMessage) }, new KeyBinding { PressedKey = Key.F2, Button = PairBrowseButton, Check = new IsValidCheck(OpenPairEditor) } }, PairNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555533), isNew ? defaultDate : formatter.FormatDate(formatter.ParseDate(GetHeaderValue(StringTable.Get(-371555533)))), localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(ValidateDate), DateCaption, DateBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Check = new IsValidCheck(ShowDateCalendar) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371586891), isNew ? string.Empty : GetHeaderValue(StringTable.Get(-371586891)), localizer.Translate(StringTable.Get(-371586891)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ActionHandler(ValidateUnit), UnitCaption, UnitBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Check = new IsValidCheck(ShowUnitLookup) } }, null));
            if (invoice != null)
            {
                controller.Fields.Add(controller.CreateField(StringTable.Get(-371549524), isNew ? string.Empty : invoice.t171_29, localizer.Translate(StringTable.Get(-371549524)), StringTable.Get(-371555410), 30, 0, StringTable.Get(-371461208), new ActionHandler(controller.AcceptAny), NoteCaption, NoteBox, null, null));
            }
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371586683), isNew ? currencyCode : GetLineValue(1, StringTable.Get(-371586683)), localizer.Translate(StringTable.Get(-371560278)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371467791), new ActionHandler(ValidateCurrency), CurrencyCaption, CurrencyBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = CurrencyButton, Check = new IsValidCheck(ShowCurrencyLookup) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371586819), isNew ? exchangeRateText : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(1, StringTable.Get(-371586819)).Replace(',', '.')), 6), localizer.Translate(StringTable.Get(-371586819)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371518155), new ActionHandler(ValidateRate), RateCaption, RateBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, AsyncAction = new AsyncCheck(LoadRateAsync) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371560390), isNew ? exchangeRateText : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(1, StringTable.Get(-371560390)).Replace(',', '.')), 6), localizer.Translate(StringTable.Get(-371560390)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371518155), new ActionHandler(ValidateBookRate), BookRateCaption, BookRateBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, AsyncAction = new AsyncCheck(LoadBookRateAsync) } }, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518167), isNew ? string.Empty : GetLineValue(1, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateDebitAccount), DebitAccountCaption, DebitAccountBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = DebitAccountLookupButton, Check = new IsValidCheck(ShowDebitAccountMessage) }, new KeyBinding { PressedKey = Key.F2, Button = DebitAccountBrowseButton, Check = new IsValidCheck(OpenDebitAccountEditor) } }, DebitAccountNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518183), isNew ? string.Empty : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(1, StringTable.Get(-371586793)).Replace(',', '.')), 2), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateDebitAmount), DebitAmountCaption, DebitAmountBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518217), isNew ? string.Empty : GetLineValue(1, StringTable.Get(-371586913)), localizer.Translate(StringTable.Get(-371586913)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371467881), new ActionHandler(ValidateDebitTaxCode), DebitTaxCodeCaption, DebitTaxCodeBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = DebitTaxCodeLookupButton, Check = new IsValidCheck(ShowDebitTaxCode) }, new KeyBinding { PressedKey = Key.F2, Button = DebitTaxCodeBrowseButton, Check = new IsValidCheck(OpenDebitTaxDetail) } }, DebitTaxCodeNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518233), isNew ? string.Empty : GetLineValue(2, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateDebitTaxAccount), DebitTaxAccountCaption, DebitTaxAccountBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = DebitTaxAccountLookupButton, Check = new IsValidCheck(ShowDebitTaxAccountMessage) }, new KeyBinding { PressedKey = Key.F2, Button = DebitTaxAccountBrowseButton, Check = new IsValidCheck(OpenDebitTaxAccountEditor) } }, DebitTaxAccountNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518249), isNew ? string.Empty : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(2, StringTable.Get(-371586793)).Replace(',', '.')), 2), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateDebitTaxAmount), DebitTaxAmountCaption, DebitTaxAmountBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518272), isNew ? string.Empty : GetLineValue(1, StringTable.Get(-371540201)), localizer.Translate(StringTable.Get(-371540201)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateDebitCostCenter), DebitCostCenterCaption, DebitCostCenterBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = DebitCostCenterLookupButton, Check = new IsValidCheck(ShowDebitCostCenter) }, new KeyBinding { PressedKey = Key.F2, Button = DebitCostCenterBrowseButton, Check = new IsValidCheck(OpenDebitCostCenter) } }, DebitCostCenterNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518285), isNew ? string.Empty : GetLineValue(1, StringTable.Get(-371540299)), localizer.Translate(StringTable.Get(-371540299)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateDebitProject), DebitProjectCaption, DebitProjectBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = DebitProjectLookupButton, Check = new IsValidCheck(ShowDebitProject) }, new KeyBinding { PressedKey = Key.F2, Button = DebitProjectBrowseButton, Check = new IsValidCheck(OpenDebitProject) } }, DebitProjectNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518302), isNew ? string.Empty : GetLineValue(1, StringTable.Get(-371540356)), localizer.Translate(StringTable.Get(-371540356)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ActionHandler(ValidateDebitWork), DebitWorkCaption, DebitWorkBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = DebitWorkLookupButton, Check = new IsValidCheck(ShowDebitWork) }, new KeyBinding { PressedKey = Key.F2, Button = DebitWorkBrowseButton, Check = new IsValidCheck(OpenDebitWork) } }, DebitWorkNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518315), isNew ? string.Empty : GetLineValue(3, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateCreditAccount), CreditAccountCaption, CreditAccountBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = CreditAccountLookupButton, Check = new IsValidCheck(ShowCreditAccountMessage) }, new KeyBinding { PressedKey = Key.F2, Button = CreditAccountBrowseButton, Check = new IsValidCheck(OpenCreditAccountEditor) } }, CreditAccountNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518331), isNew ? string.Empty : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(3, StringTable.Get(-371586805)).Replace(',', '.')), 2), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateCreditAmount), CreditAmountCaption, CreditAmountBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518349), isNew ? string.Empty : GetLineValue(3, StringTable.Get(-371586913)), localizer.Translate(StringTable.Get(-371586913)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371467881), new ActionHandler(ValidateCreditTaxCode), CreditTaxCodeCaption, CreditTaxCodeBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = CreditTaxCodeLookupButton, Check = new IsValidCheck(ShowCreditTaxCode) }, new KeyBinding { PressedKey = Key.F2, Button = CreditTaxCodeBrowseButton, Check = new IsValidCheck(OpenCreditTaxDetail) } }, CreditTaxCodeNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518365), isNew ? string.Empty : GetLineValue(4, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateCreditTaxAccount), CreditTaxAccountCaption, CreditTaxAccountBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = CreditTaxAccountLookupButton, Check = new IsValidCheck(ShowCreditTaxAccountMessage) }, new KeyBinding { PressedKey = Key.F2, Button = CreditTaxAccountBrowseButton, Check = new IsValidCheck(OpenCreditTaxAccountEditor) } }, CreditTaxAccountNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518381), isNew ? string.Empty : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(4, StringTable.Get(-371586805)).Replace(',', '.')), 2), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateCreditTaxAmount), CreditTaxAmountCaption, CreditTaxAmountBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518388), isNew ? string.Empty : GetLineValue(3, StringTable.Get(-371540201)), localizer.Translate(StringTable.Get(-371540201)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateCreditCostCenter), CreditCostCenterCaption, CreditCostCenterBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = CreditCostCenterLookupButton, Check = new IsValidCheck(ShowCreditCostCenter) }, new KeyBinding { PressedKey = Key.F2, Button = CreditCostCenterBrowseButton, Check = new IsValidCheck(OpenCreditCostCenter) } }, CreditCostCenterNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518401), isNew ? string.Empty : GetLineValue(3, StringTable.Get(-371540299)), localizer.Translate(StringTable.Get(-371540299)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateCreditProject), CreditProjectCaption, CreditProjectBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = CreditProjectLookupButton, Check = new IsValidCheck(ShowCreditProject) }, new KeyBinding { PressedKey = Key.F2, Button = CreditProjectBrowseButton, Check = new IsValidCheck(OpenCreditProject) } }, CreditProjectNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518418), isNew ? string.Empty : GetLineValue(3, StringTable.Get(-371540356)), localizer.Translate(StringTable.Get(-371540356)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ActionHandler(ValidateCreditWork), CreditWorkCaption, CreditWorkBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = CreditWorkLookupButton, Check = new IsValidCheck(ShowCreditWork) }, new KeyBinding { PressedKey = Key.F2, Button = CreditWorkBrowseButton, Check = new IsValidCheck(OpenCreditWork) } }, CreditWorkNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518447), isNew ? string.Empty : GetLineValue(isE ? 5 : 7, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateDifference1Account), Difference1Caption, Difference1AccountBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = Difference1LookupButton, Check = new IsValidCheck(ShowDifference1Message) }, new KeyBinding { PressedKey = Key.F2, Button = Difference1BrowseButton, Check = new IsValidCheck(OpenDifference1Editor) } }, Difference1NameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371518449), isNew ? string.Empty : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(isE ? 5 : 7, StringTable.Get(-371586791)).Replace(',', '.')), 2), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateDifference1Amount), Difference1AmountCaption, Difference1AmountBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371517482), isNew ? string.Empty : GetLineValue(isE ? 6 : 8, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateDifference2Account), Difference2Caption, Difference2AccountBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = Difference2LookupButton, Check = new IsValidCheck(ShowDifference2Message) }, new KeyBinding { PressedKey = Key.F2, Button = Difference2BrowseButton, Check = new IsValidCheck(OpenDifference2Editor) } }, Difference2NameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371517500), isNew ? string.Empty : formatter.FormatNumber(formatter.ParseInvariant(GetLineValue(isE ? 6 : 8, StringTable.Get(-371586791)).Replace(',', '.')), 2), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateDifference2Amount), Difference2AmountCaption, Difference2AmountBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371517519), string.Empty, localizer.Translate(StringTable.Get(-371555462)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(ValidateSettlementPair), SettlementPairCaption, SettlementPairBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = SettlementPairLookupButton, Check = new IsValidCheck(ShowSettlementPair) }, new KeyBinding { PressedKey = Key.F2, Button = SettlementPairBrowseButton, Check = new IsValidCheck(OpenSettlementPairEditor) } }, SettlementPairNameBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371517545), string.Empty, localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateSettlementAccount), SettlementAccountCaption, SettlementAccountBox, new List<KeyBinding> { new KeyBinding { PressedKey = Key.F1, Button = SettlementAccountLookupButton, Check = new IsValidCheck(ShowSettlementAccount) }, new KeyBinding { PressedKey = Key.F2, Button = SettlementAccountBrowseButton, Check = new IsValidCheck(OpenSettlementAccountEditor) } }, SettlementAccountNameBox));
            controller.Activate();
        }

        private bool ValidatePartner()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371555574));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);
            return configStore.OpenLookup((FormController)controller, StringTable.Get(-371525725), controller.GetFieldText(StringTable.Get(-371525725)), 3, ExecutionMode.Standard, StringTable.Get(-371555577), parameters, StringTable.Get(-371555588), ProductNameBox);
        }

        private bool ShowPartnerLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371488706), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371555574), InputBox = ProductCodeBox }, new TextInputHolder { Caption = StringTable.Get(-371555588), InputBox = ProductNameBox } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool BrowsePartner()
        {
            return true;
        }

        private bool ValidateType()
        {
            return true;
        }

        private bool ShowTypeLookup()
        {
            return true;
        }

        private bool ValidatePair()
        {
            return controller.VerifyPageNumber(ProductCodeBox.Text, PairCodeBox, PairNameBox);
        }

        private bool ShowPairMessage()
        {
            return controller.ShowMessageDialog(ProductCodeBox.Text, PairCodeBox, PairNameBox);
        }

        private bool OpenPairEditor()
        {
            new RecordEditWindow5(this, ProductCodeBox.Text, PairCodeBox, PairNameBox);
            return true;
        }

        private bool ValidateDate()
        {
            return controller.ValidateDateRange(ProductCodeBox.Text);
        }

        private bool ShowDateCalendar()
        {
            return controller.ShowCalendar();
        }

        private bool ValidateUnit()
        {
            return controller.ValidateText();
        }

        private bool ShowUnitLookup()
        {
            string query = string.Format(StringTable.Get(-371517554), UnitBox.Text.Replace(StringTable.Get(-371553918), string.Empty));
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371517597), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371517591), InputBox = UnitBox } }, query, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateInvoiceNumber()
        {
            bool result;
            if (invoice != null)
            {
                ApplySettlement(invoice);
                result = true;
            }
            else
            {
                bool openOnly = TaxCheckBox.IsChecked == true;
                string yearFilter = StringTable.Get(-371487662);
                DateTime yearStart = new DateTime(formatter.ToInt(yearText), 1, 1);
                string queryFormat = StringTable.Get(-371517605);
                string partner = ProductCodeBox.Text;
                string type = TypeCodeBox.Text;
                string number = documentNumber;
                if (controller.Mode == EditMode.Hozzaad && (documentType == StringTable.Get(-371546903) || documentType == StringTable.Get(-371540775)))
                {
                    string query = string.Format(queryFormat, StringTable.Get(-371522697));
                    if (openOnly)
                    {
                        query += string.Format(yearFilter, StringTable.Get(-371486893), formatter.FormatSqlDate(yearStart), StringTable.Get(-371486885));
                    }
                    List<QueryParameter> parameters = new List<QueryParameter>();
                    QueryParameter parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371524298));
                    parameter.SetValue(partner);
                    parameters.Add(parameter);
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371546905));
                    parameter.SetValue(type);
                    parameters.Add(parameter);
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371546891));
                    parameter.SetValue(QuantityBox.Text);
                    parameters.Add(parameter);
                    Shared.MyQuery countQuery = connection.AddQuery(query, parameters, true);
                    if (countQuery.Status && countQuery.FieldGetDouble(StringTable.Get(-371466351)) == 0d)
                    {
                        controller.Status.MessageText.Text = localizer.Translate(StringTable.Get(-371517706));
                        ClearFields();
                        result = false;
                    }
                    else if (countQuery.Status && countQuery.FieldGetDouble(StringTable.Get(-371466351)) == 1d)
                    {
                        query = string.Format(queryFormat, StringTable.Get(-371555223));
                        if (openOnly)
                        {
                            query += string.Format(yearFilter, StringTable.Get(-371486893), formatter.FormatSqlDate(yearStart), StringTable.Get(-371486885));
                        }
                        parameters = new List<QueryParameter>();
                        parameter = new QueryParameter();
                        parameter.SetName(StringTable.Get(-371524298));
                        parameter.SetValue(partner);
                        parameters.Add(parameter);
                        parameter = new QueryParameter();
                        parameter.SetName(StringTable.Get(-371546905));
                        parameter.SetValue(type);
                        parameters.Add(parameter);
                        parameter = new QueryParameter();
                        parameter.SetName(StringTable.Get(-371546891));
                        parameter.SetValue(QuantityBox.Text);
                        parameters.Add(parameter);
                        Shared.MyQuery numberQuery = connection.AddQuery(query, parameters, true);
                        DocumentNumberBox.Text = numberQuery.FieldGet(StringTable.Get(-371523756));
                        LoadDocument(partner, type, numberQuery.FieldGet(StringTable.Get(-371523756)));
                        numberQuery.FreeQuery();
                        result = true;
                    }
                    else if (number == string.Empty)
                    {
                        controller.Status.MessageText.Text = localizer.Translate(StringTable.Get(-371517724));
                        ClearFields();
                        result = false;
                    }
                    else
                    {
                        DocumentNumberBox.Text = number;
                        LoadDocument(partner, type, number);
                        result = true;
                    }
                    countQuery.FreeQuery();
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        private void LoadDocument(string partner, string type, string number)
        {
            string headerQueryText = StringTable.Get(-371517742);
            string paidQueryText = StringTable.Get(-371517883);
            string partnerCurrency = queryService.ReadFieldByKey(partner, null);
            ComputerLabel.Text = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
            UserLabel.Text = Environment.MachineName;
            bool openOnly = TaxCheckBox.IsChecked == true;
            string yearFilter = StringTable.Get(-371487662);
            DateTime yearStart = new DateTime(formatter.ToInt(yearText), 1, 1);
            string filter = openOnly ? string.Format(yearFilter, StringTable.Get(-371486893), formatter.FormatSqlDate(yearStart), StringTable.Get(-371486885)) : string.Empty;
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371524298));
            parameter.SetValue(partner);
            parameters.Add(parameter);
            parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371546905));
            parameter.SetValue(type);
            parameters.Add(parameter);
            parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371523756));
            parameter.SetValue(number);
            parameters.Add(parameter);
            Shared.MyQuery document = connection.AddQuery(string.Format(headerQueryText, filter), parameters, true);
            bool reverse = ReverseCheckBox.IsChecked == true;
            documentNumber = number;
            if (controller.Mode == EditMode.Modosit && (documentType == StringTable.Get(-371546903) || documentType == StringTable.Get(-371540775)))
            {
                if (sourceKind == StringTable.Get(-371487633))
                {
                    lineId = request.GetParameter(StringTable.Get(-371564541));
                    ReverseCheckBox.IsChecked = request.GetParameter(StringTable.Get(-371525739)) == StringTable.Get(-371548322);
                }
                else
                {
                    lineId = request.GetParameter(StringTable.Get(-371557122));
                    ReverseCheckBox.IsChecked = request.GetParameter(StringTable.Get(-371556795)) == StringTable.Get(-371548322);
                }
                QuantityBox.Text = document.FieldGet(StringTable.Get(-371546891));
            }
            if (DateBox.Text == string.Empty)
            {
                DateBox.Text = queryService.SaveFieldPair(StringTable.Get(-371519061), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null);
            }
            double paid = 0d;
            if (document.Status)
            {
                CurrencyBox.Text = document.FieldGet(StringTable.Get(-371523656));
                if (RateBox.Text == string.Empty && editMode == EditMode.Hozzaad)
                {
                    RateBox.Text = formatter.FormatNumber(document.FieldGetDouble(StringTable.Get(-371587775)), 6);
                }
                if (BookRateBox.Text == string.Empty && editMode == EditMode.Hozzaad)
                {
                    BookRateBox.Text = formatter.FormatNumber(document.FieldGetDouble(StringTable.Get(-371587775)), 6);
                }
                double balance;
                if (partnerCurrency == document.FieldGet(StringTable.Get(-371523656)))
                {
                    balance = document.FieldGetDouble(StringTable.Get(-371523670)) - document.FieldGetDouble(StringTable.Get(-371558437));
                }
                else
                {
                    balance = document.FieldGetDouble(StringTable.Get(-371523684)) - document.FieldGetDouble(StringTable.Get(-371558451));
                }
                BalanceBox.Text = formatter.FormatNumber(balance, 2);
                if (DebitAmountBox.Text == string.Empty && editMode == EditMode.Hozzaad && documentType == StringTable.Get(-371540775))
                {
                    DebitAmountBox.Text = formatter.FormatNumber(balance, 2);
                }
                if (CreditAmountBox.Text == string.Empty && editMode == EditMode.Hozzaad && documentType == StringTable.Get(-371546903))
                {
                    CreditAmountBox.Text = formatter.FormatNumber(balance, 2);
                }
                parameters = new List<QueryParameter>();
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371525725));
                parameter.SetValue(partner);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371525681));
                parameter.SetValue(type);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371525711));
                parameter.SetValue(number);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371560350));
                parameter.SetValue(formatter.FormatPlain(journalId, 0));
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371586683));
                parameter.SetValue(document.FieldGet(StringTable.Get(-371523656)));
                parameters.Add(parameter);
                Shared.MyQuery paidQuery = connection.AddQuery(paidQueryText, parameters, true);
                if (paidQuery.Status)
                {
                    if (partnerCurrency == document.FieldGet(StringTable.Get(-371523656)))
                    {
                        paid = paidQuery.FieldGetDouble(StringTable.Get(-371519078));
                    }
                    else
                    {
                        paid = paidQuery.FieldGetDouble(StringTable.Get(-371558443));
                    }
                    PaidBox.Text = formatter.FormatNumber(paid, 2);
                }
                else
                {
                    paid = 0d;
                    PaidBox.Text = formatter.FormatNumber(paid, 2);
                }
                paidQuery.FreeQuery();
                if (documentType == StringTable.Get(-371546903) || documentType == StringTable.Get(-371540775))
                {
                    ApplySettlement(document);
                }
                TotalBox.Text = formatter.FormatNumber(document.FieldGetDouble(StringTable.Get(-371523684)), 2);
                BalanceBox.Text = formatter.FormatNumber(document.FieldGetDouble(StringTable.Get(-371523684)) - paid, 2);
            }
            if (documentType == StringTable.Get(-371546903) || documentType == StringTable.Get(-371540775))
            {
                if (document.Status)
                {
                    double paidShown = formatter.ParseInvariant(PaidBox.Text.Replace(StringTable.Get(-371549532), string.Empty));
                    paid -= paidShown;
                    if (documentType == StringTable.Get(-371540775))
                    {
                        TextBox target = reverse ? CreditAmountBox : DebitAmountBox;
                        if (target.Text == string.Empty && controller.Mode == EditMode.Hozzaad)
                        {
                            target.Text = formatter.FormatNumber(paid, 2);
                        }
                    }
                    else if (documentType == StringTable.Get(-371546903))
                    {
                        TextBox target = reverse ? DebitAmountBox : CreditAmountBox;
                        if (target.Text == string.Empty && controller.Mode == EditMode.Hozzaad)
                        {
                            target.Text = formatter.FormatNumber(paid, 2);
                        }
                    }
                }
            }
            if (controller.Mode == EditMode.Hozzaad)
            {
                if (documentType == StringTable.Get(-371540775))
                {
                    string storedAccount = queryService.SaveFieldPair(StringTable.Get(-371519103), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null);
                    string storedPair = queryService.SaveFieldPair(StringTable.Get(-371521627), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null);
                    if (reverse)
                    {
                        if (formatter.ToInt(CreditAccountBox.Text) == 0)
                        {
                            CreditAccountBox.Text = document.FieldGet(StringTable.Get(-371531540));
                            string name;
                            queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, CreditAccountBox.Text, out name, null);
                            CreditAccountNameBox.Text = name;
                        }
                        if (formatter.ToInt(DebitAccountBox.Text) == 0)
                        {
                            DebitAccountBox.Text = storedAccount;
                        }
                        if (formatter.ToInt(PairCodeBox.Text) == 0)
                        {
                            PairCodeBox.Text = storedPair;
                        }
                    }
                    else
                    {
                        if (formatter.ToInt(DebitAccountBox.Text) == 0)
                        {
                            DebitAccountBox.Text = document.FieldGet(StringTable.Get(-371531540));
                        }
                        if (formatter.ToInt(CreditAccountBox.Text) == 0)
                        {
                            CreditAccountBox.Text = storedAccount;
                        }
                        if (formatter.ToInt(PairCodeBox.Text) == 0)
                        {
                            PairCodeBox.Text = storedPair;
                        }
                    }
                }
                else if (documentType == StringTable.Get(-371546903))
                {
                    string storedAccount = queryService.SaveFieldPair(StringTable.Get(-371519106), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null);
                    string storedPair = queryService.SaveFieldPair(StringTable.Get(-371521669), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null);
                    if (reverse)
                    {
                        if (formatter.ToInt(DebitAccountBox.Text) == 0)
                        {
                            DebitAccountBox.Text = document.FieldGet(StringTable.Get(-371531554));
                        }
                        if (formatter.ToInt(CreditAccountBox.Text) == 0)
                        {
                            CreditAccountBox.Text = storedAccount;
                        }
                        if (formatter.ToInt(PairCodeBox.Text) == 0)
                        {
                            PairCodeBox.Text = storedPair;
                        }
                    }
                    else
                    {
                        if (formatter.ToInt(DebitAccountBox.Text) == 0)
                        {
                            DebitAccountBox.Text = storedAccount;
                        }
                        if (formatter.ToInt(CreditAccountBox.Text) == 0)
                        {
                            CreditAccountBox.Text = document.FieldGet(StringTable.Get(-371531554));
                        }
                        if (formatter.ToInt(PairCodeBox.Text) == 0)
                        {
                            PairCodeBox.Text = storedPair;
                        }
                    }
                }
            }
            document.FreeQuery();
            RefreshNames();
        }

        private void RefreshNames()
        {
            ProductNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), ProductCodeBox.Text, StringTable.Get(-371555588), null);
            TypeNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371562916), StringTable.Get(-371562893), TypeCodeBox.Text, StringTable.Get(-371544354), null);
            string name;
            queryService.TryGetFieldValue(ProductCodeBox.Text, PairCodeBox.Text, out name);
            PairNameBox.Text = name;
            queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, DebitAccountBox.Text, out name, null);
            DebitAccountNameBox.Text = name;
            DebitTaxCodeNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), DebitTaxCodeBox.Text, StringTable.Get(-371551662), null);
            queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, DebitTaxAccountBox.Text, out name, null);
            DebitTaxAccountNameBox.Text = name;
            DebitCostCenterNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), DebitCostCenterBox.Text, StringTable.Get(-371541579), null);
            DebitProjectNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), DebitProjectBox.Text, StringTable.Get(-371541631), null);
            DebitWorkNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), DebitWorkBox.Text, StringTable.Get(-371541667), null);
            queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, CreditAccountBox.Text, out name, null);
            CreditAccountNameBox.Text = name;
            CreditTaxCodeNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), CreditTaxCodeBox.Text, StringTable.Get(-371551662), null);
            queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, CreditTaxAccountBox.Text, out name, null);
            CreditTaxAccountNameBox.Text = name;
            CreditCostCenterNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), CreditCostCenterBox.Text, StringTable.Get(-371541579), null);
            CreditProjectNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), CreditProjectBox.Text, StringTable.Get(-371541631), null);
            CreditWorkNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), CreditWorkBox.Text, StringTable.Get(-371541667), null);
            queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, Difference1AccountBox.Text, out name, null);
            Difference1NameBox.Text = name;
            queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, Difference2AccountBox.Text, out name, null);
            Difference2NameBox.Text = name;
        }

        private void ApplySettlement(Shared.MyQuery document)
        {
            ApplySettlement(document.FieldGet(StringTable.Get(-371519122)), document.FieldGet(StringTable.Get(-371556944)), document.FieldGet(StringTable.Get(-371519152)), document.FieldGetDouble(StringTable.Get(-371519166)), document.FieldGetDouble(StringTable.Get(-371519180)));
        }

        private void ApplySettlement(Shared.t171_rec record)
        {
            ApplySettlement(record.t171_17, record.t171_08, record.t171_16, record.t171_11, record.t171_12);
        }

        private void ApplySettlement(string ledger, string currency, string status, double amount, double amountForeign)
        {
            if (status == StringTable.Get(-371546903))
            {
                SettlementPairBox.IsEnabled = true;
                SettlementPairLookupButton.IsEnabled = true;
                SettlementPairBrowseButton.IsEnabled = true;
                SettlementAccountBox.IsEnabled = true;
                SettlementAccountLookupButton.IsEnabled = true;
                SettlementAccountBrowseButton.IsEnabled = true;
                openAmount = amount;
                openAmountForeign = amountForeign;
                Shared.MyQuery settings = queryService.OpenByCodePair(ledger, currency);
                if (settings.Status)
                {
                    if (SettlementPairBox.Text == string.Empty)
                    {
                        SettlementPairBox.Text = settings.FieldGet(StringTable.Get(-371461946));
                        string pairName;
                        queryService.TryGetFieldValue(ledger, SettlementPairBox.Text, out pairName);
                        SettlementPairNameBox.Text = pairName;
                    }
                    if (SettlementAccountBox.Text == string.Empty)
                    {
                        SettlementAccountBox.Text = settings.FieldGet(StringTable.Get(-371488726));
                        string accountName;
                        queryService.TryGetFieldWithTransaction(ledger, SettlementAccountBox.Text, out accountName, null);
                        SettlementAccountNameBox.Text = accountName;
                    }
                }
                settings.FreeQuery();
                return;
            }
            SettlementPairBox.Text = string.Empty;
            SettlementPairNameBox.Text = string.Empty;
            SettlementAccountBox.Text = string.Empty;
            SettlementAccountNameBox.Text = string.Empty;
            SettlementPairBox.IsEnabled = false;
            SettlementPairLookupButton.IsEnabled = false;
            SettlementPairBrowseButton.IsEnabled = false;
            SettlementAccountBox.IsEnabled = false;
            SettlementAccountLookupButton.IsEnabled = false;
            SettlementAccountBrowseButton.IsEnabled = false;
            openAmount = 0d;
            openAmountForeign = 0d;
        }

        private void ClearFields()
        {
            DocumentNumberBox.Text = string.Empty;
            DocumentBox.Text = string.Empty;
            if (controller.Mode == EditMode.Hozzaad)
            {
                documentNumber = string.Empty;
            }
            lineId = string.Empty;
            TotalBox.Text = string.Empty;
            BalanceBox.Text = string.Empty;
            PaidBox.Text = string.Empty;
            RateBox.Text = string.Empty;
            BookRateBox.Text = string.Empty;
            UnitBox.Text = string.Empty;
            DebitAccountBox.Text = string.Empty;
            DebitAccountNameBox.Text = string.Empty;
            DebitAmountBox.Text = string.Empty;
            DebitBaseAmountBox.Text = string.Empty;
            DebitTaxCodeBox.Text = string.Empty;
            DebitTaxCodeNameBox.Text = string.Empty;
            DebitTaxAccountBox.Text = string.Empty;
            DebitTaxAccountNameBox.Text = string.Empty;
            DebitTaxAmountBox.Text = string.Empty;
            DebitTaxBaseAmountBox.Text = string.Empty;
            DebitCostCenterBox.Text = string.Empty;
            DebitProjectBox.Text = string.Empty;
            DebitWorkBox.Text = string.Empty;
            CreditAccountBox.Text = string.Empty;
            CreditAccountNameBox.Text = string.Empty;
            CreditAmountBox.Text = string.Empty;
            CreditBaseAmountBox.Text = string.Empty;
            CreditTaxCodeBox.Text = string.Empty;
            CreditTaxCodeNameBox.Text = string.Empty;
            CreditTaxAccountBox.Text = string.Empty;
            CreditTaxAccountNameBox.Text = string.Empty;
            CreditTaxAmountBox.Text = string.Empty;
            CreditTaxBaseAmountBox.Text = string.Empty;
            CreditCostCenterBox.Text = string.Empty;
            CreditProjectBox.Text = string.Empty;
            CreditWorkBox.Text = string.Empty;
            Difference1AccountBox.Text = string.Empty;
            Difference1NameBox.Text = string.Empty;
            Difference1AmountBox.Text = string.Empty;
            Difference1SideBox.Text = string.Empty;
            Difference2AccountBox.Text = string.Empty;
            Difference2NameBox.Text = string.Empty;
            Difference2AmountBox.Text = string.Empty;
            Difference2SideBox.Text = string.Empty;
            SettlementPairBox.Text = string.Empty;
            SettlementPairNameBox.Text = string.Empty;
            SettlementAccountBox.Text = string.Empty;
            SettlementAccountNameBox.Text = string.Empty;
        }

        private bool ShowInvoiceLookup()
        {
            string previous = QuantityBox.Text;
            invoiceController.ShowInfoDialog(this, ProductCodeBox.Text, TypeCodeBox.Text, QuantityBox, DocumentNumberBox, TaxCheckBox.IsChecked == true, yearText);
            if (previous != QuantityBox.Text)
            {
                LoadDocument(ProductCodeBox.Text, TypeCodeBox.Text, DocumentNumberBox.Text);
            }
            return true;
        }

        private bool ValidateFilter()
        {
            return true;
        }

        private bool ShowFilterLookup()
        {
            return true;
        }

        private bool ValidateDocument()
        {
            bool openOnly = TaxCheckBox.IsChecked == true;
            string yearFilter = StringTable.Get(-371487662);
            DateTime yearStart = formatter.ParseDate(yearText + StringTable.Get(-371487681));
            string queryFormat = StringTable.Get(-371517605);
            string filter = string.Empty;
            string partner = ProductCodeBox.Text;
            string type = TypeCodeBox.Text;
            string number = documentNumber;
            if (openOnly)
            {
                filter = string.Format(yearFilter, StringTable.Get(-371486893), formatter.FormatSqlDate(yearStart), StringTable.Get(-371486885));
            }
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371524298));
            parameter.SetValue(partner);
            parameters.Add(parameter);
            parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371546905));
            parameter.SetValue(type);
            parameters.Add(parameter);
            parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371546891));
            parameter.SetValue(number);
            parameters.Add(parameter);
            Shared.MyQuery countQuery = connection.AddQuery(string.Format(queryFormat, StringTable.Get(-371465764)) + filter, parameters, true);
            bool result;
            if (countQuery.Status)
            {
                if (countQuery.FieldGetDouble(StringTable.Get(-371466351)) == 1d)
                {
                    parameters = new List<QueryParameter>();
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371524298));
                    parameter.SetValue(partner);
                    parameters.Add(parameter);
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371546905));
                    parameter.SetValue(type);
                    parameters.Add(parameter);
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371546891));
                    parameter.SetValue(number);
                    parameters.Add(parameter);
                    Shared.MyQuery numberQuery = connection.AddQuery(string.Format(queryFormat, StringTable.Get(-371555223)) + filter, parameters, true);
                    if (numberQuery.Status)
                    {
                        LoadDocument(partner, type, numberQuery.FieldGet(StringTable.Get(-371523756)));
                    }
                    else
                    {
                        LoadDocument(partner, type, string.Empty);
                    }
                    numberQuery.FreeQuery();
                    result = true;
                }
                else if (number == string.Empty)
                {
                    controller.Status.MessageText.Text = localizer.Translate(StringTable.Get(-371517724));
                    ClearFields();
                    result = false;
                }
                else
                {
                    LoadDocument(partner, type, number);
                    result = true;
                }
            }
            else
            {
                result = true;
            }
            countQuery.FreeQuery();
            return result;
        }

        private bool ShowDocumentLookup()
        {
            bool openOnly = TaxCheckBox.IsChecked == true;
            string partner = ProductCodeBox.Text;
            string partnerCurrency = queryService.ReadFieldByKey(partner, null);
            string yearFilter = StringTable.Get(-371487662);
            DateTime yearStart = formatter.ParseDate(yearText + StringTable.Get(-371487681));
            string type = TypeCodeBox.Text;
            string filterFormat = StringTable.Get(-371519194);
            string filter = FilterBox.Text;
            string query;
            if (DocumentBox.Text.Length > 0)
            {
                query = string.Format(StringTable.Get(-371487710), new object[] { partner, type, partnerCurrency, DocumentBox.Text.Replace(StringTable.Get(-371553918), string.Empty) }) + string.Format(StringTable.Get(-371519230), partnerCurrency, DocumentBox.Text.Replace(StringTable.Get(-371553918), string.Empty));
            }
            else
            {
                query = string.Format(StringTable.Get(-371519309), partner, type, partnerCurrency);
            }
            if (filter.Length > 0)
            {
                query += string.Format(filterFormat, filter.Replace(StringTable.Get(-371553918), string.Empty));
            }
            if (openOnly)
            {
                query += string.Format(yearFilter, StringTable.Get(-371486893), formatter.FormatSqlDate(yearStart), StringTable.Get(-371486885));
            }
            string previous = DocumentBox.Text;
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371486909), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371546891), InputBox = DocumentBox }, new TextInputHolder { Caption = StringTable.Get(-371523756), InputBox = DocumentNumberBox } }, query, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            if (previous != DocumentBox.Text && DocumentBox.Text != string.Empty)
            {
                LoadDocument(partner, type, DocumentNumberBox.Text);
            }
            DocumentBox.Focus();
            return true;
        }

        private bool ValidateCurrency()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371562403));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);
            return configStore.OpenLookup((FormController)controller, StringTable.Get(-371586683), controller.GetFieldText(StringTable.Get(-371586683)), 3, ExecutionMode.Extended, StringTable.Get(-371478104), parameters, StringTable.Get(-371562417), null);
        }

        private bool ShowCurrencyLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371467984), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371562403), InputBox = CurrencyBox } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ValidateRate()
        {
            if (formatter.ToDouble(BookRateBox.Text) == 0d || formatter.ToDouble(BookRateBox.Text) == 1d)
            {
                controller.SetFieldValue(StringTable.Get(-371560390), formatter.ToDouble(RateBox.Text), 6);
            }
            return true;
        }

        private async Task<bool> LoadRateAsync()
        {
            return await controller.SaveRecordAsync(ProductCodeBox.Text, TypeCodeBox.Text, documentNumber, CurrencyBox.Text, RateBox);
        }

        private bool ValidateBookRate()
        {
            double rate = controller.GetFieldDouble(StringTable.Get(-371586819));
            double bookRate = controller.GetFieldDouble(StringTable.Get(-371560390));
            string account = string.Empty;
            if (rate == bookRate)
            {
                Difference1AccountBox.Text = string.Empty;
                Difference1AccountBox.IsEnabled = false;
                Difference1NameBox.Text = string.Empty;
                Difference1AmountBox.Text = string.Empty;
                Difference1AmountBox.IsEnabled = false;
                Difference1SideBox.Text = string.Empty;
                Difference2AccountBox.Text = string.Empty;
                Difference2AccountBox.IsEnabled = false;
                Difference2NameBox.Text = string.Empty;
                Difference2AmountBox.Text = string.Empty;
                Difference2SideBox.Text = string.Empty;
                Difference2AmountBox.IsEnabled = false;
                Difference1LookupButton.IsEnabled = false;
                Difference1BrowseButton.IsEnabled = false;
                Difference2LookupButton.IsEnabled = false;
                Difference2BrowseButton.IsEnabled = false;
            }
            else
            {
                bool reverse = ReverseCheckBox.IsChecked == true;
                if (documentType == StringTable.Get(-371540775))
                {
                    if (rate > bookRate)
                    {
                        if (reverse)
                        {
                            account = queryService.SaveRecordFields(StringTable.Get(-371522520), null, null, null);
                            Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                            Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                        }
                        else
                        {
                            account = queryService.SaveRecordFields(StringTable.Get(-371521554), null, null, null);
                            Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                            Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                        }
                    }
                    else if (reverse)
                    {
                        account = queryService.SaveRecordFields(StringTable.Get(-371521554), null, null, null);
                        Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                        Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                    }
                    else
                    {
                        account = queryService.SaveRecordFields(StringTable.Get(-371522520), null, null, null);
                        Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                        Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                    }
                }
                else if (documentType == StringTable.Get(-371546903))
                {
                    if (rate > bookRate)
                    {
                        if (reverse)
                        {
                            account = queryService.SaveRecordFields(StringTable.Get(-371519463), null, null, null);
                            Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                            Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                        }
                        else
                        {
                            account = queryService.SaveRecordFields(StringTable.Get(-371519479), null, null, null);
                            Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                            Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                        }
                    }
                    else if (reverse)
                    {
                        account = queryService.SaveRecordFields(StringTable.Get(-371519479), null, null, null);
                        Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                        Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519453));
                    }
                    else
                    {
                        account = queryService.SaveRecordFields(StringTable.Get(-371519463), null, null, null);
                        Difference1SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                        Difference2SideBox.Text = localizer.Translate(StringTable.Get(-371519468));
                    }
                }
                Difference2AccountBox.Text = account;
                string name;
                queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, account, out name, null);
                Difference2NameBox.Text = name;
                Difference1AccountBox.IsEnabled = true;
                Difference1AmountBox.IsEnabled = true;
                Difference2AccountBox.IsEnabled = true;
                Difference2AmountBox.IsEnabled = true;
                Difference1LookupButton.IsEnabled = true;
                Difference1BrowseButton.IsEnabled = true;
                Difference2LookupButton.IsEnabled = true;
                Difference2BrowseButton.IsEnabled = true;
            }
            return true;
        }

        private async Task<bool> LoadBookRateAsync()
        {
            return await controller.SaveRecordAsync(ProductCodeBox.Text, TypeCodeBox.Text, documentNumber, CurrencyBox.Text, BookRateBox);
        }

        private bool ValidateDebitAccount()
        {
            bool result = controller.ValidateAccount(ProductCodeBox.Text, DebitAccountBox, DebitAccountNameBox, false);
            if (result)
            {
                string partnerCurrency = queryService.ReadFieldByKey(ProductCodeBox.Text, null);
                double rate = controller.GetFieldDouble(StringTable.Get(-371586819));
                double bookRate = controller.GetFieldDouble(StringTable.Get(-371560390));
                string currency = CurrencyBox.Text;
                bool reverse = ReverseCheckBox.IsChecked == true;
                if (documentType == StringTable.Get(-371540775) && partnerCurrency != currency && rate != bookRate)
                {
                    if (reverse)
                    {
                        Difference1AccountBox.Text = DebitAccountBox.Text;
                    }
                }
                else if (documentType == StringTable.Get(-371546903) && partnerCurrency != currency && rate != bookRate && !reverse)
                {
                    Difference1AccountBox.Text = DebitAccountBox.Text;
                }
                if (SelectAllCheckBox.IsChecked == true && DebitAccountBox.Text.Substring(0, 1) == StringTable.Get(-371560691) && documentType == StringTable.Get(-371546903))
                {
                    DebitCostCenterBox.Text = DebitAccountBox.Text;
                    DebitCostCenterNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), DebitCostCenterBox.Text, StringTable.Get(-371541579), null);
                }
            }
            return result;
        }

        private bool ShowDebitAccountMessage()
        {
            return controller.ShowLinkedMessage(ProductCodeBox.Text, DebitAccountBox.Text, DebitAccountBox, DebitAccountNameBox, false);
        }

        private bool OpenDebitAccountEditor()
        {
            new RecordEditWindow18(this, ProductCodeBox.Text, DebitAccountBox, DebitAccountNameBox, null, null, null);
            return true;
        }

        private bool ValidateDebitAmount()
        {
            bool reverse = ReverseCheckBox.IsChecked == true;
            if (documentType == StringTable.Get(-371540775))
            {
                ConvertAmount(DebitAmountBox, reverse ? BookRateBox : RateBox, DebitBaseAmountBox);
                return true;
            }
            if (documentType == StringTable.Get(-371546903))
            {
                ConvertAmount(DebitAmountBox, reverse ? RateBox : BookRateBox, DebitBaseAmountBox);
            }
            return true;
        }

        private bool ValidateDebitTaxCode()
        {
            if (DebitTaxCodeBox.Text.Trim() == string.Empty)
            {
                DebitTaxCodeNameBox.Text = string.Empty;
                return true;
            }
            bool result = false;
            if (ReverseCheckBox.IsChecked == true)
            {
                if (DebitAmountBox.Text == string.Empty)
                {
                    result = ApplyTaxCode(DebitTaxCodeBox, DebitTaxCodeNameBox, DebitTaxAccountBox, StringTable.Get(-371537427), CreditAmountBox, DebitAmountBox, DebitTaxAmountBox);
                    if (result)
                    {
                        ValidateCreditAmount();
                    }
                }
                else if (documentType == StringTable.Get(-371540775))
                {
                    result = ApplyTaxCode(DebitTaxCodeBox, DebitTaxCodeNameBox, DebitTaxAccountBox, StringTable.Get(-371537427), CreditAmountBox, DebitAmountBox, DebitTaxAmountBox);
                    if (result)
                    {
                        ValidateCreditAmount();
                    }
                }
                else
                {
                    double taxRate = 0d;
                    Shared.MyQuery taxCode = queryService.OpenByCode(DebitTaxCodeBox.Text);
                    result = taxCode.Status;
                    if (result)
                    {
                        string account = taxCode.FieldGet(StringTable.Get(-371537427));
                        if (formatter.ToInt(account) == 0)
                        {
                            account = string.Empty;
                        }
                        if (account != string.Empty)
                        {
                            DebitTaxAccountBox.Text = account;
                            DebitTaxCodeNameBox.Text = taxCode.FieldGet(StringTable.Get(-371551662));
                        }
                        taxRate = taxCode.FieldGetDouble(StringTable.Get(-371588604));
                    }
                    else
                    {
                        DebitTaxCodeNameBox.Text = string.Empty;
                    }
                    taxCode.FreeQuery();
                    double total = formatter.ToDouble(DebitAmountBox.Text) + formatter.ToDouble(DebitTaxAmountBox.Text);
                    double creditAmount = formatter.ToDouble(CreditAmountBox.Text);
                    double tax;
                    if (total != 0d)
                    {
                        tax = taxRate != 0d ? total - creditAmount : 0d;
                    }
                    else if (taxRate != 0d)
                    {
                        tax = creditAmount * taxRate / 100d;
                    }
                    else
                    {
                        tax = 0d;
                    }
                    double net = creditAmount - tax;
                    if (DebitAmountBox.Text == string.Empty)
                    {
                        DebitAmountBox.Text = formatter.FormatNumber(net, 2);
                    }
                    if (DebitTaxAmountBox.Text == string.Empty)
                    {
                        DebitTaxAmountBox.Text = formatter.FormatNumber(tax, 2);
                    }
                }
            }
            else if (DebitAmountBox.Text == string.Empty)
            {
                result = ApplyTaxCode(DebitTaxCodeBox, DebitTaxCodeNameBox, DebitTaxAccountBox, StringTable.Get(-371537427), CreditAmountBox, DebitAmountBox, DebitTaxAmountBox);
                if (result)
                {
                    ValidateCreditAmount();
                }
            }
            else if (documentType == StringTable.Get(-371540775))
            {
                result = ApplyTaxCode(DebitTaxCodeBox, DebitTaxCodeNameBox, CreditTaxAccountBox, StringTable.Get(-371537427), CreditAmountBox, DebitAmountBox, DebitTaxAmountBox);
                if (result)
                {
                    ValidateCreditAmount();
                }
            }
            else
            {
                double taxRate = 0d;
                Shared.MyQuery taxCode = queryService.OpenByCode(DebitTaxCodeBox.Text);
                result = taxCode.Status;
                if (result)
                {
                    string account = taxCode.FieldGet(StringTable.Get(-371537427));
                    if (formatter.ToInt(account) == 0)
                    {
                        account = string.Empty;
                    }
                    DebitTaxAccountBox.Text = account;
                    DebitTaxCodeNameBox.Text = taxCode.FieldGet(StringTable.Get(-371551662));
                    taxRate = taxCode.FieldGetDouble(StringTable.Get(-371588604));
                }
                else
                {
                    DebitTaxCodeNameBox.Text = string.Empty;
                }
                taxCode.FreeQuery();
                double total = formatter.ToDouble(CreditAmountBox.Text) + formatter.ToDouble(CreditTaxAmountBox.Text);
                double debitAmount = formatter.ToDouble(DebitAmountBox.Text);
                double tax;
                if (total != 0d)
                {
                    tax = taxRate != 0d ? total - debitAmount : 0d;
                }
                else if (taxRate != 0d)
                {
                    tax = debitAmount * taxRate / 100d;
                }
                else
                {
                    tax = 0d;
                }
                double net = debitAmount - tax;
                if (DebitAmountBox.Text == string.Empty)
                {
                    DebitAmountBox.Text = formatter.FormatNumber(net, 2);
                }
                if (DebitTaxAmountBox.Text == string.Empty)
                {
                    DebitTaxAmountBox.Text = formatter.FormatNumber(tax, 2);
                }
            }
            return result;
        }

        private bool ApplyTaxCode(TextBox codeBox, TextBox nameBox, TextBox accountBox, string accountField, TextBox grossBox, TextBox netBox, TextBox taxBox)
        {
            bool result = codeBox.Text.Trim() == string.Empty;
            if (!result)
            {
                double taxRate = 0d;
                Shared.MyQuery taxCode = queryService.OpenByCode(codeBox.Text);
                result = taxCode.Status;
                if (result)
                {
                    string account = taxCode.FieldGet(accountField);
                    if (formatter.ToInt(account) == 0)
                    {
                        account = string.Empty;
                    }
                    accountBox.Text = account;
                    nameBox.Text = taxCode.FieldGet(StringTable.Get(-371551662));
                    taxRate = taxCode.FieldGetDouble(StringTable.Get(-371588604));
                }
                else
                {
                    nameBox.Text = string.Empty;
                }
                taxCode.FreeQuery();
                double gross = formatter.ToDouble(grossBox.Text);
                double tax = Math.Round(gross * taxRate / (taxRate + 100d), 2, MidpointRounding.AwayFromZero);
                double net = Math.Round(gross - tax, 2, MidpointRounding.AwayFromZero);
                if (formatter.ToDouble(netBox.Text) == 0d)
                {
                    netBox.Text = formatter.FormatNumber(net, 2);
                }
                if (formatter.ToDouble(taxBox.Text) == 0d)
                {
                    taxBox.Text = formatter.FormatNumber(tax, 2);
                }
            }
            else
            {
                nameBox.Text = string.Empty;
            }
            return result;
        }

        private bool ShowDebitTaxCode()
        {
            return controller.ShowConfirmDialog(DebitTaxCodeBox, DebitTaxCodeNameBox);
        }

        private bool OpenDebitTaxDetail()
        {
            new RecordDetailWindow(this, DebitTaxCodeBox, DebitTaxCodeNameBox);
            return true;
        }

        private bool ValidateDebitTaxAccount()
        {
            bool result;
            if (DebitTaxAccountBox.Text != string.Empty)
            {
                result = controller.ValidateAccount(ProductCodeBox.Text, DebitTaxAccountBox, DebitTaxAccountNameBox, false);
                if (result)
                {
                    result = DebitTaxCodeBox.Text.Trim() != string.Empty;
                    if (!result)
                    {
                        StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371518471));
                    }
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        private bool ShowDebitTaxAccountMessage()
        {
            return controller.ShowLinkedMessage(ProductCodeBox.Text, DebitTaxAccountBox.Text, DebitTaxAccountBox, DebitTaxAccountNameBox, false);
        }

        private bool OpenDebitTaxAccountEditor()
        {
            new RecordEditWindow18(this, ProductCodeBox.Text, DebitTaxAccountBox, DebitTaxAccountNameBox, null, null, null);
            return true;
        }

        private bool ValidateDebitTaxAmount()
        {
            bool result = true;
            if (documentType == StringTable.Get(-371540775) || documentType == StringTable.Get(-371546903))
            {
                ConvertAmount(DebitAmountBox, BookRateBox, DebitBaseAmountBox);
                ConvertAmount(DebitTaxAmountBox, BookRateBox, DebitTaxBaseAmountBox);
            }
            if (controller.GetFieldDouble(StringTable.Get(-371518249)) != 0d && DebitTaxAccountBox.Text == string.Empty)
            {
                result = false;
                StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371518505));
            }
            return result;
        }

        private bool ValidateDebitCostCenter()
        {
            return controller.FindByNumber(DebitCostCenterBox, DebitCostCenterNameBox);
        }

        private bool ShowDebitCostCenter()
        {
            return controller.ShowErrorPrompt(DebitCostCenterBox, DebitCostCenterNameBox);
        }

        private bool OpenDebitCostCenter()
        {
            new GroupDetailDialog(this, DebitCostCenterBox, DebitCostCenterNameBox);
            return true;
        }

        private bool ValidateDebitProject()
        {
            return controller.FindByReference(DebitProjectBox, DebitProjectNameBox);
        }

        private bool ShowDebitProject()
        {
            return controller.ShowAlertPrompt(DebitProjectBox, DebitProjectNameBox);
        }

        private bool OpenDebitProject()
        {
            new RecordEditWindow13(this, DebitProjectBox, DebitProjectNameBox);
            return true;
        }

        private bool ValidateDebitWork()
        {
            return controller.FindByCode(DebitWorkBox, DebitWorkNameBox);
        }

        private bool ShowDebitWork()
        {
            return controller.ShowWarningPrompt(DebitWorkBox, DebitWorkNameBox);
        }

        private bool OpenDebitWork()
        {
            new RecordEditWindow11(this, DebitWorkBox, DebitWorkNameBox);
            return true;
        }

        private bool ValidateCreditAccount()
        {
            bool result = controller.ValidateAccount(ProductCodeBox.Text, CreditAccountBox, CreditAccountNameBox, false);
            if (result)
            {
                string partnerCurrency = queryService.ReadFieldByKey(ProductCodeBox.Text, null);
                double rate = controller.GetFieldDouble(StringTable.Get(-371586819));
                double bookRate = controller.GetFieldDouble(StringTable.Get(-371560390));
                string currency = CurrencyBox.Text;
                bool reverse = ReverseCheckBox.IsChecked == true;
                if (documentType == StringTable.Get(-371540775) && partnerCurrency != currency && rate != bookRate)
                {
                    if (reverse)
                    {
                        Difference1AccountBox.Text = DebitAccountBox.Text;
                    }
                    else
                    {
                        Difference1AccountBox.Text = CreditAccountBox.Text;
                    }
                }
                else if (documentType == StringTable.Get(-371546903) && partnerCurrency != currency && rate != bookRate)
                {
                    if (reverse)
                    {
                        Difference1AccountBox.Text = CreditAccountBox.Text;
                    }
                }
                if (SelectAllCheckBox.IsChecked == true && CreditAccountBox.Text.Substring(0, 1) == StringTable.Get(-371560691) && documentType == StringTable.Get(-371546903))
                {
                    CreditCostCenterBox.Text = CreditAccountBox.Text;
                    CreditCostCenterNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), CreditCostCenterBox.Text, StringTable.Get(-371541579), null);
                }
            }
            return result;
        }

        private bool ShowCreditAccountMessage()
        {
            return controller.ShowLinkedMessage(ProductCodeBox.Text, CreditAccountBox.Text, CreditAccountBox, CreditAccountNameBox, false);
        }

        private bool OpenCreditAccountEditor()
        {
            new RecordEditWindow18(this, ProductCodeBox.Text, CreditAccountBox, CreditAccountNameBox, null, null, null);
            return true;
        }

        private bool ValidateCreditAmount()
        {
            if (documentType == StringTable.Get(-371540775))
            {
                ConvertAmount(CreditAmountBox, BookRateBox, CreditBaseAmountBox);
                return true;
            }
            if (documentType == StringTable.Get(-371546903))
            {
                ConvertAmount(CreditAmountBox, RateBox, CreditBaseAmountBox);
            }
            return true;
        }

        private bool ValidateCreditTaxCode()
        {
            bool result = CreditTaxCodeBox.Text.Trim() == string.Empty;
            if (!result)
            {
                double taxRate = 0d;
                Shared.MyQuery taxCode = queryService.OpenByCode(CreditTaxCodeBox.Text);
                result = taxCode.Status;
                if (result)
                {
                    string account = taxCode.FieldGet(StringTable.Get(-371537413));
                    if (formatter.ToInt(account) == 0)
                    {
                        account = string.Empty;
                    }
                    if (account != string.Empty)
                    {
                        CreditTaxAccountBox.Text = account;
                        string name;
                        queryService.TryGetFieldWithTransaction(ProductCodeBox.Text, account, out name, null);
                        CreditTaxAccountNameBox.Text = name;
                        CreditTaxCodeNameBox.Text = taxCode.FieldGet(StringTable.Get(-371551662));
                    }
                    taxRate = taxCode.FieldGetDouble(StringTable.Get(-371588604));
                }
                else
                {
                    CreditTaxCodeNameBox.Text = string.Empty;
                }
                taxCode.FreeQuery();
                double gross = formatter.ToDouble(DebitAmountBox.Text);
                double tax = Math.Round(gross * taxRate / (100d + taxRate), 2, MidpointRounding.AwayFromZero);
                double net = Math.Round(gross - tax, 2, MidpointRounding.AwayFromZero);
                if (CreditAmountBox.Text == string.Empty)
                {
                    CreditAmountBox.Text = formatter.FormatNumber(net, 2);
                }
                if (CreditTaxAmountBox.Text == string.Empty)
                {
                    CreditTaxAmountBox.Text = formatter.FormatNumber(tax, 2);
                }
            }
            else
            {
                CreditTaxCodeNameBox.Text = string.Empty;
            }
            return result;
        }

        private bool ShowCreditTaxCode()
        {
            return controller.ShowConfirmDialog(CreditTaxCodeBox, CreditTaxCodeNameBox);
        }

        private bool OpenCreditTaxDetail()
        {
            new RecordDetailWindow(this, CreditTaxCodeBox, CreditTaxCodeNameBox);
            return true;
        }

        private bool ValidateCreditTaxAccount()
        {
            bool result;
            if (CreditTaxAccountBox.Text != string.Empty)
            {
                result = controller.ValidateAccount(ProductCodeBox.Text, CreditTaxAccountBox, CreditTaxAccountNameBox, false);
                if (result)
                {
                    result = CreditTaxCodeBox.Text.Trim() != string.Empty;
                    if (!result)
                    {
                        StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371518523));
                    }
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        private bool ShowCreditTaxAccountMessage()
        {
            return controller.ShowLinkedMessage(ProductCodeBox.Text, CreditTaxAccountBox.Text, CreditTaxAccountBox, CreditTaxAccountNameBox, false);
        }

        private bool OpenCreditTaxAccountEditor()
        {
            new RecordEditWindow18(this, ProductCodeBox.Text, CreditTaxAccountBox, CreditTaxAccountNameBox, null, null, null);
            return true;
        }

        private bool ValidateCreditTaxAmount()
        {
            bool result;
            string partner = ProductCodeBox.Text;
            string type = TypeCodeBox.Text;
            string number = documentNumber;
            bool wholeNumbers = queryService.CheckFieldEquals(partner, null);
            string partnerCurrency = queryService.ReadFieldByKey(partner, null);
            bool reverse = ReverseCheckBox.IsChecked == true;
            double rate = formatter.ToDouble(RateBox.Text);
            double bookRate = formatter.ToDouble(BookRateBox.Text);
            if (documentType == StringTable.Get(-371546903) || documentType == StringTable.Get(-371540775))
            {
                RecalculateBaseAmounts(reverse);
                string currency;
                if (invoice != null)
                {
                    currency = invoice.t171_08;
                }
                else
                {
                    Shared.MyQuery document = queryService.OpenByThreeFields(partner, type, number);
                    if (document.Status)
                    {
                        currency = document.FieldGet(StringTable.Get(-371523656));
                    }
                    else
                    {
                        currency = string.Empty;
                    }
                    document.FreeQuery();
                }
                double debitAmount = formatter.ToDouble(DebitAmountBox.Text);
                double debitTax = formatter.ToDouble(DebitTaxAmountBox.Text);
                double creditAmount = formatter.ToDouble(CreditAmountBox.Text);
                double creditTax = formatter.ToDouble(CreditTaxAmountBox.Text);
                if (currency == partnerCurrency)
                {
                    if (formatter.FormatNumber(debitAmount + debitTax, 2) != formatter.FormatNumber(creditAmount + creditTax, 2))
                    {
                        controller.Status.MessageText.Text = string.Format(localizer.Translate(StringTable.Get(-371518541)), formatter.FormatNumber(debitAmount + debitTax, 2), formatter.FormatNumber(creditAmount + creditTax, 2));
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    double difference1 = 0d;
                    double difference2 = 0d;
                    if (documentType == StringTable.Get(-371540775))
                    {
                        if (formatter.FormatNumber(rate, 6) != formatter.FormatNumber(bookRate, 6))
                        {
                            if (reverse)
                            {
                                ConvertAmount(DebitAmountBox, BookRateBox, DebitBaseAmountBox);
                                ConvertAmount(DebitTaxAmountBox, BookRateBox, DebitTaxBaseAmountBox);
                                ConvertAmount(CreditAmountBox, RateBox, CreditBaseAmountBox);
                                ConvertAmount(CreditTaxAmountBox, BookRateBox, CreditTaxBaseAmountBox);
                                double debitBase = formatter.ToDouble(DebitBaseAmountBox.Text);
                                double debitValue = formatter.ToDouble(DebitAmountBox.Text);
                                double debitTaxBase = formatter.ToDouble(DebitTaxBaseAmountBox.Text);
                                double creditBase = formatter.ToDouble(CreditBaseAmountBox.Text);
                                double creditTaxBase = formatter.ToDouble(CreditTaxBaseAmountBox.Text);
                                double rateDifference = debitValue * (rate - bookRate);
                                difference1 = rateDifference < 0d ? rateDifference * -1d : rateDifference;
                                difference2 = creditBase - (debitBase + rateDifference - creditTaxBase + debitTaxBase);
                                if (difference2 < 0d)
                                {
                                    difference2 *= -1d;
                                }
                            }
                            else
                            {
                                ConvertAmount(CreditAmountBox, BookRateBox, CreditBaseAmountBox);
                                ConvertAmount(CreditTaxAmountBox, BookRateBox, CreditTaxBaseAmountBox);
                                ConvertAmount(DebitAmountBox, RateBox, DebitBaseAmountBox);
                                ConvertAmount(DebitTaxAmountBox, BookRateBox, DebitTaxBaseAmountBox);
                                double debitBase = formatter.ToDouble(DebitBaseAmountBox.Text);
                                double creditBase = formatter.ToDouble(CreditBaseAmountBox.Text);
                                double creditValue = formatter.ToDouble(CreditAmountBox.Text);
                                double debitTaxBase = formatter.ToDouble(DebitTaxBaseAmountBox.Text);
                                double creditTaxBase = formatter.ToDouble(CreditTaxBaseAmountBox.Text);
                                double rateDifference = creditValue * (rate - bookRate);
                                difference1 = rateDifference < 0d ? rateDifference * -1d : rateDifference;
                                difference2 = debitBase - (creditBase + rateDifference + creditTaxBase - debitTaxBase);
                                if (difference2 < 0d)
                                {
                                    difference2 *= -1d;
                                }
                            }
                        }
                    }
                    else if (documentType == StringTable.Get(-371546903))
                    {
                        if (reverse)
                        {
                            ConvertAmount(CreditAmountBox, BookRateBox, CreditBaseAmountBox);
                            ConvertAmount(CreditTaxAmountBox, BookRateBox, CreditTaxBaseAmountBox);
                            ConvertAmount(DebitAmountBox, RateBox, DebitBaseAmountBox);
                            ConvertAmount(DebitTaxAmountBox, BookRateBox, DebitTaxBaseAmountBox);
                        }
                        else
                        {
                            ConvertAmount(DebitAmountBox, BookRateBox, DebitBaseAmountBox);
                            ConvertAmount(DebitTaxAmountBox, BookRateBox, DebitTaxBaseAmountBox);
                            ConvertAmount(CreditAmountBox, RateBox, CreditBaseAmountBox);
                            ConvertAmount(CreditTaxAmountBox, BookRateBox, CreditTaxBaseAmountBox);
                        }
                        if (formatter.FormatNumber(rate, 6) != formatter.FormatNumber(bookRate, 6))
                        {
                            if (reverse)
                            {
                                double debitBase = formatter.ToDouble(DebitBaseAmountBox.Text);
                                double creditBase = formatter.ToDouble(CreditBaseAmountBox.Text);
                                double creditValue = formatter.ToDouble(CreditAmountBox.Text);
                                double debitTaxBase = formatter.ToDouble(DebitTaxBaseAmountBox.Text);
                                double creditTaxBase = formatter.ToDouble(CreditTaxBaseAmountBox.Text);
                                double rateDifference = creditValue * (rate - bookRate);
                                difference1 = rateDifference < 0d ? rateDifference * -1d : rateDifference;
                                difference2 = debitBase - (creditBase + rateDifference - debitTaxBase + creditTaxBase);
                                if (difference2 < 0d)
                                {
                                    difference2 *= -1d;
                                }
                            }
                            else
                            {
                                double creditBase = formatter.ToDouble(CreditBaseAmountBox.Text);
                                double debitBase = formatter.ToDouble(DebitBaseAmountBox.Text);
                                double debitValue = formatter.ToDouble(DebitAmountBox.Text);
                                double debitTaxBase = formatter.ToDouble(DebitTaxBaseAmountBox.Text);
                                double creditTaxBase = formatter.ToDouble(CreditTaxBaseAmountBox.Text);
                                double rateDifference = debitValue * (rate - bookRate);
                                difference1 = rateDifference < 0d ? rateDifference * -1d : rateDifference;
                                difference2 = creditBase - (debitBase + rateDifference + debitTaxBase - creditTaxBase);
                                if (difference2 < 0d)
                                {
                                    difference2 *= -1d;
                                }
                            }
                        }
                    }
                    if (formatter.FormatNumber(rate, 6) != formatter.FormatNumber(bookRate, 6))
                    {
                        if (Difference1AmountBox.Text == string.Empty)
                        {
                            Difference1AmountBox.Text = formatter.FormatNumber(difference1, wholeNumbers ? 0 : 2);
                        }
                        if (Difference2AmountBox.Text == string.Empty)
                        {
                            Difference2AmountBox.Text = formatter.FormatNumber(difference2, wholeNumbers ? 0 : 2);
                        }
                    }
                    else
                    {
                        Difference1AmountBox.Text = formatter.FormatNumber(0d, wholeNumbers ? 0 : 2);
                        Difference2AmountBox.Text = formatter.FormatNumber(0d, wholeNumbers ? 0 : 2);
                    }
                    result = true;
                }
            }
            else
            {
                result = true;
            }
            if (result && controller.GetFieldDouble(StringTable.Get(-371518381)) != 0d && CreditTaxAccountBox.Text == string.Empty)
            {
                result = false;
                StatusBar.MessageText.Text = localizer.Translate(StringTable.Get(-371518559));
            }
            return result;
        }

        private void RecalculateBaseAmounts(bool reverse)
        {
            if (reverse)
            {
                if (documentType == StringTable.Get(-371540775))
                {
                    ConvertAmount(DebitAmountBox, RateBox, DebitBaseAmountBox);
                    ConvertAmount(DebitTaxAmountBox, RateBox, DebitTaxBaseAmountBox);
                    ConvertAmount(CreditAmountBox, BookRateBox, CreditBaseAmountBox);
                    ConvertAmount(CreditTaxAmountBox, RateBox, CreditTaxBaseAmountBox);
                    return;
                }
                if (documentType == StringTable.Get(-371546903))
                {
                    ConvertAmount(CreditAmountBox, BookRateBox, CreditBaseAmountBox);
                    ConvertAmount(CreditTaxAmountBox, BookRateBox, CreditTaxBaseAmountBox);
                    return;
                }
            }
            else
            {
                if (documentType == StringTable.Get(-371540775))
                {
                    ConvertAmount(DebitAmountBox, RateBox, DebitBaseAmountBox);
                    ConvertAmount(DebitTaxAmountBox, BookRateBox, DebitTaxBaseAmountBox);
                    ConvertAmount(CreditAmountBox, RateBox, CreditBaseAmountBox);
                    ConvertAmount(CreditTaxAmountBox, BookRateBox, CreditTaxBaseAmountBox);
                    return;
                }
                if (documentType == StringTable.Get(-371546903))
                {
                    ConvertAmount(CreditAmountBox, RateBox, CreditBaseAmountBox);
                    ConvertAmount(CreditTaxAmountBox, RateBox, CreditTaxBaseAmountBox);
                }
            }
        }

        private bool ValidateCreditCostCenter()
        {
            return controller.FindByNumber(CreditCostCenterBox, CreditCostCenterNameBox);
        }

        private bool ShowCreditCostCenter()
        {
            return controller.ShowErrorPrompt(CreditCostCenterBox, CreditCostCenterNameBox);
        }

        private bool OpenCreditCostCenter()
        {
            new GroupDetailDialog(this, CreditCostCenterBox, CreditCostCenterNameBox);
            return true;
        }

        private bool ValidateCreditProject()
        {
            return controller.FindByReference(CreditProjectBox, CreditProjectNameBox);
        }

        private bool ShowCreditProject()
        {
            return controller.ShowAlertPrompt(CreditProjectBox, CreditProjectNameBox);
        }

        private bool OpenCreditProject()
        {
            new RecordEditWindow13(this, CreditProjectBox, CreditProjectNameBox);
            return true;
        }

        private bool ValidateCreditWork()
        {
            return controller.FindByCode(CreditWorkBox, CreditWorkNameBox);
        }

        private bool ShowCreditWork()
        {
            return controller.ShowWarningPrompt(CreditWorkBox, CreditWorkNameBox);
        }

        private bool OpenCreditWork()
        {
            new RecordEditWindow11(this, CreditWorkBox, CreditWorkNameBox);
            return true;
        }

        private bool ValidateDifference1Account()
        {
            bool result = Difference1AccountBox.Text == string.Empty;
            if (!result)
            {
                result = controller.ValidateAccount(ProductCodeBox.Text, Difference1AccountBox, Difference1NameBox, false);
            }
            return result;
        }

        private bool ShowDifference1Message()
        {
            return controller.ShowLinkedMessage(ProductCodeBox.Text, Difference1AccountBox.Text, Difference1AccountBox, Difference1NameBox, false);
        }

        private bool OpenDifference1Editor()
        {
            new RecordEditWindow18(this, ProductCodeBox.Text, Difference1AccountBox, Difference1NameBox, null, null, null);
            return true;
        }

        private bool ValidateDifference1Amount()
        {
            return true;
        }

        private bool ValidateDifference2Account()
        {
            bool result = Difference2AccountBox.Text == string.Empty;
            if (!result)
            {
                result = controller.ValidateAccount(ProductCodeBox.Text, Difference2AccountBox, Difference2NameBox, false);
            }
            return result;
        }

        private bool ShowDifference2Message()
        {
            return controller.ShowLinkedMessage(ProductCodeBox.Text, Difference2AccountBox.Text, Difference2AccountBox, Difference2NameBox, false);
        }

        private bool OpenDifference2Editor()
        {
            new RecordEditWindow18(this, ProductCodeBox.Text, Difference2AccountBox, Difference2NameBox, null, null, null);
            return true;
        }

        private bool ValidateDifference2Amount()
        {
            string partner = ProductCodeBox.Text;
            string currency = CurrencyBox.Text;
            queryService.CheckFieldEquals(partner, null);
            string partnerCurrency = queryService.ReadFieldByKey(partner, null);
            double rate = formatter.ToDouble(RateBox.Text);
            double bookRate = formatter.ToDouble(BookRateBox.Text);
            double debitBase = formatter.ToDouble(DebitBaseAmountBox.Text);
            double debitTaxBase = formatter.ToDouble(DebitTaxBaseAmountBox.Text);
            double creditBase = formatter.ToDouble(CreditBaseAmountBox.Text);
            double creditTaxBase = formatter.ToDouble(CreditTaxBaseAmountBox.Text);
            double difference1 = formatter.ToDouble(Difference1AmountBox.Text);
            double difference2 = formatter.ToDouble(Difference2AmountBox.Text);
            double debitTotal = formatter.ToDouble(DebitAmountBox.Text) + formatter.ToDouble(DebitTaxAmountBox.Text);
            double creditTotal = formatter.ToDouble(CreditAmountBox.Text) + formatter.ToDouble(CreditTaxAmountBox.Text);
            bool result = formatter.FormatPlain(debitTotal, 2) == formatter.FormatPlain(creditTotal, 2);
            if (result)
            {
                string side1 = Difference1SideBox.Text;
                string side2 = Difference2SideBox.Text;
                string debitSide = localizer.Translate(StringTable.Get(-371519453));
                string creditSide = localizer.Translate(StringTable.Get(-371519468));
                if (partnerCurrency == currency)
                {
                    result = true;
                }
                else if (formatter.FormatPlain(rate, 6) == formatter.FormatPlain(bookRate, 6))
                {
                    result = true;
                }
                else
                {
                    result = side1 == debitSide || (side1 == creditSide && side2 == debitSide) || side2 == creditSide;
                }
                if (result)
                {
                    if (documentType == StringTable.Get(-371540775) || documentType == StringTable.Get(-371546903))
                    {
                        debitTotal = debitBase + debitTaxBase;
                        creditTotal = creditBase + creditTaxBase;
                        if (side1 == debitSide)
                        {
                            debitTotal += difference1;
                        }
                        else
                        {
                            creditTotal += difference1;
                        }
                        if (side2 == debitSide)
                        {
                            debitTotal += difference2;
                        }
                        else
                        {
                            creditTotal += difference2;
                        }
                    }
                    result = formatter.FormatPlain(debitTotal, 2) == formatter.FormatPlain(creditTotal, 2);
                    if (!result)
                    {
                        controller.Status.MessageText.Text = string.Format(localizer.Translate(StringTable.Get(-371518541)), formatter.FormatNumber(debitTotal, 2), formatter.FormatNumber(creditTotal, 2));
                    }
                }
                else
                {
                    controller.Status.MessageText.Text = localizer.Translate(StringTable.Get(-371518561));
                }
            }
            else
            {
                controller.Status.MessageText.Text = string.Format(localizer.Translate(StringTable.Get(-371518541)), formatter.FormatNumber(debitTotal, 2), formatter.FormatNumber(creditTotal, 2));
            }
            return result;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var messages = new ReportPrinter();
            messages.PrintReport(this, invoice.t171_17, invoice.t171_01, invoice.InvoiceDataFileName, true);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (invoice != null)
            {
                LayoutStore.Save(StringTable.Get(-371518121), (int)Left, (int)Top, (int)Width, (int)Height);
                queryService.SaveRecordFields(StringTable.Get(-371518139), StringTable.Get(-371548317), ShowDetailsCheckBox.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330), StringTable.Get(-371518579));
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (invoice != null && ShowDetailsCheckBox.IsChecked == true)
            {
                var messages = new ReportPrinter();
                messages.PrintReport(this, invoice.t171_17, invoice.t171_01, invoice.InvoiceDataFileName, true);
            }
        }

        private bool ValidateSettlementPair()
        {
            return controller.VerifyPageNumber(ProductCodeBox.Text, SettlementPairBox, SettlementPairNameBox);
        }

        private bool ShowSettlementPair()
        {
            return controller.ShowMessageDialog(ProductCodeBox.Text, SettlementPairBox, SettlementPairNameBox);
        }

        private bool OpenSettlementPairEditor()
        {
            new RecordEditWindow5(this, ProductCodeBox.Text, SettlementPairBox, SettlementPairNameBox);
            return true;
        }

        private bool ValidateSettlementAccount()
        {
            return controller.ValidateAccount(ProductCodeBox.Text, SettlementAccountBox, SettlementAccountNameBox, false);
        }

        private bool ShowSettlementAccount()
        {
            return controller.ShowLinkedMessage(ProductCodeBox.Text, SettlementAccountBox.Text, SettlementAccountBox, SettlementAccountNameBox, false);
        }

        private bool OpenSettlementAccountEditor()
        {
            new RecordEditWindow18(this, ProductCodeBox.Text, SettlementAccountBox, SettlementAccountNameBox, null, null, null);
            return true;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (headerQuery != null)
            {
                headerQuery.FreeQuery();
            }
        }

        private void SelectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (SelectAllCheckBox.IsChecked == false)
            {
                DebitCostCenterBox.Text = string.Empty;
                DebitCostCenterNameBox.Text = string.Empty;
                DebitProjectBox.Text = string.Empty;
                DebitProjectNameBox.Text = string.Empty;
                DebitWorkBox.Text = string.Empty;
                DebitWorkNameBox.Text = string.Empty;

                CreditCostCenterBox.Text = string.Empty;
                CreditCostCenterNameBox.Text = string.Empty;
                CreditProjectBox.Text = string.Empty;
                CreditProjectNameBox.Text = string.Empty;
                CreditWorkBox.Text = string.Empty;
                CreditWorkNameBox.Text = string.Empty;
            }
            queryService.SaveFieldPair(StringTable.Get(-371518636), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), SelectAllCheckBox.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330), null);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ClearFields();
        }

        private string GetLineValue(int line, string field)
        {
            if (invoice != null)
                return invoiceController.GetInvoiceLineValue(line, field, ledgerCode, documentType, documentNumber, lineId, invoice.t136_records);
            return invoiceController.FindLookupValue(line, field, fieldValues);
        }

        private string GetHeaderValue(string field)
        {
            if (invoice != null)
                return invoiceController.ResolveFieldValue(field, string.Empty, StringTable.Get(-371487633), ledgerCode, documentType, documentNumber, lineId, invoice, request);
            return invoiceController.FindLookupText(field, fieldValues);
        }

        private void ConvertAmount(TextBox amountBox, TextBox rateBox, TextBox targetBox)
        {
            string partner = ProductCodeBox.Text;
            bool wholeNumbers = queryService.CheckFieldEquals(partner, null);
            string partnerCurrency = queryService.ReadFieldByKey(partner, null);
            string invoiceCurrency = CurrencyBox.Text;
            double amount = formatter.ToDouble(amountBox.Text);
            double exchangeRate = formatter.ToDouble(rateBox.Text);
            int decimals = wholeNumbers ? 0 : 2;
            if (targetBox == DebitTaxBaseAmountBox)
            {
                if (DebitTaxAccountBox.Text != string.Empty)
                {
                    double taxAmount = formatter.ToDouble(DebitTaxAmountBox.Text);
                    if (invoiceCurrency == partnerCurrency)
                    {
                        if (taxAmount != 0)
                        {
                            targetBox.Text = formatter.FormatNumber(taxAmount, decimals);
                        }
                        else
                        {
                            targetBox.Text = string.Empty;
                        }
                    }
                    else
                    {
                        targetBox.Text = formatter.FormatNumber(taxAmount * exchangeRate, 2);
                    }
                }
                else
                {
                    targetBox.Text = string.Empty;
                }
            }
            else if (targetBox == CreditTaxBaseAmountBox)
            {
                if (CreditTaxAccountBox.Text != string.Empty)
                {
                    double creditAmount = formatter.ToDouble(CreditAmountBox.Text);
                    double taxAmount = formatter.ToDouble(CreditTaxAmountBox.Text);
                    if (invoiceCurrency == partnerCurrency)
                    {
                        if (creditAmount != 0)
                        {
                            targetBox.Text = formatter.FormatNumber(taxAmount, decimals);
                        }
                        else
                        {
                            targetBox.Text = string.Empty;
                        }
                    }
                    else
                    {
                        targetBox.Text = formatter.FormatNumber(taxAmount * exchangeRate, 2);
                    }
                }
                else
                {
                    targetBox.Text = string.Empty;
                }
            }
            else
            {
                targetBox.Text = formatter.FormatNumber(amount * exchangeRate, 2);
            }
        }

        public static string ReadRecordField(string fieldName, Shared.t171_rec record, object value)
        {
            string result = string.Empty;

            try
            {
                foreach (System.Reflection.FieldInfo field in typeof(Shared.t171_rec).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    if (field.Name.Contains(fieldName))
                    {
                        field.GetValue(StringTable.Get(-371518649));
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        private bool InitializeForm()
        {
            RefreshNames();
            TaxCheckBox.IsChecked = formatter.ToInt(queryService.SaveFieldPair(StringTable.Get(-371472900), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null)) != 0;
            LineCheckBox.IsChecked = queryService.SaveFieldPair(StringTable.Get(-371518647), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null) == StringTable.Get(-371548322);
            LineCheckBox.IsEnabled = formatter.ToInt(queryService.SaveFieldPair(StringTable.Get(-371518663), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null)) != 0;
            SelectAllCheckBox.IsChecked = queryService.SaveFieldPair(StringTable.Get(-371518636), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null) == StringTable.Get(-371548322);

            originalNumber = QuantityBox.Text;

            if (invoice != null)
            {
                ComputerLabel.Text = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
                UserLabel.Text = Environment.MachineName;
                BalanceCaption.Visibility = Visibility.Hidden;
                BalanceBox.Visibility = Visibility.Hidden;
                PaidCaption.Visibility = Visibility.Hidden;
                PaidBox.Visibility = Visibility.Hidden;
                QuantityBox.IsEnabled = false;
                QuantityLookupButton.Visibility = Visibility.Hidden;
                TaxCheckBox.Visibility = Visibility.Hidden;
                FilterBox.IsEnabled = false;
                FilterButton.IsEnabled = false;
                DocumentBox.IsEnabled = false;
                DocumentButton.IsEnabled = false;
                ProductCodeBox.IsEnabled = false;
                ProductLookupButton.IsEnabled = false;
                SettlementAccountBrowseButton.IsEnabled = SettlementAccountLookupButton.IsEnabled = SettlementAccountBox.IsEnabled = SettlementPairBrowseButton.IsEnabled = SettlementPairBox.IsEnabled = SettlementPairLookupButton.IsEnabled = invoice.t171_16 == StringTable.Get(-371546903);
                double paid = 0;
                double balance;
                if (queryService.ReadFieldByKey(ProductCodeBox.Text, null) == invoice.t171_08)
                {
                    balance = invoice.t171_11 - invoice.t171_13;
                }
                else
                {
                    balance = invoice.t171_12 - invoice.t171_14;
                }
                foreach (InvoiceLine line in invoice.t136_records)
                {
                    paid += line.t136_28;
                }
                TotalBox.Text = formatter.FormatNumber(invoice.t171_11, 2);
                BalanceBox.Text = formatter.FormatNumber(balance, 2);
                PaidBox.Text = formatter.FormatNumber(paid, 2);
                if (lineIndex >= 0 && lineIndex < invoice.t136_records.Count)
                {
                    MarkCheckBox.IsChecked = invoice.t136_records[lineIndex].t136_44 == StringTable.Get(-371548322);
                }
            }
            else
            {
                NoteGrid.Visibility = Visibility.Collapsed;
                NoteBox.IsEnabled = false;
                NoteBox.IsTabStop = false;
                if (editMode == EditMode.Modosit || editMode == EditMode.Tolt)
                {
                    ComputerLabel.Text = storedUser;
                    UserLabel.Text = storedMachine;
                }
            }
            if (editMode == EditMode.Modosit || editMode == EditMode.Tolt)
            {
                DocumentNumberBox.Text = documentNumber;
                ProductCodeBox.IsEnabled = false;
                ProductLookupButton.IsEnabled = false;
                ProductBrowseButton.IsEnabled = false;
                if (editMode == EditMode.Tolt)
                {
                    TaxCheckBox.IsEnabled = false;
                    PairLookupButton.IsEnabled = false;
                    PairBrowseButton.IsEnabled = false;
                    CurrencyButton.IsEnabled = false;
                    MarkCheckBox.IsEnabled = false;
                    DebitAccountLookupButton.IsEnabled = false;
                    DebitAccountBrowseButton.IsEnabled = false;
                    DebitTaxCodeLookupButton.IsEnabled = false;
                    DebitTaxCodeBrowseButton.IsEnabled = false;
                    DebitTaxAccountLookupButton.IsEnabled = false;
                    DebitTaxAccountBrowseButton.IsEnabled = false;
                    CreditAccountLookupButton.IsEnabled = false;
                    CreditAccountBrowseButton.IsEnabled = false;
                    CreditTaxAccountLookupButton.IsEnabled = false;
                    CreditTaxAccountBrowseButton.IsEnabled = false;
                    CreditTaxCodeLookupButton.IsEnabled = false;
                    CreditTaxCodeBrowseButton.IsEnabled = false;
                    SelectAllCheckBox.IsEnabled = false;
                    DebitCostCenterLookupButton.IsEnabled = false;
                    DebitCostCenterBrowseButton.IsEnabled = false;
                    DebitProjectLookupButton.IsEnabled = false;
                    DebitProjectBrowseButton.IsEnabled = false;
                    DebitWorkLookupButton.IsEnabled = false;
                    DebitWorkBrowseButton.IsEnabled = false;
                    CreditCostCenterLookupButton.IsEnabled = false;
                    CreditCostCenterBrowseButton.IsEnabled = false;
                    CreditProjectLookupButton.IsEnabled = false;
                    CreditProjectBrowseButton.IsEnabled = false;
                    CreditWorkLookupButton.IsEnabled = false;
                    CreditWorkBrowseButton.IsEnabled = false;
                }
                SettlementPairBox.IsEnabled = false;
                SettlementPairLookupButton.IsEnabled = false;
                SettlementPairBrowseButton.IsEnabled = false;
                SettlementAccountBox.IsEnabled = false;
                SettlementAccountLookupButton.IsEnabled = false;
                SettlementAccountBrowseButton.IsEnabled = false;
                if (invoice != null)
                {
                    ReverseCheckBox.IsChecked = invoice.t171_21 != string.Empty;
                }
                ReverseCheckBox.IsEnabled = false;
                CancelButton.IsEnabled = false;
                QuantityBox.IsEnabled = false;
                QuantityLookupButton.IsEnabled = false;
                FilterBox.IsEnabled = false;
                FilterButton.IsEnabled = false;
                DocumentBox.IsEnabled = false;
                DocumentButton.IsEnabled = false;
                ValidateBookRate();
                ValidateCreditAmount();
            }
            if (editMode == EditMode.Hozzaad && invoiceNumber != string.Empty)
            {
                QuantityBox.Focus();
            }
            return true;
        }

        private bool SaveEntry()
        {
            Shared.t171_rec record = new Shared.t171_rec();
            bool success = true;
            string unitQueryText = StringTable.Get(-371518679);
            string documentQueryText = StringTable.Get(-371571096);
            string pairQueryText = StringTable.Get(-371560103);
            string partnerCurrency = queryService.ReadFieldByKey(ProductCodeBox.Text, null);
            string currency = CurrencyBox.Text;
            bool reverse = ReverseCheckBox.IsChecked == true;
            QueryOptions transaction = connection.BeginTransaction();
            double total = formatter.ToDouble(TotalBox.Text);
            double paid = formatter.ToDouble(PaidBox.Text);
            bool copyDimensions = SelectAllCheckBox.IsChecked == true;
            string separator = StringTable.Get(-371549532);
            string debitSide = StringTable.Get(-371548163);
            string creditSide = StringTable.Get(-371549568);
            string notMarked = StringTable.Get(-371548330);

            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371517591));
            parameter.SetValue(UnitBox.Text);
            parameters.Add(parameter);
            Shared.MyQuery unitQuery = connection.AddQuery(unitQueryText, parameters, true, transaction);
            if (!unitQuery.Status)
            {
                unitQuery.FieldPut(StringTable.Get(-371517591), UnitBox.Text);
                unitQuery.Insert(StringTable.Get(-371479939), transaction);
            }
            unitQuery.FreeQuery();
            if (invoice == null)
            {
                parameters = new List<QueryParameter>();
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371524298));
                parameter.SetValue(ProductCodeBox.Text);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371546905));
                parameter.SetValue(TypeCodeBox.Text);
                parameters.Add(parameter);
                parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371523756));
                parameter.SetValue(DocumentNumberBox.Text);
                parameters.Add(parameter);
                Shared.MyQuery document = connection.AddQuery(documentQueryText, parameters, true, transaction);
                success = document.Status;
                if (success)
                {
                    record.t171_01 = TypeCodeBox.Text;
                    record.t171_02 = DocumentNumberBox.Text;
                    record.t171_03 = controller.GetFieldString(StringTable.Get(-371551166));
                    record.t171_15 = controller.GetFieldString(StringTable.Get(-371586877));
                    record.t171_05 = formatter.FormatDate(document.FieldGetDate(StringTable.Get(-371546914)));
                    record.t171_06 = formatter.FormatDate(document.FieldGetDate(StringTable.Get(-371546944)));
                    record.t171_07 = formatter.FormatDate(document.FieldGetDate(StringTable.Get(-371546958)));
                    record.t171_08 = document.FieldGet(StringTable.Get(-371523656));
                    record.t171_17 = controller.GetFieldString(StringTable.Get(-371525725));
                    record.t171_21 = document.FieldGet(StringTable.Get(-371570604));
                    record.t136_04 = controller.GetFieldDate(StringTable.Get(-371555533));
                    record.t136_06 = controller.GetFieldString(StringTable.Get(-371586891));
                    record.t136_13 = controller.GetFieldString(StringTable.Get(-371555462));
                }
                document.FreeQuery();
                if (controller.Mode == EditMode.Modosit || controller.Mode == EditMode.Tolt)
                {
                    parameters = new List<QueryParameter>();
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371525725));
                    parameter.SetValue(record.t171_17);
                    parameters.Add(parameter);
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371525681));
                    parameter.SetValue(record.t171_01);
                    parameters.Add(parameter);
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371525711));
                    parameter.SetValue(record.t171_02);
                    parameters.Add(parameter);
                    parameter = new QueryParameter();
                    parameter.SetName(StringTable.Get(-371564541));
                    parameter.SetValue(lineId);
                    parameters.Add(parameter);
                    success = connection.Execute(pairQueryText, parameters, transaction) >= 0;
                }
            }
            else
            {
                invoice.t171_29 = NoteBox.Text;
                record = invoice;
                if (controller.Mode == EditMode.Modosit)
                {
                    int count = record.t136_records.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (lineId == record.t136_records[i].t136_03)
                        {
                            record.t136_records.Remove(record.t136_records[i]);
                            i--;
                            count--;
                        }
                    }
                }
                else if (controller.Mode == EditMode.Hozzaad)
                {
                    int last = 0;
                    foreach (InvoiceLine line in record.t136_records)
                    {
                        if (formatter.ToInt(line.t136_03) > last)
                        {
                            last = formatter.ToInt(line.t136_03);
                        }
                    }
                    lineId = formatter.FormatNumber(last + 1, 6);
                }
                success = true;
            }
            if (success)
            {
                record.t136_04 = controller.GetFieldDate(StringTable.Get(-371555533));
                if (documentType == StringTable.Get(-371546903) || documentType == StringTable.Get(-371540775))
                {
                    string text = CreditAccountBox.Text + (CreditTaxAccountBox.Text != string.Empty ? separator + CreditTaxAccountBox.Text : string.Empty);
                    if (Difference1AccountBox.Text != string.Empty && Difference1SideBox.Text == localizer.Translate(StringTable.Get(-371519468)))
                    {
                        text = text + separator + Difference1AccountBox.Text;
                    }
                    if (Difference2AccountBox.Text != string.Empty && Difference2SideBox.Text == localizer.Translate(StringTable.Get(-371519468)))
                    {
                        text = text + separator + Difference2AccountBox.Text;
                    }
                    if (text.Length > 26)
                    {
                        text = text.Substring(0, 26);
                    }
                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, journalId, 1, debitSide, DebitAccountBox.Text, text, formatter.ToDouble(DebitBaseAmountBox.Text), 0d, formatter.ToDouble(DebitAmountBox.Text), 0d, currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), DebitTaxCodeBox.Text, queryService.GetAmountTotal(DebitTaxCodeBox.Text, transaction), string.Empty, 0d, MarkCheckBox.IsChecked == true ? StringTable.Get(-371548322) : notMarked, formatter.ToInt(lineId), DebitCostCenterBox.Text, DebitProjectBox.Text, DebitWorkBox.Text, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                    if (DebitTaxAccountBox.Text != string.Empty)
                    {
                        invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, journalId, 2, debitSide, DebitTaxAccountBox.Text, text, formatter.ToDouble(DebitTaxBaseAmountBox.Text), 0d, formatter.ToDouble(DebitTaxAmountBox.Text), 0d, currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty.PadLeft(5, ' '), 0d, DebitTaxCodeBox.Text, formatter.ToDouble(DebitBaseAmountBox.Text), MarkCheckBox.IsChecked == true ? StringTable.Get(-371548322) : notMarked, formatter.ToInt(lineId), copyDimensions ? DebitCostCenterBox.Text : string.Empty, copyDimensions ? DebitProjectBox.Text : string.Empty, copyDimensions ? DebitWorkBox.Text : string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                    }
                    text = DebitAccountBox.Text + (DebitTaxAccountBox.Text != string.Empty ? separator + DebitTaxAccountBox.Text : string.Empty);
                    if (Difference1AccountBox.Text != string.Empty && Difference1SideBox.Text == localizer.Translate(StringTable.Get(-371519453)))
                    {
                        text = text + separator + Difference1AccountBox.Text;
                    }
                    if (Difference2AccountBox.Text != string.Empty && Difference2SideBox.Text == localizer.Translate(StringTable.Get(-371519453)))
                    {
                        text = text + separator + Difference2AccountBox.Text;
                    }
                    if (text.Length > 26)
                    {
                        text = text.Substring(0, 26);
                    }
                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, journalId, 3, creditSide, CreditAccountBox.Text, text, 0d, formatter.ToDouble(CreditBaseAmountBox.Text), 0d, formatter.ToDouble(CreditAmountBox.Text), currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), CreditTaxCodeBox.Text, queryService.GetAmountTotal(CreditTaxCodeBox.Text, transaction), string.Empty, 0d, MarkCheckBox.IsChecked == true ? StringTable.Get(-371548322) : notMarked, formatter.ToInt(lineId), CreditCostCenterBox.Text, CreditProjectBox.Text, CreditWorkBox.Text, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                    if (CreditTaxAccountBox.Text != string.Empty)
                    {
                        invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, journalId, 4, creditSide, CreditTaxAccountBox.Text, text, 0d, formatter.ToDouble(CreditTaxBaseAmountBox.Text), 0d, formatter.ToDouble(CreditTaxAmountBox.Text), currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty.PadLeft(5, ' '), 0d, CreditTaxCodeBox.Text, formatter.ToDouble(CreditBaseAmountBox.Text), MarkCheckBox.IsChecked == true ? StringTable.Get(-371548322) : notMarked, formatter.ToInt(lineId), copyDimensions ? CreditCostCenterBox.Text : string.Empty, copyDimensions ? CreditProjectBox.Text : string.Empty, copyDimensions ? CreditWorkBox.Text : string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                    }
                }
                if (Difference1AccountBox.Text != string.Empty)
                {
                    bool onDebit = Difference1SideBox.Text == localizer.Translate(StringTable.Get(-371519453));
                    string account;
                    string taxAccount;
                    double taxAmount;
                    if (onDebit)
                    {
                        account = CreditAccountBox.Text;
                        taxAccount = CreditTaxAccountBox.Text;
                        taxAmount = formatter.ToDouble(CreditTaxAmountBox.Text);
                    }
                    else
                    {
                        account = DebitAccountBox.Text;
                        taxAccount = DebitTaxAccountBox.Text;
                        taxAmount = formatter.ToDouble(DebitTaxAmountBox.Text);
                    }
                    string text = account;
                    if (formatter.ToInt(taxAccount) > 0 && taxAmount != 0d)
                    {
                        text = text + separator + taxAccount;
                    }
                    double amount = formatter.ToDouble(Difference1AmountBox.Text);
                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, journalId, documentType == StringTable.Get(-371540775) ? 5 : 7, onDebit ? debitSide : creditSide, Difference1AccountBox.Text, text, onDebit ? amount : 0d, onDebit ? 0d : amount, onDebit ? amount : 0d, onDebit ? 0d : amount, partnerCurrency, 1d, 1d, string.Empty, 0d, string.Empty, 0d, MarkCheckBox.IsChecked == true ? StringTable.Get(-371548322) : notMarked, formatter.ToInt(lineId), DebitCostCenterBox.Text, DebitProjectBox.Text, DebitWorkBox.Text, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                }
                if (Difference2AccountBox.Text != string.Empty)
                {
                    bool onDebit = Difference2SideBox.Text == localizer.Translate(StringTable.Get(-371519453));
                    string account;
                    string taxAccount;
                    double taxAmount;
                    if (onDebit)
                    {
                        account = CreditAccountBox.Text;
                        taxAccount = CreditTaxAccountBox.Text;
                        taxAmount = formatter.ToDouble(CreditTaxAmountBox.Text);
                    }
                    else
                    {
                        account = DebitAccountBox.Text;
                        taxAccount = DebitTaxAccountBox.Text;
                        taxAmount = formatter.ToDouble(DebitTaxAmountBox.Text);
                    }
                    string text = account;
                    if (formatter.ToInt(taxAccount) > 0 && taxAmount != 0d)
                    {
                        text = text + separator + taxAccount;
                    }
                    double amount = formatter.ToDouble(Difference2AmountBox.Text);
                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, journalId, documentType == StringTable.Get(-371540775) ? 6 : 8, onDebit ? debitSide : creditSide, Difference2AccountBox.Text, text, onDebit ? amount : 0d, onDebit ? 0d : amount, onDebit ? amount : 0d, onDebit ? 0d : amount, partnerCurrency, 1d, 1d, string.Empty, 0d, string.Empty, 0d, MarkCheckBox.IsChecked == true ? StringTable.Get(-371548322) : notMarked, formatter.ToInt(lineId), CreditCostCenterBox.Text, CreditProjectBox.Text, CreditWorkBox.Text, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                }
            }
            if (documentType == StringTable.Get(-371546903) || documentType == StringTable.Get(-371540775))
            {
                if (record.t171_16 == StringTable.Get(-371546903))
                {
                    string buyerPrefix = queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371565562), null);
                    string buyerPrefix2 = queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371565546), null);
                    string sellerPrefix = queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371565530), null);
                    string sellerPrefix2 = queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371565495), null);
                    int sequence = invoice != null ? lastLineNumber + 1 : invoiceController.NextSequenceNumber(record.t171_17, record.t171_01, record.t171_02, transaction);
                    if (formatter.ToInt(queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371471857), null)) > 0)
                    {
                        if (SettlementAccountBox.Text != string.Empty)
                        {
                            if (documentType == StringTable.Get(-371540775))
                            {
                                bool buyerAccount = buyerPrefix == DebitAccountBox.Text.Substring(0, buyerPrefix.Length) || buyerPrefix2 == DebitAccountBox.Text.Substring(0, buyerPrefix2.Length);
                                if (buyerAccount)
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.PrimaryLedger, 3, creditSide, DebitAccountBox.Text, SettlementAccountBox.Text, 0d, formatter.ToDouble(DebitBaseAmountBox.Text), 0d, formatter.ToDouble(DebitAmountBox.Text), currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                                else
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.PrimaryLedger, 1, debitSide, CreditAccountBox.Text, SettlementAccountBox.Text, formatter.ToDouble(CreditBaseAmountBox.Text), 0d, formatter.ToDouble(CreditAmountBox.Text), 0d, currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                                if (buyerPrefix == DebitAccountBox.Text.Substring(0, buyerPrefix.Length) || buyerPrefix2 == DebitAccountBox.Text.Substring(0, buyerPrefix2.Length))
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.PrimaryLedger, 1, debitSide, SettlementAccountBox.Text, DebitAccountBox.Text, formatter.ToDouble(DebitBaseAmountBox.Text), 0d, formatter.ToDouble(DebitAmountBox.Text), 0d, currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                                else
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.PrimaryLedger, 3, creditSide, SettlementAccountBox.Text, CreditAccountBox.Text, 0d, formatter.ToDouble(CreditBaseAmountBox.Text), 0d, formatter.ToDouble(CreditAmountBox.Text), currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                            }
                            else if (documentType == StringTable.Get(-371546903))
                            {
                                if (sellerPrefix == CreditAccountBox.Text.Substring(0, sellerPrefix.Length) || sellerPrefix2 == CreditAccountBox.Text.Substring(0, sellerPrefix2.Length))
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.SecondaryLedger, 1, debitSide, SettlementAccountBox.Text, CreditAccountBox.Text, formatter.ToDouble(CreditBaseAmountBox.Text), 0d, formatter.ToDouble(CreditAmountBox.Text), 0d, currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                                else
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.SecondaryLedger, 3, creditSide, DebitAccountBox.Text, SettlementAccountBox.Text, 0d, formatter.ToDouble(DebitBaseAmountBox.Text), 0d, formatter.ToDouble(DebitAmountBox.Text), currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                                if (sellerPrefix == DebitAccountBox.Text.Substring(0, sellerPrefix.Length) || sellerPrefix2 == DebitAccountBox.Text.Substring(0, sellerPrefix2.Length))
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.SecondaryLedger, 3, creditSide, SettlementAccountBox.Text, CreditAccountBox.Text, 0d, formatter.ToDouble(CreditBaseAmountBox.Text), 0d, formatter.ToDouble(CreditAmountBox.Text), currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                                else
                                {
                                    invoiceController.BuildInvoiceLine(record, record.t171_01, record.t171_02, record.t136_04, Formatter.SecondaryLedger, 1, debitSide, SettlementAccountBox.Text, DebitAccountBox.Text, formatter.ToDouble(DebitBaseAmountBox.Text), 0d, formatter.ToDouble(DebitAmountBox.Text), 0d, currency, formatter.ToDouble(RateBox.Text), formatter.ToDouble(BookRateBox.Text), string.Empty, 0d, string.Empty, 0d, notMarked, sequence, string.Empty, string.Empty, string.Empty, UnitBox.Text, QuantityBox.Text, DocumentBox.Text, reverse, transaction, false);
                                }
                            }
                        }
                        bool negate = false;
                        double amountBase;
                        double amountValue;
                        if (documentType == StringTable.Get(-371540775))
                        {
                            if (buyerPrefix == CreditAccountBox.Text.Substring(0, buyerPrefix.Length) || buyerPrefix2 == CreditAccountBox.Text.Substring(0, buyerPrefix2.Length))
                            {
                                negate = true;
                                amountBase = formatter.ToDouble(CreditBaseAmountBox.Text);
                                amountValue = formatter.ToDouble(CreditAmountBox.Text);
                            }
                            else
                            {
                                amountBase = formatter.ToDouble(DebitBaseAmountBox.Text);
                                amountValue = formatter.ToDouble(DebitAmountBox.Text);
                            }
                        }
                        else if (sellerPrefix == DebitAccountBox.Text.Substring(0, sellerPrefix.Length) || sellerPrefix2 == DebitAccountBox.Text.Substring(0, sellerPrefix2.Length))
                        {
                            negate = true;
                            amountBase = formatter.ToDouble(DebitBaseAmountBox.Text);
                            amountValue = formatter.ToDouble(DebitAmountBox.Text);
                        }
                        else
                        {
                            amountBase = formatter.ToDouble(CreditBaseAmountBox.Text);
                            amountValue = formatter.ToDouble(CreditAmountBox.Text);
                        }
                        record.t016_record = new List<Shared.t016_rec>();
                        Shared.t016_rec openItem = new Shared.t016_rec();
                        openItem.t016_01 = record.t171_01;
                        openItem.t016_02 = record.t171_02;
                        openItem.t016_03 = string.Empty;
                        openItem.t016_04 = QuantityBox.Text;
                        openItem.t016_05 = StringTable.Get(-371546903);
                        openItem.t016_06 = formatter.ParseDate(record.t171_05);
                        openItem.t016_07 = amountBase > 0d & negate ? amountBase * -1d : amountBase;
                        openItem.t016_08 = (formatter.ParseDate(record.t171_05) - formatter.ParseDate(record.t171_07)).TotalDays > 0d ? (formatter.ParseDate(record.t171_05) - formatter.ParseDate(record.t171_07)).TotalDays : 0d;
                        openItem.t016_09 = CurrencyBox.Text;
                        openItem.t016_10 = formatter.ToDouble(RateBox.Text);
                        openItem.t016_11 = amountValue > 0d & negate ? amountValue * -1d : amountValue;
                        openItem.t016_12 = ProductCodeBox.Text;
                        openItem.t016_13 = formatter.PadNumber(sequence, 6);
                        openItem.t016_14 = documentType == StringTable.Get(-371540775) ? Formatter.PrimaryLedger : Formatter.SecondaryLedger;
                        record.t016_record.Add(openItem);
                    }
                }
            }
            if (success)
            {
                if (invoice != null)
                {
                    invoice.Icon = InvoiceController.StatusIcons[4];
                    invoice.t171_modify = true;
                    invoiceController.BuildFilterText(invoice);
                    invoiceController.MarkRecordState(invoice, StringTable.Get(-371550237), transaction);
                    invoiceController.ColorInvoiceLines(invoice.t136_records);
                    if (headerList != null && headerList.ItemsSource != null)
                    {
                        ((CollectionView)CollectionViewSource.GetDefaultView(headerList.ItemsSource)).Refresh();
                    }
                    if (lineList != null)
                    {
                        CollectionViewSource.GetDefaultView(lineList.ItemsSource).Refresh();
                    }
                    connection.Commit(transaction);
                }
                else
                {
                    success = invoiceController.SaveInvoiceRecord(record, controller.Mode, originalNumber != QuantityBox.Text, false, transaction);
                    if (success)
                    {
                        request.Committed = connection.Commit(transaction);
                    }
                    else
                    {
                        connection.Rollback(transaction);
                    }
                    if (request.Committed)
                    {
                        request.Refresh();
                    }
                }
                if (success && controller.Mode == EditMode.Hozzaad)
                {
                    ClearFields();
                }
            }
            else
            {
                connection.Rollback(transaction);
            }
            if (success)
            {
                transaction = connection.BeginTransaction();
                if (documentType == StringTable.Get(-371540775))
                {
                    string user = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
                    reverse = ReverseCheckBox.IsChecked == true;
                    bool copyDate = TaxCheckBox.IsChecked == true;
                    queryService.SaveFieldPair(StringTable.Get(-371519061), user, DateBox.Text, transaction);
                    queryService.SaveFieldPair(StringTable.Get(-371521627), user, PairCodeBox.Text, transaction);
                    queryService.SaveFieldPair(StringTable.Get(-371472900), user, copyDate ? StringTable.Get(-371551224) : StringTable.Get(-371550229), transaction);
                    queryService.SaveFieldPair(StringTable.Get(-371519103), user, reverse ? DebitAccountBox.Text : CreditAccountBox.Text, transaction);
                    if (CreditTaxAccountBox.Text != string.Empty && formatter.ToDouble(CreditTaxAmountBox.Text) != 0d)
                    {
                        queryService.SaveFieldPair(StringTable.Get(-371518726), user, reverse ? DebitTaxAccountBox.Text : CreditTaxAccountBox.Text, transaction);
                    }
                }
                else if (documentType == StringTable.Get(-371546903))
                {
                    string user = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
                    reverse = ReverseCheckBox.IsChecked == true;
                    bool copyDate = TaxCheckBox.IsChecked == true;
                    queryService.SaveFieldPair(StringTable.Get(-371519061), user, DateBox.Text, transaction);
                    queryService.SaveFieldPair(StringTable.Get(-371521669), user, PairCodeBox.Text, transaction);
                    queryService.SaveFieldPair(StringTable.Get(-371472900), user, copyDate ? StringTable.Get(-371551224) : StringTable.Get(-371550229), transaction);
                    queryService.SaveFieldPair(StringTable.Get(-371519106), user, reverse ? CreditAccountBox.Text : DebitAccountBox.Text, transaction);
                    if (DebitTaxAccountBox.Text != string.Empty && formatter.ToDouble(DebitTaxAmountBox.Text) != 0d)
                    {
                        queryService.SaveFieldPair(StringTable.Get(-371518741), user, reverse ? CreditTaxAccountBox.Text : DebitTaxAccountBox.Text, transaction);
                    }
                }
                connection.Commit(transaction);
                double debitTotal = formatter.ToDouble(DebitAmountBox.Text) + formatter.ToDouble(DebitTaxAmountBox.Text);
                if (invoice != null && controller.Mode == EditMode.Hozzaad)
                {
                    success = true;
                }
                else if (total != paid + debitTotal && editMode == EditMode.Hozzaad)
                {
                    success = false;
                }
                else
                {
                    success = true;
                }
            }
            return success;
        }
    }
}
