using System.Collections.Generic;
using System.Linq;
using STS_3RW.View.ViewModel;

namespace Ralranor.Engine
{
    /// <summary>
    /// A line chart with a fixed number of series. Value holds the points of all series in the
    /// order they were added, for the host (as JSON) and GraphSvgCreator.
    /// </summary>
    public class ChartElement : CollectionElement<ChartSeriePoint>
    {
        private readonly List<string> seriesLabels;

        public ChartElement(int seriesCount)
        {
            seriesLabels = Enumerable.Repeat(string.Empty, seriesCount).ToList();
            Value = new List<ChartSeriePoint>();
        }

        public string XLabel { get; set; }

        public string YLabel { get; set; }

        /// <summary>
        /// One legend per series; a series without a visible one has no name on its points.
        /// </summary>
        public List<Legend> Legends { get; set; } = new List<Legend>();

        /// <summary>
        /// A short text per series shown beside it (e.g. the duration of a phase in the soft start
        /// cycle); empty when the series has none.
        /// </summary>
        public IReadOnlyList<string> SeriesLabels => seriesLabels;

        public void ClearAndStart()
        {
            Value.Clear();
            OnPropertyChanged(nameof(Value));
        }

        public void AddDataPointToSeries(int seriesIndex, double xValue, double yValue, bool showMarker, bool showValue, string value)
        {
            var legend = seriesIndex < Legends.Count ? Legends[seriesIndex] : null;
            Value.Add(new ChartSeriePoint
            {
                SerieId = seriesIndex,
                SerieName = legend != null && legend.IsVisible ? legend.Text ?? string.Empty : string.Empty,
                XValue = xValue,
                YValue = yValue,
                ShowMarker = showMarker,
                ShowValue = showValue,
                Value = value ?? string.Empty
            });
            OnPropertyChanged(nameof(Value));
        }

        public void SetSeriesLabel(int seriesIndex, string label)
        {
            label ??= string.Empty;
            if (seriesLabels[seriesIndex] != label)
            {
                seriesLabels[seriesIndex] = label;
                OnPropertyChanged(nameof(SeriesLabels));
            }
        }
    }

    /// <summary>
    /// The legend entry of one chart series; a plain text converts to a visible legend.
    /// </summary>
    public class Legend
    {
        public Legend(string text, bool isVisible)
        {
            Text = text;
            IsVisible = isVisible;
        }

        public string Text { get; }

        /// <summary>
        /// False hides the entry (e.g. a second part of a series that is already named).
        /// </summary>
        public bool IsVisible { get; }

        public static implicit operator Legend(string text) => new Legend(text, true);
    }
}
