/*
 * Shows a window where the user picks a folder holding DBF tables, lists the rows of one table
 * there as checkable records, and on export copies each checked record into the database through
 * three reusable queries. LoadRecords fills the shared items collection, which the check buttons
 * change in place and ExportButton_Click reads for each item's Checked and ID. For each checked
 * record, export writes one header row, then the item rows and account rows from a subfolder named
 * after the record ID joined with the year, all in one transaction. Two running codes, one per
 * record and one per item row, are advanced as rows are written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    public sealed partial class ExportWindow : BaseWindow
    {
        private string firstValue;
        private string secondValue;
        private string thirdValue;
        private int numberValue;
        /// <summary>
        /// Fetched from Formatter.GetGlobal when the window is built; the cast throws if that
        /// global holds another type.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly Formatter formatter = new Formatter();
        /// <summary>
        /// Shared by LoadRecords, SetAllChecked and ExportButton_Click; export reads only Checked
        /// and ID, and Desc appears in its failure message.
        /// </summary>
        private ObservableCollection<SelectableItem> items = new ObservableCollection<SelectableItem>();

        public ExportWindow(string value1, string value2, string value3, string value4, int number)
        {
            // Owner is set before InitializeComponent, and Show opens the window modelessly, so
            // the constructor returns while the window is still open.
            Owner = Application.Current.MainWindow;
            firstValue = value1;
            secondValue = value2;
            thirdValue = value3;
            numberValue = number;
            InitializeComponent();
            Show();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty folder box falls back to a StringTable default as the dialog's starting
            // folder; an empty result from apf leaves the list untouched.
            string folder = DialogHelper.apf(this, folderTextBox.Text == string.Empty ? StringTable.Get(-371473507) : folderTextBox.Text);
            if (folder != string.Empty)
            {
                // Passing true copies the chosen folder into the text box, so later exports read
                // the same folder from folderTextBox.Text.
                LoadRecords(folder, true);
            }
        }

        private void FolderTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Passing false because the box already holds the typed text; any folder the user
            // types is reloaded on each focus loss.
            LoadRecords(folderTextBox.Text, false);
        }

        private void LoadRecords(string folder, bool updateText)
        {
            if (updateText)
            {
                folderTextBox.Text = folder;
            }
            // Export builds the same file name from the same folder text, so the listed records
            // and the exported rows come from one table.
            string path = Path.Combine(folder, StringTable.Get(-371473533));
            if (ArchiveService.bdi(path))
            {
                DbfTable table = new DbfTable(path);
                if (table.Reopen())
                {
                    // The list is cleared only after the table opens; if Reopen fails, the
                    // previous records stay on screen.
                    items.Clear();
                    while (!table.IsAtEnd())
                    {
                        // Each row starts checked, with column 0 as ID and column 1 as Desc, so a
                        // fresh load exports everything unless the user unchecks rows.
                        items.Add(new SelectableItem
                        {
                            Checked = true,
                            ID = table.GetFieldValue(0),
                            Desc = table.GetFieldValue(1)
                        });
                        table.MoveBy(1);
                    }
                    table.Close();
                    recordList.ItemsSource = items;
                }
            }
            else
            {
                // Reached only when bdi rejects the path, not when Reopen fails.
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(string.Empty), MessageKind.Error);
            }
        }

        /// <summary>
        /// Changes the Checked flag on each item in source according to mode; a mode outside the
        /// three cases leaves every item as it was.
        /// </summary>
        public void SetAllChecked(ListView list, ObservableCollection<SelectableItem> source, CheckMode mode)
        {
            foreach (SelectableItem item in source)
            {
                switch (mode)
                {
                    case CheckMode.Toggle:
                        item.Checked = !item.Checked;
                        break;
                    case CheckMode.CheckAll:
                        item.Checked = true;
                        break;
                    case CheckMode.UncheckAll:
                        item.Checked = false;
                        break;
                }
            }
            // Refresh makes the ListView re-read every item so the new check states are drawn.
            list.Items.Refresh();
        }

        private void ToggleAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllChecked(recordList, items, CheckMode.Toggle);
        }

        private void CheckAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllChecked(recordList, items, CheckMode.CheckAll);
        }

        private void UncheckAllButton_Click(object sender, RoutedEventArgs e)
        {
            SetAllChecked(recordList, items, CheckMode.UncheckAll);
        }

        /// <summary>
        /// Stores the source column name with ash and the target field name and length limit with
        /// asi; export later reads them back through ash(), asi() and nun().
        /// </summary>
        private static FieldSpec CreateFieldSpec(string sourceName, string targetName, int length)
        {
            FieldSpec field = new FieldSpec();
            field.ash(sourceName);
            field.asi(targetName);
            field.asi(length);
            return field;
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            // Export goes ahead only when the confirmation dialog returns true.
            if (!DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371473551)), localizer.Translate(StringTable.Get(-371473561)), MessageKind.Information))
            {
                return;
            }
            InvoiceExporter exporter = new InvoiceExporter(string.Empty);
            // Each spec maps a DBF column (first argument) to a header query field (second),
            // cutting values to the given length, e.g. at most 30 characters for the first.
            List<FieldSpec> headerFields = new List<FieldSpec>
            {
                CreateFieldSpec(StringTable.Get(-371473580), StringTable.Get(-371555588), 30),
                CreateFieldSpec(StringTable.Get(-371473574), StringTable.Get(-371585680), 13),
                CreateFieldSpec(StringTable.Get(-371473574), StringTable.Get(-371585680), 13),
                CreateFieldSpec(StringTable.Get(-371473588), StringTable.Get(-371585707), 30),
                CreateFieldSpec(StringTable.Get(-371473601), StringTable.Get(-371577566), 50),
                CreateFieldSpec(StringTable.Get(-371540004), StringTable.Get(-371540058), 30),
                CreateFieldSpec(StringTable.Get(-371473630), StringTable.Get(-371527302), 20),
                CreateFieldSpec(StringTable.Get(-371473644), StringTable.Get(-371473638), 20),
                CreateFieldSpec(StringTable.Get(-371527193), StringTable.Get(-371527316), 40),
                CreateFieldSpec(StringTable.Get(-371473652), StringTable.Get(-371540030), 10),
                CreateFieldSpec(StringTable.Get(-371473677), StringTable.Get(-371540044), 30),
                CreateFieldSpec(StringTable.Get(-371473689), StringTable.Get(-371540963), 20),
                CreateFieldSpec(StringTable.Get(-371473687), StringTable.Get(-371577382), 50),
                CreateFieldSpec(StringTable.Get(-371540088), StringTable.Get(-371540104), 40),
                CreateFieldSpec(StringTable.Get(-371473703), StringTable.Get(-371539975), 20),
                CreateFieldSpec(StringTable.Get(-371473720), StringTable.Get(-371483084), 15),
                CreateFieldSpec(StringTable.Get(-371473734), StringTable.Get(-371483098), 128),
                CreateFieldSpec(StringTable.Get(-371473748), StringTable.Get(-371483096), 128)
            };
            // Item specs are resolved against each record's item table, so their indexes are
            // looked up again for every record.
            List<FieldSpec> itemFields = new List<FieldSpec>
            {
                CreateFieldSpec(StringTable.Get(-371473762), StringTable.Get(-371546817), 100),
                CreateFieldSpec(StringTable.Get(-371473792), StringTable.Get(-371585769), 10),
                CreateFieldSpec(StringTable.Get(-371473805), StringTable.Get(-371585767), 30),
                CreateFieldSpec(StringTable.Get(-371473821), StringTable.Get(-371585781), 40),
                CreateFieldSpec(StringTable.Get(-371473835), StringTable.Get(-371546847), 30),
                CreateFieldSpec(StringTable.Get(-371473851), StringTable.Get(-371473868), 30),
                CreateFieldSpec(StringTable.Get(-371473882), StringTable.Get(-371473879), 20),
                CreateFieldSpec(StringTable.Get(-371473893), StringTable.Get(-371564773), 20)
            };
            // code is the header code for the first checked record; it goes up by one for each
            // checked record at the end of the loop.
            string code = queryService.NextSequenceCode3();
            // itemCode is shared by all records and goes up once for each item row written, so
            // item codes keep counting across records.
            string itemCode = queryService.NextSequenceCodeFormatted(StringTable.Get(-371564777), StringTable.Get(-371525667), 5, null);
            string folder = folderTextBox.Text;
            string year = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            bool success = true;
            int count = 0;
            // The year value decides the Jan 1 to Dec 31 range written on each header; if ToInt
            // yields a number outside 1 to 9999, the DateTime constructor throws.
            DateTime yearStart = new DateTime(formatter.ToInt(year), 1, 1);
            DateTime yearEnd = new DateTime(formatter.ToInt(year), 12, 31);
            // The three queries are created once and cleared before each row, so field values from
            // one row do not carry into the next.
            Shared.MyQuery headerQuery = connection.AddQuery(StringTable.Get(-371466795), new List<QueryParameter>(), true);
            Shared.MyQuery itemQuery = connection.AddQuery(StringTable.Get(-371466843), new List<QueryParameter>(), true);
            Shared.MyQuery accountQuery = connection.AddQuery(StringTable.Get(-371466894), new List<QueryParameter>(), true);
            string path = Path.Combine(folder, StringTable.Get(-371473533));
            if (ArchiveService.bdi(path))
            {
                DbfTable table = new DbfTable(path);
                if (table.Reopen())
                {
                    foreach (FieldSpec field in headerFields)
                    {
                        // Looks up each spec's column index from the name ash() returns and hands
                        // it back through ash; this must run before any rows are read, since the
                        // reads below take their column from num().
                        field.ash(table.GetFieldIndex(field.ash()));
                    }
                    foreach (SelectableItem item in items)
                    {
                        if (!item.Checked)
                        {
                            continue;
                        }
                        count++;
                        // The scan restarts from the first row for each checked item, so items can
                        // match in any order; an ID with no row is skipped without writing
                        // anything.
                        table.MoveFirst();
                        while (!table.IsAtEnd() && table.GetFieldValue(0) != item.ID)
                        {
                            table.MoveBy(1);
                        }
                        if (!table.IsAtEnd() && table.GetFieldValue(0) == item.ID)
                        {
                            // One transaction covers the header, item and account rows of this
                            // record, so a failure in any part rolls back the whole record.
                            DbTransaction transaction = connection.BeginTransaction();
                            headerQuery.ClearFieldsInfo();
                            foreach (FieldSpec field in headerFields)
                            {
                                // A value whose trimmed length is over nun() is cut to nun()
                                // characters from the untrimmed value; otherwise the trimmed value
                                // is used. With a limit of 10, "ABCDEFGHIJKL" becomes "ABCDEFGHIJ"
                                // and "AB   " becomes "AB".
                                headerQuery.FieldPut(field.asi(), table.GetFieldValue(field.num()).Trim().Length > field.nun() ? table.GetFieldValue(field.num()).Substring(0, field.nun()) : table.GetFieldValue(field.num()).Trim());
                            }
                            headerQuery.FieldPut(StringTable.Get(-371555574), code);
                            headerQuery.FieldPut(StringTable.Get(-371549320), StringTable.Get(-371560691));
                            headerQuery.FieldPut(StringTable.Get(-371577498), StringTable.Get(-371562254));
                            headerQuery.FieldPut(StringTable.Get(-371481913), StringTable.Get(-371541257));
                            headerQuery.FieldPut(StringTable.Get(-371549322), StringTable.Get(-371539712));
                            headerQuery.FieldPut(StringTable.Get(-371487959), formatter.FormatDate(yearStart));
                            headerQuery.FieldPut(StringTable.Get(-371487973), formatter.FormatDate(yearEnd));
                            headerQuery.FieldPut(StringTable.Get(-371539219), StringTable.Get(-371548330));
                            headerQuery.FieldPut(StringTable.Get(-371466942), StringTable.Get(-371548330));
                            // This field is the target of the seventeenth header spec; a non-blank
                            // value is replaced by the result of exporter.ComputeSha512Hex on it,
                            // and a blank one is written as it is.
                            if (headerQuery.FieldGetBuffer(StringTable.Get(-371483098)).Trim() != string.Empty)
                            {
                                headerQuery.FieldPut(StringTable.Get(-371483098), exporter.ComputeSha512Hex(headerQuery.FieldGetBuffer(StringTable.Get(-371483098))));
                            }
                            // A blank value in this header field is replaced by a fixed
                            // StringTable default.
                            if (headerQuery.FieldGetBuffer(StringTable.Get(-371577774)).Trim() == string.Empty)
                            {
                                headerQuery.FieldPut(StringTable.Get(-371577774), StringTable.Get(-371546177));
                            }
                            headerQuery.FieldPut(StringTable.Get(-371577806), StringTable.Get(-371466956));
                            // Insert is treated as successful when it returns zero or more; any
                            // negative result fails the record.
                            success = headerQuery.Insert(StringTable.Get(-371555577), transaction) >= 0;
                            if (success)
                            {
                                // The record's subfolder name joins item.ID and year with no
                                // separator, e.g. ID "07" and year "yyyy" give "07yyyy".
                                string itemsPath = Path.Combine(Path.Combine(folder, item.ID + year), StringTable.Get(-371466950));
                                if (ArchiveService.bdi(itemsPath))
                                {
                                    DbfTable itemTable = new DbfTable(itemsPath);
                                    if (itemTable.Reopen())
                                    {
                                        foreach (FieldSpec field in itemFields)
                                        {
                                            field.ash(itemTable.GetFieldIndex(field.ash()));
                                        }
                                        while (!itemTable.IsAtEnd())
                                        {
                                            itemQuery.ClearFieldsInfo();
                                            foreach (FieldSpec field in itemFields)
                                            {
                                                // Same truncation rule as the header fields, applied
                                                // with the item specs' limits.
                                                itemQuery.FieldPut(field.asi(), itemTable.GetFieldValue(field.num()).Trim().Length > field.nun() ? itemTable.GetFieldValue(field.num()).Substring(0, field.nun()) : itemTable.GetFieldValue(field.num()).Trim());
                                            }
                                            itemQuery.FieldPut(StringTable.Get(-371525667), itemCode);
                                            // The last item spec's target field falls back to the
                                            // same default as the header when its value is blank.
                                            if (itemQuery.FieldGetBuffer(StringTable.Get(-371564773)).Trim() == string.Empty)
                                            {
                                                itemQuery.FieldPut(StringTable.Get(-371564773), StringTable.Get(-371546177));
                                            }
                                            itemQuery.FieldPut(StringTable.Get(-371466968), StringTable.Get(-371489001));
                                            itemQuery.FieldPut(StringTable.Get(-371527089), code);
                                            // With &=, one failed row keeps success false while
                                            // the remaining rows are still inserted.
                                            success &= itemQuery.Insert(StringTable.Get(-371564777), transaction) >= 0;
                                            // The next item code is ToInt(itemCode) + 1 passed to
                                            // formatter.blj with 5, e.g. "00041" gives 41 + 1 =
                                            // 42.
                                            itemCode = formatter.blj(formatter.ToInt(itemCode) + 1, 5);
                                            itemTable.MoveBy(1);
                                        }
                                        itemTable.Close();
                                    }
                                }
                            }
                            // Account rows are written only while every earlier insert for this
                            // record succeeded; a missing accounts table still counts as success.
                            if (success)
                            {
                                string accountsPath = Path.Combine(Path.Combine(folder, item.ID + year), StringTable.Get(-371466982));
                                if (ArchiveService.bdi(accountsPath))
                                {
                                    DbfTable accountTable = new DbfTable(accountsPath);
                                    if (accountTable.Reopen())
                                    {
                                        // The kind column is looked up by name, while the account
                                        // number and description are read from fixed columns 0 and
                                        // 1.
                                        int kindIndex = accountTable.GetFieldIndex(StringTable.Get(-371466784));
                                        while (!accountTable.IsAtEnd())
                                        {
                                            accountQuery.ClearFieldsInfo();
                                            accountQuery.FieldPut(StringTable.Get(-371555396), code);
                                            // Account numbers are padded on the right with zeros
                                            // to 8 characters, so "123" becomes "12300000"; longer
                                            // values are kept whole.
                                            accountQuery.FieldPut(StringTable.Get(-371548411), accountTable.GetFieldValue(0).PadRight(8, '0'));
                                            // The kind value is matched against one constant, and
                                            // the result chooses between two fixed values.
                                            accountQuery.FieldPut(StringTable.Get(-371547357), accountTable.GetFieldValue(kindIndex) == StringTable.Get(-371466999) ? StringTable.Get(-371555223) : StringTable.Get(-371548964));
                                            // Descriptions are cut to 100 characters without
                                            // trimming.
                                            accountQuery.FieldPut(StringTable.Get(-371549400), accountTable.GetFieldValue(1).Length > 100 ? accountTable.GetFieldValue(1).Substring(0, 100) : accountTable.GetFieldValue(1));
                                            accountQuery.FieldPut(StringTable.Get(-371566128), StringTable.Get(-371581038));
                                            success &= accountQuery.Insert(StringTable.Get(-371561712), transaction) >= 0;
                                            accountTable.MoveBy(1);
                                        }
                                        accountTable.Close();
                                    }
                                }
                            }
                            if (success)
                            {
                                connection.Commit(transaction);
                            }
                            else
                            {
                                connection.Rollback(transaction);
                                // The message names the failed record through its Desc.
                                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371467023)), item.Desc), MessageKind.Error);
                                // break stops the export at the first failed record; records
                                // committed before it stay in the database.
                                break;
                            }
                        }
                        // Runs for every checked item, including one whose ID was not found. The
                        // next code is ToInt(code) + 1 passed to formatter.blj with 3, e.g. "007"
                        // gives 8.
                        code = formatter.blj(formatter.ToInt(code) + 1, 3);
                    }
                    accountQuery.FreeQuery();
                    itemQuery.FreeQuery();
                    headerQuery.FreeQuery();
                    // The non-short-circuit & still needs both terms true: at least one checked
                    // item and no failed record.
                    if (count > 0 & success)
                    {
                        DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371467026)), MessageKind.Information);
                    }
                }
            }
        }
    }
}
