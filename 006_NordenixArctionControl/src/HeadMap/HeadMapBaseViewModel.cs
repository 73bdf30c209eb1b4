/*
 * Builds and styles a head map chart from a HeadMapModel that the constructor creates from dummy
 * grid data for the given channel view type. A subclass creates the LightningChart in CreateChart
 * and then calls SetChartCommonSettings. That call copies the model's axes, legend, intensity
 * grid, point, annotation and polygon series into the chart. SetChartSaveImageSettings then
 * recolours the chart on a white background for image export. The remaining setters pass values to
 * the model. The fields are shared with subclasses: _data holds the last grid fed in, and
 * _dataLoaded is set by the subclass once that data has rendered.
 */
using Nordenix.CoreUtils.HeadMap;
using Nordenix.Common.CascadeProcessing;
using System.Collections.Generic;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.CoreUtils;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;
using System.Windows.Media;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.Views;
using Arction.Wpf.Charting.ChartObjects;

namespace Nordenix.Arction.Control.HeadMap
{
    public abstract class HeadMapBaseViewModel : BaseViewModel
    {
        protected LightningChart _chart;
        protected HeadMapModel _model;
        protected AxisX _xAxis;
        protected AxisY _yAxis;
        /// <summary>
        /// Stays null until a subclass stores a fed grid, so subclasses can test it to see whether
        /// any data has arrived.
        /// </summary>
        protected double[,] _data;
        /// <summary>
        /// Only written here by ResetIsDataLoaded (false); a subclass sets it true after rendering,
        /// so callers can wait for a fresh render.
        /// </summary>
        protected bool _dataLoaded;
        public abstract void FeedData(double[,] data);
        public abstract void CreateChart();

        public string Visible { get; set; }

        public HeadMapBaseViewModel(ChannelViewType channelViewType, string title, string visible, double zScoreRange, double zScoreNormalRange, string zScoreNormalRangeColor)
        {
            Visible = visible;
            // The model starts from placeholder grid data for the channel view type; real values
            // arrive later through a subclass's FeedData.
            _model = new HeadMapModel(NFHeadMapGenerator.GetDummyGridData(channelViewType), title, channelViewType, zScoreRange, zScoreNormalRange, zScoreNormalRangeColor);
        }

        /// <summary>
        /// Requires _chart to be created first. Each series kind is disposed before the model's
        /// copy is added, so repeated calls do not stack duplicate series.
        /// </summary>
        protected void SetChartCommonSettings()
        {
            LightningChartHelper.SetChartDefaultRenderingOptions(_chart);
            _chart.Title.Visible = false;
            _xAxis = _model.GetAxisX();
            // Both axes get fixed ranges (X 5–115, Y 0–95) with zooming and drag-drop disabled, so
            // the user cannot move the head layout.
            _xAxis.SetRange(5, 115);
            _xAxis.Visible = false;
            _xAxis.ZoomingEnabled = false;
            _xAxis.AllowSeriesDragDrop = false;

            // Clearing before adding leaves the model's axis as the only X axis, at index 0; the Y
            // axis is handled the same way below.
            _chart.ViewXY.XAxes.Clear();
            _chart.ViewXY.XAxes.Add(_xAxis);

            _chart.ViewXY.YAxes.Clear();
            _yAxis = _model.GetAxisY();
             _yAxis.Visible = false;
            _yAxis.SetRange(0, 95);
            _yAxis.ZoomingEnabled = false;
            _yAxis.AllowSeriesDragDrop = false;

            _chart.ViewXY.YAxes.Add(_yAxis);

            _chart.ViewXY.Border.Color = System.Windows.Media.Colors.Chocolate;
            // The legend's intensity scale is shown at the top right, 15 wide and shifted 5 pixels
            // left by the offset below. It can be dragged but not resized or otherwise used.
            _chart.ViewXY.LegendBoxes[0].Visible = true;
            _chart.ViewXY.LegendBoxes[0].UnitsColor = Colors.Transparent;
            _chart.ViewXY.LegendBoxes[0].Position = LegendBoxPositionXY.TopRight;
            _chart.ViewXY.LegendBoxes[0].IntensityScales.ScaleSizeDim2 = 15;
            _chart.ViewXY.LegendBoxes[0].IntensityScales.Visible = true;
            _chart.ViewXY.LegendBoxes[0].IntensityScales.TitlePosition = SurfaceLegendBoxTitlePosition.Left;
            _chart.ViewXY.LegendBoxes[0].Offset = new PointIntXY(-5, 0);
            _chart.ViewXY.LegendBoxes[0].AllowDragging = true;
            _chart.ViewXY.LegendBoxes[0].AllowResize = false;
            _chart.ViewXY.LegendBoxes[0].AllowUserInteraction = false;
            _chart.ViewXY.LegendBoxes[0].AlignmentInSegmentGap = AlignmentInSegmentGap.Near;
            _chart.ViewXY.LegendBoxes[0].ShowCheckboxes = false;
            _chart.ViewXY.LegendBoxes[0].Layout = LegendBoxLayout.Vertical;
            _chart.ViewXY.LegendBoxes[0].Shadow.Visible = false;
            _chart.ViewXY.LegendBoxes[0].BorderColor = System.Windows.Media.Colors.Transparent;
            _chart.ViewXY.LegendBoxes[0].BorderWidth = 0;


            LightningChartHelper.DisposeIntensityGridSeries(_chart);
            // The view is passed in and any return value is not used, so the model attaches the
            // intensity grid to the view itself.
            _model.GetIntensityGridSeries(_chart.ViewXY, false);

            LightningChartHelper.DisposePointLineSeries(_chart);
            _chart.ViewXY.PointLineSeries.Add(_model.GetPointGridSeries());
            LightningChartHelper.DisposeAnnotations(_chart);
            // SetChartSaveImageSettings later reads Annotations[0], expecting it to be the
            // annotation added here.
            _chart.ViewXY.Annotations.Add(_model.GetAnnotationSeries());
            LightningChartHelper.DisposePolygonSeries(_chart);
            _chart.ViewXY.PolygonSeries.AddRange(_model.GetPolygonSeries());
        }

