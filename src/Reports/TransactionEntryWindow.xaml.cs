using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Shared;

namespace Reports
{
    // Bizonylat rögzítés mindegyik típusra
    public sealed partial class TransactionEntryWindow : BaseWindow
    {
        private DocumentController controller;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Formatter formatter = new Formatter();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly ReportRequest request;
        private ReportRequest summaryRequest;
        private string dateCode = string.Empty;
        private string recordNumber = string.Empty;
        private string lineNumber = string.Empty;
        private string defaultCurrency = string.Empty;
        private string defaultAccount = string.Empty;
        private string documentNumber = string.Empty;
        private string loadedNote = string.Empty;
        private string defaultProductCode = string.Empty;
        private string defaultQuantity = string.Empty;
        private string initialDescription;
        private readonly string sourceKey = string.Empty;
        private MyQuery recordQuery;
        private string businessYear;
        private readonly InvoiceController invoiceController = new InvoiceController();
        private int documentType;
        private int[] documentTypes = new int[] { Formatter.OutgoingInvoice, Formatter.GoodsReceipt, Formatter.InventoryCount, Formatter.Correction };
        private string[] typeTitles;
        private string[] unitPriceLabels;
        private string[] dateCodes = new string[] { StringTable.Get(-371540775), StringTable.Get(-371546903), StringTable.Get(-371562066), StringTable.Get(-371562066) };
        private List<ActionHandler> unitPriceValidators = new List<ActionHandler>();
        private int typeIndex;
        private double extraDebit = 0;
        private double extraCredit = 0;
        private EditMode editMode;
        public TransactionEntryWindow(ReportRequest request, int documentType, EditMode editMode, string documentNumber, string dateCode, string recordNumber, string sourceKey)
        {
            this.sourceKey = sourceKey;
            this.documentType = documentType;
            this.editMode = editMode;
            if (documentType == Formatter.OutgoingInvoice || documentType == Formatter.InventoryCount || documentType == Formatter.GoodsReceipt || documentType == Formatter.Correction)
            {
                if (request != null)
                {
                    this.request = request;
                    this.Owner = request.OwnerWindow;
                    this.dateCode = dateCode;
                    this.recordNumber = recordNumber;
                    this.documentNumber = documentNumber;
                    this.recordQuery = queryService.OpenByThreeFields(this.documentNumber, this.dateCode, this.recordNumber);
                    if (!recordQuery.Status)
                    {
                        this.recordQuery.FreeQuery();
                        this.recordQuery = null;
                    }
                    else
                    {
                        this.loadedNote = this.recordQuery.FieldGet(StringTable.Get(-371546891));
                    }
                    if (editMode != EditMode.New)
                    {
                        if (sourceKey == StringTable.Get(-371487633))
                        {
                            this.lineNumber = request.GetValue(StringTable.Get(-371564541));
                            this.initialDescription = request.GetValue(StringTable.Get(-371551166));
                        }
                        else
                        {
                            this.lineNumber = request.GetValue(StringTable.Get(-371557122));
                            this.initialDescription = request.GetValue(StringTable.Get(-371549070));
                        }
                    }
                }
                this.InitializeComponent();
                this.businessYear = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
                this.InitializeFields();
                this.Show(); // Azért csak itt, hogy előbb átvehesse a szülő ablak beállításait
            }
            else
            {
                this.Close();
            }
        }
        private void InitializeFields()
        {
            this.typeTitles = new string[] { localizer.Translate(StringTable.Get(-371518828)), localizer.Translate(StringTable.Get(-371518860)), localizer.Translate(StringTable.Get(-371518891)), localizer.Translate(StringTable.Get(-371518923)) };
            this.unitPriceLabels = new string[] { localizer.Translate(StringTable.Get(-371586819)), localizer.Translate(StringTable.Get(-371560390)), localizer.Translate(StringTable.Get(-371560390)), localizer.Translate(StringTable.Get(-371586819)) };
            this.unitPriceValidators.Add(new ActionHandler(this.ValidateAsQuantity));
            this.unitPriceValidators.Add(new ActionHandler(this.ValidateAsUnitPrice));
            this.unitPriceValidators.Add(new ActionHandler(this.ValidateAsUnitPrice));
            this.unitPriceValidators.Add(new ActionHandler(this.ValidateAsQuantity));
            if (this.documentType == Formatter.OutgoingInvoice)
            {
                this.typeIndex = 0;
            }
            else if (this.documentType == Formatter.GoodsReceipt)
            {
                this.typeIndex = 1;
            }
            else if (this.documentType == Formatter.InventoryCount)
            {
                this.typeIndex = 2;
            }
            else if (this.documentType == Formatter.Correction)
            {
                this.typeIndex = 3;
            }
            else
            {
                this.typeIndex = 0;
            }
            this.UpdateTitle();
            this.controller = new DocumentController(this)
            {
                Caption = string.Empty,
                HostWindow = this,
                SaveHandler = new IsEnabledCheck(this.Save),
                ReadyHandler = new IsReadyCheck(this.OnReady),
                StatusPanel = this.statusPanel,
                OkButton = this.buttonOk,
                Mode = this.editMode
            };

            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371525725), this.documentNumber, this.localizer.Translate(StringTable.Get(-371525725)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(this.ValidateDocumentNumber), this.labelTitle, this.textDocumentNumber, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = this.buttonDocumentF1, Handler = new IsValidCheck(this.ShowDocumentLookup) }, new KeyBinding { Key = Key.F2, Button = this.buttonDocumentF2, Handler = new IsValidCheck(this.HandleDocumentF2) } }, this.textDocumentNumberHint));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371525681), this.dateCode, this.localizer.Translate(StringTable.Get(-371525681)), StringTable.Get(-371555410), 2, 0, StringTable.Get(-371468394), new ActionHandler(this.ValidateDate), this.labelDate, this.textDate, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = this.buttonDateF1, Handler = new IsValidCheck(this.HandleDateF1) } }, this.textDateHint));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371551166), this.editMode == EditMode.New ? this.loadedNote : this.GetRequestValue(StringTable.Get(-371551166), StringTable.Get(-371549070)), this.localizer.Translate(StringTable.Get(-371551166)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(this.ValidateDescription), this.labelDescription, this.textDescription, (List<KeyBinding>)null, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546803), string.Empty, this.localizer.Translate(StringTable.Get(-371546803)), StringTable.Get(-371555410), 20, 0, StringTable.Get(-371527184), new ActionHandler(this.ValidateReference), this.labelReference, this.textReference, (List<KeyBinding>)null, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371586877), this.editMode == EditMode.New ? string.Empty : this.GetRequestValue(StringTable.Get(-371586877), StringTable.Get(-371549084)), this.localizer.Translate(StringTable.Get(-371586877)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(this.ValidateNote), this.labelNote, this.textNote, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = this.buttonNoteF1, Handler = new IsValidCheck(this.ShowNoteLookup) } }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371555462), this.editMode == EditMode.New ? this.defaultAccount : this.GetRequestValue(StringTable.Get(-371555462), StringTable.Get(-371555837)), this.localizer.Translate(StringTable.Get(-371555462)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(this.ValidateAccount), this.labelAccount, this.textAccount, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = this.buttonAccountF1, Handler = new IsValidCheck(this.ShowAccountLookup) }, new KeyBinding { Key = Key.F2, Button = this.buttonAccountF2, Handler = new IsValidCheck(this.OpenAccountEditor) } }, this.textAccountName));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371555533), this.editMode == EditMode.New ? this.defaultCurrency : this.GetRequestValue(StringTable.Get(-371555533), StringTable.Get(-371548683)), this.localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(this.ValidateCurrency), this.labelCurrencyCode, this.textCurrencyCode, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(this.ShowCurrencyPicker) } }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371586863), this.editMode == EditMode.New ? string.Empty : this.GetRequestValue(StringTable.Get(-371586863), StringTable.Get(-371549056)), this.localizer.Translate(StringTable.Get(-371586863)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(this.ValidateValueDate), this.labelValueDate, this.textValueDate, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(this.controller.ShowDatePicker) } }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371586891), this.editMode == EditMode.New ? string.Empty : this.GetRequestValue(StringTable.Get(-371586891), StringTable.Get(-371549098)), this.localizer.Translate(StringTable.Get(-371586891)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ActionHandler(this.ValidatePaymentNote), this.labelPaymentNote, this.textPaymentNote, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(this.ShowPaymentNoteLookup) } }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371586683), this.editMode == EditMode.New ? this.defaultProductCode : this.GetRequestValue(StringTable.Get(-371586683), StringTable.Get(-371549560)), this.localizer.Translate(StringTable.Get(-371560278)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371467791), new ActionHandler(this.ValidateProductCode), this.labelProductCode, this.textProductCode, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Button = this.buttonProductCodeF1, Handler = new IsValidCheck(this.ShowProductCodeLookup) } }, (TextBox)null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371586819), this.editMode == EditMode.New ? this.defaultQuantity : this.GetRequestValue(StringTable.Get(-371586819), StringTable.Get(-371518958)), localizer.Translate(StringTable.Get(-371586819)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371518155), new ActionHandler(this.ValidateQuantity), labelQuantity, textQuantity, new List<KeyBinding> { new KeyBinding { Key = Key.F1, AsyncHandler = new AsyncCheck(LookupQuantityAsync) } }, (TextBox)null
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371560390), this.editMode == EditMode.New ? this.defaultQuantity : this.ReadLineValue(1, StringTable.Get(-371560390)), localizer.Translate(StringTable.Get(-371560390)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371518155), new ActionHandler(this.ValidateUnitPrice), labelUnitPrice, textUnitPrice, new List<KeyBinding>{
                 new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(ShowUnitPriceEditor) }
                 ,new KeyBinding { Key = Key.F2, Handler = new IsValidCheck(CalculateAveragePrice) }
            }, (TextBox)null
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518167), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 1 : 15, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateDebitAccount), labelDebitAccount, textDebitAccount, new List<KeyBinding> {
                new KeyBinding { Key = Key.F1, Button = this.buttonDebitAccountF1, Handler = new IsValidCheck(ShowDebitAccountLookup) }
                , new KeyBinding { Key = Key.F2, Button = this.buttonDebitAccountF2, Handler = new IsValidCheck(OpenDebitAccountEditor) }
            }, this.textDebitAccountName
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518183), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 1 : 15, StringTable.Get(-371586793)), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateLineAmount), labelLineAmount, textLineAmount, (List<KeyBinding>)null, (TextBox)null
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518272), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 1 : 15, StringTable.Get(-371540201)), localizer.Translate(StringTable.Get(-371540201)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateTaxAccount), labelTaxAccount, textTaxAccount, new List<KeyBinding> {
                new KeyBinding { Key = Key.F1, Button = this.buttonTaxAccountF1, Handler = new IsValidCheck(ShowTaxAccountLookup) }
                , new KeyBinding { Key = Key.F2, Button = this.buttonTaxAccountF2, Handler = new IsValidCheck(OpenTaxAccountEditor) }
            }, this.textTaxAccountName
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518285), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 1 : 15, StringTable.Get(-371540299)), localizer.Translate(StringTable.Get(-371540299)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateFeeAccount), labelFeeAccount, textFeeAccount, new List<KeyBinding> {
                new KeyBinding { Key = Key.F1, Button = this.buttonFeeAccountF1, Handler = new IsValidCheck(ShowFeeAccountLookup) }
                , new KeyBinding { Key = Key.F2, Button = this.buttonFeeAccountF2, Handler = new IsValidCheck(OpenFeeAccountEditor) }
            }, this.textFeeAccountName));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518302), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 1 : 15, StringTable.Get(-371540356)), localizer.Translate(StringTable.Get(-371540356)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ActionHandler(ValidateDiscountAccount), labelDiscountAccount, textDiscountAccount, new List<KeyBinding> {
                new KeyBinding { Key = Key.F1, Button = this.buttonDiscountAccountF1, Handler = new IsValidCheck(ShowDiscountAccountLookup) }
                , new KeyBinding { Key = Key.F2, Button = this.buttonDiscountAccountF2, Handler = new IsValidCheck(OpenDiscountAccountEditor) }
            }, textDiscountAccountName));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518315), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 3 : 16, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateCreditAccount), labelCreditAccount, textCreditAccount, new List<KeyBinding> {
                new KeyBinding { Key = Key.F1, Button = this.buttonCreditAccountF1, Handler = new IsValidCheck(ShowCreditAccountLookup) }
                , new KeyBinding { Key = Key.F2, Button = this.buttonCreditAccountF2, Handler = new IsValidCheck(OpenCreditAccountEditor) }
            }, this.textCreditAccountName
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518331), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 3 : 16, StringTable.Get(-371586805)), localizer.Translate(StringTable.Get(-371586779)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateBalanceAmount), labelBalanceAmount, textBalanceAmount, (List<KeyBinding>)null, (TextBox)null
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518388), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 3 : 16, StringTable.Get(-371540201)), localizer.Translate(StringTable.Get(-371540201)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateSecondaryAccount), labelSecondaryAccount, textSecondaryAccount,
                new List<KeyBinding> {
                    new KeyBinding { Key = Key.F1, Button = this.buttonSecondaryAccountF1, Handler = new IsValidCheck(ShowSecondaryAccountLookup) }
                    , new KeyBinding { Key = Key.F2, Button = this.buttonSecondaryAccountF2, Handler = new IsValidCheck(OpenSecondaryAccountEditor) }
                }, this.textSecondaryAccountHint
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518401), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 3 : 16, StringTable.Get(-371540299)), localizer.Translate(StringTable.Get(-371540299)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateSecondaryAccountName), labelSecondaryAccountName, textSecondaryAccountName,
                new List<KeyBinding> {
                    new KeyBinding {Key = Key.F1, Button = this.buttonSecondaryAccountNameF1, Handler = new IsValidCheck(ShowSecondaryAccountNameLookup) }
                    , new KeyBinding {Key = Key.F2, Button = this.buttonSecondaryAccountNameF2, Handler = new IsValidCheck(OpenSecondaryAccountNameEditor) }
                }, this.textSecondaryAccountNameHint
            ));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518418), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(this.documentType == Formatter.OutgoingInvoice || this.documentType == Formatter.GoodsReceipt ? 3 : 16, StringTable.Get(-371540356)), localizer.Translate(StringTable.Get(-371540356)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ActionHandler(ValidateSecondaryFeeAccount), labelSecondaryFeeAccount, textSecondaryFeeAccount,
                new List<KeyBinding> {
                    new KeyBinding {Key = Key.F1 , Button = this.buttonSecondaryFeeAccountF1, Handler = new IsValidCheck(ShowSecondaryFeeAccountLookup) }
                    , new KeyBinding { Key = Key.F2, Button = this.buttonSecondaryFeeAccountF2, Handler = new IsValidCheck(OpenSecondaryFeeAccountEditor) }
                },
                this.textSecondaryFeeAccountName
            ));
            if (this.documentType == Formatter.OutgoingInvoice) // Kimenő számla
            {
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518447), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(9, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidatePaymentAccount), labelPaymentAccount, textPaymentAccount,
                    new List<KeyBinding> {
                        new KeyBinding { Key = Key.F1, Button = this.buttonPaymentAccountF1, Handler = new IsValidCheck(ShowPaymentAccountLookup) }
                        ,new KeyBinding { Key = Key.F2, Button = this.buttonPaymentAccountF2, Handler = new IsValidCheck(OpenPaymentAccountEditor) }
                    }, this.textPaymentAccountName
                ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518449), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(9, StringTable.Get(-371586791)), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidatePaymentAmount), labelPaymentAmount, textPaymentAmount, (List<KeyBinding>)null, (TextBox)null
                ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371517482), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(10, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateSettlementAccount), labelSettlementAccount, textSettlementAccount,
                    new List<KeyBinding> {
                        new KeyBinding { Key = Key.F1, Button = this.buttonSettlementAccountF1, Handler = new IsValidCheck(ShowSettlementAccountLookup) }
                        , new KeyBinding { Key = Key.F2, Button = this.buttonSettlementAccountF2, Handler = new IsValidCheck(OpenSettlementAccountEditor) }
                    }, textSettlementAccountName
                ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371517500), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(10, StringTable.Get(-371586791)), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateSettlementAmount), labelSettlementAmount, textSettlementAmount, (List<KeyBinding>)null, (TextBox)null
                ));
            }
            else if (this.documentType == Formatter.GoodsReceipt) // Bevételezés
            {
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518447), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(11, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidatePaymentAccount), labelPaymentAccount, textPaymentAccount,
                    new List<KeyBinding> {
                        new KeyBinding { Key = Key.F1, Button = this.buttonPaymentAccountF1, Handler = new IsValidCheck(ShowPaymentAccountLookup) }
                        ,new KeyBinding { Key = Key.F2, Button = this.buttonPaymentAccountF2, Handler = new IsValidCheck(OpenPaymentAccountEditor) }
                    }, textPaymentAccountName));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518449), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(11, StringTable.Get(-371586791)), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidatePaymentAmount), labelPaymentAmount, textPaymentAmount, (List<KeyBinding>)null, (TextBox)null
                ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371517482), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(12, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateSettlementAccount), labelSettlementAccount, textSettlementAccount,
                    new List<KeyBinding> {
                        new KeyBinding { Key = Key.F1, Button = this.buttonSettlementAccountF1, Handler = new IsValidCheck(ShowSettlementAccountLookup) }
                        ,new KeyBinding { Key = Key.F2, Button = this.buttonSettlementAccountF2, Handler = new IsValidCheck(OpenSettlementAccountEditor) }
                    }, this.textSettlementAccountName
                ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371517500), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(12, StringTable.Get(-371586791)), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateSettlementAmount), labelSettlementAmount, textSettlementAmount, (List<KeyBinding>)null, (TextBox)null
                ));
            }
            else // Leltár, korrekció
            {
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518447), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(5, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidatePaymentAccount), labelPaymentAccount, textPaymentAccount,
                    new List<KeyBinding> {
                        new KeyBinding { Key = Key.F1, Button = this.buttonPaymentAccountF1, Handler = new IsValidCheck(ShowPaymentAccountLookup) }
                        ,new KeyBinding { Key = Key.F2, Button = this.buttonPaymentAccountF2, Handler = new IsValidCheck(OpenPaymentAccountEditor) }
                    }, this.textPaymentAccountName
                ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371518449), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(5, StringTable.Get(-371586791)), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidatePaymentAmount), labelPaymentAmount, textPaymentAmount, (List<KeyBinding>)null, (TextBox)null
                ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371517482), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(6, StringTable.Get(-371585877)), localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(ValidateSettlementAccount), labelSettlementAccount, textSettlementAccount,
                    new List<KeyBinding> {
                        new KeyBinding { Key = Key.F1, Button = this.buttonSettlementAccountF1, Handler = new IsValidCheck(ShowSettlementAccountLookup) }
                        ,new KeyBinding { Key = Key.F2, Button = this.buttonSettlementAccountF2, Handler = new IsValidCheck(OpenSettlementAccountEditor) }
                    }, this.textSettlementAccountName
                 ));
                this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371517500), this.editMode == EditMode.New ? string.Empty : this.ReadLineValue(6, StringTable.Get(-371586791)), localizer.Translate(StringTable.Get(-371517448)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(ValidateSettlementAmount), labelSettlementAmount, textSettlementAmount, (List<KeyBinding>)null, (TextBox)null
                ));
            }
            this.controller.FinishFields();
        }
        private bool ValidateDocumentNumber()
        {
            return this.configStore.ValidateLookup(this.controller, StringTable.Get(-371525725), this.controller.GetFieldText(StringTable.Get(-371525725)), 3, ExecutionMode.Default, StringTable.Get(-371555577), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371555574), Value = string.Empty } }, StringTable.Get(-371555588), this.textDocumentNumberHint);
        }
        private bool ShowDocumentLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371488706), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371555574), InputBox = this.textDocumentNumber }, new TextInputHolder { Caption = StringTable.Get(-371555588), InputBox = this.textDocumentNumberHint } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        private bool HandleDocumentF2()
        {
            return true;
        }
        private bool ValidateDate()
        {
            return true;
        }
        private bool HandleDateF1()
        {
            return true;
        }
        private bool ValidateAccount()
        {
            return this.controller.VerifyPageNumber(this.textDocumentNumber.Text, this.textAccount, this.textAccountName);
        }
        private bool ShowAccountLookup()
        {
            return this.controller.ShowMessageDialog(this.textDocumentNumber.Text, this.textAccount, this.textAccountName);
        }
        private bool OpenAccountEditor()
        {
            new RecordEditWindow5(this, this.textDocumentNumber.Text, this.textAccount, this.textAccountName);
            return true;
        }
        private bool ValidateCurrency()
        {
            return this.controller.ValidateDateRange(this.textDocumentNumber.Text);
        }
        private bool ShowCurrencyPicker()
        {
            return this.controller.ShowDatePicker();
        }
        private bool ValidateValueDate()
        {
            return this.controller.ValidateFields();
        }
        private bool ValidatePaymentNote()
        {
            return this.controller.ValidateCurrent();
        }
        private bool ShowPaymentNoteLookup()
        {
            string msg = string.Format(StringTable.Get(-371517554), (object)this.textPaymentNote.Text.Replace(StringTable.Get(-371553918), string.Empty));
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371517597), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371517591), InputBox = this.textPaymentNote } }, msg, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateDescription()
        {
            bool flag = this.controller.ValidateCurrent();
            if (flag)
            {
                this.UpdateSummary();
            }
            return flag;
        }
        private void UpdateSummary()
        {
            MyQuery q;
            string tev, tfilter, t166_01, t166_02;
            tev = StringTable.Get(-371518972);
            tfilter = this.textDocumentNumber.Text.Replace(StringTable.Get(-371553918), string.Empty);
            t166_02 = this.textDescription.Text.Replace(StringTable.Get(-371553918), string.Empty);
            t166_01 = this.queryService.ReadFieldByKey(tfilter, null);
            q = this.connection.AddQuery(tev, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371525725), Value = tfilter }, new QueryParameter { Name = StringTable.Get(-371551166), Value = t166_02 } }, true);
            if (q.Status)
            {
                double bdev = q.FieldGetDouble(StringTable.Get(-371512030));
                double bfev = q.FieldGetDouble(StringTable.Get(-371512044));
                double btev = q.FieldGetDouble(StringTable.Get(-371512058));
                double cgev = q.FieldGetDouble(StringTable.Get(-371512055));
                string text = string.Format(this.localizer.Translate(StringTable.Get(-371512072)), (object)(t166_01 == q.FieldGet(StringTable.Get(-371586683)) ? this.formatter.FormatNumber(bdev, 2) : this.formatter.FormatNumber(btev, 2)), (object)(t166_01 == q.FieldGet(StringTable.Get(-371586683)) ? this.formatter.FormatNumber(bfev, 2) : this.formatter.FormatNumber(cgev, 2)));
                if (this.extraDebit > 0.0 || this.extraCredit > 0.0)
                {
                    text = text + string.Format(this.localizer.Translate(StringTable.Get(-371512110)), (object)this.formatter.FormatNumber(this.extraDebit, 2), (object)this.formatter.FormatNumber(this.extraCredit, 2));
                }
                this.summaryPanel.pageLabel.Text = text;
            }
            else
            {
                this.summaryPanel.pageLabel.Text = string.Empty;
            }
            q.FreeQuery();
            if (this.summaryRequest != null)
            {
                string message = string.Format(StringTable.Get(-371512115), (object)tfilter, (object)t166_02);
                this.summaryRequest.SetValue(StringTable.Get(-371512239), message);
            }
        }
        private bool ValidateReference()
        {
            return true;
        }
        private bool ValidateNote()
        {
            bool flag = true;
            bool flag2 = false;
            string text;
            string text2;
            string text3;
            bool? isChecked = this.checkIsVatIncluded.IsChecked;
            bool filterYear = isChecked.GetValueOrDefault() == flag && isChecked != null;
            string yearFilterFormat = StringTable.Get(-371487662);
            DateTime yearStart = this.formatter.ToDate(this.businessYear + StringTable.Get(-371487681));
            string tev = StringTable.Get(-371517605);
            string t306_12 = string.Empty;
            text = this.textDocumentNumber.Text;
            text2 = this.textDate.Text;
            text3 = this.textNote.Text;
            if (filterYear)
            {
                t306_12 = string.Format(yearFilterFormat, StringTable.Get(-371486893), this.formatter.FormatDate(yearStart), StringTable.Get(-371486885));
            }
            MyQuery q = this.connection.AddQuery(string.Format(tev, StringTable.Get(-371465764)) + t306_12, new List<QueryParameter>
                {
                    new QueryParameter{Name=StringTable.Get(-371524298),Value=text }
                    ,new QueryParameter{Name=StringTable.Get(-371546905),Value=text2 }
                    ,new QueryParameter{Name=StringTable.Get(-371546891),Value=text3 }
                }, true);
            if (q.Status)
            {
                if (q.FieldGetDouble(StringTable.Get(-371466351)) == 0.0)
                {
                    if (this.documentTypes[this.typeIndex] == Formatter.Correction || this.documentTypes[this.typeIndex] == Formatter.InventoryCount)
                    {
                        if (this.editMode != EditMode.New)
                        {
                            this.LoadDocument(text, text2, text3);
                        }
                        else
                        {
                            this.LoadDocument(text, text2, string.Empty);
                        }
                        flag2 = true;
                    }
                    else
                    {
                        this.controller.StatusPanel.MessageText.Text = localizer.Translate(StringTable.Get(-371512248));
                        this.ClearFields();
                        flag2 = false;
                    }
                }
                else if (q.FieldGetDouble(StringTable.Get(-371466351)) == 1.0)
                {
                    string tfilter = string.Format(tev, StringTable.Get(-371555223)) + t306_12;
                    MyQuery q2 = this.connection.AddQuery(tfilter, new List<QueryParameter>
                        {
                            new QueryParameter{Name=StringTable.Get(-371524298),Value=text }
                            ,new QueryParameter{Name=StringTable.Get(-371546905),Value=text2 }
                            ,new QueryParameter{Name=StringTable.Get(-371546891),Value=text3 }
                        }, true);
                    this.LoadDocument(text, text2, q2.FieldGet(StringTable.Get(-371523756)));
                    this.connection.FreeQuery(q2);
                    flag2 = true;
                }
                else
                {
                    if (text3 == string.Empty)
                    {
                        this.controller.StatusPanel.MessageText.Text = localizer.Translate(StringTable.Get(-371517724));
                        this.ClearFields();
                        flag2 = false;
                    }
                    else
                    {
                        this.LoadDocument(text, text2, text3);
                        flag2 = true;
                    }
                }
            }
            else
            {
                flag2 = true;
            }
            q.FreeQuery();
            return flag2;
        }
        private bool ShowNoteLookup()
        {
            bool flag = true;

            bool? flag2 = this.checkIsVatIncluded.IsChecked;
            bool flag3 = flag2.GetValueOrDefault() == flag && flag2 != null;
            string documentNo = this.textDocumentNumber.Text;
            string baseCurrency = this.queryService.ReadFieldByKey(documentNo, null);
            string text = string.Format(StringTable.Get(-371487662), StringTable.Get(-371486893), this.formatter.FormatDate(this.formatter.ToDate(this.businessYear + StringTable.Get(-371487681))), StringTable.Get(-371486885));
            string dateText = this.textDate.Text;
            string referenceFormat = StringTable.Get(-371519194);
            string reference = this.textReference.Text;
            if (this.textNote.Text.Length > 0)
            {
                string filter = string.Format(StringTable.Get(-371487710), new object[] { documentNo, dateText, baseCurrency, this.textNote.Text.Replace(StringTable.Get(-371553918), string.Empty) });
                filter = filter + string.Format(StringTable.Get(-371519230), baseCurrency, this.textNote.Text.Replace(StringTable.Get(-371553918), string.Empty));
                if (reference.Length > 0)
                {
                    filter = filter + string.Format(referenceFormat, reference.Replace(StringTable.Get(-371553918), string.Empty));
                }
                if (flag3)
                {
                    filter = filter + text;
                }
                string previousNote = this.textNote.Text;
                LookupDialog dialog = new LookupDialog(StringTable.Get(-371486909), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371546891), InputBox = this.textNote }, new TextInputHolder { Caption = StringTable.Get(-371523756), InputBox = this.textRecordId } }, filter, DialogMode.Select);
                dialog.Owner = this;
                dialog.ShowDialog();
                if (previousNote != this.textNote.Text && this.textNote.Text != string.Empty)
                {
                    this.LoadDocument(documentNo, dateText, this.textRecordId.Text);
                }
            }
            else
            {
                string filter2 = string.Format(StringTable.Get(-371519309), documentNo, dateText, baseCurrency);
                if (reference.Length > 0)
                {
                    filter2 = filter2 + string.Format(referenceFormat, reference.Replace(StringTable.Get(-371553918), string.Empty));
                }
                if (flag3)
                {
                    filter2 = filter2 + text;
                }
                string previousNote2 = this.textNote.Text;
                LookupDialog dialog2 = new LookupDialog(StringTable.Get(-371486909), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371546891), InputBox = this.textNote }, new TextInputHolder { Caption = StringTable.Get(-371523756), InputBox = this.textRecordId } }, filter2, DialogMode.Select);
                dialog2.Owner = this;
                dialog2.ShowDialog();
                if (previousNote2 != this.textNote.Text && this.textNote.Text != string.Empty)
                {
                    this.LoadDocument(documentNo, dateText, this.textRecordId.Text);
                }
            }
            this.textNote.Focus();
            return true;
        }
        private bool ValidateProductCode()
        {
            return this.configStore.ValidateLookup(this.controller, StringTable.Get(-371586683), this.controller.GetFieldText(StringTable.Get(-371586683)), 3, ExecutionMode.Lookup, StringTable.Get(-371478104), new List<QueryParameter>() { new QueryParameter { Name = StringTable.Get(-371562403), Value = string.Empty } }, StringTable.Get(-371562417), null);

        }
        private bool ShowProductCodeLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371467984), new List<TextInputHolder>() { new TextInputHolder { Caption = StringTable.Get(-371562403), InputBox = this.textProductCode } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateQuantity()
        {
            if (this.formatter.ToDouble(this.textUnitPrice.Text) == 0.0 || this.formatter.ToDouble(this.textUnitPrice.Text) == 1.0)
            {
                this.controller.SetFieldValue(StringTable.Get(-371560390), this.formatter.ToDouble(this.textQuantity.Text), 6);
            }
            return true;
        }
        private async Task<bool> LookupQuantityAsync()
        {
            return await this.controller.SaveRecordAsync(this.textDocumentNumber.Text, this.textDate.Text, this.recordNumber, this.textProductCode.Text, this.textQuantity);
        }
        private bool ValidateUnitPrice()
        {
            bool flag = true;
            double num = this.controller.GetFieldDouble(StringTable.Get(-371586819));
            double num2 = this.controller.GetFieldDouble(StringTable.Get(-371560390));
            string text = string.Empty;
            if (num == num2)
            {
                this.textPaymentAccount.Text = string.Empty;
                this.textPaymentAccount.IsEnabled = false;
                this.textPaymentAccountName.Text = string.Empty;
                this.textPaymentAmount.Text = string.Empty;
                this.textPaymentAmount.IsEnabled = false;
                this.textPaymentSide.Text = string.Empty;
                this.textSettlementAccount.Text = string.Empty;
                this.textSettlementAccount.IsEnabled = false;
                this.textSettlementAccountName.Text = string.Empty;
                this.textSettlementAmount.Text = string.Empty;
                this.textSettlementSide.Text = string.Empty;
                this.textSettlementAmount.IsEnabled = false;
                this.buttonPaymentAccountF1.IsEnabled = false;
                this.buttonPaymentAccountF2.IsEnabled = false;
                this.buttonSettlementAccountF1.IsEnabled = false;
                this.buttonSettlementAccountF2.IsEnabled = false;
                return true;
            }
            bool? isChecked = this.checkTaxable.IsChecked;

            if (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice)
            {
                this.textPaymentAccount.Text = this.textCreditAccount.Text;
                this.textPaymentAccountName.Text = this.textCreditAccountName.Text;
                if (isChecked != flag)
                {
                    if (num > num2)
                    {
                        text = queryService.SaveRecordFields(StringTable.Get(-371522520), null, null, null);
                        this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519468));
                        this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519453));
                    }
                    else
                    {
                        text = queryService.SaveRecordFields(StringTable.Get(-371521554), null, null, null);
                        this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519453));
                        this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519468));
                    }
                    this.textSettlementAccount.Text = text;
                    string text2;
                    queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, text, out text2, null);
                    this.textSettlementAccountName.Text = text2;
                }
            }
            else if (this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt)
            {
                this.textPaymentAccount.Text = this.textDebitAccount.Text;
                this.textPaymentAccountName.Text = this.textDebitAccountName.Text;
                if (isChecked != flag)
                {
                    if (num > num2)
                    {
                        text = queryService.SaveRecordFields(StringTable.Get(-371519463), null, null, null);
                        this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519453));
                        this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519468));
                    }
                    else
                    {
                        text = queryService.SaveRecordFields(StringTable.Get(-371519479), null, null, null);
                        this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519468));
                        this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519453));
                    }
                    this.textSettlementAccount.Text = text;
                    string text3;
                    queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, text, out text3, null);
                    this.textSettlementAccountName.Text = text3;
                }
            }
            if (this.editMode == EditMode.New)
            {
                this.textSettlementAccount.Text = text;
                string text4;
                queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, text, out text4, null);
                this.textSettlementAccountName.Text = text4;
            }
            this.textPaymentAccount.IsEnabled = true;
            this.textPaymentAmount.IsEnabled = true;
            this.textSettlementAccount.IsEnabled = true;
            this.textSettlementAmount.IsEnabled = true;
            this.buttonPaymentAccountF1.IsEnabled = true;
            this.buttonPaymentAccountF2.IsEnabled = true;
            this.buttonSettlementAccountF1.IsEnabled = true;
            this.buttonSettlementAccountF2.IsEnabled = true;
            return true;
        }
        private bool CalculateAveragePrice()
        {
            invoiceController.CalculateAverageCost(this, (ListView)null, (ObservableCollection<ResultItem>)null, textDocumentNumber.Text, textCreditAccount.Text, 0.0, 0.0);
            return true;
        }
        private bool ShowUnitPriceEditor()
        {
            bool allowed = false;
            if (this.documentTypes[typeIndex] == Formatter.GoodsReceipt || this.documentTypes[this.typeIndex] == Formatter.Correction || this.documentTypes[typeIndex] == Formatter.InventoryCount)
            {
                allowed = true;
            }
            if (allowed)
            {
                FieldEditorDialog editor = new FieldEditorDialog(this, this.textDocumentNumber.Text, this.textCreditAccount.Text);
                editor.Tag = string.Empty;
                editor.ShowDialog();
                if (editor.Tag != null && (string)editor.Tag != string.Empty)
                {
                    double quantity = this.formatter.ToDouble(this.textQuantity.Text);
                    if (quantity == 1.0 || quantity == 0.0)
                    {
                        this.textQuantity.Text = (string)editor.Tag;
                    }
                    this.textUnitPrice.Text = (string)editor.Tag;
                }
            }
            return true;
        }
        private bool ValidateDebitAccount()
        {
            return this.controller.LookupAccountName(this.textDocumentNumber.Text, this.textDebitAccount, this.textDebitAccountName, false);
        }
        private bool ShowDebitAccountLookup()
        {
            return this.controller.ShowLinkedMessage(this.textDocumentNumber.Text, this.textDebitAccount.Text, this.textDebitAccount, this.textDebitAccountName, false);
        }
        private bool OpenDebitAccountEditor()
        {
            new RecordEditWindow18(this, this.textDocumentNumber.Text, this.textDebitAccount, this.textDebitAccountName, null, null, null);
            return true;
        }
        private bool ValidateLineAmount()
        {
            bool flag = true;
            bool flag2 = true;
            bool num = this.queryService.CheckFieldEquals(this.textDocumentNumber.Text, null);
            double num2 = 0.0;
            double num3 = 0.0;
            string text = string.Empty;
            bool? isChecked = this.checkTaxable.IsChecked;

            double num4 = this.formatter.ToDouble(this.textQuantity.Text);
            double num5 = this.formatter.ToDouble(this.textUnitPrice.Text);
            double num6 = this.formatter.ToDouble(this.textLineAmount.Text);
            double num7 = this.formatter.ToDouble(this.textNetTotal.Text);

            double num8 = Math.Round(num6 * num4 - num6 * num5, num ? 0 : 2, MidpointRounding.AwayFromZero);
            if (num8 < 0.0)
            {
                num8 *= -1.0;
            }
            num2 = (num3 = num8);
            if (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice)
            {
                if (isChecked == flag)
                {
                    if (num4.ToString(StringTable.Get(-371586905)) != num5.ToString(StringTable.Get(-371586905)))
                    {
                        this.MultiplyInto(this.textLineAmount, this.textUnitPrice, this.textLineTotal);
                        if (this.textPaymentAmount.Text == string.Empty && num6 != 0.0)
                        {
                            this.textPaymentAmount.Text = this.formatter.FormatNumber(num2, 2);
                        }
                        if (this.textSettlementAmount.Text == string.Empty && num6 != 0.0)
                        {
                            this.textSettlementAmount.Text = this.formatter.FormatNumber(num3, 2);
                        }

                        if (num7 * num4 > num6 * num5)
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371522520), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519468));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519453));
                        }
                        else
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371521554), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519453));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519468));
                        }
                        if (this.textSettlementAccount.Text == string.Empty)
                        {
                            this.textSettlementAccount.Text = text;
                            if (formatter.ToInt(text) > 0)
                            {
                                string text2;
                                queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, text, out text2, null);
                                this.textSettlementAccountName.Text = text2;
                                return flag2;
                            }
                        }
                    }
                    else
                    {
                        this.MultiplyInto(this.textLineAmount, this.textUnitPrice, this.textLineTotal);
                        this.textPaymentAmount.Text = string.Empty;
                        this.textSettlementAmount.Text = string.Empty;
                        this.textPaymentSide.Text = string.Empty;
                        this.textSettlementSide.Text = string.Empty;
                        this.textPaymentAccountName.Text = string.Empty;
                        this.textSettlementAccountName.Text = string.Empty;
                        return flag2;
                    }
                }
                else
                {
                    this.MultiplyInto(this.textLineAmount, this.textUnitPrice, this.textLineTotal);
                    if (this.textPaymentAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textPaymentAmount.Text = this.formatter.FormatNumber(num2, 2);
                    }
                    if (this.textSettlementAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textSettlementAmount.Text = formatter.FormatNumber(num3, 2);
                        return flag2;
                    }
                }
            }
            else if (this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt)
            {
                if (isChecked == flag)
                {
                    if (num4.ToString(StringTable.Get(-371586905)) != num5.ToString(StringTable.Get(-371586905)))
                    {
                        this.MultiplyInto(this.textLineAmount, this.textUnitPrice, this.textLineTotal);
                        if (this.textPaymentAmount.Text == string.Empty)
                        {
                            this.textPaymentAmount.Text = this.formatter.FormatNumber(num2, 2);
                        }
                        if (this.textSettlementAmount.Text == string.Empty)
                        {
                            this.textSettlementAmount.Text = this.formatter.FormatNumber(num3, 2);
                        }

                        if (num7 * num4 > num6 * num5)
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371519463), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519453));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519468));
                        }
                        else
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371519479), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519468));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519453));
                        }
                        if (this.textSettlementAccount.Text == string.Empty)
                        {
                            this.textSettlementAccount.Text = text;
                            if (formatter.ToInt(text) > 0)
                            {
                                string text3;
                                queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, text, out text3, null);
                                this.textSettlementAccountName.Text = text3;
                                return flag2;
                            }
                        }
                    }
                    else
                    {
                        this.MultiplyInto(this.textLineAmount, this.textUnitPrice, this.textLineTotal);
                        this.textPaymentAmount.Text = string.Empty;
                        this.textSettlementAmount.Text = string.Empty;
                        this.textPaymentSide.Text = string.Empty;
                        this.textSettlementSide.Text = string.Empty;
                        this.textPaymentAccountName.Text = string.Empty;
                        this.textSettlementAccountName.Text = string.Empty;
                        return true;
                    }
                }
                else
                {
                    this.MultiplyInto(this.textLineAmount, this.textUnitPrice, this.textLineTotal);
                    if (this.textPaymentAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textPaymentAmount.Text = this.formatter.FormatNumber(num2, 2);
                    }
                    if (this.textSettlementAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textSettlementAmount.Text = this.formatter.FormatNumber(num3, 2);
                        return flag2;
                    }
                }
            }
            else if (this.documentTypes[this.typeIndex] == Formatter.InventoryCount)
            {
                this.MultiplyInto(this.textLineAmount, this.textQuantity, this.textLineTotal);
                if (this.textBalanceAmount.Text == string.Empty)
                {
                    this.textBalanceAmount.Text = this.formatter.FormatNumber(num6, 2);
                    this.MultiplyInto(this.textBalanceAmount, this.textQuantity, this.textBalanceCheck);
                    return flag2;
                }
            }
            else if (this.documentTypes[this.typeIndex] == Formatter.Correction)
            {
                this.MultiplyInto(this.textLineAmount, this.textQuantity, this.textLineTotal);
                if (this.textBalanceAmount.Text == string.Empty)
                {
                    this.textBalanceAmount.Text = this.formatter.FormatNumber(num6, 2);
                    this.MultiplyInto(this.textBalanceAmount, this.textQuantity, this.textBalanceCheck);
                }
            }
            return flag2;
        }
        private void MultiplyInto(TextBox source, TextBox factor, TextBox target)
        {
            bool flag = this.queryService.CheckFieldEquals(this.textDocumentNumber.Text, null);
            double num = this.formatter.ToDouble(source.Text);
            double num2 = this.formatter.ToDouble(factor.Text);
            int num3 = (flag) ? 0 : 2;
            target.Text = this.formatter.FormatNumber(num * num2, num3);
        }
        private bool ValidateTaxAccount()
        {
            return this.controller.FindByNumber(this.textTaxAccount, this.textTaxAccountName);
        }
        private bool ShowTaxAccountLookup()
        {
            return this.controller.ShowErrorPrompt(this.textTaxAccount, this.textTaxAccountName);
        }
        private bool OpenTaxAccountEditor()
        {
            new GroupDetailDialog(this, this.textTaxAccount, this.textTaxAccountName);
            return true;
        }
        private bool ValidateFeeAccount()
        {
            return this.controller.FindByReference(this.textFeeAccount, this.textFeeAccountName);
        }
        private bool ShowFeeAccountLookup()
        {
            return this.controller.ShowAlertPrompt(this.textFeeAccount, this.textFeeAccountName);
        }
        private bool OpenFeeAccountEditor()
        {
            new RecordEditWindow13(this, this.textFeeAccount, this.textFeeAccountName);
            return true;
        }
        private bool ValidateDiscountAccount()
        {
            return this.controller.FindByCode(this.textDiscountAccount, this.textDiscountAccountName);
        }
        private bool ShowDiscountAccountLookup()
        {
            return this.controller.ShowWarningPrompt(this.textDiscountAccount, this.textDiscountAccountName);
        }
        private bool OpenDiscountAccountEditor()
        {
            new RecordEditWindow11(this, this.textDiscountAccount, this.textDiscountAccountName);
            return true;
        }
        private bool ValidateCreditAccount()
        {
            return this.controller.LookupAccountName(this.textDocumentNumber.Text, this.textCreditAccount, this.textCreditAccountName, false);
        }
        private bool ShowCreditAccountLookup()
        {
            return this.controller.ShowLinkedMessage(this.textDocumentNumber.Text, this.textCreditAccount.Text, this.textCreditAccount, this.textCreditAccountName, false);
        }
        private bool OpenCreditAccountEditor()
        {
            new RecordEditWindow18(this, this.textDocumentNumber.Text, this.textCreditAccount, this.textCreditAccountName, null, null, null);
            return true;
        }
        private bool ValidateBalanceAmount()
        {
            bool flag = true;
            bool flag3 = this.queryService.CheckFieldEquals(this.textDocumentNumber.Text, null);
            bool flag4 = true;
            double num = 0.0;
            double num2 = 0.0;
            double num3 = 0.0;
            string text = string.Empty;
            double num4 = this.formatter.ToDouble(this.textQuantity.Text);
            double num5 = this.formatter.ToDouble(this.textUnitPrice.Text);
            double num6 = this.formatter.ToDouble(this.textLineAmount.Text);
            double num7 = this.formatter.ToDouble(this.textNetTotal.Text);
            bool? isChecked = this.checkTaxable.IsChecked;
            
            double num8 = Math.Round((num6 * num4 - num6 * num5), flag3 ? 0 : 2, MidpointRounding.AwayFromZero);
            if (num8 < 0.0)
            {
                num8 *= -1.0;
            }
            num = (num3 = num8);
            if (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice)
            {
                if (isChecked == flag)
                {
                    if (num4.ToString(StringTable.Get(-371586905)) != num5.ToString(StringTable.Get(-371586905)))
                    {
                        this.MultiplyInto(this.textBalanceAmount, this.textUnitPrice, this.textBalanceCheck);
                        if (this.textPaymentAmount.Text == string.Empty && num6 != 0.0)
                        {
                            this.textPaymentAmount.Text = this.formatter.FormatNumber(num, 2);
                        }
                        if (this.textSettlementAmount.Text == string.Empty && num6 != 0.0)
                        {
                            this.textSettlementAmount.Text = this.formatter.FormatNumber(num3, 2);
                        }
                        if (num7 * num4 > num6 * num5)
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371522520), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519468));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519453));
                        }
                        else
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371521554), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519453));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519468));
                        }
                        if (this.textSettlementAccount.Text == string.Empty)
                        {
                            this.textSettlementAccount.Text = text;
                            if (formatter.ToInt(text) > 0)
                            {
                                string text2;
                                this.queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, text, out text2, null);
                                this.textSettlementAccountName.Text = text2;
                            }
                        }
                    }
                    else
                    {
                        this.MultiplyInto(this.textBalanceAmount, this.textUnitPrice, this.textBalanceCheck);
                        this.textPaymentAmount.Text = string.Empty;
                        this.textSettlementAmount.Text = string.Empty;
                        this.textPaymentSide.Text = string.Empty;
                        this.textSettlementSide.Text = string.Empty;
                        this.textPaymentAccountName.Text = string.Empty;
                        this.textSettlementAccountName.Text = string.Empty;
                    }
                }
                else
                {
                    this.MultiplyInto(this.textBalanceAmount, this.textUnitPrice, this.textBalanceCheck);
                    if (this.textPaymentAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textPaymentAmount.Text = this.formatter.FormatNumber(num, 2);
                    }
                    if (this.textSettlementAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textSettlementAmount.Text = this.formatter.FormatNumber(num3, 2);
                    }
                }
            }
            else if (this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt)
            {
                if (isChecked == flag)
                {
                    if (num4.ToString(StringTable.Get(-371586905)) != num5.ToString(StringTable.Get(-371586905)))
                    {
                        this.MultiplyInto(this.textBalanceAmount, this.textUnitPrice, this.textBalanceCheck);
                        if (this.textPaymentAmount.Text == string.Empty)
                        {
                            this.textPaymentAmount.Text = this.formatter.FormatNumber(num, 2);
                        }
                        if (this.textSettlementAmount.Text == string.Empty)
                        {
                            this.textSettlementAmount.Text = this.formatter.FormatNumber(num3, 2);
                        }
                        if (num7 * num4 > num6 * num5)
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371519463), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519453));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519468));
                        }
                        else
                        {
                            text = queryService.SaveRecordFields(StringTable.Get(-371519479), null, null, null);
                            this.textPaymentSide.Text = localizer.Translate(StringTable.Get(-371519468));
                            this.textSettlementSide.Text = localizer.Translate(StringTable.Get(-371519453));
                        }
                        if (this.textSettlementAccount.Text == string.Empty)
                        {
                            this.textSettlementAccount.Text = text;
                            if (formatter.ToInt(text) > 0)
                            {
                                string text3;
                                this.queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, text, out text3, null);
                                this.textSettlementAccountName.Text = text3;
                            }
                        }
                    }
                    else
                    {
                        this.MultiplyInto(this.textBalanceAmount, this.textUnitPrice, this.textBalanceCheck);
                        this.textPaymentAmount.Text = string.Empty;
                        this.textSettlementAmount.Text = string.Empty;
                        this.textPaymentSide.Text = string.Empty;
                        this.textSettlementSide.Text = string.Empty;
                        this.textPaymentAccountName.Text = string.Empty;
                        this.textSettlementAccountName.Text = string.Empty;
                    }
                }
                else
                {
                    this.MultiplyInto(this.textBalanceAmount, this.textUnitPrice, this.textBalanceCheck);
                    if (this.textPaymentAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textPaymentAmount.Text = this.formatter.FormatNumber(num, 2);
                    }
                    if (this.textSettlementAmount.Text == string.Empty && num6 != 0.0)
                    {
                        this.textSettlementAmount.Text = this.formatter.FormatNumber(num3, 2);
                    }
                }
            }
            else if (this.documentTypes[this.typeIndex] == Formatter.InventoryCount)
            {
                this.MultiplyInto(this.textBalanceAmount, this.textQuantity, this.textBalanceCheck);
                num2 = this.formatter.ToDouble(this.textLineTotal.Text);
                num3 = this.formatter.ToDouble(this.textBalanceCheck.Text);
                flag4 = (num2.ToString(StringTable.Get(-371549110)) == num3.ToString(StringTable.Get(-371549110)));
                if (!flag4)
                {
                    this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371557915)), this.textLineTotal.Text, this.textBalanceCheck.Text, this.formatter.FormatNumber(this.formatter.ToDouble(this.textLineTotal.Text) - this.formatter.ToDouble(this.textBalanceCheck.Text), 2));
                }
            }
            else if (this.documentTypes[this.typeIndex] == Formatter.Correction)
            {
                this.MultiplyInto(this.textBalanceAmount, this.textQuantity, this.textBalanceCheck);
                num2 = this.formatter.ToDouble(this.textLineTotal.Text);
                num3 = this.formatter.ToDouble(this.textBalanceCheck.Text);
                flag4 = (num2.ToString(StringTable.Get(-371549110)) == num3.ToString(StringTable.Get(-371549110)));
                if (!flag4)
                {
                    this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371557915)), this.textLineTotal.Text, this.textBalanceCheck.Text, this.formatter.FormatNumber(this.formatter.ToDouble(this.textLineTotal.Text) - this.formatter.ToDouble(this.textBalanceCheck.Text), 2));
                }
            }
            return flag4;
        }
        private bool ValidateSecondaryAccount()
        {
            return this.controller.FindByNumber(this.textSecondaryAccount, this.textSecondaryAccountHint);
        }
        private bool ShowSecondaryAccountLookup()
        {
            return this.controller.ShowErrorPrompt(this.textSecondaryAccount, this.textSecondaryAccountHint);
        }
        private bool OpenSecondaryAccountEditor()
        {
            new GroupDetailDialog(this, this.textSecondaryAccount, this.textSecondaryAccountHint);
            return true;
        }
        private bool ValidateSecondaryAccountName()
        {
            return this.controller.FindByReference(this.textSecondaryAccountName, this.textSecondaryAccountNameHint);
        }
        private bool ShowSecondaryAccountNameLookup()
        {
            return this.controller.ShowAlertPrompt(this.textSecondaryAccountName, this.textSecondaryAccountNameHint);
        }
        private bool OpenSecondaryAccountNameEditor()
        {
            new RecordEditWindow13(this, this.textSecondaryAccountName, this.textSecondaryAccountNameHint);
            return true;
        }
        private bool ValidateSecondaryFeeAccount()
        {
            return this.controller.FindByCode(this.textSecondaryFeeAccount, this.textSecondaryFeeAccountName);
        }
        private bool ShowSecondaryFeeAccountLookup()
        {
            return this.controller.ShowWarningPrompt(this.textSecondaryFeeAccount, this.textSecondaryFeeAccountName);
        }
        private bool OpenSecondaryFeeAccountEditor()
        {
            new RecordEditWindow11(this, this.textSecondaryFeeAccount, this.textSecondaryFeeAccountName);
            return true;
        }
        private bool ValidatePaymentAccount()
        {
            bool flag = this.textPaymentAccount.Text == string.Empty;
            if (!flag)
            {
                flag = this.controller.LookupAccountName(this.textDocumentNumber.Text, this.textPaymentAccount, this.textPaymentAccountName, false);
            }
            else
            {
                this.textPaymentAccountName.Text = string.Empty;
            }
            return flag;
        }
        private bool ShowPaymentAccountLookup()
        {
            return this.controller.ShowLinkedMessage(this.textDocumentNumber.Text, this.textPaymentAccount.Text, this.textPaymentAccount, this.textPaymentAccountName, false);
        }

        private bool OpenPaymentAccountEditor()
        {
            new RecordEditWindow18(this, this.textDocumentNumber.Text, this.textPaymentAccount, this.textPaymentAccountName, null, null, null);
            return true;
        }
        private bool ValidatePaymentAmount()
        {
            return true;
        }
        private bool ValidateSettlementAccount()
        {
            bool flag = this.textSettlementAccount.Text == string.Empty;
            if (!flag)
            {
                flag = this.controller.LookupAccountName(this.textDocumentNumber.Text, this.textSettlementAccount, this.textSettlementAccountName, false);
            }
            else
            {
                this.textSettlementAccountName.Text = string.Empty;
            }
            return flag;
        }
        private bool ShowSettlementAccountLookup()
        {
            return this.controller.ShowLinkedMessage(this.textDocumentNumber.Text, this.textSettlementAccount.Text, this.textSettlementAccount, this.textSettlementAccountName, false);
        }
        private bool OpenSettlementAccountEditor()
        {
            new RecordEditWindow18(this, this.textDocumentNumber.Text, this.textSettlementAccount, this.textSettlementAccountName, null, null, null);
            return true;
        }
        private bool ValidateSettlementAmount()
        {
            string text = this.textDocumentNumber.Text;
            string text3 = this.textProductCode.Text;
            this.queryService.CheckFieldEquals(text, null);
            string text2 = this.queryService.ReadFieldByKey(text, null);
            double num = this.formatter.ToDouble(this.textQuantity.Text);
            double num2 = this.formatter.ToDouble(this.textUnitPrice.Text);
            double num3 = this.formatter.ToDouble(this.textLineTotal.Text);
            double num4 = this.formatter.ToDouble(this.textBalanceCheck.Text);
            double num5 = this.formatter.ToDouble(this.textPaymentAmount.Text);
            double num6 = this.formatter.ToDouble(this.textSettlementAmount.Text);
            double num7 = this.formatter.ToDouble(this.textLineAmount.Text);
            double num8 = this.formatter.ToDouble(this.textBalanceAmount.Text);
            double debit = num7;
            double credit = num8;
            bool flag2 = formatter.RoundTo(debit, 2) == formatter.RoundTo(credit, 2);
            if (flag2)
            {
                string paymentSide = this.textPaymentSide.Text;
                string settlementSide = this.textSettlementSide.Text;
                if (text2 == text3)
                {
                    flag2 = true;
                }
                else if (formatter.RoundTo(num, 6) == formatter.RoundTo(num2, 6))
                {
                    flag2 = true;
                }
                else
                {
                    flag2 = (paymentSide == this.localizer.Translate(StringTable.Get(-371519453)) || (paymentSide == this.localizer.Translate(StringTable.Get(-371519468)) && settlementSide == this.localizer.Translate(StringTable.Get(-371519453))) || settlementSide == this.localizer.Translate(StringTable.Get(-371519468)));
                }
                if (flag2)
                {
                    if (this.documentType == Formatter.SalesInvoice)
                    {
                        debit = num3;
                        credit = num4;
                        if (paymentSide == this.localizer.Translate(StringTable.Get(-371519453)))
                        {
                            debit += num5;
                        }
                        else
                        {
                            credit += num5;
                        }
                        if (settlementSide == this.localizer.Translate(StringTable.Get(-371519453)))
                        {
                            debit += num6;
                        }
                        else
                        {
                            credit += num6;
                        }
                    }
                    else if (this.documentType == Formatter.PurchaseInvoice)
                    {
                        debit = num3;
                        credit = num4;
                        if (paymentSide == this.localizer.Translate(StringTable.Get(-371519453)))
                        {
                            debit += num5;
                        }
                        else
                        {
                            credit += num5;
                        }
                        if (settlementSide == this.localizer.Translate(StringTable.Get(-371519453)))
                        {
                            debit += num6;
                        }
                        else
                        {
                            credit += num6;
                        }
                    }
                    flag2 = (formatter.RoundTo(debit, 2) == formatter.RoundTo(credit, 2));
                    if (!flag2)
                    {
                        this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371518541)), this.formatter.FormatNumber(debit, 2), this.formatter.FormatNumber(credit, 2));
                    }
                }
                else
                {
                    this.controller.StatusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371518561));
                }
            }
            else
            {
                this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371518541)), this.formatter.FormatNumber(debit, 2), this.formatter.FormatNumber(credit, 2));
            }
            return flag2;
        }
        private void SwitchDocumentType_Click(object sender, RoutedEventArgs e)
        {
            string valueDate = this.textValueDate.Text;
            if (this.typeIndex == 3)
            {
                this.typeIndex = 0;
            }
            else
            {
                this.typeIndex++;
            }
            this.UpdateTitle();
            this.ClearFields();
            this.textValueDate.Text = valueDate;
            this.LoadDocument(this.textDocumentNumber.Text, this.dateCodes[this.typeIndex], string.Empty);
            this.controller.Fields[this.controller.IndexOfField(StringTable.Get(-371560390))].Validator = this.unitPriceValidators[this.typeIndex];
            this.labelUnitPrice.Text = this.unitPriceLabels[this.typeIndex];
        }
        private void LoadDocument(string docNumber, string docDate, string docRecord)
        {
            string tev = StringTable.Get(-371517742);

            string tfilter = StringTable.Get(-371487534);

            string t166_01 = this.queryService.ReadFieldByKey(docNumber, null);

            this.textMachineName.Text = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
            this.textComputerName.Text = Environment.MachineName;
            bool? isChecked = this.checkIsVatIncluded.IsChecked;
            bool topLeft = true;
            string t306_12;
            if (isChecked.GetValueOrDefault() == topLeft && isChecked != null)
            {
                t306_12 = string.Format(StringTable.Get(-371487662), StringTable.Get(-371486893), this.formatter.FormatDate(new DateTime(this.formatter.ToInt(this.businessYear), 1, 1)), StringTable.Get(-371486885));
            }
            else
            {
                t306_12 = string.Empty;
            }
            this.recordNumber = docRecord;
            if (this.editMode != EditMode.New)
            {
                this.lineNumber = (this.textReferenceCode.Text = this.request.GetValue(this.sourceKey == StringTable.Get(-371487633) ? StringTable.Get(-371564541) : StringTable.Get(-371557122)));
            }
            if (this.textCurrencyCode.Text == string.Empty)
            {
                this.textCurrencyCode.Text = this.queryService.SaveFieldPair(StringTable.Get(-371519061), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null);
            }
            MyQuery q = this.connection.AddQuery(string.Format(tev, t306_12), new List<QueryParameter>
            {
                new QueryParameter{Name=StringTable.Get(-371524298),Value=docNumber },new QueryParameter{Name=StringTable.Get(-371546905),Value=docDate },new QueryParameter{Name=StringTable.Get(-371523756),Value=docRecord }
            }, true);
            if (this.controller.Mode == EditMode.Modify)
            {
                if (this.documentTypes[this.typeIndex] == Formatter.SalesInvoice || this.documentTypes[this.typeIndex] == Formatter.PurchaseInvoice)
                {
                    if (this.sourceKey == StringTable.Get(-371487633))
                    {
                        this.lineNumber =this.request.GetValue(StringTable.Get(-371564541) );
                    }
                    else
                    {
                        this.lineNumber =this.request.GetValue(StringTable.Get(-371557122) );
                    }
                }
            }
            if (this.textCurrencyCode.Text == string.Empty)
            {
                this.textCurrencyCode.Text = this.queryService.SaveFieldPair(StringTable.Get(-371519061),(string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null);
            }
            if (q.Status)
            {
                if (this.textQuantity.Text == string.Empty && this.editMode == EditMode.New)
                {
                    this.textQuantity.Text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371587775)), 6);
                }
                if (this.textUnitPrice.Text == string.Empty && this.editMode == EditMode.New)
                {
                    this.textUnitPrice.Text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371587775)), 6);
                }
                string text;
                if (this.controller.Mode != EditMode.New)
                {
                    text = ((this.sourceKey == StringTable.Get(-371487633)) ? this.request.GetValue(StringTable.Get(-371586683)) : this.request.GetValue(StringTable.Get(-371549560)));
                }
                else
                {
                    bool? isChecked2 = this.checkTaxable.IsChecked;
                    if (isChecked2.GetValueOrDefault() == false && isChecked2 != null)
                    {
                        text = q.FieldGet(StringTable.Get(-371523656));
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }
                this.checkTaxable.IsChecked = new bool?(text != q.FieldGet(StringTable.Get(-371523656)));
                isChecked = this.checkTaxable.IsChecked;
                topLeft = true;
                if (isChecked.GetValueOrDefault() == topLeft && isChecked != null)
                {
                    if (this.textProductCode.Text == string.Empty)
                    {
                        this.textProductCode.Text = text;
                    }
                }
                else
                {
                    this.textProductCode.Text = q.FieldGet(StringTable.Get(-371523656));
                }
                if (t166_01 == q.FieldGet(StringTable.Get(-371523656)))
                {
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    if (isChecked.GetValueOrDefault() == topLeft && isChecked != null)
                    {
                        this.textQuantity.IsEnabled = true;
                        this.textUnitPrice.IsEnabled = true;
                    }
                    else
                    {
                        this.textQuantity.Text = this.formatter.FormatNumber(1.0, 6);
                        this.textUnitPrice.Text = this.formatter.FormatNumber(1.0, 6);
                        this.textPaymentAccount.Text = string.Empty;
                        this.textSettlementAccount.Text = string.Empty;
                        this.textPaymentAmount.Text = string.Empty;
                        this.textSettlementAmount.Text = string.Empty;
                        this.textPaymentSide.Text = string.Empty;
                        this.textSettlementSide.Text = string.Empty;
                    }
                    TextBox textBox = this.textPaymentAccount;

                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    textBox.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    TextBox textBox2 = this.textSettlementAccount;
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    textBox2.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    TextBox textBox3 = this.textPaymentAmount;
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    textBox3.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    TextBox textBox4 = this.textSettlementAmount;
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    textBox4.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    Button button = this.buttonPaymentAccountF1;
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    button.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    Button button2 = this.buttonSettlementAccountF1;
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    button2.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    Button button3 = this.buttonPaymentAccountF2;
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    button3.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    Button button4 = this.buttonSettlementAccountF2;
                    isChecked = this.checkTaxable.IsChecked;
                    topLeft = true;
                    button4.IsEnabled = (isChecked.GetValueOrDefault() == topLeft && isChecked != null);
                    double num = q.FieldGetDouble(StringTable.Get(-371523670)) - q.FieldGetDouble(StringTable.Get(-371558437));
                    this.textBalanceDue.Text = formatter.FormatNumber(num, 2);
                    if (this.textLineAmount.Text == string.Empty)
                    {
                        this.textLineAmount.Text = this.formatter.FormatNumber(num, 2);
                    }
                    if (this.textBalanceAmount.Text == string.Empty)
                    {
                        this.textBalanceAmount.Text = this.formatter.FormatNumber(num, 2);
                    }
                }
                else
                {
                    if (this.textQuantity.Text == string.Empty || this.formatter.ToDouble(this.textQuantity.Text) == 1.0)
                    {
                        isChecked = this.checkTaxable.IsChecked;
                        topLeft = false;
                        if (isChecked.GetValueOrDefault() == topLeft && isChecked != null)
                        {
                            this.textQuantity.Text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371587775)), 6);
                        }
                    }
                    double num = q.FieldGetDouble(StringTable.Get(-371523684)) - q.FieldGetDouble(StringTable.Get(-371558451));
                    this.textBalanceDue.Text = this.formatter.FormatNumber(num, 2);
                    if (this.textLineAmount.Text == string.Empty)
                    {
                        this.textLineAmount.Text = this.formatter.FormatNumber(num, 2);
                    }
                    if (this.textBalanceAmount.Text == string.Empty)
                    {
                        this.textBalanceAmount.Text = this.formatter.FormatNumber(num, 2);
                    }
                }
                this.textNetTotal.Text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371523684)), 2);
                this.textRemainder.Text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371523684)) - (q.FieldGetDouble(StringTable.Get(-371523684)) - q.FieldGetDouble(StringTable.Get(-371558451))), 2);
                if (this.editMode != EditMode.New)
                {
                    MyQuery q2 = this.connection.AddQuery(tfilter, new List<QueryParameter>
                    {
                        new QueryParameter{Name=StringTable.Get(-371525725),Value=docNumber },
                        new QueryParameter{Name=StringTable.Get(-371525681),Value=docDate },
                        new QueryParameter{Name=StringTable.Get(-371525711),Value=docRecord },
                        new QueryParameter{Name=StringTable.Get(-371564541),Value=lineNumber },
                        new QueryParameter{Name=StringTable.Get(-371563531),Value=StringTable.Get(-371551224) }
                    }, true);
                    if (q2.Status && q.FieldGet(StringTable.Get(-371523656)) != q2.FieldGet(StringTable.Get(-371586683)))
                    {
                        this.textProductCode.Text = q2.FieldGet(StringTable.Get(-371586683));
                        this.checkTaxable.IsChecked = new bool?(true);
                        this.textQuantity.IsEnabled = true;
                        this.textUnitPrice.IsEnabled = true;
                    }
                    q2.FreeQuery();
                }
                if (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice)
                {
                    string value = queryService.SaveRecordFields(StringTable.Get(-371512282), null, null, null);
                    string value2 = queryService.SaveRecordFields(StringTable.Get(-371512298), null, null, null);
                    string value3 = queryService.SaveRecordFields(StringTable.Get(-371512314), null, null, null);
                    string value4 = queryService.SaveRecordFields(StringTable.Get(-371512311), null, null, null);
                    if (this.textCreditAccount.Text == string.Empty)
                    {
                        this.textCreditAccount.Text = q.FieldGet(StringTable.Get(-371531540));
                    }
                    if (this.textDebitAccount.Text == string.Empty)
                    {
                        if (q.FieldGet(StringTable.Get(-371564707)) == StringTable.Get(-371546903))
                        {
                            this.textDebitAccount.Text = value;
                            if (this.textAccount.Text == string.Empty)
                            {
                                this.textAccount.Text = value3;
                            }
                        }
                        else
                        {
                            this.textDebitAccount.Text = value2;
                            if (this.textAccount.Text == string.Empty)
                            {
                                this.textAccount.Text = value4;
                            }
                        }
                    }
                }
                else if (this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt)
                {
                    string value5 = queryService.SaveRecordFields(StringTable.Get(-371511304), null, null, null);
                    string value6 = queryService.SaveRecordFields(StringTable.Get(-371511320), null, null, null);
                    string value7 = queryService.SaveRecordFields(StringTable.Get(-371511336), null, null, null);
                    string value8 = queryService.SaveRecordFields(StringTable.Get(-371511349), null, null, null);
                    if (this.textDebitAccount.Text == string.Empty)
                    {
                        this.textDebitAccount.Text = q.FieldGet(StringTable.Get(-371531554));
                    }
                    if (this.textCreditAccount.Text == string.Empty)
                    {
                        if (q.FieldGet(StringTable.Get(-371564707)) == StringTable.Get(-371546903))
                        {
                            this.textCreditAccount.Text = value5;
                            if (this.textAccount.Text == string.Empty)
                            {
                                this.textAccount.Text = value7;
                            }
                        }
                        else
                        {
                            this.textCreditAccount.Text = value6;
                            if (this.textAccount.Text == string.Empty)
                            {
                                this.textAccount.Text = value8;
                            }
                        }
                    }
                }
                else if (this.documentTypes[this.typeIndex] == Formatter.InventoryCount)
                {
                    string value9 = queryService.SaveRecordFields(StringTable.Get(-371512298), null, null, null);
                    string value10 = queryService.SaveRecordFields(StringTable.Get(-371512311), null, null, null);
                    if (this.textDebitAccount.Text == string.Empty)
                    {
                        this.textDebitAccount.Text = value9;
                        if (this.textAccount.Text == string.Empty)
                        {
                            this.textAccount.Text = value10;
                        }
                    }
                }
                else if (this.documentTypes[this.typeIndex] == Formatter.Correction)
                {
                    string value11 = queryService.SaveRecordFields(StringTable.Get(-371511320), null, null, null);
                    string value12 = queryService.SaveRecordFields(StringTable.Get(-371511349), null, null, null);
                    if (this.textCreditAccount.Text == string.Empty)
                    {
                        this.textCreditAccount.Text = value11;
                        if (this.textAccount.Text == string.Empty)
                        {
                            this.textAccount.Text = value12;
                        }
                    }
                }
            }
            q.FreeQuery();
            if (this.summaryRequest != null)
            {
                string message = string.Format(StringTable.Get(-371512115), this.textDocumentNumber.Text, this.textDescription.Text.Replace(StringTable.Get(-371553918), string.Empty));
                this.summaryRequest.SetValue(StringTable.Get(-371512239), message);
            }
            this.RefreshNames();
        }
        private void RefreshNames()
        {
            string text;
            this.textDocumentNumberHint.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.textDocumentNumber.Text, StringTable.Get(-371555588), null);
            this.textDateHint.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371562916), StringTable.Get(-371562893), this.textDate.Text, StringTable.Get(-371544354), null);
            this.queryService.TryGetFieldValue(this.textDocumentNumber.Text, this.textAccount.Text, out text);
            this.textAccountName.Text = text;
            this.queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, this.textDebitAccount.Text, out text, null);
            this.textDebitAccountName.Text = text;
            this.textTaxAccountName.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), this.textTaxAccount.Text, StringTable.Get(-371541579), null);
            this.textFeeAccountName.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), this.textFeeAccount.Text, StringTable.Get(-371541631), null);
            this.textDiscountAccountName.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), this.textDiscountAccount.Text, StringTable.Get(-371541667), null);
            this.queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, this.textCreditAccount.Text, out text, null);
            this.textCreditAccountName.Text = text;
            this.textSecondaryAccountHint.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), this.textSecondaryAccount.Text, StringTable.Get(-371541579), null);
            this.textSecondaryAccountNameHint.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), this.textSecondaryAccountName.Text, StringTable.Get(-371541631), null);
            this.textSecondaryFeeAccountName.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), this.textSecondaryFeeAccount.Text, StringTable.Get(-371541667), null);
            this.queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, this.textPaymentAccount.Text, out text, null);
            this.textPaymentAccountName.Text = text;
            this.queryService.TryGetFieldWithTransaction(this.textDocumentNumber.Text, this.textSettlementAccount.Text, out text, null);
            this.textSettlementAccountName.Text = text;
        }
        private void CheckShowDetails_Click(object sender, RoutedEventArgs e)
        {
            bool? isChecked = this.checkShowDetails.IsChecked;
            bool topLeft = false;
            if (isChecked.GetValueOrDefault() == topLeft && isChecked != null)
            {
                this.textTaxAccount.Text = string.Empty;
                this.textTaxAccountName.Text = string.Empty;
                this.textFeeAccount.Text = string.Empty;
                this.textFeeAccountName.Text = string.Empty;
                this.textDiscountAccount.Text = string.Empty;
                this.textDiscountAccountName.Text = string.Empty;
                this.textSecondaryAccount.Text = string.Empty;
                this.textSecondaryAccountHint.Text = string.Empty;
                this.textSecondaryAccountName.Text = string.Empty;
                this.textSecondaryAccountNameHint.Text = string.Empty;
                this.textSecondaryFeeAccount.Text = string.Empty;
                this.textSecondaryFeeAccountName.Text = string.Empty;
            }
            QueryService service = this.queryService;
            string key = StringTable.Get(-371518636);
            string user = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
            isChecked = this.checkShowDetails.IsChecked;
            topLeft = true;
            service.SaveFieldPair(key, user, (isChecked.GetValueOrDefault() == topLeft && isChecked != null) ? StringTable.Get(-371548322) : StringTable.Get(-371548330), null);
        }
        private void UpdateTitle()
        {
            string message;
            switch (this.editMode)
            {
                case EditMode.New:
                    message = this.localizer.Translate(StringTable.Get(-371466609));
                    break;
                case EditMode.Modify: // Módosítás
                    message = this.localizer.Translate(StringTable.Get(-371466640));
                    break;
                default:// Törlés
                    message = this.localizer.Translate(StringTable.Get(-371466651));
                    break;
            }
            this.Title = this.localizer.Translate(StringTable.Get(-371487633)) + StringTable.Get(-371551719) + this.typeTitles[this.typeIndex] + StringTable.Get(-371551719) + message;
            this.textDate.Text = this.dateCodes[this.typeIndex];
            this.textDateHint.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371562916), StringTable.Get(-371562893), this.textDate.Text, StringTable.Get(-371544354), null);
        }
        private bool ValidateAsQuantity()
        {
            return true;
        }
        private bool ValidateAsUnitPrice()
        {
            return true;
        }
        private string ReadLineValue(int lineType, string field)
        {
            string text = string.Empty;
            MyQuery q = connection.AddQuery(StringTable.Get(-371487534), new List<QueryParameter>
            {
                new QueryParameter{Name=StringTable.Get(-371525725),Value=documentNumber },
                new QueryParameter{Name=StringTable.Get(-371525681),Value=dateCode },
                new QueryParameter{Name=StringTable.Get(-371525711),Value=recordNumber },
                new QueryParameter{Name=StringTable.Get(-371564541),Value=lineNumber },
                new QueryParameter{Name=StringTable.Get(-371563531),Value=lineType.ToString() }
            }, true);
            if (q.Status)
            {
                if (field == StringTable.Get(-371586793))
                {
                    text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371586793)), 2);
                }
                else if (field == StringTable.Get(-371586805))
                {
                    text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371586805)), 2);
                }
                else if (field == StringTable.Get(-371586779))
                {
                    if (q.FieldGetDouble(StringTable.Get(-371586779)) == 0.0)
                    {
                        text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371586791)), 2);
                    }
                    else
                    {
                        text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371586779)), 2);
                    }
                }
                else if (field == StringTable.Get(-371586791))
                {
                    if (q.FieldGetDouble(StringTable.Get(-371586791)) == 0.0)
                    {
                        text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371586779)), 2);
                    }
                    else
                    {
                        text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371586791)), 2);
                    }
                }
                else if (field == StringTable.Get(-371560390))
                {
                    text = this.formatter.FormatNumber(q.FieldGetDouble(StringTable.Get(-371560390)), 6);
                }
                else
                {
                    text = q.FieldGet(field);
                }
            }
            q.FreeQuery();
            return text;
        }
        private void ClearFields()
        {
            this.textRecordId.Text = string.Empty;
            this.textNote.Text = string.Empty;
            if (this.controller.Mode == EditMode.New)
            {
                this.recordNumber = string.Empty;
            }
            this.lineNumber = string.Empty;
            this.textNetTotal.Text = string.Empty;
            this.textBalanceDue.Text = string.Empty;
            this.textRemainder.Text = string.Empty;
            this.textQuantity.Text = string.Empty;
            this.textUnitPrice.Text = string.Empty;
            this.textPaymentNote.Text = string.Empty;
            this.textDebitAccount.Text = string.Empty;
            this.textDebitAccountName.Text = string.Empty;
            this.textLineAmount.Text = string.Empty;
            this.textLineTotal.Text = string.Empty;
            this.textTaxAccount.Text = string.Empty;
            this.textFeeAccount.Text = string.Empty;
            this.textDiscountAccount.Text = string.Empty;
            this.textCreditAccount.Text = string.Empty;
            this.textCreditAccountName.Text = string.Empty;
            this.textBalanceAmount.Text = string.Empty;
            this.textBalanceCheck.Text = string.Empty;
            this.textSecondaryAccount.Text = string.Empty;
            this.textSecondaryAccountName.Text = string.Empty;
            this.textSecondaryFeeAccount.Text = string.Empty;
            this.textPaymentAccount.Text = string.Empty;
            this.textPaymentAccountName.Text = string.Empty;
            this.textPaymentAmount.Text = string.Empty;
            this.textPaymentSide.Text = string.Empty;
            this.textSettlementAccount.Text = string.Empty;
            this.textSettlementAccountName.Text = string.Empty;
            this.textSettlementAmount.Text = string.Empty;
            this.textSettlementSide.Text = string.Empty;
        }
        private string GetRequestValue(string primaryKey, string alternateKey)
        {
            string text = string.Empty;
            if (this.sourceKey == StringTable.Get(-371487633))
            {
                text = request.GetValue(primaryKey);
            }
            else
            {
                text = request.GetValue(alternateKey);
            }
            return text;
        }
        private bool OnReady()
        {
            List<ShortcutBinding> shortcuts = new List<ShortcutBinding>()
            {
                new ShortcutBinding { Text = StringTable.Get(-371582528), Key = Key.F3 },
                new ShortcutBinding{  Text = StringTable.Get(-371479082), Key = Key.Escape}
            };
            this.summaryRequest = new ReportRequest(this, this.connection, (string)Formatter.GetGlobal(StringTable.Get(-371586104)), StringTable.Get(-371479076), StringTable.Get(-371511366), this.summaryPanel, false, shortcuts);
            this.labelQuantity.Text = localizer.Translate(StringTable.Get(-371586819));
            this.labelUnitPrice.Text = localizer.Translate(StringTable.Get(-371560390));
            this.checkShowDetails.IsChecked = new bool?(queryService.SaveFieldPair(StringTable.Get(-371518636), (string)Formatter.GetGlobal(StringTable.Get(-371586104)), string.Empty, null) == StringTable.Get(-371548322));
            this.textDate.IsEnabled = false;
            if (this.documentTypes[this.typeIndex] == Formatter.InventoryCount || this.documentTypes[this.typeIndex] == Formatter.Correction)
            {
                this.UpdateSummary();
            }
            else
            {
                this.labelQuantity.Text = localizer.Translate(StringTable.Get(-371511392));
                this.labelUnitPrice.Text = localizer.Translate(StringTable.Get(-371586819));
            }
            if (this.editMode != EditMode.New)
            {
                bool flag = this.textPaymentAccount.Text != string.Empty;
                this.textDocumentNumber.IsEnabled = false;
                this.buttonDocumentF1.IsEnabled = false;
                this.buttonDocumentF2.IsEnabled = false;
                this.buttonSave.IsEnabled = false;
                this.buttonCancel.IsEnabled = false;
                this.textDescription.IsEnabled = false;
                this.textReference.IsEnabled = false;
                this.textNote.IsEnabled = false;
                this.buttonNoteF1.IsEnabled = false;
                this.textPaymentAccount.IsEnabled = flag;
                this.buttonPaymentAccountF1.IsEnabled = flag;
                this.buttonPaymentAccountF2.IsEnabled = flag;
                this.textSettlementAccount.IsEnabled = flag;
                this.buttonSettlementAccountF1.IsEnabled = flag;
                this.buttonSettlementAccountF2.IsEnabled = flag;
                this.textPaymentAmount.IsEnabled = flag;
                this.textSettlementAmount.IsEnabled = flag;
                this.LoadDocument(this.documentNumber, this.dateCode, this.recordNumber);
                this.ValidateUnitPrice();
                this.ValidateLineAmount();
                this.ValidateBalanceAmount();
                if (this.editMode == EditMode.Delete)
                {
                    this.controller.SetFieldsEnabled(false);
                    this.checkIsVatIncluded.IsEnabled = false;
                    this.checkTaxable.IsEnabled = false;
                    this.checkDiscounted.IsEnabled = false;
                    this.buttonPrint.IsEnabled = false;
                    return true;
                }
            }
            return true;
        }
        private bool Save()
        {
            string t155_16 = StringTable.Get(-371518679);
            string t171_22 = StringTable.Get(-371571096);
            string diesel = StringTable.Get(-371560103);
            t171_rec t171_Rec = new t171_rec();
            string t136_01 = queryService.ReadFieldByKey(this.textDocumentNumber.Text, null);
            string t171_21 = this.textProductCode.Text;
            QueryOptions trans = this.connection.BeginTransaction();
            MyQuery q = this.connection.AddQuery(t155_16, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371517591), Value = this.textPaymentNote.Text } }, true, trans);
            if (!q.Status)
            {
                q.FieldPut(StringTable.Get(-371517591), this.textPaymentNote.Text);
                q.Insert(StringTable.Get(-371479939), trans);
            }
            q.FreeQuery();
            MyQuery q2 = this.connection.AddQuery(t171_22, new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371524298), Value = this.textDocumentNumber.Text }, new QueryParameter { Name = StringTable.Get(-371546905), Value = this.textDate.Text }, new QueryParameter { Name = StringTable.Get(-371523756), Value = this.recordNumber } }, true, trans);
            bool flag = q2.Status;
            if (flag)
            {
                t171_Rec.t171_01 = this.textDate.Text;
                t171_Rec.t171_02 = this.recordNumber;
                t171_Rec.t171_03 = this.controller.GetFieldString(StringTable.Get(-371551166));
                t171_Rec.t171_15 = this.controller.GetFieldString(StringTable.Get(-371586877));
                t171_Rec.t171_05 = formatter.DateToString(q2.FieldGetDate(StringTable.Get(-371546914)));
                t171_Rec.t171_06 = formatter.DateToString(q2.FieldGetDate(StringTable.Get(-371546944)));
                t171_Rec.t171_07 = formatter.DateToString(q2.FieldGetDate(StringTable.Get(-371546958)));
                t171_Rec.t171_08 = q2.FieldGet(StringTable.Get(-371523656));
                t171_Rec.t171_16 = q2.FieldGet(StringTable.Get(-371564707));
                t171_Rec.t171_17 = this.controller.GetFieldString(StringTable.Get(-371525725));
                t171_Rec.t171_21 = q2.FieldGet(StringTable.Get(-371570604));
                t171_Rec.t136_04 = this.controller.GetFieldDate(StringTable.Get(-371555533));
                t171_Rec.t136_06 = this.controller.GetFieldString(StringTable.Get(-371586891));
                t171_Rec.t136_13 = this.controller.GetFieldString(StringTable.Get(-371555462));
            }
            q2.FreeQuery();
            if (this.controller.Mode == EditMode.Modify || this.controller.Mode == EditMode.Delete)
            {
                flag = (this.connection.Execute(diesel, new List<QueryParameter>{
                    new QueryParameter { Name = StringTable.Get(-371525725), Value = t171_Rec.t171_17 },
                    new QueryParameter{Name=StringTable.Get(-371525681),Value= t171_Rec.t171_01},
                    new QueryParameter{Name= StringTable.Get(-371525711), Value=t171_Rec.t171_02},
                    new QueryParameter{Name= StringTable.Get(-371564541), Value=this.lineNumber},
                }, trans) >= 0);
            }
            if (flag)
            {
                int debitLineType = (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice || this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt) ? 1 : 15;
                int creditLineType = (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice || this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt) ? 3 : 16;
                if (this.editMode == EditMode.New)
                {
                    int value = this.invoiceController.NextSequenceNumber(t171_Rec.t171_17, t171_Rec.t171_01, t171_Rec.t171_02, trans);
                    this.lineNumber = this.formatter.PadNumber(value, 6);
                }
                string debitText = this.textCreditAccount.Text;
                if (this.textPaymentAccount.Text != string.Empty && this.textPaymentSide.Text == this.localizer.Translate(StringTable.Get(-371519468)))
                {
                    debitText = debitText + StringTable.Get(-371549532) + this.textPaymentAccount.Text;
                }
                if (this.textSettlementAccount.Text != string.Empty && this.textSettlementSide.Text == this.localizer.Translate(StringTable.Get(-371519468)))
                {
                    debitText = debitText + StringTable.Get(-371549532) + this.textSettlementAccount.Text;
                }
                if (debitText.Length > 26)
                {
                    debitText = debitText.Substring(0, 26);
                }
                this.invoiceController.BuildInvoiceLine(t171_Rec, t171_Rec.t171_01, t171_Rec.t171_02, t171_Rec.t136_04, this.documentTypes[this.typeIndex], debitLineType, StringTable.Get(-371548163), this.textDebitAccount.Text, debitText, this.formatter.ToDouble(this.textLineTotal.Text), 0.0, this.formatter.ToDouble(this.textLineAmount.Text), 0.0, t171_21, this.formatter.ToDouble(this.textQuantity.Text), this.formatter.ToDouble(this.textUnitPrice.Text), string.Empty, 0.0, string.Empty, 0.0, StringTable.Get(-371548330), this.formatter.ToInt(this.lineNumber), this.textTaxAccount.Text, this.textFeeAccount.Text, this.textDiscountAccount.Text, this.textPaymentNote.Text, this.textDescription.Text, this.textNote.Text, false, trans, false);
                string creditText = this.textDebitAccount.Text;
                if (this.textPaymentAccount.Text != string.Empty && this.textPaymentSide.Text == this.localizer.Translate(StringTable.Get(-371519453)))
                {
                    creditText = creditText + StringTable.Get(-371549532) + this.textPaymentAccount.Text;
                }
                if (this.textSettlementAccount.Text != string.Empty && this.textSettlementSide.Text == this.localizer.Translate(StringTable.Get(-371519453)))
                {
                    creditText = creditText + StringTable.Get(-371549532) + this.textSettlementAccount.Text;
                }
                if (creditText.Length > 26)
                {
                    creditText = creditText.Substring(0, 26);
                }
                this.invoiceController.BuildInvoiceLine(t171_Rec, t171_Rec.t171_01, t171_Rec.t171_02, t171_Rec.t136_04, this.documentTypes[this.typeIndex], creditLineType, StringTable.Get(-371549568), this.textCreditAccount.Text, creditText, 0.0, this.formatter.ToDouble(this.textBalanceCheck.Text), 0.0, this.formatter.ToDouble(this.textBalanceAmount.Text), t171_21, this.formatter.ToDouble(this.textQuantity.Text), this.formatter.ToDouble(this.textUnitPrice.Text), string.Empty, 0.0, string.Empty, 0.0, StringTable.Get(-371548330), this.formatter.ToInt(this.lineNumber), this.textSecondaryAccount.Text, this.textSecondaryAccountName.Text, this.textSecondaryFeeAccount.Text, this.textPaymentNote.Text, this.textDescription.Text, this.textNote.Text, false, trans, false);
                if (this.textPaymentAccount.Text != string.Empty)
                {
                    bool flag2 = this.textPaymentSide.Text == this.localizer.Translate(StringTable.Get(-371519453));
                    string text = this.textSettlementAccount.Text;
                    this.invoiceController.BuildInvoiceLine(t171_Rec, t171_Rec.t171_01, t171_Rec.t171_02, t171_Rec.t136_04, this.documentTypes[this.typeIndex], 9, flag2 ? StringTable.Get(-371548163) : StringTable.Get(-371549568), this.textPaymentAccount.Text, text, flag2 ? this.formatter.ToDouble(this.textPaymentAmount.Text) : 0.0, flag2 ? 0.0 : this.formatter.ToDouble(this.textPaymentAmount.Text), flag2 ? this.formatter.ToDouble(this.textPaymentAmount.Text) : 0.0, flag2 ? 0.0 : this.formatter.ToDouble(this.textPaymentAmount.Text), t136_01, 1.0, 1.0, string.Empty, 0.0, string.Empty, 0.0, StringTable.Get(-371548330), this.formatter.ToInt(this.lineNumber), flag2 ? this.textTaxAccount.Text : this.textSecondaryAccount.Text, flag2 ? this.textFeeAccount.Text : this.textSecondaryAccountName.Text, flag2 ? this.textDiscountAccount.Text : this.textSecondaryFeeAccount.Text, this.textPaymentNote.Text, this.textDescription.Text, this.textNote.Text, false, trans, false);
                }
                if (this.textSettlementAccount.Text != string.Empty)
                {
                    bool flag3 = this.textSettlementSide.Text == this.localizer.Translate(StringTable.Get(-371519453));
                    string text2 = this.textPaymentAccount.Text;
                    this.invoiceController.BuildInvoiceLine(t171_Rec, t171_Rec.t171_01, t171_Rec.t171_02, t171_Rec.t136_04, this.documentTypes[this.typeIndex], 10, flag3 ? StringTable.Get(-371548163) : StringTable.Get(-371549568), this.textSettlementAccount.Text, text2, flag3 ? this.formatter.ToDouble(this.textSettlementAmount.Text) : 0.0, flag3 ? 0.0 : this.formatter.ToDouble(this.textSettlementAmount.Text), flag3 ? this.formatter.ToDouble(this.textSettlementAmount.Text) : 0.0, flag3 ? 0.0 : this.formatter.ToDouble(this.textSettlementAmount.Text), t136_01, 1.0, 1.0, string.Empty, 0.0, string.Empty, 0.0, StringTable.Get(-371548330), this.formatter.ToInt(this.lineNumber), flag3 ? this.textTaxAccount.Text : this.textSecondaryAccount.Text, flag3 ? this.textFeeAccount.Text : this.textSecondaryAccountName.Text, flag3 ? this.textDiscountAccount.Text : this.textSecondaryFeeAccount.Text, this.textPaymentNote.Text, this.textDescription.Text, this.textNote.Text, false, trans, false);
                }
                if (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice || this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt)
                {
                    t171_Rec.t016_record = new List<t016_rec>();
                    t016_rec stockEntry = new t016_rec()
                    {
                        t016_01 = t171_Rec.t171_01,
                        t016_02 = t171_Rec.t171_02,
                        t016_03 = string.Empty,
                        t016_04 = this.textDescription.Text,
                        t016_05 = t171_Rec.t171_16,
                        t016_06 = this.formatter.ToDate(t171_Rec.t171_05),
                        t016_07 = this.formatter.ToDouble(this.textLineTotal.Text),
                        t016_08 = ((this.formatter.ToDate(t171_Rec.t171_05) - this.formatter.ToDate(t171_Rec.t171_07)).TotalDays > 0.0) ? (this.formatter.ToDate(t171_Rec.t171_05) - this.formatter.ToDate(t171_Rec.t171_07)).TotalDays : 0.0,
                        t016_09 = this.textProductCode.Text,
                        t016_10 = this.formatter.ToDouble(this.textQuantity.Text),
                        t016_11 = this.formatter.ToDouble(this.textLineAmount.Text),
                        t016_12 = this.textDocumentNumber.Text,
                        t016_13 = this.lineNumber,
                        t016_14 = this.documentTypes[this.typeIndex]
                    };
                    t171_Rec.t016_record.Add(stockEntry);
                    if (t136_01 != t171_21 || t171_21 != t171_Rec.t171_08)
                    {
                        if (this.documentTypes[this.typeIndex] == Formatter.OutgoingInvoice)
                        {
                            if (this.formatter.ToDouble(this.textPaymentAmount.Text) != 0.0)
                            {
                                t016_rec differenceEntry = new t016_rec()
                                {
                                    t016_01 = t171_Rec.t171_01,
                                    t016_02 = t171_Rec.t171_02,
                                    t016_03 = string.Empty,
                                    t016_04 = this.textDescription.Text,
                                    t016_05 = t171_Rec.t171_16,
                                    t016_06 = this.formatter.ToDate(t171_Rec.t171_05),
                                    t016_07 = ((this.formatter.ToDouble(this.textUnitPrice.Text) > this.formatter.ToDouble(this.textQuantity.Text)) ? this.formatter.ToDouble(this.textPaymentAmount.Text) : (this.formatter.ToDouble(this.textPaymentAmount.Text) * -1.0)),
                                    t016_08 = ((this.formatter.ToDate(t171_Rec.t171_05) - this.formatter.ToDate(t171_Rec.t171_07)).TotalDays > 0.0) ? (this.formatter.ToDate(t171_Rec.t171_05) - this.formatter.ToDate(t171_Rec.t171_07)).TotalDays : 0.0,
                                    t016_09 = t136_01,
                                    t016_10 = 1.0,
                                    t016_11 = ((this.formatter.ToDouble(this.textUnitPrice.Text) > this.formatter.ToDouble(this.textQuantity.Text)) ? this.formatter.ToDouble(this.textPaymentAmount.Text) : (this.formatter.ToDouble(this.textPaymentAmount.Text) * -1.0)),
                                    t016_12 = this.textDocumentNumber.Text,
                                    t016_13 = this.lineNumber,
                                    t016_14 = Formatter.ExchangeDifference
                                };
                                t171_Rec.t016_record.Add(differenceEntry);
                            }
                        }
                        else if (this.documentTypes[this.typeIndex] == Formatter.GoodsReceipt)
                        {
                            if (this.formatter.ToDouble(this.textPaymentAmount.Text) != 0.0)
                            {
                                t016_rec receiptEntry = new t016_rec();
                                receiptEntry.t016_01 = t171_Rec.t171_01;
                                receiptEntry.t016_02 = t171_Rec.t171_02;
                                receiptEntry.t016_03 = string.Empty;
                                receiptEntry.t016_04 = this.textDescription.Text;
                                receiptEntry.t016_05 = t171_Rec.t171_16;
                                receiptEntry.t016_06 = this.formatter.ToDate(t171_Rec.t171_05);
                                if (this.textSettlementAccount.Text != string.Empty)
                                {
                                    if (this.textSettlementAccount.Text[0] == '8')
                                    {
                                        receiptEntry.t016_07 = receiptEntry.t016_11 = this.formatter.ToDouble(this.textPaymentAmount.Text) * -1.0;
                                    }
                                    else
                                    {
                                        receiptEntry.t016_07 = receiptEntry.t016_11 = this.formatter.ToDouble(this.textPaymentAmount.Text);
                                    }
                                }
                                receiptEntry.t016_08 = ((this.formatter.ToDate(t171_Rec.t171_05) - this.formatter.ToDate(t171_Rec.t171_07)).TotalDays > 0.0) ? (this.formatter.ToDate(t171_Rec.t171_05) - this.formatter.ToDate(t171_Rec.t171_07)).TotalDays : 0.0;
                                receiptEntry.t016_09 = t136_01;
                                receiptEntry.t016_10 = 1.0;
                                receiptEntry.t016_12 = this.textDocumentNumber.Text;
                                receiptEntry.t016_13 = this.lineNumber;
                                receiptEntry.t016_14 = Formatter.ExchangeDifference;
                                t171_Rec.t016_record.Add(receiptEntry);
                            }
                        }
                    }
                }
                flag = this.invoiceController.SaveInvoiceRecord(t171_Rec, this.controller.Mode, false, false, trans);
                if (flag)
                {
                    if (this.request.Parent != null)
                    {
                        this.request.Parent.Saved = this.connection.Commit(trans);
                        if (this.request.Parent.Saved)
                        {
                            this.request.Parent.Refresh();
                        }
                    }
                    else
                    {
                        this.request.Saved = this.connection.Commit(trans);
                        if (this.request.Saved)
                        {
                            this.request.Refresh();
                        }
                    }
                    string message = string.Format(StringTable.Get(-371512115), this.textDocumentNumber.Text.Replace(StringTable.Get(-371553918), string.Empty), this.textDescription.Text.Replace(StringTable.Get(-371553918), string.Empty));
                    this.summaryRequest.SetValue(StringTable.Get(-371512239), message);
                }
                else
                {
                    this.connection.Rollback(trans);
                }
            }
            else
            {
                this.connection.Rollback(trans);
            }
            if (flag && this.editMode == EditMode.New)
            {
                this.ClearFields();
            }
            return flag && this.editMode != EditMode.New;
        }
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.ClearFields();
        }
    }
}
