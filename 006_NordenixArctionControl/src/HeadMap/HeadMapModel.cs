using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.HeadMap;

namespace Nordenix.Arction.Control.HeadMap
{
    /// <summary>
    /// What a head map chart shows: the interpolated value grid with its colour palette, the electrode points, the
    /// title and the head outline. The grid spans 0 to 95 on both axes, as NFHeadMapGenerator builds it.
    /// </summary>
    public class HeadMapModel
    {
        private const double GridMin = 0;
        private const double GridMax = 95;
        private const double CentreX = 46;
        private const double CentreY = 40;
        private const double HeadRadius = 40;

        private readonly ChannelViewType _channelViewType;
        private readonly double _zScoreRange;
        private readonly double _zScoreNormalRange;
        private readonly string _zScoreNormalRangeColor;
        private double[,] _data;
        private string _title;
        private bool _isZScore;
        private double? _colorLow;
        private double? _colorHigh;
        private AxisX _axisX;
        private AxisY _axisY;

        public HeadMapModel(double[,] data, string title, ChannelViewType channelViewType, double zScoreRange,
            double zScoreNormalRange, string zScoreNormalRangeColor)
        {
            _data = data;
            _title = title;
            _channelViewType = channelViewType;
            _zScoreRange = zScoreRange;
            _zScoreNormalRange = zScoreNormalRange;
            _zScoreNormalRangeColor = zScoreNormalRangeColor;
        }

        public string GetTitle => _title;

        public void SetTitle(string title) => _title = title;

        public void SetData(double[,] data) => _data = data;

        public void SetIsZScore(bool isZScore) => _isZScore = isZScore;

        /// <summary>Fixes the values at the two ends of the colour scale; without it the data's minimum and maximum are used.</summary>
        public void SetColorLowHigh(double low, double high)
        {
            _colorLow = low;
            _colorHigh = high;
        }

        public AxisX GetAxisX() => _axisX ??= new AxisX();

        public AxisY GetAxisY() => _axisY ??= new AxisY();

        /// <summary>
        /// The grid series of the view, given the model's data and palette. It is created and added to the view when
        /// the view has none or <paramref name="recreate"/> is set; otherwise the view's first one is updated.
        /// </summary>
        public IntensityGridSeries GetIntensityGridSeries(ViewXY view, bool recreate)
        {
            var series = recreate ? null : view.IntensityGridSeries.FirstOrDefault();
            if (series == null)
            {
                series = new IntensityGridSeries(view, GetAxisX(), GetAxisY())
                {
                    ShowInLegendBox = true,
                    AllowUserInteraction = false
                };
                series.SetRangesXY(GridMin, GridMax, GridMin, GridMax);
                view.IntensityGridSeries.Add(series);
            }

            series.Title.Text = _title;
            series.Data = _data;
            series.ValueRangePalette = _isZScore
                ? CreateZScoreValueRangePalette(series, _zScoreRange, _zScoreNormalRange, _zScoreNormalRangeColor)
                : _createValueRangePalette(series);
            return series;
        }

        /// <summary>The electrodes of the channel view, as points.</summary>
        public PointLineSeries GetPointGridSeries()
        {
            var points = NFHeadMapGenerator.GetNFHeadMapChannelLocations(_channelViewType, true)
                .Select(p => new SeriesPoint(p.X, p.Y))
                .ToArray();
            var series = new PointLineSeries(null, GetAxisX(), GetAxisY())
            {
                Points = points,
                LineVisible = false,
                PointsVisible = true,
                ShowInLegendBox = false,
                AllowUserInteraction = false
            };
            series.PointStyle.Shape = Shape.Circle;
            series.PointStyle.Color1 = Colors.Black;
            series.PointStyle.Width = 4;
            series.PointStyle.Height = 4;
            return series;
        }

