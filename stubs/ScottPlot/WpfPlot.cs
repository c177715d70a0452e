// A ScottPlot.WPF 4 WpfPlot vezérlőjének helyettesítője (a csomag nem érhető el): a Plot oszlopsorait
// egyszerű téglalapokkal és feliratokkal rajzolja ki a Refresh hívásakor.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ScottPlot
{
    public class WpfPlot : UserControl
    {
        public Plot Plot { get; } = new Plot();

        private readonly Canvas canvas = new Canvas();

        public WpfPlot()
        {
            Content = canvas;
            SizeChanged += (sender, e) => Refresh(false);
        }

        /// <summary>A diagram újrarajzolása</summary>
        public void Refresh(bool lowQuality = false)
        {
            canvas.Children.Clear();
            canvas.Background = new SolidColorBrush(Color.FromArgb(Plot.Background.A, Plot.Background.R, Plot.Background.G, Plot.Background.B));
            canvas.Children.Add(new TextBlock { Text = Plot.TitleText, FontWeight = FontWeights.Bold });
            double[] values = Plot.Bars.SelectMany(bar => bar.Values).ToArray();
            double top = values.Length == 0 ? 0 : Math.Max(values.Max(), 0);
            double bottom = values.Length == 0 ? 0 : Math.Min(values.Min(), 0);
            if (values.Length == 0 || top == bottom || ActualWidth <= 0)
                return;
            double height = Math.Max(ActualHeight - 40, 10), width = ActualWidth / values.Length;
            int index = 0;
            foreach (Plottable.BarPlot bar in Plot.Bars)
                foreach (double value in bar.Values)
                {
                    double barHeight = height * Math.Abs(value) / (top - bottom);
                    Rectangle rectangle = new Rectangle { Width = Math.Max(width - 4, 1), Height = barHeight, Fill = new SolidColorBrush(Color.FromArgb(bar.FillColor.A, bar.FillColor.R, bar.FillColor.G, bar.FillColor.B)) };
                    Canvas.SetLeft(rectangle, index * width + 2);
                    Canvas.SetTop(rectangle, 20 + height * (top - Math.Max(value, 0)) / (top - bottom));
                    canvas.Children.Add(rectangle);
                    TextBlock label = new TextBlock { Text = index < Plot.TickLabels.Length ? Plot.TickLabels[index] : string.Empty, FontSize = 9 };
                    Canvas.SetLeft(label, index * width + 2);
                    Canvas.SetTop(label, 22 + height);
                    canvas.Children.Add(label);
                    if (bar.ShowValuesAboveBars)
                    {
                        TextBlock valueLabel = new TextBlock { Text = value.ToString("N0"), FontSize = 9 };
                        Canvas.SetLeft(valueLabel, index * width + 2);
                        Canvas.SetTop(valueLabel, Canvas.GetTop(rectangle) - 12);
                        canvas.Children.Add(valueLabel);
                    }
                    index++;
                }
        }
    }
}
