using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
	public sealed partial class RecordEditWindow9 : BaseWindow
	{
		private FormController controller;
		private readonly CalculationContext context;
		private TextBox codeTarget;
		private TextBox nameTarget;
		private readonly Formatter formatter = new Formatter();
		private readonly CodeValidator validator = new CodeValidator();
		private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
		private readonly QueryService queryService = new QueryService();
		private List<ListItem> items = new List<ListItem>();
		
		public RecordEditWindow9(CalculationContext context)
		{
			if (context != null)
			{
				this.context = context;
				base.Owner = context.OwnerWindow;
			}
			this.InitializeComponent();
			this.SetupForm();
			base.Show();
		}

		public RecordEditWindow9(Window owner, TextBox codeTarget, TextBox nameTarget)
		{
			base.Owner = owner;
			this.codeTarget = codeTarget;
			this.nameTarget = nameTarget;
			this.InitializeComponent();
			this.SetupForm();
			base.Show();
		}
		private void SetupForm()
		{
			string[] modeNames = new string[]
			{
				this.localizer.Translate(StringTable.Get(-371466609)),
				this.localizer.Translate(StringTable.Get(-371466640)),
				this.localizer.Translate(StringTable.Get(-371466651))
			};
			base.Title = this.context != null ? this.context.GetTitle() + StringTable.Get(-371551719) + modeNames[(int)this.context.Mode] : this.localizer.Translate(StringTable.Get(-371463200)) + StringTable.Get(-371551719) + modeNames[0];
			
			this.controller = new FormController
			{
				TableName = StringTable.Get(-371546168),
				OwnerWindow = this,
				InitializeHandler = new InitializeCallback(this.LoadForm),
				Mode = (EditMode)(this.context != null ? (int)this.context.Mode : 0),
				SaveHandler = new SaveCallback(this.SaveRecord),
				StatusDisplay = this.ItemPicker,
				ConfirmButton = this.ConfirmButton
			};
			FormController form = this.controller;
			string codeKey = StringTable.Get(-371546156);
			string codeValue = this.context != null ? ((int)this.context.Mode == 0 ? string.Empty : this.context.GetValue(StringTable.Get(-371546156))) : string.Empty;
			var codeCheck = new ValidationHandler(this.ValidateCode);
			var label = this.CodeLabel;
			var textbox = this.CodeTextBox;

			form.Fields.Add(form.CreateField(codeKey, codeValue, codeCheck, label, textbox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = System.Windows.Input.Key.F1,
					Handler = new CommandHandler(this.OpenCodeLookup),
					Button = this.LookupButton
				}
			}, null));


			FormController form2 = this.controller;
			string nameKey = StringTable.Get(-371546170);
			string nameValue = this.context != null ? ((int)this.context.Mode == 0 ? string.Empty : this.context.GetValue(StringTable.Get(-371546170))) : string.Empty;
			var label_2 = this.NameLabel;
			var textbox_2 = this.NameTextBox;

			form2.Fields.Add(form2.CreateField(nameKey, nameValue, new ValidationHandler(form2.ValidateDefault), label_2, textbox_2, null, null));



			FormController form3 = this.controller;
			string valueKey = StringTable.Get(-371463209);
			string valueValue = this.context != null ? ((int)this.context.Mode == 0 ? string.Empty : this.context.GetValue(StringTable.Get(-371463209))) : string.Empty;
			var label_3 = this.ValueLabel;
			var textbox_3 = this.ValueTextBox;

			form3.Fields.Add(form3.CreateField(valueKey, valueValue, new ValidationHandler(form3.ValidateDefault), label_3, textbox_3, null, null));

			this.controller.Activate();
		}
		private bool OpenCodeLookup()
		{
			InputDialog dialog = new InputDialog(StringTable.Get(-371469551), new List<DialogField>
			{
				new DialogField
				{
					Caption = StringTable.Get(-371546156),
					InputBox = this.CodeTextBox
				}
			}, DialogKind.si_SingleSelectable);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}
		private bool ValidateCode()
		{
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371546156));
			parameter.SetValue(string.Empty);
			return this.validator.ValidateCode(this.controller, StringTable.Get(-371546156), this.controller.GetFieldText(StringTable.Get(-371546156)), 2, ValidationMode.MustNotExist, this.controller.TableName, new List<QueryParameter>
			{
				parameter
			});
		}
		private bool LoadForm()
		{
			this.items = this.queryService.LoadItemsFromQuery();
			this.CategoryComboBox.ItemsSource = this.items;
			if (this.controller.Mode == EditMode.edit || this.controller.Mode == EditMode.delete)
			{
				this.CategoryComboBox.SelectedIndex = this.formatter.FindIndex(this.context.GetValue(StringTable.Get(-371463207)), this.items, DefaultPosition.First);
				this.CodeTextBox.IsEnabled = false;
				this.LookupButton.IsEnabled = false;
				if (this.controller.Mode == EditMode.delete)
				{
					this.NameTextBox.IsEnabled = false;
					this.ValueTextBox.IsEnabled = false;
					this.CategoryComboBox.IsEnabled = false;
				}
			}
			else
			{
				this.CategoryComboBox.SelectedIndex = this.formatter.FindIndex(StringTable.Get(-371539712), this.items, DefaultPosition.First);
			}
			return true;
		}
		private bool SaveRecord()
		{
			MyQuery query;
			DbTransaction transaction;
			string condition = StringTable.Get(-371463221);
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371546156));
			parameter.SetValue(this.CodeTextBox.Text);
			List<QueryParameter> parameters = new List<QueryParameter>
			{
				parameter
			};
			query = this.connection.AddQuery(StringTable.Get(-371463257) + condition, parameters, true);
			query.ClearFieldsInfo();
			transaction = this.connection.BeginTransaction();
			if (this.controller.Mode == EditMode.add)
			{
				query.FieldPut(StringTable.Get(-371546156), this.CodeTextBox.Text);
			}
			query.FieldPut(StringTable.Get(-371546170), this.NameTextBox.Text);
			query.FieldPut(StringTable.Get(-371463207), (string)this.CategoryComboBox.SelectedValue);
			query.FieldPut(StringTable.Get(-371463209), this.ValueTextBox.Text);
			int num = this.controller.Mode == EditMode.add ? query.Insert(this.controller.TableName, transaction) : (this.controller.Mode == EditMode.edit ? query.Update(this.controller.TableName, condition, parameters, transaction) : (this.queryService.VerifySingleFieldUniqueAlt(transaction, this.CodeTextBox.Text) ? query.Delete(this.controller.TableName, condition, parameters, transaction) : -1));
			
			if (num >= 0)
			{
				if (this.context != null)
				{
					this.context.Saved = this.connection.Commit(transaction);
					if (this.context.Saved)
					{
						this.context.Refresh();
					}
				}
				else
				{
					if (!this.connection.Commit(transaction))
					{
						return false;
					}
					if (this.codeTarget != null)
					{
						this.codeTarget.Text = this.CodeTextBox.Text;
					}
					if (this.nameTarget != null)
					{
						this.nameTarget.Text = this.NameTextBox.Text;
					}
				}
			}
			else
			{
				this.connection.Rollback(transaction);
			}
			query.FreeQuery();
			return num >= 0;
		}
	}
}
