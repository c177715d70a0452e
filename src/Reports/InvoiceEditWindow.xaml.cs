/*
 * Edits one record linking a parent item to an invoice line, in insert, update or delete mode,
 * through a DocumentController. The constructor reads key values from the ReportRequest and,
 * outside insert mode, opens the existing record. It then registers ten fields with the
 * controller, each with an initial value, a validator and sometimes an F1 handler.
 * InitializeFields, set as the controller's ReadyCheck, fills the description boxes and, outside
 * insert mode, locks the key inputs and loads invoice details. SaveRecord builds one t016_rec from
 * the boxes inside a transaction, and OnWindowClosed frees the record query that the constructor
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Shared;

namespace Reports {
    public sealed partial class InvoiceEditWindow : BaseWindow { // pénzügyi művelet tábla módosítás/beírás

        #region Global variables
        /// <summary>
        /// Assigned only in the constructor; its Mode, Parent and GetValue feed the loaded key
        /// fields, the window title and the commit-and-refresh step in SaveRecord.
        /// </summary>
        private readonly ReportRequest request; // parentForm
        /// <summary>
        /// Built after InitializeComponent; owns the field list, the edit mode and the status panel
        /// that validators write messages to.
        /// </summary>
        private DocumentController controller = null;
        /// <summary>
        /// Open query on the existing record outside insert mode; set to null when insert mode is
        /// used or the lookup fails, so every field initializer falls back to an empty string or 0.
        /// It stays open until OnWindowClosed because SaveRecord reads it again.
        /// </summary>
        private MyQuery currentRecord = null;

        private readonly ConfigStore configStore;
        private readonly Formatter formatter;
        private readonly MyConnect connection;
        private readonly QueryService queryService;
        private readonly Localizer localizer; // MyResourceManager
        /// <summary>
        /// The loaded key values are captured once in the constructor. Outside insert mode,
        /// InitializeFields and SaveRecord use them instead of the box texts, so editing a box
        /// cannot change which row is written.
        /// </summary>
        private string loadedName = string.Empty;
        private string loadedNumber = string.Empty;
        private string loadedLineKey = string.Empty;
        private string loadedCode = string.Empty;
        /// <summary>
        /// Outside insert mode this value is written back unchanged as t016_13 by SaveRecord.
        /// </summary>
        private string loadedRate = string.Empty; // Fixed_rate
        private string loadedSubCode = string.Empty;
        /// <summary>
        /// Supplies the exchange rate, the next sequence number and the two persistence steps of
        /// SaveRecord.
        /// </summary>
        private readonly InvoiceController invoiceController; // MyBusinessQuery
        #endregion Global variables

        /// <summary>
        /// The order of work matters here: key values and the existing record are read first, the
        /// XAML controls are then created, and only after that are fields registered against those
        /// controls.
        /// </summary>
        public InvoiceEditWindow(ReportRequest parentRequest) {
          this.formatter = new Formatter();
          this.configStore = new ConfigStore();
          this.connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
          this.queryService = new QueryService();
          this.localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
          this.invoiceController = new InvoiceController();

          if (parentRequest != null) { // parentForm
            this.request = parentRequest;
            this.Owner = parentRequest.OwnerWindow;
            if (parentRequest.Parent != null) {
              // Read from Parent in every mode, unlike the other key values.
              this.loadedCode = parentRequest.Parent.GetValue(StringTable.Get(-371524298));
            }
            // Update and delete read the row keys from the request itself, while the sub code
            // comes from Parent.
            if (parentRequest.Mode != EditMode.Insert) {
              this.loadedName = parentRequest.GetValue(StringTable.Get(-371523728));
              this.loadedNumber = parentRequest.GetValue(StringTable.Get(-371523742));
              this.loadedLineKey = parentRequest.GetValue(StringTable.Get(-371570838));
              this.loadedRate = parentRequest.GetValue(StringTable.Get(-371557528));
              this.loadedSubCode = parentRequest.Parent.GetValue(StringTable.Get(-371546891));

              // Opens the existing row by code, name, number and line key. When Status is false
              // the query is freed and dropped, so a missing row behaves like insert mode for the
              // initial values.
              this.currentRecord = this.queryService.OpenByFourFields(this.loadedCode, this.loadedName, this.loadedNumber, this.loadedLineKey);
              if (!this.currentRecord.Status) {
                this.currentRecord.FreeQuery();
                this.currentRecord = null;
              }
            } else {
              // In insert mode only the name is preset, taken from Parent under a different key
              // than the one used in the branch above.
              this.loadedName = parentRequest.Parent.GetValue(StringTable.Get(-371546905));
            }
          }
          // Must run before the controller is built, because the field registrations below pass
          // the XAML controls such as codeBox and statusPanel.
          this.InitializeComponent();

          // The three titles are picked by (int)Mode on the next line, so their order must match
          // the numeric values of EditMode. A mode value above 2 would be out of range.
          string[] modeTitles = new string[] {
            this.localizer.GetString(StringTable.Get(-371466609)),
            this.localizer.GetString(StringTable.Get(-371466640)),
            this.localizer.GetString(StringTable.Get(-371466651)) };
          this.Title = this.localizer.GetString(StringTable.Get(-371468381)) + StringTable.Get(-371551719) + modeTitles[(int)this.request.Mode];

          // ReadyCheck and SaveHandler hand control back to InitializeFields and SaveRecord, so
          // those two run when the controller chooses to call them.
          this.controller = new DocumentController(this) {
              DefaultText = String.Empty,
              Window = this,
              ReadyCheck = this.InitializeFields,
              Mode = this.request.Mode,
              SaveHandler = this.SaveRecord,
              StatusPanel = this.statusPanel,
              CloseButton = this.closeButton
          };

          // Each registration passes a field key, its initial value, the localized caption, format
          // arguments and a validator, followed by the label and input box. It can also pass an F1
          // binding to a lookup handler and a box that shows the looked-up description.
          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523698), this.loadedCode, this.localizer.GetString(StringTable.Get(-371523698)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), this.ValidateCode,  // 2x2 mező: egyik az azonosító, másik a beírt vagy keresésből visszatöltött adat megjelenítése
                                     this.codeLabel, this.codeBox, new List<KeyBinding> { new KeyBinding() {  // 1
                                       Key = System.Windows.Input.Key.F1, Button = this.codeLookupButton, Handler = this.LookupCode } }, this.codeNameBox));

          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523728), this.loadedName, this.localizer.GetString(StringTable.Get(-371523728)), StringTable.Get(-371555410), 2, 0, StringTable.Get(-371468394), this.ValidateName,
                                        this.nameLabel, this.nameBox, new List<KeyBinding> { new KeyBinding() {  // 2
                                          Key = System.Windows.Input.Key.F1, Button = this.nameLookupButton, Handler = this.LookupName } }, this.nameDetailBox));

          // This field's initial value is loadedNumber. Outside insert mode, InitializeFields
          // later overwrites subCodeBox with loadedSubCode.
          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546891), this.loadedNumber, this.localizer.GetString(StringTable.Get(-371546891)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), this.ValidateSubCode,
                                        this.subCodeLabel, this.subCodeBox, new List<KeyBinding> { new KeyBinding() {  // 3
                                          Key = System.Windows.Input.Key.F1, Button = this.subCodeButton, Handler = this.LookupSubCode } }));

          // Has no F1 binding, and its validator always accepts.
          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371557811), this.currentRecord != null ? this.currentRecord.FieldGet(StringTable.Get(-371557811)) : string.Empty, this.localizer.GetString(StringTable.Get(-371557811)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180),
                            this.ValidateStatus,
                            this.statusLabel, this.statusBox));

          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371557825), this.currentRecord != null ? this.currentRecord.FieldGet(StringTable.Get(-371557825)) : string.Empty, this.localizer.GetString(StringTable.Get(-371557825)), StringTable.Get(-371555410), 2, 0, StringTable.Get(-371468394), this.ValidateOwner, // pénznemtábla
                                        this.ownerLabel, this.ownerBox, new List<KeyBinding> { new KeyBinding() {  // 4
                                          Key = System.Windows.Input.Key.F1, Button = this.ownerLookupButton, Handler = this.LookupOwner } }, this.ownerNameBox));

          // The date is formatted from the record or left empty. Validation and the F1 calendar
          // come from the controller itself, and the binding has no Button.
          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523770), this.currentRecord != null ? this.formatter.FormatDate(this.currentRecord.FieldGetDate(StringTable.Get(-371523770))) : String.Empty,
                                        this.localizer.GetString(StringTable.Get(-371523770)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), this.controller.ValidateDate,
                                        this.dateLabel, this.dateBox, new List<KeyBinding> { new KeyBinding() {  // 5
                                          Key = System.Windows.Input.Key.F1, Handler = this.controller.ShowCalendar } }));

          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523782), this.currentRecord != null ? this.currentRecord.FieldGet(StringTable.Get(-371523782)) : string.Empty, this.localizer.GetString(StringTable.Get(-371523782)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371467791), this.ValidateGroup,
                                        this.groupLabel, this.groupBox, new List<KeyBinding> { new KeyBinding() {  // 6
                                          Key = System.Windows.Input.Key.F1, Button = this.groupLookupButton, Handler = this.LookupGroup } }, this.groupNameBox));

          // The F1 binding here is asynchronous: FetchRateAsync may replace the amount with a
          // fetched rate.
          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371557869), this.currentRecord != null ? this.currentRecord.FieldGetDouble(StringTable.Get(-371557869)) : 0, this.localizer.GetString(StringTable.Get(-371557869)), StringTable.Get(-371548330), 14, 6, StringTable.Get(-371467832), this.ValidateAmount,
                                    this.amountLabel, this.amountBox, new List<KeyBinding> { new KeyBinding() { Key = System.Windows.Input.Key.F1, AsyncHandler = this.FetchRateAsync } }));

          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523796), this.currentRecord != null ? this.currentRecord.FieldGetDouble(StringTable.Get(-371523796)) : 0, this.localizer.GetString(StringTable.Get(-371523796)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), this.ValidateTax,
                                    this.taxLabel, this.taxBox));

          // The validator for this field recomputes the value through CalculateDays instead of
          // checking it, so validating it refreshes daysBox.
          this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371557855), this.currentRecord != null ? this.currentRecord.FieldGetDouble(StringTable.Get(-371557855)) : 0, this.localizer.GetString(StringTable.Get(-371557855)), StringTable.Get(-371548330), 5, 0, StringTable.Get(-371468431), this.CalculateDays,
                                    this.daysLabel, this.daysBox));

          // Called only after all ten fields are added, so the controller activates with the
          // complete list.
          this.controller.Activate();
        }

        #region Myprivates
        /// <summary>
        /// Builds a named query parameter. Every caller in this window passes either an empty value
        /// or a box's current text.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value) {
          QueryParameter parameter = new QueryParameter();
          parameter.SetName(name);
          parameter.SetValue(value);
          return parameter;
        }

        /// <summary>
        /// Passes the field key, its current value, a query name, one parameter with an empty value
        /// and codeNameBox to CheckLookup, and returns CheckLookup's result as the field's
        /// validity. ValidateName and ValidateOwner follow the same pattern with their own keys and
        /// boxes.
        /// </summary>
        private bool ValidateCode() {
          return this.configStore.CheckLookup(this.controller, StringTable.Get(-371523698), this.controller.GetFieldValue(StringTable.Get(-371523698)), 3, ExecutionMode.Default, StringTable.Get(-371555577),
                              new List<QueryParameter>() { CreateParameter(StringTable.Get(-371555574), string.Empty) },
                                       StringTable.Get(-371555588), this.codeNameBox);
        }

        /// <summary>
        /// Opens a modal selection dialog bound to codeBox and codeNameBox. It returns true whether
        /// or not a row was chosen.
        /// </summary>
        private bool LookupCode() { // SearchPK
          LookupDialog codeDialog = new LookupDialog(StringTable.Get(-371488706), new List<TextInputHolder>() {
            new TextInputHolder() { Caption = StringTable.Get(-371555574), InputBox = this.codeBox },
            new TextInputHolder() { Caption = StringTable.Get(-371555588), InputBox = this.codeNameBox } }, DialogMode.Select) {
              Owner = this
          };
          codeDialog.ShowDialog();
          return true;
        }

        private bool ValidateName() {
          return this.configStore.CheckLookup(this.controller, StringTable.Get(-371523728), this.controller.GetFieldValue(StringTable.Get(-371523728)), 2, ExecutionMode.Default, StringTable.Get(-371562916),
                               new List<QueryParameter>() { CreateParameter(StringTable.Get(-371562893), string.Empty) },
                                        StringTable.Get(-371544354), this.nameDetailBox);
        }

        private bool LookupName() { // SearchPK
          LookupDialog nameDialog = new LookupDialog(StringTable.Get(-371468448), new List<TextInputHolder>() {
            new TextInputHolder() { Caption = StringTable.Get(-371562893), InputBox = this.nameBox },
            new TextInputHolder() { Caption = StringTable.Get(-371544354), InputBox = this.nameDetailBox } }, DialogMode.Select) {
              Owner = this
          };
          nameDialog.ShowDialog();
          return true;
        }

        /// <summary>
        /// Validation for the sub code field runs queries against the database. With numberBox
        /// empty, the save query's result column decides the outcome: 0 shows one message, 1
        /// fetches a number, and any other value shows a second message. Example: the save query
        /// returns 1 and the number query finds a row, so numberBox gets its number, the invoice
        /// details load and the method returns true. With numberBox already filled, only a result
        /// of 0 fails. Every failure clears the invoice boxes.
        /// </summary>
        private bool ValidateSubCode() { // melléklet rögzítése
          bool result = false;
          string code = this.codeBox.Text;
          string name = this.nameBox.Text;
          // numberBox is not a registered field; this method, LookupSubCode and InitializeFields
          // set it directly.
          string number = this.numberBox.Text; // ha a számla sorszáma nem üres, úgy módosítás van
          MyQuery saveQuery; // mostani melléklet rögzítése
          MyQuery numberQuery; // mostani legmagasabb számla sorszám lekérése
          string saveQueryName = StringTable.Get(-371468458);
          string numberQueryName = StringTable.Get(-371468554);
          if (number == string.Empty) {
            // Both branches run the same named query with code, name and the sub code text. Only
            // the handling of its result column differs.
            saveQuery = this.connection.AddQuery(saveQueryName, new List<QueryParameter> {
              CreateParameter(StringTable.Get(-371524298), code),
              CreateParameter(StringTable.Get(-371546905), name),
              CreateParameter(StringTable.Get(-371546891), this.subCodeBox.Text)
            }, true);
            if (saveQuery.FieldGetDouble(StringTable.Get(-371466351)) == 0) {
              this.controller.StatusPanel.MessageBlock.Text = this.localizer.GetString(StringTable.Get(-371468633));
              this.ClearInvoiceFields();
              result = false;
            } else if (saveQuery.FieldGetDouble(StringTable.Get(-371466351)) == 1) {
              // The number query runs only after the save query has returned 1, using the same
              // three parameters.
              numberQuery = this.connection.AddQuery(numberQueryName, new List<QueryParameter> {
                CreateParameter(StringTable.Get(-371524298), code),
                CreateParameter(StringTable.Get(-371546905), name),
                CreateParameter(StringTable.Get(-371546891), this.subCodeBox.Text) }, true);
              if (numberQuery.Status) {
                this.numberBox.Text = numberQuery.FieldGet(StringTable.Get(-371523756));
                this.LoadInvoiceDetails(code, name, this.numberBox.Text);
                result = true;
              } else {
                this.controller.StatusPanel.MessageBlock.Text = this.localizer.GetString(StringTable.Get(-371468651));
                this.ClearInvoiceFields();
                result = false;
              }
              // Freed on both outcomes of the Status check, before saveQuery is freed below.
              numberQuery.FreeQuery();
            } else {
              this.controller.StatusPanel.MessageBlock.Text = this.localizer.GetString(StringTable.Get(-371468651));
              this.ClearInvoiceFields();
              result = false;
            }
            saveQuery.FreeQuery();
          } else { // van számla sorszám, úgy módosítás van
            saveQuery = this.connection.AddQuery(saveQueryName, new List<QueryParameter> {
              CreateParameter(StringTable.Get(-371524298), code),
              CreateParameter(StringTable.Get(-371546905), name),
              CreateParameter(StringTable.Get(-371546891), this.subCodeBox.Text) }, true);
            if (saveQuery.FieldGetDouble(StringTable.Get(-371466351)) == 0) {
              this.controller.StatusPanel.MessageBlock.Text = this.localizer.GetString(StringTable.Get(-371468651));
              this.ClearInvoiceFields();
              result = false;
            } else result = true;
            saveQuery.FreeQuery();
          }

          return result;
        }

        /// <summary>
        /// Besides the invoice display boxes, this also empties the registered date, group, amount,
        /// tax and days fields. ownerBox and the description boxes are left as they are.
        /// </summary>
        private void ClearInvoiceFields() {
          this.numberBox.Text = string.Empty;
          this.descriptionBox.Text = string.Empty;
          this.rateBox.Text = string.Empty;
          this.baseBox.Text = string.Empty;
          this.currencyBox.Text = string.Empty;
          this.varianceBox.Text = string.Empty;
          this.issuedBox.Text = string.Empty;
          this.dateBox.Text = string.Empty;
          this.groupBox.Text = string.Empty;
          this.amountBox.Text = string.Empty;
          this.taxBox.Text = string.Empty;
          this.daysBox.Text = string.Empty;
        }

        /// <summary>
        /// Reads one invoice by code, name and number and copies its values into the display boxes.
        /// If Status is false nothing is changed, but the query is still freed at the end.
        /// </summary>
        private void LoadInvoiceDetails(string code, string name, string number) {
          MyQuery invoiceQuery = this.connection.AddQuery(StringTable.Get(-371468669), new List<QueryParameter> {
            CreateParameter(StringTable.Get(-371524298), code),
            CreateParameter(StringTable.Get(-371546905), name),
            CreateParameter(StringTable.Get(-371523756), number) }, true);
          if (invoiceQuery.Status) {
            // Looks up the own currency through ReadFieldByKey with the invoice's code column, for
            // the comparison below.
            string ownCurrency = this.queryService.ReadFieldByKey(invoiceQuery.FieldGet(StringTable.Get(-371524298)), null);
            this.numberBox.Text = invoiceQuery.FieldGet(StringTable.Get(-371523756));
            this.descriptionBox.Text = invoiceQuery.FieldGet(StringTable.Get(-371546817)); // számla név
            this.rateBox.Text = this.formatter.FormatNumber(invoiceQuery.FieldGetDouble(StringTable.Get(-371523670)), 2); // összesen
            this.baseBox.Text = this.formatter.FormatNumber(invoiceQuery.FieldGetDouble(StringTable.Get(-371523684)), 2); // fizetendő érték
            this.currencyBox.Text = invoiceQuery.FieldGet(StringTable.Get(-371523656)); // pénznem
            // When the invoice currency equals the own currency, variance is the first amount
            // column minus a third column and the rate box is forced to 1 with 6 decimals.
            // Example: columns 1000 and 400 give a variance of 600 at 2 decimals. Otherwise the
            // second amount column is used and amountBox keeps its value.
            if (ownCurrency == invoiceQuery.FieldGet(StringTable.Get(-371523656))) {
              this.varianceBox.Text = this.formatter.FormatNumber(invoiceQuery.FieldGetDouble(StringTable.Get(-371523670)) - invoiceQuery.FieldGetDouble(StringTable.Get(-371558437)), 2);
              this.amountBox.Text = this.formatter.FormatNumber(1, 6); // árfolyam
            } else {
              this.varianceBox.Text = this.formatter.FormatNumber(invoiceQuery.FieldGetDouble(StringTable.Get(-371523684)) - invoiceQuery.FieldGetDouble(StringTable.Get(-371558451)), 2);
            }
            this.issuedBox.Text = this.formatter.FormatDate(invoiceQuery.FieldGetDate(StringTable.Get(-371546958))); // fizetési határidő
            // Only in insert mode, and only when empty, is the tax box prefilled from the
            // variance, so a value typed by the user survives a reload.
            if (this.controller.Mode == EditMode.Insert && this.taxBox.Text == string.Empty) {
              this.taxBox.Text = this.varianceBox.Text;
            }
            // Owner and group are filled only when empty. The group takes the same column as
            // currencyBox, so after a reload it can hold the invoice's currency.
            if (this.ownerBox.Text == string.Empty) {
              this.ownerBox.Text = invoiceQuery.FieldGet(StringTable.Get(-371564707));
              this.ownerNameBox.Text = invoiceQuery.FieldGet(StringTable.Get(-371546972));
            }
            if (this.groupBox.Text == string.Empty) {
              this.groupBox.Text = invoiceQuery.FieldGet(StringTable.Get(-371523656));
              this.groupNameBox.Text = invoiceQuery.FieldGet(StringTable.Get(-371562417));
            }
          }
          invoiceQuery.FreeQuery();
        }

        /// <summary>
        /// Builds the filter for the sub code dialog from a format template. Before formatting, one
        /// string-table substring is removed from each input. When a sub code is present, the
        /// six-argument template is used and the sub code is wrapped by a second template;
        /// otherwise the four-argument one is used. In both templates the currency fills two slots.
        /// </summary>
        private bool LookupSubCode() {
          string code = this.codeBox.Text;
          string currency;
          string name = this.nameBox.Text;
          string subCode = this.subCodeBox.Text;
          // The currency comes from the code, not from the invoice, because no invoice is known
          // yet at this point.
          currency = this.queryService.ReadFieldByKey(code, null);
          string filter;
          if (subCode != string.Empty) {
            filter = string.Format(StringTable.Get(-371469871), code.Replace(StringTable.Get(-371553918), string.Empty),
                                              name.Replace(StringTable.Get(-371553918), string.Empty),
                                              currency.Replace(StringTable.Get(-371553918), string.Empty),
                                              string.Format(StringTable.Get(-371470026), subCode.Replace(StringTable.Get(-371553918), string.Empty)),
                                              currency.Replace(StringTable.Get(-371553918), string.Empty),
                                              string.Format(StringTable.Get(-371470026), subCode.Replace(StringTable.Get(-371553918), string.Empty)));
          } else {
            filter = string.Format(StringTable.Get(-371470043), code.Replace(StringTable.Get(-371553918), string.Empty),
                                              name.Replace(StringTable.Get(-371553918), string.Empty),
                                              currency.Replace(StringTable.Get(-371553918), string.Empty),
                                              currency.Replace(StringTable.Get(-371553918), string.Empty));
          }
          LookupDialog subCodeDialog = new LookupDialog(StringTable.Get(-371486909), new List<TextInputHolder>() {
            new TextInputHolder() { Caption = StringTable.Get(-371523756), InputBox = this.numberBox },
            new TextInputHolder() { Caption = StringTable.Get(-371546891), InputBox = this.subCodeBox } },
            filter, DialogMode.Select) { Owner = this };
          subCodeDialog.ShowDialog();
          // Loads details whenever numberBox is non-empty after the dialog closes, including a
          // number that was already there before the dialog opened.
          if (this.numberBox.Text != string.Empty) this.LoadInvoiceDetails(code, name, this.numberBox.Text);
          return true;
        }

        /// <summary>
        /// Always accepts; ValidateTax below does the same.
        /// </summary>
        private bool ValidateStatus() {
          return true;
        }

        /// <summary>
        /// Same pattern as ValidateCode, using the owner key and ownerNameBox.
        /// </summary>
        private bool ValidateOwner() {
          return this.configStore.CheckLookup(this.controller, StringTable.Get(-371557825), this.controller.GetFieldValue(StringTable.Get(-371557825)), 2, ExecutionMode.Default, StringTable.Get(-371479895),
                               new List<QueryParameter>() { CreateParameter(StringTable.Get(-371565326), string.Empty) },
                                        StringTable.Get(-371546972), this.ownerNameBox);
        }

        /// <summary>
        /// Modal selection bound to ownerBox and ownerNameBox; returns true in every case.
        /// </summary>
        private bool LookupOwner() { // SearchPK
          LookupDialog ownerDialog = new LookupDialog(StringTable.Get(-371470189), new List<TextInputHolder>() {
            new TextInputHolder() { Caption = StringTable.Get(-371565326), InputBox = this.ownerBox },
            new TextInputHolder() { Caption = StringTable.Get(-371546972), InputBox = this.ownerNameBox } }, DialogMode.Select) {
              Owner = this
          };
          ownerDialog.ShowDialog();
          return true;
        }

        /// <summary>
        /// Unlike the other lookups, this one passes ExecutionMode.Optional to CheckLookup.
        /// </summary>
        private bool ValidateGroup() {
          return this.configStore.CheckLookup(this.controller, StringTable.Get(-371523782), this.controller.GetFieldValue(StringTable.Get(-371523782)), 3, ExecutionMode.Optional,
                               StringTable.Get(-371478104),
                               new List<QueryParameter>() { CreateParameter(StringTable.Get(-371562403), string.Empty) },
                                        StringTable.Get(-371562417), this.groupNameBox);
        }

        /// <summary>
        /// Modal selection bound to groupBox and groupNameBox; returns true in every case.
        /// </summary>
        private bool LookupGroup() { // SearchPK
          LookupDialog groupDialog = new LookupDialog(StringTable.Get(-371467984), new List<TextInputHolder>() {
            new TextInputHolder() { Caption = StringTable.Get(-371562403), InputBox = this.groupBox },
            new TextInputHolder() { Caption = StringTable.Get(-371562417), InputBox = this.groupNameBox } }, DialogMode.Select) {
              Owner = this
          };
          groupDialog.ShowDialog();
          return true;
        }

        /// <summary>
        /// Delegates to the controller's CheckValues, so the amount field is only valid when that
        /// check passes.
        /// </summary>
        private bool ValidateAmount() {
            return this.controller.CheckValues();
        }

        /// <summary>
        /// Asks for a rate using groupBox and the date field's value. An empty result leaves
        /// amountBox unchanged, and the method returns true either way.
        /// </summary>
        private async Task<bool> FetchRateAsync() {
          string retString = await this.invoiceController.GetExchangeRateAsync(this.groupBox.Text, this.controller.GetFieldDate(StringTable.Get(-371523770)));
          if (retString != string.Empty) this.amountBox.Text = retString;
          return true;
        }

        private bool ValidateTax() {
          return true;
        }

        /// <summary>
        /// Days are the date field minus the issued date, so the result is negative when the date
        /// comes first. Example: issued on day 10 and dated day 25 of the same month gives 15,
        /// formatted with 0 decimals. If either date is invalid, daysBox is left unchanged. The
        /// method always returns true.
        /// </summary>
        private bool CalculateDays() {
          System.DateTime ret = this.formatter.ParseDate(this.issuedBox.Text);
          System.DateTime net = this.formatter.ParseDate(this.dateBox.Text);

          if (this.formatter.IsValidDate(ret) && this.formatter.IsValidDate(net)) {
            double resd = (net - ret).TotalDays;
            this.daysBox.Text = this.formatter.FormatNumber(resd, 0);
          }
          return true;
        }

        /// <summary>
        /// Each description box is rebuilt from its lookup table and the current key text, in every
        /// mode.
        /// </summary>
        private bool InitializeFields() {
          this.codeNameBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.codeBox.Text, StringTable.Get(-371555588), null);
          this.nameDetailBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371562916), StringTable.Get(-371562893), this.nameBox.Text, StringTable.Get(-371544354), null);
          this.ownerNameBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371479895), StringTable.Get(-371565326), this.ownerBox.Text, StringTable.Get(-371546972), null);
          this.groupNameBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371478104), StringTable.Get(-371562403), this.groupBox.Text, StringTable.Get(-371562417), null);
          // Outside insert mode the key inputs and their lookup buttons are disabled so the row
          // identity stays fixed. The invoice details are loaded from the captured values, and
          // delete mode then calls Activate(false).
          if (this.controller.Mode != EditMode.Insert) {
            this.numberBox.Text = this.loadedNumber;
            this.codeBox.IsEnabled = false;
            this.codeLookupButton.IsEnabled = false;
            this.nameBox.IsEnabled = false;
            this.nameLookupButton.IsEnabled = false;
            this.subCodeBox.IsEnabled = false;
            this.subCodeBox.Text = this.loadedSubCode;
            this.subCodeButton.IsEnabled = false;
            this.LoadInvoiceDetails(this.loadedCode, this.loadedName, this.loadedNumber);
            if (this.controller.Mode == EditMode.Delete) this.controller.Activate(false);
          }
          return true;
        }

        /// <summary>
        /// Runs one transaction. Outside insert mode the keys come from the loaded values; in
        /// insert mode they come from the boxes and the line key is empty. Tax rows are written
        /// first, balance entries are written only if that succeeds, and both failure paths roll
        /// back.
        /// </summary>
        private bool SaveRecord() {
          bool retB = false;
          QueryOptions transaction = this.connection.BeginTransaction();
          try {
            List<t016_rec> listQ2 = new List<t016_rec>();
            t016_rec rec2 = new t016_rec();
            if (this.controller.Mode != EditMode.Insert) {
              rec2.t016_12 = this.loadedCode;
              rec2.t016_01 = this.loadedName;
              rec2.t016_02 = this.loadedNumber;
              rec2.t016_03 = this.loadedLineKey; // ez csak a módosításnál kell
            } else {
              rec2.t016_12 = this.codeBox.Text;
              rec2.t016_01 = this.nameBox.Text;
              rec2.t016_02 = this.numberBox.Text;
              rec2.t016_03 = string.Empty; // ez csak a módosításnál kell
            }
            rec2.t016_04 = this.statusBox.Text;
            rec2.t016_05 = this.ownerBox.Text;
            rec2.t016_06 = this.formatter.ParseDate(this.dateBox.Text);
            // Stores tax times amount. Example: a tax of 100 and an amount of 1.5 give 150; the
            // tax is also stored unscaled in t016_11.
            rec2.t016_07 = this.formatter.ParseNumber(this.taxBox.Text) * this.formatter.ParseNumber(this.amountBox.Text);
            rec2.t016_11 = this.formatter.ParseNumber(this.taxBox.Text);
            rec2.t016_08 = this.formatter.ParseNumber(this.daysBox.Text);
            rec2.t016_09 = this.groupBox.Text;
            rec2.t016_10 = this.formatter.ParseNumber(this.amountBox.Text);
            // In insert mode this takes the next sequence number, fetched within the same
            // transaction and padded to 6. Otherwise it keeps loadedRate.
            rec2.t016_13 = (this.controller.Mode == EditMode.Insert) ? this.formatter.PadNumber(
              this.invoiceController.NextSequenceNumber(this.codeBox.Text, this.nameBox.Text, this.numberBox.Text, transaction), 6) : this.loadedRate;
            // In insert mode this is Formatter.EmptyNumber. Otherwise it is read from
            // currentRecord, which must still be open at this point.
            rec2.t016_14 = (this.controller.Mode == EditMode.Insert) ? Formatter.EmptyNumber : this.currentRecord.FieldGetDouble(StringTable.Get(-371523810)); // actual_exchange_rate
            listQ2.Add(rec2);
            retB = this.invoiceController.PersistTaxRows(listQ2, this.controller.Mode, transaction);
            if (retB) {
              retB = this.invoiceController.WriteBalanceEntries(rec2.t016_12, rec2.t016_01, rec2.t016_02, transaction);
            }
            if (retB) {
              // The commit, the Saved flag and the parent refresh all sit inside this Parent
              // check. Refresh runs only when Commit reports success.
              if (this.request.Parent != null) {
                this.request.Parent.Saved = this.connection.Commit(transaction);
                if (this.request.Parent.Saved) this.request.Parent.Refresh();
              }
            } else this.connection.Rollback(transaction);
          } catch (Exception ex) {
            // Any exception rolls back and logs its message. The method then returns whatever retB
            // held when the exception was thrown.
            this.connection.Rollback(transaction);
            BufferedFile.Log(StringTable.Get(-371470183) + ex.Message);
          }
          return retB;
        }

        /// <summary>
        /// Frees the query opened in the constructor, which had to stay open for SaveRecord.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e) { // this is the Window's close event
          if (this.currentRecord != null) {
            this.currentRecord.FreeQuery();
          }
        }
        #endregion Myprivates
    }
}
