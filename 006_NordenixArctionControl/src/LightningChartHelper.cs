using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Arction.Wpf.Charting;
using Arction.Wpf.Charting.SeriesXY;
using Arction.Wpf.Charting.Titles;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models;

namespace Nordenix.Arction.Control
{
    /// <summary>
    /// Class LightningChartHelper
    /// </summary>
    public static class LightningChartHelper
    {
        /// <summary>
        /// Guard set to prevent duplicate dispose attempts per chart instance. Because
        /// ConditionalWeakTable is keyed by reference identity (not Equals/HashCode), a chart that
        /// has been disposed (or whose reference was reused elsewhere) won't collide against an
        /// unrelated entry.
        /// </summary>
        private static readonly ConditionalWeakTable<LightningChart, object> _disposeRequested = new ConditionalWeakTable<LightningChart, object>();

        /// <summary>
        /// Disposes the chart on the UI dispatcher.
        /// <para>
        /// Call this from any background thread (e.g. Task.Run) – it schedules the actual Dispose
        /// on the UI thread and returns immediately so the caller is never blocked.
        /// </para>
        /// </summary>
        /// <param name="chart">The chart to dispose.</param>
        /// <param name="afterDispose">Optional callback invoked after the chart is disposed.
        /// Use this instead of awaiting the dispatcher when you need to release an SDK
        /// resource guarded by the chart lifecycle.</param>
        public static void DisposeWhenIdle(this LightningChart chart, Action afterDispose = null)
        {
            // TryAdd fails when the chart was already queued, so a second call returns at once and
            // its afterDispose is never invoked.
            if (chart == null || !_disposeRequested.TryAdd(chart, null))
            {
                return;
            }

            var dispatcher = chart.Dispatcher;

            // After dispatcher shutdown has begun, queued work would never run, so the dispose
            // happens synchronously on the calling thread.
            if (dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                DisposeCore();
                return;
            }

            // Dispatch to UI thread without awaiting – returns immediately to the caller.
            dispatcher.InvokeAsync(DisposeCore, DispatcherPriority.ContextIdle);

            // The local function below is the only dispose path; it runs on the UI thread, or on
            // the caller's thread during shutdown.
            return;

            void DisposeCore()
            {
                try
                {
                    // Dispose the entire chart, this will remove data from memory OpenGL use loads
                    chart.Dispose();
                }
                catch (ObjectDisposedException)
                {
                    // Lightning chart might be already disposed - we are unable to check. Documentation
                    // suggests that this exception is possible.
                    //https://doc.arction.com/lightningchart/net6/DisposeTips.html#net-hanging-when-closing-application
                }

                // This runs even when Dispose threw ObjectDisposedException, so the callback fires
                // once for every chart accepted by the guard.
                afterDispose?.Invoke();
            }
        }

        // RendererDeviceType.Cpu and DPI Scaling GPUPreference (used to be AntialiasingDPIScale)
        // When all render context are done and LightningChart .NET decides it can release the last
        // one it will call the wglDeleteContext which seems to cause hang.
        // The OpenGL context should be disposed implicitly and bundled when the chart is disposed.
        // But since the context if it's not released. Using the CPU rendering although it's slow,
        // therefore we don't need to dispose the OpenGl context. And the GPu preference allows us
        // to render a chart that is not over scaled, which will save memory and rendering
        public static void SetChartDefaultRenderingOptions(this LightningChart chart)
        {
            // These settings take effect only if set before the chart first renders.
            chart.ChartRenderOptions.DeviceType = RendererDeviceType.Cpu;
            chart.ChartRenderOptions.GPUPreference = GPUPreference.DoNotScaleCharts;
        }

        /// <summary>
        /// Lightning charts reports much noise that we are not easily able to determine is a issue
        /// We will filter out <see cref="ChartMessageType.Message"/> related to pixel alignment.
        /// This only impacts logging.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static string GetChartMessageText(this ChartMessageInfo info)
        {
            // Details is used without a null check, so a message with null Details throws here.
            if (info.Details.Contains("pixel alignment", StringComparison.InvariantCultureIgnoreCase))
            {
                return "ChartMessage about pixel alignment.";
            }

            return info.ToString();
        }

