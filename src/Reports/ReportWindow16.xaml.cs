/*
 * Builds a printable report window: a small form collects a code, a start and end value and a
 * from/to range, and saving the form runs a grouped query and renders it page by page into a
 * document file. Each constructor seeds a shared ReportLayout (row cursor, line height, page size)
 * and loads the XAML controls. SetupFields then registers five input fields with a BindingHost
 * whose initialize callback is LoadTitle and whose save callback is PrintReport. PrintReport
 * creates a fresh PageWriter, styles and column headings, walks the main query in runs of
 * consecutive rows with equal group code, then prints a signed summary from a second query.
 * WritePageHeader is handed to the PageWriter as a callback and advances the page number kept in
 * the same layout, so the layout's Row and page counter are the state all drawing steps share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

namespace Reports
{
	public sealed partial class ReportWindow16 : BaseWindow
	{
		/// <summary>
		/// Opens the window owned by the application's main window and keeps firstCode, secondCode
		/// and mode. The window shows itself at the end, so callers do not call Show.
		/// </summary>
		public ReportWindow16(string firstCode, string secondCode, string thirdCode, string fourthCode, int mode)
		{
			this.formatter = new Formatter();
			this.codeValidator = new CodeValidator();
			// The connection comes from a stored setting through a hard cast, so a setting of
			// another type throws InvalidCastException here, before any control exists.
			this.connection = (MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));
			this.firstCode = string.Empty;
			this.secondCode = string.Empty;
			this.extraCode = string.Empty;
			// The localizer is built from a second string setting, and every caption and message
			// in this window goes through its Translate.
			this.localizer = new Localizer((string)Formatter.GetSetting(StringTable.Get(-371555386)));
			this.queryService = new QueryService();
			// Row starts at 999, far below the printable area, so the first break check (999 > 270
			// − 2 × 4 = 262) starts a new page before anything is drawn. PrintReport resets the
			// same values before each print.
			this.layout = new ReportLayout
			{
				Row = 999
			};
			// Line height 4 is the step for every row advance. Width 195 and height 270 bound the
			// page, and the right-most columns end at 194, one unit inside the width.
			this.layout.SetLineHeight(4);
			this.layout.SetWidth(195);
			this.layout.SetHeight(270);
			// Page number 0 so that WritePageHeader's first increment gives page 1.
			this.layout.SetPageNumber(0);
			this.initialCode = string.Empty;
			// InitializeComponent must run before SetupFields, which binds the named XAML
			// controls; until it runs those fields are still null.
			this.InitializeComponent();
			base.Owner = Application.Current.MainWindow;
			// The caller's values replace the empty defaults assigned above.
			this.firstCode = firstCode;
			this.secondCode = secondCode;
			this.mode = mode;
			this.SetupFields();
			base.Show();
		}

		/// <summary>
		/// Opens the window under a caller-supplied owner with a starting code, and that code
		/// becomes the initial value of the first form field in SetupFields. Here Owner is set
		/// before InitializeComponent, the reverse of the other constructor.
		/// </summary>
		public ReportWindow16(Window owner, string initialCode)
		{
			this.formatter = new Formatter();
			this.codeValidator = new CodeValidator();
			this.connection = (MyConnect)Formatter.GetSetting(StringTable.Get(-371555370));
			this.firstCode = string.Empty;
			this.secondCode = string.Empty;
			this.extraCode = string.Empty;
			this.localizer = new Localizer((string)Formatter.GetSetting(StringTable.Get(-371555386)));
			this.queryService = new QueryService();
			this.layout = new ReportLayout
			{
				Row = 999
			};
			this.layout.SetLineHeight(4);
			this.layout.SetWidth(195);
			this.layout.SetHeight(270);
			this.layout.SetPageNumber(0);
			// initialCode is readonly, so only a constructor can assign it; the empty value is
			// replaced on the next line.
			this.initialCode = string.Empty;
			this.initialCode = initialCode;
			base.Owner = owner;
			this.InitializeComponent();
			this.SetupFields();
			base.Show();
		}

		/// <summary>
		/// Static entry point taking a calculation context. The owner is the context's parent
		/// window, or null. The starting code is read from the context's record under a fixed key
		/// when a record exists, otherwise taken from the context's Argument, and is null when
		/// there is no context at all. The window shows itself from its constructor, so the
		/// instance is not kept and the method returns an empty string in every case.
		/// </summary>
		public static string OpenReport(CalculationContext request)
		{
			new ReportWindow16((!ReferenceEquals(request, null)) ? request.ParentWindow : null, (!ReferenceEquals(request, null) && !ReferenceEquals(request.Record, null)) ? request.Record.GetValue(StringTable.Get(-371555574)) : ((!ReferenceEquals(request, null)) ? request.Argument : null));
			return string.Empty;
		}

		private void SetupFields()
		{
			// reportHeader is fetched once per window. Each print later uses it as the layout
			// header, and it is the prefix of the default values of the from and to fields.
			this.reportHeader = this.queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
			// The host drives the form. It calls LoadTitle as its initialize callback and
			// PrintReport as its save callback, and reports through toolbarPanel with printButton
			// as its action button.
			this.bindingHost = new BindingHost(this)
			{
				Title = string.Empty,
				OwnerWindow = this,
				InitializeHandler = new InitializeCallback(this.LoadTitle),
				Mode = EditMode.Report,
				SaveHandler = new SaveCallback(this.PrintReport),
				StatusBar = this.toolbarPanel,
				ActionButton = this.printButton
			};
			// First field: edited in titleTextBox, starting from initialCode and checked through
			// RunReportProcedure, with resultTextBox as the box that shows its looked-up text. F1
			// on it goes to fetchButton and the host's details dialog.
			this.bindingHost.Fields.Add(this.bindingHost.CreateField(StringTable.Get(-371555396), this.initialCode, this.localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(this.bindingHost.RunReportProcedure), this.titleLabel, this.titleTextBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					ShortcutKey = Key.F1,
					Target = this.fetchButton,
					Command = new CommandHandler(this.bindingHost.ShowDetailsDialog)
				}
			}, this.resultTextBox));
			// The start and end fields share startDateLabel and the cuv validator. Each gets its
			// own default text and its own F1 target and dialog.
			this.bindingHost.Fields.Add(this.bindingHost.CreateField(StringTable.Get(-371588736), StringTable.Get(-371548398), this.localizer.Translate(StringTable.Get(-371588740)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.bindingHost.cuv), this.startDateLabel, this.startDateBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					ShortcutKey = Key.F1,
					Target = this.startPickButton,
					Command = new CommandHandler(this.bindingHost.ShowViewDialog)
				}
			}, null));
			this.bindingHost.Fields.Add(this.bindingHost.CreateField(StringTable.Get(-371588754), StringTable.Get(-371548464), this.localizer.Translate(StringTable.Get(-371588740)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.bindingHost.cuv), this.startDateLabel, this.endDateBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					ShortcutKey = Key.F1,
					Target = this.endPickButton,
					Command = new CommandHandler(this.bindingHost.ShowPreviewDialog)
				}
			}, null));
			// The from and to fields both hang off fromLabel and use the cuw validator. Their
			// defaults are reportHeader plus a fixed suffix, a different suffix for each.
			this.bindingHost.Fields.Add(this.bindingHost.CreateField(StringTable.Get(-371588772), this.reportHeader + StringTable.Get(-371588792), this.localizer.Translate(StringTable.Get(-371588802)), StringTable.Get(-371588832), 7, 0, StringTable.Get(-371588824), new ValidationHandler(this.bindingHost.cuw), this.fromLabel, this.fromBox, null, null));
			this.bindingHost.Fields.Add(this.bindingHost.CreateField(StringTable.Get(-371588847), this.reportHeader + StringTable.Get(-371588849), this.localizer.Translate(StringTable.Get(-371588802)), StringTable.Get(-371588832), 7, 0, StringTable.Get(-371588824), new ValidationHandler(this.bindingHost.cuw), this.fromLabel, this.toBox, null, null));
			// Activate runs only after all five fields are added, so the host receives the full
			// field list.
			this.bindingHost.Activate();
		}

		/// <summary>
		/// Looks up the display text for the code in titleTextBox through the query service and
		/// puts it in resultTextBox. PrintReport later uses that text as the report's title name.
		/// Always returns true.
		/// </summary>
		private bool LoadTitle()
		{
			this.resultTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.titleTextBox.Text, StringTable.Get(-371555588), null);
			return true;
		}

		/// <summary>
		/// Renders the report for the current form values. The main query's rows are grouped by a
		/// code field. In detail mode each group prints one heading and one line per row, and every
		/// group prints one totals line. A second query then prints a signed summary. The file is
		/// saved and opened only when the main query returns rows; otherwise a message is shown.
		/// Any exception is logged and shown in a dialog, and the wait cursor is cleared in every
		/// case.
		/// </summary>
		private bool PrintReport()
		{
			try
			{
				// All inputs are read as plain text from the boxes. Nothing is parsed here, and
				// the queries receive the strings as they stand.
				string titleCode = this.titleTextBox.Text;
				string fromValue = this.fromBox.Text;
				string toValue = this.toBox.Text;
				string startValue = this.startDateBox.Text;
				string endValue = this.endDateBox.Text;
				string mainQuery = StringTable.Get(-371588875);
				string summaryQuery = StringTable.Get(-371589049);
				string totalsFilter = StringTable.Get(-371588286);
				// IsChecked is a nullable bool, so an indeterminate (null) box counts as unchecked
				// for all three options.
				bool showDetails = this.detailCheckBox.IsChecked.GetValueOrDefault() == true && this.detailCheckBox.IsChecked != null;
				bool totalsChecked = this.totalsCheckBox.IsChecked.GetValueOrDefault() == true && this.totalsCheckBox.IsChecked != null;
				bool sortChecked = this.sortCheckBox.IsChecked.GetValueOrDefault() == true && this.sortCheckBox.IsChecked != null;
				// titleName is whatever LoadTitle last put in resultTextBox, so retyping the code
				// without a refresh keeps the older name.
				this.titleName = this.resultTextBox.Text;
				// The output file goes in the folder of the running executable. Its name comes
				// from a fixed format string joined with the translated report name converted by
				// ToFileName, and the converted title name is the format argument.
				string filePath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371532021) + this.formatter.ToFileName(this.localizer.Translate(StringTable.Get(-371588318))), this.formatter.ToFileName(this.titleName)));
				// printedAt is stamped here and again once the query has rows, so the layout
				// footer date comes from the later stamp.
				this.printedAt = DateTime.Now;
				// mainQuery is a format template. The totals filter is spliced into its
				// placeholder only when the totals box is checked; otherwise an empty string goes
				// in.
				string query = string.Format(mainQuery, (totalsChecked ? totalsFilter : string.Empty));
				// Five parameters are added in the fixed order title, from, to, start, end. The
				// summary query further down gets an identical list built the same way.
				List<QueryParameter> parameters = new List<QueryParameter>();
				QueryParameter titleParameter = new QueryParameter();
				titleParameter.SetName(StringTable.Get(-371588322));
				titleParameter.SetValue(titleCode);
				parameters.Add(titleParameter);
				QueryParameter fromParameter = new QueryParameter();
				fromParameter.SetName(StringTable.Get(-371588352));
				fromParameter.SetValue(fromValue);
				parameters.Add(fromParameter);
				QueryParameter toParameter = new QueryParameter();
				toParameter.SetName(StringTable.Get(-371588352));
				toParameter.SetValue(toValue);
				parameters.Add(toParameter);
				QueryParameter startParameter = new QueryParameter();
				startParameter.SetName(StringTable.Get(-371588740));
				startParameter.SetValue(startValue);
				parameters.Add(startParameter);
				QueryParameter endParameter = new QueryParameter();
				endParameter.SetName(StringTable.Get(-371588740));
				endParameter.SetValue(endValue);
				parameters.Add(endParameter);
				MyQuery myQuery = this.connection.AddQuery(query, parameters, true);
				// Status is true while the query has a current row. Here it gates the whole
				// report, and below it drives the loops together with Skip.
				if (myQuery.Status)
				{
					// The wait cursor is set only once there is something to render. The finally
					// block clears it on every exit, exceptions included.
					Mouse.OverrideCursor = Cursors.Wait;
					this.localizer.Translate(StringTable.Get(-371588318));
					string fontName = this.queryService.SaveRecordFields(StringTable.Get(-371588366), null, null, null);
					// One number format serves every amount printed in this report, chosen by the
					// sort check box.
					string numberFormat = sortChecked ? StringTable.Get(-371550286) : StringTable.Get(-371588379);
					// A new writer is created for each print. The paper is A4 when the primary
					// combo's value equals a fixed string, otherwise A5, and the layout width
					// (195) is the drawing width. The document name joins the converted title and
					// report name, the from and to values with a fixed string removed, and a
					// timestamp when the secondary combo matches another fixed string, all split
					// by one separator. It ends with a fixed string and the lowercased primary
					// combo value. A null primary combo value throws in ToLower and lands in the
					// catch block.
					this.pageWriter = new PageWriter(this, this.localizer.Translate(StringTable.Get(-371588318)), ReportKind.Standard, FontUnit.Millimeter, new Action(this.WritePageHeader), PageSetting.Custom, (string)this.optionsPanel.PrimaryCombo.SelectedValue == StringTable.Get(-371548732) ? ShowMode.A4 : ShowMode.A5, this.layout.GetWidth(), filePath, string.Concat(new string[]
					{
						this.formatter.ToFileName(this.titleName),
						StringTable.Get(-371548739),
						this.formatter.ToFileName(this.localizer.Translate(StringTable.Get(-371588318))),
						StringTable.Get(-371548739),
						fromValue.Replace(StringTable.Get(-371552548), string.Empty),
						StringTable.Get(-371548739),
						toValue.Replace(StringTable.Get(-371552548), string.Empty),
						((string)this.optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763)) ? (StringTable.Get(-371548739) + this.formatter.FormatTimestamp(DateTime.Now)) : string.Empty,
						StringTable.Get(-371552548),
						((string)this.optionsPanel.PrimaryCombo.SelectedValue).ToLower()
					}));
					// Four styles share one font name: title 14 bold, text 7 regular, bold 7 bold
					// and note 7 regular. Sizes go through ScaleSize and fonts through LoadFont of
					// the new writer, so the styles must be built after it and are rebuilt on each
					// print.
					TextStyle titleFont = new TextStyle();
					titleFont.Name = fontName;
					titleFont.Family = new FontFamily(fontName);
					titleFont.SetBold(true);
					titleFont.SetItalic(false);
					titleFont.SetUnderline(false);
					titleFont.Size = this.pageWriter.ScaleSize(14);
					titleFont.Font = this.pageWriter.LoadFont(fontName, false, true, false);
					this.titleStyle = titleFont;
					TextStyle textFont = new TextStyle();
					textFont.Name = fontName;
					textFont.Family = new FontFamily(fontName);
					textFont.SetBold(false);
					textFont.SetItalic(false);
					textFont.SetUnderline(false);
					textFont.Size = this.pageWriter.ScaleSize(7);
					textFont.Font = this.pageWriter.LoadFont(fontName, false, false, false);
					this.textStyle = textFont;
					TextStyle boldFont = new TextStyle();
					boldFont.Name = fontName;
					boldFont.Family = new FontFamily(fontName);
					boldFont.SetBold(true);
					boldFont.SetItalic(false);
					boldFont.SetUnderline(false);
					boldFont.Size = this.pageWriter.ScaleSize(7);
					boldFont.Font = this.pageWriter.LoadFont(fontName, false, true, false);
					this.boldStyle = boldFont;
					TextStyle noteFont = new TextStyle();
					noteFont.Name = fontName;
					noteFont.Family = new FontFamily(fontName);
					noteFont.SetBold(false);
					noteFont.SetItalic(false);
					noteFont.SetUnderline(false);
					noteFont.Size = this.pageWriter.ScaleSize(7);
					noteFont.Font = this.pageWriter.LoadFont(fontName, false, false, false);
					this.noteStyle = noteFont;
					this.printedAt = DateTime.Now;
					// Each print gets fresh page state. Row 999 forces a new page at the first
					// break check, and page number 0 makes WritePageHeader's first increment give
					// page 1, even when the window prints a second time.
					this.layout.Row = 999;
					this.layout.SetPageNumber(0);
					// The title is two translated parts joined by a separator; the header is
					// reportHeader and the company line is the title name. WritePageHeader
					// replaces the date footer set here with the page-number text.
					this.layout.SetTitle(this.localizer.Translate(StringTable.Get(-371588374)) + StringTable.Get(-371551719) + this.localizer.Translate(StringTable.Get(-371588318)));
					this.layout.SetHeader(this.reportHeader);
					this.layout.SetCompany(this.titleName);
					this.layout.SetNote(string.Empty);
					this.layout.SetFooter(this.formatter.FormatDate(this.printedAt));
					this.layout.TitleStyle = this.titleStyle;
					this.layout.HeaderStyle = this.boldStyle;
					this.layout.BodyStyle = this.noteStyle;
					// Each print starts a new empty column list, so headings from an earlier print
					// do not pile up. Both branches below fill it through GetColumns.
					this.layout.SetColumns(new List<ColumnDefinition>());
					// Detail mode has ten heading columns tiling 1 to 194 with one-unit gaps,
					// matching the cells written per row below. Summary mode keeps four of them: a
					// wide first column 1–69 and the amount columns 115–130, 165–179 and 180–194.
					// Group totals therefore line up under the same headings in both modes.
					if (showDetails)
					{
						List<ColumnDefinition> columns = this.layout.GetColumns();
						ColumnDefinition column = new ColumnDefinition();
						column.Left = 1.0;
						column.SetRight(12.0);
						column.Desc = this.localizer.Translate(StringTable.Get(-371588802));
						column.SetAlignment(TextAlignment.Left);
						column.Style = this.textStyle;
						columns.Add(column);
						List<ColumnDefinition> columns2 = this.layout.GetColumns();
						ColumnDefinition column2 = new ColumnDefinition();
						column2.Left = 13.0;
						column2.SetRight(25.0);
						column2.Desc = this.localizer.Translate(StringTable.Get(-371588400));
						column2.SetAlignment(TextAlignment.Left);
						column2.Style = this.textStyle;
						columns2.Add(column2);
						List<ColumnDefinition> columns3 = this.layout.GetColumns();
						ColumnDefinition column3 = new ColumnDefinition();
						column3.Left = 26.0;
						column3.SetRight(43.0);
						column3.Desc = this.localizer.Translate(StringTable.Get(-371588416));
						column3.SetAlignment(TextAlignment.Left);
						column3.Style = this.textStyle;
						columns3.Add(column3);
						List<ColumnDefinition> columns4 = this.layout.GetColumns();
						ColumnDefinition column4 = new ColumnDefinition();
						column4.Left = 44.0;
						column4.SetRight(69.0);
						column4.Desc = this.localizer.Translate(StringTable.Get(-371588432));
						column4.SetAlignment(TextAlignment.Left);
						column4.Style = this.textStyle;
						columns4.Add(column4);
						List<ColumnDefinition> columns5 = this.layout.GetColumns();
						ColumnDefinition column5 = new ColumnDefinition();
						column5.Left = 70.0;
						column5.SetRight(114.0);
						column5.Desc = this.localizer.Translate(StringTable.Get(-371588448));
						column5.SetAlignment(TextAlignment.Left);
						column5.Style = this.textStyle;
						columns5.Add(column5);
						List<ColumnDefinition> columns6 = this.layout.GetColumns();
						ColumnDefinition column6 = new ColumnDefinition();
						column6.Left = 115.0;
						column6.SetRight(130.0);
						column6.Desc = this.localizer.Translate(StringTable.Get(-371588450));
						column6.SetAlignment(TextAlignment.Right);
						column6.Style = this.textStyle;
						columns6.Add(column6);
						List<ColumnDefinition> columns7 = this.layout.GetColumns();
						ColumnDefinition column7 = new ColumnDefinition();
						column7.Left = 131.0;
						column7.SetRight(138.0);
						column7.Desc = this.localizer.Translate(StringTable.Get(-371588466));
						column7.SetAlignment(TextAlignment.Left);
						column7.Style = this.textStyle;
						columns7.Add(column7);
						List<ColumnDefinition> columns8 = this.layout.GetColumns();
						ColumnDefinition column8 = new ColumnDefinition();
						column8.Left = 139.0;
						column8.SetRight(164.0);
						column8.Desc = this.localizer.Translate(StringTable.Get(-371588496));
						column8.SetAlignment(TextAlignment.Left);
						column8.Style = this.textStyle;
						columns8.Add(column8);
						List<ColumnDefinition> columns9 = this.layout.GetColumns();
						ColumnDefinition column9 = new ColumnDefinition();
						column9.Left = 165.0;
						column9.SetRight(179.0);
						column9.Desc = this.localizer.Translate(StringTable.Get(-371588509));
						column9.SetAlignment(TextAlignment.Right);
						column9.Style = this.textStyle;
						columns9.Add(column9);
						List<ColumnDefinition> columns10 = this.layout.GetColumns();
						ColumnDefinition column10 = new ColumnDefinition();
						column10.Left = 180.0;
						column10.SetRight(194.0);
						column10.Desc = this.localizer.Translate(StringTable.Get(-371588528));
						column10.SetAlignment(TextAlignment.Right);
						column10.Style = this.textStyle;
						columns10.Add(column10);
					}
					else
					{
						List<ColumnDefinition> columns11 = this.layout.GetColumns();
						ColumnDefinition column11 = new ColumnDefinition();
						column11.Left = 1.0;
						column11.SetRight(69.0);
						column11.Desc = this.localizer.Translate(StringTable.Get(-371588496));
						column11.SetAlignment(TextAlignment.Left);
						column11.Style = this.textStyle;
						columns11.Add(column11);
						List<ColumnDefinition> columns12 = this.layout.GetColumns();
						ColumnDefinition column12 = new ColumnDefinition();
						column12.Left = 115.0;
						column12.SetRight(130.0);
						column12.Desc = this.localizer.Translate(StringTable.Get(-371588450));
						column12.SetAlignment(TextAlignment.Right);
						column12.Style = this.textStyle;
						columns12.Add(column12);
						List<ColumnDefinition> columns13 = this.layout.GetColumns();
						ColumnDefinition column13 = new ColumnDefinition();
						column13.Left = 165.0;
						column13.SetRight(179.0);
						column13.Desc = this.localizer.Translate(StringTable.Get(-371588509));
						column13.SetAlignment(TextAlignment.Right);
						column13.Style = this.textStyle;
						columns13.Add(column13);
						List<ColumnDefinition> columns14 = this.layout.GetColumns();
						ColumnDefinition column14 = new ColumnDefinition();
						column14.Left = 180.0;
						column14.SetRight(194.0);
						column14.Desc = this.localizer.Translate(StringTable.Get(-371588528));
						column14.SetAlignment(TextAlignment.Right);
						column14.Style = this.textStyle;
						columns14.Add(column14);
					}
					// Summary rows are rebuilt for each print. The first is a centred period line
					// spanning 1 to width − 1 = 194 in note style.
					this.layout.SetLineCount(0);
					this.layout.SetRows(new List<SummaryRow>());
					List<SummaryRow> rows = this.layout.GetRows();
					SummaryRow periodRow = new SummaryRow();
					// The translated template receives from, to, start and end as its format
					// arguments 0 to 3.
					periodRow.Desc = string.Format(this.localizer.Translate(StringTable.Get(-371588543)), new object[]
					{
						fromValue,
						toValue,
						startValue,
						endValue
					});
					periodRow.SetAlignment(TextAlignment.Center);
					periodRow.Left = 1.0;
					periodRow.SetRight((double)(this.layout.GetWidth() - 1));
					periodRow.Style = this.noteStyle;
					int lineIndex = this.layout.GetLineCount();
					this.layout.SetLineCount(lineIndex + 1);
					periodRow.SetLine(lineIndex);
					rows.Add(periodRow);
					// Outer loop, one pass per group. A group is the run of consecutive rows with
					// the same value in the group-code field, so the query's row order decides the
					// groups. Rows with an equal code that are not adjacent become separate groups
					// with separate totals.
					while (myQuery.Status)
					{
						string groupCode = myQuery.FieldGet(StringTable.Get(-371588740));
						string groupName = myQuery.FieldGet(StringTable.Get(-371588557));
						// This page-break rule runs before each row and heading: break when Row
						// exceeds height − 2 × line height = 270 − 8 = 262. Row moves in steps of
						// 4, so a line at Row 260 still prints and the next one, at 264, triggers
						// a break.
						if (this.layout.Row > this.layout.GetHeight() - this.layout.GetLineHeight() * 2)
						{
							this.pageWriter.NewPage();
						}
						// Detail mode prints a bold group heading (a label, the code at 13–30 and
						// the name at 31–90) and moves down one line. Summary mode goes straight
						// to the rows' totals.
						if (showDetails)
						{
							CellBox cell = new CellBox();
							cell.Left = 1.0;
							cell.Top = (double)this.layout.Row;
							cell.SetRight(12.0);
							cell.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell, this.localizer.Translate(StringTable.Get(-371588571)) + StringTable.Get(-371549647), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
							CellBox cell2 = new CellBox();
							cell2.Left = 13.0;
							cell2.Top = (double)this.layout.Row;
							cell2.SetRight(30.0);
							cell2.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell2, groupCode, this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
							CellBox cell3 = new CellBox();
							cell3.Left = 31.0;
							cell3.Top = (double)this.layout.Row;
							cell3.SetRight(90.0);
							cell3.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell3, groupName, this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
							this.layout.Row += this.layout.GetLineHeight();
						}
						// The group accumulators start at zero for each group.
						double groupNet = 0.0;
						double groupTax = 0.0;
						double groupGross = 0.0;
						// Status is tested first, so FieldGet is not reached once the rows run
						// out. The loop stops at the first row whose group code differs, leaving
						// that row current for the outer loop.
						while (myQuery.Status && groupCode == myQuery.FieldGet(StringTable.Get(-371588740)))
						{
							if (this.layout.Row > this.layout.GetHeight() - this.layout.GetLineHeight() * 2)
							{
								this.pageWriter.NewPage();
							}
							// lineTax is the amount field divided by 100 times a second field, and
							// lineGross is amount plus tax. Amount 200 with 21 gives tax 200 / 100
							// × 21 = 42 and gross 242.
							double lineGross = myQuery.FieldGetDouble(StringTable.Get(-371588590));
							double lineTax = myQuery.FieldGetDouble(StringTable.Get(-371588590)) / 100.0 * myQuery.FieldGetDouble(StringTable.Get(-371588604));
							lineGross += lineTax;
							if (showDetails)
							{
								CellBox cell4 = new CellBox();
								cell4.Left = 1.0;
								cell4.Top = (double)this.layout.Row;
								cell4.SetRight(12.0);
								cell4.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
								this.pageWriter.WriteText(cell4, myQuery.FieldGet(StringTable.Get(-371588352)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								CellBox cell5 = new CellBox();
								cell5.Left = 13.0;
								cell5.Top = (double)this.layout.Row;
								cell5.SetRight(25.0);
								cell5.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
								this.pageWriter.WriteText(cell5, myQuery.FieldGet(StringTable.Get(-371581450)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								CellBox cell6 = new CellBox();
								cell6.Left = 26.0;
								cell6.Top = (double)this.layout.Row;
								cell6.SetRight(43.0);
								cell6.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
								this.pageWriter.WriteText(cell6, this.formatter.FormatDate(myQuery.FieldGetDate(StringTable.Get(-371581448))), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								CellBox cell7 = new CellBox();
								cell7.Left = 44.0;
								cell7.Top = (double)this.layout.Row;
								cell7.SetRight(69.0);
								cell7.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
								this.pageWriter.WriteText(cell7, myQuery.FieldGet(StringTable.Get(-371581462)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								CellBox cell8 = new CellBox();
								cell8.Left = 70.0;
								cell8.Top = (double)this.layout.Row;
								cell8.SetRight(114.0);
								cell8.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
								this.pageWriter.WriteText(cell8, myQuery.FieldGet(StringTable.Get(-371581476)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
								CellBox cell9 = new CellBox();
								cell9.Left = 115.0;
								cell9.Top = (double)this.layout.Row;
								cell9.SetRight(130.0);
								cell9.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
								// The amount column prints the field as read, not lineGross.
								this.pageWriter.WriteText(cell9, myQuery.FieldGetDouble(StringTable.Get(-371588590)).ToString(numberFormat), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
								// The code, description and tax cells (131–138, 139–164, 165–179)
								// are drawn only when the code field is non-blank. The gross cell
								// is drawn either way.
								if (myQuery.FieldGet(StringTable.Get(-371581490)).Trim() != string.Empty)
								{
									CellBox cell10 = new CellBox();
									cell10.Left = 131.0;
									cell10.Top = (double)this.layout.Row;
									cell10.SetRight(138.0);
									cell10.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
									this.pageWriter.WriteText(cell10, myQuery.FieldGet(StringTable.Get(-371581490)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
									CellBox cell11 = new CellBox();
									cell11.Left = 139.0;
									cell11.Top = (double)this.layout.Row;
									cell11.SetRight(164.0);
									cell11.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
									// The description is cut to its first 30 characters, so a
									// 45-character text prints only its first 30.
									this.pageWriter.WriteText(cell11, (myQuery.FieldGet(StringTable.Get(-371551662)).Length > 30) ? myQuery.FieldGet(StringTable.Get(-371551662)).Substring(0, 30) : myQuery.FieldGet(StringTable.Get(-371551662)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
									CellBox cell12 = new CellBox();
									cell12.Left = 165.0;
									cell12.Top = (double)this.layout.Row;
									cell12.SetRight(179.0);
									cell12.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
									this.pageWriter.WriteText(cell12, lineTax.ToString(numberFormat), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
								}
								CellBox cell13 = new CellBox();
								cell13.Left = 180.0;
								cell13.Top = (double)this.layout.Row;
								cell13.SetRight(194.0);
								cell13.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
								this.pageWriter.WriteText(cell13, lineGross.ToString(numberFormat), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
								this.layout.Row += this.layout.GetLineHeight();
							}
							// Net adds each row's amount, and tax adds lineTax only for rows with
							// a non-blank code field. Gross adds lineGross, which already contains
							// lineTax, for every row. Two rows of amount 100 with 10 in the rate
							// field, one coded and one blank, give net 200, tax 10 and gross 220.
							groupNet += myQuery.FieldGetDouble(StringTable.Get(-371588590));
							if (myQuery.FieldGet(StringTable.Get(-371581490)).Trim() != string.Empty)
							{
								groupTax += lineTax;
							}
							groupGross += lineGross;
							// Skip moves to the next row; without it the inner loop would never
							// end.
							myQuery.Skip();
						}
						// The totals line is the group name with a separator, a translated label
						// and a suffix, then net, tax and gross, all bold and at the summary-mode
						// column positions.
						groupName = groupName + StringTable.Get(-371548739) + this.localizer.Translate(StringTable.Get(-371581520)) + StringTable.Get(-371549647);
						CellBox cell14 = new CellBox();
						cell14.Left = 1.0;
						cell14.Top = (double)this.layout.Row;
						cell14.SetRight(69.0);
						cell14.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell14, groupName, this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
						CellBox cell15 = new CellBox();
						cell15.Left = 115.0;
						cell15.Top = (double)this.layout.Row;
						cell15.SetRight(130.0);
						cell15.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell15, groupNet.ToString(numberFormat), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
						// A zero tax total leaves the tax cell empty rather than printing 0.
						if (groupTax != 0.0)
						{
							CellBox cell16 = new CellBox();
							cell16.Left = 165.0;
							cell16.Top = (double)this.layout.Row;
							cell16.SetRight(179.0);
							cell16.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell16, groupTax.ToString(numberFormat), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
						}
						CellBox cell17 = new CellBox();
						cell17.Left = 180.0;
						cell17.Top = (double)this.layout.Row;
						cell17.SetRight(194.0);
						cell17.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell17, groupGross.ToString(numberFormat), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
						// Detail mode leaves a blank line after each totals line (two steps of 4).
						// Summary mode moves down one line, so totals lines stack directly.
						if (showDetails)
						{
							this.layout.Row += this.layout.GetLineHeight();
						}
						this.layout.Row += this.layout.GetLineHeight();
					}
					// The summary query is used as it stands, without the totals-filter formatting
					// applied to the main query, but it gets the same five parameters.
					List<QueryParameter> summaryParameters = new List<QueryParameter>();
					QueryParameter summaryTitleParameter = new QueryParameter();
					summaryTitleParameter.SetName(StringTable.Get(-371588322));
					summaryTitleParameter.SetValue(titleCode);
					summaryParameters.Add(summaryTitleParameter);
					QueryParameter summaryFromParameter = new QueryParameter();
					summaryFromParameter.SetName(StringTable.Get(-371588352));
					summaryFromParameter.SetValue(fromValue);
					summaryParameters.Add(summaryFromParameter);
					QueryParameter summaryToParameter = new QueryParameter();
					summaryToParameter.SetName(StringTable.Get(-371588352));
					summaryToParameter.SetValue(toValue);
					summaryParameters.Add(summaryToParameter);
					QueryParameter summaryStartParameter = new QueryParameter();
					summaryStartParameter.SetName(StringTable.Get(-371588740));
					summaryStartParameter.SetValue(startValue);
					summaryParameters.Add(summaryStartParameter);
					QueryParameter summaryEndParameter = new QueryParameter();
					summaryEndParameter.SetName(StringTable.Get(-371588740));
					summaryEndParameter.SetValue(endValue);
					summaryParameters.Add(summaryEndParameter);
					MyQuery myQuery2 = this.connection.AddQuery(summaryQuery, summaryParameters, true);
					// The summary block, heading included, is printed only when the second query
					// has rows.
					if (myQuery2.Status)
					{
						// Signed running totals: rows whose sign field matches the fixed value
						// add, and all others subtract.
						double secondTotal = 0.0;
						double firstTotal = 0.0;
						// A single break check covers the heading, which is drawn as five bold
						// captions.
						if (this.layout.Row > this.layout.GetHeight() - this.layout.GetLineHeight() * 2)
						{
							this.pageWriter.NewPage();
						}
						CellBox cell18 = new CellBox();
						cell18.Left = 1.0;
						cell18.Top = (double)this.layout.Row;
						cell18.SetRight(20.0);
						cell18.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell18, this.localizer.Translate(StringTable.Get(-371588466)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
						CellBox cell19 = new CellBox();
						cell19.Left = 21.0;
						cell19.Top = (double)this.layout.Row;
						cell19.SetRight(50.0);
						cell19.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell19, this.localizer.Translate(StringTable.Get(-371588496)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
						CellBox cell20 = new CellBox();
						cell20.Left = 51.0;
						cell20.Top = (double)this.layout.Row;
						cell20.SetRight(56.0);
						cell20.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell20, StringTable.Get(-371581533), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
						CellBox cell21 = new CellBox();
						cell21.Left = 57.0;
						cell21.Top = (double)this.layout.Row;
						cell21.SetRight(80.0);
						cell21.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell21, this.localizer.Translate(StringTable.Get(-371581527)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
						CellBox cell22 = new CellBox();
						cell22.Left = 81.0;
						cell22.Top = (double)this.layout.Row;
						cell22.SetRight(104.0);
						cell22.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell22, this.localizer.Translate(StringTable.Get(-371588509)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
						// The heading plus one blank line moves Row by 2 × 4 = 8 before the first
						// row.
						this.layout.Row += this.layout.GetLineHeight() * 2;
						while (myQuery2.Status)
						{
							if (this.layout.Row > this.layout.GetHeight() - this.layout.GetLineHeight() * 2)
							{
								this.pageWriter.NewPage();
							}
							double firstAmount = myQuery2.FieldGetDouble(StringTable.Get(-371581561));
							double secondAmount = myQuery2.FieldGetDouble(StringTable.Get(-371544472));
							CellBox cell23 = new CellBox();
							cell23.Left = 1.0;
							cell23.Top = (double)this.layout.Row;
							cell23.SetRight(20.0);
							cell23.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell23, myQuery2.FieldGet(StringTable.Get(-371581490)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
							CellBox cell24 = new CellBox();
							cell24.Left = 21.0;
							cell24.Top = (double)this.layout.Row;
							cell24.SetRight(50.0);
							cell24.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell24, (myQuery2.FieldGet(StringTable.Get(-371551662)).Length > 30) ? myQuery2.FieldGet(StringTable.Get(-371551662)).Substring(0, 30) : myQuery2.FieldGet(StringTable.Get(-371551662)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
							CellBox cell25 = new CellBox();
							cell25.Left = 51.0;
							cell25.Top = (double)this.layout.Row;
							cell25.SetRight(56.0);
							cell25.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							// The narrow 51–56 cell shows one marker when the sign field equals
							// the fixed value and the separator string otherwise. The same test
							// decides add or subtract below.
							this.pageWriter.WriteText(cell25, (myQuery2.FieldGet(StringTable.Get(-371581557)) == StringTable.Get(-371539228)) ? StringTable.Get(-371581571) : StringTable.Get(-371548739), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);
							CellBox cell26 = new CellBox();
							cell26.Left = 57.0;
							cell26.Top = (double)this.layout.Row;
							cell26.SetRight(80.0);
							cell26.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell26, firstAmount.ToString(numberFormat), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
							CellBox cell27 = new CellBox();
							cell27.Left = 81.0;
							cell27.Top = (double)this.layout.Row;
							cell27.SetRight(104.0);
							cell27.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
							this.pageWriter.WriteText(cell27, secondAmount.ToString(numberFormat), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
							this.layout.Row += this.layout.GetLineHeight();
							// Example: first amounts of 100 (matching) and 30 (not matching) give
							// firstTotal 100 − 30 = 70.
							if (myQuery2.FieldGet(StringTable.Get(-371581557)) == StringTable.Get(-371539228))
							{
								secondTotal += secondAmount;
								firstTotal += firstAmount;
							}
							else
							{
								secondTotal -= secondAmount;
								firstTotal -= firstAmount;
							}
							myQuery2.Skip();
						}
						// Closing total line: the label sits at 1–40, then the signed totals are
						// right-aligned in boxes ending at 80 and 104, the same right edges as the
						// amounts above. Row is not advanced after it.
						CellBox cell28 = new CellBox();
						cell28.Left = 1.0;
						cell28.Top = (double)this.layout.Row;
						cell28.SetRight(40.0);
						cell28.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell28, this.localizer.Translate(StringTable.Get(-371581520)) + StringTable.Get(-371549647), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
						CellBox cell29 = new CellBox();
						cell29.Left = 51.0;
						cell29.Top = (double)this.layout.Row;
						cell29.SetRight(80.0);
						cell29.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell29, firstTotal.ToString(numberFormat), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
						CellBox cell30 = new CellBox();
						cell30.Left = 81.0;
						cell30.Top = (double)this.layout.Row;
						cell30.SetRight(104.0);
						cell30.SetBottom((double)(this.layout.Row + this.layout.GetLineHeight()));
						this.pageWriter.WriteText(cell30, secondTotal.ToString(numberFormat), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
					}
					// The summary query is freed whether or not it had rows. The main query is
					// freed after the if/else, in both branches.
					myQuery2.FreeQuery();
					// Footers, finish and save run in this order after all drawing. The saved file
					// is opened only when at least one page was produced.
					this.pageWriter.WriteFooters();
					this.pageWriter.Finish();
					this.pageWriter.Save();
					if (this.pageWriter.GetPageCount() > 0)
					{
						this.pageWriter.Open(false);
					}
				}
				else
				{
					// When the main query has no current row, only this message is shown: no
					// writer is created and nothing is saved.
					DialogHelper.Show(this, this.localizer.Translate(StringTable.Get(-371523883)), this.localizer.Translate(StringTable.Get(-371523877)), MessageKind.Ok);
				}
				myQuery.FreeQuery();
			}
			catch (Exception ex)
			{
				// Any failure in the print, drawing and saving included, ends here. The message is
				// logged and shown, and the method still returns false.
				BufferedFile.WriteLog(ex.Message);
				DialogHelper.Show(this, this.localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
			// false is the result on every path, success included.
			return false;
		}

		/// <summary>
		/// Page callback passed to the PageWriter. Each call advances the shared page number and
		/// replaces the footer with that number, a separator and a translated word. It then hands
		/// the whole layout (title, header, company, columns, rows, styles) to WriteHeader. After
		/// the reset to 0 in PrintReport, the first call gives a footer starting with 1.
		/// </summary>
		private void WritePageHeader()
		{
			this.layout.SetPageNumber(this.layout.GetPageNumber() + 1);
			this.layout.SetFooter(this.layout.GetPageNumber().ToString() + StringTable.Get(-371552548) + this.localizer.Translate(StringTable.Get(-371548228)));
			this.pageWriter.WriteHeader(this.layout);
		}

		private readonly Formatter formatter;

		private readonly CodeValidator codeValidator;

		/// <summary>
		/// Database connection taken from settings in the constructor; both queries in PrintReport
		/// run on it.
		/// </summary>
		private readonly MyConnect connection;

		private string firstCode;

		private string secondCode;

		private string extraCode;

		private int mode;

		/// <summary>
		/// Created in SetupFields; it owns the form fields and calls LoadTitle and PrintReport.
		/// </summary>
		private BindingHost bindingHost;

		private readonly Localizer localizer;

		private readonly QueryService queryService;

		/// <summary>
		/// Replaced on every print; WritePageHeader draws through whichever writer is current.
		/// </summary>
		private PageWriter pageWriter;

		/// <summary>
		/// The styles are rebuilt on each print from the current writer. The layout keeps the
		/// title, bold and note styles, and table cells use the text and bold styles.
		/// </summary>
		private TextStyle titleStyle;

		private TextStyle textStyle;

		private TextStyle boldStyle;

		private TextStyle noteStyle;

		/// <summary>
		/// Filled once by SetupFields; used as the layout header and as the prefix of the from/to
		/// defaults.
		/// </summary>
		private string reportHeader;

		/// <summary>
		/// Copied from resultTextBox at the start of each print. It names the file and the document
		/// and is the layout's company line.
		/// </summary>
		private string titleName;

		/// <summary>
		/// Set at the start of a print and again just before the layout footer date is taken from
		/// it.
		/// </summary>
		private DateTime printedAt;

		/// <summary>
		/// Shared between PrintReport and WritePageHeader: Row is the vertical cursor, and the
		/// layout also holds the page number, sizes, headings, rows and styles.
		/// </summary>
		private ReportLayout layout;

		/// <summary>
		/// Starting text for the first field; only the second constructor gives it a non-empty
		/// value.
		/// </summary>
		private readonly string initialCode;
	}
}
