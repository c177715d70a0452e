/*
 * Provides a dialog that inserts, updates or deletes one record, driven by the CalculationContext
 * the caller passes in. The constructor stores that context and hands it to SetupForm. SetupForm
 * builds a FormController with two fields, the code and the name, registers PrepareFields as its
 * initialize callback and Save as its save callback, then initializes it. ValidateCode checks the
 * code field: it must be non-empty and must pass CodeValidator.IsUnique. Save writes the change
 * inside a transaction and commits only when the query reports a non-negative result. After a
 * commit it also pushes the commit result back to the caller's context and refreshes it.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Resources;
namespace Reports {
    public sealed partial class RecordEditDialog: BaseWindow {
        /// <summary>
        /// The caller's context, kept so PrepareFields can read the current row and Save can set
        /// LastCommit and call Refresh after a commit.
        /// </summary>
        private readonly CalculationContext callerContext;
        private FormController controller;
        private readonly MyConnect connection = (MyConnect)Formatter.GetValue(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetValue(StringTable.Get(-371555386)));
        private readonly CodeValidator validator = new CodeValidator();
        public RecordEditDialog(CalculationContext context) {
            InitializeComponent();
            // Assigned before SetupForm runs, so it is already set if the controller's initialize
            // callback, PrepareFields, runs during setup.
            callerContext = context;
            SetupForm(context);
        }

        private void SetupForm(CalculationContext context)
        {
            string codeValue;
            // Indexed by the numeric value of context.Mode on the Title line, so the order must
            // follow EditMode's values; a mode outside 0–2 throws IndexOutOfRangeException.
            string[] modeNames = new string[] {
                localizer.Translate(StringTable.Get(-371466609)),
                localizer.Translate(StringTable.Get(-371466640)),
                localizer.Translate(StringTable.Get(-371466651))
            };
            // Insert starts with a blank code; every other mode preloads the code from the
            // caller's current row.
            if (context.Mode == EditMode.Insert)
            {
                codeValue = string.Empty;
            }
            else
            {
                codeValue = context.GetFieldValue(StringTable.Get(-371571914));
            }
            Title = context.GetCaption() + StringTable.Get(-371551719) + modeNames[(int)context.Mode];
            this.controller = new FormController()
            {
                TableName = StringTable.Get(-371571911),
                Owner = this,
                OnInitialize = new InitializeCallback(PrepareFields),
                Mode = context.Mode,
                OnSave = new SaveCallback(Save),
                StatusPanel = StatusPanelControl,
                SaveButton = SaveButton
            };
            // The code field name is reused by PrepareFields through IndexOf and by ValidateCode
            // and Save, so all of them address the same field.
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371571914), codeValue, new ValidationHandler(ValidateCode), CodeLabel, CodeTextBox, null, null));
            this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371571962), context.Mode == EditMode.Insert ? string.Empty : context.GetFieldValue(StringTable.Get(-371571962)), new ValidationHandler(this.controller.ValidateNotEmpty), NameLabel, NameTextBox, null, null));
            // Called only after both fields are added, because PrepareFields looks them up by
            // name.
            this.controller.Initialize();
        }
        private bool PrepareFields()
        {
            // Update and Delete lock the code field because Save uses its text to find the row.
            // Delete also locks name and description, leaving nothing editable. The method always
            // returns true.
            if (controller.Mode == EditMode.Update || controller.Mode == EditMode.Delete)
            {
                this.DescriptionTextBox.Text = this.callerContext.GetFieldValue(StringTable.Get(-371527261));
                this.controller.Fields[this.controller.IndexOf(StringTable.Get(-371571914))].Editor.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                {
                    this.controller.Fields[this.controller.IndexOf(StringTable.Get(-371571962))].Editor.IsEnabled = false;
                    this.DescriptionTextBox.IsEnabled = false;
                }
            }
            return true;
        }
        private bool ValidateCode()
        {
            // An empty code fails at once and shows a translated message in the status panel. A
            // non-empty code is then checked for uniqueness.
            bool isValid = this.controller.GetText(StringTable.Get(-371571914)).Length > 0;
            if (isValid)
            {
                // Builds one filter parameter named after the code field with an empty value;
                // target and filter both refer to this same list.
                List<QueryParameter> parameters = new List<QueryParameter>();
                List<QueryParameter> target = parameters;
                QueryParameter parameter = new QueryParameter();
                parameter.SetName(StringTable.Get(-371571914));
                parameter.SetValue(string.Empty);
                target.Add(parameter);
                List<QueryParameter> filter = parameters;
                isValid = this.validator.IsUnique(this.controller, StringTable.Get(-371571914), this.controller.GetValue(StringTable.Get(-371571914)), 10, ValidationMode.NotExists, this.controller.TableName, filter);
            }
            else
            {
                this.StatusPanelControl.MessageBlock.Text = this.localizer.Translate(StringTable.Get(-371400559));
            }
            return isValid;
        }
        private bool Save()
        {
            // The condition and its single parameter, the code text box value, are shared by query
            // creation, Update and Delete, so every mode addresses the row whose code matches the
            // text box.
            string condition = StringTable.Get(-371571923);
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371571914));
            parameter.SetValue(this.CodeTextBox.Text);
            parameters.Add(parameter);
            MyQuery query = this.connection.AddQuery(StringTable.Get(-371680438) + condition, parameters, true);
            // The transaction opens before the mode branch, so each branch runs in it and the
            // result check ends it with either a commit or a rollback.
            DbTransaction transaction = this.connection.BeginTransaction();
            int result;
            if (this.controller.Mode == EditMode.Insert)
            {
                // Insert writes code, name and description. Update, below, writes only name and
                // description, since the code field is locked in that mode.
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.Get(-371571914), this.CodeTextBox.Text);
                query.FieldPut(StringTable.Get(-371571962), this.NameTextBox.Text);
                query.FieldPut(StringTable.Get(-371527261), this.DescriptionTextBox.Text);
                result = query.Insert(this.controller.TableName, transaction);
            }
            else
            {
                if (controller.Mode == EditMode.Update)
                {
                    query.ClearFieldsInfo();
                    query.FieldPut(StringTable.Get(-371571962), NameTextBox.Text);
                    query.FieldPut(StringTable.Get(-371527261), DescriptionTextBox.Text, true);
                    result = query.Update(this.controller.TableName, condition, parameters, transaction);
                }
                else
                {
                    result = query.Delete(this.controller.TableName, condition, parameters, transaction);
                }
            }
            // A non-negative result counts as success: commit, store the commit result on the
            // caller's context, and refresh it. A negative result rolls back.
            if (result >= 0)
            {
                this.callerContext.LastCommit = this.connection.Commit(transaction);
                this.callerContext.Refresh();
            }
            else
            {
                this.connection.Rollback(transaction);
            }
            // The query is freed on both the commit and the rollback path; the return value
            // mirrors the commit decision.
            query.FreeQuery();
            return result >= 0;
        }
    }
}
