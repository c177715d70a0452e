/*
 * Edits date ranges for records picked by a source code, then writes them to the database in one
 * transaction. The constructor stores the calculation context, builds the field bindings through a
 * BindingHost and shows the window. BindingHost calls LoadData to fill the combo boxes and Save to
 * write. Field validators such as ValidateSource and the two Update…DatesChecked methods run
 * against the bound text boxes. Save reads the two check boxes those validators set to decide
 * which date clauses and parameters join the command, then commits or rolls back and reports the
 * outcome in a dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports
{
    public sealed partial class RecordEditorWindow2 : BaseWindow
    {
        /// <summary>
        /// Created in SetupFields rather than at declaration, so it is null until SetupFields runs;
        /// every handler that reads field values goes through it.
        /// </summary>
        private BindingHost bindingHost;
        /// <summary>
        /// Supplies the owner window and the initial source value, and receives the Saved flag and
        /// a Refresh call after a commit.
        /// </summary>
        private readonly CalculationContext context;

        private readonly CodeValidator codeValidator = new CodeValidator();
        private readonly Formatter formatter = new Formatter();
        /// <summary>
        /// Read from a global when the window is constructed; Save uses it to begin, execute,
        /// commit and roll back the transaction.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>
        /// LoadData replaces these lists and binds them as ItemsSource; the empty initial lists
        /// keep them non-null until then.
        /// </summary>
        private List<ListItem> categories = new List<ListItem>();
        private List<ListItem> subcategories = new List<ListItem>();
        private List<ListItem> types = new List<ListItem>();

        /// <summary>
        /// Order matters: context must be set before SetupFields because SetupFields calls
        /// context.GetValue, and InitializeComponent must run first because the fields reference
        /// named controls; Show opens the window modelessly.
        /// </summary>
        public RecordEditorWindow2(CalculationContext b)
        {
            context = b;
            Owner = b.Window;
            InitializeComponent();
            SetupFields();
            Show();
        }

        /// <summary>
        /// Adds seven fields to bindingHost in a fixed order, then calls Start once all of them are
        /// registered.
        /// </summary>
        private void SetupFields()
        {
            bindingHost = new BindingHost(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = LoadData,
                Mode = EditMode.Process,
                Save = Save,
                StatusPanel = actionBar,
                SaveButton = saveButton
            };

            // The source field takes its initial value from the context under the same key and is
            // checked by ValidateSource; F1 or sourceLookupButton opens the lookup, and
            // resultTextBox is the same box that ValidateSource and LoadData fill.
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371524298), context.GetValue(StringTable.Get(-371524298)), localizer.Translate(StringTable.Get(-371524298)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), ValidateSource, sourceLabel, sourceTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    Key = Key.F1,
                    Button = sourceLookupButton,
                    Handler = OpenSourceLookup
                }
            }, resultTextBox));
            // Both range fields share rangeLabel, the same caption and the validator
            // bindingHost.cuu; only their text boxes differ.
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371516539), StringTable.Get(-371521743), localizer.Translate(StringTable.Get(-371523756)), StringTable.Get(-371555410), 6, 0, StringTable.Get(-371539025), bindingHost.cuu, rangeLabel, rangeStartTextBox, (List<KeyBinding>)null, (TextBox)null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371516559), StringTable.Get(-371521780), localizer.Translate(StringTable.Get(-371523756)), StringTable.Get(-371555410), 6, 0, StringTable.Get(-371539025), bindingHost.cuu, rangeLabel, rangeEndTextBox, (List<KeyBinding>)null, (TextBox)null));
            // Date fields come in pairs: the first box of each pair uses bindingHost.cut, and the
            // second uses an Update…DatesChecked method, so leaving the second box recomputes that
            // pair's check box; F1 opens ShowCalendar.
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371526026), string.Empty, localizer.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), bindingHost.cut, firstDateLabel, firstDateTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    Key = Key.F1,
                    Handler = bindingHost.ShowCalendar
                }
            }, (TextBox)null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371526046), string.Empty, localizer.Translate(StringTable.Get(-371546914)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), UpdateFirstDatesChecked, firstDateLabel, secondDateTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    Key = Key.F1,
                    Handler = bindingHost.ShowCalendar
                }
            }, (TextBox)null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371531365), string.Empty, localizer.Translate(StringTable.Get(-371546944)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), bindingHost.cut, secondLabel, secondTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    Key = Key.F1,
                    Handler = bindingHost.ShowCalendar
                }
            }, (TextBox)null));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371531401), string.Empty, localizer.Translate(StringTable.Get(-371546944)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), UpdateSecondDatesChecked, secondLabel, secondAltTextBox, new List<KeyBinding>
            {
                new KeyBinding
                {
                    Key = Key.F1,
                    Handler = bindingHost.ShowCalendar
                }
            }, (TextBox)null));
            // Called only after every field has been added.
            bindingHost.Start();
        }

        /// <summary>
        /// Checks the box only when formatter.nxm returns true for both dates of the first pair,
        /// and returns true either way so this validator never blocks input. If only the from date
        /// passes, the box stays unchecked and Save leaves out the first clause.
        /// </summary>
        private bool UpdateFirstDatesChecked()
        {
            firstDatesCheckBox.IsChecked = formatter.nxm(bindingHost.GetDate(StringTable.Get(-371526026))) && formatter.nxm(bindingHost.GetDate(StringTable.Get(-371526046)));
            return true;
        }

        /// <summary>
        /// Works the same way as UpdateFirstDatesChecked, but for the second pair of dates and
        /// secondDatesCheckBox.
        /// </summary>
        private bool UpdateSecondDatesChecked()
        {
            secondDatesCheckBox.IsChecked = formatter.nxm(bindingHost.GetDate(StringTable.Get(-371531365))) && formatter.nxm(bindingHost.GetDate(StringTable.Get(-371531401)));
            return true;
        }

        /// <summary>
        /// Passes the source text, the number 3, a query name with one parameter whose value is
        /// empty, and resultTextBox to codeValidator, and returns its result unchanged.
        /// </summary>
        private bool ValidateSource()
        {
            return codeValidator.Validate(bindingHost, StringTable.Get(-371524298), bindingHost.GetText(StringTable.Get(-371524298)), 3, ValidationMode.Default, StringTable.Get(-371555577), new List<QueryParameter>
            {
                new QueryParameter
                {
                    Name = StringTable.Get(-371555574),
                    Value = string.Empty
                }
            }, StringTable.Get(-371555588), resultTextBox);
        }

        /// <summary>
        /// Opens a modal lookup dialog whose two fields write into sourceTextBox and resultTextBox;
        /// it returns true without checking how the dialog closed.
        /// </summary>
        private bool OpenSourceLookup()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371488706), new List<DialogField>
            {
                new DialogField
                {
                    Caption = StringTable.Get(-371555574),
                    InputBox = sourceTextBox
                },
                new DialogField
                {
                    Caption = StringTable.Get(-371555588),
                    InputBox = resultTextBox
                }
            }, DialogKind.Lookup)
            {
                Owner = this
            };
            dialog.ShowDialog();
            return true;
        }

        private bool LoadData()
        {
            // Fills resultTextBox from the current source text before the lists are reloaded.
            resultTextBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), sourceTextBox.Text, StringTable.Get(-371555588), null);
            categories = queryService.BuildOptionalList(false);
            subcategories = queryService.LoadItemsFromQuery();
            types = queryService.BuildThreeItemListK();
            categoryComboBox.ItemsSource = categories;
            categoryComboBox.SelectedIndex = 0;
            subcategoryComboBox.ItemsSource = subcategories;
            // Category and type select index 0, while subcategory selects the index that
            // formatter.bli returns for a fixed key, with DefaultPosition.First passed in.
            subcategoryComboBox.SelectedIndex = formatter.bli(StringTable.Get(-371539712), subcategories, DefaultPosition.First);
            typeComboBox.ItemsSource = types;
            typeComboBox.SelectedIndex = 0;
            return true;
        }

        private bool Save()
        {
            // Comparing with true treats a null IsChecked as unchecked.
            bool firstChecked = firstDatesCheckBox.IsChecked == true;
            bool secondChecked = secondDatesCheckBox.IsChecked == true;

            // Nothing is written unless at least one date pair is checked.
            if (firstChecked || secondChecked)
            {
                string category = (string)categoryComboBox.SelectedValue;
                string subcategory = (string)subcategoryComboBox.SelectedValue;
                string type = (string)typeComboBox.SelectedValue;
                // Compared with the selected subcategory below to choose between the two command
                // formats.
                string storedValue = queryService.ReadFieldByKey(sourceTextBox.Text, null);
                DateTime firstFrom = bindingHost.GetDate(StringTable.Get(-371526026));
                DateTime firstTo = bindingHost.GetDate(StringTable.Get(-371526046));
                DateTime secondFrom = bindingHost.GetDate(StringTable.Get(-371531365));
                DateTime secondTo = bindingHost.GetDate(StringTable.Get(-371531401));
                string firstClause = string.Empty;
                string secondClause = string.Empty;
                string replaceFormat = StringTable.Get(-371516561);
                string updateFormat = StringTable.Get(-371516671);
                string combinedFormat = StringTable.Get(-371516760);
                string firstClauseFormat = StringTable.Get(-371516868);
                string secondClauseFormat = StringTable.Get(-371516927);

                // Range start and end are added under the same name, as are the from and to dates
                // of each pair, so only their order tells them apart: source, category, start,
                // end, subcategory, then the first-pair dates, then the second-pair dates.
                List<QueryParameter> parameters = new List<QueryParameter>();
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-371524298),
                    Value = sourceTextBox.Text
                });
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-371546905),
                    Value = category
                });
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-371523756),
                    Value = rangeStartTextBox.Text
                });
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-371523756),
                    Value = rangeEndTextBox.Text
                });
                parameters.Add(new QueryParameter
                {
                    Name = StringTable.Get(-371523656),
                    Value = subcategory
                });

                // For example, with only the second pair checked, firstClause stays empty and the
                // list holds 5 + 2 = 7 parameters.
                if (firstChecked)
                {
                    firstClause = string.Format(firstClauseFormat);
                    parameters.Add(new QueryParameter
                    {
                        Name = StringTable.Get(-371546914),
                        Value = formatter.FormatDate(firstFrom)
                    });
                    parameters.Add(new QueryParameter
                    {
                        Name = StringTable.Get(-371546914),
                        Value = formatter.FormatDate(firstTo)
                    });
                }

                if (secondChecked)
                {
                    secondClause = string.Format(secondClauseFormat);
                    parameters.Add(new QueryParameter
                    {
                        Name = StringTable.Get(-371546944),
                        Value = formatter.FormatDate(secondFrom)
                    });
                    parameters.Add(new QueryParameter
                    {
                        Name = StringTable.Get(-371546944),
                        Value = formatter.FormatDate(secondTo)
                    });
                }

                // An unchecked pair contributes an empty string to the combined format.
                string selectUpdate = string.Format(combinedFormat, firstClause, secondClause);
                // When the stored value equals the selected subcategory, replaceFormat is used and
                // receives the type twice; otherwise updateFormat receives it once.
                string cmdText = (storedValue == subcategory)
                    ? string.Format(replaceFormat, type, type, selectUpdate)
                    : string.Format(updateFormat, type, selectUpdate);

                // The transaction begins only after the command text and parameters are fully
                // built.
                DbTransaction transaction = connection.BeginTransaction();

                // Any non-negative result, zero included, counts as success.
                if (connection.Execute(cmdText, parameters, transaction) >= 0)
                {
                    // Saved holds the commit result, and the context is refreshed only when the
                    // commit succeeded.
                    context.Saved = connection.Commit(transaction);

                    if (context.Saved)
                    {
                        context.Refresh();
                    }

                    DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371517998)), MessageKind.Information);
                }
                else
                {
                    // A negative execute result rolls back and shows an error.
                    connection.Rollback(transaction);
                    DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371518006)), MessageKind.Error);
                }
            }
            else
            {
                // Neither pair is checked, so an error is shown and no transaction is started.
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371518046)), MessageKind.Error);
            }

            // Every path through Save ends here returning false.
            return false;
        }
    }
}
