using System;
using System.Collections.Generic;
using System.Linq;
using STS_3RW.View.ViewModel;

namespace Ralranor.Engine
{
    /// <summary>
    /// A line chart with a fixed number of series. Value holds the points of all series in the
    /// order they were added, so the host gets them as JSON and GraphSvgCreator can draw them.
    /// Every change of the points raises a change notice for Value.
    /// </summary>
    public class ChartElement : InputElement<List<ChartSeriePoint>>
    {
        private string xLabel;

        private string yLabel;

        private List<Legend> legends = new List<Legend>();

        private readonly List<string> seriesLabels;

        /// <summary>
        /// Creates an empty chart with <paramref name="seriesCount"/> series.
        /// </summary>
        public ChartElement(int seriesCount)
        {
            if (seriesCount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(seriesCount), seriesCount, "A chart cannot have a negative number of series.");
            }

            SeriesCount = seriesCount;
            seriesLabels = Enumerable.Repeat(string.Empty, seriesCount).ToList();
            Value = new List<ChartSeriePoint>();
        }

        /// <summary>
        /// Number of series; AddDataPointToSeries accepts the indexes 0 to SeriesCount - 1.
        /// </summary>
        public int SeriesCount { get; }

        /// <summary>
        /// Title of the x axis.
        /// </summary>
        public string XLabel
        {
            get => xLabel;
            set
            {
                if (string.Equals(value, xLabel, StringComparison.Ordinal))
                {
                    return;
                }

                xLabel = value;
                OnPropertyChanged(nameof(XLabel));
            }
        }

        /// <summary>
        /// Title of the y axis.
        /// </summary>
        public string YLabel
        {
            get => yLabel;
            set
            {
                if (string.Equals(value, yLabel, StringComparison.Ordinal))
                {
                    return;
                }

                yLabel = value;
                OnPropertyChanged(nameof(YLabel));
            }
        }

        /// <summary>
        /// One legend per series, by index. A series without a legend, or with an invisible one,
        /// gets an empty series name on its points. Null is kept as an empty list.
        /// </summary>
        public List<Legend> Legends
        {
            get => legends;
            set
            {
                legends = value ?? new List<Legend>();
                OnPropertyChanged(nameof(Legends));
            }
        }

        /// <summary>
        /// A short text per series shown beside it (e.g. the duration of a phase in the soft start
        /// cycle); empty when the series has none.
        /// </summary>
        public IReadOnlyList<string> SeriesLabels => seriesLabels;

        /// <summary>
        /// Removes all points, before a new curve is added point by point.
        /// </summary>
        public void ClearAndStart()
        {
            Value.Clear();
            OnPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Appends one point to the series <paramref name="seriesIndex"/>; the series name is taken
        /// from its legend.
        /// </summary>
        public void AddDataPointToSeries(int seriesIndex, double xValue, double yValue, bool showMarker, bool showValue, string value)
        {
            CheckSeriesIndex(seriesIndex);

            Value.Add(new ChartSeriePoint
            {
                SerieId = seriesIndex,
                SerieName = LegendText(seriesIndex),
                XValue = xValue,
                YValue = yValue,
                ShowMarker = showMarker,
                ShowValue = showValue,
                Value = value ?? string.Empty
            });
            OnPropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Sets the label of one series; null clears it.
        /// </summary>
        public void SetSeriesLabel(int seriesIndex, string label)
        {
            CheckSeriesIndex(seriesIndex);

            label ??= string.Empty;
            if (string.Equals(seriesLabels[seriesIndex], label, StringComparison.Ordinal))
            {
                return;
            }

            seriesLabels[seriesIndex] = label;
            OnPropertyChanged(nameof(SeriesLabels));
        }

        /// <summary>
        /// The points are produced by the view, so the host can only hand back a list of points;
        /// anything else is ignored and leaves the points as they are.
        /// </summary>
        public override void UpdateValue(object value)
        {
            if (value is IEnumerable<ChartSeriePoint> points)
            {
                Value = points.ToList();
                UpdateAction?.Invoke();
            }
        }

        private string LegendText(int seriesIndex)
        {
            if (seriesIndex >= legends.Count || legends[seriesIndex] == null || !legends[seriesIndex].IsVisible)
            {
                return string.Empty;
            }

            return legends[seriesIndex].Text ?? string.Empty;
        }

        private void CheckSeriesIndex(int seriesIndex)
        {
            if (seriesIndex < 0 || seriesIndex >= SeriesCount)
            {
                throw new ArgumentOutOfRangeException(nameof(seriesIndex), seriesIndex,
                    $"The chart '{Id}' has {SeriesCount} series.");
            }
        }
    }

    /// <summary>
    /// The legend entry of one chart series. A plain text converts to a visible legend, so a
    /// legend list can be written as a list of texts.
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
