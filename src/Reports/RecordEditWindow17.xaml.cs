/*
 * Edits one row of a table keyed by two dates and holding one numeric value. Outside Insert mode,
 * SetupFields opens a query for the date range taken from the context's current row and fills the
 * fields from it. The controller then runs PrepareControls and SaveRecord; SaveRecord writes
 * inside a transaction and reloads the context after a commit. The loaded record stays open for
 * the window's lifetime and is freed when the window unloads.
 */
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using Shared;
using System.Windows.Input;
using static Reports.RecordEditWindow17;
using Reports;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Timers;
using static System.Net.WebRequestMethods;
using System.Windows.Shell;

namespace Reports
{
    /// <summary>
    /// Interaction logic for AlapBizonylatTetelek.xaml
    /// </summary>
    public sealed partial class RecordEditWindow17 : BaseWindow
    {
        private FormController controller;
        private readonly CalculationContext context;
        /// <summary>
        /// Opened in SetupFields only outside Insert mode, otherwise null; released in
        /// WindowUnloaded.
        /// </summary>
        private MyQuery record;
        private readonly Formatter formatter = new Formatter();
        /// <summary>
        /// Read from shared settings when the object is constructed.
        /// </summary>
        private MyConnect connection = (MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));
        private Localizer localizer = new Localizer((string)Formatter.GetSetting(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();

        public RecordEditWindow17(CalculationContext source)
        {
            if (source != null)
            {
                context = source;
                Owner = source.OwnerWindow;
            }

            // Runs before SetupFields so the boxes passed to the controller exist.
            InitializeComponent();
            SetupFields();
            Show();
        }

        private void SetupFields()
        {
            // Only non-insert modes load an existing record; both dates are parsed from the
            // context's current row and bound the query.
            if (context.Mode != EditMode.Insert)
            {
                record = queryService.OpenByDateRange(formatter.ParseDate(context.GetFieldValue(StringTable.Get(-371587803))), formatter.ParseDate(context.GetFieldValue(StringTable.Get(-371587789))));
            }
            // Mode names indexed by the integer value of EditMode, so the mode must map to 0..2.
            var str = new[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = context.GetTitle() + StringTable.Get(-371551719) + str[(int)context.Mode];
            controller = new FormController()
            {
                TableName = StringTable.Get(-371479933),
                Window = this,
                Prepare = new InitializeCallback(PrepareControls),
                Mode = context.Mode,
                Save = new SaveCallback(SaveRecord),
                StatusDisplay = ItemPicker,
                SaveButton = SaveButton
            };
            // Both date fields open the controller's date picker on F1 and start from the loaded
            // record, or empty when none was loaded.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371587803), record != null ? formatter.FormatDate(record.FieldGetDate(StringTable.Get(-371587803))) : string.Empty, new ValidationHandler(controller.ValidateDate), FirstLabel, FirstBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Action = new CommandHandler(controller.PickDate) } }, (TextBox?)null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371587789), record != null ? formatter.FormatDate(record.FieldGetDate(StringTable.Get(-371587789))) : string.Empty, new ValidationHandler(controller.ValidateDate), SecondLabel, SecondBox, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Action = new CommandHandler(controller.PickDate) } }, (TextBox?)null));
            // Unlike the date fields, the numeric field starts at 0 when no record is loaded.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371587817), record != null ? record.FieldGetDouble(StringTable.Get(-371587817)) : 0, new ValidationHandler(controller.ValidateValue), ThirdLabel, ThirdBox, (List<KeyBinding>?)null, (TextBox?)null));
            controller.Start();
        }

        private bool PrepareControls()
        {
            // Both dates form the row filter in SaveRecord, so both date boxes are locked in
            // Modify and Delete; the value box is locked only in Delete.
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                FirstBox.IsEnabled = false;
                SecondBox.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                {
                    ThirdBox.IsEnabled = false;
                }
            }

            return true;
        }

        private bool SaveRecord()
        {
            var ali = StringTable.Get(-371464783);
            // The key parameters are the controller's two dates converted by ToDbDate; they are
            // used in the query text and as the filter for Update and Delete.
            var str = new List<QueryParameter>
            {
                 new() { Name = StringTable.Get(-371587803), Value = formatter.ToDbDate(controller.GetDateValue(StringTable.Get(-371587803))) },
                 new() { Name = StringTable.Get(-371587789), Value = formatter.ToDbDate(controller.GetDateValue(StringTable.Get(-371587789))) }
            };
            var query = connection.AddQuery(StringTable.Get(-371464805) + ali, str, true);
            query.ClearFieldsInfo();
            var trans = connection.BeginTransaction();
            // The dates are written as fields only on insert; otherwise they only identify the
            // row.
            if (controller.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-371587803), formatter.ToDbDate(controller.GetDateValue(StringTable.Get(-371587803))));
                query.FieldPut(StringTable.Get(-371587789), formatter.ToDbDate(controller.GetDateValue(StringTable.Get(-371587789))));
            }

            // The value is written with the arguments 2 and false.
            query.FieldPut(StringTable.Get(-371587817), controller.GetValue(StringTable.Get(-371587817)), 2, false);

            int r;
            // Any mode other than Insert or Modify ends in Delete.
            if (controller.Mode == EditMode.Insert)
                r = query.Insert(controller.TableName, trans);
            else if (controller.Mode == EditMode.Modify)
                r = query.Update(controller.TableName, ali, str, trans);
            else r = query.Delete(controller.TableName, ali, str, trans);
            // A non-negative result commits, for example r = 0; a negative one such as -1 rolls
            // back.
            if (r >= 0)
            {
                // Changed takes the commit result, so Reload runs only when the commit succeeds.
                context.Changed = connection.Commit(trans);
                if (context.Changed)
                {
                    context.Reload();
                }
            }
            else connection.Rollback(trans);
            // Freed after both the commit and the rollback path.
            query.FreeQuery();
            return r >= 0;
        }

        /// <summary>
        /// Releases the record query opened in SetupFields; in Insert mode it is null and nothing
        /// is freed.
        /// </summary>
        private void WindowUnloaded(object sender, RoutedEventArgs e)
        {
            if (record != null)
                record.FreeQuery();
        }
    }
}
