/*
 * Keeps a two-dimensional grid of intensity points, or separate jagged value and color arrays, and
 * turns it into fill, wireframe, contour-line and contour-label draw data for two sweep pages.
 * Page 0 keeps its draw data in per-segment lists and page 1 in single fields. Each WPF dependency
 * property callback copies its setting into an m_ field, may mark buffers for rebuild, and then
 * notifies through ckvgs; RefreshRenderingDataInner reads those fields to build rendering points,
 * GPU buffers and contour routes. Contour levels are computed lazily and cached in m_contourLevels
 * until InvalidateData or a fast update path clears them, and they need m_renderingPoints, so a
 * rendering refresh must come first. Mouse input goes through yspxp, which hit-tests triangles or
 * pixel cells, finds the nearest cell corner and raises TraceCellChanged; CSV, bitmap and disposal
 * helpers complete the class.
 */
using Arction.Wpf.ChartingMVVM.Maps;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

#nullable enable

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Base class for intensity series classes.
    /// </summary>
    [Serializable]
    [Description("Base class for intensity series classes.")]
    public class IntensitySeriesBase : SeriesBaseXY
    {
        // Series dimensions.
        internal IntensityPoint[,] m_data;

        // Source data temporary buffers.
        [NonSerialized] internal double[][]? m_valuesData;
        /// <summary>
        /// Together with m_valuesData above, this jagged array is an alternative source to m_data.
        /// Its outer index is X or Y depending on m_valuesDataOrder. SetValuesData and
        /// SetColorsData store these arrays, and SaveToCSV and HitTestCell read them when present.
        /// </summary>
        [NonSerialized] internal int[][]? m_colorsData;

        // Grid too big.
        internal bool m_intensityGridIsTooBig;

        /// <summary>
        /// Grid sizes counted in points, not cells. They follow m_data whenever the Data property
        /// or a resize sets it. They come from the jagged array lengths when SetValuesData or
        /// SetColorsData is used instead.
        /// </summary>
        internal int m_iSizeX;
        internal int m_iSizeY;
        /// <summary>
        /// Per-row rendering points, filled by reference by m_viewXY.bkiyr in
        /// RefreshRenderingDataInner. ComputeContourLevels reads its row count and the length of
        /// its first row, so it must be filled before any contour levels are computed.
        /// </summary>
        [NonSerialized] internal IntensityRenderingPoint[][] m_renderingPoints;

        // small variable pool.
        [NonSerialized] internal double m_currentValue;
        /// <summary>
        /// veldv reads m_currentValue (above) and this color, so both must hold the point being
        /// colored when veldv is called.
        /// </summary>
        [NonSerialized] internal ColorRD m_currentPointColor;
        [NonSerialized] internal int m_poolInt1;
        [NonSerialized] internal int m_poolInt2;
        [NonSerialized] internal float m_poolFloat1;
        [NonSerialized] internal float m_poolFloat2;
        [NonSerialized] internal bool m_poolBool;
        [NonSerialized] internal float m_poolFloat3;
        [NonSerialized] internal float m_poolFloat4;

        // Surface objects.
        internal SeriesTitle m_title;
        /// <summary>
        /// Mirrors the FullInterpolation property. It is passed to MakeIntensityDrawData as the
        /// cross-triangulation switch, and changing it sets m_rebuildBuffers.
        /// </summary>
        internal bool m_bUseCrossTriangulating;
        /// <summary>
        /// Only DynamicValuesData lets InvalidateValuesDataOnly and InvalidateColorsOnly patch
        /// existing vertex buffers. Any other value makes both of them fall back to a full
        /// InvalidateData.
        /// </summary>
        internal IntensitySeriesOptimization m_optimization;
        /// <summary>
        /// The palette, wireframe style, stencil, contour style and label options (with m_title
        /// above) are child objects owned by this series. Their Set* methods dispose the previous
        /// instance when it is replaced, Dispose releases them, and yspxo passes this series to
        /// each of them.
        /// </summary>
        internal ValueRangePalette m_palette;
        internal SurfaceWireframeType m_wireframeType;
        internal LineStyle m_lineStyleWireframe;
        /// <summary>
        /// Written into Y by CreateNewDataArray and into Value by Clear. Changing InitialValue runs
        /// Clear, so every existing point is overwritten.
        /// </summary>
        internal double m_dInitialValue;
        internal IntensitySeriesStencil m_intensitySeriesStencil;
        /// <summary>
        /// Passed both to bkiyr and to MakeIntensityDrawData. Changing it through ShowNodes
        /// requests notification flags 32 and 64 but does not set m_rebuildBuffers.
        /// </summary>
        internal bool m_bShowNodes;
        /// <summary>
        /// Only PalettedLine and ColorLine produce contour line draw data in
        /// CreateContourLineDrawDatas. FastColorZones and FastPalettedZones count as value coloring
        /// in UsesValueColoring.
        /// </summary>
        internal ContourLineTypeXY m_contourLineType;
        internal LineStyle m_contourLineStyle;
        internal ContourLineLabels m_contourLabelsOptions;
        /// <summary>
        /// These single draw data fields belong to sweep page 1 only. Page 0 stores the same kinds
        /// of draw data inside the segment lists further down.
        /// </summary>
        [NonSerialized] internal DrawData? m_fillDrawData;
        [NonSerialized] internal DrawData? m_secondaryDrawData;
        [NonSerialized] internal DrawData? m_wireframeDrawData;
        [NonSerialized] internal DrawData[]? m_contourLineDrawDatas;
        [NonSerialized] internal DrawData? m_tertiaryDrawData;
        /// <summary>
        /// Each sweep page owns one vertex buffer, one index buffer and one extra index buffer.
        /// MakeIntensityDrawData receives all six by ref, and DisposeStaticBuffers releases the
        /// three of a single page.
        /// </summary>
        [NonSerialized] internal object? m_vertexBufferPage0;        // A buffer in GPU memory.
        [NonSerialized] internal object? m_vertexBufferPage1;        // A buffer in GPU memory.
        [NonSerialized] internal object? m_indexBufferPage0;         // A buffer in GPU memory.
        [NonSerialized] internal object? m_indexBufferPage1;         // A buffer in GPU memory.
        [NonSerialized] internal object? m_extraIndexBufferPage0;    // A buffer in GPU memory.
        [NonSerialized] internal object? m_extraIndexBufferPage1;    // A buffer in GPU memory.
        /// <summary>
        /// Released by wwikr after the base class has run its own wwikr.
        /// </summary>
        [NonSerialized] internal DrawData? m_auxDrawData;
        /// <summary>
        /// Cache of contour routes per palette step. It is null until CreateContourLineDrawDatas
        /// computes it, and InvalidateData, InvalidateValuesDataOnly and InvalidateColorsOnly reset
        /// it to null.
        /// </summary>
        [NonSerialized] internal List<ContourLevel>? m_contourLevels;
        /// <summary>
        /// Receives the primitive count as an out value from MakeIntensityDrawData on every
        /// rendering refresh.
        /// </summary>
        [NonSerialized] internal int m_drawPrimitiveCount;
        /// <summary>
        /// Recorded by ComputeContourLevels from the shape of m_renderingPoints: row count and
        /// length of the first row.
        /// </summary>
        [NonSerialized] private int m_contourGridColumns;
        [NonSerialized] private int m_contourGridRows;
        /// <summary>
        /// Set by SetValuesData and SetColorsData. ColumnsRows means the outer jagged index is X;
        /// any other value means the outer index is Y.
        /// </summary>
        [NonSerialized] internal IntensityGridValuesDataOrder m_valuesDataOrder;
        /// <summary>
        /// Contour labels per sweep page, rebuilt whenever contour draw data is rebuilt and the
        /// label options are visible.
        /// </summary>
        [NonSerialized] internal List<BatchTextDrawItem>? m_contourLabelsPage0;
        [NonSerialized] internal List<BatchTextDrawItem>? m_contourLabelsPage1;
        [NonSerialized] internal bool m_auxFlag;
        internal IntensitySeriesCursorData m_IntensitySeriesCursorData = IntensitySeriesCursorData.Default;
        /// <summary>
        /// WPF-side tone color. SetToneColor keeps the render-side m_toneColor in step with it.
        /// Only this field is serialized, so OnDeserialized derives m_toneColor from it again.
        /// </summary>
        private Color m_toneColorUI = Colors.Black;
        internal string m_strUnitsText = "Units";
        internal string m_strLegendBoxValuesFormat = "0.0";
        internal AxisValueType m_valueType = AxisValueType.Number;
        internal IntensityFillStyle m_fillStyle = IntensityFillStyle.Paletted;
        internal bool m_bTraceMouseCell = true;
        internal double m_dFastContourZoneRange = 1.0;
        [NonSerialized] internal ColorRD m_toneColor = ColorRD.Black;
        /// <summary>
        /// One flag per sweep page, index 0 and 1. FreeDrawData sets both,
        /// RefreshRenderingDataInner clears the page it rebuilt, and the two fast Invalidate*Only
        /// paths clear both.
        /// </summary>
        [NonSerialized] internal bool[] m_renderingDataInvalid = new bool[2];
        /// <summary>
        /// The five segment lists are kept index-aligned. GetSegmentIndex appends to all five at
        /// once, so a single index reaches the fill, secondary, tertiary, wireframe and contour
        /// entries of the same X axis segment.
        /// </summary>
        [NonSerialized] internal List<ryect> m_fillSegments = new List<ryect>();
        [NonSerialized] internal List<ryect> m_secondarySegments = new List<ryect>();
        [NonSerialized] internal List<ryect> m_wireframeSegments = new List<ryect>();
        [NonSerialized] internal List<ryect> m_contourLineSegments = new List<ryect>();
        [NonSerialized] internal List<ryect> m_tertiarySegments = new List<ryect>();
        /// <summary>
        /// Passed by ref to MakeIntensityDrawData, which may change it between refreshes.
        /// </summary>
        internal int m_staticSurfaceDrawDataType = 6;
        /// <summary>
        /// Locked by SetHeightDataFromBitmap while it replaces m_data. It is recreated in
        /// OnDeserialized because it is not serialized.
        /// </summary>
        [NonSerialized] protected object m_lockData = new object();
        /// <summary>
        /// A value of -1 means no cell is traced. yspxp resets both indices to -1 before each hit
        /// test and raises TraceCellChanged only when the column is not -1.
        /// </summary>
        [NonSerialized] internal int m_traceColumn = -1; // Traced cell column.
        [NonSerialized] internal int m_traceRow = -1; // Traced cell row.
        /// <summary>
        /// Updated only when a hit falls on triangle-rendered cells. With pixel rendering, or when
        /// there is no hit, these two keep their previous values.
        /// </summary>
        [NonSerialized] internal int m_nearestDataColumn = -1; // Column of the cell corner nearest to the mouse.
        [NonSerialized] internal int m_nearestDataRow = -1; // Row of the cell corner nearest to the mouse.
        /// <summary>
        /// Raised by configuration changes that alter index or vertex layout, such as fill style,
        /// optimization, interpolation, palette or clearing.
        /// </summary>
        [NonSerialized] internal bool m_rebuildBuffers = true;
        [NonSerialized] internal int m_lastSweepPageIndex = -1;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public IntensitySeriesBase()
            : base()
        {
        }

        /// <summary>
        /// Constructor taking the owner chart object (usually ChartXY).
        /// </summary>
        public IntensitySeriesBase(IChartNode owner)
          : base(owner)
        {
            // These assignments repeat the field initializers above exactly. If any default
            // changes, keep both places in step.
            this.m_IntensitySeriesCursorData = IntensitySeriesCursorData.Default;
            this.m_toneColorUI = Colors.Black;
            this.m_strUnitsText = "Units";
            this.m_strLegendBoxValuesFormat = "0.0";
            this.m_valueType = AxisValueType.Number;
            this.m_fillStyle = IntensityFillStyle.Paletted;
            this.m_bTraceMouseCell = true;
            this.m_dFastContourZoneRange = 1.0;
            this.m_toneColor = ColorRD.Black;
            this.m_renderingDataInvalid = new bool[2];
            this.m_fillSegments = new List<ryect>();
            this.m_secondarySegments = new List<ryect>();
            this.m_wireframeSegments = new List<ryect>();
            this.m_contourLineSegments = new List<ryect>();
            this.m_tertiarySegments = new List<ryect>();
            this.m_staticSurfaceDrawDataType = 6;
            this.m_lockData = new object();
            this.m_traceColumn = -1;
            this.m_traceRow = -1;
            this.m_nearestDataColumn = -1;
            this.m_nearestDataRow = -1;
            this.m_rebuildBuffers = true;
            this.m_lastSweepPageIndex = -1;
        }

        /// <summary>
        /// Delegate for MouseTraceCellChanged event.
        /// </summary>
        [Description("Delegate for MouseTraceCellChanged event.")]
        public delegate void TraceCellChangedHandler(IntensitySeriesBase sender, int x, int y,
            int newCellColumn, int newCellRow,
            int nearestDataColumnIndex, int nearestDataRowIndex,
            IntensityPoint nearestCellCorner,
            float nearestCellCornerCoordX, float nearestCellCornerCoordY
            );

        /// <summary>
        /// Tracing has been moved to over different intensity series cell.
        /// </summary>
        [Description("Tracing has been moved to over different intensity series cell.")]
        public virtual event TraceCellChangedHandler? TraceCellChanged;

        /// <summary>
        /// Gets or sets series title.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public Arction.Wpf.ChartingMVVM.Titles.SeriesTitle Title
        {
            get
            {
                return (Arction.Wpf.ChartingMVVM.Titles.SeriesTitle)this.GetValue(TitleProperty);
            }
            set
            {
                this.SetValue(TitleProperty, (object)value);
            }
        }

        /// <summary>
        /// Gets or sets intensity series units, shown in legend box. Use this for intensity data units, not Y axis units.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets intensity series units, shown in legend box. Use this for intensity data units, not Y axis units. This is a dependency property.")]
        [DefaultValue("Units")]
        public string LegendBoxUnits
        {
            get
            {
                return (string)this.GetValue(LegendBoxUnitsProperty);
            }
            set
            {
                this.SetValue(LegendBoxUnitsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets numeric format for showing legend box value labels.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets numeric format for showing legend box value labels. This is a dependency property.")]
        [DefaultValue("0.0")]
        public string LegendBoxValuesFormat
        {
            get
            {
                return (string)this.GetValue(LegendBoxValuesFormatProperty);
            }
            set
            {
                this.SetValue(LegendBoxValuesFormatProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets value type: time, numeric or coordinates.
        /// Affects legend box value formatting.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets value type: time, numeric or coordinates. Affects legend box value formatting. This is a dependency property.")]
        [DefaultValue(typeof(AxisValueType), "Number")]
        public AxisValueType LegendBoxValueType
        {
            get
            {
                return (AxisValueType)this.GetValue(LegendBoxValueTypeProperty);
            }
            set
            {
                this.SetValue(LegendBoxValueTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets intensity point data.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets intensity point data. This is a dependency property.")]
        public IntensityPoint[,]? Data
        {
            get
            {
                // The as cast yields null when the property holds no grid, which matches the null
                // default of DataProperty.
                return this.GetValue(DataProperty) as IntensityPoint[,];
            }
            set
            {
                this.SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets fill style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill style. This is a dependency property.")]
        [DefaultValue(IntensityFillStyle.Paletted)]
        public IntensityFillStyle Fill
        {
            get
            {
                return (IntensityFillStyle)this.GetValue(FillProperty);
            }
            set
            {
                // OnFillChanged sets m_rebuildBuffers when the style really changes, because the
                // fill style is one of the inputs to MakeIntensityDrawData.
                this.SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets surface tone color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface tone color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "Black")]
        public Color ToneColor
        {
            get
            {
                return (Color)this.GetValue(ToneColorProperty);
            }
            set
            {
                this.SetValue(ToneColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if render with full interpolation.
        /// If only half interpolation is used, it can give performance increment with large instensity series.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if render with full interpolation. If only half interpolation is used, it can give performance increment with large instensity series. This is a dependency property.")]
        [DefaultValue(false)]
        public bool FullInterpolation
        {
            get
            {
                return (bool)this.GetValue(FullInterpolationProperty);
            }
            set
            {
                // Stored as m_bUseCrossTriangulating. A change sets m_rebuildBuffers so index
                // buffers are rebuilt.
                this.SetValue(FullInterpolationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if tracing the surface cell is enabled.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if tracing the surface cell is enabled. This is a dependency property.")]
        [DefaultValue(false)]
        public bool TraceCell
        {
            get
            {
                return (bool)this.GetValue(TraceCellProperty);
            }
            set
            {
                this.SetValue(TraceCellProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets optimization selection for the series usage.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets optimization selection for the series usage. This is a dependency property.")]
        [DefaultValue(IntensitySeriesOptimization.DynamicData)]
        public IntensitySeriesOptimization Optimization
        {
            get
            {
                return (IntensitySeriesOptimization)this.GetValue(OptimizationProperty);
            }
            set
            {
                // A change sets m_rebuildBuffers. Only DynamicValuesData enables the in-place
                // buffer updates of InvalidateValuesDataOnly and InvalidateColorsOnly.
                this.SetValue(OptimizationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets color palette for Y value information.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets color palette for Y value information. This is a dependency property.")]
        public ValueRangePalette ValueRangePalette
        {
            get
            {
                return (ValueRangePalette)this.GetValue(ValueRangePaletteProperty);
            }
            set
            {
                this.SetValue(ValueRangePaletteProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets data value range for fast contour zones. The fast contour zone is a contour line equivalent.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets data value range for fast contour zones. The fast contour zone is a contour line equivalent. This is a dependency property.")]
        [DefaultValue(typeof(double), "1")]
        public double FastContourZoneRange
        {
            get
            {
                return (double)this.GetValue(FastContourZoneRangeProperty);
            }
            set
            {
                // Negative input is coerced to 0 by CoerceNonNegativeDouble, so setting -2 stores
                // 0.
                this.SetValue(FastContourZoneRangeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets wireframe type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wireframe type. This is a dependency property.")]
        [DefaultValue(SurfaceWireframeType.None)]
        public SurfaceWireframeType WireframeType
        {
            get
            {
                return (SurfaceWireframeType)this.GetValue(WireframeTypeProperty);
            }
            set
            {
                this.SetValue(WireframeTypeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets wireframe line style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets wireframe line style. This is a dependency property.")]
        public LineStyle WireframeLineStyle
        {
            get
            {
                return (LineStyle)this.GetValue(WireframeLineStyleProperty);
            }
            set
            {
                this.SetValue(WireframeLineStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets initial value for data Y. Clears the series.
        /// It is applied when creating or resizing Data array.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets initial value for data Y. Clears the series. It is applied when creating or resizing Data array. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double InitialValue
        {
            get
            {
                return (double)this.GetValue(InitialValueProperty);
            }
            set
            {
                // OnInitialValueChanged runs Clear, which writes the new value into Value and the
                // tone color into Color for every existing point.
                this.SetValue(InitialValueProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets stencil.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets stencil. This is a dependency property.")]
        public IntensitySeriesStencil Stencil
        {
            get
            {
                return (IntensitySeriesStencil)this.GetValue(StencilProperty);
            }
            set
            {
                this.SetValue(StencilProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets grid size in X dimension (Data array columns).
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid size in X dimension (Data array columns). This is a dependency property.")]
        [DefaultValue(0)]
        public int SizeX
        {
            get
            {
                return (int)this.GetValue(SizeXProperty);
            }
            set
            {
                // Negative input is coerced to 0. A real change runs OnSizeXChanged, which resizes
                // m_data and keeps the points inside the overlap of the old and new grids.
                this.SetValue(SizeXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets grid size in Y dimension (Data array rows).
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid size in Y dimension (Data array rows). This is a dependency property.")]
        [DefaultValue(0)]
        public int SizeY
        {
            get
            {
                return (int)this.GetValue(SizeYProperty);
            }
            set
            {
                // Negative input is coerced to 0. A real change runs OnSizeYChanged, which resizes
                // rows the same way SizeX resizes columns.
                this.SetValue(SizeYProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if nodes are shown.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if nodes are shown. This is a dependency property.")]
        [DefaultValue(false)]
        public bool ShowNodes
        {
            get
            {
                return (bool)this.GetValue(ShowNodesProperty);
            }
            set
            {
                this.SetValue(ShowNodesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets contour line type.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line type. This is a dependency property.")]
        [DefaultValue(ContourLineTypeXY.None)]
        public ContourLineTypeXY ContourLineType
        {
            get
            {
                return (ContourLineTypeXY)this.GetValue(ContourLineTypeProperty);
            }
            set
            {
                this.SetValue(ContourLineTypeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets contour line style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets contour line style. This is a dependency property.")]
        public virtual LineStyle ContourLineStyle
        {
            get
            {
                return (LineStyle)this.GetValue(ContourLineStyleProperty);
            }
            set
            {
                this.SetValue(ContourLineStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets Contour Line Label settings.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets Contour Line Label settings. This is a dependency property.")]
        public ContourLineLabels ContourLineLabels
        {
            get
            {
                return (ContourLineLabels)this.GetValue(ContourLineLabelsProperty);
            }
            set
            {
                this.SetValue(ContourLineLabelsProperty, value);
            }
        }

        /// <summary>
        /// Determine DataCursor ResultTable visible data.
        /// This is a dependency property.
        /// </summary>
        [Description("Determine DataCursor ResultTable visible data. This is a dependency property.")]
        public IntensitySeriesCursorData VisibleCursorData
        {
            get
            {
                return (IntensitySeriesCursorData)this.GetValue(VisibleCursorDataProperty);
            }
            set
            {
                this.SetValue(VisibleCursorDataProperty, value);
            }
        }

        /// <summary>
        /// Enable DataCursor tracking.
        /// This is a dependency property.
        /// </summary>
        [Description("Enable DataCursor tracking. This is a dependency property.")]
        [DefaultValue(false)]
        public bool CursorTrackEnabled
        {
            get
            {
                return (bool)this.GetValue(CursorTrackEnabledProperty);
            }
            set
            {
                this.SetValue(CursorTrackEnabledProperty, value);
            }
        }

        /// <summary>
        /// Informs that something in the configuration has been changed.
        /// </summary>
        public override void InvalidateData()
        {
            // Dropping the cached levels makes the next CreateContourLineDrawDatas call run
            // ComputeContourLevels again with the current data and palette.
            this.m_contourLevels = null;

            // IntensityGridSeries keeps its own xmitm flag. It is set here and also in
            // ResizeColumns and ResizeRows, so every invalidation path raises it.
            if (this is IntensityGridSeries)
            {
                ((IntensityGridSeries)this).xmitm = true;
            }

            // The base invalidation runs after the local flags are set, so anything it triggers
            // already sees the rebuild request.
            this.m_rebuildBuffers = true;

            base.InvalidateData();
        }

        /// <summary>
        /// Refresh RenderingData.
        /// </summary>
        public void RefreshRenderingData(double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight)
        {
            // Public entry point. All the work is in the virtual RefreshRenderingDataInner, which
            // derived series can override.
            RefreshRenderingDataInner(xAxisMin, xAxisMax, sweepPageIndex, graphSegmentTop, graphSegmentHeight);
        }

        /// <summary>
        /// Construct surface series object.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            // Each Construct* call creates a child, keeps it in its m_ field and pushes it into
            // the matching dependency property. The property callbacks for contour style, stencil,
            // palette and label options then find the field already equal to the value and return
            // early.
            this.ConstructContourLine();
            this.ConstructWireframeLine();
            this.ConstructTitle();
            this.ConstructStencil();
            this.ConstructContourLabels();
            this.ConstructPalette();

            // kjwon is called on the palette once all children exist. SetPalette and
            // RefreshPalette make the same call whenever the palette changes.
            this.m_palette.kjwon();

            // Highlighting starts as None, both in the field and in the dependency property.
            this.m_mouseHighlight = Arction.Wpf.ChartingMVVM.Highlight.None;
            this.SetCurrentValue(HighlightingItemBase.HighlightProperty, this.m_mouseHighlight);
            this.SetCurrentValue(ContourLineLabelsProperty, this.m_contourLabelsOptions);
        }

        /// <summary>
        /// Constructor for Stencil.
        /// </summary>
        private void ConstructStencil()
        {
            // The stencil is created with this series as its owner and mirrored into
            // StencilProperty.
            this.m_intensitySeriesStencil = new IntensitySeriesStencil(this);
            this.SetCurrentValue(StencilProperty, this.m_intensitySeriesStencil);
        }

        /// <summary>
        /// Constructor for Title.
        /// </summary>
        private void ConstructTitle()
        {
            // The callback for TitleProperty has no equality check, so this SetCurrentValue runs
            // SetTitle. SetTitle finds the same object, keeps it and passes this series to it
            // through yspxo.
            this.m_title = new Arction.Wpf.ChartingMVVM.Titles.SeriesTitle(this);

            this.SetCurrentValue(TitleProperty, this.m_title);
        }

        /// <summary>
        /// Constructor for Palette.
        /// </summary>
        private void ConstructPalette()
        {
            // Free resources.
            if (this.m_palette != null)
            {
                // ConstructPalette also runs from SetPalette when the property is set to null. Any
                // palette still held is disposed before it is replaced.
                m_palette.Dispose();
            }

            // Alpha channel.
            int alpha = 255;
            // The new palette takes this series as its owner. kjwom runs before any range values
            // are written.
            this.m_palette = new ValueRangePalette(this);
            this.m_palette.kjwom();

            // Construct a new palette.
            this.m_palette.m_dMinValue = -50.0;

            // Six steps are created: Blue at -10, Teal at 10, Green at 25, Gold at 35, Red at 60
            // and White at 100. All are fully opaque through alpha 255, and the palette minimum is
            // -50.
            var paletteSteps = new PaletteStepCollection();

            // Each render-side ColorRD is converted with jdozb before it is handed to PaletteStep.
            var pnStep1 = new PaletteStep(this.m_palette, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, ColorRD.Blue)), -10.0);
            var pnStep2 = new PaletteStep(this.m_palette, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, ColorRD.Teal)), 10.0);
            var pnStep3 = new PaletteStep(this.m_palette, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, ColorRD.Green)), 25.0);
            var pnStep4 = new PaletteStep(this.m_palette, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, ColorRD.Gold)), 35.0);
            var pnStep5 = new PaletteStep(this.m_palette, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, ColorRD.Red)), 60.0);
            var pnStep6 = new PaletteStep(this.m_palette, ExtensionsClass.jdozb(ColorRD.FromArgb(alpha, ColorRD.White)), 100.0);
            paletteSteps.Add(pnStep1);
            paletteSteps.Add(pnStep2);
            paletteSteps.Add(pnStep3);
            paletteSteps.Add(pnStep4);
            paletteSteps.Add(pnStep5);
            paletteSteps.Add(pnStep6);

            // Apply range values.
            this.m_palette.SetCurrentValue(Arction.Wpf.ChartingMVVM.ValueRangePalette.MinValueProperty, this.m_palette.m_dMinValue);
            // The palette's own dependency properties receive the minimum and the step collection,
            // so its properties match its fields.
            this.m_palette.SetCurrentValue(Arction.Wpf.ChartingMVVM.ValueRangePalette.StepsProperty, paletteSteps);

            // OnValueRangePaletteChanged finds m_palette already equal to this non-null object and
            // returns, so SetPalette is not entered again.
            this.SetCurrentValue(ValueRangePaletteProperty, this.m_palette);
        }

        /// <summary>
        /// Constructor for Contour Line.
        /// </summary>
        private void ConstructContourLine()
        {
            this.m_contourLineStyle = new LineStyle(this);
            // The color field and m_colorUI are both set through xjasu before they are copied into
            // the dependency property below.
            ChartTools.xjasu(ref this.m_contourLineStyle.xmhzk, ColorRD.Black, ref this.m_contourLineStyle.m_colorUI);
            this.m_contourLineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            // Default contour line: black, normal anti-aliasing, width 1.
            this.m_contourLineStyle.m_dWidth = 1.0;

            // The dependency properties are fed from the fields just set, so the field and
            // property views of the style agree.
            this.m_contourLineStyle.SetCurrentValue(LineStyle.ColorProperty, ExtensionsClass.jdozb(this.m_contourLineStyle.xmhzk));
            this.m_contourLineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, this.m_contourLineStyle.m_enumAntiAliasing);
            this.m_contourLineStyle.SetCurrentValue(LineStyle.WidthProperty, this.m_contourLineStyle.m_dWidth);

            this.SetCurrentValue(ContourLineStyleProperty, this.m_contourLineStyle);
        }

        /// <summary>
        /// Constructor for Wireframe Line.
        /// </summary>
        private void ConstructWireframeLine()
        {
            // The wireframe style gets the same defaults as the contour style: black, normal
            // anti-aliasing, width 1.
            this.m_lineStyleWireframe = new LineStyle(this);
            ChartTools.xjasu(ref this.m_lineStyleWireframe.xmhzk, ColorRD.Black, ref this.m_lineStyleWireframe.m_colorUI);
            this.m_lineStyleWireframe.m_enumAntiAliasing = LineAntialias.Normal;
            this.m_lineStyleWireframe.m_dWidth = 1.0;

            this.m_lineStyleWireframe.SetCurrentValue(LineStyle.ColorProperty, ExtensionsClass.jdozb(this.m_lineStyleWireframe.xmhzk));
            this.m_lineStyleWireframe.SetCurrentValue(LineStyle.AntiAliasingProperty, this.m_lineStyleWireframe.m_enumAntiAliasing);
            this.m_lineStyleWireframe.SetCurrentValue(LineStyle.WidthProperty, this.m_lineStyleWireframe.m_dWidth);

            // OnWireframeLineStyleChanged finds the field already equal to this non-null style and
            // returns without calling SetWireframeLineStyle.
            this.SetCurrentValue(WireframeLineStyleProperty, this.m_lineStyleWireframe);
        }

        /// <summary>
        /// Constructor for Contour Line Labels.
        /// </summary>
        private void ConstructContourLabels()
        {
            // Label options are rebuilt from scratch. Any old instance is disposed first, because
            // yspxo also calls this method when the options are missing.
            if (this.m_contourLabelsOptions != null)
            {
                m_contourLabelsOptions.Dispose();
            }
            this.m_contourLabelsOptions = new ContourLineLabels(this);
            this.SetCurrentValue(ContourLineLabelsProperty, this.m_contourLabelsOptions);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Order of release: the static GPU buffers of both pages, then the draw data of
                // both pages, then FreeDrawData, which also marks both pages invalid.
                this.DisposeStaticBuffers(0);
                this.DisposeStaticBuffers(1);

                this.DisposeDrawData(0);
                this.DisposeDrawData(1);
                this.FreeDrawData(false);

                // Free children.
                if (this.m_contourLineStyle != null)
                {
                    m_contourLineStyle.Dispose();
                }

                if (this.m_intensitySeriesStencil != null)
                {
                    m_intensitySeriesStencil.Dispose();
                }

                if (this.m_lineStyleWireframe != null)
                {
                    m_lineStyleWireframe.Dispose();
                }

                if (this.m_palette != null)
                {
                    m_palette.Dispose();
                }

                if (this.m_title != null)
                {
                    m_title.Dispose();
                }

                if (this.m_contourLabelsOptions != null)
                {
                    m_contourLabelsOptions.Dispose();
                }

                // Vertex and index buffers still non-null at this point are released here. This
                // happens only when xmhzi passes jdpbu and has a renderer.
                if (ExtensionsClass.jdpbu(xmhzi, true) && xmhzi.m_rd != null)
                {
                    if (this.m_vertexBufferPage0 != null)
                    {
                        xmhzi.m_rd.DisposeVertexBuffer(ref this.m_vertexBufferPage0);
                    }
                    if (this.m_vertexBufferPage1 != null)
                    {
                        xmhzi.m_rd.DisposeVertexBuffer(ref this.m_vertexBufferPage1);
                    }
                    if (this.m_indexBufferPage0 != null)
                    {
                        xmhzi.m_rd.DisposeIndexBuffer(ref this.m_indexBufferPage0);
                    }
                    if (this.m_indexBufferPage1 != null)
                    {
                        xmhzi.m_rd.DisposeIndexBuffer(ref this.m_indexBufferPage1);
                    }
                }
            }

            // These references are cleared even when disposing is false. In that case the children
            // are dropped without being disposed.
            this.m_data = null;
            this.m_contourLineStyle = null;
            this.m_intensitySeriesStencil = null;
            this.m_lineStyleWireframe = null;
            this.m_palette = null;
            this.m_title = null;
            this.m_contourLabelsOptions = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Data / Create table.
        /// </summary>
        public virtual void CreateNewDataArray(int sizeX, int sizeY)
        {
            // Create the new grid.
            this.m_data = new IntensityPoint[sizeX, sizeY];

            // Reset default value.
            for (int y = 0; y < sizeY; y++)
            {
                // Points are indexed [x, y], so the first dimension holds columns and the second
                // holds rows. Only Y and Color are set; X and Value keep the default of the
                // IntensityPoint struct.
                for (int x = 0; x < sizeX; x++)
                {
                    this.m_data[x, y].Y = this.m_dInitialValue;
                    this.m_data[x, y].Color = this.m_toneColorUI;
                }
            }

            // Set size members.
            this.m_iSizeX = sizeX;
            // Size fields are updated after the fill. Callers such as ResizeColumns read
            // m_data.GetLength again anyway.
            this.m_iSizeY = sizeY;
        }

        /// <summary>
        /// Keep series data during resize.
        /// </summary>
        /// <param name="iNewSizeX">Amount of columns in the new series.</param>
        /// <param name="iNewSizeY">Amount of rows in the new series.</param>
        private void ResizeKeepingData(int iNewSizeX, int iNewSizeY)
        {
            // Old sizes count as 0 when no grid exists yet, so any nonzero request goes on to the
            // copy.
            int iSizeX = 0, iSizeY = 0;
            if (m_data != null)
            {
                iSizeX = m_data.GetLength(0);
                iSizeY = m_data.GetLength(1);
            }

            // If nothing to do.
            if (iNewSizeX == iSizeX && iNewSizeY == iSizeY)
            {
                // An unchanged size leaves the grid and its array reference untouched.
                // OnDataChanged relies on this when it pushes the sizes back into SizeX and SizeY.
                return;
            }

            // Save previous values.
            IntensityPoint[,] savedPoints = new IntensityPoint[iSizeX, iSizeY];
            // Only the overlap of the old and new grids is copied. For example, old 4x3 and new
            // 2x5 give xSize 2 and ySize 3, so a 2x3 block survives and new rows 3 and 4 get the
            // initial value.
            int ySize = iNewSizeY;
            if (iSizeY < ySize)
            {
                ySize = iSizeY;
            }

            int xSize = iNewSizeX;
            if (iSizeX < xSize)
            {
                xSize = iSizeX;
            }

            for (int y = 0; y < ySize; y++)
            {
                for (int x = 0; x < xSize; x++)
                {
                    // savedPoints is sized like the old grid, so indices inside the overlap are
                    // always valid in it.
                    savedPoints[x, y].X = this.m_data[x, y].X;
                    savedPoints[x, y].Y = this.m_data[x, y].Y;
                    savedPoints[x, y].Value = this.m_data[x, y].Value;
                }
            }

            // Create with default values.
            this.CreateNewDataArray(iNewSizeX, iNewSizeY);

            // Restore original values.
            for (int y = 0; y < ySize; y++)
            {
                for (int x = 0; x < xSize; x++)
                {
                    // Y is restored for every series type. Color always comes from
                    // CreateNewDataArray, which means the tone color.
                    m_data[x, y].Y = savedPoints[x, y].Y;
                }
            }

            // Restore 3D data for mesh series.
            if (this is IntensityMeshSeries)
            {
                // X and Value are restored only for IntensityMeshSeries. Other series get X and
                // Value from the fresh array, which leaves them at 0.
                for (int y = 0; y < ySize; y++)
                {
                    for (int x = 0; x < xSize; x++)
                    {
                        m_data[x, y].X = savedPoints[x, y].X;
                        m_data[x, y].Value = savedPoints[x, y].Value;
                    }
                }
            }
        }

        /// <summary>
        /// Resize the spacing of columns in a dynamic way.
        /// </summary>
        private void ResizeColumns(int iNewSizeX)
        {
            // With no grid yet, a fresh one is created using the current row count.
            if (m_data == null)
            {
                this.CreateNewDataArray(iNewSizeX, m_iSizeY);
            }
            else
            {
                this.ResizeKeepingData(iNewSizeX, m_iSizeY);
            }

            // Rebuild if number of grid steps in X dimension is different.
            this.m_rebuildBuffers = (iNewSizeX != m_iSizeX);

            // The column count is read back from the grid actually created, not taken from the
            // request.
            this.m_iSizeX = m_data.GetLength(0);
            // m_bAddingPoints is raised under m_lockPointsChanged while Data is updated.
            // SetCurrentValue runs OnDataChanged only when the array reference has changed, which
            // is the case whenever CreateNewDataArray ran.
            lock (m_lockPointsChanged)
            {
                m_bAddingPoints = true;

                // Apply.
                this.SetCurrentValue(DataProperty, this.m_data);
            }

            // IntensityGridSeries is flagged through xmitm, as in InvalidateData.
            if (this is IntensityGridSeries)
            {
                ((IntensityGridSeries)this).xmitm = true;
            }
        }

        /// <summary>
        /// Resize the spacing of rows in a dynamic way.
        /// </summary>
        private void ResizeRows(int iNewSizeY)
        {
            // Same flow as ResizeColumns, but the current column count is kept and the rows
            // change.
            if (m_data == null)
            {
                this.CreateNewDataArray(m_iSizeX, iNewSizeY);
            }
            else
            {
                this.ResizeKeepingData(m_iSizeX, iNewSizeY);
            }

            // Rebuild if number of grid steps is different.
            this.m_rebuildBuffers = (iNewSizeY != m_iSizeX);

            // The row count starts at 0 and is replaced by the real second dimension whenever a
            // grid exists.
            this.m_iSizeY = 0;
            if (m_data != null)
            {
                this.m_iSizeY = m_data.GetLength(1);
            }

            // As in ResizeColumns, the Data property receives the grid under m_lockPointsChanged
            // with m_bAddingPoints raised.
            lock (m_lockPointsChanged)
            {
                this.m_bAddingPoints = true;

                // Apply.
                this.SetCurrentValue(DataProperty, m_data);
            }

            if (this is IntensityGridSeries)
            {
                ((IntensityGridSeries)this).xmitm = true;
            }
        }

        /// <summary>
        /// Series title.
        /// </summary>
        private void SetTitle(Arction.Wpf.ChartingMVVM.Titles.SeriesTitle value)
        {
            // Free resources.
            if (this.m_title != null && this.m_title != value)
            {
                // The old title is disposed only when a different object replaces it, so setting
                // the same title again keeps it alive.
                m_title.Dispose();
            }

            this.m_title = value;

            if (this.m_title != null)
            {
                // yspxo is given this series as the owner of the title.
                this.m_title.yspxo(this);
            }
            else
            {
                // A null title is never kept. ConstructTitle builds a default one and stores it in
                // the property.
                this.ConstructTitle();
            }
        }

        /// <summary>
        /// Color palette for Y value information.
        /// </summary>
        private void SetPalette(ValueRangePalette? value)
        {
            // Palette colors feed the vertex colors, so any palette assignment requests a buffer
            // rebuild, even when the same palette is assigned again.
            this.m_rebuildBuffers = true;

            // Free resources.
            if (this.m_palette != null && this.m_palette != value)
            {
                this.m_palette.Dispose();
            }
            this.m_palette = value;

            if (this.m_palette != null)
            {
                this.m_palette.yspxo(this);
            }
            else
            {
                this.ConstructPalette();
            }

            // kjwon runs in both branches. When ConstructPalette ran, m_palette is the new default
            // palette.
            this.m_palette.kjwon();
        }

        /// <summary>
        /// Wireframe line style.
        /// </summary>
        private void SetWireframeLineStyle(LineStyle? value)
        {
            // Free resources.
            if (this.m_lineStyleWireframe != null && this.m_lineStyleWireframe != value)
            {
                // Same replace-and-dispose rule as for the title; null falls back to
                // ConstructWireframeLine.
                this.m_lineStyleWireframe.Dispose();
            }
            this.m_lineStyleWireframe = value;

            if (this.m_lineStyleWireframe != null)
            {
                this.m_lineStyleWireframe.yspxo(this);
            }
            else
            {
                this.ConstructWireframeLine();
            }
        }

        /// <summary>
        /// Stencil.
        /// </summary>
        private void SetStencil(IntensitySeriesStencil? value)
        {
            // Free resources.
            if (this.m_intensitySeriesStencil != null && this.m_intensitySeriesStencil != value)
            {
                // Same replace-and-dispose rule; null falls back to ConstructStencil.
                m_intensitySeriesStencil.Dispose();
            }
            this.m_intensitySeriesStencil = value;

            if (this.m_intensitySeriesStencil != null)
            {
                this.m_intensitySeriesStencil.yspxo(this);
            }
            else
            {
                this.ConstructStencil();
            }
        }

        /// <summary>
        /// Contour line style.
        /// </summary>
        private void SetContourLineStyle(LineStyle? value)
        {
            // Free resources.
            if (this.m_contourLineStyle != null && this.m_contourLineStyle != value)
            {
                // Same replace-and-dispose rule; null falls back to ConstructContourLine.
                this.m_contourLineStyle.Dispose();
            }
            this.m_contourLineStyle = value;

            if (this.m_contourLineStyle != null)
            {
                this.m_contourLineStyle.yspxo(this);
            }
            else
            {
                this.ConstructContourLine();
            }
        }

        /// <summary>
        /// Contour line labels.
        /// </summary>
        private void SetContourLabels(ContourLineLabels value)
        {
            // Free resources.
            if (this.m_contourLabelsOptions != null && this.m_contourLabelsOptions != value)
            {
                // Same replace-and-dispose rule; null falls back to ConstructContourLabels.
                m_contourLabelsOptions.Dispose();
            }
            this.m_contourLabelsOptions = value;

            if (this.m_contourLabelsOptions != null)
            {
                this.m_contourLabelsOptions.yspxo(this);
            }
            else
            {
                this.ConstructContourLabels();
            }
        }

        // Set tone color.
        private void SetToneColor(Color color)
        {
            // Both forms are set together so that veldv (m_toneColor) and CreateNewDataArray and
            // Clear (m_toneColorUI) always see the same tone.
            this.m_toneColorUI = color;
            this.m_toneColor = ExtensionsClass.jdoza(this.m_toneColorUI);
        }

        /// <summary>
        /// Return value and title.
        /// </summary>
        internal override bool wwiko(out string sTitle)
        {
            // m_title must be non-null here. The Set* and Construct* methods never leave it null
            // while the series is alive.
            sTitle = this.m_title.m_strTitleText;

            // If this series is to be shown.
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Title color as text rendering style color.
        /// </summary>
        internal override ColorRD wwikp()
        {
            // Title color in its render-side form.
            return this.m_title.xmhzk;
        }

        /// <summary>
        /// Get the set fill color by value from the ValueRangePalette.
        /// </summary>
        private ColorRD GetPaletteColorForValue()
        {
            // Looks up m_currentValue in the palette and converts the WPF color to ColorRD.
            this.m_palette.GetColorByValue(this.m_currentValue, out Color tempColor);

            return ExtensionsClass.jdoza(tempColor);
        }

        internal override ColorRD veldv()
        {
            // Transparent is returned for fill style None unless the wireframe type is
            // DotsPaletted or WireframePalettedByValue, and for any style not listed below.
            ColorRD tempColor = ColorRD.Transparent;

            switch (this.m_fillStyle)
            {
                // The color stored on the source point is used as it is. m_currentPointColor must
                // already hold it.
                case IntensityFillStyle.FromSurfacePoints:
                    tempColor = this.m_currentPointColor;
                    break;

                case IntensityFillStyle.None:
                    // With no fill, the palette still colors dots or wireframe lines that are
                    // paletted by value.
                    if (this.m_wireframeType == SurfaceWireframeType.DotsPaletted || this.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
                    {
                        tempColor = this.GetPaletteColorForValue();
                    }
                    break;

                case IntensityFillStyle.Paletted:
                    tempColor = this.GetPaletteColorForValue();
                    break;

                // Toned fill ignores the value and returns the single tone color.
                case IntensityFillStyle.Toned:
                    tempColor = this.m_toneColor;
                    break;
            }

            return tempColor;
        }

        /// <summary>
        /// Clear data.
        /// </summary>
        public override void Clear()
        {
            // Clearing always requests a buffer rebuild, even when there is no grid.
            this.m_rebuildBuffers = true;

            // Reset data.
            if (this.m_data != null)
            {
                // Get data sizes.
                int ySize = 0;
                // GetLength(1) is read only when there are columns. With zero columns ySize stays
                // 0 and both loops are skipped.
                int xSize = m_data.GetLength(0);
                if (xSize > 0)
                {
                    ySize = m_data.GetLength(1);
                }

                // Reset all values using the same initial value.
                for (int yIndex = 0; yIndex < ySize; yIndex++)
                {
                    for (int xIndex = 0; xIndex < xSize; xIndex++)
                    {
                        // Clear resets Value, not Y, and sets Color to the tone color. Positions X
                        // and Y are kept.
                        m_data[xIndex, yIndex].Value = m_dInitialValue;
                        m_data[xIndex, yIndex].Color = m_toneColorUI;
                    }
                }
            }

            // Dispose cache.
            this.FreeDrawData(false);

            // Update.
            yspxn(this, this, 0u, "");
        }

        /// <summary>
        /// Releases draw data of both sweep pages and the title, then marks both pages invalid so
        /// the next refresh rebuilds them.
        /// </summary>
        internal override void FreeDrawData(bool freeAll = false)
        {
            // Free buffers.
            this.FreeBuffers(0);
            this.FreeBuffers(1);

            base.FreeDrawData(freeAll);

            // Free children.
            if (this.m_title != null)
            {
                this.m_title.FreeDrawData();
            }

            // If not initialized (just created).
            if (this.m_renderingDataInvalid == null)
            {
                this.m_renderingDataInvalid = new bool[2];
            }

            // Both pages are marked invalid after the buffers are freed, so
            // RefreshRenderingDataInner rebuilds each page on its next call.
            this.m_renderingDataInvalid[0] = true;
            this.m_renderingDataInvalid[1] = true;

            // Free GPU memory objects.
            this.DisposeStaticBuffers(0);
            this.DisposeStaticBuffers(1);

            this.DisposeDrawData(0);
            this.DisposeDrawData(1);
        }

        internal virtual void DisposeDrawData(int sweepPageIndex)
        {
            // Page 0 draw data lives in the segment lists, so page 0 clears those lists through
            // jdpbf. Page 1 disposes its single draw data fields and the contour array.
            if (sweepPageIndex == 0)
            {
                ExtensionsClass.jdpbf<ryect>(this.m_fillSegments);
                ExtensionsClass.jdpbf<ryect>(this.m_secondarySegments);
                ExtensionsClass.jdpbf<ryect>(this.m_tertiarySegments);
                ExtensionsClass.jdpbf<ryect>(this.m_wireframeSegments);
                ExtensionsClass.jdpbf<ryect>(this.m_contourLineSegments);
            }
            else
            {
                DrawData.DisposeAndNull(ref this.m_fillDrawData);
                DrawData.DisposeAndNull(ref this.m_secondaryDrawData);
                DrawData.DisposeAndNull(ref this.m_tertiaryDrawData);
                DrawData.DisposeAndNull(ref this.m_wireframeDrawData);
                DrawData.Dispose(this.m_contourLineDrawDatas);
                // The contour array is nulled after its elements are disposed, so later code sees
                // no contour data for page 1.
                this.m_contourLineDrawDatas = null;
            }
        }

        internal override void wwikr()
        {
            // The base release runs first; this class adds only its auxiliary draw data.
            base.wwikr();
            DrawData.DisposeAndNull(ref this.m_auxDrawData);
        }

        internal void RefreshPalette()
        {
            // Does nothing while there is no palette.
            if (this.m_palette != null)
            {
                m_palette.kjwon();
            }
        }

        /// <summary>
        /// Gets minimums and maximums of the data. The base implementation returns false.
        /// </summary>
        public virtual bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY, out double minValue, out double maxValue)
        {
            minX = 0.0;
            maxX = 0.0;
            minY = 0.0;
            maxY = 0.0;
            minValue = 0.0;
            maxValue = 0.0;
            return false;
        }

        /// <summary>
        /// Dispose vertex and index buffers of a sweep page.
        /// </summary>
        protected void DisposeStaticBuffers(int sweepPageIndex)
        {
            // Each page releases its own vertex, index and extra index buffer. Without a renderer
            // on xmhzi that passes jdpbu, nothing is released.
            if (sweepPageIndex == 0)
            {
                if (ExtensionsClass.jdpbu(xmhzi, true) && xmhzi.m_rd != null)
                {
                    xmhzi.m_rd.DisposeVertexBuffer(ref this.m_vertexBufferPage0);
                    xmhzi.m_rd.DisposeIndexBuffer(ref this.m_indexBufferPage0);
                    xmhzi.m_rd.DisposeIndexBuffer(ref this.m_extraIndexBufferPage0);
                }
            }
            else if (ExtensionsClass.jdpbu(xmhzi, true) && xmhzi.m_rd != null)
            {
                xmhzi.m_rd.DisposeVertexBuffer(ref this.m_vertexBufferPage1);
                xmhzi.m_rd.DisposeIndexBuffer(ref this.m_indexBufferPage1);
                xmhzi.m_rd.DisposeIndexBuffer(ref this.m_extraIndexBufferPage1);
            }
        }

        /// <summary>
        /// Scale value relative to range into the positive integer range.
        /// </summary>
        internal static int ScaleToIntRange(double value, double range)
        {
            // Maps value onto 0 to 2^31 in proportion to range, and clamps results at or above
            // int.MaxValue to int.MaxValue. For example, with value 5 and range 10 the result is
            // 1073741824. The caller must pass a range other than zero.
            double scaled = value * 2147483648.0 / range;
            // Clamping happens only at the top. A negative value maps to a negative int: value -5
            // with range 10 gives -1073741824.
            if (scaled >= int.MaxValue)
            {
                scaled = int.MaxValue;
            }

            return (int)scaled;
        }

        /// <summary>
        /// Rebuild rendering data of a sweep page.
        /// </summary>
        internal virtual void RefreshRenderingDataInner(double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight)
        {
            // Order: build rendering points, then fill, secondary and tertiary draw data, then
            // wireframe, then contour lines, then labels. Wireframe and contours all read the
            // m_renderingPoints produced by the first step.
            int dataSizeX = 0;
            int dataSizeY = 0;
            // Nothing is built until a Y axis index is assigned and the renderer, view and both
            // axes (xmiaq and xmiar, resolved in yspxo) exist. The page's invalid flag is not
            // changed on this path.
            if (m_iAssignYAxisIndex < 0 || xmhzi == null || xmhzi.m_rd == null || xmhzi.m_viewXY == null || xmiaq == null || xmiar == null)
            {
                return;
            }

            int sizeX = m_iSizeX;
            int sizeY = m_iSizeY;
            if (m_data == null)
            {
                // The grid must exist in m_data even when jagged value data was set; otherwise
                // nothing is built.
                return;
            }

            dataSizeX = m_data.GetLength(0);
            dataSizeY = m_data.GetLength(1);
            int cellsX = dataSizeX - 1;
            int cellsY = dataSizeY - 1;
            // A grid of 3x4 points has 2x3 cells, 12 vertices and 2*2*3 = 12 triangles, two per
            // cell.
            int vertexCount = dataSizeX * dataSizeY;
            int triangleCount = cellsX * cellsY * 2;
            // A grid one point wide or tall has no cells. The page is marked valid because there
            // is nothing to draw.
            if (triangleCount == 0)
            {
                m_renderingDataInvalid[sweepPageIndex] = false;
                return;
            }

            // Source point colors are needed for point-colored dots, point-colored wireframe and
            // FromSurfacePoints fill.
            bool useSourcePointColors = m_wireframeType == SurfaceWireframeType.DotsSourcePointColored
                || m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored
                || m_fillStyle == IntensityFillStyle.FromSurfacePoints;

            // bkiyr fills m_renderingPoints by ref for this page from m_data, the axes and the X
            // range given.
            xmhzi.m_viewXY.bkiyr(ref m_renderingPoints, this, useSourcePointColors, m_bShowNodes, m_valuesDataOrder, sweepPageIndex, m_data,
                graphSegmentTop, graphSegmentHeight, xAxisMin, xAxisMax, xmiaq, xmiar, sizeX, sizeY);

            DrawData? fillDrawData = null;
            DrawData? secondaryDrawData = null;
            DrawData? tertiaryDrawData = null;
            // Returns up to three draw data objects and the primitive count. It also updates both
            // pages' buffers, the static surface type and m_intensityGridIsTooBig by ref.
            xmhzi.m_rd.MakeIntensityDrawData(xAxisMin, xAxisMax, xmiaq.m_bReversed, sweepPageIndex, graphSegmentTop, graphSegmentHeight,
                dataSizeX, dataSizeY, out fillDrawData, out secondaryDrawData, out tertiaryDrawData, vertexCount, triangleCount, out m_drawPrimitiveCount,
                m_bUserInteraction, m_optimization, m_fillStyle, m_contourLineType, m_wireframeType,
                m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, m_bUseCrossTriangulating, m_bShowNodes, m_toneColor.Color,
                m_renderingPoints, ref m_vertexBufferPage0, ref m_indexBufferPage0, ref m_vertexBufferPage1, ref m_indexBufferPage1,
                ref m_extraIndexBufferPage0, ref m_extraIndexBufferPage1, ref m_staticSurfaceDrawDataType, ref m_intensityGridIsTooBig);

            int segmentIndex = -1;
            if (sweepPageIndex == 0)
            {
                // Page 0 draw data goes into the segment selected by GetSegmentIndex. This call
                // appends a new entry to all five lists when no existing one matches the current X
                // axis segment.
                segmentIndex = GetSegmentIndex();
                if (fillDrawData != null)
                {
                    m_fillSegments[segmentIndex].axnrw(fillDrawData);
                }
                if (secondaryDrawData != null)
                {
                    m_secondarySegments[segmentIndex].axnrw(secondaryDrawData);
                }
                if (tertiaryDrawData != null)
                {
                    m_tertiarySegments[segmentIndex].axnrw(tertiaryDrawData);
                }
            }
            else
            {
                // Page 1 keeps a single set and assigns the new draw data to the fields directly.
                m_fillDrawData = fillDrawData;
                m_secondaryDrawData = secondaryDrawData;
                m_tertiaryDrawData = tertiaryDrawData;
            }

            // The wireframe is built from the same rendering points. It is stored only when the
            // renderer returns one.
            DrawData? wireframeDrawData = RebuildWireframe(dataSizeX, dataSizeY);
            if (wireframeDrawData != null)
            {
                if (sweepPageIndex == 0)
                {
                    m_wireframeSegments[segmentIndex].axnrw(wireframeDrawData);
                }
                else
                {
                    m_wireframeDrawData = wireframeDrawData;
                }
            }

            // Contour draw data uses the same X range as the fill. For page 1 the caller passes
            // the range already shifted.
            DrawData[]? contourLineDrawDatas = CreateContourLineDrawDatas(xAxisMin, xAxisMax, graphSegmentTop, graphSegmentHeight);
            if (contourLineDrawDatas != null)
            {
                if (sweepPageIndex == 0)
                {
                    m_contourLineSegments[segmentIndex].axnrx(contourLineDrawDatas);
                }
                else
                {
                    m_contourLineDrawDatas = contourLineDrawDatas;
                }
            }

            // Labels need contour draw data and visible label options. Otherwise the page's
            // previous label list stays in place.
            if (m_contourLabelsOptions.m_bVisible && contourLineDrawDatas != null)
            {
                List<BatchTextDrawItem>? labels = CreateContourLabels(contourLineDrawDatas);
                if (sweepPageIndex == 0)
                {
                    m_contourLabelsPage0 = labels;
                }
                else
                {
                    m_contourLabelsPage1 = labels;
                }
            }

            // Reached only after a full rebuild, so the render loop can skip this page until it is
            // invalidated again.
            m_renderingDataInvalid[sweepPageIndex] = false;
        }

        /// <summary>
        /// Find the draw data index of the current X axis segment, adding one if not found.
        /// </summary>
        internal int GetSegmentIndex()
        {
            // Searches fill, then secondary, tertiary and wireframe lists for an entry whose axnry
            // matches xmiaq.xmjos. The first match wins and the index is shared by all five lists.
            int index = -1;
            if (0 < m_fillSegments.Count)
            {
                for (int i = 0; i < m_fillSegments.Count; i++)
                {
                    // xmiaq.xmjos is the key for one X axis segment. Every entry created below is
                    // built from the same key.
                    if (m_fillSegments[i].axnry(xmiaq.xmjos))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index < 0 && 0 < m_secondarySegments.Count)
            {
                for (int i = 0; i < m_secondarySegments.Count; i++)
                {
                    if (m_secondarySegments[i].axnry(xmiaq.xmjos))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index < 0 && 0 < m_tertiarySegments.Count)
            {
                for (int i = 0; i < m_tertiarySegments.Count; i++)
                {
                    if (m_tertiarySegments[i].axnry(xmiaq.xmjos))
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index < 0 && 0 < m_wireframeSegments.Count)
            {
                for (int i = 0; i < m_wireframeSegments.Count; i++)
                {
                    if (m_wireframeSegments[i].axnry(xmiaq.xmjos))
                    {
                        index = i;
                        break;
                    }
                }
            }

            // No match in any list: one entry is appended to every list, keeping all five the same
            // length. The new last index is returned.
            if (index < 0)
            {
                m_fillSegments.Add(new ryect(xmiaq.xmjos));
                m_secondarySegments.Add(new ryect(xmiaq.xmjos));
                m_tertiarySegments.Add(new ryect(xmiaq.xmjos));
                m_wireframeSegments.Add(new ryect(xmiaq.xmjos));
                m_contourLineSegments.Add(new ryect(xmiaq.xmjos));
                index = m_fillSegments.Count - 1;
            }

            return index;
        }

        /// <summary>
        /// Create contour line labels for the contour routes.
        /// </summary>
        private List<BatchTextDrawItem>? CreateContourLabels(object[] contourLineDrawDatas)
        {
            // Label placement reads m_contourLevels, which CreateContourLineDrawDatas fills before
            // this is called. The draw data argument is only checked for null.
            if (xmhzi == null || xmhzi.m_viewXY == null || contourLineDrawDatas == null)
            {
                return null;
            }

            // Every route of every level becomes one record holding its level, its index and its
            // point count.
            var routeInfos = new List<ContourRouteInfo>(10);
            int levelCount = m_contourLevels.Count;
            for (int levelIndex = 0; levelIndex < levelCount; levelIndex++)
            {
                ContourLevel level = m_contourLevels[levelIndex];
                List<ryeal[]> routes = level.Routes;
                if (routes != null)
                {
                    for (int routeIndex = 0; routeIndex < routes.Count; routeIndex++)
                    {
                        var info = new ContourRouteInfo();
                        info.LevelIndex = levelIndex;
                        info.LevelValue = level.Value;
                        info.RouteIndex = routeIndex;
                        info.PointCount = routes[routeIndex].Length;
                        routeInfos.Add(info);
                    }
                }
            }

            // Routes are processed shortest first, and OrderBy keeps level order among equal
            // counts. Labels placed later must avoid the circles of labels placed earlier.
            List<ContourRouteInfo> sortedInfos = routeInfos.OrderBy(info => info.PointCount).ToList();
            var labels = new List<BatchTextDrawItem>();
            int infoCount = sortedInfos.Count;
            for (int i = 0; i < infoCount; i++)
            {
                double levelValue = sortedInfos[i].LevelValue;
                // The route points are copied into SeriesPoint form from oexpc and oexpd before
                // placement.
                SeriesPoint[] points = new SeriesPoint[sortedInfos[i].PointCount];
                ryeal[] route = m_contourLevels[sortedInfos[i].LevelIndex].Routes[sortedInfos[i].RouteIndex];
                for (int j = 0; j < route.Length; j++)
                {
                    points[j].X = route[j].oexpc;
                    points[j].Y = route[j].oexpd;
                }

                AddContourLabel(points, levelValue, ref labels);
            }

            return labels;
        }

        /// <summary>
        /// Place a label on the straightest free part of a contour route.
        /// </summary>
        private void AddContourLabel(SeriesPoint[] points, double levelValue, ref List<BatchTextDrawItem> labels)
        {
            // Finds the straightest stretch of the route by sliding a window of point angles and
            // taking the lowest circular variance. If that spot overlaps an earlier label, the
            // next best spots are tried; when none fits, no label is added.
            SharedFont font = m_contourLabelsOptions.xmhzl;
            // The label box is measured from the level value formatted with
            // m_strLabelsNumberFormat. That box sets both the window length and the overlap
            // radius.
            RectangleRD textRect = xmhzi.m_rd.MeasureStringTight(levelValue.ToString(m_contourLabelsOptions.m_strLabelsNumberFormat), ExtensionsClass.jdpea(font));
            int labelIndex = 0;
            int lastIndex = points.Length - 1;
            bool isClosed = false;
            // A route counts as closed when its first and last points are within a Manhattan
            // distance below 1e-15.
            if (Math.Abs(points[0].X - points[lastIndex].X) + Math.Abs(points[0].Y - points[lastIndex].Y) < 1e-15)
            {
                isClosed = true;
            }

            double[] xValues = new double[points.Length];
            double[] yValues = new double[points.Length];
            for (int i = 0; i <= lastIndex; i++)
            {
                xValues[i] = points[i].X;
                yValues[i] = points[i].Y;
            }

            // Angles and distances are measured on screen coordinates from the two axes, not on
            // data values.
            float[] xCoords = xmiaq.ValuesToCoords(xValues, false);
            float[] yCoords = xmiar.ValuesToCoords(yValues, false);
            double[] angles = new double[lastIndex + 1];
            RectangleRD segmentRect = xmiaq.xmjos.cunxg;
            // Containment checks pair each neighbor's X with the segment's vertical middle, so
            // only horizontal position is tested.
            float middleY = segmentRect.Y + segmentRect.Height / 2f;

            // Direction of the route at each point.
            for (int i = 0; i <= lastIndex; i++)
            {
                double angle;
                // At the first point a closed route uses its last point as the previous neighbor.
                // An open route uses the point itself, which gives a one-sided difference.
                if (i == 0)
                {
                    if (isClosed)
                    {
                        if (!segmentRect.Contains(xCoords[i + 1], middleY) || !segmentRect.Contains(xCoords[lastIndex], middleY))
                        {
                            // A point whose neighbors fall outside the segment horizontally is
                            // skipped and keeps angle 0.
                            continue;
                        }
                        angle = Math.Atan2(yCoords[i + 1] - yCoords[lastIndex], xCoords[i + 1] - xCoords[lastIndex]);
                    }
                    else
                    {
                        if (!segmentRect.Contains(xCoords[i + 1], middleY) || !segmentRect.Contains(xCoords[0], middleY))
                        {
                            continue;
                        }
                        angle = Math.Atan2(yCoords[i + 1] - yCoords[0], xCoords[i + 1] - xCoords[0]);
                    }
                }
                else if (i == lastIndex)
                {
                    // At the last point a closed route wraps to point 0 as the next neighbor. An
                    // open route uses the point itself.
                    if (isClosed)
                    {
                        if (!segmentRect.Contains(xCoords[0], middleY) || !segmentRect.Contains(xCoords[i - 1], middleY))
                        {
                            continue;
                        }
                        angle = Math.Atan2(yCoords[0] - yCoords[i - 1], xCoords[0] - xCoords[i - 1]);
                    }
                    else
                    {
                        if (!segmentRect.Contains(xCoords[lastIndex], middleY) || !segmentRect.Contains(xCoords[i - 1], middleY))
                        {
                            continue;
                        }
                        angle = Math.Atan2(yCoords[lastIndex] - yCoords[i - 1], xCoords[lastIndex] - xCoords[i - 1]);
                    }
                }
                else
                {
                    // Interior points use a central difference: the angle of the line from point
                    // i-1 to point i+1.
                    if (!segmentRect.Contains(xCoords[i + 1], middleY) || !segmentRect.Contains(xCoords[i - 1], middleY))
                    {
                        continue;
                    }
                    angle = Math.Atan2(yCoords[i + 1] - yCoords[i - 1], xCoords[i + 1] - xCoords[i - 1]);
                }

                angles[i] = angle;
            }

            // Adds squared pixel step lengths. sqrt(sumOfSquares / lastIndex) below is the RMS
            // distance between consecutive points.
            double sumOfSquares = 0.0;
            for (int i = 0; i < lastIndex; i++)
            {
                sumOfSquares += (yCoords[i + 1] - yCoords[i]) * (yCoords[i + 1] - yCoords[i]) + (xCoords[i + 1] - xCoords[i]) * (xCoords[i + 1] - xCoords[i]);
            }

            // Amount of route points covered by the label.
            int windowSize = (int)Math.Round((textRect.Width + textRect.Height) / Math.Sqrt(sumOfSquares / lastIndex));
            // windowSize is the label's width plus height divided by that RMS step, rounded. For a
            // 30x10 px text and a 5 px step: 40/5 = 8 points, halfWindow 4.
            int halfWindow = (int)Math.Round(windowSize * 0.5);
            // A route with fewer steps than the window gets no label.
            if (windowSize > lastIndex)
            {
                return;
            }

            // The window is at least two points, so a variance over more than one angle is always
            // computed.
            if (windowSize <= 1)
            {
                windowSize = 2;
                halfWindow = 1;
            }

            // On a closed route the window must fit into half of it; otherwise no label is added.
            if (isClosed && windowSize > lastIndex / 2)
            {
                return;
            }

            // For a closed route the first window is centered near point 0 and wraps. For an open
            // route it covers points 0 to windowSize-1.
            int[] windowIndices = new int[windowSize];
            for (int i = 0; i < windowSize; i++)
            {
                if (isClosed)
                {
                    // With windowSize 8, halfWindow 4 and lastIndex 20, index runs from -3 to 4,
                    // and -3, -2, -1 wrap to 18, 19, 20.
                    int index = i - halfWindow + 1;
                    if (index < 0)
                    {
                        windowIndices[i] = lastIndex + index + 1;
                    }
                    else if (index > lastIndex)
                    {
                        windowIndices[i] = index - lastIndex - 1;
                    }
                    else
                    {
                        windowIndices[i] = index;
                    }
                }
                else
                {
                    windowIndices[i] = i;
                }
            }

            // count always ends equal to windowSize. It divides the sums for every later window as
            // well.
            int count = 0;
            double[] variances = new double[lastIndex + 1];
            double[] meanAngles = new double[lastIndex + 1];
            double sinSum = 0.0;
            double cosSum = 0.0;
            for (int i = 0; i < windowSize; i++)
            {
                count++;
                sinSum += Math.Sin(angles[windowIndices[i]]);
                cosSum += Math.Cos(angles[windowIndices[i]]);
            }

            // The first window's result is stored at point 0 on a closed route and at point
            // halfWindow-1 on an open one, so the label sits near the window's middle.
            int bestIndex;
            if (isClosed)
            {
                bestIndex = 0;
            }
            else
            {
                bestIndex = halfWindow - 1;
            }

            // Circular statistics: the mean angle is atan2 of the mean sine and cosine, and
            // variance is 1 minus the mean resultant length. Eight equal angles give variance 0;
            // angles 0 and pi in equal numbers give variance 1.
            meanAngles[bestIndex] = Math.Atan2(sinSum / count, cosSum / count);
            variances[bestIndex] = 1.0 - Math.Sqrt(sinSum * sinSum + cosSum * cosSum) / count;
            double minVariance = variances[bestIndex];
            double firstSin = Math.Sin(angles[windowIndices[0]]);
            double firstCos = Math.Cos(angles[windowIndices[0]]);
            // A closed route moves its window center from 1 to lastIndex with wrapping. An open
            // route stays inside the route: with lastIndex 20, window 8 and half 4 the centers run
            // from 4 to 16, and the last window covers points 13 to 20.
            int start = 1;
            int end = lastIndex;
            if (!isClosed)
            {
                start = halfWindow;
                end = lastIndex - windowSize + halfWindow;
            }

            // Slide the window along the route and find the smallest angle variance.
            for (int i = start; i <= end; i++)
            {
                // The window indices are rebuilt for center i with the same wrap rule used for the
                // first closed window.
                for (int j = 0; j < windowSize; j++)
                {
                    int index = i + j - halfWindow + 1;
                    if (index < 0)
                    {
                        windowIndices[j] = lastIndex + index + 1;
                    }
                    else if (index > lastIndex)
                    {
                        windowIndices[j] = index - lastIndex - 1;
                    }
                    else
                    {
                        windowIndices[j] = index;
                    }
                }

                // The sums are updated in constant time: the old window's first angle leaves and
                // the new last angle enters. firstSin and firstCos then take the new first angle
                // for the next step.
                sinSum = sinSum - firstSin + Math.Sin(angles[windowIndices[windowSize - 1]]);
                cosSum = cosSum - firstCos + Math.Cos(angles[windowIndices[windowSize - 1]]);
                firstSin = Math.Sin(angles[windowIndices[0]]);
                firstCos = Math.Cos(angles[windowIndices[0]]);
                meanAngles[i] = Math.Atan2(sinSum / count, cosSum / count);
                variances[i] = 1.0 - Math.Sqrt(sinSum * sinSum + cosSum * cosSum) / count;
                // The comparison is strict, so among equal variances the earliest point is kept.
                if (minVariance > variances[i])
                {
                    minVariance = variances[i];
                    bestIndex = i;
                }
            }

            labelIndex = bestIndex;
            bool noPlaceFound = false;
            bool sorted = false;
            // candidateOrder runs parallel to variances, so sorting both together keeps track of
            // which point each variance belongs to.
            int[] candidateOrder = Enumerable.Range(0, variances.Length).ToArray();
            int candidatePosition = 0;

            // Move the label to the next best place while it overlaps earlier labels.
            if (!noPlaceFound)
            {
                int labelCount = labels.Count;
                bool overlaps;
                do
                {
                    // The label is treated as a circle with half the box diagonal as radius. A
                    // 30x10 box gives about 15.8 px.
                    double radius = 0.5 * Math.Sqrt(textRect.Width * textRect.Width + textRect.Height * textRect.Height);
                    double labelX = xCoords[labelIndex];
                    double labelY = yCoords[labelIndex];
                    overlaps = false;
                    for (int k = 0; k < labelCount; k++)
                    {
                        double otherX = labels[k].m_pnLocation.X;
                        double otherY = labels[k].m_pnLocation.Y;
                        // Two labels overlap when the sum of their radii exceeds the distance
                        // between their centers.
                        if ((labels[k].m_dRadius + radius) * 1.0 - Math.Sqrt((otherX - labelX) * (otherX - labelX) + (otherY - labelY) * (otherY - labelY)) > 0.0)
                        {
                            overlaps = true;
                            if (!sorted)
                            {
                                // Array.Sort with keys and items sorts variances ascending and
                                // moves candidateOrder with them. The inner loop then moves past
                                // leading entries that are exactly 0.0.
                                Array.Sort(variances, candidateOrder);
                                do
                                {
                                    candidatePosition++;
                                } while (candidatePosition < variances.Length && variances[candidatePosition] == 0.0);
                                sorted = true;
                            }

                            // The next candidate replaces labelIndex and breaks out of the scan,
                            // and the do-while checks all labels again at the new spot. Running
                            // out of candidates ends the search without a label.
                            candidatePosition++;
                            if (candidatePosition < candidateOrder.Length)
                            {
                                labelIndex = candidateOrder[candidatePosition];
                                break;
                            }

                            noPlaceFound = true;
                            break;
                        }
                    }
                } while (overlaps && !noPlaceFound);
            }

            if (!noPlaceFound)
            {
                // The label rectangle is centered on the chosen route point.
                RectangleRD labelRect = new RectangleRD(xCoords[labelIndex] - textRect.Width / 2f, yCoords[labelIndex] - textRect.Height / 2f, textRect.Width, textRect.Height);
                PointFloat location = new PointFloat((int)Math.Round(xCoords[labelIndex]), (int)Math.Round(yCoords[labelIndex]));
                var label = new BatchTextDrawItem(null, null, levelValue.ToString(m_contourLabelsOptions.m_strLabelsNumberFormat), location,
                    ExtensionsClass.jdpea(font), m_contourLabelsOptions.xmhzk,
                    (Arction.RenderingDefinitions.Alignment)2, (Arction.RenderingDefinitions.Alignment)2, 0.0, ref labelRect);
                // The radius is stored on the label so later calls can test overlap against it.
                label.m_dRadius = 0.5 * Math.Sqrt(textRect.Width * textRect.Width + textRect.Height * textRect.Height);
                // The label angle is the negated route direction folded into -90 to 90 degrees so
                // text stays upright. Route angle 45 gives -45; route angle 135 (same line as -45)
                // gives 45; -135 gives -45.
                double angleDegrees = meanAngles[labelIndex] / Math.PI * 180.0;
                if (Math.Abs(angleDegrees) > 90.0)
                {
                    label.m_dAngle = (180.0 - Math.Abs(angleDegrees)) * Math.Sign(angleDegrees);
                }
                else
                {
                    label.m_dAngle = -1.0 * angleDegrees;
                }

                labels.Add(label);
            }
        }

        /// <summary>
        /// Invalidate the stencil.
        /// </summary>
        public void InvalidateStencil()
        {
            // Does nothing while the stencil is null. Otherwise dgukn is called on it.
            if (this.m_intensitySeriesStencil != null)
            {
                m_intensitySeriesStencil.dgukn();
            }
        }

        /// <summary>
        /// Rebuild wireframe draw data.
        /// </summary>
        private DrawData? RebuildWireframe(int sizeX, int sizeY)
        {
            // Returns null without a renderer. The caller then keeps the previous wireframe draw
            // data for the page.
            if (xmhzi == null || xmhzi.m_rd == null)
            {
                return null;
            }

            // Reads m_renderingPoints from the current refresh and every visual setting from the
            // wireframe line style.
            return xmhzi.m_rd.RebuildWireframeInner(m_renderingPoints, sizeX, sizeY, m_wireframeType, m_lineStyleWireframe.xmhzk,
                (float)m_lineStyleWireframe.m_dWidth, m_lineStyleWireframe.m_enumPattern, m_lineStyleWireframe.m_iPatternScale,
                m_lineStyleWireframe.m_enumAntiAliasing);
        }

        /// <summary>
        /// Create contour line draw data.
        /// </summary>
        private DrawData[]? CreateContourLineDrawDatas(double xAxisMin, double xAxisMax, float graphSegmentTop, float graphSegmentHeight)
        {
            // Returns null without a view or axes, and also for contour types other than
            // PalettedLine and ColorLine. Callers then keep the previous contour data.
            if (xmhzi == null || xmhzi.m_viewXY == null || xmiaq == null || xmiar == null)
            {
                return null;
            }

            if (m_contourLineType == ContourLineTypeXY.PalettedLine || m_contourLineType == ContourLineTypeXY.ColorLine)
            {
                // Levels are computed once and reused until an invalidation nulls m_contourLevels,
                // so panning only converts cached routes to new coordinates.
                if (m_contourLevels == null)
                {
                    m_contourLevels = ComputeContourLevels(false);
                }

                var drawDatas = new List<DrawData>();
                foreach (ContourLevel level in m_contourLevels)
                {
                    if (level != null && level.Routes != null)
                    {
                        foreach (ryeal[] route in level.Routes)
                        {
                            // jdyma converts the route into PointDouble2D form for the coordinate
                            // conversion below.
                            PointDouble2D[] routePoints = ryedb.jdyma(route);

                            // Close the loop.
                            if (route.Length >= 2)
                            {
                                // On a closed route a copy of the second point is appended, so the
                                // line runs past the start and the two ends meet.
                                ryeal first = route[0];
                                ryeal last = route[route.Length - 1];
                                if (Math.Abs(first.oexpc - last.oexpc) + Math.Abs(first.oexpd - last.oexpd) < 1e-15)
                                {
                                    Array.Resize(ref routePoints, route.Length + 1);
                                    routePoints[route.Length] = routePoints[1];
                                }
                            }

                            // bkiyt maps the route to screen coordinates for the given graph
                            // segment and X range.
                            PointFloat[] coords = xmhzi.m_viewXY.bkiyt(routePoints, graphSegmentTop, graphSegmentHeight, xAxisMin, xAxisMax, xmiaq, xmiar);
                            Color lineColor = level.Color;
                            // ColorLine draws every route in the contour style color; PalettedLine
                            // keeps the level's palette color.
                            if (m_contourLineType == ContourLineTypeXY.ColorLine)
                            {
                                lineColor = ExtensionsClass.jdozb(m_contourLineStyle.xmhzk);
                            }

                            // Drop points too close to each other.
                            PointFloat[] filtered = new PointFloat[coords.Length];
                            // Points closer than sqrt(3) px to the last kept point are dropped.
                            // From (0,0), (1,1), (2,2): (1,1) has squared distance 2 and is
                            // dropped; (2,2) has 8 and is kept.
                            filtered[0] = coords[0];
                            int filteredCount = 1;
                            double minDistanceSquared = 3.0;
                            for (int i = 1; i < coords.Length; i++)
                            {
                                if (minDistanceSquared <= (coords[i] - filtered[filteredCount - 1]).LengthSquared())
                                {
                                    filtered[filteredCount++] = coords[i];
                                }
                            }

                            // A line needs at least two kept points; shorter routes produce no
                            // draw data.
                            if (1 < filteredCount)
                            {
                                if (filteredCount != filtered.Length)
                                {
                                    Array.Resize(ref filtered, filteredCount);
                                }

                                // Ends closer than sqrt(3) px are snapped together, so a loop
                                // drawn after filtering stays closed.
                                if ((filtered[0] - filtered[filteredCount - 1]).LengthSquared() < minDistanceSquared)
                                {
                                    filtered[filteredCount - 1] = filtered[0];
                                }

                                // The line takes the contour style's width, pattern and
                                // anti-aliasing, with the chosen color converted to an int through
                                // jdozc.
                                DrawData lineDrawData = xmhzi.m_rd.MakeLineDrawData(filtered, false, (float)m_contourLineStyle.m_dWidth,
                                    m_contourLineStyle.m_enumPattern, m_contourLineStyle.m_iPatternScale, m_contourLineStyle.m_enumAntiAliasing,
                                    ExtensionsClass.jdozc(lineColor), (LineJointMitering)1, true, false);
                                if (lineDrawData != null)
                                {
                                    drawDatas.Add(lineDrawData);
                                }
                            }
                        }
                    }
                }

                return drawDatas.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Get contour routes with their level values and colors.
        /// </summary>
        public void GetContourRoutes(out List<List<PointDouble2D[]>> listContourRoutes, out List<double> lContourLevelValues, out List<Color> lContourLevelColors)
        {
            // Works on its own call to ComputeContourLevels and leaves the m_contourLevels cache
            // untouched.
            List<ContourLevel> levels = null;
            listContourRoutes = new List<List<PointDouble2D[]>>();
            lContourLevelValues = new List<double>();
            lContourLevelColors = new List<Color>();
            // keepPaletteColors is true, so the reported colors are always the palette step
            // colors, even for ColorLine.
            levels = ComputeContourLevels(true);
            int levelCount = levels.Count;
            for (int i = 0; i < levelCount; i++)
            {
                ContourLevel level = levels[i];
                List<ryeal[]> routes = level.Routes;
                // Levels without routes are skipped, so the three output lists stay index-aligned
                // with each other.
                if (routes != null)
                {
                    var levelRoutes = new List<PointDouble2D[]>(routes.Count);
                    foreach (ryeal[] route in routes)
                    {
                        PointDouble2D[] routePoints = ryedb.jdyma(route);
                        levelRoutes.Add(routePoints);
                    }

                    listContourRoutes.Add(levelRoutes);
                    lContourLevelValues.Add(level.Value);
                    lContourLevelColors.Add(level.Color);
                }
            }
        }

        /// <summary>
        /// Compute contour routes for each palette step.
        /// </summary>
        private List<ContourLevel> ComputeContourLevels(bool keepPaletteColors = false)
        {
            // m_renderingPoints must hold at least one row, so a rendering refresh has to precede
            // any contour computation.
            m_contourGridRows = m_renderingPoints.Length;
            m_contourGridColumns = m_renderingPoints[0].Length;
            var levels = new List<ContourLevel>();
            ryeaj[][] gridPoints = new ryeaj[m_contourGridRows][];
            // Rows are independent, so they are built in parallel; row i, column j takes m_data[i,
            // j].
            Parallel.For(0, m_contourGridRows, ryedd.jsskx, i =>
            {
                gridPoints[i] = new ryeaj[m_contourGridColumns];
                for (int j = 0; j < m_contourGridColumns; j++)
                {
                    gridPoints[i][j] = new ryeaj(m_data[i, j]);
                }
            });

            int stepCount = m_palette.xmicd.Count;
            // A palette without steps yields no levels. Callers then draw no contours and add no
            // labels.
            if (stepCount == 0)
            {
                return levels;
            }

            ContourLevel[] levelArray = new ContourLevel[stepCount];
            // The tolerance is the span between the first and last step maximum divided by 2^24.
            // With steps from -10 to 100 it is 110 / 16777216, about 6.6e-6.
            double tolerance = (m_palette.xmicd[stepCount - 1].m_dMaxValue - m_palette.xmicd[0].m_dMaxValue) / Math.Pow(2.0, 24.0);
            for (int i = 0; i < stepCount; i++)
            {
                PaletteStep step = m_palette.xmicd[i];
                var level = new ContourLevel();
                level.Color = ExtensionsClass.jdozb(step.xmhzk);
                // The color is replaced by the contour style color only for ColorLine rendering,
                // never for GetContourRoutes.
                if (m_contourLineType == ContourLineTypeXY.ColorLine && !keepPaletteColors)
                {
                    level.Color = ExtensionsClass.jdozb(m_contourLineStyle.xmhzk);
                }

                level.Value = step.m_dMaxValue;
                // A new tracer is created for each level over the same grid points, and its routes
                // are taken at the step's maximum value.
                var tracer = new ryean(gridPoints, tolerance);
                level.Routes = tracer.mkdue(step.m_dMaxValue);
                levelArray[i] = level;
            }

            levels.AddRange(levelArray);
            return levels;
        }

        internal override void yspxn(object sender, object source, uint flags, string text)
        {
            // A notification coming from the palette invalidates data, so contour levels and
            // buffers follow palette edits.
            if (sender == (object)m_palette)
            {
                InvalidateData();
            }

            // Flag 4096 makes the palette run kjwon before the notification goes on.
            if ((flags & 4096u) == 4096u)
            {
                m_palette.kjwon();
            }

            // Flags 32 and 64 are always added before the base is notified, with this series as
            // sender.
            flags |= 32u;
            flags |= 64u;
            base.yspxn(this, source, flags, text);
        }

        internal override bool yspxo(IChartNodeInt owner)
        {
            // Each child is handed this series, and the results are ORed so any child change is
            // reported.
            bool changed = base.yspxo(owner);
            if (m_palette != null)
            {
                changed |= m_palette.yspxo(this);
            }
            if (m_title != null)
            {
                changed |= m_title.yspxo(this);
            }
            if (m_contourLineStyle != null)
            {
                changed |= m_contourLineStyle.yspxo(this);
            }
            if (m_lineStyleWireframe != null)
            {
                changed |= m_lineStyleWireframe.yspxo(this);
            }
            if (m_intensitySeriesStencil != null)
            {
                changed |= m_intensitySeriesStencil.yspxo(this);
            }

            // The X axis is resolved only when it is still unset and m_iAssignXAxisIndex is within
            // m_listXAxes.
            if (xmiaq == null && ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.m_viewXY != null && xmhzi.m_viewXY.m_listXAxes != null
                && 0 <= m_iAssignXAxisIndex && m_iAssignXAxisIndex < xmhzi.m_viewXY.m_listXAxes.Count)
            {
                xmiaq = xmhzi.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
            }

            // The Y axis is resolved the same way from m_listYAxes and m_iAssignYAxisIndex.
            if (xmiar == null && ExtensionsClass.jdpbu(xmhzi, false) && xmhzi.m_viewXY != null && xmhzi.m_viewXY.m_listYAxes != null
                && m_iAssignYAxisIndex >= 0 && m_iAssignYAxisIndex < xmhzi.m_viewXY.m_listYAxes.Count)
            {
                xmiar = xmhzi.m_viewXY.m_listYAxes[m_iAssignYAxisIndex];
            }

            // Missing label options are rebuilt instead of being handed this series.
            if (m_contourLabelsOptions == null)
            {
                ConstructContourLabels();
            }
            else
            {
                changed |= m_contourLabelsOptions.yspxo(this);
            }

            return changed;
        }

        /// <summary>
        /// Check if the surface of given size fits into GPU index buffer.
        /// </summary>
        public bool CheckSurfaceSizeForGPU(int gridSizeX, int gridSizeZ)
        {
            // Six indices per cell, two triangles of three. A 1001x1001 grid needs 2*1000*1000*3 =
            // 6,000,000 indices.
            int indexCount = 2 * (gridSizeX - 1) * (gridSizeZ - 1) * 3;
            if (xmhzi == null || xmhzi.m_rd == null)
            {
                // Without a renderer the size is reported as not fitting.
                return false;
            }

            return xmhzi.m_rd.IndexBufferMaxSize() >= indexCount;
        }

        /// <summary>
        /// Check if position is over the series.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The base check must pass first; all checks below are extra conditions.
            if (!base.IsPositionOver(x, y, useDIP))
            {
                return false;
            }

            // With useDIP the coordinates are converted by ssbrd before any hit test.
            if (useDIP)
            {
                UserInteractiveObject.ssbrd(ref x, ref y);
            }

            if (this is IntensityGridSeries)
            {
                var gridSeries = this as IntensityGridSeries;
                int segmentIndex = -1;
                // Finds which X axis segment in xmiaq.xmjoo.ywtpk contains the point. Outside all
                // of them, a grid series is not hit.
                for (int i = 0; i < xmiaq.xmjoo.ywtpk.Count; i++)
                {
                    if (xmiaq.xmjoo.ywtpk[i].cunxg.Contains(x, y))
                    {
                        segmentIndex = i;
                        break;
                    }
                }

                if (segmentIndex < 0)
                {
                    return false;
                }

                if (gridSeries.m_data != null || gridSeries.m_valuesData != null)
                {
                    if (gridSeries.xmitu == null)
                    {
                        return false;
                    }

                    // xmitu holds one bounds rectangle per segment and xmitv one more rectangle; a
                    // point inside either non-empty rectangle counts as over the series.
                    RectangleRD bounds = gridSeries.xmitu[segmentIndex];
                    if (bounds != RectangleRD.Empty
                        && bounds.Left <= x && x <= bounds.Left + bounds.Width
                        && bounds.Top <= y && y <= bounds.Top + bounds.Height)
                    {
                        return true;
                    }

                    if (gridSeries.xmitv != RectangleRD.Empty
                        && gridSeries.xmitv.Left <= x && x <= gridSeries.xmitv.Left + gridSeries.xmitv.Width
                        && gridSeries.xmitv.Top <= y && y <= gridSeries.xmitv.Top + gridSeries.xmitv.Height)
                    {
                        return true;
                    }
                }
            }

            // Page 0 fill triangles are tested per segment with tolerance 1.
            foreach (ryect segment in m_fillSegments)
            {
                if (segment.axnsa(x, y, xmhzi.m_rd, 1f, out int segmentTriangleIndex))
                {
                    return true;
                }
            }

            // Page 1 fill draw data is tested last.
            if (m_fillDrawData != null && xmhzi.m_rd.IsMouseOverTriangleDrawData(m_fillDrawData, x, y, 1f, out int triangleIndex))
            {
                return true;
            }

            return false;
        }

        internal void FreeBuffers(int sweepPageIndex)
        {
            // Same release as DisposeDrawData for the given page, preceded by releasing that
            // page's static GPU buffers.
            DisposeStaticBuffers(sweepPageIndex);
            if (sweepPageIndex == 0)
            {
                ExtensionsClass.jdpbf<ryect>(this.m_fillSegments);
                ExtensionsClass.jdpbf<ryect>(this.m_secondarySegments);
                ExtensionsClass.jdpbf<ryect>(this.m_tertiarySegments);
                ExtensionsClass.jdpbf<ryect>(this.m_wireframeSegments);
                ExtensionsClass.jdpbf<ryect>(this.m_contourLineSegments);
            }
            else
            {
                DrawData.DisposeAndNull(ref this.m_fillDrawData);
                DrawData.DisposeAndNull(ref this.m_secondaryDrawData);
                DrawData.DisposeAndNull(ref this.m_tertiaryDrawData);
                DrawData.DisposeAndNull(ref this.m_wireframeDrawData);
                DrawData.Dispose(this.m_contourLineDrawDatas);
                this.m_contourLineDrawDatas = null;
            }
        }

        internal override bool yspxp(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, ryeax state, bool skipCursorChange, bool isCovered, bool handledByOther)
        {
            // Tracks the traced cell and the nearest cell corner under the mouse, moves the
            // interaction state between Idle, IdleOver and Drag, and raises TraceCellChanged when
            // cell or corner changes.
            bool changed = base.yspxp(args, eventType, state, skipCursorChange, isCovered, handledByOther);
            bool cellChanged = false;
            // The previous trace values are kept so a change of cell or of nearest corner can be
            // detected below.
            int prevColumn = m_traceColumn;
            int prevRow = m_traceRow;
            int prevNearestRow = m_nearestDataRow;
            int prevNearestColumn = m_nearestDataColumn;
            float cornerX = 0f;
            float cornerY = 0f;
            IntensityPoint nearestCorner = default(IntensityPoint);

            // xmiam is true only when the mouse is over the series and no other object covers it.
            xmiam = IsPositionOver(m_iMouseX, m_iMouseY, false) && !isCovered;
            bool primaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool secondaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            if (m_bTraceMouseCell && xmiam)
            {
                int sweepPageIndex = 0;
                bool pixelRendering = false;
                bool hit = false;
                // The trace is reset before the hit test, so a miss leaves both indices at -1.
                m_traceColumn = -1;
                m_traceRow = -1;
                if (m_bUserInteraction)
                {
                    hit = HitTestCell(m_iMouseX, m_iMouseY, out m_traceColumn, out m_traceRow, out sweepPageIndex, out pixelRendering);
                }

                if (hit && ExtensionsClass.jdpbu(xmhzi, false) && xmiaq != null && xmiar != null)
                {
                    // With pixel rendering no corner is searched, so the nearest-corner fields
                    // keep their previous values.
                    if (!pixelRendering)
                    {
                        // Cell corners.
                        PointDouble2D[] corners = new PointDouble2D[4];
                        // Corner order: 0 = (column, row), 1 = (column+1, row), 2 = (column,
                        // row+1), 3 = (column+1, row+1).
                        corners[0].X = m_data[m_traceColumn, m_traceRow].X;
                        corners[0].Y = m_data[m_traceColumn, m_traceRow].Y;
                        corners[1].X = m_data[m_traceColumn + 1, m_traceRow].X;
                        corners[1].Y = m_data[m_traceColumn + 1, m_traceRow].Y;
                        corners[2].X = m_data[m_traceColumn, m_traceRow + 1].X;
                        corners[2].Y = m_data[m_traceColumn, m_traceRow + 1].Y;
                        corners[3].X = m_data[m_traceColumn + 1, m_traceRow + 1].X;
                        corners[3].Y = m_data[m_traceColumn + 1, m_traceRow + 1].Y;

                        double xMin = xmiaq.m_dMinimum;
                        double xMax = xmiaq.m_dMaximum;
                        double range = xMax - xMin;
                        // A hit on sweep page 1 shifts the X range by one full axis range: axis
                        // 0..10 becomes 10..20.
                        if (sweepPageIndex == 1)
                        {
                            xMin += range;
                            xMax += range;
                        }

                        float segmentTop = 0f;
                        float segmentHeight = 0f;
                        xmiar.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                        PointFloat[] cornerCoords = null;
                        // bkiys converts the four data corners to screen coordinates in
                        // cornerCoords.
                        xmhzi.m_viewXY.bkiys(0, corners, segmentTop, segmentHeight, xMin, xMax, xmiaq, xmiar, ref cornerCoords);

                        // Find the nearest corner.
                        float mouseX = m_iMouseX;
                        float mouseY = m_iMouseY;
                        float distanceSquared;
                        float minDistanceSquared = float.MaxValue;
                        int nearestCornerIndex = 0;
                        // The nearest corner is chosen by squared screen distance. Ties keep the
                        // lower corner index.
                        for (int i = 0; i < 4; i++)
                        {
                            distanceSquared = (mouseX - cornerCoords[i].X) * (mouseX - cornerCoords[i].X) + (mouseY - cornerCoords[i].Y) * (mouseY - cornerCoords[i].Y);
                            if (distanceSquared < minDistanceSquared)
                            {
                                minDistanceSquared = distanceSquared;
                                nearestCornerIndex = i;
                                cornerX = cornerCoords[i].X;
                                cornerY = cornerCoords[i].Y;
                            }
                        }

                        // The corner index is mapped back to data indices using the same order as
                        // the corners array.
                        if (nearestCornerIndex == 0)
                        {
                            m_nearestDataColumn = m_traceColumn;
                            m_nearestDataRow = m_traceRow;
                        }
                        else if (nearestCornerIndex == 1)
                        {
                            m_nearestDataColumn = m_traceColumn + 1;
                            m_nearestDataRow = m_traceRow;
                        }
                        else if (nearestCornerIndex == 2)
                        {
                            m_nearestDataColumn = m_traceColumn;
                            m_nearestDataRow = m_traceRow + 1;
                        }
                        else if (nearestCornerIndex == 3)
                        {
                            m_nearestDataColumn = m_traceColumn + 1;
                            m_nearestDataRow = m_traceRow + 1;
                        }

                        nearestCorner = m_data[m_nearestDataColumn, m_nearestDataRow];
                    }

                    // A hit moves Idle to IdleOver; Drag and IdleOver are left as they are.
                    if (xmhzw == UserInteractiveObject.InteractionState.Idle)
                    {
                        xmhzw = UserInteractiveObject.InteractionState.IdleOver;
                    }
                }
            }
            else if (xmiam)
            {
                // Over the series without tracing also moves Idle to IdleOver.
                if (xmhzw == UserInteractiveObject.InteractionState.Idle)
                {
                    xmhzw = UserInteractiveObject.InteractionState.IdleOver;
                }
            }
            else if ((!primaryPressed && !secondaryPressed) || xmhzw != UserInteractiveObject.InteractionState.Drag)
            {
                // Outside the series the state returns to Idle unless a drag is in progress with a
                // button still held.
                xmhzw = UserInteractiveObject.InteractionState.Idle;
            }

            if (xmhzw != UserInteractiveObject.InteractionState.Idle)
            {
                // A primary button press over the series starts a drag unless dragging is
                // disabled, and the cursor becomes No.
                if (eventType == UserInteractiveDeviceEventType.ButtonDown && primaryPressed && !m_bDisableDragging)
                {
                    xmhzw = UserInteractiveObject.InteractionState.Drag;
                    if (!skipCursorChange && ExtensionsClass.jdpbu(xmhzi, false))
                    {
                        SetChartCursor(MouseCursors.No);
                    }
                }

                if (m_bTraceMouseCell)
                {
                    // A change of the nearest corner inside the same cell also counts as a cell
                    // change.
                    if (m_traceColumn != prevColumn || m_traceRow != prevRow || m_nearestDataColumn != prevNearestColumn || m_nearestDataRow != prevNearestRow)
                    {
                        cellChanged = true;
                        xmhzy = ssbre();
                    }
                }
            }

            // The event is raised through xmhzi.cslso with arguments in the delegate's parameter
            // order, and only for a real cell (column not -1).
            if (cellChanged && TraceCellChanged != null && ExtensionsClass.jdpbu(xmhzi, false) && m_traceColumn != -1)
            {
                xmhzi.cslso(TraceCellChanged, new object[] { this, m_iMouseX, m_iMouseY, m_traceColumn, m_traceRow, m_nearestDataColumn, m_nearestDataRow, nearestCorner, cornerX, cornerY });
            }

            return changed | cellChanged;
        }

        /// <summary>
        /// Check if the coordinate is over a cell, and get the cell.
        /// </summary>
        public bool IsCoordinateOverCell(int x, int y, out int hitColumn, out int hitRow, bool useDIP = true)
        {
            // Unlike IsPositionOver, useDIP defaults to true here, so callers pass
            // device-independent coordinates unless they say otherwise.
            if (useDIP)
            {
                UserInteractiveObject.ssbrd(ref x, ref y);
            }

            return HitTestCell(x, y, out hitColumn, out hitRow, out int sweepPageIndex, out bool pixelRendering);
        }

        /// <summary>
        /// Find the cell at the screen coordinate.
        /// </summary>
        internal bool HitTestCell(int x, int y, out int column, out int row, out int sweepPageIndex, out bool pixelRendering)
        {
            // The page and pixel flags start as page 0 and triangle rendering.
            pixelRendering = false;
            sweepPageIndex = 0;
            // Without axes the outputs are 0 and 0, not -1, and false is returned.
            if (xmhzi == null || xmiaq == null || xmiar == null)
            {
                column = 0;
                row = 0;
                return false;
            }

            column = -1;
            row = -1;
            if (!m_bUserInteraction)
            {
                return false;
            }

            int lastColumn = 0;
            int lastRow = 0;
            int indicesPerRow = 0;
            // lastColumn and lastRow are point counts minus one. Each cell row of the index buffer
            // holds 6 indices per cell.
            if (m_data != null)
            {
                lastColumn = m_data.GetLength(0) - 1;
                lastRow = m_data.GetLength(1) - 1;
                indicesPerRow = 6 * lastColumn;
            }
            else if (m_valuesData != null)
            {
                lastColumn = m_iSizeX - 1;
                lastRow = m_iSizeY - 1;
                indicesPerRow = 6 * lastColumn;
            }
            else if (m_colorsData != null)
            {
                lastColumn = m_iSizeX - 1;
                lastRow = m_iSizeY - 1;
                indicesPerRow = 6 * lastColumn;
            }

            IntensityGridSeries? gridSeries = null;
            if (this is IntensityGridSeries)
            {
                gridSeries = (IntensityGridSeries)this;
                // Pixel rendering applies only to IntensityGridSeries with m_bPixelRendering set.
                if (gridSeries.m_bPixelRendering)
                {
                    pixelRendering = true;
                }
            }

            if (pixelRendering && gridSeries != null)
            {
                // Pixel cells split the screen span by the point count. With X mapped to 100..500
                // px and 10 columns, cells are 40 px wide and a mouse at 180 px gives column 2.
                double xMin = xmiaq.m_dMinimum;
                double xMax = xmiaq.m_dMaximum;
                float left = xmiaq.fpfkx(gridSeries.m_dXMin, xMin, xMax);
                float right = xmiaq.fpfkx(gridSeries.m_dXMax, xMin, xMax);
                float bottom = xmiar.kwhvt(gridSeries.m_dYMin);
                float top = xmiar.kwhvt(gridSeries.m_dYMax);
                float cellWidth = (right - left) / (lastColumn + 1);
                float cellHeight = (top - bottom) / (lastRow + 1);
                float mouseX = x;
                float mouseY = y;
                column = (int)((mouseX - left) / cellWidth);
                row = (int)((mouseY - bottom) / cellHeight);
                if (column >= 0 && column <= lastColumn && row >= 0 && row <= lastRow)
                {
                    return true;
                }

                return false;
            }

            // Triangle hits use a 0.1 px tolerance, tighter than the 1 px used in IsPositionOver.
            float tolerance = 0.1f;
            if (m_fillDrawData != null && xmhzi.m_rd.IsMouseOverTriangleDrawData(m_fillDrawData, x, y, tolerance, out int triangleIndex))
            {
                // The triangle index is turned into cell indices. With 10 columns, indicesPerRow
                // is 54; triangle 60 starts at index 180, giving row 3 and column (180-162)/6 = 3.
                int indexPosition = triangleIndex * 3;
                row = indexPosition / indicesPerRow;
                column = (indexPosition - row * indicesPerRow) / 6;
                return true;
            }

            if (0 < m_fillSegments.Count)
            {
                // GetSegmentIndex can append a new empty entry to all five segment lists when none
                // matches the current X segment.
                int segmentIndex = GetSegmentIndex();
                if (0 <= segmentIndex)
                {
                    // The segment rectangle comes from xmiaq.xmjop, and only the segment's first
                    // fill draw data is hit-tested.
                    RectangleRD segmentRect = xmiaq.xmjop[segmentIndex];
                    if (segmentRect.Contains(x, y) && 0 < m_fillSegments[segmentIndex].qbhsz.Count
                        && xmhzi.m_rd.IsMouseOverTriangleDrawData(m_fillSegments[segmentIndex].qbhsz[0], x, y, tolerance, out int segmentTriangleIndex))
                    {
                        int indexPosition = segmentTriangleIndex * 3;
                        row = indexPosition / indicesPerRow;
                        column = (indexPosition - row * indicesPerRow) / 6;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Load data from a file in CSV format.
        /// The header holds the grid sizes, each following line holds X, Y, value and ARGB color of a point.
        /// </summary>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // Returns false when xjasb rejects the file.
            if (!ChartTools.xjasb(file))
            {
                return false;
            }

            var intensityPoints = new List<IntensityPoint>();

            // xjarg turns the separator option into the character used between values and the
            // decimal character.
            ChartTools.xjarg(separator, out char valueSeparator, out char decimalSeparator);

            // Each data line must have exactly four fields: X, Y, value and a signed 32-bit ARGB
            // color. Any other field count rejects the line.
            var parsedLine = new ChartTools.asyie(line =>
            {
                var strArray = line.Split(valueSeparator);
                if (strArray.Length != 4)
                {
                    return false;
                }

                // The color int is split into bytes from high to low. For example, -16776961
                // (0xFF0000FF) gives A 255, R 0, G 0, B 255.
                var argb = int.Parse(strArray[3]);
                var intensityPoint = new IntensityPoint();
                intensityPoint.X = this.eyykc(strArray[0]);
                intensityPoint.Y = this.eyykc(strArray[1]);
                intensityPoint.Value = this.eyykc(strArray[2]);
                intensityPoint.Color = Color.FromArgb((byte)((argb >> 24) & 0xff),
                                                     (byte)((argb >> 16) & 0xff),
                                                     (byte)((argb >> 8) & 0xff),
                                                     (byte)((argb) & 0xff));
                intensityPoints.Add(intensityPoint);
                return true;
            }
            );

            // xjase returns a success flag in Item1 and the header line in Item2, and calls the
            // parser for each data line.
            var headersSizeData = ChartTools.xjase(file, separator, parsedLine);
            if (!headersSizeData.Item1)
            {
                return false;
            }

            // The header must have four fields, as SaveToCSV writes them: SizeX, SizeY, the column
            // names and Color.
            var data = headersSizeData.Item2.Split(valueSeparator);
            if (data.Length != 4)
            {
                return false;
            }

            // Each size field has its "SizeX:" or "SizeY:" label removed before parsing.
            var sizeXString = data[0].Substring("SizeX:".Length);
            // The text after "SizeX:" is parsed as an int, so the field must start with that
            // label.
            var sizeX = int.Parse(sizeXString);
            var sizeYString = data[1].Substring("SizeY:".Length);
            var sizeY = int.Parse(sizeYString);
            // The point count must match the header exactly; SizeX 3 and SizeY 2 require 6 data
            // lines.
            if (sizeX * sizeY != intensityPoints.Count)
            {
                return false;
            }

            int index = 0;
            IntensityPoint[,] intensityPts = new IntensityPoint[sizeX, sizeY];
            // Lines fill the grid row by row with X running fastest, matching the loop order in
            // SaveToCSV.
            for (int j = 0; j < sizeY; j++)
            {
                for (int i = 0; i < sizeX; i++)
                {
                    intensityPts[i, j] = intensityPoints[index];
                    index++;
                }
            }
            // Assigning Data runs OnDataChanged, which clears m_valuesData and updates sizes and
            // invalidation.
            this.Data = intensityPts;

            return true;
        }

        /// <summary>
        /// Set double values.
        /// order specifies the data values order.
        /// </summary>
        public bool SetValuesData(double[][] data, IntensityGridValuesDataOrder order)
        {
            // Sizes are reset first, so every failure path leaves them at 0.
            this.m_iSizeX = 0;
            this.m_iSizeY = 0;
            this.m_valuesDataOrder = order;
            if (data != null)
            {
                // ColumnsRows means data[x][y]; otherwise data[y][x]. The inner size is taken from
                // the first inner array only.
                if (order == IntensityGridValuesDataOrder.ColumnsRows)
                {
                    this.m_iSizeX = data.Length; // Amount of grid steps on the X dimension.
                    if (this.m_iSizeX == 0)
                    {
                        return false;
                    }
                    this.m_iSizeY = data[0].Length; // Amount of grid steps on the Y dimension.
                }
                else
                {
                    this.m_iSizeY = data.Length; // Amount of grid steps on the Y dimension.
                    if (this.m_iSizeY == 0)
                    {
                        return false;
                    }
                    this.m_iSizeX = data[0].Length; // Amount of grid steps on the X dimension.
                }
            }
            else
            {
                return false;
            }

            // The caller's array is stored as it is, not copied, so later edits to it show up
            // after the next invalidation.
            this.m_valuesData = data;

            // InvalidateData drops contour levels and requests a buffer rebuild with the new
            // values.
            this.InvalidateData();

            return true;
        }

        /// <summary>
        /// Set float values.
        /// order specifies the data values order.
        /// </summary>
        public bool SetValuesData(float[][] data, IntensityGridValuesDataOrder order)
        {
            this.m_iSizeX = 0;
            this.m_iSizeY = 0;
            this.m_valuesDataOrder = order;
            if (data != null)
            {
                if (order == IntensityGridValuesDataOrder.ColumnsRows)
                {
                    this.m_iSizeX = data.Length; // Amount of grid steps on the X dimension.
                    if (this.m_iSizeX == 0)
                    {
                        return false;
                    }
                    this.m_iSizeY = data[0].Length; // Amount of grid steps on the Y dimension.
                }
                else
                {
                    this.m_iSizeY = data.Length; // Amount of grid steps on the Y dimension.
                    if (this.m_iSizeY == 0)
                    {
                        return false;
                    }
                    this.m_iSizeX = data[0].Length; // Amount of grid steps on the X dimension.
                }
            }
            else
            {
                return false;
            }

            // Convert array to double[], then set values.
            double[][] data2 = new double[data.Length][];
            // Each row is widened to double in parallel into a new array, so this overload does
            // not keep the caller's float arrays.
            Parallel.For(0, data.Length, i =>
            {
                data2[i] = new double[data[i].Length];
                for (int j = 0; j < data[i].Length; j++)
                {
                    data2[i][j] = data[i][j];
                }
            });
            this.m_valuesData = data2;

            this.InvalidateData();

            return true;
        }

        /// <summary>
        /// Invalidates values only changes, in case sizes, colors and positions has not previously changed.
        /// Use this when only values has changed to accelerate the update.
        /// </summary>
        public void InvalidateValuesDataOnly()
        {
            // Without a view or axes nothing happens, not even a full invalidation.
            if (xmhzi == null || xmhzi.m_viewXY == null || this.xmiaq == null || this.xmiar == null)
            {
                return;
            }

            // If vertex and index buffer not constructed.
            if (this.m_optimization != IntensitySeriesOptimization.DynamicValuesData)
            {
                // In-place updates need DynamicValuesData; any other optimization takes the full
                // rebuild path.
                this.InvalidateData();
                return;
            }
            else
            {
                if (this.m_vertexBufferPage0 == null && this.m_vertexBufferPage1 == null)
                {
                    // With no vertex buffer on either page there is nothing to patch, so a full
                    // rebuild is requested.
                    this.InvalidateData();
                    return;
                }
            }

            // Values changed, so the cached contour levels are dropped and recomputed below.
            m_contourLevels = null;

            if (this.m_vertexBufferPage0 != null)
            {
                // Prepare array.
                float[,] values = new float[m_iSizeX, m_iSizeY];
                // m_data must exist with at least m_iSizeX by m_iSizeY points, since its values
                // are copied into the float array for the buffer.
                for (int x = 0; x < m_iSizeX; x++)
                {
                    for (int y = 0; y < m_iSizeY; y++)
                    {
                        values[x, y] = (float)m_data[x, y].Value;
                    }
                }

                // Update vertex buffer.
                xmhzi.m_rd.UpdateValueFieldsInVertexBuffer(this.m_vertexBufferPage0, this.m_iSizeX, this.m_iSizeY, this.m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, ref this.m_valuesData, ref values);

                // Update contours.
                xmiar.GetGraphSegmentTopAndHeight(out float segmentTop0, out float segmentHeight0);
                // Page 0 contours are rebuilt with the current X axis range.
                var contourLinesDrawDatas = CreateContourLineDrawDatas(xmiaq.m_dMinimum, xmiaq.m_dMaximum, segmentTop0, segmentHeight0);
                if (contourLinesDrawDatas != null)
                {
                    // Update first array.
                    var id = GetSegmentIndex();
                    // axnrv is called on the segment's contour entry before new contour draw data
                    // is attached through axnrw.
                    this.m_contourLineSegments[id].axnrv();
                    if (contourLinesDrawDatas.Length > 0)
                    {
                        this.m_contourLineSegments[id].axnrw(contourLinesDrawDatas[0]);
                    }

                    if (this.m_contourLabelsOptions.m_bVisible)
                    {
                        this.m_contourLabelsPage0 = this.CreateContourLabels(contourLinesDrawDatas);
                    }
                }
            }

            if (this.m_vertexBufferPage1 != null)
            {
                // Prepare array.
                float[,] values = new float[m_iSizeX, m_iSizeY];
                for (int x = 0; x < m_iSizeX; x++)
                {
                    for (int y = 0; y < m_iSizeY; y++)
                    {
                        values[x, y] = (float)m_data[x, y].Value;
                    }
                }

                // Update vertex buffer.
                xmhzi.m_rd.UpdateValueFieldsInVertexBuffer(this.m_vertexBufferPage1, this.m_iSizeX, this.m_iSizeY, this.m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, ref this.m_valuesData, ref values);

                // Update contours.
                xmiar.GetGraphSegmentTopAndHeight(out float gstop, out float gsheight);
                // Page 1 contours use the X range shifted by one full axis range, as in yspxp.
                var axisTotalRange = xmiaq.m_dMaximum - xmiaq.m_dMinimum;
                var contourLinesDrawDatas = CreateContourLineDrawDatas(xmiaq.m_dMinimum + axisTotalRange, xmiaq.m_dMaximum + axisTotalRange, gstop, gsheight);
                if (contourLinesDrawDatas != null)
                {
                    // Update second array.
                    DrawData.Dispose(this.m_contourLineDrawDatas);
                    // The old page 1 contour array is disposed before the new one replaces it.
                    this.m_contourLineDrawDatas = contourLinesDrawDatas;

                    if (m_contourLabelsOptions.m_bVisible)
                    {
                        this.m_contourLabelsPage1 = this.CreateContourLabels(contourLinesDrawDatas);
                    }
                }
            }

            // Both pages are marked valid because their buffers were patched in place.
            this.m_renderingDataInvalid[0] = false;
            this.m_renderingDataInvalid[1] = false;

            // Update chart.
            xmhzi.cslql();
        }

        // Save data to a file in CSV format.
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // result becomes true once the file has been created and written, even when there is
            // no data to write.
            bool result = false;

            // xjasc is called on the path before File.CreateText, which creates the file or
            // overwrites an existing one.
            ChartTools.xjasc(file);

            using (StreamWriter sw = File.CreateText(file))
            {
                // With neither m_data nor m_valuesData the file is left empty.
                if (this.m_data != null || this.m_valuesData != null)
                {
                    int xSize = this.m_iSizeX;
                    int ySize = this.m_iSizeY;
                    IntensityPoint tempPoint = new IntensityPoint();

                    ChartTools.xjarg(separator, out char valueSeparator, out char decimalSeparator);

                    // The header looks like "SizeX:3,SizeY:2,X Y Value,Color" with the chosen
                    // value separator; LoadFromCSV reads exactly this shape.
                    sw.WriteLine(string.Concat(new string[]
                    {
                        "SizeX:", xSize.ToString(), "", valueSeparator.ToString(),
                        "SizeY:", ySize.ToString(), "", valueSeparator.ToString(),
                        "X Y Value", valueSeparator.ToString(), "Color"
                    }));

                    string line;
                    // Points that exist only in m_valuesData get X and Y of 0 and black as color.
                    Color nullColor = Colors.Black;

                    for (int j = 0; j < ySize; j++)
                    {
                        for (int i = 0; i < xSize; i++)
                        {
                            // Values come from m_valuesData when present; X, Y and Color then come
                            // from m_data if it exists.
                            if (this.m_valuesData != null)
                            {
                                if (this.m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                                {
                                    tempPoint.Value = this.m_valuesData[i][j];
                                }
                                else if (this.m_valuesDataOrder == IntensityGridValuesDataOrder.RowsColumns)
                                {
                                    tempPoint.Value = this.m_valuesData[j][i];
                                }

                                if (this.m_data != null)
                                {
                                    var surfacePoint = this.m_data[i, j];
                                    tempPoint.X = surfacePoint.X;
                                    tempPoint.Y = surfacePoint.Y;
                                    tempPoint.Color = surfacePoint.Color;
                                }
                                else
                                {
                                    tempPoint.X = 0;
                                    tempPoint.Y = 0;
                                    tempPoint.Color = nullColor;
                                }
                            }
                            else
                            {
                                tempPoint = this.m_data[i, j];
                            }

                            // m_colorsData, when present, replaces whatever color the point had.
                            if (this.m_colorsData != null)
                            {
                                if (this.m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                                {
                                    var colorArgb = ColorRD.FromArgb(this.m_colorsData[i][j]);
                                    tempPoint.Color = ExtensionsClass.jdozb(colorArgb);
                                }
                                else if (this.m_valuesDataOrder == IntensityGridValuesDataOrder.RowsColumns)
                                {
                                    var colorArgb = ColorRD.FromArgb(this.m_colorsData[j][i]);
                                    tempPoint.Color = ExtensionsClass.jdozb(colorArgb);
                                }
                            }

                            // Numbers go through xjarh with the chosen decimal character, and the
                            // color is written as a signed ARGB int.
                            line = string.Format("{0}" + valueSeparator + "{1}" + valueSeparator + "{2}" + valueSeparator + "{3}",
                                ChartTools.xjarh(tempPoint.X, decimalSeparator),
                                ChartTools.xjarh(tempPoint.Y, decimalSeparator),
                                ChartTools.xjarh(tempPoint.Value, decimalSeparator),
                                ExtensionsClass.jdoza(tempPoint.Color).ToArgb());

                            sw.WriteLine(line);
                        }
                    }
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Set the size of data.
        /// Existing values are kept where the grids overlap.
        /// </summary>
        public void SetSize(int sizeX, int sizeY)
        {
            // Negative sizes are clamped to 0 here as well, matching the property coercion.
            if (sizeX < 0)
            {
                sizeX = 0;
            }

            if (sizeY < 0)
            {
                sizeY = 0;
            }

            int iPrevSizeX = this.m_iSizeX;
            int iPrevSizeY = this.m_iSizeY;

            // Without a grid a fresh one is created; otherwise the overlap of old and new grids is
            // kept.
            if (this.m_data == null)
            {
                this.CreateNewDataArray(sizeX, sizeY);
            }
            else
            {
                this.ResizeKeepingData(sizeX, sizeY);
            }

            // Update properties.
            if (m_data != null)
            {
                this.m_iSizeX = m_data.GetLength(0);
                this.m_iSizeY = m_data.GetLength(1);
            }

            // The Data property and the notification are updated only when a size actually
            // changed.
            if (this.m_iSizeX != iPrevSizeX || this.m_iSizeY != iPrevSizeY)
            {
                lock (m_lockPointsChanged)
                {
                    m_bAddingPoints = true;

                    // Apply.
                    this.SetCurrentValue(DataProperty, this.m_data);
                }

                // The notification carries flag 32, the flag the SizeX and SizeY callbacks also
                // use.
                yspxn(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Set intensity data from bitmap.
        /// Intensity value is scaled from the pixel brightness, point color is the pixel color.
        /// </summary>
        public bool SetHeightDataFromBitmap(double xMin, double xMax, double yMin, double yMax, double intensityMin, double intensityMax, System.Drawing.Bitmap bitmapIn, BitmapAntialiasOptions options)
        {
            // Each pixel becomes one grid point. Brightness sets the intensity value, and the
            // pixel color becomes the point color.
            if (bitmapIn == null)
            {
                return false;
            }

            int newWidth = bitmapIn.Width;
            int newHeight = bitmapIn.Height;
            // At least 2x2 pixels are needed, since coordinates are divided by width-1 and
            // height-1.
            if (newWidth < 2 || newHeight < 2)
            {
                return false;
            }

            // xjaqs prepares the pixel data with the given antialias options.
            IBitmapData iBitmapData = ChartTools.xjaqs(bitmapIn, options);

            // Set intensity grid bounds.
            if (this is IntensityGridSeries)
            {
                ((IntensityGridSeries)this).SetRangesXY(xMin, xMax, yMin, yMax);
            }

            // Assign a new surface.
            lock (m_lockData)
            {
                // Create new surface.
                this.m_data = new IntensityPoint[newWidth, newHeight];

                // Get the data.
                byte[] data = iBitmapData.GetData(false);
                // The stride is the byte length of one pixel row in the data buffer.
                int stride = iBitmapData.GetStride();

                // Convert pixel data to intensity data.
                int y;
                // Bitmap rows run top to bottom while grid rows run upward, so yIndex starts at
                // the last row and counts down.
                int yIndex = newHeight - 1;
                double x, y2, z;
                for (y = 0; y < newHeight; y++)
                {
                    // Save Y coordinate for current row.
                    z = yMin + ((yMax - yMin) * yIndex) / (newHeight - 1);
                    // Coordinates are spread evenly from min to max: with yMin 0, yMax 10 and 11
                    // rows, yIndex 4 gives z = 4; X uses the same rule per column.
                    for (int xIndex = 0; xIndex < newWidth; xIndex++)
                    {
                        // Save X values for current column.
                        x = xMin + ((xMax - xMin) * xIndex) / (newWidth - 1);

                        // Save RGBA values temporarily from bitmap pixel data.
                        byte B = data[y * stride + xIndex * 4 + 0];
                        // Pixels are read as 4 bytes in B, G, R, A order. Intensity is (R+G+B)/765
                        // of the range, so pure red with range 0..100 gives 33.3.
                        byte G = data[y * stride + xIndex * 4 + 1];
                        byte R = data[y * stride + xIndex * 4 + 2];
                        byte A = data[y * stride + xIndex * 4 + 3];

                        // Calculate value for intensity value point.
                        y2 = intensityMin + ((intensityMax - intensityMin) * (R + B + G)) / 765.0;

                        // Set intensity point to grid.
                        this.m_data[xIndex, yIndex] = new IntensityPoint(x, z, y2, Color.FromArgb(A, R, G, B));
                    }

                    yIndex--;
                }
                // Sizes are set before the properties below, so OnSizeXChanged and OnSizeYChanged
                // find matching sizes and leave the grid as it is.
                this.m_iSizeX = newWidth;
                this.m_iSizeY = newHeight;

                // Apply.
                this.SetCurrentValue(DataProperty, this.m_data);
                // Inside the lock, Data, SizeX and SizeY are set together so all three describe
                // the new grid.
                this.SetCurrentValue(SizeXProperty, this.m_iSizeX);
                this.SetCurrentValue(SizeYProperty, this.m_iSizeY);
            }

            // Called after the lock is released, to rebuild contours and buffers for the new grid.
            InvalidateData();

            return true;
        }

        /// <summary>
        /// Set ARGB int colors when IntensityPoint.Color was no enough.
        /// order specifies the data values order.
        /// </summary>
        public bool SetColorsData(int[][] colorsArgb, IntensityGridValuesDataOrder order)
        {
            // Same size rules as SetValuesData. The caller's array is stored by reference and the
            // value order is overwritten.
            m_iSizeX = 0;
            m_iSizeY = 0;
            this.m_valuesDataOrder = order;
            if (colorsArgb != null)
            {
                if (order == IntensityGridValuesDataOrder.ColumnsRows)
                {
                    this.m_iSizeX = colorsArgb.Length; // Amount of grid steps on the X dimension.
                    if (this.m_iSizeX == 0)
                    {
                        return false;
                    }
                    this.m_iSizeY = colorsArgb[0].Length; // Amount of grid steps on the Y dimension.
                }
                else
                {
                    this.m_iSizeY = colorsArgb.Length; // Amount of grid steps on the Y dimension.
                    if (this.m_iSizeY == 0)
                    {
                        return false;
                    }
                    this.m_iSizeX = colorsArgb[0].Length; // Amount of grid steps on the X dimension.
                }
            }
            else
            {
                return false;
            }

            // Assing.
            this.m_colorsData = colorsArgb;

            // A full invalidation is requested; InvalidateColorsOnly is the faster route when only
            // colors change.
            this.InvalidateData();

            return true;
        }

        /// <summary>
        /// Invalidates colors only changes, in case values, sizes and positions has not previously changed.
        /// Use this when only colors have changed to accelerate the update.
        /// </summary>
        public void InvalidateColorsOnly()
        {
            // Mirrors InvalidateValuesDataOnly: the fast path needs a view, both axes,
            // DynamicValuesData and at least one page vertex buffer.
            if (xmhzi == null || xmhzi.m_viewXY == null || this.xmiaq == null || this.xmiar == null)
            {
                return;
            }

            // If vertex and index buffer not constructed.
            if (this.m_optimization != IntensitySeriesOptimization.DynamicValuesData)
            {
                this.InvalidateData();
                return;
            }
            else
            {
                if (this.m_vertexBufferPage0 == null && this.m_vertexBufferPage1 == null)
                {
                    this.InvalidateData();
                    return;
                }
            }

            // Contour levels are dropped here too, although only colors change.
            m_contourLevels = null;

            // Prepare data.
            int[,] colorsArgb = new int[m_iSizeX, m_iSizeY];
            // m_data must exist; its colors are converted to ARGB ints through jdozc.
            for (int x = 0; x < m_iSizeX; x++)
            {
                for (int y = 0; y < m_iSizeY; y++)
                {
                    colorsArgb[x, y] = ExtensionsClass.jdozc(m_data[x, y].Color);
                }
            }
            if (m_vertexBufferPage0 != null)
            {
                // Both m_colorsData and the int grid built above go to the renderer for each page
                // that has a vertex buffer.
                xmhzi.m_rd.UpdateColorFieldsInVertexBuffer(this.m_vertexBufferPage0, this.m_colorsData, this.m_iSizeX, this.m_iSizeY, this.m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, colorsArgb);
            }

            if (m_vertexBufferPage1 != null)
            {
                xmhzi.m_rd.UpdateColorFieldsInVertexBuffer(this.m_vertexBufferPage1, this.m_colorsData, this.m_iSizeX, this.m_iSizeY, this.m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, colorsArgb);
            }

            // Both pages are marked valid because their buffers were patched in place.
            this.m_renderingDataInvalid[0] = false;
            this.m_renderingDataInvalid[1] = false;

            // Update chart.
            xmhzi.cslql();
        }

        /// <summary>
        /// Returns true if the rendering colors points by value.
        /// </summary>
        internal bool UsesValueColoring()
        {
            // True when any part of the rendering derives colors from values: paletted or toned
            // fill, fast zone contours, or paletted wireframe or dots.
            if (this.m_fillStyle == IntensityFillStyle.Paletted || this.m_fillStyle == IntensityFillStyle.Toned ||
                this.m_contourLineType == ContourLineTypeXY.FastColorZones || this.m_contourLineType == ContourLineTypeXY.FastPalettedZones ||
                this.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue || this.m_wireframeType == SurfaceWireframeType.DotsPaletted)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Series title text.
        /// </summary>
        internal override string tyqkf()
        {
            // Without a title the series reports an empty text.
            if (m_title == null)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        internal static void GetBarycentricCoordinates(PointFloat point, double x1, double y1, double x2, double y2, double x3, double y3, out double alpha, out double beta, out double gamma)
        {
            // det is zero for a degenerate triangle, so callers must pass a triangle with nonzero
            // area. For the triangle (0,0), (1,0), (0,1): det 1, the point (0,0) gives alpha 1,
            // and the point (1,0) gives beta 1.
            double det = (y2 - y3) * (x1 - x3) + (x3 - x2) * (y1 - y3);
            alpha = ((y2 - y3) * (point.X - x3) + (x3 - x2) * (point.Y - y3)) / det;
            beta = (((y3 - y1) * (point.X - x3)) + (x1 - x3) * (point.Y - y3)) / det;
            gamma = 1.0f - alpha - beta;  // alpha + beta + gamma == 1
        }

        internal RectangleRD GetLimitedSegmentRect(ryecr chartSegment, ref PointFloat mousePosition)
        {
            // When m_bLimitYToStackSegment is set, the check area is cut to the Y graph segment
            // and the mouse Y is clamped into it; mousePosition is changed through ref.
            RectangleRD chartARect = chartSegment.cunxg;
            if (this.m_bLimitYToStackSegment)
            {
                // Get chart area.
                xmiar.GetGraphSegmentTopAndHeight(out float capGraphSegmentTop, out float capGraphSegmentHeight);

                // Limit checking to graph Y range only.
                chartARect.Y = capGraphSegmentTop;
                chartARect.Height = capGraphSegmentHeight;

                // With segment top 100 and height 200, a mouse Y of 50 becomes 100 and 350 becomes
                // 300.
                if (mousePosition.Y < capGraphSegmentTop)
                {
                    // Limit checked mouse Y position.
                    mousePosition.Y = capGraphSegmentTop;
                }

                if (capGraphSegmentTop + capGraphSegmentHeight < mousePosition.Y)
                {
                    // Limit checked mouse Y position.
                    mousePosition.Y = capGraphSegmentTop + capGraphSegmentHeight;
                }
            }

            return chartARect;
        }

        /// <summary>
        /// Checks if isotropic window has stencil sample at specific isotropic window coordinate.
        /// </summary>
        internal override bool tyqkj(PointFloat pnCursor, out ClipArea eTypeInclude)
        {
            // The base check wins; the stencil is tested only when it does not report a hit.
            if (base.tyqkj(pnCursor, out eTypeInclude))
            {
                return true;
            }

            // Without a stencil there is no stencil sample, so false is returned.
            if (this.m_intensitySeriesStencil == null)
            {
                return false;
            }

            // Check subtractive areas first.
            for (int i = 0; this.m_intensitySeriesStencil.m_listSubtractiveStencilData != null && i < this.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count; i++)
            {
                // Subtractive areas are checked first. The cursor inside any of their items whose
                // xmjfj flag is false returns true at once.
                StencilArea stencilArea = this.m_intensitySeriesStencil.m_listSubtractiveStencilData[i];

                for (int j = 0; j < stencilArea.xmjfi.Count; j++)
                {
                    for (int k = 0; k < stencilArea.xmjfi[j].Length; k++)
                    {
                        // Only items whose xmjfj flag is false are tested in subtractive areas.
                        if (!stencilArea.xmjfj[j][k] && xmhzi.m_rd.IsMouseOverDrawData(stencilArea.xmjfi[j][k], pnCursor.X, pnCursor.Y))
                        {
                            // If on subtract zone.
                            return true;
                        }
                    }
                }
            }

            // Check for additive areas.
            if (this.m_intensitySeriesStencil.m_listAdditiveStencilData != null && this.m_intensitySeriesStencil.m_listAdditiveStencilData.Count > 0)
            {
                // Inside an additive area, an item with xmjfj true returns true at once. The first
                // hit on an item with xmjfj false sets the flag and stops scanning that area's
                // items.
                bool bSubtractivePartInThisAdditive = false;
                for (int i = 0; i < this.m_intensitySeriesStencil.m_listAdditiveStencilData.Count; i++)
                {
                    var stencilData = this.m_intensitySeriesStencil.m_listAdditiveStencilData[i];
                    for (int j = 0; j < stencilData.xmjfi.Count; j++)
                    {
                        for (int k = 0; k < stencilData.xmjfi[j].Length; k++)
                        {
                            var bSubtracts = stencilData.xmjfj[j][k];
                            var bIsInside = xmhzi.m_rd.IsMouseOverDrawData(stencilData.xmjfi[j][k], pnCursor.X, pnCursor.Y);
                            if (bSubtracts && bIsInside)
                            {
                                // If on subtract zone. --> Isn't additive.
                                return true;
                            }
                            else if (!bSubtracts && bIsInside)
                            {
                                bSubtractivePartInThisAdditive = true;
                                break;
                            }
                        }

                        if (bSubtractivePartInThisAdditive)
                        {
                            break;
                        }
                    }
                }

                // With additive areas present, the result is true when the cursor hit none of
                // their items whose xmjfj flag is false.
                return !bSubtractivePartInThisAdditive;
            }

            return false;
        }

        #region dps

        /// <summary>
        /// Title DP.
        /// </summary>
        internal static void OnTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // This callback has no equality check, so every assignment runs SetTitle, and null
            // builds a default title.
            var owner = (IntensitySeriesBase)sender;
            owner.SetTitle((Arction.Wpf.ChartingMVVM.Titles.SeriesTitle)e.NewValue);

            // Title edits notify with flag 0 and request no buffer rebuild.
            owner.ckvgs(0, null);
        }

        /// <summary>
        /// Units text DP.
        /// </summary>
        internal static void OnLegendBoxUnitsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            // Legend text settings only update fields and notify with flag 0.
            owner.m_strUnitsText = (string)e.NewValue;

            owner.ckvgs(0, null);
        }

        /// <summary>
        /// Point values format DP.
        /// </summary>
        internal static void OnLegendBoxValuesFormatChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            owner.m_strLegendBoxValuesFormat = (string)e.NewValue;

            owner.ckvgs(0, null);
        }

        /// <summary>
        /// Defines how values on this series should be interpreted when shown.
        /// </summary>
        internal static void OnLegendBoxValueTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            owner.m_valueType = (AxisValueType)e.NewValue;

            owner.ckvgs(0, null);
        }

        /// <summary>
        /// Intensity series points.
        /// </summary>
        internal static void OnDataChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            // A new grid replaces jagged value data: m_valuesData is cleared whenever non-null
            // data arrives.
            var newData = (IntensityPoint[,])e.NewValue;

            // Expireable value data.
            if (newData != null)
            {
                owner.m_valuesData = null;
            }

            owner.m_data = newData;

            if (owner.m_data != null)
            {
                // SetCurrentValue on SizeX and SizeY runs their callbacks when the numbers differ.
                // Because sizes already match m_data, ResizeKeepingData returns at once and the
                // grid is kept.
                owner.m_iSizeX = owner.m_data.GetLength(0);
                owner.m_iSizeY = owner.m_data.GetLength(1);

                // Update properties.
                owner.SetCurrentValue(SizeXProperty, owner.m_iSizeX);
                owner.SetCurrentValue(SizeYProperty, owner.m_iSizeY);
            }
            else
            {
                // Null data sets both sizes to 0 and leaves any m_valuesData in place.
                owner.m_iSizeX = 0;
                owner.m_iSizeY = 0;

                // Update properties.
                owner.SetCurrentValue(SizeXProperty, 0);
                owner.SetCurrentValue(SizeYProperty, 0);
            }

            // Invalidation runs after sizes are settled, then flag 32 is sent.
            owner.InvalidateData();
            owner.ckvgs(32, null);
        }

        /// <summary>
        /// Fill style DP.
        /// </summary>
        internal static void OnFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (IntensityFillStyle)e.NewValue;
            // Same style means no work. A change sets m_rebuildBuffers and notifies with flags 32
            // and 64.
            if (owner.m_fillStyle == iv)
            {
                return;
            }

            owner.m_rebuildBuffers = true;
            owner.m_fillStyle = iv;

            owner.ckvgs(32 | 64, null);
        }

        /// <summary>
        /// Tone color DP.
        /// </summary>
        internal static void OnToneColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (Color)e.NewValue;
            // Same color means no work. Otherwise both color forms are updated and flags 32 and 64
            // are sent.
            if (owner.m_toneColorUI == iv)
            {
                return;
            }

            owner.SetToneColor(iv);

            owner.ckvgs(32 | 64, null);
        }

        /// <summary>
        /// FullInterpolation DP.
        /// </summary>
        internal static void OnFullInterpolationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (bool)e.NewValue;
            // A change of interpolation sets m_rebuildBuffers before the field changes.
            if (owner.m_bUseCrossTriangulating == iv)
            {
                return;
            }

            // Rebuild index buffers.
            owner.m_rebuildBuffers = true;

            owner.m_bUseCrossTriangulating = iv;

            owner.ckvgs(32, null);
        }

        /// <summary>
        /// Mouse cell trace DP.
        /// </summary>
        internal static void OnTraceCellChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (bool)e.NewValue;
            // Only the field and flag 32 change; tracing takes effect in the next yspxp call.
            if (owner.m_bTraceMouseCell == iv)
            {
                return;
            }

            owner.m_bTraceMouseCell = iv;

            owner.ckvgs(32, null);
        }

        /// <summary>
        /// Optimization DP.
        /// </summary>
        internal static void OnOptimizationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (IntensitySeriesOptimization)e.NewValue;
            // A change of optimization sets m_rebuildBuffers, since it also decides whether the
            // fast update paths apply.
            if (owner.m_optimization == iv)
            {
                return;
            }

            // Rebuild index buffers.
            owner.m_rebuildBuffers = true;

            owner.m_optimization = iv;

            owner.ckvgs(32, null);
        }

        /// <summary>
        /// Value Range palette DP.
        /// </summary>
        internal static void OnValueRangePaletteChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Reference comparison. Reassigning the same palette object does nothing at all.
            if (e.NewValue == e.OldValue)
            {
                return;
            }

            var owner = (IntensitySeriesBase)sender;
            var iv = (ValueRangePalette)e.NewValue;
            // A null palette always goes to SetPalette, which builds a default one.
            if (owner.m_palette == iv)
            {
                if (iv != null)
                {
                    return;
                }
            }

            owner.SetPalette(iv);

            owner.ckvgs(32, null);
        }

        /// <summary>
        /// Fast contour zone range DP.
        /// </summary>
        internal static void OnFastContourZoneRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (double)e.NewValue;
            // The value arrives already coerced to be non-negative.
            if (owner.m_dFastContourZoneRange == iv)
            {
                return;
            }

            owner.m_dFastContourZoneRange = iv;

            owner.ckvgs(0, null);
        }

        /// <summary>
        /// Wireframe type DP.
        /// </summary>
        internal static void OnWireframeTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (SurfaceWireframeType)e.NewValue;
            // A change of wireframe type notifies with flags 32 and 64 but sets no rebuild flag.
            if (owner.m_wireframeType == iv)
            {
                return;
            }

            owner.m_wireframeType = iv;

            owner.ckvgs(32 | 64, null);
        }

        /// <summary>
        /// Wireframe line style DP.
        /// </summary>
        internal static void OnWireframeLineStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (LineStyle)e.NewValue;
            // Same non-null style means no work; null always runs SetWireframeLineStyle, which
            // builds a default.
            if (owner.m_lineStyleWireframe == iv)
            {
                if (iv != null)
                {
                    return;
                }
            }

            owner.SetWireframeLineStyle(iv);

            owner.ckvgs(32 | 64, null);
        }

        /// <summary>
        /// Initial value DP.
        /// </summary>
        internal static void OnInitialValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (double)e.NewValue;
            // Same value means no work. A new value runs Clear, overwriting every point's Value
            // and Color.
            if (owner.m_dInitialValue == iv)
            {
                return;
            }

            owner.m_dInitialValue = iv;

            owner.Clear();

            // Update.
            owner.ckvgs(0, null);
        }

        /// <summary>
        /// Stencil DP.
        /// </summary>
        internal static void OnStencilChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (IntensitySeriesStencil)e.NewValue;
            // Same non-null stencil means no work; null builds a default one.
            if (owner.m_intensitySeriesStencil == iv)
            {
                if (iv != null)
                {
                    return;
                }
            }

            // Stencil changes notify with flag 16384 instead of 32.
            owner.SetStencil(iv);

            // Update.
            owner.ckvgs(16384, null);
        }

        /// <summary>
        /// Size X DP.
        /// </summary>
        internal static void OnSizeXChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;

            // The previous size is kept so that flag 32 is sent only when ResizeColumns actually
            // changed the column count.
            int iPrevSizeX = owner.m_iSizeX;

            var iv = (int)e.NewValue;

            owner.ResizeColumns(iv);

            if (owner.m_iSizeX != iPrevSizeX)
            {
                owner.ckvgs(32, null);
            }
        }

        /// <summary>
        /// Size Y DP.
        /// </summary>
        internal static void OnSizeYChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            
            // Same pattern as OnSizeXChanged, for rows through ResizeRows.
            int iPrevSizeY = owner.m_iSizeY;

            var iv = (int)e.NewValue;
            
            owner.ResizeRows(iv);
            
            if (owner.m_iSizeY != iPrevSizeY)
            {
                owner.ckvgs(32, null);
            }
        }

        /// <summary>
        /// Show nodes DP.
        /// </summary>
        internal static void OnShowNodesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (bool)e.NewValue;
            // A change of nodes notifies with flags 32 and 64 but sets no rebuild flag.
            if (owner.m_bShowNodes == iv)
            {
                return;
            }

            owner.m_bShowNodes = iv;

            owner.ckvgs(32 | 64, null);
        }

        /// <summary>
        /// Contour line type DP.
        /// </summary>
        internal static void OnContourLineTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (ContourLineTypeXY)e.NewValue;
            // Same type means no work. A new type runs InvalidateData so contour levels are
            // recomputed, then flag 64 is sent.
            if (owner.m_contourLineType == iv)
            {
                return;
            }

            owner.m_contourLineType = iv;

            owner.InvalidateData();

            owner.ckvgs(64, null);
        }

        /// <summary>
        /// ContourLineStyle DP.
        /// </summary>
        internal static void OnContourLineStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (LineStyle)e.NewValue;
            // Same non-null style means no work; null builds a default through
            // SetContourLineStyle.
            if (owner.m_contourLineStyle == iv)
            {
                if (iv != null)
                {
                    return;
                }
            }

            owner.SetContourLineStyle(iv);

            // Update.
            owner.ckvgs(64, null);
        }

        /// <summary>
        /// ContourLineLabels DP.
        /// </summary>
        internal static void OnContourLineLabelsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var iv = (ContourLineLabels)e.NewValue;
            // Any change, including to null, goes to SetContourLabels, and null builds default
            // options.
            if (owner.m_contourLabelsOptions == iv)
            {
                return;
            }

            owner.SetContourLabels(iv);

            // Update.
            owner.ckvgs(0, null);
        }

        /// <summary>
        /// cursor visible data
        /// </summary>
        internal static void OnVisibleCursorDataChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var value = (IntensitySeriesCursorData)e.NewValue;

            // Cursor settings only update their fields and notify with flag 0.
            if (owner.m_IntensitySeriesCursorData == value)
            {
                return;
            }

            owner.m_IntensitySeriesCursorData = value;

            // Update.
            owner.ckvgs(0, null);
        }

        /// <summary>
        /// cursor tracking
        /// </summary>
        internal static void OnCursorTrackEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = (IntensitySeriesBase)sender;
            var value = (bool)e.NewValue;

            // Copies the value into m_bEnableCursorTracking.
            if (owner.m_bEnableCursorTracking == value)
            {
                return;
            }

            owner.m_bEnableCursorTracking = value;

            // Update.
            owner.ckvgs(0, null);
        }

        internal static object CoerceNonNegativeDouble(DependencyObject sender, object baseValue)
        {
            // Negative values become 0: -3.5 is stored as 0, and 2.0 stays 2.0.
            double value = (double)baseValue;
            if (value < 0)
            {
                value = 0;
            }

            return value;
        }

        internal static object CoerceNonNegativeInt(DependencyObject sender, object baseValue)
        {
            // Negative sizes become 0 before OnSizeXChanged or OnSizeYChanged sees them.
            int value = (int)baseValue;
            if (value < 0)
            {
                value = 0;
            }

            return value;
        }

        #region dpo

        #region tn

        /// <summary>
        /// Dependency property Title.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(Arction.Wpf.ChartingMVVM.Titles.SeriesTitle), typeof(IntensitySeriesBase),
        new PropertyMetadata
        (
            null,
            new PropertyChangedCallback(OnTitleChanged)
        ));

        #endregion tn

        #region tto

        /// <summary>
        /// Dependency property LegendBoxUnits.
        /// </summary>
        public static readonly DependencyProperty LegendBoxUnitsProperty = DependencyProperty.Register("LegendBoxUnits", typeof(string), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           "Units",
           new PropertyChangedCallback(OnLegendBoxUnitsChanged)
       ));

        /// <summary>
        /// Dependency property LegendBoxValuesFormat.
        /// </summary>
        public static readonly DependencyProperty LegendBoxValuesFormatProperty = DependencyProperty.Register("LegendBoxValuesFormat", typeof(string), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           "0.0",
           new PropertyChangedCallback(OnLegendBoxValuesFormatChanged)
       ));

        /// <summary>
        /// Dependency property LegendBoxValueType.
        /// </summary>
        public static readonly DependencyProperty LegendBoxValueTypeProperty = DependencyProperty.Register("LegendBoxValueType", typeof(AxisValueType), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           AxisValueType.Number,
           new PropertyChangedCallback(OnLegendBoxValueTypeChanged)
       ));

        /// <summary>
        /// Dependency property Data.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
        DependencyProperty.Register("Data", typeof(IntensityPoint[,]), typeof(IntensitySeriesBase),
        new PropertyMetadata
        (
            null,
            new PropertyChangedCallback(OnDataChanged)
        ));

        /// <summary>
        /// Dependency property Fill.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
        DependencyProperty.Register("Fill", typeof(IntensityFillStyle), typeof(IntensitySeriesBase),
        new PropertyMetadata
        (
            IntensityFillStyle.Paletted,
            new PropertyChangedCallback(OnFillChanged)
        ));

        /// <summary>
        /// Dependency property Tone color.
        /// </summary>
        public static readonly DependencyProperty ToneColorProperty = DependencyProperty.Register("ToneColor", typeof(Color), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           Colors.Black,
           new PropertyChangedCallback(OnToneColorChanged)
       ));

        /// <summary>
        /// Dependency property FullInterpolation.
        /// </summary>
        public static readonly DependencyProperty FullInterpolationProperty = DependencyProperty.Register("FullInterpolation", typeof(bool), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           false,
           new PropertyChangedCallback(OnFullInterpolationChanged)
       ));

        /// <summary>
        /// Dependency property TraceCell.
        /// </summary>
        public static readonly DependencyProperty TraceCellProperty = DependencyProperty.Register("TraceCell", typeof(bool), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           false,
           new PropertyChangedCallback(OnTraceCellChanged)
       ));

        /// <summary>
        /// Dependency property Optimization.
        /// </summary>
        public static readonly DependencyProperty OptimizationProperty = DependencyProperty.Register("Optimization", typeof(IntensitySeriesOptimization), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           IntensitySeriesOptimization.DynamicData,
           new PropertyChangedCallback(OnOptimizationChanged)
       ));

        /// <summary>
        /// Dependency property ValueRangePalette.
        /// </summary>
        public static readonly DependencyProperty ValueRangePaletteProperty = DependencyProperty.Register("ValueRangePalette", typeof(ValueRangePalette), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           null,
           new PropertyChangedCallback(OnValueRangePaletteChanged)
       ));

        /// <summary>
        /// Dependency property FastContourZoneRange.
        /// </summary>
        public static readonly DependencyProperty FastContourZoneRangeProperty = ChartNode.ckvgk<double, IntensitySeriesBase>
       (
           "FastContourZoneRange", ///Name
           0.0, ///Default value
           new PropertyChangedCallback(OnFastContourZoneRangeChanged),
           new ChartNode.mowsf(CoerceNonNegativeDouble), ///Coerce value
           null ///Validate value callback
       );

        /// <summary>
        /// Dependency property WireframeType.
        /// </summary>
        public static readonly DependencyProperty WireframeTypeProperty = DependencyProperty.Register("WireframeType", typeof(SurfaceWireframeType), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           SurfaceWireframeType.None,
           new PropertyChangedCallback(OnWireframeTypeChanged)
       ));

        /// <summary>
        /// Dependency property WireframeLineStyle.
        /// </summary>
        public static readonly DependencyProperty WireframeLineStyleProperty = DependencyProperty.Register("WireframeLineStyle", typeof(LineStyle), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           null,
           new PropertyChangedCallback(OnWireframeLineStyleChanged)
       ));

        /// <summary>
        /// Dependency property InitialValue.
        /// </summary>
        public static readonly DependencyProperty InitialValueProperty = DependencyProperty.Register("InitialValue", typeof(double), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           0.0,
           new PropertyChangedCallback(OnInitialValueChanged)
       ));

        /// <summary>
        /// Dependency property Stencil.
        /// </summary>
        public static readonly DependencyProperty StencilProperty = DependencyProperty.Register("Stencil", typeof(IntensitySeriesStencil), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           null,
           new PropertyChangedCallback(OnStencilChanged)
       ));

        /// <summary>
        /// Dependency property SizeX.
        /// </summary>
        public static readonly DependencyProperty SizeXProperty = ChartNode.ckvgk<int, IntensitySeriesBase>
       (
           "SizeX", ///Name
           0, ///Default value
           new PropertyChangedCallback(OnSizeXChanged),
           new ChartNode.mowsf(CoerceNonNegativeInt), ///Coerce value
           null ///Validate value callback
       );

        /// <summary>
        /// Dependency property SizeY.
        /// </summary>
        public static readonly DependencyProperty SizeYProperty = ChartNode.ckvgk<int, IntensitySeriesBase>
       (
           "SizeY", ///Name
           0, ///Default value
           new PropertyChangedCallback(OnSizeYChanged),
           new ChartNode.mowsf(CoerceNonNegativeInt), ///Coerce value
           null ///Validate value callback
       );

        /// <summary>
        /// Dependency property ShowNodes.
        /// </summary>
        public static readonly DependencyProperty ShowNodesProperty = DependencyProperty.Register("ShowNodes", typeof(bool), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           false,
           new PropertyChangedCallback(OnShowNodesChanged)
       ));

        /// <summary>
        /// Dependency property ContourLineType.
        /// </summary>
        public static readonly DependencyProperty ContourLineTypeProperty = DependencyProperty.Register("ContourLineType", typeof(ContourLineTypeXY), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           ContourLineTypeXY.None,
           new PropertyChangedCallback(OnContourLineTypeChanged)
       ));

        /// <summary>
        /// Dependency property ContourLineStyle .
        /// </summary>
        public static readonly DependencyProperty ContourLineStyleProperty = DependencyProperty.Register("ContourLineStyle", typeof(LineStyle), typeof(IntensitySeriesBase),
       new PropertyMetadata
       (
           null,
           new PropertyChangedCallback(OnContourLineStyleChanged)
       ));

        /// <summary>
        /// Dependency property ContourLineLabels.
        /// </summary>
        public static readonly DependencyProperty ContourLineLabelsProperty
      = DependencyProperty.Register("ContourLineLabels", typeof(ContourLineLabels), typeof(IntensitySeriesBase),
      new PropertyMetadata
      (
          null,
          new PropertyChangedCallback(OnContourLineLabelsChanged)
      ));

        /// <summary>
        /// Dependency property VisibleCursorData.
        /// </summary>
        public static readonly DependencyProperty VisibleCursorDataProperty = ChartNode.ckvgk<IntensitySeriesCursorData, IntensitySeriesBase>
        (
            "VisibleCursorData", ///Name
            IntensitySeriesCursorData.Default, ///Default value
            new PropertyChangedCallback(OnVisibleCursorDataChanged),
            null, ///Coerce value
            null ///Validate value callback
        );

        /// <summary>
        /// Dependency property CursorTrackEnabled.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty = ChartNode.ckvgk<bool, IntensitySeriesBase>
        (
            "CursorTrackEnabled", ///Name
            false, ///Default value
            new PropertyChangedCallback(OnCursorTrackEnabledChanged),
            null, ///Coerce value
            null ///Validate value callback
        );

        #endregion tto

        #endregion dpo

        #endregion dps

        /// <summary>
        /// Binary deserialization does not run constructors or field initializers. The
        /// NonSerialized lists, flags, lock and trace indices are rebuilt here, and m_toneColor is
        /// derived again from the serialized m_toneColorUI.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            this.m_renderingDataInvalid = new bool[2];
            this.m_fillSegments = new List<ryect>();
            this.m_secondarySegments = new List<ryect>();
            this.m_wireframeSegments = new List<ryect>();
            this.m_contourLineSegments = new List<ryect>();
            this.m_tertiarySegments = new List<ryect>();
            this.m_lockData = new object();
            this.m_traceColumn = -1;
            this.m_traceRow = -1;
            this.m_nearestDataColumn = -1;
            this.m_nearestDataRow = -1;
            this.SetToneColor(this.m_toneColorUI);
        }

        /// <summary>
        /// Contour route reference used for label placement.
        /// </summary>
        internal class ContourRouteInfo
        {
            /// <summary>
            /// LevelIndex indexes m_contourLevels, RouteIndex indexes that level's Routes, and
            /// PointCount is the sort key for label placement.
            /// </summary>
            internal int LevelIndex;
            internal double LevelValue;
            internal int RouteIndex;
            internal int PointCount;
        }

        /// <summary>
        /// Contour routes of a single palette level.
        /// </summary>
        internal class ContourLevel
        {
            /// <summary>
            /// Value is the palette step's maximum value; Routes come from the tracer at that
            /// value; Color is the step color or the contour style color.
            /// </summary>
            internal double Value;
            internal List<ryeal[]> Routes;
            internal Color Color;
        }
    }
}
