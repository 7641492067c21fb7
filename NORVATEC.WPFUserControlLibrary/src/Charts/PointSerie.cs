namespace NORVATEC.WPFUserControlLibrary.Charts {
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Eine Punktreihe des DynamicLineChart: die Punkte samt Name, Linienstärke, Farbe und Markierung.
    /// </summary>
    public class PointSerie : ObservableCollection<Point> {
        /// <summary>
        /// Ctor für eine Linie ohne Markierungen.
        /// </summary>
        public PointSerie(string name, double thickness, Color color)
            : this(name, thickness, color, 0, color) {
        }

        /// <summary>
        /// Ctor für eine Linie mit Markierungen; eine Linienstärke 0 zeichnet nur die Markierungen.
        /// </summary>
        public PointSerie(string name, double thickness, Color color, double markerSize, Color markerColor) {
            this.Name = name;
            this.Thickness = thickness;
            this.Color = color;
            this.MarkerSize = markerSize;
            this.MarkerColor = markerColor;
        }

        public string Name { get; private set; }

        public double Thickness { get; private set; }

        public Color Color { get; private set; }

        public double MarkerSize { get; private set; }

        public Color MarkerColor { get; private set; }
    }
}
