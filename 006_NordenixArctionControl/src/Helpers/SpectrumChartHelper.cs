/*
 * Configures LightningChart spectrum views. InitChannels clears existing area and sample-data
 * series and rebuilds them, either one area series per band definition or one series per named
 * channel. AddAreaSeries and AddSampleDataSeries then push new data into those series by position,
 * so they depend on InitChannels having built them first. The remaining methods set titles, axis
 * ranges, legend layout, a white export style and a frequency cursor. Every method assumes the
 * chart has at least one X axis, one Y axis and one legend box, since index 0 is used directly.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Views.ViewXY;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.RealtimeSpectrum;
using Nordenix.Arction.WPF.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Nordenix.Arction.Control.Helpers
{
    public static class SpectrumChartHelper
    {
        public static void InitChannels(LightningChart chart, string[] channels, BandDefinitionModel bandDefinitionModel, bool isEnabledBandDefinition, bool useAreaSeries, bool isFillArea, double traceThickness, ChartStyleDto chartStyle, Dictionary<string, bool> channelVisibilities, bool reset, double samplingFrequency, double firstSampleTimeStamp)
        {
            // Old series are disposed before rebuilding so repeated calls do not stack duplicate
            // series on the chart.
            LightningChartHelper.DisposeAreaSeries(chart);
            LightningChartHelper.DisposeSampleDataSeries(chart);

            for (int i = 0; i < channels.Length; i++)
            {
                var channel = channels[i];
                // In band mode the channel name is not used; the full set of band series is added
                // on every pass of the channel loop.
                if (isEnabledBandDefinition)
                {
                    foreach (var bandDefinitionInfo in bandDefinitionModel.BandDefinitionInfos)
                    {
                        // When reset is true, null is passed so the series starts empty; otherwise
                        // it starts with the band's current values. Highlighting is enabled only
                        // when there is more than one channel.
                        _addAreaSeries(chart, (Color)ColorConverter.ConvertFromString(bandDefinitionInfo.Color), bandDefinitionInfo.Label, channels.Length > 1, isFillArea, traceThickness, channelVisibilities, reset ? null : bandDefinitionInfo.Values.ToArray());
                    }
                }
                else
                {
                    // Empty or null channel names create no series, so series positions can fall
                    // behind channel positions, and callers indexing by step must account for
                    // that.
                    if (!string.IsNullOrEmpty(channel))
                    {
                        // The color key is the text before the first dash, e.g. "Fp1-A1" gives
                        // "Fp1"; a name without a dash is used whole.
                        var sensorName = channel.Split("-").FirstOrDefault();
                        var color = ColorHelper.GetColorForChannel(chartStyle, sensorName);
                        if (useAreaSeries)
                        {
                            _addAreaSeries(chart, color, channel, (channels.Length > 1), isFillArea, traceThickness, channelVisibilities, Array.Empty<AreaSeriesPoint>());
                        }
                        else
                        {
                            _addSampleDataSeries(chart, color, channel, (channels.Length > 1), traceThickness, channelVisibilities, samplingFrequency, firstSampleTimeStamp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches backgrounds, legend fill, shadow and border to white and the axis and legend
        /// text to black, bold, size 12, for saving an image; it does not restore the previous
        /// colors.
        /// </summary>
        public static void SetSpectrumSaveImageColors(LightningChart chart)
        {
            chart.ViewXY.GraphBackground.Color = Colors.White;
            chart.ViewXY.GraphBackground.GradientColor = Colors.White;
            chart.ViewXY.GraphBackground.Style = RectFillStyle.ColorOnly;
            chart.ViewXY.GraphBackground.GradientFill = GradientFill.Linear;
            chart.ViewXY.XAxes[0].LabelsColor = Colors.Black;
            chart.ViewXY.XAxes[0].LabelsFont.Bold = true;
            chart.ViewXY.XAxes[0].LabelsFont.Size = 12;
            chart.ViewXY.YAxes[0].LabelsColor = Colors.Black;
            chart.ViewXY.YAxes[0].LabelsFont.Bold = true;
            chart.ViewXY.YAxes[0].LabelsFont.Size = 12;
            chart.ChartBackground.Color = Colors.White;
            chart.ChartBackground.GradientColor = Colors.White;
            chart.ChartBackground.Style = RectFillStyle.ColorOnly;
            chart.ChartBackground.GradientFill = GradientFill.Linear;
            chart.ViewXY.LegendBoxes[0].Fill.GradientDirection = 1;
            chart.ViewXY.LegendBoxes[0].Fill.GradientColor = Colors.White;
            chart.ViewXY.LegendBoxes[0].Fill.Color = Colors.White;
            chart.ViewXY.LegendBoxes[0].Fill.Style = RectFillStyle.ColorOnly;
            chart.ViewXY.LegendBoxes[0].Shadow.Color = Colors.White;
            chart.ViewXY.LegendBoxes[0].BorderColor = Colors.White;
            chart.ViewXY.LegendBoxes[0].CategoryColor = Colors.Black;
            chart.ViewXY.LegendBoxes[0].ValueLabelColor = Colors.Black;
            chart.ViewXY.LegendBoxes[0].SeriesTitleColor = Colors.Black;
        }

        /// <summary>
        /// Fixes both axis ranges and disables X zooming and Y scaling, so the given limits stay in
        /// place; the legend box is pinned top right with a small inward offset and automatic
        /// spacing off.
        /// </summary>
        public static void SetChartProperties(LightningChart chart, string title, bool showLegendBox, double xMin, double xMax, double yMin, double yMax)
        {
            chart.Title.Visible = true;
            chart.Title.Text = title;
            chart.ChartName = title;
            chart.Title.Align = ChartTitleAlignment.LeftTop;
            chart.Title.Offset = new PointIntXY(50, 30);
            chart.Margin = new Thickness(4, 0, 0, 0);
            chart.ViewXY.Border.RenderBehindSeries = true;
            chart.ViewXY.LegendBoxes[0].Visible = showLegendBox;
            chart.ViewXY.LegendBoxes[0].CategoryColor = Colors.DarkSlateGray;
            chart.ViewXY.LegendBoxes[0].Position = LegendBoxPositionXY.TopRight;
            chart.ViewXY.LegendBoxes[0].Layout = LegendBoxLayout.Vertical;
            chart.ViewXY.LegendBoxes[0].Highlight = Highlight.Simple;
            chart.ViewXY.LegendBoxes[0].Categorization = LegendBoxCategorization.Dynamic;
            chart.ViewXY.LegendBoxes[0].Offset.SetValues(-10, 10);
            chart.ViewXY.AutoSpaceLegendBoxes = false;
            chart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;
            chart.ViewXY.XAxes[0].Title.HorizontalAlign = XAxisTitleAlignmentHorizontal.Right;
            chart.ViewXY.XAxes[0].Title.Text = string.Empty;
            chart.ViewXY.XAxes[0].ZoomingEnabled = false;
            chart.ViewXY.XAxes[0].Title.Visible = false;
            chart.ViewXY.XAxes[0].SetRange(xMin, xMax);

            chart.ViewXY.YAxes[0].Title.Text = "";
            chart.ViewXY.YAxes[0].Title.Visible = false;
            chart.ViewXY.YAxes[0].ValueType = AxisValueType.Number;
            chart.ViewXY.YAxes[0].SetRange(yMin, yMax);
            chart.ViewXY.YAxes[0].AllowScaling = false;
        }

        /// <summary>
        /// Without band definitions, the points of the area series at position step are replaced.
        /// With band definitions, band i is written to area series i, updating it in place when it
        /// exists or creating and appending it when it does not.
        /// </summary>
        public static void AddAreaSeries(LightningChart chart, int step, AreaSeriesPoint[] spectrumLinePoints, bool isEnabledBandDefinition, BandDefinitionModel bandDefinitionModel)
        {
            if (!isEnabledBandDefinition)
            {
                chart.ViewXY.AreaSeries[step].Points = spectrumLinePoints;
            }
            else
            {
                foreach (var bandDefinitionInfo in bandDefinitionModel.BandDefinitionInfos)
                {
                    var color = (Color)ColorConverter.ConvertFromString(bandDefinitionInfo.Color);
                    // The position in the band list is the key that ties each band to its area
                    // series.
                    var index = bandDefinitionModel.BandDefinitionInfos.IndexOf(bandDefinitionInfo);
                    // A newly created series is appended at the end, so it lands at index only
                    // when the series count equals that index at that moment, as it does when
                    // bands are processed in order from an aligned start.
                    if (chart.ViewXY.AreaSeries.Count > index)
                    {
                        chart.ViewXY.AreaSeries[index].Points = bandDefinitionInfo.Values.ToArray();
                        chart.ViewXY.AreaSeries[index].Visible = bandDefinitionInfo.IsEnabled;
                    }
                    else
                    {
                        var areaSeries = new global::Arction.Wpf.Charting.SeriesXY.AreaSeries(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
                        areaSeries.Fill.Color = color;
                        areaSeries.Fill.GradientFill = GradientFill.Solid;
                        areaSeries.Fill.GradientDirection = 90;
                        areaSeries.LineStyle.Color = color;
                        areaSeries.LineStyle.Width = 2;
                        areaSeries.LineStyle.AntiAliasing = LineAntialias.None;
                        areaSeries.Highlight = Highlight.None;
                        areaSeries.AllowUserInteraction = false;
                        areaSeries.Title.Text = bandDefinitionInfo.Label;
                        areaSeries.Visible = bandDefinitionInfo.IsEnabled;
                        areaSeries.AddValues(bandDefinitionInfo.Values.ToArray());
                        chart.ViewXY.AreaSeries.Add(areaSeries);
                    }
                }
            }
        }

        /// <summary>
        /// Creates and registers one area series; a null values array leaves it empty, which is how
        /// a reset start is produced.
        /// </summary>
        private static void _addAreaSeries(LightningChart chart, Color color, string title, bool isHighlight, bool isFillArea, double traceThickness, Dictionary<string, bool> channelVisibilities, AreaSeriesPoint[] values = null)
        {
            var areaSeries = new global::Arction.Wpf.Charting.SeriesXY.AreaSeries(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
            areaSeries.Fill.GradientColor = Colors.Transparent;
            // With filling off, both the fill style and color are cleared, so only the outline is
            // drawn in the trace color.
            areaSeries.Fill.Style = isFillArea ? RectFillStyle.ColorOnly : RectFillStyle.None;
            areaSeries.Fill.Color = isFillArea ? color : Colors.Transparent;
            areaSeries.Fill.GradientFill = GradientFill.Solid;
            areaSeries.Fill.GradientDirection = 90;
            areaSeries.LineStyle.Color = color;
            areaSeries.LineStyle.Width = traceThickness;
            areaSeries.LineStyle.AntiAliasing = LineAntialias.None;
            areaSeries.Highlight = isHighlight ? Highlight.Simple : Highlight.None;
            areaSeries.SimpleHighlightColor = Colors.Transparent;
            // Both the Tag and the title carry the series name, which is also the key into
            // channelVisibilities.
            areaSeries.Tag = title;
            areaSeries.AllowUserInteraction = true;
            areaSeries.Title.Text = title;
            if (values != null)
            {
                areaSeries.AddValues(values);
            }
            chart.ViewXY.AreaSeries.Add(areaSeries);
            // With a visibility map, a known title applies its stored flag, while an unknown title
            // is added as visible, so this call mutates the caller's dictionary.
            if (channelVisibilities is null)
            {
                return;
            }
            if (channelVisibilities.ContainsKey(title))
            {
                areaSeries.Visible = channelVisibilities[title];
            }
            else
            {
                channelVisibilities.Add(title, true);
            }

        }

        /// <summary>
        /// The library places samples evenly from the first timestamp at one sample per
        /// 1/samplingFrequency; e.g. at 250 Hz starting at 0, sample 10 sits at 0.04.
        /// </summary>
        private static void _addSampleDataSeries(LightningChart chart, Color color, string title, bool isHighlight, double traceThickness, Dictionary<string, bool> channelVisibilities, double samplingFrequency, double firstSampleTimeStamp)
        {
            var sampleDataSeries = new global::Arction.Wpf.Charting.SeriesXY.SampleDataSeries(chart.ViewXY, chart.ViewXY.XAxes[0], chart.ViewXY.YAxes[0]);
            sampleDataSeries.LineStyle.Color = color;
            sampleDataSeries.LineStyle.Width = traceThickness;
            sampleDataSeries.LineStyle.AntiAliasing = LineAntialias.None;
            sampleDataSeries.Highlight = isHighlight ? Highlight.Simple : Highlight.None;
            sampleDataSeries.Tag = title;
            sampleDataSeries.AllowUserInteraction = true;
            sampleDataSeries.Title.Text = title;
            sampleDataSeries.SamplingFrequency = samplingFrequency;
            sampleDataSeries.FirstSampleTimeStamp = firstSampleTimeStamp;
            chart.ViewXY.SampleDataSeries.Add(sampleDataSeries);
            // The visibility map is handled the same way as for area series: stored flags are
            // applied and new titles are registered as visible.
            if (channelVisibilities is null)
            {
                return;
            }
            if (channelVisibilities.ContainsKey(title))
            {
                sampleDataSeries.Visible = channelVisibilities[title];
            }
            else
            {
                channelVisibilities.Add(title, true);
            }
        }

        /// <summary>
        /// Appends samples to the sample-data series at position step, but only outside band mode,
        /// because InitChannels creates no sample-data series when band definitions are enabled.
        /// </summary>
        public static void AddSampleDataSeries(LightningChart chart, bool isEnabledBandDefinition, int step, double[] data)
        {
            if (!isEnabledBandDefinition)
            {
                chart.ViewXY.SampleDataSeries[step].AddSamples(data, true);
            }
        }

        /// <summary>
        /// Returns a one-element list holding a gray cursor at the given X value that snaps to data
        /// points, is drawn behind the series and cannot be dragged by the user.
        /// </summary>
        public static List<LineSeriesCursor> GetLineSeriesCursors(double valueAtXAxis)
        {
            var lineSeriesCursors = new List<LineSeriesCursor>();
            var lineSeriesCursorEegFrequency = new LineSeriesCursor
            {
                ValueAtXAxis = valueAtXAxis,
                SnapToPoints = true,
                AllowUserInteraction = false,
                Behind = true,
            };
            lineSeriesCursorEegFrequency.LineStyle.Color = Colors.Gray;
            lineSeriesCursors.Add(lineSeriesCursorEegFrequency);
            return lineSeriesCursors;
        }
    }
}
