/*
 * Renders a head map off screen at 250×250 and writes it to image files. The usual order is
 * SetIsActive(true) and SetImageFileName first, then FeedData. Next, wait until IsDataLoaded is
 * true, which the render callback sets only once data exists and the model is active, and then
 * call SaveImage. SaveNoLegendImage hides the legend and blocks until a render has raised the
 * no-legend flag. That flag is raised only when the path given to SetImageFileName contains
 * "ZScore". ResetImageSaved and ResetIsDataLoaded clear the flags before the next cycle.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Views.ViewXY;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.Common.CascadeProcessing;
using System;
using System.Linq;

namespace Nordenix.Arction.Control.HeadMap
{
    public class HeadlessHeadMapViewModel : HeadMapBaseViewModel
    {
        private string _savePath;
        private bool _imageSaved = false;
        private bool _isNoLegendRendered = false;
        /// <summary>
        /// Set after a successful SaveNoLegendImage and cleared at the start of the next one.
        /// </summary>
        private bool _isNoLegendImageSaved = false;

        public bool IsDataLoaded  { get { return _dataLoaded; } }
        public bool ImageSaved { get { return _imageSaved; } }
        public bool IsNoLegendImageSaved { get { return _isNoLegendImageSaved; } }

        public HeadlessHeadMapViewModel(ChannelViewType channelViewType, double zScoreRange, double zScoreNormalRange, string zScoreNormalRangeColor, string title = "", string visible = "Visible") : 
            base(channelViewType, title, visible, zScoreRange, zScoreNormalRange, zScoreNormalRangeColor)
        {
            InitChart();
            // Empty until SetImageFileName is called; the render callback and SaveImage both use
            // it.
            _savePath = string.Empty;
        }
        public void InitChart()
        {
            this.CreateChart();
        }

        public override void CreateChart()
        {
            // Re-running InitChart disposes the previous chart before replacing it, so only one
            // headless chart is alive per instance.
            _chart?.Dispose();
            _chart = new LightningChart(new RenderingSettings()
            {
                HeadlessMode = true,
            });

            // Size and settings are applied between BeginUpdate and EndUpdate so they take effect
            // as one batch.
            _chart.BeginUpdate();
            _chart.Height = 250;
            _chart.Width = 250;
            SetChartCommonSettings();
            _chart.AfterRendering += _chart_AfterRendering;

            _chart.EndUpdate();

        }
        private void _chart_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            // Renders before data is fed, or while inactive, leave both flags unchanged.
            if (_data == null) return;
            if (!IsActive) return;
            // The no-legend flag is raised only when the save path contains "ZScore"; for other
            // paths SaveNoLegendImage waits out its timeout and throws.
            if (IsActive && _savePath.Contains("ZScore")) _isNoLegendRendered = true;
            _dataLoaded = true;

        }
        public void SetImageFileName(string fileName)
        {
            _savePath = fileName;
        }
        public void SaveNoLegendImage(string noLegendSavePath)
        {
            _isNoLegendImageSaved = false;
            _chart.BeginUpdate();
            // Hiding the legend triggers a re-render, and the loop below waits for that render to
            // set _isNoLegendRendered.
            _chart.ViewXY.LegendBoxes[0].Visible = false;
            _chart.EndUpdate();
            // we are waiting for the chart to render so we have an image before saving.
            for (int i=0; !_isNoLegendRendered && i < 10000; i+=100)
            {
                // The calling thread sleeps in 100 ms steps while i counts 0, 100, … 9900, which
                // is 100 waits or about 10 seconds, before giving up.
                System.Threading.Thread.Sleep(100);
            }
            if (!_isNoLegendRendered)
            {
                throw new TimeoutException("HeadMap No Legend timeout");
            }
            // A fresh MemoryStream is assigned as the output stream before the helper writes the
            // image.
            _chart.OutputStream = new System.IO.MemoryStream();
            LightningChartHelper.SaveChartOutputStream(_chart, noLegendSavePath, (int)_chart.Width, (int)_chart.Height);
            // Cleared so the next call waits for a new render rather than reusing this one.
            _isNoLegendRendered = false;
            _isNoLegendImageSaved = true;
        }

        public void SaveImage()
        {
            _chart.OutputStream = new System.IO.MemoryStream();
            LightningChartHelper.SaveChartOutputStream(_chart, _savePath, (int)_chart.Width, (int)_chart.Height);
            _imageSaved = true;

        }
        public void SetVisibility(string visible)
        {
            // Unchanged values return early, so no PropertyChanged is raised for them.
            if (visible == this.Visible) return;
            this.Visible = visible;
            OnPropertyChanged("Visible");

        }
        public override void FeedData(double[,] data)
        {
            // Null or empty grids are ignored and the previous data stays in place.
            if (data == null || data.Length == 0) return;
            _data = data;

            _model.SetData(data);
            _chart.BeginUpdate();
            // The legend is shown again here because SaveNoLegendImage leaves it hidden.
            _chart.ViewXY.LegendBoxes[0].Visible = true;
            _model.GetIntensityGridSeries(_chart.ViewXY, false);
            SetChartSaveImageSettings();
            _chart.EndUpdate();
        }

        public void ResetImageSaved()
        {
            _imageSaved = false;
        }

        public override void Dispose()
        {
            // With no chart, base.Dispose is skipped as well.
            if (_chart == null) return;
            base.Dispose();
            LightningChartHelper.DisposeIntensityGridSeries(_chart);
            _chart.Dispose();
        }
    }
}
