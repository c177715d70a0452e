using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Reports
{
    public sealed class ShortcutWindow : BaseWindow, IComponentConnector
    {
        internal SessionPanel Presenter;
        private bool contentLoaded;

        public ShortcutWindow(string name, string rights, string caption, string description, int mode)
        {
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();
            this.Presenter.ConfigureNavigators(this, name, rights);
            this.Show();
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this.contentLoaded)
            {
                return;
            }
            this.contentLoaded = true;
            Uri resourceLocator = new(StringTable.Get(-371472367), UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            if (connectionId == 1)
            {
                this.Presenter = (SessionPanel)target;
                return;
            }
            this.contentLoaded = true;
        }
    }
}
