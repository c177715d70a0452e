namespace Reports
{
public sealed partial class RecordEditWindow8 : BaseWindow, System.Windows.Markup.IComponentConnector
{
    #region Adattagok deklarálása
    readonly Formatter formatter = new Formatter();

    readonly Shared.MyConnect connection = (Shared.MyConnect)Formatter.GetShared(StringTable.Get(-371555370));
    readonly Localizer localizer = new Localizer((string)Formatter.GetShared(StringTable.Get(-371555386)));
    readonly QueryService queryService = new QueryService();
    BindingHost controller;
    readonly CalculationContext context;
    readonly System.Windows.Controls.TextBox nameTarget;
    readonly System.Windows.Controls.TextBox descriptionTarget;
    #endregion

    #region Konstruktorok
    /** Kiertári tétel alkalmi létre hozásának konstruktora
     * 
     *		parent:			A szülő ablakot tartalmazó változó
    */
    public RecordEditWindow8(CalculationContext parent)
    {
        if (parent != null) {
            context = parent;
            Owner = parent.OwnerWindow;
        }
        InitializeComponent();
        InitializeWindow();

        Show();
    }
    /** Kiertári tételrám történő rá keresések paraméterinek létre hozásának konstruktora
     * 
     *		owner:				A szülő ablakot tartalmazó változó
     *		nameField:			A mentés után kitöltendő mező (név)
     *		descriptionField:	A mentés után kitöltendő mező (leírás)
    */
    public RecordEditWindow8(System.Windows.Window owner, System.Windows.Controls.TextBox nameField, System.Windows.Controls.TextBox descriptionField)
    {
        Owner = owner;
        nameTarget = nameField;
        descriptionTarget = descriptionField;
        InitializeComponent();
        InitializeWindow();

        Show();
    }
    #endregion

    #region Ablakos metódusok
    /** Kiertári tétel létre hozó/módosító/vagy tétel törlését végző ablak inicializálása
    */
    private void InitializeWindow()
    {
        string[] titles = new string[] {
            localizer.Translate(StringTable.Get(-371466609)),
            localizer.Translate(StringTable.Get(-371466640)),
            localizer.Translate(StringTable.Get(-371466651))
        };

        Title = context != null ? context.GetTitle() + StringTable.Get(-371551719) + titles[(int)context.Mode] : localizer.Translate(StringTable.Get(-371463701)) + StringTable.Get(-371551719) + titles[0];
        controller = new BindingHost(this) {
            TableName = StringTable.Get(-371478038),
            Window = this,
            InitHandler = new InitializeCallback(PrepareFields),
            Mode = (EditMode)(context != null ? (int)context.Mode : 0),
            SaveHandler = new SaveCallback(SaveRecord),
            Status = messageBlock,
            SaveButton = saveButton
        };
        controller.Fields.Add(controller.Build(StringTable.Get(-371584167), context != null ? (int)context.Mode == 0 ? queryService.SaveRecordFields(StringTable.Get(-371555379), null, null, null) : context.GetValue(StringTable.Get(-371584167)) : string.Empty, new ValidationHandler(controller.CheckRequired), codeLabel, codeBox, null, null));
        controller.Fields.Add(controller.Build(StringTable.Get(-371572650), context != null ? (int)context.Mode == 0 ? string.Empty : context.GetValue(StringTable.Get(-371572650)) : string.Empty, new ValidationHandler(CheckName), nameLabel, nameBox, null, null));
        controller.Fields.Add(controller.Build(StringTable.Get(-371463714), context != null ? (int)context.Mode == 0 ? string.Empty : context.GetValue(StringTable.Get(-371463714)) : string.Empty, new ValidationHandler(controller.CheckOptional), descriptionLabel, descriptionBox, null, null));
        controller.Fields.Add(controller.Build(StringTable.Get(-371576896), context != null ? (int)context.Mode == 0 ? string.Empty : context.GetValue(StringTable.Get(-371576896)) : string.Empty, new ValidationHandler(controller.CheckRequired), valueLabel, valueBox, null, null));
        controller.Fields.Add(controller.Build(StringTable.Get(-371576910), context != null ? (int)context.Mode == 0 ? string.Empty : context.GetValue(StringTable.Get(-371576910)) : string.Empty, new ValidationHandler(controller.CheckRequired), rateLabel, rateBox, null, null));
        controller.Fields.Add(controller.Build(StringTable.Get(-371463744), context != null ? (int)context.Mode == 0 ? string.Empty : context.GetValue(StringTable.Get(-371463744)) : string.Empty, new ValidationHandler(CheckSign), statusLabel, statusBox, null, null));
        controller.Build();
    }
    /** Kötelezően kitöltendő mező ellenőrzése és egyediségének vizsgálata
        *
        *	return true ha a tartalom kitöltött és még nem létezik
    */
    private bool CheckName()
    {
        bool valid = nameBox.Text != string.Empty;
        if (valid)
        {
            Shared.MyQuery query = queryService.OpenByPairValues(codeBox.Text, nameBox.Text);
            if (query.Status)
            {
                controller.Status.MessageText.Text = localizer.Translate(StringTable.Get(-371463758)) + nameBox.Text;
            }
            valid = !query.Status;
            query.FreeQuery();
        }
        return valid;
    }
    /** Az előjel mező ellenőrzése
        *
        *	return true ha az érték 1 vagy -1
    */
    private bool CheckSign()
    {
        bool valid = controller.GetNumber(StringTable.Get(-371463744)) == 1 || controller.GetNumber(StringTable.Get(-371463744)) == -1;
        if (!valid)
        {
            messageBlock.MessageText.Text = localizer.Translate(StringTable.Get(-371463772));
        }
        return valid;
    }
    /** A mezők engedélyezése a beállítás és a szerkesztési mód alapján
    */
    private bool PrepareFields()
    {
        codeBox.IsEnabled = false;
        bool enabled = formatter.ToNumber(queryService.SaveRecordFields(StringTable.Get(-371463789), null, null, null)) > 0;
        valueBox.IsEnabled = enabled;
        rateBox.IsEnabled = enabled;
        statusBox.IsEnabled = enabled;
        if (controller.Mode == EditMode.Modosit || controller.Mode == EditMode.Torol)
        {
            nameBox.IsEnabled = false;
            if (controller.Mode == EditMode.Torol)
            {
                descriptionBox.IsEnabled = false;
                valueBox.IsEnabled = false;
            }
        }
        return true;
    }
    /**
     * Kiertári tételekrám vonatkozó módisío utasítások összeállítása SQL nyelven
    */
    private bool SaveRecord()
    {
        string condition = StringTable.Get(-371463808);
        System.Collections.Generic.List<QueryParameter> parameters = new System.Collections.Generic.List<QueryParameter>();
        QueryParameter codeParameter = new QueryParameter();
        codeParameter.SetName(StringTable.Get(-371584167));
        codeParameter.SetValue(codeBox.Text);
        parameters.Add(codeParameter);
        QueryParameter nameParameter = new QueryParameter();
        nameParameter.SetName(StringTable.Get(-371572650));
        nameParameter.SetValue(nameBox.Text);
        parameters.Add(nameParameter);

        Shared.MyQuery query = connection.AddQuery(StringTable.Get(-371463830) + condition, parameters, true);
        DbTransaction transaction = connection.BeginTransaction();
        if (controller.Mode == EditMode.UjFelvetel)
        {
            query.FieldPut(StringTable.Get(-371584167), codeBox.Text);
            query.FieldPut(StringTable.Get(-371572650), nameBox.Text);
        }
        query.FieldPut(StringTable.Get(-371463714), descriptionBox.Text);
        query.FieldPut(StringTable.Get(-371576896), valueBox.Text, true);
        query.FieldPut(StringTable.Get(-371576910), rateBox.Text, true);
        query.FieldPut(StringTable.Get(-371463744), controller.GetNumber(StringTable.Get(-371463744)), 0, false);
        int result;
        if (controller.Mode == EditMode.UjFelvetel)
        {
            result = query.Insert(controller.TableName, transaction);
        }
        else if (controller.Mode == EditMode.Modosit)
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
                if (nameTarget != null)
                {
                    nameTarget.Text = nameBox.Text;
                }
                if (descriptionTarget != null)
                {
                    descriptionTarget.Text = descriptionBox.Text;
                }
            }
        }
        else
        {
            connection.Rollback(transaction);
        }
        query.FreeQuery();
        nameBox.Focus();
        return controller.Mode != EditMode.UjFelvetel && result >= 0;
    }
    #endregion
}
}
