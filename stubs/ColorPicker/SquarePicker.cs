// A ColorPicker csomag SquarePicker vezérlőjének helyettesítője (a csomag nem érhető el): színminták rácsa,
// a kattintott minta a kiválasztott szín. Csak a Főkönyv által használt tag van benne.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ColorPicker
{
    public class SquarePicker : UserControl
    {
        /// <summary>A kiválasztott szín</summary>
        public Color SelectedColor { get; set; } = Colors.Black;

        public SquarePicker()
        {
            UniformGrid grid = new UniformGrid { Columns = 8 };
            for (int hue = 0; hue < 8; hue++)
                for (int light = 1; light <= 8; light++)
                {
                    Color color = FromHsl(hue * 45.0, light / 9.0);
                    Button swatch = new Button { Background = new SolidColorBrush(color), Margin = new Thickness(1), MinHeight = 20 };
                    swatch.Click += (sender, e) => SelectedColor = color;
                    grid.Children.Add(swatch);
                }
            Content = grid;
        }

        static Color FromHsl(double p_Hue, double p_Light)
        {
            double c = (1 - System.Math.Abs(2 * p_Light - 1)), x = c * (1 - System.Math.Abs(p_Hue / 60 % 2 - 1)), m = p_Light - c / 2;
            double r = 0, g = 0, b = 0;
            if (p_Hue < 60) { r = c; g = x; } else if (p_Hue < 120) { r = x; g = c; } else if (p_Hue < 180) { g = c; b = x; }
            else if (p_Hue < 240) { g = x; b = c; } else if (p_Hue < 300) { r = x; b = c; } else { r = c; b = x; }
            return Color.FromRgb((byte)((r + m) * 255), (byte)((g + m) * 255), (byte)((b + m) * 255));
        }
    }
}
