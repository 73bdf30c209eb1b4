// Stand-in for Syncfusion.UI.Xaml.Charts (SfChart): a plain chart that holds its series and axes and saves
// itself as an image of what it shows; it plots nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Syncfusion.UI.Xaml.Charts
{
    public class SfChart : Control
    {
        public static readonly DependencyProperty SeriesProperty =
            DependencyProperty.Register(nameof(Series), typeof(ChartSeriesCollection), typeof(SfChart), new PropertyMetadata(null, OnSeriesChanged));
        public static readonly DependencyProperty PrimaryAxisProperty =
            DependencyProperty.Register(nameof(PrimaryAxis), typeof(ChartAxis), typeof(SfChart), new PropertyMetadata(null));
        public static readonly DependencyProperty SecondaryAxisProperty =
            DependencyProperty.Register(nameof(SecondaryAxis), typeof(ChartAxis), typeof(SfChart), new PropertyMetadata(null));

        public SfChart()
        {
            Series = new ChartSeriesCollection();
            // Series written in XAML are the chart's logical children, so that their bindings see its DataContext.
            Series.CollectionChanged += (_, e) => { foreach (ChartSeries s in e.NewItems ?? new List<ChartSeries>()) AddLogicalChild(s); };
        }

        public ChartSeriesCollection Series
        {
            get => (ChartSeriesCollection)GetValue(SeriesProperty);
            set => SetValue(SeriesProperty, value);
        }

        public ChartAxis PrimaryAxis
        {
            get => (ChartAxis)GetValue(PrimaryAxisProperty);
            set => SetValue(PrimaryAxisProperty, value);
        }

        public ChartAxis SecondaryAxis
        {
            get => (ChartAxis)GetValue(SecondaryAxisProperty);
            set => SetValue(SecondaryAxisProperty, value);
        }

        private static void OnSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is ChartSeriesCollection series)
                foreach (var s in series) s.Area = (SfChart)d;
        }

        /// <summary>Called by the views through reflection before saving.</summary>
        private void RenderSeries()
        {
            foreach (var s in Series ?? new ChartSeriesCollection()) s.Area = this;
        }

        /// <summary>Writes what the chart shows, at its rendered size, with the encoder given.</summary>
        public void Save(Stream stream, BitmapEncoder encoder)
        {
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }

        public void Save(string fileName)
        {
            using var stream = File.Create(fileName);
            Save(stream, Path.GetExtension(fileName).ToLowerInvariant() is ".jpg" or ".jpeg" ? new JpegBitmapEncoder() : new PngBitmapEncoder());
        }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries> { }

    /// <summary>A drawn piece of a series; a fast series has one, whose Item is the list of its points.</summary>
    public class ChartSegment
    {
        public object Item { get; set; }
    }

    public abstract class ChartSeries : Control
    {
        /// <summary>
        /// The series is rebuilt only when ItemsSource itself is replaced. Adding or removing items
        /// in an observable collection changes nothing here, while Syncfusion's series follow such
        /// collection changes.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource),
            typeof(IEnumerable), typeof(ChartSeries), new PropertyMetadata(null, (d, _) => ((ChartSeries)d).CreateSegments()));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ObservableCollection<ChartSegment> Segments { get; } = new ObservableCollection<ChartSegment>();
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public double StrokeThickness { get; set; } = 1;
        /// <summary>
        /// This flag has no effect in this stub. Syncfusion uses it to redraw a series when a
        /// property of one of its items changes.
        /// </summary>
        public bool ListenPropertyChange { get; set; } = true;
        public SfChart Area { get; internal set; }

        public virtual void CreateSegments()
        {
            Segments.Clear();
            if (ItemsSource != null) Segments.Add(new ChartSegment { Item = ItemsSource.Cast<object>().ToList() });
        }

        /// <summary>Puts a point at the index of the series' points, replacing the one there or inserted before it.</summary>
        protected void SetIndividualPoint(int index, object obj, bool replace)
        {
            if (Segments.Count == 0) Segments.Add(new ChartSegment { Item = new List<object>() });
            var points = (List<object>)Segments[0].Item;
            if (replace && index < points.Count) points[index] = obj;
            else points.Insert(Math.Min(index, points.Count), obj);
        }

        /// <summary>Asks the chart to show the series' items again.</summary>
        public void UpdateArea() => Area?.InvalidateVisual();
    }

    public class FastLineBitmapSeries : ChartSeries { }

    public class ActualRangeChangedEventArgs : EventArgs
    {
        public object ActualMaximum { get; set; }
        public object VisibleMinimum { get; set; }
        public object VisibleMaximum { get; set; }
    }

    public abstract class ChartAxis : Control
    {
        /// <summary>
        /// Nothing in this stub raises this event. Syncfusion raises it whenever the axis computes
        /// its actual and visible range, so handlers attached here never run.
        /// </summary>
        public event EventHandler<ActualRangeChangedEventArgs> ActualRangeChanged;
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double?), typeof(NumericalAxis), new PropertyMetadata(null));

        public double? Minimum
        {
            get => (double?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double? Maximum
        {
            get => (double?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
    }
}
