using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Reports
{
    /// <summary>
    /// Könyvelés módosítása
    /// </summary>
    public sealed partial class DetailEditWindow : BaseWindow
    {
        private FormController controller;
        private Shared.MyQuery detailQuery;
        private string initialCode = string.Empty, initialName = string.Empty, initialLevel = string.Empty;
        private readonly CodeValidator codeValidator = new CodeValidator();
        private readonly CalculationContext context;
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService queryService = new QueryService();

        /// <summary>
        /// Könyvelés módosítása
        /// </summary>
        public DetailEditWindow(CalculationContext data)
        {
            if (data != null)
            {
                context = data;
                Owner = data.Window;
            }
            InitializeComponent();
            SetupForm();
            Show();
        }

        private void SetupForm()
        {
            if (context.Mode != EditMode.etpAdd)
            {
                initialCode = context.GetValue(StringTable.Get(-371547371));
                initialName = context.GetValue(StringTable.Get(-371547385));
                initialLevel = context.GetValue(StringTable.Get(-371547411));
                detailQuery = queryService.OpenByThreeNames(context.GetValue(StringTable.Get(-371547371)), context.GetValue(StringTable.Get(-371547385)), context.GetValue(StringTable.Get(-371547411)));
            }
            else if (context != null)
            {
                initialLevel = context.Parent.GetValue(StringTable.Get(-371547411));
            }

            string[] tmpStr = { localizer.Translate(StringTable.Get(-371466609)), localizer.Translate(StringTable.Get(-371466640)), localizer.Translate(StringTable.Get(-371466651)) };
            Title = context.Caption() + StringTable.Get(-371551719) + tmpStr[(int)context.Mode];

            controller = new FormController()
            {
                TableName = StringTable.Get(-371561743),
                Window = this,
                Prepare = new InitializeCallback(InitializeForm),
                Mode = context.Mode,
                Save = new SaveCallback(SaveRecord),
                StatusPanel = StatusView,
                SaveButton = SaveButton
            };

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371547371), initialCode, new ValidationHandler(ValidateCode), CodeLabel, CodeTextBox, new List<KeyBinding>
            {
                new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(LookupCode), Button = CodeLookupButton }
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371547385), initialName, new ValidationHandler(ValidateName), NameLabel, NameTextBox, new List<KeyBinding>
            {
                new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(LookupName), Button = NameLookupButton }
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371547411), initialLevel, new ValidationHandler(ValidateLevel), LevelLabel, LevelTextBox, new List<KeyBinding>
            {
                new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(LookupLevel), Button = LevelLookupButton }
            }));

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371547383), context.Mode == EditMode.etpAdd ? string.Empty : context.GetValue(StringTable.Get(-371547383)), new ValidationHandler(controller.ValidateRequired), AmountLabel, AmountTextBox));

            controller.Start();
        }

        private bool LookupCode()
        {
            new InputDialog(StringTable.Get(-371488706), new List<DialogField> { new DialogField {  Caption = StringTable.Get(-371555574), InputBox = CodeTextBox }, new DialogField { Caption = StringTable.Get(-371555588), InputBox = CodeDescriptionBox } }, DialogKind.etpGlobalRecord)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }

        private bool ValidateCode()
        {
            string tmpText;
            bool tmpRes = codeValidator.Validate(controller, StringTable.Get(-371547371), controller.GetText(StringTable.Get(-371547371)), 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), new List<QueryParameter>()
            {
                new QueryParameter() { Name = StringTable.Get(-371555574), Value = string.Empty }
            }, StringTable.Get(-371555588), out tmpText);
            CodeDescriptionBox.Text = tmpText;
            return tmpRes;
        }

        private bool LookupName()
        {
            new InputDialog(StringTable.Get(-371469551), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371546156), InputBox = NameTextBox }, new DialogField { Caption = StringTable.Get(-371546170), InputBox = NameDescriptionBox } }, DialogKind.etpGlobalRecord)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }

        private bool ValidateName()
        {
            string tmpText;
            bool tmpRes = codeValidator.Validate(controller, StringTable.Get(-371547385), controller.GetText(StringTable.Get(-371547385)), 2, ValidationMode.mdcOwnName, StringTable.Get(-371546168), new List<QueryParameter>()
            {
                new QueryParameter() { Name = StringTable.Get(-371546156), Value = string.Empty }
            }, StringTable.Get(-371546170), out tmpText);
            NameDescriptionBox.Text = tmpText;
            return tmpRes;
        }

        private bool LookupLevel()
        {
            string tmpFilter = string.Format(StringTable.Get(-371541437), CodeTextBox.Text);
            new InputDialog(StringTable.Get(-371488655), new List<DialogField> { new DialogField { Caption = StringTable.Get(-371548411), InputBox = LevelTextBox }, new DialogField { Caption = StringTable.Get(-371549400), InputBox = LevelDescriptionBox } }, tmpFilter, DialogKind.etpGlobalRecord)
            {
                Owner = this
            }.ShowDialog();
            return true;
        }

        private bool ValidateLevel()
        {
            LevelTextBox.Text = LevelTextBox.Text.PadRight(8, '0');

            string tmpReg;
            bool tmpRes = queryService.TryGetFieldWithTransaction(CodeTextBox.Text, LevelTextBox.Text, out tmpReg, null);
            if (!tmpRes)
            {
                StatusView.MessageText.Text = localizer.Translate(StringTable.Get(-371488574)) + LevelTextBox.Text;
                return tmpRes;
            }
            LevelDescriptionBox.Text = tmpReg;
            StatusView.MessageText.Text = string.Empty;
            return tmpRes;
        }

        private bool InitializeForm()
        {
            if (controller.Mode == EditMode.etpModify || controller.Mode == EditMode.etpDelete)
            {
                CodeTextBox.IsEnabled = false;
                NameTextBox.IsEnabled = false;
                LevelTextBox.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                NameLookupButton.IsEnabled = false;
                LevelLookupButton.IsEnabled = false;

                CodeDescriptionBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), CodeTextBox.Text, StringTable.Get(-371555588), null);
                NameDescriptionBox.Text = queryService.BuildSelectedFieldValue(StringTable.Get(-371546168), StringTable.Get(-371546156), NameTextBox.Text, StringTable.Get(-371546170), null);
                string tmpReg;
                queryService.TryGetFieldWithTransaction(CodeTextBox.Text, LevelTextBox.Text, out tmpReg, null);
                LevelDescriptionBox.Text = tmpReg;

                if (controller.Mode == EditMode.etpDelete)
                {
                    LevelTextBox.IsEnabled = false;
                }
            }
            return true;
        }

        private bool SaveRecord()
        {
            Shared.MyQuery tmpQuery;
            DbTransaction tmpTud;
            int tmpRes;
            string elapche = StringTable.Get(-371463605);
            List<QueryParameter> selapbe = new List<QueryParameter> {
                    new QueryParameter { Name = StringTable.Get(-371547371), Value = CodeTextBox.Text },
                    new QueryParameter { Name = StringTable.Get(-371547385), Value = NameTextBox.Text },
                    new QueryParameter { Name = StringTable.Get(-371547411), Value = LevelTextBox.Text }
                };
            tmpQuery = connection.AddQuery(StringTable.Get(-371463677) + elapche, selapbe, true);
            tmpQuery.ClearFieldsInfo();
            tmpTud = connection.BeginTransaction();

            // Beillesztés esetén a kulcsmezők is kellenek
            if (controller.Mode == EditMode.etpAdd)
            {
                tmpQuery.FieldPut(StringTable.Get(-371547371), CodeTextBox.Text);
                tmpQuery.FieldPut(StringTable.Get(-371547385), NameTextBox.Text);
                tmpQuery.FieldPut(StringTable.Get(-371547411), LevelTextBox.Text);
            }
            tmpQuery.FieldPut(StringTable.Get(-371547383), AmountTextBox.Text);
            if (controller.Mode == EditMode.etpAdd)
            {
                tmpRes = tmpQuery.Insert(controller.TableName, tmpTud);
            }
            else if (controller.Mode == EditMode.etpModify)
            {
                tmpRes = tmpQuery.Update(controller.TableName, elapche, selapbe, tmpTud);
            }
            else
            {
                tmpRes = tmpQuery.Delete(controller.TableName, elapche, selapbe, tmpTud);
            }

            if (tmpRes >= 0)
            {
                context.Saved = connection.Commit(tmpTud);
                if (context.Saved && context.GetValue(StringTable.Get(-371547411)) == initialLevel)
                {
                    context.Refresh();
                }
            }
            else
            {
                connection.Rollback(tmpTud);
            }
            tmpQuery.FreeQuery();
            return tmpRes >= 0;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (detailQuery != null)
            {
                detailQuery.FreeQuery();
            }
        }
    }
}
