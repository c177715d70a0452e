using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Input;
using System.Windows.Threading;

namespace Reports
	{
	public sealed partial class RecordDetailWindow : BaseWindow
		{
		private DocumentController controller;
		private readonly ReportRequest request;
		private readonly Formatter formatter = new Formatter();
		private readonly ConfigStore configStore = new ConfigStore();
		private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
		private readonly QueryService queryService = new QueryService();
		private System.Collections.Generic.List<ListItem> categoryItems;
		private System.Collections.Generic.List<ListItem> unitItems;
		private System.Windows.Controls.TextBox targetCodeBox;
		private System.Windows.Controls.TextBox targetValueBox;

		public RecordDetailWindow(ReportRequest request)
			{
			if (request != null)
				{
				this.request = request;
				this.Owner = request.Window;
				}
			this.InitializeComponent();
			this.InitializeForm();
			this.Show();
			}

		public RecordDetailWindow(Window owner, TextBox codeBox, TextBox valueBox)
			{
			this.Owner = owner;
			this.targetCodeBox = codeBox;
			this.targetValueBox = valueBox;
			this.InitializeComponent();
			this.InitializeForm();
			this.Show();
			}

		private void InitializeForm()
			{
			string[] modeTitles = new string[] { this.localizer.Translate(StringTable.Get(-371466609)), this.localizer.Translate(StringTable.Get(-371466640)), this.localizer.Translate(StringTable.Get(-371466651)) };
			if (this.request != null)
				this.Title = this.request.Caption() + StringTable.Get(-371551719) + modeTitles[(int)this.request.Mode];
			else
				this.Title = this.localizer.Translate(StringTable.Get(-371462805)) + StringTable.Get(-371551719) + modeTitles[0];
	
			this.controller = new DocumentController(this)
				{
				TableName = StringTable.Get(-371479902),
				Window = this,
				Prepare = new IsReadyCheck(this.PrepareFields),
				Mode = (EditMode)(this.request != null ? (int)this.request.Mode : 0),
				Save = new IsEnabledCheck(this.SaveRecord),
				StatusPanel = this.LookupBox,
				SaveButton = this.CloseButton
				};
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371572162), this.request == null || (int)this.request.Mode == 0 ? string.Empty : this.request.GetValue(StringTable.Get(-371572162)), new ActionHandler(this.ValidateName), this.LabelName, this.NameBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(this.ShowNameLookup), Button = this.HelpButton } }));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371551662), this.request == null || (int)this.request.Mode == 0 ? string.Empty : this.request.GetValue(StringTable.Get(-371551662)), new ActionHandler(this.controller.ValidateRequired), this.LabelCode, this.CodeBox));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371588604), this.request == null || (int)this.request.Mode == 0 ? string.Empty : this.request.GetValue(StringTable.Get(-371588604)), new ActionHandler(this.controller.ValidateValue), this.LabelDetail, this.DetailBox));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371537427), this.request == null || (int)this.request.Mode == 0 ? string.Empty : this.request.GetValue(StringTable.Get(-371537427)), new ActionHandler(this.ValidateAmount), this.LabelAmount, this.AmountBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(this.LookupAmount), Button = this.AmountHelpButton } }, this.AmountResultBox));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371537413), this.request == null || (int)this.request.Mode == 0 ? string.Empty : this.request.GetValue(StringTable.Get(-371537413)), new ActionHandler(this.ValidateRate), this.LabelRate, this.RateBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(this.LookupRate), Button = this.RateHelpButton } }, this.RateResultBox));

			this.LabelCategory.Text = this.localizer.Translate(StringTable.Get(-371490702));
			this.LabelUnit.Text = this.localizer.Translate(StringTable.Get(-371485768));
			this.FlagOneCheck.Content = this.localizer.Translate(StringTable.Get(-371551676));
			this.FlagTwoCheck.Content = this.localizer.Translate(StringTable.Get(-371462818));
			this.FlagThreeCheck.Content = this.localizer.Translate(StringTable.Get(-371462848));

			this.controller.Start();
			}

		private bool ShowNameLookup()
			{
			LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-371487965), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371572162), InputBox = this.NameBox } }, DialogMode.Select);
			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();

			return true;
			}

		private bool ValidateName()
			{
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371572162));
			parameter.SetValue(string.Empty);
			parameters.Add(parameter);

			return this.configStore.Validate((FormController)this.controller, StringTable.Get(-371572162), this.controller.GetText(StringTable.Get(-371572162)), 5, ExecutionMode.Validate, this.controller.TableName, parameters);
			}

		private bool ValidateAmount()
			{
			if (this.formatter.ToInt(this.AmountBox.Text) != 0)
				return this.controller.VerifyCodeState(this.queryService.SaveRecordFields(StringTable.Get(-371471653), null, null, null), this.AmountBox, this.AmountResultBox, false);
			else
				{
				this.AmountBox.Text = string.Empty;
				return true;
				}
			}

		private bool LookupAmount()
			{
			return this.controller.ShowLinkedMessage(this.queryService.SaveRecordFields(StringTable.Get(-371471653), null, null, null), this.AmountBox.Text, this.AmountBox, this.AmountResultBox, false);
			}

		private bool ValidateRate()
			{
			if (this.formatter.ToInt(this.RateBox.Text) != 0)
				return this.controller.VerifyCodeState(this.queryService.SaveRecordFields(StringTable.Get(-371471653), null, null, null), this.RateBox, this.RateResultBox, false);
			else
				{
				this.RateBox.Text = string.Empty;
				return true;
				}
			}

		private bool LookupRate()
			{
			return this.controller.ShowLinkedMessage(this.queryService.SaveRecordFields(StringTable.Get(-371471653), null, null, null), this.RateBox.Text, this.RateBox, this.RateResultBox, false);
			}

		private bool PrepareFields()
			{
			this.categoryItems = this.queryService.BuildCatalogList();
			this.unitItems = this.queryService.BuildMonthListWithBlank();

			this.CategoryCombo.ItemsSource = (IEnumerable)this.categoryItems;
			this.UnitCombo.ItemsSource = (IEnumerable)this.unitItems;

			if (this.controller.Mode == EditMode.Update || this.controller.Mode == EditMode.Delete)
				{
				string lookupSource = this.queryService.SaveRecordFields(StringTable.Get(-371471653), null, null, null);

				this.FlagOneCheck.IsChecked = this.request.GetValue(StringTable.Get(-371551676)) == StringTable.Get(-371548322);
				this.FlagTwoCheck.IsChecked = this.request.GetValue(StringTable.Get(-371462818)) == StringTable.Get(-371551224);
				this.FlagThreeCheck.IsChecked = this.request.GetValue(StringTable.Get(-371462848)) == StringTable.Get(-371548322);

				this.CategoryCombo.SelectedIndex = this.formatter.bli(this.request.GetValue(StringTable.Get(-371490702)),
					this.request.GetValue(StringTable.Get(-371490716)), this.categoryItems);

				this.UnitCombo.SelectedIndex = this.formatter.bli(this.request.GetValue(StringTable.Get(-371485768)), this.unitItems);

				this.NameBox.IsEnabled = false;
				this.HelpButton.IsEnabled = false;

				string description;

				this.queryService.TryGetFieldWithTransaction(lookupSource, this.AmountBox.Text, out description, null);
				this.AmountResultBox.Text = description;
				this.queryService.TryGetFieldWithTransaction(lookupSource, this.RateBox.Text, out description, null);
				this.RateResultBox.Text = description;

				if (this.controller.Mode == EditMode.Delete)
					{
					this.AmountHelpButton.IsEnabled = false;
					this.RateHelpButton.IsEnabled = false;

					this.CategoryCombo.IsEnabled = this.UnitCombo.IsEnabled = false;
					}
				}
			else
				{
				this.CategoryCombo.SelectedIndex = this.formatter.bli(string.Empty, string.Empty, this.categoryItems);
				this.UnitCombo.SelectedIndex = this.formatter.bli(string.Empty, this.unitItems);
				}

			return true;
			}

		private bool SaveRecord()
			{
			Shared.MyQuery query;
			QueryOptions transaction;
			bool saved;
			int categoryIndex, unitIndex;

			string keyFilter = StringTable.Get(-371462862);

			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371572162));
			parameter.SetValue(this.NameBox.Text);
			parameters.Add(parameter);

			query = this.connection.AddQuery(StringTable.Get(-371462866) + keyFilter, parameters, true);
			transaction = this.connection.BeginTransaction();
			query.ClearFieldsInfo();

			if (this.NameBox.Text.Trim() == string.Empty && this.controller.Mode == EditMode.Insert)
				this.NameBox.Text = string.Empty.PadRight(5, ' ');

			this.queryService.CopyRecordFields((FormController)this.controller, query);

			query.FieldPut(StringTable.Get(-371551676), this.FlagOneCheck.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
			query.FieldPut(StringTable.Get(-371462818), this.FlagTwoCheck.IsChecked == true ? StringTable.Get(-371551224) : StringTable.Get(-371550237));
			query.FieldPut(StringTable.Get(-371462848), this.FlagThreeCheck.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330));

			categoryIndex = this.CategoryCombo.SelectedIndex;
			if (categoryIndex >= 0)
				{
				query.FieldPut(StringTable.Get(-371490702), this.categoryItems[categoryIndex].Item, true);
				query.FieldPut(StringTable.Get(-371490716), this.categoryItems[categoryIndex].aka(), true);
				query.FieldPut(StringTable.Get(-371462898), this.categoryItems[categoryIndex].Desc, true);
				}
			else
				{
				query.FieldPut(StringTable.Get(-371490702), string.Empty, true);
				query.FieldPut(StringTable.Get(-371490716), string.Empty, true);
				query.FieldPut(StringTable.Get(-371462898), string.Empty, true);
				}

			unitIndex = this.UnitCombo.SelectedIndex;
			if (unitIndex >= 0)
				query.FieldPut(StringTable.Get(-371485768), this.unitItems[unitIndex].Item, true);
			else
				query.FieldPut(StringTable.Get(-371485768), string.Empty, true);

			if (this.controller.Mode == EditMode.Insert)
				saved = query.Insert(this.controller.TableName, transaction) >= 0;
			else if (this.controller.Mode == EditMode.Update)
				saved = query.Update(this.controller.TableName, keyFilter, parameters, transaction) >= 0;
			else
				saved = this.queryService.VerifyFourTableFields(transaction, this.NameBox.Text) ? query.Delete(this.controller.TableName, keyFilter, parameters, transaction) >= 0 : false;

			if (saved)
				{
				if (this.request != null)
					{
					this.request.Saved = this.connection.Commit(transaction);

					if (this.request.Saved)
						this.request.Refresh();
					}
				else
					{
					if (!this.connection.Commit(transaction))
						return false;

					if (this.targetCodeBox != null)
						this.targetCodeBox.Text = this.NameBox.Text;
					if (this.targetValueBox != null)
						this.targetValueBox.Text = this.CodeBox.Text;
					}
				}
			else
				this.connection.Rollback(transaction);

			query.FreeQuery();
			
			return saved;
			}
		}
	}
