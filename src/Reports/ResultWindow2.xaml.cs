/*
 * Non-modal window owned by the main window. Its constructor starts a presenter session with the
 * first two arguments and then shows itself.
 */
using System.Windows;

namespace Reports
{
    /// <summary>
    /// Interaction logic for ResultWindow2.xaml
    /// </summary>
    public sealed partial class ResultWindow2 : BaseWindow {

        public ResultWindow2(string first, string second, string third, string fourth, int number)
        {
            Owner = Application.Current.MainWindow;

            InitializeComponent();

            presenter.StartSession(this, first, second);
            
            Show();
        }
    }
}
