/*
 * Builds a two-panel report window whose panels each get a ReportRequest, and supplies static
 * helpers that a request can use to open an editor or to colour a grid row. BuildRequests splits
 * the semicolon-separated sources into two parts and gives each panel its own list of shortcut
 * bindings. It then links the second request to the first as parent and child. The view mode
 * decides which of the two requests drives the shared toolbar buttons and the window title. The
 * static Open*View methods all follow one pattern: in Bizonylat mode they delegate to akf,
 * otherwise they may open an editor window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Reports
{
    public sealed partial class ActionWindow : BaseWindow
    {
        ReportRequest firstRequest;
        ReportRequest secondRequest;

        string reportName;
        /// <summary>
        /// Positions 0 to 3 are each tested for 'I' to add the Insert, Return, Delete and F9
        /// shortcuts, so BuildRequests needs at least four characters here.
        /// </summary>
        string actionFlags;
        /// <summary>
        /// Split on ';' in BuildRequests, where the first part feeds the first panel and the second
        /// part feeds the second panel, so two parts are expected.
        /// </summary>
        string sourceNames;
        /// <summary>
        /// Compared in BuildRequests against two StringTable values to choose which request owns
        /// the toolbar buttons and the title.
        /// </summary>
        string viewMode;

        int databaseId;

        /// <summary>
        /// InitializeComponent must run before BuildRequests, because BuildRequests reads the named
        /// buttons and panels. Show opens the window modelessly.
        /// </summary>
        public ActionWindow(string name, string flags, string sources, string mode, int database)
        {
            Owner = Application.Current.MainWindow;
            reportName = name;
            actionFlags = flags;
            sourceNames = sources;
            viewMode = mode;
            databaseId = database;

            InitializeComponent();
            BuildRequests();

            Show();
        }

        /// <summary>
        /// The mode is fixed to the value that BuildRequests matches for the first panel, so the
        /// first request drives the buttons, and databaseId is set to 0.
        /// </summary>
        public ActionWindow(Window owner, string name, string flags, string sources)
        {
            Owner = owner;
            InitializeComponent();

            reportName = name;
            actionFlags = flags;
            sourceNames = sources;

            viewMode = StringTable.Get(-371551224); databaseId = 0;

            InitializeComponent();
            BuildRequests();

            Show();
        }

        /// <summary>
        /// A field initializer runs before the constructor body, so the connection has to be
        /// registered in the Formatter global store before any ActionWindow is created.
        /// </summary>
        Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

        private void BuildRequests()
        {
            var parts = sourceNames.Split(';');
            List<ShortcutBinding> firstShortcuts = new List<ShortcutBinding>();
            // A shortcut gets a toolbar button only when the view mode selects the first panel;
            // otherwise Button is null and only the key applies. F3 and Escape are added whatever
            // the flags say.
            if (actionFlags[0] == 'I') firstShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371538986), Button = (viewMode == StringTable.Get(-371551224)) ? insertButton : null, Key = Key.Insert });
            if (actionFlags[1] == 'I') firstShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371470666), Button = (viewMode == StringTable.Get(-371551224)) ? returnButton : null, Key = Key.Return });
            if (actionFlags[2] == 'I') firstShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371470660), Button = (viewMode == StringTable.Get(-371551224)) ? deleteButton : null, Key = Key.Delete });
            if (actionFlags[3] == 'I') firstShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371470686), Button = (viewMode == StringTable.Get(-371551224)) ? f9Button : null, Key = Key.F9 });
            firstShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371582528), Button = (viewMode == StringTable.Get(-371551224)) ? f3Button : null, Key = Key.F3 });
            firstShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371479082), Button = (viewMode == StringTable.Get(-371551224)) ? escapeButton : null, Key = Key.Escape });

            firstRequest = new ReportRequest(this, connection, reportName, actionFlags, parts[0], firstPanel, false, firstShortcuts);
            if (viewMode == StringTable.Get(-371551224))
            {
                // A button is enabled only when dfd returns a value of 0 or more for that
                // EditMode.
                insertButton.IsEnabled = (firstRequest.dfd(EditMode.Insert) >= 0);
                returnButton.IsEnabled = (firstRequest.dfd(EditMode.Modositas) >= 0);
                deleteButton.IsEnabled = (firstRequest.dfd(EditMode.Torles) >= 0);
                f9Button.IsEnabled = (firstRequest.dfd(EditMode.Bizonylat) >= 0);

                Title = firstRequest.Caption();
            }

            // Mirrors the first list, but it is matched against the second mode value, so at most
            // one panel's list carries real buttons.
            List<ShortcutBinding> secondShortcuts = new List<ShortcutBinding>();
            if (actionFlags[0] == 'I') secondShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371538986), Button = (viewMode == StringTable.Get(-371550237)) ? insertButton : null, Key = Key.Insert });
            if (actionFlags[1] == 'I') secondShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371470666), Button = (viewMode == StringTable.Get(-371550237)) ? returnButton : null, Key = Key.Return });
            if (actionFlags[2] == 'I') secondShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371470660), Button = (viewMode == StringTable.Get(-371550237)) ? deleteButton : null, Key = Key.Delete });
            if (actionFlags[3] == 'I') secondShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371470686), Button = (viewMode == StringTable.Get(-371550237)) ? f9Button : null, Key = Key.F9 });
            secondShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371582528), Button = (viewMode == StringTable.Get(-371550237)) ? f3Button : null, Key = Key.F3 });
            secondShortcuts.Add(new ShortcutBinding { Text = StringTable.Get(-371479082), Button = (viewMode == StringTable.Get(-371550237)) ? escapeButton : null, Key = Key.Escape });

            // Same arguments as the first request apart from parts[1], secondPanel and true in
            // place of false.
            secondRequest = new ReportRequest(this, connection, reportName, actionFlags, parts[1], secondPanel, true, secondShortcuts);
            if (viewMode == StringTable.Get(-371550237))
            {
                insertButton.IsEnabled = (secondRequest.dfd(EditMode.Insert) >= 0);
                returnButton.IsEnabled = (secondRequest.dfd(EditMode.Modositas) >= 0);
                deleteButton.IsEnabled = (secondRequest.dfd(EditMode.Torles) >= 0);
                f9Button.IsEnabled = (secondRequest.dfd(EditMode.Bizonylat) >= 0);
                Title = secondRequest.Caption();
            }
            // Linking happens only after both requests exist, in both directions.
            secondRequest.SetParent(firstRequest); firstRequest.SetChildren(new List<ReportRequest>() { secondRequest });
        }

        private void OnViewLoaded(object b, RoutedEventArgs e)
        {
            firstPanel.resultGrid.kco(0);
        }

        /// <summary>
        /// In Bizonylat mode the call goes to akf on the ddu entry at index dds. Otherwise an
        /// editor opens only for Insert or when the keyed field is non-empty, centred on the
        /// request's window. The return value is always the empty string.
        /// </summary>
        public static string OpenPrimaryView(ReportRequest request)
        {
            if (request.Mode == EditMode.Bizonylat)
                request.ddu[request.dds].Target.akf(request);
            else if (request.Mode == EditMode.Insert || request.GetValue(StringTable.Get(-371472842)) != "")
            {
                new RecordEditorWindow(request) { Owner = request.Window, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }
            return "";
        }

        /// <summary>
        /// The integer column is read as 0xRRGGBB, and each byte cast keeps the low 8 bits. For
        /// example, 16744448 (0xFF8000) gives R=255, G=128, B=0. Zero, negative or unparseable
        /// values leave the row's background unchanged.
        /// </summary>
        public static void ColorRow(ReportRequest request, DataGridRowEventArgs e)
        {
            DataGridRow row = e.Row;
            int color;

            if (int.TryParse(((IDataRecord)row.Item)[StringTable.Get(-371472840)].ToString(), out color))
            {
                if (color > 0) row.Background = new SolidColorBrush(Color.FromRgb((byte)(color >> 16), (byte)(color >> 8), (byte)color));
            }
        }

        /// <summary>
        /// Same dispatch as OpenPrimaryView, but it checks a different key field and opens
        /// ItemEditWindow.
        /// </summary>
        public static string OpenSecondaryView(ReportRequest request)
        {
            if (request.Mode == EditMode.Bizonylat)
                request.ddu[request.dds].Target.akf(request);
            else if (request.Mode == EditMode.Insert || request.GetValue(StringTable.Get(-371472854)) != "")
            {
                new ItemEditWindow(request) { Owner = request.Window, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }
            return "";
        }

        /// <summary>
        /// Same dispatch pattern, opening RecordEditWindow5 when its key field is set.
        /// </summary>
        public static string OpenTertiaryView(ReportRequest request)
        {
            if (request.Mode == EditMode.Bizonylat)
                request.ddu[request.dds].Target.akf(request);
            else if (request.Mode == EditMode.Insert || request.GetValue(StringTable.Get(-371565473)) != "")
            {
                new RecordEditWindow5(request) { Owner = request.Window, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }
            return "";
        }

        /// <summary>
        /// Same dispatch pattern, opening RecordEditWindow8 when its key field is set.
        /// </summary>
        public static string OpenQuaternaryView(ReportRequest request)
        {
            if (request.Mode == EditMode.Bizonylat)
                request.ddu[request.dds].Target.akf(request);
            else if (request.Mode == EditMode.Insert || request.GetValue(StringTable.Get(-371584167)) != "")
            {
                new RecordEditWindow8(request) { Owner = request.Window, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }
            return "";
        }

        /// <summary>
        /// Same dispatch pattern, opening RecordEditWindow7 when its key field is set.
        /// </summary>
        public static string OpenQuinaryView(ReportRequest request)
        {
            if (request.Mode == EditMode.Bizonylat)
                request.ddu[request.dds].Target.akf(request);
            else if (request.Mode == EditMode.Insert || request.GetValue(StringTable.Get(-371472868)) != "")
            {
                new RecordEditWindow7(request) { Owner = request.Window, WindowStartupLocation = WindowStartupLocation.CenterOwner }.Show();
            }
            return "";
        }
    }
}
