/*
 * Builds a small SVG line chart, as one markup string, from a flat list of points. Create finds
 * the largest X and Y over all points, groups the points by series id and folds each group into
 * one shared SvgData. Each group adds a legend row, a coloured polyline, and optional value labels
 * and markers. The static LegendFontSize is set by Create before any series is folded, because
 * Legend reads it. The axes are drawn last, so they are painted over the series.
 */
using STS_3RW.View.ViewModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;

namespace Ralranor.Engine.Report
{
    public class GraphSvgCreator
    {
        private const int Width = 270;
        private const int Height = 230;
        /// <summary>
        /// The largest Y value plots at this y, and zero plots at Height, which is on the x axis.
        /// </summary>
        private const int MarginTop = 50;
        private const int MarginBottom = 0;
        private const int MarginLeft = 20;
        private const int MarginRight = 10;
        /// <summary>
        /// This is static state shared by every call, and it is overwritten on each call to Create.
        /// </summary>
        static int LegendFontSize;

        /// <summary>
        /// Series take colours by index modulo 3, so a fourth series reuses the first colour.
        /// </summary>
        private static readonly string[] LineColors = new string[] { "rgb(35, 135, 170)", "rgb(208, 214, 59)", "rgb(153, 0, 109)" };

        /// <summary>
        /// Collects the three markup layers separately so Create can order them: lines first, then
        /// markers, then labels on top.
        /// </summary>
        private class SvgData
        {
            public string LabelData = "";
            public string MarkerData = "";
            public string PolyLineData = "";
        }

        public static string Create(List<ChartSeriePoint> chartData, string yAxisLabel, string xAxisLabel, int legendFontSize)
        {
            var maxXValue = GetMaxXValue(chartData);
            var maxYValue = GetMaxYValue(chartData);
            int seriesIndex = 0;
            LegendFontSize = legendFontSize;
            var data = chartData
                        .GroupBy(d => d.SerieId)
                        .Aggregate(new SvgData(), (acc, seriesGrouping) =>
                        {
                            // seriesIndex counts groups in the order GroupBy yields them, which
                            // sets each series' colour and legend row.
                            return CombineSeriesData(acc, seriesGrouping, seriesIndex++, maxXValue, maxYValue);
                        });

            // The extra height holds three legend rows of font size plus 5. Newlines are stripped
            // from the literal.
            return @$"<svg height='{Height + ((LegendFontSize+5)*3)}' class='chart'>
                                {data.PolyLineData}
                                {data.MarkerData}
                                {data.LabelData}
                                {ChartAxes(xAxisLabel, yAxisLabel)}
                            </svg>".Replace("\n", "");
        }

        private static SvgData CombineSeriesData(SvgData current, IGrouping<int, ChartSeriePoint> seriesGrouping, int seriesIndex, double maxXValue, double maxYValue)
        {
            var pointsStr = "";
            foreach (var point in seriesGrouping)
            {  
               var x = TranslateXValue(point.XValue, maxXValue);
               var y = TranslateYValue(point.YValue, maxYValue);

               // FormatPoint keeps a dot as the decimal mark, so the comma between x and y is the
               // only comma in each pair.
               pointsStr += $"{ FormatPoint(x)},{FormatPoint(y)} ";

                if(point.ShowValue)
                {
                    // Shifts the label left by about 3 units per character to roughly centre it.
                    // It falls back to the left margin when the shifted position would be at the
                    // margin or left of it.
                    var textPos = (x - (3 * point.Value.Length)) > MarginLeft ? (int)x - (3 * point.Value.Length) : MarginLeft;
                    // The label sits 5 units above the point.
                    current.LabelData += $"<text x='{textPos}' y='{((int)y-5)}' style='z-index: 1;' class='button' cursor='pointer'>{point.Value}</text>";
                }
    
                if(point.ShowMarker)
                {
                    // Centres the 4-by-4 square on the point by offsetting 2 in each direction.
                    current.MarkerData += $"<rect width='4' height='4' x='{(int)x - 2}' y='{(int)y - 2}' style='z-index: 1;fill:rgb(0, 0, 0);'/>";
                }
             }

            // Every group passed in by Create has at least one point, so First is safe to call and
            // gives the legend name.
            current.PolyLineData += Legend(seriesGrouping.First().SerieName, seriesIndex);
            current.PolyLineData += NewPolyLine(LineColors[seriesIndex % LineColors.Length], pointsStr);

            return current;
        }

