/*
 * Edits one record made of a key and up to ten detail rows, each with name, code, amount and extra
 * cells, laid out as five numbered groups. The constructor binds the ten grid rows to FieldRow
 * entries, then registers 41 fields with a FormController and gives it LoadRecord and SaveRecord
 * as callbacks. Field order is fixed: index 0 is the key, and each group takes eight consecutive
 * indexes, four for rows 0–4 and four for rows 5–9. ValidateCode and SaveRecord both compute
 * positions from that layout. Saving runs two statements keyed by recordId and, unless deleting,
 * inserts a header and detail rows under a newly generated id, all in one transaction.
 */
#nullable disable
using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Reports;

public sealed partial class DataEntryWindow : BaseWindow
{
    /// <summary>
    /// Controller holding all 41 fields in index order; it is created in SetupForm, so every
    /// handler and callback here assumes SetupForm has already run.
    /// </summary>
    private FormController              form;
    /// <summary>
    /// Supplies the edit mode, title and lookup values, and the Source whose Saved flag and Refresh
    /// are driven by SaveRecord; assigned only when the constructor argument is non-null.
    /// </summary>
    private readonly CalculationContext context;
    /// <summary>
    /// Opened in SetupForm only outside New mode and released in Window_Unloaded; it stays null in
    /// New mode.
    /// </summary>
    private MyQuery                     recordQuery;

    public DataEntryWindow(CalculationContext calculationContext)
    {
        if (calculationContext != null)
        {
            context = calculationContext;
            // The owner comes from the context so this window is tied to the window that opened
            // it.
            Owner   = calculationContext.OwnerWindow;
        }

        // Order matters: InitializeComponent creates the RowNCellM controls that BuildRows
        // references, and rows must be filled before SetupForm indexes it. Show comes last, so the
        // window appears only once the form is configured.
        InitializeComponent();
        BuildRows();
        SetupForm();
        Show();
    }

