using Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Reports {
    public sealed class ShortcutDialog: UserControl, System.Windows.Markup.IComponentConnector {
        private CalculationContext primaryContext;
        private CalculationContext secondaryContext;
        private Window ownerWindow;
        internal RecordNavigator PrimaryGrid;
        internal RecordNavigator SecondaryGrid;
        internal Button InsertKeyButton;
        internal Button ReturnKeyButton;
        internal Button DeleteKeyButton;
        internal Button F3KeyButton;
        internal Button F9KeyButton;
        internal Button ViewButton;
        internal Button AddButton;
        internal Button EditButton;
        internal Button PrintButton;
        internal Button EscapeKeyButton;
        public ShortcutDialog() {
            InitializeComponent();
        }
        public void Configure(Window owner, string source, string rights)
        {
            MyConnect connection = (MyConnect)Formatter.GetValue(StringTable.Get(-371555370));
            ownerWindow = owner;
            List<ShortcutEntry> keyBindings = new List<ShortcutEntry>();
            if (rights[0] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = "DSGvUOkTIvatJMfN",
                    Key = Key.Insert
                });
            }
            if (rights[1] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = "lTefZktLbpCLV",
                    Key = Key.Return
                });
            }
            if (rights[2] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = "HkEYKSoGYYTbqIm",
                    Key = Key.Delete
                });
            }
            if (rights[3] == 'I')
            {
                keyBindings.Add(new ShortcutEntry()
                {
                    Text = "qledcKWImIYZqUA",
                    Key = Key.F9
                });
            }
            keyBindings.Add(new ShortcutEntry()
            {
                Text = "ehGYzxIEmexTXAQ",
                Key = Key.F3
            });
            keyBindings.Add(new ShortcutEntry()
            {
                Text = "BXRLoZAqvVmP",
                Key = Key.Escape
            });
            primaryContext = new CalculationContext(owner, connection, source, rights, "FZMKqBPtCyDciXNr", PrimaryGrid, false, keyBindings);
            List<ShortcutEntry> buttonBindings = new List<ShortcutEntry>();
            if (rights[0] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = "DSGvUOkTIvatJMfN",
                    Button = InsertKeyButton,
                    Key = Key.Insert
                });
            }
            if (rights[1] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = "lTefZktLbpCLV",
                    Button = ReturnKeyButton,
                    Key = Key.Return
                });
            }
            if (rights[2] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = "HkEYKSoGYYTbqIm",
                    Button = DeleteKeyButton,
                    Key = Key.Delete
                });
            }
            if (rights[3] == 'I')
            {
                buttonBindings.Add(new ShortcutEntry()
                {
                    Text = "qledcKWImIYZqUA",
                    Button = F9KeyButton,
                    Key = Key.F9
                });
            }
            buttonBindings.Add(new ShortcutEntry()
            {
                Text = "ehGYzxIEmexTXAQ",
                Button = F3KeyButton,
                Key = Key.F3
            });
            buttonBindings.Add(new ShortcutEntry()
            {
                Text = "BXRLoZAqvVmP",
                Button = EscapeKeyButton,
                Key = Key.Escape
            });
            InsertKeyButton.IsEnabled = rights[0] == 'I';
            ReturnKeyButton.IsEnabled = rights[1] == 'I';
            DeleteKeyButton.IsEnabled = rights[2] == 'I';
            AddButton.IsEnabled = rights[0] == 'I';
            EditButton.IsEnabled = rights[0] == 'I';
            F9KeyButton.IsEnabled = rights[3] == 'I';
            ViewButton.IsEnabled = rights[3] == 'I';
            secondaryContext = new CalculationContext(owner, connection, source, rights, "YtwwJduqqXNhquDc", SecondaryGrid, true, buttonBindings)
            {
                ActionButton = F9KeyButton
            };
            primaryContext.SetDetails(new List<CalculationContext>() {
                secondaryContext
            });
            secondaryContext.SetMaster(primaryContext);
        }
        public bool HasSession()
        {
            return primaryContext != null;
        }
        private void OnViewClick(object sender, RoutedEventArgs e)
        {
            ReportWindow16 reportWindow = new ReportWindow16(ownerWindow, primaryContext.GetFieldValue("lGOADUvIjmDWh"));
        }
        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            RecordListWindow recordListWindow = new RecordListWindow(ownerWindow, (string)Formatter.GetValue("bxyMoQtLaX"), "tCtOUaeYzNTa", "HpszrwuMzPZ", string.Empty, -1);
        }
        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            RecordListWindow recordListWindow = new RecordListWindow(ownerWindow, (string)Formatter.GetValue("bxyMoQtLaX"), "tCtOUaeYzNTa", "Cwcpoui", string.Empty, -1);
        }
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            if (primaryContext.GetFieldValue("wprQMWqeQZwkZaPx") != string.Empty)
            {
                Localizer localizer = new Localizer((string)Formatter.GetValue("UNslUndzAzP"));
                if (DialogHelper.Confirm(ownerWindow, localizer.Translate("LhwiNwtbPLxGiB"), primaryContext.GetFieldValue("wprQMWqeQZwkZaPx"), MessageKind.Question))
                {
                    QueryService queryService = new QueryService();
                    queryService.ApplyImportBatch(secondaryContext, primaryContext.GetFieldValue("lGOADUvIjmDWh"));
                }
            }
        }

        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            System.Uri resourceLocater = new System.Uri(StringTable.Get(-371514600), System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
                this.PrimaryGrid = ((RecordNavigator)(target));
                return;
            case 2:
                this.SecondaryGrid = ((RecordNavigator)(target));
                return;
            case 3:
                this.InsertKeyButton = ((System.Windows.Controls.Button)(target));
                return;
            case 4:
                this.ReturnKeyButton = ((System.Windows.Controls.Button)(target));
                return;
            case 5:
                this.DeleteKeyButton = ((System.Windows.Controls.Button)(target));
                return;
            case 6:
                this.F3KeyButton = ((System.Windows.Controls.Button)(target));
                return;
            case 7:
                this.F9KeyButton = ((System.Windows.Controls.Button)(target));
                return;
            case 8:
                this.ViewButton = ((System.Windows.Controls.Button)(target));
                this.ViewButton.Click += new System.Windows.RoutedEventHandler(this.OnViewClick);
                return;
            case 9:
                this.AddButton = ((System.Windows.Controls.Button)(target));
                this.AddButton.Click += new System.Windows.RoutedEventHandler(this.OnAddClick);
                return;
            case 10:
                this.EditButton = ((System.Windows.Controls.Button)(target));
                this.EditButton.Click += new System.Windows.RoutedEventHandler(this.OnEditClick);
                return;
            case 11:
                this.PrintButton = ((System.Windows.Controls.Button)(target));
                this.PrintButton.Click += new System.Windows.RoutedEventHandler(this.OnPrintClick);
                return;
            case 12:
                this.EscapeKeyButton = ((System.Windows.Controls.Button)(target));
                return;
            }
            this.contentLoaded = true;
        }

        private bool contentLoaded;
    }
}
