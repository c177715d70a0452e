using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Devizaárfolyam felvitele, módosítása, törlése (ARFOLYAMOK) a devizaárfolyamok listájából, a lista kiválasztott
    /// sora és üzemmódja szerint: a deviza, a jegyzés pénzneme (alapértelmezés HUF), a nap és az árfolyam (6 tizedes).
    /// A deviza, a pénznem és a nap a kulcs: felvitelkor még nem létezhet, módosításkor csak az árfolyam változik.
    /// </summary>
    public sealed partial class NotesWindow : BaseWindow
    {
        private FormController controller;
        private readonly ReportRequest request;
        private readonly Formatter formatter = new Formatter();
        private readonly ConfigStore configStore = new ConfigStore();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly QueryService queryService = new QueryService();
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        /// <summary>A devizaárfolyamok listájából; megjelenik</summary>
        public NotesWindow(ReportRequest p_Request)
        {
            request = p_Request;
            if (request != null)
                Owner = request.OwnerWindow;
            InitializeComponent();
            InitializeForm();
            Show();
        }

        private void InitializeForm()
        {
            EditMode mode = request != null ? request.Mode : EditMode.Insert;
            string[] modeTitles = new string[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = (request != null ? request.GetTitle() : localizer.Translate(StringTable.Get(-371400573))) + StringTable.Get(-371551719) + modeTitles[(int)mode];
            bool insert = mode == EditMode.Insert;

            controller = new FormController
            {
                TableName = StringTable.Get(-371478041),
                Window = this,
                Prepare = new IsReadyCheck(PrepareFields),
                Mode = mode,
                Save = new IsEnabledCheck(SaveRecord),
                StatusPanel = StatusBox,
                SaveButton = SaveButton
            };
            string currency = StringTable.Get(-371463336), quote = StringTable.Get(-371463350), date = StringTable.Get(-371463364), rate = StringTable.Get(-371463378);
            controller.Fields.Add(controller.CreateField(currency, insert ? string.Empty : request.GetValue(currency), localizer.Translate(currency), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(ValidateCurrency), CurrencyLabel, CurrencyBox, Keys(ShowCurrencyLookup, CurrencyButton), CurrencyNameBox));
            controller.Fields.Add(controller.CreateField(quote, insert ? StringTable.Get(-371539712) : request.GetValue(quote), localizer.Translate(quote), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(ValidateQuoteCurrency), QuoteCurrencyLabel, QuoteCurrencyBox, Keys(ShowQuoteCurrencyLookup, QuoteCurrencyButton), QuoteCurrencyNameBox));
            controller.Fields.Add(controller.CreateField(date, insert ? string.Empty : request.GetValue(date), localizer.Translate(date), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(ValidateKey), DateLabel, DateBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(controller.ShowCalendar) } }));
            controller.Fields.Add(controller.CreateField(rate, insert ? 0d : formatter.ParseNumber(request.GetValue(rate)), localizer.Translate(rate), StringTable.Get(-371548330), 15, 6, string.Empty, new ActionHandler(controller.ValidateRequired), RateLabel, RateBox));
            controller.Start();
        }

        private static List<KeyBinding> Keys(IsValidCheck p_Command, Button p_Button)
        {
            return new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = p_Command, Button = p_Button } };
        }

        private bool ShowLookup(TextBox p_CodeBox, TextBox p_NameBox)
        {
            new LookupDialog(StringTable.Get(-371467984), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371562403), InputBox = p_CodeBox }, new TextInputHolder { Caption = StringTable.Get(-371562417), InputBox = p_NameBox } }, DialogMode.Select) { Owner = this }.ShowDialog();
            return true;
        }

        private bool ShowCurrencyLookup() { return ShowLookup(CurrencyBox, CurrencyNameBox); }
        private bool ShowQuoteCurrencyLookup() { return ShowLookup(QuoteCurrencyBox, QuoteCurrencyNameBox); }

        /// <summary>Létező devizanem (DEVIZANEMEK), a megnevezése a név-dobozba</summary>
        private bool ValidateCurrencyCode(string p_Field, TextBox p_NameBox)
        {
            string code = controller.GetText(p_Field).ToUpperInvariant();
            return configStore.Validate(controller, p_Field, code, 3, ValidationMode.Default, StringTable.Get(-371478104), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371562403), Value = string.Empty } }, StringTable.Get(-371562417), p_NameBox);
        }

        private bool ValidateCurrency() { return ValidateCurrencyCode(StringTable.Get(-371463336), CurrencyNameBox); }
        private bool ValidateQuoteCurrency() { return ValidateCurrencyCode(StringTable.Get(-371463350), QuoteCurrencyNameBox); }

        private List<QueryParameter> KeyParameters()
        {
            return new List<QueryParameter>
            {
                new QueryParameter { Name = StringTable.Get(-371463336), Value = controller.GetText(StringTable.Get(-371463336)) },
                new QueryParameter { Name = StringTable.Get(-371463350), Value = controller.GetText(StringTable.Get(-371463350)) },
                new QueryParameter { Name = StringTable.Get(-371463364), Value = formatter.FormatDate(controller.GetDate(StringTable.Get(-371463364))) }
            };
        }

        private string KeyFilter()
        {
            string currency = StringTable.Get(-371463336), quote = StringTable.Get(-371463350), date = StringTable.Get(-371463364);
            return currency + " = @" + currency + " AND " + quote + " = @" + quote + " AND " + date + " = @" + date;
        }

        /// <summary>A nap érvényes dátum; felvitelkor erre a napra ennek a devizának még nincs árfolyama</summary>
        private bool ValidateKey()
        {
            if (!controller.ValidateDate())
                return false;
            if (controller.Mode != EditMode.Insert)
                return true;
            Shared.MyQuery query = connection.AddQuery("SELECT * FROM " + controller.TableName + " WHERE " + KeyFilter(), KeyParameters(), true);
            bool exists = query.Status;
            query.FreeQuery();
            if (exists)
                controller.ShowStatus(localizer.Translate(StringTable.Get(-371400562)));
            return !exists;
        }

        /// <summary>Módosításnál és törlésnél a kulcs, törlésnél minden mező csak olvasható</summary>
        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
            {
                CurrencyBox.IsEnabled = CurrencyButton.IsEnabled = QuoteCurrencyBox.IsEnabled = QuoteCurrencyButton.IsEnabled = DateBox.IsEnabled = false;
                CurrencyNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371478104), StringTable.Get(-371562403), CurrencyBox.Text, StringTable.Get(-371562417), null);
                QuoteCurrencyNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371478104), StringTable.Get(-371562403), QuoteCurrencyBox.Text, StringTable.Get(-371562417), null);
                if (controller.Mode == EditMode.Delete)
                    RateBox.IsEnabled = false;
            }
            return true;
        }

        /// <summary>Mentés az ARFOLYAMOK táblába</summary>
        private bool SaveRecord()
        {
            return controller.SaveListRecord(request, KeyFilter(), KeyParameters(), query =>
            {
                query.FieldPut(StringTable.Get(-371463378), controller.GetNumber(StringTable.Get(-371463378)), 6, false);
                if (controller.Mode == EditMode.Insert)
                {
                    query.FieldPut(StringTable.Get(-371463336), controller.GetText(StringTable.Get(-371463336)));
                    query.FieldPut(StringTable.Get(-371463350), controller.GetText(StringTable.Get(-371463350)));
                    query.FieldPutDate(StringTable.Get(-371463364), controller.GetDate(StringTable.Get(-371463364)));
                }
            });
        }
    }
}
