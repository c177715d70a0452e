/*
 * Edits one Shared.t171_rec in a window that registers each input box with a DocumentController,
 * which then calls back into this class to load, validate and save. The constructor creates its
 * services, stores the owner, record and list, calls SetupFields, and only then shows the window
 * with Show rather than ShowDialog. SetupFields passes LoadRecord as Prepare and SaveRecord as
 * Save, and gives each field a validator and optional function-key handlers. Field08, field10,
 * field11 and field12 are linked through their boxes: comparing field08 with a value read by key
 * decides which of them is editable and how field11 or field12 is recomputed.
 */
namespace Reports
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using KeyBinding = global::KeyBinding;

    public sealed partial class RecordEditWindow15 : BaseWindow
    {
        /// <summary>
        /// Used only by ValidateField16 and ValidateField08, which pass their lookups to its
        /// Validate method.
        /// </summary>
        private readonly ConfigStore configStore;
        private readonly Formatter formatter;
        /// <summary>
        /// Fetched from a global by key and cast, so a global of any other type throws
        /// InvalidCastException in the constructor.
        /// </summary>
        private readonly Shared.MyConnect connection;
        /// <summary>
        /// Supplies exchange rates to FetchRateAsync and the filter and state updates that
        /// SaveRecord applies to the record.
        /// </summary>
        private InvoiceController invoiceController;
        /// <summary>
        /// Null until SetupFields runs, and every validator and handler below reads or writes
        /// through it.
        /// </summary>
        private DocumentController controller;
        private readonly QueryService queryService;
        private readonly Localizer localizer;
        /// <summary>
        /// The record being edited. LoadRecord fills two description members on it, and SaveRecord
        /// writes every edited value back into it.
        /// </summary>
        private Shared.t171_rec record;
        /// <summary>
        /// May be null. SaveRecord checks it and its ItemsSource before marking the record and
        /// refreshing the view.
        /// </summary>
        private ListView listView;
        private readonly Window ownerWindow;

        /// <summary>
        /// Runs InitializeComponent before SetupFields, because SetupFields hands named XAML
        /// controls such as nameBox and okButton to the controller, and those are null until the
        /// XAML is loaded.
        /// </summary>
        public RecordEditWindow15(Window owner, Shared.t171_rec rec, ListView list)
        {
            this.configStore = new ConfigStore();
            this.formatter = new Formatter();
            this.connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
            this.invoiceController = new InvoiceController();
            this.queryService = new QueryService();
            this.localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

            this.InitializeComponent();
            base.Owner = owner;
            this.ownerWindow = owner;
            this.record = rec;
            this.listView = list;
            this.SetupFields();
            // Show returns at once, so the caller does not wait for the edit. Results reach the
            // caller only through the record object and the list refresh in SaveRecord.
            base.Show();
        }

        /// <summary>
        /// Builds the title from two translated parts joined by a separator, then sets up the
        /// controller and registers fifteen fields in the order listed. Each field ties a key, the
        /// record's current value, a translated caption, a label and box, a validator and optional
        /// key bindings together.
        /// </summary>
        private void SetupFields()
        {
            string str = this.localizer.Translate(StringTable.Get(-371523043)) + StringTable.Get(-371551719) + this.localizer.Translate(StringTable.Get(-371466640));
            base.Title = str;

            // The Mode set here is HIGH. With HIGH, LoadRecord fills the boxes from the record and
            // ValidateField03 skips its query, because both test for LOW.
            this.controller = new DocumentController(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new IsReadyCheck(this.LoadRecord),
                Mode = EditMode.HIGH,
                Save = new IsEnabledCheck(this.SaveRecord),
                StatusPanel = this.attachmentControl,
                SaveButton = this.okButton
            };

            // The name field starts from t171_04Desc and also gets codeBox as its last argument.
            // F1 searches by name, F2 opens a new entry in a RecordEditWindow12, and F3 opens the
            // entry for the current code.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546803), this.record.t171_04Desc, this.localizer.Translate(StringTable.Get(-371546803)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), new ActionHandler(this.ValidateCode), this.nameLabel, this.nameBox, new List<KeyBinding> {
                new KeyBinding() { Key = Key.F1, Button = this.nameSearchButton, Handler = new IsValidCheck(this.SearchName) },
                new KeyBinding() { Key = Key.F2, Button = this.nameNewButton, Handler = new IsValidCheck(this.NewName) },
                new KeyBinding() { Key = Key.F3, Button = this.nameCheckButton, Handler = new IsValidCheck(this.CheckName) }
            }, this.codeBox));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546891), this.record.t171_03, this.localizer.Translate(StringTable.Get(-371546891)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(this.ValidateField03), this.field03Label, this.field03Box, null, null));
            // Field18, field21, field30 and field29 use the controller's own ValidateValue, so
            // this class adds no checks for them.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523840), this.record.t171_18, this.localizer.Translate(StringTable.Get(-371523840)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(this.controller.ValidateValue), this.field18Label, this.field18Box, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371570604), this.record.t171_21, this.localizer.Translate(StringTable.Get(-371570604)), StringTable.Get(-371555410), 25, 0, StringTable.Get(-371551180), new ActionHandler(this.controller.ValidateValue), this.field21Label, this.field21Box, null, null));
            // The length 2 given here matches the length that ValidateField16 passes to
            // configStore.Validate. F1 opens LookupField16.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371564707), this.record.t171_16, this.localizer.Translate(StringTable.Get(-371564707)), StringTable.Get(-371555410), 2, 0, StringTable.Get(-371468394), new ActionHandler(this.ValidateField16), this.field16Label, this.field16Box, new List<KeyBinding> {
                new KeyBinding() { Key = Key.F1, Button = this.field16LookupButton, Handler = new IsValidCheck(this.LookupField16) }
            }, this.field16DescBox));
            // The three date fields bind F1 to the controller's calendar with no button. Their
            // validators warn about dates more than a year from today.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546914), this.record.t171_05, this.localizer.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(this.ValidateField05), this.field05Label, this.field05Box, new List<KeyBinding> {
                new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(this.controller.ShowCalendar) }
            }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546944), this.record.t171_06, this.localizer.Translate(StringTable.Get(-371546944)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(this.ValidateField06), this.field06Label, this.field06Box, new List<KeyBinding> {
                new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(this.controller.ShowCalendar) }
            }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371546958), this.record.t171_07, this.localizer.Translate(StringTable.Get(-371546958)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(this.ValidateField07), this.field07Label, this.field07Box, new List<KeyBinding> {
                new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(this.controller.ShowCalendar) }
            }, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371523656), this.record.t171_08, this.localizer.Translate(StringTable.Get(-371523656)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371467791), new ActionHandler(this.ValidateField08), this.field08Label, this.field08Box, new List<KeyBinding> {
                new KeyBinding() { Key = Key.F1, Button = this.field08LookupButton, Handler = new IsValidCheck(this.LookupField08) }
            }, this.field08DescBox));
            // The three numeric fields call CreateField through a FormController cast and take
            // values that SaveRecord fills from GetNumber. The 6 given for field10 matches the 6
            // in the FormatValue(1, 6) calls that write it, and the 2 for field11 and field12
            // matches the SetValue calls.
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371523670), this.record.t171_11, this.localizer.Translate(StringTable.Get(-371523670)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(this.ValidateField11), this.field11Label, this.field11Box, null, null));
            // F1 on the rate field sets AsyncHandler instead of Handler, because FetchRateAsync
            // returns a Task.
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371587775), this.record.t171_10, this.localizer.Translate(StringTable.Get(-371587775)), StringTable.Get(-371548330), 14, 6, StringTable.Get(-371467832), new ActionHandler(this.ValidateField10), this.field10Label, this.field10Box, new List<KeyBinding> {
                new KeyBinding() { Key = Key.F1, Button = this.field10RateButton, AsyncHandler = new AsyncCheck(this.FetchRateAsync) }
            }, null));
            this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371523684), this.record.t171_12, this.localizer.Translate(StringTable.Get(-371523684)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(this.ValidateField12), this.field12Label, this.field12Box, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371558865), this.record.t171_30, this.localizer.Translate(StringTable.Get(-371558865)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ActionHandler(this.controller.ValidateValue), this.field30Label, this.field30Box, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371549524), this.record.t171_29, this.localizer.Translate(StringTable.Get(-371549524)), StringTable.Get(-371555410), 30, 0, StringTable.Get(-371461208), new ActionHandler(this.controller.ValidateValue), this.field29Label, this.field29Box, null, null));
            // Called only after every field is added and every delegate is assigned.
            this.controller.Start();
        }

        /// <summary>
        /// Looks up the entry for t171_17 and the current code. The lookup status becomes the
        /// result, so an unknown code fails validation and shows a translated message, while a
        /// known code clears the message. FreeQuery runs on both paths before returning.
        /// </summary>
        private bool ValidateCode()
        {
            Shared.MyQuery query = this.queryService.OpenByCodeAndLabel(this.record.t171_17, this.codeBox.Text);
            bool status = query.Status;
            if (status)
            {
                // Picks one of two columns for statusBox, depending on whether t171_01 equals a
                // fixed string. SearchName and LoadRecord use the same choice.
                this.statusBox.Text = (this.record.t171_01 == StringTable.Get(-371540775)) ? query.FieldGet(StringTable.Get(-371531540)) : query.FieldGet(StringTable.Get(-371531554));
                // Fills field30Box from the lookup only when it is blank after trimming, so text
                // the user typed is never overwritten.
                if (this.field30Box.Text.Trim().Equals(string.Empty))
                {
                    this.field30Box.Text = query.FieldGet(StringTable.Get(-371473868));
                }
                this.controller.StatusPanel.MessageText.Text = string.Empty;
            }
            else
            {
                this.statusBox.Text = string.Empty;
                this.controller.StatusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371523072));
            }
            query.FreeQuery();
            return status;
        }

        /// <summary>
        /// The detail dialog receives codeBox and nameBox and may change them, so the lookup runs
        /// again with the new code text to refresh statusBox. Unlike ValidateCode, a failed lookup
        /// leaves statusBox as it was, and the result is the dialog's result, not the query status.
        /// </summary>
        private bool SearchName()
        {
            bool flag = this.controller.ShowDetailDialog(this.record.t171_17, this.nameBox.Text, this.codeBox, this.nameBox);
            Shared.MyQuery query = this.queryService.OpenByCodeAndLabel(this.record.t171_17, this.codeBox.Text);
            if (query.Status)
            {
                this.statusBox.Text = (this.record.t171_01 == StringTable.Get(-371540775)) ? query.FieldGet(StringTable.Get(-371531540)) : query.FieldGet(StringTable.Get(-371531554));
            }
            query.FreeQuery();
            return flag;
        }

        /// <summary>
        /// Opens a RecordEditWindow12 in LOW mode with the current name text and this window's code
        /// and name boxes. It returns true without waiting.
        /// </summary>
        private bool NewName()
        {
            RecordEditWindow12 editWindow = new RecordEditWindow12(this, this.record.t171_17, this.codeBox, this.nameBox, EditMode.LOW, this.nameBox.Text);
            return true;
        }

        /// <summary>
        /// Opens the same window in HIGH mode, but only when codeBox is not empty. It returns true
        /// either way.
        /// </summary>
        private bool CheckName()
        {
            if (!this.codeBox.Text.Equals(string.Empty))
            {
                RecordEditWindow12 editWindow = new RecordEditWindow12(this, this.record.t171_17, this.codeBox, this.nameBox, EditMode.HIGH, this.nameBox.Text);
            }
            return true;
        }

        /// <summary>
        /// Does work only when the controller's mode is LOW. It runs one query with three
        /// parameters: t171_17, the field03 text, and a value from SaveRecordFields. The outcome
        /// only changes the status message. Because it always returns true, it never blocks the
        /// field.
        /// </summary>
        private bool ValidateField03()
        {
            if (this.controller.Mode == EditMode.LOW)
            {
                Shared.MyConnect connect = this.connection;
                string queryString = StringTable.Get(-371517400);
                List<QueryParameter> pars = new List<QueryParameter>();
                // list2, list3 and list4 all refer to pars, so all three parameters end up in the
                // single list passed to AddQuery.
                List<QueryParameter> list2 = pars;
                QueryParameter item = new QueryParameter();
                item.SetName(StringTable.Get(-371524298));
                item.SetValue(this.record.t171_17);
                list2.Add(item);
                List<QueryParameter> list3 = pars;
                QueryParameter item2 = new QueryParameter();
                // The second and third parameter names use the same keys as the field03 and
                // field05 field names in SetupFields.
                item2.SetName(StringTable.Get(-371546891));
                item2.SetValue(this.field03Box.Text);
                list3.Add(item2);
                List<QueryParameter> list4 = pars;
                QueryParameter item3 = new QueryParameter();
                item3.SetName(StringTable.Get(-371546914));
                item3.SetValue(this.queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null));
                list4.Add(item3);
                Shared.MyQuery query = connect.AddQuery(queryString, pars, true);
                // A true status shows a translated message, and a false one clears it.
                if (query.Status)
                {
                    this.controller.StatusPanel.MessageText.Text = this.localizer.Translate(StringTable.Get(-371516031));
                }
                else
                {
                    this.controller.StatusPanel.MessageText.Text = string.Empty;
                }
                query.FreeQuery();
            }
            return true;
        }

        /// <summary>
        /// Hands the whole check to configStore.Validate with the field's current text, length 2,
        /// Normal mode, a procedure key and one parameter with an empty value. The result decides
        /// the field, and field16DescBox is the box given for the description.
        /// </summary>
        private bool ValidateField16()
        {
            ConfigStore store = this.configStore;
            DocumentController docController = this.controller;
            string name = StringTable.Get(-371564707);
            string value = this.controller.GetText(StringTable.Get(-371564707));
            int length = 2;
            ExecutionMode mode = ExecutionMode.Normal;
            string procedure = StringTable.Get(-371479895);
            List<QueryParameter> pars = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371565326));
            parameter.SetValue(string.Empty);
            pars.Add(parameter);
            return store.Validate(docController, name, value, length, mode, procedure, pars, StringTable.Get(-371546972), this.field16DescBox);
        }

        /// <summary>
        /// The third holder passes field08Box to the dialog along with field16's two boxes. It
        /// returns true whatever the user picks, after the modal ShowDialog returns.
        /// </summary>
        private bool LookupField16()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371470189), new List<TextInputHolder> {
                new TextInputHolder {
                    Caption = StringTable.Get(-371565326),
                    InputBox = this.field16Box
                },
                new TextInputHolder {
                    Caption = StringTable.Get(-371546972),
                    InputBox = this.field16DescBox
                },
                new TextInputHolder {
                    Caption = StringTable.Get(-371549322),
                    InputBox = this.field08Box
                }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Only a valid date is range-checked. The cast to int truncates toward zero. For example,
        /// a date 400 days ago gives 400 and shows the warning, a date exactly 365 days ago gives
        /// 365 and shows none, and a date 366 days ahead gives -366 and shows the warning. The
        /// warning never changes the returned flag.
        /// </summary>
        private bool ValidateField05()
        {
            bool flag = this.controller.ValidateDate();
            if (flag)
            {
                DateTime time = this.controller.GetDate(StringTable.Get(-371546914));
                int num = (int) (DateTime.Now - time).TotalDays;
                if ((num > 365) || (num < -365))
                {
                    this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371516035)), num);
                }
            }
            return flag;
        }

        /// <summary>
        /// Uses the controller's cut check instead of ValidateDate. The year-range warning applies
        /// only when formatter.nxm returns true for the date, and the result is still the cut flag.
        /// </summary>
        private bool ValidateField06()
        {
            bool flag = this.controller.cut();
            if (flag)
            {
                DateTime time = this.controller.GetDate(StringTable.Get(-371546944));
                if (this.formatter.nxm(time))
                {
                    int num = (int) (DateTime.Now - time).TotalDays;
                    if ((num > 365) || (num < -365))
                    {
                        this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371516035)), num);
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Does the same as ValidateField06, for field07's date.
        /// </summary>
        private bool ValidateField07()
        {
            bool flag = this.controller.cut();
            if (flag)
            {
                DateTime time = this.controller.GetDate(StringTable.Get(-371546958));
                if (this.formatter.nxm(time))
                {
                    int num = (int) (DateTime.Now - time).TotalDays;
                    if ((num > 365) || (num < -365))
                    {
                        this.controller.StatusPanel.MessageText.Text = string.Format(this.localizer.Translate(StringTable.Get(-371516035)), num);
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Reads the reference value for t171_17 first. It then rewrites three specific entries in
        /// field08Box to replacement strings, validates field08 in Strict mode with length 3, and,
        /// if the value is valid, switches the field10, field11 and field12 boxes between two
        /// layouts depending on whether field08 equals the reference.
        /// </summary>
        private bool ValidateField08()
        {
            string str = this.queryService.ReadFieldByKey(this.record.t171_17, null);
            // The replacement is written into field08Box before the field's text is read for
            // validation, so both Validate and the comparison below see the rewritten value.
            if (this.field08Box.Text.Equals(StringTable.Get(-371588832)))
            {
                this.field08Box.Text = StringTable.Get(-371466956);
            }
            else if (this.field08Box.Text.Equals(StringTable.Get(-371562254)))
            {
                this.field08Box.Text = StringTable.Get(-371539712);
            }
            else if (this.field08Box.Text.Equals(StringTable.Get(-371516056)))
            {
                this.field08Box.Text = StringTable.Get(-371516080);
            }
            ConfigStore store = this.configStore;
            DocumentController docController = this.controller;
            string name = StringTable.Get(-371523656);
            string value = this.controller.GetText(StringTable.Get(-371523656));
            int length = 3;
            ExecutionMode mode = ExecutionMode.Strict;
            string procedure = StringTable.Get(-371478104);
            List<QueryParameter> pars = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371562403));
            parameter.SetValue(string.Empty);
            pars.Add(parameter);
            bool flag2 = store.Validate(docController, name, value, length, mode, procedure, pars, StringTable.Get(-371562417), this.field08DescBox);
            if (flag2)
            {
                // When field08 differs from the reference, field10 and field12 become editable,
                // field11 becomes read-only, and focus and CurrentIndex move so entry continues at
                // field10 and field12.
                if (str != this.field08Box.Text)
                {
                    this.field11Box.IsReadOnly = true;
                    this.field10Box.IsReadOnly = false;
                    this.field10Box.IsTabStop = true;
                    this.field12Box.IsEnabled = true;
                    this.field10Box.Focus();
                    this.controller.CurrentIndex = this.controller.odz(StringTable.Get(-371523684));
                    return flag2;
                }
                // When field08 equals the reference, field10 is fixed at 1 with 6 decimals and
                // field12 takes field11's value with 2 decimals. This matches ValidateField12's
                // rule that field11 equals field10 times field12, since 1 × field12 = field11.
                this.field10Box.Text = this.formatter.FormatValue(1, 6);
                this.controller.SetValue(StringTable.Get(-371523684), this.controller.GetNumber(StringTable.Get(-371523670)), 2);
                this.field11Box.IsReadOnly = false;
                this.field11Box.Focus();
                this.field10Box.IsReadOnly = true;
                this.field10Box.IsTabStop = false;
                this.field12Box.IsEnabled = false;
            }
            return flag2;
        }

        /// <summary>
        /// Fills field08Box and field08DescBox through the dialog. It returns true after the modal
        /// dialog closes.
        /// </summary>
        private bool LookupField08()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371467984), new List<TextInputHolder> {
                new TextInputHolder {
                    Caption = StringTable.Get(-371562403),
                    InputBox = this.field08Box
                },
                new TextInputHolder {
                    Caption = StringTable.Get(-371562417),
                    InputBox = this.field08DescBox
                }
            }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Keeps field10 at 1 and field12 equal to field11 while field08 matches the reference
        /// value. Otherwise it changes nothing. It always returns true.
        /// </summary>
        private bool ValidateField11()
        {
            string str = this.queryService.ReadFieldByKey(this.record.t171_17, null);
            if (this.field08Box.Text == str)
            {
                this.field10Box.Text = this.formatter.FormatValue(1, 6);
                this.controller.SetValue(StringTable.Get(-371523684), this.controller.GetNumber(StringTable.Get(-371523670)), 2);
            }
            return true;
        }

        /// <summary>
        /// Accepts every value for field10. The field otherwise changes only by user entry,
        /// FetchRateAsync, or the 1 written by ValidateField08 and ValidateField11.
        /// </summary>
        private bool ValidateField10() => true;

        /// <summary>
        /// Requests a rate for the field08 text and the field06 date. An empty result leaves
        /// field10Box unchanged. It always returns true, so a failed fetch does not block the
        /// field.
        /// </summary>
        private async Task<bool> FetchRateAsync()
        {
            string result = await this.invoiceController.GetExchangeRateAsync(this.field08Box.Text, this.controller.GetDate(StringTable.Get(-371546944)));
            if (result != string.Empty)
            {
                this.field10Box.Text = result;
            }
            return true;
        }

        /// <summary>
        /// Sets field11 to field10 times field12. For example, 1.5 and 200 give 300. The third
        /// SetValue argument is 0 when ToInt of the SaveRecordFields value is above zero, and 2
        /// otherwise.
        /// </summary>
        private bool ValidateField12()
        {
            double num = this.controller.GetNumber(StringTable.Get(-371587775));
            double num2 = this.controller.GetNumber(StringTable.Get(-371523684));
            int index = (this.formatter.ToInt(this.queryService.SaveRecordFields(StringTable.Get(-371563907), null, null, null)) > 0) ? 0 : 2;
            this.controller.SetValue(StringTable.Get(-371523670), num * num2, index);
            return true;
        }

        /// <summary>
        /// Always fills codeInfoBox. When the mode is not LOW, it also loads the code, name, status
        /// and the two descriptions, and sets which of field10, field11, field12 and the rate
        /// button are enabled. The description lookups read field16Box and field08Box, so they
        /// depend on those boxes already holding values.
        /// </summary>
        private bool LoadRecord()
        {
            this.codeInfoBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.record.t171_17, StringTable.Get(-371555588), null);
            if (this.controller.Mode != EditMode.LOW)
            {
                this.codeBox.Text = this.record.t171_04;
                Shared.MyQuery query = this.queryService.OpenByCodeAndLabel(this.record.t171_17, this.record.t171_04);
                if (query.Status)
                {
                    // The chained assignment puts the same looked-up name into both the record and
                    // nameBox.
                    this.record.t171_04Desc = this.nameBox.Text = query.FieldGet(StringTable.Get(-371546817));
                    this.statusBox.Text = (this.record.t171_01 == StringTable.Get(-371540775)) ? query.FieldGet(StringTable.Get(-371531540)) : query.FieldGet(StringTable.Get(-371531554));
                }
                query.FreeQuery();
                this.record.t171_16Desc = this.field16DescBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371479895), StringTable.Get(-371565326), this.field16Box.Text, StringTable.Get(-371546972), null);
                this.field08DescBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371478104), StringTable.Get(-371562403), this.field08Box.Text, StringTable.Get(-371562417), null);
                // Compares the reference value with the saved t171_08 rather than the box text. It
                // applies the same split as ValidateField08, using IsEnabled: when they differ,
                // field10, field12 and the rate button are on and field11 is off; when they are
                // equal, it is the other way round.
                if (this.queryService.ReadFieldByKey(this.record.t171_17, null) != this.record.t171_08)
                {
                    this.field11Box.IsEnabled = false;
                    this.field10Box.IsEnabled = true;
                    this.field12Box.IsEnabled = true;
                    this.field10RateButton.IsEnabled = true;
                }
                else
                {
                    this.field11Box.IsEnabled = true;
                    this.field10Box.IsEnabled = false;
                    this.field12Box.IsEnabled = false;
                    this.field10RateButton.IsEnabled = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies every edited value into the record. Text fields go through GetRawText, the three
        /// numeric fields through GetNumber, and code, name and field16's description come directly
        /// from their boxes. It always returns true.
        /// </summary>
        private bool SaveRecord()
        {
            bool flag = true;
            this.record.t171_03 = this.controller.GetRawText(StringTable.Get(-371546891));
            this.record.t171_04 = this.codeBox.Text;
            this.record.t171_04Desc = this.nameBox.Text;
            this.record.t171_05 = this.controller.GetRawText(StringTable.Get(-371546914));
            this.record.t171_06 = this.controller.GetRawText(StringTable.Get(-371546944));
            this.record.t171_07 = this.controller.GetRawText(StringTable.Get(-371546958));
            this.record.t171_08 = this.controller.GetRawText(StringTable.Get(-371523656));
            this.record.t171_10 = this.controller.GetNumber(StringTable.Get(-371587775));
            this.record.t171_11 = this.controller.GetNumber(StringTable.Get(-371523670));
            this.record.t171_12 = this.controller.GetNumber(StringTable.Get(-371523684));
            this.record.t171_16 = this.controller.GetRawText(StringTable.Get(-371564707));
            this.record.t171_16Desc = this.field16DescBox.Text;
            this.record.t171_18 = this.controller.GetRawText(StringTable.Get(-371523840));
            this.record.t171_21 = this.controller.GetRawText(StringTable.Get(-371570604));
            this.record.t171_29 = this.controller.GetRawText(StringTable.Get(-371549524));
            this.record.t171_30 = this.controller.GetRawText(StringTable.Get(-371558865));
            // Marks and refreshes only when a bound list exists. Without one, the record is still
            // updated but gets no icon, modify flag or state mark.
            if ((this.listView != null) && (this.listView.ItemsSource != null))
            {
                // Uses the fifth entry of StatusIcons and sets t171_modify, then rebuilds the
                // filter text and marks the state. After that, refreshing the default view makes
                // the list show the changed record.
                this.record.Icon = InvoiceController.StatusIcons[4];
                this.record.t171_modify = true;
                this.invoiceController.BuildFilterText(this.record);
                this.invoiceController.MarkRecordState(this.record, StringTable.Get(-371550237), null);
                CollectionViewSource.GetDefaultView(this.listView.ItemsSource).Refresh();
            }
            return flag;
        }
    }
}
