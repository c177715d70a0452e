using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Költséghely felvitele, módosítása, törlése (KOLTSEGHELYEK): a költséghelyek listájából (a lista sora és
    /// üzemmódja szerint), vagy egy könyvelő ablak költséghely mezőjéről (F2: új költséghely, amely mentés után
    /// a mezőbe és a név-dobozába kerül). A kód a számlaszámokhoz hasonlóan 8 jegyű, jobbról nullákkal kiegészítve.
    /// Ugyanez az ablak a projektkódoké is (RecordEditWindow13), a maga tábla- és oszlopkulcsaival.
    /// </summary>
    public partial class GroupDetailDialog : BaseWindow
    {
        // A kulcsok: cím (lista nélkül), tábla, kód, név, keresőlista, a kódot használó tételek vizsgálata, a kiegészítő mező
        private static readonly int[] costCentreKeys = { -371400572, -371541554, -371540449, -371541579, -371540439, -371540201, -371541592 };
        private readonly int[] tableKeys;
        private FormController controller;
        private readonly ReportRequest request;
        private readonly TextBox targetCodeBox;
        private readonly TextBox targetNameBox;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        protected readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A költséghelyek listájából (a lista jeleníti meg)</summary>
        public GroupDetailDialog(ReportRequest p_Request) : this(p_Request, null, null, null, costCentreKeys)
        {
        }

        /// <summary>Új költséghely egy könyvelő ablak mezőjéről; mentés után a kód és a név a két dobozba kerül</summary>
        public GroupDetailDialog(Window p_Owner, TextBox p_CodeBox, TextBox p_NameBox) : this(null, p_Owner, p_CodeBox, p_NameBox, costCentreKeys)
        {
        }

        /// <summary>A listából (p_Owner null: a lista jeleníti meg), vagy egy mezőről (megjelenik)</summary>
        protected GroupDetailDialog(ReportRequest p_Request, Window p_Owner, TextBox p_CodeBox, TextBox p_NameBox, int[] p_Keys)
        {
            request = p_Request;
            tableKeys = p_Keys;
            targetCodeBox = p_CodeBox;
            targetNameBox = p_NameBox;
            Owner = request != null ? request.OwnerWindow : p_Owner;
            InitializeComponent();
            InitializeForm();
            if (p_Owner != null)
                Show();
        }

        /// <summary>A kód sora a táblából</summary>
        protected virtual Shared.MyQuery OpenRecord(string p_Code)
        {
            return queryService.OpenByGroupKey(p_Code);
        }

        private void InitializeForm()
        {
            EditMode mode = request != null ? request.Mode : EditMode.Insert;
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = (request != null ? request.GetTitle() : localizer.Translate(StringTable.Get(tableKeys[0]))) + StringTable.Get(-371551719) + modeTitles[(int)mode];

            controller = new FormController
            {
                TableName = StringTable.Get(tableKeys[1]),
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = CloseButton
            };
            string code = StringTable.Get(tableKeys[2]);
            string name = StringTable.Get(tableKeys[3]);
            controller.Fields.Add(controller.CreateField(code, mode == EditMode.Insert ? string.Empty : request.GetValue(code), localizer.Translate(code), StringTable.Get(-371555410), 8, 0, string.Empty, new ActionHandler(ValidateCode), LabelCode, CodeBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(ShowCodeLookup), Button = HelpButton } }));
            controller.Fields.Add(controller.CreateField(name, mode == EditMode.Insert ? string.Empty : request.GetValue(name), localizer.Translate(name), StringTable.Get(-371555410), 50, 0, string.Empty, new ActionHandler(controller.ValidateRequired), LabelName, NameBox));
            controller.Start();
        }

        /// <summary>F1 a kódon: a meglévő kódok listája</summary>
        private bool ShowCodeLookup()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(tableKeys[4]), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(tableKeys[2]), InputBox = CodeBox } }, DialogMode.Select);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>A kód kötelező, csupa számjegy, jobbról nullákkal 8 jegyre; felvitelkor még nem létezhet</summary>
        private bool ValidateCode()
        {
            string code = StringTable.Get(tableKeys[2]);
            return controller.ValidateRequired() && controller.cuv() && configStore.Validate(controller, code, controller.GetText(code), 8, ValidationMode.Default, controller.TableName, new List<QueryParameter> { new QueryParameter { Name = code, Value = string.Empty } });
        }

        /// <summary>Módosításnál a kód, törlésnél minden mező csak olvasható</summary>
        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                CodeBox.IsEnabled = HelpButton.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                    NameBox.IsEnabled = false;
            }
            return true;
        }

        /// <summary>Mentés a táblába; törölni csak a könyvelési tételekben (költséghely T136_23, projektkód T136_24) nem használt kódot lehet</summary>
        private bool SaveRecord()
        {
            string code = StringTable.Get(tableKeys[2]);
            string keyFilter = code + " = @" + code;
            List<QueryParameter> keys = new List<QueryParameter> { new QueryParameter { Name = code, Value = CodeBox.Text } };
            Shared.MyQuery query = OpenRecord(CodeBox.Text);
            QueryOptions transaction = connection.BeginTransaction();
            int result;
            if (controller.Mode == EditMode.Delete)
                result = queryService.VerifyFieldUniqueByValue(transaction, StringTable.Get(tableKeys[5]), CodeBox.Text) ? query.Delete(controller.TableName, keyFilter, keys, transaction) : -1;
            else
            {
                query.FieldPut(StringTable.Get(tableKeys[3]), NameBox.Text);
                if (controller.Mode == EditMode.Insert)
                {
                    query.FieldPut(code, CodeBox.Text);
                    query.FieldPut(StringTable.Get(tableKeys[6]), StringTable.Get(-371548964));
                    result = query.Insert(controller.TableName, transaction);
                }
                else
                    result = query.Update(controller.TableName, keyFilter, keys, transaction);
            }
            query.FreeQuery();

            if (result < 0)
            {
                connection.Rollback(transaction);
                return false;
            }
            if (request != null)
            {
                request.Saved = connection.Commit(transaction);
                if (request.Saved)
                    request.Refresh();
                return request.Saved;
            }
            bool saved = connection.Commit(transaction);
            if (saved)
            {
                if (targetCodeBox != null)
                    targetCodeBox.Text = CodeBox.Text;
                if (targetNameBox != null)
                    targetNameBox.Text = NameBox.Text;
            }
            return saved;
        }
    }
}
