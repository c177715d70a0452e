using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Reports
{
    public sealed partial class RecordEditorWindow : BaseWindow
    {
        private readonly Formatter _formatter = new Formatter();
        private readonly MyConnect _connection = (MyConnect)Formatter.GetResource(StringTable.Get(-371555370));
        private readonly CodeValidator _validator = new CodeValidator();
        private readonly CalculationContext _context;
        private Localizer _localizer = new Localizer((string)Formatter.GetResource(StringTable.Get(-371555386)));
        private readonly QueryService _queryService = new QueryService();
        private List<ListItem> _groupItems = new List<ListItem>();
        private FormController _controller;
        #region Constructor
        public RecordEditorWindow(CalculationContext context)
        {
            if (context != null)
            {
                _context = context;
                this.Owner = context.OwnerWindow;
            }
            this.InitializeComponent();
            InitializeFields();
            this.Show();
        }
        #endregion Constructor
        #region saját függvények
        /// <summary>
        /// Kezelőfelület inicializálása
        /// </summary>
        private void InitializeFields()
        {
            string[] modeTitles = new string[] { _localizer.Translate(StringTable.Get(-371466609)), _localizer.Translate(StringTable.Get(-371466640)), _localizer.Translate(StringTable.Get(-371466651)) };
            Title = _context.GetTitle() + StringTable.Get(-371551719) + modeTitles[(int)_context.Mode];
            _controller = new FormController
            {
                TableName = StringTable.Get(-371478063),
                Window = this,
                OnInitialize = LoadGroups,
                Mode = _context.Mode,
                OnSave = SaveRecord,
                MessagePanel = StatusPanel,
                ConfirmButton = ActionButton
            };
            // vezérlők feltöltése eseményvezérlőkkel
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371472842), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371472842)), ValidateCode, CodeLabel, CodeBox, null, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371540746), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371540746)), _controller.ValidateRequired, NameLabel, NameBox, null, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371540841), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371540841)), _controller.ValidateRequired, TypeLabel, TypeBox, null, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371540839), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371540839)), _controller.ValidateRequired, StartLabel, StartBox, null, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371540827), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371540827)), _controller.ValidateRequired, EndLabel, EndBox, null, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371540853), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371540853)), _controller.ValidateRequired, UnitLabel, UnitBox, null, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371540933), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371540933)), _controller.ValidateRequired, OwnerLabel, OwnerBox, null, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371464887), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371464887)), ValidateLookupCodes, LookupLabel, LookupBox, new List<KeyBinding>()
            {
                new KeyBinding
                {
                    ShortcutKey = System.Windows.Input.Key.F1,
                    Handler = OpenLookupDialog,
                    Button = LookupButton
                }
            }, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371472840), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371472840)), UpdateColorPreview, ColorLabel, ColorBox, new List<KeyBinding>()
            {
                new KeyBinding
                {
                    ShortcutKey = System.Windows.Input.Key.F1,
                    Handler = PickColor,
                    Button = ColorButton
                }
            }, null));
            _controller.Fields.Add(_controller.CreateField(StringTable.Get(-371464901), _context.Mode == EditMode.Add ? string.Empty : _context.GetFieldValue(StringTable.Get(-371464901)), ValidateDetail, DetailLabel, DetailBox,
                new List<KeyBinding>()
                {
                    new KeyBinding
                    {
                        ShortcutKey = System.Windows.Input.Key.F1,
                        Handler = OpenDetailDialog,
                        Button = DetailButton
                    }
                }, null));
            _controller.Initialize();
        }
        /// <summary>
        /// Azonosító paraméter összeállítása
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static QueryParameter CreateIdParameter(string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371472842));
            parameter.SetValue(value);
            return parameter;
        }
        /// <summary>
        /// Azonosító ellenőrzése
        /// </summary>
        /// <returns></returns>
        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter> { CreateIdParameter(string.Empty) };
            return _validator.ValidateCode(_controller, StringTable.Get(-371472842), _controller.GetValue(StringTable.Get(-371472842)), 6, ValidationMode.Integer, _controller.TableName, parameters);
        }
        /// <summary>
        /// A + jellel elválasztott kódok ellenőrzése és megnevezésük kiírása (Kszl)
        /// </summary>
        /// <returns></returns>
        private bool ValidateLookupCodes()
        {
            string result;                  // eredmény
            bool valid = LookupBox.Text.Trim() == string.Empty;
            if (!valid)
            {
                string query = StringTable.Get(-371464915);
                result = string.Empty;
                valid = true;
                foreach (string code in LookupBox.Text.Split(new char[] { '+' }))
                {
                    if (code.Length == 6 || code.Length == 7)     // ha a hivatkozás is hat vagy hét karakteres
                    {
                        string sign, key;   // -kszl lehetőség kezelése
                        if (code[0] == '-')
                        {
                            key = code.Substring(1);
                            sign = StringTable.Get(-371464962);
                        }
                        else
                        {
                            key = code;
                            sign = StringTable.Get(-371581571);
                        }
                        MyQuery codeQuery = _connection.AddQuery(query, new List<QueryParameter> { CreateIdParameter(key) }, true);
                        if (codeQuery.Status)
                        {   // ha érvényes a kszl
                            result = result + sign + codeQuery.FieldGet(StringTable.Get(-371540853)).Trim();
                        }
                        else
                        {
                            result = result + sign + _localizer.Translate(StringTable.Get(-371464985));
                        }
                        codeQuery.FreeQuery();
                    }
                    else
                    {      // ha a beütött érték formailag nem felel meg a kszl-nek
                        result = result + StringTable.Get(-371465003) + _localizer.Translate(StringTable.Get(-371464985)) + StringTable.Get(-371549186) + code + StringTable.Get(-371486885);
                        StatusPanel.MessageBlock.Text = result;
                        valid = false;
                    }
                    SummaryBox.Text = result;
                }
            }
            return valid;
        }
        private bool OpenLookupDialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371464998), new List<DialogField>
            {
                new DialogField{ Caption = StringTable.Get(-371472842), InputBox = LookupBox}
            }, DialogKind.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        /// <summary>
        /// RGB érték konvertálása objektum színére
        /// </summary>
        /// <returns></returns>
        private bool UpdateColorPreview()
        {
            int color; int.TryParse(_controller.GetText(StringTable.Get(-371472840)), out color);
            ColorPreview.Fill = new SolidColorBrush(Color.FromRgb((byte)(color >> 16 & 255),
                (byte)(color >> 8 & 255), (byte)(color & 255)));
            return true;
        }

        /// <summary>
        /// Színválasztó felület meghívása
        /// </summary>
        /// <returns></returns>
        private bool PickColor()
        {
            string color = DialogHelper.Show(this, DialogKind.Select);
            if (color != null && color != string.Empty)
            {
                ColorBox.Text = color;
                UpdateColorPreview();
            }
            return true;
        }
        /// <summary>
        /// A részletező kód ellenőrzése, megnevezésének kiírása
        /// </summary>
        /// <returns></returns>
        private bool ValidateDetail()
        {
            List<QueryParameter> parameters = new List<QueryParameter>
            {
                CreateIdParameter(string.Empty)
            };
            string description;
            bool valid = _validator.ValidateCode(_controller, StringTable.Get(-371464901), _controller.GetValue(StringTable.Get(-371464901)), 6, ValidationMode.Integer, StringTable.Get(-371478063), parameters, StringTable.Get(-371540853), out description);
            ResultBox.Text = description.Trim();
            return valid;
        }
        /// <summary>
        /// A részletező kód beviteli segítő felületének meghívása
        /// </summary>
        /// <returns></returns>
        private bool OpenDetailDialog()
        {
            InputDialog dialog = new InputDialog(StringTable.Get(-371464998), new List<DialogField>
            {
                new DialogField{ Caption = StringTable.Get(-371472842), InputBox = DetailBox},
                new DialogField{ Caption = StringTable.Get(-371540853), InputBox = ResultBox}
            }, DialogKind.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }
        /// <summary>
        /// Hatóság bekapcsolása - kísérőokmány és hatosgági küldménykezelés bekapcsolása
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveCheck_Checked(object sender, RoutedEventArgs e)
        {
            DetailBox.IsEnabled = true;
            DetailButton.IsEnabled = true;
        }
        /// <summary>
        /// Hatóság kikapcsolása - kísérőokmány és hatosgági küldménykezelés kikapcsolása
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActiveCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            DetailBox.IsEnabled = false;
            DetailButton.IsEnabled = false;
            DetailBox.Text = string.Empty;
            ResultBox.Text = string.Empty;
        }
        /// <summary>
        /// Konstruktor szint kombobox feltöltése
        /// </summary>
        /// <returns></returns>
        private bool LoadGroups()
        {
            _groupItems = _queryService.BuildThreeItemListG();
            GroupCombo.ItemsSource = _groupItems;
            if (_controller.Mode == EditMode.Modify || _controller.Mode == EditMode.List)
            {
                UpdateColorPreview();
                CodeBox.IsEnabled = false;
                GroupCombo.SelectedIndex = _formatter.FindIndex(_context.GetFieldValue(StringTable.Get(-371465024)), _groupItems, DefaultPosition.First);
                ActiveCheck.IsChecked = _context.GetFieldValue(StringTable.Get(-371465038)) == StringTable.Get(-371548322);
                DetailBox.IsEnabled = ActiveCheck.IsChecked == true;
                DetailButton.IsEnabled = ActiveCheck.IsChecked == true;
                SummaryBox.Text = _context.GetFieldValue(StringTable.Get(-371465052));
                if (_controller.Mode == EditMode.List)
                {
                    GroupCombo.IsEnabled = false;
                    LookupButton.IsEnabled = false;
                    ColorButton.IsEnabled = false;
                    ActiveCheck.IsEnabled = false;
                }
            }
            else
            {
                GroupCombo.SelectedIndex = _formatter.FindIndex(StringTable.Get(-371548163), _groupItems, DefaultPosition.First);
                DetailBox.IsEnabled = false;
                DetailButton.IsEnabled = false;
            }
            return true;
        }
        /// <summary>
        /// A rekord felvételét, módosítását vagy törlését vezérlő tranzakciókat tartalmazó eljárás
        /// </summary>
        /// <returns></returns>
        private bool SaveRecord()
        {
            var checkedValue = true;
            string keyField = StringTable.Get(-371465066);
            List<QueryParameter> keyParameters = new List<QueryParameter> { CreateIdParameter(CodeBox.Text) };
            MyQuery query = _connection.AddQuery(StringTable.Get(-371465086) + keyField, keyParameters, true);
            DbTransaction transaction = _connection.BeginTransaction();

            query.ClearFieldsInfo();
            _queryService.CopyRecordFields(_controller, query);
            query.FieldPut(StringTable.Get(-371465052), SummaryBox.Text);
            query.FieldPut(StringTable.Get(-371465024), (string)GroupCombo.SelectedValue, true);
            query.FieldPut(StringTable.Get(-371465038), ActiveCheck.IsChecked == checkedValue ? StringTable.Get(-371548322) : StringTable.Get(-371548330));

            // Módosítás, új rekord vagy törlés
            bool success;
            if (_controller.Mode == EditMode.Add)
            {
                success = query.Insert(_controller.TableName, transaction) >= 0;
            }
            else if (_controller.Mode == EditMode.Modify)
            {
                success = query.Update(_controller.TableName, keyField, keyParameters, transaction) >= 0;
            }
            else
            {
                success = query.Delete(_controller.TableName, keyField, keyParameters, transaction) >= 0;
            }
            if (success)
            {
                _context.Saved = _connection.Commit(transaction);
                if (_context.Saved) _context.Refresh();
            }
            else
            {
                _connection.Rollback(transaction);
            }
            query.FreeQuery();

            return success;

        }
        #endregion saját függvények
    }
}
