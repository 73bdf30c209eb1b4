/*
 * Declares the XY view's dependency properties: many series collections, axes, annotations, bands,
 * cursors, event markers, legend boxes, a map, layout objects and option flags. Most are
 * registered through DependencyProperty.Register with a null or false default and a changed
 * callback that WPF runs when the effective value changes; two keys come from ChartNode.ckvgk
 * instead. The CLR wrappers only forward to GetValue and SetValue, so code, XAML, bindings and
 * styles all meet in one property store. For cloning, CreateInstanceCore supplies a blank ViewXY,
 * and ClonePrivates copies a handful of plain fields from a source view after the base class
 * version has run. RectInfo is a small mutable record of integer bounds, two points, an axis pair,
 * a type and an active flag, with two different reset modes.
 */
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Bands;
using Arction.Wpf.ChartingMVVM.ChartEventMarkers;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.DataStore;
using Arction.Wpf.ChartingMVVM.ExportTools;
using Arction.Wpf.ChartingMVVM.Fills;
using Arction.Wpf.ChartingMVVM.LegendBox;
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.PointLabelStyles;
using Arction.Wpf.ChartingMVVM.Series;
using Arction.Wpf.ChartingMVVM.SeriesXY;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// XY graph view. 
    /// Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Static, so one counter is shared by every ViewXY instance rather than held per view; it
        /// starts at zero.
        /// </summary>
        internal static int d_IdViewXYCount = 0;

        #region Dependency properties

        #region BarViewOptionsProperty

        /// <summary>
        /// Identifies the Chart.BarViewOptions dependency property.
        /// </summary>
        public static readonly DependencyProperty BarViewOptionsProperty =
            DependencyProperty.Register("BarViewOptions", typeof(BarViewOptions), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnBarViewOptionsChanged)));

        #endregion

        #region ZoomPanOptions

        /// <summary>
        /// Identifies the Chart.ZoomPanOptions dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty =
            DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptions), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnZoomPanOptionsChanged)));

        #endregion

        #region YAxes

        /// <summary>
        /// Identifies the Chart.YAxes dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxesProperty =
            DependencyProperty.Register("YAxes", typeof(AxisYCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnYAxesChanged)));

        #endregion

        #region XAxes

        /// <summary>
        /// Identifies the Chart.XAxes dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxesProperty =
            DependencyProperty.Register("XAxes", typeof(AxisXCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnXAxesChanged)));

        #endregion

        #region AnnotationsProperty

        /// <summary>
        /// Identifies the Chart.AnnotationsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty =
            DependencyProperty.Register("Annotations", typeof(AnnotationXYCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnAnnotationsChanged)));

        #endregion

        #region AxisLayout

        /// <summary>
        /// Identifies the Chart.AxisLayout dependency property.
        /// </summary>
        public static readonly DependencyProperty AxisLayoutProperty =
            DependencyProperty.Register("AxisLayout", typeof(AxisLayout), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnAxisLayoutChanged)));

        #endregion

        #region DropOldSeriesDataProperty

        /// <summary>
        /// Identifies the Chart.DropOldSeriesDataProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty DropOldSeriesDataProperty =
            DependencyProperty.Register("DropOldSeriesData", typeof(bool), typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(OnDropOldSeriesDataChanged)));

        #endregion

        #region DropOldEventMarkersProperty

        /// <summary>
        /// Identifies the Chart.DropOldEventMarkersProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty DropOldEventMarkersProperty =
            DependencyProperty.Register("DropOldEventMarkers", typeof(bool), typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(OnDropOldEventMarkersChanged)));

        #endregion

        #region PointLineSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.PointLineSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty PointLineSeriesProperty =
            DependencyProperty.Register("PointLineSeries", typeof(PointLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnPointLineSeriesChanged)));

        #endregion

        #region FreeformPointLineSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.FreeformPointLineSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty FreeformPointLineSeriesProperty =
            DependencyProperty.Register("FreeformPointLineSeries", typeof(FreeformPointLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnFreeformPointLineSeriesChanged)));

        #endregion

        #region SampleDataSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.SampleDataSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty SampleDataSeriesProperty =
            DependencyProperty.Register("SampleDataSeries", typeof(SampleDataSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnSampleDataSeriesChanged)));

        #endregion

        #region SampleDataBlockSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.SampleDataBlockSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty SampleDataBlockSeriesProperty =
            DependencyProperty.Register("SampleDataBlockSeries", typeof(SampleDataBlockSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnSampleDataBlockSeriesChanged)));

        /// <summary>
        /// Gets or sets sampled data block point line series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets sampled data block point line series list. This is a dependency property.")]
        public SampleDataBlockSeriesCollection SampleDataBlockSeries
        {
            // Returns the effective value, so a local value wins over a style setter; with nothing
            // stored it is the registered default null.
            get
            {
                return (SampleDataBlockSeriesCollection)this.GetValue(SampleDataBlockSeriesProperty);
            }
            // XAML and data bindings call SetValue on SampleDataBlockSeriesProperty directly and
            // never pass through this setter, so extra logic placed here would not run for them;
            // the changed callback is the path every kind of write goes through.
            set
            {
                this.SetValue(SampleDataBlockSeriesProperty, value);
            }
        }


        #endregion

        #region LiteLineSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.LiteLineSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty LiteLineSeriesProperty =
            DependencyProperty.Register("LiteLineSeries", typeof(LiteLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnLiteLineSeriesChanged)));

        /// <summary>
        /// Gets or sets lite line series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets lite line series list. This is a dependency property.")]
        public LiteLineSeriesCollection LiteLineSeries
        {
            // The cast from object cannot fail on a non-null value, because registration lets only
            // a LiteLineSeriesCollection be stored; a stored null casts to null.
            get
            {
                return (LiteLineSeriesCollection)this.GetValue(LiteLineSeriesProperty);
            }
            // OnLiteLineSeriesChanged runs only when the effective value changes, so assigning the
            // same collection instance that is already stored raises no callback.
            set
            {
                this.SetValue(LiteLineSeriesProperty, value);
            }
        }


        #endregion

        #region LiteFreeformLineSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.LiteFreeformLineSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty LiteFreeformLineSeriesProperty =
            DependencyProperty.Register("LiteFreeformLineSeries", typeof(LiteFreeformLineSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnLiteFreeformLineSeriesChanged)));

        /// <summary>
        /// Gets or sets lite freeform line series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets lite freeform line series list. This is a dependency property.")]
        public LiteFreeformLineSeriesCollection LiteFreeformLineSeries
        {
            // GetValue checks the calling thread, so reading from a thread that does not own this
            // view throws InvalidOperationException unless the view is frozen.
            get
            {
                return (LiteFreeformLineSeriesCollection)this.GetValue(LiteFreeformLineSeriesProperty);
            }
            // SetValue throws InvalidOperationException when called from a thread other than the
            // owner's, and also when this view is frozen, because a frozen Freezable cannot be
            // changed.
            set
            {
                this.SetValue(LiteFreeformLineSeriesProperty, value);
            }
        }


        #endregion

        #region DigitalLineSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.DigitalLineSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty DigitalLineSeriesProperty =
            ChartNode.ckvgk<DigitalLineSeriesCollection, ViewXY>("DigitalLineSeries", null,
                new PropertyChangedCallback(OnDigitalLineSeriesChanged), null, null);

        /// <summary>
        /// Gets or sets digital line series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets digital line series list. This is a dependency property.")]
        public DigitalLineSeriesCollection DigitalLineSeries
        {
            // The key used here comes from ChartNode.ckvgk rather than
            // DependencyProperty.Register, but reads and writes still go through GetValue and
            // SetValue with that key, exactly like the other series wrappers.
            get
            {
                return (DigitalLineSeriesCollection)this.GetValue(DigitalLineSeriesProperty);
            }
            set
            {
                this.SetValue(DigitalLineSeriesProperty, value);
            }
        }


        #endregion

        #region StockSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.StockSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty StockSeriesProperty =
            DependencyProperty.Register("StockSeries", typeof(StockSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnStockSeriesChanged)));

        /// <summary>
        /// Gets or sets stock data series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets stock data series list. This is a dependency property.")]
        public StockSeriesCollection StockSeries
        {
            get
            {
                return (StockSeriesCollection)this.GetValue(StockSeriesProperty);
            }
            // Assigning null stores a local null, which is not the same as ClearValue: a local
            // null still overrides any value that would come from a style.
            set
            {
                this.SetValue(StockSeriesProperty, value);
            }
        }


        #endregion

        #region LineCollections

        /// <summary>
        /// Identifies the LightningChart.LineCollectionsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty LineCollectionsProperty =
            DependencyProperty.Register("LineCollections", typeof(LineCollectionCollection), typeof(ViewXY),
            new PropertyMetadata(null, new PropertyChangedCallback(OnLineCollectionsChanged)));

        /// <summary>
        /// Gets or sets line segment collection list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets line segment collection list. This is a dependency property.")]
        public LineCollectionCollection LineCollections
        {
            // Uses as rather than a cast; since registration admits only LineCollectionCollection
            // values, both forms give the same result, null included.
            get
            {
                return this.GetValue(LineCollectionsProperty) as LineCollectionCollection;
            }
            // Replacing the collection passes both the previous and the new instance to
            // OnLineCollectionsChanged as OldValue and NewValue of the event arguments.
            set
            {
                this.SetValue(LineCollectionsProperty, value);
            }
        }
        #endregion

        #region IntensityGridSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.IntensityGridSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty IntensityGridSeriesProperty =
            DependencyProperty.Register("IntensityGridSeries", typeof(IntensityGridSeriesCollection), typeof(ViewXY),
            new PropertyMetadata(null, new PropertyChangedCallback(OnIntensityGridSeriesChanged)));

        /// <summary>
        /// Gets or sets list of evenly spaced intensity grid series. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets list of evenly spaced intensity grid series. This is a dependency property.")]
        public IntensityGridSeriesCollection IntensityGridSeries
        {
            // With no value stored this returns the default null, so callers check for null before
            // enumerating the intensity grids.
            get
            {
                return this.GetValue(IntensityGridSeriesProperty) as IntensityGridSeriesCollection;
            }
            set
            {
                this.SetValue(IntensityGridSeriesProperty, value);
            }
        }
        #endregion

        #region IntensityMeshSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.IntensityMeshSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty IntensityMeshSeriesProperty =
            DependencyProperty.Register("IntensityMeshSeries", typeof(IntensityMeshSeriesCollection), typeof(ViewXY),
            new PropertyMetadata(null, new PropertyChangedCallback(OnIntensityMeshSeriesChanged)));

        /// <summary>
        /// Gets or sets list of intensity mesh series. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets list of intensity mesh series. This is a dependency property.")]
        public IntensityMeshSeriesCollection IntensityMeshSeries
        {
            get
            {
                return this.GetValue(IntensityMeshSeriesProperty) as IntensityMeshSeriesCollection;
            }
            // Setting from code writes a local value, which replaces a one-way binding on this
            // property.
            set
            {
                this.SetValue(IntensityMeshSeriesProperty, value);
            }
        }
        #endregion

        #region HighLowSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.HighLowSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty HighLowSeriesProperty =
            DependencyProperty.Register("HighLowSeries", typeof(HighLowSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnHighLowSeriesChanged)));

        /// <summary>
        /// Gets or sets high-low series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets high-low series list. This is a dependency property.")]
        public HighLowSeriesCollection HighLowSeries
        {
            get
            {
                return (HighLowSeriesCollection)this.GetValue(HighLowSeriesProperty);
            }
            set
            {
                this.SetValue(HighLowSeriesProperty, value);
            }
        }


        #endregion

        #region AreaSeriesProperty

        /// <summary>
        /// Identifies the LightningChart.AreaSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty AreaSeriesProperty =
            DependencyProperty.Register("AreaSeries", typeof(AreaSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnAreaSeriesChanged)));

        /// <summary>
        /// Gets or sets area series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets area series list. This is a dependency property.")]
        public AreaSeriesCollection AreaSeries
        {
            // The registered default is null; a non-null result means a collection has been
            // assigned, bound or applied by a style.
            get
            {
                return (AreaSeriesCollection)this.GetValue(AreaSeriesProperty);
            }
            set
            {
                this.SetValue(AreaSeriesProperty, value);
            }
        }


        #endregion

        #region ConstantLinesProperty

        /// <summary>
        /// Identifies the LightningChart.ConstantLines dependency property.
        /// </summary>
        public static readonly DependencyProperty ConstantLinesProperty =
            DependencyProperty.Register("ConstantLines", typeof(ConstantLineCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnConstantLinesChanged)));

        /// <summary>
        /// Gets or sets constant line list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets constant line list. This is a dependency property.")]
        public ConstantLineCollection ConstantLines
        {
            // Registered under the ChartSeries category like the data series, so property grids
            // list constant lines together with them.
            get
            {
                return (ConstantLineCollection)this.GetValue(ConstantLinesProperty);
            }
            set
            {
                this.SetValue(ConstantLinesProperty, value);
            }
        }


        #endregion

        #region Bands

        /// <summary>
        /// Identifies the LightningChart.BandsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty BandsProperty =
            DependencyProperty.Register("Bands", typeof(BandCollection), typeof(ViewXY),
            new PropertyMetadata(null, new PropertyChangedCallback(OnBandsChanged)));

        /// <summary>
        /// Gets or sets Band list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets Band list. This is a dependency property.")]
        public BandCollection Bands
        {
            // Same as form as LineCollections; a direct cast would return the same value because
            // only BandCollection values can be stored.
            get
            {
                return this.GetValue(BandsProperty) as BandCollection;
            }
            set
            {
                this.SetValue(BandsProperty, value);
            }
        }
        #endregion

        #region BarSeries
        /// <summary>
        /// Identifies the LightningChart.BarSeriesProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty BarSeriesProperty =
            DependencyProperty.Register("BarSeries", typeof(BarSeriesCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnBarSeriesChanged)));

        /// <summary>
        /// Gets or sets Bar series list. 
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets Bar series list. This is a dependency property.")]
        public BarSeriesCollection BarSeries
        {
            get
            {
                return (BarSeriesCollection)this.GetValue(BarSeriesProperty);
            }
            set
            {
                this.SetValue(BarSeriesProperty, value);
            }
        }
        #endregion

        #region PolygonSeries

        /// <summary>
        /// Identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty PolygonSeriesProperty =
            DependencyProperty.Register("PolygonSeries", typeof(PolygonSeriesCollection), typeof(ViewXY),
            new PropertyMetadata(null, new PropertyChangedCallback(OnPolygonSeries)));

        /// <summary>
        /// Gets or sets Polygon series list.
        /// This is a dependency property.
        /// </summary>
        [Category("ChartSeries"), Description("Gets or sets Polygon series list. This is a dependency property.")]
        public PolygonSeriesCollection PolygonSeries
        {
            get
            {
                return this.GetValue(PolygonSeriesProperty) as PolygonSeriesCollection;
            }
            // The changed handler for this key is OnPolygonSeries; it runs when the whole
            // collection is replaced, whether through this setter, a binding or a style.
            set
            {
                this.SetValue(PolygonSeriesProperty, value);
            }
        }

        #endregion

        #region LineSeriesCursors

        /// <summary>
        /// Identifies the ChartingMVVM.LineSeriesCursors dependency property.
        /// </summary>
        public static readonly DependencyProperty LineSeriesCursorsProperty =
            DependencyProperty.Register("LineSeriesCursors", typeof(LineSeriesCursorCollection), typeof(ViewXY),
            new PropertyMetadata(null, new PropertyChangedCallback(OnLineSeriesCursors)));

        /// <summary>
        /// Gets or sets LineSeriesCursors. 
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Gets or sets LineSeriesCursors. This is a dependency property.")]
        public LineSeriesCursorCollection LineSeriesCursors
        {
            // The Category and Description attributes on this property only affect how designers
            // and property grids show it; they do not change runtime behaviour.
            get
            {
                return (LineSeriesCursorCollection)this.GetValue(LineSeriesCursorsProperty);
            }
            set
            {
                this.SetValue(LineSeriesCursorsProperty, value);
            }
        }
        #endregion

        #region ChartEventMarkersProperty

        /// <summary>
        /// Identifies the ChartEventMarkers dependency property.
        /// </summary>
        public static readonly DependencyProperty ChartEventMarkersProperty =
            DependencyProperty.Register("ChartEventMarkers", typeof(ChartEventMarkerCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnChartEventMarkersChanged)));

        /// <summary>
        /// Gets or sets chart event markers. 
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Gets or sets chart event markers. This is a dependency property.")]
        public ChartEventMarkerCollection ChartEventMarkers
        {
            get
            {
                return this.GetValue(ChartEventMarkersProperty) as ChartEventMarkerCollection;
            }
            set
            {
                this.SetValue(ChartEventMarkersProperty, value);
            }
        }
        #endregion

        #region MapsProperty

        /// <summary>
        /// Identifies the LightningChart.Maps dependency property.
        /// </summary>
        public static readonly DependencyProperty MapsProperty =
            DependencyProperty.Register("Maps", typeof(Map), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnMapsChanged)));

        /// <summary>
        /// Gets or sets Maps. 
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Gets or sets Maps. This is a dependency property.")]
        [DependsOn("XAxes")]
        [DependsOn("YAxes")]
        public Map Maps
        {
            // The DependsOn attributes for XAxes and YAxes tell XAML tooling that Maps depends on
            // those properties, so they are written before Maps when the view is serialized.
            get
            {
                return (Map)this.GetValue(MapsProperty);
            }
            set
            {
                this.SetValue(MapsProperty, value);
            }
        }


        #endregion

        #region TitlesAutoPlacementProperty

        /// <summary>
        /// Identifies the ViewXY.TitlesAutoPlacement dependency property.
        /// </summary>
        public static readonly DependencyProperty TitlesAutoPlacementProperty =
            DependencyProperty.Register("TitlesAutoPlacement", typeof(AutoLabelLocator), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnTitlesAutoPlacementChanged)));

        /// <summary>
        /// Gets or sets automatic title placement settings. 
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Gets or sets automatic title placement settings. This is a dependency property.")]
        public AutoLabelLocator TitlesAutoPlacement
        {
            // The registered default is null, so callers should not assume automatic title
            // placement settings exist until an AutoLabelLocator is assigned or bound.
            get
            {
                return (AutoLabelLocator)this.GetValue(TitlesAutoPlacementProperty);
            }
            set
            {
                this.SetValue(TitlesAutoPlacementProperty, value);
            }
        }

        #endregion

        #region LegendBoxesProperty

        /// <summary>
        /// Identifies the ViewXY.LegendBoxes dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendBoxesProperty =
            DependencyProperty.Register("LegendBoxes", typeof(LegendBoxXYCollection), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnLegendBoxesChanged)));

        /// <summary>
        /// Gets or sets ViewXY LegendBoxes. 
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Gets or sets ViewXY LegendBoxes. This is a dependency property.")]
        public LegendBoxXYCollection LegendBoxes
        {
            get
            {
                return (LegendBoxXYCollection)this.GetValue(LegendBoxesProperty);
            }
            set
            {
                this.SetValue(LegendBoxesProperty, value);
            }
        }

        #endregion

        #region AutoSpaceLegendBoxesProperty

        /// <summary>
        /// Identifies the ViewXY.AutoSpaceLegendBoxes dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoSpaceLegendBoxesProperty =
            DependencyProperty.Register("AutoSpaceLegendBoxes", typeof(bool), typeof(ViewXY), new PropertyMetadata(false, new PropertyChangedCallback(OnAutoSpaceLegendBoxesChanged)));

        /// <summary>
        /// Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes. 
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Gets or sets if graph margins or space between Segments is automatically calculated due LegendBoxes. This is a dependency property.")]
        public bool AutoSpaceLegendBoxes
        {
            // GetValue returns a boxed bool and the cast unboxes it; the registered default false
            // means a bool is always stored, so the unboxing never meets null.
            get
            {
                return (bool)this.GetValue(AutoSpaceLegendBoxesProperty);
            }
            // The bool is boxed on each write; WPF compares the old and new values and skips
            // OnAutoSpaceLegendBoxesChanged when they are equal, for example false written over
            // false.
            set
            {
                this.SetValue(AutoSpaceLegendBoxesProperty, value);
            }
        }

        #endregion

        #region BorderProperty

        /// <summary>
        /// Identifies the ViewXY.Border dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderProperty =
            DependencyProperty.Register("Border", typeof(ThinBorderXY), typeof(ViewXY), new PropertyMetadata(null, new PropertyChangedCallback(OnBorder)));

        #endregion

        #region UseMultithreadingForBlockSeriesProperty

        /// <summary>
        /// Identifies the ChartingMVVM.UseMultithreadingForBlockSeries dependency property.
        /// </summary>
        public static readonly DependencyProperty UseMultithreadingForBlockSeriesProperty =
            DependencyProperty.Register("UseMultithreadingForBlockSeries", typeof(bool), typeof(ViewXY),
            new PropertyMetadata(false, new PropertyChangedCallback(OnUseMultithreadingForBlockSeries)));

        /// <summary>
        /// Use multithreading for block series types. 
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("Use multithreading for block series types. This is a dependency property.")]
        public bool UseMultithreadingForBlockSeries
        {
            // As with AutoSpaceLegendBoxes, the unboxing cast cannot meet null, because the
            // default false keeps a bool stored at all times.
            get
            {
                return (bool)this.GetValue(UseMultithreadingForBlockSeriesProperty);
            }
            set
            {
                this.SetValue(UseMultithreadingForBlockSeriesProperty, value);
            }
        }
        #endregion

        #region DataCursorProperty

        /// <summary>
        /// Identifies the dependency property.
        /// </summary>
        public static readonly DependencyProperty DataCursorProperty =
            ChartNode.ckvgk<Arction.Wpf.ChartingMVVM.DataCursor.DataCursor, ViewXY>("DataCursor", null,
            new PropertyChangedCallback(OnDataCursorChanged), null, null);

        /// <summary>
        /// DataCursor for viewing data at mouse position.
        /// This is a dependency property.
        /// </summary>
        [Category("Chart"), Description("DataCursor for viewing data at mouse position. This is a dependency property.")]
        public Arction.Wpf.ChartingMVVM.DataCursor.DataCursor DataCursor
        {
            // The fully qualified type name is needed because, inside this namespace, the simple
            // name DataCursor binds to the namespace Arction.Wpf.ChartingMVVM.DataCursor before
            // any imported type.
            get
            {
                return (Arction.Wpf.ChartingMVVM.DataCursor.DataCursor)this.GetValue(DataCursorProperty);
            }
            set
            {
                this.SetValue(DataCursorProperty, value);
            }
        }

        #endregion

        #endregion

        #region Clone

        /// <summary>
        /// Freezable cloning asks this method for a blank instance of the right type, into which
        /// the dependency property values are then copied; returning new ViewXY() makes clones
        /// ViewXY instances.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ViewXY();
        }

        /// <summary>
        /// Copies ordinary fields from the source view onto this one; they sit outside the
        /// dependency property store, so copying property values does not reach them.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // The base class copies first, so the state it owns is in place before this class's
            // own fields are copied.
            base.ClonePrivates(sourceFreezable);

            // The as-cast gives null for a source of any other type, and the field reads that
            // follow would then throw NullReferenceException.
            ViewXY sourcechart2D = sourceFreezable as ViewXY;

            // These are plain assignments: a value-type field gets its own copy, while a
            // reference-type field leaves the source and the clone pointing at the same object.
            this.xmigt = sourcechart2D.xmigt;
            // The visible-series count is carried over as it stands, not recounted from the cloned
            // series.
            this.m_iCountVisibleSeries = sourcechart2D.m_iCountVisibleSeries;
            this.xmigu = sourcechart2D.xmigu;
            // Both previous timer-round axis counts are copied, so the clone starts with the same
            // stored counts for the X and Y axes as its source.
            this.m_iPreviousTimerRoundXAxisCount = sourcechart2D.m_iPreviousTimerRoundXAxisCount;
            this.m_iPreviousTimerRoundYAxisCount = sourcechart2D.m_iPreviousTimerRoundYAxisCount;
        }

        #endregion

        /// <summary>
        /// Resets only the four bounds and InfoType of xmiga; unlike RectInfo.Clear, it leaves
        /// every other member of xmiga as it was.
        /// </summary>
        private void ResetRectInfo()
        {
            // The chained assignment sets Bottom, Right, Top and Left to 0 in one statement; xmiga
            // must be non-null when this runs.
            xmiga.Left = xmiga.Top = xmiga.Right = xmiga.Bottom = 0;
            // grtxw is the same InfoType value that RectInfo.Clear restores.
            xmiga.InfoType = RectInfoType.grtxw;
        }

        /// <summary>
        /// A mutable class with public fields, so instances are shared by reference and changed in
        /// place; copying a reference does not copy the rectangle.
        /// </summary>
        internal class RectInfo
        {
            /// <summary>
            /// Left, Top, Right and Bottom are ints, and ResetBounds and Clear give them two
            /// different empty states: inverted extremes or all zero.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
            /// <summary>
            /// Clear zeroes the X and Y members of both points, leaving each at (0, 0).
            /// </summary>
            public PointFloat StartPoint, EndPoint;
            /// <summary>
            /// Clear sets both axes to null, so a cleared record no longer keeps those axis objects
            /// reachable through itself.
            /// </summary>
            public AxisY YAxis;
            public AxisX XAxis;
            /// <summary>
            /// After construction this holds the enum's zero value, which need not be grtxw, the
            /// value that Clear assigns.
            /// </summary>
            public RectInfoType InfoType;
            /// <summary>
            /// Starts false, and only Clear, among the methods here, sets it back to false.
            /// </summary>
            public bool IsActive;

            /// <summary>
            /// Leaves every field at its language default: zero bounds, null axes, default points,
            /// IsActive false.
            /// </summary>
            public RectInfo() { }

            /// <summary>
            /// Sets an empty-box sentinel in which Left &gt; Right and Top &gt; Bottom until points
            /// are added. If the box is then grown by taking Math.Min and Math.Max over points, the
            /// first point, say (10, 20), gives Left = Right = 10 and Top = Bottom = 20.
            /// </summary>
            internal void ResetBounds()
            {
                // While the bounds are reset, Right - Left is Int32.MinValue - Int32.MaxValue; in
                // unchecked arithmetic this wraps to 1, and in checked arithmetic it throws
                // OverflowException.
                this.Left = this.Top = Int32.MaxValue;
                this.Right = this.Bottom = Int32.MinValue;
            }

            /// <summary>
            /// Performs a full reset to zero, null, grtxw and false, unlike ResetBounds, which
            /// moves only the four bounds to their extremes and leaves everything else alone.
            /// </summary>
            internal void Clear()
            {
                Left = 0;
                Top = 0;
                Right = 0;
                Bottom = 0;

                StartPoint.X = 0;
                StartPoint.Y = 0;
                EndPoint.X = 0;
                EndPoint.Y = 0;
                YAxis = null;
                XAxis = null;
                InfoType = RectInfoType.grtxw;
                IsActive = false;
            }
        }
    }
}
