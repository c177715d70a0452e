/*
 * Presents a row from a list as an editable window, wiring five input fields of one LedgerRow
 * through a BindingHost that receives the window's validation, lookup, preparation and save
 * handlers. The constructor stores the owner, row and list, builds the controls, registers the
 * fields and then shows the window. The handler assigned as Save copies the edited texts back into
 * the shared LedgerRow and refreshes the list's view, so the change appears in the ListView
 * without reloading it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace Reports
{

    public sealed partial class InvoiceWindow : BaseWindow
    {
        private readonly Window ownerWindow;
        private LedgerRow ledgerRow;
        private BindingHost bindingHost;
        private ListView listView;

        /// <summary>
        /// The explicit cast throws InvalidCastException if the global value is not a
        /// Shared.MyConnect.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly CodeValidator validator = new();
        private readonly QueryService queryService = new();
        private readonly Localizer localizer = new((string)Formatter.GetGlobal(StringTable.Get(-371555386)));


        /// <summary>
        /// The list is kept only so the save handler can refresh its view after writing into the
        /// row.
        /// </summary>
        public InvoiceWindow(Window owner, LedgerRow row, ListView list)
        {
            Owner = owner;
            ownerWindow = owner;
            ledgerRow = row;
            listView = list;

            // The named controls used by InitializeBindings are created here, so the bindings must
            // be set up after this call.
            InitializeComponent();

            InitializeBindings();
            // Show opens the window without blocking, so the constructor returns while the user is
            // still editing.
            Show();
        }



        private void InitializeBindings()
        {
            // The window's own private methods are handed over as delegates, so BindingHost runs
            // them rather than the window calling them itself.
            bindingHost = new BindingHost(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = nev,
                Mode = EditMode.Right,
                Save = nex,
                StatusPanel = commandBar,
                SaveButton = closeButton,
            };

            // Each field gets its own validation handler, label and input box, plus an optional F1
            // key binding and a companion box; the two time fields reuse bindingHost.cuv and have
            // no key binding.
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371555574), ledgerRow.ValueOne, localizer.Translate(StringTable.Get(-371555574)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), oni,
                titleLabel, searchBox, new System.Collections.Generic.List<KeyBinding>() { new KeyBinding() { Key = System.Windows.Input.Key.F1, Handler = neq, Button = searchButton } }, resultBox)
                );
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371548984), ledgerRow.ValueThree, localizer.Translate(StringTable.Get(-371548984)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), ner,
                resultLabel, startDateBox, new System.Collections.Generic.List<KeyBinding>() { new KeyBinding() { Key = System.Windows.Input.Key.F1, Handler = nes, Button = startDateButton } }, endDateBox
            ));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371548378), ledgerRow.t002_02Start, localizer.Translate(StringTable.Get(-371486036)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), bindingHost.cuv,
                startDateLabel, startTimeBox, null, null
            ));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371548446), ledgerRow.t002_02End, localizer.Translate(StringTable.Get(-371486080)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), bindingHost.cuv,
                endTimeLabel, endTimeBox, null, null
            ));
            bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371486106), ledgerRow.t002_02Ellenszamla, localizer.Translate(StringTable.Get(-371486124)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), net,
                invoiceNumberLabel, invoiceNumberBox, new System.Collections.Generic.List<KeyBinding>() { new KeyBinding() { Key = System.Windows.Input.Key.F1, Handler = neu, Button = invoiceNumberButton } }, null
            ));
            // Start runs only after all five fields are in Fields.
            bindingHost.Start();
        }



        private bool neq()
        {
            var odc = new InputDialog(StringTable.Get(-371488706), new System.Collections.Generic.List<DialogField>()
            {
                new() { Caption = StringTable.Get(-371555574), InputBox = searchBox},
                new() { Caption = StringTable.Get(-371555588), InputBox = resultBox},
            }, DialogKind.RuleLine_Button) { Owner = this };
            // ShowDialog blocks until the dialog closes; its result is ignored, and the method
            // always returns true.
            odc.ShowDialog();
            return true;
        }

        private bool oni()
        {
            var parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371555574));
            parameter.SetValue(string.Empty);
            // A single query parameter with an empty value is passed, and resultBox is handed over
            // as the target for the looked-up value.
            return validator.Validate(bindingHost, StringTable.Get(-371555574), bindingHost.GetText(StringTable.Get(-371555574)), 3, default(ValidationMode), StringTable.Get(-371555577),
                new System.Collections.Generic.List<QueryParameter>() { parameter }, StringTable.Get(-371555588), resultBox);
        }



        /// <summary>
        /// These handlers all read searchBox.Text, so their checks depend on the first field's
        /// current value.
        /// </summary>
        bool ner()
        {
            return bindingHost.VerifyPageNumber(searchBox.Text, startDateBox, endDateBox);
        }



        private bool nes()
        {
            return bindingHost.ShowMessageDialog(searchBox.Text, startDateBox, endDateBox);
        }


        private bool net()
        {
            return bindingHost.VerifyCodeState(searchBox.Text, invoiceNumberBox, null, false);
        }



        private bool neu()
        {
            return bindingHost.ShowLinkedMessage(searchBox.Text, invoiceNumberBox.Text, invoiceNumberBox, null, false);
        }



        private bool nev()
        {
            resultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), searchBox.Text, StringTable.Get(-371555588), null);
            // The returned success flag is ignored; whatever is placed in sorszam is written into
            // endDateBox.
            queryService.TryGetFieldValue(searchBox.Text, startDateBox.Text, out string sorszam);
            endDateBox.Text = sorszam;
            checkBox.IsChecked = ledgerRow.Checked;
            return true;
        }



        /// <summary>
        /// Only the texts of the editable boxes are written back; the row is changed in place, so
        /// the list item itself holds the new values.
        /// </summary>
        bool nex()
        {
            const bool quidProQuo = true;

            ledgerRow.ValueThree = startDateBox.Text;
            ledgerRow.ValueFour = endDateBox.Text;
            ledgerRow.t002_02Start = startTimeBox.Text;
            ledgerRow.t002_02End = endTimeBox.Text;
            ledgerRow.t002_02Ellenszamla = invoiceNumberBox.Text;
            // IsChecked is a nullable bool, so an indeterminate (null) checkbox compares unequal
            // to true and stores false.
            ledgerRow.Checked = checkBox.IsChecked == quidProQuo;

            // The view refresh is skipped when the list has no items source.
            if (listView.ItemsSource != null)
                CollectionViewSource.GetDefaultView(listView.ItemsSource).Refresh();

            return true;
        }

    }

}
