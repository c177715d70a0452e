/*
 * Creates, edits or deletes one record keyed by a code and an eight-character number. It opens
 * either from a calculation context or as a helper that hands the saved number and description
 * back to its opener. InitializeForm registers three fields with a FormController, and LoadForm
 * sets the type options and locks controls by mode. Save writes in one transaction, optionally
 * runs a follow-up statement, then commits or rolls back. currentRecord, opened for non-new modes,
 * is freed when the window unloads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Reports;

namespace Editors
{
	/// <summary>
	/// Interaction logic for RecordEditWindow18.xaml
	/// </summary>
	public sealed partial class RecordEditWindow18 : BaseWindow
	{
		private FormController controller;

		private readonly Formatter formatter = new Formatter();

		private readonly CalculationContext context;

		private readonly CodeValidator codeValidator = new CodeValidator();
		
		private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));

		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

		private readonly QueryService queryService = new QueryService();

		/// <summary>
		/// Opened only when a context is in a non-new mode; otherwise it stays null, and only
		/// Modify and Delete paths read it.
		/// </summary>
		private Shared.MyQuery currentRecord;

		private string code = string.Empty;

		private string defaultCode = string.Empty;

		private string defaultNumber = string.Empty;

		private string defaultDescription = string.Empty;
		
		/// <summary>
		/// Used by LoadForm to pick the default option; Save uses the same value when no option is
		/// checked.
		/// </summary>
		private string defaultType = StringTable.Get(-371581038);

		private TextBox numberTarget;

		private TextBox descriptionTarget;

		/// <summary>
		/// Set only by the five-argument constructor; Save then stores the saved number in Tag.
		/// </summary>
		private bool returnsNumber;

		public RecordEditWindow18(CalculationContext calculationContext)
		{
			if (calculationContext != null)
			{
				context = calculationContext;
				Owner = calculationContext.Window;
			}
			InitializeComponent();
			InitializeForm();
			Show();
		}

		/// <summary>
		/// Save copies the saved number and description into these two text boxes. A default
		/// description longer than 50 characters is cut to 50, and null arguments keep the field
		/// defaults.
		/// </summary>
		public RecordEditWindow18(Window owner, string recordCode, TextBox numberTextBox, TextBox descriptionTextBox, string number = null, string description = null, string type = null)
		{
			Owner = owner;
			defaultCode = recordCode;
			numberTarget = numberTextBox;
			descriptionTarget = descriptionTextBox;
			if (number != null)
			{
				defaultNumber = number;
			}
			if (description != null)
			{
				defaultDescription = ((description.Length > 50) ? description.Substring(0, 50) : description);
			}
			if (type != null)
			{
				defaultType = type;
			}
			InitializeComponent();
			InitializeForm();
			Show();
		}

		/// <summary>
		/// Tag stays empty unless Save succeeds, in which case it holds the saved number. This
		/// constructor does not call Show, so display is left to the caller.
		/// </summary>
		public RecordEditWindow18(Window owner, string recordCode, string number, string description, string type)
		{
			base.Tag = string.Empty;
			Owner = owner;
			defaultCode = recordCode;
			defaultNumber = number;
			defaultDescription = description;
			defaultType = type;
			returnsNumber = true;
			InitializeComponent();
			InitializeForm();
		}

		private void InitializeForm()
		{
			if (context != null && context.Mode != EditMode.New)
			{
				code = context.GetValue(StringTable.Get(-371555396));
				currentRecord = queryService.OpenByNameCode(code, context.GetValue(StringTable.Get(-371548411)));
			}
			else if (context != null)
			{
				code = context.GetValue(StringTable.Get(-371555396));
			}
			string[] modeNames = new string[3]
			{
				localizer.Translate(StringTable.Get(-371466609)),
				localizer.Translate(StringTable.Get(-371466640)),
				localizer.Translate(StringTable.Get(-371466651))
			};
			// Mode names are indexed by (int)context.Mode, so the mode must map to 0, 1 or 2.
			// Without a context the first name is used.
			Title = ((context != null) ? (context.Caption() + StringTable.Get(-371551719) + modeNames[(int)context.Mode]) : (localizer.Translate(StringTable.Get(-371584706)) + StringTable.Get(-371551719) + modeNames[0]));
			controller = new FormController
			{
				TableName = StringTable.Get(-371561712),
				Window = this,
				Prepare = LoadForm,
				Mode = ((context != null) ? context.Mode : EditMode.New),
				Save = Save,
				StatusPanel = itemSelector,
				SaveButton = saveButton
			};
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371555396), (!(code == string.Empty)) ? code : defaultCode, ValidateCode, codeLabel, codeBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = Key.F1,
					Handler = ShowLookup,
					Button = lookupButton
				}
			}, null));
			// Number and description come from the defaults unless a context is in a non-new mode,
			// in which case they come from currentRecord.
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371548411), (context == null) ? defaultNumber : ((context.Mode == EditMode.New) ? defaultNumber : currentRecord.FieldGet(StringTable.Get(-371548411))), ValidateNumber, numberLabel, numberBox, null, null));
			controller.Fields.Add(controller.CreateField(StringTable.Get(-371549400), (context == null) ? defaultDescription : ((context.Mode == EditMode.New) ? defaultDescription : currentRecord.FieldGet(StringTable.Get(-371549400))), controller.ValidateRequired, descriptionLabel, descriptionBox, null, null));
			controller.Start();
		}
		
		private bool ShowLookup()
		{
			new InputDialog(StringTable.Get(-371488706), new List<DialogField>
			{
				new DialogField
				{
					Caption = StringTable.Get(-371555574),
					InputBox = codeBox
				},
				new DialogField
				{
					Caption = StringTable.Get(-371555588),
					InputBox = statusBox
				}
			}, DialogKind.Lookup)
			{
				Owner = this
			}.ShowDialog();
			return true;
		}

		private bool ValidateCode()
		{
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371555574));
			parameter.SetValue(string.Empty);
			parameters.Add(parameter);
			string text;
			bool result = codeValidator.Validate(controller, StringTable.Get(-371555396), controller.GetText(StringTable.Get(-371555396)), 3, ValidationMode.Default, StringTable.Get(-371555577), parameters, StringTable.Get(-371555588), out text);
			statusBox.Text = text;
			return result;
		}

		private bool ValidateNumber()
		{
			// Pads the number to eight characters with trailing zeros, so 123 becomes 12300000;
			// longer text is left unchanged. The check fails, and the number is shown in the
			// message, when TryGetFieldWithTransaction finds it already used for this code.
			numberBox.Text = numberBox.Text.PadRight(8, '0');
			bool isFree = !queryService.TryGetFieldWithTransaction(codeBox.Text, numberBox.Text, out string existingValue, null);
			if (!isFree)
			{
				itemSelector.MessageText.Text = localizer.Translate(StringTable.Get(-371468249)) + numberBox.Text;
				return isFree;
			}
			itemSelector.MessageText.Text = string.Empty;
			return isFree;
		}

		private bool Save()
		{
			// The query, update and delete share one where clause keyed by code and number. The
			// method returns whether every step ended non-negative.
			string whereClause;
			bool closeWindow = false;

			whereClause = StringTable.Get(-371468268);
			List<QueryParameter> keyParameters = new List<QueryParameter>();
			QueryParameter codeParameter = new QueryParameter();
			codeParameter.SetName(StringTable.Get(-371555396));
			codeParameter.SetValue(codeBox.Text);
			keyParameters.Add(codeParameter);
			QueryParameter numberParameter = new QueryParameter();
			numberParameter.SetName(StringTable.Get(-371548411));
			numberParameter.SetValue(numberBox.Text);
			keyParameters.Add(numberParameter);
			var myQuery = connection.AddQuery(StringTable.Get(-371467266) + whereClause, keyParameters, true);
			myQuery.ClearFieldsInfo();
			DbTransaction transaction = connection.BeginTransaction();
			// Key fields are put only for inserts; updates and deletes reach the row through
			// whereClause and keyParameters.
			if (controller.Mode == EditMode.New)
			{
				myQuery.FieldPut(StringTable.Get(-371555396), codeBox.Text);
				myQuery.FieldPut(StringTable.Get(-371548411), numberBox.Text);
			}
			// The first checked option, in order from first to eighth, supplies the type. If none
			// is checked, the fallback equal to defaultType's initial value is used. noneOption is
			// never read here.
			string type = (firstOption.IsChecked == true) ? StringTable.Get(-371546903) : string.Empty;
			if (type == string.Empty)
			{
				type = (secondOption.IsChecked == true) ? StringTable.Get(-371489001) : string.Empty;
			}
			if (type == string.Empty)
			{
				type = (thirdOption.IsChecked == true) ? StringTable.Get(-371489263) : string.Empty;
			}
			if (type == string.Empty)
			{
				type = (fourthOption.IsChecked == true) ? StringTable.Get(-371485589) : string.Empty;
			}
			if (type == string.Empty)
			{
				type = (fifthOption.IsChecked == true) ? StringTable.Get(-371485616) : string.Empty;
			}
			if (type == string.Empty)
			{
				type = (sixthOption.IsChecked == true) ? StringTable.Get(-371485607) : string.Empty;
			}
			if (type == string.Empty)
			{
				type = (seventhOption.IsChecked == true) ? StringTable.Get(-371485618) : string.Empty;
			}
			if (type == string.Empty)
			{
				type = (eighthOption.IsChecked == true) ? StringTable.Get(-371485641) : string.Empty;
			}
			if (type == string.Empty)
			{
				type = StringTable.Get(-371581038);
			}
			myQuery.FieldPut(StringTable.Get(-371547357), (activeCheckBox.IsChecked == true) ? StringTable.Get(-371555223) : StringTable.Get(-371548964));
			// Description is cut to 100 characters here, while the constructor cuts defaults to
			// 50.
			myQuery.FieldPut(StringTable.Get(-371549400), (descriptionBox.Text.Length > 100) ? descriptionBox.Text.Substring(0, 100) : descriptionBox.Text);
			myQuery.FieldPut(StringTable.Get(-371566128), type);
			myQuery.FieldPutDateTime(StringTable.Get(-371470885), formatter.nxn(DateTime.Now));
			myQuery.FieldPut(StringTable.Get(-371467298), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
			myQuery.FieldPut(StringTable.Get(-371467328), Environment.MachineName);
			int result;
			if (controller.Mode == EditMode.New)
			{
				result = myQuery.Insert(controller.TableName, transaction);
			}
			else if (controller.Mode == EditMode.Modify)
			{
				// Modify also blanks this field before updating.
				myQuery.FieldPut(StringTable.Get(-371486488), string.Empty, false);
				result = myQuery.Update(controller.TableName, whereClause, keyParameters, transaction);
			}
			else if (queryService.VerifyThreeTableFields(transaction, codeBox.Text, numberBox.Text))
			{
				// Delete runs only after VerifyThreeTableFields accepts the code and number; a
				// refusal sets -1, which leads to rollback.
				result = myQuery.Delete(controller.TableName, whereClause, keyParameters, transaction);
			}
			else
			{
				result = -1;
			}
			if (result >= 0)
			{
				// Runs in the same transaction, so a failure here also rolls back the main write.
				if (continueCheckBox.IsChecked == true)
				{
					QueryParameter activeParameter = new QueryParameter();
					activeParameter.SetName(StringTable.Get(-371547357));
					activeParameter.SetValue((activeCheckBox.IsChecked == true) ? StringTable.Get(-371555223) : StringTable.Get(-371548964));
					QueryParameter typeParameter = new QueryParameter();
					typeParameter.SetName(StringTable.Get(-371566128));
					typeParameter.SetValue(type);
					QueryParameter recordNumberParameter = new QueryParameter();
					recordNumberParameter.SetName(StringTable.Get(-371548411));
					recordNumberParameter.SetValue(numberBox.Text);
					result = connection.Execute(StringTable.Get(-371467342), new List<QueryParameter> { activeParameter, typeParameter, recordNumberParameter }, transaction);
				}
			}
			if (result >= 0)
			{
				// With a context, the commit result is not checked. Without one, a failed commit
				// returns at once. On success the values go to the target boxes and to Tag, and
				// the window closes after the query is freed.
				if (context != null)
				{
					connection.Commit(transaction);
					context.Saved = true;
					context.Refresh();
				}
				else
				{
					if (!connection.Commit(transaction))
					{
						return false;
					}
					if (numberTarget != null)
					{
						numberTarget.Text = numberBox.Text;
					}
					if (descriptionTarget != null)
					{
						descriptionTarget.Text = descriptionBox.Text;
					}
					closeWindow = true;
					if (returnsNumber)
					{
						base.Tag = numberBox.Text;
					}
				}
			}
			else
			{
				connection.Rollback(transaction);
			}
			myQuery.FreeQuery();
			if (closeWindow)
			{
				Close();
			}
			return result >= 0;
		}

		private bool LoadForm()
		{
			// Restores the choice that ContinueChecked or ContinueUnchecked stored earlier.
			continueCheckBox.IsChecked = (queryService.SaveRecordFields(StringTable.Get(-371467395), null, null, null) == StringTable.Get(-371551224));
			statusBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), codeBox.Text, StringTable.Get(-371555588), null);
			// Code, number and lookup are locked because they form Save's key. Delete also locks
			// every editable control.
			if (controller.Mode == EditMode.Modify || controller.Mode == EditMode.Delete)
			{
				firstOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371546903));
				secondOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371489001));
				thirdOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371489263));
				fourthOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371485589));
				fifthOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371485616));
				sixthOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371485607));
				seventhOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371485618));
				eighthOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371485641));
				noneOption.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371566128)) == StringTable.Get(-371581038));
				codeBox.IsEnabled = false;
				numberBox.IsEnabled = false;
				lookupButton.IsEnabled = false;
				activeCheckBox.IsChecked = (currentRecord.FieldGet(StringTable.Get(-371547357)) == StringTable.Get(-371555223));
				if (controller.Mode == EditMode.Delete)
				{
					firstOption.IsEnabled = false;
					secondOption.IsEnabled = false;
					thirdOption.IsEnabled = false;
					fourthOption.IsEnabled = false;
					fifthOption.IsEnabled = false;
					sixthOption.IsEnabled = false;
					seventhOption.IsEnabled = false;
					eighthOption.IsEnabled = false;
					noneOption.IsEnabled = false;
					activeCheckBox.IsEnabled = false;
					descriptionBox.IsEnabled = false;
					continueCheckBox.IsEnabled = false;
				}
			}
			else if (defaultType != null)
			{
				// Only the first two type values select an option. Any other value, including the
				// fallback, selects noneOption.
				if (defaultType == StringTable.Get(-371546903))
				{
					firstOption.IsChecked = true;
				}
				else if (defaultType == StringTable.Get(-371489001))
				{
					secondOption.IsChecked = true;
				}
				else
				{
					noneOption.IsChecked = true;
				}
			}
			else
			{
				noneOption.IsChecked = true;
			}
			return true;
		}

		/// <summary>
		/// Frees the record opened in InitializeForm, which is null in New mode and without a
		/// context.
		/// </summary>
		private void Window_Unloaded(object sender, RoutedEventArgs e)
		{
			if (currentRecord != null)
			{
				currentRecord.FreeQuery();
			}
		}

		private void ContinueChecked(object sender, RoutedEventArgs e)
		{
			// Stores the continue choice so the next LoadForm restores it.
			queryService.SaveRecordFields(StringTable.Get(-371467395), null, StringTable.Get(-371551224), null);
		}

		private void ContinueUnchecked(object sender, RoutedEventArgs e)
		{
			queryService.SaveRecordFields(StringTable.Get(-371467395), null, StringTable.Get(-371550229), null);
		}
	}
}
