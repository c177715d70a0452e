/*
 * Creates a window owned by the application's main window, has its Presenter configure navigators
 * with name and rights, then shows it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Reports
{
    public sealed partial class ShortcutWindow : BaseWindow
    {
        public ShortcutWindow(string name, string rights, string caption, string description, int mode)
        {
            // The owner is set before Show.
            this.Owner = Application.Current.MainWindow;
            this.InitializeComponent();
            this.Presenter.ConfigureNavigators(this, name, rights);
            this.Show();
        }
    }
}