        /// <summary>The title, above the head.</summary>
        public AnnotationXY GetAnnotationSeries()
        {
            var annotation = new AnnotationXY(null, GetAxisX(), GetAxisY())
            {
                Text = _title,
                Style = AnnotationStyle.RoundedRectangle,
                LocationCoordinateSystem = CoordinateSystem.AxisValues,
                AllowUserInteraction = false
            };
            annotation.LocationAxisValues.X = CentreX;
            annotation.LocationAxisValues.Y = GridMax - 3;
            return annotation;
        }

        /// <summary>The head outline: the head, the nose and the two ears.</summary>
        public List<PolygonSeries> GetPolygonSeries()
        {
            var head = Enumerable.Range(0, 72)
                .Select(i => new PointDoubleXY(CentreX + HeadRadius * Math.Cos(i * Math.PI / 36), CentreY + HeadRadius * Math.Sin(i * Math.PI / 36)))
                .ToArray();
            var nose = new[]
            {
                new PointDoubleXY(CentreX - 4, CentreY + HeadRadius - 1),
                new PointDoubleXY(CentreX, CentreY + HeadRadius + 6),
                new PointDoubleXY(CentreX + 4, CentreY + HeadRadius - 1)
            };
            PointDoubleXY[] Ear(double side) => new[]
            {
                new PointDoubleXY(CentreX + side * HeadRadius, CentreY + 6),
                new PointDoubleXY(CentreX + side * (HeadRadius + 4), CentreY + 4),
                new PointDoubleXY(CentreX + side * (HeadRadius + 4), CentreY - 4),
                new PointDoubleXY(CentreX + side * HeadRadius, CentreY - 6)
            };
            return new[] { head, nose, Ear(-1), Ear(1) }.Select(points =>
            {
                var polygon = new PolygonSeries(null, GetAxisX(), GetAxisY())
                {
                    Points = points,
                    ShowInLegendBox = false,
                    AllowUserInteraction = false
                };
                polygon.Fill.Style = RectFillStyle.None;
                polygon.Border.Color = Colors.Black;
                return polygon;
            }).ToList();
        }

        /// <summary>
        /// Z-score colours: the normal range (-normal to +normal) in its own colour, blue below it and red above it,
        /// darkest beyond the z-score range.
        /// </summary>
        public static ValueRangePalette CreateZScoreValueRangePalette(object owner, double zScoreRange, double zScoreNormalRange,
            string zScoreNormalRangeColor)
        {
            var palette = new ValueRangePalette(owner) { Type = PaletteType.Steps };
            var normalColor = (Color)ColorConverter.ConvertFromString(zScoreNormalRangeColor);
            palette.Steps.Add(new PaletteStep(palette, Colors.DarkBlue, -zScoreRange));
            palette.Steps.Add(new PaletteStep(palette, Colors.DodgerBlue, -zScoreNormalRange));
            palette.Steps.Add(new PaletteStep(palette, normalColor, zScoreNormalRange));
            palette.Steps.Add(new PaletteStep(palette, Colors.OrangeRed, zScoreRange));
            palette.Steps.Add(new PaletteStep(palette, Colors.DarkRed, double.MaxValue));
            return palette;
        }

        /// <summary>Blue through green and yellow to red between the low and high colour values.</summary>
        private ValueRangePalette _createValueRangePalette(object owner)
        {
            var values = _data?.Cast<double>().Where(v => !double.IsNaN(v)).ToList() ?? new List<double>();
            double low = _colorLow ?? (values.Count > 0 ? values.Min() : 0);
            double high = _colorHigh ?? (values.Count > 0 ? values.Max() : 1);
            var palette = new ValueRangePalette(owner) { Type = PaletteType.Gradient };
            var colors = new[] { Colors.Blue, Colors.Lime, Colors.Yellow, Colors.Red };
            for (int i = 0; i < colors.Length; i++)
                palette.Steps.Add(new PaletteStep(palette, colors[i], low + (high - low) * i / (colors.Length - 1)));
            return palette;
        }
    }
}
