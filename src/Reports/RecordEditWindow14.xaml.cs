/*
 * Creates, edits or deletes one table row through a WPF window whose inputs are registered with a
 * BindingHost controller. The constructor opens the existing row when the request's mode is not
 * EditMode.UJ_REKORD. SetupFields binds each text box to a column key with its initial value,
 * validation handler and F1 lookup. LoadRecord then fills the dependent name boxes and enables or
 * disables inputs by mode. Several validation handlers also fill other fields: the amount feeds
 * interest, fee and the summary boxes, and the rates feed the expiry and accrual dates. SaveRecord
 * runs in one transaction (update, insert with a sequence step and journal row, or delete with a
 * follow-up statement) and then commits or rolls back as a whole.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Windows;

namespace Reports {
	public sealed partial class RecordEditWindow14 : BaseWindow {
		private readonly CodeValidator codeValidator = new CodeValidator();
		private readonly Formatter formatter = new Formatter();
		private readonly RecordValidator recordValidator = new RecordValidator();
		/// <summary>
		/// Fetched from the global store when the window is constructed. The explicit cast throws
		/// InvalidCastException if the stored object is not a Shared.MyConnect. SaveRecord runs
		/// every query, transaction, commit and rollback on this one connection.
		/// </summary>
		private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		/// <summary>
		/// Built from a string read from the global store at construction time. It translates the
		/// three mode captions for the title and the captions passed to the numeric and reference
		/// fields.
		/// </summary>
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
		private readonly QueryService queryService = new QueryService();
		/// <summary>
		/// Created in SetupFields, not in the constructor, so any handler that reads it assumes
		/// SetupFields has already run. It owns the field list, the current mode, typed getters and
		/// setters, and the generic validators that several fields reuse.
		/// </summary>
		private BindingHost controller;
		/// <summary>
		/// Carries the mode, the owner window, the key values of the row being edited and the
		/// parent request. SaveRecord reports success back through its Saved flag and Refresh call.
		/// </summary>
		private readonly CalculationContext request;
		/// <summary>
		/// The existing row, opened by the constructor and used as the source of initial values in
		/// SetupFields and LoadRecord. It stays null in EditMode.UJ_REKORD and when the lookup
		/// fails, and every reader checks for null before using it. OnWindowUnloaded frees it.
		/// </summary>
		private Shared.MyQuery record;
		/// <summary>
		/// Initial text for the code field. It stays empty when the request is null, or when the
		/// mode is EditMode.UJ_REKORD and there is no parent request.
		/// </summary>
		private string documentCode = string.Empty;

		/// <summary>
		/// The order here matters. The row must be loaded before SetupFields, because SetupFields
		/// reads its initial values from record. InitializeComponent must run before SetupFields,
		/// because SetupFields hands the XAML controls to the controller. Show comes last, once
		/// every field is bound.
		/// </summary>
		public RecordEditWindow14(CalculationContext request) {
			// A null request leaves request, record and documentCode unset. SetupFields then reads
			// request.Caption() and request.Mode unconditionally.
			if (request != null) {
				this.request = request;
				base.Owner = request.Window;
				// Any mode other than EditMode.UJ_REKORD refers to an existing row. That row is
				// opened by the code and partner keys taken from the request, and the code key
				// also becomes the initial code text.
				if (request.Mode != EditMode.UJ_REKORD) {
					this.documentCode = request.GetValue(StringTable.Get(-371542214));
					this.record = this.queryService.OpenWithTransactionPairB(request.GetValue(StringTable.Get(-371542214)), request.GetValue(StringTable.Get(-371541306)), null);
					// A failed open is freed at once and replaced by null. Later code then treats
					// the window as having no stored row, so string fields start empty and numeric
					// fields start at 0.0.
					if (!this.record.Status) {
						this.record.FreeQuery();
						this.record = null;
					}
				} else if (null != request.Parent) {
					this.documentCode = request.Parent.GetValue(StringTable.Get(-371555574));
				}
			}
			// InitializeComponent creates the named XAML controls that SetupFields and every
			// handler below use.
			this.InitializeComponent();
			this.SetupFields();
			base.Show();
		}

		/// <summary>
		/// Builds the title, creates the controller, and registers one field per bound input, each
		/// with a column key, an initial value, a validation handler, a label and a text box.
		/// Initial values come from record when it exists and default to empty text or 0.0
		/// otherwise. The F1 bindings attach lookup handlers, and those with a Button also wire the
		/// lookup button. Start is called only after every field has been registered.
		/// </summary>
		private void SetupFields() {
			string[] array = new string[] {
				this.localizer.Translate(StringTable.Get(-371466609)),
				this.localizer.Translate(StringTable.Get(-371466640)),
				this.localizer.Translate(StringTable.Get(-371466651))
			};
			// The mode's integer value indexes the three translated captions. It must therefore be
			// 0, 1 or 2, or the lookup throws IndexOutOfRangeException. For example, a mode whose
			// value is 1 picks the second caption, joined to the request caption by a separator
			// string.
			base.Title = this.request.Caption() + StringTable.Get(-371551719) + array[(int)this.request.Mode];

			// The controller receives the window, the table key, the current mode, the status
			// panel and the close button as its save button. It also gets LoadRecord as its
			// Prepare callback and SaveRecord as its Save callback, so those two methods run from
			// inside the controller rather than being called directly here.
			this.controller = new BindingHost(this) {
				TableName = StringTable.Get(-371564787),
				Window = this,
				Prepare = new InitializeCallback(this.LoadRecord),
				Mode = this.request.Mode,
				Save = new SaveCallback(this.SaveRecord),
				StatusPanel = StatusIndicator,
				SaveButton = CloseButton
			};

			// The code field takes its initial text from documentCode rather than from record. Its
			// last argument is NameTextBox, which ValidateCode and LookupCode also fill with the
			// matching name.
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371542214), this.documentCode, new ValidationHandler(this.ValidateCode), CodeLabel, CodeTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupCode),
				Button = CodeLookupButton
				}
			}, NameTextBox));
			// The partner field is one half of the row key that SaveRecord uses for update and
			// delete. In EditMode.UJ_REKORD SaveRecord replaces it with a freshly generated value.
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541306), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371541306)) : string.Empty, new ValidationHandler(this.controller.ValidateValue), PartnerLabel, PartnerTextBox, null, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543885), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371543885)) : string.Empty, new ValidationHandler(this.controller.ValidateRequired), ReviewerLabel, ReviewerTextBox, null, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543249), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371543249)) : string.Empty, new ValidationHandler(this.controller.ValidateValue), SupervisorLabel, SupervisorTextBox, null, null));
			// With no stored row, the account and second-account fields start with a fixed table
			// string rather than empty text. The third account starts empty.
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371481617), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371481617)) : StringTable.Get(-371546903), new ValidationHandler(this.ValidateAccount), AccountLabel, AccountTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupAccount), 
				Button = AccountLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371481647), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371481647)) : StringTable.Get(-371546903), new ValidationHandler(this.ValidateSecondAccount), SecondAccountLabel, SecondAccountTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupSecondAccount), 
				Button = SecondAccountLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371481661), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371481661)) : string.Empty, new ValidationHandler(this.ValidateThirdAccount), ThirdAccountLabel, ThirdAccountTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupThirdAccount), 
				Button = ThirdAccountLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541374), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371541374)) : string.Empty, new ValidationHandler(this.ValidateBranch), BranchLabel, BranchTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupBranch), 
				Button = BranchLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543400), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371543400)) : string.Empty, new ValidationHandler(this.ValidateCurrency), CurrencyLabel, CurrencyTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupCurrency), 
				Button = CurrencyLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371530463), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371530463)) : string.Empty, new ValidationHandler(this.ValidateRegion), RegionLabel, RegionTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupRegion), 
				Button = RegionLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543351), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371543351)) : string.Empty, new ValidationHandler(this.ValidateDepartment), DepartmentLabel, DepartmentTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupDepartment), 
				Button = DepartmentLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543427), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371543427)) : string.Empty, new ValidationHandler(this.ValidateProject), ProjectLabel, ProjectTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupProject), 
				Button = ProjectLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543458), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371543458)) : string.Empty, new ValidationHandler(this.ValidateCostCenter), CostCenterLabel, CostCenterTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupCostCenter), 
				Button = CostCenterLookupButton
				}
			}, null));
			// Date fields convert the stored DateTime to text through formatter.ToDateText. Their
			// F1 binding opens the controller's calendar and has no separate lookup button.
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543220), (this.record != null) ? this.formatter.ToDateText(this.record.FieldGetDate(StringTable.Get(-371543220))) : string.Empty, new ValidationHandler(this.controller.ValidateDate), StartDateLabel, StartDateTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.controller.ShowCalendar)
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543296), (this.record != null) ? this.formatter.ToDateText(this.record.FieldGetDate(StringTable.Get(-371543296))) : string.Empty, new ValidationHandler(this.controller.ValidateDate), EndDateLabel, EndDateTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.controller.ShowCalendar)
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543337), (this.record != null) ? this.formatter.ToDateText(this.record.FieldGetDate(StringTable.Get(-371543337))) : string.Empty, new ValidationHandler(this.ValidateReviewDate), ReviewDateLabel, ReviewDateTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.controller.ShowCalendar)
				}
			}, null));
			// The cast to FormController selects the overload that takes a numeric initial value,
			// a translated caption and format arguments. Amount, interest and fee pass 14, 2,
			// while the two rate fields pass 6, 2 with a different format key.
			this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371530156), (this.record != null) ? this.record.FieldGetDouble(StringTable.Get(-371530156)) : 0.0, this.localizer.Translate(StringTable.Get(-371530156)), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ValidationHandler(this.ValidateAmount), AmountLabel, AmountTextBox, null, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543114), (this.record != null) ? this.formatter.ToDateText(this.record.FieldGetDate(StringTable.Get(-371543114))) : string.Empty, new ValidationHandler(this.controller.ValidateDate), PostDateLabel, PostDateTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.controller.ShowCalendar)
				}
			}, null));
			this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371481773), (this.record != null) ? this.record.FieldGetDouble(StringTable.Get(-371481773)) : 0.0, this.localizer.Translate(StringTable.Get(-371481773)), StringTable.Get(-371548330), 6, 2, StringTable.Get(-371586088), new ValidationHandler(this.ValidateRate), RateLabel, RateTextBox, null, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543141), (this.record != null) ? this.formatter.ToDateText(this.record.FieldGetDate(StringTable.Get(-371543141))) : string.Empty, new ValidationHandler(this.controller.ValidateDate), ExpiryDateLabel, ExpiryDateTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.controller.ShowCalendar)
				}
			}, null));
			this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371544036), (this.record != null) ? this.record.FieldGetDouble(StringTable.Get(-371544036)) : 0.0, this.localizer.Translate(StringTable.Get(-371544036)), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ValidationHandler(this.controller.ValidateValue), InterestLabel, InterestTextBox, null, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543112), (this.record != null) ? this.formatter.ToDateText(this.record.FieldGetDate(StringTable.Get(-371543112))) : string.Empty, new ValidationHandler(this.controller.ValidateDate), MaturityLabel, MaturityTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.controller.ShowCalendar)
				}
			}, null));
			this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371481787), (this.record != null) ? this.record.FieldGetDouble(StringTable.Get(-371481787)) : 0.0, this.localizer.Translate(StringTable.Get(-371481787)), StringTable.Get(-371548330), 6, 2, StringTable.Get(-371586088), new ValidationHandler(this.ValidateAccrualRate), AccrualRateLabel, AccrualRateTextBox, null, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371543155), (this.record != null) ? this.formatter.ToDateText(this.record.FieldGetDate(StringTable.Get(-371543155))) : string.Empty, new ValidationHandler(this.controller.ValidateDate), AccrualDateLabel, AccrualDateTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.controller.ShowCalendar)
				}
			}, null));
			this.controller.Fields.Add(((FormController)this.controller).CreateField(StringTable.Get(-371544050), (this.record != null) ? this.record.FieldGetDouble(StringTable.Get(-371544050)) : 0.0, this.localizer.Translate(StringTable.Get(-371544050)), StringTable.Get(-371548330), 14, 2, StringTable.Get(-371467824), new ValidationHandler(this.controller.ValidateValue), FeeLabel, FeeTextBox, null, null));
			// The two reference fields always start empty, even when a row exists, because nothing
			// reads them from record. In edit modes LoadRecord disables them. SaveRecord writes
			// them only into the journal row created on insert.
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371459385), string.Empty, this.localizer.Translate(StringTable.Get(-371543828)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.ValidateReference), ReferenceLabel, ReferenceTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupReference),
				Button = ReferenceLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371459401), string.Empty, this.localizer.Translate(StringTable.Get(-371543842)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.ValidateAltReference), AltReferenceLabel, AltReferenceTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupAltReference),
				Button = AltReferenceLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371481687), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371481687)) : string.Empty, new ValidationHandler(this.ValidateClass), ClassLabel, ClassTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupClass),
				Button = ClassLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371481701), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371481701)) : string.Empty, new ValidationHandler(this.ValidateType), TypeLabel, TypeTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupType),
				Button = TypeLookupButton
				}
			}, null));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371481715), (this.record != null) ? this.record.FieldGet(StringTable.Get(-371481715)) : string.Empty, new ValidationHandler(this.ValidateNotes), NotesLabel, NotesTextBox, new List<KeyBinding> {
				new KeyBinding {
				Key = System.Windows.Input.Key.F1, 
				Handler = new CommandHandler(this.LookupNotes),
				Button = NotesLookupButton
				}
			}, null));
			// Start runs once the full field list is in place.
			this.controller.Start();
		}

		/// <summary>
		/// Runs the standard date check first. Only when that check passes, and only in
		/// EditMode.UJ_REKORD, it copies the review date into the post date and maturity boxes, and
		/// only into a box that is still empty. Existing entries are never overwritten, and the
		/// result is the date check's own result.
		/// </summary>
		private bool ValidateReviewDate() {
			bool flag = this.controller.ValidateDate();
			if (flag && this.request.Mode == EditMode.UJ_REKORD) {
				if (this.PostDateTextBox.Text == string.Empty) {
					this.PostDateTextBox.Text = this.ReviewDateTextBox.Text;
				}
				if (this.MaturityTextBox.Text == string.Empty) {
					this.MaturityTextBox.Text = this.ReviewDateTextBox.Text;
				}
			}
			return flag;
		}

		/// <summary>
		/// Always returns true, so the amount never blocks leaving the field. Side effects run only
		/// when the amount is non-zero and the current field's sz() value differs from the raw text
		/// of the amount field.
		/// </summary>
		private bool ValidateAmount() {
			double num = this.controller.GetNumber(StringTable.Get(-371530156));
			if (this.controller.Fields[this.controller.CurrentIndex].sz() != this.controller.GetRawText(StringTable.Get(-371530156)) && num != 0.0) {
				// The percentage is parsed from the text that queryService.SaveRecordFields
				// returns for a fixed key.
				double nsq = this.formatter.ParseNumber(this.queryService.SaveRecordFields(StringTable.Get(-371473066), null, null, null));
				// Rounds the percentage share to a whole number, with halves rounded away from
				// zero. For example, an amount of 1250 at 8 gives 1250 * 8 / 100 = 100. An amount
				// of 1250 at 3 gives 37.5, which becomes 38.
				double val = Math.Round(num * nsq / 100.0, 0, MidpointRounding.AwayFromZero);
				// Interest and fee receive the computed value only while they are still zero, so a
				// value the user has already entered is kept.
				if (this.controller.GetNumber(StringTable.Get(-371544036)) == 0.0) {
					this.controller.SetValue(StringTable.Get(-371544036), val, 0);
				}
				if (this.controller.GetNumber(StringTable.Get(-371544050)) == 0.0) {
					this.controller.SetValue(StringTable.Get(-371544050), val, 0);
				}
				// Mirrors the amount into both summary boxes, using the table format string and
				// the invariant culture so the decimal separator does not depend on the machine's
				// locale.
				this.TertiaryAmountTextBox.Text = (this.SecondaryAmountTextBox.Text = num.ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture));
			}
			return true;
		}

		/// <summary>
		/// Always returns true. When formatter.nxm returns false for the current expiry date and
		/// the rate is positive, the expiry date is recomputed as the review date plus (long)(365 /
		/// rate * 100) days. For example, a rate of 50 gives 730 days and a rate of 12.5 gives
		/// 2920. The cast truncates, so a rate of 3 gives 12166, not 12166.67. A zero or negative
		/// rate leaves the expiry date alone, which also avoids dividing by zero.
		/// </summary>
		private bool ValidateRate() {
			DateTime v = this.controller.GetDate(StringTable.Get(-371543141));
			if (!this.formatter.nxm(v)) {
				double num = this.controller.GetNumber(StringTable.Get(-371481773));
				if (num > 0.0) {
					v = this.controller.GetDate(StringTable.Get(-371543337));
					long days = (long)(365.0 / num * 100.0);
					v = v.AddDays((double)days);
					this.controller.SetValue(StringTable.Get(-371543141), this.formatter.ToDateText(v));
				}
			}
			return true;
		}

		/// <summary>
		/// Same rule as ValidateRate, applied to the accrual rate and written to the accrual date.
		/// The base is still the review date. For example, an accrual rate of 25 sets the accrual
		/// date 1460 days after the review date.
		/// </summary>
		private bool ValidateAccrualRate() {
			DateTime v = this.controller.GetDate(StringTable.Get(-371543155));
			if (!this.formatter.nxm(v)) {
				double num = this.controller.GetNumber(StringTable.Get(-371481787));
				if (num > 0.0) {
					v = this.controller.GetDate(StringTable.Get(-371543337));
					long days = (long)(365.0 / num * 100.0);
					v = v.AddDays((double)days);
					this.controller.SetValue(StringTable.Get(-371543155), this.formatter.ToDateText(v));
				}
			}
			return true;
		}

		/// <summary>
		/// Delegates to the shared code validator with the code text, length argument 3 and
		/// ValidationMode.Standard. It passes one named parameter whose value is empty, and
		/// NameTextBox receives the matching name. Its result decides whether the code field is
		/// accepted.
		/// </summary>
		private bool ValidateCode() {
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371555574));
			parameter.SetValue(string.Empty);
			return this.codeValidator.Validate(
				this.controller, StringTable.Get(-371542214), this.controller.GetText(StringTable.Get(-371542214)), 3, ValidationMode.Standard, StringTable.Get(-371555577), new List<QueryParameter> {
					parameter
				}, StringTable.Get(-371555588), this.NameTextBox
			);
		}

		/// <summary>
		/// Opens a modal selection dialog owned by this window with two columns: code into
		/// CodeTextBox and name into NameTextBox. It always returns true, whatever the user picks
		/// or cancels.
		/// </summary>
		private bool LookupCode() {
			InputDialog db = new InputDialog(StringTable.Get(-371488706), new List<DialogField> {
					new DialogField {
						Caption = StringTable.Get(-371555574), 
						InputBox = CodeTextBox
					}, 
					new DialogField {
						Caption = StringTable.Get(-371555588),
						InputBox = NameTextBox
					}
				}, DialogKind.Select);
			// Setting Owner before ShowDialog keeps the dialog modal over this window rather than
			// the application's main window.
			db.Owner = this;
			db.ShowDialog();
			return true;
		}

		/// <summary>
		/// Same pattern as ValidateCode, for the first account with length argument 2. The matching
		/// name goes to AccountNameTextBox. ValidateSecondAccount repeats it for the second account
		/// against the same table keys.
		/// </summary>
		private bool ValidateAccount() {
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371458459));
			parameter.SetValue(string.Empty);
			return this.codeValidator.Validate(this.controller, StringTable.Get(-371481617), this.controller.GetText(StringTable.Get(-371481617)), 2, ValidationMode.Standard, StringTable.Get(-371478082), new List<QueryParameter> {
					parameter
				}, StringTable.Get(-371458473), this.AccountNameTextBox);
		}

		private bool LookupAccount() {
			InputDialog db = new InputDialog(StringTable.Get(-371459417), new List<DialogField> {
					new DialogField {
						Caption = StringTable.Get(-371458459),
						InputBox = AccountTextBox
					}, 
					new DialogField {
						Caption = StringTable.Get(-371458473),
						InputBox = AccountNameTextBox
					}
				}, DialogKind.Select);
			db.Owner = this;
			db.ShowDialog();
			return true;
		}

		private bool ValidateSecondAccount() {
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371458459));
			parameter.SetValue(string.Empty);
			return this.codeValidator.Validate(this.controller, StringTable.Get(-371481647), this.controller.GetText(StringTable.Get(-371481647)), 2, ValidationMode.Standard, StringTable.Get(-371478082), new List<QueryParameter> {
					parameter
				}, StringTable.Get(-371458473), this.SecondAccountNameTextBox);
		}

		private bool LookupSecondAccount() {
			InputDialog db = new InputDialog(StringTable.Get(-371459417), new List<DialogField> {
					new DialogField {
						Caption = StringTable.Get(-371458459),
						InputBox = SecondAccountTextBox
					}, 
					new DialogField {
						Caption = StringTable.Get(-371458473),
						InputBox = SecondAccountNameTextBox
					}
				}, DialogKind.Select);
			db.Owner = this;
			db.ShowDialog();
			return true;
		}

		/// <summary>
		/// The third account is checked against different table keys from the first two, and its
		/// name goes to ThirdAccountNameTextBox.
		/// </summary>
		private bool ValidateThirdAccount() {
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371459814));
			parameter.SetValue(string.Empty);
			return this.codeValidator.Validate(this.controller, StringTable.Get(-371481661), this.controller.GetText(StringTable.Get(-371481661)), 2, ValidationMode.Standard, StringTable.Get(-371478107), new List<QueryParameter> {
					parameter
				}, StringTable.Get(-371543188), this.ThirdAccountNameTextBox);
		}

		private bool LookupThirdAccount() {
			InputDialog db = new InputDialog(StringTable.Get(-371459411), new List<DialogField> {
					new DialogField {
						Caption = StringTable.Get(-371459814),
						InputBox = ThirdAccountTextBox
					}, 
					new DialogField {
						Caption = StringTable.Get(-371543188),
						InputBox = ThirdAccountNameTextBox
					}
				}, DialogKind.Select);
			db.Owner = this;
			db.ShowDialog();
			return true;
		}

		/// <summary>
		/// Branch, region, department, reference, alternative reference, class and type are all
		/// checked by the controller against the current code text. Branch is the only one that
		/// passes true as the last argument. The reference, class and type fields pass null for the
		/// name box.
		/// </summary>
		private bool ValidateBranch() {
			return this.controller.VerifyCodeState(this.CodeTextBox.Text, this.BranchTextBox, this.BranchNameTextBox, true);
		}

		private bool LookupBranch() {
			return this.controller.ShowLinkedMessage(this.CodeTextBox.Text, this.BranchTextBox.Text, this.BranchTextBox, this.BranchNameTextBox, true);
		}

		/// <summary>
		/// An empty currency is valid and clears the name box without running a query. Otherwise
		/// the validator runs with ValidationMode.Optional and returns the name through an out
		/// string, which is then written to CurrencyNameTextBox.
		/// </summary>
		private bool ValidateCurrency() {
			bool flag = this.CurrencyTextBox.Text == string.Empty;
			if (!flag) {
				QueryParameter parameter = new QueryParameter();
				parameter.SetName(StringTable.Get(-371541532));
				parameter.SetValue(string.Empty);
				flag = this.codeValidator.Validate(this.controller, StringTable.Get(-371543400), this.controller.GetText(StringTable.Get(-371543400)), 8, ValidationMode.Optional, StringTable.Get(-371541606), new List<QueryParameter> {
						parameter
					}, StringTable.Get(-371541631), out string s);
				this.CurrencyNameTextBox.Text = s;
			} else {
				this.CurrencyNameTextBox.Text = string.Empty;
			}
			return flag;
		}

		private bool LookupCurrency() {
			InputDialog db = new InputDialog(StringTable.Get(-371541506), new List<DialogField> {
					new DialogField {
						Caption = StringTable.Get(-371541532), 
						InputBox = CurrencyTextBox
					}, 
					new DialogField {
						Caption = StringTable.Get(-371541631),
						InputBox = CurrencyNameTextBox
					}
				}, DialogKind.Select);
			db.Owner = this;
			db.ShowDialog();
			return true;
		}

		private bool ValidateRegion() {
			return this.controller.VerifyCodeState(this.CodeTextBox.Text, this.RegionTextBox, this.RegionNameTextBox, false);
		}

		private bool LookupRegion() {
			return this.controller.ShowLinkedMessage(this.CodeTextBox.Text, this.RegionTextBox.Text, this.RegionTextBox, this.RegionNameTextBox, false);
		}

		private bool ValidateDepartment() {
			return this.controller.VerifyCodeState(this.CodeTextBox.Text, this.DepartmentTextBox, this.DepartmentNameTextBox, false);
		}

		private bool LookupDepartment() {
			return this.controller.ShowLinkedMessage(this.CodeTextBox.Text, this.DepartmentTextBox.Text, this.DepartmentTextBox, this.DepartmentNameTextBox, false);
		}

		/// <summary>
		/// An empty project is valid and clears the name. A non-empty project is always accepted:
		/// the lookup only fills the name box, which is set to empty when no row matches.
		/// </summary>
		private bool ValidateProject() {
			bool flag = this.ProjectTextBox.Text == string.Empty;
			bool result;
			if (!flag) {
				// Left-pads with zeros to eight characters before the lookup, so "42" becomes
				// "00000042". Input already eight or more characters long is left unchanged.
				this.ProjectTextBox.Text = this.ProjectTextBox.Text.PadLeft(8, '0');
				// The query is keyed by the code and the padded project value, and it is freed
				// whether or not a row was found.
				Shared.MyQuery db = this.queryService.OpenByPairItems(this.CodeTextBox.Text, this.ProjectTextBox.Text);
				if (db.Status) {
					this.ProjectNameTextBox.Text = db.FieldGet(StringTable.Get(-371459624));
				} else {
					this.ProjectNameTextBox.Text = string.Empty;
				}
				db.FreeQuery();
				result = true;
			} else {
				this.ProjectNameTextBox.Text = string.Empty;
				result = flag;
			}
			return result;
		}

		private bool LookupProject() {
			// The dialog filter is built by inserting the current code text into a format string,
			// so the project list offered depends on the code field.
			string arg = string.Format(StringTable.Get(-371459437), this.CodeTextBox.Text);
			InputDialog db = new InputDialog(StringTable.Get(-371459445), new List<DialogField> {
					new DialogField {
						Caption = StringTable.Get(-371571851),
						InputBox = ProjectTextBox
					}, 
					new DialogField {
						Caption = StringTable.Get(-371459624),
						InputBox = ProjectNameTextBox
					}
				}, arg, DialogKind.Select);
			db.Owner = this;
			db.ShowDialog();
			return true;
		}

		/// <summary>
		/// An empty cost center is valid without a query, and its name box is left as it was. A
		/// non-empty value is checked with length argument 10 and ValidationMode.Required, with the
		/// name written to CostCenterNameTextBox.
		/// </summary>
		private bool ValidateCostCenter() {
			bool flag = this.CostCenterTextBox.Text == string.Empty;
			if (!flag) {
				QueryParameter parameter = new QueryParameter();
				parameter.SetName(StringTable.Get(-371463027));
				parameter.SetValue(string.Empty);
				flag = this.codeValidator.Validate(this.controller, StringTable.Get(-371543458), this.controller.GetText(StringTable.Get(-371543458)), 10, ValidationMode.Required, StringTable.Get(-371480012), new List<QueryParameter> {
						parameter
					}, StringTable.Get(-371463041), this.CostCenterNameTextBox);
			}
			return flag;
		}

		private bool LookupCostCenter() {
			InputDialog db = new InputDialog(StringTable.Get(-371463071), new List<DialogField> {
					new DialogField {
						Caption = StringTable.Get(-371463027), 
						InputBox = CostCenterTextBox
					}, 
					new DialogField {
						Caption = StringTable.Get(-371463041),
						InputBox = CostCenterNameTextBox
					}
				}, DialogKind.Select);
			db.Owner = this;
			db.ShowDialog();
			return true;
		}

		private bool ValidateReference() {
			return this.controller.VerifyCodeState(this.CodeTextBox.Text, this.ReferenceTextBox, null, false);
		}

		private bool LookupReference() {
			return this.controller.ShowLinkedMessage(this.CodeTextBox.Text, this.ReferenceTextBox.Text, this.ReferenceTextBox, null, false);
		}

		private bool ValidateAltReference() {
			return this.controller.VerifyCodeState(this.CodeTextBox.Text, this.AltReferenceTextBox, null, false);
		}

		private bool LookupAltReference() {
			return this.controller.ShowLinkedMessage(this.CodeTextBox.Text, this.AltReferenceTextBox.Text, this.AltReferenceTextBox, null, false);
		}

		private bool ValidateClass() {
			return this.controller.VerifyCodeState(this.CodeTextBox.Text, this.ClassTextBox, null, false);
		}

		private bool LookupClass() {
			return this.controller.ShowLinkedMessage(this.CodeTextBox.Text, this.ClassTextBox.Text, this.ClassTextBox, null, false);
		}

		private bool ValidateType() {
			return this.controller.VerifyCodeState(this.CodeTextBox.Text, this.TypeTextBox, null, false);
		}

		private bool LookupType() {
			return this.controller.ShowLinkedMessage(this.CodeTextBox.Text, this.TypeTextBox.Text, this.TypeTextBox, null, false);
		}

		/// <summary>
		/// Notes go through the record validator rather than the controller, again against the
		/// current code text and with no name box.
		/// </summary>
		private bool ValidateNotes() {
			return this.recordValidator.LookupCodeInput(this.controller, this.CodeTextBox.Text, this.NotesTextBox, null);
		}

		private bool LookupNotes() {
			return this.recordValidator.ShowLookupDialog(this, this.CodeTextBox.Text, this.NotesTextBox, null);
		}

		/// <summary>
		/// Registered as the controller's Prepare callback. It first fills the name boxes for code
		/// and both accounts from the current text. In any mode other than EditMode.UJ_REKORD it
		/// then locks the key and reference inputs, fills the remaining name boxes and checkboxes
		/// from record, and in EditMode.RE_KORD also disables every other input. In
		/// EditMode.UJ_REKORD only the approved checkbox is preset. It always returns true.
		/// </summary>
		private bool LoadRecord() {
			this.NameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.CodeTextBox.Text, StringTable.Get(-371555588), null);
			this.AccountNameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371478082), StringTable.Get(-371458459), this.AccountTextBox.Text, StringTable.Get(-371458473), null);
			this.SecondAccountNameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371478082), StringTable.Get(-371458459), this.SecondAccountTextBox.Text, StringTable.Get(-371458473), null);
			if (this.request.Mode != EditMode.UJ_REKORD) {
				// The code is part of the row key used by SaveRecord for update and delete, so it
				// cannot be changed once a row exists.
				this.CodeTextBox.IsEnabled = false;
				this.CodeLookupButton.IsEnabled = false;
				this.PartnerTextBox.Text = ((this.record != null) ? this.record.FieldGet(StringTable.Get(-371541306)) : string.Empty);
				this.ThirdAccountNameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371478107), StringTable.Get(-371459814), this.ThirdAccountTextBox.Text, StringTable.Get(-371543188), null);
				// Branch and department names are fetched by the code pair through an out value,
				// unlike the other names, which come from BuildSelectedFieldValue.
				this.queryService.TryGetFieldWithTransaction(this.CodeTextBox.Text, this.BranchTextBox.Text, out string s, null);
				this.BranchNameTextBox.Text = s;
				this.RegionNameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541674), StringTable.Get(-371541540), this.RegionTextBox.Text, StringTable.Get(-371541667), null);
				this.queryService.TryGetFieldWithTransaction(this.CodeTextBox.Text, this.DepartmentTextBox.Text, out s, null);
				this.DepartmentNameTextBox.Text = s;
				this.CurrencyNameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371541606), StringTable.Get(-371541532), this.CurrencyTextBox.Text, StringTable.Get(-371541631), null);
				this.ProjectNameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371561801), StringTable.Get(-371571837), this.ProjectTextBox.Text, StringTable.Get(-371571851), null);
				this.CostCenterNameTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371480012), StringTable.Get(-371463027), this.CostCenterTextBox.Text, StringTable.Get(-371463041), null);
				// Reference fields feed only the journal row written on insert, and they start
				// empty, so they are disabled in edit modes.
				this.ReferenceTextBox.IsEnabled = false;
				this.ReferenceLookupButton.IsEnabled = false;
				this.AltReferenceTextBox.IsEnabled = false;
				this.AltReferenceLookupButton.IsEnabled = false;
				this.AltReferenceTextBox.IsEnabled = false;
				// The checkboxes compare stored flag strings with fixed table strings. The closed
				// flag is compared with a different string from the active and approved flags. The
				// four amount boxes use the same invariant format as ValidateAmount.
				if (this.record != null) {
					this.IsClosedCheckBox.IsChecked = new bool?(this.record.FieldGet(StringTable.Get(-371481729)) == StringTable.Get(-371577682));
					this.IsActiveCheckBox.IsChecked = new bool?(this.record.FieldGet(StringTable.Get(-371481759)) == StringTable.Get(-371548322));
					this.IsApprovedCheckBox.IsChecked = new bool?(this.record.FieldGet(StringTable.Get(-371482613)) == StringTable.Get(-371548322));
					this.PrimaryAmountTextBox.Text = this.record.FieldGetDouble(StringTable.Get(-371543070)).ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
					this.SecondaryAmountTextBox.Text = this.record.FieldGetDouble(StringTable.Get(-371543988)).ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
					this.SubtotalTextBox.Text = this.record.FieldGetDouble(StringTable.Get(-371543084)).ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
					this.TertiaryAmountTextBox.Text = this.record.FieldGetDouble(StringTable.Get(-371544002)).ToString(StringTable.Get(-371549110), CultureInfo.InvariantCulture);
					this.RemarksTextBox.Text = this.record.FieldGet(StringTable.Get(-371543501));
				}
				// EditMode.RE_KORD leaves every input disabled, so the user can only view the row
				// and trigger the save callback. That callback takes SaveRecord's delete branch,
				// because this mode is neither EditMode.UJ_REKORD nor EditMode.MO_REKORD.
				if (this.request.Mode == EditMode.RE_KORD) {
					this.ReviewerTextBox.IsEnabled = false;
					this.SupervisorTextBox.IsEnabled = false;
					this.AccountTextBox.IsEnabled = false;
					this.AccountLookupButton.IsEnabled = false;
					this.SecondAccountTextBox.IsEnabled = false;
					this.SecondAccountLookupButton.IsEnabled = false;
					this.ThirdAccountTextBox.IsEnabled = false;
					this.ThirdAccountLookupButton.IsEnabled = false;
					this.BranchTextBox.IsEnabled = false;
					this.BranchLookupButton.IsEnabled = false;
					this.CurrencyTextBox.IsEnabled = false;
					this.CurrencyLookupButton.IsEnabled = false;
					this.RegionTextBox.IsEnabled = false;
					this.RegionLookupButton.IsEnabled = false;
					this.DepartmentTextBox.IsEnabled = false;
					this.DepartmentLookupButton.IsEnabled = false;
					this.ProjectTextBox.IsEnabled = false;
					this.ProjectLookupButton.IsEnabled = false;
					this.CostCenterTextBox.IsEnabled = false;
					this.CostCenterLookupButton.IsEnabled = false;
					this.StartDateTextBox.IsEnabled = false;
					this.EndDateTextBox.IsEnabled = false;
					this.ReviewDateTextBox.IsEnabled = false;
					this.AmountTextBox.IsEnabled = false;
					this.PostDateTextBox.IsEnabled = false;
					this.RateTextBox.IsEnabled = false;
					this.ExpiryDateTextBox.IsEnabled = false;
					this.InterestTextBox.IsEnabled = false;
					this.MaturityTextBox.IsEnabled = false;
					this.AccrualRateTextBox.IsEnabled = false;
					this.AccrualDateTextBox.IsEnabled = false;
					this.FeeTextBox.IsEnabled = false;
					this.ClassTextBox.IsEnabled = false;
					this.ClassLookupButton.IsEnabled = false;
					this.TypeTextBox.IsEnabled = false;
					this.TypeLookupButton.IsEnabled = false;
					this.NotesTextBox.IsEnabled = false;
					this.NotesLookupButton.IsEnabled = false;
					this.IsClosedCheckBox.IsEnabled = false;
					this.IsActiveCheckBox.IsEnabled = false;
					this.IsApprovedCheckBox.IsEnabled = false;
					this.RemarksTextBox.IsEnabled = false;
				}
			} else {
				// A new row starts with approved checked. SaveRecord writes whatever the box holds
				// at save time.
				this.IsApprovedCheckBox.IsChecked = new bool?(true);
			}
			return true;
		}

		/// <summary>
		/// Registered as the controller's Save callback. All statements share one transaction,
		/// which is committed only if each step reports a non-negative count. Otherwise it is
		/// rolled back, and request.Saved plus Refresh report a successful commit.
		/// </summary>
		private bool SaveRecord() {
			string selectSql = StringTable.Get(-371459112);
			string originalSql = StringTable.Get(-371567625);
			string balanceSql = StringTable.Get(-371459471);
			string sequenceSql = StringTable.Get(-371482452);
			string condition = StringTable.Get(-371459160);
			string code = this.CodeTextBox.Text;
			string partnerCode = this.PartnerTextBox.Text;
			// The key pair comes from the code and partner boxes as they are at the start of the
			// method. It drives the update and delete conditions, and it is renamed and reused for
			// the follow-up delete statement.
			List<QueryParameter> keyParameters = new List<QueryParameter>();
			QueryParameter codeParameter = new QueryParameter();
			codeParameter.SetName(StringTable.Get(-371542214));
			codeParameter.SetValue(this.CodeTextBox.Text);
			keyParameters.Add(codeParameter);
			QueryParameter partnerParameter = new QueryParameter();
			partnerParameter.SetName(StringTable.Get(-371541306));
			partnerParameter.SetValue(this.PartnerTextBox.Text);
			keyParameters.Add(partnerParameter);
			Shared.MyQuery original = null;
			// The target query is opened with no parameters before the transaction begins. Its
			// field buffer is then cleared and refilled from the controller, so it serves only as
			// the carrier for the values written by Update or Insert.
			Shared.MyQuery query = this.connection.AddQuery(selectSql, new List<QueryParameter>(), true);
			DbTransaction transaction = this.connection.BeginTransaction();
			bool result;
			query.ClearFieldsInfo();
			this.queryService.CopyRecordFields(this.controller, query);
			// After the controller's values are copied, six columns are forced to null, including
			// the currency, region, project and cost center keys.
			query.SetNull(StringTable.Get(-371481675));
			query.SetNull(StringTable.Get(-371543400));
			query.SetNull(StringTable.Get(-371481689));
			query.SetNull(StringTable.Get(-371530463));
			query.SetNull(StringTable.Get(-371543427));
			query.SetNull(StringTable.Get(-371543458));
			// Both EditMode.MO_REKORD and EditMode.UJ_REKORD write the row. Any other mode takes
			// the delete branch.
			if (this.controller.Mode == EditMode.UJ_REKORD || this.controller.Mode == EditMode.MO_REKORD) {
				// For an update, the stored row is reopened inside the transaction by its code and
				// partner. The balance logic below compares its amount columns.
				if (this.controller.Mode == EditMode.MO_REKORD) {
					List<QueryParameter> originalParameters = new List<QueryParameter>();
					QueryParameter originalCode = new QueryParameter();
					originalCode.SetName(StringTable.Get(-371542214));
					originalCode.SetValue(code);
					originalParameters.Add(originalCode);
					QueryParameter originalPartner = new QueryParameter();
					originalPartner.SetName(StringTable.Get(-371541306));
					originalPartner.SetValue(partnerCode);
					originalParameters.Add(originalPartner);
					original = this.connection.AddQuery(originalSql, originalParameters, true, transaction);
				} else {
					// For an insert, the next partner number comes from a per-code sequence row
					// read within the transaction. For example, a stored value of 41 produces
					// formatter.blj(42, 7), and no sequence row produces formatter.blj(1, 7).
					Shared.MyQuery sequence = this.queryService.OpenByIdWithTransaction(code, transaction);
					if (sequence.Status) {
						partnerCode = this.formatter.blj(this.formatter.ToInt(sequence.FieldGet(StringTable.Get(-371481913))) + 1, 7);
					} else {
						partnerCode = this.formatter.blj(1, 7);
					}
					sequence.FreeQuery();
					List<QueryParameter> sequenceParameters = new List<QueryParameter>();
					QueryParameter sequenceCode = new QueryParameter();
					sequenceCode.SetName(StringTable.Get(-371555574));
					sequenceCode.SetValue(code);
					sequenceParameters.Add(sequenceCode);
					QueryParameter sequenceValue = new QueryParameter();
					sequenceValue.SetName(StringTable.Get(-371481913));
					sequenceValue.SetValue(partnerCode);
					sequenceParameters.Add(sequenceValue);
					// The new value is written back to the sequence before the main row is
					// inserted, so it is committed or rolled back together with that row. The
					// generated partner then replaces whatever the partner box held.
					this.connection.Execute(sequenceSql, sequenceParameters, transaction);
					query.FieldPut(StringTable.Get(-371541306), partnerCode);
				}
				// The balance row is looked up by code and the partner key. For an insert, that is
				// the newly generated partner, not the text in the box.
				List<QueryParameter> balanceParameters = new List<QueryParameter>();
				QueryParameter balanceCode = new QueryParameter();
				balanceCode.SetName(StringTable.Get(-371543716));
				balanceCode.SetValue(code);
				balanceParameters.Add(balanceCode);
				QueryParameter balancePartner = new QueryParameter();
				balancePartner.SetName(StringTable.Get(-371543730));
				balancePartner.SetValue(partnerCode);
				balanceParameters.Add(balancePartner);
				Shared.MyQuery balance = this.connection.AddQuery(balanceSql, balanceParameters, true, transaction);
				if (this.controller.Mode == EditMode.MO_REKORD) {
					// On update, the primary amount column takes the balance figure only when the
					// balance row exists and the stored row's amount differs from its stored
					// primary amount. In every other case it is reset to 0.0. The subtotal column
					// below follows the same rule with its own balance figure.
					if (balance.Status && original != null && original.Status && original.FieldGetDouble(StringTable.Get(-371530156)) != original.FieldGetDouble(StringTable.Get(-371543070))) {
						query.FieldPut(StringTable.Get(-371543070), balance.FieldGetDouble(StringTable.Get(-371460660)), 2, false);
					} else {
						query.FieldPut(StringTable.Get(-371543070), 0.0, 0, false);
					}
					if (balance.Status && original != null && original.Status && original.FieldGetDouble(StringTable.Get(-371530156)) != original.FieldGetDouble(StringTable.Get(-371543084))) {
						query.FieldPut(StringTable.Get(-371543084), balance.FieldGetDouble(StringTable.Get(-371460683)), 2, false);
					} else {
						query.FieldPut(StringTable.Get(-371543084), 0.0, 0, false);
					}
				} else {
					// On insert, the primary amount is parsed from its text box after removing a
					// fixed table string from the text.
					query.FieldPut(StringTable.Get(-371543070), this.formatter.ParseNumber(this.PrimaryAmountTextBox.Text.Replace(StringTable.Get(-371549532), string.Empty)), 2, false);
				}
				if (original != null) {
					original.FreeQuery();
				}
				balance.FreeQuery();
				// Secondary and tertiary amounts are always parsed from their boxes, which
				// ValidateAmount keeps equal to the amount whenever it changes.
				query.FieldPut(StringTable.Get(-371543988), this.formatter.ParseNumber(this.SecondaryAmountTextBox.Text.Replace(StringTable.Get(-371549532), string.Empty)), 2, false);
				query.FieldPut(StringTable.Get(-371544002), this.formatter.ParseNumber(this.TertiaryAmountTextBox.Text.Replace(StringTable.Get(-371549532), string.Empty)), 2, false);
				query.FieldPut(StringTable.Get(-371543501), this.RemarksTextBox.Text, true);
				// A new row always gets the same closed flag value, whatever the checkbox shows.
				// On update the checkbox decides between the two flag strings.
				if (this.controller.Mode == EditMode.UJ_REKORD) {
					query.FieldPut(StringTable.Get(-371481729), StringTable.Get(-371557116));
				} else {
					query.FieldPut(StringTable.Get(-371481729), (this.IsClosedCheckBox.IsChecked == true) ? StringTable.Get(-371577682) : StringTable.Get(-371557116));
				}
				query.FieldPut(StringTable.Get(-371481759), (this.IsActiveCheckBox.IsChecked == true) ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
				query.FieldPut(StringTable.Get(-371482613), (this.IsApprovedCheckBox.IsChecked == true) ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
				// An update is keyed by the original code and partner. A result of 0 rows still
				// counts as success, because only a negative result fails.
				if (this.controller.Mode == EditMode.MO_REKORD) {
					result = query.Update(StringTable.Get(-371564787), condition, keyParameters, transaction) >= 0;
				} else {
					result = query.Insert(StringTable.Get(-371564787), transaction) >= 0;
					if (result) {
						// After a successful insert, one journal row is added in the same
						// transaction. It records the code, the new partner, the review date, the
						// amount twice, the reference texts, the current time, a global value, the
						// machine name and two numbers drawn within the transaction.
						Shared.MyQuery journal = this.connection.AddQuery(StringTable.Get(-371459214), new List<QueryParameter>(), true, transaction);
						journal.ClearFieldsInfo();
						journal.FieldPut(StringTable.Get(-371543716), code);
						journal.FieldPut(StringTable.Get(-371543730), partnerCode);
						journal.FieldPut(StringTable.Get(-371543774), this.controller.GetDate(StringTable.Get(-371543337)));
						journal.FieldPut(StringTable.Get(-371543814), this.queryService.ReadFieldAndUpdate(transaction, StringTable.Get(-371473016), null));
						journal.FieldPut(StringTable.Get(-371543828), this.ReferenceTextBox.Text);
						journal.FieldPut(StringTable.Get(-371543842), this.AltReferenceTextBox.Text);
						journal.FieldPut(StringTable.Get(-371543802), this.controller.GetNumber(StringTable.Get(-371530156)), 2, false);
						journal.FieldPut(StringTable.Get(-371543788), StringTable.Get(-371548322));
						journal.FieldPut(StringTable.Get(-371587533), StringTable.Get(-371548330));
						journal.FieldPut(StringTable.Get(-371543800), this.controller.GetNumber(StringTable.Get(-371530156)), 2, false);
						journal.FieldPut(StringTable.Get(-371481813), DateTime.Now);
						journal.FieldPut(StringTable.Get(-371481827), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
						journal.FieldPut(StringTable.Get(-371481841), Environment.MachineName);
						journal.FieldPut(StringTable.Get(-371543760), StringTable.Get(-371548330));
						// NextNumberCode receives the transaction, so its number is drawn inside
						// the same unit of work as the journal insert.
						journal.FieldPut(StringTable.Get(-371568479), this.queryService.NextNumberCode(StringTable.Get(-371459254), transaction));
						result = journal.Insert(StringTable.Get(-371561798), transaction) >= 0;
						journal.FreeQuery();
					}
				}
			} else {
				// Delete removes the main row by its key pair and then runs a second statement
				// with the same values.
				result = query.Delete(StringTable.Get(-371564787), condition, keyParameters, transaction) >= 0;
				if (result) {
					string deleteSql = StringTable.Get(-371460677);
					// The key list is reused with its two parameters renamed, so the second
					// statement binds the same code and partner values under different parameter
					// names.
					keyParameters[0].SetName(StringTable.Get(-371543716));
					keyParameters[1].SetName(StringTable.Get(-371543730));
					result = this.connection.Execute(deleteSql, keyParameters, transaction) >= 0;
				}
			}
			// Saved is true only when the commit itself succeeds, and Refresh runs only then. On
			// any failed step the whole transaction is rolled back, including the sequence update
			// and journal row.
			if (result) {
				this.request.Saved = this.connection.Commit(transaction);
				if (this.request.Saved) {
					this.request.Refresh();
				}
			} else {
				this.connection.Rollback(transaction);
			}
			// The target query is freed on both the commit and rollback paths. The original,
			// balance and sequence queries were already freed earlier in the method.
			query.FreeQuery();
			return result;
		}

		/// <summary>
		/// Frees the row opened in the constructor, which stayed open because SetupFields and
		/// LoadRecord read their values from it.
		/// </summary>
		private void OnWindowUnloaded(object sender, RoutedEventArgs e) {
			if (this.record != null) {
				this.record.FreeQuery();
			}
		}
	}
}
