// A ScottPlot 4 diagramkönyvtár helyettesítője (a csomag nem érhető el; a diagram rajzolása megjelenítő, amelyet
// nem építünk újra): a diagram adatai (oszlopok, feliratok, cím, színek), csak a ReportWindow19 által hívott tagokkal.
using System.Collections.Generic;
using System.Drawing;

namespace ScottPlot
{
    /// <summary>Az oszlopok iránya</summary>
    public enum Orientation { Vertical, Horizontal }

    /// <summary>Színsor (a helyettesítő csak a nevét tartja)</summary>
    public sealed class Palette
    {
        public static readonly Palette Nero = new Palette();
    }

    /// <summary>Megjelenési stílus (a helyettesítő csak a nevét tartja)</summary>
    public sealed class Style
    {
        public static readonly Style Monospace = new Style();
    }

    /// <summary>Egy diagram: oszlopsorok, tengelyfeliratok, cím és háttérszín</summary>
    public sealed class Plot
    {
        public readonly List<Plottable.BarPlot> Bars = new List<Plottable.BarPlot>();
        public string[] TickLabels = new string[0];
        public string TitleText = string.Empty;
        public Color Background = Color.White;
        public Palette Palette { get; set; }

        /// <summary>Minden oszlopsor törlése</summary>
        public void Clear()
        {
            Bars.Clear();
            TickLabels = new string[0];
        }

        /// <summary>A tengelyek határai az adatokból (a helyettesítő mindig az adatokból rajzol)</summary>
        public void AxisAuto(double? horizontalMargin = null, double? verticalMargin = null)
        {
        }

        /// <summary>Új oszlopsor az értékekből</summary>
        public Plottable.BarPlot AddBar(double[] values, double[] positions = null)
        {
            Plottable.BarPlot bars = new Plottable.BarPlot { Values = values };
            Bars.Add(bars);
            return bars;
        }

        /// <summary>Az oszlopok feliratai</summary>
        public void XTicks(string[] labels)
        {
            TickLabels = labels;
        }

        /// <summary>Megjelenési stílus (a helyettesítő egyféleképpen rajzol)</summary>
        public void Style(Style style)
        {
        }

        /// <summary>A diagram háttérszíne</summary>
        public void Style(Color figureBackground)
        {
            Background = figureBackground;
        }

        /// <summary>A tengelyek határai (a helyettesítő mindig az adatokból és a nullától rajzol)</summary>
        public void SetAxisLimits(double? xMin = null, double? xMax = null, double? yMin = null, double? yMax = null, int xAxisIndex = 0, int yAxisIndex = 0)
        {
        }

        /// <summary>A diagram címe</summary>
        public void Title(string label, bool? bold = null, Color? color = null, float? size = null, string fontName = null)
        {
            TitleText = label;
        }
    }
}

namespace ScottPlot.Plottable
{
    /// <summary>Oszlopsor: értékek, irány, kitöltőszín</summary>
    public sealed class BarPlot
    {
        public double[] Values;
        public Orientation Orientation { get; set; }
        public bool ShowValuesAboveBars { get; set; }
        public System.Drawing.Color FillColor { get; set; } = System.Drawing.Color.Gray;
    }
}