        /// <summary>
        /// Only valid after SetChartCommonSettings, because it indexes Annotations[0] and
        /// LegendBoxes[0]. It copies the model title into the annotation and makes the background,
        /// annotation and legend fills white with black text, for saved images.
        /// </summary>
        protected void SetChartSaveImageSettings()
        {
            _chart.ViewXY.Annotations[0].Text = _model.GetTitle;
            _chart.ViewXY.Border.Color = Colors.White;

            _chart.ViewXY.GraphBackground.Color = Colors.White;
            _chart.ViewXY.GraphBackground.GradientColor = Colors.White;
            _chart.ViewXY.GraphBackground.Style = RectFillStyle.ColorOnly;
            _chart.ViewXY.GraphBackground.GradientFill = GradientFill.Linear;

            _chart.ViewXY.Annotations[0].BorderLineStyle.Color = Colors.Black;

            _chart.ViewXY.Annotations[0].Fill.GradientColor = Colors.White;
            _chart.ViewXY.Annotations[0].Fill.Color = Colors.White;
            _chart.ViewXY.Annotations[0].Fill.Style = RectFillStyle.ColorOnly;

            _chart.ViewXY.LegendBoxes[0].Fill.GradientDirection = 1.0;
            _chart.ViewXY.LegendBoxes[0].Fill.GradientColor = Colors.White;
            _chart.ViewXY.LegendBoxes[0].Fill.Color = Colors.White;
            _chart.ViewXY.LegendBoxes[0].Fill.Style = RectFillStyle.ColorOnly;

            _chart.ViewXY.LegendBoxes[0].BorderColor = Colors.White;
            _chart.ViewXY.LegendBoxes[0].CategoryColor = Colors.Black;
            _chart.ViewXY.LegendBoxes[0].ValueLabelColor = Colors.Black;
        }

        public void SetColorMinMax(double min, double max)
        {
            _model.SetColorLowHigh(min, max);
        }

        public void SetIsZScore(bool isZScore)
        {
            _model.SetIsZScore(isZScore);
        }
        /// <summary>
        /// IsActive is read by subclasses, for example to skip marking data as loaded while
        /// inactive.
        /// </summary>
        public void SetIsActive(bool isActive)
        {
            IsActive = isActive;
        }

        public string GetTitle()
        {
            return _model.GetTitle;
        }
        public void SetTitle(string title)
        {
            _model.SetTitle(title);
        }
        /// <summary>
        /// Clears the flag so a caller polling for loaded data waits for the next render instead of
        /// seeing a stale true.
        /// </summary>
        public void ResetIsDataLoaded()
        {
            _dataLoaded = false;
        }

        public bool IsActive { get; set; }
    }
}
