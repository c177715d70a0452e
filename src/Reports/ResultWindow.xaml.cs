/*
 * Opens a result window owned by the application's main window, passes title and subject to
 * ResultView.BuildBindings, then shows it without blocking the caller.
 */
using System.Windows;

namespace Reports {
   /// <summary>
   /// Interaction logic for ResultWindow.xaml
   /// </summary>
   public sealed partial class ResultWindow : BaseWindow {
      #region Konstruktor

      public ResultWindow(string title, string subject, string message, string noti4Show, int option) {
         Owner = Application.Current.MainWindow;
         InitializeComponent();
         ResultView.BuildBindings(this, title, subject);
         // Show is modeless, so constructing the window displays it and returns at once.
         Show();
      }

      #endregion
   }
}
