using System.Collections.Generic;

namespace Reports
{
    /// <summary>
    /// Menüpont felvitele, módosítása, törlése (MENU) a menüpontok listájából, a lista kiválasztott sora és üzemmódja
    /// szerint: azonosító (szám, felvitelkor a következő), felirat, a szülő menü kódja (8 jegy, főmenünél 00000000), a
    /// sorszám a menün belül (2 jegy), a parancs (AKCIO(első,második); üres: almenü), az ikon és az eszköztár ikonja.
    /// A parancs akciója a menüparancsok között (ActionRegistry) kell legyen.
    /// </summary>
    public sealed partial class DetailWindow2 : BaseWindow
    {
        private FormController controller;
        private readonly ReportRequest request;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A menüpontok listájából (a hívó jeleníti meg)</summary>
        public DetailWindow2(ReportRequest p_Request)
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
            Title = (request != null ? request.GetTitle() : localizer.Translate(StringTable.Get(-371400570))) + StringTable.Get(-371551719) + modeTitles[(int)mode];
            bool insert = mode == EditMode.Insert;

            controller = new FormController
            {
                TableName = StringTable.Get(-371476887),
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = SaveButton
            };
            string id = StringTable.Get(-371561666), caption = StringTable.Get(-371561695), code = StringTable.Get(-371512333), group = StringTable.Get(-371513485);
            string command = StringTable.Get(-371512364), icon = StringTable.Get(-371509429), toolbarIcon = StringTable.Get(-371509471);
            string text = StringTable.Get(-371555410);
            controller.Fields.Add(controller.CreateField(id, insert ? NextId() : request.GetValue(id), localizer.Translate(id), StringTable.Get(-371548330), 9, 0, string.Empty, new ActionHandler(ValidateId), IdLabel, IdBox));
            controller.Fields.Add(controller.CreateField(caption, insert ? string.Empty : request.GetValue(caption), localizer.Translate(caption), text, 60, 0, string.Empty, new ActionHandler(controller.ValidateRequired), CaptionLabel, CaptionBox));
            controller.Fields.Add(controller.CreateField(code, request.GetValue(code), localizer.Translate(code), text, 8, 0, string.Empty, new ActionHandler(ValidateDigits), CodeLabel, CodeBox));
            controller.Fields.Add(controller.CreateField(group, insert ? string.Empty : request.GetValue(group), localizer.Translate(group), text, 2, 0, string.Empty, new ActionHandler(ValidateDigits), GroupLabel, GroupBox));
            controller.Fields.Add(controller.CreateField(command, insert ? string.Empty : request.GetValue(command), localizer.Translate(command), text, 100, 0, string.Empty, new ActionHandler(ValidateCommand), CommandLabel, CommandBox));
            controller.Fields.Add(controller.CreateField(icon, insert ? string.Empty : request.GetValue(icon), localizer.Translate(icon), text, 100, 0, string.Empty, new ActionHandler(controller.ValidateValue), IconLabel, IconBox));
            controller.Fields.Add(controller.CreateField(toolbarIcon, insert ? string.Empty : request.GetValue(toolbarIcon), localizer.Translate(toolbarIcon), text, 100, 0, string.Empty, new ActionHandler(controller.ValidateValue), ToolbarIconLabel, ToolbarIconBox));
            controller.Start();
        }

        /// <summary>Az új menüpont azonosítója: a legnagyobb eddiginél eggyel több</summary>
        private string NextId()
        {
            Shared.MyQuery query = connection.AddQuery("SELECT MAX(MENU_01) AS MAXERTEK FROM MENU", new List<QueryParameter>(), true);
            long last;
            long.TryParse(query.FieldGet("MAXERTEK"), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out last);
            query.FreeQuery();
            return (last + 1).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>Az azonosító kötelező szám; felvitelkor még nem létezhet</summary>
        private bool ValidateId()
        {
            string id = StringTable.Get(-371561666);
            return controller.ValidateRequired() && configStore.Validate(controller, id, controller.GetText(id), 9, ValidationMode.Default, controller.TableName, new List<QueryParameter> { new QueryParameter { Name = id, Value = string.Empty } });
        }

        /// <summary>Kötelező, csupa számjegy, balról nullákkal a mező hosszára</summary>
        private bool ValidateDigits()
        {
            return controller.ValidateRequired() && controller.cuu();
        }

        /// <summary>A parancs üres (almenü), vagy a menüparancsok között álló akció, zárójelben a paramétereivel</summary>
        private bool ValidateCommand()
        {
            string command = controller.GetText(StringTable.Get(-371512364));
            if (command.Length == 0)
                return true;
            int bracket = command.IndexOf('(');
            string action = bracket < 0 ? command : command.Substring(0, bracket);
            if (ActionRegistry.nyi(action.Trim()) == null)
            {
                controller.ShowStatus(localizer.Translate(StringTable.Get(-371539121)) + action);
                return false;
            }
            return true;
        }

        /// <summary>Módosításnál az azonosító, törlésnél minden mező csak olvasható</summary>
        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                IdBox.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                    controller.SetEditable(false);
            }
            return true;
        }

        /// <summary>Mentés a MENU táblába; törléskor a menüpont jogai (MENUJOGOK) is törlődnek</summary>
        private bool SaveRecord()
        {
            string id = StringTable.Get(-371561666);
            return controller.SaveListRecord(request, id + " = @" + id, new List<QueryParameter> { new QueryParameter { Name = id, Value = controller.GetText(id) } }, query =>
            {
                query.FieldPut(StringTable.Get(-371561695), controller.GetRawText(StringTable.Get(-371561695)));
                query.FieldPut(StringTable.Get(-371512333), controller.GetText(StringTable.Get(-371512333)));
                query.FieldPut(StringTable.Get(-371513485), controller.GetText(StringTable.Get(-371513485)));
                query.FieldPut(StringTable.Get(-371512364), controller.GetText(StringTable.Get(-371512364)));
                query.FieldPut(StringTable.Get(-371509429), controller.GetText(StringTable.Get(-371509429)));
                query.FieldPut(StringTable.Get(-371509471), controller.GetText(StringTable.Get(-371509471)));
                if (controller.Mode == EditMode.Insert)
                    query.FieldPut(id, controller.GetNumber(id), 0, false);
            }, transaction => connection.Execute("DELETE FROM MENUJOGOK WHERE MENUJOGOK_03 = @MENUJOGOK_03", new List<QueryParameter> { new QueryParameter { Name = "MENUJOGOK_03", Value = controller.GetText(id) } }, transaction));
        }
    }
}
