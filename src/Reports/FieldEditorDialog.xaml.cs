/*
 * Dialog that edits five fields through a DocumentController and hands one computed value back.
 * The constructor seeds the first two fields from the codes it receives, then registers all five
 * fields with the controller and starts it. F1 on the second field runs a lookup against both
 * codes. F1 on the fifth field asks InvoiceController for an average cost built from fields one to
 * four. The OK button copies a non-zero field five into Tag; otherwise Tag stays an empty string.
 */
using Shared;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Interaction logic for FieldEditorDialog.xaml
    /// </summary>
    public sealed partial class FieldEditorDialog : BaseWindow
    {
        #region Változók 

        // A mezők kezelését végző vezérlő
        private DocumentController controller;

        // Osztály példányosítása, amely konverziókat hajt végre
        private readonly Formatter formatter = new Formatter();

        // A kapcsolathoz szükséges objektum
        private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

        // A műveletekhez szükséges osztály
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        #endregion

        #region Listaszerkezetek 

        ObservableCollection<ResultItem> items = new ObservableCollection<ResultItem>();
        
        InvoiceController invoiceController = new InvoiceController();
        /// <summary>
        /// Readonly, yet assignable in the constructor, which sets them before InitializeFields
        /// uses them as the starting values of fields 1 and 2.
        /// </summary>
        private readonly string firstCode = string.Empty, 
                                secondCode = string.Empty;
        #endregion

        // Konstruktor
        public FieldEditorDialog(Window owner, string first, string second)
        {
            Owner      = owner;
            firstCode  = first;
            secondCode = second;
            // An empty Tag means no result. Only OkButton_Click replaces it, and only with a field
            // 5 value that parses to non-zero.
            Tag = string.Empty;
            InitializeComponent();

            // Must come after InitializeComponent, because InitializeFields hands the named
            // controls, such as Field1Box and picker, to the controller.
            InitializeFields(); // Vezérlők feltöltése listába
        }

        #region Metódusok/Eljárások/Függvények 

        /// <summary>
        /// A vezérlők felpakolása a vezérlő listájába
        /// </summary>
        private void InitializeFields()
        {
            // The controller calls back into this dialog: LoadFieldValues is given as Prepare and
            // SaveFields as Save. picker is its status panel and Field5Button its save button.
            controller = new DocumentController(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new IsReadyCheck(LoadFieldValues),
                Mode = EditMode.None,
                Save = new IsEnabledCheck(SaveFields),
                StatusPanel = picker,
                SaveButton = Field5Button
            };

            // Fields are added in screen order. Field 1 starts with firstCode, is checked by the
            // controller's own ValidateValue, and has neither key bindings nor a result box.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371525725), firstCode, localizer.Translate(StringTable.Get(-371525725)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(controller.ValidateValue), Field1Label, Field1Box, (List<KeyBinding>)null, (TextBox)null));

            // Field 2 starts with secondCode and is checked by CheckField2. It binds F1 and
            // Field2Button to Field2Lookup, and both callbacks report into Field2ResultBox.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371585877), secondCode, localizer.Translate(StringTable.Get(-371585877)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ActionHandler(CheckField2), Field2Label, Field2Box, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = Field2Button, Handler = new IsValidCheck(Field2Lookup) } }, Field2ResultBox));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371511445), string.Empty, localizer.Translate(StringTable.Get(-371511463)), StringTable.Get(-371548330), 16, 2, StringTable.Get(-371468389), new ActionHandler(controller.ValidateValue), Field3Label, Field3Box, (List<KeyBinding>)null, (TextBox)null));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371511502), string.Empty, localizer.Translate(StringTable.Get(-371511518)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371467832), new ActionHandler(controller.ValidateValue), Field4Label, Field4Box, (List<KeyBinding>)null, (TextBox)null));

            // Field 5 binds F1 and Field5Button to CalculateField5, so the value can be recomputed
            // by hand before OK.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371511521), string.Empty, localizer.Translate(StringTable.Get(-371511538)), StringTable.Get(-371548330), 16, 6, StringTable.Get(-371467832), new ActionHandler(controller.ValidateValue), Field5Label, Field5Box, new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Button = Field5Button, Handler = new IsValidCheck(CalculateField5) } }, (TextBox)null));

            // Called only after all five fields are in controller.Fields.
            controller.Start();
        }

        #region Call Back functions

        private bool CheckField2()
        {
            // Checks field 2's code together with field 1's current text, and writes the outcome
            // to Field2ResultBox.
            return controller.VerifyCodeState(Field1Box.Text, Field2Box, Field2ResultBox, false);
        }

        private bool Field2Lookup()
        {
            return controller.ShowLinkedMessage(Field1Box.Text, Field2Box.Text, Field2Box, Field2ResultBox, false);
        }

        private bool CalculateField5()
        {
            // Fields 3 and 4 are parsed to numbers and passed along with both codes, the ItemsList
            // control and the items collection. A result that parses to zero leaves Field5Box
            // unchanged, and the method returns true in every case.
            string result = invoiceController.CalculateAverageCost(this, ItemsList, items, Field1Box.Text, Field2Box.Text, formatter.ParseNumber(Field3Box.Text), formatter.ParseNumber(Field4Box.Text));
            if (formatter.ParseNumber(result) != 0d) Field5Box.Text = result;
            return true; 
        }

        private bool LoadFieldValues()
        {
            // Field1ResultBox gets a value looked up by Field1Box.Text. Field2ResultBox then gets
            // the out value for the pair of codes, whatever the bool returned by
            // TryGetFieldWithTransaction.
            Field1ResultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), Field1Box.Text, StringTable.Get(-371555588), (QueryOptions)null);
            string value;
            queryService.TryGetFieldWithTransaction(Field1Box.Text, Field2Box.Text, out value, (QueryOptions)null);
            Field2ResultBox.Text = value;
            return true;
        }

        private bool SaveFields()
        {
            // Recomputes field 5 and then reports false to the controller.
            CalculateField5();
            return false;
        }
        #endregion
        #endregion

        #region Események 

        // Bezárás és visszatöltés a bevitt adatokból
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // If field 5 parses to a non-zero number, its text becomes Tag. If it parses to 0, Tag
            // stays empty, the same as closing without OK.
            if (formatter.ParseNumber(Field5Box.Text) != 0d) Tag = Field5Box.Text;
            Close();
        }
        #endregion
    }
}
