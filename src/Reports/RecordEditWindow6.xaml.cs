/*
 * Edits one record keyed by a code and a zero-padded sequence, opened either from a report request
 * or from another window that wants the saved sequence and third-field text written back into its
 * own text boxes. Each constructor runs InitializeEditor, which loads the existing record when the
 * request mode is non-zero, registers one controller field per column with validators and F1/F2
 * bindings, and activates the controller. PrepareForm, handed to the controller as its ready
 * check, fills the category list and locks inputs by mode. SaveRecord, the controller's save
 * action, writes all values in one transaction, and the loaded record is released when the window
 * unloads.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports
{
    public sealed partial class RecordEditWindow6 : BaseWindow
    {
        /// <summary>
        /// Created in InitializeEditor; every validator and both PrepareForm and SaveRecord read
        /// field values and the edit mode from it.
        /// </summary>
        private FormController controller;
        /// <summary>
        /// Stays null when the window is opened through the second constructor, which makes the
        /// editor behave as mode 0 with nothing loaded.
        /// </summary>
        private readonly ReportRequest request;
        /// <summary>
        /// Loaded only when a request with non-zero mode exists; PrepareForm reads the category and
        /// active flag from it in update or delete mode.
        /// </summary>
        private MyQuery record;
        /// <summary>
        /// Set only by the second constructor; SaveRecord writes SequenceBox into it after a
        /// successful commit when there is no request.
        /// </summary>
        private TextBox targetIdBox;
        private TextBox targetNameBox;
        private readonly FieldLookupHelper lookupHelper = new FieldLookupHelper();
        private readonly Formatter formatter = new Formatter();
        private readonly ConfigStore configStore = new ConfigStore();
        /// <summary>
        /// A MyConnect objektum
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.Resolve(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.Resolve(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();
        /// <summary>
        /// Key taken from the request; SaveRecord compares it with the request's current value to
        /// decide whether to refresh.
        /// </summary>
        private string code = string.Empty;
        /// <summary>
        /// Used as the initial code value only when code is still empty, as happens when there is
        /// no request.
        /// </summary>
        private readonly string defaultCode = string.Empty;
        private List<ListItem> categories = new List<ListItem>();

        public RecordEditWindow6(ReportRequest request)
        {
            // With a null request the owner stays unset and request remains null, so every later
            // request check takes its fallback branch.
            if (request != null)
            {
                this.request = request;
                Owner = request.Window;
            }
            // InitializeEditor uses the named controls, so InitializeComponent must run first;
            // Show is non-modal, so the constructor returns while the window stays open.
            InitializeComponent();
            InitializeEditor();
            Show();
        }

        public RecordEditWindow6(Window owner, string code, TextBox idBox, TextBox nameBox)
        {
            Owner = owner;
            defaultCode = code;
            targetIdBox = idBox;
            targetNameBox = nameBox;
            InitializeComponent();
            InitializeEditor();
            Show();
        }

        /// <summary>
        /// A Szerkesztő képernyő inicializálása.
        /// </summary>
        private void InitializeEditor()
        {
            // A non-zero mode means an existing record is being changed, so it is read by the code
            // and sequence pair from the request; mode 0 only takes the code.
            if (request != null && (int)request.Mode != 0)
            {
                code = request.FieldValue(StringTable.Get(-371571616));
                record = queryService.OpenByPrimaryPair(code, request.FieldValue(StringTable.Get(-371539093)));
            }
            else if (request != null)
            {
                code = request.FieldValue(StringTable.Get(-371571616));
            }
            // Indexed by the edit mode; for example mode 1 selects the second entry, and index 0
            // is used when there is no request.
            string[] modes =
            {
                localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)),
                localizer.Translate(StringTable.Get(-371466651))
            };
            Title = request != null
                ? request.Caption() + StringTable.Get(-371551719) + modes[(int)request.Mode]
                : localizer.Translate(StringTable.Get(-371461919)) + StringTable.Get(-371551719) + modes[0];

            // The mode is copied from the request, or 0 when there is none, and drives the
            // branches in PrepareForm and SaveRecord.
            controller = new FormController
            {
                TableName = StringTable.Get(-371561823),
                Window = this,
                ReadyCheck = new IsReadyCheck(PrepareForm),
                Mode = (EditMode)(request != null ? (int)request.Mode : 0),
                SaveAction = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBar,
                CancelButton = CancelButton
            };

            // The code field starts from code, falling back to defaultCode; for example with no
            // request and a default of "A1" the box shows "A1".
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371571616),
                code == string.Empty ? defaultCode : code,
                new ActionHandler(ValidateCode),
                CodeLabel,
                CodeBox,
                new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        PressedKey = Key.F1,
                        Handler = new IsValidCheck(OpenCodeSearch),
                        Button = CodeLookupButton
                    }
                }, null));
            // Like the fields after it, this starts empty with no request or in mode 0 and
            // otherwise from the loaded record, so record must be non-null whenever the mode is
            // non-zero.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371539093),
                request != null
                    ? (int)request.Mode == 0
                        ? string.Empty
                        : record.FieldGet(StringTable.Get(-371539093))
                    : string.Empty, new ActionHandler(ValidateSequence), SequenceLabel,
                SequenceBox, null, null));
            // The text of this field becomes the name written back to targetNameBox after a
            // standalone save.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371539107),
                request != null
                    ? (int)request.Mode == 0
                        ? string.Empty
                        : record.FieldGet(StringTable.Get(-371539107))
                    : string.Empty, new ActionHandler(controller.ValidateText),
                ThirdLabel,
                ThirdBox, null, null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371461932),
                request != null
                    ? (int)request.Mode == 0
                        ? string.Empty
                        : record.FieldGet(StringTable.Get(-371461932))
                    : string.Empty, new ActionHandler(controller.ValidateText),
                FourthLabel,
                FourthBox, null, null));
            // F1 searches for an existing reference and F2 opens a new editor to create one, both
            // scoped by the current code.
            controller.Fields.Add(controller.CreateField(
                StringTable.Get(-371488726), request != null
                    ? (int)request.Mode == 0
                        ? string.Empty
                        : record.FieldGet(StringTable.Get(-371488726))
                    : string.Empty, new ActionHandler(ValidateReference),
                ReferenceLabel,
                ReferenceBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        PressedKey = Key.F1,
                        Handler = new IsValidCheck(LookupReference),
                        Button = ReferenceLookupButton
                    },
                    new KeyBinding
                    {
                        PressedKey = Key.F2,
                        Handler = new IsValidCheck(CreateReference),
                        Button = ReferenceCreateButton
                    }
                }, null));
            // Same pattern as the reference field, using the item lookup and creation helpers.
            controller.Fields.Add(controller.CreateField(
                StringTable.Get(-371461946), request != null
                    ? (int)request.Mode == 0
                        ? string.Empty
                        : record.FieldGet(StringTable.Get(-371461946))
                    : string.Empty, new ActionHandler(ValidateItem),
                ItemLabel,
                ItemBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        PressedKey = Key.F1,
                        Handler = new IsValidCheck(LookupItem),
                        Button = ItemLookupButton
                    },
                    new KeyBinding
                    {
                        PressedKey = Key.F2,
                        Handler = new IsValidCheck(CreateItem),
                        Button = ItemCreateButton
                    }
                }, null)
            );
            // Numeric fields default to 0 rather than an empty string and are checked by the
            // controller's number validation.
            controller.Fields.Add(controller.CreateField(
                StringTable.Get(-371533738), request != null
                    ? (int)request.Mode == 0 ? 0d : record.FieldGetDouble(StringTable.Get(-371533738))
                    : 0d, new ActionHandler(controller.ValidateNumber), AmountLabel, AmountBox, null, null));
            controller.Fields.Add(controller.CreateField(
                StringTable.Get(-371533736), request != null
                    ? (int)request.Mode == 0 ? 0d : record.FieldGetDouble(StringTable.Get(-371533736))
                    : 0d, new ActionHandler(controller.ValidateNumber), RateLabel, RateBox, null, null));
            // Called only after all fields are registered, so the controller sees the complete
            // field list.
            controller.Activate();
        }

        /// <summary>
        /// Gives a modal search dialog the code and code-name boxes; it returns true whatever the
        /// dialog outcome.
        /// </summary>
        private bool OpenCodeSearch()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-371488706), new List<TextInputHolder>
            {
                new TextInputHolder { Caption = StringTable.Get(-371555574), InputBox = CodeBox },
                new TextInputHolder { Caption = StringTable.Get(-371555588), InputBox = CodeNameBox }
            }, DialogMode.Search);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// The code is checked with a single parameter whose value is empty, a fixed 3 and normal
        /// execution mode; the name found is returned through an out value.
        /// </summary>
        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371555574));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);

            bool valid = configStore.ValidateCode(controller, StringTable.Get(-371571616),
                controller.FieldValue(StringTable.Get(-371571616)), 3, ExecutionMode.Normal,
                StringTable.Get(-371555577), parameters, StringTable.Get(-371555588), out string name);
            // The name is shown even when validation fails, so a stale or empty value replaces the
            // previous one.
            CodeNameBox.Text = name;
            return valid;
        }

        private bool ValidateSequence()
        {
            // Pads to three characters, so "7" becomes "007"; values of three or more characters
            // stay as they are.
            SequenceBox.Text = SequenceBox.Text.PadLeft(3, '0');
            // The pair is unique when opening a record by it reports no status; an existing record
            // with the same code and sequence fails validation.
            bool unique = !queryService.OpenByPrimaryPair(CodeBox.Text, SequenceBox.Text).Status;
            // The status bar message is cleared on success, otherwise it shows a translated text
            // followed by the clashing sequence.
            StatusBar.MessageText.Text = unique
                ? string.Empty
                : localizer.Translate(StringTable.Get(-371461944)) + SequenceBox.Text;
            return unique;
        }

        private bool ValidateReference()
        {
            // Reference validation is scoped to the current code and fills the reference name box.
            return lookupHelper.ValidateCodeInput(controller, CodeBox.Text, ReferenceBox, ReferenceNameBox, false);
        }

        private bool LookupReference()
        {
            return lookupHelper.ShowEscapedInputDialog(this, CodeBox.Text, ReferenceBox, ReferenceNameBox);
        }

        private bool CreateReference()
        {
            // The created editor is not kept; this handler returns true at once without waiting
            // for it.
            new RecordEditWindow18(this, CodeBox.Text, ReferenceBox, ReferenceNameBox, null, null, null);
            return true;
        }

        private bool ValidateItem()
        {
            return lookupHelper.LookupCodeInput(controller, CodeBox.Text, ItemBox, ItemNameBox);
        }

        private bool LookupItem()
        {
            return lookupHelper.ShowLookupDialog(this, CodeBox.Text, ItemBox, ItemNameBox);
        }

        private bool CreateItem()
        {
            // As with references, the item editor receives the current code and both item boxes,
            // and its instance is discarded.
            new RecordEditWindow5(this, CodeBox.Text, ItemBox, ItemNameBox);
            return true;
        }

        private bool PrepareForm()
        {
            // The category list is reloaded on every call and becomes the combo's source before
            // any selection index is set.
            categories = queryService.LoadItemsFromQuery();
            CategoryCombo.ItemsSource = categories;

            if (controller.Mode == EditMode.Update || controller.Mode == EditMode.Delete)
            {
                // The key fields are locked in update and delete so the code and sequence used as
                // the save condition cannot change.
                CodeBox.IsEnabled = false;
                CodeNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577),
                    StringTable.Get(-371555574), CodeBox.Text, StringTable.Get(-371555588), null);

                // Reference and item names are looked up from the stored codes because only the
                // codes come from the record.
                queryService.TryGetFieldWithTransaction(CodeBox.Text, ReferenceBox.Text, out string name, null);
                ReferenceNameBox.Text = name;
                queryService.TryGetFieldValue(CodeBox.Text, ItemBox.Text, out name);
                ItemNameBox.Text = name;

                CodeLookupButton.IsEnabled = false;
                SequenceBox.IsEnabled = false;
                // The category is matched exactly against the loaded list to pick the combo index.
                CategoryCombo.SelectedIndex =
                    formatter.IndexOf(record.FieldGet(StringTable.Get(-371532784)), categories, MatchMode.Exact);
                // The active flag is stored as text and only one specific value counts as checked.
                ActiveCheck.IsChecked = record.FieldGet(StringTable.Get(-371461959)) == StringTable.Get(-371548322);

                // Delete mode also disables every lookup, create, category and checkbox control,
                // leaving the record read-only.
                if (controller.Mode == EditMode.Delete)
                {
                    CategoryCombo.IsEnabled = false;
                    ReferenceLookupButton.IsEnabled = false;
                    ReferenceCreateButton.IsEnabled = false;
                    ItemLookupButton.IsEnabled = false;
                    ItemCreateButton.IsEnabled = false;
                    ActiveCheck.IsEnabled = false;
                }
            }
            else
            {
                // New records start with a fixed default category, found by exact match.
                CategoryCombo.SelectedIndex = formatter.IndexOf(StringTable.Get(-371539712), categories, MatchMode.Exact);
            }
            return true;
        }

        private bool SaveRecord()
        {
            bool close = false;
            // One condition string serves the query text and both the update and delete calls, so
            // it must match the two keys below.
            string condition = StringTable.Get(-371461973);

            // The keys are the code and sequence in this order, matching the condition.
            List<QueryParameter> keys = new List<QueryParameter>();
            QueryParameter codeKey = new QueryParameter();
            codeKey.SetName(StringTable.Get(-371571616));
            codeKey.SetValue(CodeBox.Text);
            keys.Add(codeKey);
            QueryParameter sequenceKey = new QueryParameter();
            sequenceKey.SetName(StringTable.Get(-371539093));
            sequenceKey.SetValue(SequenceBox.Text);
            keys.Add(sequenceKey);

            MyQuery query = connection.AddQuery(StringTable.Get(-371462027) + condition, keys, true);
            query.ClearFieldsInfo();
            // Every write below runs inside this transaction and is then either committed or
            // rolled back.
            QueryOptions transaction = connection.BeginTransaction();

            // The controller fields are copied first; category and active flag are not controller
            // fields, so they are added by hand.
            queryService.CopyRecordFields(controller, query);
            query.FieldPut(StringTable.Get(-371532784), (string)CategoryCombo.SelectedValue);
            query.FieldPut(StringTable.Get(-371461959),
                ActiveCheck.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330));

            int result;
            if (controller.Mode == EditMode.Insert)
            {
                result = query.Insert(controller.TableName, transaction);
            }
            else if (controller.Mode == EditMode.Update)
            {
                result = query.Update(controller.TableName, condition, keys, transaction);
            }
            else if (queryService.VerifyTableFieldUniqueB(transaction, CodeBox.Text, SequenceBox.Text))
            {
                result = query.Delete(controller.TableName, condition, keys, transaction);
            }
            else
            {
                result = -1;
            }

            // Any non-negative result counts as success and leads to a commit.
            if (result >= 0)
            {
                if (request != null)
                {
                    // The request's saved flag reflects the commit, and a refresh happens only if
                    // the request still points at the same code.
                    request.Saved = connection.Commit(transaction);
                    if (request.Saved && request.FieldValue(StringTable.Get(-371571616)) == code)
                    {
                        request.Refresh();
                    }
                }
                else
                {
                    // When the commit fails, false is returned and the window stays open.
                    if (!connection.Commit(transaction))
                    {
                        return false;
                    }
                    if (targetIdBox != null)
                    {
                        targetIdBox.Text = SequenceBox.Text;
                    }
                    if (targetNameBox != null)
                    {
                        targetNameBox.Text = ThirdBox.Text;
                    }
                    // Only the standalone path closes the window; with a request the editor stays
                    // open after saving.
                    close = true;
                }
            }
            else
            {
                connection.Rollback(transaction);
            }

            // The save query is freed before closing so its resources are released in both the
            // success and the rollback cases.
            query.FreeQuery();
            if (close)
            {
                Close();
            }
            return result >= 0;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Ha le van foglalva a kapcsolási tábla, akkor felszabadítjuk
            record?.FreeQuery();
        }
    }
}
