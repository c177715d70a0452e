using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Kézi könyvelés
    /// </summary>
    public sealed partial class RecordEditWindow2 : BaseWindow
    {
        private BindingHost binder;
        private readonly CodeValidator codeValidator = new CodeValidator();
        private readonly Formatter formatter = new Formatter();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();
        private readonly CalculationContext context;
        private readonly string initialKey = string.Empty;

        /// <summary>
        /// Kézi könyvelés
        /// </summary>
        /// <param name="data">Adatok</param>
        public RecordEditWindow2(CalculationContext data)
        {
            if (data != null)
            {
                context = data;
                Owner = data.Window;
                if (data.Mode != EditMode.etpAdd)
                {
                    initialKey = data.GetValue(StringTable.Get(-371568558));
                }
                else if (data.Parent.Parent != null)
                {
                    initialKey = data.Parent.Parent.GetValue(StringTable.Get(-371555574));
                }
            }
            InitializeComponent();
            SetupForm();
            Show();
        }

        private void SetupForm()
        {
            string[] tmpStr = { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = context.Caption() + StringTable.Get(-371551719) + tmpStr[(int)context.Mode];
            binder = new BindingHost(this)
            {
                TableName = StringTable.Get(-371561792),
                Window = this,
                Prepare = new InitializeCallback(InitializeForm),
                Mode = context.Mode,
                Save = new SaveCallback(SaveRecord),
                StatusPanel = StatusView,
                SaveButton = SaveButton
            };

            binder.Fields.Add(binder.CreateField(StringTable.Get(-371568558), initialKey, new ValidationHandler(ValidateKey), KeyLabel, KeyTextBox, new List<KeyBinding> { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(LookupKey), Button = KeyLookupButton } }, KeyDescriptionBox));

            binder.Fields.Add(binder.CreateField(StringTable.Get(-371568572), context.Mode == EditMode.etpAdd ? string.Empty : context.GetValue(StringTable.Get(-371568572)), new ValidationHandler(ValidateCode), CodeLabel, CodeTextBox, new List<KeyBinding>
            { new KeyBinding() { Key=Key.F1, Handler=new CommandHandler(LookupCode), Button=CodeLookupButton } }, CodeNameBox));

            binder.Fields.Add(binder.CreateField(StringTable.Get(-371458686), context.Mode == EditMode.etpAdd ? string.Empty : formatter.ToDateText(formatter.ParseDate(context.GetValue(StringTable.Get(-371458686)))), new ValidationHandler(binder.ValidateDate), FirstLabel, FirstTextBox, new List<KeyBinding>
            { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(binder.ShowCalendar) } }));

            binder.Fields.Add(binder.CreateField(StringTable.Get(-371458700), context.Mode == EditMode.etpAdd ? string.Empty : formatter.ToDateText(formatter.ParseDate(context.GetValue(StringTable.Get(-371458700)))), new ValidationHandler(binder.ValidateDate), SecondLabel, SecondTextBox, new List<KeyBinding>
            { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(binder.ShowCalendar) } }));
            binder.Start();
        }

        private bool ValidateKey()
        {
            return codeValidator.Validate(binder, StringTable.Get(-371568558), binder.GetText(StringTable.Get(-371568558)), 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371555574), Value = string.Empty } }, StringTable.Get(-371555588), KeyDescriptionBox);
        }

        private bool LookupKey()
        {
            new InputDialog(StringTable.Get(-371488706), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371555574), InputBox = KeyTextBox }, new DialogField { Caption = StringTable.Get(-371555588), InputBox = KeyDescriptionBox } }, DialogKind.etpGlobalRecord) { Owner = this }.ShowDialog();
            return true;
        }

        private bool ValidateCode()
        {
            CodeTextBox.Text = CodeTextBox.Text.PadLeft(7, '0');
            Shared.MyQuery tmpQuery = queryService.OpenWithTransactionPairB(KeyTextBox.Text, CodeTextBox.Text, null);
            bool tmpRes = tmpQuery.Status;
            CodeNameBox.Text = tmpRes ? tmpQuery.FieldGet(StringTable.Get(-371543885)) : string.Empty;
            tmpQuery.FreeQuery();
            return tmpRes;
        }

        private bool LookupCode()
        {
            string tmpFilter = string.Format(StringTable.Get(-371541403), KeyTextBox.Text);
            new InputDialog(StringTable.Get(-371541411), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371541306), InputBox = CodeTextBox }, new DialogField { Caption = StringTable.Get(-371543885), InputBox = CodeNameBox } }, tmpFilter, DialogKind.etpGlobalRecord) { Owner = this }.ShowDialog();
            return true;
        }

        private bool InitializeForm()
        {
            KeyDescriptionBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), KeyTextBox.Text, StringTable.Get(-371555588), null);
            if (context.Mode != EditMode.etpAdd)
            {
                binder.CurrentIndex = binder.odz(StringTable.Get(-371568572));
                ValidateCode();
                KeyTextBox.IsEnabled = false;
                CodeTextBox.IsEnabled = false;
                KeyLookupButton.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                FirstTextBox.IsEnabled = false;
                SecondTextBox.IsEnabled = false;
            }
            return true;
        }

        private bool SaveRecord()
        {
            Shared.MyQuery tmpQuery;
            DbTransaction tmpTud;
            bool tmpRes;
            string elapche = StringTable.Get(-371458714);
            List<QueryParameter> selapbe = new List<QueryParameter> {
                    new QueryParameter { Name = StringTable.Get(-371568558), Value = KeyTextBox.Text },
                    new QueryParameter { Name = StringTable.Get(-371568572), Value = CodeTextBox.Text },
                    new QueryParameter { Name = StringTable.Get(-371458686), Value = formatter.FormatDate(binder.GetDate(StringTable.Get(-371458686))) },
                    new QueryParameter { Name = StringTable.Get(-371458700), Value = formatter.FormatDate(binder.GetDate(StringTable.Get(-371458700))) }
                };
            tmpQuery = connection.AddQuery(StringTable.Get(-371458772) + elapche, selapbe, true);
            tmpTud = connection.BeginTransaction();
            tmpQuery.ClearFieldsInfo();
            queryService.CopyRecordFields(binder, tmpQuery);

            // módosítás vagy beillesztés vagy törlés
            if (binder.Mode == EditMode.etpAdd)
            {
                tmpRes = tmpQuery.Insert(binder.TableName, tmpTud) >= 0;
            }
            else if (binder.Mode == EditMode.etpModify)
            {
                tmpRes = tmpQuery.Update(binder.TableName, elapche, selapbe, tmpTud) >= 0;
            }
            else
            {
                tmpRes = tmpQuery.Delete(binder.TableName, elapche, selapbe, tmpTud) >= 0;
            }

            if (tmpRes)
            {
                context.Saved = connection.Commit(tmpTud);
                if (context.Saved)
                {
                    context.Refresh();
                }
            }
            else
            {
                connection.Rollback(tmpTud);
            }

            tmpQuery.FreeQuery();
            return tmpRes;
        }
    }
}
