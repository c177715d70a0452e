using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Reports
{
    public partial class RecordEditWindow : BaseWindow
    {
        private FormController controller;
        private readonly CalculationContext context;
        private TextBox targetFirstBox;
        private TextBox targetSecondBox;
        private readonly CodeValidator validator = new CodeValidator();
        private readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));

        public RecordEditWindow(CalculationContext context)
        {
            if (context != null)
            {
                this.context = context;
                Owner = context.Window;
            }

            InitializeComponent();
            SetupForm();
            Show();
        }

        public RecordEditWindow(Window owner, TextBox firstTarget, TextBox secondTarget)
        {
            Owner = owner;
            targetFirstBox = firstTarget;
            targetSecondBox = secondTarget;

            InitializeComponent();
            SetupForm();
            Show();
        }

        private void SetupForm()
        {
            string[] modeTitles = new string[]
            {
                localizer.Translate(StringTable.Get(-371466609)),
                localizer.Translate(StringTable.Get(-371466640)),
                localizer.Translate(StringTable.Get(-371466651))
            };

            Title = context != null
                ? context.Caption() + StringTable.Get(-371551719) + modeTitles[(int)context.Mode]
                : localizer.Translate(StringTable.Get(-371522200)) + StringTable.Get(-371551719) + modeTitles[0];

            controller = new FormController
            {
                TableName = StringTable.Get(-371478104),
                Window = this,
                Prepare = new InitializeCallback(PrepareFields),
                Mode = context != null ? context.Mode : EditMode.Insert,
                Save = new SaveCallback(SaveRecord),
                StatusPanel = toolbar,
                SaveButton = confirmButton
            };

            string firstValue = string.Empty;
            if (context != null && context.Mode != EditMode.Insert)
            {
                firstValue = context.GetValue(StringTable.Get(-371562403));
            }

            string secondValue = string.Empty;
            if (context != null && context.Mode != EditMode.Insert)
            {
                secondValue = context.GetValue(StringTable.Get(-371562417));
            }

            List<KeyBinding> firstKeys = new List<KeyBinding>
            {
                new KeyBinding { Key = System.Windows.Input.Key.F1, Handler = new CommandHandler(ShowLookup) }
            };

            controller.Fields.Add(controller.CreateField(StringTable.Get(-371562403), firstValue, new ValidationHandler(ValidateCode), firstLabel, firstValueBox, firstKeys, (TextBox)null));
            controller.Fields.Add(controller.CreateField(StringTable.Get(-371562417), secondValue, new ValidationHandler(controller.ValidateRequired), secondLabel, secondValueBox, (List<KeyBinding>)null, (TextBox)null));
            controller.Start();
        }

        private bool ShowLookup()
        {
            List<DialogField> fields = new List<DialogField>
            {
                new DialogField { Caption = StringTable.Get(-371562403), InputBox = firstValueBox }
            };

            InputDialog dialog = new InputDialog(StringTable.Get(-371467984), fields, DialogKind.Lookup);
            dialog.Owner = this;
            dialog.ShowDialog();

            return true;
        }

        private bool ValidateCode()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371562403));
            parameter.SetValue(string.Empty);
            parameters.Add(parameter);

            return validator.Validate(controller, StringTable.Get(-371562403), controller.GetText(StringTable.Get(-371562403)), 3, ValidationMode.Normal, controller.TableName, parameters);
        }

        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Update || controller.Mode == EditMode.Delete)
            {
                firstValueBox.IsEnabled = false;

                if (controller.Mode == EditMode.Delete)
                {
                    secondValueBox.IsEnabled = false;
                }
            }

            return true;
        }

        private bool SaveRecord()
        {
            bool closeAfterSave = false;
            string condition = StringTable.Get(-371522209);

            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName(StringTable.Get(-371562403));
            parameter.SetValue(firstValueBox.Text);
            parameters.Add(parameter);

            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-371522229) + condition, parameters, true);
            query.ClearFieldsInfo();

            DbTransaction transaction = connection.BeginTransaction();

            if (controller.Mode == EditMode.Insert)
            {
                query.FieldPut(StringTable.Get(-371562403), firstValueBox.Text);
            }
            query.FieldPut(StringTable.Get(-371562417), secondValueBox.Text);

            int result;
            if (controller.Mode == EditMode.Insert)
            {
                result = query.Insert(controller.TableName, transaction);
            }
            else if (controller.Mode == EditMode.Update)
            {
                result = query.Update(controller.TableName, condition, parameters, transaction);
            }
            else
            {
                result = query.Delete(controller.TableName, condition, parameters, transaction);
            }

            if (result >= 0)
            {
                if (context != null)
                {
                    context.Saved = connection.Commit(transaction);
                    if (context.Saved)
                    {
                        context.Refresh();
                    }
                }
                else
                {
                    if (!connection.Commit(transaction))
                    {
                        return false;
                    }

                    if (targetFirstBox != null)
                    {
                        targetFirstBox.Text = firstValueBox.Text;
                    }
                    if (targetSecondBox != null)
                    {
                        targetSecondBox.Text = secondValueBox.Text;
                    }

                    closeAfterSave = true;
                }
            }
            else
            {
                connection.Rollback(transaction);
            }

            query.FreeQuery();

            if (closeAfterSave)
            {
                Close();
            }

            return result >= 0;
        }
    }
}
