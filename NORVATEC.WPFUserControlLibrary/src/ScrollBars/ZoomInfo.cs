namespace NORVATEC.WPFUserControlLibrary.ScrollBars {
    /// <summary>
    /// Zoomwerte eines ZoomControl: Bereich und sichtbarer Ausschnitt.
    /// </summary>
    public class ZoomInfo {
        public double RangeMax { get; set; }

        public double RangeMin { get; set; }

        public double ZoomStart { get; set; }

        public double ZoomEnd { get; set; }

        public double ZoomFactor { get; set; }
    }
}
