namespace STS_3RW.View.ViewModel
{
    /// <summary>
    /// One point of one chart series, as the host draws it and as GraphSvgCreator reads it for the
    /// report. Points of a series share SerieId and SerieName.
    /// </summary>
    public class ChartSeriePoint
    {
        /// <summary>
        /// Index of the series within its chart (0 based); points are grouped by it.
        /// </summary>
        public int SerieId { get; set; }

        /// <summary>
        /// Legend text of the series.
        /// </summary>
        public string SerieName { get; set; }

        public double XValue { get; set; }

        public double YValue { get; set; }

        /// <summary>
        /// Whether Value is written beside the point.
        /// </summary>
        public bool ShowValue { get; set; }

        /// <summary>
        /// Whether a marker is drawn on the point.
        /// </summary>
        public bool ShowMarker { get; set; }

        /// <summary>
        /// Text written beside the point when ShowValue is set; never null.
        /// </summary>
        public string Value { get; set; } = "";
    }
}
