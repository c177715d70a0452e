/*
 * Hosts a paged result grid and tracks its state through the CalculationContext kept in
 * resultGrid.Tag, which every handler reads and does nothing with when it is null. Loading shows
 * or hides the mode buttons and the page bar, writes the row range of the page and restores the
 * remembered row. The previous and next buttons call dfh before they move the page counter.
 * Unloading deletes the rows listed in the context inside one transaction. KeyAwareDataGrid passes
 * its Return key, row loading, double-click and cell selection events to the context's dfd.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class RecordNavigator : UserControl
    {
        public dp navigationState = new dp();
        public RecordNavigator()
        {
            InitializeComponent();
        }
        void OnModeZeroClick(object sender, MouseButtonEventArgs e)
        {
            // The context is read from the Tag on each click, not cached, so a context that is
            // replaced or cleared after load is still followed.
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            if (context != null)
            {
                context.dby = ShowMode.CheckBox;//■Checkbox
                context.ofv();
            }
        }
        void OnModeOneClick(object sender, MouseButtonEventArgs e)
        {
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            if (context != null)
            {
                context.dby = ShowMode.RadioButton;//■Radiobutton
                context.ofv();
            }
        }
        void OnClearClick(object sender, MouseButtonEventArgs e)
        {
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            if (context != null)
            {
                context.ofu();
            }
        }
        void OnSaveClick(object sender, MouseButtonEventArgs e)
        {
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            if (context != null)
            {
                context.ogd();
            }
        }
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            // Deletion runs only when ddd is set and ddw holds a name, because ddw is passed as
            // the field name of every delete.
            if (context != null && context.ddd && context.ddw != null && context.ddw != string.Empty)
            {//■Ha van törölendő
                Shared.MyConnect connection;
                bool success = false;
                DbTransaction transaction;
                connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
                transaction = connection.BeginTransaction();
                // All rows share one transaction and the loop stops at the first failed delete, so
                // either every row is committed or all are rolled back. With an empty ddm the loop
                // never runs, success stays false and the unused transaction is rolled back.
                foreach (ps item in context.ddm)
                {
                    success = DeleteRow(context.ddw, item.dqq, item.dqm, connection, transaction);//■Sor törlése
                    if (!success) break;
                }
                if (success)
                {
                    connection.Commit(transaction);
                }
                else
                {
                    connection.Rollback(transaction);
                }
            }
        }
        /// <summary>
        /// Builds the three named parameters (key, field name, code) for the statement from the
        /// string table and runs it on the caller's transaction. The key is sent as text through
        /// ToString.
        /// </summary>
        bool DeleteRow(string fieldName, string code, long key, Shared.MyConnect connection, DbTransaction transaction)
        {
            string sql = StringTable.Get(-371681522);
            var parameters = new List<QueryParameter>();
            QueryParameter keyParameter = new QueryParameter();
            keyParameter.SetName(StringTable.Get(-371510117));
            keyParameter.SetValue(key.ToString());
            parameters.Add(keyParameter);
            QueryParameter nameParameter = new QueryParameter();
            nameParameter.SetName(StringTable.Get(-371509892));
            nameParameter.SetValue(fieldName);
            parameters.Add(nameParameter);
            QueryParameter codeParameter = new QueryParameter();
            codeParameter.SetName(StringTable.Get(-371513287));
            codeParameter.SetValue(code);
            parameters.Add(codeParameter);
            // Any non-negative result counts as success, so a delete that touches zero rows does
            // not abort the batch.
            return connection.Execute(sql, parameters, transaction) >= 0;
        }
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            if (context != null)
            {
                context.dde = true;
                // The mode images stay visible only when the fourth character of ddy is 'I', so
                // ddy must hold at least four characters here.
                if (context.ddy[3] != 'I')
                {
                    modeZeroImage.Visibility = Visibility.Hidden;//■A + gombok nem látszanak
                    modeOneImage.Visibility = Visibility.Hidden;
                }
                if (context.deh == null)
                {
                    navigationGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    navigationGrid.Visibility = Visibility.Visible;
                    // The range is shown one-based: with cpd 2, cpc 50 and 30 rows on the page,
                    // the boxes read 101 and 130.
                    pageStartBox.Text = (context.deh.cpd * context.deh.cpc + 1).ToString();
                    pageEndBox.Text = (context.deh.cpd * context.deh.cpc + context.dbz.Items.Count).ToString();
                }
                // The remembered row is restored only when dek is set and lies inside the current
                // item list, so indexing Items cannot go out of range.
                if (context.dek != -1 && context.dbz.Items.Count >= 0 && context.dbz.Items.Count > context.dek)
                {
                    IDataRecord record = (IDataRecord)context.dbz.Items[context.dek];
                    context.dbz.ScrollIntoView(record);
                    context.dbz.kco(context.dek);
                }
            }
        }
        void OnPreviousClick(object sender, MouseButtonEventArgs e)
        {
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            if (context != null && context.deh != null)
            {
                // dfh runs before the counter changes, and the range is computed afterwards from
                // the current Items.Count.
                context.dfh();//■Sortörlés
                // On the first page the counter stays at zero, but dfh still runs and the range is
                // written again.
                if (context.deh.cpd > 0)//■Ne lehessen nullánál lejjebb menni
                {
                    context.deh.cpd--;
                }
                pageStartBox.Text = (context.deh.cpd * context.deh.cpc + 1).ToString();
                pageEndBox.Text = (context.deh.cpd * context.deh.cpc + context.dbz.Items.Count).ToString();
            }
        }
        void OnNextClick(object sender, MouseButtonEventArgs e)
        {
            CalculationContext context = (CalculationContext)resultGrid.Tag;
            if (context != null && context.deh != null)
            {
                context.dfh();//■Sortörlés
                // Nothing in this handler caps the page counter from above.
                context.deh.cpd++;
                pageStartBox.Text = (context.deh.cpd * context.deh.cpc + 1).ToString();
                pageEndBox.Text = (context.deh.cpd * context.deh.cpc + context.dbz.Items.Count).ToString();
            }
        }
    }

    /// <summary>
    /// A DataGrid whose listed events are forwarded to the CalculationContext stored in its Tag.
    /// Return is kept from the grid's own handling.
    /// </summary>
    public sealed class KeyAwareDataGrid : DataGrid
    {
        static KeyAwareDataGrid()
        {
            // Points the default style key at this type, so the theme looks up a style made for
            // KeyAwareDataGrid rather than for DataGrid.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyAwareDataGrid), new FrameworkPropertyMetadata(typeof(KeyAwareDataGrid)));
        }
        /// <summary>
        /// Konstruktor
        /// </summary>
        public KeyAwareDataGrid() : base()
        {
        }

        protected override void OnKeyDown(KeyEventArgs b)
        {
            base.OnKeyDown(b);
        }
        protected override void OnPreviewKeyDown(KeyEventArgs b)
        {
            // Return is marked handled without calling the base handler, so the grid does not run
            // its own Enter handling such as moving to the next row. The key is still passed to
            // dfd below.
            if (b.Key != Key.Return)
            {
                base.OnPreviewKeyDown(b);
            }
            else b.Handled = true;
            CalculationContext p = (CalculationContext)Tag;
            if (p != null)
            {
                p.dfd(b);
            }
        }
        protected override void OnLoadingRow(DataGridRowEventArgs b)
        {
            base.OnLoadingRow(b);
            CalculationContext p = (CalculationContext)Tag;
            if (p != null)
            {
                p.dfd(b);
            }
        }
        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs b)
        {
            base.OnPreviewMouseDoubleClick(b);
            CalculationContext p = (CalculationContext)Tag;
            if (p != null)
            {
                p.dfd(b);
            }
        }
        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs b)
        {
            base.OnSelectedCellsChanged(b);
            CalculationContext p = (CalculationContext)Tag;
            if (p != null)
            {
                p.dfd(b);
            }
        }
        protected override void OnSelectionChanged(SelectionChangedEventArgs b)
        {
            base.OnSelectionChanged(b);
        }
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs b)
        {
            base.OnMouseRightButtonDown(b);
        }
        public override void BeginInit()
        {
            base.BeginInit();
        }
        public override void EndInit()
        {
            base.EndInit();
        }
        /// <summary>
        /// A sor kiválasztása, és a fókusz a rácsra
        /// </summary>
        public void kco(int index)
        {
            // OnLoaded passes only an index already checked against the item list.
            SelectedIndex = index;
            Focus();
        }
    }
}
