/*
 * Provides a WPF window for adding, editing or deleting one query record keyed by a table code and
 * a zero-padded code. It serves either a CalculationContext or a caller that passes text boxes to
 * fill. The constructors set the owner and inputs. MakeForm then loads any existing record, builds
 * the title and registers five fields with a FormController whose Prepare, Save and check
 * delegates point back into this class. Save writes the field values through a parameterised query
 * inside one transaction and then commits or rolls back. On success it refreshes the context or
 * copies code and title into the caller's boxes, then closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Reports;

namespace Editors {
	public sealed partial class QueryEditWindow : BaseWindow {

		/// <summary>
		/// Null when the window is opened through the owner-and-text-box constructor, so each
		/// context use below is guarded by a null check.
		/// </summary>
		private readonly CalculationContext context;
		private readonly Shared.MyConnect connect = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
		private readonly QueryService queryService = new QueryService();
		private readonly CodeValidator validator = new CodeValidator();

		private string tableCode = string.Empty;
		/// <summary>
		/// Table code handed in by the second constructor; it is the table field's start value only
		/// while tableCode is still empty.
		/// </summary>
		private string initialTableCode = string.Empty;
		/// <summary>
		/// Row loaded in non-Add modes to seed the fields; it is released in Alabak_Closed.
		/// </summary>
		private Shared.MyQuery record;
		private FormController controller;

		/// <summary>
		/// Caller's boxes that receive the saved code and title when there is no context; either
		/// may be null.
		/// </summary>
		private TextBox codeTarget;
		private TextBox titleTarget;

		public QueryEditWindow(CalculationContext source) {
			if (source != null) {
				context = source;
				Owner = source.Window;
			}

			InitializeComponent();
			MakeForm();
			// Show is non-modal, so the constructor returns while the window stays open.
			this.Show();
		}

		public QueryEditWindow(Window owner, string code, TextBox codeBox, TextBox titleBox) {
			Owner = owner;
			initialTableCode = code;
			codeTarget = codeBox;
			titleTarget = titleBox;

			InitializeComponent();
			MakeForm();
			this.Show();
		}

		private void MakeForm() {
			// Only non-Add modes read the existing row, keyed by the context's table and code
			// values; Add takes just the table code.
			if(context != null && context.Mode != EditMode.Add) {
				tableCode = context.GetValue(StringTable.Get(-371571837));
				record = queryService.OpenByPairItems(tableCode, context.GetValue(StringTable.Get(-371571851)));
			} else if(context != null) {
				tableCode = context.GetValue(StringTable.Get(-371571837));
			}

			String[] s;
			s = new[] {
				localizer.Translate(StringTable.Get(-371466609)),
				localizer.Translate(StringTable.Get(-371466640)),
				localizer.Translate(StringTable.Get(-371466651))
			};

			// The mode is cast to an index into the three translated mode words, so Mode values 0,
			// 1 and 2 must line up with the array; with no context the word at index 0 is used.
			this.Title = context != null
				? context.Caption() + StringTable.Get(-371551719) + s[(int)context.Mode]
				: localizer.Translate(StringTable.Get(-371459627)) + StringTable.Get(-371551719) + s[0];

			controller = new FormController() {
				TableName = StringTable.Get(-371561801),
				Window = this,
				Prepare = this.PrepareControls,
				Mode = context != null ? context.Mode : EditMode.Add,
				Save = this.Save,
				StatusPanel = statusPanel,
				SaveButton = secondaryButton
			};

			// F1 in the table box, or the help button, opens ShowLookup.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371571837), tableCode == string.Empty ? initialTableCode : tableCode, this.CheckTable, tableLabel, tableBox, 
				new List<KeyBinding> { new KeyBinding() { Key = Key.F1, Handler = this.ShowLookup, Button = helpButton } }, (TextBox)null));

			// Without a context, or in Add mode, the field starts empty; otherwise record must
			// have been loaded by the branch above.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371571851), context != null ? context.Mode == EditMode.Add 
				? string.Empty : record.FieldGet(StringTable.Get(-371571851)) : string.Empty, 
				this.CheckCode, codeLabel, codeBox, (List<KeyBinding>)null, (TextBox)null));

			controller.Fields.Add(controller.CreateField(StringTable.Get(-371459624), context != null ? context.Mode == EditMode.Add 
				? string.Empty : record.FieldGet(StringTable.Get(-371459624)) : string.Empty, controller.ValidateRequired, titleLabel, titleBox, (List<KeyBinding>)null, (TextBox)null));

			controller.Fields.Add(controller.CreateField(StringTable.Get(-371459638), context != null ? context.Mode == EditMode.Add 
				? string.Empty : record.FieldGet(StringTable.Get(-371459638)) : string.Empty, controller.ValidateValue, valueLabel, valueBox, (List<KeyBinding>)null, (TextBox)null));

			controller.Fields.Add(controller.CreateField(StringTable.Get(-371459652), context != null ? context.Mode == EditMode.Add 
				? string.Empty : record.FieldGet(StringTable.Get(-371459652)) : string.Empty, controller.ValidateValue, extraLabel, extraBox, (List<KeyBinding>)null, (TextBox)null));
			// Start runs only after all five fields are registered.
			controller.Start();
		}

		private bool ShowLookup() {
			InputDialog myEditor = new InputDialog(StringTable.Get(-371488706), new List<DialogField> {
				new DialogField { Caption = StringTable.Get(-371555574), InputBox = tableBox },
				new DialogField { Caption = StringTable.Get(-371555588), InputBox = messageBox },
			}, DialogKind.Filter) { Owner = this };
			// ShowDialog blocks while the dialog works on the tableBox and messageBox it was
			// given; the method reports true regardless.
			myEditor.ShowDialog();
			return true;
		}

		private bool CheckTable() {
			var r = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371555574));
			parameter.SetValue(string.Empty);
			r.Add(parameter);

			// Validates the current table text, with a single parameter set to an empty string,
			// and shows the returned text in messageBox.
			bool q = validator.Validate(controller, StringTable.Get(-371571837), controller.GetText(StringTable.Get(-371571837)), 3, default(ValidationMode), StringTable.Get(-371555577), r, StringTable.Get(-371555588), out var s);
			messageBox.Text = s;
			return q;
		}

		private bool CheckCode() {
			// Pads on the left to five characters before the lookup, so 42 becomes 00042; longer
			// codes are left unchanged.
			codeBox.Text = codeBox.Text.PadLeft(5, '0');
			Shared.MyQuery z = queryService.OpenByPairItems(tableBox.Text, codeBox.Text);
			// The code passes only when no row with this table and code exists; an existing row
			// puts a translated message plus the code in the status panel.
			bool b = !z.Status;

			if (z.Status) {
				statusPanel.MessageText.Text = localizer.Translate(StringTable.Get(-371459666)) + codeBox.Text;
			} else {
				statusPanel.MessageText.Text = string.Empty;
			}

			z.FreeQuery();
			return b;
		}

		private bool Save() {
			string table;
			int count;

			table = StringTable.Get(-371459681);
			QueryParameter tableParameter = new QueryParameter();
			tableParameter.SetName(StringTable.Get(-371571837));
			tableParameter.SetValue(tableBox.Text);
			QueryParameter codeParameter = new QueryParameter();
			codeParameter.SetName(StringTable.Get(-371571851));
			codeParameter.SetValue(codeBox.Text);
			var values = new List<QueryParameter>() { tableParameter, codeParameter };

			Shared.MyQuery query;
			// Table and code are the query parameters, and the same values list later keys Update
			// and Delete.
			query = connect.AddQuery(StringTable.Get(-371459719) + table, values, true);
			query.ClearFieldsInfo();
			DbTransaction transaction = connect.BeginTransaction();

			// Key fields are written only for Add, since in Edit and Delete the row is addressed
			// through values and those boxes are disabled.
			if(controller.Mode == EditMode.Add) {
				query.FieldPut(StringTable.Get(-371571837), tableBox.Text);
				query.FieldPut(StringTable.Get(-371571851), codeBox.Text);
			}

			query.FieldPut(StringTable.Get(-371459624), titleBox.Text);
			query.FieldPut(StringTable.Get(-371459638), valueBox.Text, true);
			query.FieldPut(StringTable.Get(-371459652), extraBox.Text, true);

			// Any mode other than Add or Edit is handled as a delete, which runs only when
			// VerifyTableFieldUnique returns true; otherwise a count of -1 forces a rollback.
			if(controller.Mode == EditMode.Add) {
				count = query.Insert(controller.TableName, transaction);
			} else if(controller.Mode == EditMode.Edit) {
				count = query.Update(controller.TableName, table, values, transaction);
			} else if(queryService.VerifyTableFieldUnique(transaction, tableBox.Text, codeBox.Text)) {
				count = query.Delete(controller.TableName, table, values, transaction);
			} else {
				count = -1;
			}

			bool result = false;
			// A count of zero still commits; only a negative count rolls back.
			if(count >= 0) {
				if (context != null) {
					context.Saved = connect.Commit(transaction);
					result = context.Saved;

					if(context.Saved) {
						// Refreshes the context only if its current table value still matches the
						// table this window was opened with.
						if(context.GetValue(StringTable.Get(-371571837)) == tableCode) {
							context.Refresh();
						}
					}
				} else {
					if (connect.Commit(transaction)) {
						if (codeTarget != null) {
							codeTarget.Text = codeBox.Text;
						}

						if (titleTarget != null) {
							titleTarget.Text = titleBox.Text;
						}

						result = true;
					}
				}

			} else {
				connect.Rollback(transaction);
			}

			// The query is freed on every path, and the window closes only after a successful
			// commit.
			query.FreeQuery();

			if(result) {
				Close();
			}

			return result;
		}

		/// <summary>
		/// Edit and Delete lock the key fields and the lookup button and fill messageBox from
		/// BuildSelectedFieldValue for the table text; Delete also locks the remaining boxes.
		/// </summary>
		private bool PrepareControls() {
			if(controller.Mode == EditMode.Edit || controller.Mode == EditMode.Delete) {
				tableBox.IsEnabled = false;
				codeBox.IsEnabled = false;
				helpButton.IsEnabled = false;
				messageBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), tableBox.Text, StringTable.Get(-371555588), null);

				if(controller.Mode == EditMode.Delete) {
					titleBox.IsEnabled = false;
					valueBox.IsEnabled = false;
					extraBox.IsEnabled = false;
				}
			}

			return true;
		}

		/// <summary>
		/// Releases the row loaded by MakeForm; record stays null when none was opened.
		/// </summary>
		private void Alabak_Closed(object sender, RoutedEventArgs e) {
			if (record != null) {
				record.FreeQuery();
			}
		}
	}

}
