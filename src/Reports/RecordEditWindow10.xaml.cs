using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Reports
{
    /// <summary> Miniig: Felhasználó kotlesztip </summary>
    public sealed partial class RecordEditWindow10 : BaseWindow
    {
        FormController form; // mini lapdefiníció tároló
        private readonly CalculationContext owningContext;
        private TextBox ownerKeyBox;
        private TextBox ownerNameBox;

        // Saját
        private readonly Formatter formatter = new Formatter(); // Közös művelet osztály
        private readonly CodeValidator validator = new CodeValidator(); // Közös épités
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370)); // Adatbázis kapcsolat
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386))); // Segéd eljárások
        private readonly QueryService queryService = new QueryService();
        private List<ListItem> items = new List<ListItem>();

        /// <summary> Inicializálás eseményvezérlőről </summary>
        public RecordEditWindow10(CalculationContext caller)
        {
            
            if (caller != null)
            {
                owningContext = caller;
                this.Owner = caller.Window;
            }
            this.InitializeComponent();
            Init();
            this.Show();
        }

        /// <summary> Minig: Inicialiizálás közvetlen hívásból </summary>
        /// <param name="acOwner">Hívó ablak</param>
        public RecordEditWindow10(Window acOwner, TextBox acAz, TextBox acNev)
        {
            this.Owner = acOwner;
            ownerKeyBox = acAz;
            ownerNameBox = acNev;
            this.InitializeComponent();
            Init();
            this.Show();
        }

        /// <summary> Inicialiizálás </summary>
        private void Init()
        {
            // Ablak elemek
            string[] statusz = { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            this.Title = owningContext != null ? owningContext.Caption() + StringTable.Get(-371551719) + statusz[(int)owningContext.Mode] : localizer.Translate(StringTable.Get(-371462552)) + StringTable.Get(-371551719) + statusz[0];
            form = new FormController
            {
                TableName = StringTable.Get(-371479895), // Tábla név
                Window = this, // Ablak
                Prepare = new InitializeCallback(LoadData), // Adatok feltöltése
                Mode = (EditMode)(owningContext != null ? owningContext.Mode : 0), // Lap státuszának tükrözése
                Save = new SaveCallback(SaveData), // Commit részkomponens
                StatusPanel = picker,
                SaveButton = saveButton // Tábla felvitele
            };          

            // Adatok
            form.Fields.Add(form.CreateField(StringTable.Get(-371565326), owningContext != null ? (int)owningContext.Mode == 0 ? String.Empty : owningContext.GetValue(StringTable.Get(-371565326)) : string.Empty, new ValidationHandler(ValidateKey), keyLabel, keyBox, new List<KeyBinding> { new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = new CommandHandler(OpenLookup), Button = helpButton } }));
            form.Fields.Add(form.CreateField(StringTable.Get(-371546972), owningContext != null ? (int)owningContext.Mode == 0 ? String.Empty : owningContext.GetValue(StringTable.Get(-371546972)) : string.Empty, new ValidationHandler(form.ValidateRequired), valueLabel, valueBox));

            // Beolvasás
            form.Start();
        }

        /// <summary> Névválasztás hívása </summary>
        private bool OpenLookup()
        {
            InputDialog Miniig = new InputDialog(StringTable.Get(-371470189), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371565326), InputBox = keyBox } }, DialogKind.Select);
            Miniig.Owner = this;
            Miniig.ShowDialog();
            return true;
        }

        /// <summary> Bevitt adatok átvitele </summary>
        private bool ValidateKey()
        {
            QueryParameter keyParam = new QueryParameter();
            keyParam.SetName(StringTable.Get(-371565326));
            keyParam.SetValue(String.Empty);
            List<QueryParameter> whParams = new List<QueryParameter> { keyParam };
            return validator.Validate(form, StringTable.Get(-371565326), form.GetText(StringTable.Get(-371565326)), 2, ValidationMode.Unique, form.TableName, whParams);
        }

        /// <summary> Adatok visszaolvasása </summary>
        private bool LoadData()
        {
            // Kotlesztipek
            items = queryService.BuildFiveItemList();
            categoryCombo.ItemsSource = items;
            if(form.Mode == EditMode.Update || form.Mode == EditMode.Delete) {
                categoryCombo.SelectedIndex = formatter.bli(owningContext.GetValue(StringTable.Get(-371462561)), items, DefaultPosition.First);
                keyBox.IsEnabled = false;
                helpButton.IsEnabled = false;
                if(form.Mode == EditMode.Delete)
                {
                    valueBox.IsEnabled = false;
                    categoryCombo.IsEnabled = false;
                }
            } else
            {
                categoryCombo.SelectedIndex = formatter.bli(StringTable.Get(-371537097), items, DefaultPosition.First);
            }
            return true;
        }

        /// <summary> Saját: Adatok tárolása adatbázisban </summary>
        private bool SaveData()
        {
            // Alap
            Shared.MyQuery query;
            DbTransaction transaction;
            int result;

            // SQL tábla - Legyen elérhető a törléshez is
            String tableKey = StringTable.Get(-371462591);
            QueryParameter keyParam = new QueryParameter();
            keyParam.SetName(StringTable.Get(-371565326));
            keyParam.SetValue(keyBox.Text);
            List<QueryParameter> whParams = new List<QueryParameter> { keyParam };

            // Tárolás megnyitása
            query = connection.AddQuery(StringTable.Get(-371462595) + tableKey, whParams, true);
            transaction = connection.BeginTransaction();
            if(form.Mode == EditMode.Insert) query.FieldPut(StringTable.Get(-371565326), keyBox.Text); 
            query.FieldPut(StringTable.Get(-371546972), valueBox.Text); // Nev
            query.FieldPut(StringTable.Get(-371462561), (string)categoryCombo.SelectedValue); // Csoport.ID
            // Tárolás és elengedés
            if(form.Mode == EditMode.Insert) result = query.Insert(form.TableName, transaction);
            else if (form.Mode == EditMode.Update) result = query.Update(form.TableName, tableKey, whParams, transaction);
            else if (queryService.VerifySingleFieldUnique(transaction, keyBox.Text)) result = query.Delete(form.TableName, tableKey, whParams, transaction);
            else result = -1;

            if (result >= 0)
            {
                if (owningContext != null)
                {
                    owningContext.Saved = connection.Commit(transaction);
                    if (owningContext.Saved) owningContext.Refresh();
                }
                else
                {
                    if (!connection.Commit(transaction)) return false;
                    if (ownerKeyBox != null) ownerKeyBox.Text = keyBox.Text; // Visszajelzés
                    if (ownerNameBox != null) ownerNameBox.Text = valueBox.Text;
                }                
            } else
            {
                connection.Rollback(transaction);
            }
            query.FreeQuery();
            return result >= 0;
        }
    }
}
