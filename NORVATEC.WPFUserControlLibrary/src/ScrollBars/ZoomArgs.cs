namespace NORVATEC.WPFUserControlLibrary.ScrollBars {
    using System.Windows;

    /// <summary>
    /// Argumente der Zoom-Events des ZoomControl; liefert die neuen Zoomwerte.
    /// </summary>
    public class ZoomArgs : RoutedEventArgs {
        public double RangeMax { get; set; }

        public double RangeMin { get; set; }

        public double ZoomStart { get; set; }

        public double ZoomEnd { get; set; }

        public double ZoomFactor { get; set; }
    }
}
