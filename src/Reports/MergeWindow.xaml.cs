using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports
{
    /// <summary>
    ///  Berendezkedés paraméterei
    /// </summary>
    public sealed partial class MergeWindow : BaseWindow
    {
        private readonly Localizer _localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));             // A szöveges változók kezeléséhez
        private FormController _form;                      // Az ablak űrlap menedzser − FocusManager
        private readonly CalculationContext _caller;                 // Ki hívta meg az űrlapot
        private readonly CodeValidator _validator = new CodeValidator();      // Üzenetküldő osztály

        private readonly MyConnect _connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));  // Kapcsolódás az adatbázishoz
        #region Inicializálás
        public MergeWindow(CalculationContext _Caller)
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

        private void InitializeForm() // Inicializálás után történtek
        {
            string[] tit = new string[] { _localizer.Translate(StringTable.Get(-371466609)), _localizer.Translate(StringTable.Get(-371466640)), _localizer.Translate(StringTable.Get(-371466651)) };
            Title = _caller != null ? _caller.Caption() + StringTable.Get(-371551719) + tit[(int)_caller.Mode] : _localizer.Translate(StringTable.Get(-371458434)) + StringTable.Get(-371551719) + tit[0];

            /// Az űrlap focusmanager létrehozása
            _form = new FormController
            {
                TableName = StringTable.Get(-371478082),   // Az űrlap neve
                Window = this,                              // Az űrlap címsora
                Prepare = LoadForm,                         // Az űrlapnyitó feltöltő eljárása, init
                Mode = _caller != null ? _caller.Mode : EditMode.Uj,     // Az űrlap nyitási módja            
                Save = SaveRecord,                    // A rögzítő eljárás         
                StatusPanel = ListButtonsPanel,             // A lista gombok panelje 
                SaveButton = OkButton,                       // Az ok ablak gomb panelje
            };

            // Az adatmezők elemeinek beállítása
            _form.Fields.Add(_form.CreateField(StringTable.Get(-371458459), _caller != null ? _caller.Mode == 0 ? string.Empty : _caller.GetValue(StringTable.Get(-371458459)) : string.Empty, // A mező neve és tartalma induláskor
            new ValidationHandler(ValidateAccountNumber), // Validáló eljárás
            AccountLabel, // Az adat neve mezőt megjelenítő label
            AccountBox, // Az adat érték mezőt megjelenítő textbox vagy adatszerkesztő
            null, // A keresés gomb eseményei, ha van ilyen
            null // A keresés mező ha van ilyen
            ));
            _form.Fields.Add(_form.CreateField(StringTable.Get(-371458473), _caller != null ? _caller.Mode == 0 ? string.Empty : _caller.GetValue(StringTable.Get(-371458473)) : string.Empty, new ValidationHandler(_form.ValidateValue), NameLabel, NameBox, null, null));
            _form.Fields.Add(_form.CreateField(StringTable.Get(-371458471), _caller != null ? _caller.Mode == 0 ? string.Empty : _caller.GetValue(StringTable.Get(-371458471)) : string.Empty, new ValidationHandler(_form.ValidateValue), ValueLabel, ValueBox, null, null));

            _form.Start();
        }

        #endregion

        #region Validálás
        private bool ValidateAccountNumber() // Szamlaszam validálás
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter() { cqz = StringTable.Get(-371458459), cra = string.Empty }); // olyan mintha le lenne kérdezve, ez minden adatra igaz

            return _validator.Validate(_form, /* ctx */ StringTable.Get(-371458459), _form.GetText(StringTable.Get(-371458459)) /* text */,
                /* len */ 2 /* command */, ValidationMode.Kod /* select */, _form.TableName /* nev */, parameters);
        }

        #endregion

        #region űrlap lezárs, Init, Store      
        private bool LoadForm() // Űrlap feltöltés
        {
            if (_form.Mode == EditMode.Modosit || _form.Mode == EditMode.ReadOnly)
            {

                AccountBox.IsEnabled = false;
                if (_form.Mode == EditMode.ReadOnly)
                {
                    NameBox.IsEnabled = false;
                    ValueBox.IsEnabled = false;
                }
            }
            return true;
        }

        private bool SaveRecord() // Rögzítés
        {
            string condition = StringTable.Get(-371458485);
            List<QueryParameter> keys = new List<QueryParameter>
            {
                new QueryParameter { cqz = StringTable.Get(-371458459), cra = AccountBox.Text } // A törzsadat azonosítója
            };
            MyQuery cmd = _connection.AddQuery(StringTable.Get(-371458521) + condition, keys, true);
            cmd.ClearFieldsInfo();
            DbTransaction transaction = _connection.BeginTransaction();
            if (_form.Mode == EditMode.Uj)            // Új elem felvitele
            {
                cmd.FieldPut(StringTable.Get(-371458459), AccountBox.Text);
            }
            cmd.FieldPut(StringTable.Get(-371458473), _form.GetRawText(StringTable.Get(-371458473)));
            cmd.FieldPut(StringTable.Get(-371458471), _form.GetNumber(StringTable.Get(-371458471)), 0, false);

            int res;                                  // Az eredmény, 
            if (_form.Mode == EditMode.Uj)         // Mindegyik a transaction szerint!
            {
                res = cmd.Insert(_form.TableName, transaction);          // A lekérdezés végrehajtása
            }
            else if (_form.Mode == EditMode.Modosit)         // Update
            {
                res = cmd.Update(_form.TableName, condition, keys, transaction);
            }
            else                                      // Delete
            {
                res = cmd.Delete(_form.TableName, condition, keys, transaction);
            }

            if (res >= 0)
            {
                bool committed = _connection.Commit(transaction);
                if (_caller != null)
                {
                    _caller.Saved = committed;
                    if (_caller.Saved)
                    {
                        _caller.Refresh();
                    }
                }
            }
            else
            {
                _connection.Rollback(transaction);  //  A tranzakció visszavonása
            }
            cmd.FreeQuery();

            return res >= 0;
        }
        #endregion
    }
}
