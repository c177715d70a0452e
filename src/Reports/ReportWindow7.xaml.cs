/*
 * Builds and runs a ledger-style report window. Input fields are registered on a BindingHost in
 * SetupFields, and LoadSettings fills the year label and the level list. RunReport is the save
 * callback and does the work. It reads group rows from a main query, nested by company and then by
 * the first character of the group code. For each class it runs a turnover query per account. Each
 * account line is drawn through PageWriter and can also be written to a text export file. Amounts
 * are summed into per-group LineItems, which WriteGroupTotals prints and resets, and into ten
 * Bucket totals keyed by the account's first digit, which are printed as class totals at the end.
 * The shared layout, styles and pageWriter fields are rebuilt on every run, and OnNewPage uses
 * them to number pages and redraw headers.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Path = System.IO.Path;

namespace Reports
{
	public sealed partial class ReportWindow7 : BaseWindow
	{
		private readonly Formatter formatter = new();

		private readonly CodeValidator codeValidator = new();

		/// <summary>
		/// Every query in the report goes through this connection object, which is fetched from the
		/// global store and cast to MyConnect.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

		private string codeText = string.Empty;

		private string nameText = string.Empty;

		private string extraText = string.Empty;

		private int modeValue;

		/// <summary>
		/// Created in SetupFields; it connects LoadSettings and RunReport to the window as its
		/// initialize and save callbacks.
		/// </summary>
		private BindingHost bindingHost;

		/// <summary>
		/// Filled by LoadSettings and bound as the items source of levelCombo.
		/// </summary>
		private List<ListItem>? items;

		private readonly Localizer localizer = new((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

		private readonly QueryService queryService = new();

		/// <summary>
		/// Created anew on each successful RunReport; CreateStyle and OnNewPage read it, so they
		/// only work after it is assigned.
		/// </summary>
		private PageWriter pageWriter;

		/// <summary>
		/// These four styles are rebuilt on every run from the font name read at run time; the
		/// layout and the columns keep references to them.
		/// </summary>
		private TextStyle titleStyle;

		private TextStyle normalStyle;

		private TextStyle boldStyle;

		private TextStyle smallStyle;

		/// <summary>
		/// The stored year text, read once in SetupFields; it sets the default period bounds and
		/// the report subtitle.
		/// </summary>
		private string yearText;

		/// <summary>
		/// Copied from yearResult.Text at the start of each run and used for the output folder, the
		/// file name and the layout's company text.
		/// </summary>
		private string selectedName;

		private DateTime runTime;

		/// <summary>
		/// Shared by drawing, page breaks and OnNewPage; RunReport resets its Row and page before
		/// use.
		/// </summary>
		private ReportLayout layout = CreateLayout();

		/// <summary>
		/// Used as the default value of the first input field; only the (owner, code) constructor
		/// sets it.
		/// </summary>
		private string initialCode = string.Empty;

		/// <summary>
		/// Runs InitializeComponent before anything touches the named controls, then builds the
		/// fields and shows the window without blocking.
		/// </summary>
		public ReportWindow7(string code, string name, string extra1, string extra2, int mode)
		{
			InitializeComponent();
			Owner = Application.Current.MainWindow;
			codeText = code;
			nameText = name;
			modeValue = mode;
			SetupFields();
			Show();
		}

		/// <summary>
		/// Assigns initialCode before SetupFields, because SetupFields uses it as the first field's
		/// default value.
		/// </summary>
		public ReportWindow7(Window owner, string code)
		{
			initialCode = code;
			Owner = owner;
			InitializeComponent();
			SetupFields();
			Show();
		}

		/// <summary>
		/// The constructor shows the window, so creating the instance is enough; the empty string
		/// is the only value this ever returns.
		/// </summary>
		public static string Open(CalculationContext context)
		{
			new ReportWindow7(context.OwnerWindow, context.Code);
			return string.Empty;
		}

		/// <summary>
		/// Row starts at 999 so the first line drawn triggers a page break. With line height 4 and
		/// height 270, the break limit is 270 − 12 = 258, and 999 is above it.
		/// </summary>
		private static ReportLayout CreateLayout()
		{
			ReportLayout result = new ReportLayout { Row = 999 };
			result.SetLineHeight(4);
			result.SetWidth(195);
			result.SetHeight(270);
			result.SetPage(0);
			return result;
		}

		/// <summary>
		/// Registers the input fields in the order the form shows them, then starts the host. The
		/// period fields default to the whole stored year.
		/// </summary>
		private void SetupFields()
		{
			yearText = queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null);
			// If the converted year falls outside 1–9999, the DateTime constructor throws here.
			DateTime minBukDate = new(formatter.ToInt(yearText), 1, 1);
			DateTime maxBukDate = new(formatter.ToInt(yearText), 12, 31);

			// RunReport is wired to OnSave and LoadSettings to OnInitialize, so the host decides
			// when each of them runs.
			bindingHost = new BindingHost(this)
			{
				Title = string.Empty,
				HostWindow = this,
				OnInitialize = LoadSettings,
				Mode = EditMode.Report,
				OnSave = RunReport,
				Status = viewOptions,
				RunButton = runButton
			};

			// The F1 binding on this field opens a details dialog. yearResult is passed as the
			// label that shows the looked-up value.
			bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371555396), initialCode, localizer.Translate(StringTable.Get(-371555396)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), bindingHost.RunReportProcedure, yearLabel, yearInput, new List<KeyBinding>
			{
				new KeyBinding()
				{
					Key = Key.F1,
					Button = yearHelpButton,
					Handler = bindingHost.ShowDetailsDialog
				}
			}, yearResult));

			// The from and to fields share fromLabel and differ only in their input box, help
			// button, default value and F1 handler.
			bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371548378), StringTable.Get(-371548398), localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), bindingHost.cuv, fromLabel, fromInput, new List<KeyBinding>
			{
				new KeyBinding()
				{
					Key = Key.F1,
					Button = fromHelpButton,
					Handler = bindingHost.CloseRecord
				}
			}, null));

			bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371548446), StringTable.Get(-371548464), localizer.Translate(StringTable.Get(-371548411)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), bindingHost.cuv, fromLabel, toInput, new List<KeyBinding>
			{
				new KeyBinding()
				{
					Key = Key.F1,
					Button = toHelpButton,
					Handler = bindingHost.ArchiveRecord
				}
			}, null));

			// The date fields are created through the FormController cast with a DateTime default,
			// and F1 on them opens a calendar.
			bindingHost.Fields.Add(((FormController)bindingHost).CreateField(StringTable.Get(-371555520), minBukDate, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), bindingHost.ValidateDate, periodLabel, periodFromInput, new List<KeyBinding>
			{
				new KeyBinding()
				{
					Key = Key.F1,
					Handler = bindingHost.ShowCalendar
				}
			}, null));

			bindingHost.Fields.Add(((FormController)bindingHost).CreateField(StringTable.Get(-371555566), maxBukDate, localizer.Translate(StringTable.Get(-371555533)), StringTable.Get(-371555547), 10, 0, StringTable.Get(-371555539), bindingHost.ValidateDate, periodLabel, periodToInput, new List<KeyBinding>
			{
				new KeyBinding()
				{
					Key = Key.F1,
					Handler = bindingHost.ShowCalendar
				}
			}, null));

			// The code list and the exclusion list both start from stored values and are checked
			// with ValidateList. RunReport later splits them on commas.
			bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371547049), queryService.SaveRecordFields(StringTable.Get(-371547068), null, null, null), localizer.Translate(StringTable.Get(-371547082)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), bindingHost.ValidateList, codesLabel, codesInput, null, null));

			bindingHost.Fields.Add(bindingHost.CreateField(StringTable.Get(-371547120), queryService.SaveRecordFields(StringTable.Get(-371547122), null, null, null), localizer.Translate(StringTable.Get(-371546127)), StringTable.Get(-371555410), 100, 0, StringTable.Get(-371547092), bindingHost.ValidateList, excludeLabel, excludeInput, null, null));

			// Called only after every field has been added, so the host starts with the full field
			// list.
			bindingHost.Start();
		}

		/// <summary>
		/// Shows the looked-up value for the current year input and loads the level choices. The
		/// combo selection uses IndexOfValue with DefaultPosition.First. It always returns true.
		/// </summary>
		private bool LoadSettings()
		{
			yearResult.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), yearInput.Text, StringTable.Get(-371555588), null);
			string[] str = [StringTable.Get(-371546156), StringTable.Get(-371546170)];
			items = queryService.LoadFilteredItems(StringTable.Get(-371546168), StringTable.Get(-371546170), string.Empty, new List<QueryParameter>(), str, false);
			levelCombo.ItemsSource = items;
			levelCombo.SelectedIndex = formatter.IndexOfValue(StringTable.Get(-371546177), items, DefaultPosition.First);

			return true;
		}

		/// <summary>
		/// Builds the whole report in a single pass. Any exception restores the cursor and shows
		/// the message in a dialog. Both the normal path and the error path return false.
		/// </summary>
		private bool RunReport()
		{
			try
			{
				selectedName = yearResult.Text;
				// The output folder is a subfolder, named from the selected name, inside the
				// directory of the running executable.
				string outputFolder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-371546204), formatter.ToFileName(selectedName)));

				runTime = DateTime.Now;

				// summaryCheckBox controls whether accounts inside the entered ranges are hidden.
				// detailCheckBox controls whether a text export is written.
				bool skipInRanges = summaryCheckBox.IsChecked == true;
				bool exportFile = detailCheckBox.IsChecked == true;
				string titleFormat = StringTable.Get(-371546238);
				string fileEnd = StringTable.Get(-371546371);
				string headerFormat = StringTable.Get(-371546408);
				// Passed by index: index 1 is used for account and total lines, index 2 for
				// group-total lines.
				string[] linePrefixes =
				[
					StringTable.Get(-371546505),
					StringTable.Get(-371546520),
					StringTable.Get(-371546529),
					string.Empty
				];
				string lineEnd = StringTable.Get(-371546576);
				string textCellFormat = StringTable.Get(-371546590);
				string numberCellFormat = StringTable.Get(-371546607);
				string emptyCell = StringTable.Get(-371549952);
				BufferedFile? exportWriter = null;
				string text = string.Empty;
				string turnoverQuery = StringTable.Get(-371547650);
				string mainQuery = StringTable.Get(-371547904);
				string levelNameQuery = StringTable.Get(-371548074);
				string level = (string)levelCombo.SelectedValue;
				string fontName = queryService.SaveRecordFields(StringTable.Get(-371547194), null, null, null);

				// Each entry becomes a range by padding: "12" gives from "12000000" and to
				// "12999999". The from and to arrays are split from the same text, so their
				// lengths always match.
				string[] codeFrom = codesInput.Text.Split(',', StringSplitOptions.RemoveEmptyEntries);
				string[] excludeFrom = excludeInput.Text.Split(',', StringSplitOptions.RemoveEmptyEntries);
				string[] codeTo = codesInput.Text.Split(',', StringSplitOptions.RemoveEmptyEntries);
				string[] excludeTo = excludeInput.Text.Split(',', StringSplitOptions.RemoveEmptyEntries);
				int lineCount = 0;
				for (int index = 0; index < codeFrom.Length; ++index)
				{
					codeFrom[index] = codeFrom[index].PadRight(8, '0');
					codeTo[index] = codeTo[index].PadRight(8, '9');
				}
				for (int index = 0; index < excludeFrom.Length; ++index)
				{
					excludeFrom[index] = excludeFrom[index].PadRight(8, '0');
					excludeTo[index] = excludeTo[index].PadRight(8, '9');
				}
				// Resets paging so each run starts on page one, whatever the previous run left
				// behind.
				layout.Row = 999;
				layout.SetPage(0);
				// The main query returns group rows for the year and the code bounds. Nothing is
				// drawn or exported when it returns no row.
				MyQuery mainResult = connection.AddQuery(mainQuery, new List<QueryParameter>
				{
					CreateParameter(StringTable.Get(-371555396), yearInput.Text),
					CreateParameter(StringTable.Get(-371548411), fromInput.Text),
					CreateParameter(StringTable.Get(-371548411), toInput.Text)
				}, true);
				if (mainResult.Status)
				{
					Mouse.OverrideCursor = Cursors.Wait;
					string format = (string)optionsPanel.PrimaryCombo.SelectedValue;
					// The file name is built from the name, the two period dates with dots turned
					// into dashes, an optional timestamp chosen by the secondary combo, and the
					// lower-cased format as the extension.
					string fileName = formatter.ToFileName(selectedName) + StringTable.Get(-371545522) + periodFromInput.Text.Replace('.', '-') + StringTable.Get(-371548739) + periodToInput.Text.Replace('.', '-') + ((string)optionsPanel.SecondaryCombo.SelectedValue == StringTable.Get(-371548763) ? StringTable.Get(-371548739) + formatter.FormatTimestamp(DateTime.Now) : string.Empty) + StringTable.Get(-371552548) + format.ToLower();

					// OnNewPage is passed in as the new-page callback. One format value selects
					// print mode; every other value selects preview.
					pageWriter = new PageWriter(this, localizer.Translate(StringTable.Get(-371547191)), ReportKind.Standard, FontUnit.Point, OnNewPage, PageSetting.Default, format == StringTable.Get(-371548732) ? ShowMode.Print : ShowMode.Preview, layout.GetWidth(), outputFolder, fileName);

					// Must come after pageWriter is created, because CreateStyle scales sizes and
					// creates fonts through it.
					titleStyle = CreateStyle(fontName, true, 14.0);
					normalStyle = CreateStyle(fontName, false, 8.0);
					boldStyle = CreateStyle(fontName, true, 8.0);
					smallStyle = CreateStyle(fontName, false, 7.0);

					layout.Row = 999;
					layout.SetPage(0);
					layout.SetTitle(localizer.Translate(StringTable.Get(-371547191)));
					layout.SetSubtitle(yearText);
					layout.SetCompany(selectedName);
					layout.SetExtraText(string.Empty);
					layout.SetRightText(formatter.FormatDateTime(runTime));
					layout.TitleStyle = titleStyle;
					layout.BoldStyle = boldStyle;
					layout.SmallStyle = smallStyle;

					// AddColumn reads normalStyle, so it has to run after the styles are set. The
					// column edges match the x positions that DrawCell uses for every line.
					layout.SetColumns(new List<ColumnDefinition>());
					AddColumn(1.0, 18.0, StringTable.Get(-371547225), TextAlignment.Left);
					AddColumn(20.0, 95.0, StringTable.Get(-371547242), TextAlignment.Left);
					AddColumn(95.0, 120.0, StringTable.Get(-371547239), TextAlignment.Right);
					AddColumn(120.0, 145.0, StringTable.Get(-371547251), TextAlignment.Right);
					AddColumn(145.0, 170.0, StringTable.Get(-371547279), TextAlignment.Right);
					AddColumn(170.0, 194.0, StringTable.Get(-371547294), TextAlignment.Right);

					// The period row takes header row index 0 and spans from x = 1 to width − 1,
					// centred.
					layout.SetRowIndex(0);
					layout.SetHeaderRows(new List<SummaryRow>());
					SummaryRow periodRow = new SummaryRow
					{
						Desc = localizer.Translate(StringTable.Get(-371555533)) + StringTable.Get(-371549186) + periodFromInput.Text + StringTable.Get(-371548739) + periodToInput.Text,
						Left = 1.0,
						Style = smallStyle
					};
					periodRow.SetAlignment(TextAlignment.Center);
					periodRow.SetRight(layout.GetWidth() - 1);
					int rowIndex = layout.GetRowIndex();
					layout.SetRowIndex(rowIndex + 1);
					periodRow.SetRow(rowIndex);
					layout.GetHeaderRows().Add(periodRow);

					DateTime dateFrom = formatter.ToDate(periodFromInput.Text);
					DateTime dateTo = formatter.ToDate(periodToInput.Text);
					string companyCode = string.Empty;
					string companyName = string.Empty;
					// groupItems collects one LineItem for each group row read. buckets holds one
					// debit/credit pair for each leading digit 0–9.
					List<LineItem> groupItems = [];
					List<Bucket> buckets = [];
					double companyDebit = 0.0;
					double companyCredit = 0.0;
					for (int index = 0; index < 10; ++index)
					{
						Bucket bucket = new Bucket();
						bucket.SetDebit(0.0);
						bucket.SetCredit(0.0);
						buckets.Add(bucket);
					}
					// An export file is opened only when a header text is found. If Open fails,
					// the writer is set back to null, and every later write is skipped.
					if (exportFile)
					{
						string fileHeader = queryService.ReadPairFromCode(StringTable.Get(-371547305), out _);
						if (fileHeader != string.Empty)
						{
							string path = StringTable.Get(-371547324) + periodFromInput.Text.Replace('.', '-') + StringTable.Get(-371548739) + periodToInput.Text.Replace('.', '-') + StringTable.Get(-371547332);
							path = Path.Combine(outputFolder, path);
							exportWriter = new BufferedFile(path, 512);
							if (exportWriter.Open(FileMode.Create))
							{
								exportWriter.Write(fileHeader, 0, fileHeader.Length);
								text = string.Format(titleFormat, localizer.Translate(StringTable.Get(-371547191)) + StringTable.Get(-371548739) + yearText);
								exportWriter.Write(text, 0, text.Length);
								text = string.Format(headerFormat, localizer.Translate(StringTable.Get(-371547225)), localizer.Translate(StringTable.Get(-371547242)), localizer.Translate(StringTable.Get(-371547239)), localizer.Translate(StringTable.Get(-371547251)), localizer.Translate(StringTable.Get(-371547279)), localizer.Translate(StringTable.Get(-371547294)));
								exportWriter.Write(text, 0, text.Length);
								exportWriter.Write(lineEnd, 0, lineEnd.Length);
							}
							else
							{
								exportWriter.Close();
								exportWriter = null;
							}
						}
					}
					// Outer loop: one pass per company code. The inner loops consume rows until
					// the company changes or the query runs out.
					while (mainResult.Status)
					{
						// The buckets are zeroed at the start of each company, so the class totals
						// printed at the end cover only the last company read.
						for (int index = 0; index < 10; ++index)
						{
							buckets[index].SetDebit(0.0);
							buckets[index].SetCredit(0.0);
						}
						companyCode = mainResult.FieldGet(StringTable.Get(-371555396));
						companyName = mainResult.FieldGet(StringTable.Get(-371555588));
						companyDebit = 0.0;
						companyCredit = 0.0;
						while (mainResult.Status && companyCode == mainResult.FieldGet(StringTable.Get(-371555396)))
						{
							// The class is the first character of the group code; for example
							// "41000000" belongs to class "4".
							string classCode = mainResult.FieldGet(StringTable.Get(-371548411)).Substring(0, 1);
							string currentClass = classCode;
							while (mainResult.Status && companyCode == mainResult.FieldGet(StringTable.Get(-371555396)) && classCode == currentClass)
							{
								string groupCode = mainResult.FieldGet(StringTable.Get(-371548411));
								string groupName;
								// At the level matching that one value, the truncated name from
								// the row is used. Otherwise the level-specific name is looked up,
								// falling back to the row's name when no row is found.
								if (level == StringTable.Get(-371546177))
								{
									groupName = Truncate(mainResult.FieldGet(StringTable.Get(-371549400)));
								}
								else
								{
									MyQuery nameResult = connection.AddQuery(levelNameQuery, new List<QueryParameter>
									{
										CreateParameter(StringTable.Get(-371547371), mainResult.FieldGet(StringTable.Get(-371555396))),
										CreateParameter(StringTable.Get(-371547385), level),
										CreateParameter(StringTable.Get(-371547411), groupCode)
									}, true);
									if (nameResult.Status)
									{
										groupName = nameResult.FieldGet(StringTable.Get(-371547383));
									}
									else
									{
										groupName = Truncate(mainResult.FieldGet(StringTable.Get(-371549400)));
									}
									nameResult.FreeQuery();
								}
								LineItem item = new LineItem();
								item.SetCode(groupCode);
								item.SetName(groupName);
								// One specific group code gets a fixed prefix; every other code
								// gets its trimmed code. Accounts are matched to groups by this
								// prefix.
								item.SetPrefix(groupCode == StringTable.Get(-371548398) ? StringTable.Get(-371550229) : formatter.TrimCode(groupCode));
								item.SetPrintTotal(mainResult.FieldGet(StringTable.Get(-371547357)) == StringTable.Get(-371555223));
								item.SetDebit(0.0);
								item.SetCredit(0.0);
								groupItems.Add(item);

								// After moving to the next row, the class is read again. An empty
								// class at the end of the data ends the class loop.
								mainResult.Skip();
								if (mainResult.Status)
								{
									currentClass = mainResult.FieldGet(StringTable.Get(-371548411)).Substring(0, 1);
								}
								else
								{
									currentClass = string.Empty;
								}
							}
							// The turnover query text is formatted with the class code's length,
							// which is 1 because the code comes from Substring(0, 1).
							MyQuery accountResult = connection.AddQuery(string.Format(turnoverQuery, classCode.Length), new List<QueryParameter>
							{
								CreateParameter(StringTable.Get(-371555396), companyCode),
								CreateParameter(StringTable.Get(-371548411), classCode),
								CreateParameter(StringTable.Get(-371548683), formatter.FormatSqlDate(dateFrom)),
								CreateParameter(StringTable.Get(-371548683), formatter.FormatSqlDate(dateTo))
							}, true);
							if (accountResult.Status)
							{
								while (accountResult.Status)
								{
									string accountCode = accountResult.FieldGet(StringTable.Get(-371549026));
									string accountName;
									if (level == StringTable.Get(-371546177))
									{
										accountName = Truncate(accountResult.FieldGet(StringTable.Get(-371549400)));
									}
									else
									{
										MyQuery nameResult = connection.AddQuery(levelNameQuery, new List<QueryParameter>
										{
											CreateParameter(StringTable.Get(-371547371), companyCode),
											CreateParameter(StringTable.Get(-371547385), level),
											CreateParameter(StringTable.Get(-371547411), accountCode)
										}, true);
										if (nameResult.Status)
										{
											accountName = nameResult.FieldGet(StringTable.Get(-371547383));
										}
										else
										{
											accountName = Truncate(accountResult.FieldGet(StringTable.Get(-371549400)));
										}
										nameResult.FreeQuery();
									}
									double debit = 0.0;
									double credit = 0.0;
									// Adds this account's amounts to the line totals, the company
									// totals, the digit bucket and every group whose prefix
									// matches.
									AccumulateAmounts(groupItems, accountResult, ref debit, ref credit, buckets);
									++lineCount;
									companyDebit += debit;
									companyCredit += credit;
									// An account is hidden only when the option is checked and the
									// code falls within one of the entered ranges. Hidden lines
									// still go to the export.
									bool visible = !(skipInRanges && IsInRanges(accountCode, codeFrom, codeTo, excludeFrom, excludeTo));
									WriteAmountLine(pageWriter, layout, normalStyle, accountCode, accountName, debit, credit, visible, exportWriter, linePrefixes[1], lineEnd, textCellFormat, numberCellFormat, emptyCell, false);
									accountResult.Skip();
									// Called after Skip so it can compare the current account with
									// the next one and close any group that ends here.
									WriteGroupTotals(pageWriter, groupItems, accountResult, accountCode, layout, boldStyle, exportWriter, linePrefixes[2], lineEnd, textCellFormat, numberCellFormat, emptyCell);
								}
								// Leaves one blank line after each class block.
								layout.Row += layout.GetLineHeight();
							}
							accountResult.FreeQuery();
						}
					}
					// After the first page break, prints the company total, then classes 0–4 with
					// a subtotal, classes 5–9 with a subtotal, and a grand total of both.
					if (lineCount > 0)
					{
						layout.Row += layout.GetLineHeight();
						WriteAmountLine(pageWriter, layout, boldStyle, companyCode, companyName + StringTable.Get(-371548964) + localizer.Translate(StringTable.Get(-371547397)), companyDebit, companyCredit, true, exportWriter, linePrefixes[1], lineEnd, textCellFormat, numberCellFormat, emptyCell, false);
						pageWriter.NewPage();
						double grandDebit = 0.0;
						double grandCredit = 0.0;
						double sumDebit = 0.0;
						double sumCredit = 0.0;
						for (int index = 0; index < 5; ++index)
						{
							// The class code is the digit padded with zeros, so digit 4 gives
							// "40000000", which is then used to look up the name.
							string classTotalCode = index.ToString().PadRight(8, '0');
							string className = LookupClassName(companyCode, level, classTotalCode);
							layout.Row += layout.GetLineHeight();
							WriteAmountLine(pageWriter, layout, normalStyle, classTotalCode, className, buckets[index].GetDebit(), buckets[index].GetCredit(), true, exportWriter, linePrefixes[1], lineEnd, textCellFormat, numberCellFormat, emptyCell, false);
							sumDebit += buckets[index].GetDebit();
							sumCredit += buckets[index].GetCredit();
						}
						grandDebit += sumDebit;
						grandCredit += sumCredit;
						// Two line heights leave a blank line before the bold subtotal. The wide
						// flag lets the label use the code and name columns together.
						layout.Row += layout.GetLineHeight() * 2;
						WriteAmountLine(pageWriter, layout, boldStyle, localizer.Translate(StringTable.Get(-371547425)), string.Empty, sumDebit, sumCredit, true, exportWriter, linePrefixes[1], lineEnd, textCellFormat, numberCellFormat, emptyCell, true);
						layout.Row += layout.GetLineHeight();
						sumDebit = 0.0;
						sumCredit = 0.0;
						for (int index = 5; index < 10; ++index)
						{
							string classTotalCode = index.ToString().PadRight(8, '0');
							string className = LookupClassName(companyCode, level, classTotalCode);
							layout.Row += layout.GetLineHeight();
							WriteAmountLine(pageWriter, layout, normalStyle, classTotalCode, className, buckets[index].GetDebit(), buckets[index].GetCredit(), true, exportWriter, linePrefixes[1], lineEnd, textCellFormat, numberCellFormat, emptyCell, false);
							sumDebit += buckets[index].GetDebit();
							sumCredit += buckets[index].GetCredit();
						}
						grandDebit += sumDebit;
						grandCredit += sumCredit;
						layout.Row += layout.GetLineHeight() * 2;
						WriteAmountLine(pageWriter, layout, boldStyle, localizer.Translate(StringTable.Get(-371547441)), string.Empty, sumDebit, sumCredit, true, exportWriter, linePrefixes[1], lineEnd, textCellFormat, numberCellFormat, emptyCell, true);
						layout.Row += layout.GetLineHeight() * 2;
						WriteAmountLine(pageWriter, layout, boldStyle, localizer.Translate(StringTable.Get(-371547457)), string.Empty, grandDebit, grandCredit, true, exportWriter, linePrefixes[1], lineEnd, textCellFormat, numberCellFormat, emptyCell, true);
					}
					// The document is shown only when at least one page was produced.
					pageWriter.FinishPage();
					pageWriter.Finish();
					pageWriter.Save();
					if (pageWriter.GetPageCount() > 0)
					{
						pageWriter.Display(false);
					}
					Mouse.OverrideCursor = Cursors.Arrow;
				}
				// The export is finished even when the main query returned nothing, in which case
				// the file holds only the header and the end text.
				mainResult.FreeQuery();
				if (exportWriter != null)
				{
					string exportFileName = exportWriter.GetFileName();
					text = fileEnd;
					exportWriter.Write(text, 0, text.Length);
					exportWriter.Close();
					// The user is asked whether to open the export; if yes, it is opened with the
					// shell's default program for its file type.
					if (DialogHelper.Confirm(this, localizer.Translate(StringTable.Get(-371549691)), string.Format(localizer.Translate(StringTable.Get(-371547473)), exportFileName), MessageKind.Question))
					{
						Process.Start(new ProcessStartInfo(exportFileName) { UseShellExecute = true });
					}
				}
			}
			catch (Exception ex)
			{
				// Restores the cursor, because an exception can occur after the wait cursor was
				// set.
				Mouse.OverrideCursor = Cursors.Arrow;
				DialogHelper.ShowMessage(this, localizer.Translate(StringTable.Get(-371548216)), ex.Message, MessageKind.Error);
			}

			return false;
		}

		/// <summary>
		/// Size and font both go through pageWriter, so this must be called after it is created.
		/// Italic and underline are always off.
		/// </summary>
		private TextStyle CreateStyle(string fontName, bool bold, double size)
		{
			TextStyle style = new TextStyle()
			{
				Name = fontName,
				Family = new FontFamily(fontName)
			};
			style.SetBold(bold);
			style.SetItalic(false);
			style.SetUnderline(false);
			style.Size = pageWriter.ScaleFontSize(size);
			style.Font = pageWriter.CreateFont(fontName, false, bold, false);
			return style;
		}

		/// <summary>
		/// Each column takes the shared normalStyle and a translated caption, and is appended to
		/// the layout's column list in call order.
		/// </summary>
		private void AddColumn(double left, double right, string key, TextAlignment alignment)
		{
			ColumnDefinition column = new ColumnDefinition()
			{
				Left = left,
				Desc = localizer.Translate(key),
				Style = normalStyle
			};
			column.SetRight(right);
			column.SetAlignment(alignment);
			layout.GetColumns().Add(column);
		}

		/// <summary>
		/// At the matching level, the name comes straight from LookupAccountName. At other levels,
		/// the level-specific name is tried first, with LookupAccountName as the fallback.
		/// </summary>
		private string LookupClassName(string companyCode, string level, string code)
		{
			string name;
			if (level == StringTable.Get(-371546177))
			{
				name = LookupAccountName(companyCode, code);
			}
			else
			{
				MyQuery levelResult = connection.AddQuery(StringTable.Get(-371548074), new List<QueryParameter>
				{
					CreateParameter(StringTable.Get(-371547371), companyCode),
					CreateParameter(StringTable.Get(-371547385), level),
					CreateParameter(StringTable.Get(-371547411), code)
				}, true);
				if (levelResult.Status)
				{
					name = levelResult.FieldGet(StringTable.Get(-371547383));
				}
				else
				{
					name = LookupAccountName(companyCode, code);
				}
				levelResult.FreeQuery();
			}
			return name;
		}

		/// <summary>
		/// Returns the first 50 characters of the name, or an empty string when the query returns
		/// no row. The query is always freed.
		/// </summary>
		private string LookupAccountName(string companyCode, string code)
		{
			string name;
			MyQuery result = connection.AddQuery(StringTable.Get(-371548153), new List<QueryParameter>
			{
				CreateParameter(StringTable.Get(-371555396), companyCode),
				CreateParameter(StringTable.Get(-371548411), code)
			}, true);
			if (result.Status)
			{
				name = Truncate(result.FieldGet(StringTable.Get(-371549400)));
			}
			else
			{
				name = string.Empty;
			}
			result.FreeQuery();
			return name;
		}

		private static QueryParameter CreateParameter(string name, string value)
		{
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(name);
			parameter.SetValue(value);
			return parameter;
		}

		/// <summary>
		/// Names longer than 50 characters are cut; a 60-character name keeps its first 50.
		/// </summary>
		private static string Truncate(string value)
		{
			return value.Length > 50 ? value.Substring(0, 50) : value;
		}

		/// <summary>
		/// The cell spans from the current Row to Row plus one line height, and the text is drawn
		/// in black.
		/// </summary>
		private static void DrawCell(PageWriter writer, ReportLayout reportLayout, double left, double right, string text, TextStyle style, TextAlignment alignment)
		{
			CellBox box = new CellBox()
			{
				Left = left,
				Top = reportLayout.Row
			};
			box.SetRight(right);
			box.SetBottom((double)(reportLayout.Row + reportLayout.GetLineHeight()));
			writer.DrawText(box, text, style, Color.FromRgb(0, 0, 0), alignment);
		}

		/// <summary>
		/// Prints a total for each group whose prefix matches the current account but not the next
		/// one. Example: with prefix "41", current "41200000" and next "42000000", the total is
		/// printed.
		/// </summary>
		private void WriteGroupTotals(PageWriter writer, List<LineItem> groupItems, MyQuery query, string accountCode, ReportLayout reportLayout, TextStyle style, BufferedFile? exportWriter, string linePrefix, string lineEnd, string textFormat, string numberFormat, string emptyCell)
		{
			// When no next row exists, a fixed code from the string table is used instead, so the
			// groups still open can be compared against it.
			string nextCode = query.Status ? query.FieldGet(StringTable.Get(-371549026)) : StringTable.Get(-371547490);
			// Walks the list from the end toward the start and stops before the first entry.
			for (int index = groupItems.Count - 1; index > 0; --index)
			{
				LineItem item = groupItems[index];
				// Only groups still flagged for printing qualify. A printed group is zeroed and
				// unflagged, so it is not printed twice.
				if ((accountCode.Substring(0, item.GetPrefix().Length) == item.GetPrefix()) && (nextCode.Substring(0, item.GetPrefix().Length) != item.GetPrefix()) && item.IsPrintTotal())
				{
					reportLayout.Row += reportLayout.GetLineHeight();
					DrawCell(writer, reportLayout, 1.0, 18.0, item.GetPrefix(), style, TextAlignment.Left);
					DrawCell(writer, reportLayout, 20.0, 95.0, item.GetName(), style, TextAlignment.Left);
					// Debit and credit are skipped when their text, rounded to 4 places, equals
					// the string-table value it is compared with.
					if (formatter.RoundToString(item.GetDebit(), 4).Trim() != StringTable.Get(-371547519))
					{
						DrawCell(writer, reportLayout, 95.0, 120.0, item.GetDebit().ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
					}
					if (formatter.RoundToString(item.GetCredit(), 4).Trim() != StringTable.Get(-371547519))
					{
						DrawCell(writer, reportLayout, 120.0, 145.0, item.GetCredit().ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
					}
					// A positive balance goes in the 145–170 column and a negative one in the
					// 170–194 column. For example, debit 100 and credit 30 put 70 in the first.
					if (item.GetDebit() - item.GetCredit() != 0.0)
					{
						if (item.GetDebit() - item.GetCredit() > 0.0)
						{
							DrawCell(writer, reportLayout, 145.0, 170.0, (item.GetDebit() - item.GetCredit()).ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
						}
						else
						{
							DrawCell(writer, reportLayout, 170.0, 194.0, (item.GetDebit() - item.GetCredit()).ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
						}
					}
					// Each export line has six cells: the prefix, code and name, then debit,
					// credit and the two balance cells. Zero amounts become emptyCell, and a
					// period in the rounded text becomes a comma.
					if (exportWriter != null)
					{
						string val = linePrefix + string.Format(textFormat, (object)item.GetCode()) + string.Format(textFormat, (object)item.GetName());
						if (item.GetDebit() != 0.0)
						{
							val += string.Format(numberFormat, (object)formatter.RoundToString(item.GetDebit(), 2).Replace('.', ','));
						}
						else
						{
							val += string.Format(numberFormat, (object)emptyCell);
						}

						if (item.GetCredit() != 0.0)
						{
							val += string.Format(numberFormat, (object)formatter.RoundToString(item.GetCredit(), 2).Replace('.', ','));
						}
						else
						{
							val += string.Format(numberFormat, (object)emptyCell);
						}
						if (item.GetDebit() - item.GetCredit() != 0.0)
						{
							if (item.GetDebit() - item.GetCredit() >= 0.0)
							{
								val = val + string.Format(numberFormat, (object)formatter.RoundToString(item.GetDebit() - item.GetCredit(), 2).Replace('.', ',')) + string.Format(numberFormat, (object)emptyCell);
							}
							else
							{
								val = val + string.Format(numberFormat, (object)emptyCell) + string.Format(numberFormat, (object)formatter.RoundToString(item.GetDebit() - item.GetCredit(), 2).Replace('.', ','));
							}
						}
						else
						{
							val = val + string.Format(numberFormat, (object)emptyCell) + string.Format(numberFormat, (object)emptyCell);
						}

						val += lineEnd;
						exportWriter.Write(val, 0, val.Length);
					}
					// The page-break check runs after the row advances, so the next line starts on
					// a fresh page if this one passed the limit.
					reportLayout.Row += reportLayout.GetLineHeight();
					if (reportLayout.Row > reportLayout.GetHeight() - reportLayout.GetLineHeight() * 3)
					{
						writer.NewPage();
					}

					item.SetDebit(0.0);
					item.SetCredit(0.0);
					item.SetPrintTotal(false);
				}
			}
		}

		private void WriteAmountLine(PageWriter writer, ReportLayout reportLayout, TextStyle style, string code, string name, double debit, double credit, bool visible, BufferedFile? exportWriter, string linePrefix, string lineEnd, string textFormat, string numberFormat, string emptyCell, bool wide)
		{
			// Breaks the page before drawing when Row is past height minus three lines. Hidden
			// lines also run this check.
			if (reportLayout.Row > reportLayout.GetHeight() - reportLayout.GetLineHeight() * 3)
			{
				writer.NewPage();
			}
			// Only visible lines advance Row, so hidden accounts take no vertical space.
			if (visible)
			{
				reportLayout.Row += reportLayout.GetLineHeight();
				DrawCell(writer, reportLayout, 1.0, wide ? 95.0 : 18.0, code, style, TextAlignment.Left);
				if (name.Length > 0)
				{
					DrawCell(writer, reportLayout, 20.0, 95.0, name, style, TextAlignment.Left);
				}
				if (debit != 0.0)
				{
					DrawCell(writer, reportLayout, 95.0, 120.0, debit.ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
				}
				if (credit != 0.0)
				{
					DrawCell(writer, reportLayout, 120.0, 145.0, credit.ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
				}
			}

			// The balance is debit minus credit. Unlike in WriteGroupTotals, a tie here would go
			// to the left column, but the zero check already skips it.
			double num = debit;
			num -= credit;
			if ((num != 0.0) & visible)
			{
				if (debit >= credit)
				{
					DrawCell(writer, reportLayout, 145.0, 170.0, num.ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
				}
				else
				{
					DrawCell(writer, reportLayout, 170.0, 194.0, num.ToString(StringTable.Get(-371549110)), style, TextAlignment.Right);
				}
			}

			if (exportWriter != null)
			{
				string val = linePrefix + string.Format(textFormat, (object)code) + string.Format(textFormat, (object)name);
				if (debit != 0.0)
				{
					val += string.Format(numberFormat, (object)formatter.RoundToString(debit, 2).Replace('.', ','));
				}
				else
				{
					val += string.Format(numberFormat, (object)emptyCell);
				}

				if (credit != 0.0)
				{
					val += string.Format(numberFormat, (object)formatter.RoundToString(credit, 2).Replace('.', ','));
				}
				else
				{
					val += string.Format(numberFormat, (object)emptyCell);
				}
				// A hidden line is exported with both balance cells empty, even when its balance
				// is not zero.
				if ((num != 0.0) & visible)
				{
					if (debit >= credit)
					{
						val = val + string.Format(numberFormat, (object)formatter.RoundToString(num, 2).Replace('.', ',')) + string.Format(numberFormat, (object)emptyCell);
					}
					else
					{
						val = val + string.Format(numberFormat, (object)emptyCell) + string.Format(numberFormat, (object)formatter.RoundToString(num, 2).Replace('.', ','));
					}
				}
				else
				{
					val = val + string.Format(numberFormat, (object)emptyCell) + string.Format(numberFormat, (object)emptyCell);
				}
				val += lineEnd;
				exportWriter.Write(val, 0, val.Length);
			}
		}

		/// <summary>
		/// True when the code falls between the from and to values of any entry in either list.
		/// Comparison is by string order, so the 8-digit padding keeps the bounds aligned.
		/// </summary>
		private bool IsInRanges(string code, string[] fromCodes, string[] toCodes, string[] fromExcluded, string[] toExcluded)
		{
			bool flag = false;
			for (int index = 0; index < fromCodes.Length && !flag; ++index)
			{
				flag = (code.CompareTo(fromCodes[index]) >= 0) && (code.CompareTo(toCodes[index]) <= 0);
			}
			for (int index = 0; index < fromExcluded.Length && !flag; ++index)
			{
				flag = (code.CompareTo(fromExcluded[index]) >= 0) && (code.CompareTo(toExcluded[index]) <= 0);
			}

			return flag;
		}

		/// <summary>
		/// Adds the current row's debit and credit to the caller's totals, to one bucket and to
		/// every group item whose prefix the account code starts with.
		/// </summary>
		private void AccumulateAmounts(List<LineItem> groupItems, MyQuery query, ref double debitTotal, ref double creditTotal, List<Bucket> buckets)
		{
			string accountCode = query.FieldGet(StringTable.Get(-371549026));
			double debit = query.FieldGetDouble(StringTable.Get(-371548163));
			double credit = query.FieldGetDouble(StringTable.Get(-371549568));
			// The bucket comes from the code's first character: "5" gives 5. A non-digit gives a
			// value outside 0–9, which skips the bucket step.
			int digit = accountCode[0] - '0';
			debitTotal += debit;
			creditTotal += credit;
			if (digit >= 0 && digit <= 9)
			{
				buckets[digit].SetDebit(buckets[digit].GetDebit() + debit);
				buckets[digit].SetCredit(buckets[digit].GetCredit() + credit);
			}

			foreach (LineItem item in groupItems)
			{
				if (accountCode.Substring(0, item.GetPrefix().Length) == item.GetPrefix())
				{
					item.SetDebit(item.GetDebit() + debit);
					item.SetCredit(item.GetCredit() + credit);
				}
			}
		}

		/// <summary>
		/// Page numbers start at 1 because the layout's page starts at 0 and is increased before
		/// use. The right text becomes the number followed by a translated label.
		/// </summary>
		private void OnNewPage()
		{
			int page = layout.GetPage();
			layout.SetPage(page + 1);
			page = layout.GetPage();
			layout.SetRightText(page.ToString() + StringTable.Get(-371552548) + localizer.Translate(StringTable.Get(-371548228)));
			pageWriter.DrawHeader(layout);
		}
	}
}
