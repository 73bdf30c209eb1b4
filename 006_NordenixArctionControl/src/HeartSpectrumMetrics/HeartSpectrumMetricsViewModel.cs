/*
 * Shows four heart spectrum band powers (ULF, VLF, LF, HF) as horizontal bars in a LightningChart.
 * OnLoadedCommand adopts the first control it receives, builds the chart into that control's
 * normalizedPowerChart panel and draws the bars. FeedData moves new values onto the UI dispatcher
 * and rebuilds every bar. Reset and UpdateMetaData clear _init and rerun Init on the dispatcher,
 * which recreates the chart if it is missing or a rebuild is forced. Chart messages are passed on
 * through ChartMessageHandler, and Dispose detaches the control and leaves the chart to a helper
 * that disposes it when idle.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewPolar;
using Zalbezo.Common.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Nordenix.Arction.Control.HeartSpectrumMetrics
{
    public class HeartSpectrumMetricsViewModel : IDisposable
    {
        private LightningChart _normalizedPowerChart = null;
        private string[] _channelNames = null;
        /// <summary>
        /// Only stored here; Init writes it and Reset passes it back, so a Reset before any Init
        /// passes 0.
        /// </summary>
        private double _samplingFrequency = 0;

        private HeartSpectrumMetricsControl _control = null;

        public ICommand OnLoadedCommandDef { get; set; }

        /// <summary>
        /// Raised only when the helper returns non-null text for a chart message.
        /// </summary>
        public event EventHandler<string> ChartMessageHandler;
        bool _isLoaded = false;
        bool _init = false;

        public HeartSpectrumMetricsViewModel()
        {
            SetDefaultProps();
            OnLoadedCommandDef = new RelayCommand<HeartSpectrumMetricsControl>(OnLoadedCommand);
        }

        //Defines how messages are handled in chart objects.
        private void _chartMessageHandler(ChartMessageInfo info)
        {
            string text = LightningChartHelper.GetChartMessageText(info);
            if (text != null)
            {
                ChartMessageHandler?.Invoke(this, text);
            }
        }

        #region data
        /// <summary>
        /// Latest band powers, written only inside the dispatcher callback in FeedData and read by
        /// UpdateChart.
        /// </summary>
        private double ULF { get; set; }
        private double VLF { get; set; }
        private double LF { get; set; }
        private double HF { get; set; }

        public void FeedData(int index, double[,] data)
        {
            // Reads row 2, columns 3 to 6, in ULF, VLF, LF, HF order; an array smaller than 3×7
            // throws IndexOutOfRangeException.
            double dataULF = data[2, 3];
            double dataVLF = data[2, 4];
            double dataLF = data[2, 5];
            double dataHF = data[2, 6];

            FeedData(index, dataULF, dataVLF, dataLF, dataHF);
        }
        public void FeedData(int index, double dataULF, double dataVLF, double dataLF, double dataHF)
        {
            // Without a running WPF Application the values are dropped and nothing is drawn.
            if (Application.Current == null)
            {
                return;
            }

            // InvokeAsync queues the update on the UI thread and returns without waiting, so the
            // chart changes after this call returns.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                ULF = dataULF;
                VLF = dataVLF;
                LF = dataLF;
                HF = dataHF;

                UpdateChart();
            });
        }

        public void Reset(bool force = false)
        {
            // Clearing _init first keeps Init from returning early.
            _init = false;
            Init(_samplingFrequency, force);
        }
        
        void Init(double dataRate = 250.0, bool force = false)
        {
            // _init is set only inside the queued callback, so calls made before it runs each
            // queue another callback.
            if (_init)
            {
                return;
            }

            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                _samplingFrequency = dataRate;

                // CreateNormalizedPowerChart returns early without a control, so before
                // OnLoadedCommand the chart stays null even here.
                if (_normalizedPowerChart == null || force)
                {
                    CreateNormalizedPowerChart();
                }
                _init = true;
            });
        }


        public void UpdateMetaData()
        {
            try
            {
                _init = false;
                // Re-initialises with a fixed 250 rate and no forced rebuild, so an existing chart
                // is kept.
                Init(250, false);
            }
            catch (Exception)
            {
                System.Diagnostics.Debugger.Break();
                throw;
            }
        }

        /// <summary>
        /// Always unsubscribes first so OnUnloaded is never attached twice; passing true requires
        /// _control to be set.
        /// </summary>
        void InitEventAndDependencies(bool init)
        {
            if (_control != null)
            {
                _control.Unloaded -= OnUnloaded;
            }
            
            if (init)
            {
                _control.Unloaded += OnUnloaded;
            }
        }

        #endregion

        private void SetDefaultProps()
        {
            _channelNames = new List<string>()
            {
                "ULF",
                "VLF",
                "LF",
                "HF"
            }.ToArray();
        }

        public void OnLoadedCommand(HeartSpectrumMetricsControl control)
        {
            // Only the first control is adopted; later loads are ignored until Dispose sets
            // _control back to null.
            if (_control == null)
            {
                _control = control;
                InitEventAndDependencies(true);

                CreateNormalizedPowerChart();
                UpdateChart();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds one BarSeries per channel name, each holding a single value at location i. The
        /// label shows the rounded power, so an LF of 12.3456 appears as "LF (12.35)". Colours are
        /// red, orange, yellow and light green, and any other name would get red with power 0.
        /// </summary>
        private void UpdateChart()
        {
            if (_normalizedPowerChart == null)
            {
                return;
            }

            _normalizedPowerChart.BeginUpdate();

            var barSeriesList = new List<BarSeries>();
            for (int i = 0; i < _channelNames.Length; i++)
            {
                var channelName = _channelNames[i];
                double channelPower = 0;
                var color = Colors.Red;
                if (channelName == "ULF")
                {
                    channelPower = ULF;
                    color = Colors.Red;
                }
                if (channelName == "VLF")
                {
                    channelPower = VLF;
                    color = Colors.Orange;
                }
                if (channelName == "LF")
                {
                    channelPower = LF;
                    color = Colors.Yellow;
                }
                if (channelName == "HF")
                {
                    channelPower = HF;
                    color = Colors.LightGreen;
                }

                var barSeriesValueList = new List<BarSeriesValue>()
                {
                    new BarSeriesValue()
                    {
                        Value = channelPower,
                        Location = i,
                        Text = $"{channelName} ({Math.Round(channelPower, 2)})"
                    }
                };

                var barSeries = new BarSeries(_normalizedPowerChart.ViewXY, 
                    _normalizedPowerChart.ViewXY.XAxes[0], 
                    _normalizedPowerChart.ViewXY.YAxes[0]);

                barSeries.Title.Visible = false;
                barSeries.Fill.Color = color;
                barSeries.Fill.GradientFill = GradientFill.Solid;
                barSeries.LabelStyle.Angle = 0;
                barSeries.LabelStyle.VerticalAlign = BarsTitleVerticalAlign.Middle;
                barSeries.Values = barSeriesValueList.ToArray();

                barSeriesList.Add(barSeries);

            }
            // The old bars are cleared before the new list is added, so each call shows exactly
            // the current set.
            _normalizedPowerChart.ViewXY.BarSeries.Clear();
            _normalizedPowerChart.ViewXY.BarSeries.AddRange(barSeriesList);
            _normalizedPowerChart.EndUpdate();
        }

        private void CreateNormalizedPowerChart()
        {
            // A chart needs both a host control and at least one channel name; otherwise nothing
            // is created.
            if (_control == null
                || _channelNames == null
                || !_channelNames.Any())
            {
                return;
            }

            // Any previous chart is disposed before it is replaced, then the message handler is
            // attached to the new one.
            _normalizedPowerChart?.Dispose();
            _normalizedPowerChart = new LightningChart();
            _normalizedPowerChart.ChartMessage += _chartMessageHandler;
            _normalizedPowerChart.BeginUpdate();

            LightningChartHelper.SetChartDefaultRenderingOptions(_normalizedPowerChart);

            _normalizedPowerChart.Title.Visible = false;
            
            // The value axis is fixed at 0–60, and the hidden X axis does not scroll.
            _normalizedPowerChart.ViewXY.YAxes[0].SetRange(0, 60);
            _normalizedPowerChart.ViewXY.XAxes[0].ScrollMode = XAxisScrollMode.None;
            _normalizedPowerChart.ViewXY.YAxes[0].Title.Text = "Normalized Power";
            _normalizedPowerChart.ViewXY.XAxes[0].Visible = false;

            _normalizedPowerChart.ViewXY.BarViewOptions.Grouping = BarsGrouping.ByIndexFitWidth;
            _normalizedPowerChart.ViewXY.BarViewOptions.BarSpacing = 5;
            _normalizedPowerChart.ViewXY.BarViewOptions.Orientation = BarsOrientation.Horizontal;

            //Legend
            _normalizedPowerChart.ViewXY.LegendBoxes[0].Visible = false;
            _normalizedPowerChart.ViewXY.LegendBoxes[0].Position = LegendBoxPositionXY.RightBottom;
            _normalizedPowerChart.ViewXY.LegendBoxes[0].Offset.SetValues(0, 30);
            _normalizedPowerChart.ViewXY.LegendBoxes[0].Layout = LegendBoxLayout.Flexible;

            _normalizedPowerChart.EndUpdate();

            // The panel is emptied first so it hosts only the new chart.
            _control.normalizedPowerChart.Children.Clear();
            _control.normalizedPowerChart.Children.Add(_normalizedPowerChart);
        }

        public void Dispose()
        {
            InitEventAndDependencies(false);
            _control = null;

            // The helper's callback clears the field only if it still holds this chart, so a chart
            // created in the meantime is not lost.
            var chartToDispose = _normalizedPowerChart;
            LightningChartHelper.DisposeWhenIdle(chartToDispose, () =>
            {
                if (_normalizedPowerChart == chartToDispose)
                {
                    _normalizedPowerChart = null;
                }
            });
        }
    }
}
