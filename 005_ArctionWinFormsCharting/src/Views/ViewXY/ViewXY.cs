using Arction.Core;
using Arction.DirectX;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.RenderingEngine11;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.TypeConverters;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using Arction.WinForms.Charting.Views.ChartExporter;
using MapLine = Arction.WinForms.Charting.Maps.Line;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("XY graph view. Allows super-fast data visualization in XY graph.")]
    public partial class ViewXY : View2D
    {
        // Index relevant only in this process live.
        internal int d_IdViewXY;

        // These are counters of how many of such objects has been instantiated.
        // Used to assign the process-relevant d_Id .
        internal static int d_IdViewXYCount = 0;

        internal PointInt m_pointMouseZoomCurrent;

        /// <summary>
        /// Previous Round thick count for Yaxis.
        /// </summary>
        internal int m_iPreviousTimerRoundYAxisCount;

        /// <summary>
        /// Previous Round thick count for Xaxis.
        /// </summary>
        internal int m_iPreviousTimerRoundXAxisCount;

        /// <summary>
        /// Where panning started.
        /// </summary>
        internal PointInt m_pointPanStart; // in pixels

        #region Private fields used in Tick calculations

        [NonSerialized]
        internal int n_iMinPixelsBetweenLegendTickY;
        [NonSerialized]
        internal int n_iMinPixelsBetweenLegendTickX;
        [NonSerialized]
        private SeriesBaseXY n_seriesDragging = null;   // Dragging points series where mouse is down.
        [NonSerialized]
        private PointFloat n_oldRelativeCoordinate;
        [NonSerialized]
        private PointFloat n_currentRelativeCoordinate;
        [NonSerialized]
        private PointFloat n_i2_Current;
        [NonSerialized]
        private PointFloat n_i2_Old;
        [NonSerialized]
        internal AxisY n_axisY;
        [NonSerialized]
        internal AxisX n_axisX;
        [NonSerialized]
        private bool n_bXAxisMirrorMaxScaleChanged;
        [NonSerialized]
        private bool n_bXAxisMirrorMinScaleChanged;

        #endregion

        /// <summary>
        /// Highest Series count among all XAxis.
        /// </summary>
        internal int m_iCountVisibleSeries;
        // Used as loop iteration count when calculating automatic range for all line series' Y-values.
        [NonSerialized]
        internal int n_iXYLoopCount;

        // Used when rendering 2D spectrograms
        [NonSerialized]
        internal DrawData n_iVertexList;
        // Used when rendering 2D spectrograms
        [NonSerialized]
        internal DrawData n_iIndexList;

        /// <summary>
        /// Stores the texture coordinates for current heatmap buffer in use.
        /// </summary>
        [NonSerialized]
        internal DrawData n_iTextureCoords;

        /// <summary>
        /// Samples compacted floatlocks. Each floatlock has 2 floats (float16).
        /// </summary>
        [NonSerialized]
        internal DrawData n_iPackedSamples;

        /// <summary>
        /// Zoom and pan options.
        /// </summary>
        internal ZoomPanOptions m_zoomPanOptions;

        /// <summary>
        /// Not serialized; the setup method recreates it.
        /// </summary>
        [NonSerialized]
        private RoundAxisTimers n_roundAxisTimers;

        [NonSerialized]
        internal bool n_bFirstZoomXY;

        [NonSerialized]
        internal bool n_bFirstZoomX;

        [NonSerialized]
        internal GraphSegmentInfo n_rangeToDrawInXAxis;

        [NonSerialized]
        internal float n_fBaseLineYCoordinate;

        /// <summary>
        /// Kept up to date by the layout calculation each time the graph area changes; read it only
        /// after layout has run.
        /// </summary>
        [NonSerialized]
        internal RectangleRD n_GraphArea;   // This is ALWAYS drawable AND has cached values each time the Graph area changes in the Layout calculations.

        /// <summary>
        /// Updated together with the graph area rectangle during layout.
        /// </summary>
        [NonSerialized]
        internal RectangleRD n_GraphAreaBounds; // Every time the Graph area changes in the Layout calculations.

        [NonSerialized]
        internal IList<SeriesBaseXY> m_listSeriesBaseXY;

        [NonSerialized]
        internal int n_xLogStepCount;

        [NonSerialized]
        internal int n_yLogStepCount;

        [NonSerialized]
        internal bool n_bFoundCrossLine;

        /// <summary>
        /// Bar view options.
        /// </summary>
        internal BarViewOptions m_barViewOptions;

        /// <summary>
        /// Axis layout options.
        /// </summary>
        internal AxisLayout m_axisLayout;

        /// <summary>
        /// Determines whether background sampledata series should drop old data when the series are non-empty.
        /// </summary>
        internal bool m_bDropOldSeriesData;

        /// <summary>
        /// Determines whether background sampledata series should drop old event markers when the eventmarkers are non-empty.
        /// </summary>
        internal bool m_bDropOldEventMarkers;

        /// <summary>
        /// Custom additional logarithmic-axis gap, used when thick positions are not multiples of 10.
        /// </summary>
        [NonSerialized]
        internal int n_custLogGap;

        /// <summary>
        /// Custom additional logarithmic-axis gap on bottom axis, used when thick positions are not multiples of 10.
        /// </summary>
        [NonSerialized]
        internal int n_custLogGapBottom;

        /// <summary>
        /// Map-object, used to display geographical data.
        /// </summary>
        internal Map m_map;

        /// <summary>
        /// Autolabel locator, used to arrange the automatic bias of the annotation label.
        /// </summary>
        internal AutoLabelLocator m_autoLabelLocator;

        /// <summary>
        /// Determines whether legend boxes are spaced automatically.
        /// </summary>
        internal bool m_bAutoSpaceLegendBoxes;

        [NonSerialized]
        internal MapItem[][] n_mapItems;

        [NonSerialized]
        internal MapLine[][] n_mapLines;

        [NonSerialized]
        private BeforeZoomingEventHandler n_beforeZooming;
        [NonSerialized]
        private BeforePanningEventHandler n_beforePanning;
        [NonSerialized]
        private ZoomedEventHandler n_zoomed;
        [NonSerialized]
        private PannedEventHandler n_panned;
        [NonSerialized]
        private YAxisGapChangedEventHandler n_yAxisGapChanged;

        /// <summary>
        /// The four per-side text batches start with room for 50 items and grow past that as
        /// needed.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> n_listBatchTextItemBottom = new List<BatchTextDrawItem>(50);
        [NonSerialized]
        internal List<BatchTextDrawItem> n_listBatchTextItemLeft = new List<BatchTextDrawItem>(50);
        [NonSerialized]
        internal List<BatchTextDrawItem> n_listBatchTextItemTop = new List<BatchTextDrawItem>(50);
        [NonSerialized]
        internal List<BatchTextDrawItem> n_listBatchTextItemRight = new List<BatchTextDrawItem>(50);

        /// <summary>
        /// Indicates that we can wait for background thread to update when updating viewXY.
        /// </summary>
        [NonSerialized]
        internal bool n_bCanWaitForBackgroundUpdate = true;

        /// <summary>
        /// List of XAxis instances.
        /// </summary>
        internal List<AxisX> m_listXAxes = new List<AxisX>();

        /// <summary>
        /// List of YAxis instances.
        /// </summary>
        internal List<AxisY> m_listYAxes = new List<AxisY>();

        /// <summary>
        /// List of annotation.
        /// </summary>
        internal List<AnnotationXY> m_listAnnotations = new List<AnnotationXY>();

        /// <summary>
        /// List of Pointline series.
        /// </summary>
        internal List<PointLineSeries> m_listPointLineSeries = new List<PointLineSeries>();

        /// <summary>
        /// List of freeformpointLine series.
        /// </summary>
        internal List<FreeformPointLineSeries> m_listFreeformPointLineSeries = new List<FreeformPointLineSeries>();

        /// <summary>
        /// List of SampleData series.
        /// </summary>
        internal List<SampleDataSeries> m_listSampleDataSeries = new List<SampleDataSeries>();

        /// <summary>
        /// List of SampleDataBlock series.
        /// </summary>
        internal List<SampleDataBlockSeries> m_listSampleDataBlockSeries = new List<SampleDataBlockSeries>();

        /// <summary>
        /// List of LiteLine (template) series.
        /// </summary>
        internal List<LiteLineSeries> m_listLiteLineSeries = new List<LiteLineSeries>();

        /// <summary>
        /// List of LiteFreeformLine (template) series.
        /// </summary>
        internal List<LiteFreeformLineSeries> m_listLiteFreeformLineSeries = new List<LiteFreeformLineSeries>();

        /// <summary>
        /// List of DigitalLine series.
        /// </summary>
        internal List<DigitalLineSeries> m_listDigitalLineSeries = new List<DigitalLineSeries>();

        /// <summary>
        /// List of stock stick series.
        /// </summary>
        internal List<StockSeries> m_listStockStickSeries = new List<StockSeries>();

        /// <summary>
        /// List of line collection.
        /// </summary>
        internal List<LineCollection> m_listLineCollections = new List<LineCollection>();

        /// <summary>
        /// List of intensity grid series.
        /// </summary>
        internal List<IntensityGridSeries> m_listIntensityGridSeries = new List<IntensityGridSeries>();

        /// <summary>
        /// List of intensity mesh series.
        /// </summary>
        internal List<IntensityMeshSeries> m_listIntensityMeshSeries = new List<IntensityMeshSeries>();

        /// <summary>
        /// List of HighLowSeries.
        /// </summary>
        internal List<HighLowSeries> m_listHighLowSeries = new List<HighLowSeries>();

        /// <summary>
        /// List of AreaSeries.
        /// </summary>
        internal List<AreaSeries> m_listAreaSeries = new List<AreaSeries>();

        /// <summary>
        /// List of constant lines.
        /// </summary>
        internal List<ConstantLine> m_listConstantLineSeries = new List<ConstantLine>();

        /// <summary>
        /// List of bands.
        /// </summary>
        internal List<Band> m_listBands = new List<Band>();

        /// <summary>
        /// List of bar series.
        /// </summary>
        internal List<BarSeries> m_listBarSeries = new List<BarSeries>();

        /// <summary>
        /// List of polygon series.
        /// </summary>
        internal List<PolygonSeries> m_listPolygonSeries = new List<PolygonSeries>();

        /// <summary>
        /// List of cursors currently installed.
        /// </summary>
        internal List<LineSeriesCursor> m_listCursors = new List<LineSeriesCursor>();

        /// <summary>
        /// List of legend boxes installed to the top level of the viewxy.
        /// </summary>
        internal List<LegendBoxXY> m_listLegendBoxes;

        /// <summary>
        /// List of installed chart event markers.
        /// </summary>
        internal List<ChartEventMarker> m_listChartEventMarkers = new List<ChartEventMarker>();

        /// <summary>
        /// Control rendering of background sampledatablock series.
        /// </summary>
        internal bool m_bUseMultithreadingForBlockSeries = true;

        /// <summary>
        /// Data cursor.
        /// </summary>
        internal DataCursorXY m_dataCursor;

        /// <summary>
        /// View normalized range X.
        /// </summary>
        [NonSerialized]
        internal int n_rangeRelativeX;

        /// <summary>
        /// View normalized range Y.
        /// </summary>
        [NonSerialized]
        internal int n_rangeRelativeY;

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewXY()
            : base()
        {
            CreateViewXY();
        }

        /// <summary>
        /// Constructor (used by designers)
        /// </summary>
        public ViewXY(LightningChart owner)
            : base(owner)
        {
            CreateViewXY();
        }

        /// <summary>
        /// Builds every default child part of a new view; both constructors route here, so anything
        /// added must be safe with or without an owner chart.
        /// </summary>
        private void CreateViewXY()
        {
            // Timers are recreated on each setup because the field is not serialized and would
            // otherwise be null after deserialization.
            n_roundAxisTimers = new RoundAxisTimers();

            // Relevant only in this process live.
            d_IdViewXY = d_IdViewXYCount++;

            // Order matters: the options objects are created before the axes, and the axes before
            // the map that takes them as arguments.
            CreateZoomPanOptions();
            CreateAutoLabelLocator();
            CreateBarViewOptions();
            CreateAxisLayout();
            CreateMarginBorderLine();
            InitializeChildObjects();
            var yAxis = CreateYAxis();
            var xAxis = CreateXAxis();

            // Disposes any map left from an earlier call before replacing it, so calling this
            // setup twice does not leak the old map's resources.
            if (m_map != null)
            {
                m_map.Dispose();
            }
            // The map is bound to the first X and Y axis just created above, so those axes must
            // exist before this line runs.
            m_map = new Map(this, xAxis, yAxis);

            // create default legendbox.
            LegendBoxXY legend = new LegendBoxXY(this);
            // Disposes every legend box already held before the list is replaced; the new default
            // legend is created first but added only after the old ones are released.
            ExtensionsClass.DisposeAllInList(m_listLegendBoxes);
            m_listLegendBoxes = new List<LegendBoxXY>();
            m_listLegendBoxes.Add(legend);

            // The persistent rendering layer list is recreated empty here, discarding any layers
            // the field initializer or an earlier call produced.
            m_listPerisistentDrawableLayers = new List<PersistentSeriesRenderingLayerBase>();
        }

        /// <summary>
        /// After the base class registers this view with its owner, the zoom and pan options are
        /// given the same owner so they follow the view.
        /// </summary>
        internal override void DeclareYourselfAsChildOfOwner()
        {
            base.DeclareYourselfAsChildOfOwner();

            SetOwnershipForZoomPanOptions();
        }

        /// <summary>
        /// Creates the zoom and pan options.
        /// </summary>
        protected override void CreateZoomPanOptions()
        {
            // The previous options instance is disposed before a new one is made, so each view
            // holds exactly one live ZoomPanOptions.
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = new ZoomPanOptions(this);
        }
        private void CreateAutoLabelLocator()
        {
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.Dispose();
            }
            m_autoLabelLocator = new AutoLabelLocator(this);
        }
        private void CreateBarViewOptions()
        {
            if (m_barViewOptions != null)
            {
                m_barViewOptions.Dispose();
            }
            m_barViewOptions = new BarViewOptions(this);
        }
        private void CreateMarginBorderLine()
        {
            if (m_tbMarginBorder != null)
            {
                m_tbMarginBorder.Dispose();
            }
            m_tbMarginBorder = new ThinBorderXY(this);
        }
        /// <summary>
        /// Creates the list when it is null and appends a new axis, so repeated calls add more axes
        /// rather than replacing the first one.
        /// </summary>
        private AxisY CreateYAxis()
        {
            if (m_listYAxes == null)
            {
                m_listYAxes = new List<AxisY>();
            }
            var result = new AxisY(this);
            m_listYAxes.Add(result);
            return result;
        }

        /// <summary>
        /// Same as the Y axis helper: each call appends one more X axis to the list.
        /// </summary>
        private AxisX CreateXAxis()
        {
            if (m_listXAxes == null)
            {
                m_listXAxes = new List<AxisX>();
            }
            var result = new AxisX(this);
            m_listXAxes.Add(result);
            return result;
        }
        private void CreateAxisLayout()
        {
            if (m_axisLayout != null)
            {
                m_axisLayout.Dispose();
            }
            m_axisLayout = new AxisLayout(this);
        }

        /// <summary>
        /// Setters for the owned option objects share one rule: the old instance is disposed only
        /// when a different instance replaces it, so assigning the same object again keeps it
        /// alive. A null value makes the view build a fresh default instead of storing null.
        /// </summary>
        private void SetAxisLayout(AxisLayout p_axisLayout)
        {
            // Comparing against the incoming object prevents disposing an instance that is being
            // reassigned to itself.
            if (m_axisLayout != null && m_axisLayout != p_axisLayout)
            {
                m_axisLayout.Dispose();
            }
            m_axisLayout = p_axisLayout;
            if (m_axisLayout != null)
            {
                // The assigned layout takes this view as its single owner.
                m_axisLayout.SetUniqueOwner(this);
            }
            else
            {
                // A null layout is replaced by a new default, then the automatic layout is
                // recalculated so the chart does not keep positions from the disposed layout.
                CreateAxisLayout();
                UpdateAutoLayout();
            }
        }

        /// <summary>
        /// Same dispose-then-adopt rule as the axis layout setter; null produces a fresh default
        /// but no layout update.
        /// </summary>
        private void SetBarViewOptions(BarViewOptions p_barViewOptions)
        {
            if (m_barViewOptions != null && m_barViewOptions != p_barViewOptions)
            {
                m_barViewOptions.Dispose();
            }
            m_barViewOptions = p_barViewOptions;
            if (m_barViewOptions != null)
            {
                m_barViewOptions.SetUniqueOwner(this);
            }
            else
            {
                CreateBarViewOptions();
            }
        }

        /// <summary>
        /// Same ownership rule for the margin border; null yields a new default border.
        /// </summary>
        private void SetMarginBorder(ThinBorderXY p_marginBorder)
        {
            if (m_tbMarginBorder != null && m_tbMarginBorder != p_marginBorder)
            {
                m_tbMarginBorder.Dispose();
            }
            m_tbMarginBorder = p_marginBorder;
            if (m_tbMarginBorder != null)
            {
                m_tbMarginBorder.SetUniqueOwner(this);
            }
            else
            {
                CreateMarginBorderLine();
            }
        }

        /// <summary>
        /// Same ownership rule for the auto label locator; null yields a new default locator.
        /// </summary>
        private void SetAutoLabelLocator(AutoLabelLocator p_autoLabelLocator)
        {
            if (m_autoLabelLocator != null && m_autoLabelLocator != p_autoLabelLocator)
            {
                m_autoLabelLocator.Dispose();
            }
            m_autoLabelLocator = p_autoLabelLocator;
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.SetUniqueOwner(this);
            }
            else
            {
                CreateAutoLabelLocator();
            }
        }

        /// <summary>
        /// Same ownership rule for the zoom and pan options; null yields a new default instance.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptions p_zoomPanOptions)
        {
            if (m_zoomPanOptions != null && m_zoomPanOptions != p_zoomPanOptions)
            {
                m_zoomPanOptions.Dispose();
            }
            m_zoomPanOptions = p_zoomPanOptions;
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.SetUniqueOwner(this);
            }
            else
            {
                CreateZoomPanOptions();
            }
        }

        /// <summary>
        /// Enables/disables parallel computation for variable-length large datasets for sampledatablock series.
        /// </summary>
        public void EnableParallelComputationForSampleDataBlockSeries(bool enable)
        {
            // Only stores the flag; it takes effect when block series are next processed.
            m_bUseMultithreadingForBlockSeries = enable;
        }

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries.")]
        public IList<PointLineSeriesBase> GetAllLineSeries()
        {

            // Series are appended in a fixed order: sample data, then point line, then freeform. A
            // null source list counts as empty instead of throwing. The result is a new list, so
            // changing it does not change the view's lists.
            List<PointLineSeriesBase> result = new List<PointLineSeriesBase>();
            int x;
            int c;
            int z;

            {
                x = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for(int i = 0; i < x; i++)
                {
                    result.Add(m_listSampleDataSeries[i]);                    
                }
            }

            {
                c = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for(int i=0;i<c;i++)
                {
                    result.Add(m_listPointLineSeries[i]);
                }
            }

            {
                z = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                for(int i= 0;i < z;i++)
                {
                    result.Add(m_listFreeformPointLineSeries[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets list of all triggable series.
        /// </summary>
        [Description("Gets list of all triggable series.")]
        public IList<ILevelTriggable> GetAllTriggableLineSeries()
        {
            // Same order as the line series list, but freeform series are left out and block and
            // lite line series are added; null source lists count as empty.
            var result = new List<ILevelTriggable>();

            int x;
            int c;
            int z;
            int s;
            {
                x = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for(int i = 0;i<x;i++)
                {
                    result.Add(m_listSampleDataSeries[i]);
                }
            }
            {
                c = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for(int i=0;i<c;i++)
                {
                    result.Add(m_listPointLineSeries[i]);
                }
            }
            {
                z = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
                for(int i=0;i<z;i++)
                {
                    result.Add(m_listSampleDataBlockSeries[i]);
                }
            }
            {
                s = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
                for(int i=0;i<s;i++)
                {
                    result.Add(m_listLiteLineSeries[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets list of all series added into LineCollections.
        /// </summary>
        [Description("Gets list of all series added into LineCollections.")]
        public IList<LineCollection> GetAllLineCollectionSeries()
        {
            var result = new List<LineCollection>();

            // Returns a copy, so callers can add or remove items without changing the view's own
            // collection list.
            int count = m_listLineCollections != null ? m_listLineCollections.Count : 0;
            for (int i = 0; i < count; i++)
            {
                result.Add(m_listLineCollections[i]);
            }

            return result;
        }

        /// <summary>
        /// Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.
        /// </summary>
        [Description("Gets list of series added into SampleDataSeries, PointLineSeries and FreeformPointLineSeries, belonging to given X axis.")]
        public IList<PointLineSeriesBase> GetLineSeriesOfAxisX(AxisX axisX)
        {
            List<PointLineSeriesBase> result = new List<PointLineSeriesBase>();

            // Series with no X axis yet are given this view as owner before the comparison, so a
            // series whose axis was never resolved can still match. This call can therefore change
            // series state as a side effect.
            foreach (var series in GetAllLineSeries())
            {
                if (series != null)
                {
                    if (series.n_axisX == null)
                    {
                        series.SetOwnerXYRecursively(this);
                    }

                    // Matching is by reference, so passing an axis that belongs to another view
                    // returns an empty list.
                    if (series.n_axisX == axisX)
                    {
                        result.Add(series);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all intensity series
        /// </summary>
        public IList<IntensitySeriesBase> GetAllIntensitySeries()
        {
            List<IntensitySeriesBase> result = new List<IntensitySeriesBase>();

            int count = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
            for (int i = 0; i < count; i++)
            {
                // Grid series come before mesh series in the result; null lists count as empty.
                result.Add((IntensitySeriesBase)m_listIntensityGridSeries[i]);
            }

            int count2 = m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0;
            for (int i = 0; i < count2; i++)
            {
                result.Add((IntensitySeriesBase)m_listIntensityMeshSeries[i]);
            }

            return result;
        }

        internal IList<IntensitySeriesBase> GetIntensitySeriesOfLegendBoxByIndex(int legendBoxIndex)
        {
            List<IntensitySeriesBase> result = new List<IntensitySeriesBase>();

            foreach (var series in GetAllIntensitySeries())
            {
                // Only the stored index is compared; an index with no matching legend box simply
                // yields an empty list.
                if (series.m_iLegendBoxIndex == legendBoxIndex)
                {
                    result.Add(series);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets intensitygridseries series based on given AxisX.
        /// </summary>
        public IList<IntensitySeriesBase> GetIntensitySeriesOfAxisX(AxisX axisX)
        {
            List<IntensitySeriesBase> result = new List<IntensitySeriesBase>();

            // As with line series, an unresolved X axis is resolved first by assigning this view
            // as owner, then matched by reference.
            foreach (var series in GetAllIntensitySeries())
            {
                if (series != null)
                {

                    if (series.n_axisX == null)
                    {
                        series.SetOwnerXYRecursively(this);
                    }

                    if (series.n_axisX == axisX)
                    {
                        result.Add(series);

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.
        /// </summary>
        [Description("Gets list of all series added into SampleDataSeries, PointLineSeries, FreeformPointLineSeries, AreaSeries and HighLowSeries.")]
        public IList<PointLineSeriesBase> Get2DDataSeries()
        {
            // Order in the result: sample data, point line, freeform, high-low, then area series;
            // null lists count as empty.
            List<PointLineSeriesBase> result = new List<PointLineSeriesBase>();

            int x;
            int c;
            int y;
            int h;
            int a;

            {
                x = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
                for(int i = 0;i<x;i++)
                {
                    result.Add(m_listSampleDataSeries[i]);
                }
            }
            {
                c = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
                for(int i = 0;i<c;i++)
                {
                    result.Add(m_listPointLineSeries[i]);
                }
            }
            {
                y = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
                for(int i =0;i < y;i++)
                {
                    result.Add(m_listFreeformPointLineSeries[i]);
                }
            }
            {
                h = m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
                for (int i = 0; i < h; i++)
                {
                    result.Add(m_listHighLowSeries[i]);
                }
            }

            {
                a = m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
                for (int i = 0; i < a; i++)
                {
                    result.Add(m_listAreaSeries[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// Get list of all highlow series.
        /// </summary>
        [Description("Get list of all highlow series.")]
        public IList<HighLowSeriesBase> GetAllHighLowSeries()
        {
            var result = new List<HighLowSeriesBase>();
            int hc;
            int ac;
            {
                // Unlike the other collectors, these two lists are read without a null check, so
                // both must be non-null when this is called.
                hc = m_listHighLowSeries.Count;
                for (int i = 0; i < hc; i++)
                {
                    result.Add(m_listHighLowSeries[i]);
                }
            }

            {
                ac = m_listAreaSeries.Count;
                for (int i = 0; i < ac; i++)
                {
                    result.Add(m_listAreaSeries[i]);
                }
            }

            return result;

        }

        /// <summary>
        /// Get list of highlow series belonging to given X axis
        /// </summary>
        [Description("Get list of highlow series belonging to given X axis")]
        public IList<HighLowSeriesBase> GetHighLowSeriesOfAxisX(AxisX axisX)
        {
            List<HighLowSeriesBase> result = new List<HighLowSeriesBase>();
            // Same resolve-then-match-by-reference rule as the line series version, covering both
            // high-low and area series.
            foreach (var series in GetAllHighLowSeries())
            {
                if (series != null)
                {
                    if (series.n_axisX == null)
                    {
                        series.SetOwnerXYRecursively(this);
                    }

                    if (series.n_axisX == axisX)
                    {
                        result.Add(series);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds out if the given position is over graph area
        /// </summary>
        [Description("Finds out if the given position is over graph area")]
        public bool IsPositionOverGraphArea(int x, int y)
        {

            // The input is scaled by the size multiplier before the test, so callers pass unscaled
            // coordinates. Example: with a width multiplier of 1.5, x = 100 becomes 150. The cast
            // truncates toward zero, so 100.9 becomes 100.
            if (n_iSizeMul != null)
            {
                x = (int)(x * n_iSizeMul.Width);
                y = (int)(y * n_iSizeMul.Height);
            }
            return PositionOverGraph(new CoordXY(x, y));
        }

        /// <summary>
        /// Returns enumerator of all series on Graph Area
        /// </summary>
        public IEnumerator<SeriesBaseXY> Get2DSeriesEnumerator()
        {
            // The order of this array sets the enumeration order of the series; lists that are
            // null are passed through as they are to the enumerator.
            var seriesList = new IList[]
            {
                m_listFreeformPointLineSeries,
                m_listPointLineSeries,
                m_listSampleDataSeries,
                m_listLineCollections,
                m_listConstantLineSeries,
                m_listBarSeries,
                m_listBands,
                m_listStockStickSeries,
                m_listHighLowSeries,
                m_listAreaSeries,
                m_listIntensityGridSeries,
                m_listIntensityMeshSeries,
                m_listPolygonSeries,
                m_listSampleDataBlockSeries,
                m_listLiteLineSeries,
                m_listLiteFreeformLineSeries,
                m_listDigitalLineSeries
            };

            return new SeriesEnumerator<SeriesBaseXY>(seriesList, false);
        }

        #region Public

        /// <summary>
        /// Layers used when rendering persistent polyline-series.
        /// </summary>
        [NonSerialized]
        internal List<PersistentSeriesRenderingLayerBase> m_listPerisistentDrawableLayers = new List<PersistentSeriesRenderingLayerBase>();

        /// <summary>
        /// Width and height start at float.MinValue so the first real area size always compares as
        /// different.
        /// </summary>
        [NonSerialized]
        internal RectangleRD n_range2DAreaResize = new RectangleRD(0, 0, float.MinValue, float.MinValue);

        System.Random m_randomizer = new System.Random();

        [NonSerialized]
        private Stopwatch n_watchParity = new Stopwatch();

        /// <summary>
        /// Series thats ranges are getting changed at the moment (automatically or with panning/zooming).
        /// </summary>
        [NonSerialized]
        internal int n_iRangeChangingSeries = int.MinValue;

        /// <summary>
        /// X axis which is zooming/scaling/paging to eventmarker position.
        /// </summary>
        [NonSerialized]
        internal int n_iRangeChangingXAxis = int.MinValue;

        /// <summary>
        /// Information that were recorded earlier.
        /// </summary>
        [NonSerialized]
        private Stack<List<RangeChangeInfo>> n_ViewXYInfoList = new Stack<List<RangeChangeInfo>>(10);
        #endregion

    }
}
