using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports
{
    /// <summary>
    /// 252  Tabla mezo azonosító
    /// </summary>
    public sealed partial class ArchiveWindow : BaseWindow
    {
        private FormController _form;                      // Az ablak űrlap menedzser − FocusManager
        private readonly CalculationContext _caller;                 // Ki hívta meg az űrlapot
        private readonly Formatter _formatter = new Formatter();          // Az összetett adatkezelő eljárások tára
        private readonly CodeValidator _validator = new CodeValidator();      // Üzenetküldő osztály

        private readonly MyConnect _connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));  // Kapcsolódás az adatbázishoz
        private readonly Localizer _localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));                    // A szöveges változók kezeléséhez
        private readonly QueryService _queryService = new QueryService();       // A keresőgombok eseményeit kezelő osztály

        private List<ListItem> _firstItems = new List<ListItem>();      // A lekérdezett elemek listájához kellenek        
        private List<ListItem> _secondItems = new List<ListItem>();      // A lekérdezett elemek listájához kellenek        

        #region Inicializálás
        public ArchiveWindow(CalculationContext _Caller)
        {
            if (_Caller != null)
            {
                _caller = _Caller;
                Owner = _Caller.Window;
            }

            InitializeComponent();
            InitializeForm();
            Show();
        }
        private void InitializeForm() // Inicializálás után fusson le
        {
            // Az ablak megnyitási módjához igazítom a feliratot
            string[] tit = { _localizer.Translate(StringTable.Get(-371466609)), _localizer.Translate(StringTable.Get(-371466640)), _localizer.Translate(StringTable.Get(-371466651)) };
            Title = _caller.Caption() + StringTable.Get(-371551719) + tit[(int)_caller.Mode];

            /// Az űrlap focusmanager létrehozása
            _form = new FormController
            {
                TableName = StringTable.Get(-371479946),   // Az űrlap neve
                Window = this,      // Az űrlap címsora
                Prepare = LoadForm,   // Az űrlapnyitó feltöltő eljárása, init
                Mode = _caller.Mode,     // Az űrlap nyitási módja    
                Save = SaveRecord,             // A rögzítő eljárás        
                StatusPanel = ListButtonsPanel,  // A lista gombok panelje 
                SaveButton = OkButton,            // Az ok ablak gomb panelje
            };

            // Az adatmezők elemeinek beállítása, annyi mező kell ahanyat vártunk az argumentumokból
            _form.Fields.Add(_form.CreateField(StringTable.Get(-371580988),
            (int)_caller.Mode == 0 ? string.Empty : _caller.GetValue(StringTable.Get(-371580988)), // A mező neve és tartalma induláskor
            new ValidationHandler(ValidateTableId), // Validáló eljárás
            TableIdLabel, // Az adat neve mezőt megjelenítő label
            TableIdBox, // Az adat érték mezőt megjelenítő textbox vagy adatszerkesztő
            new List<KeyBinding>{ // Kereső szűrő mezők
                new KeyBinding { Key = Key.F1,Handler = new CommandHandler(OpenTableSearch) ,Button = TableSearchButton }, // Ha több keresés rendelhető hozzá, akkor több kell legyen
            },
            null // A keresés mező ha van ilyen
            ));

            _form.Fields.Add(_form.CreateField(StringTable.Get(-371458208),
            (int)_caller.Mode == 0 ? string.Empty : _caller.GetValue(StringTable.Get(-371458208)), // A mező neve és tartalma induláskor            
            new ValidationHandler(_form.ValidateRequired), // Validáló eljárás
            FieldNameLabel, // Az adat neve mezőt megjelenítő label
            FieldNameBox // Az adat érték mezőt megjelenítő textbox vagy adatszerkesztő
            ));

            _form.Fields.Add(_form.CreateField(StringTable.Get(-371581024),
            (int)_caller.Mode == 0 ? string.Empty : _caller.GetValue(StringTable.Get(-371581024)), // A mező neve és tartalma induláskor            
            new ValidationHandler(_form.ValidateRequired), // Validáló eljárás
            FieldValueLabel, // Az adat neve mezőt megjelenítő label
            FieldValueBox // Az adat érték mezőt megjelenítő textbox vagy adatszerkesztő
            ));

            _form.Start();
        }

        private bool OpenTableSearch() // Tabla kereső nyitása
        {
            InputDialog searchDialog = new InputDialog(StringTable.Get(-371458222), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371580988), InputBox = TableIdBox } }, DialogKind.JustSearch) { Owner = this };
            searchDialog.ShowDialog();
            return true;
        }
        #endregion

        #region Validálás
        private bool ValidateTableId() // Tabla azonosito validálás
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter() { cqz = StringTable.Get(-371580988), cra = string.Empty });

            return _validator.Validate(_form, /* ctx */ StringTable.Get(-371580988), _form.GetText(StringTable.Get(-371580988)) /* text */,
                /* len */ 2 /* command */, ValidationMode.Kod /* select */, _form.TableName /* nev */, parameters);
        }

        #endregion

        #region űrlap lezáró parancsok
        private bool LoadForm() // Űrlap megnyitása
        {
            _firstItems = _queryService.BuildTwoItemListK();                  // A belső listák feltöltése
            _secondItems = _queryService.BuildTwoItemListL();

            FirstChoiceCombo.ItemsSource = _firstItems;
            SecondChoiceCombo.ItemsSource = _secondItems;
            // Az adatok fogadása a combobox-ba
            if (_form.Mode == EditMode.Modosit || _form.Mode == EditMode.ReadOnly)
            {
                TableIdBox.IsEnabled = false;
                TableSearchButton.IsEnabled = false;

                FirstChoiceCombo.SelectedIndex = _formatter.bli(_caller.GetValue(StringTable.Get(-371581002)), _firstItems);
                int index = _formatter.bli(_caller.GetValue(StringTable.Get(-371458968)), _secondItems);
                SecondChoiceCombo.SelectedIndex = index == -1 ? 1 : index;

                if (_form.Mode == EditMode.ReadOnly)
                {
                    FieldNameBox.IsEnabled = false;
                    FieldValueBox.IsEnabled = false;
                    FirstChoiceCombo.IsEnabled = false;
                    SecondChoiceCombo.IsEnabled = false;
                }
            }
            else
            {
                FirstChoiceCombo.SelectedIndex = 0;
                SecondChoiceCombo.SelectedIndex = 0;
            }

            return true;
        }

        private bool SaveRecord() // Rögzítés
        {
            // A törzs rekord előkészítése

            string condition = StringTable.Get(-371458216);

            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { cqz = StringTable.Get(-371580988), cra = TableIdBox.Text } // A törzsadat azonosítója
            };

            MyQuery cmd = _connection.AddQuery(StringTable.Get(-371458252) + condition, keys, true);
            DbTransaction transaction = _connection.BeginTransaction();
            cmd.ClearFieldsInfo();
            _queryService.CopyRecordFields(_form, cmd);                           // A liha elemek rögzítése előkészítése

            cmd.FieldPut(StringTable.Get(-371581002), (string)FirstChoiceCombo.SelectedValue);
            cmd.FieldPut(StringTable.Get(-371458968), (string)SecondChoiceCombo.SelectedValue);

            bool rec;
            if (_form.Mode == EditMode.Uj)               // Mindegyik a transaction szerint!
            {
                rec = cmd.Insert(_form.TableName, transaction) >= 0; // A lekérdezés végrehajtása
            }
            else if (_form.Mode == EditMode.Modosit)                        // Update
            {
                rec = cmd.Update(_form.TableName, condition, keys, transaction) >= 0;
            }
            else
            {
                // Delete, ha az ellenőrzés engedi
                rec = _queryService.VerifyTwoTableFieldsAlt(transaction, TableIdBox.Text) ? cmd.Delete(_form.TableName, condition, keys, transaction) >= 0 : false;
            }
            if (rec)    // Ha az eredmény rendben van akkor commit különben rollback
            {
                _caller.Saved = _connection.Commit(transaction);
                if (_caller.Saved)
                {
                    _caller.Refresh();
                }
            }
            else
            {
                _connection.Rollback(transaction);  //  A tranzakció visszavonása
            }
            cmd.FreeQuery();                                        //  A lekérdezést leszabadítjuk
            return rec;
        }

        #endregion
    }
}
