using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Vegyes könyvelési tétel (VK, TE) felvitele, módosítása, törlése és megtekintése. Fejében a lista kiválasztott
    /// sorának cége, bizonylata és fajtája, a könyvelés dátuma és naplója (felvitelnél üres bizonylatszámmal: a mentés
    /// adja a következőt); alatta a tartozik és a követel oldal sorai az összesítőikkel. Új sorokat a QueryEntryWindow
    /// (több sor egyszerre) és a RecordEditWindow16 (egy sor, vagy a sor és ellensora) vesz fel, a kiválasztott sort a
    /// RecordEditWindow16 módosítja; a mentés az InvoiceController tételműveleteivel ellenőriz és ír. A ConfigurationWindow
    /// nyitja meg a bizonylatok listájából.
    /// </summary>
    public sealed partial class DetailWindow : BaseWindow
    {
        private readonly ReportRequest request;
        private readonly EditMode editMode;
        private readonly string company;
        private readonly string documentNumber;
        private readonly string documentType;
        private DocumentController controller;
        private readonly InvoiceController invoiceController = new InvoiceController();
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly ObservableCollection<ItemRow> debitItems = new ObservableCollection<ItemRow>();
        private readonly ObservableCollection<ItemRow> creditItems = new ObservableCollection<ItemRow>();
        private bool ascending;
        private bool saved;

        // Az oszlopok feliratai, a rendezés (InvoiceController.SortListViewOnHeaderClick) sorrendjében
        private static readonly int[] columnKeys = { -371549026, -371557036, -371557069, -371549133, -371549070, -371549084, -371549098, -371551648, -371549096, -371557088, -371549147, -371549161, -371549159, -371549056 };

        public DetailWindow(ReportRequest p_Request)
        {
            request = p_Request;
            editMode = p_Request.Mode;
            Owner = p_Request.HostWindow;
            company = p_Request.GetField(StringTable.Get(-371548998));
            documentNumber = editMode == EditMode.Insert ? string.Empty : p_Request.GetField(StringTable.Get(-371551618));
            documentType = editMode == EditMode.Insert ? StringTable.Get(-371556368) : p_Request.GetField(StringTable.Get(-371551604));
            InitializeComponent();
            SetupFields();
            Show();
        }

        private void SetupFields()
        {
            string[] modeTitles = { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = localizer.Translate(StringTable.Get(-371471984)) + (editMode <= EditMode.Delete ? StringTable.Get(-371551719) + modeTitles[(int)editMode] : string.Empty);
            controller = new DocumentController(this)
            {
                Caption = string.Empty,
                HostWindow = this,
                ReadyHandler = InitializeFields,
                Mode = editMode,
                SaveHandler = Save,
                StatusPanel = statusPanel,
                SaveButton = saveButton
            };
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371548683), editMode == EditMode.Insert ? string.Empty : request.GetField(StringTable.Get(-371548683)), localizer.Translate(StringTable.Get(-371548683)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), ValidateDate, dateLabel, dateBox,
                new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = controller.ShowDatePicker } }));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555837), editMode == EditMode.Insert ? string.Empty : request.GetField(StringTable.Get(-371555837)), localizer.Translate(StringTable.Get(-371555837)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), ValidateJournal, journalLabel, journalBox,
                new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = ShowJournalLookup } }, journalNameBox));
            controller.Activate();
        }

        private bool InitializeFields()
        {
            companyLabel.Text = localizer.Translate(StringTable.Get(-371548998));
            numberLabel.Text = localizer.Translate(StringTable.Get(-371551618));
            kindLabel.Text = localizer.Translate(StringTable.Get(-371551604));
            filterLabel.Text = localizer.Translate(StringTable.Get(-371685854));
            debitLabel.Text = localizer.Translate(StringTable.Get(-371534115));
            creditLabel.Text = localizer.Translate(StringTable.Get(-371534143));
            newLinesButton.Content = localizer.Translate(StringTable.Get(-371400303));
            newLineButton.Content = localizer.Translate(StringTable.Get(-371466609));
            splitButton.Content = localizer.Translate(StringTable.Get(-371400304));
            modifyButton.Content = localizer.Translate(StringTable.Get(-371466640));
            deleteButton.Content = localizer.Translate(StringTable.Get(-371466651));
            companyBox.Text = company;
            companyNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), company, StringTable.Get(-371555588), null);
            numberBox.Text = documentNumber;
            kindBox.Text = documentType;
            foreach (ListView list in new[] { debitList, creditList })
                for (int i = 0; i < columnKeys.Length; i++)
                    ((GridView)list.View).Columns[i + 1].Header = localizer.Translate(StringTable.Get(columnKeys[i]));

            debitList.ItemsSource = debitItems;
            creditList.ItemsSource = creditItems;
            invoiceController.LoadItemsFromQuery(debitList, creditList, debitItems, creditItems, editMode, company, documentNumber, documentType);
            CollectionViewSource.GetDefaultView(debitItems).Filter = MatchesFilter;
            CollectionViewSource.GetDefaultView(creditItems).Filter = MatchesFilter;
            UpdateTotals();

            // A dátum és a napló a felvitelnél adható meg; a sorok a felvitelnél és a módosításnál szerkeszthetők
            if (editMode != EditMode.Insert)
            {
                controller.VerifyPageNumber(company, journalBox, journalNameBox);
                controller.SetEditable(false);
            }
            newLinesButton.IsEnabled = newLineButton.IsEnabled = splitButton.IsEnabled = modifyButton.IsEnabled = deleteButton.IsEnabled = editMode <= EditMode.Modify;
            if (editMode == EditMode.View)
            {
                saveButton.IsEnabled = false;
                saveButton.Visibility = Visibility.Collapsed;
            }
            return true;
        }

        private bool ValidateDate()
        {
            return controller.ValidateDateRange(company);
        }

        private bool ValidateJournal()
        {
            return controller.VerifyPageNumber(company, journalBox, journalNameBox);
        }

        private bool ShowJournalLookup()
        {
            return controller.ShowMessageDialog(company, journalBox, journalNameBox);
        }

        private bool MatchesFilter(object p_Item)
        {
            return invoiceController.MatchesItemFilter(p_Item, filterBox.Text);
        }

        private void OnFilterChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(debitItems).Refresh();
            CollectionViewSource.GetDefaultView(creditItems).Refresh();
        }

        private void OnHeaderClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header != null && header.Column != null)
                invoiceController.SortListViewOnHeaderClick(e, (ListView)sender, ref ascending);
        }

        /// <summary>Egyszerre csak az egyik oldal egy sora kiválasztott: erre vonatkozik a módosítás és a törlés</summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
                (sender == debitList ? creditList : debitList).SelectedItem = null;
        }

        private ListView SelectedList()
        {
            return creditList.SelectedItem != null ? creditList : debitList;
        }

        private void UpdateTotals()
        {
            double debitTotal = 0, creditTotal = 0;
            invoiceController.UpdateTotals(debitItems, creditItems, debitCountBox, debitTotalBox, creditCountBox, creditTotalBox, ref debitTotal, ref creditTotal);
        }

        private void OnNewLinesClick(object sender, RoutedEventArgs e)
        {
            new QueryEntryWindow(this, company, debitList, creditList, debitItems, creditItems, debitCountBox, debitTotalBox, creditCountBox, creditTotalBox);
        }

        private void OnNewLineClick(object sender, RoutedEventArgs e)
        {
            OpenLineEditor(EditMode.Insert, false);
        }

        private void OnSplitClick(object sender, RoutedEventArgs e)
        {
            OpenLineEditor(EditMode.Insert, true);
        }

        private void OnModifyClick(object sender, RoutedEventArgs e)
        {
            if (SelectedList().SelectedItem != null)
                OpenLineEditor(EditMode.Modify, false);
        }

        private void OpenLineEditor(EditMode p_Mode, bool p_Split)
        {
            new RecordEditWindow16(this, company, debitList, creditList, debitItems, creditItems, SelectedList() == creditList ? StringTable.Get(-371549568) : StringTable.Get(-371548163),
                debitCountBox, debitTotalBox, creditCountBox, creditTotalBox, p_Mode, p_Split);
        }

        /// <summary>A kiválasztott sor törlése: felvitelnél kikerül, módosításnál törlésre jelölt lesz (újra: a jel visszavonva)</summary>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            ListView list = SelectedList();
            invoiceController.ApplyItemAction(list, list == creditList ? creditItems : debitItems, editMode);
            UpdateTotals();
        }

        /// <summary>Mentés: törlésnél kérdés után a bizonylat törlése, különben a sorok ellenőrzése és írása</summary>
        private bool Save()
        {
            string errors = string.Empty;
            if (editMode == EditMode.Delete)
            {
                if (!DialogHelper.Confirm(this, localizer.Translate(StringTable.Get(-371489227)), localizer.Translate(StringTable.Get(-371400301)), MessageKind.Question))
                    return false;
            }
            else if (!invoiceController.ValidateItems(company, debitItems, creditItems, debitCountBox, debitTotalBox, creditCountBox, creditTotalBox, ref errors) || errors != string.Empty)
            {
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), errors, MessageKind.Error);
                return false;
            }
            saved = invoiceController.PersistItems(company, controller.GetFieldValue(StringTable.Get(-371555837)), controller.GetFieldDate(StringTable.Get(-371548683)), documentNumber, debitItems, creditItems, editMode, documentType);
            if (saved)
                request.Refresh();
            else
                DialogHelper.Show(this, localizer.Translate(StringTable.Get(-371548216)), localizer.Translate(StringTable.Get(-371513157)), MessageKind.Error);
            return saved;
        }

        /// <summary>Bezárás előtt kérdés, ha a sorok változása nincs mentve</summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (!saved && (invoiceController.HasChangedItems(debitItems) || invoiceController.HasChangedItems(creditItems)))
                e.Cancel = !DialogHelper.Confirm(this, localizer.Translate(StringTable.Get(-371489227)), localizer.Translate(StringTable.Get(-371400302)), MessageKind.Question);
        }
    }
}
