/*
 * Shows a list of checkable items from QueryService and splits the given amount by the selected
 * item's Percent into a remaining part (netAmount) and a percentage part (taxAmount). The
 * constructor stores the amount and up to five target text boxes, then LoadItems fills the list,
 * restores the stored index and focuses the list. Each selection change recomputes both parts.
 * Return, a double-click or the confirm button write the values into the targets, fill Tag and
 * store the index before closing, while Escape just closes.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class ItemPickerDialog : BaseWindow
    {
        private readonly Formatter formatter = new Formatter();
        private readonly QueryService queryService = new QueryService();
        private ObservableCollection<CheckableItem> items;
        private readonly Window ownerWindow;
        /// <summary>
        /// amount is fixed for the dialog's lifetime; netAmount and taxAmount are set only by
        /// OnListSelectionChanged.
        /// </summary>
        private double amount;
        private double netAmount;
        private double taxAmount;
        /// <summary>
        /// Any of the five targets may be null; each one is written only when it is non-null.
        /// </summary>
        private TextBox idTarget;
        private TextBox descTarget;
        private TextBox amountTarget;
        private TextBox netTarget;
        private TextBox taxTarget;

        public ItemPickerDialog(Window owner, double amount, TextBox idTarget, TextBox descTarget, TextBox amountTarget, TextBox netTarget, TextBox taxTarget)
        {
            InitializeComponent();

            Owner = owner;
            ownerWindow = owner;
            this.amount = amount;
            this.idTarget = idTarget;
            this.descTarget = descTarget;
            this.amountTarget = amountTarget;
            this.netTarget = netTarget;
            this.taxTarget = taxTarget; 

            // Tag stays empty unless ConfirmSelection runs, so an empty Tag marks a dialog closed
            // without a choice.
            Tag = string.Empty;

            LoadItems();
        }

        private void LoadItems()
        {
            items = queryService.LoadCheckableList();
            itemList.ItemsSource = items;

            amountBox.Text = amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
            discountBox.Text = string.Empty;
            remainderBox.Text = string.Empty;

            UpdateLayout();
            // Called with an empty value, this yields the index that ConfirmSelection stored under
            // the same key; an index at or past the item count falls back to the first row.
            int savedIndex = formatter.ToInt(queryService.SaveRecordFields(StringTable.Get(-371462962), string.Empty, null, null));
            if (savedIndex < items.Count)
                itemList.SelectedIndex = savedIndex;
            else
                itemList.SelectedIndex = 0;

            itemList.Focus();

            if (itemList.SelectedItem != null)
                itemList.ScrollIntoView(itemList.SelectedItem);
        }

        private void OnListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                ConfirmSelection();
            else if (e.Key == Key.Escape)
                Close();

        }
        private void OnListDoubleClick(object sender, MouseButtonEventArgs e) { ConfirmSelection(); }
        private void OnConfirmClick(object sender, RoutedEventArgs e) { ConfirmSelection(); }

        private void ConfirmSelection()
        {
            // SelectedItem is null when nothing is selected, and then the dialog stays open.
            var selected = (CheckableItem)itemList.SelectedItem;

            if (selected != null)
            {
                if (idTarget != null)
                    idTarget.Text = selected.ID;
                if (descTarget != null)
                    descTarget.Text = selected.Desc;
                if (amountTarget != null)
                    amountTarget.Text = amount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
                if (netTarget != null)
                    netTarget.Text = netAmount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
                if (taxTarget != null)
                    taxTarget.Text = taxAmount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
                // Six fields joined by one separator: ID, Desc, then Percent and the three
                // amounts, each formatted to 2 decimals.
                Tag = selected.ID + StringTable.Get(-371544408) + selected.Desc + StringTable.Get(-371544408) + formatter.FormatValue(selected.Percent, 2) + StringTable.Get(-371544408) + formatter.FormatValue(amount, 2) + StringTable.Get(-371544408) + formatter.FormatValue(netAmount, 2) + StringTable.Get(-371544408) + formatter.FormatValue(taxAmount, 2);

                // Stores the chosen row index so the next LoadItems selects the same row.
                queryService.SaveRecordFields(StringTable.Get(-371462962), StringTable.Get(-371548317), formatter.FormatValue(itemList.SelectedIndex, 0), null);

                Close();
            }
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CheckableItem selected = (CheckableItem)itemList.SelectedItem;

            if (selected != null)
            {
                // Treats amount as already including Percent: for amount 127 and Percent 27, 127 /
                // 127 * 27 = 27, so netAmount is 100 and taxAmount is 27.
                netAmount = amount - (amount / (100 + selected.Percent) * selected.Percent);
                taxAmount = amount - netAmount;

                discountBox.Text = netAmount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
                remainderBox.Text = taxAmount.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
            }
        }
    }
}
