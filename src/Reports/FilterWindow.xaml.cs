using System.Collections.Generic;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Helyszín (a tárgyi eszközök elhelyezése) felvitele, módosítása, törlése (HELYSZINEK) a helyszínek listájából,
    /// a lista kiválasztott sora és üzemmódja szerint. A kód legfeljebb 10 karakter, felvitelkor még nem létezhet.
    /// </summary>
    public sealed partial class FilterWindow : BaseWindow
    {
        private FormController controller;
        private readonly ReportRequest request;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A helyszínek listájából (a hívó jeleníti meg)</summary>
        public FilterWindow(ReportRequest p_Request)
        {
            request = p_Request;
            if (request != null)
                Owner = request.OwnerWindow;
            InitializeComponent();
            InitializeForm();
        }

        private void InitializeForm()
        {
            EditMode mode = request != null ? request.Mode : EditMode.Insert;
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = (request != null ? request.GetTitle() : localizer.Translate(StringTable.Get(-371400571))) + StringTable.Get(-371551719) + modeTitles[(int)mode];

            controller = new FormController
            {
                TableName = StringTable.Get(-371480012),
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = SaveButton
            };
            string code = StringTable.Get(-371463027);
            string name = StringTable.Get(-371463041);
            controller.Fields.Add(controller.CreateField(code, mode == EditMode.Insert ? string.Empty : request.GetValue(code), localizer.Translate(code), StringTable.Get(-371555410), 10, 0, StringTable.Get(-371555434), new ActionHandler(ValidateCode), CodeLabel, CodeBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(ShowCodeLookup), Button = CodeButton } }));
            controller.Fields.Add(controller.CreateField(name, mode == EditMode.Insert ? string.Empty : request.GetValue(name), localizer.Translate(name), StringTable.Get(-371555410), 50, 0, string.Empty, new ActionHandler(controller.ValidateRequired), NameLabel, NameBox));
            controller.Start();
        }

        /// <summary>F1 a kódon: a meglévő helyszínek listája</summary>
        private bool ShowCodeLookup()
        {
            new LookupDialog(StringTable.Get(-371463071), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371463027), InputBox = CodeBox } }, DialogMode.Select) { Owner = this }.ShowDialog();
            return true;
        }

        /// <summary>A kód kötelező; felvitelkor még nem létezhet</summary>
        private bool ValidateCode()
        {
            string code = StringTable.Get(-371463027);
            return controller.ValidateRequired() && configStore.Validate(controller, code, controller.GetText(code), 10, ValidationMode.Default, controller.TableName, new List<QueryParameter> { new QueryParameter { Name = code, Value = string.Empty } });
        }

        /// <summary>Módosításnál a kód, törlésnél minden mező csak olvasható</summary>
        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                CodeBox.IsEnabled = CodeButton.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                    NameBox.IsEnabled = false;
            }
            return true;
        }

        /// <summary>Mentés a HELYSZINEK táblába</summary>
        private bool SaveRecord()
        {
            string code = StringTable.Get(-371463027);
            return controller.SaveListRecord(request, code + " = @" + code, new List<QueryParameter> { new QueryParameter { Name = code, Value = controller.GetText(code) } }, query =>
            {
                query.FieldPut(StringTable.Get(-371463041), controller.GetRawText(StringTable.Get(-371463041)));
                if (controller.Mode == EditMode.Insert)
                    query.FieldPut(code, controller.GetText(code));
            });
        }
    }
}
