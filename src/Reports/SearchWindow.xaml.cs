using System.Collections.Generic;

namespace Reports
{
    /// <summary>
    /// Programbeállítás felvitele, módosítása, törlése (PARAMETEREK) a beállítások listájából, a lista kiválasztott
    /// sora és üzemmódja szerint: a beállítás neve (nagybetűs, felvitelkor még nem létezhet), fajtája (egy betű,
    /// alapértelmezés C), értéke és leírása.
    /// </summary>
    public sealed partial class SearchWindow : BaseWindow
    {
        private FormController controller;
        private readonly ReportRequest request;
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A beállítások listájából (a hívó jeleníti meg)</summary>
        public SearchWindow(ReportRequest p_Request)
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
            Title = (request != null ? request.GetTitle() : localizer.Translate(StringTable.Get(-371400578))) + StringTable.Get(-371551719) + modeTitles[(int)mode];
            bool insert = mode == EditMode.Insert;

            controller = new FormController
            {
                TableName = StringTable.Get(-371563448),
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = SaveButton
            };
            string key = StringTable.Get(-371563225), type = StringTable.Get(-371563340), value = StringTable.Get(-371563242), description = StringTable.Get(-371563381);
            string text = StringTable.Get(-371555410);
            controller.Fields.Add(controller.CreateField(key, insert ? string.Empty : request.GetValue(key), localizer.Translate(key), text, 50, 0, string.Empty, new ActionHandler(ValidateKey), KeyLabel, KeyBox));
            controller.Fields.Add(controller.CreateField(type, insert ? text : request.GetValue(type), localizer.Translate(type), text, 1, 0, string.Empty, new ActionHandler(controller.ValidateValue), TypeLabel, TypeBox));
            controller.Fields.Add(controller.CreateField(value, insert ? string.Empty : request.GetValue(value), localizer.Translate(value), text, 4000, 0, string.Empty, new ActionHandler(controller.ValidateValue), ValueLabel, ValueBox));
            controller.Fields.Add(controller.CreateField(description, insert ? string.Empty : request.GetValue(description), localizer.Translate(description), text, 250, 0, string.Empty, new ActionHandler(controller.ValidateValue), DescriptionLabel, DescriptionBox));
            controller.Start();
        }

        /// <summary>A név kötelező, nagybetűs; felvitelkor még nem létezhet</summary>
        private bool ValidateKey()
        {
            string key = StringTable.Get(-371563225);
            return controller.ValidateRequired() && configStore.Validate(controller, key, controller.GetText(key).ToUpperInvariant(), 50, ValidationMode.Default, controller.TableName, new List<QueryParameter> { new QueryParameter { Name = key, Value = string.Empty } });
        }

        /// <summary>Módosításnál a név, törlésnél minden mező csak olvasható</summary>
        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                KeyBox.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                    controller.SetEditable(false);
            }
            return true;
        }

        /// <summary>Mentés a PARAMETEREK táblába</summary>
        private bool SaveRecord()
        {
            string key = StringTable.Get(-371563225);
            return controller.SaveListRecord(request, key + " = @" + key, new List<QueryParameter> { new QueryParameter { Name = key, Value = controller.GetText(key) } }, query =>
            {
                query.FieldPut(StringTable.Get(-371563340), controller.GetText(StringTable.Get(-371563340)));
                query.FieldPut(StringTable.Get(-371563242), controller.GetRawText(StringTable.Get(-371563242)));
                query.FieldPut(StringTable.Get(-371563381), controller.GetRawText(StringTable.Get(-371563381)));
                if (controller.Mode == EditMode.Insert)
                    query.FieldPut(key, controller.GetText(key));
            });
        }
    }
}
