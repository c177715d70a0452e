using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
	public sealed partial class RecordEditorWindow3 : BaseWindow
	{
		private BindingHost host;
		private readonly CalculationContext popup;
		private readonly CodeValidator osztalyid = new CodeValidator();
		private readonly Formatter osztalycikkek = new Formatter();
		private readonly Shared.MyConnect connect = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
		private readonly Localizer szotar = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
		private string kodstr = string.Empty;
		private string cikkstr = string.Empty;
		private string tulajstr = StringTable.Get(-371513660);

		public RecordEditorWindow3(CalculationContext popupForm)
		{
			if (popupForm != null) {
				this.popup = popupForm;
				this.Owner = popup.Window;
				if (popup.Mode != EditMode.Insert) {
					kodstr = popup.GetValue(StringTable.Get(-371562624));
					cikkstr = popup.GetValue(StringTable.Get(-371562637));
					tulajstr = popup.GetValue(StringTable.Get(-371562706));
				}
			}
			this.InitializeComponent();
			this.FelvitelModositasTorles();
			this.Show();
		}

		private void FelvitelModositasTorles()
		{
			string[] cim = { szotar.Translate(StringTable.Get(-371466609)), szotar.Translate(StringTable.Get(-371466640)), szotar.Translate(StringTable.Get(-371466651)) };
			if (popup != null) {
				Title = this.popup.Caption() + StringTable.Get(-371551719) + cim[(int)this.popup.Mode];
			}
			else {
				Title = this.szotar.Translate(StringTable.Get(-371513656)) + StringTable.Get(-371551719) + cim[0];
			}
			host = new BindingHost(this)
			{
				TableName = StringTable.Get(-371476927),
				Window = this,
				Prepare = new InitializeCallback(Khiba),
				Mode = popup != null ? popup.Mode : EditMode.Insert,
				Save = new SaveCallback(Rogzit),
				StatusPanel = this.optionsPanel,
				SaveButton = this.saveButton
			};
			host.Fields.Add(host.CreateField(
				StringTable.Get(-371562624),
				this.kodstr,
				szotar.Translate(StringTable.Get(-371513672)),
				StringTable.Get(-371555410),
				3,
				0,
				StringTable.Get(-371555434),
				new ValidationHandler(EllenorizKod),
				this.nameLabel,
				this.nameBox,
				new List<KeyBinding>()
				{
					new KeyBinding()
					{
						Key = System.Windows.Input.Key.F1,
						Button = this.nameLookupButton,
						Handler = new CommandHandler(SearchKod)
					}
				},
				null));
			host.Fields.Add(host.CreateField(
				StringTable.Get(-371562637),
				this.cikkstr,
				szotar.Translate(StringTable.Get(-371562637)),
				StringTable.Get(-371555410),
				8,
				0,
				StringTable.Get(-371540370),
				new ValidationHandler(EllenorizCikk),
				this.valueLabel,
				this.valueBox,
				new List<KeyBinding>()
				{
					new KeyBinding()
					{
						Key = System.Windows.Input.Key.F1,
						Button = this.valueLookupButton,
						Handler = new CommandHandler(SearchCikk)
					}
				},
				null));
			host.Start();
		}

		private bool Khiba()
		{
			if (host.Mode != EditMode.Insert) {
				nameBox.IsEnabled = false;
				valueBox.IsEnabled = false;
				nameLookupButton.IsEnabled = false;
				valueLookupButton.IsEnabled = false;
			}
			if (tulajstr.Length >= 5) {
				flagOneCheck.IsChecked = tulajstr[0] == 'I';
				flagTwoCheck.IsChecked = tulajstr[1] == 'I';
				flagThreeCheck.IsChecked = tulajstr[2] == 'I';
				flagFourCheck.IsChecked = tulajstr[3] == 'I';
				flagFiveCheck.IsChecked = tulajstr[4] == 'I';
			}
			return true;
		}

		private bool EllenorizKod()
		{
			string vanadat = string.Empty;
			CodeValidator tabla = this.osztalyid;
			BindingHost fth = this.host;
			string mezo = StringTable.Get(-371562624);
			string forras = this.host.GetText(StringTable.Get(-371562624));
			int hossz = 3;
			ValidationMode elsohossz = ValidationMode.None;
			string forrasnev = StringTable.Get(-371476975);
			var parm = new List<QueryParameter>();
			var szoveg = new QueryParameter();
			szoveg.SetName(StringTable.Get(-371476633));
			szoveg.SetValue(string.Empty);
			parm.Add(szoveg);
			bool volt = tabla.Validate(fth, mezo, forras, hossz, elsohossz, forrasnev, parm, StringTable.Get(-371513764), out vanadat);
			return volt;
		}

		private bool SearchKod()
		{
			var kereso = new InputDialog(
				StringTable.Get(-371513791),
				new List<DialogField>()
				{
					new DialogField() {
						Caption = StringTable.Get(-371476633),
						InputBox = nameBox
					}
				},
				DialogKind.Select);
			kereso.Owner = (Window)this;
			kereso.ShowDialog();
			return true;
		}

		private bool EllenorizCikk()
		{
			string vanadat = string.Empty;
			CodeValidator tabla = this.osztalyid;
			BindingHost fth = this.host;
			string mezo = StringTable.Get(-371562637);
			string forras = this.host.GetText(StringTable.Get(-371562637));
			int hossz = 8;
			ValidationMode elsohossz = ValidationMode.LeadingZeros;
			string forrasnev = StringTable.Get(-371476899);
			var parm = new List<QueryParameter>();
			var szoveg = new QueryParameter();
			szoveg.SetName(StringTable.Get(-371561946));
			szoveg.SetValue(string.Empty);
			parm.Add(szoveg);
			bool volt = tabla.Validate(fth, mezo, forras, hossz, elsohossz, forrasnev, parm, StringTable.Get(-371561943), out vanadat);
			return volt;
		}

		private bool SearchCikk()
		{
			var kereso = new InputDialog(
				StringTable.Get(-371513801),
				new List<DialogField>()
				{
					new DialogField() {
						Caption = StringTable.Get(-371561946),
						InputBox = valueBox
					}
				},
				DialogKind.Select);
			kereso.Owner = (Window)this;
			kereso.ShowDialog();
			return true;
		}

		private bool Rogzit()
		{
			string feltetel = StringTable.Get(-371513705);
			var parm = new List<QueryParameter>();
			var kod = new QueryParameter();
			kod.SetName(StringTable.Get(-371562624));
			kod.SetValue(this.nameBox.Text);
			parm.Add(kod);
			var cikk = new QueryParameter();
			cikk.SetName(StringTable.Get(-371562637));
			cikk.SetValue(this.valueBox.Text);
			parm.Add(cikk);
			Shared.MyQuery lekerdezes = connect.AddQuery(StringTable.Get(-371513729) + feltetel, parm, true);
			lekerdezes.ClearFieldsInfo();
			DbTransaction tranzakcio = connect.BeginTransaction();
			if (host.Mode == EditMode.Insert) {
				lekerdezes.FieldPut(StringTable.Get(-371562624), this.nameBox.Text);
				lekerdezes.FieldPut(StringTable.Get(-371562637), this.valueBox.Text);
			}
			string tulajdonsag = string.Empty;
			tulajdonsag += osztalycikkek.bli(flagOneCheck);
			tulajdonsag += osztalycikkek.bli(flagTwoCheck);
			tulajdonsag += osztalycikkek.bli(flagThreeCheck);
			tulajdonsag += osztalycikkek.bli(flagFourCheck);
			tulajdonsag += osztalycikkek.bli(flagFiveCheck);
			lekerdezes.FieldPut(StringTable.Get(-371562706), tulajdonsag);
			bool rogzit;
			if (host.Mode == EditMode.Insert) {
				rogzit = lekerdezes.Insert(host.TableName, tranzakcio) >= 0;
			}
			else if (host.Mode == EditMode.Update) {
				rogzit = lekerdezes.Update(host.TableName, feltetel, parm, tranzakcio) >= 0;
			}
			else {
				rogzit = lekerdezes.Delete(host.TableName, feltetel, parm, tranzakcio) >= 0;
			}
			if (rogzit) {
				bool veglegesitve = connect.Commit(tranzakcio);
				if (popup != null) {
					popup.Saved = veglegesitve;
					if (popup.Saved) {
						popup.Refresh();
					}
				}
			}
			else {
				connect.Rollback(tranzakcio);
			}
			lekerdezes.FreeQuery();
			return rogzit;
		}
	}
}
