/*
 * Opens a window owned by the application's main window and configures its preview host with the
 * given code and title.
 */
namespace Reports {
    public sealed partial class ViewerWindow : BaseWindow
    {
        public ViewerWindow(string code, string title, string note, string extra, int mode)
        {
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.InitializeComponent();
            this.previewHost.Configure(this, code, title);
            this.Show();
        }
    }
}
