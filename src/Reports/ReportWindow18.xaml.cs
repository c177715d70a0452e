/*
 * Shows a window where the user enters a year, a month and a range of numbers, then prints one or
 * more copies of a form for each number in that range through a PageWriter. The constructors store
 * the incoming codes, register the input fields through ModalClassViewObject_Render and show the
 * window. The BindingHost then calls ModalClassViewObject_Klt to fill in names and the radio
 * choice, and ModalClassViewObject_Focused to build the output. For each number the query runs
 * once to count rows and read a starting copy number, then runs again for every copy, because
 * reading rows moves its cursor forward. The fonts, the layout and the PageWriter are fields
 * shared by the printing helpers, so the PageWriter has to exist before CreateFont or PrintCell is
 * called.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Reports
{
    public sealed partial class ReportWindow18 : BaseWindow
    {
        #region Private Properties
        /// <summary>
        /// Formatter used for text-to-int conversion, number and date formatting, and turning names
        /// into file-name text.
        /// </summary>
        private readonly Formatter myList = new Formatter();
        private readonly CodeValidator myFarm = new CodeValidator();
        /// <summary>
        /// The connection comes from a global value and is cast straight to MyConnect, so a value
        /// of another type throws while the window is being constructed.
        /// </summary>
        private readonly MyConnect myConnect = (MyConnect)Formatter.GetGlobalValue(StringTable.Get(-371555370));
        private string FilterNum = string.Empty;
        private string FilterNam = string.Empty;
        private string FilterFil = string.Empty;
        private int FilterNap;
        private BindingHost modalClassViewObject;
        /// <summary>
        /// The language code comes from a global value cast to string, and every visible caption
        /// and label is passed through this Localizer.
        /// </summary>
        private readonly Localizer myLang = new Localizer((string)Formatter.GetGlobalValue(StringTable.Get(-371555386)));
        private readonly QueryService myFile = new QueryService();
        /// <summary>
        /// Created fresh in ModalClassViewObject_Focused for each print run; CreateFont and
        /// PrintCell depend on it, so they may only run after it is assigned.
        /// </summary>
        private PageWriter pr;
        /// <summary>
        /// The four styles are rebuilt on every print run from the configured font name: bold 14,
        /// regular 11, bold 11 and regular 7.
        /// </summary>
        private TextStyle Vkf_Font01;
        private TextStyle Vkf_Font02;
        private TextStyle Vkf_Font03;
        private TextStyle Vkf_Font04;
        private string HeaderText;
        private string NameText;
        private DateTime MyDateTime;
        /// <summary>
        /// Page geometry in layout units: 200 wide, 270 high, 5 per text line. Row is the vertical
        /// offset that all drawing for the current copy adds to its coordinates.
        /// </summary>
        private ReportLayout ConfigCan = CreateLayout();
        /// <summary>
        /// Readonly, so only the second constructor can set it; with the first constructor the year
        /// field starts empty.
        /// </summary>
        private readonly string SerialNum = string.Empty;
        private string NumGaz = string.Empty;
        private string NamGaz = string.Empty;
        private string AdoPer = string.Empty;
        private string AdoOrd = string.Empty;
        #endregion
        #region Public Method
        /// <summary>
        /// Konstruktor
        /// </summary>
        public ReportWindow18(string num, string nam, string fil, string kind, int nap)
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            FilterNum = num;
            FilterNam = nam;
            FilterNap = nap;
            ModalClassViewObject_Render();
            Show();
        }
        public ReportWindow18(Window p, string num, string nam, string fil, string perper, string perord)
        {
            // These values seed the four bound fields in ModalClassViewObject_Render. They are
            // assigned before InitializeComponent, and the bindings only read them later, so the
            // order is not critical.
            SerialNum = num;
            NumGaz = nam;
            NamGaz = fil;
            AdoPer = perper;
            AdoOrd = perord;
            // Unlike the first constructor, the owner here is the caller's window rather than the
            // application's main window.
            this.Owner = p;
            InitializeComponent();
            ModalClassViewObject_Render();
            Show();
        }
        #endregion
        #region Public Static
        /// <summary>
        /// Creates the window from a calculation context, mapping FirstCode, SecondCode,
        /// StartValue, EndValue and Kind onto the second constructor in that order. The window
        /// shows itself inside the constructor, so the reference can be discarded; the method
        /// always returns an empty string.
        /// </summary>
        public static string OpenFromArguments(CalculationContext e)
        {
            _ = new ReportWindow18(e.ParentWindow, e.FirstCode, e.SecondCode, e.StartValue, e.EndValue, e.Kind);
            return string.Empty;
        }
        #endregion

        #region Private Void
        /// <summary>
        /// Static so it can be used in the ConfigCan field initializer. The same Row = 999 followed
        /// by StartRow(0) reset is repeated before each number is printed.
        /// </summary>
        private static ReportLayout CreateLayout()
        {
            ReportLayout layout = new ReportLayout { Row = 999 };
            layout.LineHeight = 5;
            layout.PageWidth = 200;
            layout.PageHeight = 270;
            layout.StartRow(0);
            return layout;
        }

        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(name);
            parameter.SetValue(value);
            return parameter;
        }

        /// <summary>
        /// Builds the five query parameters in a fixed order: year and month from the text boxes, a
        /// mode flag chosen by yesOrd, a constant, and the given number. The same list is rebuilt
        /// for every query run, so the counting run and each copy run see identical inputs.
        /// </summary>
        private List<QueryParameter> BuildParameters(string number, bool yesOrd)
        {
            return new List<QueryParameter>
            {
                CreateParameter(StringTable.Get(-371532421), yearBox.Text),
                CreateParameter(StringTable.Get(-371538980), monthBox.Text),
                CreateParameter(StringTable.Get(-371532435), yesOrd ? StringTable.Get(-371539228) : StringTable.Get(-371532449)),
                CreateParameter(StringTable.Get(-371532476), StringTable.Get(-371548322)),
                CreateParameter(StringTable.Get(-371539011), number)
            };
        }

        /// <summary>
        /// Size and fntSign both come from the current PageWriter, so this must only be called
        /// after pr is created in ModalClassViewObject_Focused; before that it throws a null
        /// reference exception.
        /// </summary>
        private TextStyle CreateFont(string fon, bool bold, int size)
        {
            TextStyle style = new TextStyle
            {
                Name = fon,
                fteUnicode = new FontFamily(fon)
            };
            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            style.Size = pr.ResizingF(size);
            style.fntSign = pr.WriteFile(fon, false, bold, false);
            return style;
        }

        /// <summary>
        /// Callers pass absolute right and bottom coordinates, for example row + h, not a width and
        /// a height; they are passed on to SetSize and SetHeight unchanged.
        /// </summary>
        private void PrintCell(double left, double top, double right, double bottom, string text, TextStyle style, Color color, TextAlignment alignment)
        {
            CellBox cell = new CellBox
            {
                Left = left,
                Top = top
            };
            cell.SetSize(right);
            cell.SetHeight(bottom);
            pr.PrintText(cell, text, style, color, alignment);
        }

        private void ModalClassViewObject_Render()
        {
            // An empty month code is replaced by a default before it becomes the month field's
            // initial value.
            if (NumGaz == string.Empty) {
                NumGaz = StringTable.Get(-371538986);
            }
            // Header text is read once when the window opens. It is inserted into each form
            // heading only when the yesNum setting is on.
            HeaderText = myFile.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
            // The host runs ModalClassViewObject_Klt as its select callback and
            // ModalClassViewObject_Focused as its focus callback in print mode; filterPanel and
            // closeButton are passed to it as its status and button controls.
            modalClassViewObject = new BindingHost(this)
            {
                TableName = string.Empty,
                ObjOwner = this,
                ctxSelect = new InitializeCallback(ModalClassViewObject_Klt),
                Mode = EditMode.Print,
                ctxFocus = new SaveCallback(ModalClassViewObject_Focused),
                ObjStatus = filterPanel,
                ObjBtn = closeButton
            };
            // Year field, starting from SerialNum. F1 on its help button opens the host's details
            // dialog; yearNameBox shows the name looked up in ModalClassViewObject_Klt.
            modalClassViewObject.ctxList.Add(modalClassViewObject.lfAdd(StringTable.Get(-371555396), SerialNum, myLang.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434),
                new ValidationHandler(modalClassViewObject.RunReportProcedure), periodLabel, yearBox,
                new List<KeyBinding>
                {
                    new KeyBinding { Key = Key.F1, ObjBtn = yearHelpButton, Selected = new CommandHandler(modalClassViewObject.ShowDetailsDialog) }
                }, yearNameBox));
            // Month field, starting from NumGaz. Its name box is filled in by the month lookup in
            // ModalClassViewObject_Klt.
            modalClassViewObject.ctxList.Add(modalClassViewObject.lfAdd(StringTable.Get(-371538980), NumGaz, myLang.Translate(StringTable.Get(-371538980)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434),
                new ValidationHandler(modalClassViewObject.RefreshPageRange), monthLabel, monthBox,
                new List<KeyBinding>
                {
                    new KeyBinding { Key = Key.F1, ObjBtn = monthHelpButton, Selected = new CommandHandler(modalClassViewObject.ShowDeleteConfirmation) }
                }, monthNameBox));
            // Start-number field, starting from NamGaz, with width 6. F1 opens
            // ModalClassViewObject_Per instead of a host dialog.
            modalClassViewObject.ctxList.Add(modalClassViewObject.lfAdd(StringTable.Get(-371538994), NamGaz, myLang.Translate(StringTable.Get(-371539011)), StringTable.Get(-371555410), 6, 0, StringTable.Get(-371539025),
                new ValidationHandler(modalClassViewObject.cuu), startLabel, startBox,
                new List<KeyBinding>
                {
                    new KeyBinding { Key = Key.F1, ObjBtn = startHelpButton, Selected = new CommandHandler(ModalClassViewObject_Per) }
                }, null));
            // End-number field, starting from AdoPer. Together with the start field it sets the
            // inclusive range that ModalClassViewObject_Focused loops over.
            modalClassViewObject.ctxList.Add(modalClassViewObject.lfAdd(StringTable.Get(-371539044), AdoPer, myLang.Translate(StringTable.Get(-371539011)), StringTable.Get(-371555410), 6, 0, StringTable.Get(-371539025),
                new ValidationHandler(modalClassViewObject.cuu), startLabel, endBox,
                new List<KeyBinding>
                {
                    new KeyBinding { Key = Key.F1, ObjBtn = endHelpButton, Selected = new CommandHandler(ModalClassViewObject_Ord) }
                }, null));
            // Called only after all four fields have been added, so the host initializes the
            // complete list.
            modalClassViewObject.lfInitialize();
        }

        /// <summary>
        /// Opens a modal information dialog whose only input is bound to startBox; its message is
        /// formatted with the current year and month. It always returns true, whatever the user
        /// does in the dialog.
        /// </summary>
        private bool ModalClassViewObject_Per()
        {
            string text = string.Format(StringTable.Get(-371539156), yearBox.Text, monthBox.Text);
            InputDialog dialog = new InputDialog(StringTable.Get(-371539202), new List<DialogField>
            {
                new DialogField { Caption = StringTable.Get(-371539011), InputBox = startBox }
            }, text, DialogKind.Information);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same as ModalClassViewObject_Per, except the dialog edits endBox.
        /// </summary>
        private bool ModalClassViewObject_Ord()
        {
            string text = string.Format(StringTable.Get(-371539156), yearBox.Text, monthBox.Text);
            InputDialog dialog = new InputDialog(StringTable.Get(-371539202), new List<DialogField>
            {
                new DialogField { Caption = StringTable.Get(-371539011), InputBox = endBox }
            }, text, DialogKind.Information);
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        private bool ModalClassViewObject_Klt()
        {
            // Fills the year's display name by looking up the year code in yearBox.
            yearNameBox.Text = myFile.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), yearBox.Text, StringTable.Get(-371555588), null);
            string name;
            // If the month is not found for this year, the month code is cleared rather than left
            // with a stale value.
            if (myFile.TryGetFieldByName(yearBox.Text, monthBox.Text, out name)) {
                monthNameBox.Text = name;
            } else {
                monthBox.Text = string.Empty;
            }
            // When a start number is present, AdoOrd from the constructor picks detailed or
            // summary mode; with no start number, detailed is the default.
            if (startBox.Text != string.Empty) {
                if (AdoOrd == StringTable.Get(-371539228)) {
                    detailedRadio.IsChecked = true;
                    summaryRadio.IsChecked = false;
                } else {
                    detailedRadio.IsChecked = false;
                    summaryRadio.IsChecked = true;
                }
            } else {
                detailedRadio.IsChecked = true;
                summaryRadio.IsChecked = false;
            }
            return true;
        }

        /// <summary>
        /// Produces the whole document for the entered range. It always returns false. Any
        /// exception is shown as an error message, and the finally block resets the wait cursor
        /// even if it was never set.
        /// </summary>
        private bool ModalClassViewObject_Focused()
        {
            try {
                MyQuery myQuery = myFile.OpenByIdWithTransaction(yearBox.Text, null);
                // Nothing is printed unless the year record opens; the record is then freed
                // whether or not printing ran.
                if (myQuery.Status) {
                    Mouse.OverrideCursor = Cursors.Wait;
                    Color black = Color.FromRgb(0, 0, 0);
                    // Detailed mode, when the radio is checked, changes the query flag, the title,
                    // several labels, the copy count setting and the copy color scheme.
                    bool yesOrd = detailedRadio.IsChecked == true;
                    // When this record flag matches the constant, amounts are rounded to whole
                    // numbers instead of two decimals.
                    bool Whole = myQuery.FieldGet(StringTable.Get(-371539219)) == StringTable.Get(-371548322);
                    bool yesGaz = myFile.SaveRecordFields(StringTable.Get(-371539233), null, null, null) == StringTable.Get(-371551224);
                    bool yesNum = myFile.SaveRecordFields(StringTable.Get(-371539250), null, null, null) == StringTable.Get(-371551224);
                    // Copies per number come from one of two settings, depending on the mode. If a
                    // setting converts to 0, the counting pass still runs for that number, but no
                    // form is drawn for it.
                    int copies = yesOrd
                        ? myList.ToInt(myFile.SaveRecordFields(StringTable.Get(-371539282), null, null, null))
                        : myList.ToInt(myFile.SaveRecordFields(StringTable.Get(-371539266), null, null, null));
                    // Both ends of the range are inclusive. If first is greater than last, no
                    // pages are produced, but the document is still finished and opened.
                    int first = myList.ToInt(startBox.Text);
                    int last = myList.ToInt(endBox.Text);
                    myQuery.FieldGet(StringTable.Get(-371549322));
                    NameText = yearNameBox.Text;
                    // The output path sits in the folder of the running executable, with a name
                    // derived from the year's display name.
                    string fil = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371539298), myList.ToFileName(NameText)));
                    string fon = myFile.SaveRecordFields(StringTable.Get(-371539334), null, null, null);
                    MyDateTime = DateTime.Now;
                    string sen = StringTable.Get(-371539347);
                    string separator = StringTable.Get(-371548739);
                    // The export name is built from the year name, a translated label, month,
                    // start and end numbers, an optional timestamp chosen by the secondary combo,
                    // and an extension taken from the lowercased primary combo value. That same
                    // combo also selects Export or Direct show mode.
                    pr = new PageWriter(this, myLang.Translate(StringTable.Get(-371532389)), ReportKind.Standard, FontUnit.Point, null, PageSetting.Default,
                        (string)optionsForm.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? ShowMode.Export : ShowMode.Direct,
                        ConfigCan.PageWidth, fil,
                        myList.ToFileName(NameText) + separator + myList.ToFileName(myLang.Translate(StringTable.Get(-371532415))) + separator + monthBox.Text + separator + startBox.Text + separator + endBox.Text +
                        ((string)optionsForm.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? separator + myList.FormatValue(DateTime.Now) : string.Empty) +
                        StringTable.Get(-371552548) + ((string)optionsForm.PrimaryCombo.SelectedValue).ToLower());

                    // Fonts are created only after pr exists, because CreateFont reads scaling and
                    // font data from it.
                    Vkf_Font01 = CreateFont(fon, true, 14);
                    Vkf_Font02 = CreateFont(fon, false, 11);
                    Vkf_Font03 = CreateFont(fon, true, 11);
                    Vkf_Font04 = CreateFont(fon, false, 7);

                    for (int i = first; i <= last; i++)
                    {
                        // The loop counter is formatted with width argument 6 before it is used as
                        // the number parameter.
                        string Nums = myList.FormatValue(i, 6);
                        MyQuery query = myConnect.AddQuery(sen, BuildParameters(Nums, yesOrd), true);
                        if (query.Status)
                        {
                            string title = yesOrd ? myLang.Translate(StringTable.Get(-371532485)) : myLang.Translate(StringTable.Get(-371532490));
                            double copyNo = query.FieldGetDouble(StringTable.Get(-371532500));
                            int itemCount = 0;
                            while (query.Status)
                            {
                                itemCount++;
                                query.Skip();
                            }
                            query.FreeQuery();
                            // The layout offset is reset for each number, so copy positions start
                            // fresh whatever the previous number left behind.
                            ConfigCan.Row = 999;
                            ConfigCan.StartRow(0);
                            for (int copy = 0; copy < copies; copy++)
                            {
                                query = myConnect.AddQuery(sen, BuildParameters(Nums, yesOrd), true);
                                string address = query.FieldGet(StringTable.Get(-371540030)).Trim() + StringTable.Get(-371548964) +
                                                 query.FieldGet(StringTable.Get(-371540044)).Trim() + StringTable.Get(-371548964) +
                                                 query.FieldGet(StringTable.Get(-371540058)).Trim();
                                // The copy number is incremented before use, so a stored value of
                                // 0 prints copies 1, 2, 3 and so on, and that number also picks
                                // the color.
                                copyNo++;

                                Color color;
                                // Colors vary only when yesGaz is set. In summary mode copies 1
                                // and 2 get their own colors; in detailed mode copies 1, 2 and 3
                                // do. Every other copy is printed in black.
                                if (!yesOrd)
                                {
                                    if (yesGaz)
                                    {
                                        if (copyNo == 1d)
                                            color = Color.FromRgb(0, 0, 255);
                                        else if (copyNo == 2d)
                                            color = Color.FromRgb(128, 0, 255);
                                        else
                                            color = black;
                                    }
                                    else
                                    {
                                        color = black;
                                    }
                                }
                                else if (yesGaz)
                                {
                                    if (copyNo == 1d)
                                        color = Color.FromRgb(128, 0, 64);
                                    else if (copyNo == 2d)
                                        color = Color.FromRgb(0, 128, 64);
                                    else if (copyNo == 3d)
                                        color = Color.FromRgb(255, 128, 0);
                                    else
                                        color = black;
                                }
                                else
                                {
                                    color = black;
                                }

                                // Even copies are placed at offset 0 and odd copies at half the
                                // page height. With PageHeight 270, copy 0 gives ((0 % 2) * 270) /
                                // 2 = 0 and copy 1 gives (1 * 270) / 2 = 135. The PageWriter's
                                // ResizerImage is called before each even copy, once for every
                                // pair.
                                ConfigCan.Row = copy % 2 * ConfigCan.PageHeight / 2;
                                if (copy % 2 == 0) pr.ResizerImage();
                                int width = ConfigCan.PageWidth;
                                // The item box grows by one line height for each result row beyond
                                // the first. For example, 3 rows give (3 - 1) * 5 = 10, so the
                                // item box spans 42 to 64 and the two lower boxes span 64 to 95,
                                // relative to Row.
                                int lines = (itemCount - 1) * ConfigCan.LineHeight;
                                pr.DrawRectangle(0d, 10 + ConfigCan.Row, width, 22 + ConfigCan.Row, black, 1);
                                pr.DrawRectangle(190d, 10 + ConfigCan.Row, width, 22 + ConfigCan.Row, black, 1);
                                pr.DrawRectangle(0d, 22 + ConfigCan.Row, width, 34 + ConfigCan.Row, black, 1);
                                pr.DrawRectangle(0d, 34 + ConfigCan.Row, width, 42 + ConfigCan.Row, black, 1);
                                pr.DrawRectangle(0d, 42 + ConfigCan.Row, width, 54 + lines + ConfigCan.Row, black, 1);
                                pr.DrawRectangle(0d, 54 + lines + ConfigCan.Row, width / 2, 85 + lines + ConfigCan.Row, black, 1);
                                pr.DrawRectangle(width / 2, 54 + lines + ConfigCan.Row, width, 85 + lines + ConfigCan.Row, black, 1);

                                int h = ConfigCan.LineHeight;
                                int row = ConfigCan.Row;
                                // Row and h are copied to locals because ConfigCan.Row is
                                // overwritten to row + 44 further down, before the items are
                                // printed.
                                PrintCell(0d, row, width, row + h * 2, title, Vkf_Font01, black, TextAlignment.Left);

                                string heading = myLang.Translate(StringTable.Get(-371532514));
                                // The header text is inserted only when the yesNum setting matches
                                // the constant.
                                if (yesNum)
                                    heading = heading + HeaderText + StringTable.Get(-371532532);
                                heading = heading + query.FieldGet(StringTable.Get(-371538980)) + StringTable.Get(-371532532) + query.FieldGet(StringTable.Get(-371539011));
                                PrintCell(130d, row, width, row + h, heading, Vkf_Font02, black, TextAlignment.Right);
                                // The copy number is printed centered in the small box at the
                                // right edge, between x = 190 and the page width.
                                PrintCell(190d, row + 11, width, row + 11 + h, copyNo.ToString(StringTable.Get(-371550286)), Vkf_Font01, black, TextAlignment.Center);

                                PrintCell(1d, row + 11, 45d, row + 11 + h, myLang.Translate(StringTable.Get(-371532556)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(48d, row + 11, 49d, row + 11 + h, StringTable.Get(-371549186), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(52d, row + 11, 190d, row + 11 + h, query.FieldGet(StringTable.Get(-371555588)), Vkf_Font02, color, TextAlignment.Left);

                                PrintCell(1d, row + 11 + h, 45d, row + 11 + h * 2, myLang.Translate(StringTable.Get(-371532574)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(48d, row + 11 + h, 49d, row + 11 + h * 2, StringTable.Get(-371549186), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(52d, row + 11 + h, 190d, row + 11 + h * 2, address, Vkf_Font02, color, TextAlignment.Left);

                                PrintCell(1d, row + 23, 45d, row + 23 + h, myLang.Translate(StringTable.Get(yesOrd ? -371532592 : -371532594)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(48d, row + 23, 49d, row + 23 + h, StringTable.Get(-371549186), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(52d, row + 23, 190d, row + 23 + h, query.FieldGet(StringTable.Get(-371532609)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(150d, row + 23, width - 1, row + 23 + h, myLang.Translate(StringTable.Get(yesOrd ? -371532639 : -371532644)), Vkf_Font02, color, TextAlignment.Right);

                                PrintCell(1d, row + 23 + h, 45d, row + 23 + h * 2, myLang.Translate(StringTable.Get(-371532661)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(48d, row + 23 + h, 49d, row + 23 + h * 2, StringTable.Get(-371549186), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(52d, row + 23 + h, 190d, row + 23 + h * 2, query.FieldGet(StringTable.Get(-371532697)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(150d, row + 23 + h, width - 1, row + 23 + h * 2, myList.FormatDate(query.FieldGetDate(StringTable.Get(-371532695))), Vkf_Font02, color, TextAlignment.Right);

                                PrintCell(1d, row + 36, 45d, row + 36 + h, myLang.Translate(StringTable.Get(yesOrd ? -371532709 : -371532745)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(170d, row + 36, width - 1, row + 36 + h, myLang.Translate(StringTable.Get(-371532765)), Vkf_Font02, color, TextAlignment.Right);

                                // Korrealt counts the lines printed under the item start at row +
                                // 44. With 3 rows, items land at 44, 49 and 54, the total at 59,
                                // the signature line at 64, and after skipping 5 lines the footer
                                // at 44 + 9 * 5 = 89.
                                int Korrealt = 0;
                                ConfigCan.Row = row + 44;
                                double SumUsed = 0d;
                                // The unit is read from the current row before the loop and used
                                // in the total line.
                                string unit = query.FieldGet(StringTable.Get(-371532784));
                                while (query.Status)
                                {
                                    double amount = query.FieldGetDouble(StringTable.Get(-371532798));
                                    // When the row's flag matches the constant, a second amount
                                    // field is added to the base amount before rounding.
                                    if (query.FieldGet(StringTable.Get(-371531788)) == StringTable.Get(-371548330))
                                        amount += query.FieldGetDouble(StringTable.Get(-371531802));
                                    // Rounds half away from zero: 2.5 becomes 3 in whole mode, and
                                    // 1.125 becomes 1.13 otherwise. The total adds up the rounded
                                    // values, not the raw ones.
                                    if (Whole)
                                        amount = Math.Round(amount, 0, MidpointRounding.AwayFromZero);
                                    else
                                        amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
                                    SumUsed += amount;

                                    int top = ConfigCan.Row + Korrealt * h;
                                    PrintCell(1d, top, 45d, top + h, query.FieldGet(StringTable.Get(-371531800)), Vkf_Font02, color, TextAlignment.Left);
                                    PrintCell(150d, top, width - 10, top + h, amount.ToString(StringTable.Get(-371549110)), Vkf_Font02, color, TextAlignment.Right);
                                    PrintCell(width - 9, top, width - 1, top + h, query.FieldGet(StringTable.Get(-371532784)), Vkf_Font02, color, TextAlignment.Left);

                                    Korrealt++;
                                    query.Skip();
                                }

                                int sumTop = ConfigCan.Row + Korrealt * h;
                                PrintCell(101d, sumTop, 150d, sumTop + h, myLang.Translate(StringTable.Get(-371531814)), Vkf_Font03, color, TextAlignment.Left);
                                PrintCell(150d, sumTop, width - 10, sumTop + h, SumUsed.ToString(StringTable.Get(-371549110)), Vkf_Font03, color, TextAlignment.Right);
                                PrintCell(width - 9, sumTop, width - 1, sumTop + h, unit, Vkf_Font03, color, TextAlignment.Left);
                                Korrealt++;

                                int signTop = ConfigCan.Row + Korrealt * h;
                                PrintCell(1d, signTop, 45d, signTop + h, myLang.Translate(StringTable.Get(yesOrd ? -371531827 : -371531868)), Vkf_Font02, color, TextAlignment.Left);
                                PrintCell(101d, signTop, 199d, signTop + h, myLang.Translate(StringTable.Get(-371531887)), Vkf_Font02, color, TextAlignment.Left);

                                // Four blank lines are left after the signature line for signing;
                                // the footer goes on the fifth.
                                Korrealt += 5;
                                int footTop = ConfigCan.Row + Korrealt * h;
                                PrintCell(1d, footTop, 99d, footTop + h, myLang.Translate(StringTable.Get(-371531895)), Vkf_Font02, color, TextAlignment.Center);
                                PrintCell(101d, footTop, 199d, footTop + h, myLang.Translate(StringTable.Get(-371531895)), Vkf_Font02, color, TextAlignment.Center);
                            }
                        }
                        // Frees the query reference left after the copy loop, or the failed first
                        // run if it returned no rows.
                        query.FreeQuery();
                    }
                    // After all numbers are processed, the PageWriter's finishDoc, finishPage and
                    // NewDoc are called in that order. The follow-up Pdf_ProgramDet call runs only
                    // when OpenProgramDet returns a positive value.
                    pr.finishDoc();
                    pr.finishPage();
                    pr.NewDoc();
                    if (pr.OpenProgramDet() > 0)
                        pr.Pdf_ProgramDet(false);
                }
                myQuery.FreeQuery();
            }
            catch (Exception err) {
                DialogHelper.ShowMessage(this, myLang.Translate(StringTable.Get(-371548216)), err.Message, MessageKind.Error);
            }
            finally {
                Mouse.OverrideCursor = null;
            }
            return false;
        }
        #endregion
    }
}
