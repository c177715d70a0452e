/*
 * Builds a report window with two linked report lists and four bar charts, then draws the charts
 * from the list rows and from two parameterized SQL queries. The constructor stores its arguments,
 * creates the XAML controls, wires a main ReportRequest and a child month request, draws the
 * charts and shows the window. RenderCharts is static and reaches everything through the request
 * it is given and through global lookups: the main request's rows, its first child's rows, and two
 * queries run on the global connection. Any exception while drawing is swallowed, so charts after
 * the failing step are left as they were cleared or drawn.
 */
namespace Reports
{
    public sealed partial class ReportWindow19 : BaseWindow
    {
        /// <summary>
        /// Passed unchanged to both ReportRequest constructors.
        /// </summary>
        private readonly string reportId;
        
        /// <summary>
        /// Character index 3 decides whether the F9 shortcut is added, so the string needs at least
        /// four characters or SetupReport throws; it is also passed to both requests.
        /// </summary>
        private readonly string permissions;
        
        private readonly string filter;
        
        private readonly string filterValue;
        
        private readonly int recordId;
        
        /// <summary>
        /// Created in SetupReport; it holds the four chart controls and the Argument that
        /// RenderCharts uses for titles and query parameters.
        /// </summary>
        private ReportRequest mainRequest;
        
        private ReportRequest monthRequest;
        
        /// <summary>
        /// Read from the global store by key when the window is constructed; RenderCharts repeats
        /// the same lookup because, being static, it cannot reach this field.
        /// </summary>
        private readonly Shared.MyConnect connection = ((Shared.MyConnect)(Formatter.GetGlobal(StringTable.Get(-371555370))));
        
        private readonly QueryService queryService = new QueryService();
        
        public ReportWindow19(string reportId, string permissions, string filter, string filterValue, int recordId)
        {
            // The owner is set before Show so the window opens owned by the application's main
            // window.
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.reportId = reportId;
            this.permissions = permissions;
            this.filter = filter;
            this.filterValue = filterValue;
            this.recordId = recordId;
            // Must run before SetupReport, which reads MainList, SecondaryList and the four chart
            // controls that InitializeComponent creates.
            this.InitializeComponent();
            this.SetupReport();
            // The window is shown only after both requests are wired and the first chart draw has
            // been attempted.
            this.Show();
        }
        
        /// <summary>
        /// The order matters: the main request is created first because the month request is linked
        /// to it, and charts are drawn last because RenderCharts reads the main request's first
        /// child.
        /// </summary>
        private void SetupReport()
        {
            System.Collections.Generic.List<ShortcutBinding> mainShortcuts = new System.Collections.Generic.List<ShortcutBinding>();
            // Each request gets its own shortcut list; both receive the same F9 entry only when
            // the permission character is 'I'.
            if ((this.permissions[3] == 'I'))
            {
                mainShortcuts.Add(new ShortcutBinding {
                            Text = StringTable.Get(-371470686),
                            Key = System.Windows.Input.Key.F9});
            }
            this.mainRequest = new ReportRequest(this, this.connection, this.reportId, this.permissions, StringTable.Get(-371477492), this.MainList, false, mainShortcuts);
            // The window title comes from the request's caption, so the request must exist before
            // this line.
            this.Title = this.mainRequest.Caption();
            // This value appears at the end of every chart title and is sent as the second
            // parameter of both SQL queries in RenderCharts.
            this.mainRequest.Argument = this.queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            // The four chart controls are stored on the request in this order, main, month,
            // category, trend; RenderCharts casts dci, dcj, dck and dcl back to ScottPlot.WpfPlot
            // in the same order.
            this.mainRequest.dci = this.MainChart;
            this.mainRequest.dcj = this.MonthChart;
            this.mainRequest.dck = this.CategoryChart;
            this.mainRequest.dcl = this.TrendChart;
            System.Collections.Generic.List<ShortcutBinding> monthShortcuts = new System.Collections.Generic.List<ShortcutBinding>();
            if ((this.permissions[3] == 'I'))
            {
                monthShortcuts.Add(new ShortcutBinding {
                            Text = StringTable.Get(-371470686),
                            Key = System.Windows.Input.Key.F9});
            }
            this.monthRequest = new ReportRequest(this, this.connection, this.reportId, this.permissions, StringTable.Get(-371582243), this.SecondaryList, true, monthShortcuts);
            // The link is set in both directions: the month request gets its parent here and the
            // main request gets a one-item child list on the next line.
            this.monthRequest.SetParent(this.mainRequest);
            this.mainRequest.SetChildren(new System.Collections.Generic.List<ReportRequest>(new ReportRequest[] {
                            this.monthRequest}));
            this.RefreshCharts();
        }
        