        private static string NewPolyLine(string color, string points)
        {
            return $@"<polyline fill='none'
                                      stroke='{color}'
                                      stroke-width='2'
                                      stroke-dasharray='5, 2, 1, 2'
                                      style='z-index: 0;'
                                      points ='{points}' />";
        }

        /// <summary>
        /// Draws the y axis at x 20 from y 15 to 230 and the x axis along y 230 to x 290. Each axis
        /// ends in a filled triangle arrowhead.
        /// </summary>
        private static string ChartAxes(string xAxisLabel, string yAxisLabel)
        {
            return @$"" + $@"<text x='{280}' y='{250}' class='button' cursor='pointer'>{xAxisLabel}</text>
                          <text x='0' y='20' class='button' cursor='pointer'>{yAxisLabel}</text>" +
                        $@"<line class='axis arrowHead' x1='{MarginLeft}' y1='{15}' x2='{MarginLeft}' y2='{Height}' style='stroke:rgb(0, 0, 0); stroke-width:1'/>
                          <line class='axis arrowHead' x1='{MarginLeft}' y1='{Height}' x2='{290}' y2='{Height}' style='stroke:rgb(0, 0, 0); stroke-width:1'/>" +
                        $@"<polygon points='{MarginLeft},0 {MarginLeft},15 {25},15' style='fill:black;'/>
                          <polygon points='{285},{235} {285},{225} {300},{Height}' style='fill:black;'/>";
        }

        private static string Legend(string serieName, int seriesIndex)
        {
            int marginLegend = LegendFontSize + 5;

            // For font size 12 and series 1, the legend line sits at y 256 and the text baseline
            // at 259.
            var y1 = Height + marginLegend + (seriesIndex * LegendFontSize) - 3;
            var y2 = Height + marginLegend + (seriesIndex * LegendFontSize) - 3;
            var y3 = Height + marginLegend + (seriesIndex * LegendFontSize);

            return $@"<line x1='70' y1='{y1}' x2='90' y2='{y2}' fill='none' stroke='{LineColors[seriesIndex % LineColors.Length]}' stroke-width='2' stroke-dasharray='5, 2, 1, 2'/>
                      <text x='100' y='{y3}'  class='button' cursor='pointer'>{serieName}</text>";
        }

        private static string FormatPoint(double input) => input.ToString("0.00", CultureInfo.GetCultureInfo("en-US"));
        /// <summary>
        /// The largest value, fraction included, so that point lands on the edge of the plot. An
        /// empty list throws here.
        /// </summary>
        private static double GetMaxXValue(List<ChartSeriePoint> points) => points.Select(s => s.XValue).Max();
        private static double GetMaxYValue(List<ChartSeriePoint> points) => points.Select(s => s.YValue).Max();
        
        /// <summary>
        /// Maps 0 to max onto 20 to 260. For example, with max 10, the value 5 gives 5*240/10+20 =
        /// 140.
        /// </summary>
        private static double TranslateXValue(double originalXValue, double maxXValue) => (originalXValue * 240) / maxXValue + MarginLeft;
        /// <summary>
        /// Y is flipped for SVG. For example, with max 100, the value 25 gives 75*180/100+50 = 185.
        /// </summary>
        private static double TranslateYValue(double originalYValue, double maxYValue) => ((maxYValue - originalYValue) * 180) / maxYValue + MarginTop;
    }
}
