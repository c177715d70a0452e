/*
 * Shows an export dialog with four form fields (account code, start and end date, target folder)
 * managed by a BindingHost, then runs the export variant chosen by a stored setting. Both
 * constructors call SetupFields and then Show, so creating the window displays it. SetupFields
 * reads the setting once: its integer value sets the default date range, and RunExport later
 * compares the same string to pick the builder call. LookupAccount, CheckFolder and BrowseFolder
 * are callbacks the controller invokes for its fields.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Reports
{
    public sealed partial class ReportWindow15 : BaseWindow
    {
        //■Ablak
        int displayMode;
        /// <summary>
        /// Set in SetupFields, which both constructors call before the window is shown.
        /// </summary>
        BindingHost controller;
        /// <summary>
        /// Holds one stored string that serves both as the year for the default dates and as the
        /// key that picks the export variant.
        /// </summary>
        string reportSetting;
        //■Memóriaváltozók
        readonly Formatter formatter = new Formatter();
        readonly CodeValidator codeValidator = new CodeValidator();
        readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        string startText = string.Empty;
        string endText = string.Empty;
        readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        readonly QueryService queryService = new QueryService();
        string accountCode = string.Empty;

        /// <summary>
        /// Owner is assigned before InitializeComponent here, but after it in the other
        /// constructor.
        /// </summary>
        public ReportWindow15(Window owner, string code)
        {
            accountCode = code;
            Owner = owner;
            InitializeComponent();
            SetupFields();
            Show();
        }

        public ReportWindow15(string start, string end, string extraFirst, string extraSecond, int mode)
        {
            InitializeComponent();
            startText = start;
            endText = end;
            displayMode = mode;
            Owner = Application.Current.MainWindow;
            SetupFields();
            Show();
        }

        /// <summary>
        /// Creating the window is enough to display it, because the constructor calls Show. The
        /// empty string is always returned.
        /// </summary>
        public static string ShowForRecord(CalculationContext context)
        {
            new ReportWindow15(context.Window, context.Argument);
            return string.Empty;
        }

        void SetupFields()
        {
            reportSetting = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            // The defaults span the whole year given by the setting, for year Y from 1 January Y
            // to 31 December Y. If ToInt returns a value outside 1 to 9999, the DateTime
            // constructor throws.
            DateTime yearStart = new DateTime(formatter.ToInt(reportSetting), 1, 1);
            DateTime yearEnd = new DateTime(formatter.ToInt(reportSetting), 12, 31);
            controller = new BindingHost(this)
            {
                TableName = string.Empty,
                Window = this,
                Prepare = new InitializeCallback(LookupAccount),
                Mode = EditMode.IDF,
                Save = new SaveCallback(RunExport),
                StatusPanel = toolbarControl,
                SaveButton = submitButton
            };
            // The account field runs controller.RunReportProcedure to validate. F1 or lookupButton
            // opens the controller's details dialog, and lookupResultBox receives the looked-up
            // value.
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), accountCode, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(controller.RunReportProcedure), accountLabel, accountBox, new System.Collections.Generic.List<KeyBinding>() {
                new KeyBinding()
                {
                    Key= Key.F1,
                    Handler = new CommandHandler(controller.ShowDetailsDialog),
                    Button = lookupButton
                }
            }, lookupResultBox));
            //■Kezdődátum
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555520), yearStart, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(controller.ValidateDate), fromLabel, fromDateBox, new System.Collections.Generic.List<KeyBinding>() {
                new KeyBinding()
                {
                    Key=Key.F1,
                    Handler = new CommandHandler(controller.ShowCalendar)
                }
            }));
            //■Végdátum
            controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555566), yearEnd, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ValidationHandler(controller.ValidateDate), fromLabel, toDateBox, new System.Collections.Generic.List<KeyBinding>() {
                new KeyBinding()
                {
                    Key= Key.F1,
                    Handler= new CommandHandler(controller.ShowCalendar)
                }
            }));
            //■Mentési útvonal
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371550794), Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + StringTable.Get(-371550788), localizer.Translate(StringTable.Get(-371550825)), StringTable.Get(-371555410), 200, 0, StringTable.Get(-371550844), new ValidationHandler(CheckFolder), folderLabel, folderBox, new System.Collections.Generic.List<KeyBinding>() {
                new KeyBinding()
                {
                    Key= Key.F1,
                    Button = browseButton,
                    Handler = new CommandHandler(BrowseFolder)
                }
            }));
            //■Inicializálom a formot
            controller.Start();
        }
        bool LookupAccount()
        {
            // Fills the display box with the value found for the typed account code. It returns
            // true whatever the lookup yields.
            lookupResultBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), accountBox.Text, StringTable.Get(-371555588), null);
            return true;
        }
        bool CheckFolder()
        {
            return ArchiveService.bdh(folderBox.Text);
        }
        bool BrowseFolder()
        {
            // An empty result leaves the current folder unchanged.
            string selected = DialogHelper.apf(this, folderBox.Text);
            if (selected != string.Empty)
            {
                folderBox.Text = selected;
            }
            return true;
        }
        /// <summary>
        /// The dates are read back with the same keys used in CreateField. A null radio state
        /// counts as false through the == true comparison.
        /// </summary>
        bool RunExport()
        {
            ReportBuilder builder = new ReportBuilder();
            // The first two matches call ExportReportGrouped and the third calls ExportReport,
            // each with its own pair of string-table arguments. When the setting matches none of
            // them, nothing is exported.
            if (reportSetting == StringTable.Get(-371550840))
            {
                builder.ExportReportGrouped(this, accountBox.Text, controller.GetDate(StringTable.Get(-371555520)), controller.GetDate(StringTable.Get(-371555566)), includeYesRadio.IsChecked == true, folderBox.Text, StringTable.Get(-371550976), StringTable.Get(-371550849));
            }
            else if (reportSetting == StringTable.Get(-371550877))
            {
                builder.ExportReportGrouped(this, accountBox.Text, controller.GetDate(StringTable.Get(-371555520)), controller.GetDate(StringTable.Get(-371555566)), includeYesRadio.IsChecked == true, folderBox.Text, StringTable.Get(-371550988), StringTable.Get(-371550890));
            }
            else if (reportSetting == StringTable.Get(-371550886))
            {
                builder.ExportReport(this, accountBox.Text, controller.GetDate(StringTable.Get(-371555520)), controller.GetDate(StringTable.Get(-371555566)), includeYesRadio.IsChecked == true, folderBox.Text, StringTable.Get(-371550984), StringTable.Get(-371550911));
            }
            // False is returned after every branch, whether or not an export ran.
            return false;
        }
    }
}