        /// <summary>
        /// Charts are drawn when either list has items; both branches pass the main request, which
        /// reaches the month request through its children.
        /// </summary>
        private void RefreshCharts()
        {
            // Any exception, including one from reading the item counts, is discarded and the
            // window stays open with whatever was drawn.
            try
            {
                if ((this.mainRequest.dbz.Items.Count > 0))
                {
                    RenderCharts(this.mainRequest);
                }
                if ((this.monthRequest.dbz.Items.Count > 0))
                {
                    RenderCharts(this.mainRequest);
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Builds a fresh two-item context menu, refresh and clear, on every call and opens it at
        /// once instead of attaching it to a control.
        /// </summary>
        private void ShowChartMenu(object sender, System.EventArgs e)
        {
            System.Windows.Controls.MenuItem refreshItem = new System.Windows.Controls.MenuItem {
                         Header = StringTable.Get(-371467094)};
            refreshItem.Click += new System.Windows.RoutedEventHandler(this.RefreshChart_Click);
            System.Windows.Controls.MenuItem clearItem = new System.Windows.Controls.MenuItem {
                         Header = StringTable.Get(-371467127)};
            clearItem.Click += new System.Windows.RoutedEventHandler(this.ClearChart_Click);
            System.Windows.Controls.ContextMenu menu = new System.Windows.Controls.ContextMenu();
            menu.Items.Add(refreshItem);
            menu.Items.Add(clearItem);
            menu.IsOpen = true;
        }
        
        /// <summary>
        /// Only the main chart is cleared; AxisAuto then recomputes the axis limits for the now
        /// empty plot.
        /// </summary>
        private void ClearChart_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.MainChart.Plot.Clear();
            this.MainChart.Plot.AxisAuto(null, null);
        }
        
        private void RefreshChart_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        
        private void Chart_Changed(object sender, System.EventArgs e)
        {
        }
        
        /// <summary>
        /// Expects dci to dcl to hold WpfPlot controls, dbz to hold IDataRecord items and dcb to
        /// have at least one entry; each of the four charts is cleared, filled with bars, styled,
        /// titled and redrawn in turn.
        /// </summary>
        public static void RenderCharts(ReportRequest request)
        {
            try
            {
                int count;
                double[] values;
                string[] labels;
                System.Data.IDataRecord record;
                string sql;
                System.Collections.Generic.List<QueryParameter> parameters;
                QueryParameter periodParameter;
                QueryParameter valueParameter;
                // Built from a global setting; it translates the fixed title fragments of the
                // category and trend charts.
                Localizer localizer = new Localizer(((string)(Formatter.GetGlobal(StringTable.Get(-371555386)))));
                Shared.MyConnect connection = ((Shared.MyConnect)(Formatter.GetGlobal(StringTable.Get(-371555370))));
                Formatter formatter = new Formatter();

                ScottPlot.WpfPlot mainPlot = ((ScottPlot.WpfPlot)(request.dci));
                mainPlot.Plot.Clear();
                // The arrays are sized from the item count, so an empty list gives an empty bar
                // plot rather than an error.
                values = new double[request.dbz.Items.Count];
                labels = new string[request.dbz.Items.Count];
                for (int i = 0; (i < request.dbz.Items.Count); i = (i + 1))
                {
                    record = ((System.Data.IDataRecord)(request.dbz.Items[i]));
                    // Column 2, read through dfd and ParseNumber, becomes the bar height; column 1
                    // becomes the tick label, so with three rows the bars sit at positions 0, 1
                    // and 2 under those labels.
                    values[i] = formatter.ParseNumber(request.dfd(record, 2));
                    labels[i] = record.GetString(1);
                }
                ScottPlot.Plottable.BarPlot mainBars = mainPlot.Plot.AddBar(values, null);
                mainBars.Orientation = ScottPlot.Orientation.Vertical;
                mainBars.ShowValuesAboveBars = true;
                mainBars.FillColor = System.Drawing.Color.FromArgb(242, 198, 115);
                mainPlot.Plot.XTicks(labels);
                mainPlot.Plot.Palette = ScottPlot.Palette.Nero;
                mainPlot.Plot.Style(ScottPlot.Style.Monospace);
                // Only the first limit is given, fixing the lower X limit at 0; the other
                // arguments are left at their defaults.
                mainPlot.Plot.SetAxisLimits(0, default, default, default, default, default);
                mainPlot.Plot.Title((request.Caption() + (StringTable.Get(-371551719) + request.Argument)), true, default, default, null);
                // The background colour is applied after the Monospace preset so the preset does
                // not replace it.
                mainPlot.Plot.Style(System.Drawing.Color.FromArgb(237, 222, 191));
                mainPlot.Refresh(false);

                // The month chart reads the first entry of dcb; if dcb is empty this throws and
                // the remaining three charts are not drawn.
                ReportRequest monthRequest = request.dcb[0];
                ScottPlot.WpfPlot monthPlot = ((ScottPlot.WpfPlot)(request.dcj));
                monthPlot.Plot.Clear();
                values = new double[monthRequest.dbz.Items.Count];
                labels = new string[monthRequest.dbz.Items.Count];
                for (int j = 0; (j < monthRequest.dbz.Items.Count); j = (j + 1))
                {
                    record = ((System.Data.IDataRecord)(monthRequest.dbz.Items[j]));
                    values[j] = formatter.ParseNumber(monthRequest.dfd(record, 2));
                    // Column 1 is parsed and truncated to a month number, so 3.0 or 3.9 both give
                    // the current culture's third month name; a value of 0 throws
                    // ArgumentOutOfRangeException and ends rendering.
                    labels[j] = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(((int)(formatter.ParseNumber(monthRequest.dfd(record, 1)))));
                }
                ScottPlot.Plottable.BarPlot monthBars = monthPlot.Plot.AddBar(values, null);
                monthBars.Orientation = ScottPlot.Orientation.Vertical;
                monthBars.ShowValuesAboveBars = true;
                monthBars.FillColor = System.Drawing.Color.FromArgb(242, 198, 115);
                monthPlot.Plot.XTicks(labels);
                monthPlot.Plot.Palette = ScottPlot.Palette.Nero;
                monthPlot.Plot.Style(ScottPlot.Style.Monospace);
                monthPlot.Plot.SetAxisLimits(0, default, default, default, default, default);
                // The month title prefixes the main chart's caption and argument with a value read
                // from the request.
                monthPlot.Plot.Title((request.GetValue(StringTable.Get(-371555588)) + (StringTable.Get(-371551719) + (request.Caption() + (StringTable.Get(-371551719) + request.Argument)))), true, default, default, null);
                monthPlot.Plot.Style(System.Drawing.Color.FromArgb(237, 222, 191));
                monthPlot.Refresh(false);

                count = 0;
                ScottPlot.WpfPlot categoryPlot = ((ScottPlot.WpfPlot)(request.dck));
                categoryPlot.Plot.Clear();
                // The category chart runs the same query twice: the first pass only counts rows so
                // the arrays can be sized exactly, and the second pass fills them.
                sql = StringTable.Get(-371467164);
                parameters = new System.Collections.Generic.List<QueryParameter>();
                periodParameter = new QueryParameter();
                periodParameter.SetName(StringTable.Get(-371548998));
                periodParameter.SetValue(request.GetValue(StringTable.Get(-371548998)));
                parameters.Add(periodParameter);
                valueParameter = new QueryParameter();
                valueParameter.SetName(StringTable.Get(-371548683));
                valueParameter.SetValue(request.Argument);
                parameters.Add(valueParameter);
                Shared.MyQuery categoryQuery = connection.AddQuery(sql, parameters, true);
                // Status stays true while the query has a current row and Skip moves to the next,
                // so this loop just counts rows; for five rows count ends at 5.
                while (categoryQuery.Status)
                {
                    count = (count + 1);
                    categoryQuery.Skip();
                }
                // Arrays sized from the first pass; the second pass must return no more rows than
                // this or indexing fails and rendering stops.
                values = new double[count];
                labels = new string[count];
                categoryQuery.FreeQuery();
                // The same two named parameters, period and argument, are built again so the
                // second run queries the same rows as the counting run.
                parameters = new System.Collections.Generic.List<QueryParameter>();
                periodParameter = new QueryParameter();
                periodParameter.SetName(StringTable.Get(-371548998));
                periodParameter.SetValue(request.GetValue(StringTable.Get(-371548998)));
                parameters.Add(periodParameter);
                valueParameter = new QueryParameter();
                valueParameter.SetName(StringTable.Get(-371548683));
                valueParameter.SetValue(request.Argument);
                parameters.Add(valueParameter);
                categoryQuery = connection.AddQuery(sql, parameters, true);
                count = 0;
                while (categoryQuery.Status)
                {
                    // Each row supplies its label and its bar value from named fields, filling
                    // index 0 upward as count advances.
                    labels[count] = categoryQuery.FieldGet(StringTable.Get(-371549012));
                    values[count] = categoryQuery.FieldGetDouble(StringTable.Get(-371466351));
                    count = (count + 1);
                    categoryQuery.Skip();
                }
                categoryQuery.FreeQuery();
                ScottPlot.Plottable.BarPlot categoryBars = categoryPlot.Plot.AddBar(values, null);
                categoryBars.Orientation = ScottPlot.Orientation.Vertical;
                categoryBars.ShowValuesAboveBars = true;
                categoryBars.FillColor = System.Drawing.Color.FromArgb(0, 128, 255);
                categoryPlot.Plot.XTicks(labels);
                categoryPlot.Plot.Palette = ScottPlot.Palette.Nero;
                categoryPlot.Plot.Style(ScottPlot.Style.Monospace);
                categoryPlot.Plot.SetAxisLimits(0, default, default, default, default, default);
                categoryPlot.Plot.Title((request.GetValue(StringTable.Get(-371555588)) + (StringTable.Get(-371551719) + (localizer.Translate(StringTable.Get(-371466362)) + (StringTable.Get(-371551719) + request.Argument)))), true, default, default, null);
                categoryPlot.Plot.Style(System.Drawing.Color.FromArgb(237, 222, 191));
                categoryPlot.Refresh(false);

                // The trend chart repeats the category chart's two-pass pattern with a different
                // query and label field and a green fill.
                count = 0;
                ScottPlot.WpfPlot trendPlot = ((ScottPlot.WpfPlot)(request.dcl));
                trendPlot.Plot.Clear();
                sql = StringTable.Get(-371466377);
                parameters = new System.Collections.Generic.List<QueryParameter>();
                periodParameter = new QueryParameter();
                periodParameter.SetName(StringTable.Get(-371548998));
                periodParameter.SetValue(request.GetValue(StringTable.Get(-371548998)));
                parameters.Add(periodParameter);
                valueParameter = new QueryParameter();
                valueParameter.SetName(StringTable.Get(-371548683));
                valueParameter.SetValue(request.Argument);
                parameters.Add(valueParameter);
                Shared.MyQuery trendQuery = connection.AddQuery(sql, parameters, true);
                while (trendQuery.Status)
                {
                    count = (count + 1);
                    trendQuery.Skip();
                }
                values = new double[count];
                labels = new string[count];
                trendQuery.FreeQuery();
                parameters = new System.Collections.Generic.List<QueryParameter>();
                periodParameter = new QueryParameter();
                periodParameter.SetName(StringTable.Get(-371548998));
                periodParameter.SetValue(request.GetValue(StringTable.Get(-371548998)));
                parameters.Add(periodParameter);
                valueParameter = new QueryParameter();
                valueParameter.SetName(StringTable.Get(-371548683));
                valueParameter.SetValue(request.Argument);
                parameters.Add(valueParameter);
                // Second run of the trend query with freshly built but identical parameters; rows
                // fill the arrays sized by the counting pass above.
                trendQuery = connection.AddQuery(sql, parameters, true);
                count = 0;
                while (trendQuery.Status)
                {
                    labels[count] = trendQuery.FieldGet(StringTable.Get(-371544354));
                    values[count] = trendQuery.FieldGetDouble(StringTable.Get(-371466351));
                    count = (count + 1);
                    trendQuery.Skip();
                }
                trendQuery.FreeQuery();
                ScottPlot.Plottable.BarPlot trendBars = trendPlot.Plot.AddBar(values, null);
                trendBars.Orientation = ScottPlot.Orientation.Vertical;
                trendBars.ShowValuesAboveBars = true;
                trendBars.FillColor = System.Drawing.Color.FromArgb(34, 177, 76);
                trendPlot.Plot.XTicks(labels);
                trendPlot.Plot.Palette = ScottPlot.Palette.Nero;
                trendPlot.Plot.Style(ScottPlot.Style.Monospace);
                trendPlot.Plot.SetAxisLimits(0, default, default, default, default, default);
                // The trend title is built like the category title, with a different translated
                // fragment between the request value and the argument.
                trendPlot.Plot.Title((request.GetValue(StringTable.Get(-371555588)) + (StringTable.Get(-371551719) + (localizer.Translate(StringTable.Get(-371466550)) + (StringTable.Get(-371551719) + request.Argument)))), true, default, default, null);
                trendPlot.Plot.Style(System.Drawing.Color.FromArgb(237, 222, 191));
                trendPlot.Refresh(false);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
