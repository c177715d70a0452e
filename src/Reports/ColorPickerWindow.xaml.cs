/*
 * Shows a color picker positioned on the primary screen by DialogKind, and on OK stores the chosen
 * color, parsed as a base-16 number, in Tag as a decimal string before closing.
 */
using System;
using System.Windows;

namespace Reports
{
    public sealed partial class ColorPickerWindow : Window
    {
        public ColorPickerWindow(DialogKind e)
        {
            InitializeComponent();
            // A DialogKind other than these three leaves the position set by the XAML.
            switch (e)
            {
                case DialogKind.Right:
                    // On a 1920 × 1080 screen, a 400 × 300 window goes to Left 1520 and Top 390.
                    Left = SystemParameters.PrimaryScreenWidth - this.Width;
                    Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                    break;
                case DialogKind.Left:
                    Left = 0;
                    Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                    break;
                case DialogKind.Center:
                    Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
                    Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
                    break;
            }
            okButton.Click += Click;
        }
        private void Click(object o, RoutedEventArgs e)
        {
            try
            {
                // Substring(3, 6) skips the first three characters of the color text and keeps the
                // next six before parsing in base 16.
                long myint = Convert.ToInt32(StringTable.Get(-371680178) + picker.SelectedColor.ToString().Substring(3, 6), 16);
                Tag = myint.ToString();
            }
            catch
            {
                // Any failure in reading or parsing the color leaves Tag empty.
                Tag = string.Empty;
            }
            Close();
        }
    }
}
