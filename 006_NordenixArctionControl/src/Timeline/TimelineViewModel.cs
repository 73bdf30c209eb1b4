namespace Nordenix.Arction.Control.Timeline
{
    using System;
#if NET8_0_OR_GREATER
    using System.Drawing;
    using System.Drawing.Imaging;
#endif
    using System.IO;
    using System.Windows;
    using System.Windows.Input;

    using global::Arction.Wpf.Charting;
    using global::Arction.Wpf.Charting.EventMarkers;
    using global::Arction.Wpf.Charting.SeriesXY;
    using global::Arction.Wpf.Charting.Titles;
    using global::Arction.Wpf.Charting.Views.ViewXY;

    using Zalbezo.Common.ViewModels.Base;

    public class TimelineViewModel : BaseViewModel
    {
        private TimelineControl _control;
        private LightningChart _zoomBarChart;
        private ChartEventMarker knobRight;
        private double _min;
        private double _max;
        private Band _band;
        private readonly System.Windows.Threading.DispatcherTimer timerSelectionChanging;

        private bool _timeSelectionMode;
        private readonly object _lockZoomBarChart;

        private double _lastSendTime;

        #region Public Static Properties
        public ICommand OnLoadedCommandDef { get; set; }

        public event EventHandler<double> TimeSelectedEvent;

        public event EventHandler<string> ChartMessageHandler;
        #endregion Public Static Properties

        public TimelineViewModel()
        {
            _lockZoomBarChart = new object();
            timerSelectionChanging = new System.Windows.Threading.DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 250 ) };
            timerSelectionChanging.Tick += TimerSelectionChangingOnTick;
            OnLoadedCommandDef = new RelayCommand<TimelineControl>(OnLoadedCommand);
        }

        private void _chartMessageHandler( ChartMessageInfo info)
        {
            var message = LightningChartHelper.GetChartMessageText( info);
            if( message != null)
            {
                ChartMessageHandler?.Invoke( this, message);
            }
        }

        private void TimerSelectionChangingOnTick(object sender, EventArgs e)
        {
            timerSelectionChanging.Stop();
            _timeSelectionMode = false;
            TimeSelectedEvent?.Invoke(this, _lastSendTime);
        }

        public  void SetRange( double min, double max)
        {
            _min = min;
            _max = max;
            if( _band != null)
                _band.MaxLimit = max;

            lock( _lockZoomBarChart)
            {
                if (_zoomBarChart == null)
                    return;
                _zoomBarChart.ViewXY.XAxes[0].SetRange(_min,_max);
            }
        }

        public void OnLoadedCommand(TimelineControl control)
        {
            if(_control != null)
                return;
            _control = control;
            lock( _lockZoomBarChart)
            {
                _createZoomBarChart();
            }
        }

        private void _createZoomBarChart()
        {
            if( _control == null)
                return;

            _zoomBarChart?.Dispose();
            _zoomBarChart = new LightningChart { Name = "Zoom" };
            _zoomBarChart.ChartMessage += _chartMessageHandler;
            _zoomBarChart.BeginUpdate();
            LightningChartHelper.SetChartDefaultRenderingOptions(_zoomBarChart);
            _zoomBarChart.ViewXY.Margins = new Thickness(80, 10, 30, 26);
            _zoomBarChart.Title.Align = ChartTitleAlignment.CenterTop;
            _zoomBarChart.Title.Font.Size = 15;
            _zoomBarChart.Title.Visible = false;
            _zoomBarChart.ViewXY.AxisLayout.AutoAdjustMargins = true;

            _zoomBarChart.ViewXY.XAxes[0].ZoomingEnabled = false;
            _zoomBarChart.ViewXY.BeforeZooming -= ViewXYOnBeforeZooming;
            _zoomBarChart.ViewXY.BeforeZooming += ViewXYOnBeforeZooming;

            _zoomBarChart.ViewXY.XAxes[0].ValueType = AxisValueType.Number;
            _zoomBarChart.ViewXY.XAxes[0].Title.Visible = false;
            _zoomBarChart.ViewXY.XAxes[0].AllowUserInteraction = false;
            _zoomBarChart.ViewXY.XAxes[0].SetRange(_min, _max);

            _zoomBarChart.ViewXY.YAxes[0].Visible = false;

            _band = new Band();
            _band.Fill.Color = System.Windows.Media.Color.FromArgb(130,0,255,0);
            _band.Fill.GradientColor = System.Windows.Media.Color.FromArgb(130,0,255,0);
            _band.MinLimit = _min;
            _band.MaxLimit = _max;
            _band.UseLimits = true;

            _band.AllowUserInteraction = false;
            _zoomBarChart.ViewXY.Bands.Add(_band);

            var bitmap = new Bitmap(Path.Combine(Environment.CurrentDirectory, "Content", "arrow.png"));
            knobRight = new ChartEventMarker { VerticalPosition = ChartEventMarkerVerticalPosition.Custom };
            var bms = new MemoryStream();
            bitmap.Save(bms, ImageFormat.Png);
            bms.Position = 0;
            knobRight.Symbol.BitmapImage = System.Windows.Media.Imaging.BitmapFrame.Create(bms, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
            bms.Dispose();
            knobRight.Symbol.BitmapAlphaLevel = 200;
            knobRight.Symbol.BitmapImageTintColor = System.Windows.Media.Color.FromArgb(255, 150, 255, 150);
            knobRight.Highlight = Highlight.Tint;
            knobRight.Symbol.Shape = Shape.LineX;
            knobRight.Symbol.Angle = 180;
            knobRight.Symbol.Width = 20;
            knobRight.Symbol.Height = 75;
            knobRight.Offset.X = 10;
            knobRight.Label.Text = String.Empty;
            knobRight.Label.Shadow.Style = TextShadowStyle.Glow;

            knobRight.DraggedByUser -= KnobMovedByMouse;
            knobRight.DraggedByUser += KnobMovedByMouse;

            knobRight.Label.HorizontalAlign = AlignmentHorizontal.Right;
            _zoomBarChart.ViewXY.ChartEventMarkers.Add(knobRight);

            _zoomBarChart.ViewXY.LegendBoxes[0].Visible = false;
            _control.timelineChart.Children.Clear();
            _control.timelineChart.Children.Add(_zoomBarChart);
            _zoomBarChart.EndUpdate();
        }

        private static string _secondsToElapsedFormat(double second )
        {
            TimeSpan t = TimeSpan.FromSeconds( second );
            string answer = $"{t.Hours:D2}:{t.Minutes:D2}:{t.Seconds:D2}";
            return answer;
        }

        public  void SetBandMax( double max)
        {
            if( _zoomBarChart == null || _timeSelectionMode)
                return;
            _band?.Dispatcher?.InvokeAsync(() =>
            {
                lock (_lockZoomBarChart)
                {
                    if (_zoomBarChart == null || _band == null)
                        return;

                    _zoomBarChart.BeginUpdate();
                    _band.ValueEnd = max;
                    _band.Title.Text = _secondsToElapsedFormat((int) max);
                    _band.Title.Color = System.Windows.Media.Colors.Black;
                    _band.Title.Visible = true;
                    _band.Title.Font.Bold = true;
                    _band.Title.VerticalAlign = AlignmentVertical.Bottom;
                    _band.Title.HorizontalAlign = AlignmentHorizontal.Center;
                    _band.Title.Font.Size = 16;

                    _band.Fill.Color = System.Windows.Media.Color.FromArgb(130,0,255,0);
                    _band.Fill.GradientColor = System.Windows.Media.Color.FromArgb(130,0,255,0);
                    _zoomBarChart.EndUpdate();
                }

            });

            knobRight?.Dispatcher?.InvokeAsync(() =>
            {
                lock( _lockZoomBarChart)
                {
                    if( _zoomBarChart == null)
                        return;
                    _zoomBarChart.BeginUpdate();
                    knobRight.XValue = max;
                    _zoomBarChart.EndUpdate();
                }
            });
        }

        private void KnobMovedByMouse( object sender, MouseEventArgs e)
        {
            timerSelectionChanging.Stop();
            _timeSelectionMode = true;
            lock (_lockZoomBarChart)
            {
                if (_zoomBarChart != null && _zoomBarChart.ViewXY.Bands.Count > 0)
                {
                    _zoomBarChart.BeginUpdate();
                    _band.ValueEnd = ((ChartEventMarker) sender).XValue;
                    _lastSendTime = _band.ValueEnd;
                    _band.Title.Text = _secondsToElapsedFormat( _band.ValueEnd);
                    _band.Fill.Color = System.Windows.Media.Colors.LightGreen;
                    _band.Fill.GradientColor = System.Windows.Media.Colors.LightGreen;
                    ((ChartEventMarker) sender).ResetLocation();
                    _zoomBarChart.EndUpdate();
                }
            }

            timerSelectionChanging.Start();
        }

        private void ViewXYOnBeforeZooming(object sender, global::Arction.Wpf.Charting.Views.ViewXY.BeforeZoomingXYEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (e.XRanges.Count != 1)
                    return;
                var start = e.XRanges[0].NewMin;
                var end = e.XRanges[0].NewMax;
                _zoomBarChart.ViewXY.XAxes[0].Minimum = _min > start ? _min : start;
                _zoomBarChart.ViewXY.XAxes[0].Maximum = _max < end ? _max : end;
            });
        }

        public override void Dispose()
        {
            if( timerSelectionChanging != null)
                timerSelectionChanging.Tick -= TimerSelectionChangingOnTick;
            if (_zoomBarChart != null){
                _zoomBarChart.Dispose();
                _zoomBarChart = null;
            }

            if (knobRight != null) 
                knobRight.DraggedByUser -= KnobMovedByMouse;
        }
    }
}
