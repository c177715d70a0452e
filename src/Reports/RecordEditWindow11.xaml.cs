using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;

namespace Reports
	{
	public sealed partial class RecordEditWindow11 : BaseWindow
		{
		private FormController controller;
		private readonly ReportRequest request;
		private readonly ConfigStore configStore = new ConfigStore();
		private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
		private readonly QueryService queryService = new QueryService();
		private System.Windows.Controls.TextBox targetCodeBox;
		private System.Windows.Controls.TextBox targetValueBox;

		public RecordEditWindow11(ReportRequest request)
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

		public RecordEditWindow11(Window owner, TextBox codeBox, TextBox valueBox)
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
			this.Title = this.request != null ? this.request.Caption() + StringTable.Get(-371551719) + modeTitles[(int)this.request.Mode] : this.localizer.Translate(StringTable.Get(-371462694)) + StringTable.Get(-371551719) + modeTitles[0];

			this.controller = new FormController
				{
				TableName = StringTable.Get(-371541674),
				Window = this,
				Prepare = new IsReadyCheck(this.PrepareFields),
				Mode = (EditMode)(this.request != null ? (int)this.request.Mode : (int)0),
				Save = new IsEnabledCheck(this.SaveRecord),
				StatusPanel = this.LookupBox,
				SaveButton = this.CloseButton
				};
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541540), this.request != null ? (int)this.request.Mode == 0 ? string.Empty : this.request.GetValue(StringTable.Get(-371541540)) : string.Empty, new ActionHandler(this.ValidateName), this.LabelName, this.NameBox, new List<KeyBinding> { new KeyBinding { Key = Key.F1, Handler = new IsValidCheck(this.ShowNameLookup), Button = this.HelpButton } }));
			this.controller.Fields.Add(this.controller.CreateField(StringTable.Get(-371541667), this.request != null ? (int)this.request.Mode == 0 ? string.Empty : this.request.GetValue(StringTable.Get(-371541667)) : string.Empty, new ActionHandler(this.controller.ValidateRequired), this.LabelValue, this.ValueBox));

			this.controller.Start();
			}

		private bool ShowNameLookup()
			{
			LookupDialog lookupDialog = new LookupDialog(StringTable.Get(-371541546), new List<TextInputHolder> { new TextInputHolder { Caption = StringTable.Get(-371541540), InputBox = this.NameBox } }, DialogMode.Select);
			lookupDialog.Owner = this;
			lookupDialog.ShowDialog();

			return true;
			}

		private bool ValidateName()
			{
			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371541540));
			parameter.SetValue(string.Empty);
			parameters.Add(parameter);

			return this.configStore.Validate(this.controller, StringTable.Get(-371541540), this.controller.GetText(StringTable.Get(-371541540)), 8, ExecutionMode.Validate, this.controller.TableName, parameters);
			}


		private bool PrepareFields()
			{
			if (this.controller.Mode == EditMode.Update || this.controller.Mode == EditMode.Delete)
				{
				this.NameBox.IsEnabled = this.HelpButton.IsEnabled = false;

				if (this.controller.Mode == EditMode.Delete)
					this.ValueBox.IsEnabled = false;
				}

			return true;
			}

		private bool SaveRecord()
			{
			Shared.MyQuery query;
			QueryOptions transaction;
			int result;
			bool closeWindow = false;

			string keyFilter = StringTable.Get(-371462719);

			List<QueryParameter> parameters = new List<QueryParameter>();
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371541540));
			parameter.SetValue(this.NameBox.Text);
			parameters.Add(parameter);

			query = this.connection.AddQuery(StringTable.Get(-371462723) + keyFilter, parameters, true);

			transaction = this.connection.BeginTransaction();

			if (this.controller.Mode == EditMode.Insert)
				query.FieldPut(StringTable.Get(-371541540), this.NameBox.Text);

			query.FieldPut(StringTable.Get(-371541667), this.ValueBox.Text);

			query.FieldPut(StringTable.Get(-371541712), StringTable.Get(-371548964));
			if (this.controller.Mode == EditMode.Insert)
				result = query.Insert(this.controller.TableName, transaction);
			else if (this.controller.Mode == EditMode.Update)
				result = query.Update(this.controller.TableName, keyFilter, parameters, transaction);
			else
				result = this.queryService.VerifyFieldUniqueByValue(transaction, StringTable.Get(-371540356), this.NameBox.Text) ? query.Delete(this.controller.TableName, keyFilter, parameters, transaction) : -1;

			if (result >= 0)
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
						this.targetValueBox.Text = this.ValueBox.Text;

					closeWindow = true;
					}
				}
			else
				this.connection.Rollback(transaction);
			
			query.FreeQuery();

			if (closeWindow)
				this.Close();

			return result >= 0;
			}
		}
	}
