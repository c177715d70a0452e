/*
 * This WPF window adds, modifies or deletes one record, as selected by the mode of the
 * ReportRequest passed to the constructor. Outside Add mode the constructor loads the record by
 * three values taken from the request. InitializeFields then registers every input box with a
 * DocumentController, together with its validator, lookup key bindings and note box. The
 * controller is given LoadForm as its InitHandler and SaveForm as its Save handler. The validators
 * share state through the text boxes: whether the state box matches the value ReadFieldByKey
 * returns for the key decides whether the amount is typed directly or computed as percent times
 * balance. SaveForm writes every field inside one connection transaction and commits it or rolls
 * it back, while Delete mode runs three delete statements and a log entry in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using Shared;
namespace Reports
{
    public sealed partial class RecordEditorWindow6 : BaseWindow
    {
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Formatter formatter = new Formatter();
        /// <summary>
        /// The global is cast to MyConnect, so the constructor throws InvalidCastException if the
        /// global holds another type; a null global stays null.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private DocumentController controller;
        private readonly ReportRequest request;
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        /// <summary>
        /// These three values start empty and are set only in the constructor when the mode is not
        /// Add, so in Add mode kind and code stay empty.
        /// </summary>
        private readonly string recordKind = string.Empty;
        private readonly string recordCode = string.Empty, recordKey = string.Empty;
        /// <summary>
        /// record stays null in Add mode and when the lookup finds nothing; the field initialisers
        /// and LoadForm test for null to choose defaults and to lock the form. kinds is filled in
        /// LoadForm.
        /// </summary>
        private MyQuery record; private List<ListItem> kinds = new List<ListItem>();
        private readonly InvoiceController invoiceController = new InvoiceController();
        public RecordEditorWindow6(ReportRequest request)
        {
            if (request != null)
            {
                this.request = request;
                this.Owner = request.OwnerWindow;
                if (request.Mode != EditMode.Add)
                {
                    // The three identifying values come from the request, and the record is opened
                    // by key, kind and code.
                    recordKind = request.GetValue(StringTable.Get(-371546905));
                    recordCode = request.GetValue(StringTable.Get(-371523756));
                    recordKey = request.GetValue(StringTable.Get(-371524298));
                    record = queryService.OpenByThreeFields(recordKey, recordKind, recordCode);
                    // A query whose Status is false is freed at once and dropped, so every later
                    // record != null check falls back to empty or zero defaults.
                    if (record.Status == false)
                    {
                        record.FreeQuery();
                        record = null;
                    }
                }
                else if (request.Parent.Parent != null)
                {
                    // In Add mode the key is taken from the request's grandparent when one exists,
                    // so a new record starts with that key already in the key box.
                    recordKey = request.Parent.Parent.GetValue(StringTable.Get(-371555574));
                }
            }
            // InitializeComponent must run before InitializeFields, because the fields bind to the
            // named controls it creates. Show opens the window without blocking the caller.
            this.InitializeComponent();
            InitializeFields();
            this.Show();
        }
        private void InitializeFields()
        {
            // The title picks one of three translated words by the numeric value of request.Mode,
            // so mode values 0, 1 and 2 map to these entries in order; any other value throws
            // IndexOutOfRangeException.
            string[] titles = { this.localizer.Translate(StringTable.Get(-371466609)), this.localizer.Translate(StringTable.Get(-371466640)), this.localizer.Translate(StringTable.Get(-371466651)) };
            this.Title = this.localizer.Translate(StringTable.Get(-371523043)) + StringTable.Get(-371551719) + titles[(int)this.request.Mode];
            // The controller gets the window, the mode, the load and save handlers, the status
            // panel that validators write messages to, and the save button.
            this.controller = new DocumentController(this) { Context = string.Empty, Window = this, InitHandler = this.LoadForm, Mode = this.request.Mode, Save = this.SaveForm, StatusPanel = this.noteControl, SaveButton = this.saveButton };
            // The key field starts from recordKey rather than from the record, so in Add mode it
            // shows the key taken from the grandparent request. F1 and keyButton both open the key
            // lookup.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371524298), this.recordKey, this.localizer.Translate(StringTable.Get(-371524298)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), this.ValidateKey, this.keyLabel, this.keyBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = this.keyButton, Handler = this.ShowKeyLookup } }, this.keyNoteBox));
            // The name field starts empty and uses searchBox as its note box. SaveForm stores
            // searchBox.Text under this field's name, and LoadForm fills searchBox from the
            // record, so searchBox holds the stored value while nameBox shows the looked-up text.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546803), string.Empty, this.localizer.Translate(StringTable.Get(-371546803)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), this.ValidateName, this.nameLabel, this.nameBox, new List<KeyBinding>() {
                 new KeyBinding() { Key = Key.F1, Button = this.nameButton, Handler = this.ShowNameDetails },
                 new KeyBinding() { Key = Key.F2, Button = this.nameClearButton, Handler = this.AddName },
                 new KeyBinding() { Key = Key.F3, Button = this.nameLookupButton, Handler = this.ModifyName } }, this.searchBox));
            // The description is the one field here whose validator runs a query against the
            // connection in Add mode.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546891), this.record != null ? this.record.FieldGet(StringTable.Get(-371546891)) : string.Empty, this.localizer.Translate(StringTable.Get(-371546891)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), this.ValidateDescription, this.valueLabel, this.descriptionBox, null, null));
            // The start and end boxes use the plain text validator, and SaveForm stores their raw
            // text, not converted dates.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523840), this.record != null ? this.record.FieldGet(StringTable.Get(-371523840)) : string.Empty, this.localizer.Translate(StringTable.Get(-371523840)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), this.controller.ValidateText, this.startDateLabel, this.startDateBox, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371570604), this.record != null ? this.record.FieldGet(StringTable.Get(-371570604)) : string.Empty, this.localizer.Translate(StringTable.Get(-371570604)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), this.controller.ValidateText, this.endDateLabel, this.endDateBox, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371564707), this.record != null ? this.record.FieldGet(StringTable.Get(-371564707)) : string.Empty, this.localizer.Translate(StringTable.Get(-371564707)), StringTable.Get(-371555410), 2, 0, StringTable.Get(-371468394), this.ValidateType, this.typeLabel, this.typeBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = this.typeButton, Handler = this.ShowTypeLookup } }, this.typeNoteBox));
            // The three date fields show the stored dates through FormatDate. F1 opens the
            // controller's date picker with no button attached.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546914), this.record != null ? this.formatter.FormatDate(this.record.FieldGetDate(StringTable.Get(-371546914))) : string.Empty, this.localizer.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), this.ValidateOpenedDate, this.openedDateLabel, this.openedDateBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = this.controller.PickDate } }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546944), this.record != null ? this.formatter.FormatDate(this.record.FieldGetDate(StringTable.Get(-371546944))) : string.Empty, this.localizer.Translate(StringTable.Get(-371546944)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), this.ValidateReviewDate, this.reviewDateLabel, this.reviewDateBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = this.controller.PickDate } }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546958), this.record != null ? this.formatter.FormatDate(this.record.FieldGetDate(StringTable.Get(-371546958))) : string.Empty, this.localizer.Translate(StringTable.Get(-371546958)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), this.ValidateCloseDate, this.closeDateLabel, this.closeDateBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = this.controller.PickDate } }, null));
            // The state field's validator also switches the amount, percent and balance boxes
            // between their two editing layouts.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523656), this.record != null ? this.record.FieldGet(StringTable.Get(-371523656)) : string.Empty, this.localizer.Translate(StringTable.Get(-371523656)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371467791), this.ValidateState, this.stateLabel, this.stateBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = this.stateButton, Handler = this.ShowStateLookup } }, this.stateNoteBox));
            // The cast to FormController selects the CreateField overload that takes a double
            // start value. Amount and balance use 2 decimals and percent uses 6, which matches the
            // decimals SaveForm passes when it stores them.
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371523670), this.record != null ? this.record.FieldGetDouble(StringTable.Get(-371523670)) : 0d, this.localizer.Translate(StringTable.Get(-371523670)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), this.ValidateAmount, this.amountLabel, this.amountBox, null, null));
            // On percent, F1 runs an async handler that fills the box with an exchange rate
            // instead of opening a lookup.
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371587775), this.record != null ? this.record.FieldGetDouble(StringTable.Get(-371587775)) : 0d, this.localizer.Translate(StringTable.Get(-371587775)), StringTable.Get(-371548330), 14, 6, StringTable.Get(-371467832), this.ValidatePercent, this.percentLabel, this.percentBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = this.calculateButton, AsyncHandler = this.LoadRateAsync } }, null));
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371523684), this.record != null ? this.record.FieldGetDouble(StringTable.Get(-371523684)) : 0d, this.localizer.Translate(StringTable.Get(-371523684)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), this.ValidateBalance, this.balanceLabel, this.balanceBox, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371558865), this.record != null ? this.record.FieldGet(StringTable.Get(-371558865)) : string.Empty, this.localizer.Translate(StringTable.Get(-371558865)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), this.controller.ValidateText, this.ownerLabel, this.ownerBox, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371549524), this.record != null ? this.record.FieldGet(StringTable.Get(-371549524)) : string.Empty, this.localizer.Translate(StringTable.Get(-371549524)), StringTable.Get(-371555410), 30, 0, StringTable.Get(-371461208), this.controller.ValidateText, this.noteLabel, this.noteBox, null, null));
            // Activate runs only after every field has been added, so the controller sees the
            // complete list.
            this.controller.Activate();
        }
        /// <summary>
        /// Checks the typed key through ConfigStore.ValidateCode with length 3 and
        /// ExecutionMode.Required, passing one parameter whose value is empty and keyNoteBox to
        /// receive the description. The method returns the result of that call as the field's
        /// validity.
        /// </summary>
        private bool ValidateKey()
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371555574));
            parameter.SetValue(string.Empty);
            return this.configStore.ValidateCode(this.controller, StringTable.Get(-371524298), this.controller.GetText(StringTable.Get(-371524298)), 3, ExecutionMode.Required, StringTable.Get(-371555577), new List<QueryParameter>() { parameter }, StringTable.Get(-371555588), this.keyNoteBox);
        }
        /// <summary>
        /// Opens a modal lookup dialog holding keyBox, keyNoteBox and stateBox with their captions.
        /// It returns true whatever the user picks.
        /// </summary>
        private bool ShowKeyLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371488706), new List<TextInputHolder>() { new TextInputHolder() { Caption = StringTable.Get(-371555574), InputBox = this.keyBox }, new TextInputHolder() { InputBox = this.keyNoteBox, Caption = StringTable.Get(-371555588) }, new TextInputHolder() { InputBox = this.stateBox, Caption = StringTable.Get(-371549322) } }, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        /// <summary>
        /// Looks up the entry for the current key and searchBox text. When the query's Status is
        /// true, valueBox takes one of two columns: the first for kind index 0, the second for any
        /// other index.
        /// </summary>
        private bool ValidateName()
        {
            MyQuery mq = this.queryService.OpenByCodeAndLabel(this.keyBox.Text, this.searchBox.Text);
            bool r = mq.Status;
            if (r)
            {
                this.valueBox.Text = this.kindComboBox.SelectedIndex == 0 ? mq.FieldGet(StringTable.Get(-371531540)) : mq.FieldGet(StringTable.Get(-371531554));
                // The owner box is filled from the lookup only while it is blank, so an owner the
                // user has already typed is kept.
                if (this.ownerBox.Text.Trim() == string.Empty) { this.ownerBox.Text = mq.FieldGet(StringTable.Get(-371473868)); }
                this.controller.StatusPanel.MessageText.Text = string.Empty;
            }
            else
            {
                // When nothing is found the value is cleared and a translated message is shown.
                // The query's Status becomes the field's validity.
                this.valueBox.Text = string.Empty; this.controller.StatusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371523072));
            }
            // The query is freed on both paths before returning.
            mq.FreeQuery();
            return r;
        }
        /// <summary>
        /// The result comes from the detail dialog, but the value box is refreshed from a new
        /// lookup whether or not the dialog succeeded, because the dialog may have changed
        /// searchBox.
        /// </summary>
        private bool ShowNameDetails()
        {
            bool r = this.controller.ShowDetailDialog(this.keyBox.Text, this.nameBox.Text, this.searchBox, this.nameBox);
            MyQuery mq = this.queryService.OpenByCodeAndLabel(this.keyBox.Text, this.searchBox.Text);
            if (mq.Status) { this.valueBox.Text = this.kindComboBox.SelectedIndex == 0 ? mq.FieldGet(StringTable.Get(-371531540)) : mq.FieldGet(StringTable.Get(-371531554)); }
            mq.FreeQuery();
            return r;
        }
        /// <summary>
        /// Opens RecordEditWindow12 in Add mode with the current key and name text, giving it
        /// searchBox and nameBox to write into. The method returns true.
        /// </summary>
        private bool AddName()
        {
            new RecordEditWindow12(this, this.keyBox.Text, this.searchBox, this.nameBox, EditMode.Add, this.nameBox.Text);
            return true;
        }
        /// <summary>
        /// Modify opens the editor only when searchBox holds a value, but it returns true either
        /// way.
        /// </summary>
        private bool ModifyName()
        {
            if (this.searchBox.Text != string.Empty) { new RecordEditWindow12(this, this.keyBox.Text, this.searchBox, this.nameBox, EditMode.Modify, this.nameBox.Text); }
            return true;
        }
        /// <summary>
        /// Only Add mode does any work here. It runs a query with the key, the searchBox value, the
        /// description and a value from SaveRecordFields, and shows a translated note in statusBox
        /// when the query's Status is true, otherwise it clears statusBox. It returns true in every
        /// mode, so it informs the user without blocking the field.
        /// </summary>
        private bool ValidateDescription()
        {
            if (this.controller.Mode == EditMode.Add)
            {
                QueryParameter keyParameter = new QueryParameter();
                keyParameter.SetName(StringTable.Get(-371524298));
                keyParameter.SetValue(this.keyBox.Text);
                QueryParameter nameParameter = new QueryParameter();
                nameParameter.SetName(StringTable.Get(-371546803));
                nameParameter.SetValue(this.searchBox.Text);
                QueryParameter descriptionParameter = new QueryParameter();
                descriptionParameter.SetName(StringTable.Get(-371546891));
                descriptionParameter.SetValue(this.descriptionBox.Text);
                QueryParameter dateParameter = new QueryParameter();
                dateParameter.SetName(StringTable.Get(-371546914));
                dateParameter.SetValue(this.queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null));
                MyQuery mq = this.connection.AddQuery(StringTable.Get(-371515912), new List<QueryParameter>() { keyParameter, nameParameter, descriptionParameter, dateParameter }, true);
                if (mq.Status) { this.statusBox.Text = this.localizer.Translate(StringTable.Get(-371516031)); }
                else { this.statusBox.Text = string.Empty; }
                mq.FreeQuery();
            }
            return true;
        }
        /// <summary>
        /// Same pattern as ValidateKey, for the type code: length 2, required, with the description
        /// written into typeNoteBox.
        /// </summary>
        private bool ValidateType()
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371565326));
            parameter.SetValue(string.Empty);
            return this.configStore.ValidateCode(this.controller, StringTable.Get(-371564707), this.controller.GetText(StringTable.Get(-371564707)), 2, ExecutionMode.Required, StringTable.Get(-371479895), new List<QueryParameter>() { parameter }, StringTable.Get(-371546972), this.typeNoteBox);
        }
        /// <summary>
        /// Modal lookup for the type, holding typeBox, typeNoteBox and stateBox. It returns true.
        /// </summary>
        private bool ShowTypeLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371470189), new List<TextInputHolder>()
            { new TextInputHolder() { Caption = StringTable.Get(-371565326), InputBox = this.typeBox }, new TextInputHolder() { Caption = StringTable.Get(-371546972), InputBox = this.typeNoteBox }, new TextInputHolder() { Caption = StringTable.Get(-371549322), InputBox = this.stateBox } }, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        /// <summary>
        /// The opened date is required. After it passes, the age in days is truncated toward zero.
        /// For example, 400 days ago gives 400, which is more than 365, so a warning with 400 is
        /// shown, while 365.9 days gives 365 and no warning. The warning never changes the result.
        /// </summary>
        private bool ValidateOpenedDate()
        {
            bool r = this.controller.ValidateDate();
            if (r)
            {
                DateTime dt = this.controller.GetDate(StringTable.Get(-371546914)); int days = (int)(DateTime.Now - dt).TotalDays;
                if (days > 365 || days < -365) { this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371516035)), days); }
            }
            return r;
        }
        private bool ValidateReviewDate()
        {
            // The review date is optional, and the age warning is checked only when IsValidDate
            // accepts the date read back from the field.
            bool r = this.controller.ValidateOptionalDate();
            if (r)
            {
                DateTime dt = this.controller.GetDate(StringTable.Get(-371546944));
                if (this.formatter.IsValidDate(dt))
                {
                    int days = (int)(DateTime.Now - dt).TotalDays;
                    if (days > 365 || days < -365) { this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371516035)), days); }
                }
            }
            return r;
        }
        /// <summary>
        /// The close date follows the same optional-date and age-warning rule as the review date.
        /// </summary>
        private bool ValidateCloseDate()
        {
            bool r = this.controller.ValidateOptionalDate();
            if (r)
            {
                DateTime dt = this.controller.GetDate(StringTable.Get(-371546958));
                if (this.formatter.IsValidDate(dt))
                {
                    int days = (int)(DateTime.Now - dt).TotalDays;
                    if (days > 365 || days < -365) { this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371516035)), days); }
                }
            }
            return r;
        }
        private bool ValidateState()
        {
            // ReadFieldByKey returns the value that the state is compared with below. It is read
            // before the state box is rewritten.
            string defaultCurrency = this.queryService.ReadFieldByKey(this.keyBox.Text, null);
            // Three specific entries are replaced by other codes before validation, so the code
            // checked and saved is the replacement.
            if (this.stateBox.Text == StringTable.Get(-371588832)) { this.stateBox.Text = StringTable.Get(-371466956); }
            else if (this.stateBox.Text == StringTable.Get(-371562254)) { this.stateBox.Text = StringTable.Get(-371539712); }
            else if (this.stateBox.Text == StringTable.Get(-371516056)) { this.stateBox.Text = StringTable.Get(-371516080); }

            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371562403));
            parameter.SetValue(string.Empty);
            // The state is optional (ExecutionMode.Optional, length 3), with its description
            // written into stateNoteBox.
            bool r = this.configStore.ValidateCode(this.controller, StringTable.Get(-371523656), this.controller.GetText(StringTable.Get(-371523656)), 3, ExecutionMode.Optional, StringTable.Get(-371478104), new List<QueryParameter>() { parameter }, StringTable.Get(-371562417), this.stateNoteBox);
            if (r)
            {
                // A state that differs from defaultCurrency makes the amount read-only and opens
                // percent, balance and the calculate button. Focus goes to percent, and the
                // controller's active field is set to the balance field.
                if (defaultCurrency != this.stateBox.Text)
                {
                    this.amountBox.IsReadOnly = true; this.percentBox.IsReadOnly = false; this.percentBox.IsTabStop = true;
                    this.percentBox.IsEnabled = true; this.calculateButton.IsEnabled = true;
                    this.balanceBox.IsEnabled = true; this.percentBox.Focus();
                    this.controller.ActiveField = this.controller.FindField(StringTable.Get(-371523684));
                }
                else
                {
                    // A state equal to defaultCurrency forces percent to 1 with 6 decimals and
                    // copies the amount into balance. For example, an amount of 250.00 gives a
                    // balance of 250.00 at percent 1.000000, so ValidateBalance's product stays
                    // 250.
                    this.percentBox.Text = this.formatter.FormatNumber(1, 6);
                    this.controller.SetNumber(StringTable.Get(-371523684), this.controller.GetDouble(StringTable.Get(-371523670)), 2);
                    this.amountBox.IsEnabled = true; this.calculateButton.IsEnabled = false;
                    this.amountBox.IsReadOnly = false; this.amountBox.Focus();
                    this.percentBox.IsReadOnly = true; this.percentBox.IsTabStop = false; this.balanceBox.IsEnabled = false;
                }
            }
            return r;
        }
        private bool ShowStateLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371467984), new List<TextInputHolder>() { new TextInputHolder() { Caption = StringTable.Get(-371562403), InputBox = this.stateBox }, new TextInputHolder() { Caption = StringTable.Get(-371562417), InputBox = this.stateNoteBox } }, DialogMode.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        /// <summary>
        /// Repeats the equal-state rule each time the amount is validated, so balance follows
        /// amount. When the states differ nothing changes, because the amount is then derived. It
        /// returns true.
        /// </summary>
        private bool ValidateAmount()
        {
            string defaultCurrency = this.queryService.ReadFieldByKey(this.keyBox.Text, null);
            if (this.stateBox.Text == defaultCurrency) { this.percentBox.Text = this.formatter.FormatNumber(1, 6); this.controller.SetNumber(StringTable.Get(-371523684), this.controller.GetDouble(StringTable.Get(-371523670)), 2); }
            return true;
        }
        /// <summary>
        /// Any percent is accepted here; its effect shows up through ValidateBalance.
        /// </summary>
        private bool ValidatePercent() { return true; }
        /// <summary>
        /// Fetches a rate for the state code on the review date and replaces the percent box only
        /// when a non-empty string comes back. It does not recompute the amount itself.
        /// </summary>
        private async Task<bool> LoadRateAsync()
        {
            string rate = await this.invoiceController.GetExchangeRateAsync(this.stateBox.Text, this.controller.GetDate(StringTable.Get(-371546944)));
            if (rate != string.Empty) { this.percentBox.Text = rate; }
            return true;
        }
        private bool ValidateBalance()
        {
            // The amount is derived as percent times balance and set with 2 decimals. For example,
            // percent 1.25 and balance 80 give 100.
            double percent = this.controller.GetDouble(StringTable.Get(-371587775)), balance = this.controller.GetDouble(StringTable.Get(-371523684));
            this.controller.SetNumber(StringTable.Get(-371523670), percent * balance, 2);
            return true;
        }
        private bool LoadForm()
        {
            // The kind list is rebuilt and bound to the combo box each time the form loads, and
            // the key note is filled before any mode check.
            this.kinds = this.queryService.BuildOptionalList(true);
            this.kindComboBox.ItemsSource = this.kinds;
            this.keyNoteBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.keyBox.Text, StringTable.Get(-371555588), null);
            // Outside Add mode a record that failed to load leaves the form locked with saving
            // disabled. The method still returns true.
            if (this.controller.Mode != EditMode.Add && this.record == null)
            {
                this.controller.SetEditable(false); this.saveButton.IsEnabled = false;
                return true;
            }
            if (this.controller.Mode != EditMode.Add)
            {
                // The kind is selected by exact match against the stored value and then locked,
                // because kind, key and code identify the row that Modify updates.
                this.kindComboBox.SelectedIndex = this.formatter.FindIndex(this.record.FieldGet(StringTable.Get(-371546905)), this.kinds, MatchMode.Exact);
                this.kindComboBox.IsEnabled = false; this.codeBox.Text = this.record.FieldGet(StringTable.Get(-371523756));
                this.searchBox.Text = this.record.FieldGet(StringTable.Get(-371546803));
                // The name text and value come from a lookup on the key and the stored name. Index
                // 0 and 1 pick a column, and any other index passes an empty column name.
                MyQuery mq = this.queryService.OpenByCodeAndLabel(this.keyBox.Text, this.record.FieldGet(StringTable.Get(-371546803)));
                if (mq.Status)
                {
                    this.nameBox.Text = mq.FieldGet(StringTable.Get(-371546817));
                    this.valueBox.Text = mq.FieldGet(this.kindComboBox.SelectedIndex == 0 ? StringTable.Get(-371531540) :
                                                this.kindComboBox.SelectedIndex == 1 ? StringTable.Get(-371531554) : string.Empty);
                }
                mq.FreeQuery();
                this.typeNoteBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371479895), StringTable.Get(-371565326), this.typeBox.Text, StringTable.Get(-371546972), null);
                this.stateNoteBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371478104), StringTable.Get(-371562403), this.stateBox.Text, StringTable.Get(-371562417), null);
                // This applies the same rule as ValidateState: a stored state that differs from
                // the value for the key enables percent, balance and calculate and disables
                // amount.
                if (this.queryService.ReadFieldByKey(this.keyBox.Text, null) != this.record.FieldGet(StringTable.Get(-371523656)))
                { this.amountBox.IsEnabled = false; this.percentBox.IsEnabled = true; this.balanceBox.IsEnabled = true; this.calculateButton.IsEnabled = true; }
                else { this.amountBox.IsEnabled = true; this.percentBox.IsEnabled = false; this.balanceBox.IsEnabled = false; this.calculateButton.IsEnabled = false; }
                // These read-only totals are formatted with the invariant culture, so the
                // separators do not depend on the user's locale. SaveForm removes one string from
                // the total and paid boxes before parsing them back.
                this.totalBox.Text = this.record.FieldGetDouble(StringTable.Get(-371558437)).ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                this.paidBox.Text = this.record.FieldGetDouble(StringTable.Get(-371558451)).ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                this.limitBox.Text = this.record.FieldGetDouble(StringTable.Get(-371477185)).ToString(StringTable.Get(-371586905), System.Globalization.CultureInfo.InvariantCulture);
                this.feeBox.Text = this.record.FieldGetDouble(StringTable.Get(-371477215)).ToString(StringTable.Get(-371549110), System.Globalization.CultureInfo.InvariantCulture);
                this.commentBox.Text = this.record.FieldGet(StringTable.Get(-371558811));
                // The key cannot be changed after loading, so it still matches the row that Modify
                // updates.
                this.keyBox.IsEnabled = false; this.keyButton.IsEnabled = false;
                if (this.controller.Mode == EditMode.Delete)
                {
                    // commentBox is not one of the controller's fields, so SetEditable does not
                    // reach it and it must be made read-only separately.
                    this.controller.SetEditable(false);
                    this.commentBox.IsReadOnly = true;
                }
            }
            else
            {
                // A new record starts with the first kind, a fixed type and the state read for the
                // key. That puts it in the layout where the amount is typed directly and percent
                // and balance are locked.
                this.kindComboBox.SelectedIndex = 0;
                this.typeBox.Text = StringTable.Get(-371489001);
                this.typeNoteBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371479895), StringTable.Get(-371565326), this.typeBox.Text, StringTable.Get(-371546972), null);
                this.stateBox.Text = this.queryService.ReadFieldByKey(this.keyBox.Text, null);
                this.stateNoteBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371478104), StringTable.Get(-371562403), this.stateBox.Text, StringTable.Get(-371562417), null);
                this.amountBox.IsEnabled = true;
                this.percentBox.IsReadOnly = true; this.percentBox.IsTabStop = false; this.balanceBox.IsEnabled = false; this.calculateButton.IsEnabled = false;
            }
            return true;
        }
        private bool SaveForm()
        {
            // These values are captured before the mode branch. description is used only in the
            // delete log message.
            string key = this.keyBox.Text, kind = (string)this.kindComboBox.SelectedValue,
                   code = this.codeBox.Text, description = this.descriptionBox.Text;
            bool r;
            if (this.controller.Mode != EditMode.Delete)
            {
                string selectText = StringTable.Get(-371516090);
                string updateText = StringTable.Get(-371516138);
                // A review or close date equal to DateTime.MinValue is stored as null; the opened
                // date is always converted.
                DateTime opened = this.controller.GetDate(StringTable.Get(-371546914)), reviewed = this.controller.GetDate(StringTable.Get(-371546944)), closed = this.controller.GetDate(StringTable.Get(-371546958));
                string type = this.typeBox.Text, state = this.stateBox.Text;
                // Total and paid are parsed from the display boxes after removing the same string
                // from each.
                double amount = this.controller.GetDouble(StringTable.Get(-371523670)), percent = this.controller.GetDouble(StringTable.Get(-371587775)),
                       balance = this.controller.GetDouble(StringTable.Get(-371523684)), total = this.formatter.ParseDouble(this.totalBox.Text.Replace(StringTable.Get(-371549532), string.Empty)),
                       paid = this.formatter.ParseDouble(this.paidBox.Text.Replace(StringTable.Get(-371549532), string.Empty));
                // Code generation, insert or update, and commit all share this transaction.
                QueryOptions transaction = this.connection.BeginTransaction();
                // mq1 comes from the select text with no parameters and has its field info
                // cleared, then serves as the field buffer for Insert or Update.
                MyQuery mq1 = this.connection.AddQuery(selectText, new List<QueryParameter>(), true, transaction);
                mq1.ClearFieldsInfo(); mq1.FieldPut(StringTable.Get(-371546905), kind);
                // An empty code box gets the next number for the kind, drawn inside the same
                // transaction.
                if (this.codeBox.Text == string.Empty) { code = this.queryService.NextNumberCode(kind, transaction); }
                mq1.FieldPut(StringTable.Get(-371523756), code);
                mq1.FieldPut(StringTable.Get(-371546891), this.descriptionBox.Text); mq1.FieldPut(StringTable.Get(-371546803), this.searchBox.Text);
                mq1.FieldPut(StringTable.Get(-371546914), this.formatter.ToDbDate(opened)); mq1.FieldPut(StringTable.Get(-371546944), reviewed == DateTime.MinValue ? null : this.formatter.ToDbDate(reviewed), true);
                mq1.FieldPut(StringTable.Get(-371546958), closed == DateTime.MinValue ? null : this.formatter.ToDbDate(closed), true); mq1.FieldPut(StringTable.Get(-371523656), this.stateBox.Text);
                mq1.FieldPut(StringTable.Get(-371558797), StringTable.Get(-371548322)); mq1.FieldPut(StringTable.Get(-371587775), percent, 6, false);
                mq1.FieldPut(StringTable.Get(-371523670), amount, 2, false); mq1.FieldPut(StringTable.Get(-371523684), balance, 2, false);
                mq1.FieldPut(StringTable.Get(-371558437), total, 2, false); mq1.FieldPut(StringTable.Get(-371558451), paid, 2, false);
                mq1.FieldPut(StringTable.Get(-371558811), this.commentBox.Text, true);
                mq1.FieldPut(StringTable.Get(-371564707), this.typeBox.Text);
                mq1.FieldPut(StringTable.Get(-371524298), key);
                mq1.FieldPut(StringTable.Get(-371523840), this.startDateBox.Text, true); mq1.FieldPut(StringTable.Get(-371570604), this.endDateBox.Text, true);
                mq1.FieldPut(StringTable.Get(-371558825), StringTable.Get(-371548330));
                mq1.FieldPut(StringTable.Get(-371549524), this.noteBox.Text, true); mq1.FieldPut(StringTable.Get(-371558865), this.ownerBox.Text, true);
                // Insert counts as success when it returns zero or more.
                if (this.controller.Mode == EditMode.Add) { r = mq1.Insert(StringTable.Get(-371564714), transaction) >= 0; }
                else if (this.controller.Mode == EditMode.Modify)
                {
                    // The update is keyed by key, kind and code, which are locked in the form
                    // outside Add mode.
                    QueryParameter keyParameter = new QueryParameter();
                    keyParameter.SetName(StringTable.Get(-371524298));
                    keyParameter.SetValue(key);
                    QueryParameter kindParameter = new QueryParameter();
                    kindParameter.SetName(StringTable.Get(-371546905));
                    kindParameter.SetValue(kind);
                    QueryParameter codeParameter = new QueryParameter();
                    codeParameter.SetName(StringTable.Get(-371523756));
                    codeParameter.SetValue(code);
                    r = mq1.Update(StringTable.Get(-371564714), updateText, new List<QueryParameter>() { keyParameter, kindParameter, codeParameter }, transaction) >= 0;
                }
                else { r = true; }
                if (r)
                {
                    // request.Saved holds the commit result, and the request is refreshed only
                    // when the commit succeeded.
                    this.request.Saved = this.connection.Commit(transaction);
                    if (this.request.Saved)
                    {
                        this.request.Refresh();
                        if (this.controller.Mode == EditMode.Add)
                        {
                            // After an add, an EntryWindow opens modally for the new code. Its
                            // kind argument is DomesticKind when the kind equals one fixed value
                            // and ForeignKind otherwise.
                            new EntryWindow(this.request, this, kind == StringTable.Get(-371540775) ? Formatter.DomesticKind : Formatter.ForeignKind, this.keyBox.Text, kind, code, StringTable.Get(-371487633), EditMode.Add, false) { Owner = this }.ShowDialog();
                            // The form is then cleared for the next entry, keeping key, type and
                            // state. Clearing the code box makes the next save generate a new
                            // code.
                            this.controller.ClearFields(); this.codeBox.Text = string.Empty;
                            this.keyBox.Text = key; this.searchBox.Text = string.Empty;
                            this.nameBox.Text = string.Empty; this.valueBox.Text = string.Empty;
                            this.typeBox.Text = type; this.stateBox.Text = state;
                            this.totalBox.Text = string.Empty; this.paidBox.Text = string.Empty;
                            this.limitBox.Text = string.Empty; this.feeBox.Text = string.Empty;
                            this.ownerBox.Text = string.Empty; this.keyBox.Focus();
                        }
                    }
                }
                else { this.connection.Rollback(transaction); MessageDialog.Show(this, this.localizer.Translate(StringTable.Get(-371548216)), this.localizer.Translate(StringTable.Get(-371519730)), MessageKind.Error); }
                // mq1 is freed through the connection on both outcomes.
                this.connection.FreeQuery(mq1);
            }
            else
            {
                // Deleting needs the user's confirmation. If the user declines, nothing is
                // executed.
                if (MessageDialog.Ask(this, this.localizer.Translate(StringTable.Get(-371466651)), this.localizer.Translate(StringTable.Get(-371516178)), MessageKind.Question))
                {
                    string deleteRecordText = StringTable.Get(-371516196);
                    string deleteHeadersText = StringTable.Get(-371516273);
                    string deleteStoredText = StringTable.Get(-371558095);
                    QueryParameter keyParameter = new QueryParameter();
                    keyParameter.SetName(StringTable.Get(-371516354));
                    keyParameter.SetValue(key);
                    QueryParameter kindParameter = new QueryParameter();
                    kindParameter.SetName(StringTable.Get(-371516380));
                    kindParameter.SetValue(kind);
                    QueryParameter codeParameter = new QueryParameter();
                    codeParameter.SetName(StringTable.Get(-371540804));
                    codeParameter.SetValue(code);
                    // The same three parameters are shared by all three delete statements.
                    List<QueryParameter> parameters = new List<QueryParameter>() { keyParameter, kindParameter, codeParameter };
                    QueryOptions transaction = this.connection.BeginTransaction();
                    // The deletes run in order, and each runs only if the one before returned zero
                    // or more. The first failure skips the rest and rolls everything back.
                    r = this.connection.Execute(deleteRecordText, parameters, transaction) >= 0;
                    if (r) { r = this.connection.Execute(deleteHeadersText, parameters, transaction) >= 0; }
                    if (r) { r = this.connection.Execute(deleteStoredText, parameters, transaction) >= 0; }
                    if (r)
                    {
                        // The log entry is written inside the delete transaction, so it is
                        // committed together with the deletes.
                        this.queryService.WriteLogEntry(string.Format(this.localizer.Translate(StringTable.Get(-371516371)), key, kind, code, description), transaction);
                        this.request.Saved = this.connection.Commit(transaction);
                        if (this.request.Saved) { this.request.Refresh(); }
                    }
                    else { this.connection.Rollback(transaction); }
                }
                // The delete path always reports true here, so its outcome reaches the caller only
                // through request.Saved.
                r = true;
            }
            // After the mode branches, a successful Add returns false while a successful Modify or
            // Delete returns true; any other case returns false. The non-short-circuit & evaluates
            // both operands but gives the same result as &&.
            if (this.controller.Mode == EditMode.Add & r) { r = false; }
            else if (this.controller.Mode == EditMode.Modify & r) { r = true; }
            else if (this.controller.Mode == EditMode.Delete & r) { r = true; }
            else { r = false; }
            return r;
        }
    }
}
