/*
 * Wraps one LightningChart for a head map. The constructor builds the chart, FeedData pushes a
 * grid through the model into the chart's grid series, and the chart's AfterRendering callback
 * reports when that grid has been drawn. The chart, model, data and loaded flag are held in the
 * base view model. Each new feed or channel layout clears the loaded flag, so DataLoaded only
 * turns true after a render that follows the latest change.
 */
using Arction.Wpf.Charting;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Common.CascadeProcessing;
using Nordenix.CoreUtils.HeadMap;
using System;
using System.IO;

namespace Nordenix.Arction.Control.HeadMap
{
    /// <summary>
    /// A head map shown on screen: its chart is the content of a <see cref="HeadMapControl"/>.
    /// RenderingComplete is raised each time the chart has rendered with data.
    /// </summary>
    public class HeadMapViewModel : HeadMapBaseViewModel
    {
        /// <summary>
        /// The z-score settings are kept so that UpdateChannelViewType can build a new model with
        /// the same ones.
        /// </summary>
        private readonly double _zScoreRange;
        private readonly double _zScoreNormalRange;
        private readonly string _zScoreNormalRangeColor;
        private ChannelViewType _channelViewType;
        /// <summary>
        /// Set by the first render, whether or not it had data, and never cleared.
        /// </summary>
        private bool _isLoaded;

        public event EventHandler<string> ChartMessageHandler;
        public event EventHandler RenderingComplete;

        public LightningChart Chart => _chart;
        public bool DataLoaded => _dataLoaded;
        public bool IsLoaded => _isLoaded;

        public HeadMapViewModel(ChannelViewType channelViewType, double zScoreRange, double zScoreNormalRange, string zScoreNormalRangeColor, string title = "", string visible = "Visible") :
            base(channelViewType, title, visible, zScoreRange, zScoreNormalRange, zScoreNormalRangeColor)
        {
            _channelViewType = channelViewType;
            _zScoreRange = zScoreRange;
            _zScoreNormalRange = zScoreNormalRange;
            _zScoreNormalRangeColor = zScoreNormalRangeColor;
            CreateChart();
        }

        public override void CreateChart()
        {
            // CreateChart can run again on an existing view model, so the old chart is disposed
            // before it is replaced.
            _chart?.Dispose();
            _chart = new LightningChart();
            // BeginUpdate and EndUpdate group the setup into one redraw.
            _chart.BeginUpdate();
            SetChartCommonSettings();
            _chart.AfterRendering += _chart_AfterRendering;
            _chart.ChartMessage += _chart_ChartMessage;
            _chart.EndUpdate();
            // Tells bindings that the chart instance has changed.
            OnPropertyChanged(nameof(Chart));
        }

        private void _chart_ChartMessage(ChartMessageInfo info)
        {
            string text = info.GetChartMessageText();
            // Messages without text are not passed on.
            if (text != null) ChartMessageHandler?.Invoke(this, text);
        }

        private void _chart_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            _isLoaded = true;
            // A render without data, or one while the view is inactive, leaves DataLoaded false
            // and raises nothing.
            if (_data == null || !IsActive) return;
            _dataLoaded = true;
            RenderingComplete?.Invoke(this, EventArgs.Empty);
        }

        public ChannelViewType GetChannelViewType() => _channelViewType;

        /// <summary>
        /// Rebuilds the model and the chart's series on the dummy grid of the new layout.
        /// </summary>
        public void UpdateChannelViewType(ChannelViewType channelViewType)
        {
            // With the same layout, nothing is rebuilt and the fed data is kept.
            if (channelViewType == _channelViewType) return;
            _channelViewType = channelViewType;
            _model = new HeadMapModel(NFHeadMapGenerator.GetDummyGridData(channelViewType), _model.GetTitle, channelViewType,
                _zScoreRange, _zScoreNormalRange, _zScoreNormalRangeColor);
            // Cleared so that IsReadyImageData reports false until data for the new layout is fed.
            _data = null;
            _dataLoaded = false;
            _chart.BeginUpdate();
            SetChartCommonSettings();
            _chart.EndUpdate();
        }

        public void UpdateChartStyle(ChartStyleDto dto)
        {
            // A null style leaves the chart as it is.
            if (dto == null) return;
            _chart.BeginUpdate();
            _chart.ChartBackground.Color = dto.ChartViewStyle.Color;
            _chart.ChartBackground.GradientColor = dto.ChartViewStyle.GradientColor;
            _chart.ChartBackground.Style = dto.ChartViewStyle.Style;
            _chart.ChartBackground.GradientFill = dto.ChartViewStyle.GradientFillType;
            _chart.ChartBackground.GradientDirection = dto.ChartViewStyle.GradientDirection;
            _chart.EndUpdate();
        }

        public void SetVisibility(string visible)
        {
            // No change notification is raised when the value is unchanged.
            if (visible == Visible) return;
            Visible = visible;
            OnPropertyChanged(nameof(Visible));
        }

        public override void FeedData(double[,] data)
        {
            // A null or empty grid is ignored, and the previous data stays shown.
            if (data == null || data.Length == 0) return;
            _data = data;
            // Reset so that DataLoaded waits for the render of this grid.
            _dataLoaded = false;
            _model.SetData(data);
            _chart.BeginUpdate();
            // With recreate false, the view's existing grid series is updated in place and is only
            // created when the view has none.
            _model.GetIntensityGridSeries(_chart.ViewXY, false);
            // Relies on the view already holding an annotation; its text is set to the model's
            // title.
            _chart.ViewXY.Annotations[0].Text = _model.GetTitle;
            _chart.EndUpdate();
        }

        /// <summary>
        /// Whether the chart holds the grid series of the data it was fed, so an image of it can be saved.
        /// </summary>
        public bool IsReadyImageData() => _data != null && _chart.ViewXY.IntensityGridSeries.Count > 0;

        public void SaveImage(string fileName)
        {
            _chart.OutputStream = new MemoryStream();
            // The image uses the chart's current on-screen size truncated to whole pixels. For
            // example, 300.7 by 200.2 gives 300 by 200.
            _chart.SaveChartOutputStream(fileName, (int)_chart.ActualWidth, (int)_chart.ActualHeight);
        }

        public override void Dispose()
        {
            // Without a chart nothing is released, not even the base's resources.
            if (_chart == null) return;
            base.Dispose();
            // The handlers are removed before the chart is disposed, so it holds no reference back
            // to this view model.
            _chart.AfterRendering -= _chart_AfterRendering;
            _chart.ChartMessage -= _chart_ChartMessage;
            LightningChartHelper.DisposeIntensityGridSeries(_chart);
            _chart.Dispose();
        }
    }
}