        /// <summary>
        /// capture chart 
        /// </summary>
        /// <param name="chart"></param>
        /// <returns></returns>
        public static NFChartCapture NFChartCaptureToByteArray(LightningChart chart)
        {
            int width = 0;
            int height = 0;
            global::Arction.Wpf.Charting.PixelFormat format = default;
            // Makes up to 30 attempts about 100 ms apart, roughly 3 seconds in all, because a
            // chart that has not rendered yet can return width 0 or 1, or throw.
            for (int i = 0; i < 30; i++)
            {
                try
                {
                    var data = chart.CaptureToByteArray(ref width, ref height, ref format);
                    // A width of 1 or less means nothing usable was captured, so the loop retries.
                    if (width > 1)
                    {
                        return new NFChartCapture
                        {
                            Data = data,
                            Width = width,
                            Height = height,
                            Format = format
                        };
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                }
                catch (Exception)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            // The caller gets null, not an exception, when every attempt failed.
            return null;
        }

        /// <summary>
        /// Trigger the chart to update and wait for rendering to complete.
        /// </summary>
        /// <param name="chart">The chart to refresh</param>
        public static void TriggerAndWaitForRendering(LightningChart chart)
        {
            if (chart == null)
                return;

            // Use a lock to synchronize access to the rendered variable
            var renderLock = new object();
            // The lock keeps the flag write on the render thread visible to this polling loop.
            bool rendered = false;

            // The handler is attached before the update is triggered so a render that finishes
            // quickly is not missed.
            LightningChart.AfterRenderingEventHandler onAfterRendering = (sender, e) =>
            {
                lock (renderLock)
                {
                    rendered = true;
                }
            };

            // Attach the event handler
            chart.AfterRendering += onAfterRendering;

            // Trigger the Update
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Necessary to call this twice for some reason.
                chart.BeginUpdate();
                // An empty BeginUpdate/EndUpdate pair forces a redraw. It has to run on the UI
                // thread, so this method blocks there and must not be called from the UI thread.
                chart.EndUpdate();
            });
            bool signaled = false;

            int timePassed = 0;
            // Wait for the rendering to complete
            while (!signaled)
            {
                // Polls every 10 ms and gives up after just over 5 seconds. No result is returned,
                // so a timeout looks the same to the caller as a successful render.
                System.Threading.Thread.Sleep(10); // Wait for 10 milliseconds

                timePassed += 10;

                lock (renderLock)
                {
                    signaled = rendered; // Check if rendering is done
                }
                // Re-triggers the redraw once every second in case the first request did not
                // produce an AfterRendering.
                if (timePassed % 1000 == 0)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        chart.BeginUpdate();
                        chart.EndUpdate();
                    });
                }
                if (timePassed > 5000)
                    break; // Timeout after 5000 ms
            }

            // Unsubscribe from the event to avoid memory leaks
            chart.AfterRendering -= onAfterRendering;

        }

        /// <summary>
        /// This function allows connecting geometry points to specific model data points (sensors) based on closest data point.
        /// If this pattern is going to be reused, it would be wise to extract it from the Arction library and create the generic function.
        /// </summary>
        /// <returns>List of pointIndexes that are closest to every geometryModel point. List index = geometry modelindex,
        /// List value = index of the closest modelpoint.</returns>
        public static Dictionary<int, int> Create3DModelJSONFile(List<PointDouble3D> pointLocations, float[] modelGeometryX, float[] modelGeometryY, float[] modelGeometryZ, string saveFilePath)
        {
            // Keys are geometry indices from 0 to modelGeometryX.Length - 1. The Y and Z arrays
            // must be at least that long. saveFilePath is not used here.
            Dictionary<int, int> ModelGeometryIndexClosestModelPoint = new();
            //2. Find closest points from modelpoints to geometrypoints
            for (int i = 0; i < modelGeometryX.Length; i++) //Loop through geometrypoints to find closest modelpoints.
            {
                //Find closest modelpoint
                int closestPointIndex = 0;
                // If pointLocations is empty, every geometry point maps to index 0.
                double smallestDist = double.MaxValue;
                foreach (var modelPoint in pointLocations)
                {
                    //Compute distance between points
                    double dist = _calcDistance(modelGeometryX[i], modelGeometryY[i], modelGeometryZ[i], modelPoint);
                    // The strict less-than keeps the first of two equally close points.
                    if (dist < smallestDist)
                    {
                        smallestDist = dist;
                        // IndexOf searches the list again for an equal value, so duplicate
                        // locations always resolve to the first one. This also makes the whole
                        // search O(n² · m).
                        closestPointIndex = pointLocations.IndexOf(modelPoint);
                    }
                }
                ModelGeometryIndexClosestModelPoint.Add(i, closestPointIndex);
            }

            return ModelGeometryIndexClosestModelPoint;
        }

        /// <summary>
        /// Return the euclidean distance between a 3D point and a set of coordinates.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private static double _calcDistance(double x, double y, double z, PointDouble3D point)
        {
            return Math.Sqrt((x - point.X) * (x - point.X)
                          + (y - point.Y) * (y - point.Y)
                          + (z - point.Z) * (z - point.Z));
        }

        /// <summary>
        /// Dispose the chart and its area series.
        /// </summary>
        /// <param name="chart">The chart to dispose.</param>
        public static void DisposeHelper(this LightningChart chart)
        {
            if (chart == null)
                return;

            // Each series is disposed before the collection is cleared so its resources are
            // released, not just detached.
            foreach (var areaSeries in chart.ViewXY.AreaSeries)
            {
                areaSeries.Dispose();
            }
            chart.ViewXY.AreaSeries.Clear();

            // Dispose the entire chart, this will remove data from memory
            chart.Dispose();
        }

        /// <summary>
        /// Dispose all AreaSeries in the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        public static void DisposeAreaSeries(this LightningChart chart)
        {
            if (chart == null)
                return;
            foreach (var areaSeries in chart.ViewXY.AreaSeries)
            {
                areaSeries.Dispose();
            }
            chart.ViewXY.AreaSeries.Clear();
        }

        /// <summary>
        /// Dispose all SampleDataSeries in the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        public static void DisposeSampleDataSeries(this LightningChart chart)
        {
            if (chart == null)
                return;
            foreach (var dataSeries in chart.ViewXY.SampleDataSeries)
            {
                dataSeries.Dispose();
            }
            chart.ViewXY.SampleDataSeries.Clear();
        }

        /// <summary>
        /// Dispose all PointLineSeries in the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        public static void DisposePointLineSeries(this LightningChart chart)
        {
            if (chart == null)
                return;
            foreach (var pointLineSeries in chart.ViewXY.PointLineSeries)
            {
                pointLineSeries.Dispose();
            }
            chart.ViewXY.PointLineSeries.Clear();
        }

        /// <summary>
        /// Dispose all IntensityGridSeries in the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        public static void DisposeIntensityGridSeries(this LightningChart chart)
        {
            if (chart == null)
                return;
            foreach (var igSeries in chart.ViewXY.IntensityGridSeries)
            {
                igSeries.Dispose();
            }
            chart.ViewXY.IntensityGridSeries.Clear();
        }

        /// <summary>
        /// Dispose all PolygonSeries in the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        public static void DisposePolygonSeries(this LightningChart chart)
        {
            if (chart == null)
                return;
            foreach (var polygonSeries in chart.ViewXY.PolygonSeries)
            {
                polygonSeries.Dispose();
            }
            chart.ViewXY.PolygonSeries.Clear();
        }

        /// <summary>
        /// Dispose all Annotations in the chart.
        /// </summary>
        /// <param name="chart">The chart.</param>
        public static void DisposeAnnotations(this LightningChart chart)
        {
            if (chart == null)
                return;
            foreach (var annotation in chart.ViewXY.Annotations)
            {
                annotation.Dispose();
            }
            chart.ViewXY.Annotations.Clear();
        }

        private static string _getBandTitleText(MarkerModel marker, Dictionary<int, string> allChannels)
        {
            string title = marker.Name;
            var count = marker.Channels?.Count ?? 0;
            // A marker with no channels, or with every channel selected, shows only its name.
            if (count == 0 || count == allChannels.Count)
                return title;

            // Fewer than 10 channels are listed by name, in allChannels order; channels missing
            // from allChannels are skipped. Larger selections show only a count.
            if (count < 10)
            {
                HashSet<int> channelSet = new(marker.Channels);
                List<string> channelNames = allChannels.Where((KeyValuePair<int, string> x) => channelSet.Contains(x.Key)).Select((KeyValuePair<int, string> x) => x.Value).ToList();
                title = title + " - " + string.Join(", ", channelNames);
            }
            else
            {
                title = $"{title} - {count} channels selected";
            }
            return title;
        }

        /// <summary>
        /// Creates a highlight band to the chart
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="marker"></param>
        /// <param name="yAxis"></param>
        /// <param name="allChannels"></param>
        public static void CreateBand(this LightningChart chart, MarkerModel marker, ChartYAxis yAxis, Dictionary<int, string> allChannels)
        {
            var view = chart.ViewXY;
            var axisY = yAxis;
            double start = marker.Min;
            // MarkerType 0 is treated as a point marker and drawn as a band 0.05 units wide on the
            // X axis, so it stays visible.
            double end = (marker.MarkerType == MarkerType.Event) ? (start + 0.05) : marker.Max;
            System.Windows.Media.Color markersColor = System.Drawing.ColorTranslator.FromHtml(marker.GetOriginalColor()).ToPublicColor();

            // The band always uses the first X axis.
            ChartBand band = new ChartBand(view, view.XAxes[0], axisY, start, end);
            band.AllowUserInteraction = false;
            band.Visible = marker.IsViewSelected;
            // Tag holds the marker Id so that code elsewhere can find the band.
            band.Tag = marker.Id;
            band.Behind = true;
            band.Binding = AxisBinding.XAxis;

            ChartBand chartBand = band;
            chartBand.Fill.Color = markersColor;
            chartBand.Fill.GradientColor = ChartTools.CalcGradient(markersColor, System.Windows.Media.Color.FromArgb(100, 0, 0, 0), 30);
            chartBand.Fill.GradientDirection = 0;

            chartBand.Title.Visible = true;
            chartBand.Title.Font = new WpfFont("Segoe UI", 15.0, true, false);
            chartBand.Title.Text = _getBandTitleText(marker, allChannels);
            chartBand.Title.Angle = 90.0;
            chartBand.Title.Color = System.Windows.Media.Colors.White;
            view.Bands.Add(chartBand);
        }

        /// <summary>
        /// Creates each highlight band to the chart
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="annotations"></param>
        /// <param name="yAxis"></param>
        /// <param name="allChannels"></param>
        public static void CreateBands(this LightningChart chart, IList<MarkerModel> annotations, ChartYAxis yAxis, Dictionary<int, string> allChannels)
        {
            foreach (var annotation in annotations)
            {
                chart.CreateBand(annotation, yAxis, allChannels);
            }
        }

        /// <summary>
        /// Sets save image colors, this dumps it by overwriting the graph background to white.
        /// </summary>
        /// <param name="chart"></param>
        public static void SetSaveImageColors(this LightningChart chart)
        {
            chart.ColorTheme = ColorTheme.LightGray;
            chart.ViewXY.GraphBackground.Color = System.Windows.Media.Colors.White;
            chart.ViewXY.GraphBackground.GradientColor = System.Windows.Media.Colors.White;
            chart.ViewXY.GraphBackground.Style = RectFillStyle.ColorOnly;
            chart.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
            // Requires at least one legend box, or this indexing throws.
            chart.ViewXY.LegendBoxes[0].Visible = false;
            foreach (var series in chart.ViewXY.SampleDataSeries)
            {
                series.LineStyle.Color = System.Windows.Media.Colors.Black;
            }
        }

        /// <summary>
        /// Save the chart output stream to a Jpeg file.
        /// </summary>
        /// <param name="chart">The target chart.</param>
        /// <param name="width">Image target width</param>
        /// <param name="height">Image target height</param>
        public static void SaveChartOutputStream(this LightningChart chart, string filePath, int width, int height)
        {
            //Scale hack, seems that for high DPI the drawing window is not captured as expected.
            var screenWidthPixels = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            var screenWidthDips = SystemParameters.PrimaryScreenWidth;

            // The pixels per DIP of the primary screen, for example 2560 / 1706.67 = 1.5 at 150%
            // scaling, so 800x600 becomes 1200x900.
            var scaling = screenWidthPixels / screenWidthDips;
            width = (int)(width * scaling);
            height = (int)(height * scaling);

            using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                // Reads from the start of the stream, so its contents must match the scaled width
                // and height laid out as 32bpp rows.
                chart.OutputStream.Seek(0, SeekOrigin.Begin);
                IntPtr ptr = data.Scan0;
                // Now bitmap.Save that memory as a raw copy.

                var captureBuffer = new byte[width * height * 4];
                // Read may return fewer bytes than requested; the remainder of the buffer stays
                // zero.
                chart.OutputStream.Read(captureBuffer, 0, captureBuffer.Length);
                // A single bulk copy assumes Stride equals width * 4, which holds for 32bpp
                // images.
                Marshal.Copy(captureBuffer, 0, ptr, captureBuffer.Length);

                bitmap.UnlockBits(data);
                // JPEG has no alpha channel, so transparency is flattened when the image is saved.
                bitmap.Save(filePath, ImageFormat.Jpeg);
            }

        }
    }
}
