using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Reports {
	public sealed partial class RecordEditWindow5 : BaseWindow {
		readonly CalculationContext context;
		private FormController formController;
		private Shared.MyQuery query;
		readonly CodeValidator validator = new CodeValidator();
		readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
		readonly QueryService queryService = new QueryService();
		private string currentCode = string.Empty;
		private string initialCode = string.Empty;
		private TextBox sequenceTargetBox;
		private TextBox valueTargetBox;

		public RecordEditWindow5(CalculationContext id) {
			if(id != null) {
				context = id;
				Owner = id.Window;
			}

			InitializeComponent();
			SetupForm();
			Show();
		}

		public RecordEditWindow5(Window w, string newBirthAnalyzeOrigValue, TextBox inputTextBoxForNewId, TextBox inputTextBoxForNewIdBirth) {
			Owner = w;
			initialCode = newBirthAnalyzeOrigValue;
			sequenceTargetBox = inputTextBoxForNewId;
			valueTargetBox = inputTextBoxForNewIdBirth;
			InitializeComponent();
			SetupForm();
			Show();
		}

		private void SetupForm() {
			if(context != null && context.Mode != 0) {
				currentCode = context.GetValue(StringTable.Get(-371565473));
				query = queryService.OpenByLinkedPair(currentCode, context.GetValue(StringTable.Get(-371548984)));
			} else if(context != null) {
				currentCode = context.GetValue(StringTable.Get(-371565473));
			}

			var modeNames = new[] { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651))};
			Title = context != null ? context.Caption() + StringTable.Get(-371551719) + modeNames[(int)context.Mode] : localizer.Translate(StringTable.Get(-371469257)) + StringTable.Get(-371551719) + modeNames[0];

			formController = new FormController {
				TableName = StringTable.Get(-371561721), Window = this, Prepare = new InitializeCallback(PrepareFields),
				Mode = (EditMode)(context != null ? (int)context.Mode : 0),
				Save = new SaveCallback(Save), StatusPanel = StatusView, SaveButton = CancelButton
			};

			formController.Fields.Add(formController.CreateField(StringTable.Get(-371565473), currentCode == string.Empty ? initialCode : currentCode, new ValidationHandler(ValidateCode), FirstLabel, FirstBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new CommandHandler(Search), Button = LookupButton } }));
			formController.Fields.Add(formController.CreateField(StringTable.Get(-371548984), context != null ? (int)context.Mode == 0 ? string.Empty : query.FieldGet(StringTable.Get(-371548984)) : string.Empty, new ValidationHandler(ValidateSequence), SecondLabel, SecondBox));
			formController.Fields.Add(formController.CreateField(StringTable.Get(-371549012), context != null ? (int)context.Mode == 0 ? string.Empty : query.FieldGet(StringTable.Get(-371549012)) : string.Empty, new ValidationHandler(formController.ValidateRequired), ThirdLabel, ThirdBox));
			formController.Start();
		}

		private bool Search() {
			var dialog = new InputDialog(StringTable.Get(-371488706), new List<DialogField> {
				new DialogField { Caption = StringTable.Get(-371555574), InputBox = FirstBox },
				new DialogField { Caption = StringTable.Get(-371555588), InputBox = MessageBox }
			} , DialogKind.Search) {
				Owner = this
			};
			dialog.ShowDialog();
			return true;
		}

		private bool ValidateCode() {
			var lookupParameter = new QueryParameter();
			lookupParameter.SetName(StringTable.Get(-371555574));
			lookupParameter.SetValue(string.Empty);
			bool by = validator.Validate(formController, StringTable.Get(-371565473), formController.GetText(StringTable.Get(-371565473)), 3, ValidationMode.Normal, StringTable.Get(-371555577), new List<QueryParameter> { lookupParameter }, StringTable.Get(-371555588), out string s);
			MessageBox.Text = s;
			return by;
		}

		private bool ValidateSequence() {
			SecondBox.Text = SecondBox.Text.PadLeft(3, '0');
			bool by = !queryService.TryGetFieldValue(FirstBox.Text, SecondBox.Text, out _);
			if(!by) {
				StatusView.MessageText.Text = localizer.Translate(StringTable.Get(-371469254)) + SecondBox.Text;
			} else {
				StatusView.MessageText.Text = string.Empty;
			}
			return by;
		}

		private bool PrepareFields() {
			if(formController.Mode == EditMode.Modify || formController.Mode == EditMode.Delete) {
				FirstBox.IsEnabled = false;
				SecondBox.IsEnabled = false;
				LookupButton.IsEnabled = false; // Deactivate search button
				MessageBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), FirstBox.Text, StringTable.Get(-371555588), null);
			}
			return true;
		}

		private bool Save() {
			string tableName = StringTable.Get(-371469269);
			var codeParameter = new QueryParameter();
			codeParameter.SetName(StringTable.Get(-371565473));
			codeParameter.SetValue(FirstBox.Text);
			var sequenceParameter = new QueryParameter();
			sequenceParameter.SetName(StringTable.Get(-371548984));
			sequenceParameter.SetValue(SecondBox.Text);
			List<QueryParameter> keyFields = new List<QueryParameter> { codeParameter, sequenceParameter };

			var record = connection.AddQuery(StringTable.Get(-371468299) + tableName, keyFields, true);
			record.ClearFieldsInfo();

			var transaction = connection.BeginTransaction();
			if(formController.Mode == EditMode.New) {
				record.FieldPut(StringTable.Get(-371565473), FirstBox.Text);
				record.FieldPut(StringTable.Get(-371548984), SecondBox.Text);
			}

			record.FieldPut(StringTable.Get(-371549012), ThirdBox.Text);

			int result;
			if(formController.Mode == EditMode.New) {
				result = record.Insert(formController.TableName, transaction);
			} else if(formController.Mode == EditMode.Modify) {
				record.FieldPut(StringTable.Get(-371486488), string.Empty, false);
				result = record.Update(formController.TableName, tableName, keyFields, transaction);
			} else if(queryService.VerifyFieldPairUnique(transaction, FirstBox.Text, SecondBox.Text)) {
				result = record.Delete(formController.TableName, tableName, keyFields, transaction);
			} else result = -1;

			bool by = false;
			if(result >= 0) {
				if(context != null) {
					context.Saved = connection.Commit(transaction);
					if(context.Saved && context.GetValue(StringTable.Get(-371565473)) == currentCode) { context.Refresh(); }
				} else {
					if(!connection.Commit(transaction)) return false;
					if(sequenceTargetBox != null) sequenceTargetBox.Text = SecondBox.Text;
					if(valueTargetBox != null) valueTargetBox.Text = ThirdBox.Text;
					by = true;
				}
			} else connection.Rollback(transaction);
			record.FreeQuery();

			if(by) Close();

			return result >= 0;
		}

		private void OnUnloaded(object sender, RoutedEventArgs e) {
			if(query != null) query.FreeQuery();
		}
	}
}
