/*
 * Draws a fixed-scale chart of a head outline with one bubble per channel, then recolors and
 * relabels those bubbles from incoming values. The control's loaded command hands over the
 * control; CreateChart then builds the head series first and the channel series second, so the
 * channel bubbles sit at series index 1 in the same order as the channel list.
 * UpdateChannelValues, SetBubblesColor and SetAllBubblesColor change marker colors and labels in
 * place. DrawLine and RemoveLine add or remove arrow annotations that are matched by channel
 * coordinates. Dispose detaches the chart and frees it once the chart is idle.
 */
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.Annotations;
using Arction.Wpf.Charting.Axes;
using Arction.Wpf.Charting.EventMarkers;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Arction.Wpf.Charting.Views.ViewXY;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.CoreUtils.QCheck;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Nordenix.Arction.Control.QCheck
{
    public class QCheckControlViewModel : BaseViewModel
    {
        private QCheckControl _control;
        private LightningChart _chart;
        /// <summary>
        /// Holds each channel's position and label. Its order matches the order of the markers in
        /// _channelsFreeformPointLineSeries and the order of the values passed to
        /// UpdateChannelValues.
        /// </summary>
        public readonly List<QCheckChannel> _channels;
        /// <summary>
        /// Holds one marker per channel, in _channels order. Each CreateChart call replaces it.
        /// </summary>
        private FreeformPointLineSeries _channelsFreeformPointLineSeries;
        public ICommand OnLoadedCommandDef { get; set; }
        public bool IsQCheckDevice { get; set; }
        /// <summary>
        /// When true, AddChannelBubles adds a white text label 12 axis units to the right of each
        /// channel bubble.
        /// </summary>
        public bool _createAnnotations { get; }
        /// <summary>
        /// When false, only the first OnLoadedCommand builds a chart. When true, every call builds
        /// a new one.
        /// </summary>
        public bool _reAddChartToControl { get; }
        public event EventHandler OnLoadedEvent;
        /// <summary>
        /// Raised only when the helper turns a chart message into non-null text.
        /// </summary>
        public event EventHandler<string> ChartMessageHandler;

        public QCheckControlViewModel(List<QCheckChannel> qCheckChannels, bool isQCheckDevice, bool createAnnotations, bool reAddChartToControl)
        {
            _channels = qCheckChannels;
            IsQCheckDevice = isQCheckDevice;
            _createAnnotations = createAnnotations;
            _reAddChartToControl = reAddChartToControl;
            // The loaded command receives the QCheckControl as its parameter, so the chart is
            // built only once the control exists.
            OnLoadedCommandDef = new RelayCommand<QCheckControl>(OnLoadedCommand);
            _chart = null;

        }

        /// <summary>
        /// Subscribed to the chart's ChartMessage event in CreateChart, so every chart this
        /// view-model creates reports through it.
        /// </summary>
        private void _chartMessageHandler(ChartMessageInfo info)
        {
            string consoleText = LightningChartHelper.GetChartMessageText(info);
            if(consoleText != null)
            {
                ChartMessageHandler?.Invoke(this, consoleText);
            }
        }

        /// <summary>
        /// Checks red first, so a value at or above both thresholds is red. With red 80 and yellow
        /// 40: a value of 80 gives red, 50 gives yellow and 10 gives green. If red is set below
        /// yellow, any value at or above red is red, so yellow never shows.
        /// </summary>
        public Color GetBubleColor(double red, double yellow, double value)
        {
            if (value >= red)
            {
                return Colors.Red;
            }
            else if (value >= yellow)
            {
                return Colors.Yellow;
            }
            else { return Colors.Green; }
        }

        /// <summary>
        /// values[i] belongs to channel i. Nothing changes when the list length differs from the
        /// channel count, or when either threshold is exactly zero.
        /// </summary>
        public void UpdateChannelValues(List<double> values, double red, double yellow)
        {
            if ((_channels != null && values.Count != _channels.Count) || red == 0 || yellow == 0)
            {
                return;
            }

            // The update runs asynchronously on the chart's dispatcher, so callers can use any
            // thread. The lambda captures the values list itself, so changes made to the list
            // before the callback runs are seen. Nothing runs while no chart exists.
            _chart?.Dispatcher?.InvokeAsync(() =>
            {
                // BeginUpdate and EndUpdate group every marker change in this loop into one update
                // of the chart.
                _chart.BeginUpdate();
                var seriesEventMarkers = _channelsFreeformPointLineSeries.SeriesEventMarkers;
                for (int i = 0; i < values.Count; i++)
                {
                    var value = values[i];
                    var color = GetBubleColor(red, yellow, value);
                    // The cast truncates toward zero, so 12.9 is shown as "12" and -3.7 as "-3".
                    string text = ((int)value).ToString();

                    // This index lookup relies on AddChannelBubles having added the markers in
                    // _channels order.
                    SeriesEventMarker ev = seriesEventMarkers[i];
                    if (!IsQCheckDevice)
                    {
                        // The label test is exact and case-sensitive. On non-QCheck devices, these
                        // two channels always show dark gray with "-", whatever their value.
                        if (_channels[i].Label == "GND" || _channels[i].Label == "Ref2")
                        {
                            color = Colors.DarkGray;
                            text = "-";
                        }
                    }
                    ev.Symbol.BorderColor = color;
                    ev.Symbol.Color1 = color;
                    ev.Label.Text = text;
                }
                _chart.EndUpdate();

            });
        }

        public void OnLoadedCommand(QCheckControl control)
        {
            // With re-adding off, a control that has already been set means the chart already
            // exists, so later loads keep it.
            if (_control != null && !_reAddChartToControl)
            {
                //gridChart has already been loaded, no need to do it agein!
                return;
            }
            // _control is set before CreateChart, so the removal inside CreateChart works on this
            // newly passed control's grid.
            _control = control;
            CreateChart();
            if (_chart != null)
            {
                _control.gridChart.Children.Add(_chart);
            }
            // Raised even when no chart ends up in the grid.
            OnLoadedEvent?.Invoke(this, EventArgs.Empty);
        }

        public QCheckControl GetControl()
        {
            return _control;
        }

        #region Chart

        /// <summary>
        /// The order is fixed. AddMainBubble clears the view's series and adds the head series at
        /// index 0. AddChannelBubles then adds the channel series at index 1, which
        /// SetAllBubblesColor relies on.
        /// </summary>
        private void CreateChart()
        {
            // Any previous chart is handed over for disposal when idle before a new one is created,
            // so the view-model holds only one chart instance.
            if (_chart != null)
            {
                // This removes the old chart from the grid of whichever control is in _control at
                // this moment.
                _control?.gridChart.Children.Remove(_chart);
                _chart.DisposeWhenIdle();
            }
            _chart = new LightningChart();
            _chart.ChartMessage += _chartMessageHandler;
            _chart.BeginUpdate();
            LightningChartHelper.SetChartDefaultRenderingOptions(_chart);
            _chart.Title.Visible = false;
            var view = _chart.ViewXY;
            view.LegendBoxes[0].Visible = false;
            view.XAxes[0].ValueType = AxisValueType.Number;
            view.XAxes[0].ScrollMode = XAxisScrollMode.None;
            view.XAxes[0].AllowScaling = false;
            view.XAxes[0].AllowScrolling = false;
            // The axes are fixed at X from -120 to 120 and Y from -160 to 160. They are hidden and
            // allow no zooming, panning or scaling, so channel X and Y values are drawn in this
            // unchanging space.
            view.XAxes[0].SetRange(-120, 120);
            view.XAxes[0].AllowUserInteraction = false;
            view.XAxes[0].AllowSeriesDragDrop = false;
            view.XAxes[0].ZoomingEnabled = false;
            view.XAxes[0].PanningEnabled = false;
            view.XAxes[0].Visible = false;
            view.YAxes[0].SetRange(-160, 160);
            view.YAxes[0].ValueType = AxisValueType.Number;
            view.YAxes[0].PanningEnabled = false;
            view.YAxes[0].ZoomingEnabled = false;
            view.YAxes[0].AllowAutoYFit = false;
            view.YAxes[0].AllowUserInteraction = false;
            view.YAxes[0].AllowScaling = false;
            view.YAxes[0].AllowScrolling = false;
            view.YAxes[0].Visible = false;

            AddMainBubble(Colors.Goldenrod, view);
            AddChannelBubles();
            _chart.EndUpdate();
        }

        /// <summary>
        /// Builds its own aqua series with a single bubble and a white "GND" text placed 15 X units
        /// to the right of the bubble. The series is added to the view after its annotation.
        /// </summary>
        private void AddGNDBuble(QCheckChannel qCheckChannel)
        {
            var color = Colors.Aqua;
            var view = _chart.ViewXY;
            var freeformPointLineSeries = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0]);
            freeformPointLineSeries.PointStyle.Color1 = color;
            freeformPointLineSeries.PointStyle.GradientFill = GradientFillPoint.None;
            freeformPointLineSeries.PointsVisible = true;
            freeformPointLineSeries.LineVisible = false;
            freeformPointLineSeries.PointStyle.BorderWidth = 1;
            freeformPointLineSeries.PointStyle.BorderColor = color;
            freeformPointLineSeries.Title.Visible = false;
            freeformPointLineSeries.ShowInLegendBox = false;
            CreateBubble(qCheckChannel.X, qCheckChannel.Y, color, qCheckChannel.Label, freeformPointLineSeries);
            var annotationLabelsGND = new AnnotationXY(_chart.ViewXY, _chart.ViewXY.XAxes[0], _chart.ViewXY.YAxes[0])
            {
                Style = AnnotationStyle.Arrow,
                LocationCoordinateSystem = CoordinateSystem.XAxisValue_YAxisValue,
                Text = "GND"
            };
            annotationLabelsGND.TargetAxisValues.X = qCheckChannel.X;
            annotationLabelsGND.TargetAxisValues.Y = qCheckChannel.Y;
            annotationLabelsGND.LocationAxisValues.X = qCheckChannel.X + 15;
            annotationLabelsGND.LocationAxisValues.Y = qCheckChannel.Y;
            annotationLabelsGND.AllowUserInteraction = false;
            annotationLabelsGND.AllowAnchorAdjust = false;
            annotationLabelsGND.ArrowLineStyle.Color = Colors.Transparent;
            annotationLabelsGND.TextStyle.Color = Colors.White;
            _chart.ViewXY.Annotations.Add(annotationLabelsGND);
            view.FreeformPointLineSeries.Add(freeformPointLineSeries);

        }

        /// <summary>
        /// Builds an aqua bubble on a new series and adds a white "REF2" text 15 X units to the
        /// right of the channel position.
        /// </summary>
        private void AddRef2Buble(QCheckChannel qCheckChannel)
        {
            var color = Colors.Aqua;
            var view = _chart.ViewXY;
            var freeformPointLineSeries = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0]);
            freeformPointLineSeries.PointStyle.Color1 = color;
            freeformPointLineSeries.PointStyle.GradientFill = GradientFillPoint.None;
            freeformPointLineSeries.PointsVisible = true;
            freeformPointLineSeries.LineVisible = false;
            freeformPointLineSeries.PointStyle.BorderWidth = 1;
            freeformPointLineSeries.PointStyle.BorderColor = color;
            freeformPointLineSeries.Title.Visible = false;
            freeformPointLineSeries.ShowInLegendBox = false;
            CreateBubble(qCheckChannel.X, qCheckChannel.Y, Colors.Aqua, qCheckChannel.Label,
                freeformPointLineSeries);

            var annotation = new AnnotationXY(_chart.ViewXY,
                _chart.ViewXY.XAxes[0], _chart.ViewXY.YAxes[0])
            {
                Style = AnnotationStyle.Arrow,
                LocationCoordinateSystem = CoordinateSystem.XAxisValue_YAxisValue,
                Text = "REF2"
            };
            annotation.TargetAxisValues.X = qCheckChannel.X;
            annotation.TargetAxisValues.Y = qCheckChannel.Y;
            annotation.LocationAxisValues.X = qCheckChannel.X + 15;
            annotation.LocationAxisValues.Y = qCheckChannel.Y;
            annotation.AllowUserInteraction = false;
            annotation.AllowAnchorAdjust = false;
            annotation.ArrowLineStyle.Color = Colors.Transparent;
            annotation.TextStyle.Color = Colors.White;
            _chart.ViewXY.Annotations.Add(annotation);
        }

        private void AddChannelBubles()
        {
            var color = Colors.DodgerBlue;
            var view = _chart.ViewXY;
            _channelsFreeformPointLineSeries = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0]);
            _channelsFreeformPointLineSeries.PointStyle.Color1 = color;
            _channelsFreeformPointLineSeries.PointStyle.GradientFill = GradientFillPoint.None;
            _channelsFreeformPointLineSeries.PointsVisible = true;
            _channelsFreeformPointLineSeries.LineVisible = false;
            _channelsFreeformPointLineSeries.PointStyle.BorderWidth = 1;
            _channelsFreeformPointLineSeries.PointStyle.BorderColor = color;
            _channelsFreeformPointLineSeries.Title.Visible = false;
            _channelsFreeformPointLineSeries.ShowInLegendBox = false;
            // Each channel gets one marker on the shared series, in list order, which gives the
            // index mapping used by UpdateChannelValues.
            foreach (var qCheckChannel in _channels)
            {
                CreateBubble(qCheckChannel.X, qCheckChannel.Y, color, qCheckChannel.Label, _channelsFreeformPointLineSeries);
                if (_createAnnotations)
                {
                    var annotationLabel1 = new AnnotationXY(_chart.ViewXY,
                    _chart.ViewXY.XAxes[0], _chart.ViewXY.YAxes[0])
                    {
                        Style = AnnotationStyle.Arrow,
                        LocationCoordinateSystem = CoordinateSystem.XAxisValue_YAxisValue,
                        Text = qCheckChannel.Label,
                        Tag = qCheckChannel.Label
                    };
                    annotationLabel1.TargetAxisValues.X = qCheckChannel.X;
                    annotationLabel1.TargetAxisValues.Y = qCheckChannel.Y;
                    // The text's location is 12 units right of the bubble, and its target is the
                    // bubble itself. The arrow line is transparent, so only the text shows.
                    annotationLabel1.LocationAxisValues.X = qCheckChannel.X + 12;
                    annotationLabel1.LocationAxisValues.Y = qCheckChannel.Y;
                    annotationLabel1.AllowUserInteraction = false;
                    annotationLabel1.AllowAnchorAdjust = false;
                    annotationLabel1.ArrowLineStyle.Color = Colors.Transparent;
                    annotationLabel1.TextStyle.Color = Colors.White;
                    _chart.ViewXY.Annotations.Add(annotationLabel1);

                }
            }

            view.FreeformPointLineSeries.Add(_channelsFreeformPointLineSeries);
        }

        private void AddMainBubble(Color bubbleColor, ViewXY view)
        {
            // The border mixes the given color toward white. The fill keeps the color's RGB with
            // alpha 150 out of 255, so it is partly see-through.
            Color borderColor = ChartTools.CalcGradient(bubbleColor, Colors.White, 50);
            Color fillColor = System.Windows.Media.Color.FromArgb(150, bubbleColor.R, bubbleColor.G, bubbleColor.B);
            var freeformPointLineSeries = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0]);
            freeformPointLineSeries.PointStyle.Color1 = fillColor;
            freeformPointLineSeries.PointStyle.GradientFill = GradientFillPoint.None;
            freeformPointLineSeries.PointsVisible = true;
            freeformPointLineSeries.LineVisible = false;
            freeformPointLineSeries.PointStyle.BorderWidth = 1;
            freeformPointLineSeries.PointStyle.BorderColor = borderColor;
            freeformPointLineSeries.Title.Visible = false;
            freeformPointLineSeries.ShowInLegendBox = false;

            #region Head
            // Width source: the first channel whose label contains "T3", or failing that "FT9".
            // Its X is truncated to int and passed to the X axis CoordToValue. If neither channel
            // is found, the value stays 0.
            double T3 = 0;
            var channelT3 = _channels.Find(x => x.Label.Contains("T3"));
            if(channelT3 != null)
            {
                view.XAxes[0].CoordToValue((int)channelT3.X, out T3, false, true);
            }
            double FT9 = 0;
            var channelFT9 = _channels.Find(x => x.Label.Contains("FT9"));
            if (channelFT9 != null)
            {
                view.XAxes[0].CoordToValue((int)channelFT9.X, out FT9, false, true);
            }  

            // Height source works the same way, using the Y of the first label containing "Fp1",
            // or failing that "Fpz". It still goes through the X axis.
            double Fp1 = 0;
            var channelFp1 = _channels.Find(x => x.Label.Contains("Fp1"));
            if (channelFp1 != null)
            {
                view.XAxes[0].CoordToValue((int)channelFp1.Y, out Fp1, false, true);
            }
            double Fpz = 0;
            var channelFpz = _channels.Find(x => x.Label.Contains("Fpz"));
            if (channelFpz != null)
            {
                view.XAxes[0].CoordToValue((int)channelFpz.Y, out Fpz, false, true);
            }

            SeriesEventMarker headC = new SeriesEventMarker(freeformPointLineSeries)
            {
                XValue = 0,
                YValue = 0
            };

            // Bounds gives physical pixels and PrimaryScreenWidth gives device-independent units,
            // so unit is the display scale factor. For example, 3840 divided by 1920 gives 2.
            var widthR = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            var widthL = System.Windows.SystemParameters.PrimaryScreenWidth;

            var unit = widthR / widthL;
            // Width = |T3 value × 1.75| × unit, falling back to FT9. Height = |Fp1 value × 2.5| ×
            // unit, falling back to Fpz. For example, a value of 40 at unit 1 gives a width of 70.
            headC.Symbol.Width = Math.Abs(channelT3 == null ? FT9 * 1.75 : T3 * 1.75) * unit;
            headC.Symbol.Height = Math.Abs(channelFp1 == null ? Fpz * 2.5 : Fp1 * 2.5) * unit;
            headC.Symbol.Shape = SeriesMarkerPointShape.Ellipse;
            headC.Symbol.BorderWidth = 1.5;
            headC.Symbol.BorderColor = borderColor;
            headC.Symbol.Color1 = fillColor;
            headC.Symbol.GradientFill = GradientFillPoint.None;
            headC.Label.VerticalAlign = AlignmentVertical.Bottom;
            headC.Label.HorizontalAlign = AlignmentHorizontal.Center;
            headC.Label.Visible = false;
            headC.Symbol.Antialiasing = true;
            headC.AllowUserInteraction = false;
            freeformPointLineSeries.SeriesEventMarkers.Add(headC);
            #endregion

            #region Ears
            // The brace marker sits 22 units above the Fp1 channel, so Fp1.Y of 90 puts it at 112.
            // It is at a fixed 115.8 when no label contains "Fp1".
            SeriesEventMarker ears = new SeriesEventMarker(freeformPointLineSeries)
            {
                XValue = 0,
                YValue = channelFp1 != null ? channelFp1.Y + 22 : 115.8
            };
            ears.Symbol.Width = 70;
            ears.Symbol.Height = 30;
            ears.HorizontalPosition
                   = SeriesEventMarkerHorizontalPosition.Center;
            ears.VerticalPosition = SeriesEventMarkerVerticalPosition.Center;
            ears.Symbol.Shape = SeriesMarkerPointShape.LeftBrace;
            ears.Symbol.BorderWidth = 1.5;
            ears.Symbol.BorderColor = borderColor;
            ears.Symbol.Color1 = fillColor;
            ears.Symbol.GradientFill = GradientFillPoint.None;
            ears.Label.VerticalAlign = AlignmentVertical.Bottom;
            ears.Label.HorizontalAlign = AlignmentHorizontal.Center;
            ears.Label.Visible = false;
            ears.Symbol.Antialiasing = true;
            ears.AllowUserInteraction = false;
            freeformPointLineSeries.SeriesEventMarkers.Add(ears);
            #endregion

            // Clearing here ensures the head series ends up at index 0 of the view's series.
            view.FreeformPointLineSeries.Clear();

            view.FreeformPointLineSeries.Add(freeformPointLineSeries);
        }

        /// <summary>
        /// Adds one 30 by 30 ellipse marker to the given series. The channel label is written to
        /// both the marker's label text and its Tag. The series itself is not added to the view
        /// here.
        /// </summary>
        public void CreateBubble(double x, double y, Color bubbleColor, string label, FreeformPointLineSeries freeformPointLineSeries)
        {
            Color borderColor = ChartTools.CalcGradient(bubbleColor, Colors.White, 50);
            Color fillColor = System.Windows.Media.Color.FromArgb(150, bubbleColor.R, bubbleColor.G, bubbleColor.B);
            var eventMarker = new SeriesEventMarker(freeformPointLineSeries)
            {
                XValue = x,
                YValue = y
            };
            eventMarker.Symbol.Width = 30;
            eventMarker.Symbol.Height = 30;
            eventMarker.HorizontalPosition
                   = SeriesEventMarkerHorizontalPosition.Center;
            eventMarker.VerticalPosition = SeriesEventMarkerVerticalPosition.Center;
            eventMarker.Symbol.Shape = SeriesMarkerPointShape.Ellipse;
            eventMarker.Symbol.BorderWidth = 1.5;
            eventMarker.Symbol.BorderColor = borderColor;
            eventMarker.Symbol.Color1 = fillColor;
            eventMarker.Symbol.GradientFill = GradientFillPoint.None;
            eventMarker.Label.VerticalAlign = AlignmentVertical.Bottom;
            eventMarker.Label.HorizontalAlign = AlignmentHorizontal.Center;
            // SetBubblesColor matches on this label text. UpdateChannelValues later replaces it
            // with the value text, while Tag keeps the label.
            eventMarker.Label.Visible = true;
            eventMarker.Label.Text = label;
            eventMarker.Label.Color = Colors.Black;
            eventMarker.Symbol.Antialiasing = true;
            eventMarker.AllowUserInteraction = false;
            eventMarker.Tag = label;
            freeformPointLineSeries.SeriesEventMarkers.Add(eventMarker);
        }

        public void Dispose()
        {
            // Clear removes every child of the grid, not only the chart.
            _control?.gridChart.Children.Clear();
            // The current chart is captured so the deferred callback clears _chart only if no
            // newer chart has replaced it in the meantime. The grid is emptied first, so the chart
            // is detached from the control before it is disposed. If OnLoadedCommand has not set
            // _control yet, there is no grid to empty.
            var chart = _chart;
            LightningChartHelper.DisposeWhenIdle(chart, () =>
            {
                if (_chart == chart)
                {
                    _chart = null;
                }
            });
        }

        /// <summary>
        /// Colors the bubble of the given channel name black when selected, otherwise blue
        /// </summary>
        /// <param name="channelName"></param>
        public void SetBubblesColor(string channelName, bool isSelected)
        {
            if (_chart == null)
            {
                return;
            }

            foreach (var series in _chart.ViewXY.FreeformPointLineSeries)
            {
                var marker = series.SeriesEventMarkers.Where(sem => channelName.ToLowerInvariant().Equals(sem.Label.Text.ToLowerInvariant()))
                    .FirstOrDefault();
                if (marker != null) 
                {
                    marker.Symbol.Color1 = (isSelected ? System.Windows.Media.Colors.Black : System.Windows.Media.Colors.DodgerBlue);
                }
                }
            }

        /// <summary>
        /// Colors all channel bubbles black when selected, otherwise blue
        /// </summary>
        public void SetAllBubblesColor(bool isSelected)
        {
            if (_chart == null)
            {
                return;
            }

            var seriesCollection = _chart.ViewXY.FreeformPointLineSeries;
            if (seriesCollection == null || seriesCollection.Count < 2)
            {
                return;
            }

            // Index 1 is the channel series because of the order used in CreateChart, so the head
            // markers at index 0 are left unchanged.
            var headframeCollection = seriesCollection[1].SeriesEventMarkers;
            if (headframeCollection == null)
            {
                return;
            }

            foreach (var headFrame in headframeCollection)
            {
                if (headFrame != null)
                {
                    headFrame.Symbol.Color1 = (isSelected ? System.Windows.Media.Colors.Black : System.Windows.Media.Colors.DodgerBlue);
                }
            }
        }

        /// <summary>
        /// Draws a line between the two given elements 
        /// </summary>
        /// <param name="element1"></param>
        /// <param name="element2"></param>
        public void DrawLine(string element1, string element2)
        {
            if(_chart == null)
            {
                return;
            }
            var channel1 = _channels
                    .Where(ch => ch.Label.ToLowerInvariant().Equals(element1.ToLowerInvariant()))
                    .FirstOrDefault();

            var channel2 = _channels
                .Where(ch => ch.Label.ToLowerInvariant().Equals(element2.ToLowerInvariant()))
                .FirstOrDefault();

            if (channel1 == null || channel2 == null)
            {
                return;
            }

            var anotate = new AnnotationXY {
                LocationCoordinateSystem = CoordinateSystem.XAxisValue_YAxisValue,
                AllowUserInteraction = false,
                AllowAnchorAdjust = false,
                TargetAxisValues = new PointDoubleXY(channel1.X, channel1.Y),
                LocationAxisValues = new PointDoubleXY(channel2.X, channel2.Y),
                Text = string.Empty,
                Style = AnnotationStyle.Arrow,
                ArrowStyleBegin = ArrowStyle.None
            };

            _chart.ViewXY.Annotations.Add(anotate);
        }

        /// <summary>
        /// Removes the line between the two given elements
        /// </summary>
        /// <param name="element1"></param>
        /// <param name="element2"></param>
        public void RemoveLine(string element1, string element2)
        {

            if (_chart == null)
            {
                return;
            }

            var channel1 = _channels
                    .Where(ch => ch.Label.ToLowerInvariant().Equals(element1.ToLowerInvariant()))
                    .FirstOrDefault();

            var channel2 = _channels
                .Where(ch => ch.Label.ToLowerInvariant().Equals(element2.ToLowerInvariant()))
                .FirstOrDefault();

            if (channel1 == null || channel2 == null)
            {
                return;
            }

            // Removes every annotation whose target exactly equals channel1's position and whose
            // location exactly equals channel2's position. Argument order matters, so
            // RemoveLine(a, b) leaves a line drawn by DrawLine(b, a) in place.
            _chart.ViewXY.Annotations.RemoveAll(a => a.TargetAxisValues.X == channel1.X &&
                a.TargetAxisValues.Y == channel1.Y &&
                a.LocationAxisValues.X == channel2.X &&
               a.LocationAxisValues.Y == channel2.Y);

        }
        #endregion
    }
}