    /// <summary>
    /// Fills rows in order, rows[0] for grid row 1 through rows[9] for grid row 10. Every entry
    /// gets the same four field keys, so form field names differ only by the side tag and number
    /// appended in SetupForm. Description cells have no field key: they are display-only and filled
    /// by ValidateCode and LoadRecord.
    /// </summary>
    private void BuildRows()
    {
        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row1Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row1Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row1Cell3,
                     AmountBox      = Row1Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row1Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row2Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row2Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row2Cell3,
                     AmountBox      = Row2Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row2Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row3Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row3Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row3Cell3,
                     AmountBox      = Row3Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row3Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row4Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row4Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row4Cell3,
                     AmountBox      = Row4Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row4Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row5Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row5Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row5Cell3,
                     AmountBox      = Row5Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row5Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row6Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row6Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row6Cell3,
                     AmountBox      = Row6Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row6Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row7Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row7Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row7Cell3,
                     AmountBox      = Row7Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row7Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row8Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row8Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row8Cell3,
                     AmountBox      = Row8Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row8Cell5,
                 });

        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row9Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row9Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row9Cell3,
                     AmountBox      = Row9Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row9Cell5,
                 });

        // The tenth row becomes rows[9], the last one SetupForm reaches through rows[g + 5].
        rows.Add
            (new FieldRow
                 {
                     NameBox        = Row10Cell1,
                     NameField      = StringTable.Get(-371468096),
                     CodeBox        = Row10Cell2,
                     CodeField      = StringTable.Get(-371468110),
                     DescriptionBox = Row10Cell3,
                     AmountBox      = Row10Cell4,
                     AmountField    = StringTable.Get(-371468124),
                     ExtraField     = StringTable.Get(-371468138),
                     ExtraBox       = Row10Cell5,
                 });
    }

    private void SetupForm()
    {
        // g walks rows 0–4, while g + 5 addresses the paired row in 5–9; it rises once per loop
        // pass.
        var g = 0;

        // In New mode nothing is read back, so recordQuery stays null and recordId is not set
        // here.
        if (context.Mode != EditMode.New)
        {
            // The lookup value comes from the context first; when that returns an empty string,
            // the Source's value under another key is used instead.
            recordQuery = queryService.OpenByRecordId
                (context.GetValue(StringTable.Get(-371572101)) == string.Empty ? context.Source.GetValue(StringTable.Get(-371472759)) : context.GetValue(StringTable.Get(-371572101)));

            // recordId is set only when the query found a row; LoadRecord and SaveRecord both work
            // from this value.
            if (recordQuery.Status)
            {
                recordId = recordQuery.FieldGet(StringTable.Get(-371572101));
            }
        }

        // Three translated captions indexed by the numeric value of context.Mode, so Mode must be
        // 0, 1 or 2 for the title lookup to stay in range.
        var s = new[]
                {
                    localizer.Translate(StringTable.Get(-371466609)),
                    localizer.Translate(StringTable.Get(-371466640)),
                    localizer.Translate(StringTable.Get(-371466651)),
                };

        Title = context.GetTitle() + StringTable.Get(-371551719) + s[(int)context.Mode];

        // The callbacks link the controller back to this window: LoadRecord for initialization and
        // SaveRecord for saving.
        form = new FormController
                   {
                       TableName    = StringTable.Get(-371479977),
                       Window       = this,
                       OnInitialize = new InitializeCallback(LoadRecord),
                       Mode         = context.Mode,
                       OnSave       = new SaveCallback(SaveRecord),
                       StatusPanel  = StatusPanel,
                       ActionButton = ActionButton,
                   };

        // Field 0 is the record key, 40 wide, bound to RecordKeyBox and checked by the
        // controller's own key validator. It starts empty in New mode and otherwise takes the
        // Source's current value. SaveRecord reads it directly from RecordKeyBox.
        form.Fields.Add(form.CreateField(StringTable.Get(-371460594), context.Mode == EditMode.New ? string.Empty : context.Source.GetValue(StringTable.Get(-371460594)), localizer.Translate(StringTable.Get(-371460594)), StringTable.Get(-371555410), 40, 0, StringTable.Get(-371526103), new ValidationHandler(form.ValidateRecordKey), null, RecordKeyBox, null, null));

        // Each pass i appends eight fields at indexes 8(i-1)+1 to 8(i-1)+8: name, code, amount and
        // extra for rows[g], then the same four for rows[g+5]. Example: i = 2 adds indexes 9–16,
        // where 10 is the code of rows[1] and 14 is the code of rows[6]. After five passes the
        // list holds 41 fields.
        for (var i = 1; i <= 5; i++)
        {
            // A field name is the row's key plus the side tag plus PadNumber(i, 2). LoadRecord
            // rebuilds names in this same form to put stored values back into the right fields.
            form.Fields.Add(form.CreateField(rows[g].NameField + StringTable.Get(-371548163) + formatter.PadNumber(i, 2),       string.Empty, localizer.Translate(rows[g].NameField),       StringTable.Get(-371555410), 8,  0, StringTable.Get(-371548425), new ValidationHandler(ValidateName),         null, rows[g].NameBox,       new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new CommandHandler(ShowNameDialog), }, },  null));
            form.Fields.Add(form.CreateField(rows[g].CodeField + StringTable.Get(-371548163) + formatter.PadNumber(i, 2),       string.Empty, localizer.Translate(rows[g].CodeField),       StringTable.Get(-371555410), 5,  0, StringTable.Get(-371467881), new ValidationHandler(ValidateCode),         null, rows[g].CodeBox,       new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new CommandHandler(ShowCodeDialog), }, },  null));
            // Amounts are the only numeric fields: initial 0, width 12 with 4 decimals, matching
            // the four-decimal values that ValidateCode writes and SaveRecord stores.
            form.Fields.Add(form.CreateField(rows[g].AmountField + StringTable.Get(-371548163) + formatter.PadNumber(i, 2),     0d,           localizer.Translate(rows[g].AmountField),     StringTable.Get(-371548330), 12, 4, StringTable.Get(-371461648), new ValidationHandler(form.ValidateDefault), null, rows[g].AmountBox,     null,                                                                                                      null));
            form.Fields.Add(form.CreateField(rows[g].ExtraField + StringTable.Get(-371548163) + formatter.PadNumber(i, 2),      string.Empty, localizer.Translate(rows[g].ExtraField),      StringTable.Get(-371555410), 8,  0, StringTable.Get(-371540370), new ValidationHandler(form.ValidateDefault), null, rows[g].ExtraBox,      new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new CommandHandler(ShowExtraDialog), }, }, null));
            // The paired row uses the second side tag, which keeps its names apart from rows[g]
            // even though the keys and number are equal.
            form.Fields.Add(form.CreateField(rows[g + 5].NameField + StringTable.Get(-371549568) + formatter.PadNumber(i, 2),   string.Empty, localizer.Translate(rows[g + 5].NameField),   StringTable.Get(-371555410), 8,  0, StringTable.Get(-371548425), new ValidationHandler(ValidateName),         null, rows[g + 5].NameBox,   new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new CommandHandler(ShowNameDialog), }, },  null));
            form.Fields.Add(form.CreateField(rows[g + 5].CodeField + StringTable.Get(-371549568) + formatter.PadNumber(i, 2),   string.Empty, localizer.Translate(rows[g + 5].CodeField),   StringTable.Get(-371555410), 5,  0, StringTable.Get(-371467881), new ValidationHandler(ValidateCode),         null, rows[g + 5].CodeBox,   new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new CommandHandler(ShowCodeDialog), }, },  null));
            form.Fields.Add(form.CreateField(rows[g + 5].AmountField + StringTable.Get(-371549568) + formatter.PadNumber(i, 2), 0d,           localizer.Translate(rows[g + 5].AmountField), StringTable.Get(-371548330), 12, 4, StringTable.Get(-371461648), new ValidationHandler(form.ValidateDefault), null, rows[g + 5].AmountBox, null,                                                                                                      null));
            form.Fields.Add(form.CreateField(rows[g + 5].ExtraField + StringTable.Get(-371549568) + formatter.PadNumber(i, 2),  string.Empty, localizer.Translate(rows[g + 5].ExtraField),  StringTable.Get(-371555410), 8,  0, StringTable.Get(-371540370), new ValidationHandler(form.ValidateDefault), null, rows[g + 5].ExtraBox,  new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new CommandHandler(ShowExtraDialog), }, }, null));
            g++;
        }

        // Called last, after all 41 fields are registered.
        form.Initialize();
    }

    /// <summary>
    /// Never rejects input: it always returns true and calls ApplyCurrent only when the current box
    /// holds text, so an empty name is left as is.
    /// </summary>
    private bool ValidateName()
    {
        if (form.Fields[form.CurrentIndex].Box.Text != string.Empty)
        {
            form.ApplyCurrent();
        }

        return true;
    }

    private bool ShowExtraDialog()
    {
        // F1 handler for extra fields. The dialog gets the focused field's own box as its input
        // box, so it works on whichever extra cell had focus. It always returns true.
        new InputDialog
                (StringTable.Get(-371541546),
                 new List<DialogField>
                     {
                         new DialogField { Caption = StringTable.Get(-371541540), InputBox = form.Fields[form.CurrentIndex].Box, },
                     },
                 DialogKind.Input) { Owner = this, }
           .ShowDialog();

        return true;
    }

    private bool ShowNameDialog()
    {
        // The dialog message is one table string formatted with another before the dialog opens.
        var message = string.Format(StringTable.Get(-371541437), StringTable.Get(-371538986));

        // Bound to the focused name box in the same way as the other F1 dialogs.
        new InputDialog
                (StringTable.Get(-371488655),
                 new List<DialogField>
                     {
                         new DialogField { Caption = StringTable.Get(-371548411), InputBox = form.Fields[form.CurrentIndex].Box, },
                     },
                 message,
                 DialogKind.Input) { Owner = this, }
           .ShowDialog();

        return true;
    }

    private bool ValidateCode()
    {
        int     row;
        // column is the 1-based position inside the current group of eight, and pair is the
        // zero-based group. Code fields sit at column 2 for rows 0–4 and column 6 for rows 5–9.
        // Example: CurrentIndex 14 gives column 6 and pair 1.
        var     column = (form.CurrentIndex - 1) % 8 + 1;
        var     pair   = (form.CurrentIndex - 1) / 8;
        // An empty or blank code counts as valid and skips every lookup.
        var     result = form.GetText(form.CurrentIndex).Trim().Length == 0;
        // Columns 1–3 select the first tag and rows 0–4; any other column selects the second tag
        // and rows 5–9.
        var     side   = column < 4 ? StringTable.Get(-371548163) : StringTable.Get(-371549568);
        var     first  = side == StringTable.Get(-371548163) ? 0 : 5;
        var     last   = side == StringTable.Get(-371548163) ? 5 : 10;

        if (!result)
        {
            var                  position   = 0;
            List<QueryParameter> parameters = new List<QueryParameter>();

            parameters.Add
                (new QueryParameter
                     {
                         Name = StringTable.Get(-371572162), Value = string.Empty,
                     });

            // The validator's result becomes the return value, whether or not a row matches below;
            // description is its out value.
            result
                = codeValidator.Validate(form,
                                         form.Fields[form.CurrentIndex].Name,
                                         form.GetValue(form.Fields[form.CurrentIndex].Name),
                                         5,
                                         ValidationMode.Lookup,
                                         StringTable.Get(-371479902),
                                         parameters,
                                         StringTable.Get(-371551662),
                                         out var description);

            // All rows share one CodeField key, so the name match depends only on the number.
            // position counts from 0, so the hit is row first + pair, and 8 * pair + column is
            // CurrentIndex again. Example: CurrentIndex 14 gives first 5 and matches at position
            // 1, which is row 6.
            for (row = first; row < last; row++)
            {
                if (rows[row].CodeField + side + formatter.PadNumber(position + 1, 2) == form.Fields[8 * pair + column].Name)
                {
                    // The description is written before the rate lookup, so it stays even if that
                    // lookup finds nothing.
                    rows[row].DescriptionBox.Text = description;

                    MyQuery rateQuery = queryService.OpenByCode(form.GetKeyValue(form.Fields[form.CurrentIndex].Name));

                    // Without a rate row the amounts are left unchanged.
                    if (!rateQuery.Status)
                    {
                        break;
                    }

                    // Amount = 100 / (rate + 100) × 100 with four decimals. Example: rate 25 gives
                    // 100/125×100 = 80.0000; rate 0 gives 100.0000.
                    rows[row].AmountBox.Text
                        = formatter.FormatNumber(100d / (rateQuery.FieldGetDouble(StringTable.Get(-371588604)) + 100d) * 100d, 4);

                    // For a first-side code at column 2, CurrentIndex + 5 is the second-side
                    // amount of the same group and gets a fixed table string. CurrentIndex + 9 is
                    // the first-side amount of the next group. Example: code index 10 writes to 15
                    // and 19.
                    if (column < 4)
                    {
                        form.Fields[form.CurrentIndex + 4 + 1].Box.Text = StringTable.Get(-371461654);

                        // The bound check skips the last group: with 41 fields, CurrentIndex 34
                        // gives 42, so index 43 is never touched. The next amount is 100 minus
                        // this one, e.g. 80.0000 gives 20.0000.
                        if (form.CurrentIndex + 8 < form.Fields.Count)
                        {
                            form.Fields[form.CurrentIndex + 8 + 1].Box.Text
                                = formatter.FormatNumber(100d - formatter.ToDouble(rows[row].AmountBox.Text), 4);
                        }

                        break;
                    }

                    // For a second-side code at column 6, CurrentIndex - 3 is the first-side
                    // amount of the same group. CurrentIndex + 9 is the second-side amount of the
                    // next group. Example: code index 14 writes to 11 and 23.
                    form.Fields[form.CurrentIndex - 4 + 1].Box.Text = StringTable.Get(-371461654);

                    if (form.CurrentIndex + 8 < form.Fields.Count)
                    {
                        form.Fields[form.CurrentIndex + 8 + 1].Box.Text
                            = formatter.FormatNumber(100d - formatter.ToDouble(rows[row].AmountBox.Text), 4);
                    }

                    break;
                }

                position++;
            }
        }

        return result;
    }

    private bool ShowCodeDialog()
    {
        // F1 handler for codes, bound to the focused code box like the other dialogs; it always
        // returns true.
        new InputDialog
                (StringTable.Get(-371487965),
                 new List<DialogField>
                     {
                         new DialogField { Caption = StringTable.Get(-371572162), InputBox = form.Fields[form.CurrentIndex].Box, },
                     },
                 DialogKind.Input) { Owner = this, }
           .ShowDialog();

        return true;
    }

    private void Window_Unloaded(object sender, RoutedEventArgs e)
    {
        // The null check covers New mode, where recordQuery is never opened.
        recordQuery?.FreeQuery();
    }

    private bool LoadRecord()
    {
        // Only Modify and Delete load stored rows; New keeps the defaults set in SetupForm. The
        // method returns true either way.
        if (form.Mode == EditMode.Modify || form.Mode == EditMode.Delete)
        {
            MyQuery query = queryService.OpenByRecordId(recordId);

            while (query.Status)
            {
                // Each stored row maps to a field name made of the row key, the stored side value
                // and the sequence. A sequence above 5 is reduced by 5 and passed through
                // PadNumber, so a stored 7 becomes PadNumber(2, 2). Sequences 1–5 are used exactly
                // as stored, and SaveRecord writes them with PadNumber.
                form.SetValue(StringTable.Get(-371468096) + query.FieldGet(StringTable.Get(-371468186)) + (formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) > 5 ? formatter.PadNumber(formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) - 5, 2) : query.FieldGet(StringTable.Get(-371468172))),
                              query.FieldGet(StringTable.Get(-371468096)));

                form.SetValue(StringTable.Get(-371468110) + query.FieldGet(StringTable.Get(-371468186)) + (formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) > 5 ? formatter.PadNumber(formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) - 5, 2) : query.FieldGet(StringTable.Get(-371468172))),
                              query.FieldGet(StringTable.Get(-371468110)));

                // Amounts are set with 4 decimals, matching their field definition.
                form.SetValue(StringTable.Get(-371468124) + query.FieldGet(StringTable.Get(-371468186)) + (formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) > 5 ? formatter.PadNumber(formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) - 5, 2) : query.FieldGet(StringTable.Get(-371468172))),
                              query.FieldGetDouble(StringTable.Get(-371468124)),
                              4);

                form.SetValue(StringTable.Get(-371468138) + query.FieldGet(StringTable.Get(-371468186)) + (formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) > 5 ? formatter.PadNumber(formatter.ToInt(query.FieldGet(StringTable.Get(-371468172))) - 5, 2) : query.FieldGet(StringTable.Get(-371468172))),
                              query.FieldGet(StringTable.Get(-371468138)));

                // Skip advances the query, and the loop ends when Status turns false.
                query.Skip();
            }

            // Descriptions are not read from the stored rows. They are rebuilt by lookup for every
            // row with a code, once all codes are in place.
            foreach (FieldRow row in rows)
            {
                if (row.CodeBox.Text != string.Empty)
                {
                    row.DescriptionBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371479902), StringTable.Get(-371572162), row.CodeBox.Text, StringTable.Get(-371551662), null);
                }
            }

            query.FreeQuery();
        }

        return true;
    }

    /// <summary>
    /// Replaces the stored data instead of updating it: two statements keyed by recordId run first,
    /// then, unless deleting, a header and detail rows are inserted under a fresh id.
    /// </summary>
    private bool SaveRecord()
    {
        MyQuery       query;
        int           index;
        var           ok        = true;
        DbTransaction transaction;
        MyQuery       headerQuery;
        int           sequence;
        string        newId;
        var           tableName = StringTable.Get(-371461667);

        List<QueryParameter> parameters = new List<QueryParameter>();

        parameters.Add
            (new QueryParameter
                 {
                     Name = StringTable.Get(-371572101), Value = recordId,
                 });

        // Every statement below uses this one transaction, and each path ends in exactly one
        // Commit or Rollback.
        transaction = connection.BeginTransaction();
        // One query object serves all detail inserts and is freed at the end on every path.
        query       = connection.AddQuery(StringTable.Get(-371461687) + tableName, parameters, true, transaction);

        // ok starts true, so this block always runs.
        if (ok)
        {
            List<QueryParameter> deleteParameters = new List<QueryParameter>();

            deleteParameters.Add
                (new QueryParameter
                     {
                         Name = StringTable.Get(-371472759), Value = recordId,
                     });

            // Only a negative result from Execute counts as failure. Zero affected rows still
            // succeeds, so a record with nothing stored yet proceeds.
            ok = connection.Execute(StringTable.Get(-371461719), deleteParameters, transaction) >= 0;
        }

        if (ok)
        {
            List<QueryParameter> clearParameters = new List<QueryParameter>();

            clearParameters.Add
                (new QueryParameter
                     {
                         Name = StringTable.Get(-371572101), Value = recordId,
                     });

            ok = connection.Execute(StringTable.Get(-371461764), clearParameters, transaction) >= 0;
        }

        // In Delete mode the two statements above are the whole operation.
        if (ok && context.Mode != EditMode.Delete)
        {
            headerQuery = connection.AddQuery(StringTable.Get(-371461821), new List<QueryParameter>(), true, transaction);
            // The new id is read inside the transaction, and the header and every detail row use
            // it.
            newId       = queryService.NextSequenceCode4(transaction);
            headerQuery.ClearFieldsInfo();
            headerQuery.FieldPut(StringTable.Get(-371472759), newId);
            headerQuery.FieldPut(StringTable.Get(-371460594), RecordKeyBox.Text);
            ok = headerQuery.Insert(StringTable.Get(-371479968), transaction) >= 0;

            if (ok)
            {
                // index 1 is the first-side name of group 1 and index + 4 is the second-side name;
                // the step of 8 moves to the next group, following SetupForm's layout.
                index = 1;
                const int step = 8;
                // Values put on query carry over between inserts: the id once, the sequence per
                // pass, and the other columns are overwritten before each insert.
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.Get(-371572101), newId);

                // With bool operands, & evaluates both sides; after a failed insert the loop ends
                // at its next check.
                for (sequence = 1; sequence <= 5 & ok; sequence++)
                {
                    query.FieldPut(StringTable.Get(-371468172), formatter.PadNumber(sequence, 2));

                    // A half-row is saved only when its name box has text, so a code or amount
                    // without a name is dropped. An empty code is stored as five spaces.
                    if (form.Fields[index].Box.Text.Length > 0)
                    {
                        query.FieldPut(StringTable.Get(-371468186), StringTable.Get(-371548163));
                        query.FieldPut(StringTable.Get(-371468096), form.Fields[index].Box.Text);
                        query.FieldPut(StringTable.Get(-371468110), form.Fields[index + 1].Box.Text != string.Empty ? form.Fields[index + 1].Box.Text : string.Empty.PadLeft(5), true);
                        // The amount is read by field index through GetNumber and stored with 4
                        // decimals.
                        query.FieldPut(StringTable.Get(-371468124), form.GetNumber(index + 2), 4, false);

                        query.FieldPut(StringTable.Get(-371468138),
                                       form.Fields[index + 3].Box.Text,
                                       true);

                        ok = query.Insert(StringTable.Get(-371479977), transaction) >= 0;
                    }

                    // The second side reuses the same sequence number with the other tag.
                    // LoadRecord uses that tag to put these values back on the rows 5–9 side.
                    if (form.Fields[index + 4].Box.Text.Length > 0)
                    {
                        query.FieldPut(StringTable.Get(-371468186), StringTable.Get(-371549568));
                        query.FieldPut(StringTable.Get(-371468096), form.Fields[index + 4].Box.Text);

                        query.FieldPut(StringTable.Get(-371468110),
                                       form.Fields[index + 4 + 1].Box.Text != string.Empty
                                           ? form.Fields[index + 4 + 1].Box.Text
                                           : string.Empty.PadLeft(5),
                                       true);

                        query.FieldPut(StringTable.Get(-371468124), form.GetNumber(index + 4 + 2), 4, false);

                        query.FieldPut(StringTable.Get(-371468138),
                                       form.Fields[index + 4 + 3].Box.Text,
                                       true);

                        ok = query.Insert(StringTable.Get(-371479977), transaction) >= 0;
                    }

                    index += step;
                }

                if (ok)
                {
                    // Saved takes Commit's result, and Source is refreshed only when the commit
                    // succeeded.
                    context.Source.Saved = connection.Commit(transaction);

                    if (context.Source.Saved)
                    {
                        context.Source.Refresh();
                    }
                }
                else
                {
                    connection.Rollback(transaction);
                }
            }
            else
            {
                connection.Rollback(transaction);
            }

            // The header query is freed whether the inserts were committed or rolled back.
            headerQuery.FreeQuery();
        }
        else if (ok)
        {
            // Delete path: commits after the two keyed statements alone.
            context.Source.Saved = connection.Commit(transaction);

            if (context.Source.Saved)
            {
                context.Source.Refresh();
            }
        }
        else
        {
            connection.Rollback(transaction);
        }

        query.FreeQuery();
        // Reports whether every statement succeeded; the commit outcome itself is reported through
        // Source.Saved.
        return ok;
    }
}
