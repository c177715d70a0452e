namespace Reports
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using KeyBinding = global::KeyBinding;

    public sealed partial class CodeEditWindow : BaseWindow
    {
        #region Változók

        // Routine to edit the tables
        private FormController mi_Tu;
        private readonly CalculationContext mi_Uw;

        // Internal variables
        private readonly CodeValidator mi_UwCe = new CodeValidator();
        private readonly Shared.MyConnect mi_Ms = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer mi_Ult = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private TextBox mi_Ft, mi_Ltq;
        #endregion

        #region Konstruktorok

        public CodeEditWindow(CalculationContext b)
        {
            if (b != null)
            {
                mi_Uw = b;
                Owner = b.Window;
            }

            InitializeComponent();
            PrepareForm();
            Show();
        }

        public CodeEditWindow(Window b, TextBox loAsztl, TextBox loAsztl2)
        {
            Owner = b;
            mi_Ft = loAsztl;
            mi_Ltq = loAsztl2;
            InitializeComponent();
            PrepareForm();
            Show();
        }
        #endregion

        #region Űrlap-felhasználói metódusok

        // A változók előkészítése az űrlap használatához
        private void PrepareForm()
        {
            string[] loEft = { mi_Ult.Translate(StringTable.Get(-371466609)), mi_Ult.Translate(StringTable.Get(-371466640)), mi_Ult.Translate(StringTable.Get(-371466651)) };
            Title = mi_Uw != null ? mi_Uw.Caption() + StringTable.Get(-371551719) + loEft[(int)mi_Uw.Mode] : mi_Ult.Translate(StringTable.Get(-371522085)) + StringTable.Get(-371551719) + loEft[0];
            mi_Tu = new FormController()
            {
                TableName = StringTable.Get(-371479974),
                Window = this,
                Prepare = LoadRecord,
                Mode = mi_Uw != null ? mi_Uw.Mode : EditMode.New,
                Save = SaveRecord,
                StatusPanel = CommandBar,
                SaveButton = SaveButton
            };

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371532978),
                mi_Uw != null ? (mi_Uw.Mode == EditMode.New ? string.Empty : mi_Uw.GetValue(StringTable.Get(-371532978))) : string.Empty,
                new ValidationHandler(ValidateCode),
                CodeLabel,
                CodeBox,
                new List<KeyBinding>() { new KeyBinding() { Key = Key.F1, Handler = new CommandHandler(SearchCode) } },
                null
            ));

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371534682),
                mi_Uw != null ? (mi_Uw.Mode == EditMode.New ? string.Empty : mi_Uw.GetValue(StringTable.Get(-371534682))) : string.Empty,
                new ValidationHandler(mi_Tu.ValidateRequired),
                NameLabel,
                NameBox,
                null,
                null
            ));
            mi_Tu.Start();
        }

        // Kód keresése gombbal
        private bool SearchCode()
        {
            InputDialog loDialog = new InputDialog(
                StringTable.Get(-371532968),
                new List<DialogField>() { new DialogField() { Caption = StringTable.Get(-371532978), InputBox = CodeBox } },
                DialogKind.Search
            )
            {
                Owner = this
            };
            loDialog.ShowDialog();
            return true;
        }

        // Kód ellenőrzése
        private bool ValidateCode()
        {
            QueryParameter loPar = new QueryParameter();
            loPar.SetName(StringTable.Get(-371532978));
            loPar.SetValue(string.Empty);
            List<QueryParameter> loKord = new List<QueryParameter>();
            loKord.Add(loPar);

            return mi_UwCe.Validate(mi_Tu, StringTable.Get(-371532978), mi_Tu.GetText(StringTable.Get(-371532978)), 3, 0, mi_Tu.TableName, loKord);
        }

        // Űrlap initializálása a rekord alapján
        private bool LoadRecord()
        {
            if (mi_Tu.Mode == EditMode.Modify || mi_Tu.Mode == EditMode.Delete)
            {
                CodeBox.IsEnabled = false;
                if (mi_Tu.Mode == EditMode.Delete)
                {
                    NameBox.IsEnabled = false;
                }
            }
            return true;
        }

        // Az adatok mentése
        private bool SaveRecord()
        {
            Shared.MyQuery loTjVaue;
            DbTransaction loNkSfh;
            int loFlse;
            string loFzmsz;
            bool loClose = false;
            loFzmsz = StringTable.Get(-371522098);
            QueryParameter loPar = new QueryParameter();
            loPar.SetName(StringTable.Get(-371532978));
            loPar.SetValue(CodeBox.Text);
            List<QueryParameter> loKord = new List<QueryParameter>();
            loKord.Add(loPar);

            loTjVaue = mi_Ms.AddQuery(StringTable.Get(-371522118) + loFzmsz, loKord, true);

            // Leolvasó inicializálása
            loTjVaue.ClearFieldsInfo();

            // Tranzakció megindítása
            loNkSfh = mi_Ms.BeginTransaction();

            if (mi_Tu.Mode == EditMode.New)
            {
                loTjVaue.FieldPut(StringTable.Get(-371532978), CodeBox.Text);
            }
            loTjVaue.FieldPut(StringTable.Get(-371534682), NameBox.Text);

            // Új rekord felvitele
            if (mi_Tu.Mode == EditMode.New)
            {
                loFlse = loTjVaue.Insert(mi_Tu.TableName, loNkSfh);
            }
            // Rekord módosítása
            else if (mi_Tu.Mode == EditMode.Modify)
            {
                loFlse = loTjVaue.Update(mi_Tu.TableName, loFzmsz, loKord, loNkSfh);
            }
            // Rekord törlése
            else
            {
                loFlse = loTjVaue.Delete(mi_Tu.TableName, loFzmsz, loKord, loNkSfh);
            }

            if (loFlse >= 0)
            {
                if (mi_Uw != null)
                {
                    mi_Uw.Saved = mi_Ms.Commit(loNkSfh);
                    if (mi_Uw.Saved)
                    {
                        mi_Uw.Refresh();
                    }
                }
                else
                {
                    if (!mi_Ms.Commit(loNkSfh))
                    {
                        return false;
                    }
                    if (mi_Ft != null)
                    {
                        mi_Ft.Text = CodeBox.Text;
                    }

                    if (mi_Ltq != null)
                    {
                        mi_Ltq.Text = NameBox.Text;
                    }

                    loClose = true;
                }
            }
            else
            {
                mi_Ms.Rollback(loNkSfh);
            }

            loTjVaue.FreeQuery();
            if (loClose)
            {
                Close();
            }
            return loFlse >= 0;
        }
        #endregion
    }
}
