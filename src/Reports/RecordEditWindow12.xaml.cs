/*
 * Edits one record in a WPF window and saves it in a database transaction. One of three
 * constructors records how it was opened: from a report request, with caller text boxes to fill,
 * or with field values passed in. LoadFields then reads the stored record when the mode needs it,
 * fills about two dozen instance fields, and registers each input box with a FormController.
 * OnInitialize and Save are handed to that controller as its Prepare and Save callbacks. Save
 * writes through the shared connection, makes sure a companion row exists, commits, and returns
 * the result to the request or to the caller's boxes. recordQuery stays open from LoadFields until
 * WindowUnloaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports {
    public sealed partial class RecordEditWindow12 : BaseWindow {
        /// <summary>
        /// Built in LoadFields and never replaced. It holds the field list, the effective mode, the
        /// status panel and the save button, and Save reads its Mode and TableName.
        /// </summary>
        private FormController controller;
        /// <summary>
        /// Set only by the request constructor. When it is non-null it decides the mode and the
        /// title prefix, and Save reports the commit result to it instead of closing the window.
        /// </summary>
        private readonly ReportRequest request;
        /// <summary>
        /// Opened in LoadFields only for non-insert modes, so it stays null for inserts.
        /// LoadFields, OnInitialize and WindowUnloaded all read it, so it must be opened before the
        /// Update or Delete paths use it.
        /// </summary>
        private MyQuery recordQuery;
        /// <summary>
        /// Set only by the constructor that takes explicit field values. After a successful commit,
        /// Save then stores the record id in Tag for the caller to read.
        /// </summary>
        private bool returnIdInTag;
        /// <summary>
        /// Caller-owned box set by the code/name constructor. Save writes the final record id into
        /// it after commit.
        /// </summary>
        private TextBox targetCodeBox;
        /// <summary>
        /// Caller-owned box that receives the description text after a successful save. It is also
        /// read at construction as a description override.
        /// </summary>
        private TextBox targetNameBox;
        private readonly Formatter formatter = new Formatter();
        private readonly ConfigStore configStore = new ConfigStore();
        /// <summary>
        /// Fetched from the global store when the window is constructed. The cast assumes the
        /// stored object is a MyConnect.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly FieldLookupHelper lookupHelper = new FieldLookupHelper();
        /// <summary>
        /// Built from a global string value. It translates the three mode titles and the fallback
        /// caption in LoadFields.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();
        /// <summary>
        /// The code the record is opened and saved under. Save compares it with the request's
        /// current code to decide whether to refresh the request.
        /// </summary>
        private string currentCode = string.Empty;
        /// <summary>
        /// None means the caller gave no mode. LoadFields then uses the first mode title and gives
        /// the controller Insert.
        /// </summary>
        private EditMode editMode = EditMode.None;
        private string initialCode = string.Empty;
        /// <summary>
        /// Starts as the caller's label or id. It is replaced by the stored id when the record
        /// loads, and by a newly generated id when Save inserts.
        /// </summary>
        private string recordId = string.Empty;
        private string descriptionValue = string.Empty;
        private string categoryValue = string.Empty;
        private string remarksValue = string.Empty;
        private string titleValue = string.Empty;
        private string notesValue = string.Empty;
        private string referenceValue = string.Empty;
        private string unitValue = string.Empty;
        private string field12Value = string.Empty;
        private string field13Value = string.Empty;
        private string field14Value = string.Empty;
        private string field15Value = string.Empty;
        private string field16Value = string.Empty;
        private string field17Value = string.Empty;
        private string field18Value = string.Empty;
        private string field19Value = string.Empty;
        /// <summary>
        /// Unlike the other values, fields 23 and 24 start from table-defined defaults. A new
        /// record therefore opens with those values already filled in.
        /// </summary>
        private string field23Value = StringTable.Get(-371489001);
        private string field24Value = StringTable.Get(-371546177);
        private string field25Value = string.Empty;
        private string field26Value = string.Empty;
        private string field21Value = string.Empty;
        private string field22Value = string.Empty;
        private string field20Value = string.Empty;

        /// <summary>
        /// Used when a report request drives the edit. With a null request, Owner stays unset and
        /// the controller falls back to Insert. The window shows itself modelessly.
        /// </summary>
        public RecordEditWindow12(ReportRequest reportRequest) {
            if(reportRequest != null) {
                request = reportRequest;
                Owner = reportRequest.Window;
            }
            InitializeComponent();
            LoadFields();
            Show();
        }
        /// <summary>
        /// Both text boxes must be non-null because their Text is read here. recordId comes from
        /// the code box. A non-empty name box overrides the description argument: description "A"
        /// with a name box holding "B" yields "B".
        /// </summary>
        public RecordEditWindow12(Window owner, string code, TextBox codeInput, TextBox nameInput, EditMode mode, string description = null) {
            Owner = owner;
            initialCode = code;
            targetCodeBox = codeInput;
            targetNameBox = nameInput;
            recordId = codeInput.Text;
            descriptionValue = description != null ? description : string.Empty;
            editMode = mode;
            if(targetNameBox.Text != string.Empty) {
                descriptionValue = targetNameBox.Text;
            }
            InitializeComponent();
            LoadFields();
            Show();
        }
        /// <summary>
        /// Does not call Show, so the caller decides how to display the window. Nulls for fields 19
        /// to 22 become empty strings, while the other arguments are stored as given.
        /// </summary>
        public RecordEditWindow12(Window owner, EditMode mode, string id, string code, string description, string category, string remarks, string title, string field16, string field19, string field21, string field22, string field20, string field23, string field24) {
            Owner = owner;
            initialCode = code;
            recordId = id;
            descriptionValue = description;
            categoryValue = category;
            remarksValue = remarks;
            titleValue = title;
            field16Value = field16;
            field19Value = field19 == null ? string.Empty : field19;
            field23Value = field23;
            field24Value = field24;
            field21Value = field21 == null ? string.Empty : field21;
            field22Value = field22 == null ? string.Empty : field22;
            field20Value = field20 == null ? string.Empty : field20;
            editMode = mode;
            returnIdInTag = true;
            InitializeComponent();
            LoadFields();
        }
        /// <summary>
        /// Loads the starting values, builds the window title, and registers every field with the
        /// controller before starting it. There are three branches: an explicit Update or Delete
        /// mode, a request in a non-insert mode, and a request in insert mode.
        /// </summary>
        private void LoadFields() {
            // Only the non-request constructors can set editMode, so this branch never runs for a
            // request.
            if(editMode == EditMode.Update || editMode == EditMode.Delete) {
                currentCode = initialCode;
                // Looks the record up by code and the id given by the caller. If Status is false,
                // every value keeps what the constructor assigned.
                recordQuery = queryService.OpenByCodeAndLabel(currentCode, recordId);
                if(recordQuery.Status) {
                    // Each stored column overwrites the matching instance field. The field
                    // registrations below pick these values up because request is null on this
                    // path.
                    recordId = recordQuery.FieldGet(StringTable.Get(-371525667));
                    descriptionValue = recordQuery.FieldGet(StringTable.Get(-371546817));
                    categoryValue = recordQuery.FieldGet(StringTable.Get(-371585769));
                    remarksValue = recordQuery.FieldGet(StringTable.Get(-371585767));
                    titleValue = recordQuery.FieldGet(StringTable.Get(-371585781));
                    notesValue = recordQuery.FieldGet(StringTable.Get(-371462159));
                    referenceValue = recordQuery.FieldGet(StringTable.Get(-371587845));
                    unitValue = recordQuery.FieldGet(StringTable.Get(-371462173));
                    field12Value = recordQuery.FieldGet(StringTable.Get(-371462187));
                    field13Value = recordQuery.FieldGet(StringTable.Get(-371462201));
                    field14Value = recordQuery.FieldGet(StringTable.Get(-371462199));
                    field15Value = recordQuery.FieldGet(StringTable.Get(-371462213));
                    field16Value = recordQuery.FieldGet(StringTable.Get(-371473868));
                    field17Value = recordQuery.FieldGet(StringTable.Get(-371462227));
                    field18Value = recordQuery.FieldGet(StringTable.Get(-371462241));
                    field19Value = recordQuery.FieldGet(StringTable.Get(-371546847));
                    field23Value = recordQuery.FieldGet(StringTable.Get(-371466968));
                    field24Value = recordQuery.FieldGet(StringTable.Get(-371564773));
                    field25Value = recordQuery.FieldGet(StringTable.Get(-371531540));
                    field26Value = recordQuery.FieldGet(StringTable.Get(-371531554));
                    field21Value = recordQuery.FieldGet(StringTable.Get(-371563756));
                    field22Value = recordQuery.FieldGet(StringTable.Get(-371563770));
                    field20Value = recordQuery.FieldGet(StringTable.Get(-371563742));
                }
            } else if(request != null && request.Mode != EditMode.Insert) {
                // Both the code and the id come from the request. Only the id is copied here; the
                // field registrations read the other values straight from recordQuery.
                currentCode = request.GetValue(StringTable.Get(-371527089));
                recordQuery = queryService.OpenByCodeAndLabel(currentCode, request.GetValue(StringTable.Get(-371525667)));
                if(recordQuery.Status) {
                    recordId = recordQuery.FieldGet(StringTable.Get(-371525667));
                }
            } else if(request != null) {
                // An insert through a request only needs the code. The other values stay at their
                // defaults, and recordQuery stays null.
                currentCode = request.GetValue(StringTable.Get(-371527089));
            }
            // Indexed by the mode's integer value, so that value must fall between 0 and 2.
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            // With a request, the title is its caption, a separator and the mode title. Otherwise
            // it is a translated fixed caption, where a None mode shows the first entry.
            Title = request != null ? request.Caption() + StringTable.Get(-371551719) + modeTitles[(int)request.Mode] : localizer.Translate(StringTable.Get(-371462271)) + StringTable.Get(-371551719) + (editMode != EditMode.None ? modeTitles[(int)editMode] : modeTitles[0]);
            // The effective mode is the request's mode if there is a request, otherwise editMode
            // unless it is None, otherwise Insert. OnInitialize and Save both branch on this
            // value.
            controller = new FormController() { TableName = StringTable.Get(-371564777), Window = this, Prepare = new IsReadyCheck(OnInitialize), Mode = request != null ? request.Mode : editMode != EditMode.None ? editMode : EditMode.Insert, Save = new IsEnabledCheck(Save), StatusPanel = detailsPanel, SaveButton = saveButton };
            // The code field shows currentCode, or initialCode when currentCode is empty, as on
            // the explicit-values path. F1 or the lookup button runs PickCode.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371527089), currentCode == string.Empty ? initialCode : currentCode, new ActionHandler(ValidateCode), codeLabel, codeBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(PickCode), Button = codeLookupButton } }));
            // Every field below picks its starting value the same way. A request in insert mode
            // uses the instance default, a request in another mode reads the column from
            // recordQuery, and with no request the instance field is used.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371546817), request != null ? request.Mode == EditMode.Insert ? descriptionValue : recordQuery.FieldGet(StringTable.Get(-371546817)) : descriptionValue, new ActionHandler(controller.ValidateRequired), descriptionLabel, descriptionBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371585769), request != null ? request.Mode == EditMode.Insert ? categoryValue : recordQuery.FieldGet(StringTable.Get(-371585769)) : categoryValue, new ActionHandler(ValidateCategory), categoryLabel, categoryBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(PickCategory), Button = categoryLookupButton } }));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371585767), request != null ? request.Mode == EditMode.Insert ? remarksValue : recordQuery.FieldGet(StringTable.Get(-371585767)) : remarksValue, new ActionHandler(controller.ValidateValue), remarksLabel, remarksBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371585781), request != null ? request.Mode == EditMode.Insert ? titleValue : recordQuery.FieldGet(StringTable.Get(-371585781)) : titleValue, new ActionHandler(controller.ValidateValue), titleLabel, titleBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462159), request != null ? request.Mode == EditMode.Insert ? notesValue : recordQuery.FieldGet(StringTable.Get(-371462159)) : notesValue, new ActionHandler(controller.ValidateValue), notesLabel, notesBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371587845), request != null ? request.Mode == EditMode.Insert ? referenceValue : recordQuery.FieldGet(StringTable.Get(-371587845)) : referenceValue, new ActionHandler(controller.ValidateValue), referenceLabel, referenceBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462173), request != null ? request.Mode == EditMode.Insert ? unitValue : recordQuery.FieldGet(StringTable.Get(-371462173)) : unitValue, new ActionHandler(controller.ValidateValue), unitLabel, unitBox));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462187), request != null ? request.Mode == EditMode.Insert ? field12Value : recordQuery.FieldGet(StringTable.Get(-371462187)) : field12Value, new ActionHandler(controller.ValidateValue), field12Label, field12Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462201), request != null ? request.Mode == EditMode.Insert ? field13Value : recordQuery.FieldGet(StringTable.Get(-371462201)) : field13Value, new ActionHandler(controller.ValidateValue), field13Label, field13Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462199), request != null ? request.Mode == EditMode.Insert ? field14Value : recordQuery.FieldGet(StringTable.Get(-371462199)) : field14Value, new ActionHandler(controller.ValidateValue), field14Label, field14Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462213), request != null ? request.Mode == EditMode.Insert ? field15Value : recordQuery.FieldGet(StringTable.Get(-371462213)) : field15Value, new ActionHandler(controller.ValidateValue), field15Label, field15Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371473868), request != null ? request.Mode == EditMode.Insert ? field16Value : recordQuery.FieldGet(StringTable.Get(-371473868)) : field16Value, new ActionHandler(controller.ValidateValue), field16Label, field16Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462227), request != null ? request.Mode == EditMode.Insert ? field17Value : recordQuery.FieldGet(StringTable.Get(-371462227)) : field17Value, new ActionHandler(controller.ValidateValue), field17Label, field17Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371462241), request != null ? request.Mode == EditMode.Insert ? field18Value : recordQuery.FieldGet(StringTable.Get(-371462241)) : field18Value, new ActionHandler(controller.ValidateValue), field18Label, field18Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371546847), request != null ? request.Mode == EditMode.Insert ? field19Value : recordQuery.FieldGet(StringTable.Get(-371546847)) : field19Value, new ActionHandler(controller.ValidateValue), field19Label, field19Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371563742), request != null ? request.Mode == EditMode.Insert ? field20Value : recordQuery.FieldGet(StringTable.Get(-371563742)) : field20Value, new ActionHandler(controller.ValidateValue), field20Label, field20Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371563756), request != null ? request.Mode == EditMode.Insert ? field21Value : recordQuery.FieldGet(StringTable.Get(-371563756)) : field21Value, new ActionHandler(controller.ValidateValue), field21Label, field21Box));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371563770), request != null ? request.Mode == EditMode.Insert ? field22Value : recordQuery.FieldGet(StringTable.Get(-371563770)) : field22Value, new ActionHandler(controller.ValidateValue), field22Label, field22Box));
            // Fields 23 to 26 each get two bindings: F1 opens a picker and F2 opens a separate
            // editor window for the linked value.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371466968), request != null ? request.Mode == EditMode.Insert ? field23Value : recordQuery.FieldGet(StringTable.Get(-371466968)) : field23Value, new ActionHandler(ValidateField23), field23Label, field23Box, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(PickField23), Button = field23PickButton }, new KeyBinding() { Key = Key.F2, Handler = new IsValidCheck(EditField23), Button = field23EditButton } }));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371564773), request != null ? request.Mode == EditMode.Insert ? field24Value : recordQuery.FieldGet(StringTable.Get(-371564773)) : field24Value, new ActionHandler(ValidateField24), field24Label, field24Box, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(PickField24), Button = field24PickButton }, new KeyBinding() { Key = Key.F2, Handler = new IsValidCheck(EditField24), Button = field24EditButton } }));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371531540), request != null ? request.Mode == EditMode.Insert ? field25Value : recordQuery.FieldGet(StringTable.Get(-371531540)) : field25Value, new ActionHandler(ValidateField25), field25Label, field25Box, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(PickField25), Button = field25PickButton }, new KeyBinding() { Key = Key.F2, Handler = new IsValidCheck(EditField25), Button = field25EditButton } }));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371531554), request != null ? request.Mode == EditMode.Insert ? field26Value : recordQuery.FieldGet(StringTable.Get(-371531554)) : field26Value, new ActionHandler(ValidateField26), field26Label, field26Box, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new IsValidCheck(PickField26), Button = field26PickButton }, new KeyBinding() { Key = Key.F2, Handler = new IsValidCheck(EditField26), Button = field26EditButton } }));
            // Called only after every field has been added, so the controller starts with the
            // complete list.
            controller.Start();
        }
        /// <summary>
        /// Opens a selection dialog that writes into codeBox and codeResultBox. It returns true
        /// whatever the user picks.
        /// </summary>
        private bool PickCode() {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371488706), new List<TextInputHolder>() { new TextInputHolder() { Caption = StringTable.Get(-371555574), InputBox = codeBox }, new TextInputHolder() { Caption = StringTable.Get(-371555588), InputBox = codeResultBox } }, DialogMode.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateCode() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371555574));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);
            string name;
            // Checks the entered code against the configured lookup. Its result decides validity,
            // and the name found goes into codeResultBox. The numeric argument differs by field: 3
            // here, 10 for category, 2 for fields 23 and 24.
            bool valid = configStore.Validate(controller, StringTable.Get(-371527089), controller.GetText(StringTable.Get(-371527089)), 3, ExecutionMode.Required, StringTable.Get(-371555577), parameters, StringTable.Get(-371555588), out name);
            codeResultBox.Text = name;
            return valid;
        }
        private bool PickCategory() {
            // A single pick fills three boxes at once: category, remarks and title.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371462284), new List<TextInputHolder>() { new TextInputHolder() { Caption = StringTable.Get(-371462278), InputBox = categoryBox }, new TextInputHolder() { Caption = StringTable.Get(-371462292), InputBox = remarksBox }, new TextInputHolder() { Caption = StringTable.Get(-371462306), InputBox = titleBox } }, DialogMode.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }
        private bool ValidateCategory() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371462278));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);
            string name;
            // The outcome is ignored, so category never blocks saving. The name found replaces
            // whatever is in remarksBox.
            configStore.Validate(controller, StringTable.Get(-371585769), controller.GetText(StringTable.Get(-371585769)), 10, ExecutionMode.Optional, StringTable.Get(-371462336), parameters, StringTable.Get(-371462292), out name);
            remarksBox.Text = name;
            return true;
        }
        private bool PickField23() {
            // Same pattern as PickCode, bound to field23Box and its result box.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371470189), new List<TextInputHolder>() { new TextInputHolder() { Caption = StringTable.Get(-371565326), InputBox = field23Box }, new TextInputHolder() { Caption = StringTable.Get(-371546972), InputBox = field23ResultBox } }, DialogMode.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }
        private bool EditField23() {
            // Opens another editor window bound to the field 23 boxes, so that window can write a
            // new value back into them.
            new RecordEditWindow10(this, field23Box, field23ResultBox);
            return true;
        }
        private bool ValidateField23() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371565326));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);
            string name;
            // Required mode. An invalid field 23 makes this method return false.
            bool valid = configStore.Validate(controller, StringTable.Get(-371466968), controller.GetText(StringTable.Get(-371466968)), 2, ExecutionMode.Required, StringTable.Get(-371479895), parameters, StringTable.Get(-371546972), out name);
            field23ResultBox.Text = name;
            return valid;
        }
        private bool PickField24() {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371469551), new List<TextInputHolder>() { new TextInputHolder() { Caption = StringTable.Get(-371546156), InputBox = field24Box }, new TextInputHolder() { Caption = StringTable.Get(-371546170), InputBox = field24ResultBox } }, DialogMode.Select) { Owner = this };
            dialog.ShowDialog();
            return true;
        }
        private bool EditField24() {
            // Same as EditField23, but for field 24 with a different editor window.
            new RecordEditWindow9(this, field24Box, field24ResultBox);
            return true;
        }
        private bool ValidateField24() {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371546156));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);
            string name;
            // Optional mode, but the method still returns the validation result, unlike
            // ValidateCategory.
            bool valid = configStore.Validate(controller, StringTable.Get(-371564773), controller.GetText(StringTable.Get(-371564773)), 2, ExecutionMode.Optional, StringTable.Get(-371546168), parameters, StringTable.Get(-371546170), out name);
            field24ResultBox.Text = name;
            return valid;
        }
        private bool PickField25() {
            // The current code in codeBox is passed as context, so field 25 lookups depend on the
            // code entered first.
            return lookupHelper.ShowEscapedInputDialog(this, codeBox.Text, field25Box, field25ResultBox);
        }
        private bool EditField25() {
            // Builds a proposed code from the entered code, field 24's text and a fixed string. It
            // is passed with the description to the editor window.
            string nextCode = queryService.BuildNextCode(codeBox.Text, field24Box.Text, StringTable.Get(-371462345));
            new RecordEditWindow18(this, codeBox.Text, field25Box, field25ResultBox, nextCode, descriptionBox.Text, StringTable.Get(-371546903));
            return true;
        }
        private bool ValidateField25() {
            // Delegates checking to the lookup helper, scoped by the current code and filling
            // field25ResultBox.
            return lookupHelper.ValidateCodeInput(controller, codeBox.Text, field25Box, field25ResultBox, true);
        }
        private bool PickField26() {
            return lookupHelper.ShowEscapedInputDialog(this, codeBox.Text, field26Box, field26ResultBox);
        }
        private bool EditField26() {
            // Same as EditField25, but for field 26 with its own fixed parts.
            string nextCode = queryService.BuildNextCode(codeBox.Text, field24Box.Text, StringTable.Get(-371565503));
            new RecordEditWindow18(this, codeBox.Text, field26Box, field26ResultBox, nextCode, descriptionBox.Text, StringTable.Get(-371489001));
            return true;
        }
        private bool ValidateField26() {
            // Same check as ValidateField25, applied to the field 26 boxes.
            return lookupHelper.ValidateCodeInput(controller, codeBox.Text, field26Box, field26ResultBox, true);
        }
        /// <summary>
        /// Fills every read-only result box from the current input text. Codes loaded from storage
        /// therefore show their names without a manual lookup.
        /// </summary>
        private bool OnInitialize() {
            codeResultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), codeBox.Text, StringTable.Get(-371555588), null);
            field24ResultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371546168), StringTable.Get(-371546156), field24Box.Text, StringTable.Get(-371546170), null);
            field23ResultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479895), StringTable.Get(-371565326), field23Box.Text, StringTable.Get(-371546972), null);
            string value;
            // The same out variable is reused for fields 25 and 26, so each result box is assigned
            // right after its call.
            queryService.TryGetFieldWithTransaction(codeBox.Text, field25Box.Text, out value, null);
            field25ResultBox.Text = value;
            queryService.TryGetFieldWithTransaction(codeBox.Text, field26Box.Text, out value, null);
            field26ResultBox.Text = value;
            if(controller.Mode == EditMode.Update || controller.Mode == EditMode.Delete) {
                // Passes one stored column to MessageDialog.apf with toolbarPanel.fbg. Save later
                // writes that same column from MessageDialog.apf's result.
                MessageDialog.apf(toolbarPanel.fbg, recordQuery.FieldGet(StringTable.Get(-371462337)), StringTable.Get(-371484156));
                // The code is part of the record's key, so it is locked once an existing record is
                // open.
                codeBox.IsEnabled = false;
                codeBox.IsEnabled = false;
                codeLookupButton.IsEnabled = false;
                // Recomputed after the lock so the result box matches the fixed code.
                codeResultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), codeBox.Text, StringTable.Get(-371555588), null);
                if(controller.Mode == EditMode.Delete) {
                    // Delete mode also disables the toolbar and every pick and edit button, so
                    // linked values cannot change before the delete.
                    toolbarPanel.IsEnabled = false;
                    field24PickButton.IsEnabled = false;
                    field24EditButton.IsEnabled = false;
                    field23PickButton.IsEnabled = false;
                    field23EditButton.IsEnabled = false;
                    field25PickButton.IsEnabled = false;
                    field25EditButton.IsEnabled = false;
                    field26PickButton.IsEnabled = false;
                    field26EditButton.IsEnabled = false;
                }
            }
            return true;
        }
        /// <summary>
        /// Writes the record in the controller's mode inside one transaction. On success it makes
        /// sure a companion row keyed by the code and a fixed id exists. It returns true exactly
        /// when the main write result is zero or more.
        /// </summary>
        private bool Save() {
            MyQuery query;
            QueryOptions transaction;
            MyQuery systemQuery;
            int result;
            string tableName = StringTable.Get(-371462367);
            bool closeWindow = false;
            List<QueryParameter> keys = new List<QueryParameter>();
            QueryParameter codeKey = new QueryParameter();
            codeKey.SetName(StringTable.Get(-371527089));
            codeKey.SetValue(codeBox.Text);
            keys.Add(codeKey);
            QueryParameter idKey = new QueryParameter();
            idKey.SetName(StringTable.Get(-371525667));
            idKey.SetValue(recordId);
            keys.Add(idKey);
            // The main query is keyed by the entered code and the current recordId. The same key
            // list is reused for Update and Delete.
            query = connection.AddQuery(StringTable.Get(-371462389) + tableName, keys, true);
            query.ClearFieldsInfo();
            // Everything below, including id generation, shares this transaction, so a rollback
            // discards all of it.
            transaction = connection.BeginTransaction();
            if(controller.Mode == EditMode.Insert) {
                // Inserts generate the id inside the transaction, with 5 as a width argument. The
                // code and the new id are then put into the query.
                recordId = queryService.NextSequenceCodeFormatted(StringTable.Get(-371564777), StringTable.Get(-371525667), 5, transaction);
                query.FieldPut(StringTable.Get(-371527089), codeBox.Text);
                query.FieldPut(StringTable.Get(-371525667), recordId);
            }
            // Tag is cleared first, so it only holds an id after a successful commit.
            Tag = string.Empty;
            queryService.CopyRecordFields(controller, query);
            // Caps the description at 100 characters and the title at 50. For example, a
            // 120-character description keeps only its first 100 characters.
            if(query.FieldGetBuffer(StringTable.Get(-371546817)).Length > 100) {
                query.FieldPut(StringTable.Get(-371546817), query.FieldGetBuffer(StringTable.Get(-371546817)).Substring(0, 100));
            }
            if(query.FieldGetBuffer(StringTable.Get(-371585781)).Length > 50) {
                query.FieldPut(StringTable.Get(-371585781), query.FieldGetBuffer(StringTable.Get(-371585781)).Substring(0, 50));
            }
            // Stamps each write with MessageDialog.apf's value, formatter.nxn applied to the
            // current time, a global value and the machine name.
            query.FieldPut(StringTable.Get(-371462337), MessageDialog.apf(toolbarPanel.fbg), true);
            query.FieldPutDateTime(StringTable.Get(-371462424), formatter.nxn(DateTime.Now));
            query.FieldPut(StringTable.Get(-371462438), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
            query.FieldPut(StringTable.Get(-371462452), Environment.MachineName);
            // A delete runs only if VerifyFieldPairUniqueAlt returns true. Otherwise result is -1,
            // which leads to a rollback.
            if(controller.Mode == EditMode.Insert) {
                result = query.Insert(controller.TableName, transaction);
            } else if(controller.Mode == EditMode.Update) {
                result = query.Update(controller.TableName, tableName, keys, transaction);
            } else if(queryService.VerifyFieldPairUniqueAlt(transaction, codeBox.Text, recordId)) {
                result = query.Delete(controller.TableName, tableName, keys, transaction);
            } else {
                result = -1;
            }
            // Runs after the main write succeeds, looking up the companion row for this code with
            // the same transaction.
            if(result >= 0) {
                List<QueryParameter> systemKeys = new List<QueryParameter>();
                QueryParameter systemCodeKey = new QueryParameter();
                systemCodeKey.SetName(StringTable.Get(-371527089));
                systemCodeKey.SetValue(codeBox.Text);
                systemKeys.Add(systemCodeKey);
                QueryParameter systemIdKey = new QueryParameter();
                systemIdKey.SetName(StringTable.Get(-371525667));
                systemIdKey.SetValue(StringTable.Get(-371531305));
                systemKeys.Add(systemIdKey);
                // Opened inside the transaction, so it sees rows written earlier in this save.
                systemQuery = connection.AddQuery(StringTable.Get(-371462389) + tableName, systemKeys, true, transaction);
                // When no companion row exists, one is inserted with values read by
                // ReadFieldAndUpdate in the same transaction.
                if(!systemQuery.Status) {
                    systemQuery.ClearFieldsInfo();
                    systemQuery.FieldPut(StringTable.Get(-371525667), queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371472966), null));
                    systemQuery.FieldPut(StringTable.Get(-371546817), StringTable.Get(-371462466));
                    systemQuery.FieldPut(StringTable.Get(-371585767), queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371462486), null));
                    systemQuery.FieldPut(StringTable.Get(-371527089), codeBox.Text);
                    systemQuery.Insert(StringTable.Get(-371564777), transaction);
                }
                // Freed whether or not a companion row was inserted.
                systemQuery.FreeQuery();
                if(request != null) {
                    // With a request, Saved holds the commit result and the window stays open. The
                    // request refreshes only if the commit succeeded and its code still equals
                    // currentCode.
                    request.Saved = connection.Commit(transaction);
                    if(request.Saved && request.GetValue(StringTable.Get(-371527089)) == currentCode) {
                        request.Refresh();
                    }
                } else {
                    // If the commit fails, this returns false before any caller box, Tag or Close
                    // is touched.
                    if(!connection.Commit(transaction)) {
                        return false;
                    }
                    // After a successful commit, the caller's boxes receive the final id and the
                    // description.
                    if(targetCodeBox != null) {
                        targetCodeBox.Text = recordId;
                    }
                    if(targetNameBox != null) {
                        targetNameBox.Text = descriptionBox.Text;
                    }
                    if(returnIdInTag) {
                        Tag = recordId;
                    }
                    closeWindow = true;
                }
            } else {
                // A negative result from insert, update or the delete check undoes everything in
                // the transaction.
                connection.Rollback(transaction);
            }
            query.FreeQuery();
            if(closeWindow) {
                // Closes only after a successful commit with no request.
                Close();
            }
            return result >= 0;
        }
        /// <summary>
        /// Releases the loaded record when the window unloads. The null check covers inserts, where
        /// the record is never opened.
        /// </summary>
        private void WindowUnloaded(object sender, RoutedEventArgs e) {
            if(recordQuery != null) {
                recordQuery.FreeQuery();
            }
        }
    }
}
