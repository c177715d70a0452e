/*
 * Builds a landscape report for one customer. The user sets a customer, a pair of code bounds and
 * a date range, and the rows come back grouped into subtotalled blocks. SetupFields registers the
 * input fields with a DocumentController, which calls FillCustomerName after loading and RunReport
 * when the run button is used. RunReport runs one query, builds a ReportDocument and walks the
 * result set in three nested loops: outer key, group code, then detail rows. The ReportDocument
 * calls PrintPageHeader for each new page. PrintPageHeader reads the layout, styles and current
 * groupCode/groupName that RunReport keeps in fields, so those must be set before any page is
 * started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Shared;

namespace Reports
{
    public sealed partial class ReportWindow9 : BaseWindow
	{
		private readonly Formatter formatter = new Formatter();

		private readonly ConfigStore configStore = new ConfigStore();

		/// <summary>
		/// Taken from a global registry by key and cast, so a missing or wrongly typed entry fails
		/// while the window is being constructed.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

		private string initialCode = string.Empty;

		private string initialName = string.Empty;

		private string initialFilter = string.Empty;

		private int initialMode;

		private DocumentController controller;

		/// <summary>
		/// Every caption and message in this window is translated through this instance.
		/// </summary>
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

		private readonly QueryService queryService = new QueryService();

		private ReportDocument document;

		/// <summary>
		/// The four styles are rebuilt on each run in RunReport, and the layout keeps references to
		/// them for header drawing.
		/// </summary>
		private TextStyle titleStyle;

		private TextStyle textStyle;

		private TextStyle boldStyle;

		private TextStyle smallStyle;

		/// <summary>
		/// Filled in SetupFields and parsed as a year to seed the default date range; it is also
		/// shown as the layout's period text.
		/// </summary>
		private string periodText;

		private string customerName;

		/// <summary>
		/// Captured when a run starts and formatted into the layout's page text, which
		/// PrintPageHeader later overwrites.
		/// </summary>
		private DateTime printTime;

		/// <summary>
		/// groupCode and groupName hold the group being printed, so the header that PrintPageHeader
		/// draws on a new page names the current group.
		/// </summary>
		private string groupCode = string.Empty;

		private string groupName = string.Empty;

		/// <summary>
		/// Row starts at 999 so the first detail line always passes the page-break test (999 &gt;
		/// 195 - 4 * 3 = 183) and starts a page. Row and the page numbers are in the same units as
		/// the column positions.
		/// </summary>
		private ReportLayout layout = new ReportLayout
		{
			Row = 999,
			LineHeight = 4,
			PageWidth = 285,
			PageHeight = 195,
			PageNumber = 0
		};

		/// <summary>
		/// Only the owner-based constructor sets this; SetupFields uses it as the customer field's
		/// initial value, and otherwise it stays empty.
		/// </summary>
		private readonly string defaultCustomerCode = string.Empty;

		public ReportWindow9(string code, string name, string extra, string reference, int mode)
		{
			// InitializeComponent must run before SetupFields, because the fields are bound to the
			// named controls it creates.
			InitializeComponent();
			Owner = Application.Current.MainWindow;
			initialCode = code;
			initialName = name;
			initialMode = mode;
			SetupFields();
			Show();
		}

		public ReportWindow9(Window owner, string customerCode)
		{
			// Stored before SetupFields runs, since that method reads it as the customer field's
			// starting value.
			defaultCustomerCode = customerCode;
			Owner = owner;
			InitializeComponent();
			SetupFields();
			Show();
		}

		/// <summary>
		/// The constructor shows the window by itself, so nothing needs to keep the new instance;
		/// the method returns an empty string whatever happens.
		/// </summary>
		public static string OpenReport(ReportRequest request)
		{
			new ReportWindow9(request.OwnerWindow, request.Parameter);
			return string.Empty;
		}

		private void SetupFields()
		{
			// The value is used as a calendar year. If ToInt yields a number outside 1–9999, the
			// DateTime constructors below throw.
			periodText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
			// If the period parses to year N, the date fields default to 1 January N through 31
			// December N.
			DateTime date = new DateTime(formatter.ToInt(periodText), 1, 1);
			DateTime dateTo = new DateTime(formatter.ToInt(periodText), 12, 31);
			// Ties the window to the controller: AfterLoad refreshes the customer name, and
			// RunHandler is the report generator.
			controller = new DocumentController(this)
			{
				Title = string.Empty,
				OwnerWindow = this,
				AfterLoad = FillCustomerName,
				Mode = EditMode.Report,
				RunHandler = RunReport,
				Status = previewOptions,
				RunButton = runButton
			};
			// Customer code field, paired with customerNameBox for the looked-up name. F1 or the
			// search button opens a details dialog.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), defaultCustomerCode, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(controller.LookupAndFill), yearLabel, customerCodeBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = Key.F1,
					Button = customerSearchButton,
					Handler = new IsValidCheck(controller.ShowDetailsDialog)
				}
			}, customerNameBox));
			// The two bound fields share fromLabel and the same cuu handler but differ in their F1
			// action. Their texts are passed to the query and appear in the initial header cell.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371555432), StringTable.Get(-371555468), localizer.Translate(StringTable.Get(-371555462)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(controller.cuu), fromLabel, fromDateBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = Key.F1,
					Button = fromPickerButton,
					Handler = new IsValidCheck(controller.AddEntryFromSelection)
				}
			}, (TextBox)null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371555476), StringTable.Get(-371555494), localizer.Translate(StringTable.Get(-371555462)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ActionHandler(controller.cuu), fromLabel, toDateBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = Key.F1,
					Button = toPickerButton,
					Handler = new IsValidCheck(controller.AddEntryWithoutOptions)
				}
			}, (TextBox)null));
			// The date fields are created through FormController with a DateTime default rather
			// than a string, and are checked by ValidateDate. Only the start field's initial value
			// comes from the computed date.
			controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555520), date, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), rangeLabel, startDateBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = Key.F1,
					Handler = new IsValidCheck(controller.ShowCalendar)
				}
			}, (TextBox)null));
			controller.Fields.Add(((FormController)controller).CreateField(StringTable.Get(-371555566), dateTo, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), new ActionHandler(controller.ValidateDate), rangeLabel, endDateBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = Key.F1,
					Handler = new IsValidCheck(controller.ShowCalendar)
				}
			}, (TextBox)null));
			// Called only after all five fields are added, so the controller starts with the full
			// set.
			controller.Start();
		}

		private bool FillCustomerName()
		{
			// Looks up the display name for whatever code is currently in customerCodeBox. It
			// always reports success, so loading never stops here.
			customerNameBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), customerCodeBox.Text, StringTable.Get(-371555588), null);
			return true;
		}

		/// <summary>
		/// Returns false on every path, both after success and after an error shown in the catch
		/// block.
		/// </summary>
		private bool RunReport()
		{
			try
			{
				customerName = customerNameBox.Text;
				// The output path sits in the running executable's directory, with the customer
				// name made file-safe by ToFileName.
				string text = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371555602), formatter.ToFileName(customerName)));
				printTime = DateTime.Now;
				string alID = StringTable.Get(-371555642);
				string fontName = queryService.SaveRecordFields(StringTable.Get(-371555824), null, null, null);
				DateTime dateTime = formatter.ToDate(startDateBox.Text);
				DateTime dateTime2 = formatter.ToDate(endDateBox.Text);
				// The layout object is reused across runs, so the row sentinel and page count are
				// reset before a new query.
				layout.Row = 999;
				layout.PageNumber = 0;
				// The single query is filtered by customer, the two code bounds and the two dates.
				// Each pair of bounds is sent under one shared parameter name, lower bound first.
				MyQuery myQuery = connection.AddQuery(alID, new List<QueryParameter>
				{
					new QueryParameter
					{
						Name = StringTable.Get(-371555396),
						Value = customerCodeBox.Text
					},
					new QueryParameter
					{
						Name = StringTable.Get(-371555837),
						Value = fromDateBox.Text
					},
					new QueryParameter
					{
						Name = StringTable.Get(-371555837),
						Value = toDateBox.Text
					},
					new QueryParameter
					{
						Name = StringTable.Get(-371548683),
						Value = formatter.ToSqlDate(dateTime)
					},
					new QueryParameter
					{
						Name = StringTable.Get(-371548683),
						Value = formatter.ToSqlDate(dateTime2)
					}
				}, true);
				// Status is true while the query has a current row. With no rows nothing is drawn
				// and only FreeQuery runs.
				if (myQuery.Status)
				{
					// The wait cursor is cleared in the finally block, so it is restored even when
					// drawing throws.
					Mouse.OverrideCursor = Cursors.Wait;
					_ = localizer.Translate(StringTable.Get(-371548697));
					// PrintPageHeader is handed over as the per-page header callback. PrimaryCombo
					// chooses descending or ascending order, and its value, lower-cased, also ends
					// the file name. The name is built from the customer name and both dates with
					// dots turned into dashes. A timestamp is added only when SecondaryCombo
					// matches the given value.
					document = new ReportDocument(this, localizer.Translate(StringTable.Get(-371548713)), PageOrientation.Default, PageOrientation2.Landscape, PrintPageHeader, PageMargin.Normal, ((string)optionsForm.PrimaryCombo.SelectedValue == StringTable.Get(-371548732)) ? SortOrder.Descending : SortOrder.Ascending, layout.PageWidth, text, formatter.ToFileName(customerName) + StringTable.Get(-371548726) + startDateBox.Text.Replace('.', '-') + StringTable.Get(-371548739) + endDateBox.Text.Replace('.', '-') + (((string)optionsForm.SecondaryCombo.SelectedValue == StringTable.Get(-371548763)) ? (StringTable.Get(-371548739) + formatter.ToTimeStamp(DateTime.Now)) : string.Empty) + StringTable.Get(-371552548) + ((string)optionsForm.PrimaryCombo.SelectedValue).ToLower());
					// All four styles use the font name read from storage. Title is 14 bold, text
					// 8 regular, bold 8 bold, small 7 regular, with LoadFont's third argument
					// following the Bold flag.
					titleStyle = new TextStyle
					{
						Name = fontName,
						FontFamily = new System.Windows.Media.FontFamily(fontName)
					};
					titleStyle.Bold = true;
					titleStyle.Italic = false;
					titleStyle.Underline = false;
					titleStyle.Size = document.ScaleSize(14);
					titleStyle.Font = document.LoadFont(fontName, false, true, false);
					textStyle = new TextStyle
					{
						Name = fontName,
						FontFamily = new System.Windows.Media.FontFamily(fontName)
					};
					textStyle.Bold = false;
					textStyle.Italic = false;
					textStyle.Underline = false;
					textStyle.Size = document.ScaleSize(8);
					textStyle.Font = document.LoadFont(fontName, false, false, false);
					boldStyle = new TextStyle
					{
						Name = fontName,
						FontFamily = new System.Windows.Media.FontFamily(fontName)
					};
					boldStyle.Bold = true;
					boldStyle.Italic = false;
					boldStyle.Underline = false;
					boldStyle.Size = document.ScaleSize(8);
					boldStyle.Font = document.LoadFont(fontName, false, true, false);
					smallStyle = new TextStyle
					{
						Name = fontName,
						FontFamily = new System.Windows.Media.FontFamily(fontName)
					};
					smallStyle.Bold = false;
					smallStyle.Italic = false;
					smallStyle.Underline = false;
					smallStyle.Size = document.ScaleSize(7);
					smallStyle.Font = document.LoadFont(fontName, false, false, false);
					layout.Row = 999;
					layout.PageNumber = 0;
					// The title uses the same translated string as the document title passed to
					// ReportDocument above.
					layout.Title = localizer.Translate(StringTable.Get(-371548713));
					layout.Period = periodText;
					layout.Company = customerName;
					layout.Note = string.Empty;
					// Holds the print time only until the first header, where PrintPageHeader
					// replaces it with the page number text.
					layout.PageText = formatter.ToDateText(printTime);
					layout.TitleStyle = titleStyle;
					layout.HeaderStyle = boldStyle;
					layout.SmallStyle = smallStyle;
					// These 13 header columns match the detail cells drawn in the row loop in
					// position and alignment, so a change to one needs the same change to the
					// other. Each Width equals, or nearly equals, the next column's Left.
					layout.Columns = new List<ReportColumn>();
					layout.Columns.Add(new ReportColumn
					{
						Left = 1.0,
						Width = 22.0,
						Desc = localizer.Translate(StringTable.Get(-371548757)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 22.0,
						Width = 40.0,
						Desc = localizer.Translate(StringTable.Get(-371548774)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 40.0,
						Width = 58.0,
						Desc = localizer.Translate(StringTable.Get(-371548788)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 58.0,
						Width = 90.0,
						Desc = localizer.Translate(StringTable.Get(-371548803)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 90.0,
						Width = 112.0,
						Desc = localizer.Translate(StringTable.Get(-371548821)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 112.0,
						Width = 152.0,
						Desc = localizer.Translate(StringTable.Get(-371548839)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 152.0,
						Width = 165.0,
						Desc = localizer.Translate(StringTable.Get(-371548856)),
						TextAlignment = TextAlignment.Right,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 166.0,
						Width = 190.0,
						Desc = localizer.Translate(StringTable.Get(-371548870)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 190.0,
						Width = 210.0,
						Desc = localizer.Translate(StringTable.Get(-371548886)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 210.0,
						Width = 230.0,
						Desc = localizer.Translate(StringTable.Get(-371548897)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 230.0,
						Width = 250.0,
						Desc = localizer.Translate(StringTable.Get(-371548928)),
						TextAlignment = TextAlignment.Left,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 250.0,
						Width = 260.0,
						Desc = localizer.Translate(StringTable.Get(-371548939)),
						TextAlignment = TextAlignment.Right,
						Style = textStyle
					});
					layout.Columns.Add(new ReportColumn
					{
						Left = 260.0,
						Width = 284.0,
						Desc = localizer.Translate(StringTable.Get(-371548954)),
						TextAlignment = TextAlignment.Right,
						Style = textStyle
					});
					// The summary cell must stay first, because PrintPageHeader rewrites Cells[0]
					// on every page.
					layout.CellIndex = 0;
					layout.Cells = new List<ReportCell>();
					List<ReportCell> list = layout.Cells;
					ReportCell headerCell = new ReportCell();
					// This first text shows the code bounds, but PrintPageHeader replaces that
					// part with the current group code and name before any header is drawn.
					headerCell.Desc = localizer.Translate(StringTable.Get(-371555396)) + StringTable.Get(-371548970) + customerCodeBox.Text + StringTable.Get(-371548964) + customerNameBox.Text + StringTable.Get(-371548988) + localizer.Translate(StringTable.Get(-371548984)) + StringTable.Get(-371548970) + fromDateBox.Text + StringTable.Get(-371548739) + toDateBox.Text + StringTable.Get(-371548988) + localizer.Translate(StringTable.Get(-371555533)) + StringTable.Get(-371548970) + startDateBox.Text + StringTable.Get(-371548739) + endDateBox.Text;
					headerCell.TextAlignment = TextAlignment.Center;
					headerCell.Left = 1.0;
					// With PageWidth 285 the cell spans from 1 to 284, the full printable width
					// used by the last column.
					headerCell.Width = layout.PageWidth - 1;
					headerCell.Style = smallStyle;
					// Post-increment: the header cell gets index 0 and CellIndex moves to 1 for
					// any later cell.
					int num = layout.CellIndex;
					layout.CellIndex = num + 1;
					headerCell.Index = num;
					list.Add(headerCell);
					// Three loops share one cursor, and each re-checks Status, so running out of
					// rows ends every level. For rows keyed (A,g1),(A,g1),(A,g2),(B,g1) this
					// prints group A/g1 with two lines, then A/g2, then B/g1, each followed by a
					// subtotal.
					while (myQuery.Status)
					{
						string text2 = myQuery.FieldGet(StringTable.Get(-371548998));
						myQuery.FieldGet(StringTable.Get(-371555588));
						while (myQuery.Status && text2 == myQuery.FieldGet(StringTable.Get(-371548998)))
						{
							// Set before the first detail line of the group, so the header drawn
							// for the forced new page already shows this group.
							groupCode = myQuery.FieldGet(StringTable.Get(-371555837));
							groupName = myQuery.FieldGet(StringTable.Get(-371549012));
							// num2 and num3 are per-group totals of the two amount fields, reset
							// for each group.
							double num2 = 0.0;
							double num3 = 0.0;
							while (myQuery.Status && text2 == myQuery.FieldGet(StringTable.Get(-371548998)) && groupCode == myQuery.FieldGet(StringTable.Get(-371555837)))
							{
								// Breaks when the next line would fall into the last three line
								// heights: 195 - 4 * 3 = 183, so any row above 183 starts a new
								// page.
								if (layout.Row > layout.PageHeight - layout.LineHeight * 3)
								{
									document.NewPage();
								}
								// The row advances before drawing, so each line occupies Row to
								// Row + LineHeight below the previous one.
								layout.Row += layout.LineHeight;
								document.DrawText(new ReportCell2
								{
									Left = 1.0,
									Width = 22.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549026)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 22.0,
									Width = 40.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, formatter.ToDateText(myQuery.FieldGetDate(StringTable.Get(-371548683))), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 40.0,
									Width = 58.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, formatter.ToDateText(myQuery.FieldGetDate(StringTable.Get(-371549056))), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 58.0,
									Width = 90.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549070)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 90.0,
									Width = 112.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549084)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								// Text longer than 23 characters is cut to its first 23 so it
								// stays within its column.
								document.DrawText(new ReportCell2
								{
									Left = 112.0,
									Width = 152.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, (myQuery.FieldGet(StringTable.Get(-371549098)).Length <= 23) ? myQuery.FieldGet(StringTable.Get(-371549098)) : myQuery.FieldGet(StringTable.Get(-371549098)).Substring(0, 23), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								// All amounts in this report use the same format string from the
								// table.
								document.DrawText(new ReportCell2
								{
									Left = 152.0,
									Width = 165.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGetDouble(StringTable.Get(-371549096)).ToString(StringTable.Get(-371549110)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
								document.DrawText(new ReportCell2
								{
									Left = 166.0,
									Width = 190.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549133)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 190.0,
									Width = 210.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549147)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 210.0,
									Width = 230.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549161)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 230.0,
									Width = 250.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549159)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
								document.DrawText(new ReportCell2
								{
									Left = 250.0,
									Width = 260.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGet(StringTable.Get(-371549173)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
								// Shows one of the two amount fields, chosen by the twelfth
								// column's value. Both amounts are still added to the group totals
								// below, whichever is shown.
								document.DrawText(new ReportCell2
								{
									Left = 260.0,
									Width = 284.0,
									Top = layout.Row,
									Bottom = layout.Row + layout.LineHeight
								}, myQuery.FieldGetDouble((myQuery.FieldGet(StringTable.Get(-371549173)) == StringTable.Get(-371548163)) ? StringTable.Get(-371548201) : StringTable.Get(-371548187)).ToString(StringTable.Get(-371549110)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
								num2 += myQuery.FieldGetDouble(StringTable.Get(-371548201));
								num3 += myQuery.FieldGetDouble(StringTable.Get(-371548187));
								// Skip moves to the next row; all three loop conditions then
								// re-read the key fields from that row.
								myQuery.Skip();
							}
							// Subtotal line in bold blue, with the label at the left and the two
							// totals right-aligned under the last two columns.
							layout.Row += layout.LineHeight;
							document.DrawText(new ReportCell2
							{
								Left = 1.0,
								Width = 100.0,
								Top = layout.Row,
								Bottom = layout.Row + layout.LineHeight
							}, localizer.Translate(StringTable.Get(-371548199)), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Left);
							document.DrawText(new ReportCell2
							{
								Left = 220.0,
								Width = 260.0,
								Top = layout.Row,
								Bottom = layout.Row + layout.LineHeight
							}, num2.ToString(StringTable.Get(-371549110)), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
							document.DrawText(new ReportCell2
							{
								Left = 260.0,
								Width = 284.0,
								Top = layout.Row,
								Bottom = layout.Row + layout.LineHeight
							}, num3.ToString(StringTable.Get(-371549110)), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 255), TextAlignment.Right);
							// Putting the sentinel back makes the next group's first line fail the
							// break test, so every group starts on its own page with a fresh
							// header.
							layout.Row = 999;
						}
					}
					// The page is finished and the document saved even if the data was empty. It
					// is opened only when at least one page exists.
					document.FinishPage();
					document.FinishDocument();
					document.Save();
					if (document.GetPageCount() > 0)
					{
						document.Open(false);
					}
				}
				// Runs whether or not rows were returned, but is skipped when an exception jumps
				// to the catch block.
				myQuery.FreeQuery();
			}
			catch (Exception ex)
			{
				// Any exception during setup, querying or drawing is shown in a dialog instead of
				// propagating.
				MessageDialog.Show(this, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.AppQError);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
			return false;
		}

		/// <summary>
		/// Called by the document for each new page. It numbers the page starting from 1, because
		/// RunReport resets PageNumber to 0. It then rebuilds the summary cell with the current
		/// group in place of the code bounds and draws the header from the layout.
		/// </summary>
		private void PrintPageHeader()
		{
			layout.PageNumber = layout.PageNumber + 1;
			// Replaces the print-time text set in RunReport with the page number joined to a
			// translated word.
			layout.PageText = layout.PageNumber + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228));
			layout.Cells[0].Desc = localizer.Translate(StringTable.Get(-371555396)) + StringTable.Get(-371548970) + customerCodeBox.Text + StringTable.Get(-371548964) + customerNameBox.Text + StringTable.Get(-371548988) + localizer.Translate(StringTable.Get(-371548984)) + StringTable.Get(-371548970) + groupCode + StringTable.Get(-371548739) + groupName + StringTable.Get(-371548988) + localizer.Translate(StringTable.Get(-371555533)) + StringTable.Get(-371548970) + startDateBox.Text + StringTable.Get(-371548739) + endDateBox.Text;
			document.DrawHeader(layout);
		}
	}
}
