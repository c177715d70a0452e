/*
 * Edits one record of a three-field table through a FormController, driven by an optional
 * CalculationContext. The constructor builds the fields and shows the window; the controller then
 * calls PrepareControls, ValidateCode and SaveRecord. The context gives the edit mode, the
 * starting values and the owner; without it the window opens in Insert mode with empty fields.
 * SaveRecord writes the second field as text and the third through GetValue, inside a transaction.
 * After a successful commit it marks the context changed and reloads it.
 */
using System.Windows;
using System.Windows.Controls;
using Shared;
using System.Windows.Input;
using System.Collections.Generic;
using static Reports.EntryEditWindow2;
using Reports;

namespace Reports
{
    /// <summary>
    /// Interaction logic for AlapBizonylatTetelek8.xaml
    /// </summary>
    public sealed partial class EntryEditWindow2 : BaseWindow
    {
        /// <summary>
        /// Assigned in SetupFields; the callbacks depend on its Mode, TableName and values, so
        /// SetupFields has to run before any of them.
        /// </summary>
        private FormController controller;
        /// <summary>
        /// Stays null when no source was given; each use below tests for null.
        /// </summary>
        private readonly CalculationContext context;
        private readonly CodeValidator validator = new();
        /// <summary>
        /// Read from shared settings while the object is constructed, so they must be registered
        /// before this window is created.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetSetting(StringTable.Get(-371555386)));

        public EntryEditWindow2(CalculationContext source)
        {
            if (source != null)
            {
                context = source;
                Owner = source.OwnerWindow;
            }

            // Runs before SetupFields so that the labels and boxes handed to the controller
            // already exist.
            InitializeComponent();
            SetupFields();
            Show();
        }

        private void SetupFields()
        {
            // Localized mode names indexed by the integer value of EditMode; a mode value outside
            // 0..2 would fall outside this array.
            var str = new[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            // With no context a fixed caption and the first mode name are used, matching the
            // Insert default set on the controller.
            Title = context != null ? context.GetTitle() + StringTable.Get(-371551719) + str[(int)context.Mode] : localizer.Translate(StringTable.Get(-371459817)) + StringTable.Get(-371551719) + str[0];
            controller = new FormController()
            {
                TableName = StringTable.Get(-371478107),
                Window = this,
                Prepare = new InitializeCallback(PrepareControls),
                Mode = context != null ? context.Mode : EditMode.Insert,
                Save = new SaveCallback(SaveRecord),
                StatusDisplay = ItemPicker,
                SaveButton = SaveButton
            };
            // Fields start empty in Insert mode or without a context; otherwise each takes the
            // same-named column from the context's current row. Only this key field uses
            // ValidateCode.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371459814), context != null ? context.Mode == EditMode.Insert ? string.Empty : context.GetFieldValue(StringTable.Get(-371459814)) : string.Empty, new ValidationHandler(ValidateCode), FirstLabel, FirstBox, (List<KeyBinding>?)null, (TextBox?)null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371543188), context != null ? context.Mode == EditMode.Insert ? string.Empty : context.GetFieldValue(StringTable.Get(-371543188)) : string.Empty, new ValidationHandler(controller.ValidateValue), SecondLabel, SecondBox, (List<KeyBinding>?)null, (TextBox?)null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371459828), context != null ? context.Mode == EditMode.Insert ? string.Empty : context.GetFieldValue(StringTable.Get(-371459828)) : string.Empty, new ValidationHandler(controller.ValidateValue), ThirdLabel, ThirdBox, (List<KeyBinding>?)null, (TextBox?)null));
            // Started only after every field has been added.
            controller.Start();
        }

        /// <summary>
        /// Passes a single key parameter with an empty value, the current key value, the number 2,
        /// normal mode and the table name to CodeValidator, and returns its result.
        /// </summary>
        private bool ValidateCode()
        {
            var list = new List<QueryParameter>()
            {
                 new() { Name = StringTable.Get(-371459814), Value = string.Empty }
            };
            return validator.Validate(controller, StringTable.Get(-371459814), controller.GetKeyValue(StringTable.Get(-371459814)), 2, ValidationMode.Normal, controller.TableName, list);
        }

        private bool PrepareControls()
        {
            // The key box is locked in Modify and Delete because its text filters the Update or
            // Delete in SaveRecord; Delete also freezes the other boxes.
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                FirstBox.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                {
                    SecondBox.IsEnabled = false;
                    ThirdBox.IsEnabled = false;
                }
            }

            return true;
        }

        private bool SaveRecord()
        {
            var ali = StringTable.Get(-371459842);
            // Key parameter built from FirstBox text; used in the query text and as the filter for
            // Update and Delete.
            var str = new List<QueryParameter>
            {
                 new() { Name = StringTable.Get(-371459814), Value = FirstBox.Text }
            };
            var query = connection.AddQuery(StringTable.Get(-371459862) + ali, str, true);
            query.ClearFieldsInfo();
            // From here every path finishes with Commit or Rollback.
            var trans = connection.BeginTransaction();
            // The key is put as a field only when inserting; in the other modes it only selects
            // the row.
            if (controller.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-371459814), FirstBox.Text);
            }

            // The second field is written from the controller's text, with no extra arguments,
            // unlike the third field below, which is written from GetValue with 0 and false.
            query.FieldPut(StringTable.Get(-371543188), controller.GetText(StringTable.Get(-371543188)));
            query.FieldPut(StringTable.Get(-371459828), controller.GetValue(StringTable.Get(-371459828)), 0, false);

            int r;
            // Any mode other than Insert or Modify is treated as Delete.
            if (controller.Mode == EditMode.Insert)
                r = query.Insert(controller.TableName, trans);
            else if (controller.Mode == EditMode.Modify)
                r = query.Update(controller.TableName, ali, str, trans);
            else r = query.Delete(controller.TableName, ali, str, trans);
            // Success means r >= 0; for example r = 0 commits, while r = -1 rolls back.
            if (r >= 0)
            {
                var committed = connection.Commit(trans);
                if (context != null)
                {
                    // Set from the commit result, so Reload runs only after a commit that reports
                    // success.
                    context.Changed = committed;
                    if (context.Changed)
                    {
                        context.Reload();
                    }
                }
            }
            else connection.Rollback(trans);
            // Freed on both branches before the result is returned.
            query.FreeQuery();
            return r >= 0;
        }
    }
}
