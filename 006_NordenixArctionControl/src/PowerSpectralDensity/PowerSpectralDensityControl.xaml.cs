/*
 * Hosts a LightningChart power spectral density plot. PowerSpectralDensityControl supplies a panel
 * named chart, and PowerSpectralDensityViewModel builds the chart into it on the first load
 * command, then splits frequency/PSD pairs into ULF, VLF, LF and HF area series. UpdateData always
 * stores the latest arrays and, once a chart exists, rebuilds the four series on the chart's
 * dispatcher, so data sent before loading is replayed when OnLoadedCommand creates the chart. A
 * zoom handler keeps the X axis within 0 to 1000 Hz, and Dispose detaches it and hands the chart
 * to a helper for disposal when idle.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Views.ViewXY;
using Zalbezo.Common.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Nordenix.Arction.Control.PowerSpectralDensity
{
    /// <summary>
    /// Interaction logic for PowerSpectralDensityControl.xaml
    /// </summary>
    public partial class PowerSpectralDensityControl : UserControl
    {
        public PowerSpectralDensityControl()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Owns the chart instance and the four band point lists; UpdateData refills the lists on every
    /// update and the four area builders read them, so they hold the band split of the most recent
    /// data.
    /// </summary>
    public class PowerSpectralDensityViewModel : IDisposable
    {
        #region Fields
        private PowerSpectralDensityControl _control;
        private readonly List<AreaSeriesPoint> ulfValues = new List<AreaSeriesPoint>();
        private readonly List<AreaSeriesPoint> vlfValues = new List<AreaSeriesPoint>();
        private readonly List<AreaSeriesPoint> hfValues = new List<AreaSeriesPoint>();
        private readonly List<AreaSeriesPoint> lfValues = new List<AreaSeriesPoint>();
        /// <summary>
        /// Kept so OnLoadedCommand can draw data that arrived before the chart existed; they start
        /// as empty arrays, so a load with no prior data draws only the placeholder points.
        /// </summary>
        private double[] _lastLoadedXAxesValues;
        private double[] _lastLoadedYAxesValues;
        #endregion

        #region Properties
        /// <summary>
        /// LightningChart
        /// </summary>
        private LightningChart _chart;

        /// <summary>
        /// OnLoadedCommandDef
        /// </summary>
        /// <value>
        /// OnLoadedCommandDef Command for the chart.
        /// </value>
        public ICommand OnLoadedCommandDef { get; set; }

        #endregion

        #region Events

        public event EventHandler<string> ChartMessageHandler;

        #endregion

        public PowerSpectralDensityViewModel()
        {
            // The command expects the control itself as its parameter, and it is the only path
            // here that creates the chart.
            OnLoadedCommandDef = new RelayCommand<PowerSpectralDensityControl>(OnLoadedCommand);
            _lastLoadedXAxesValues = new double[0];
            _lastLoadedYAxesValues = new double[0];
        }

        /// <summary>
        /// The helper turns the chart message into text; messages it maps to null are dropped
        /// rather than forwarded.
        /// </summary>
        private void _chartMessageHandler(ChartMessageInfo info)
        {
            string messageText = LightningChartHelper.GetChartMessageText(info);

            if (messageText != null)
            {
                ChartMessageHandler?.Invoke(this, messageText);
            }
        }
        /// <summary>
        /// Only the first call takes effect: _control stays set until Dispose, so repeated loads
        /// neither rebuild the chart nor move it into a second control.
        /// </summary>
        public void OnLoadedCommand(PowerSpectralDensityControl control)
        {
            if (this._control == null)
            {
                _control = control;
                CreateViewChart();
                UpdateData(_lastLoadedXAxesValues, _lastLoadedYAxesValues);
            }
        }

        /// <summary>
        /// Requires _control, since the finished chart replaces whatever is in the control's chart
        /// panel. All settings sit between BeginUpdate and EndUpdate so the chart redraws once at
        /// the end.
        /// </summary>
        private void CreateViewChart()
        {
            _chart?.Dispose();
            _chart = new LightningChart();
            _chart.ChartMessage += _chartMessageHandler;

            _chart.BeginUpdate();

            // Title
            _chart.Title.Visible = false;

            // Enable wheel zooming feature.
            _chart.ViewXY.ZoomPanOptions.WheelZooming = WheelZooming.Horizontal;

            // Allow panning in both directions.
            _chart.ViewXY.ZoomPanOptions.PanDirection = PanDirection.Both;

            // Clamps the X range after every user zoom; see View_Zoomed.
            _chart.ViewXY.Zoomed += View_Zoomed;


            // Frequency will only be in range of 0 Hz to 1000 Hz for this chart so we disable auto scrolling of values. 
            _chart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;
            _chart.ViewXY.XAxes[0].ScrollMode = XAxisScrollMode.None;
            _chart.ViewXY.XAxes[0].Title.Text = "Frequency (Hz)";

            // With Y panning off, dragging moves the view only along X even though both pan
            // directions are allowed.
            _chart.ViewXY.YAxes[0].PanningEnabled = false;
            _chart.ViewXY.YAxes[0].Title.Text = "PSD";
            // default areas for ULF, VLF, LF and HF
            this.AddULFArea();
            // Series land at indices 0 to 3 in this order: on a fresh chart each call finds its
            // slot missing and appends, so the call order fixes the indices that later updates
            // replace.
            this.AddVLFArea();
            this.AddLFArea();
            this.AddHFArea();

            _chart.ViewXY.ZoomToFit();

            _chart.ViewXY.LegendBoxes[0].Position = LegendBoxPositionXY.RightBottom;

            //This will update/refresh the chart.
            _chart.EndUpdate();

            _control.chart.Children.Clear();
            _control.chart.Children.Add(_chart);
        }

        /// <summary>
        /// Each call builds a new styled series from the current ulfValues and places it at
        /// seriesIndex: if the collection has fewer than seriesIndex + 1 entries it is appended,
        /// otherwise the old series at that index is replaced. With four series present and index
        /// 0, the first one is replaced. An empty ULF list gets a single (0, 0) point before the
        /// copy, so this series always has at least one point.
        /// </summary>
        private void AddULFArea(int seriesIndex = 0)
        {
            var area = new AreaSeries(_chart.ViewXY, _chart.ViewXY.XAxes[0], _chart.ViewXY.YAxes[0]);
            area.Fill.Color = Colors.Red;
            area.Fill.GradientFill = GradientFill.Solid;
            area.Fill.GradientDirection = 90;
            area.LineStyle.Color = Colors.White;
            area.LineStyle.Width = 2;
            area.LineStyle.AntiAliasing = LineAntialias.None;
            area.Highlight = Highlight.None;
            area.AllowUserInteraction = false;
            area.Title.Text = "ULF";
            if (!ulfValues.Any())
            {
                ulfValues.Add(new AreaSeriesPoint(0, 0));
            }
            area.AddValues(ulfValues.ToArray());
            if (_chart.ViewXY.AreaSeries.Count < seriesIndex + 1)
            {
                _chart.ViewXY.AreaSeries.Add(area);
            }
            else
            {
                _chart.ViewXY.AreaSeries[seriesIndex] = area;
            }
        }
        /// <summary>
        /// Same placement rule at index 1; unlike ULF, an empty VLF list gives an empty series.
        /// </summary>
        private void AddVLFArea(int seriesIndex = 1)
        {
            var area = new AreaSeries(_chart.ViewXY, _chart.ViewXY.XAxes[0], _chart.ViewXY.YAxes[0]);
            area.Fill.Color = Colors.Orange;
            area.Fill.GradientFill = GradientFill.Solid;
            area.Fill.GradientDirection = 90;
            area.LineStyle.Color = Colors.White;
            area.LineStyle.Width = 2;
            area.LineStyle.AntiAliasing = LineAntialias.None;
            area.Highlight = Highlight.None;
            area.AllowUserInteraction = false;
            area.Title.Text = "VLF";
            area.AddValues(vlfValues.ToArray());
            if (_chart.ViewXY.AreaSeries.Count < seriesIndex + 1)
            {
                _chart.ViewXY.AreaSeries.Add(area);
            }
            else
            {
                _chart.ViewXY.AreaSeries[seriesIndex] = area;
            }
        }
        private void AddLFArea(int seriesIndex = 2)
        {
            var area = new AreaSeries(_chart.ViewXY, _chart.ViewXY.XAxes[0], _chart.ViewXY.YAxes[0]);
            area.Fill.Color = Colors.Yellow;
            area.Fill.GradientFill = GradientFill.Solid;
            area.Fill.GradientDirection = 90;
            area.LineStyle.Color = Colors.White;
            area.LineStyle.Width = 2;
            area.LineStyle.AntiAliasing = LineAntialias.None;
            area.Highlight = Highlight.None;
            area.AllowUserInteraction = false;
            area.Title.Text = "LF";
            area.AddValues(lfValues.ToArray());
            if (!lfValues.Any())
            {
                lfValues.Add(new AreaSeriesPoint(0, 0));
            }
            if (_chart.ViewXY.AreaSeries.Count < seriesIndex + 1)
            {
                _chart.ViewXY.AreaSeries.Add(area);
            }
            else
            {
                _chart.ViewXY.AreaSeries[seriesIndex] = area;
            }
        }
        private void AddHFArea(int seriesIndex = 3)
        {
            var area = new AreaSeries(_chart.ViewXY, _chart.ViewXY.XAxes[0], _chart.ViewXY.YAxes[0]);
            area.Fill.Color = Colors.LightGreen;
            area.Fill.GradientFill = GradientFill.Solid;
            area.Fill.GradientDirection = 90;
            area.LineStyle.Color = Colors.White;
            area.LineStyle.Width = 2;
            area.LineStyle.AntiAliasing = LineAntialias.None;
            area.Highlight = Highlight.None;
            area.AllowUserInteraction = false;
            area.Title.Text = "HF";
            // Only the HF series gets a Tag, set to its title text.
            area.Tag = area.Title.Text;
            area.AddValues(hfValues.ToArray());
            if (!hfValues.Any())
            {
                hfValues.Add(new AreaSeriesPoint(0, 0));
            }
            if (_chart.ViewXY.AreaSeries.Count < seriesIndex + 1)
            {
                _chart.ViewXY.AreaSeries.Add(area);
            }
            else
            {
                _chart.ViewXY.AreaSeries[seriesIndex] = area;
            }
        }

        /// <summary>
        /// If a chart exists, the band lists are emptied and all four series rebuilt, leaving ULF
        /// with only its (0, 0) point.
        /// </summary>
        public void Reset()
        {
            UpdateData(Array.Empty<double>(), Array.Empty<double>());
        }
        /// <summary>
        /// Stores the arrays first, so they are used on the next load even when no chart exists
        /// yet; in that case nothing is queued. yAxes must be at least as long as xAxes, since each
        /// X is paired with the Y at the same index.
        /// </summary>
        public void UpdateData(double[] xAxes, double[] yAxes)
        {
            _lastLoadedXAxesValues = xAxes;
            _lastLoadedYAxesValues = yAxes;

            _chart?.Dispatcher.InvokeAsync(() =>
            {
                // The chart can be disposed or cleared between queuing and running, so it is
                // checked again on the dispatcher.
                if (_chart == null)
                {
                    return;
                }
                _chart.BeginUpdate();

                ulfValues.Clear();
                vlfValues.Clear();
                hfValues.Clear();
                lfValues.Clear();
                for (int i = 0; i < xAxes.Length; i++)
                {
                    AreaSeriesPoint point = new AreaSeriesPoint
                    {
                        X = xAxes[i],
                        Y = yAxes[i]
                    };
                    // Band limits are inclusive at both ends, so a point exactly on a shared edge
                    // lands in both bands: X = 0.04 goes to VLF and LF, X = 0.1 to LF only, and X
                    // = 0.5 or 0 to none.
                    if (point.X >= 0.0001 && point.X <= 0.003)
                    {
                        ulfValues.Add(point);
                    }
                    if (point.X >= 0.003 && point.X <= 0.04)
                    {
                        vlfValues.Add(point);
                    }
                    if (point.X >= 0.04 && point.X <= 0.15)
                    {
                        lfValues.Add(point);
                    }
                    if (point.X >= 0.15 && point.X <= 0.4)
                    {
                        hfValues.Add(point);
                    }
                }

                // Rebuilding replaces the series at indices 0 to 3 with fresh ones holding the new
                // points; ZoomToFit then rescales the axes to them.
                AddULFArea();
                AddVLFArea();
                AddLFArea();
                AddHFArea();

                _chart.ViewXY.ZoomToFit();

                _chart.EndUpdate();
            });
        }

        /// <summary>
        /// Pulls the X range back into 0 to 1000: a zoom to -50..1200 is reset to 0..1000, while
        /// 0.02..0.5 is left alone. Only the side that crosses a limit changes.
        /// </summary>
        private void View_Zoomed(object sender, ZoomedXYEventArgs e)
        {
            // Watch user zoom to the range which is not available
            ViewXY view = _chart.ViewXY;
            double minX = view.XAxes[0].Minimum;
            double maxX = view.XAxes[0].Maximum;

            double actualMinFrequency = 0;
            double actualMaxFrequency = 1000;
            if (actualMinFrequency > minX || actualMaxFrequency < maxX)
            {
                if (actualMinFrequency > minX) minX = actualMinFrequency;
                if (actualMaxFrequency < maxX) maxX = actualMaxFrequency;
                _chart.BeginUpdate();
                view.XAxes[0].SetRange(minX, maxX);

                _chart.EndUpdate();
            }
        }
        #region Dispose
        /// <summary>
        /// Detaches the zoom handler and passes the chart to LightningChartHelper.DisposeWhenIdle;
        /// the callback clears _chart only if it still refers to the same instance, so a chart
        /// created in the meantime stays referenced. Clearing _control lets a later load command
        /// build a new chart.
        /// </summary>
        public void Dispose()
        {
            // remove event handler for the chart
            if (_chart != null)
            {
                _chart.ViewXY.Zoomed -= View_Zoomed;

                var chart = _chart;
                LightningChartHelper.DisposeWhenIdle(chart, () =>
                {
                    // dispose only if our instance still active
                    if (_chart == chart)
                    {
                        _chart = null;
                    }
                });
            }
            _control = null;
        }
        #endregion Dispose
    }
}
