/*
 * Holds the logic behind screens that edit ledger item lists and post invoice records through the
 * shared connection, with the WPF parts limited to sorting, filtering, colouring, icons and
 * dialogs. Item rows flow from LoadItemsFromQuery into a debit and a credit collection, are
 * checked by ValidateItems, and are written by PersistItems inside one transaction, where
 * PersistItemList and WriteAccountEntries also maintain grouped rows through PersistTaxRows and
 * WriteBalanceEntries. Invoice records gain lines through BuildInvoiceLine, are checked by
 * ValidateCheckedRecords and are stored by InsertInvoiceHeader and SaveInvoiceRecord, which run
 * under the QueryOptions the caller passes, so the caller owns commit and rollback. ImportCsvRows
 * checks a fixed-column text file in one pass and inserts it in a second, transactional pass.
 * Number codes come from QueryService.NextNumberCode, and the helpers at the end read and upsert
 * keyed settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Reports;

/// <summary>
/// Each instance creates its own Localizer, QueryService and Formatter and takes the shared
/// connection from the global store, so the globals must be set before construction. Methods that
/// take QueryOptions run their statements inside whatever transaction the caller passes;
/// PersistItems and ImportCsvRows open, commit and roll back their own. amountDecimals is the only
/// field worked out by the constructor, and it stays fixed for the life of the instance.
/// </summary>
public sealed class InvoiceController
{
    /// <summary>
    /// Decimal places for the base-currency amounts written by InsertInvoiceHeader; only 0 or 2,
    /// chosen once in the constructor.
    /// </summary>
    private int amountDecimals;
    /// <summary>
    /// Built from a language value kept in the global store; the error and dialog texts of the
    /// class come from it, while the two sort methods build their own Localizer from the same
    /// global value each time they run.
    /// </summary>
    private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
    /// <summary>
    /// Source of number codes, settings values and existence look-ups used throughout; it is called
    /// both with the caller's options and with null, outside any transaction.
    /// </summary>
    private readonly QueryService queries = new QueryService();
    private readonly Formatter formatter = new Formatter();
    /// <summary>
    /// Shared connection from the global store; each AddQuery, Execute, BeginTransaction, Commit,
    /// Rollback and FreeQuery call in this class goes through it, so statements here share the
    /// connection that other code placed there.
    /// </summary>
    private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
    // Az ikonok és a hibaszín az első használatukkor készülnek (nem a konstruktorban, nem mezőben): így a vezérlő
    // WPF nélkül is létrehozható, és a WPF-et nem érintő műveletei (könyvelés, átlagár, árfolyam) a tesztekben is futnak.
    private static List<ImageSource> statusIcons;
    /// <summary>
    /// The list is static, so every instance reads the same icons. Icons are loaded in a fixed
    /// order and this class reads positions 0, 2 and 3: 0 for freshly loaded rows, 3 for rows
    /// marked for deletion and 2 for rows unmarked again in ApplyItemAction, so changing the order
    /// or count changes what those rows show.
    /// </summary>
    public static List<ImageSource> StatusIcons
    {
        get
        {
            if (statusIcons == null)
                statusIcons = new List<ImageSource>
                {
                    LoadIconFromResource(StringTable.Get(-371563926)),
                    LoadIconFromResource(StringTable.Get(-371563943)),
                    LoadIconFromResource(StringTable.Get(-371563957)),
                    LoadIconFromResource(StringTable.Get(-371563976)),
                    LoadIconFromResource(StringTable.Get(-371563991))
                };
            return statusIcons;
        }
    }
    /// <summary>
    /// A new Color value on each read; each error highlight in ValidateCheckedRecords and
    /// ColorInvoiceLines wraps it in a new brush.
    /// </summary>
    private Color errorColor => Color.FromRgb(255, 174, 201);

    public InvoiceController()
    {
        // When the value returned by SaveRecordFields for this key converts to a positive integer,
        // base-currency amounts are written with no decimals; zero or a negative number gives two.
        // Example: a value of 1 gives amountDecimals 0, a value of 0 gives 2.
        amountDecimals = formatter.ToInt(queries.SaveRecordFields(StringTable.Get(-371563907), null, null, null)) > 0 ? 0 : 2;
    }

    /// <summary>
    /// Builds one named parameter; every parameter list in this class is made of these, so each
    /// name must match a placeholder of the statement it is passed with.
    /// </summary>
    private static QueryParameter NewParameter(string name, string value)
    {
        QueryParameter parameter = new QueryParameter();
        parameter.SetName(name);
        parameter.SetValue(value);
        return parameter;
    }

    /// <summary>
    /// Sorts the list view by the clicked column: the header text is compared with translated
    /// column labels, and the matching label selects one property name for a single
    /// SortDescription. The direction flag flips before matching, and existing sort descriptions
    /// are cleared even when no label matches, so a click on an unknown column removes sorting and
    /// still toggles the flag. Any exception, such as a click source that is not a
    /// GridViewColumnHeader, is swallowed, leaving the view as it was when the exception arose.
    /// </summary>
    public void SortListViewByHeader(RoutedEventArgs args, ListView listView, ref bool ascending)
    {
        try
        {
            // A fresh Localizer per click, built from the global value as it is at click time, so
            // labels are compared in that language.
            Localizer headerLocalizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
            string header = ((GridViewColumnHeader)args.OriginalSource).Column.Header.ToString();
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(listView.ItemsSource);
            // Flipping first means that if the caller starts with false, the first click sorts
            // ascending; the caller keeps the flag between clicks, which is why it is passed by
            // ref.
            ascending = !ascending;
            view.SortDescriptions.Clear();
            if (header == headerLocalizer.Translate(StringTable.Get(-371546891)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371564008), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371546803)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371564022), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371546847)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371556872), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371546914)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371556886), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371546944)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371556900), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371546958)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371556914), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371523656)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371556944), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371556958)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371556973), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            else if (header == headerLocalizer.Translate(StringTable.Get(-371556981)))
                view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371556998), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        }
        catch
        {
        }
    }

    /// <summary>
    /// Removes the highlight brush and the icon from each record, so later colouring by
    /// MarkRecordState or ValidateCheckedRecords starts from a blank state.
    /// </summary>
    public void ClearRecordIcons(ObservableCollection<Shared.t171_rec> records)
    {
        foreach (Shared.t171_rec record in records)
        {
            record.brush = null;
            record.Icon = null;
        }
    }

    /// <summary>
    /// Joins the shown fields of a record, each followed by the same separator text, into
    /// record.Filter, which MatchesRecordFilter searches. A missing partner description is replaced
    /// by a translated placeholder so the segment count stays the same. The two foreign amounts are
    /// rendered with two decimals, so a search must use that formatting to match them. The text is
    /// not refreshed by itself: call this again after editing any of these fields.
    /// </summary>
    public void BuildFilterText(Shared.t171_rec record)
    {
        record.Filter = record.t171_03 + StringTable.Get(-371544408) +
                        (record.t171_04Desc == null ? localizer.Translate(StringTable.Get(-371537761)) + StringTable.Get(-371544408) : record.t171_04Desc + StringTable.Get(-371544408)) +
                        record.t111_09 + StringTable.Get(-371544408) +
                        record.t171_05 + StringTable.Get(-371544408) +
                        record.t171_06 + StringTable.Get(-371544408) +
                        record.t171_07 + StringTable.Get(-371544408) +
                        record.t171_08 + StringTable.Get(-371544408) +
                        record.t171_29 + StringTable.Get(-371544408) +
                        record.t171_30 + StringTable.Get(-371544408) +
                        record.t171_16Desc + StringTable.Get(-371544408) +
                        formatter.FormatValue(record.t171_12_dev_netto, 2) + StringTable.Get(-371544408) +
                        formatter.FormatValue(record.t171_12_dev_afa, 2) + StringTable.Get(-371544408);
    }

    /// <summary>
    /// Filter predicate for the record list: a null or empty filter accepts every item, otherwise
    /// the item's Filter text must contain the filter, ignoring case. The item must be a t171_rec
    /// whose Filter was set by BuildFilterText, or the call throws NullReferenceException.
    /// </summary>
    public bool MatchesRecordFilter(object item, string filter)
    {
        if (string.IsNullOrEmpty(filter))
            return true;
        else
            return (item as Shared.t171_rec).Filter.ToLower().IndexOf(filter.ToLower(), StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>
    /// Same header-to-property sorting as SortListViewByHeader, for the item columns, but without a
    /// try block: a click whose source is not a GridViewColumnHeader throws InvalidCastException to
    /// the caller. Most labels double as the property name; two headers map to a different property
    /// string. The flag again flips before matching and the sort is cleared even when nothing
    /// matches.
    /// </summary>
    public void SortListViewOnHeaderClick(RoutedEventArgs args, ListView listView, ref bool ascending)
    {
        Localizer headerLocalizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        string header = ((GridViewColumnHeader)args.OriginalSource).Column.Header.ToString();
        CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(listView.ItemsSource);
        ascending = !ascending;
        view.SortDescriptions.Clear();
        if (header == headerLocalizer.Translate(StringTable.Get(-371549026)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549026), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371557036)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371557052), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371557069)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371557069), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549133)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549133), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549070)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549070), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549084)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549084), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549098)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549098), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371551648)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371551648), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549096)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549096), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371557088)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549538), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549147)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549147), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549161)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549161), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549159)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549159), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
        else if (header == headerLocalizer.Translate(StringTable.Get(-371549056)))
            view.SortDescriptions.Add(new SortDescription(StringTable.Get(-371549056), ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
    }

    /// <summary>
    /// Item filter: null or empty accepts everything, otherwise the text returned by item.cxc()
    /// must contain the filter, ignoring case. That text is set by UpdateItemText, so a row changed
    /// after its last UpdateItemText call is matched against its older text.
    /// </summary>
    public bool MatchesItemFilter(object item, string filter)
    {
        if (string.IsNullOrEmpty(filter))
            return true;
        else
            return (item as ItemRow).cxc().ToLower().IndexOf(filter.ToLower(), StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>
    /// Handles the delete action on the selected item; with no selection nothing happens. In New
    /// mode the row has not been stored, so it is simply removed from the collection. In other
    /// modes the row stays and its mark toggles: when oed() is 3 it gets cwk(2) and icon 2,
    /// otherwise cwk(3) and icon 3, so pressing twice restores a row. UpdateTotals leaves out rows
    /// whose oed() is 3, and PersistItemList issues a delete for such a row when oed() differs from
    /// oee().
    /// </summary>
    public void ApplyItemAction(ListView listView, ObservableCollection<ItemRow> items, EditMode mode)
    {
        ItemRow selected = (ItemRow)listView.SelectedItem;
        if (mode == EditMode.New)
        {
            if (selected != null)
            {
                items.Remove(selected);
                // Refresh makes the view re-read the changed collection and reapply its sort and
                // filter.
                CollectionViewSource.GetDefaultView(listView.ItemsSource).Refresh();
            }
        }
        else
        {
            if (selected != null)
            {
                if (selected.oed() == 3)
                {
                    selected.cwk(2);
                    selected.Icon = StatusIcons[2];
                }
                else
                {
                    selected.cwk(3);
                    selected.Icon = StatusIcons[3];
                }
                CollectionViewSource.GetDefaultView(listView.ItemsSource).Refresh();
            }
        }
    }

    /// <summary>
    /// Fills the debit and credit collections from the stored items of one document (company,
    /// number, type); in New mode nothing is read and the lists are left as they are. Rows are
    /// appended, so callers must clear the collections first to avoid duplicates. The side field of
    /// each row decides both which amount columns are read and which collection receives it, and
    /// ItemsSource is bound only after the query has been read to its end.
    /// </summary>
    public void LoadItemsFromQuery(ListView debitList, ListView creditList, ObservableCollection<ItemRow> debitItems, ObservableCollection<ItemRow> creditItems, EditMode mode, string company, string documentNumber, string documentType)
    {
        if (mode != EditMode.New)
        {
            // The query is read with Status as the has-row flag and Skip to advance, and is
            // released with FreeQuery after the loop.
            Shared.MyQuery query = queries.OpenByTripleValues(company, documentNumber, documentType);
            while (query.Status)
            {
                // Amount and CurrencyAmount come from the debit or the credit column according to
                // the side code, so each row carries one amount whichever side it is on. Stored
                // dates whose year is 1 count as empty and are shown as empty text.
                ItemRow item = new ItemRow
                {
                    T001_02 = query.FieldGet(StringTable.Get(-371549026)),
                    AccountName = query.FieldGet(StringTable.Get(-371549400)),
                    Amount = query.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163) ? query.FieldGetDouble(StringTable.Get(-371548201)) : query.FieldGetDouble(StringTable.Get(-371548187)),
                    CounterAccount = query.FieldGet(StringTable.Get(-371549133)),
                    DocumentNumber = query.FieldGet(StringTable.Get(-371549070)),
                    Group = query.FieldGet(StringTable.Get(-371549084)),
                    Text = query.FieldGet(StringTable.Get(-371549098)),
                    VatCode = query.FieldGet(StringTable.Get(-371551648)),
                    VatRate = query.FieldGetDouble(StringTable.Get(-371549096)),
                    DueDate = query.FieldGetDate(StringTable.Get(-371557088)).Year != 1 ? formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371557088))) : string.Empty,
                    FulfilmentDate = query.FieldGetDate(StringTable.Get(-371549538)).Year != 1 ? formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371549538))) : string.Empty,
                    CostCentre = query.FieldGet(StringTable.Get(-371549147)),
                    Project = query.FieldGet(StringTable.Get(-371549161)),
                    JobNumber = query.FieldGet(StringTable.Get(-371549159)),
                    Source = mode == EditMode.Modify ? StringTable.Get(-371560864) : mode == EditMode.New ? StringTable.Get(-371557116) : StringTable.Get(-371555547),
                    Currency = query.FieldGet(StringTable.Get(-371549560)),
                    CurrencyAmount = query.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163) ? query.FieldGetDouble(StringTable.Get(-371549574)) : query.FieldGetDouble(StringTable.Get(-371549588)),
                    Rate = query.FieldGetDouble(StringTable.Get(-371557108)),
                    DocumentType = query.FieldGet(StringTable.Get(-371551604)),
                    LinkedItem = query.FieldGet(StringTable.Get(-371557122)),
                    RecordType = (int)query.FieldGetDouble(StringTable.Get(-371557152))
                };
                // The side code is handed to cwv; PersistItemList reads it back through cwv() to
                // split Amount into its debit or credit column again.
                item.cwv(query.FieldGet(StringTable.Get(-371549173)));
                item.EntryDate = query.FieldGetDate(StringTable.Get(-371549056)).Year != 1 ? formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371549056))) : string.Empty;
                item.Sequence = query.FieldGet(StringTable.Get(-371557102));
                // Each loaded row starts with cwk(0) and cwl(0). PersistItemList writes only rows
                // whose oed() differs from oee(), treating oed() 0 as insert, 1 as update and 3 as
                // delete.
                item.cwk(0);
                item.cwl(0);
                // In Delete mode each row shows icon 3, the same icon ApplyItemAction uses for
                // rows marked for deletion.
                item.Icon = mode == EditMode.Delete ? StatusIcons[3] : StatusIcons[0];
                // Built after every field is set, so MatchesItemFilter sees the loaded values.
                UpdateItemText(item);
                // The same side comparison as for the amounts: rows with the debit side code go to
                // debitItems, any other code to creditItems.
                if (query.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163))
                    debitItems.Add(item);
                else
                    creditItems.Add(item);
                query.Skip();
            }
            query.FreeQuery();
            debitList.ItemsSource = debitItems;
            creditList.ItemsSource = creditItems;
        }
    }

    /// <summary>
    /// Rebuilds the search text of an item from its shown fields, each followed by the separator,
    /// and stores it through cxc. Amounts, currency amount and VAT rate use two decimals and the
    /// exchange rate six, so a search for a number must match that formatting.
    /// </summary>
    public void UpdateItemText(ItemRow item)
    {
        item.cxc(item.T001_02 + StringTable.Get(-371544408) + item.AccountName + StringTable.Get(-371544408) + formatter.FormatValue(item.Amount, 2) + StringTable.Get(-371544408) + formatter.FormatValue(item.CurrencyAmount, 2)
                    + StringTable.Get(-371544408) + item.CounterAccount + StringTable.Get(-371544408) + item.DocumentNumber + StringTable.Get(-371544408) + item.Group + StringTable.Get(-371544408)
                    + item.Text + StringTable.Get(-371544408) + item.VatCode + StringTable.Get(-371544408) + formatter.FormatValue(item.VatRate, 2) + StringTable.Get(-371544408) + item.DueDate
                    + StringTable.Get(-371544408) + item.FulfilmentDate + StringTable.Get(-371544408) + item.CostCentre + StringTable.Get(-371544408) + item.Project + StringTable.Get(-371544408) + item.JobNumber
                    + StringTable.Get(-371544408) + item.EntryDate + StringTable.Get(-371544408) + item.Currency + StringTable.Get(-371544408) + formatter.FormatValue(item.Rate, 6) +
                    StringTable.Get(-371544408) + item.LinkedItem + StringTable.Get(-371544408));
    }

    /// <summary>
    /// Posts a draft as ledger item rows. The root, header and item nodes are found by name in the
    /// draft tree, a new document number and a starting sequence number are drawn, and one row is
    /// inserted per item node with the header values repeated on each row. Optional item nodes fall
    /// back to empty text, a five-space VAT code, the base amounts or a fixed rate text. The loop
    /// stops at the first failed insert, and the sequence counter is written back only when every
    /// insert succeeded; commit or rollback belongs to the caller.
    /// </summary>
    public bool SaveInvoice(InvoiceDraft draft, bool validate, QueryOptions options)
    {
        Shared.MyQuery query;
        List<TreeNode> children;
        bool ok = validate ? ValidateInvoice(draft) : true;
        if (ok)
        {
            // One query object is opened empty and reused for every insert; ClearFieldsInfo at the
            // top of each iteration drops the fields of the previous row.
            query = connection.AddQuery(StringTable.Get(-371557166), new List<QueryParameter>(), true, options);
            List<TreeNode> headerNodes;
            TreeNode rateNode;
            TreeNode linkNode;
            TreeNode partnerNode;
            TreeNode partnerRefNode;
            TreeNode vatNode;
            TreeNode groupNode;
            int sequence;
            // bpc is called down three levels, each time with the previous result, to reach the
            // item nodes; FindNode then picks single nodes among the root or header nodes.
            List<TreeNode> rootNodes = draft.bpc(null, StringTable.Get(-371557214));
            headerNodes = draft.bpc(rootNodes, StringTable.Get(-371557232));
            List<TreeNode> itemNodes = draft.bpc(headerNodes, StringTable.Get(-371557248));
            TreeNode documentTypeNode, bookRateNode, foreignDebitNode, foreignCreditNode;
            TreeNode companyNode = draft.FindNode(rootNodes, StringTable.Get(-371557249));
            documentTypeNode = draft.FindNode(headerNodes, StringTable.Get(-371557267));
            TreeNode journalNode = draft.FindNode(headerNodes, StringTable.Get(-371557306));
            TreeNode currencyNode = draft.FindNode(headerNodes, StringTable.Get(-371557302));
            rateNode = draft.FindNode(headerNodes, StringTable.Get(-371557318));
            bookRateNode = draft.FindNode(headerNodes, StringTable.Get(-371557331));
            TreeNode statusNode = draft.FindNode(headerNodes, StringTable.Get(-371557366));
            // Company, journal, currency, document type, rate, book rate and status are read once
            // from the header level and repeated on every row; the user name comes from the global
            // store.
            string userName = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
            // Both numbers are drawn before the loop: every row shares documentNumber, while
            // sequence gives each row its own number.
            string documentNumber = queries.NextNumberCode(StringTable.Get(-371556368), options);
            // Example: if the drawn code converts to 41, three item nodes are stored with 41, 42
            // and 43 (each passed through blj with 7), sequence ends at 44, and 43 is written back
            // after the loop.
            sequence = formatter.ToInt(queries.NextNumberCode(StringTable.Get(-371556359), options));
            foreach (TreeNode itemNode in itemNodes)
            {
                children = itemNode.GetChildren();
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.Get(-371548998), companyNode.GetDate());
                query.FieldPut(StringTable.Get(-371549026), draft.FindNode(children, StringTable.Get(-371556370)).GetDate());
                query.FieldPut(StringTable.Get(-371548683), formatter.FormatDate(formatter.ParseDate(draft.FindNode(children, StringTable.Get(-371556385)).GetDate())));
                query.FieldPut(StringTable.Get(-371549056), formatter.FormatDate(formatter.ParseDate(draft.FindNode(children, StringTable.Get(-371556425)).GetDate())));
                query.FieldPut(StringTable.Get(-371555837), journalNode.GetDate());
                query.FieldPut(StringTable.Get(-371549070), draft.FindNode(children, StringTable.Get(-371556448)).GetDate());
                query.FieldPut(StringTable.Get(-371549098), draft.FindNode(children, StringTable.Get(-371556452)).GetDate());
                linkNode = draft.FindNode(children, StringTable.Get(-371556489));
                // A missing optional node stores empty text, and the third argument is true
                // exactly when the node is absent; the partner, partner reference and group fields
                // below follow the same pattern.
                query.FieldPut(StringTable.Get(-371549147), linkNode != null ? linkNode.GetDate() : string.Empty, linkNode == null);
                partnerNode = draft.FindNode(children, StringTable.Get(-371556508));
                query.FieldPut(StringTable.Get(-371549161), partnerNode != null ? partnerNode.GetDate() : string.Empty, partnerNode == null);
                partnerRefNode = draft.FindNode(children, StringTable.Get(-371556526));
                query.FieldPut(StringTable.Get(-371549159), partnerRefNode != null ? partnerRefNode.GetDate() : string.Empty, partnerRefNode == null);
                query.FieldPut(StringTable.Get(-371549133), draft.FindNode(children, StringTable.Get(-371556530)).GetDate());
                query.FieldPut(StringTable.Get(-371549173), draft.FindNode(children, StringTable.Get(-371556548)).GetDate());
                query.FieldPut(StringTable.Get(-371548201), formatter.blm(draft.FindNode(children, StringTable.Get(-371556571)).GetDate()));
                query.FieldPut(StringTable.Get(-371549096), draft.FindNode(children, StringTable.Get(-371556591)) != null ? formatter.blm(draft.FindNode(children, StringTable.Get(-371556591)).GetDate()) : StringTable.Get(-371550229));
                query.FieldPut(StringTable.Get(-371551618), documentNumber);
                query.FieldPut(StringTable.Get(-371557102), formatter.blj(sequence++, 7));
                query.FieldPutDateTime(StringTable.Get(-371556593), formatter.nxn(DateTime.Now));
                query.FieldPut(StringTable.Get(-371556623), userName);
                vatNode = draft.FindNode(children, StringTable.Get(-371556637));
                // A missing or blank VAT code is stored as five spaces rather than empty text, as
                // SaveInvoiceRecord and the short layout of ImportCsvRows also do.
                query.FieldPut(StringTable.Get(-371551648), vatNode == null || vatNode.GetDate().Trim() == string.Empty ? string.Empty.PadLeft(5, ' ') : vatNode.GetDate());
                query.FieldPut(StringTable.Get(-371548187), formatter.blm(draft.FindNode(children, StringTable.Get(-371556652)).GetDate()));
                groupNode = draft.FindNode(children, StringTable.Get(-371556669));
                query.FieldPut(StringTable.Get(-371549084), groupNode != null ? groupNode.GetDate() : string.Empty, groupNode == null);
                query.FieldPut(StringTable.Get(-371549560), currencyNode.GetDate());
                foreignDebitNode = draft.FindNode(children, StringTable.Get(-371556675));
                // Foreign debit and credit fall back to the base debit and credit nodes when the
                // draft has no foreign amounts, so a base-currency draft stores equal base and
                // foreign values.
                query.FieldPut(StringTable.Get(-371549574), foreignDebitNode != null ? formatter.blm(foreignDebitNode.GetDate()) : formatter.blm(draft.FindNode(children, StringTable.Get(-371556571)).GetDate()));
                foreignCreditNode = draft.FindNode(children, StringTable.Get(-371556716));
                query.FieldPut(StringTable.Get(-371549588), foreignCreditNode != null ? formatter.blm(foreignCreditNode.GetDate()) : formatter.blm(draft.FindNode(children, StringTable.Get(-371556652)).GetDate()));
                query.FieldPut(StringTable.Get(-371557108), rateNode != null ? formatter.blm(rateNode.GetDate()) : StringTable.Get(-371551224));
                query.FieldPut(StringTable.Get(-371551604), documentTypeNode.GetDate());
                query.FieldPut(StringTable.Get(-371557122), draft.FindNode(children, StringTable.Get(-371556722)).GetDate());
                query.FieldPut(StringTable.Get(-371556737), Environment.MachineName);
                query.FieldPut(StringTable.Get(-371556767), StringTable.Get(-371548322));
                query.FieldPut(StringTable.Get(-371556781), StringTable.Get(-371551224));
                query.FieldPut(StringTable.Get(-371557152), statusNode.GetDate());
                query.FieldPut(StringTable.Get(-371556795), StringTable.Get(-371548330));
                query.FieldPut(StringTable.Get(-371556809), StringTable.Get(-371548330));
                // The book rate falls back to the rate node, then to the same fixed rate text used
                // when the rate node is missing.
                query.FieldPut(StringTable.Get(-371556807), bookRateNode != null ? formatter.blm(bookRateNode.GetDate()) : rateNode != null ? formatter.blm(rateNode.GetDate()) : StringTable.Get(-371551224));
                // A result below zero counts as a failed insert and ends the loop, leaving the
                // remaining item nodes unwritten.
                ok = query.Insert(StringTable.Get(-371556821), options) >= 0;
                if (!ok)
                    break;
            }
            // Writes back sequence - 1, the last number actually used; skipped when any insert
            // failed.
            if (ok)
                ok = queries.ExecuteUpdateWithCode(StringTable.Get(-371556359), sequence - 1, options);
        }
        return ok;
    }

    private bool ValidateInvoice(InvoiceDraft draft)
    {
        return true;
    }

    /// <summary>
    /// Loads an embedded icon resource by name through a URI built from the format string, converts
    /// its handle to a WPF image, and closes the resource stream once the Icon has been created
    /// from it.
    /// </summary>
    public static ImageSource LoadIconFromResource(string name)
    {
        Stream stream = Application.GetResourceStream(new Uri(string.Format(StringTable.Get(-371556834), name))).Stream;
        System.Drawing.Icon icon = new System.Drawing.Icon(stream);
        stream.Close();
        return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
    }

    /// <summary>
    /// Sums the Amount of each row whose oed() is not 3 on each side, writes counts and totals to
    /// the four boxes, and returns both totals through the ref parameters; totals are shown with
    /// the shared number format in invariant culture. Example: debit rows of 100 and 50, the second
    /// marked with oed() 3, give count 1 and total 100.
    /// </summary>
    public void UpdateTotals(ObservableCollection<ItemRow> debitItems, ObservableCollection<ItemRow> creditItems, TextBox debitCountBox, TextBox debitTotalBox, TextBox creditCountBox, TextBox creditTotalBox, ref double debitTotal, ref double creditTotal)
    {
        debitTotal = 0;
        int count = 0;
        foreach (ItemRow item in debitItems)
        {
            if (item.oed() != 3)
            {
                debitTotal += item.Amount;
                count++;
            }
        }
        debitCountBox.Text = formatter.FormatValue(count, 0);
        debitTotalBox.Text = debitTotal.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);

        creditTotal = 0;
        count = 0;
        foreach (ItemRow item in creditItems)
        {
            if (item.oed() != 3)
            {
                creditTotal += item.Amount;
                count++;
            }
        }
        // The boxes turn red when the raw double sums differ at all, while ValidateItems compares
        // the formatted texts, so a difference that vanishes after formatting colours the boxes
        // red yet passes validation; black resets an earlier red state.
        if (debitTotal != creditTotal)
        {
            debitTotalBox.Foreground = new SolidColorBrush(Colors.Red);
            creditTotalBox.Foreground = new SolidColorBrush(Colors.Red);
        }
        else
        {
            debitTotalBox.Foreground = new SolidColorBrush(Colors.Black);
            creditTotalBox.Foreground = new SolidColorBrush(Colors.Black);
        }
        creditCountBox.Text = formatter.FormatValue(count, 0);
        creditTotalBox.Text = creditTotal.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
    }

    public void ResetItemStates(ObservableCollection<ItemRow> items)
    {
        foreach (ItemRow item in items)
            item.cwl(-1);
    }

    /// <summary>
    /// True as soon as one item's oee() differs from its oed(), the same test PersistItemList uses
    /// to choose which rows to write; an empty list gives false.
    /// </summary>
    public bool HasChangedItems(ObservableCollection<ItemRow> items)
    {
        bool changed = false;
        foreach (ItemRow item in items)
        {
            if (item.oee() != item.oed())
            {
                changed = true;
                break;
            }
        }
        return changed;
    }

    /// <summary>
    /// Resets errors, checks the debit list, and checks the credit list only when the debit list
    /// passed, so the text from a failing debit list never lists credit problems. When both pass,
    /// UpdateTotals refreshes the boxes, and the two totals must give equal text in the shared
    /// number format; otherwise a translated message with both totals and their difference is
    /// appended.
    /// </summary>
    public bool ValidateItems(string company, ObservableCollection<ItemRow> debitItems, ObservableCollection<ItemRow> creditItems, TextBox debitCountBox, TextBox debitTotalBox, TextBox creditCountBox, TextBox creditTotalBox, ref string errors)
    {
        errors = string.Empty;
        bool ok = ValidateItemList(company, debitItems, ref errors);
        if (ok)
            ok = ValidateItemList(company, creditItems, ref errors);
        if (ok)
        {
            double debitTotal = 0;
            double creditTotal = 0;
            UpdateTotals(debitItems, creditItems, debitCountBox, debitTotalBox, creditCountBox, creditTotalBox, ref debitTotal, ref creditTotal);
            ok = debitTotal.ToString(StringTable.Get(-371549110)) == creditTotal.ToString(StringTable.Get(-371549110));
            if (!ok)
                errors += string.Format(localizer.Translate(StringTable.Get(-371557915)), debitTotal.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), creditTotal.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture),
                    (debitTotal - creditTotal).ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture));
        }
        return ok;
    }

    /// <summary>
    /// Checks each item and appends one message per failing item, going on to the next item instead
    /// of stopping, so every failing item of the list is reported. Per item the checks run in
    /// order: account exists for the company, nonzero amount, non-empty counter account, non-empty
    /// text, then the optional VAT code, cost centre, project and job number look-ups, then the
    /// entry date; the first failed check ends that item's checks.
    /// </summary>
    private bool ValidateItemList(string company, ObservableCollection<ItemRow> items, ref string errors)
    {
        bool ok = true;
        bool allOk = true;
        string found;
        foreach (ItemRow item in items)
        {
            // TryGetFieldWithTransaction serves as the existence check of the account; the text it
            // returns in found is not used afterwards.
            ok = queries.TryGetFieldWithTransaction(company, item.T001_02, out found, null);
            if (ok)
            {
                ok = item.Amount != 0;
                if (ok)
                {
                    ok = item.CounterAccount != string.Empty;
                    if (ok)
                    {
                        ok = item.Text != string.Empty;
                        if (ok)
                        {
                            // A blank VAT code means no VAT and skips the look-up; Trim lets a
                            // five-space code count as blank.
                            if (item.VatCode.Trim() != string.Empty)
                            {
                                Shared.MyQuery vatQuery = queries.OpenByRateCode(item.VatCode);
                                ok = vatQuery.Status;
                                vatQuery.FreeQuery();
                                if (!ok)
                                    errors += string.Format(localizer.Translate(StringTable.Get(-371557933)), item.T001_02, item.AccountName, item.Amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), item.VatCode);
                            }
                            // The non-short-circuit & evaluates both sides, but with ok false the
                            // block is skipped, so only the first failing look-up of an item
                            // produces a message.
                            if (item.CostCentre != string.Empty & ok)
                            {
                                // A look-up counts as found when BuildSelectedFieldValue returns
                                // non-empty text; project and job number below use the same rule.
                                found = queries.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), item.CostCentre, StringTable.Get(-371541579), null);

                                ok = found != string.Empty;
                                if (!ok)
                                    errors += string.Format(localizer.Translate(StringTable.Get(-371557951)), item.T001_02, item.AccountName, item.Amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), item.CostCentre);
                            }
                            if (item.Project != string.Empty & ok)
                            {
                                found = queries.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), item.Project, StringTable.Get(-371541631), null);
                                ok = found != string.Empty;
                                if (!ok)
                                    errors += string.Format(localizer.Translate(StringTable.Get(-371557953)), item.T001_02, item.AccountName, item.Amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), item.Project);
                            }
                            if (item.JobNumber != string.Empty & ok)
                            {
                                found = queries.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), item.JobNumber, StringTable.Get(-371541667), null);

                                ok = found != string.Empty;
                                if (!ok)
                                    errors += string.Format(localizer.Translate(StringTable.Get(-371557971)), item.T001_02, item.AccountName, item.Amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), item.JobNumber);
                            }
                            if (ok)
                            {
                                // The entry date text is parsed and tested by nxm; a failing
                                // message shows the original text.
                                ok = formatter.nxm(formatter.ParseDate(item.EntryDate));
                                if (!ok)
                                    errors += string.Format(localizer.Translate(StringTable.Get(-371557989)), item.T001_02, item.AccountName, item.Amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), item.EntryDate);
                            }
                        }
                        else
                            errors += string.Format(localizer.Translate(StringTable.Get(-371558007)), company, item.T001_02);
                    }
                    else
                        errors += string.Format(localizer.Translate(StringTable.Get(-371558041)), company, item.T001_02);
                }
                else
                    errors += string.Format(localizer.Translate(StringTable.Get(-371558059)), item.T001_02, item.AccountName, item.Amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture));
            }
            else
                errors += string.Format(localizer.Translate(StringTable.Get(-371558077)), company, item.T001_02);
            // allOk only ever turns false, so one failing item fails the whole list while the loop
            // keeps collecting messages.
            if (!ok)
                allOk = false;
        }
        return allOk;
    }

    /// <summary>
    /// Writes one document's item lists in a transaction opened here: it commits only when every
    /// step returned success, otherwise everything is rolled back. In Delete mode, when a list
    /// holds a row whose RecordType equals Formatter.bkx and the document type equals the code also
    /// used to draw document numbers, WriteAccountEntries runs first, then one statement addresses
    /// the document by company, type and number. In other modes the debit list is written first and
    /// then the credit list.
    /// </summary>
    public bool PersistItems(string company, string journal, DateTime date, string documentNumber, ObservableCollection<ItemRow> debitItems, ObservableCollection<ItemRow> creditItems, EditMode mode, string documentType)
    {
        bool ok = true;

        QueryOptions transaction = connection.BeginTransaction();
        if (mode == EditMode.Delete)
        {
            // WriteAccountEntries returns false when the document has no stored rows, so such a
            // delete rolls back.
            if (HasLinkedItems(debitItems) || HasLinkedItems(creditItems))
            {
                if (documentType == StringTable.Get(-371556368))
                    ok = WriteAccountEntries(company, documentNumber, documentType, transaction);
            }
            if (ok)
                ok = connection.Execute(StringTable.Get(-371558095), new List<QueryParameter>()
                {
                    NewParameter(StringTable.Get(-371525725), company),
                    NewParameter(StringTable.Get(-371525681), documentType),
                    NewParameter(StringTable.Get(-371525711), documentNumber)
                }, transaction) >= 0;
        }
        else
        {
            // documentNumber is passed by ref: in New mode with an empty number the debit call
            // draws one, and the credit call sees it filled and reuses it, so both sides share one
            // number.
            ok = PersistItemList(company, journal, date, ref documentNumber, documentType, debitItems, mode, transaction);
            if (ok)
                ok = PersistItemList(company, journal, date, ref documentNumber, documentType, creditItems, mode, transaction);
        }
        if (ok)
            connection.Commit(transaction);
        else
            connection.Rollback(transaction);
        return ok;
    }

    /// <summary>
    /// Writes the changed rows of one list, then rebuilds grouped rows for linked items. Only rows
    /// where oed() differs from oee() are written; in New mode each such row is inserted, otherwise
    /// oed() 0 inserts, 1 updates and 3 deletes by company, type, number, linked item and sequence,
    /// and any other value writes nothing. The loop stops at the first failed statement. All
    /// statements run under options, the caller's transaction.
    /// </summary>
    private bool PersistItemList(string company, string journal, DateTime date, ref string documentNumber, string documentType, ObservableCollection<ItemRow> items, EditMode mode, QueryOptions options)
    {
        bool ok = true;
        bool hasLinked = false;
        bool isCustomer = false;
        // keyCondition holds the five-column key used by both the update and the delete below, so
        // their parameter lists must keep the same five names.
        string keyCondition = StringTable.Get(-371558176);
        string lookupQueryFormat = StringTable.Get(-371558268);
        string balanceQuery = StringTable.Get(-371557380);
        DateTime emptyDate = new DateTime(1, 1, 1);
        Shared.MyQuery query = connection.AddQuery(StringTable.Get(-371557166), new List<QueryParameter>(), true, options);
        // Account prefixes used to find the row of a group that carries the supplier or customer
        // account; each T001_02 in a grouped run must be at least as long as both prefixes, or
        // Substring throws ArgumentOutOfRangeException.
        string supplierPrefix = queries.ReadFieldAndUpdate(options, StringTable.Get(-371565530), null);
        string customerPrefix = queries.ReadFieldAndUpdate(options, StringTable.Get(-371565562), null);

        // Only a new document with no number draws one; an existing number is kept so updates and
        // deletes reach the stored rows.
        if (mode == EditMode.New && documentNumber == string.Empty)
            documentNumber = queries.NextNumberCode(StringTable.Get(-371556368), options);

        foreach (ItemRow item in items)
        {
            if (item.oed() != item.oee())
            {
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.Get(-371548998), company);
                query.FieldPut(StringTable.Get(-371549026), item.T001_02);
                query.FieldPut(StringTable.Get(-371548683), date);
                query.FieldPut(StringTable.Get(-371549056), formatter.ParseDate(item.EntryDate));
                query.FieldPut(StringTable.Get(-371555837), journal);
                query.FieldPut(StringTable.Get(-371549070), item.DocumentNumber);
                query.FieldPut(StringTable.Get(-371549098), item.Text);
                query.FieldPut(StringTable.Get(-371549147), item.CostCentre, true);
                query.FieldPut(StringTable.Get(-371549161), item.Project, true);
                query.FieldPut(StringTable.Get(-371549159), item.JobNumber, true);
                query.FieldPut(StringTable.Get(-371549133), item.CounterAccount);
                query.FieldPut(StringTable.Get(-371549173), item.cwv());
                // Amount is split by the side code from cwv(): it goes into the debit column for
                // the debit code and into the credit column for the other code, with 0 in the
                // column that does not apply. CurrencyAmount gets the same split below.
                query.FieldPut(StringTable.Get(-371548201), item.cwv() == StringTable.Get(-371548163) ? item.Amount : 0, 2, false);
                query.FieldPut(StringTable.Get(-371549096), item.VatRate, 2, false);
                query.FieldPut(StringTable.Get(-371551618), documentNumber);
                query.FieldPut(StringTable.Get(-371557102), item.Sequence);
                // The creation timestamp is set only for new documents; the modification timestamp
                // below is set on every write.
                if (mode == EditMode.New)
                    query.FieldPutDateTime(StringTable.Get(-371556593), formatter.nxn(DateTime.Now));
                query.FieldPut(StringTable.Get(-371556623), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
                query.FieldPut(StringTable.Get(-371551648), item.VatCode);
                query.FieldPut(StringTable.Get(-371548187), item.cwv() == StringTable.Get(-371549568) ? item.Amount : 0, 2, false);
                query.FieldPut(StringTable.Get(-371549084), item.Group);
                // Empty date texts are stored as year 1, which LoadItemsFromQuery turns back into
                // empty text.
                query.FieldPut(StringTable.Get(-371557088), item.DueDate == string.Empty ? emptyDate : formatter.ParseDate(item.DueDate));
                query.FieldPut(StringTable.Get(-371549538), item.FulfilmentDate == string.Empty ? emptyDate : formatter.ParseDate(item.FulfilmentDate));
                query.FieldPut(StringTable.Get(-371549560), item.Currency);
                query.FieldPut(StringTable.Get(-371549574), item.cwv() == StringTable.Get(-371548163) ? item.CurrencyAmount : 0, 2, false);
                query.FieldPut(StringTable.Get(-371549588), item.cwv() == StringTable.Get(-371549568) ? item.CurrencyAmount : 0, 2, false);
                query.FieldPut(StringTable.Get(-371557108), item.Rate, 6, false);
                query.FieldPut(StringTable.Get(-371551604), documentType);
                query.FieldPut(StringTable.Get(-371557122), item.LinkedItem);
                query.FieldPutDateTime(StringTable.Get(-371557495), formatter.nxn(DateTime.Now));
                query.FieldPut(StringTable.Get(-371556737), Environment.MachineName);
                query.FieldPut(StringTable.Get(-371556767), StringTable.Get(-371548322));
                query.FieldPut(StringTable.Get(-371556781), StringTable.Get(-371551224));
                query.FieldPut(StringTable.Get(-371557152), item.RecordType, 0, false);
                query.FieldPut(StringTable.Get(-371556795), StringTable.Get(-371548330));
                query.FieldPut(StringTable.Get(-371556809), StringTable.Get(-371548330));
                query.FieldPut(StringTable.Get(-371556807), item.Rate, 6, false);
                // Only changed rows reach this test; one such row with RecordType equal to
                // Formatter.bkx is enough to start the grouping pass after the loop.
                if (item.RecordType == Formatter.bkx)
                    hasLinked = true;
                if (mode == EditMode.New)
                    ok = query.Insert(StringTable.Get(-371556821), options) >= 0;
                else if (item.oed() == 0)
                    ok = query.Insert(StringTable.Get(-371556821), options) >= 0;
                else if (item.oed() == 1)
                    ok = query.Update(StringTable.Get(-371556821), keyCondition, new List<QueryParameter>() {
                                                            NewParameter(StringTable.Get(-371548998), company), NewParameter(StringTable.Get(-371551604), documentType),
                                                            NewParameter(StringTable.Get(-371551618), documentNumber), NewParameter(StringTable.Get(-371557122), item.LinkedItem),
                                                            NewParameter(StringTable.Get(-371557102), item.Sequence)
                                                        }, options) >= 0;
                else if (item.oed() == 3)
                    ok = query.Delete(StringTable.Get(-371556821), keyCondition, new List<QueryParameter>() {
                                                        NewParameter(StringTable.Get(-371548998), company), NewParameter(StringTable.Get(-371551604), documentType),
                                                        NewParameter(StringTable.Get(-371551618), documentNumber), NewParameter(StringTable.Get(-371557122), item.LinkedItem),
                                                        NewParameter(StringTable.Get(-371557102), item.Sequence)
                                                    }, options) >= 0;

                if (!ok)
                    break;
            }
        }

        // The grouping pass runs on a sorted copy, so the collection bound to the list keeps its
        // order. CompareItems sorts by Group first, so rows with equal Group form one consecutive
        // run, and each run is summed into one grouped row. Example: a run of rows with amounts
        // 100 and 50 gives amount 150 and one grouped row; a run summing to 0 writes nothing.
        if (hasLinked && ok)
        {
            List<ItemRow> sortedItems = new List<ItemRow>();
            foreach (ItemRow item in items)
                sortedItems.Add(item);
            if (sortedItems.Count > 0)
            {
                sortedItems.Sort(CompareItems);
                int index = 0;
                // The state is taken once from the first row of the sorted copy, cast to EditMode,
                // and used for every group of this pass.
                EditMode state = (EditMode)sortedItems[index].oed();
                ItemRow current = sortedItems[index];
                while (index < sortedItems.Count && current != null && ok)
                {
                    string groupKey = current.Group;
                    string documentRef = current.DocumentNumber;
                    DateTime dueDate = formatter.ParseDate(current.EntryDate);
                    string currency = current.Currency;
                    double rate = current.Rate;
                    double amount = 0.0;
                    double foreignAmount = 0.0;
                    string account = string.Empty;
                    // The inner loop consumes one run of equal Group; current becomes null past
                    // the last row, which also ends the outer loop. The account is taken from the
                    // last row of the run that starts with either prefix, and when a code starts
                    // with both, the customer test wins because it runs second.
                    while (index < sortedItems.Count && current != null && groupKey == current.Group)
                    {
                        if (current.T001_02.Substring(0, supplierPrefix.Length) == supplierPrefix)
                        {
                            isCustomer = false;
                            account = current.T001_02;
                        }
                        if (current.T001_02.Substring(0, customerPrefix.Length) == customerPrefix)
                        {
                            isCustomer = true;
                            account = current.T001_02;
                        }
                        amount += current.Amount;
                        foreignAmount += current.CurrencyAmount;
                        ++index;
                        current = index < sortedItems.Count ? sortedItems[index] : null;
                    }
                    if (amount != 0.0)
                    {
                        // The statement has a table placeholder filled with one of two texts
                        // chosen by isCustomer, and is searched by company, account and the group
                        // key passed under two names. No match skips the group and leaves ok
                        // unchanged.
                        Shared.MyQuery lookup = connection.AddQuery(string.Format(lookupQueryFormat, isCustomer ? StringTable.Get(-371531540) : StringTable.Get(-371531554)), new List<QueryParameter>()
                        {
                            NewParameter(StringTable.Get(-371524298), company),
                            NewParameter(StringTable.Get(-371557509), account),
                            NewParameter(StringTable.Get(-371546891), groupKey),
                            NewParameter(StringTable.Get(-371523840), groupKey)
                        }, true, options);
                        if (lookup.Status)
                        {
                            // Checks whether a grouped row of this document already exists; when
                            // none is found, a Modify pass is treated as New so PersistTaxRows
                            // inserts without its preceding statement. The change holds for the
                            // later groups of this pass.
                            Shared.MyQuery balance = connection.AddQuery(balanceQuery, new List<QueryParameter>()
                            {
                                NewParameter(StringTable.Get(-371523698), company),
                                NewParameter(StringTable.Get(-371523728), lookup.FieldGet(StringTable.Get(-371546905))),
                                NewParameter(StringTable.Get(-371523742), lookup.FieldGet(StringTable.Get(-371523756))),
                                NewParameter(StringTable.Get(-371557528), documentNumber),
                                NewParameter(StringTable.Get(-371523810), formatter.FormatValue(Formatter.bkx, 0))
                            }, true, options);
                            if (!balance.Status && state == EditMode.Modify)
                                state = EditMode.New;
                            balance.FreeQuery();
                            List<Shared.t016_rec> taxRows = new List<Shared.t016_rec>();
                            // The grouped row takes type and number from the lookup result, a
                            // fresh code, the document number of the run's first row as reference,
                            // a fixed status text, the first row's entry date, the summed amounts
                            // with 0 on the other amount, and the first row's currency and rate.
                            Shared.t016_rec taxRow = new Shared.t016_rec()
                            {
                                t016_01 = lookup.FieldGet(StringTable.Get(-371546905)),
                                t016_02 = lookup.FieldGet(StringTable.Get(-371523756)),
                                t016_03 = queries.NextNumberCode(StringTable.Get(-371557542), options),
                                t016_04 = documentRef,
                                t016_05 = StringTable.Get(-371546903),
                                t016_06 = dueDate,
                                t016_07 = amount,
                                t016_08 = 0.0,
                                t016_09 = currency,
                                t016_10 = rate,
                                t016_11 = foreignAmount,
                                t016_12 = company,
                                t016_13 = documentNumber,
                                t016_14 = Formatter.bkx
                            };
                            taxRows.Add(taxRow);
                            // The list holds one row, so the key PersistTaxRows reads from its
                            // first row is this row's; WriteBalanceEntries then recomputes the
                            // totals of the looked-up entry.
                            ok = PersistTaxRows(taxRows, state, options);
                            if (ok)
                                ok = WriteBalanceEntries(taxRow.t016_12, taxRow.t016_01, taxRow.t016_02, options);
                        }
                        lookup.FreeQuery();
                    }
                }
            }
        }
        // The item query is released here; each lookup is released per group and each balance
        // query right after its check.
        query.FreeQuery();
        return ok;
    }

    /// <summary>
    /// Replaces stored grouped rows with the given list; a null or empty list does nothing and
    /// returns true. Outside New mode a statement first runs on the stored rows keyed by the first
    /// row's company, type, number and document number, in one form when the first row has no code
    /// and in another that also takes the code. Outside Delete mode each row is then inserted,
    /// stopping at the first failure. All rows are expected to share the first row's keys, since
    /// only it is read for the statement.
    /// </summary>
    public bool PersistTaxRows(List<Shared.t016_rec> rows, EditMode mode, QueryOptions options)
    {
        Shared.MyQuery query;
        bool ok = true;
        if (rows != null && rows.Count > 0)
        {
            string insertQuery = StringTable.Get(-371557565);
            if (mode != EditMode.New)
            {
                if (rows[0].t016_03 == string.Empty)
                    ok = connection.Execute(StringTable.Get(-371557615), new List<QueryParameter>()
                    {
                        NewParameter(StringTable.Get(-371523698), rows[0].t016_12),
                        NewParameter(StringTable.Get(-371523728), rows[0].t016_01),
                        NewParameter(StringTable.Get(-371523742), rows[0].t016_02),
                        NewParameter(StringTable.Get(-371557528), rows[0].t016_13)
                    }, options) >= 0;
                else
                    ok = connection.Execute(StringTable.Get(-371557698), new List<QueryParameter>()
                    {
                        NewParameter(StringTable.Get(-371523698), rows[0].t016_12),
                        NewParameter(StringTable.Get(-371523728), rows[0].t016_01),
                        NewParameter(StringTable.Get(-371523742), rows[0].t016_02),
                        NewParameter(StringTable.Get(-371570838), rows[0].t016_03),
                        NewParameter(StringTable.Get(-371557528), rows[0].t016_13)
                    }, options) >= 0;
            }
            // In Delete mode only the statement above runs, so nothing is inserted again.
            if (mode != EditMode.Delete && ok)
            {
                query = connection.AddQuery(insertQuery, new List<QueryParameter>(), true, options);
                foreach (Shared.t016_rec row in rows)
                {
                    query.ClearFieldsInfo();
                    query.FieldPut(StringTable.Get(-371523728), row.t016_01);
                    query.FieldPut(StringTable.Get(-371523742), row.t016_02);
                    // A fresh code is drawn for each inserted row, so the stored codes are not the
                    // t016_03 values of the passed rows; a pre-drawn t016_03 only selects which
                    // form of the statement above runs.
                    query.FieldPut(StringTable.Get(-371570838), queries.NextNumberCode(StringTable.Get(-371557542), options));
                    query.FieldPut(StringTable.Get(-371557811), row.t016_04);
                    query.FieldPut(StringTable.Get(-371557825), row.t016_05);
                    query.FieldPut(StringTable.Get(-371523770), row.t016_06);
                    query.FieldPut(StringTable.Get(-371523768), row.t016_07, 2, false);
                    query.FieldPut(StringTable.Get(-371557855), row.t016_08, 2, false);
                    query.FieldPut(StringTable.Get(-371523782), row.t016_09);
                    query.FieldPut(StringTable.Get(-371557869), row.t016_10, 6, false);
                    query.FieldPut(StringTable.Get(-371523796), row.t016_11, 2, false);
                    query.FieldPut(StringTable.Get(-371523698), row.t016_12);
                    query.FieldPut(StringTable.Get(-371557528), row.t016_13);
                    query.FieldPut(StringTable.Get(-371523810), row.t016_14, 0, false);
                    ok = query.Insert(StringTable.Get(-371561718), options) >= 0;
                    if (!ok)
                        break;
                }
                query.FreeQuery();
            }
        }
        return ok;
    }

    /// <summary>
    /// Sort key for the grouping pass: Group padded to 25 characters, then account, oed(), currency
    /// and rate with six decimals. The padding keeps groups of up to 25 characters at a fixed width
    /// before the account text starts; longer groups are not cut. The comparison uses
    /// String.CompareTo, which is culture-sensitive.
    /// </summary>
    private int CompareItems(ItemRow first, ItemRow second)
    {
        string firstKey = first.Group.PadRight(25, ' ') + first.T001_02 + formatter.FormatValue(first.oed(), 0) + first.Currency + formatter.FormatValue(first.Rate, 6);
        string secondKey = second.Group.PadRight(25, ' ') + second.T001_02 + formatter.FormatValue(second.oed(), 0) + second.Currency + formatter.FormatValue(second.Rate, 6);
        return firstKey.CompareTo(secondKey);
    }

    /// <summary>
    /// True when any row has RecordType equal to Formatter.bkx; an empty list gives false.
    /// </summary>
    private bool HasLinkedItems(ObservableCollection<ItemRow> items)
    {
        bool found = false;

        foreach (ItemRow item in items)
        {
            if (item.RecordType == Formatter.bkx)
            {
                found = true;
                break;
            }
        }

        return found;
    }

    /// <summary>
    /// Updates the grouped entries tied to the stored item rows of a document; PersistItems calls
    /// it in Delete mode before the removal statement. Stored rows are read in runs of equal Group;
    /// for each run the account is taken from the last row starting with the supplier or customer
    /// prefix, the lookup finds the matching entry, a statement runs for it with the document
    /// number and Formatter.bkx, and WriteBalanceEntries recomputes its totals.
    /// </summary>
    public bool WriteAccountEntries(string company, string documentNumber, string documentType, QueryOptions options)
    {
        Shared.MyQuery query;
        Shared.MyQuery lookup;
        bool ok;
        string groupKey;
        bool isCustomer;
        string account;
        string supplierPrefix;
        string customerPrefix;

        string lookupQueryFormat = StringTable.Get(-371558268);
        string updateQuery = StringTable.Get(-371557883);

        query = connection.AddQuery(StringTable.Get(-371559024), new List<QueryParameter>()
        {
            NewParameter(StringTable.Get(-371548998), company),
            NewParameter(StringTable.Get(-371551618), documentNumber),
            NewParameter(StringTable.Get(-371551604), documentType)
        }, true, options);
        // ok starts as the has-row flag, so a document without stored rows returns false without
        // running further statements.
        ok = query.Status;
        if (ok)
        {
            supplierPrefix = queries.ReadFieldAndUpdate(options, StringTable.Get(-371565530), null);
            customerPrefix = queries.ReadFieldAndUpdate(options, StringTable.Get(-371565562), null);
            // isCustomer is set once before the loop and changes only on a prefix match, so a run
            // without any match keeps the table choice of the run before it.
            isCustomer = false;
            while (query.Status)
            {
                groupKey = query.FieldGet(StringTable.Get(-371549084));
                account = string.Empty;
                // Only adjacent rows with equal Group form a run, so rows of one group separated
                // by other groups are handled as separate runs with separate lookups.
                while (query.Status && groupKey == query.FieldGet(StringTable.Get(-371549084)))
                {
                    // Same prefix rule as PersistItemList: the field must be at least as long as
                    // each prefix, and a customer match overrides a supplier match in the same
                    // row.
                    if (query.FieldGet(StringTable.Get(-371549026)).Substring(0, supplierPrefix.Length) == supplierPrefix)
                    {
                        isCustomer = false;
                        account = query.FieldGet(StringTable.Get(-371549026));
                    }

                    if (query.FieldGet(StringTable.Get(-371549026)).Substring(0, customerPrefix.Length) == customerPrefix)
                    {
                        isCustomer = true;
                        account = query.FieldGet(StringTable.Get(-371549026));
                    }

                    query.Skip();
                }

                lookup = connection.AddQuery(string.Format(lookupQueryFormat, isCustomer ? StringTable.Get(-371531540) : StringTable.Get(-371531554)), new List<QueryParameter>()
                {
                    NewParameter(StringTable.Get(-371524298), company),
                    NewParameter(StringTable.Get(-371557509), account),
                    NewParameter(StringTable.Get(-371546891), groupKey),
                    NewParameter(StringTable.Get(-371523840), groupKey)
                }, true, options);
                // A lookup miss skips the run; once ok is false, later runs are still looked up
                // and released, but no statement runs.
                if (lookup.Status && ok)
                {
                    ok = connection.Execute(updateQuery, new List<QueryParameter>()
                    {
                        NewParameter(StringTable.Get(-371523698), company),
                        NewParameter(StringTable.Get(-371523728), lookup.FieldGet(StringTable.Get(-371546905))),
                        NewParameter(StringTable.Get(-371523742), lookup.FieldGet(StringTable.Get(-371523756))),
                        NewParameter(StringTable.Get(-371557528), documentNumber),
                        NewParameter(StringTable.Get(-371523810), formatter.FormatValue(Formatter.bkx, 0))
                    }, options) >= 0;
                    if (ok)
                        ok = WriteBalanceEntries(lookup.FieldGet(StringTable.Get(-371524298)), lookup.FieldGet(StringTable.Get(-371546905)), lookup.FieldGet(StringTable.Get(-371523756)), options);
                }

                connection.FreeQuery(lookup);
            }
        }
        query.FreeQuery();
        return ok;
    }

    /// <summary>
    /// Recomputes the totals of one stored entry from its lines and writes them to its header. The
    /// base total adds each line's amount, except that lines whose type equals Formatter.ble are
    /// subtracted when documentType equals one fixed code; the foreign total adds only lines whose
    /// currency differs from the company's base currency. Without a header row nothing is written
    /// and true is returned; with a header but no lines, zero totals are written.
    /// </summary>
    public bool WriteBalanceEntries(string company, string documentType, string documentNumber, QueryOptions options)
    {
        double total;
        Shared.MyQuery lines;
        double foreignTotal;
        bool ok = true;
        Shared.MyQuery header;
        string baseCurrency;
        string headerCurrency;
        string headerQuery = StringTable.Get(-371559103);
        string updateQuery = StringTable.Get(-371559172);

        total = 0;
        foreignTotal = 0;
        lines = connection.AddQuery(StringTable.Get(-371559295), new List<QueryParameter>()
        {
            NewParameter(StringTable.Get(-371523698), company),
            NewParameter(StringTable.Get(-371523728), documentType),
            NewParameter(StringTable.Get(-371523742), documentNumber)
        }, true, options);

        header = connection.AddQuery(headerQuery, new List<QueryParameter>()
        {
            NewParameter(StringTable.Get(-371524298), company),
            NewParameter(StringTable.Get(-371546905), documentType),
            NewParameter(StringTable.Get(-371523756), documentNumber)
        }, true, options);

        if (header.Status)
        {
            baseCurrency = queries.ReadFieldByKey(company, options);
            headerCurrency = header.FieldGet(StringTable.Get(-371523656));
            if (lines.Status)
            {
                while (lines.Status)
                {
                    string currency = lines.FieldGet(StringTable.Get(-371523782));
                    // Example: lines of 100 and 40, the second of type Formatter.ble, give 60 when
                    // documentType equals the fixed code and 140 for any other type.
                    if ((int)lines.FieldGetDouble(StringTable.Get(-371523810)) != Formatter.ble)
                        total += lines.FieldGetDouble(StringTable.Get(-371539712));
                    else if (documentType == StringTable.Get(-371540775))
                        total += -lines.FieldGetDouble(StringTable.Get(-371539712));
                    else
                        total += lines.FieldGetDouble(StringTable.Get(-371539712));
                    // A base-currency line adds nothing to the foreign total, so for a header in a
                    // foreign currency only the foreign lines count.
                    if (currency != baseCurrency)
                        foreignTotal += lines.FieldGetDouble(StringTable.Get(-371558443));
                    lines.Skip();
                }
            }

            // Az összegek minden motoron tizedesponttal mennek (a helyi tizedesvesszős szöveget az SQLite szövegként
            // tárolná a szám oszlopban, és visszaolvasva a vessző ezres elválasztónak számítana)
            ok = connection.Execute(updateQuery,
              new List<QueryParameter>
              {
                  NewParameter(StringTable.Get(-371558437), formatter.FormatValue(total, 2)),
                  NewParameter(StringTable.Get(-371558451), headerCurrency == baseCurrency ? formatter.FormatValue(total, 2) : formatter.FormatValue(foreignTotal, 2)),
                  NewParameter(StringTable.Get(-371524298), company),
                  NewParameter(StringTable.Get(-371546905), documentType),
                  NewParameter(StringTable.Get(-371523756), documentNumber)
              }, options) >= 0;
        }

        lines.FreeQuery();
        header.FreeQuery();
        return ok;
    }

    public async Task<string> GetExchangeRateAsync(string currency, DateTime date)
    {
        string rate = string.Empty;
        // Only dates accepted by nxm reach the service; any other date returns empty text without
        // a call.
        if (formatter.nxm(date))
        {
            RemoteClient client = new RemoteClient();
            // A szolgáltatás címe a beállítások között (PARAMETEREK): ezen a gépen a stubs/RateService címe
            client.bqy(queries.SaveRecordFields(StringTable.Get(-371563887), null, null, null), StringTable.Get(-371563913));
            // The date is sent in the text form produced by FormatDate.
            string response = await client.bqz(currency, formatter.FormatDate(date));

            // The reply is split on ';' and accepted only with exactly five parts; the fourth is
            // the rate, with a decimal comma turned into a point. Example: a;b;c;385,12;e gives
            // 385.12, while four or six parts give empty text.
            if (response != string.Empty)
            {
                string[] parts = response.Split(';');
                if (parts.Length == 5)
                    rate = parts[3].Replace(',', '.');
            }
        }
        return rate;
    }

    public void BuildInvoiceLine(Shared.t171_rec record, string typeCode, string documentNumber, DateTime date, int lineKind, int lineNumber, string side, string account, string description, double debitAmount, double creditAmount, double foreignDebit, double foreignCredit, string currency, double rate, double bookRate, string vatCode, double vatAmount, string extraCode, double extraAmount, string extraText, int entryNumber, string dimension1, string dimension2, string dimension3, string reference, string documentCode, string note, bool isFlagged, QueryOptions options, bool reversed)
    {
        InvoiceLine line = new InvoiceLine();
        string accountName;
        if (!reversed)
        {
            line.t136_01 = typeCode;
            line.t136_02 = documentNumber;
            // The entry number passes through blj with 6, the same width SaveInvoiceRecord uses
            // for an entry number it draws.
            line.t136_03 = formatter.blj(entryNumber, 6);
            line.t136_04 = record.t136_04;
            line.t136_05 = formatter.ParseDate(record.t171_05);
            line.t136_06 = reference;
            line.t136_07 = side;
            line.t136_08 = account;
            // The account name is looked up under record.t171_17, the record's company, with the
            // caller's options.
            queries.TryGetFieldWithTransaction(record.t171_17, account, out accountName, options);
            line.t136_08Desc = accountName;
            line.t136_09 = description;
            line.t136_10 = debitAmount;
            line.t136_11 = vatCode;
            line.t136_12 = vatAmount;
            line.t136_13 = record.t136_13;
            line.t136_14 = documentCode;
            line.t136_15 = note == null ? string.Empty : note;
            line.t136_16 = DateTime.Now;
            line.t136_17 = DateTime.Now;
            line.t136_18 = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
            line.t136_19 = Environment.MachineName;
            line.t136_20 = StringTable.Get(-371548330);
            line.t136_21 = lineNumber;
            line.t136_22 = record.t171_17;
            line.t136_23 = dimension1;
            line.t136_24 = dimension2;
            line.t136_25 = dimension3;
            line.t136_26 = creditAmount;
            line.t136_27 = currency;
            line.t136_28 = foreignDebit;
            line.t136_29 = foreignCredit;
            line.t136_30 = rate;
            line.t136_31 = lineKind;
            line.t136_32 = string.Empty;
            line.t136_33 = isFlagged ? StringTable.Get(-371548322) : StringTable.Get(-371548330);
            line.t136_34 = formatter.ParseDate(record.t171_07);
            line.t136_35 = formatter.ParseDate(record.t171_06);
            line.t136_36 = StringTable.Get(-371548330);
            line.t136_37 = bookRate;
            line.t136_38 = string.Empty;
            line.t136_39 = string.Empty;
            line.t136_40 = string.Empty;
            line.t136_41 = extraCode;
            line.t136_42 = extraAmount;
            line.t136_43 = record.t171_21;
            line.t136_44 = extraText;
        }
        else
        {
            line.t136_01 = typeCode;
            line.t136_02 = documentNumber;
            line.t136_03 = formatter.blj(entryNumber, 6);
            line.t136_04 = record.t136_04;
            line.t136_05 = formatter.ParseDate(record.t171_05);
            line.t136_06 = reference;
            line.t136_08 = account;
            queries.TryGetFieldWithTransaction(record.t171_17, account, out accountName, options);
            line.t136_08Desc = accountName;
            line.t136_09 = description;
            line.t136_11 = vatCode;
            line.t136_12 = vatAmount;
            line.t136_13 = record.t136_13;
            line.t136_14 = documentCode;
            line.t136_15 = note == null ? string.Empty : note;
            line.t136_16 = DateTime.Now;
            line.t136_17 = DateTime.Now;
            line.t136_18 = (string)Formatter.GetGlobal(StringTable.Get(-371586104));
            line.t136_19 = Environment.MachineName;
            line.t136_20 = StringTable.Get(-371548330);
            line.t136_22 = record.t171_17;
            line.t136_23 = dimension1;
            line.t136_24 = dimension2;
            line.t136_25 = dimension3;
            line.t136_27 = currency;
            line.t136_30 = rate;
            line.t136_31 = lineKind;
            line.t136_32 = string.Empty;
            line.t136_33 = isFlagged ? StringTable.Get(-371548322) : StringTable.Get(-371548330);
            line.t136_34 = formatter.ParseDate(record.t171_07);
            line.t136_35 = formatter.ParseDate(record.t171_06);
            line.t136_36 = StringTable.Get(-371548330);
            line.t136_37 = bookRate;
            line.t136_38 = string.Empty;
            line.t136_39 = string.Empty;
            line.t136_40 = string.Empty;
            line.t136_41 = extraCode;
            line.t136_42 = extraAmount * -1;
            line.t136_43 = record.t171_21;
            line.t136_44 = extraText;
            if (side == StringTable.Get(-371548163))
            {
                line.t136_07 = StringTable.Get(-371549568);
                line.t136_21 = lineNumber + 2;
            }
            else
            {
                line.t136_07 = StringTable.Get(-371548163);
                line.t136_21 = lineNumber - 2;
            }
            line.t136_10 = creditAmount * -1;
            line.t136_26 = debitAmount * -1;
            line.t136_28 = foreignCredit * -1;
            line.t136_29 = foreignDebit * -1;
        }
        record.t136_records.Add(line);
    }

    /// <summary>
    /// Returns the next entry number of a document: one more than the value read by the first
    /// statement, raised to one more than the second statement's value when that is larger. When
    /// the first statement has no row the result is 1 and the second is not run. Example: values 7
    /// and 9 give 10; 7 and 5 give 8.
    /// </summary>
    public int NextSequenceNumber(string company, string documentType, string documentNumber, QueryOptions options)
    {
        int next;
        string secondQuery = StringTable.Get(-371558465);

        Shared.MyQuery first = connection.AddQuery(StringTable.Get(-371558586), new List<QueryParameter>
        {
            NewParameter(StringTable.Get(-371525725), company),
            NewParameter(StringTable.Get(-371525681), documentType),
            NewParameter(StringTable.Get(-371525711), documentNumber)
        }, true, options);
        if (first.Status)
        {
            next = (int)first.FieldGetDouble(StringTable.Get(-371572575)) + 1;
            Shared.MyQuery second = connection.AddQuery(secondQuery, new List<QueryParameter>
            {
                NewParameter(StringTable.Get(-371523698), company),
                NewParameter(StringTable.Get(-371523728), documentType),
                NewParameter(StringTable.Get(-371523742), documentNumber)
            }, true, options);
            if (second.Status && (int)second.FieldGetDouble(StringTable.Get(-371572575)) + 1 > next)
                next = (int)second.FieldGetDouble(StringTable.Get(-371572575)) + 1;
            second.FreeQuery();
        }
        else
            next = 1;
        first.FreeQuery();
        return next;
    }

    /// <summary>
    /// Colours a record by HasMatchingEntry: a match shows it in light yellow and unchecked; no
    /// match checks it and gives it the other colour. ValidateCheckedRecords only looks at checked
    /// records, so a matched record is left out of validation unless the user checks it.
    /// </summary>
    public void MarkRecordState(Shared.t171_rec record, string side, QueryOptions options)
    {
        if (HasMatchingEntry(record, side, options))
        {
            record.brush = new SolidColorBrush(Colors.LightYellow);
            record.Checked = false;
        }
        else
        {
            record.brush = new SolidColorBrush(Color.FromRgb(234, 248, 190));
            record.Checked = true;
        }
    }

    /// <summary>
    /// Builds the lookup statement by formatting two field names into it, chosen by side: one code
    /// gives the first name twice, another code the second name twice, any other side one of each.
    /// The record's type, company, t171_03 (twice, under one name) and t171_04 are passed; only
    /// whether a row exists is returned.
    /// </summary>
    public bool HasMatchingEntry(Shared.t171_rec record, string side, QueryOptions options)
    {
        string[] fields = side == StringTable.Get(-371550229) ? new string[2]
        {
            StringTable.Get(-371546891),
            StringTable.Get(-371546891)
        } : (side == StringTable.Get(-371551224) ? new string[2] { StringTable.Get(-371523840), StringTable.Get(-371523840) } : new string[2]
        {
            StringTable.Get(-371546891),
            StringTable.Get(-371523840)
        });
        string sql = string.Format(StringTable.Get(-371558687), fields[0], fields[1]);

        Shared.MyQuery query = connection.AddQuery(sql, new List<QueryParameter>
        {
            NewParameter(StringTable.Get(-371546905), record.t171_01),
            NewParameter(StringTable.Get(-371524298), record.t171_17),
            NewParameter(StringTable.Get(-371546891), record.t171_03),
            NewParameter(StringTable.Get(-371546891), record.t171_03),
            NewParameter(StringTable.Get(-371546803), record.t171_04)
        }, true, options);
        bool found = query.Status;
        query.FreeQuery();
        return found;
    }

    /// <summary>
    /// Colours lines in bands: consecutive lines with the same entry number t136_03 share a band,
    /// and bands alternate between two colours, while a line with Error set gets errorColor.
    /// Example: entry numbers A, A, B, C give the A lines band 0, B band 1 and C band 0. Lines with
    /// the same number that are not adjacent start a new band.
    /// </summary>
    public void ColorInvoiceLines(ObservableCollection<InvoiceLine> lines)
    {
        int index = 0, band = 0;
        while (index < lines.Count)
        {
            string entryNumber = lines[index].t136_03;
            while (index < lines.Count && entryNumber == lines[index].t136_03)
            {
                if (lines[index].Error)
                    lines[index].brush = new SolidColorBrush(errorColor);
                else if (band == 0)
                    lines[index].brush = new SolidColorBrush(Color.FromRgb(234, 248, 190));
                else
                    lines[index].brush = new SolidColorBrush(Colors.LightYellow);
                ++index;
            }
            ++band;
            if (band > 1)
                band = 0;
        }
    }

    /// <summary>
    /// Draws a new number for the record's type into t171_02 before inserting, so the record keeps
    /// that number even when the insert fails. The passed query is freed at the end, so the caller
    /// must not use it again.
    /// </summary>
    public bool InsertInvoiceHeader(Shared.t171_rec record, Shared.MyQuery query, QueryOptions options)
    {
        record.t171_02 = queries.NextNumberCode(record.t171_01, options);
        query.ClearFieldsInfo();
        query.FieldPut(StringTable.Get(-371546905), record.t171_01);
        query.FieldPut(StringTable.Get(-371523756), record.t171_02);
        query.FieldPut(StringTable.Get(-371546891), record.t171_03);
        query.FieldPut(StringTable.Get(-371546803), record.t171_04);
        // Dotted date texts are stored with '-' separators; null t171_06 and t171_07 are stored as
        // empty text.
        query.FieldPut(StringTable.Get(-371546914), record.t171_05.Replace('.', '-'));
        query.FieldPut(StringTable.Get(-371546944), record.t171_06 == null ? string.Empty : record.t171_06.Replace('.', '-'), true);
        query.FieldPut(StringTable.Get(-371546958), record.t171_07 == null ? string.Empty : record.t171_07.Replace('.', '-'), true);
        query.FieldPut(StringTable.Get(-371523656), record.t171_08);
        query.FieldPut(StringTable.Get(-371558797), StringTable.Get(-371548322));
        query.FieldPut(StringTable.Get(-371587775), record.t171_10, 6, false);
        // Totals are net plus VAT in both currencies, the base amounts using amountDecimals and
        // the foreign ones two decimals.
        query.FieldPut(StringTable.Get(-371523670), record.t171_12_huf_netto + record.t171_12_huf_afa, amountDecimals, false);
        query.FieldPut(StringTable.Get(-371523684), record.t171_12_dev_netto + record.t171_12_dev_afa, 2, false);
        // The next two columns receive the same totals only when t171_16 equals one fixed code,
        // otherwise 0.
        query.FieldPut(StringTable.Get(-371558437), record.t171_16 == StringTable.Get(-371546903) ? record.t171_12_huf_netto + record.t171_12_huf_afa : 0.0, amountDecimals, false);
        query.FieldPut(StringTable.Get(-371558451), record.t171_16 == StringTable.Get(-371546903) ? record.t171_12_dev_netto + record.t171_12_dev_afa : 0.0, 2, false);
        query.FieldPut(StringTable.Get(-371558811), string.Empty);
        query.FieldPut(StringTable.Get(-371564707), record.t171_16);
        query.FieldPut(StringTable.Get(-371524298), record.t171_17);
        query.FieldPut(StringTable.Get(-371523840), record.t171_18);
        query.FieldPut(StringTable.Get(-371570604), record.t171_21);
        query.FieldPut(StringTable.Get(-371558825), record.t171_22);
        query.FieldPut(StringTable.Get(-371558823), DateTime.Now);
        query.FieldPut(StringTable.Get(-371558837), Environment.MachineName);
        query.FieldPut(StringTable.Get(-371558851), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
        query.FieldPut(StringTable.Get(-371549524), record.t171_29);
        query.FieldPut(StringTable.Get(-371558865), record.t171_30);
        bool ok = query.Insert(StringTable.Get(-371564714), options) >= 0;
        query.FreeQuery();
        return ok;
    }

    /// <summary>
    /// Checks every checked record in the list view and returns true only when all pass, appending
    /// a translated message per problem and marking failing records and lines with errorColor;
    /// errors is not cleared here. Per record: partner exists, three dates pass nxg, type code
    /// exists; then each line is checked for account, description, reference, optional VAT and
    /// dimension codes and date, setting its Error flag; finally the line debit and credit sums
    /// must give equal text in the shared format.
    /// </summary>
    public bool ValidateCheckedRecords(string company, ListView listView, ref string errors)
    {
        bool ok = true;
        bool allValid = true;
        for (int index = 0; index < listView.Items.Count; ++index)
        {
            Shared.t171_rec record = (Shared.t171_rec)listView.Items[index];
            if (record.Checked)
            {
                Shared.MyQuery partnerQuery = queries.OpenByCodeAndLabel(company, record.t171_04);
                ok = partnerQuery.Status;
                partnerQuery.FreeQuery();
                if (ok)
                {
                    ok = formatter.nxg(record.t171_05);
                    if (ok)
                    {
                        ok = formatter.nxg(record.t171_06);
                        if (ok)
                        {
                            ok = formatter.nxg(record.t171_07);
                            if (ok)
                            {
                                Shared.MyQuery typeQuery = queries.OpenByCategoryKey(record.t171_16);
                                ok = typeQuery.Status;
                                typeQuery.FreeQuery();
                                if (!ok)
                                    errors += string.Format(localizer.Translate(StringTable.Get(-371558895)), record.t171_16, record.t171_16Desc);
                            }
                            else
                            {
                                record.brush = new SolidColorBrush(errorColor);
                                errors += string.Format(localizer.Translate(StringTable.Get(-371558897)), record.t171_07);
                            }
                        }
                        else
                        {
                            record.brush = new SolidColorBrush(errorColor);
                            errors += string.Format(localizer.Translate(StringTable.Get(-371559939)), record.t171_06);
                        }
                    }
                    else
                    {
                        record.brush = new SolidColorBrush(errorColor);
                        errors += string.Format(localizer.Translate(StringTable.Get(-371559957)), record.t171_05);
                    }
                }
                else
                {
                    record.brush = new SolidColorBrush(errorColor);
                    errors += string.Format(localizer.Translate(StringTable.Get(-371559975)), record.t171_17, record.t171_04Desc);
                }
                if (allValid)
                    allValid = ok;

                // The totals include every line, also lines that fail their checks.
                double debitTotal, creditTotal;
                debitTotal = creditTotal = 0;
                string accountName;
                foreach (InvoiceLine line in record.t136_records)
                {
                    debitTotal += line.t136_10;
                    creditTotal += line.t136_26;
                    // ok is reused per line, so after the loop it holds the last line's result, or
                    // the record-level result when there are no lines; the balance check below
                    // runs only when that value is true.
                    ok = queries.TryGetFieldWithTransaction(company, line.t136_08, out accountName, null);
                    if (ok)
                    {
                        // Description and reference must be non-blank after trimming; a line of
                        // spaces fails.
                        ok = line.t136_09.Trim() != string.Empty;
                        if (ok)
                        {
                            ok = line.t136_06.Trim() != string.Empty;
                            if (ok)
                            {
                                if (line.t136_11.Trim() != string.Empty)
                                {
                                    Shared.MyQuery vatQuery = queries.OpenByRateCode(line.t136_11);
                                    ok = vatQuery.Status;
                                    vatQuery.FreeQuery();
                                    if (!ok)
                                    {
                                        // The message shows t136_10 for a line on the debit side
                                        // code and t136_26 otherwise; the dimension and date
                                        // messages below follow the same rule.
                                        line.Error = true;
                                        line.brush = new SolidColorBrush(errorColor);
                                        errors += string.Format(localizer.Translate(StringTable.Get(-371557933)), line.t136_08, line.t136_08Desc, line.t136_07 == StringTable.Get(-371548163) ? line.t136_10.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture) : line.t136_26.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), line.t136_11);
                                    }
                                }

                                if (line.t136_23 != string.Empty & ok)
                                {
                                    ok = queries.BuildSelectedFieldValue(StringTable.Get(-371541554), StringTable.Get(-371540449), line.t136_23, StringTable.Get(-371541579), null) != string.Empty;
                                    if (!ok)
                                    {
                                        line.Error = true;
                                        line.brush = new SolidColorBrush(errorColor);
                                        errors += string.Format(localizer.Translate(StringTable.Get(-371557951)), line.t136_08, line.t136_08Desc, line.t136_07 == StringTable.Get(-371548163) ? line.t136_10.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture) : line.t136_26.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), line.t136_23);
                                    }
                                }

                                if (line.t136_24 != string.Empty & ok)
                                {
                                    ok = queries.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), line.t136_24, StringTable.Get(-371541631), null) != string.Empty;
                                    if (!ok)
                                    {
                                        line.Error = true;
                                        line.brush = new SolidColorBrush(errorColor);
                                        errors += string.Format(localizer.Translate(StringTable.Get(-371557953)), line.t136_08, line.t136_08Desc, line.t136_07 == StringTable.Get(-371548163) ? line.t136_10.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture) : line.t136_26.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), line.t136_24);
                                    }
                                }

                                if (line.t136_25 != string.Empty & ok)
                                {
                                    ok = queries.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), line.t136_25, StringTable.Get(-371541667), null) != string.Empty;
                                    if (!ok)
                                    {
                                        line.Error = true;
                                        line.brush = new SolidColorBrush(errorColor);
                                        errors += string.Format(localizer.Translate(StringTable.Get(-371557971)), line.t136_08, line.t136_08Desc, line.t136_07 == StringTable.Get(-371548163) ? line.t136_10.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture) : line.t136_26.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), line.t136_25);
                                    }
                                }

                                // Once every look-up passes, the line date must pass nxm, and a
                                // passing line has its Error flag cleared, though its brush is
                                // left as it was.
                                if (ok)
                                {
                                    ok = formatter.nxm(line.t136_05);
                                    if (!ok)
                                    {
                                        line.Error = true;
                                        line.brush = new SolidColorBrush(errorColor);
                                        errors += string.Format(localizer.Translate(StringTable.Get(-371557989)), line.t136_08, line.t136_08Desc, line.t136_07 == StringTable.Get(-371548163) ? line.t136_10.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture) : line.t136_26.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), formatter.ToDateText(line.t136_05));
                                    }
                                    else
                                        line.Error = false;
                                }
                                else
                                    line.Error = false;
                            }
                            else
                            {
                                line.Error = true;
                                line.brush = new SolidColorBrush(errorColor);
                                errors += string.Format(localizer.Translate(StringTable.Get(-371560009)), company, line.t136_08);
                            }
                        }
                        else
                        {
                            line.Error = true;
                            line.brush = new SolidColorBrush(errorColor);
                            errors += string.Format(localizer.Translate(StringTable.Get(-371558041)), company, line.t136_08);
                        }
                    }
                    else
                    {
                        line.Error = true;
                        line.brush = new SolidColorBrush(errorColor);
                        errors += string.Format(localizer.Translate(StringTable.Get(-371558077)), company, line.t136_08);
                    }

                    if (allValid)
                        allValid = ok;
                }
                if (ok)
                {
                    // Compared as formatted text, so differences that vanish in the shared number
                    // format do not fail the balance.
                    ok = debitTotal.ToString(StringTable.Get(-371549110)) == creditTotal.ToString(StringTable.Get(-371549110));
                    if (!ok)
                    {
                        record.brush = new SolidColorBrush(errorColor);
                        errors += string.Format(localizer.Translate(StringTable.Get(-371557915)), debitTotal.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), creditTotal.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture), (debitTotal - creditTotal).ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture));
                    }

                    if (allValid)
                        allValid = ok;
                }
            }
        }
        return allValid;
    }

    /// <summary>
    /// Saves the lines of a record; a record without lines returns false at once. With updateHeader
    /// a statement keyed by the record runs before the lines with the first line's t136_14, and
    /// another after them. Unless keepEntryNumbers is set, every line gets one entry number: the
    /// first line's own number when it converts to nonzero, after a statement on the stored lines
    /// with that number, or otherwise a new one from NextSequenceNumber. Delete mode inserts no
    /// lines.
    /// </summary>
    public bool SaveInvoiceRecord(Shared.t171_rec record, EditMode mode, bool updateHeader, bool keepEntryNumbers, QueryOptions options)
    {
        Shared.MyQuery query;
        bool ok = record.t136_records.Count > 0;
        if (ok)
        {
            if (updateHeader)
                ok = connection.Execute(StringTable.Get(-371560027), new List<QueryParameter>
                {
                    NewParameter(StringTable.Get(-371546891), record.t136_records[0].t136_14),
                    NewParameter(StringTable.Get(-371524298), record.t171_17),
                    NewParameter(StringTable.Get(-371546905), record.t171_01),
                    NewParameter(StringTable.Get(-371525711), record.t171_02)
                }, options) >= 0;
            string entryNumber = string.Empty;
            if (!keepEntryNumbers && ok)
            {
                if (formatter.ToInt(record.t136_records[0].t136_03) != 0)
                {
                    entryNumber = record.t136_records[0].t136_03;
                    ok = connection.Execute(StringTable.Get(-371560103), new List<QueryParameter>
                    {
                        NewParameter(StringTable.Get(-371525725), record.t171_17),
                        NewParameter(StringTable.Get(-371525681), record.t171_01),
                        NewParameter(StringTable.Get(-371525711), record.t171_02),
                        NewParameter(StringTable.Get(-371564541), entryNumber)
                    }, options) >= 0;
                }
                else
                    entryNumber = formatter.blj(NextSequenceNumber(record.t171_17, record.t171_01, record.t171_02, options), 6);
            }
            if (ok)
            {
                if (mode != EditMode.Delete)
                {
                    query = connection.AddQuery(StringTable.Get(-371560218), new List<QueryParameter>(), true, options);
                    foreach (InvoiceLine line in record.t136_records)
                    {
                        query.ClearFieldsInfo();
                        query.FieldPut(StringTable.Get(-371525681), record.t171_01);
                        query.FieldPut(StringTable.Get(-371525711), record.t171_02);
                        // With keepEntryNumbers each line keeps its own t136_03; otherwise all
                        // lines share the number chosen above.
                        query.FieldPut(StringTable.Get(-371564541), keepEntryNumbers ? line.t136_03 : entryNumber);
                        query.FieldPut(StringTable.Get(-371555533), line.t136_04);
                        query.FieldPut(StringTable.Get(-371586863), line.t136_05);
                        query.FieldPut(StringTable.Get(-371586891), line.t136_06);
                        query.FieldPut(StringTable.Get(-371560266), line.t136_07);
                        query.FieldPut(StringTable.Get(-371585877), line.t136_08);
                        query.FieldPut(StringTable.Get(-371586833), line.t136_09);
                        query.FieldPut(StringTable.Get(-371586779), line.t136_10, 2, false);
                        // A blank VAT code is stored as five spaces, as in SaveInvoice.
                        query.FieldPut(StringTable.Get(-371586913), line.t136_11.Trim() == string.Empty ? string.Empty.PadLeft(5, ' ') : line.t136_11);
                        query.FieldPut(StringTable.Get(-371586943), line.t136_12, 2, false);
                        query.FieldPut(StringTable.Get(-371555462), line.t136_13);
                        query.FieldPut(StringTable.Get(-371551166), line.t136_14);
                        query.FieldPut(StringTable.Get(-371586877), line.t136_15, true);
                        // New lines get the creation timestamp and an empty modification value,
                        // other modes the reverse.
                        query.FieldPutDateTime(StringTable.Get(-371560264), mode == EditMode.New ? formatter.nxn(DateTime.Now) : string.Empty);
                        query.FieldPutDateTime(StringTable.Get(-371560278), mode != EditMode.New ? formatter.nxn(DateTime.Now) : string.Empty);
                        query.FieldPut(StringTable.Get(-371560292), line.t136_18);
                        query.FieldPut(StringTable.Get(-371560306), line.t136_19);
                        query.FieldPut(StringTable.Get(-371560336), line.t136_20);
                        query.FieldPut(StringTable.Get(-371563531), line.t136_21, 0, false);
                        query.FieldPut(StringTable.Get(-371525725), line.t136_22);
                        query.FieldPut(StringTable.Get(-371540201), line.t136_23, true);
                        query.FieldPut(StringTable.Get(-371540299), line.t136_24, true);
                        query.FieldPut(StringTable.Get(-371540356), line.t136_25, true);
                        query.FieldPut(StringTable.Get(-371586791), line.t136_26, 2, false);
                        query.FieldPut(StringTable.Get(-371586683), line.t136_27);
                        query.FieldPut(StringTable.Get(-371586793), line.t136_28, 2, false);
                        query.FieldPut(StringTable.Get(-371586805), line.t136_29, 2, false);
                        query.FieldPut(StringTable.Get(-371586819), line.t136_30, 6, false);
                        query.FieldPut(StringTable.Get(-371560350), line.t136_31, 0, false);
                        // Each line takes a fresh code from the same counter key that SaveInvoice
                        // and ImportCsvRows use for sequence numbers.
                        query.FieldPut(StringTable.Get(-371560364), queries.NextNumberCode(StringTable.Get(-371556359), options));
                        query.FieldPut(StringTable.Get(-371525739), line.t136_33);
                        query.FieldPut(StringTable.Get(-371560378), formatter.FormatDate(line.t136_34));
                        query.FieldPut(StringTable.Get(-371551113), formatter.FormatDate(line.t136_35));
                        query.FieldPut(StringTable.Get(-371560376), line.t136_36);
                        query.FieldPut(StringTable.Get(-371560390), line.t136_37, 6, false);
                        query.FieldPut(StringTable.Get(-371560404), line.t136_38, true);
                        query.FieldPut(StringTable.Get(-371560418), line.t136_39, true);
                        query.FieldPut(StringTable.Get(-371560448), line.t136_40, true);
                        query.FieldPut(StringTable.Get(-371559438), line.t136_41);
                        query.FieldPut(StringTable.Get(-371559452), line.t136_42, 2, false);
                        query.FieldPut(StringTable.Get(-371559466), line.t136_43);
                        query.FieldPut(StringTable.Get(-371559464), line.t136_44);
                        ok = query.Insert(StringTable.Get(-371564631), options) >= 0;
                        if (!ok)
                            break;
                    }
                    query.FreeQuery();
                }
                if (ok)
                {
                    if (updateHeader)
                    {
                        ok = connection.Execute(StringTable.Get(-371559478), new List<QueryParameter>
                        {
                            NewParameter(StringTable.Get(-371551166), record.t136_records[0].t136_14),
                            NewParameter(StringTable.Get(-371525725), record.t171_17),
                            NewParameter(StringTable.Get(-371525681), record.t171_01),
                            NewParameter(StringTable.Get(-371525711), record.t171_02)
                        }, options) >= 0;
                    }
                    if (record.t016_record != null & ok)
                    {
                        if (record.t016_record != null)
                        {
                            // Grouped rows made before the record had a number get it here, since
                            // InsertInvoiceHeader assigns t171_02 only when it inserts.
                            foreach (Shared.t016_rec taxRow in record.t016_record)
                            {
                                if (taxRow.t016_02 == string.Empty)
                                {
                                    taxRow.t016_02 = record.t171_02;
                                }
                            }
                        }
                        // Grouped rows go through PersistTaxRows with the same mode and options,
                        // followed by WriteBalanceEntries for the record's company, type and
                        // number.
                        ok = PersistTaxRows(record.t016_record, mode, options);
                        if (ok)
                            ok = WriteBalanceEntries(record.t171_17, record.t171_01, record.t171_02, options);
                    }
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Window wrapper around the calculation below: messages go to MessageDialog.apf with owner,
    /// and a given list view is bound to results and refreshed. The cast to object makes the null
    /// test a plain reference comparison.
    /// </summary>
    public string CalculateAverageCost(Window owner, ListView listView, ObservableCollection<ResultItem> results, string company, string account, double openingQuantity, double openingPrice)
    {
        string result = CalculateAverageCost(results, company, account, openingQuantity, openingPrice, (title, text, kind) => MessageDialog.apf(owner, title, text, kind));
        if ((object)listView != null)
        {
            listView.ItemsSource = results;
            CollectionViewSource.GetDefaultView(listView.ItemsSource).Refresh();
        }
        return result;
    }

    /// <summary>
    /// Az átlagár-számítás ablak nélkül: a készletszámla tárgyévi tételein végigmenve a mozgásonkénti készletérték,
    /// mennyiség és átlagár (results, ha nem null), az eredmény az átlagár szövegként (6 tizedes); az üzeneteket
    /// (cím, szöveg, fajta) a report kapja.
    /// </summary>
    public string CalculateAverageCost(ObservableCollection<ResultItem> results, string company, string account, double openingQuantity, double openingPrice, Action<string, string, MessageKind> report)
    {
        Shared.MyQuery query;
        double quantity;
        double value;
        double previousPrice;
        double averagePrice;
        double finalPrice;
        string result;
        string baseCurrency = queries.ReadFieldByKey(company, null);

        // results is cleared first so rows from an earlier run never mix in; null results means no
        // rows are collected.
        previousPrice = 0;
        results?.Clear();
        // Lines are read for the company, account and base currency, with four line kinds from
        // Formatter passed under one parameter name and the same settings value ImportCsvRows uses
        // as the booking year. The statement runs without options, outside any transaction.
        query = connection.AddQuery(StringTable.Get(-371559570), new List<QueryParameter>
        {
            NewParameter(StringTable.Get(-371525725), company),
            NewParameter(StringTable.Get(-371585877), account),
            NewParameter(StringTable.Get(-371586683), baseCurrency),
            NewParameter(StringTable.Get(-371560350), Formatter.bkr.ToString()),
            NewParameter(StringTable.Get(-371560350), Formatter.bla.ToString()),
            NewParameter(StringTable.Get(-371560350), Formatter.bks.ToString()),
            NewParameter(StringTable.Get(-371560350), Formatter.blb.ToString()),
            NewParameter(StringTable.Get(-371555533), queries.SaveRecordFields(StringTable.Get(-371555379), null, null, null))
        }, true);
        if (query.Status)
        {
            // With rows, the run starts from the opening stock, value = quantity × price; without
            // rows the opening price is returned unchanged.
            value = openingQuantity * openingPrice;
            quantity = openingQuantity;
            while (query.Status)
            {
                // previousPrice is the average before the current line is applied, kept so the end
                // result can fall back to it; 0 when no stock is held.
                previousPrice = value;
                if (quantity != 0)
                    previousPrice /= quantity;
                else
                    previousPrice = 0;
                // Lines on the debit side code add stock: the foreign debit amount is the quantity
                // and the book rate the unit price. Example: opening 10 at 5 gives value 50; an
                // incoming 4 at 8 makes value 82, quantity 14 and average 82 / 14 = 5.857143.
                if (query.FieldGet(StringTable.Get(-371560266)) == StringTable.Get(-371548163))
                {
                    value += query.FieldGetDouble(StringTable.Get(-371586793)) * query.FieldGetDouble(StringTable.Get(-371560390));
                    quantity += query.FieldGetDouble(StringTable.Get(-371586793));
                    averagePrice = quantity == 0 ? previousPrice : value / quantity;
                }
                else
                {
                    // Other lines remove stock at the current average, so the average does not
                    // change. Continuing the example, an outgoing 6 at 5.857143 lowers value to
                    // 46.857143 and quantity to 8, average still 5.857143. With no stock held, the
                    // line instead sets value to the negated credit amount and quantity to the
                    // negated foreign credit.
                    if (quantity != 0)
                    {
                        averagePrice = quantity == 0 ? previousPrice : value / quantity;
                        value -= query.FieldGetDouble(StringTable.Get(-371586805)) * averagePrice;
                        quantity -= query.FieldGetDouble(StringTable.Get(-371586805));
                    }
                    else
                    {
                        value = query.FieldGetDouble(StringTable.Get(-371586791)) * -1;
                        quantity = query.FieldGetDouble(StringTable.Get(-371586805)) * -1;
                        averagePrice = quantity == 0 ? previousPrice : value / quantity;
                    }
                    // Stock below zero is reported with the line's document, note, date and
                    // quantity, and the loop stops without adding a result row for that line; the
                    // end result is then worked out from the state after it.
                    if (quantity < 0)
                    {
                        report(localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371559717)), query.FieldGet(StringTable.Get(-371551166)), query.FieldGet(StringTable.Get(-371586877)), formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371586863))), formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586805)), 2)), MessageKind.Error);
                        break;
                    }
                    // Exactly zero stock also resets the value to 0, so a later incoming line
                    // starts a fresh average.
                    if (quantity == 0)
                    {
                        quantity = 0;
                        value = 0;
                    }
                }
                if (results != null)
                {
                    ResultItem row = new ResultItem
                    {
                        t136_05 = formatter.ToDateText(query.FieldGetDate(StringTable.Get(-371586863))),
                        t136_06 = query.FieldGet(StringTable.Get(-371586891)),
                        t136_07 = query.FieldGet(StringTable.Get(-371560266)),
                        t136_10 = query.FieldGetDouble(StringTable.Get(-371586779)),
                        t136_26 = query.FieldGetDouble(StringTable.Get(-371586791)),
                        t136_28 = query.FieldGetDouble(StringTable.Get(-371586793)),
                        t136_29 = query.FieldGetDouble(StringTable.Get(-371586805)),
                        t136_37 = query.FieldGetDouble(StringTable.Get(-371560390)),
                        StockValue = value,
                        StockQuantity = quantity,
                        AveragePrice = averagePrice
                    };
                    row.bpw(query.FieldGet(StringTable.Get(-371525681)));
                    row.bpx(query.FieldGet(StringTable.Get(-371525711)));
                    results.Add(row);
                }

                query.Skip();
            }
            // When the final quantity, formatted with four decimals, equals a fixed text, the
            // price from before the last line is returned and an information message reported;
            // otherwise the result is value / quantity, or 0 without quantity, formatted with six
            // decimals.
            if (formatter.FormatValue(quantity, 4).Trim() == StringTable.Get(-371547519))
            {
                result = formatter.FormatValue(previousPrice, 6);
                report(localizer.Translate(StringTable.Get(-371523883)), localizer.Translate(StringTable.Get(-371559755)), MessageKind.Information);
            }
            else
            {
                finalPrice = value;
                if (quantity != 0)
                    finalPrice /= quantity;
                else
                    finalPrice = 0;
                result = formatter.FormatValue(finalPrice, 6);
            }
        }
        else
        {
            result = formatter.FormatValue(openingPrice, 6);
        }
        query.FreeQuery();
        return result;
    }

    /// <summary>
    /// Returns the part of text from start with length characters, or empty text when that range
    /// does not fit entirely. Example: for a 150-character line, start 146 and length 10 give empty
    /// text, so short lines yield empty fields rather than an exception.
    /// </summary>
    private string SafeSubstring(string text, int start, int length)
    {
        string result = string.Empty;
        if (start < text.Length && start + length <= text.Length)
            result = text.Substring(start, length);

        return result;
    }

    /// <summary>
    /// Imports a fixed-column ledger file in two passes. The first checks each line up to the first
    /// empty or terminator line: same company as the first data line, known company, journal and
    /// account, booking date in the configured year, and the codes of the line's layout, while
    /// adding up debit and credit. Only when nothing failed and the totals give equal text does the
    /// second pass insert the lines in one transaction with a new document number and consecutive
    /// sequence numbers.
    /// </summary>
    public bool ImportCsvRows(Window owner, string content, string archivePath, bool archive)
    {
        // A fixed text is removed from the whole content before it is split on '\n', so the column
        // offsets below apply to the remaining characters.
        content = content.Replace(StringTable.Get(-371559761), string.Empty);
        Shared.MyQuery query;
        string line;
        bool failed;
        string[] lines = content.Split('\n');
        // A file needs one of four recognised header lines and at least two more lines; the header
        // line itself is never imported.
        bool isValidFile = lines.Length > 2 && (lines[0] == StringTable.Get(-371559785) || lines[0] == StringTable.Get(-371559800) || lines[0] == StringTable.Get(-371559839) || lines[0] == StringTable.Get(-371559848));
        if (isValidFile)
        {
            int index;
            double debitTotal, creditTotal;
            int lineCount;
            QueryOptions transaction;
            string company, side, accountCode;
            Shared.MyQuery vatQuery;
            string debitText, creditText, vatCode;
            DateTime dueDate, performanceDate;
            string sequence;
            DateTime bookingDate, valueDate;
            string journal, partnerCode, linkCode, accountName;
            Shared.MyQuery linkQuery, partnerQuery, companyQuery, journalQuery;
            bool found;
            string year = queries.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            failed = false;
            lineCount = 0;
            string documentNumber;
            string tableQuery = StringTable.Get(-371557166);
            // The first data line fixes the company (three characters at offset 0) and journal
            // (three characters at offset 35) that other lines are compared with; the company's
            // base currency is used for every inserted row.
            string firstCompany = SafeSubstring(lines[1], 0, 3);
            string firstJournal = SafeSubstring(lines[1], 35, 3);
            string baseCurrency = queries.ReadFieldByKey(firstCompany, null);
            index = 1;
            debitTotal = creditTotal = 0;
            // The pass stops at the end of the lines, at the first empty line, at one of four
            // terminator texts, or at the first failure.
            while (!failed && index < lines.Length && lines[index].Length > 0 && lines[index] != StringTable.Get(-371487343) && lines[index] != StringTable.Get(-371487373) && lines[index] != StringTable.Get(-371487383) && lines[index] != StringTable.Get(-371487423))
            {
                ++lineCount;
                line = lines[index];
                company = SafeSubstring(line, 0, 3);
                // A line of another company shows an error and ends the pass; this branch does not
                // advance index, and failed ends the loop.
                if (firstCompany == company)
                {
                    companyQuery = queries.OpenByIdWithTransaction(company, null);
                    failed = !companyQuery.Status;
                    if (!failed)
                    {
                        journal = SafeSubstring(line, 35, 3);
                        if (firstJournal == journal)
                        {
                            journalQuery = queries.OpenByFieldPair(company, journal);
                            failed = !journalQuery.Status;
                            if (!failed)
                            {
                                found = false;
                                accountCode = SafeSubstring(line, 4, 8);
                                // Lines longer than 145 characters use the long layout, with an
                                // account name at offset 171, a due date at 135, a performance
                                // date at 146, a two-character VAT code at 157 and amounts at 98
                                // and 111; shorter lines carry amounts at 90 and 103 and, above
                                // 128 characters, link and partner codes at 127 and 136.
                                if (line.Length > 145)
                                    accountName = SafeSubstring(line, 171, 30);
                                else
                                    accountName = string.Empty;
                                // An unknown account opens RecordEditWindow18 with the code and
                                // name from the line; an empty Tag after the dialog fails the
                                // import, any other value repeats the look-up. The loop ends when
                                // the account is found or the import has failed.
                                while (!found && !failed)
                                {
                                    Shared.MyQuery accountQuery = queries.OpenByNameCode(company, accountCode);
                                    failed = !accountQuery.Status;
                                    if (accountQuery.Status)
                                    {
                                        bookingDate = formatter.ParseDate(SafeSubstring(line, 13, 10));
                                        valueDate = formatter.ParseDate(SafeSubstring(line, 24, 10));
                                        // The booking date's year must equal the configured year
                                        // value, and both dates must pass nxm.
                                        failed = bookingDate.Year != formatter.ToInt(year) || !formatter.nxm(bookingDate) || !formatter.nxm(valueDate);
                                        if (line.Length > 145 && !failed)
                                        {
                                            dueDate = formatter.ParseDate(SafeSubstring(line, 135, 10));
                                            failed = !formatter.nxm(dueDate);
                                            if (!failed)
                                            {
                                                performanceDate = formatter.ParseDate(SafeSubstring(line, 146, 10));
                                                failed = !formatter.nxm(performanceDate);
                                                if (!failed)
                                                {
                                                    vatCode = SafeSubstring(line, 157, 2);
                                                    vatQuery = queries.OpenByRateCode(vatCode);
                                                    failed = !vatQuery.Status;
                                                    if (!failed)
                                                    {
                                                        debitText = SafeSubstring(line, 98, 12).Replace(',', '.');
                                                        creditText = SafeSubstring(line, 111, 12).Replace(',', '.');
                                                        // Decimal commas are turned into points before
                                                        // ParseNumber, so both decimal styles in the file
                                                        // are read alike.
                                                        debitTotal += formatter.ParseNumber(debitText);
                                                        creditTotal += formatter.ParseNumber(creditText);
                                                    }
                                                    else
                                                        MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371559885)), vatCode, lineCount + 1), MessageKind.Error);
                                                    connection.FreeQuery(vatQuery);
                                                }
                                                else
                                                    MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371559903)), formatter.ToDateText(performanceDate), lineCount + 1), MessageKind.Error);
                                            }
                                            else
                                                MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371559905)), formatter.ToDateText(dueDate), lineCount + 1), MessageKind.Error);
                                        }
                                        else if (!failed)
                                        {
                                            if (line.Length > 128)
                                            {
                                                // The link code is trimmed, padded with '0' to eight
                                                // characters and looked up unless it equals one
                                                // fixed code.
                                                linkCode = SafeSubstring(line, 127, 8).Trim().PadRight(8, '0');
                                                if (linkCode != StringTable.Get(-371548398))
                                                {
                                                    linkQuery = queries.OpenByClassKey(linkCode);
                                                    failed = !linkQuery.Status;
                                                    connection.FreeQuery(linkQuery);
                                                }
                                                else
                                                    failed = false;
                                                if (!failed)
                                                {
                                                    partnerCode = SafeSubstring(line, 136, 8).Trim();
                                                    if (partnerCode != string.Empty)
                                                    {
                                                        partnerQuery = queries.OpenBySubClassKey(partnerCode);
                                                        failed = !partnerQuery.Status;
                                                        connection.FreeQuery(partnerQuery);
                                                    }
                                                    else
                                                        failed = false;
                                                    if (!failed)
                                                    {
                                                        debitText = SafeSubstring(line, 90, 12).Replace(',', '.').Trim();
                                                        creditText = SafeSubstring(line, 103, 12).Replace(',', '.').Trim();
                                                        debitTotal += formatter.ParseNumber(debitText);
                                                        creditTotal += formatter.ParseNumber(creditText);
                                                    }
                                                    else
                                                        MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371559923)), partnerCode, lineCount + 1), MessageKind.Error);
                                                }
                                                else
                                                    MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371487237)), linkCode, lineCount + 1), MessageKind.Error);
                                            }
                                            else if (!failed)
                                            {
                                                debitText = SafeSubstring(line, 90, 12).Replace(',', '.').Trim();
                                                creditText = SafeSubstring(line, 103, 12).Replace(',', '.').Trim();
                                                debitTotal += formatter.ParseNumber(debitText);
                                                creditTotal += formatter.ParseNumber(creditText);
                                            }
                                        }
                                        else
                                            MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371487255)), formatter.ToDateText(bookingDate), formatter.ToDateText(valueDate), lineCount + 1), MessageKind.Error);
                                        // found ends the account loop even when a later check on
                                        // the line failed; failed then ends the outer loop.
                                        found = true;
                                    }
                                    else
                                    {
                                        RecordEditWindow18 editor = new RecordEditWindow18(owner, company, accountCode, accountName, StringTable.Get(-371581038));
                                        editor.ShowDialog();
                                        failed = (string)editor.Tag == string.Empty;
                                    }
                                    accountQuery.FreeQuery();
                                }
                            }
                            else
                                MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371487289)), company, journal), MessageKind.Error);
                            connection.FreeQuery(journalQuery);
                        }
                        else
                            MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371487307)), MessageKind.Error);
                    }
                    else
                        MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), string.Format(localizer.Translate(StringTable.Get(-371487325)), company), MessageKind.Error);
                    companyQuery.FreeQuery();
                    ++index;
                }
                else
                {
                    MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371487307)), MessageKind.Error);
                    failed = true;
                }
            }
            // lineCount is reset to count the rows inserted in the second pass.
            lineCount = 0;
            // Nothing is written unless the first pass passed and the debit and credit totals give
            // equal text in the shared number format.
            if (!failed && debitTotal.ToString(StringTable.Get(-371549110)) == creditTotal.ToString(StringTable.Get(-371549110)))
            {
                transaction = connection.BeginTransaction();
                query = null;
                try
                {
                    query = connection.AddQuery(tableQuery, new List<QueryParameter>(), true, transaction);
                    // Status is set true so the loop condition starts true whatever the opening
                    // statement returned; the loop then stops when Status turns false.
                    query.Status = true;
                    // Both numbers are drawn inside the transaction; every line shares
                    // documentNumber, and sequence advances per line through ToInt and blj with 7.
                    sequence = queries.NextNumberCode(StringTable.Get(-371556359), transaction);
                    documentNumber = queries.NextNumberCode(StringTable.Get(-371556368), transaction);
                    for (index = 1; query.Status && index < lines.Length && lines[index].Length > 0 && lines[index] != StringTable.Get(-371487343) && lines[index] != StringTable.Get(-371487373) && lines[index] != StringTable.Get(-371487383) && lines[index] != StringTable.Get(-371487423); ++index)
                    {
                        line = lines[index];
                        query.ClearFieldsInfo();
                        accountCode = SafeSubstring(line, 4, 8);
                        query.FieldPut(StringTable.Get(-371548998), SafeSubstring(line, 0, 3));
                        query.FieldPut(StringTable.Get(-371549026), accountCode);
                        bookingDate = formatter.ParseDate(SafeSubstring(line, 13, 10));
                        valueDate = formatter.ParseDate(SafeSubstring(line, 24, 10));
                        query.FieldPut(StringTable.Get(-371548683), bookingDate);
                        query.FieldPut(StringTable.Get(-371549056), valueDate);
                        query.FieldPut(StringTable.Get(-371555837), SafeSubstring(line, 35, 3));
                        query.FieldPut(StringTable.Get(-371549070), SafeSubstring(line, 39, 10).Trim());
                        if (line.Length > 203)
                            query.FieldPut(StringTable.Get(-371549084), SafeSubstring(line, 202, 10).Trim());
                        else
                            query.FieldPut(StringTable.Get(-371549084), string.Empty);
                        query.FieldPut(StringTable.Get(-371549098), SafeSubstring(line, 50, 30).Trim());
                        query.FieldPut(StringTable.Get(-371551618), documentNumber);
                        query.FieldPut(StringTable.Get(-371557102), sequence);
                        // The sequence advances for every line read, so the value written back
                        // after the loop is the last number handed out.
                        sequence = formatter.blj(formatter.ToInt(sequence) + 1, 7);
                        query.FieldPutDateTime(StringTable.Get(-371556593), formatter.nxn(DateTime.Now));
                        query.FieldPut(StringTable.Get(-371556623), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
                        if (line.Length > 145)
                        {
                            query.FieldPut(StringTable.Get(-371549133), SafeSubstring(line, 81, 16).Trim());
                            // In this pass debitTotal and creditTotal hold the current line's
                            // amounts, not running totals. The side is the debit code only for a
                            // positive debit with zero credit; anything else, including two zeros,
                            // takes the other code.
                            debitTotal = formatter.ParseNumber(SafeSubstring(line, 98, 12).Replace(',', '.'));
                            creditTotal = formatter.ParseNumber(SafeSubstring(line, 111, 12).Replace(',', '.'));
                            if (debitTotal > 0 && creditTotal == 0)
                                side = StringTable.Get(-371548163);
                            else
                                side = StringTable.Get(-371549568);
                            query.FieldPut(StringTable.Get(-371549173), side);
                            query.FieldPut(StringTable.Get(-371548201), debitTotal, 2, false);
                            query.FieldPut(StringTable.Get(-371548187), creditTotal, 2, false);
                            dueDate = formatter.ParseDate(SafeSubstring(line, 135, 10));
                            // Due and performance dates are put only when they pass nxm; otherwise
                            // those fields are left out of the row.
                            if (formatter.nxm(dueDate))
                                query.FieldPut(StringTable.Get(-371557088), dueDate);
                            performanceDate = formatter.ParseDate(SafeSubstring(line, 146, 10));
                            if (formatter.nxm(performanceDate))
                                query.FieldPut(StringTable.Get(-371549538), performanceDate);
                            vatCode = SafeSubstring(line, 157, 2);
                            vatQuery = queries.OpenByRateCode(vatCode);
                            // VAT code and rate are put only when the code is found; the first
                            // pass already checked these codes.
                            if (vatQuery.Status)
                            {
                                query.FieldPut(StringTable.Get(-371551648), vatCode);
                                query.FieldPut(StringTable.Get(-371549096), vatQuery.FieldGet(StringTable.Get(-371588604)));
                            }
                            connection.FreeQuery(vatQuery);
                        }
                        else
                        {
                            // Short lines carry no VAT: a five-space code and a fixed rate text
                            // are stored.
                            query.FieldPut(StringTable.Get(-371549133), SafeSubstring(line, 81, 8).Trim());
                            debitTotal = formatter.ParseNumber(SafeSubstring(line, 90, 12).Replace(',', '.'));
                            creditTotal = formatter.ParseNumber(SafeSubstring(line, 103, 12).Replace(',', '.'));
                            if (debitTotal > 0 && creditTotal == 0)
                                side = StringTable.Get(-371548163);
                            else
                                side = StringTable.Get(-371549568);
                            query.FieldPut(StringTable.Get(-371549173), side);
                            query.FieldPut(StringTable.Get(-371548201), debitTotal, 2, false);
                            query.FieldPut(StringTable.Get(-371551648), string.Empty.PadLeft(5, ' '));
                            query.FieldPut(StringTable.Get(-371548187), creditTotal, 2, false);
                            query.FieldPut(StringTable.Get(-371549096), StringTable.Get(-371550229));
                            // Since side is always one of the two codes, the condition amounts to
                            // a line longer than 128 characters whose account code starts with
                            // '5'. Such lines also store the account code, the zero-padded link
                            // code and the partner code.
                            if (line.Length > 128 && side == StringTable.Get(-371548163) && accountCode[0] == '5' || line.Length > 128 && side == StringTable.Get(-371549568) && accountCode[0] == '5')
                            {
                                query.FieldPut(StringTable.Get(-371549147), SafeSubstring(line, 4, 8));
                                query.FieldPut(StringTable.Get(-371549161), SafeSubstring(line, 127, 8).Trim().PadRight(8, '0'));
                                query.FieldPut(StringTable.Get(-371549159), SafeSubstring(line, 136, 8).Trim());
                            }
                        }
                        // Imported rows are stored in the base currency at rate 1, with foreign
                        // amounts equal to the base amounts.
                        query.FieldPut(StringTable.Get(-371549560), baseCurrency);
                        query.FieldPut(StringTable.Get(-371549574), debitTotal, 2, false);
                        query.FieldPut(StringTable.Get(-371549588), creditTotal, 2, false);
                        query.FieldPut(StringTable.Get(-371557108), 1.0, 6, false);
                        query.FieldPut(StringTable.Get(-371551604), StringTable.Get(-371556368));
                        query.FieldPut(StringTable.Get(-371557122), StringTable.Get(-371487431));
                        query.FieldPut(StringTable.Get(-371557495), string.Empty);
                        query.FieldPut(StringTable.Get(-371556737), Environment.MachineName);
                        query.FieldPut(StringTable.Get(-371556767), StringTable.Get(-371548322));
                        query.FieldPut(StringTable.Get(-371556781), StringTable.Get(-371551224));
                        query.FieldPut(StringTable.Get(-371557152), Formatter.bku, 0, false);
                        query.FieldPut(StringTable.Get(-371556795), StringTable.Get(-371548330));
                        query.FieldPut(StringTable.Get(-371556809), string.Empty);
                        query.FieldPut(StringTable.Get(-371556807), StringTable.Get(-371551224));
                        // Lines without a positive amount on either side are neither inserted nor
                        // counted.
                        if (debitTotal > 0 || creditTotal > 0)
                        {
                            query.Insert(StringTable.Get(-371556821), transaction);
                            ++lineCount;
                        }
                    }
                    if (query.Status)
                    {
                        // The counter is set to the last sequence handed out, then the transaction
                        // commits; archiving runs after the commit, so a failed archive step makes
                        // the method return false although the rows are stored.
                        queries.ExecuteUpdateWithCode(StringTable.Get(-371556359), formatter.ToInt(sequence) - 1, transaction);
                        connection.Commit(transaction);
                        if (archive)
                            failed = !ArchiveService.bdj(archivePath);
                        MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371523883)), string.Format(localizer.Translate(StringTable.Get(-371487446)), lineCount), MessageKind.Information);
                    }
                    else
                    {
                        connection.Rollback(transaction);
                        MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371487464)), MessageKind.Error);
                    }
                    connection.FreeQuery(query);
                }
                catch (Exception ex)
                {
                    // Exceptions are written to the buffered log behind a translated prefix, the
                    // query is released when it was opened, and the transaction is rolled back.
                    BufferedFile.Write(localizer.Translate(StringTable.Get(-371487498)) + StringTable.Get(-371549186) + ex.Message);
                    query?.FreeQuery();
                    connection.Rollback(transaction);
                }
            }
            else
                MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371487516)), MessageKind.Error);
            // The result reflects the checks of the first pass and the archive step.
            isValidFile = !failed;
        }
        else
            MessageDialog.apf(owner, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371400582)), MessageKind.Error);
        return isValidFile;
    }

    /// <summary>
    /// A menü eljárása: a főkönyvi tételek fájljának választása (a dokumentumok mappájától), beolvasása, és az átvétel
    /// (ImportCsvRows), utána a fájl az archívumba kerül; üres választásra, és ha a menüpont jogai (mint a beállítások
    /// átvételénél) sem felvitelt, sem módosítást nem engednek, semmi.
    /// </summary>
    public static void ImportLedgerFile(string p_Rights)
    {
        // The rights text needs at least two characters with 'I' in the first or second position;
        // anything else returns without a dialog.
        if (!(p_Rights.Length > 1 && (p_Rights[0] == 'I' || p_Rights[1] == 'I')))
            return;
        Window owner = Application.Current.MainWindow;
        // A new controller supplies the queries and localizer for this static entry point.
        InvoiceController controller = new InvoiceController();
        string path = DialogHelper.SelectFile(owner, controller.queries.SaveRecordFields(StringTable.Get(-371679715)));
        if (path == string.Empty)
            return;
        string content;
        try
        {
            // Read and access errors are shown to the user and end the call; other exceptions
            // propagate.
            content = File.ReadAllText(path, BufferedFile.TextEncoding);
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            MessageDialog.apf(owner, controller.localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
            return;
        }
        // archive is true, so a successful import is followed by the archive step for the chosen
        // path.
        controller.ImportCsvRows(owner, content, path, true);
    }

    /// <summary>
    /// Returns djp() of the first value whose djo() equals key and whose ogq() equals index; empty
    /// text when none matches.
    /// </summary>
    public string FindLookupValue(int index, string key, List<FieldValue2> values)
    {
        string result = string.Empty;

        foreach (FieldValue2 value in values)
        {
            if (value.djo() == key && value.ogq() == index)
            {
                result = value.djp();
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Like FindLookupValue but without the ogq() test, so the first value with a matching djo()
    /// wins.
    /// </summary>
    public string FindLookupText(string key, List<FieldValue2> values)
    {
        string result = string.Empty;

        foreach (FieldValue2 value in values)
        {
            if (value.djo() == key)
            {
                result = value.djp();
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns one field of a line as text, from the in-memory lines or, when lines is null, from
    /// the stored row keyed by company, type, number, entry number and line number. Amounts are
    /// formatted with two decimals and rates with six.
    /// </summary>
    public string GetInvoiceLineValue(int lineNumber, string fieldName, string company, string documentType, string documentNumber, string entryNumber, ObservableCollection<InvoiceLine> lines)
    {
        string result = string.Empty;
        Shared.MyQuery query;

        if (lines != null)
        {
            foreach (InvoiceLine line in lines)
            {
                // In memory, the first line with matching line and entry numbers that yields
                // non-empty text wins; a field name outside the list gives empty text.
                if (line.t136_21 == lineNumber && entryNumber == line.t136_03)
                {
                    if (fieldName == StringTable.Get(-371586891))
                        result = line.t136_06;
                    else if (fieldName == StringTable.Get(-371551166))
                        result = line.t136_14;
                    else if (fieldName == StringTable.Get(-371586683))
                        result = line.t136_27;
                    else if (fieldName == StringTable.Get(-371586819))
                        result = formatter.FormatValue(line.t136_30, 6);
                    else if (fieldName == StringTable.Get(-371560390))
                        result = formatter.FormatValue(line.t136_37, 6);
                    else if (fieldName == StringTable.Get(-371585877))
                        result = line.t136_08;
                    else if (fieldName == StringTable.Get(-371586779))
                        result = formatter.FormatValue(line.t136_10, 2);
                    else if (fieldName == StringTable.Get(-371586791))
                        result = formatter.FormatValue(line.t136_26, 2);
                    else if (fieldName == StringTable.Get(-371586793))
                        result = formatter.FormatValue(line.t136_28, 2);
                    else if (fieldName == StringTable.Get(-371586805))
                        result = formatter.FormatValue(line.t136_29, 2);
                    else if (fieldName == StringTable.Get(-371586913))
                        result = line.t136_11;
                    else if (fieldName == StringTable.Get(-371540201))
                        result = line.t136_23;
                    else if (fieldName == StringTable.Get(-371540299))
                        result = line.t136_24;
                    else if (fieldName == StringTable.Get(-371540356))
                        result = line.t136_25;
                    if (result != string.Empty)
                        break;
                }
            }
        }
        else
        {
            string lineQuery = StringTable.Get(-371487534);
            queries.ReadFieldByKey(company, null);
            query = connection.AddQuery(lineQuery, new List<QueryParameter>
            {
                NewParameter(StringTable.Get(-371525725), company),
                NewParameter(StringTable.Get(-371525681), documentType),
                NewParameter(StringTable.Get(-371525711), documentNumber),
                NewParameter(StringTable.Get(-371564541), entryNumber),
                NewParameter(StringTable.Get(-371563531), lineNumber.ToString())
            }, true);
            if (query.Status)
            {
                // In the stored path the debit and credit amount fields fall back to each other
                // when the requested one is 0, and names outside the list are read directly with
                // FieldGet.
                if (fieldName == StringTable.Get(-371586793))
                    result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586793)), 2);
                else if (fieldName == StringTable.Get(-371586805))
                    result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586805)), 2);
                else if (fieldName == StringTable.Get(-371586779))
                {
                    if (query.FieldGetDouble(StringTable.Get(-371586779)) == 0)
                        result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586791)), 2);
                    else
                        result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586779)), 2);
                }
                else if (fieldName == StringTable.Get(-371586791))
                {
                    if (query.FieldGetDouble(StringTable.Get(-371586791)) == 0)
                        result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586779)), 2);
                    else
                        result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586791)), 2);
                }
                else if (fieldName == StringTable.Get(-371586819))
                    result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371586819)), 6);
                else if (fieldName == StringTable.Get(-371560390))
                    result = formatter.FormatValue(query.FieldGetDouble(StringTable.Get(-371560390)), 6);
                else
                    result = query.FieldGet(fieldName);
            }
            query.FreeQuery();
        }
        return result;
    }

    public string ResolveFieldValue(string fieldName, string alternateField, string source, string company, string documentType, string documentNumber, string entryNumber, Shared.t171_rec record, ReportRequest request)
    {
        string result = string.Empty;
        if (record != null)
        {
            if (fieldName == StringTable.Get(-371555462))
                result = record.t136_13;
            else if (fieldName == StringTable.Get(-371555533))
                result = formatter.ToDateText(record.t136_04);
            else if (fieldName == StringTable.Get(-371586863))
                result = record.t171_05;
            else if (fieldName == StringTable.Get(-371586891))
                result = GetInvoiceLineValue(1, fieldName, company, documentType, documentNumber, entryNumber, record?.t136_records);
            else if (fieldName == StringTable.Get(-371551166))
                result = GetInvoiceLineValue(1, fieldName, company, documentType, documentNumber, entryNumber, record?.t136_records);
            else if (fieldName == StringTable.Get(-371586877))
                result = record.t171_15 ?? string.Empty;
            else if (fieldName == StringTable.Get(-371586683))
                result = record.t171_08;
            else if (fieldName == StringTable.Get(-371586819))
                result = GetInvoiceLineValue(1, fieldName, company, documentType, documentNumber, entryNumber, record?.t136_records);
            else if (fieldName == StringTable.Get(-371560390))
                result = GetInvoiceLineValue(1, fieldName, company, documentType, documentNumber, entryNumber, record?.t136_records);
        }
        else if (source == StringTable.Get(-371487633))
            result = request.GetValue(fieldName);
        else
            result = request.GetValue(alternateField);
        return result;
    }

    /// <summary>
    /// Opens a read-only InputDialog whose code and name columns are bound to the two text boxes,
    /// then returns focus to the code box. With text in the code box the statement is narrowed by
    /// that text, with one fixed substring removed, in two places; without it a broader statement
    /// for the account in the base currency is used. withDate appends a filter starting from the
    /// date parsed from year plus a fixed suffix.
    /// </summary>
    public void ShowInfoDialog(Window owner, string company, string account, TextBox codeBox, TextBox nameBox, bool withDate, string year)
    {
        string sql;
        string currency = queries.ReadFieldByKey(company, null);
        string dateFilter = StringTable.Get(-371487662);
        DateTime yearStart = formatter.ParseDate(year + StringTable.Get(-371487681));

        if (codeBox.Text.Length > 0)
        {
            // The typed code is formatted into the statement text itself rather than passed as a
            // parameter, after the fixed substring is removed.
            sql = string.Format(StringTable.Get(-371487710), company, account, currency, codeBox.Text.Replace(StringTable.Get(-371553918), string.Empty)) + string.Format(
              StringTable.Get(-371486814), currency, codeBox.Text.Replace(StringTable.Get(-371553918), string.Empty));
            if (withDate)
                sql += string.Format(dateFilter, StringTable.Get(-371486893), formatter.FormatDate(yearStart), StringTable.Get(-371486885));
            new InputDialog(StringTable.Get(-371486909), new List<TextInputHolder> { new TextInputHolder
            {
                Caption = StringTable.Get(-371546891),
                InputBox = codeBox
            }, new TextInputHolder
            {
                Caption = StringTable.Get(-371523756),
                InputBox = nameBox
            } }, sql, DialogMode.ReadOnly)
            {
                Owner = owner
            }.ShowDialog();
        }
        else
        {
            sql = string.Format(StringTable.Get(-371486903), company, account, currency, currency);
            if (withDate)
                sql += string.Format(dateFilter, StringTable.Get(-371486893), formatter.FormatDate(yearStart), StringTable.Get(-371486885));
            new InputDialog(StringTable.Get(-371486909), new List<TextInputHolder> { new TextInputHolder
            {
                Caption = StringTable.Get(-371546891),
                InputBox = codeBox
            }, new TextInputHolder
            {
                Caption = StringTable.Get(-371523756),
                InputBox = nameBox
            } }, sql, DialogMode.ReadOnly)
            {
                Owner = owner
            }.ShowDialog();
        }
        codeBox.Focus();
    }

    /// <summary>
    /// True when text contains any non-empty term from the ';'-separated setting; the test is
    /// case-sensitive. Example: terms ab;;cd and text xcdx give true, and the empty middle term is
    /// ignored.
    /// </summary>
    public bool ContainsBlockedTerm(string text)
    {
        string[] terms = queries.SaveRecordFields(StringTable.Get(-371487047), null, null, null).Split(';');
        bool found = false;
        foreach (string term in terms)
        {
            if (text.Contains(term) && term != string.Empty)
            {
                found = true;
                break;
            }
        }
        return found;
    }

    /// <summary>
    /// Inserts or updates one setting keyed by application, section, user, machine and key, under
    /// options. A value equal to one fixed text is not stored at all and counts as success. The row
    /// is looked up with all six parameters; a match runs the update with the same parameters,
    /// otherwise the opened query inserts a new row with an extra numeric field set to 1.
    /// </summary>
    public bool UpsertSetting(QueryOptions options, string application, string section, string user, string machine, string key, string value)
    {
        bool ok = true;
        if (value != StringTable.Get(-371487082))
        {
            string table = StringTable.Get(-371487079);

            List<QueryParameter> parameters = new List<QueryParameter>
            {
                NewParameter(StringTable.Get(-371487214), application),
                NewParameter(StringTable.Get(-371487228), section),
                NewParameter(StringTable.Get(-371488266), user),
                NewParameter(StringTable.Get(-371488264), machine),
                NewParameter(StringTable.Get(-371488278), key),
                NewParameter(StringTable.Get(-371488292), value)
            };

            Shared.MyQuery query = connection.AddQuery(string.Format(StringTable.Get(-371488306), table), parameters, true, options);

            if (query.Status)
                ok = connection.Execute(string.Format(StringTable.Get(-371488350), table), parameters, options) >= 0;
            else
            {
                // The lookup query found no row, so it is reused for the insert after its fields
                // are cleared.
                query.ClearFieldsInfo();
                query.FieldPut(StringTable.Get(-371487214), application);
                query.FieldPut(StringTable.Get(-371487228), section);
                query.FieldPut(StringTable.Get(-371488266), user);
                query.FieldPut(StringTable.Get(-371488264), machine);
                query.FieldPut(StringTable.Get(-371488278), key);
                query.FieldPut(StringTable.Get(-371488292), value);
                query.FieldPut(StringTable.Get(-371488398), 1.0, 0, false);
                ok = query.Insert(StringTable.Get(-371488412), options) >= 0;
            }
            query.FreeQuery();
        }
        return ok;
    }

    /// <summary>
    /// Returns the stored value for the five-part key, or empty text when no row matches; the
    /// statement runs outside any transaction.
    /// </summary>
    public string ReadSettingValue(string application, string section, string user, string machine, string key)
    {
        string value = string.Empty;
        string table = StringTable.Get(-371488405);

        Shared.MyQuery query = connection.AddQuery(string.Format(StringTable.Get(-371488522), table), new List<QueryParameter>
        {
            NewParameter(StringTable.Get(-371487214), application),
            NewParameter(StringTable.Get(-371487228), section),
            NewParameter(StringTable.Get(-371488266), user),
            NewParameter(StringTable.Get(-371488264), machine),
            NewParameter(StringTable.Get(-371488278), key)
        }, true);
        if (query.Status)
            value = query.FieldGet(StringTable.Get(-371488292));
        query.FreeQuery();
        return value;
    }
}
