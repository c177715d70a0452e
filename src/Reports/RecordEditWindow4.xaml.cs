namespace Reports
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using KeyBinding = global::KeyBinding;

    public sealed partial class RecordEditWindow4 : BaseWindow
    {
        // ----- Azonosítók -----
        #region Azonosítók

        // Routines to edit tables
        private BindingHost mi_Tu;
        private readonly CalculationContext mi_Ft;

        // Query of the edited record
        private readonly Shared.MyQuery mi_Qoty;

        // Internal variables
        private readonly CodeValidator mi_UwCe = new CodeValidator();
        private readonly Formatter mi_GwCe = new Formatter();
        private readonly Shared.MyConnect mi_Ms = (Shared.MyConnect)Formatter.GetGlobal(StringTable.Get(-371555370));
        private readonly Localizer mi_Ult = new Localizer((string)Formatter.GetGlobal(StringTable.Get(-371555386)));
        private readonly QueryService mi_Cu = new QueryService();
        private readonly string mi_TkFtCe = string.Empty;
        #endregion

        // ----- Konstruktorok -----
        #region Konstruktorok

        public RecordEditWindow4(CalculationContext b)
        {
            if (b != null)
            {
                mi_Ft = b;
                Owner = b.Window;
                if (b.Mode != EditMode.New)
                {
                    mi_TkFtCe = b.GetValue(StringTable.Get(-371543716));
                    mi_Qoty = mi_Cu.OpenWithTransactionTriple(b.GetValue(StringTable.Get(-371543716)), b.GetValue(StringTable.Get(-371543730)), b.GetValue(StringTable.Get(-371568479)), null);
                    // Nem találtuk meg, nincs is rá szükség
                    if (!mi_Qoty.Status)
                    {
                        mi_Qoty.FreeQuery();
                        mi_Qoty = null;
                    }
                }
                else if (b.Parent != null)
                {
                    mi_TkFtCe = b.Parent.GetValue(StringTable.Get(-371555574));
                }
            }
            // Az űrlap létrehozása
            InitializeComponent();
            // Az űrlap inicializálása
            PrepareForm();
            // Az űrlap láthatóvá tétele
            Show();
        }
        #endregion

        // ----- Űrlap-felhasználói metódusok -----
        #region Űrlap-felhasználói metódusok

        // A változók előkészítése az űrlap használatához
        private void PrepareForm()
        {
            string[] loEft = { mi_Ult.Translate(StringTable.Get(-371466609)), mi_Ult.Translate(StringTable.Get(-371466640)), mi_Ult.Translate(StringTable.Get(-371466651)), mi_Ult.Translate(StringTable.Get(-371460276)) };
            Title = mi_Ft.Caption() + StringTable.Get(-371551719) + loEft[(int)mi_Ft.Mode];
            EditMode loTwl = mi_Ft.Mode;
            mi_Tu = new BindingHost(this)
            {
                // Tábla neve
                TableName = StringTable.Get(-371561798),

                // Az űrlap
                Window = this,

                // Az űrlap inicializálása a rekord alapján
                Prepare = LoadRecord,

                // Az űrlap behívásának a módja
                Mode = loTwl,

                // Mentés
                Save = SaveRecord,

                // Gomb alappal
                StatusPanel = CommandBar,

                // Gomb
                SaveButton = SaveButton
            };

            // --- Az elemek listája ---

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371543716),
                mi_TkFtCe,
                new ValidationHandler(ValidateCode),
                CodeLabel,
                CodeBox,
                new List<KeyBinding>()
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new CommandHandler(SearchCode),
                        Button = CodeLookupButton
                    }
                },
                StatusBox
            ));

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371543730),
                mi_Qoty == null ? string.Empty : mi_Qoty.FieldGet(StringTable.Get(-371543730)),
                new ValidationHandler(ValidateNumber),
                NumberLabel,
                NumberBox,
                new List<KeyBinding>()
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new CommandHandler(SearchNumber),
                        Button = NumberLookupButton
                    }
                },
                DescriptionBox
            ));

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371543774),
                mi_Qoty == null ? string.Empty : mi_GwCe.ToDateText(mi_Qoty.FieldGetDate(StringTable.Get(-371543774))),
                new ValidationHandler(ValidateDate),
                DateLabel,
                DateBox,
                new List<KeyBinding>()
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new CommandHandler(mi_Tu.ShowCalendar)
                    }
                },
                null
            ));

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371543814),
                mi_Qoty == null ? string.Empty : mi_Qoty.FieldGet(StringTable.Get(-371543814)),
                new ValidationHandler(mi_Tu.ValidateRequired),
                BalanceLabel,
                BalanceBox,
                null,
                null
            ));

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371543828),
                mi_Qoty == null ? string.Empty : mi_Qoty.FieldGet(StringTable.Get(-371543828)),
                new ValidationHandler(ValidateStart),
                StartLabel,
                StartBox,
                new List<KeyBinding>()
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new CommandHandler(SearchStart),
                        Button = StartLookupButton
                    }
                },
                StartCodeBox
            ));

            mi_Tu.Fields.Add(mi_Tu.CreateField(
                StringTable.Get(-371543842),
                mi_Qoty == null ? string.Empty : mi_Qoty.FieldGet(StringTable.Get(-371543842)),
                new ValidationHandler(ValidateEnd),
                EndLabel,
                EndBox,
                new List<KeyBinding>()
                {
                    new KeyBinding()
                    {
                        Key = Key.F1,
                        Handler = new CommandHandler(SearchEnd),
                        Button = EndLookupButton
                    }
                },
                EndCodeBox
            ));

            mi_Tu.Fields.Add(
                ((FormController)mi_Tu).CreateField(
                    StringTable.Get(-371543802),
                    mi_Qoty == null ? 0 : mi_Qoty.FieldGetDouble(StringTable.Get(-371543802)),
                    mi_Ult.Translate(StringTable.Get(-371543802)),
                    StringTable.Get(-371548330),
                    14,
                    2,
                    StringTable.Get(-371467824),
                    new ValidationHandler(mi_Tu.ValidateValue),
                    DebitLabel,
                    DebitBox,
                    null,
                    null
                )
            );

            mi_Tu.Fields.Add(
                ((FormController)mi_Tu).CreateField(
                    StringTable.Get(-371543800),
                    mi_Qoty == null ? 0 : mi_Qoty.FieldGetDouble(StringTable.Get(-371543800)),
                    mi_Ult.Translate(StringTable.Get(-371543800)),
                    StringTable.Get(-371548330),
                    14,
                    2,
                    StringTable.Get(-371467824),
                    new ValidationHandler(mi_Tu.ValidateValue),
                    CreditLabel,
                    CreditBox,
                    null,
                    null
                )
            );

            mi_Tu.Start();
        }

        // Kód ellenőrzése
        private bool ValidateCode()
        {
            QueryParameter loPar = new QueryParameter();
            loPar.SetName(StringTable.Get(-371555574));
            loPar.SetValue(string.Empty);
            List<QueryParameter> loKord = new List<QueryParameter>();
            loKord.Add(loPar);

            return mi_UwCe.Validate(mi_Tu, StringTable.Get(-371543716), mi_Tu.GetText(StringTable.Get(-371543716)), 3, 0, StringTable.Get(-371555577), loKord, StringTable.Get(-371555588), StatusBox);
        }

        // Kód keresése gombbal
        private bool SearchCode()
        {
            InputDialog lrImitGexp = new InputDialog(
                StringTable.Get(-371488706),
                new List<DialogField>
                {
                    new DialogField() { Caption = StringTable.Get(-371555574), InputBox = CodeBox },
                    new DialogField() { Caption = StringTable.Get(-371555588), InputBox = StatusBox }
                },
                DialogKind.Search
            )
            {
                Owner = this
            };
            lrImitGexp.ShowDialog();
            return true;
        }

        // Szám ellenőrzése és a leírás betöltése
        private bool ValidateNumber()
        {
            NumberBox.Text = NumberBox.Text.PadLeft(7, '0');
            Shared.MyQuery loQuery = mi_Cu.OpenWithTransactionPairB(CodeBox.Text, NumberBox.Text, null);
            bool loFound = loQuery.Status;
            if (loFound)
            {
                DescriptionBox.Text = loQuery.FieldGet(StringTable.Get(-371543885));
            }
            else
            {
                DescriptionBox.Text = string.Empty;
            }
            loQuery.FreeQuery();
            return loFound;
        }

        // Szám keresése gombbal
        private bool SearchNumber()
        {
            string loFzm = string.Format(StringTable.Get(-371541403), CodeBox.Text);
            InputDialog lrImitGexp = new InputDialog(
                StringTable.Get(-371541411),
                new List<DialogField>
                {
                    new DialogField() { Caption = StringTable.Get(-371541306), InputBox = NumberBox },
                    new DialogField() { Caption = StringTable.Get(-371543885), InputBox = DescriptionBox }
                },
                loFzm,
                DialogKind.Search
            )
            {
                Owner = this
            };
            lrImitGexp.ShowDialog();
            return true;
        }

        // Dátum ellenőrzése
        private bool ValidateDate()
        {
            return mi_Tu.ValidateDateRange(CodeBox.Text);
        }

        // Kezdő kód ellenőrzése
        private bool ValidateStart()
        {
            return mi_Tu.ShowMessageDialog(CodeBox.Text, StartBox, StartCodeBox, false);
        }

        // Kezdő kód keresése gombbal
        private bool SearchStart()
        {
            return mi_Tu.ShowLinkedMessage(CodeBox.Text, StartBox.Text, StartBox, StartCodeBox, false);
        }

        // Záró kód ellenőrzése
        private bool ValidateEnd()
        {
            return mi_Tu.ShowMessageDialog(CodeBox.Text, EndBox, EndCodeBox, false);
        }

        // Záró kód keresése gombbal
        private bool SearchEnd()
        {
            return mi_Tu.ShowLinkedMessage(CodeBox.Text, EndBox.Text, EndBox, EndCodeBox, false);
        }

        // Űrlap initializálása a rekord alapján
        private bool LoadRecord()
        {
            StatusBox.Text = mi_Cu.BuildSelectedFieldValue(StringTable.Get(-371555577), StringTable.Get(-371555574), CodeBox.Text, StringTable.Get(-371555588), null);
            if (mi_Ft.Mode != EditMode.New)
            {
                TypeBox.Text = mi_Qoty.FieldGet(StringTable.Get(-371568479));

                CodeBox.IsEnabled = false;
                NumberBox.IsEnabled = false;
                CodeLookupButton.IsEnabled = false;
                NumberLookupButton.IsEnabled = false;

                mi_Tu.CurrentIndex = mi_Tu.odz(StringTable.Get(-371543730));

                ValidateNumber();

                mi_Cu.TryGetFieldWithTransaction(CodeBox.Text, StartBox.Text, out string loVlze, null);
                StartCodeBox.Text = loVlze;
                mi_Cu.TryGetFieldWithTransaction(CodeBox.Text, EndBox.Text, out loVlze, null);
                EndCodeBox.Text = loVlze;

                PrimaryCheckBox.IsChecked = (mi_Qoty.FieldGet(StringTable.Get(-371543788)) == StringTable.Get(-371548322));
                ApprovedCheckBox.IsChecked = (mi_Qoty.FieldGet(StringTable.Get(-371543760)) == StringTable.Get(-371548322));
                PostedCheckBox.IsChecked = (mi_Qoty.FieldGet(StringTable.Get(-371587533)) == StringTable.Get(-371548322));
                if (mi_Tu.Mode == EditMode.Delete || mi_Tu.Mode == EditMode.Approve)
                {
                    DateBox.IsEnabled = false;
                    BalanceBox.IsEnabled = false;
                    StartBox.IsEnabled = false;
                    EndBox.IsEnabled = false;
                    DebitBox.IsEnabled = false;
                    CreditBox.IsEnabled = false;
                    PrimaryCheckBox.IsEnabled = false;
                    if (mi_Tu.Mode == EditMode.Delete) ApprovedCheckBox.IsEnabled = false;
                    PostedCheckBox.IsEnabled = false;
                    StartLookupButton.IsEnabled = false;
                    EndLookupButton.IsEnabled = false;
                }
            }
            else
            {
                TypeBox.Text = string.Empty;
            }

            return true;
        }

        // Az adatok mentése
        private bool SaveRecord()
        {
            bool loFlse = false;
            double loIaux, loFaux;
            string loFzm, loStfu, loCzm;
            QueryParameter loPar;

            string loSql = StringTable.Get(-371460289);
            string msg = StringTable.Get(-371460416);
            loIaux = 0;
            loFaux = 0;

            loFzm = CodeBox.Text;
            loStfu = NumberBox.Text;
            loCzm = TypeBox.Text;

            List<QueryParameter> loKord = new List<QueryParameter>();

            DateTime loOtWg = mi_Tu.GetDate(StringTable.Get(-371543774));
            DateTime now = DateTime.Now;
            DateTime loDdlYhWg = new DateTime(1, 1, 1);

            // Tranzakció megindítása
            DbTransaction loNkSfh = mi_Ms.BeginTransaction();

            List<QueryParameter> loDatePars = new List<QueryParameter>();
            loPar = new QueryParameter();
            loPar.SetName(StringTable.Get(-371543716));
            loPar.SetValue(loFzm);
            loDatePars.Add(loPar);
            loPar = new QueryParameter();
            loPar.SetName(StringTable.Get(-371543730));
            loPar.SetValue(loStfu);
            loDatePars.Add(loPar);
            Shared.MyQuery loDmabW = mi_Ms.AddQuery(loSql, loDatePars, true, loNkSfh);

            if (loDmabW.Status)
            {
                now = loDmabW.FieldGetDate(StringTable.Get(-371543774));
                loDmabW.Skip();
                if (loDmabW.Status)
                {
                    loDdlYhWg = loDmabW.FieldGetDate(StringTable.Get(-371543774));
                }
            }

            loDmabW.FreeQuery();

            // A leolvasó létrehozása
            Shared.MyQuery loKfhlung = mi_Cu.OpenWithTransactionTriple(loFzm, loStfu, loCzm, loNkSfh);

            if (mi_Ft.Mode != EditMode.New)
            {
                if (loKfhlung.Status)
                {
                    loFaux = loKfhlung.FieldGetDouble(StringTable.Get(-371543800));
                    loIaux = loKfhlung.FieldGetDouble(StringTable.Get(-371543802));
                    loPar = new QueryParameter();
                    loPar.SetName(StringTable.Get(-371543716));
                    loPar.SetValue(loFzm);
                    loKord.Add(loPar);
                    loPar = new QueryParameter();
                    loPar.SetName(StringTable.Get(-371543730));
                    loPar.SetValue(loStfu);
                    loKord.Add(loPar);
                    loPar = new QueryParameter();
                    loPar.SetName(StringTable.Get(-371568479));
                    loPar.SetValue(loCzm);
                    loKord.Add(loPar);
                }
            }
            else
            {
                loCzm = mi_Cu.NextNumberCode(StringTable.Get(-371459254), loNkSfh);
            }

            // Jóváhagyás
            if (mi_Tu.Mode == EditMode.Approve)
            {
                List<QueryParameter> ma = new List<QueryParameter>();
                loPar = new QueryParameter();
                loPar.SetName(StringTable.Get(-371543760));
                loPar.SetValue(ApprovedCheckBox.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
                ma.Add(loPar);
                loPar = new QueryParameter();
                loPar.SetName(StringTable.Get(-371543716));
                loPar.SetValue(loFzm);
                ma.Add(loPar);
                loPar = new QueryParameter();
                loPar.SetName(StringTable.Get(-371543730));
                loPar.SetValue(loStfu);
                ma.Add(loPar);
                loPar = new QueryParameter();
                loPar.SetName(StringTable.Get(-371568479));
                loPar.SetValue(loCzm);
                ma.Add(loPar);

                loFlse = mi_Ms.Execute(StringTable.Get(-371460456) + msg, ma, loNkSfh) >= 0;
            }
            // Új rekord, rekord módosítása vagy törlése
            else
            {
                // Leolvasó inicializálása
                loKfhlung.ClearFieldsInfo();

                // Az értékek betöltése a leolvasóba
                mi_Cu.CopyRecordFields(mi_Tu, loKfhlung);
                loKfhlung.FieldPut(StringTable.Get(-371543788), PrimaryCheckBox.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
                loKfhlung.FieldPut(StringTable.Get(-371587533), PostedCheckBox.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
                loKfhlung.FieldPut(StringTable.Get(-371481813), DateTime.Now);
                loKfhlung.FieldPut(StringTable.Get(-371481827), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
                loKfhlung.FieldPut(StringTable.Get(-371481841), System.Environment.MachineName);
                loKfhlung.FieldPut(StringTable.Get(-371543760), ApprovedCheckBox.IsChecked == true ? StringTable.Get(-371548322) : StringTable.Get(-371548330));
                loKfhlung.FieldPut(StringTable.Get(-371568479), loCzm);
                loKfhlung.FieldPutDateTime(StringTable.Get(-371481871), mi_GwCe.nxn(DateTime.Now));
                loKfhlung.FieldPut(StringTable.Get(-371481885), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
                loKfhlung.FieldPut(StringTable.Get(-371481899), System.Environment.MachineName);

                // Új rekord felvitele
                if (mi_Tu.Mode == EditMode.New)
                {
                    loFlse = loKfhlung.Insert(mi_Tu.TableName, loNkSfh) >= 0;
                }
                // Rekord módosítása
                else if (mi_Tu.Mode == EditMode.Modify)
                {
                    loFlse = loKfhlung.Update(mi_Tu.TableName, msg, loKord, loNkSfh) >= 0;
                }
                // Rekord törlése
                else if (mi_Tu.Mode == EditMode.Delete)
                {
                    loFlse = loKfhlung.Delete(mi_Tu.TableName, msg, loKord, loNkSfh) >= 0;
                }

                // A kapcsolódó összesítések módosítása
                if (loFlse)
                {
                    string loDdlEk = StringTable.Get(-371459160);

                    if (ApprovedCheckBox.IsChecked == false)
                    {
                        loKfhlung = mi_Cu.OpenWithTransactionPairB(loFzm, loStfu, loNkSfh);
                        loFlse = loKfhlung.Status;
                        if (loFlse)
                        {
                            double loGlz = loKfhlung.FieldGetDouble(StringTable.Get(-371543988));
                            double loGlzmj = loKfhlung.FieldGetDouble(StringTable.Get(-371544002));
                            double loFkdg = loKfhlung.FieldGetDouble(StringTable.Get(-371543070));
                            double loFmux = loKfhlung.FieldGetDouble(StringTable.Get(-371543084));
                            double loFsdo = loKfhlung.FieldGetDouble(StringTable.Get(-371530156));
                            DateTime loCaux = loKfhlung.FieldGetDate(StringTable.Get(-371543337));

                            if (mi_Tu.Mode == EditMode.New)
                            {
                                if (PrimaryCheckBox.IsChecked == true)
                                {
                                    loFsdo += mi_Tu.GetNumber(StringTable.Get(-371543802));
                                    loGlz = loFsdo;
                                    loGlzmj = loFsdo;
                                }
                                else
                                {
                                    loFkdg += mi_Tu.GetNumber(StringTable.Get(-371543802));
                                    loFmux += mi_Tu.GetNumber(StringTable.Get(-371543800));
                                }
                            }
                            else if (mi_Tu.Mode == EditMode.Modify)
                            {
                                if (PrimaryCheckBox.IsChecked == true)
                                {
                                    loFsdo -= loIaux;
                                    loFsdo += mi_Tu.GetNumber(StringTable.Get(-371543802));
                                    loGlz -= loIaux;
                                    loGlz += mi_Tu.GetNumber(StringTable.Get(-371543802));
                                    loGlzmj -= loFaux;
                                    loGlzmj += mi_Tu.GetNumber(StringTable.Get(-371543800));
                                }
                                else
                                {
                                    loFkdg -= loIaux;
                                    loFkdg += mi_Tu.GetNumber(StringTable.Get(-371543802));
                                    loFmux -= loFaux;
                                    loFmux += mi_Tu.GetNumber(StringTable.Get(-371543800));
                                }
                            }
                            else if (mi_Tu.Mode == EditMode.Delete)
                            {
                                if (PrimaryCheckBox.IsChecked == true)
                                {
                                    loFsdo -= loIaux;
                                    loGlz -= loIaux;
                                    loGlzmj -= loFaux;
                                }
                                else
                                {
                                    loFkdg -= loIaux;
                                    loFmux -= loFaux;
                                }
                            }

                            loKfhlung.ClearFieldsInfo();
                            loKfhlung.FieldPut(StringTable.Get(-371530156), loFsdo, 2, false);
                            loKfhlung.FieldPut(StringTable.Get(-371543070), loFkdg, 2, false);
                            loKfhlung.FieldPut(StringTable.Get(-371543988), loGlz, 2, false);
                            loKfhlung.FieldPut(StringTable.Get(-371543084), loFmux, 2, false);
                            loKfhlung.FieldPut(StringTable.Get(-371544002), loGlzmj, 2, false);
                            loKfhlung.FieldPutDateTime(StringTable.Get(-371481603), mi_GwCe.nxn(DateTime.Now));
                            loKfhlung.FieldPut(StringTable.Get(-371481801), (string)Formatter.GetGlobal(StringTable.Get(-371586104)));
                            loKfhlung.FieldPut(StringTable.Get(-371481799), System.Environment.MachineName);

                            DateTime loArVt;

                            if (now == loOtWg)
                            {
                                if (mi_GwCe.nxm(loDdlYhWg))
                                {
                                    loArVt = loDdlYhWg;
                                }
                                else
                                {
                                    loArVt = loCaux;
                                }
                            }
                            else
                            {
                                loArVt = now;
                            }

                            if (mi_Tu.Mode == EditMode.New || mi_Tu.Mode == EditMode.Delete)
                            {
                                loKfhlung.FieldPut(StringTable.Get(-371543114), loArVt);
                                loKfhlung.FieldPut(StringTable.Get(-371543112), loArVt);
                            }

                            List<QueryParameter> loTotalPars = new List<QueryParameter>();
                            loPar = new QueryParameter();
                            loPar.SetName(StringTable.Get(-371542214));
                            loPar.SetValue(loFzm);
                            loTotalPars.Add(loPar);
                            loPar = new QueryParameter();
                            loPar.SetName(StringTable.Get(-371541306));
                            loPar.SetValue(loStfu);
                            loTotalPars.Add(loPar);

                            loFlse = loKfhlung.Update(StringTable.Get(-371564787), loDdlEk, loTotalPars, loNkSfh) >= 0;
                        }

                        loKfhlung.FreeQuery();
                    }
                    else
                    {
                        List<QueryParameter> loExecPars = new List<QueryParameter>();
                        loPar = new QueryParameter();
                        loPar.SetName(StringTable.Get(-371542214));
                        loPar.SetValue(loFzm);
                        loExecPars.Add(loPar);
                        loPar = new QueryParameter();
                        loPar.SetName(StringTable.Get(-371541306));
                        loPar.SetValue(loStfu);
                        loExecPars.Add(loPar);

                        loFlse = mi_Ms.Execute(StringTable.Get(-371460497) + loDdlEk, loExecPars, loNkSfh) >= 0;
                    }
                }
            }

            if (loFlse)
            {
                mi_Ft.Parent.Saved = mi_Ms.Commit(loNkSfh);

                if (mi_Ft.Parent.Saved)
                {
                    mi_Ft.Parent.Refresh();
                }
            }
            else
            {
                mi_Ms.Rollback(loNkSfh);
            }

            return loFlse;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mi_Qoty != null) mi_Qoty.FreeQuery();
        }
    }
        #endregion
}
