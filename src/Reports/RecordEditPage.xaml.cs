/*
 * Shows a window that edits or deletes one record, identified by six key values taken from the
 * calling context. The constructor reads those keys and loads the current row, and
 * InitializeFields then registers each input with a BindingHost, seeding it from that row or with
 * empty values. The BindingHost calls back into OnInitialize when the form is set up and into
 * OnSave when the save button is used. OnSave writes the record through SaveRecord and then posts
 * a related line, both inside one transaction on the shared connection, which is committed only if
 * both steps succeed. The loaded query is freed when the window unloads.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// RecordEditPage.xaml Interaction logic.
    /// </summary>
	public sealed partial class RecordEditPage : BaseWindow
	{
        /// <summary>
        /// Created in InitializeFields. It holds the field list, the edit mode and the initialize
        /// and save callbacks, and it reads typed values (double, date) back out of the inputs by
        /// field name.
        /// </summary>
        private BindingHost controller;
        private readonly CodeValidator codeValidator = new CodeValidator();
        private readonly Formatter formatter = new Formatter();
        /// <summary>
        /// Shared connection used to begin, commit and roll back the save transaction and to create
        /// and free the query that SaveRecord writes through.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetShared(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        /// <summary>
        /// Context passed to the constructor. It supplies the edit mode and key values, and it
        /// receives the Saved result and the Refresh call after a successful commit.
        /// </summary>
        private readonly CalculationContext request;
        /// <summary>
        /// Existing row, opened in the constructor from the first four key values. It is null when
        /// there is no context or the open fails, and every field then starts empty or at zero.
        /// OnWindowUnloaded frees it.
        /// </summary>
        private Shared.MyQuery query;
        private readonly Localizer localizer = new Localizer((string)Formatter.GetShared(StringTable.Get(-371555386)));
        /// <summary>
        /// The first four key values select the row to load. All six form the key list in
        /// SaveRecord. keyValue1 is also passed to the detail, account and posting calls.
        /// </summary>
        private string keyValue1 = string.Empty;
        private string keyValue2 = string.Empty;
        private string keyValue3 = string.Empty;
        private string keyValue4 = string.Empty;
        private string keyValue5 = string.Empty;
        private string keyValue6 = string.Empty;
        /// <summary>
        /// Read from the context and passed through unchanged to both the saved record and
        /// EntryEditWindow.PostLine.
        /// </summary>
        private string postingValue = string.Empty;
        /// <summary>
        /// These two stay empty when the context has no parent, so both flags that OnSave derives
        /// from them are then false.
        /// </summary>
        private string parentFlag = string.Empty;
        private string parentLink = string.Empty;
			
        /// <summary>
        /// RecordEditPage.
        /// </summary>
		public RecordEditPage(CalculationContext context)
		{
            // With a null context, every key stays empty and no query is opened.
            if (context != null)
            {
                request = context;
                Owner = context.OwnerWindow;
                keyValue1 = context.GetValue(StringTable.Get(-371533578));
                keyValue2 = context.GetValue(StringTable.Get(-371533576));
                keyValue3 = context.GetValue(StringTable.Get(-371571084));
                keyValue4 = context.GetValue(StringTable.Get(-371571098));
                keyValue5 = context.GetValue(StringTable.Get(-371533724));
                keyValue6 = context.GetValue(StringTable.Get(-371519508));
                postingValue = context.GetValue(StringTable.Get(-371570669));
                if (context.Parent != null)
                {
                    parentFlag = context.Parent.GetValue(StringTable.Get(-371461537));
                    parentLink = context.Parent.GetValue(StringTable.Get(-371461217));
                }
                // Only four of the six key values are used to find the existing row. The other two
                // are used only when saving.
                query = queryService.OpenByFourNames(keyValue1, keyValue2, keyValue3, keyValue4);
                // A query whose Status is false is freed right away and set to null. That way
                // later code only has to test for null, and OnWindowUnloaded cannot free it a
                // second time.
                if (!query.Status)
                {
                    query.FreeQuery();
                    query = null;
                }
            }
            // InitializeComponent must run before InitializeFields, because the field setup refers
            // to the controls the XAML creates. Show is called here, so constructing the page is
            // enough to display it without a modal wait.
            InitializeComponent();
            InitializeFields();
            Show();
        }

        private void InitializeFields()
        {
            // There are three translated titles indexed by the mode's integer value. That value
            // must be 0, 1 or 2, or the indexing throws.
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = (localizer.Translate(StringTable.Get(-371520908)) + StringTable.Get(-371551719)) + modeTitles[(int)request.Mode];
            // The save button, the status panel and both callbacks are wired here. Setup at the
            // end of the method then runs the form, which calls OnInitialize.
            controller = new BindingHost(this)
            {Filter = string.Empty, HostWindow = this, InitializeHandler = new InitializeCallback(OnInitialize), Mode = request.Mode, SaveHandler = new SaveCallback(OnSave), StatusPanel = Provider, SaveButton = FieldButton51};
            // Each CreateField call supplies, in order: a field name, an initial value (from the
            // loaded row when there is one), a caption, a type string, two numbers, a format
            // string, a validator, a label, an input, optional key bindings and a final control
            // argument. In this field, F1 and F2 open the detail view and the editor.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461247), query != null ? query.FieldGet(StringTable.Get(-371461247)) : string.Empty, localizer.Translate(StringTable.Get(-371461247)), StringTable.Get(-371555410), 30, 0, StringTable.Get(-371461208), new ValidationHandler(controller.ValidateRequired), FieldLabel01, FieldInput02, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton03, Handler = new CommandHandler(ShowCodeDetails)}, new KeyBinding() { Shortcut = Key.F2, Button = FieldButton04, Handler = new CommandHandler(OpenCodeEditor)}}, FieldInput02));
            // The category check goes through ValidateCategory. FieldInput10 is passed as the
            // final argument here and is also the input of the next field, which reuses the same
            // label.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371532935), query != null ? query.FieldGet(StringTable.Get(-371532935)) : string.Empty, localizer.Translate(StringTable.Get(-371532935)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(ValidateCategory), FieldLabel06, FieldInput07, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton08, Handler = new CommandHandler(ShowCategoryLookup) }, new KeyBinding() { Shortcut = Key.F2, Button = FieldButton09, Handler = new CommandHandler(OpenCategoryEditor)}}, FieldInput10));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371531800), query != null ? query.FieldGet(StringTable.Get(-371531800)) : string.Empty, localizer.Translate(StringTable.Get(-371531800)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ValidationHandler(controller.ValidateRequired), FieldLabel06, FieldInput10, null, null));
            // This field never reads from the loaded row, and its caption comes from a different
            // key than its name. SaveRecord does not write it. Its value is only read by
            // ShowItemPicker.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461261), string.Empty, localizer.Translate(StringTable.Get(-371461279)), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ValidationHandler(controller.AcceptAny), FieldLabel11, FieldInput12, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton13, Handler = new CommandHandler(ShowItemPicker)}}, null));
            // The cast to FormController selects the CreateField overload that takes a double
            // initial value. The fallback is then 0 instead of an empty string.
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371532798), query != null ? query.FieldGetDouble(StringTable.Get(-371532798)) : 0, localizer.Translate(StringTable.Get(-371532798)), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ValidationHandler(controller.ValidateRequired), FieldLabel14, FieldInput15, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461281), query != null ? query.FieldGet(StringTable.Get(-371461281)) : string.Empty, localizer.Translate(StringTable.Get(-371461281)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(ValidateAccount1), FieldLabel16, FieldInput17, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton18, Handler = new CommandHandler(LookupAccount1)}}, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461311), query != null ? query.FieldGet(StringTable.Get(-371461311)) : string.Empty, localizer.Translate(StringTable.Get(-371461311)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(ValidateCode2), FieldLabel19, FieldInput20, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton21, Handler = new CommandHandler(LookupCode2)}}, null));
            // ValidateItem checks this input. It can also switch the account and code inputs after
            // it on or off.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371564901), query != null ? query.FieldGet(StringTable.Get(-371564901)) : string.Empty, localizer.Translate(StringTable.Get(-371564901)), StringTable.Get(-371555410), 5, 0, StringTable.Get(-371467881), new ValidationHandler(ValidateItem), FieldLabel22, FieldInput23, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton24, Handler = new CommandHandler(LookupItem)}}, FieldInput26));
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371531802), query != null ? query.FieldGetDouble(StringTable.Get(-371531802)) : 0, localizer.Translate(StringTable.Get(-371531802)), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ValidationHandler(controller.AcceptAny), FieldLabel27, FieldInput28, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461325), query != null ? query.FieldGet(StringTable.Get(-371461325)) : string.Empty, localizer.Translate(StringTable.Get(-371461325)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(ValidateAccount2), FieldLabel29, FieldInput30, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton31, Handler = new CommandHandler(LookupAccount2)}}, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461339), query != null ? query.FieldGet(StringTable.Get(-371461339)) : string.Empty, localizer.Translate(StringTable.Get(-371461339)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(ValidateCode3), FieldLabel32, FieldInput33, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton34, Handler = new CommandHandler(LookupCode3)}}, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461353), query != null ? query.FieldGet(StringTable.Get(-371461353)) : string.Empty, localizer.Translate(StringTable.Get(-371461353)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(ValidateAccount3), FieldLabel36, FieldInput37, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton38, Handler = new CommandHandler(LookupAccount3)}}, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461351), query != null ? query.FieldGet(StringTable.Get(-371461351)) : string.Empty, localizer.Translate(StringTable.Get(-371461351)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371540370), new ValidationHandler(ValidateCode4), FieldLabel39, FieldInput40, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Button = FieldButton41, Handler = new CommandHandler(LookupCode4)}}, null));
            // Dates are stored as date values and shown through formatter.FormatDate. The F1
            // binding has no button, so the picker opens only from the keyboard.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371570080), query != null ? formatter.FormatDate(query.FieldGetDate(StringTable.Get(-371570080))) : string.Empty, localizer.Translate(StringTable.Get(-371570080)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(controller.ValidateDate), FieldLabel42, FieldInput43, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Handler = new CommandHandler(controller.PickDate)}}, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371570094), query != null ? formatter.FormatDate(query.FieldGetDate(StringTable.Get(-371570094))) : string.Empty, localizer.Translate(StringTable.Get(-371570094)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(controller.ValidateDate), FieldLabel44, FieldInput45, new List<KeyBinding>() { new KeyBinding() { Shortcut = Key.F1, Handler = new CommandHandler(controller.PickDate)}}, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371569671), query != null ? query.FieldGet(StringTable.Get(-371569671)) : string.Empty, localizer.Translate(StringTable.Get(-371569671)), StringTable.Get(-371555410), 30, 0, StringTable.Get(-371461208), new ValidationHandler(controller.AcceptAny), FieldLabel46, FieldInput47, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371569673), query != null ? query.FieldGet(StringTable.Get(-371569673)) : string.Empty, localizer.Translate(StringTable.Get(-371569673)), StringTable.Get(-371555410), 30, 0, StringTable.Get(-371461208), new ValidationHandler(controller.AcceptAny), FieldLabel48, FieldInput49, null, null));
            controller.Setup();   // Controllerek beállítása
        }

        /// <summary>
        /// Builds one named query parameter. It is used for the lookup filter and for the six-part
        /// key in SaveRecord.
        /// </summary>
        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Opens the detail dialog for the code typed in FieldInput02, scoped by keyValue1.
        /// FieldInput05 is passed alongside.
        /// </summary>
        private bool ShowCodeDetails() { return controller.ShowDetailDialog(keyValue1, FieldInput02.Text, FieldInput05, FieldInput02); }

        private bool OpenCodeEditor()
        {
            // The window is created but not shown modally here. The method returns true at once,
            // whatever the user later does in that window.
            new RecordEditWindow12(this, keyValue1, FieldInput05, FieldInput02, EditMode.New, FieldInput02.Text);
            return true;
        }

        private bool ValidateCategory()
        {
            // Checks the category text against a lookup with a length of 3 and one parameter whose
            // value is empty. FieldInput10 is passed as well.
            return codeValidator.ValidateLookup(
                controller, StringTable.Get(-371532935), controller.GetText(StringTable.Get(-371532935)), 3, ValidationMode.Default, StringTable.Get(-371479974), new List<QueryParameter>() { CreateParameter(StringTable.Get(-371532978), string.Empty) }, StringTable.Get(-371534682), FieldInput10);
        }

        private bool ShowCategoryLookup()
        {
            // Modal lookup dialog whose two entries are tied to FieldInput07 and FieldInput10.
            new InputDialog(StringTable.Get(-371532968), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371532978), InputBox = FieldInput07 }, new DialogField { Caption = StringTable.Get(-371534682), InputBox = FieldInput10 } }, DialogKind.Lookup)
            { Owner = this }.ShowDialog();
            return true;
        }

        private bool OpenCategoryEditor()
        {
            new CodeEditWindow(this, FieldInput07, FieldInput10);
            return true;
        }

        private bool ShowItemPicker()
        {
            // The picker gets the current numeric value of the unsaved field set up in
            // InitializeFields, along with the item, description and amount inputs.
            new ItemPickerDialog(this, controller.GetDouble(StringTable.Get(-371461261)), FieldInput23, FieldInput26, FieldInput12, FieldInput15, FieldInput28).ShowDialog();
            return true;
        }

        /// <summary>
        /// The account must be valid for keyValue1. An empty value is passed to the check as is,
        /// unlike the optional accounts below.
        /// </summary>
        private bool ValidateAccount1() { return controller.ValidateAccountCode(keyValue1, FieldInput17, null, false); }
        private bool LookupAccount1() { return controller.ShowLinkedMessage(keyValue1, FieldInput17.Text, FieldInput17, null, false); }

        private bool ValidateCode2() { return controller.FindByCode(FieldInput20, null); }
        private bool LookupCode2() { return controller.ShowWarningPrompt(FieldInput20, null); }

        /// <summary>
        /// Gives the item lookup the current amount and the dependent account/code inputs and
        /// buttons.
        /// </summary>
        private bool ValidateItem() { return controller.LookupAndToggleFields(FieldInput23, FieldInput26, controller.GetDouble(StringTable.Get(-371532798)), FieldInput28, FieldInput30, FieldButton31, FieldInput33, FieldButton34, FieldInput37, FieldButton38, FieldInput40, FieldButton41); }
        private bool LookupItem() { return controller.ShowConfirmDialog(FieldInput23, FieldInput26); }

        /// <summary>
        /// The second account is optional. Empty text is valid without a lookup, and any other text
        /// must pass the same account check as the first account.
        /// </summary>
        private bool ValidateAccount2() { bool valid = FieldInput30.Text == string.Empty; if (!valid) { valid = controller.ValidateAccountCode(keyValue1, FieldInput30, null, false); } return valid; }
        private bool LookupAccount2() { return controller.ShowLinkedMessage(keyValue1, FieldInput30.Text, FieldInput30, null, false); }

        private bool ValidateCode3() { return controller.FindByCode(FieldInput33, null); }
        private bool LookupCode3() { return controller.ShowWarningPrompt(FieldInput33, null); }

        /// <summary>
        /// Same optional rule as ValidateAccount2, applied to the third account.
        /// </summary>
        private bool ValidateAccount3() { bool valid = FieldInput37.Text == string.Empty; if (!valid) { valid = controller.ValidateAccountCode(keyValue1, FieldInput37, null, false); } return valid; }
        private void IncludeCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the fields are cleared only on an explicit false
            // and not on the indeterminate state. SaveRecord also writes empty values for both
            // fields unless the box is checked.
            if (IncludeCheckBox.IsChecked == false)
            {
                FieldInput37.Text = string.Empty;
                FieldInput40.Text = string.Empty;
            }
        }

        /// <summary>
        /// Releases the row loaded in the constructor. Without this, the query stays allocated
        /// after the window closes.
        /// </summary>
        private void OnWindowUnloaded(object sender, RoutedEventArgs e) { if (query != null) { query.FreeQuery(); } }

        private bool LookupAccount3() { return controller.ShowLinkedMessage(keyValue1, FieldInput37.Text, FieldInput37, null, false); }
        private bool ValidateCode4() { return controller.FindByCode(FieldInput40, null); }
        private bool LookupCode4() { return controller.ShowWarningPrompt(FieldInput40, null); }

        private bool OnInitialize()
        {
            // For an existing row, the description in FieldInput26 is rebuilt from the item code
            // in FieldInput23, because the loaded row does not fill it.
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                FieldInput26.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), FieldInput23.Text, StringTable.Get(-371551662), null);
                // In delete mode all inputs, buttons and the checkbox are turned off, so the
                // record is shown read-only before it is removed.
                if (request.Mode == EditMode.Delete)
                {
                    FieldInput05.IsEnabled = FieldButton03.IsEnabled = FieldButton04.IsEnabled = FieldInput07.IsEnabled = FieldInput10.IsEnabled = FieldButton08.IsEnabled = FieldButton09.IsEnabled = FieldInput12.IsEnabled = FieldButton13.IsEnabled = FieldInput15.IsEnabled = FieldInput17.IsEnabled = FieldButton18.IsEnabled = FieldInput20.IsEnabled = FieldButton21.IsEnabled = FieldInput23.IsEnabled = FieldButton24.IsEnabled = FieldInput28.IsEnabled = FieldInput30.IsEnabled = FieldButton31.IsEnabled = FieldInput33.IsEnabled = FieldButton34.IsEnabled = FieldInput37.IsEnabled = FieldButton38.IsEnabled = FieldInput40.IsEnabled = FieldButton41.IsEnabled = FieldInput43.IsEnabled = FieldInput45.IsEnabled = FieldInput47.IsEnabled = FieldInput49.IsEnabled = IncludeCheckBox.IsEnabled = false;
                }
            }
            return true;
        }

        private bool OnSave()
        {
            // One transaction covers both the record write and the posting. A failure in either
            // one undoes both.
            var transaction = this.connection.BeginTransaction();
            bool success = SaveRecord(transaction);
            if (success)
            {
                // The posting runs only after the record write succeeds. It gets the parent flag,
                // compared against Formatter.TrueValue after parsing, and whether a parent link
                // exists. With no parent, both are false.
                success = EntryEditWindow.PostLine(keyValue1, keyValue2, postingValue, controller.Mode, formatter.ParseFlag(parentFlag) == Formatter.TrueValue, (parentLink.Length > 0), transaction);
            }
            if (success)
            {
                // Saved takes the commit result, and the caller's view is refreshed only when the
                // commit actually succeeded.
                request.Saved = connection.Commit(transaction);
                if (request.Saved) { request.Refresh(); }
            }
            else
            {
                // On failure, the rollback happens before the error message, so the connection is
                // free again while the dialog is open.
                connection.Rollback(transaction);
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371520189)), MessageKind.Error);
            }
            return success;
        }

        private bool SaveRecord(DbTransaction transaction)
        {
            bool success = false;
            // A fresh query, bound to the caller's transaction, with an empty parameter list. It
            // is freed at the end of the method whichever branch runs.
            Shared.MyQuery record = connection.AddQuery(StringTable.Get(-371520244), new List<QueryParameter>(), true, transaction);
            // Clears any earlier field info so that only the values put below are written.
            record.ClearFieldsInfo();
            record.FieldPut(StringTable.Get(-371533578), this.keyValue1);
            record.FieldPut(StringTable.Get(-371533576), this.keyValue2);
            record.FieldPut(StringTable.Get(-371571084), this.keyValue3);
            record.FieldPut(StringTable.Get(-371571098), this.keyValue4);
            record.FieldPut(StringTable.Get(-371531800), this.FieldInput10.Text);
            // Numeric amounts are read back through the controller as doubles instead of as raw
            // text.
            record.FieldPut(StringTable.Get(-371532798), this.controller.GetDouble(StringTable.Get(-371532798)), 2, false);
            record.FieldPut(StringTable.Get(-371461281), this.FieldInput17.Text, true);
            record.FieldPut(StringTable.Get(-371531802), this.controller.GetDouble(StringTable.Get(-371531802)), 2, false);
            record.FieldPut(StringTable.Get(-371461325), this.FieldInput30.Text.Length == 0 ? string.Empty : this.FieldInput30.Text, true);
            record.FieldPut(StringTable.Get(-371533724), this.keyValue5);
            // A blank or whitespace-only item code is stored as five spaces, matching the item
            // field's length of 5. For example, "  " becomes "     ". Any other text is stored
            // untrimmed.
            record.FieldPut(StringTable.Get(-371564901), this.FieldInput23.Text.Trim() == string.Empty ? string.Empty.PadLeft(5, ' ') : this.FieldInput23.Text);
            // The total is looked up for the typed item inside the same transaction, so it sees
            // data written earlier in this save.
            record.FieldPut(StringTable.Get(-371519494), queryService.GetAmountTotal(this.FieldInput23.Text, transaction), 0, false);
            record.FieldPut(StringTable.Get(-371532935), this.FieldInput07.Text);
            record.FieldPut(StringTable.Get(-371519508), this.keyValue6);
            record.FieldPut(StringTable.Get(-371461311), this.FieldInput20.Text, true);
            record.FieldPut(StringTable.Get(-371461339), this.FieldInput33.Text, true);
            // The third account and code are stored only when the checkbox is exactly true.
            // Unchecked and indeterminate both store empty strings.
            record.FieldPut(StringTable.Get(-371461353), this.IncludeCheckBox.IsChecked == true ? this.FieldInput37.Text : string.Empty, true);
            record.FieldPut(StringTable.Get(-371461351), this.IncludeCheckBox.IsChecked == true ? this.FieldInput40.Text : string.Empty, true);
            record.FieldPut(StringTable.Get(-371570669), this.postingValue);
            record.FieldPut(StringTable.Get(-371570080), this.controller.GetDate(StringTable.Get(-371570080)));
            record.FieldPut(StringTable.Get(-371570094), this.controller.GetDate(StringTable.Get(-371570094)));
            record.FieldPut(StringTable.Get(-371569671), this.FieldInput47.Text, true);
            record.FieldPut(StringTable.Get(-371569673), this.FieldInput49.Text, true);
            // The row is matched on all six key values from the context, including the two that
            // were not used to load it.
            var keys = new List<QueryParameter>
            {
                CreateParameter(StringTable.Get(-371533578), keyValue1),
                CreateParameter(StringTable.Get(-371533576), keyValue2),
                CreateParameter(StringTable.Get(-371571084), keyValue3),
                CreateParameter(StringTable.Get(-371571098), keyValue4),
                CreateParameter(StringTable.Get(-371533724), keyValue5),
                CreateParameter(StringTable.Get(-371519508), keyValue6)
            };
            if (this.controller.Mode == EditMode.Modify)
            {
                // Any result of zero or more counts as success, so an update that matches no row
                // still lets OnSave go on to the posting and commit.
                success = record.Update(StringTable.Get(-371564908), StringTable.Get(-371520901), keys, transaction) >= 0;
            }
            else if (this.controller.Mode == EditMode.Delete)
            {
                // The same rule applies to delete: zero affected rows still counts as success.
                success = record.Delete(StringTable.Get(-371564908), StringTable.Get(-371520901), keys, transaction) >= 0;
            }
            this.connection.FreeQuery(record);
            return success;
        }
	}
}
