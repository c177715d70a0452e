using Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Resources;
namespace Reports {
    public sealed class RecordEditDialog: BaseWindow, System.Windows.Markup.IComponentConnector {
        private readonly CalculationContext callerContext;
        private FormController controller;
        internal TextBlock CodeLabel;
        internal TextBox CodeTextBox;
        internal TextBlock NameLabel;
        internal TextBox NameTextBox;
        internal TextBlock AmountLabel;
        internal TextBox DescriptionTextBox;
        internal StatusPanel StatusPanelControl;
        internal Button SaveButton;
        private readonly MyConnect connection = (MyConnect)Formatter.GetValue(StringTable.Get(-371555370));
        private readonly Localizer localizer = new Localizer((string)Formatter.GetValue("UNslUndzAzP"));
        private readonly CodeValidator validator = new CodeValidator();
        public RecordEditDialog(CalculationContext context) {
            InitializeComponent();
            callerContext = context;
            SetupForm(context);
        }

        private void SetupForm(CalculationContext context)
        {
            string codeValue;
            string[] modeNames = new string[] {
                localizer.Translate("YWpPKwLBFGpMHm"),
                localizer.Translate("wrvWvtizzTOUxCn"),
                localizer.Translate("QryCoDEihpPPCCzr")
            };
            if (context.Mode == EditMode.Insert)
            {
                codeValue = string.Empty;
            }
            else
            {
                codeValue = context.GetFieldValue("WWBisDnFvxLyj");
            }
            Title = context.GetCaption() + StringTable.Get(-371551719) + modeNames[(int)context.Mode];
            this.controller = new FormController()
            {
                TableName = StringTable.Get(-371571911),
                Owner = this,
                OnInitialize = new InitializeCallback(PrepareFields),
                Mode = context.Mode,
                OnSave = new SaveCallback(Save),
                StatusPanel = StatusPanelControl,
                SaveButton = SaveButton
            };
            this.controller.Fields.Add(this.controller.CreateField("WWBisDnFvxLyj", codeValue, new ValidationHandler(ValidateCode), CodeLabel, CodeTextBox, null, null));
            this.controller.Fields.Add(this.controller.CreateField("fbCHHjKXxP", context.Mode == EditMode.Insert ? string.Empty : context.GetFieldValue("fbCHHjKXxP"), new ValidationHandler(this.controller.ValidateNotEmpty), NameLabel, NameTextBox, null, null));
            this.controller.Initialize();
        }
        private bool PrepareFields()
        {
            if (controller.Mode == EditMode.Update || controller.Mode == EditMode.Delete)
            {
                this.DescriptionTextBox.Text = this.callerContext.GetFieldValue("NRuoZnvOOfPO");
                this.controller.Fields[this.controller.IndexOf("WWBisDnFvxLyj")].Editor.IsEnabled = false;
                if (controller.Mode == EditMode.Delete)
                {
                    this.controller.Fields[this.controller.IndexOf("fbCHHjKXxP")].Editor.IsEnabled = false;
                    this.DescriptionTextBox.IsEnabled = false;
                }
            }
            return true;
        }
        private bool ValidateCode()
        {
            bool isValid = this.controller.GetText("WWBisDnFvxLyj").Length > 0;
            if (isValid)
            {
                List<QueryParameter> parameters = new List<QueryParameter>();
                List<QueryParameter> target = parameters;
                QueryParameter parameter = new QueryParameter();
                parameter.SetName("WWBisDnFvxLyj");
                parameter.SetValue(string.Empty);
                target.Add(parameter);
                List<QueryParameter> filter = parameters;
                isValid = this.validator.IsUnique(this.controller, "WWBisDnFvxLyj", this.controller.GetValue("WWBisDnFvxLyj"), 10, ValidationMode.NotExists, this.controller.TableName, filter);
            }
            else
            {
                this.StatusPanelControl.MessageBlock.Text = this.localizer.Translate("BCWLrYntklYuz");
            }
            return isValid;
        }
        private bool Save()
        {
            string condition = "WpejvPHDWSdmqd";
            List<QueryParameter> parameters = new List<QueryParameter>();
            QueryParameter parameter = new QueryParameter();
            parameter.SetName("WWBisDnFvxLyj");
            parameter.SetValue(this.CodeTextBox.Text);
            parameters.Add(parameter);
            MyQuery query = this.connection.AddQuery(StringTable.Get(-371680438) + condition, parameters, true);
            DbTransaction transaction = this.connection.BeginTransaction();
            int result;
            if (this.controller.Mode == EditMode.Insert)
            {
                query.ClearFieldsInfo();
                query.FieldPut("WWBisDnFvxLyj", this.CodeTextBox.Text);
                query.FieldPut("fbCHHjKXxP", this.NameTextBox.Text);
                query.FieldPut("NRuoZnvOOfPO", this.DescriptionTextBox.Text);
                result = query.Insert(this.controller.TableName, transaction);
            }
            else
            {
                if (controller.Mode == EditMode.Update)
                {
                    query.ClearFieldsInfo();
                    query.FieldPut("fbCHHjKXxP", NameTextBox.Text);
                    query.FieldPut("NRuoZnvOOfPO", DescriptionTextBox.Text, true);
                    result = query.Update(this.controller.TableName, condition, parameters, transaction);
                }
                else
                {
                    result = query.Delete(this.controller.TableName, condition, parameters, transaction);
                }
            }
            if (result >= 0)
            {
                this.callerContext.LastCommit = this.connection.Commit(transaction);
                this.callerContext.Refresh();
            }
            else
            {
                this.connection.Rollback(transaction);
            }
            query.FreeQuery();
            return result >= 0;
        }
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-371680469), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.CodeLabel = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 2:
                this.CodeTextBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 3:
                this.NameLabel = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 4:
                this.NameTextBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 5:
                this.AmountLabel = ((System.Windows.Controls.TextBlock)(target));
                return;
            case 6:
                this.DescriptionTextBox = ((System.Windows.Controls.TextBox)(target));
                return;
            case 7:
                this.StatusPanelControl = ((StatusPanel)(target));
                return;
            case 8:
                this.SaveButton = ((System.Windows.Controls.Button)(target));
                return;
            }
            this._contentLoaded = true;
        }

        private bool _contentLoaded;
    }
}
