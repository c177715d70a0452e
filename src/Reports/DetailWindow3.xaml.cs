using Shared;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
	public sealed partial class DetailWindow3 : BaseWindow
	{
		private readonly Window ownerWindow;
		private LedgerRow row;
		private BindingHost host;
		private ListView ownerList;
		private readonly MyConnect connection = (MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		private readonly CodeValidator validator = new CodeValidator();
		private readonly QueryService queryService = new QueryService();
		private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

		public DetailWindow3(Window owner, LedgerRow row, ListView ownerList)
		{
			this.Owner = owner;
			this.ownerWindow = owner;
			this.row = row;
			this.ownerList = ownerList;
			this.InitializeComponent();
			this.SetupForm();
			this.Show();
		}
		private void SetupForm()
		{
			this.host = new BindingHost(this)
			{
				TableName = string.Empty,
				OwnerWindow = this,
				InitializeHandler = new InitializeCallback(this.LoadForm),
				Mode = EditMode.edit,
				SaveHandler = new SaveCallback(this.SaveRecord),
				StatusDisplay = this.ItemPicker,
				ConfirmButton = this.ConfirmButton
			};
			this.host.Fields.Add(this.host.CreateField(StringTable.Get(-371555574), this.row.ValueOne, this.localizer.Translate(StringTable.Get(-371555574)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(this.ValidateFirstCode), this.FirstCodeLabel, this.FirstCodeTextBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = System.Windows.Input.Key.F1,
					Handler = new CommandHandler(this.OpenFirstCodeLookup),
					Button = this.FirstCodeLookupButton
				}
			}, this.DescriptionTextBox));
			this.host.Fields.Add(this.host.CreateField(StringTable.Get(-371548984), this.row.ValueThree, this.localizer.Translate(StringTable.Get(-371548984)), StringTable.Get(-371555410), 3, 0, StringTable.Get(-371555434), new ValidationHandler(this.ValidateSecondCode), this.SecondCodeLabel, this.SecondCodeTextBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = System.Windows.Input.Key.F1,
					Handler = new CommandHandler(this.OpenSecondCodeLookup),
					Button = this.SecondCodeLookupButton
				}
			}, this.SecondCodeNameTextBox));

			this.host.Fields.Add(this.host.CreateField(StringTable.Get(-371548378), this.row.t002_02Start, this.localizer.Translate(StringTable.Get(-371486036)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.host.ValidateDate), this.StartDateLabel, this.StartDateTextBox, null, null));
			this.host.Fields.Add(this.host.CreateField(StringTable.Get(-371548446), this.row.t002_02End, this.localizer.Translate(StringTable.Get(-371486080)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.host.ValidateDate), this.EndDateLabel, this.EndDateTextBox, null, null));
			this.host.Fields.Add(this.host.CreateField(StringTable.Get(-371486106), this.row.t002_02Ellenszamla, this.localizer.Translate(StringTable.Get(-371486124)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.ValidateInvoice), this.InvoiceLabel, this.InvoiceTextBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = System.Windows.Input.Key.F1,
					Handler = new CommandHandler(this.OpenInvoiceLookup),
					Button = this.InvoiceLookupButton
				}
			}, null));
			this.host.Fields.Add(this.host.CreateField(StringTable.Get(-371478482), this.row.t002_02Eredmeny, this.localizer.Translate(StringTable.Get(-371478499)), StringTable.Get(-371555410), 8, 0, StringTable.Get(-371548425), new ValidationHandler(this.ValidateResult), this.ResultLabel, this.ResultTextBox, new List<KeyBinding>
			{
				new KeyBinding
				{
					Key = System.Windows.Input.Key.F1,
					Handler = new CommandHandler(this.OpenResultLookup),
					Button = this.ResultLookupButton
				}
			}, null));
			this.host.Activate();
		}
		private bool ValidateFirstCode()
		{
			QueryParameter parameter = new QueryParameter();
			parameter.SetName(StringTable.Get(-371555574));
			parameter.SetValue(string.Empty);
			return this.validator.ValidateCode(this.host, StringTable.Get(-371555574), this.host.GetFieldText(StringTable.Get(-371555574)), 3, ValidationMode.MustExist, StringTable.Get(-371555577), new List<QueryParameter>
			{
				parameter
			}, StringTable.Get(-371555588), this.DescriptionTextBox);
		}
		private bool OpenFirstCodeLookup()
		{
			InputDialog dialog = new InputDialog(StringTable.Get(-371488706), new List<DialogField>
			{
				new DialogField
				{
					Caption = StringTable.Get(-371555574),
					InputBox = this.FirstCodeTextBox
				},
				new DialogField
				{
					Caption = StringTable.Get(-371555588),
					InputBox = this.DescriptionTextBox
				}
			}, DialogKind.si_SingleSelectable);
			dialog.Owner = this;
			dialog.ShowDialog();
			return true;
		}
		private bool ValidateSecondCode()
		{
			return this.host.VerifyPageNumber(this.FirstCodeTextBox.Text, this.SecondCodeTextBox, this.SecondCodeNameTextBox);
		}
		private bool OpenSecondCodeLookup()
		{
			return this.host.ShowMessageDialog(this.FirstCodeTextBox.Text, this.SecondCodeTextBox, this.SecondCodeNameTextBox);
		}
		private bool ValidateInvoice()
		{
			return this.host.ValidateLinkedCode(this.FirstCodeTextBox.Text, this.InvoiceTextBox, null, false);
		}
		private bool OpenInvoiceLookup()
		{
			return this.host.ShowLinkedMessage(this.FirstCodeTextBox.Text, this.InvoiceTextBox.Text, this.InvoiceTextBox, null, false);
		}
		private bool ValidateResult()
		{
			return this.host.ValidateLinkedCode(this.FirstCodeTextBox.Text, this.ResultTextBox, null, false);
		}
		private bool OpenResultLookup()
		{
			return this.host.ShowLinkedMessage(this.FirstCodeTextBox.Text, this.ResultTextBox.Text, this.ResultTextBox, null, false);
		}
		private bool LoadForm()
		{
			this.DescriptionTextBox.Text = this.queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), this.FirstCodeTextBox.Text, StringTable.Get(-371555588), null);
			string text;
			this.queryService.TryGetFieldValue(this.FirstCodeTextBox.Text, this.SecondCodeTextBox.Text, out text);
			this.SecondCodeNameTextBox.Text = text;
			this.CheckedBox.IsChecked = new bool?(this.row.Checked);
			return true;
		}
		private bool SaveRecord()
		{
			bool @checked = true;
			this.row.ValueThree = this.SecondCodeTextBox.Text;
			this.row.ValueFour = this.SecondCodeNameTextBox.Text;
			this.row.t002_02Start = this.StartDateTextBox.Text;
			this.row.t002_02End = this.EndDateTextBox.Text;
			this.row.t002_02Ellenszamla = this.InvoiceTextBox.Text;
			this.row.t002_02Eredmeny = this.ResultTextBox.Text;
			LedgerRow target = this.row;
			bool? isChecked = this.CheckedBox.IsChecked;
			target.Checked = (isChecked.GetValueOrDefault() == @checked & isChecked != null);
			if (this.ownerList.ItemsSource != null)
			{
				System.Windows.Data.CollectionViewSource.GetDefaultView(this.ownerList.ItemsSource).Refresh();
			}
			return true;
		}
	}
}
