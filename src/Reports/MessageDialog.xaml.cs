/*
 * Shows a window with a given title, message text and an icon picked by message kind, then records
 * which button closed it as a string in the window's Tag. Right-clicking the message copies its
 * text to the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Reports
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public sealed partial class MessageDialog : Window
    {
        public MessageDialog(string p_Title, string p_Info, MessageKind p_MsgType)
        {
            InitializeComponent();
            Title = p_Title;
            MessageText.Text = p_Info;
            // Each kind is tested separately, so a kind other than these three leaves the icon as
            // the markup defines it.
            if (p_MsgType == MessageKind.Information)
                IconImage.Source = new BitmapImage(new System.Uri(@"pack://application:,,,/Fokonyv;component/Other/Properties/Information32.png", UriKind.Absolute));
            if (p_MsgType == MessageKind.Warning)
                IconImage.Source = new BitmapImage(new System.Uri(@"pack://application:,,,/Fokonyv;component/Other/Properties/Warning32.png", UriKind.Absolute));
            if (p_MsgType == MessageKind.Error)
                IconImage.Source = new BitmapImage(new System.Uri(@"pack://application:,,,/Fokonyv;component/Other/Properties/Error32.png", UriKind.Absolute));
        }
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the outcome after Close, "Yes" for OK.
            Tag = @"Yes";
            Close();
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // "No" distinguishes the close button from OK.
            Tag = @"No";
            Close();
        }
        private void MessageText_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Copies the whole message as plain text.
            Clipboard.SetText(MessageText.Text, TextDataFormat.Text);
        }
    }
}
