/*
 * Stores a two-dimensional grid of intensity points, or jagged value and color arrays instead, and
 * turns it into fill, zone, node, wireframe and contour draw data for an XY chart. Two sweep pages
 * are kept apart: page 0 keeps its draw data per graph segment in AreaDrawData lists, and page 1
 * keeps it in single DrawData fields. Many setters raise m_dataChanged or call InvalidateData,
 * which drops the cached contour levels. RebuildDrawData then computes rendering points through
 * the view, asks m_chart.m_rd for draw data and buffers, and builds the wireframe, contour lines
 * and contour labels from them. Mouse handling finds the cell under the pointer and raises
 * TraceCellChanged, and CSV files, bitmaps and in-place buffer updates give other ways to load and
 * refresh the data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Titles;

namespace Arction.WinForms.Charting.SeriesXY
{
  /// <summary>
  /// Base class for intensity series classes.
  /// </summary>
  [Serializable]
  [Description("Base class for intensity series classes.")]
  public class IntensitySeriesBase : SeriesBaseXY
  {
    /// <summary>
    /// Main point grid indexed [column, row]: GetLength(0) is the column count and GetLength(1) the
    /// row count, and the cached size fields are reread from it after it is replaced or resized.
    /// </summary>
    internal IntensityPoint[,] m_data;

    /// <summary>
    /// Jagged values set by SetValuesData, indexed [column][row] when m_valuesDataOrder is
    /// ColumnsRows and [row][column] otherwise; assigning a non-null Data clears it.
    /// </summary>
    [NonSerialized]
    internal double[][] m_valuesData;

    /// <summary>
    /// ARGB colors set by SetColorsData, indexed in the same order as m_valuesData and cleared
    /// together with it when Data is assigned.
    /// </summary>
    [NonSerialized]
    internal int[][] m_colorsData;

    /// <summary>
    /// Passed by reference to MakeIntensityDrawData on every rebuild, so its value reflects the
    /// last build.
    /// </summary>
    internal bool m_intensityGridIsTooBig;

    /// <summary>
    /// Cached column count, matched to m_data by the size setters, Data and
    /// SetHeightDataFromBitmap. SetValuesData and SetColorsData take it from jagged arrays instead,
    /// and m_data may be null then.
    /// </summary>
    internal int m_iSizeX;

    /// <summary>
    /// Cached row count, kept by the same rules as m_iSizeX.
    /// </summary>
    internal int m_iSizeY;

    /// <summary>
    /// Filled by ComputeIntensityRenderingPoints during RebuildDrawData. ComputeContourLevels reads
    /// its outer and first inner length as the contour grid size, so it must exist before any
    /// contour is traced.
    /// </summary>
    [NonSerialized]
    internal IntensityRenderingPoint[][] m_renderingPoints;

    /// <summary>
    /// Value whose palette color GetLegendValueColor returns for the legend box.
    /// </summary>
    [NonSerialized]
    internal double m_legendValue;

    /// <summary>
    /// Legend box color used when the fill takes colors from the surface points.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_legendSurfacePointColor;

    [NonSerialized]
    internal int m_lastRenderedSizeX;

    [NonSerialized]
    internal int m_lastRenderedSizeY;

    [NonSerialized]
    internal float m_lastGraphSegmentTop;

    [NonSerialized]
    internal float m_lastGraphSegmentHeight;

    [NonSerialized]
    internal bool m_renderStateValid;

    [NonSerialized]
    internal float m_pixelStepX;

    [NonSerialized]
    internal float m_pixelStepY;

    internal SeriesTitle m_title;

    /// <summary>
    /// Backs FullInterpolation and is handed to MakeIntensityDrawData as its cross-triangulation
    /// switch.
    /// </summary>
    internal bool m_bUseCrossTriangulating;

    /// <summary>
    /// Backs Optimization. Only DynamicValuesData lets InvalidateValuesDataOnly and
    /// InvalidateColorsOnly patch existing vertex buffers in place; every other mode falls back to
    /// InvalidateData.
    /// </summary>
    internal IntensitySeriesOptimization m_optimization;

    /// <summary>
    /// Value-to-color palette. Its smoothed steps also define the contour levels, one level per
    /// step, so any palette change has to rebuild them.
    /// </summary>
    internal ValueRangePalette m_palette;

    internal SurfaceWireframeType m_wireframeType;

    internal LineStyle m_lineStyleWireframe;

    /// <summary>
    /// Value written into points when the grid is created, resized or cleared.
    /// </summary>
    internal double m_dInitialValue;

    internal IntensitySeriesStencil m_intensitySeriesStencil;

    internal bool m_bShowNodes;

    /// <summary>
    /// Of the contour types, only PalettedLine and ColorLine produce contour line draw data in
    /// CreateContourLineDrawData.
    /// </summary>
    internal ContourLineTypeXY m_contourLineType;

    internal LineStyle m_contourLineStyle;

    internal ContourLineLabels m_contourLabelsOptions;

    /// <summary>
    /// Fill draw data of sweep page 1. Page 0 keeps the same kind of data per segment in
    /// m_listFillDrawData.
    /// </summary>
    [NonSerialized]
    internal RenderingEngine.DrawData m_fillDrawData;

    [NonSerialized]
    internal RenderingEngine.DrawData m_zoneDrawData;

    [NonSerialized]
    internal RenderingEngine.DrawData m_wireframeDrawData;

    [NonSerialized]
    internal RenderingEngine.DrawData[] m_contourDrawData;

    [NonSerialized]
    internal RenderingEngine.DrawData m_nodeDrawData;

    /// <summary>
    /// Buffer handles whose suffix names the sweep page. They are passed by reference to
    /// MakeIntensityDrawData and released through DisposeStaticBuffers.
    /// </summary>
    [NonSerialized]
    internal object m_vertexBuffer0;

    [NonSerialized]
    internal object m_vertexBuffer1;

    [NonSerialized]
    internal object m_indexBuffer0;

    [NonSerialized]
    internal object m_indexBuffer1;

    /// <summary>
    /// Wireframe index buffers per sweep page, released along with the vertex and index buffers of
    /// the same page.
    /// </summary>
    [NonSerialized]
    internal object m_wireIndexBuffer0;

    [NonSerialized]
    internal object m_wireIndexBuffer1;

    [NonSerialized]
    internal RenderingEngine.DrawData m_legendBoxDrawData;

    /// <summary>
    /// Cached result of ComputeContourLevels. It is set to null whenever values change, so the next
    /// contour build traces the grid again.
    /// </summary>
    [NonSerialized]
    internal List<ContourLevel> m_contourLevels;

    /// <summary>
    /// Triangle count reported back by MakeIntensityDrawData.
    /// </summary>
    [NonSerialized]
    internal int m_triangleCount;

    /// <summary>
    /// Contour grid sizes, copied from m_renderingPoints each time levels are computed.
    /// </summary>
    [NonSerialized]
    private int m_contourGridSizeY;

    [NonSerialized]
    private int m_contourGridSizeX;

    /// <summary>
    /// Index order of m_valuesData and m_colorsData, set by SetValuesData and SetColorsData and
    /// passed on to buffer builders and updates.
    /// </summary>
    [NonSerialized]
    internal IntensityGridValuesDataOrder m_valuesDataOrder;

    /// <summary>
    /// Contour labels of sweep page 0, and in the next field those of page 1, replaced each time
    /// labels are built for that page.
    /// </summary>
    [NonSerialized]
    internal List<BatchTextDrawItem> m_contourLabels0;

    [NonSerialized]
    internal List<BatchTextDrawItem> m_contourLabels1;

    [NonSerialized]
    internal bool m_staticBuffersReady;

    /// <summary>
    /// The field initializers below give defaults for the parameterless constructor; the owner
    /// constructor assigns them again.
    /// </summary>
    internal IntensitySeriesCursorData m_IntensitySeriesCursorData = IntensitySeriesCursorData.Default;

    private Color m_toneColorUI = Color.Black;

    /// <summary>
    /// Default units and value-format strings come from EncodedStrings entries.
    /// </summary>
    internal string m_strUnitsText = EncodedStrings.Get(1934);

    internal string m_strLegendBoxValuesFormat = EncodedStrings.Get(1924);

    internal AxisValueType m_valueType = AxisValueType.Number;

    internal IntensityFillStyle m_fillStyle = IntensityFillStyle.Paletted;

    internal bool m_bTraceMouseCell = true;

    /// <summary>
    /// Backs FastContourZoneRange, which clamps negative values to zero.
    /// </summary>
    internal double m_dFastContourZoneRange = 1d;

    /// <summary>
    /// Rendering copy of m_toneColorUI. SetToneColor keeps the two in step, and OnDeserialized
    /// rebuilds it because it is not serialized.
    /// </summary>
    [NonSerialized]
    internal ColorRD m_toneColor = ColorRD.Black;

    /// <summary>
    /// One flag per sweep page. True means that page's draw data must be rebuilt; RebuildDrawData
    /// and the in-place updates clear it.
    /// </summary>
    [NonSerialized]
    internal bool[] m_rebuildDrawData = new bool[2];

    /// <summary>
    /// Per-segment draw data for page 0. GetSegmentIndex appends to all five lists at once, so one
    /// index addresses matching entries in each.
    /// </summary>
    [NonSerialized]
    internal List<AreaDrawData> m_listFillDrawData = new List<AreaDrawData>();

    [NonSerialized]
    internal List<AreaDrawData> m_listZoneDrawData = new List<AreaDrawData>();

    [NonSerialized]
    internal List<AreaDrawData> m_listWireframeDrawData = new List<AreaDrawData>();

    [NonSerialized]
    internal List<AreaDrawData> m_listContourDrawData = new List<AreaDrawData>();

    [NonSerialized]
    internal List<AreaDrawData> m_listNodeDrawData = new List<AreaDrawData>();

    /// <summary>
    /// Passed by reference to MakeIntensityDrawData, which can update it.
    /// </summary>
    internal int m_staticSurfaceDrawDataType = 6;

    /// <summary>
    /// Lock that SetHeightDataFromBitmap holds while it replaces m_data. It is recreated after
    /// deserialization because it is not serialized.
    /// </summary>
    [NonSerialized]
    protected object m_lockData = new object();

    /// <summary>
    /// Column and row of the traced cell; -1 means no cell is traced.
    /// </summary>
    [NonSerialized]
    internal int m_traceCellColumn = -1;

    [NonSerialized]
    internal int m_traceCellRow = -1;

    /// <summary>
    /// Column and row of the data point nearest to the mouse within the traced cell; -1 until one
    /// is found.
    /// </summary>
    [NonSerialized]
    internal int m_nearestDataColumn = -1;

    [NonSerialized]
    internal int m_nearestDataRow = -1;

    /// <summary>
    /// Set by value, size and style changes; starts true so the first use sees changed data.
    /// </summary>
    [NonSerialized]
    internal bool m_dataChanged = true;

    [NonSerialized]
    internal int m_cachedAreaIndex = -1;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public IntensitySeriesBase()
    {

    }

    /// <summary>
    /// Constructor with a chart node owner.
    /// </summary>
    /// <param name="owner">Chart node owner that the instance will belong to.</param>
    public IntensitySeriesBase(IChartNode owner)
      : base(owner)
    {
      // Assigns again every default from the field initializers. The units and values-format
      // strings are taken from different EncodedStrings entries than the initializers use.
      m_IntensitySeriesCursorData = IntensitySeriesCursorData.Default;
      m_toneColorUI = Color.Black;
      m_strUnitsText = EncodedStrings.Get(1976);
      m_strLegendBoxValuesFormat = EncodedStrings.Get(1982);
      m_valueType = AxisValueType.Number;
      m_fillStyle = IntensityFillStyle.Paletted;
      m_bTraceMouseCell = true;
      m_dFastContourZoneRange = 1d;
      m_toneColor = ColorRD.Black;
      m_rebuildDrawData = new bool[2];
      m_listFillDrawData = new List<AreaDrawData>();
      m_listZoneDrawData = new List<AreaDrawData>();
      m_listWireframeDrawData = new List<AreaDrawData>();
      m_listContourDrawData = new List<AreaDrawData>();
      m_listNodeDrawData = new List<AreaDrawData>();
      m_staticSurfaceDrawDataType = 6;
      m_lockData = new object();
      m_traceCellColumn = -1;
      m_traceCellRow = -1;
      m_nearestDataColumn = -1;
      m_nearestDataRow = -1;
      m_dataChanged = true;
      m_cachedAreaIndex = -1;
    }

    /// <summary>
    /// Invalidates the series data so that the rendering data is rebuilt.
    /// </summary>
    public override void InvalidateData()
    {
      // Dropping the cached levels makes the next CreateContourLineDrawData trace contours from
      // the new values.
      m_contourLevels = null;
      // Grid series keep their own rebuild flag, which is raised here as well as m_dataChanged.
      IntensityGridSeries grid = this as IntensityGridSeries;
      if (grid != null)
      {
        grid.m_rebuildRequired = true;
      }
      m_dataChanged = true;
      base.InvalidateData();
    }

    /// <summary>
    /// Refreshes the rendering data of the series.
    /// </summary>
    public void RefreshRenderingData(double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight)
    {
      // Public entry to RebuildDrawData. The sweep page index must be 0 or 1, since it indexes
      // m_rebuildDrawData.
      RebuildDrawData(xAxisMin, xAxisMax, sweepPageIndex, graphSegmentTop, graphSegmentHeight);
    }

    protected override void Construct()
    {
      // Base construction runs first, then each owned child object is created with this series as
      // owner.
      base.Construct();

      CreateContourLineStyle();
      CreateWireframeLineStyle();
      CreateTitle();
      CreateStencil();
      CreateContourLineLabels();
      CreateDefaultPalette();
      // Smoothed steps must exist before any contour work; ComputeContourLevels returns no levels
      // while the smoothed list is empty.
      m_palette.InitializePaletteSmoothSteps();
      m_mouseHighlight = Highlight.None;
    }

    private void CreateStencil()
    {
      m_intensitySeriesStencil = new IntensitySeriesStencil(this);
    }

    private void CreateTitle()
    {
      m_title = new SeriesTitle(this);
    }

    private void CreateDefaultPalette()
    {
      // Any palette already held is disposed before it is replaced, so only one palette stays
      // owned.
      if (m_palette != null)
      {
        m_palette.Dispose();
      }

      // Default palette: minimum -50 and six fully opaque steps, blue at -10, teal at 10, green at
      // 25, gold at 35, red at 60 and white at 100.
      int alpha = 255;
      m_palette = new ValueRangePalette(this);
      m_palette.ClearSteps();
      m_palette.m_dMinValue = -50d;
      m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToDrawingColor(ColorRD.FromArgb(alpha, ColorRD.Blue)), -10d));
      m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToDrawingColor(ColorRD.FromArgb(alpha, ColorRD.Teal)), 10d));
      m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToDrawingColor(ColorRD.FromArgb(alpha, ColorRD.Green)), 25d));
      m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToDrawingColor(ColorRD.FromArgb(alpha, ColorRD.Gold)), 35d));
      m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToDrawingColor(ColorRD.FromArgb(alpha, ColorRD.Red)), 60d));
      m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToDrawingColor(ColorRD.FromArgb(alpha, ColorRD.White)), 100d));
    }

    private void CreateContourLineStyle()
    {
      m_contourLineStyle = new LineStyle(this);
      // SetColor writes both the rendering color and the UI color, so the two copies of the style
      // color match.
      ChartTools.SetColor(ref m_contourLineStyle.m_colorRD, ColorRD.Black, ref m_contourLineStyle.m_colorUI);
      m_contourLineStyle.m_enumAntiAliasing = LineAntialias.Normal;
      m_contourLineStyle.m_dWidth = 1d;
    }

    private void CreateWireframeLineStyle()
    {
      m_lineStyleWireframe = new LineStyle(this);
      // Wireframe lines default to black, width 1 and normal antialiasing, the same as contour
      // lines.
      ChartTools.SetColor(ref m_lineStyleWireframe.m_colorRD, ColorRD.Black, ref m_lineStyleWireframe.m_colorUI);
      m_lineStyleWireframe.m_enumAntiAliasing = LineAntialias.Normal;
      m_lineStyleWireframe.m_dWidth = 1d;
    }

    private void CreateContourLineLabels()
    {
      // Existing label options are disposed before new ones replace them.
      if (m_contourLabelsOptions != null)
      {
        m_contourLabelsOptions.Dispose();
      }
      m_contourLabelsOptions = new ContourLineLabels(this);
    }

    protected override void Dispose(bool disposing)
    {
      // Buffers and draw data of both pages are released first, while the chart and m_rd can still
      // be reached, then the owned children are disposed.
      if (disposing)
      {
        DisposeStaticBuffers(0);
        DisposeStaticBuffers(1);
        FreeSweepPageDrawData(0);
        FreeSweepPageDrawData(1);
        FreeDrawData(false);

        if (m_contourLineStyle != null)
        {
          m_contourLineStyle.Dispose();
        }
        if (m_intensitySeriesStencil != null)
        {
          m_intensitySeriesStencil.Dispose();
        }
        if (m_lineStyleWireframe != null)
        {
          m_lineStyleWireframe.Dispose();
        }
        if (m_palette != null)
        {
          m_palette.Dispose();
        }
        if (m_title != null)
        {
          m_title.Dispose();
        }
        if (m_contourLabelsOptions != null)
        {
          m_contourLabelsOptions.Dispose();
        }

        // Buffers are handed back only while the chart is valid and has m_rd.
        if (ExtensionsClass.IsValid(m_chart, true) && m_chart.m_rd != null)
        {
          if (m_vertexBuffer0 != null)
          {
            m_chart.m_rd.DisposeVertexBuffer(ref m_vertexBuffer0);
          }
          if (m_vertexBuffer1 != null)
          {
            m_chart.m_rd.DisposeVertexBuffer(ref m_vertexBuffer1);
          }
          if (m_indexBuffer0 != null)
          {
            m_chart.m_rd.DisposeIndexBuffer(ref m_indexBuffer0);
          }
          if (m_indexBuffer1 != null)
          {
            m_chart.m_rd.DisposeIndexBuffer(ref m_indexBuffer1);
          }
        }
      }

      // These references are cleared whether or not disposing is true.
      m_data = null;
      m_contourLineStyle = null;
      m_intensitySeriesStencil = null;
      m_lineStyleWireframe = null;
      m_palette = null;
      m_title = null;
      m_contourLabelsOptions = null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates a new data array and fills it with the initial value and tone color.
    /// </summary>
    /// <param name="sizeX">Column count.</param>
    /// <param name="sizeY">Row count.</param>
    public virtual void CreateNewDataArray(int sizeX, int sizeY)
    {
      // Replaces m_data outright and gives every point m_dInitialValue as Y and the tone color.
      // Example: sizes 3 and 2 give six points, and m_iSizeX and m_iSizeY become 3 and 2.
      m_data = new IntensityPoint[sizeX, sizeY];
      for (int rowIndex = 0; rowIndex < sizeY; rowIndex++)
      {
        for (int columnIndex = 0; columnIndex < sizeX; columnIndex++)
        {
          m_data[columnIndex, rowIndex].Y = m_dInitialValue;
          m_data[columnIndex, rowIndex].Color = m_toneColorUI;
        }
      }
      m_iSizeX = sizeX;
      m_iSizeY = sizeY;
    }

    private void ResizeData(int sizeX, int sizeY)
    {
      // Keeps the overlapping top-left block of points across a size change; a null grid counts as
      // 0 by 0.
      int oldSizeX = 0;
      int oldSizeY = 0;
      if (m_data != null)
      {
        oldSizeX = m_data.GetLength(0);
        oldSizeY = m_data.GetLength(1);
      }

      // Equal sizes return at once, so nothing is reallocated and the size fields stay as they
      // are.
      if (sizeX == oldSizeX && sizeY == oldSizeY)
      {
        return;
      }

      // Snapshot sized to the old grid, of which only the overlap is filled.
      IntensityPoint[,] oldData = new IntensityPoint[oldSizeX, oldSizeY];

      // The overlap is the smaller size in each dimension. Example: a 4x3 grid resized to 2x5
      // copies 2 columns by 3 rows.
      int copyRows = sizeY;
      if (oldSizeY < copyRows)
      {
        copyRows = oldSizeY;
      }

      int copyColumns = sizeX;
      if (oldSizeX < copyColumns)
      {
        copyColumns = oldSizeX;
      }

      for (int rowIndex = 0; rowIndex < copyRows; rowIndex++)
      {
        for (int columnIndex = 0; columnIndex < copyColumns; columnIndex++)
        {
          oldData[columnIndex, rowIndex].X = m_data[columnIndex, rowIndex].X;
          oldData[columnIndex, rowIndex].Y = m_data[columnIndex, rowIndex].Y;
          oldData[columnIndex, rowIndex].Value = m_data[columnIndex, rowIndex].Value;
        }
      }

      // CreateNewDataArray fills the new grid with initial values and tone color and sets m_iSizeX
      // and m_iSizeY before old values come back.
      CreateNewDataArray(sizeX, sizeY);

      // Y is restored for every series type.
      for (int rowIndex = 0; rowIndex < copyRows; rowIndex++)
      {
        for (int columnIndex = 0; columnIndex < copyColumns; columnIndex++)
        {
          m_data[columnIndex, rowIndex].Y = oldData[columnIndex, rowIndex].Y;
        }
      }

      // Mesh series also keep their X and Value fields across a resize.
      if (this is IntensityMeshSeries)
      {
        for (int rowIndex = 0; rowIndex < copyRows; rowIndex++)
        {
          for (int columnIndex = 0; columnIndex < copyColumns; columnIndex++)
          {
            m_data[columnIndex, rowIndex].X = oldData[columnIndex, rowIndex].X;
            m_data[columnIndex, rowIndex].Value = oldData[columnIndex, rowIndex].Value;
          }
        }
      }
    }

    private void SetSizeXInternal(int sizeX)
    {
      // With no grid yet, a new one is made using the current m_iSizeY as row count.
      if (m_data == null)
      {
        CreateNewDataArray(sizeX, m_iSizeY);
      }
      else
      {
        ResizeData(sizeX, m_iSizeY);
      }

      // Data is marked changed only when the requested column count differs from the cached one.
      m_dataChanged = !(sizeX == m_iSizeX);
      // The cached column count is reread from the actual array.
      m_iSizeX = m_data.GetLength(0);

      IntensityGridSeries grid = this as IntensityGridSeries;
      if (grid != null)
      {
        grid.m_rebuildRequired = true;
      }
    }

    private void SetSizeYInternal(int sizeY)
    {
      // With no grid yet, a new one is made using the current m_iSizeX as column count.
      if (m_data == null)
      {
        CreateNewDataArray(m_iSizeX, sizeY);
      }
      else
      {
        ResizeData(m_iSizeX, sizeY);
      }

      m_dataChanged = !(sizeY == m_iSizeX);
      // The row count is reread from the grid and falls back to zero when there is none.
      m_iSizeY = 0;
      if (m_data != null)
      {
        m_iSizeY = m_data.GetLength(1);
      }

      IntensityGridSeries grid = this as IntensityGridSeries;
      if (grid != null)
      {
        grid.m_rebuildRequired = true;
      }
    }

    private void SetTitle(SeriesTitle title)
    {
      // A replaced title is disposed unless the same instance is set again. Null installs a fresh
      // default title instead of leaving none.
      if (m_title != null && m_title != title)
      {
        m_title.Dispose();
      }
      m_title = title;
      if (m_title != null)
      {
        m_title.SetOwner(this);
        return;
      }
      CreateTitle();
    }

    private void SetPalette(ValueRangePalette palette)
    {
      // Any palette assignment marks data changed, even when the same palette is set again.
      m_dataChanged = true;
      if (m_palette != null && m_palette != palette)
      {
        m_palette.Dispose();
      }
      m_palette = palette;
      if (m_palette != null)
      {
        m_palette.SetOwner(this);
      }
      else
      {
        // Null installs the default palette. Smoothed steps are rebuilt in both cases, so colors
        // and contour levels follow the new steps.
        CreateDefaultPalette();
      }
      m_palette.InitializePaletteSmoothSteps();
    }

    private void SetWireframeLineStyle(LineStyle lineStyle)
    {
      // Same replace-and-own rule as SetTitle: dispose the old style unless reused, and recreate
      // the default for null.
      if (m_lineStyleWireframe != null && m_lineStyleWireframe != lineStyle)
      {
        m_lineStyleWireframe.Dispose();
      }
      m_lineStyleWireframe = lineStyle;
      if (m_lineStyleWireframe != null)
      {
        m_lineStyleWireframe.SetOwner(this);
        return;
      }
      CreateWireframeLineStyle();
    }

    private void SetStencil(IntensitySeriesStencil stencil)
    {
      // Same rule for the stencil: the old one is disposed unless reused, and null creates a new
      // default stencil.
      if (m_intensitySeriesStencil != null && m_intensitySeriesStencil != stencil)
      {
        m_intensitySeriesStencil.Dispose();
      }
      m_intensitySeriesStencil = stencil;
      if (m_intensitySeriesStencil != null)
      {
        m_intensitySeriesStencil.SetOwner(this);
        return;
      }
      CreateStencil();
    }

    private void SetContourLineStyle(LineStyle lineStyle)
    {
      // Same rule for the contour line style, whose color ColorLine contours also use.
      if (m_contourLineStyle != null && m_contourLineStyle != lineStyle)
      {
        m_contourLineStyle.Dispose();
      }
      m_contourLineStyle = lineStyle;
      if (m_contourLineStyle != null)
      {
        m_contourLineStyle.SetOwner(this);
        return;
      }
      CreateContourLineStyle();
    }

    private void SetContourLineLabels(ContourLineLabels labels)
    {
      // Same rule for the contour label options; null creates fresh defaults.
      if (m_contourLabelsOptions != null && m_contourLabelsOptions != labels)
      {
        m_contourLabelsOptions.Dispose();
      }
      m_contourLabelsOptions = labels;
      if (m_contourLabelsOptions != null)
      {
        m_contourLabelsOptions.SetOwner(this);
        return;
      }
      CreateContourLineLabels();
    }

    private void SetToneColor(Color color)
    {
      // Keeps the UI color and its rendering copy in step. OnDeserialized calls this because
      // m_toneColor is not serialized.
      m_toneColorUI = color;
      m_toneColor = ExtensionsClass.ToColorRD(m_toneColorUI);
    }

    internal override bool GetLegendBoxText(out string text)
    {
      // Text comes from the title, and the return value says whether the series is shown in the
      // legend box.
      text = m_title.m_strTitleText;
      return m_bShowInLegendBox;
    }

    internal override ColorRD GetLegendBoxTextColor()
    {
      return m_title.m_colorRD;
    }

    private ColorRD GetLegendValueColor()
    {
      // Looks up m_legendValue in the palette and converts the result to a rendering color.
      Color color;
      m_palette.GetColorByValue(m_legendValue, out color);
      return ExtensionsClass.ToColorRD(color);
    }

    internal override ColorRD GetLegendBoxColor()
    {
      // The legend color follows how the surface is filled. Styles that do not match any case
      // below stay transparent.
      ColorRD color = ColorRD.Transparent;
      switch (m_fillStyle)
      {
        case IntensityFillStyle.FromSurfacePoints:
          color = m_legendSurfacePointColor;
          break;
        case IntensityFillStyle.None:
          // With no fill, only paletted dots or a wireframe paletted by value use the palette
          // color; other wireframes leave the legend transparent.
          if (m_wireframeType == SurfaceWireframeType.DotsPaletted || m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
          {
            color = GetLegendValueColor();
          }
          break;
        case IntensityFillStyle.Paletted:
          color = GetLegendValueColor();
          break;
        case IntensityFillStyle.Toned:
          color = m_toneColor;
          break;
      }
      return color;
    }

    /// <summary>
    /// Clears the data values to the initial value and tone color.
    /// </summary>
    public override void Clear()
    {
      // Resets Value and Color of each point to m_dInitialValue and the tone color, then frees
      // draw data and notifies, so every page is rebuilt.
      m_dataChanged = true;
      if (m_data != null)
      {
        int rowCount = 0;
        // The row count is only read when there are columns; a grid with no columns leaves both
        // loops empty.
        int columnCount = m_data.GetLength(0);
        if (columnCount > 0)
        {
          rowCount = m_data.GetLength(1);
        }

        for (int rowIndex = 0; rowIndex < rowCount; rowIndex++)
        {
          for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
          {
            m_data[columnIndex, rowIndex].Value = m_dInitialValue;
            m_data[columnIndex, rowIndex].Color = m_toneColorUI;
          }
        }
        // m_valuesData is dropped only when m_data exists, so a series fed only through
        // SetValuesData keeps its values after Clear.
        m_valuesData = null;
      }
      FreeDrawData(false);
      NotifyChange(this, this, 0u, "");
    }

    internal override void FreeDrawData(bool full = false)
    {
      // Frees both pages, disposes the title's draw data and marks both pages for rebuild.
      FreePageDrawData(0);
      FreePageDrawData(1);
      base.FreeDrawData(full);
      if (m_title != null)
      {
        m_title.FreeDrawData();
      }
      // The flag array is recreated if it is missing, before both flags are raised.
      if (m_rebuildDrawData == null)
      {
        m_rebuildDrawData = new bool[2];
      }
      m_rebuildDrawData[0] = true;
      m_rebuildDrawData[1] = true;
      DisposeStaticBuffers(0);
      DisposeStaticBuffers(1);
      FreeSweepPageDrawData(0);
      FreeSweepPageDrawData(1);
    }

    internal virtual void FreeSweepPageDrawData(int sweepPageIndex)
    {
      // Page 0 disposes the contents of the per-segment lists. Any other index disposes the single
      // page-1 draw data and clears those fields.
      if (sweepPageIndex == 0)
      {
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listFillDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listZoneDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listNodeDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listWireframeDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listContourDrawData);
        return;
      }
      RenderingEngine.DrawData.DisposeAndNull(ref m_fillDrawData);
      RenderingEngine.DrawData.DisposeAndNull(ref m_zoneDrawData);
      RenderingEngine.DrawData.DisposeAndNull(ref m_nodeDrawData);
      RenderingEngine.DrawData.DisposeAndNull(ref m_wireframeDrawData);
      // The contour array is disposed as a whole and then cleared, so the next build starts from
      // null.
      RenderingEngine.DrawData.Dispose(m_contourDrawData);
      m_contourDrawData = null;
    }

    internal override void DisposeLegendBoxDrawData()
    {
      base.DisposeLegendBoxDrawData();
      // The base data goes first, then this series' own legend draw data is disposed and the field
      // cleared.
      RenderingEngine.DrawData.DisposeAndNull(ref m_legendBoxDrawData);
    }

    internal void UpdatePalette()
    {
      // Rebuilds smoothed palette steps so contours and colors follow edits made to the palette.
      if (m_palette != null)
      {
        m_palette.InitializePaletteSmoothSteps();
      }
    }

    /// <summary>
    /// Tracing has been moved to over different intensity series cell.
    /// </summary>
    [Description("Tracing has been moved to over different intensity series cell.")]
    public virtual event TraceCellChangedHandler TraceCellChanged;

    /// <summary>
    /// Gets the minimums and maximums of the series data.
    /// </summary>
    /// <returns>True if the values are available; otherwise false.</returns>
    public virtual bool GetMinimumsAndMaximums(out double minX, out double maxX, out double minY, out double maxY, out double minValue, out double maxValue)
    {
      // The base version reports no data: all outputs are zero and the result is false. It is
      // virtual, so derived series can supply real ranges.
      minX = 0d;
      maxX = 0d;
      minY = 0d;
      maxY = 0d;
      minValue = 0d;
      maxValue = 0d;
      return false;
    }

    protected void DisposeStaticBuffers(int sweepPageIndex)
    {
      // Releases the vertex, index and wire index buffers of one page. Without a valid chart and
      // m_rd nothing is released.
      if (sweepPageIndex == 0)
      {
        if (ExtensionsClass.IsValid(m_chart, true) && m_chart.m_rd != null)
        {
          m_chart.m_rd.DisposeVertexBuffer(ref m_vertexBuffer0);
          m_chart.m_rd.DisposeIndexBuffer(ref m_indexBuffer0);
          m_chart.m_rd.DisposeIndexBuffer(ref m_wireIndexBuffer0);
        }
      }
      else if (ExtensionsClass.IsValid(m_chart, true) && m_chart.m_rd != null)
      {
        m_chart.m_rd.DisposeVertexBuffer(ref m_vertexBuffer1);
        m_chart.m_rd.DisposeIndexBuffer(ref m_indexBuffer1);
        m_chart.m_rd.DisposeIndexBuffer(ref m_wireIndexBuffer1);
      }
    }

    internal static int ScaleToIntRange(double value, double maximum)
    {
      // This maps value/maximum linearly onto 0..2^31. Example: value 0.25 with maximum 1 gives
      // 536870912. Results at or above int.MaxValue are clamped to int.MaxValue before the cast.
      double scaled = value * 2.147483648e+09 / maximum;
      if (scaled >= int.MaxValue)
      {
        scaled = int.MaxValue;
      }
      return (int)scaled;
    }

    /// <summary>
    /// Builds all draw data for one sweep page: rendering points first, then fill, zone and node
    /// data with their buffers, then wireframe, contour lines and labels, and finally it clears the
    /// page's rebuild flag.
    /// </summary>
    internal virtual void RebuildDrawData(double xAxisMin, double xAxisMax, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight)
    {
      int columnCount = 0;
      int rowCount = 0;

      // With no assigned Y axis index, chart, m_rd, view or axis, nothing is built and the page's
      // rebuild flag stays set.
      if (m_iAssignYAxisIndex < 0 || m_chart == null || m_chart.m_rd == null || m_chart.m_viewXY == null || m_xAxis == null || m_yAxis == null)
      {
        return;
      }

      // Cached sizes go to the rendering point computation, while the vertex and triangle counts
      // below come from m_data itself.
      int sizeX = m_iSizeX;
      int sizeY = m_iSizeY;

      if (m_data == null)
      {
        return;
      }

      columnCount = m_data.GetLength(0);
      rowCount = m_data.GetLength(1);

      // A grid of C by R points has (C-1)*(R-1) cells of two triangles each. Example: 3x3 points
      // give 9 vertices, 4 cells and 8 triangles.
      int cellColumns = columnCount - 1;
      int cellRows = rowCount - 1;
      int vertexCount = columnCount * rowCount;
      int triangleCount = cellColumns * cellRows * 2;

      // A single row or column gives no triangles, so the page flag is cleared and nothing is
      // built.
      if (triangleCount == 0)
      {
        m_rebuildDrawData[sweepPageIndex] = false;
        return;
      }

      // Point colors are needed when the fill or the wireframe takes colors from the source
      // points.
      bool useSourcePointColors = m_wireframeType == SurfaceWireframeType.DotsSourcePointColored
        || m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored
        || m_fillStyle == IntensityFillStyle.FromSurfacePoints;

      // Rendering points are computed before any draw data, because fill, wireframe and contour
      // building all read them.
      m_chart.m_viewXY.ComputeIntensityRenderingPoints(ref m_renderingPoints, this, useSourcePointColors, m_bShowNodes, m_valuesDataOrder, sweepPageIndex, m_data, graphSegmentTop, graphSegmentHeight, xAxisMin, xAxisMax, m_xAxis, m_yAxis, sizeX, sizeY);

      RenderingEngine.DrawData fillDrawData = null;
      RenderingEngine.DrawData zoneDrawData = null;
      RenderingEngine.DrawData nodeDrawData = null;

      // The engine fills the three draw data outputs. Buffers for both pages and the surface type
      // are passed by reference, so this call can create or replace them.
      m_chart.m_rd.MakeIntensityDrawData(xAxisMin, xAxisMax, m_xAxis.m_bReversed, sweepPageIndex, graphSegmentTop, graphSegmentHeight, columnCount, rowCount,
        out fillDrawData, out zoneDrawData, out nodeDrawData, vertexCount, triangleCount, out m_triangleCount, m_bUserInteraction, m_optimization,
        m_fillStyle, m_contourLineType, m_wireframeType, m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, m_bUseCrossTriangulating,
        m_bShowNodes, m_toneColor.Color, m_renderingPoints, ref m_vertexBuffer0, ref m_indexBuffer0, ref m_vertexBuffer1, ref m_indexBuffer1,
        ref m_wireIndexBuffer0, ref m_wireIndexBuffer1, ref m_staticSurfaceDrawDataType, ref m_intensityGridIsTooBig);

      // Page 0 adds to the entry of the X axis's current graph segment, which GetSegmentIndex
      // creates on first use.
      int segmentIndex = -1;
      if (sweepPageIndex == 0)
      {
        segmentIndex = GetSegmentIndex();
        if (fillDrawData != null)
        {
          m_listFillDrawData[segmentIndex].Add(fillDrawData);
        }
        if (zoneDrawData != null)
        {
          m_listZoneDrawData[segmentIndex].Add(zoneDrawData);
        }
        if (nodeDrawData != null)
        {
          m_listNodeDrawData[segmentIndex].Add(nodeDrawData);
        }
      }
      else
      {
        // Page 1 stores the new draw data directly in its fields.
        m_fillDrawData = fillDrawData;
        m_zoneDrawData = zoneDrawData;
        m_nodeDrawData = nodeDrawData;
      }

      // The wireframe is built from the rendering points computed above and stored by the same
      // page rules as the fill.
      RenderingEngine.DrawData wireframeDrawData = CreateWireframeDrawData(columnCount, rowCount);
      if (wireframeDrawData != null)
      {
        if (sweepPageIndex == 0)
        {
          m_listWireframeDrawData[segmentIndex].Add(wireframeDrawData);
        }
        else
        {
          m_wireframeDrawData = wireframeDrawData;
        }
      }

      // Contour lines come from the cached levels, or from levels traced now when the cache is
      // empty.
      RenderingEngine.DrawData[] contourDrawData = CreateContourLineDrawData(xAxisMin, xAxisMax, graphSegmentTop, graphSegmentHeight);
      if (contourDrawData != null)
      {
        if (sweepPageIndex == 0)
        {
          m_listContourDrawData[segmentIndex].AddRange(contourDrawData);
        }
        else
        {
          m_contourDrawData = contourDrawData;
        }
      }

      // Labels need visible label options and contour draw data; otherwise the page's previous
      // label list stays as it was.
      if (m_contourLabelsOptions.m_bVisible && contourDrawData != null)
      {
        List<BatchTextDrawItem> labels = BuildContourLabels(contourDrawData);
        if (sweepPageIndex == 0)
        {
          m_contourLabels0 = labels;
        }
        else
        {
          m_contourLabels1 = labels;
        }
      }

      // Reached only after every part has been built, so a return above keeps the page marked for
      // rebuild.
      m_rebuildDrawData[sweepPageIndex] = false;
    }

    internal int GetSegmentIndex()
    {
      // Searches the fill, zone, node and wireframe lists in turn for an entry bound to the X
      // axis's current segment. If none matches, it appends a new entry to all five lists and
      // returns the new last index. Example: with two segments stored and a third segment active,
      // index 2 is returned after the append.
      int index = -1;

      if (0 < m_listFillDrawData.Count)
      {
        for (int i = 0; i < m_listFillDrawData.Count; i++)
        {
          if (m_listFillDrawData[i].IsForSegment(m_xAxis.m_graphSegment))
          {
            index = i;
            break;
          }
        }
      }

      if (index < 0 && 0 < m_listZoneDrawData.Count)
      {
        for (int i = 0; i < m_listZoneDrawData.Count; i++)
        {
          if (m_listZoneDrawData[i].IsForSegment(m_xAxis.m_graphSegment))
          {
            index = i;
            break;
          }
        }
      }

      if (index < 0 && 0 < m_listNodeDrawData.Count)
      {
        for (int i = 0; i < m_listNodeDrawData.Count; i++)
        {
          if (m_listNodeDrawData[i].IsForSegment(m_xAxis.m_graphSegment))
          {
            index = i;
            break;
          }
        }
      }

      if (index < 0 && 0 < m_listWireframeDrawData.Count)
      {
        for (int i = 0; i < m_listWireframeDrawData.Count; i++)
        {
          if (m_listWireframeDrawData[i].IsForSegment(m_xAxis.m_graphSegment))
          {
            index = i;
            break;
          }
        }
      }

      // No match in any list means this segment is new. The five lists grow together, so their
      // counts stay equal.
      if (index < 0)
      {
        m_listFillDrawData.Add(new AreaDrawData(m_xAxis.m_graphSegment));
        m_listZoneDrawData.Add(new AreaDrawData(m_xAxis.m_graphSegment));
        m_listNodeDrawData.Add(new AreaDrawData(m_xAxis.m_graphSegment));
        m_listWireframeDrawData.Add(new AreaDrawData(m_xAxis.m_graphSegment));
        m_listContourDrawData.Add(new AreaDrawData(m_xAxis.m_graphSegment));
        index = m_listFillDrawData.Count - 1;
      }

      return index;
    }

    private List<BatchTextDrawItem> BuildContourLabels(object[] contourDrawData)
    {
      // Collects every route of every cached level, sorts them by point count, and places one
      // label per route through AddContourLabel, so shorter routes are placed first and longer
      // ones must avoid their labels.
      if (m_chart == null || m_chart.m_viewXY == null || contourDrawData == null)
      {
        return null;
      }

      List<ContourRouteInfo> routes = new List<ContourRouteInfo>(10);
      // m_contourLevels is set by CreateContourLineDrawData, which runs before every call that
      // passes non-null draw data here.
      int levelCount = m_contourLevels.Count;
      for (int levelIndex = 0; levelIndex < levelCount; levelIndex++)
      {
        ContourLevel level = m_contourLevels[levelIndex];
        List<ContourPoint[]> levelRoutes = level.m_routes;
        if (levelRoutes != null)
        {
          for (int routeIndex = 0; routeIndex < levelRoutes.Count; routeIndex++)
          {
            ContourRouteInfo info = new ContourRouteInfo();
            info.m_levelIndex = levelIndex;
            info.m_levelValue = level.m_value;
            info.m_routeIndex = routeIndex;
            info.m_pointCount = levelRoutes[routeIndex].Length;
            routes.Add(info);
          }
        }
      }

      // OrderBy is a stable sort, so routes with equal point counts keep their level and route
      // order.
      List<ContourRouteInfo> sortedRoutes = routes.OrderBy(route => route.m_pointCount).ToList();
      List<BatchTextDrawItem> labels = new List<BatchTextDrawItem>();

      int routeCount = sortedRoutes.Count;
      for (int i = 0; i < routeCount; i++)
      {
        double levelValue = sortedRoutes[i].m_levelValue;
        // Route points are copied into SeriesPoint values carrying only X and Y for
        // AddContourLabel.
        SeriesPoint[] points = new SeriesPoint[sortedRoutes[i].m_pointCount];
        ContourPoint[] route = m_contourLevels[sortedRoutes[i].m_levelIndex].m_routes[sortedRoutes[i].m_routeIndex];
        for (int pointIndex = 0; pointIndex < route.Length; pointIndex++)
        {
          points[pointIndex].X = route[pointIndex].X;
          points[pointIndex].Y = route[pointIndex].Y;
        }
        AddContourLabel(points, levelValue, ref labels);
      }

      return labels;
    }

    private static int WrapRouteIndex(int index, int lastIndex)
    {
      // Wraps an index one step past either end of a closed route back into 0..lastIndex. Example:
      // with lastIndex 9, -1 maps to 9 and 10 maps to 0; only one wrap is applied.
      if (index < 0)
      {
        return lastIndex + index + 1;
      }
      if (index > lastIndex)
      {
        return index - lastIndex - 1;
      }
      return index;
    }

    private void AddContourLabel(SeriesPoint[] route, double levelValue, ref List<BatchTextDrawItem> labels)
    {
      // Chooses the route point where a text-sized window of neighbouring directions is most
      // uniform, moves to the next best point when that spot collides with an earlier label, and
      // appends a rotated label there. It adds nothing when the route is too short for the text or
      // no free spot is left.
      SharedFont font = m_contourLabelsOptions.m_sharedFont;
      // The text is measured once; its width plus height sets the window length in route points
      // below.
      RectangleRD textRect = m_chart.m_rd.MeasureStringTight(levelValue.ToString(m_contourLabelsOptions.m_strLabelsNumberFormat), ExtensionsClass.ToFont(font));

      int labelIndex = 0;
      int lastIndex = route.Length - 1;

      // A route whose first and last points match within 1e-15 counts as closed, so neighbour and
      // window indexes wrap around it.
      bool closed = false;
      if (Math.Abs(route[0].X - route[lastIndex].X) + Math.Abs(route[0].Y - route[lastIndex].Y) < 1e-15)
      {
        closed = true;
      }

      double[] xValues = new double[route.Length];
      double[] yValues = new double[route.Length];
      for (int i = 0; i <= lastIndex; i++)
      {
        xValues[i] = route[i].X;
        yValues[i] = route[i].Y;
      }

      // Route values become screen coordinates, so lengths and angles below are in pixels.
      float[] xCoords = m_xAxis.ValuesToCoords(xValues, false);
      float[] yCoords = m_yAxis.ValuesToCoords(yValues, false);

      double[] angles = new double[lastIndex + 1];
      RectangleRD segmentRect = m_xAxis.m_graphSegment.m_rectArea;
      // Only the vertical middle of the segment is used, so the containment test below checks only
      // that the neighbours' X coordinates lie inside the segment.
      float middleY = segmentRect.Y + segmentRect.Height / 2f;

      // Direction of the route at each point, from its neighbours
      for (int i = 0; i <= lastIndex; i++)
      {
        int next;
        int previous;
        if (i == 0)
        {
          next = i + 1;
          // On an open route an end point uses itself as one neighbour, which gives a one-sided
          // difference.
          previous = closed ? lastIndex : 0;
        }
        else if (i == lastIndex)
        {
          next = closed ? 0 : lastIndex;
          previous = i - 1;
        }
        else
        {
          next = i + 1;
          previous = i - 1;
        }

        // Points whose neighbours fall outside the segment keep angle 0.
        if (!segmentRect.Contains(xCoords[next], middleY) || !segmentRect.Contains(xCoords[previous], middleY))
        {
          continue;
        }

        angles[i] = Math.Atan2((double)(yCoords[next] - yCoords[previous]), (double)(xCoords[next] - xCoords[previous]));
      }

      // Sum of squared step lengths. Divided by the step count and square-rooted, it gives the
      // root mean square step in pixels.
      double lengthSum = 0d;
      for (int i = 0; i < lastIndex; i++)
      {
        lengthSum += (yCoords[i + 1] - yCoords[i]) * (yCoords[i + 1] - yCoords[i]) + (xCoords[i + 1] - xCoords[i]) * (xCoords[i + 1] - xCoords[i]);
      }

      // Window length in points is the text size over that typical step. Example: text 40 wide and
      // 10 high with a 5-pixel step gives a window of 10 points and a half window of 5.
      int windowSize = (int)Math.Round((textRect.Width + textRect.Height) / Math.Sqrt(lengthSum / lastIndex));
      int halfWindow = (int)Math.Round(windowSize * 0.5);

      // A route shorter than the window gets no label.
      if (windowSize > lastIndex)
      {
        return;
      }

      // At least two points are used, so the direction average draws on more than one point.
      if (windowSize <= 1)
      {
        windowSize = 2;
        halfWindow = 1;
      }

      // A closed route must be more than twice the window length to get a label.
      if (closed && windowSize > lastIndex / 2)
      {
        return;
      }

      // First window: on a closed route it wraps back halfWindow-1 points so that point 0 sits at
      // position halfWindow-1; on an open route it starts at point 0.
      int[] window = new int[windowSize];
      for (int i = 0; i < windowSize; i++)
      {
        if (closed)
        {
          window[i] = WrapRouteIndex(i - halfWindow + 1, lastIndex);
        }
        else
        {
          window[i] = i;
        }
      }

      // count ends equal to windowSize and stays fixed while the window slides.
      int count = 0;
      double[] deviations = new double[lastIndex + 1];
      double[] averageAngles = new double[lastIndex + 1];
      double sinSum = 0d;
      double cosSum = 0d;

      // Angles are averaged as unit vectors, so 179 and -179 degrees average near 180 instead of
      // 0.
      for (int i = 0; i < windowSize; i++)
      {
        count++;
        sinSum += Math.Sin(angles[window[i]]);
        cosSum += Math.Cos(angles[window[i]]);
      }

      int bestIndex;
      if (closed)
      {
        // The first window is scored at point 0 on a closed route, or at its own centre position
        // on an open route.
        bestIndex = 0;
      }
      else
      {
        bestIndex = halfWindow - 1;
      }

      averageAngles[bestIndex] = Math.Atan2(sinSum / count, cosSum / count);
      // Deviation is one minus the mean resultant length: 0 when all directions agree, approaching
      // 1 when they cancel. Example: angles of 0 and 90 degrees give 1 - sqrt(2)/2, about 0.29.
      deviations[bestIndex] = 1d - Math.Sqrt(sinSum * sinSum + cosSum * cosSum) / count;
      double bestDeviation = deviations[bestIndex];

      // Contribution of the window's first point, which is removed when the window moves one step.
      double firstSin = Math.Sin(angles[window[0]]);
      double firstCos = Math.Cos(angles[window[0]]);

      // Open routes slide only while the whole window stays on the route; closed routes score
      // every remaining start point with wrapping.
      int start = 1;
      int end = lastIndex;
      if (!closed)
      {
        start = halfWindow;
        end = lastIndex - windowSize + halfWindow;
      }

      // Slide the window along the route and find the straightest place
      for (int center = start; center <= end; center++)
      {
        // The index window is rebuilt for this centre. On an open route the indexes already lie in
        // range, so the wrap changes nothing.
        for (int i = 0; i < windowSize; i++)
        {
          window[i] = WrapRouteIndex(center + i - halfWindow + 1, lastIndex);
        }

        // Running sums drop the previous first point and add the new last point, instead of
        // summing the whole window again.
        sinSum = sinSum - firstSin + Math.Sin(angles[window[windowSize - 1]]);
        cosSum = cosSum - firstCos + Math.Cos(angles[window[windowSize - 1]]);
        firstSin = Math.Sin(angles[window[0]]);
        firstCos = Math.Cos(angles[window[0]]);

        // The mean angle is kept for every scored point, because a later move to another candidate
        // needs that point's angle for rotation.
        averageAngles[center] = Math.Atan2(sinSum / count, cosSum / count);
        deviations[center] = 1d - Math.Sqrt(sinSum * sinSum + cosSum * cosSum) / count;

        // Only a strictly smaller deviation wins, so the earliest of equal values is kept.
        if (bestDeviation > deviations[center])
        {
          bestDeviation = deviations[center];
          bestIndex = center;
        }
      }

      labelIndex = bestIndex;

      bool noPlace = false;
      bool sorted = false;
      // order holds point indexes and is sorted together with deviations, so order[k] becomes the
      // point with the k-th smallest deviation.
      int[] order = Enumerable.Range(0, deviations.Length).ToArray();
      int orderIndex = 0;

      // Move the label away from the labels already placed
      int existingCount = labels.Count;
      // Only labels present on entry are tested, and each new candidate is checked against all of
      // them again.
      bool overlaps;
      do
      {
        // Half the text diagonal. Two labels collide when their centres are closer than the sum of
        // their radii.
        double radius = 0.5 * Math.Sqrt((double)(textRect.Width * textRect.Width + textRect.Height * textRect.Height));
        double labelX = xCoords[labelIndex];
        double labelY = yCoords[labelIndex];
        overlaps = false;

        for (int i = 0; i < existingCount; i++)
        {
          double otherX = labels[i].m_pnLocation.X;
          double otherY = labels[i].m_pnLocation.Y;

          // Example: radii 10 and 12 with centres 15 pixels apart collide, since 22 - 15 is above
          // zero.
          if ((labels[i].m_dRadius + radius) * 1d - Math.Sqrt((otherX - labelX) * (otherX - labelX) + (otherY - labelY) * (otherY - labelY)) > 0d)
          {
            overlaps = true;
            if (!sorted)
            {
              // Sorting happens on the first collision only. The loop then steps past entries with
              // zero deviation, which include points the window never scored.
              Array.Sort<double, int>(deviations, order);
              do
              {
                orderIndex++;
              }
              while (orderIndex < deviations.Length && deviations[orderIndex] == 0d);
              sorted = true;
            }

            // Moves to the next candidate in ascending deviation order; when candidates run out no
            // label is placed.
            orderIndex++;
            if (orderIndex < order.Length)
            {
              labelIndex = order[orderIndex];
              // Leaves the scan so the new candidate is rechecked against every earlier label.
              break;
            }

            noPlace = true;
            break;
          }
        }
      }
      while (overlaps && !noPlace);

      if (!noPlace)
      {
        RectangleRD labelRect = new RectangleRD(xCoords[labelIndex] - (float)textRect.Width / 2f, yCoords[labelIndex] - (float)textRect.Height / 2f, (float)textRect.Width, (float)textRect.Height);
        // The label location is rounded to whole pixels, while the rectangle keeps the exact
        // centre.
        PointFloat location = new PointFloat((float)(int)Math.Round((double)xCoords[labelIndex]), (float)(int)Math.Round((double)yCoords[labelIndex]));

        BatchTextDrawItem label = new BatchTextDrawItem(null, null, levelValue.ToString(m_contourLabelsOptions.m_strLabelsNumberFormat), location,
          ExtensionsClass.ToFont(font), m_contourLabelsOptions.m_colorRD, Arction.RenderingDefinitions.Alignment.Center, Arction.RenderingDefinitions.Alignment.Center, 0d, ref labelRect);
        // The stored radius lets later labels test for collisions with this one.
        label.m_dRadius = 0.5 * Math.Sqrt((double)(textRect.Width * textRect.Width + textRect.Height * textRect.Height));

        // The route direction becomes a text angle within ±90 degrees, so a direction and its
        // reverse give the same angle. Example: 150 degrees gives 30 and -30 gives 30, while -150
        // gives -30.
        double angleDegrees = averageAngles[labelIndex] / Math.PI * 180d;
        if (Math.Abs(angleDegrees) > 90d)
        {
          label.m_dAngle = (180d - Math.Abs(angleDegrees)) * Math.Sign(angleDegrees);
        }
        else
        {
          label.m_dAngle = -1d * angleDegrees;
        }

        labels.Add(label);
      }
    }

    /// <summary>
    /// Invalidates the stencil so that it is rebuilt.
    /// </summary>
    public void InvalidateStencil()
    {
      if (m_intensitySeriesStencil != null)
      {
        // The stencil is only marked invalid; rebuilding it is left to the stencil itself.
        m_intensitySeriesStencil.Invalidate();
      }
    }

    private RenderingEngine.DrawData CreateWireframeDrawData(int columnCount, int rowCount)
    {
      // Builds the wireframe from the rendering points and the wireframe line style, and returns
      // null without a chart or m_rd.
      if (m_chart == null || m_chart.m_rd == null)
      {
        return null;
      }
      return m_chart.m_rd.RebuildWireframeInner(m_renderingPoints, columnCount, rowCount, m_wireframeType, m_lineStyleWireframe.m_colorRD,
        (float)m_lineStyleWireframe.m_dWidth, m_lineStyleWireframe.m_enumPattern, m_lineStyleWireframe.m_iPatternScale, m_lineStyleWireframe.m_enumAntiAliasing);
    }

    private RenderingEngine.DrawData[] CreateContourLineDrawData(double xAxisMin, double xAxisMax, float graphSegmentTop, float graphSegmentHeight)
    {
      // Returns one line draw data per drawable route when the contour type is PalettedLine or
      // ColorLine, and null for every other type or without view and axes.
      if (m_chart == null || m_chart.m_viewXY == null || m_xAxis == null || m_yAxis == null)
      {
        return null;
      }

      if (m_contourLineType == ContourLineTypeXY.PalettedLine || m_contourLineType == ContourLineTypeXY.ColorLine)
      {
        // Levels are traced only when the cache is empty and are reused until InvalidateData or a
        // values update clears it.
        if (m_contourLevels == null)
        {
          m_contourLevels = ComputeContourLevels(false);
        }

        List<RenderingEngine.DrawData> drawDataList = new List<RenderingEngine.DrawData>();

        foreach (ContourLevel level in m_contourLevels)
        {
          if (level == null || level.m_routes == null)
          {
            continue;
          }

          foreach (ContourPoint[] route in level.m_routes)
          {
            PointDouble2D[] points = ContourPointConverter.ToPoints(route);

            // A closed route gets its second point appended, so the drawn line runs one segment
            // past its start.
            if (route.Length >= 2)
            {
              ContourPoint first = route[0];
              ContourPoint last = route[route.Length - 1];
              if (Math.Abs(first.X - last.X) + Math.Abs(first.Y - last.Y) < 1e-15)
              {
                Array.Resize<PointDouble2D>(ref points, route.Length + 1);
                points[route.Length] = points[1];
              }
            }

            PointFloat[] coords = m_chart.m_viewXY.ConvertToScreenPoints(points, graphSegmentTop, graphSegmentHeight, xAxisMin, xAxisMax, m_xAxis, m_yAxis);

            // ColorLine uses the contour line style color instead of the level's palette color.
            Color color = level.m_color;
            if (m_contourLineType == ContourLineTypeXY.ColorLine)
            {
              color = ExtensionsClass.ToWinFormsColor(m_contourLineStyle.m_colorRD);
            }

            // Drop points that are too close to the previous one
            PointFloat[] filtered = new PointFloat[coords.Length];
            filtered[0] = coords[0];
            int filteredCount = 1;
            // The limit is a squared distance, so kept points are at least about 1.73 pixels
            // apart; the first point is always kept.
            double minDistanceSquared = 3d;
            for (int i = 1; i < coords.Length; i++)
            {
              if (minDistanceSquared <= (coords[i] - filtered[filteredCount - 1]).LengthSquared())
              {
                filtered[filteredCount++] = coords[i];
              }
            }

            // Routes that shrink to a single point are skipped.
            if (1 < filteredCount)
            {
              if (filteredCount != filtered.Length)
              {
                Array.Resize<PointFloat>(ref filtered, filteredCount);
              }

              // If the end point lands within that distance of the start, it is snapped onto the
              // start so the loop closes exactly.
              if ((filtered[0] - filtered[filteredCount - 1]).LengthSquared() < minDistanceSquared)
              {
                filtered[filteredCount - 1] = filtered[0];
              }

              // Each route becomes an open polyline with mitered joints in the level color and the
              // contour line style.
              RenderingEngine.DrawData lineDrawData = m_chart.m_rd.MakeLineDrawData(filtered, false, (float)m_contourLineStyle.m_dWidth,
                m_contourLineStyle.m_enumPattern, m_contourLineStyle.m_iPatternScale, m_contourLineStyle.m_enumAntiAliasing, color.ToArgb(),
                LineJointMitering.Miter, true, false);
              if (lineDrawData != null)
              {
                drawDataList.Add(lineDrawData);
              }
            }
          }
        }

        return drawDataList.ToArray();
      }

      return null;
    }

    /// <summary>
    /// Gets the contour routes of each palette level.
    /// </summary>
    /// <param name="listContourRoutes">Routes of each contour level.</param>
    /// <param name="lContourLevelValues">Values of the contour levels.</param>
    /// <param name="lContourLevelColors">Colors of the contour levels.</param>
    public void GetContourRoutes(out List<List<PointDouble2D[]>> listContourRoutes, out List<double> lContourLevelValues, out List<Color> lContourLevelColors)
    {
      // Traces fresh levels with palette colors, even for ColorLine, and leaves the cached
      // m_contourLevels untouched.
      List<ContourLevel> levels = null;
      listContourRoutes = new List<List<PointDouble2D[]>>();
      lContourLevelValues = new List<double>();
      lContourLevelColors = new List<Color>();

      // m_renderingPoints must already exist, since ComputeContourLevels reads its sizes.
      levels = ComputeContourLevels(true);

      int levelCount = levels.Count;
      for (int levelIndex = 0; levelIndex < levelCount; levelIndex++)
      {
        ContourLevel level = levels[levelIndex];
        List<ContourPoint[]> routes = level.m_routes;
        // Levels without routes are left out of all three lists, so the lists stay aligned index
        // by index.
        if (routes != null)
        {
          List<PointDouble2D[]> levelRoutes = new List<PointDouble2D[]>(routes.Count);
          foreach (ContourPoint[] route in routes)
          {
            PointDouble2D[] points = ContourPointConverter.ToPoints(route);
            levelRoutes.Add(points);
          }
          listContourRoutes.Add(levelRoutes);
          lContourLevelValues.Add(level.m_value);
          lContourLevelColors.Add(level.m_color);
        }
      }
    }

    private List<ContourLevel> ComputeContourLevels(bool usePaletteColors = false)
    {
      // Copies m_data into a ContourGridPoint grid and traces one level per smoothed palette step
      // at that step's maximum value. The sizes come from the rendering points, so m_data must
      // cover at least that many columns and rows.
      m_contourGridSizeX = m_renderingPoints.Length;
      m_contourGridSizeY = m_renderingPoints[0].Length;

      List<ContourLevel> levels = new List<ContourLevel>();

      ContourGridPoint[][] grid = new ContourGridPoint[m_contourGridSizeX][];
      // Columns are filled in parallel, and each task writes only its own column array.
      Parallel.For(0, m_contourGridSizeX, ParallelSettings.Options, columnIndex =>
      {
        grid[columnIndex] = new ContourGridPoint[m_contourGridSizeY];
        for (int rowIndex = 0; rowIndex < m_contourGridSizeY; rowIndex++)
        {
          grid[columnIndex][rowIndex] = new ContourGridPoint(m_data[columnIndex, rowIndex]);
        }
      });

      int stepCount = m_palette.m_listSmoothedSteps.Count;
      // With no smoothed steps, an empty list is returned after the grid is built.
      if (stepCount == 0)
      {
        return levels;
      }

      ContourLevel[] levelArray = new ContourLevel[stepCount];
      // The tolerance is the span from the first to the last step maximum divided by 2^24.
      // Example: steps from -10 to 100 give 110 / 16777216, about 6.6e-6.
      double tolerance = (m_palette.m_listSmoothedSteps[stepCount - 1].m_dMaxValue - m_palette.m_listSmoothedSteps[0].m_dMaxValue) / Math.Pow(2d, 24d);

      for (int stepIndex = 0; stepIndex < stepCount; stepIndex++)
      {
        PaletteStep step = m_palette.m_listSmoothedSteps[stepIndex];
        ContourLevel level = new ContourLevel();
        level.m_color = ExtensionsClass.ToWinFormsColor(step.m_colorRD);
        // ColorLine uses the line style color unless palette colors are asked for, as
        // GetContourRoutes does.
        if (m_contourLineType == ContourLineTypeXY.ColorLine && !usePaletteColors)
        {
          level.m_color = ExtensionsClass.ToWinFormsColor(m_contourLineStyle.m_colorRD);
        }
        level.m_value = step.m_dMaxValue;

        // A new tracer is made for each level over the shared grid, and levels keep the order of
        // the steps.
        ContourTracer tracer = new ContourTracer(grid, tolerance);
        level.m_routes = tracer.TraceLevel(step.m_dMaxValue);
        levelArray[stepIndex] = level;
      }

      levels.AddRange(levelArray);
      return levels;
    }

    internal override void NotifyChange(object sender, object origin, uint flags, string info)
    {
      // A change sent by the palette invalidates the data first, so contours are traced again with
      // the new steps.
      if (sender == (object)m_palette)
      {
        InvalidateData();
      }

      // When bit 4096 is set in the flags, smoothed steps are rebuilt. Bits 32 and 64 are then
      // always added before the notification goes to the base with this series as sender.
      if ((flags & 4096u) == 4096u)
      {
        m_palette.InitializePaletteSmoothSteps();
      }

      flags |= 32u;
      flags |= 64u;
      base.NotifyChange(this, origin, flags, info);
    }

    internal override bool SetOwner(IChartNodeInt owner)
    {
      // Hands ownership to each child and ORs their results into the return value.
      bool changed = base.SetOwner(owner);

      if (m_palette != null)
      {
        changed |= m_palette.SetOwner(this);
      }
      if (m_title != null)
      {
        changed |= m_title.SetOwner(this);
      }
      if (m_contourLineStyle != null)
      {
        changed |= m_contourLineStyle.SetOwner(this);
      }
      if (m_lineStyleWireframe != null)
      {
        changed |= m_lineStyleWireframe.SetOwner(this);
      }
      if (m_intensitySeriesStencil != null)
      {
        changed |= m_intensitySeriesStencil.SetOwner(this);
      }

      // Axes still missing are looked up in the view's axis lists, but only when the assigned
      // index lies in range.
      if (m_xAxis == null && ExtensionsClass.IsValid(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null
        && 0 <= m_iAssignXAxisIndex && m_iAssignXAxisIndex < m_chart.m_viewXY.m_listXAxes.Count)
      {
        m_xAxis = m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
      }

      if (m_yAxis == null && ExtensionsClass.IsValid(m_chart, false) && m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null
        && m_iAssignYAxisIndex >= 0 && m_iAssignYAxisIndex < m_chart.m_viewXY.m_listYAxes.Count)
      {
        m_yAxis = m_chart.m_viewXY.m_listYAxes[m_iAssignYAxisIndex];
      }

      // Missing label options are recreated instead of re-owned, and the recreation does not count
      // as a change.
      if (m_contourLabelsOptions == null)
      {
        CreateContourLineLabels();
      }
      else
      {
        changed |= m_contourLabelsOptions.SetOwner(this);
      }

      return changed;
    }

    /// <summary>
    /// Checks whether the GPU index buffer can hold a surface of the given size.
    /// </summary>
    /// <param name="gridSizeX">Grid size in X dimension.</param>
    /// <param name="gridSizeZ">Grid size in Z dimension.</param>
    /// <returns>True if the surface fits; otherwise false.</returns>
    public bool CheckSurfaceSizeForGPU(int gridSizeX, int gridSizeZ)
    {
      // Two triangles per cell and three indexes each. Example: a 1001 by 1001 surface needs
      // 1000*1000*6 = 6,000,000 indexes. Without a chart or m_rd the answer is false.
      int indexCount = 2 * (gridSizeX - 1) * (gridSizeZ - 1) * 3;
      if (m_chart == null || m_chart.m_rd == null)
      {
        return false;
      }
      return m_chart.m_rd.IndexBufferMaxSize() >= indexCount;
    }

    /// <summary>
    /// Determines whether the given mouse position is over the intensity series.
    /// </summary>
    /// <param name="x">The x-coordinate of the position (in pixels).</param>
    /// <param name="y">The y-coordinate of the position (in pixels).</param>
    /// <param name="useDIP">If true then xy is considered to be in DIP coordinates.</param>
    /// <returns>True if the point is over the series; otherwise false.</returns>
    public override bool IsPositionOver(int x, int y, bool useDIP = false)
    {
      // The base test comes first, then the area and render rectangles for grid series, then
      // triangle hit tests on fill draw data of both pages with 1 pixel tolerance.
      if (!base.IsPositionOver(x, y, useDIP))
      {
        return false;
      }

      if (useDIP)
      {
        UserInteractiveObject.DipToPixels(ref x, ref y);
      }

      IntensityGridSeries grid = this as IntensityGridSeries;
      if (grid != null)
      {
        int areaIndex = -1;
        // Finds the layout area under the point; for a grid series, a point outside every area is
        // a miss.
        for (int i = 0; i < m_xAxis.m_segmentLayout.m_listAreas.Count; i++)
        {
          if (m_xAxis.m_segmentLayout.m_listAreas[i].m_rectArea.Contains((float)x, (float)y))
          {
            areaIndex = i;
            break;
          }
        }

        if (areaIndex < 0)
        {
          return false;
        }

        // Inside the area's render rectangle or the overall render rectangle counts as over, with
        // bounds inclusive on all sides.
        if (grid.m_data != null || grid.m_valuesData != null)
        {
          if (grid.m_renderAreaRects == null)
          {
            return false;
          }

          RectangleRD areaRect = grid.m_renderAreaRects[areaIndex];
          if (areaRect != RectangleRD.Empty
            && areaRect.Left <= x && x <= areaRect.Left + areaRect.Width
            && areaRect.Top <= y && y <= areaRect.Top + areaRect.Height)
          {
            return true;
          }

          RectangleRD renderRect = grid.m_renderRect;
          if (renderRect != RectangleRD.Empty
            && renderRect.Left <= x && x <= renderRect.Left + renderRect.Width
            && renderRect.Top <= y && y <= renderRect.Top + renderRect.Height)
          {
            return true;
          }
        }
      }

      // Fallback for every series type: triangle hit tests on the page 0 segment draw data, then
      // on page 1.
      int drawDataIndex;
      foreach (AreaDrawData areaDrawData in m_listFillDrawData)
      {
        if (areaDrawData.IsMouseOver(x, y, m_chart.m_rd, 1f, out drawDataIndex))
        {
          return true;
        }
      }

      int triangleIndex;
      if (m_fillDrawData != null && m_chart.m_rd.IsMouseOverTriangleDrawData(m_fillDrawData, (float)x, (float)y, 1f, out triangleIndex))
      {
        return true;
      }

      return false;
    }

    internal void FreePageDrawData(int sweepPageIndex)
    {
      // Releases one page's buffers, then its draw data by the same page rules as
      // FreeSweepPageDrawData.
      DisposeStaticBuffers(sweepPageIndex);
      if (sweepPageIndex == 0)
      {
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listFillDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listZoneDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listNodeDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listWireframeDrawData);
        ExtensionsClass.DisposeAll<AreaDrawData>(m_listContourDrawData);
        return;
      }
      RenderingEngine.DrawData.DisposeAndNull(ref m_fillDrawData);
      RenderingEngine.DrawData.DisposeAndNull(ref m_zoneDrawData);
      RenderingEngine.DrawData.DisposeAndNull(ref m_nodeDrawData);
      RenderingEngine.DrawData.DisposeAndNull(ref m_wireframeDrawData);
      RenderingEngine.DrawData.Dispose(m_contourDrawData);
      m_contourDrawData = null;
    }

    internal override bool HandleUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, InteractionContext context, bool cursorSet, bool covered, bool touch)
    {
      // Updates hover state and the traced cell from the stored mouse position, starts Drag on a
      // primary press, and raises TraceCellChanged when the traced cell or nearest corner changed.
      bool result = base.HandleUserInteraction(args, eventType, context, cursorSet, covered, touch);
      bool cellChanged = false;

      // Previous indexes are kept so a change can be detected after the new search.
      int previousColumn = m_traceCellColumn;
      int previousRow = m_traceCellRow;
      int previousNearestRow = m_nearestDataRow;
      int previousNearestColumn = m_nearestDataColumn;

      float nearestCoordX = 0f;
      float nearestCoordY = 0f;
      IntensityPoint nearestPoint = default(IntensityPoint);

      // Being covered by another object counts as not over.
      m_isMouseOver = IsPositionOver(m_iMouseX, m_iMouseY, false) && !covered;

      bool primaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
      bool secondaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

      if (m_bTraceMouseCell && m_isMouseOver)
      {
        int sweepPageIndex = 0;
        bool pixelRendering = false;
        bool found = false;

        // Trace indexes are reset to -1 and stay -1 when user interaction is off.
        m_traceCellColumn = -1;
        m_traceCellRow = -1;

        if (m_bUserInteraction)
        {
          found = FindCell(m_iMouseX, m_iMouseY, out m_traceCellColumn, out m_traceCellRow, out sweepPageIndex, out pixelRendering);
        }

        if (found && ExtensionsClass.IsValid(m_chart, false) && m_xAxis != null && m_yAxis != null)
        {
          // With triangle rendering, the nearest of the cell's four corners becomes the nearest
          // data point. Pixel rendering leaves the nearest indexes as they were.
          if (!pixelRendering)
          {
            // Corners in order: (c,r), (c+1,r), (c,r+1), (c+1,r+1). Corner numbers 0 to 3 map back
            // to these below.
            PointDouble2D[] corners = new PointDouble2D[4];
            corners[0].X = m_data[m_traceCellColumn, m_traceCellRow].X;
            corners[0].Y = m_data[m_traceCellColumn, m_traceCellRow].Y;
            corners[1].X = m_data[m_traceCellColumn + 1, m_traceCellRow].X;
            corners[1].Y = m_data[m_traceCellColumn + 1, m_traceCellRow].Y;
            corners[2].X = m_data[m_traceCellColumn, m_traceCellRow + 1].X;
            corners[2].Y = m_data[m_traceCellColumn, m_traceCellRow + 1].Y;
            corners[3].X = m_data[m_traceCellColumn + 1, m_traceCellRow + 1].X;
            corners[3].Y = m_data[m_traceCellColumn + 1, m_traceCellRow + 1].Y;

            double xMin = m_xAxis.m_dMinimum;
            double xMax = m_xAxis.m_dMaximum;
            double range = xMax - xMin;
            // Page 1 is placed one X range further, so its corners are converted with the axis
            // range shifted by that width. Example: an axis of 0..10 uses 10..20 on page 1.
            if (sweepPageIndex == 1)
            {
              xMin += range;
              xMax += range;
            }

            float segmentTop = 0f;
            float segmentHeight = 0f;
            m_yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

            PointFloat[] cornerCoords = null;
            m_chart.m_viewXY.ConvertPointsToScreen(0, corners, segmentTop, segmentHeight, xMin, xMax, m_xAxis, m_yAxis, ref cornerCoords);

            float mouseX = m_iMouseX;
            float mouseY = m_iMouseY;
            float distance;
            float minDistance = float.MaxValue;
            int nearestCorner = 0;

            for (int corner = 0; corner < 4; corner++)
            {
              // Squared pixel distances are enough to pick the nearest corner, and the first of
              // equal distances wins.
              distance = (mouseX - cornerCoords[corner].X) * (mouseX - cornerCoords[corner].X) + (mouseY - cornerCoords[corner].Y) * (mouseY - cornerCoords[corner].Y);
              if (distance < minDistance)
              {
                minDistance = distance;
                nearestCorner = corner;
                nearestCoordX = cornerCoords[corner].X;
                nearestCoordY = cornerCoords[corner].Y;
              }
            }

            if (nearestCorner == 0)
            {
              m_nearestDataColumn = m_traceCellColumn;
              m_nearestDataRow = m_traceCellRow;
            }
            else if (nearestCorner == 1)
            {
              m_nearestDataColumn = m_traceCellColumn + 1;
              m_nearestDataRow = m_traceCellRow;
            }
            else if (nearestCorner == 2)
            {
              m_nearestDataColumn = m_traceCellColumn;
              m_nearestDataRow = m_traceCellRow + 1;
            }
            else if (nearestCorner == 3)
            {
              m_nearestDataColumn = m_traceCellColumn + 1;
              m_nearestDataRow = m_traceCellRow + 1;
            }

            nearestPoint = m_data[m_nearestDataColumn, m_nearestDataRow];
          }

          // A found cell only lifts Idle to IdleOver, so a Drag in progress is kept.
          if (m_interactionState == UserInteractiveObject.InteractionState.Idle)
          {
            m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
          }
        }
      }
      else if (m_isMouseOver)
      {
        if (m_interactionState == UserInteractiveObject.InteractionState.Idle)
        {
          m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
        }
      }
      else if (!primaryPressed && !secondaryPressed || m_interactionState != UserInteractiveObject.InteractionState.Drag)
      {
        m_interactionState = UserInteractiveObject.InteractionState.Idle;
      }

      if (m_interactionState != UserInteractiveObject.InteractionState.Idle)
      {
        // Dragging starts on primary button down unless disabled. The No cursor is set when no
        // other object has set a cursor.
        if (eventType == UserInteractiveDeviceEventType.ButtonDown && primaryPressed && !m_bDisableDragging)
        {
          m_interactionState = UserInteractiveObject.InteractionState.Drag;
          if (!cursorSet && ExtensionsClass.IsValid(m_chart, false))
          {
            SetChartCursor(MouseCursors.No);
          }
        }

        if (m_bTraceMouseCell)
        {
          // Any change of traced cell or nearest corner counts, including a change to -1 when the
          // pointer leaves all cells.
          if (m_traceCellColumn != previousColumn || m_traceCellRow != previousRow || m_nearestDataColumn != previousNearestColumn || m_nearestDataRow != previousNearestRow)
          {
            cellChanged = true;
            m_interactionCursor = GetInteractionCursor();
          }
        }
      }

      // The event is raised through the chart only when a cell is traced, so leaving every cell
      // raises no event even though cellChanged is true.
      if (cellChanged && TraceCellChanged != null && ExtensionsClass.IsValid(m_chart, false) && m_traceCellColumn != -1)
      {
        m_chart.InvokeEvent(TraceCellChanged, new object[] { this, m_iMouseX, m_iMouseY, m_traceCellColumn, m_traceCellRow, m_nearestDataColumn, m_nearestDataRow, nearestPoint, nearestCoordX, nearestCoordY });
      }

      return result | cellChanged;
    }

    /// <summary>
    /// Determines whether the given coordinate is over a cell of the series.
    /// </summary>
    /// <param name="x">The x-coordinate.</param>
    /// <param name="y">The y-coordinate.</param>
    /// <param name="hitColumn">Column of the cell.</param>
    /// <param name="hitRow">Row of the cell.</param>
    /// <param name="useDIP">If true then xy is considered to be in DIP coordinates.</param>
    /// <returns>True if the coordinate is over a cell; otherwise false.</returns>
    public bool IsCoordinateOverCell(int x, int y, out int hitColumn, out int hitRow, bool useDIP = true)
    {
      // DIP conversion is on by default here, unlike IsPositionOver.
      if (useDIP)
      {
        UserInteractiveObject.DipToPixels(ref x, ref y);
      }
      int sweepPageIndex;
      bool pixelRendering;
      return FindCell(x, y, out hitColumn, out hitRow, out sweepPageIndex, out pixelRendering);
    }

    internal bool FindCell(int x, int y, out int column, out int row, out int sweepPageIndex, out bool pixelRendering)
    {
      // Returns the cell under a pixel, worked out from axis ranges for pixel-rendered grids or
      // from the index of the hit triangle otherwise.
      pixelRendering = false;
      sweepPageIndex = 0;

      // Without a chart or axes the outputs are 0, not -1.
      if (m_chart == null || m_xAxis == null || m_yAxis == null)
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

      // Cell counts come from m_data if present, otherwise from the cached sizes used with values
      // or colors arrays. Each row of cells holds 6 indexes per cell.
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

      IntensityGridSeries grid = this as IntensityGridSeries;
      if (grid != null && grid.m_bPixelRendering)
      {
        pixelRendering = true;
      }

      // Pixel rendering splits the grid's X and Y ranges into equal steps per point. Example: left
      // 100, right 300 and 100 columns give stepX 2, so x 151 falls in column 25.
      if (pixelRendering && grid != null)
      {
        double xMin = m_xAxis.m_dMinimum;
        double xMax = m_xAxis.m_dMaximum;
        float left = m_xAxis.ValueToCoordFloat(grid.m_dXMin, xMin, xMax);
        float right = m_xAxis.ValueToCoordFloat(grid.m_dXMax, xMin, xMax);
        float bottom = m_yAxis.ValueToCoordFloat(grid.m_dYMin);
        float top = m_yAxis.ValueToCoordFloat(grid.m_dYMax);
        float stepX = (right - left) / (lastColumn + 1);
        float stepY = (top - bottom) / (lastRow + 1);
        float coordX = x;
        float coordY = y;

        column = (int)((coordX - left) / stepX);
        row = (int)((coordY - bottom) / stepY);

        if (column >= 0 && column <= lastColumn && row >= 0 && row <= lastRow)
        {
          return true;
        }
        return false;
      }

      // For a triangle hit, three indexes per triangle and six per cell give the row as index /
      // indicesPerRow and the column as the remainder / 6. Example: 4 cells per row give 24
      // indexes per row, and triangle 13 gives index 39, row 1 and column (39-24)/6 = 2.
      float tolerance = 0.1f;
      int triangleIndex;
      if (m_fillDrawData != null && m_chart.m_rd.IsMouseOverTriangleDrawData(m_fillDrawData, (float)x, (float)y, tolerance, out triangleIndex))
      {
        int index = triangleIndex * 3;
        row = index / indicesPerRow;
        column = (index - row * indicesPerRow) / 6;
        return true;
      }

      // Otherwise the first fill draw data of the current segment on page 0 is tested, and only
      // inside that segment's rectangle. GetSegmentIndex may add empty entries here, and the count
      // check then fails.
      if (0 < m_listFillDrawData.Count)
      {
        int segmentIndex = GetSegmentIndex();
        if (0 <= segmentIndex)
        {
          RectangleRD segmentRect = m_xAxis.m_segmentRects[segmentIndex];
          int segmentTriangleIndex;
          if (segmentRect.Contains((float)x, (float)y) && 0 < m_listFillDrawData[segmentIndex].m_listDrawData.Count
            && m_chart.m_rd.IsMouseOverTriangleDrawData(m_listFillDrawData[segmentIndex].m_listDrawData[0], (float)x, (float)y, tolerance, out segmentTriangleIndex))
          {
            int index = segmentTriangleIndex * 3;
            row = index / indicesPerRow;
            column = (index - row * indicesPerRow) / 6;
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Restores state that is not serialized: fresh draw lists and rebuild flags, a new lock,
    /// cleared trace indexes and the tone color's rendering copy.
    /// </summary>
    [OnDeserialized]
    protected void OnDeserialized(StreamingContext context)
    {
      m_rebuildDrawData = new bool[2];
      m_listFillDrawData = new List<AreaDrawData>();
      m_listZoneDrawData = new List<AreaDrawData>();
      m_listWireframeDrawData = new List<AreaDrawData>();
      m_listContourDrawData = new List<AreaDrawData>();
      m_listNodeDrawData = new List<AreaDrawData>();
      m_lockData = new object();
      m_traceCellColumn = -1;
      m_traceCellRow = -1;
      m_nearestDataColumn = -1;
      m_nearestDataRow = -1;
      SetToneColor(m_toneColorUI);
    }

    /// <summary>
    /// Loads the series data from a CSV file.
    /// </summary>
    /// <param name="file">File name.</param>
    /// <param name="separator">Separator.</param>
    /// <returns>True if the data was loaded; otherwise false.</returns>
    public override bool LoadFromCSV(string file, SeparatorCSV separator)
    {
      // Reads lines with four fields, X, Y, Value and ARGB, takes the grid sizes from the header
      // ReadCSV returns and fills rows in order with columns fastest. A wrong header or point
      // count returns false and leaves the data unchanged.
      if (!ChartTools.CanReadFile(file))
      {
        return false;
      }

      List<IntensityPoint> points = new List<IntensityPoint>();
      char valueSeparator;
      char decimalSeparator;
      ChartTools.GetSeparatorChars(separator, out valueSeparator, out decimalSeparator);

      ChartTools.CSVLineHandler lineHandler = new ChartTools.CSVLineHandler(line =>
      {
        string[] fields = line.Split(new char[] { valueSeparator });
        // A line with any other number of fields makes the handler return false.
        if (fields.Length != 4)
        {
          return false;
        }

        int argb = int.Parse(fields[3]);
        IntensityPoint point = default(IntensityPoint);
        point.X = ParseCSVValue(fields[0]);
        point.Y = ParseCSVValue(fields[1]);
        point.Value = ParseCSVValue(fields[2]);
        // The ARGB integer is split into bytes. Example: -16776961 (0xFF0000FF) gives alpha 255,
        // red 0, green 0 and blue 255.
        point.Color = Color.FromArgb((byte)(argb >> 24 & 255), (byte)(argb >> 16 & 255), (byte)(argb >> 8 & 255), (byte)(argb & 255));
        points.Add(point);
        return true;
      });

      int sizeY = 0;
      Tuple<bool, string> result = ChartTools.ReadCSV(file, separator, lineHandler);
      if (result.Item1)
      {
        string[] header = result.Item2.Split(new char[] { valueSeparator });
        if (header.Length != 4)
        {
          return false;
        }

        // Each size field has its first two characters and its last character removed before
        // parsing.
        string sizeXText = header[0].Substring(2);
        int sizeX = int.Parse(sizeXText.Remove(sizeXText.Length - 1));
        string sizeYText = header[1].Substring(2);
        sizeY = int.Parse(sizeYText.Remove(sizeYText.Length - 1));

        // The point count must equal columns times rows exactly.
        if (sizeX * sizeY != points.Count)
        {
          return false;
        }

        int pointIndex = 0;
        IntensityPoint[,] data = new IntensityPoint[sizeX, sizeY];
        // Row-major order with the column index varying fastest, matching the order SaveToCSV
        // writes.
        for (int rowIndex = 0; rowIndex < sizeY; rowIndex++)
        {
          for (int columnIndex = 0; columnIndex < sizeX; columnIndex++)
          {
            data[columnIndex, rowIndex] = points[pointIndex];
            pointIndex++;
          }
        }

        // Assigning through Data clears the values and colors arrays, updates sizes, invalidates
        // and notifies.
        Data = data;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Sets the values data.
    /// </summary>
    /// <param name="data">Values.</param>
    /// <param name="order">Order of the values.</param>
    /// <returns>True if the data was set; otherwise false.</returns>
    public bool SetValuesData(double[][] data, IntensityGridValuesDataOrder order)
    {
      // Sizes are reset first, so a rejected array leaves both at zero. They come from the outer
      // length and the first inner array's length in the chosen order. Example: 3 arrays of 5 in
      // RowsColumns order give 5 columns and 3 rows.
      m_iSizeX = 0;
      m_iSizeY = 0;
      m_valuesDataOrder = order;

      if (data != null)
      {
        if (order == IntensityGridValuesDataOrder.ColumnsRows)
        {
          m_iSizeX = data.Length;
          if (m_iSizeX == 0)
          {
            return false;
          }
          m_iSizeY = data[0].Length;
        }
        else
        {
          m_iSizeY = data.Length;
          if (m_iSizeY == 0)
          {
            return false;
          }
          m_iSizeX = data[0].Length;
        }
      }
      else
      {
        return false;
      }

      // The array is kept by reference, not copied.
      m_valuesData = data;
      InvalidateData();
      return true;
    }

    /// <summary>
    /// Sets the values data.
    /// </summary>
    /// <param name="data">Values.</param>
    /// <param name="order">Order of the values.</param>
    /// <returns>True if the data was set; otherwise false.</returns>
    public bool SetValuesData(float[][] data, IntensityGridValuesDataOrder order)
    {
      m_iSizeX = 0;
      m_iSizeY = 0;
      m_valuesDataOrder = order;

      if (data != null)
      {
        if (order == IntensityGridValuesDataOrder.ColumnsRows)
        {
          m_iSizeX = data.Length;
          if (m_iSizeX == 0)
          {
            return false;
          }
          m_iSizeY = data[0].Length;
        }
        else
        {
          m_iSizeY = data.Length;
          if (m_iSizeY == 0)
          {
            return false;
          }
          m_iSizeX = data[0].Length;
        }
      }
      else
      {
        return false;
      }

      // The data is copied into doubles in parallel, one inner array per task, and each inner
      // length is kept as given.
      double[][] values = new double[data.Length][];
      Parallel.For(0, data.Length, index =>
      {
        values[index] = new double[data[index].Length];
        for (int i = 0; i < data[index].Length; i++)
        {
          values[index][i] = data[index][i];
        }
      });

      m_valuesData = values;
      InvalidateData();
      return true;
    }

    /// <summary>
    /// Updates only the values in the rendering buffers, if possible.
    /// </summary>
    public void InvalidateValuesDataOnly()
    {
      // Without a chart, view or axes nothing happens.
      if (m_chart == null || m_chart.m_viewXY == null || m_xAxis == null || m_yAxis == null)
      {
        return;
      }

      // Only DynamicValuesData with an existing vertex buffer allows an in-place update; otherwise
      // a full invalidation is done.
      if (m_optimization != IntensitySeriesOptimization.DynamicValuesData)
      {
        InvalidateData();
        return;
      }

      if (m_vertexBuffer0 == null && m_vertexBuffer1 == null)
      {
        InvalidateData();
        return;
      }

      // Cached contour levels are dropped because values changed, and contours are traced again
      // below.
      m_contourLevels = null;

      if (m_vertexBuffer0 != null)
      {
        // Values are gathered from m_data, which must hold at least m_iSizeX by m_iSizeY points;
        // m_valuesData is passed by reference as well.
        float[,] values = new float[m_iSizeX, m_iSizeY];
        for (int columnIndex = 0; columnIndex < m_iSizeX; columnIndex++)
        {
          for (int rowIndex = 0; rowIndex < m_iSizeY; rowIndex++)
          {
            values[columnIndex, rowIndex] = (float)m_data[columnIndex, rowIndex].Value;
          }
        }

        m_chart.m_rd.UpdateValueFieldsInVertexBuffer(m_vertexBuffer0, m_iSizeX, m_iSizeY, m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, ref m_valuesData, ref values);

        float segmentTop;
        float segmentHeight;
        m_yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

        // Page 0 contours are rebuilt with the plain axis range and replace the current segment's
        // contour entry.
        RenderingEngine.DrawData[] contourDrawData = CreateContourLineDrawData(m_xAxis.m_dMinimum, m_xAxis.m_dMaximum, segmentTop, segmentHeight);
        if (contourDrawData != null)
        {
          int segmentIndex = GetSegmentIndex();
          m_listContourDrawData[segmentIndex].Clear();
          m_listContourDrawData[segmentIndex].AddRange(contourDrawData);

          if (m_contourLabelsOptions.m_bVisible)
          {
            m_contourLabels0 = BuildContourLabels(contourDrawData);
          }
        }
      }

      if (m_vertexBuffer1 != null)
      {
        float[,] values = new float[m_iSizeX, m_iSizeY];
        for (int columnIndex = 0; columnIndex < m_iSizeX; columnIndex++)
        {
          for (int rowIndex = 0; rowIndex < m_iSizeY; rowIndex++)
          {
            values[columnIndex, rowIndex] = (float)m_data[columnIndex, rowIndex].Value;
          }
        }

        m_chart.m_rd.UpdateValueFieldsInVertexBuffer(m_vertexBuffer1, m_iSizeX, m_iSizeY, m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, ref m_valuesData, ref values);

        float segmentTop;
        float segmentHeight;
        m_yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

        double range = m_xAxis.m_dMaximum - m_xAxis.m_dMinimum;
        // Page 1 uses the axis range shifted by its own width, as in mouse tracing, and reuses the
        // levels page 0 traced when page 0 ran first.
        RenderingEngine.DrawData[] contourDrawData = CreateContourLineDrawData(m_xAxis.m_dMinimum + range, m_xAxis.m_dMaximum + range, segmentTop, segmentHeight);
        if (contourDrawData != null)
        {
          RenderingEngine.DrawData.Dispose(m_contourDrawData);
          m_contourDrawData = contourDrawData;

          if (m_contourLabelsOptions.m_bVisible)
          {
            m_contourLabels1 = BuildContourLabels(contourDrawData);
          }
        }
      }

      // Both pages are marked current so the next render does not rebuild them, and then a render
      // is requested.
      m_rebuildDrawData[0] = false;
      m_rebuildDrawData[1] = false;
      m_chart.RequestRender();
    }

    /// <summary>
    /// Saves the series data to a CSV file.
    /// </summary>
    /// <param name="file">File name.</param>
    /// <param name="separator">Separator.</param>
    /// <returns>True if the data was saved; otherwise false.</returns>
    public override bool SaveToCSV(string file, SeparatorCSV separator)
    {
      // Writes a header with both sizes, then one line per point in row order with columns
      // fastest. Values may come from m_valuesData, X, Y and color from m_data, and colors in
      // m_colorsData override both.
      bool result = false;
      ChartTools.PrepareFileForWriting(file);

      using (StreamWriter writer = File.CreateText(file))
      {
        // With neither m_data nor m_valuesData, only an empty file is created, and true is still
        // returned.
        if (m_data != null || m_valuesData != null)
        {
          int sizeX = m_iSizeX;
          int sizeY = m_iSizeY;
          IntensityPoint point = default(IntensityPoint);

          char valueSeparator;
          char decimalSeparator;
          ChartTools.GetSeparatorChars(separator, out valueSeparator, out decimalSeparator);

          // The header text pieces come from EncodedStrings and are joined with the value
          // separator.
          writer.WriteLine(EncodedStrings.Get(1970) + sizeX.ToString() + EncodedStrings.Get(1973) + valueSeparator.ToString()
            + EncodedStrings.Get(1975) + sizeY.ToString() + EncodedStrings.Get(1973) + valueSeparator.ToString()
            + EncodedStrings.Get(1962) + valueSeparator.ToString() + EncodedStrings.Get(1952));

          string line;
          Color defaultColor = Color.Black;

          for (int rowIndex = 0; rowIndex < sizeY; rowIndex++)
          {
            for (int columnIndex = 0; columnIndex < sizeX; columnIndex++)
            {
              if (m_valuesData != null)
              {
                if (m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                {
                  point.Value = m_valuesData[columnIndex][rowIndex];
                }
                else if (m_valuesDataOrder == IntensityGridValuesDataOrder.RowsColumns)
                {
                  point.Value = m_valuesData[rowIndex][columnIndex];
                }

                if (m_data != null)
                {
                  IntensityPoint dataPoint = m_data[columnIndex, rowIndex];
                  point.X = dataPoint.X;
                  point.Y = dataPoint.Y;
                  point.Color = dataPoint.Color;
                }
                else
                {
                  // Without m_data, X and Y are written as 0 and the color as black.
                  point.X = 0d;
                  point.Y = 0d;
                  point.Color = defaultColor;
                }
              }
              else
              {
                point = m_data[columnIndex, rowIndex];
              }

              if (m_colorsData != null)
              {
                if (m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows)
                {
                  point.Color = Color.FromArgb(m_colorsData[columnIndex][rowIndex]);
                }
                else if (m_valuesDataOrder == IntensityGridValuesDataOrder.RowsColumns)
                {
                  point.Color = Color.FromArgb(m_colorsData[rowIndex][columnIndex]);
                }
              }

              // Numbers use the chosen decimal separator, and the color is written as a signed
              // ARGB integer, which LoadFromCSV reads back.
              line = string.Format(EncodedStrings.Get(1958) + valueSeparator.ToString() + EncodedStrings.Get(2010) + valueSeparator.ToString()
                + EncodedStrings.Get(2014) + valueSeparator.ToString() + EncodedStrings.Get(2002),
                ChartTools.FormatNumber(point.X, decimalSeparator), ChartTools.FormatNumber(point.Y, decimalSeparator),
                ChartTools.FormatNumber(point.Value, decimalSeparator), ExtensionsClass.ToColorRD(point.Color).ToArgb());
              writer.WriteLine(line);
            }
          }
        }
        result = true;
      }

      return result;
    }

    /// <summary>
    /// Sets the size of the data array.
    /// </summary>
    /// <param name="sizeX">Column count.</param>
    /// <param name="sizeY">Row count.</param>
    public void SetSize(int sizeX, int sizeY)
    {
      // Negative sizes are clamped to zero. A notification is sent only when the resulting sizes
      // differ from the old ones.
      if (sizeX < 0)
      {
        sizeX = 0;
      }
      if (sizeY < 0)
      {
        sizeY = 0;
      }

      int oldSizeX = m_iSizeX;
      int oldSizeY = m_iSizeY;

      if (m_data == null)
      {
        CreateNewDataArray(sizeX, sizeY);
      }
      else
      {
        ResizeData(sizeX, sizeY);
      }

      if (m_data != null)
      {
        m_iSizeX = m_data.GetLength(0);
        m_iSizeY = m_data.GetLength(1);
      }

      if (m_iSizeX != oldSizeX || m_iSizeY != oldSizeY)
      {
        NotifyChange(this, this, 32u, "");
      }
    }

    /// <summary>
    /// Sets the data from a bitmap. The intensity is taken from the pixel brightness.
    /// </summary>
    /// <returns>True if the data was set; otherwise false.</returns>
    public bool SetHeightDataFromBitmap(double xMin, double xMax, double yMin, double yMax, double intensityMin, double intensityMax, Bitmap bitmapIn, BitmapAntialiasOptions options)
    {
      // Maps each pixel to one point: X spreads evenly from xMin to xMax across columns, Y runs
      // from yMax at the top pixel row to yMin at the bottom, and the value is the mean of red,
      // green and blue scaled into the intensity range.
      if (bitmapIn == null)
      {
        return false;
      }

      int width = bitmapIn.Width;
      int height = bitmapIn.Height;
      // At least 2x2 pixels are needed, because positions divide by width-1 and height-1.
      if (width < 2 || height < 2)
      {
        return false;
      }

      IBitmapData bitmapData = ChartTools.GetBitmapData(bitmapIn, options);

      IntensityGridSeries grid = this as IntensityGridSeries;
      if (grid != null)
      {
        grid.SetRangesXY(xMin, xMax, yMin, yMax);
      }

      // m_data and the size fields are replaced under m_lockData.
      lock (m_lockData)
      {
        m_data = new IntensityPoint[width, height];
        byte[] bytes = bitmapData.GetData(false);
        int stride = bitmapData.GetStride();
        int row;
        int column;
        byte blue, green, red, alpha;
        // Bitmap rows go top to bottom while data rows go bottom to top, so dataRow counts down.
        int dataRow = height - 1;
        double x = 0d;
        double value = 0d;
        double y = 0d;

        for (row = 0; row < height; row++)
        {
          y = yMin + (yMax - yMin) * dataRow / (height - 1);
          for (column = 0; column < width; column++)
          {
            x = xMin + (xMax - xMin) * column / (width - 1);
            // Four bytes per pixel in blue, green, red, alpha order, with stride bytes per row.
            blue = bytes[row * stride + column * 4];
            green = bytes[row * stride + column * 4 + 1];
            red = bytes[row * stride + column * 4 + 2];
            alpha = bytes[row * stride + column * 4 + 3];
            // Example: with an intensity range of 0..100, white (255,255,255) gives 100 and pure
            // red (255,0,0) gives about 33.3.
            value = intensityMin + (intensityMax - intensityMin) * (red + blue + green) / 765d;
            m_data[column, dataRow] = new IntensityPoint(x, y, value, Color.FromArgb(alpha, red, green, blue));
          }
          dataRow--;
        }

        m_iSizeX = width;
        m_iSizeY = height;
      }

      InvalidateData();
      return true;
    }

    /// <summary>
    /// Sets the colors data.
    /// </summary>
    /// <param name="colorsArgb">Colors as ARGB values.</param>
    /// <param name="order">Order of the colors.</param>
    /// <returns>True if the data was set; otherwise false.</returns>
    public bool SetColorsData(int[][] colorsArgb, IntensityGridValuesDataOrder order)
    {
      // Same size rules as SetValuesData. The array is kept by reference and shares
      // m_valuesDataOrder with the values array.
      m_iSizeX = 0;
      m_iSizeY = 0;
      m_valuesDataOrder = order;

      if (colorsArgb != null)
      {
        if (order == IntensityGridValuesDataOrder.ColumnsRows)
        {
          m_iSizeX = colorsArgb.Length;
          if (m_iSizeX == 0)
          {
            return false;
          }
          m_iSizeY = colorsArgb[0].Length;
        }
        else
        {
          m_iSizeY = colorsArgb.Length;
          if (m_iSizeY == 0)
          {
            return false;
          }
          m_iSizeX = colorsArgb[0].Length;
        }
      }
      else
      {
        return false;
      }

      m_colorsData = colorsArgb;
      InvalidateData();
      return true;
    }

    /// <summary>
    /// Updates only the colors in the rendering buffers, if possible.
    /// </summary>
    public void InvalidateColorsOnly()
    {
      // Same fallback rules as InvalidateValuesDataOnly. Colors are read from m_data as ARGB
      // integers and pushed with m_colorsData into each existing page buffer.
      if (m_chart == null || m_chart.m_viewXY == null || m_xAxis == null || m_yAxis == null)
      {
        return;
      }

      if (m_optimization != IntensitySeriesOptimization.DynamicValuesData)
      {
        InvalidateData();
        return;
      }

      if (m_vertexBuffer0 == null && m_vertexBuffer1 == null)
      {
        InvalidateData();
        return;
      }

      m_contourLevels = null;

      // m_data must hold at least m_iSizeX by m_iSizeY points here.
      int[,] colors = new int[m_iSizeX, m_iSizeY];
      for (int columnIndex = 0; columnIndex < m_iSizeX; columnIndex++)
      {
        for (int rowIndex = 0; rowIndex < m_iSizeY; rowIndex++)
        {
          colors[columnIndex, rowIndex] = m_data[columnIndex, rowIndex].Color.ToArgb();
        }
      }

      if (m_vertexBuffer0 != null)
      {
        m_chart.m_rd.UpdateColorFieldsInVertexBuffer(m_vertexBuffer0, m_colorsData, m_iSizeX, m_iSizeY, m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, colors);
      }

      if (m_vertexBuffer1 != null)
      {
        m_chart.m_rd.UpdateColorFieldsInVertexBuffer(m_vertexBuffer1, m_colorsData, m_iSizeX, m_iSizeY, m_valuesDataOrder == IntensityGridValuesDataOrder.ColumnsRows, colors);
      }

      // Both pages are marked current and a render is requested without a full rebuild.
      m_rebuildDrawData[0] = false;
      m_rebuildDrawData[1] = false;
      m_chart.RequestRender();
    }

    internal bool UsesValuePalette()
    {
      // True when the fill is Paletted or Toned, the contours are fast color or paletted zones, or
      // the wireframe or dots are paletted by value.
      if (m_fillStyle == IntensityFillStyle.Paletted || m_fillStyle == IntensityFillStyle.Toned
        || m_contourLineType == ContourLineTypeXY.FastColorZones || m_contourLineType == ContourLineTypeXY.FastPalettedZones
        || m_wireframeType == SurfaceWireframeType.WireframePalettedByValue || m_wireframeType == SurfaceWireframeType.DotsPaletted)
      {
        return true;
      }
      return false;
    }

    internal override string GetTitleText()
    {
      if (m_title == null)
      {
        return "";
      }
      return m_title.m_strTitleText;
    }

    internal static void ComputeBarycentricCoordinates(PointFloat point, double x1, double y1, double x2, double y2, double x3, double y3, out double weight1, out double weight2, out double weight3)
    {
      // Barycentric weights of point for the triangle (x1,y1), (x2,y2), (x3,y3); they sum to 1,
      // and collinear corners give a zero denominator. Example: triangle (0,0), (1,0), (0,1) with
      // point (0.25,0.25) gives 0.5, 0.25 and 0.25.
      double denominator = (y2 - y3) * (x1 - x3) + (x3 - x2) * (y1 - y3);
      weight1 = ((y2 - y3) * (point.X - x3) + (x3 - x2) * (point.Y - y3)) / denominator;
      weight2 = ((y3 - y1) * (point.X - x3) + (x1 - x3) * (point.Y - y3)) / denominator;
      weight3 = 1d - weight1 - weight2;
    }

    internal RectangleRD GetClipRectangle(GraphSegment segment, ref PointFloat point)
    {
      // Starts from the segment area. When Y is limited to the stack segment, the rectangle is
      // narrowed to the Y axis segment and the point's Y is clamped into it.
      RectangleRD rect = segment.m_rectArea;
      if (m_bLimitYToStackSegment)
      {
        float segmentTop;
        float segmentHeight;
        m_yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
        rect.Y = segmentTop;
        rect.Height = segmentHeight;

        if (point.Y < segmentTop)
        {
          point.Y = segmentTop;
        }
        if (segmentTop + segmentHeight < point.Y)
        {
          point.Y = segmentTop + segmentHeight;
        }
      }
      return rect;
    }

    internal override bool IsPointClipped(PointFloat point, out ClipArea clipArea)
    {
      // A point is clipped by the base rules, by lying in a non-hole shape of a subtractive
      // stencil area, or, when additive areas exist, by lying in an additive hole or outside every
      // additive shape.
      if (base.IsPointClipped(point, out clipArea))
      {
        return true;
      }

      if (m_intensitySeriesStencil == null)
      {
        return false;
      }

      // The loop condition also guards against a null subtractive list.
      for (int areaIndex = 0; m_intensitySeriesStencil.m_listSubtractiveStencilData != null && areaIndex < m_intensitySeriesStencil.m_listSubtractiveStencilData.Count; areaIndex++)
      {
        Maps.StencilArea area = m_intensitySeriesStencil.m_listSubtractiveStencilData[areaIndex];
        for (int i = 0; i < area.m_listDrawData.Count; i++)
        {
          for (int j = 0; j < area.m_listDrawData[i].Length; j++)
          {
            if (!area.m_listIsHole[i][j] && m_chart.m_rd.IsMouseOverDrawData(area.m_listDrawData[i][j], point.X, point.Y))
            {
              return true;
            }
          }
        }
      }

      // Within an area, scanning stops once a non-hole shape contains the point, but later areas
      // are still checked for holes that contain it.
      if (m_intensitySeriesStencil.m_listAdditiveStencilData != null && m_intensitySeriesStencil.m_listAdditiveStencilData.Count > 0)
      {
        bool insideAdditive = false;
        for (int areaIndex = 0; areaIndex < m_intensitySeriesStencil.m_listAdditiveStencilData.Count; areaIndex++)
        {
          Maps.StencilArea area = m_intensitySeriesStencil.m_listAdditiveStencilData[areaIndex];
          for (int i = 0; i < area.m_listDrawData.Count; i++)
          {
            for (int j = 0; j < area.m_listDrawData[i].Length; j++)
            {
              bool isHole = area.m_listIsHole[i][j];
              bool isOver = m_chart.m_rd.IsMouseOverDrawData(area.m_listDrawData[i][j], point.X, point.Y);
              if (isHole && isOver)
              {
                return true;
              }
              if (!isHole && isOver)
              {
                insideAdditive = true;
                break;
              }
            }
            if (insideAdditive)
            {
              break;
            }
          }
        }
        return !insideAdditive;
      }

      return false;
    }

    /// <summary>
    /// Series title.
    /// </summary>
    [Description("Series title.")]
    public SeriesTitle Title
    {
      get
      {
        return m_title;
      }
      set
      {
        // SetTitle disposes the old title unless the same one is set, and null installs a default.
        SetTitle(value);
        NotifyChange(this, this, 0u, "");
      }
    }

    /// <summary>
    /// Intensity series units, shown in legend box.
    /// </summary>
    [Description("Intensity series units, shown in legend box. Use this for intensity data units, not Y-axis units.")]
    [DefaultValue("Units")]
    public string LegendBoxUnits
    {
      get
      {
        return m_strUnitsText;
      }
      set
      {
        m_strUnitsText = value;
        NotifyChange(this, this, 0u, "");
      }
    }

    /// <summary>
    /// Numeric format for showing legend box value labels.
    /// </summary>
    [Description("Numeric format for showing legend box value labels.")]
    [DefaultValue("0.0")]
    public string LegendBoxValuesFormat
    {
      get
      {
        return m_strLegendBoxValuesFormat;
      }
      set
      {
        m_strLegendBoxValuesFormat = value;
        NotifyChange(this, this, 0u, "");
      }
    }

    /// <summary>
    /// Value type: time, numeric or coordinates.
    /// </summary>
    [Description("Value type: time, numeric or coordinates. Affects legend box value formatting.")]
    [DefaultValue(typeof(AxisValueType), "Number")]
    public AxisValueType LegendBoxValueType
    {
      get
      {
        return m_valueType;
      }
      set
      {
        m_valueType = value;
        NotifyChange(this, this, 0u, "");
      }
    }

    /// <summary>
    /// Intensity series data.
    /// </summary>
    [Description("Intensity series data.")]
    public IntensityPoint[,] Data
    {
      get
      {
        return m_data;
      }
      set
      {
        // A non-null grid clears the values and colors arrays so that only one data source is
        // used. Null keeps the old sizes and arrays.
        if (value != null)
        {
          m_valuesData = null;
          m_colorsData = null;
        }
        m_data = value;
        if (m_data != null)
        {
          m_iSizeX = m_data.GetLength(0);
          m_iSizeY = m_data.GetLength(1);
        }
        InvalidateData();
        NotifyChange(this, this, 32u, "");
      }
    }

    /// <summary>
    /// Fill.
    /// </summary>
    [Description("Fill.")]
    [DefaultValue(IntensityFillStyle.Paletted)]
    public IntensityFillStyle Fill
    {
      get
      {
        return m_fillStyle;
      }
      set
      {
        // Data is marked changed only when the style really changes; 96 combines flags 32 and 64.
        m_dataChanged = !(value == m_fillStyle);
        m_fillStyle = value;
        NotifyChange(this, this, 96u, "");
      }
    }

    /// <summary>
    /// Surface tone color.
    /// </summary>
    [Description("Surface tone color.")]
    [DefaultValue(typeof(Color), "Black")]
    public Color ToneColor
    {
      get
      {
        return m_toneColorUI;
      }
      set
      {
        SetToneColor(value);
        NotifyChange(this, this, 96u, "");
      }
    }

    /// <summary>
    /// Render with full interpolation.
    /// </summary>
    [Description("Render with full interpolation. If only half interpolation is used, it can give performance increment with large intensity series.")]
    [DefaultValue(false)]
    public bool FullInterpolation
    {
      get
      {
        return m_bUseCrossTriangulating;
      }
      set
      {
        // Data is marked changed only when the switch really flips.
        m_dataChanged = !(value == m_bUseCrossTriangulating);
        m_bUseCrossTriangulating = value;
        NotifyChange(this, this, 32u, "");
      }
    }

    /// <summary>
    /// Tracing the surface cell is enabled.
    /// </summary>
    [Description("Tracing the surface cell is enabled.")]
    [DefaultValue(false)]
    public bool TraceCell
    {
      get
      {
        return m_bTraceMouseCell;
      }
      set
      {
        m_bTraceMouseCell = value;
        NotifyChange(this, this, 32u, "");
      }
    }

    /// <summary>
    /// Optimization selection for the series usage.
    /// </summary>
    [Description("Optimization selection for the series usage.")]
    [DefaultValue(IntensitySeriesOptimization.DynamicData)]
    public IntensitySeriesOptimization Optimization
    {
      get
      {
        return m_optimization;
      }
      set
      {
        // Data is marked changed only when the mode really changes, since the buffer layout can
        // depend on it.
        m_dataChanged = !(value == m_optimization);
        m_optimization = value;
        NotifyChange(this, this, 32u, "");
      }
    }

    /// <summary>
    /// Color palette for Y value information.
    /// </summary>
    [Description("Color palette for Y value information.")]
    public ValueRangePalette ValueRangePalette
    {
      get
      {
        return m_palette;
      }
      set
      {
        // SetPalette disposes a replaced palette, installs the default for null and rebuilds
        // smoothed steps.
        SetPalette(value);
        NotifyChange(this, this, 32u, "");
      }
    }

    /// <summary>
    /// Data value range for fast contour zones.
    /// </summary>
    [Description("Data value range for fast contour zones. The fast contour zone is a contour line equivalent.")]
    [DefaultValue(typeof(double), "1")]
    public double FastContourZoneRange
    {
      get
      {
        return m_dFastContourZoneRange;
      }
      set
      {
        // Negative ranges are clamped to zero.
        if (value < 0d)
        {
          value = 0d;
        }
        m_dFastContourZoneRange = value;
        NotifyChange(this, this, 0u, "");
      }
    }

    /// <summary>
    /// Wireframe type.
    /// </summary>
    [Description("Wireframe type.")]
    [DefaultValue(SurfaceWireframeType.None)]
    public SurfaceWireframeType WireframeType
    {
      get
      {
        return m_wireframeType;
      }
      set
      {
        m_wireframeType = value;
        NotifyChange(this, this, 64u, "");
      }
    }

    /// <summary>
    /// Wireframe line style.
    /// </summary>
    [Description("Line style.")]
    public LineStyle WireframeLineStyle
    {
      get
      {
        return m_lineStyleWireframe;
      }
      set
      {
        SetWireframeLineStyle(value);
        NotifyChange(this, this, 96u, "");
      }
    }

    /// <summary>
    /// Initial value for data Y.
    /// </summary>
    [Description("Initial value for data Y. Clears the series. It is applied when creating or resizing Data array.")]
    [DefaultValue(typeof(double), "0")]
    public double InitialValue
    {
      get
      {
        return m_dInitialValue;
      }
      set
      {
        // Setting it clears every point's Value to the new initial value.
        m_dInitialValue = value;
        Clear();
        NotifyChange(this, this, 0u, "");
      }
    }

    /// <summary>
    /// Stencil.
    /// </summary>
    [Description("Stencil.")]
    public IntensitySeriesStencil Stencil
    {
      get
      {
        return m_intensitySeriesStencil;
      }
      set
      {
        SetStencil(value);
        NotifyChange(this, this, 16384u, "");
      }
    }

    /// <summary>
    /// Grid size in X dimension (Data array columns).
    /// </summary>
    [Description("Grid size in X dimension (Data array columns).")]
    [DefaultValue(0)]
    public int SizeX
    {
      get
      {
        // Reads the actual array length, which can differ from m_iSizeX after SetValuesData or
        // SetColorsData.
        if (m_data == null)
        {
          return 0;
        }
        return m_data.GetLength(0);
      }
      set
      {
        if (value < 0)
        {
          value = 0;
        }
        // A notification is sent only when the cached column count changed.
        int oldSizeX = m_iSizeX;
        SetSizeXInternal(value);
        if (m_iSizeX != oldSizeX)
        {
          NotifyChange(this, this, 32u, "");
        }
      }
    }

    /// <summary>
    /// Grid size in Y dimension (Data array rows).
    /// </summary>
    [Description("Grid size in Y dimension (Data array rows).")]
    [DefaultValue(0)]
    public int SizeY
    {
      get
      {
        if (m_data == null)
        {
          return 0;
        }
        return m_data.GetLength(1);
      }
      set
      {
        if (value < 0)
        {
          value = 0;
        }
        // A notification is sent only when the cached row count changed.
        int oldSizeY = m_iSizeY;
        SetSizeYInternal(value);
        if (m_iSizeY != oldSizeY)
        {
          NotifyChange(this, this, 32u, "");
        }
      }
    }

    /// <summary>
    /// Show nodes.
    /// </summary>
    [Description("Show nodes.")]
    [DefaultValue(false)]
    public bool ShowNodes
    {
      get
      {
        return m_bShowNodes;
      }
      set
      {
        m_bShowNodes = value;
        NotifyChange(this, this, 64u, "");
      }
    }

    /// <summary>
    /// Contour line type.
    /// </summary>
    [Description("Contour line style.")]
    [DefaultValue(ContourLineTypeXY.None)]
    public ContourLineTypeXY ContourLineType
    {
      get
      {
        return m_contourLineType;
      }
      set
      {
        // Changing the type invalidates data, so cached levels are dropped and contours are built
        // for the new type.
        m_contourLineType = value;
        InvalidateData();
        NotifyChange(this, this, 64u, "");
      }
    }

    /// <summary>
    /// Contour line style.
    /// </summary>
    [Description("Line style.")]
    public virtual LineStyle ContourLineStyle
    {
      get
      {
        return m_contourLineStyle;
      }
      set
      {
        SetContourLineStyle(value);
        NotifyChange(this, this, 64u, "");
      }
    }

    /// <summary>
    /// Sets the values of a data point.
    /// </summary>
    /// <returns>True if the indexes are valid; otherwise false.</returns>
    public bool SetDataValue(int columnIndex, int rowIndex, double x, double y, double value, Color color)
    {
      // Indexes are checked against the cached sizes, not the array. Only m_dataChanged is set; no
      // InvalidateData or NotifyChange is called.
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        return false;
      }
      m_data[columnIndex, rowIndex].X = x;
      m_data[columnIndex, rowIndex].Y = y;
      m_data[columnIndex, rowIndex].Value = value;
      m_data[columnIndex, rowIndex].Color = color;
      m_dataChanged = true;
      return true;
    }

    /// <summary>
    /// Gets the X value of a data point.
    /// </summary>
    public double GetDataXValue(int columnIndex, int rowIndex)
    {
      // Out-of-range indexes return 0, which cannot be told apart from a stored 0; the overload
      // with an out value reports this case.
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        return 0d;
      }
      return m_data[columnIndex, rowIndex].X;
    }

    /// <summary>
    /// Gets the X value of a data point.
    /// </summary>
    public bool GetDataXValue(int columnIndex, int rowIndex, out double value)
    {
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        value = 0d;
        return false;
      }
      value = m_data[columnIndex, rowIndex].X;
      return true;
    }

    /// <summary>
    /// Gets the Y value of a data point.
    /// </summary>
    public double GetDataYValue(int columnIndex, int rowIndex)
    {
      // Same bounds rule as GetDataXValue, returning 0 for indexes out of range.
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        return 0d;
      }
      return m_data[columnIndex, rowIndex].Y;
    }

    /// <summary>
    /// Gets the Y value of a data point.
    /// </summary>
    public bool GetDataYValue(int columnIndex, int rowIndex, out double value)
    {
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        value = 0d;
        return false;
      }
      value = m_data[columnIndex, rowIndex].Y;
      return true;
    }

    /// <summary>
    /// Gets the value of a data point.
    /// </summary>
    public double GetDataValue(int columnIndex, int rowIndex)
    {
      // Same bounds rule; use the overload with an out value to tell a miss from a stored 0.
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        return 0d;
      }
      return m_data[columnIndex, rowIndex].Value;
    }

    /// <summary>
    /// Gets the value of a data point.
    /// </summary>
    public bool GetDataValue(int columnIndex, int rowIndex, out double value)
    {
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        value = 0d;
        return false;
      }
      value = m_data[columnIndex, rowIndex].Value;
      return true;
    }

    /// <summary>
    /// Gets the color of a data point.
    /// </summary>
    public Color GetDataColor(int columnIndex, int rowIndex)
    {
      // Out-of-range indexes give opaque black.
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        return Color.FromArgb(255, 0, 0, 0);
      }
      return m_data[columnIndex, rowIndex].Color;
    }

    /// <summary>
    /// Gets the color of a data point.
    /// </summary>
    public bool GetDataColor(int columnIndex, int rowIndex, out Color color)
    {
      if (columnIndex < 0 || columnIndex >= m_iSizeX || rowIndex < 0 || rowIndex >= m_iSizeY)
      {
        color = Color.FromArgb(255, 0, 0, 0);
        return false;
      }
      color = m_data[columnIndex, rowIndex].Color;
      return true;
    }

    /// <summary>
    /// Contour line label settings.
    /// </summary>
    [Description("Contour Line Label settings.")]
    public ContourLineLabels ContourLineLabels
    {
      get
      {
        return m_contourLabelsOptions;
      }
      set
      {
        SetContourLineLabels(value);
        NotifyChange(this, this, 0u, "");
      }
    }

    /// <summary>
    /// Determine DataCursor ResultTable visible data.
    /// </summary>
    [Description("Determine DataCursor ResultTable visible data.")]
    public IntensitySeriesCursorData VisibleCursorData
    {
      get
      {
        return m_IntensitySeriesCursorData;
      }
      set
      {
        // A notification is sent only on an actual change.
        if (value != m_IntensitySeriesCursorData)
        {
          m_IntensitySeriesCursorData = value;
          NotifyChange(this, this, 0u, "");
        }
      }
    }

    /// <summary>
    /// Enable DataCursor tracking.
    /// </summary>
    [Description("Enable DataCursor tracking.")]
    [DefaultValue(false)]
    public bool CursorTrackEnabled
    {
      get
      {
        return m_bEnableCursorTracking;
      }
      set
      {
        // A notification is sent only on an actual change.
        if (value != m_bEnableCursorTracking)
        {
          m_bEnableCursorTracking = value;
          NotifyChange(this, this, 0u, "");
        }
      }
    }

    /// <summary>
    /// Names one route by level and route index along with its point count, so routes can be sorted
    /// by length without copying points.
    /// </summary>
    internal class ContourRouteInfo
    {
      internal int m_levelIndex;

      internal double m_levelValue;

      internal int m_routeIndex;

      internal int m_pointCount;
    }

    /// <summary>
    /// One traced contour level: the step value, its color and the point routes traced at that
    /// value.
    /// </summary>
    internal class ContourLevel
    {
      internal double m_value;

      internal List<ContourPoint[]> m_routes;

      internal Color m_color;
    }

    /// <summary>
    /// Delegate for MouseTraceCellChanged event.
    /// </summary>
    [Description("Delegate for MouseTraceCellChanged event.")]
    public delegate void TraceCellChangedHandler(IntensitySeriesBase sender, int x, int y, int newCellColumn, int newCellRow, int nearestDataColumnIndex, int nearestDataRowIndex, IntensityPoint nearestCellCorner, float nearestCellCornerCoordX, float nearestCellCornerCoordY);
  }
}
