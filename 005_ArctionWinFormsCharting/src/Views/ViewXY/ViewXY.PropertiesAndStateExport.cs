/*
 * Defines the XY view's public settings and the helper objects that turn intensity grid data into
 * pixel-space rendering points. Each list property setter stores the list it is given and calls
 * SetParent(this) on every non-null item. A null list is replaced by an empty one, and
 * OnPropertyChanged is raised afterwards. The Maps property disposes a replaced map and builds an
 * empty one when given null. The StateExport classes hold scales, margins and axes for one
 * conversion, and each fill method writes row i of m_aData into m_listIRP[i]. The X and Y
 * coordinates are filled in separate passes, except in the Lite variant, which writes both in one
 * loop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.Annotations;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Maps;
using Arction.WinForms.Charting.DataCursor;

namespace Arction.WinForms.Charting.Views.ViewXY
{
    /// <summary>Defines the XY chart view 2D coordinate system that can be rotated and stretched freely.
    /// Uses XYRange defining Minimum & Maximum for X and Y axis.
    /// Any data series can be attached to either left or right Y axis. Diven axis affects auto minimum/maximum and visual style.</summary>
    public partial class ViewXY : View2D
    {
        /// <summary>Annotations on top of chart. Default: Empty.</summary>
        [Category("Chart")]
        [Description("List annotations")]
        public List<AnnotationXY> Annotations
        {
            // Returns the stored list itself, so items that callers add or remove change the
            // view's collection directly. Items added that way do not pass through the setter's
            // SetParent loop.
            get { return m_listAnnotations; }
            set
            {
                // The assigned list is kept by reference, not copied. Only items present at this
                // moment are parented. Example: assigning [a, null, b] parents a and b and stores
                // all three entries, null included.
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach (AnnotationXY a in m_listAnnotations)
                    {
                        if (a != null) a.SetParent(this);
                    }
                }
                else
                {
                    // A null list is never stored; it becomes a fresh empty list, so later code
                    // can iterate Annotations without checking for null.
                    m_listAnnotations = new List<AnnotationXY>();
                }

                // Notification is raised on every assignment, even when the same list instance is
                // assigned again.
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Gets or sets the axis Layout.</summary>
        [Category("Chart")]
        [Description("Axis layout")]
        public AxisLayout AxisLayout
        {
            get { return m_axisLayout; }
            set
            {
                // _AxisLayout_Set does the storing. The change notification always follows,
                // whether or not the layout actually changed.
                _AxisLayout_Set(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.
        /// Also destroys out-scrolled bar series values.
        /// Improves real-time display performance and prevents memory from filling up.</summary>
        [Category("Chart")]
        [Description("Destroy points from PointLineSeries and SampleDataSeries that are scrolled out of X axis minimum.\nAlso destroys out-scrolled bar series values.\nImproves real-time display performance and prevents memory from filling up.")]
        [DefaultValue(false)]
        public bool DropOldSeriesData
        {
            get { return m_bDropOldSeriesData; }
            set
            {
                // Only the flag is stored. No OnPropertyChanged is raised, so the value takes
                // effect when other code next reads m_bDropOldSeriesData.
                m_bDropOldSeriesData = value;
            }
        }

        /// <summary>Destroy chart event markers and series event markers that are scrolled out of X axis minimum.
        /// Improves real-time display performance and prevents memory from filling up.</summary>
        [Category("Chart")]
        [Description("Destroy chart event markers and series event markers that are scrolled out of X axis minimum.\nImproves real-time display performance and prevents memory from filling up.")]
        [DefaultValue(false)]
        public bool DropOldEventMarkers
        {
            get { return m_bDropOldEventMarkers; }
            set
            {
                // Like DropOldSeriesData, this stores the flag without raising a change
                // notification.
                m_bDropOldEventMarkers = value;
            }
        }

        /// <summary>Point Line series to be displayed in View</summary>
        [Category("ChartSeries")]
        [Description("Point line series list")]
        public List<PointLineSeries> PointLineSeries
        {
            get { return m_listPointLineSeries; }
            set
            {
                // Follows the same pattern as Annotations: keep the list, parent each non-null
                // series to this view, replace null with an empty list, then notify.
                m_listPointLineSeries = value;
                if (m_listPointLineSeries != null)
                {
                    foreach (PointLineSeries s in m_listPointLineSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listPointLineSeries = new List<PointLineSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Freeform Point (x,y) line series to be displayed in View</summary>
        [Category("ChartSeries")]
        [Description("Freeform point line series list")]
        public List<FreeformPointLineSeries> FreeformPointLineSeries
        {
            get { return m_listFreeformPointLineSeries; }
            set
            {
                m_listFreeformPointLineSeries = value;
                if (m_listFreeformPointLineSeries != null)
                {
                    foreach (FreeformPointLineSeries s in m_listFreeformPointLineSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listFreeformPointLineSeries = new List<FreeformPointLineSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Sample data series to be displayed in view.<para/>
        /// Use SampleDataSeries.AddSamples when adding more data.<para/>
        /// OnDataLoad is just to create data buffer values to series.</summary>
        [Category("ChartSeries")]
        [Description("Sample data series list")]
        public List<SampleDataSeries> SampleDataSeries
        {
            get { return m_listSampleDataSeries; }
            set
            {
                // Series appended later through the getter are not reached by this loop; only the
                // series present at assignment are parented here.
                m_listSampleDataSeries = value;
                if (m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries s in m_listSampleDataSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listSampleDataSeries = new List<SampleDataSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>SampleData Block series line series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("SampleDataBlockSeries line series list")]
        public List<SampleDataBlockSeries> SampleDataBlockSeries
        {
            get { return m_listSampleDataBlockSeries; }
            set
            {
                m_listSampleDataBlockSeries = value;
                if (m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries s in m_listSampleDataBlockSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listSampleDataBlockSeries = new List<SampleDataBlockSeries>();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>LiteLine series line series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("LiteLineSeries line series list")]
        public List<LiteLineSeries> LiteLineSeries
        {
            get { return m_listLiteLineSeries; }
            set
            {
                m_listLiteLineSeries = value;
                if (m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries s in m_listLiteLineSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listLiteLineSeries = new List<LiteLineSeries>();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>LiteFreeformLineSeries line series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("LiteFreeformLineSeries line series list")]
        public List<LiteFreeformLineSeries> LiteFreeformLineSeries
        {
            get { return m_listLiteFreeformLineSeries; }
            set
            {
                m_listLiteFreeformLineSeries = value;
                if (m_listLiteFreeformLineSeries != null)
                {
                    foreach (LiteFreeformLineSeries s in m_listLiteFreeformLineSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listLiteFreeformLineSeries = new List<LiteFreeformLineSeries>();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Digital line series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("DigitalLineSeries line series list")]
        public List<DigitalLineSeries> DigitalLineSeries
        {
            get { return m_listDigitalLineSeries; }
            set
            {
                m_listDigitalLineSeries = value;
                if (m_listDigitalLineSeries != null)
                {
                    foreach (DigitalLineSeries s in m_listDigitalLineSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listDigitalLineSeries = new List<DigitalLineSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Stock data series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("Stock data series list")]
        public List<StockSeries> StockSeries
        {
            // The backing field is m_listStockStickSeries; both accessors use it.
            get { return m_listStockStickSeries; }
            set
            {
                m_listStockStickSeries = value;
                if (m_listStockStickSeries != null)
                {
                    foreach (StockSeries s in m_listStockStickSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listStockStickSeries = new List<StockSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>XY 3D line segment collection list</summary>
        [Category("ChartSeries")]
        [Description("Line segment collection list")]
        public List<LineCollection> LineCollections
        {
            get { return m_listLineCollections; }
            set
            {
                m_listLineCollections = value;
                if (m_listLineCollections != null)
                {
                    foreach (LineCollection s in m_listLineCollections)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listLineCollections = new List<LineCollection>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Intensity grid series to be displayed in View</summary>
        [Category("ChartSeries")]
        [Description("Intensity grid series list")]
        public List<IntensityGridSeries> IntensityGridSeries
        {
            get { return m_listIntensityGridSeries; }
            set
            {
                // Null entries stay in the stored list; only non-null grid series get
                // SetParent(this).
                m_listIntensityGridSeries = value;
                if (m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeries s in m_listIntensityGridSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listIntensityGridSeries = new List<IntensityGridSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Intensity mesh series to be displayed in View</summary>
        [Category("ChartSeries")]
        [Description("Intensity mesh series list")]
        public List<IntensityMeshSeries> IntensityMeshSeries
        {
            get { return m_listIntensityMeshSeries; }
            set
            {
                m_listIntensityMeshSeries = value;
                if (m_listIntensityMeshSeries != null)
                {
                    foreach (IntensityMeshSeries s in m_listIntensityMeshSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listIntensityMeshSeries = new List<IntensityMeshSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>High-low series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("High-low series list")]
        public List<HighLowSeries> HighLowSeries
        {
            get { return m_listHighLowSeries; }
            set
            {
                m_listHighLowSeries = value;
                if (m_listHighLowSeries != null)
                {
                    foreach (HighLowSeries s in m_listHighLowSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listHighLowSeries = new List<HighLowSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Area series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("Area series list")]
        public List<AreaSeries> AreaSeries
        {
            get { return m_listAreaSeries; }
            set
            {
                m_listAreaSeries = value;
                if (m_listAreaSeries != null)
                {
                    foreach (AreaSeries s in m_listAreaSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listAreaSeries = new List<AreaSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        
        /// <summary>Constant lines series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("Constant lines list")]
        public List<ConstantLine> ConstantLines
        {
            // The backing field is m_listConstantLineSeries.
            get { return m_listConstantLineSeries; }
            set
            {
                m_listConstantLineSeries = value;
                if (m_listConstantLineSeries != null)
                {
                    foreach (ConstantLine s in m_listConstantLineSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listConstantLineSeries = new List<ConstantLine>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Bands series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("Bands list")]
        public List<Band> Bands
        {
            get { return m_listBands; }
            set
            {
                // Bands follow the same list pattern; the assigned list replaces the previous one
                // wholesale, and the old items are not detached here.
                m_listBands = value;
                if (m_listBands != null)
                {
                    foreach (Band b in m_listBands)
                    {
                        if (b != null) b.SetParent(this);
                    }
                }
                else
                {
                    m_listBands = new List<Band>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Bar series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("Bar series list")]
        public List<BarSeries> BarSeries
        {
            get { return m_listBarSeries; }
            set
            {
                m_listBarSeries = value;
                if (m_listBarSeries != null)
                {
                    foreach (BarSeries s in m_listBarSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listBarSeries = new List<BarSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Polygon series to be displayed in View.</summary>
        [Category("ChartSeries")]
        [Description("Polygon series list")]
        public List<PolygonSeries> PolygonSeries
        {
            get { return m_listPolygonSeries; }
            set
            {
                m_listPolygonSeries = value;
                if (m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries s in m_listPolygonSeries)
                    {
                        if (s != null) s.SetParent(this);
                    }
                }
                else
                {
                    m_listPolygonSeries = new List<PolygonSeries>();
                }
                
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Series Tracking cursors.</summary>
        [Category("Chart")]
        [Description("Line series tracking cursors")]
        public List<LineSeriesCursor> LineSeriesCursors
        {
            // The backing field is m_listCursors.
            get { return m_listCursors; }
            set
            {
                m_listCursors = value;
                if (m_listCursors != null)
                {
                    foreach (LineSeriesCursor a in m_listCursors)
                    {
                        if (a != null) a.SetParent(this);
                    }
                }
                else
                {
                    m_listCursors = new List<LineSeriesCursor>();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Holds the chart-level event markers and uses the same store, parent, null-to-empty and
        /// notify pattern as the series lists.
        /// </summary>
        [Category("Chart")]
        [Description("Chart event markers")]
        public List<ChartEventMarker> ChartEventMarkers
        {
            get { return m_listChartEventMarkers; }
            set
            {
                m_listChartEventMarkers = value;
                if (m_listChartEventMarkers != null)
                {
                    foreach (ChartEventMarker m in m_listChartEventMarkers)
                    {
                        if (m != null) m.SetParent(this);
                    }
                }
                else
                {
                    m_listChartEventMarkers = new List<ChartEventMarker>();
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }


        /// <summary>Map. There can only be one map instance in LightningChart chart.</summary>
        [Category("Chart")]
        [Description("Maps.")]
        public Map Maps 
        {
            get { return m_map; }
            set 
            {
                // Disposal happens only when a different instance, or null, is assigned.
                // Reassigning the current map keeps it alive. Example: setting a new Map disposes
                // the old one before storing the new one.
                if (m_map != value)
                {
                    m_map.Dispose();
                }

                m_map = value;

                // Set parent
                if (m_map != null)
                {
                    // A supplied map is attached to this view through SetParent; the axes it was
                    // built with are not changed here.
                    m_map.SetParent(this);
                }
                else
                {
                    // Get indexes of the bound axes.
                    int iXAxisIndex = 0;
                    int iYAxisIndex = 0;
                    // The axis indices default to 0, the first X and Y axes. They are taken from
                    // the aspect-ratio settings when both the zoom/pan options and the aspect
                    // ratio exist. Example: with m_iXAxisIndex 1 and m_iYAxisIndex 0, the empty
                    // replacement map binds to m_listXAxes[1] and m_listYAxes[0]. Those lists need
                    // enough entries, or the indexing throws ArgumentOutOfRangeException.
                    if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
                    {
                        iXAxisIndex = m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
                        iYAxisIndex = m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
                    }

                    // Make a new empty map.
                    m_map = new Map(this, m_listXAxes[iXAxisIndex], m_listYAxes[iYAxisIndex]);                
                }

                // Raised for every assignment, including a null that was turned into an empty
                // replacement map.
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        [Category("Chart")]
        [Description("Automatic title placement settings.")]
        public AutoLabelLocator TitlesAutoPlacement
        {
            get { return m_autoLabelLocator; }
            set
            {
                // As with AxisLayout, storing is left to a helper and the notification follows
                // unconditionally.
                _TitlesAutoPlacement_Set(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>LegendBoxes that will be displayed in View</summary>
        [Category("Chart")]
        [Description("ViewXY LegendBoxes.")]
        public List<LegendBoxXY> LegendBoxes
        {
            get { return m_listLegendBoxes; }
            set
            {
                // The stored list is the caller's instance. Null becomes an empty list before
                // notifying.
                m_listLegendBoxes = value;
                if (m_listLegendBoxes != null)
                {
                    foreach (LegendBoxXY l in m_listLegendBoxes)
                    {
                        if (l != null) l.SetParent(this);
                    }
                }
                else
                {
                    m_listLegendBoxes = new List<LegendBoxXY>();
                }
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.</summary>
        [Category("Chart")]
        [Description("Determine if graph margins or space between Segments is automatically calculated due LegendBoxes.")]
        [DefaultValue(false)]
        public bool AutoSpaceLegendBoxes
        {
            get { return m_bAutoSpaceLegendBoxes; }
            set
            {
                // The equality guard suppresses the notification when the value is unchanged.
                if (m_bAutoSpaceLegendBoxes != value)
                {
                    m_bAutoSpaceLegendBoxes = value;
                    // Unlike the other setters in this file, this one passes 1024u rather than 0u
                    // as the third argument.
                    OnPropertyChanged(this, this, 1024u, "");
                }
            }
        }

        /// <summary>Multi-threading</summary>
        [Category("Chart")]
        [Description("Use multithreading for block series types.")]
        public bool UseMultithreadingForBlockSeries
        {
            get { return m_bUseMultithreadingForBlockSeries; }
            set 
            { 
                // Notifies only on an actual change, with the same 0u argument the list setters
                // use.
                if (value != m_bUseMultithreadingForBlockSeries)
                {
                    m_bUseMultithreadingForBlockSeries = value;
                    OnPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>Data cursor.</summary>
        [Category("Chart")]
        [Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursorXY DataCursor
        {
            get { return m_dataCursor; }
            set
            {
                // _DataCursor_Set performs the assignment. Notification follows whether or not the
                // cursor changed.
                _DataCursor_Set(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Sets the four integer fields of m_stamp_OnDataCursorSet to zero and its mouse state to
        /// MOUSE_UP. Any other fields of that stamp keep their values.
        /// </summary>
        private void ResetDataCursorStamp()
        {
            m_stamp_OnDataCursorSet.m_iX = m_stamp_OnDataCursorSet.m_iY = m_stamp_OnDataCursorSet.m_iZ = m_stamp_OnDataCursorSet.m_iW = 0;
            m_stamp_OnDataCursorSet.m_mouseState = MOUSE_STATE.MOUSE_UP;
        }

        /// <summary>Defines minimum and maximum pixel positions of two different axes.</summary>
        internal class StampOnSegmentsLayout
        {
            /// <summary>
            /// Invalidate sets m_iX and m_iY to int.MaxValue and m_iZ and m_iW to int.MinValue, so
            /// the first pair acts as minimum positions and the second pair as maximum positions.
            /// </summary>
            public int m_iX;
            public int m_iY;
            public int m_iZ;
            public int m_iW;
            /// <summary>Point position in pixels that the state of stamp happened.</summary>
            public PointFloat m_mouseDown;
            /// <summary>Point position in pixels that the state of stamp happened.</summary>
            public PointFloat m_mouseUp;
            /// <summary>Axis saved on Y</summary>
            public AxisY m_axisY;
            /// <summary>Axis saved on X</summary>
            public AxisX m_axisX;
            /// <summary>Mouse state</summary>
            public MOUSE_STATE m_mouseState;
            /// <summary>Indicates if maximal time length edge check was passed. No need to do it again.</summary>
            public bool m_bMaxTimeLengthCheckPassed;

            /// <summary>
            /// Unlike Reset, this touches only the four extents and leaves the mouse points, axes,
            /// mouse state and check flag as they were. Example: after Invalidate, m_iX is
            /// 2147483647 and m_iZ is -2147483648.
            /// </summary>
            internal void Invalidate()
            {
                m_iX = m_iY = int.MaxValue;
                m_iZ = m_iW = int.MinValue;
            }

            /// <summary>
            /// Full reset: the extents and both mouse points go to zero, both axis references are
            /// cleared, and the state returns to MOUSE_UP. m_bMaxTimeLengthCheckPassed is cleared,
            /// so that check is no longer marked as passed.
            /// </summary>
            internal void Reset()
            {
                m_iX = m_iY = m_iZ = m_iW = 0;
                m_mouseDown.X = m_mouseDown.Y = m_mouseUp.X = m_mouseUp.Y = 0;
                m_axisY = null;
                m_axisX = null;
                m_mouseState = MOUSE_STATE.MOUSE_UP;
                m_bMaxTimeLengthCheckPassed = false;
            }
        }

        #region State Export Object

        /// <summary>
        /// Shared inputs and output buffer for converting an IntensityPoint grid into
        /// IntensityRenderingPoint rows. Each fill method reads the shared fields and writes only
        /// m_listIRP[i], so calls for different rows write separate arrays. The X methods set X,
        /// Value and Color. The Y methods set Y and Color.
        /// </summary>
        private sealed class StateExportObject
        {
            /// <summary>
            /// Output rows. Any fill method reallocates row i when it is null or its length differs
            /// from m_iLength. Because every method tests the same length, a second pass over a row
            /// reuses the array the first pass filled.
            /// </summary>
            public IntensityRenderingPoint[][] m_listIRP;
            /// <summary>
            /// Used by StateExportObjectLite as the row count: the row with i equal to m_iJLength -
            /// 1 gets the extra right offset.
            /// </summary>
            public int m_iJLength;
            /// <summary>
            /// Source grid indexed [i, j]. Every fill loop reads j from 0 to m_iLength - 1, so the
            /// second dimension must hold at least m_iLength entries.
            /// </summary>
            public IntensityPoint[,] m_aData;
            public double m_dXAxisMinimum;
            /// <summary>
            /// Pixels per X data unit, applied to (X - m_dXAxisMinimum).
            /// </summary>
            public double m_dMultiplyX;
            /// <summary>
            /// Pixels per Y data unit for the linear Y fills. FillLineColYDown negates it inside
            /// its formula.
            /// </summary>
            public double m_dMultiplyY;
            public int m_iLength;
            /// <summary>
            /// When true, each point's Color is copied from m_seriesIntensity.m_data[i, j]. It is
            /// tested before m_bSetFixedColorAlpha, so it wins when both flags are set.
            /// </summary>
            public bool m_bSetDataColorsAlpha;
            public IntensitySeriesBase m_seriesIntensity;
            public bool m_bSetFixedColorAlpha;
            /// <summary>
            /// Written as the Color of every point when only the fixed-color flag is set. With
            /// neither flag, Color is not written, so a point keeps its earlier color, or 0 in a
            /// newly allocated row.
            /// </summary>
            public int m_iFixedColorAlpha_ARGB;
            public AxisX m_axisXBottom;
            public ViewXY m_view;
            /// <summary>
            /// Top margin and plotting height in pixels. The linear and log Y fills both place
            /// points relative to them.
            /// </summary>
            public float m_fMarginTop;
            public AxisY m_axisY;
            public float m_fPlottingRangeY;

            /// <summary>
            /// Fills X, Value and Color for row i, leaving Y for one of the Y fills.
            /// </summary>
            internal void FillLineColXRight(int i)
            {
                if (m_listIRP[i] == null || m_listIRP[i].Length != m_iLength)
                {
                    m_listIRP[i] = new IntensityRenderingPoint[m_iLength];
                }

                for (int j = 0; j < m_iLength; j++)
                {
                    IntensityPoint data_ij = m_aData[i, j];
                    // X grows rightward from the left margin. Example: margin 50, axis minimum 0,
                    // m_dMultiplyX 2.0 and data X 10 give 50 + 20 = 70. No rounding is applied
                    // here.
                    m_listIRP[i][j].X = m_view.m_iMarginLeft + ((float)((data_ij.X - m_dXAxisMinimum) * m_dMultiplyX));
                    m_listIRP[i][j].Value = (float)data_ij.Value;
                    if (m_bSetDataColorsAlpha)
                    {
                        // The color is read from the series' own data array at the same [i, j],
                        // not from m_aData.
                        m_listIRP[i][j].Color = m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (m_bSetFixedColorAlpha)
                    {
                        m_listIRP[i][j].Color = m_iFixedColorAlpha_ARGB;
                    }
                }
            }

            /// <summary>
            /// Writes only Y and Color for row i. Larger data values land lower on screen.
            /// </summary>
            internal void FillLineColYDown(int i)
            {
                if (m_listIRP[i] == null || m_listIRP[i].Length != m_iLength)
                {
                    m_listIRP[i] = new IntensityRenderingPoint[m_iLength];
                }

                for (int j = 0; j < m_iLength; j++)
                {
                    // Negating m_dMultiplyY inside and subtracting outside adds the scaled offset
                    // to the top margin. Floor of x + 0.5 rounds to the nearest pixel. Example:
                    // top 20, minimum 0, multiplier 3, Y 5: 20 - (15 * -1) = 35, then floor(35.5)
                    // = 35.
                    m_listIRP[i][j].Y = (float)Math.Floor(m_fMarginTop - ((float)((m_aData[i, j].Y - m_axisY.m_dMinimum) * -m_dMultiplyY)) + 0.5f);
                    if (m_bSetDataColorsAlpha)
                    {
                        m_listIRP[i][j].Color = m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (m_bSetFixedColorAlpha)
                    {
                        m_listIRP[i][j].Color = m_iFixedColorAlpha_ARGB;
                    }
                }
            }

            /// <summary>
            /// Mirror of FillLineColYDown: larger data values land higher on screen, measured up
            /// from the bottom pixel row of the plotting area.
            /// </summary>
            internal void FillLineColYUp(int i)
            {
                if (m_listIRP[i] == null || m_listIRP[i].Length != m_iLength)
                {
                    m_listIRP[i] = new IntensityRenderingPoint[m_iLength];
                }

                for (int j = 0; j < m_iLength; j++)
                {
                    // The bottom pixel row is m_fMarginTop + m_fPlottingRangeY - 1. Example: top
                    // 20, range 101, minimum 0, multiplier 3, Y 5: 20 + 101 - 1 - 15 = 105, and
                    // floor(105.5) = 105.
                    m_listIRP[i][j].Y = (float)Math.Floor(m_fMarginTop + m_fPlottingRangeY - 1 - (float)((m_aData[i, j].Y - m_axisY.m_dMinimum) * m_dMultiplyY) + 0.5f);
                    if (m_bSetDataColorsAlpha)
                    {
                        m_listIRP[i][j].Color = m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (m_bSetFixedColorAlpha)
                    {
                        m_listIRP[i][j].Color = m_iFixedColorAlpha_ARGB;
                    }
                }
            }

            // YLog
            internal void FillLineColYLogDown(int i)
            {
                // The log version of FillLineColYDown. Y is placed by the axis' log values of the
                // data and of the axis limits, with no rounding.
                if (m_listIRP[i] == null || m_listIRP[i].Length != m_iLength)
                {
                    m_listIRP[i] = new IntensityRenderingPoint[m_iLength];
                }

                for (int j = 0; j < m_iLength; j++)
                {
                    double dataValue = m_aData[i, j].Y;
                    // The fraction of the log range is scaled to m_fPlottingRangeY - 1 pixels from
                    // the top. Example: log minimum 0, log maximum 2, range 101, LogValue 0.5, top
                    // 20: 20 + 0.5 * 100 / 2 = 45.
                    m_listIRP[i][j].Y = m_fMarginTop + (float)((m_axisY.LogValue(dataValue) - m_axisY.m_fLogMinimum) * (m_fPlottingRangeY - 1) / (m_axisY.m_fLogMaximum - m_axisY.m_fLogMinimum));
                    if (m_bSetDataColorsAlpha)
                    {
                        m_listIRP[i][j].Color = m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (m_bSetFixedColorAlpha)
                    {
                        m_listIRP[i][j].Color = m_iFixedColorAlpha_ARGB;
                    }
                }
            }

            /// <summary>
            /// The log version of FillLineColYUp. It keeps the same pixel span, measured up from
            /// the bottom row, also without rounding.
            /// </summary>
            internal void FillLineColYLogUp(int i)
            {
                if (m_listIRP[i] == null || m_listIRP[i].Length != m_iLength)
                {
                    m_listIRP[i] = new IntensityRenderingPoint[m_iLength];
                }

                for (int j = 0; j < m_iLength; j++)
                {
                    double dataValue = m_aData[i, j].Y;
                    // With the numbers used for FillLineColYLogDown (top 20, range 101, LogValue
                    // 0.5 over 0 to 2), this gives 20 + 100 - 25 = 95.
                    m_listIRP[i][j].Y = m_fMarginTop + m_fPlottingRangeY - 1 - (float)((m_axisY.LogValue(dataValue) - m_axisY.m_fLogMinimum) * (m_fPlottingRangeY - 1) / (m_axisY.m_fLogMaximum - m_axisY.m_fLogMinimum));
                    if (m_bSetDataColorsAlpha)
                    {
                        m_listIRP[i][j].Color = m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (m_bSetFixedColorAlpha)
                    {
                        m_listIRP[i][j].Color = m_iFixedColorAlpha_ARGB;
                    }
                }
            }
        }

        #endregion

        #region State Export Object Lite

        /// <summary>
        /// Single-pass variant: X, Y, Value and Color for row i are written in one loop, using its
        /// own left and bottom origins and the scales in state.
        /// </summary>
        private sealed class StateExportObjectLite
        {
            /// <summary>
            /// Pixel origin for Y. Each point's Y is bottom + (Y - factor) * state.m_dMultiplyY, so
            /// factor acts as the Y data value placed at bottom.
            /// </summary>
            public float bottom;
            /// <summary>
            /// Extra X pixels added to every point in the last row, i == state.m_iJLength - 1.
            /// </summary>
            public float rightOffset;
            public double factor;
            /// <summary>
            /// Pixel origin for X, used in place of state.m_view.m_iMarginLeft.
            /// </summary>
            public float left;
            public StateExportObject state;

            /// <summary>
            /// Requires compiling with unsafe code. It reads and writes through state, so its row
            /// allocation follows the same rule as the other fillers.
            /// </summary>
            internal unsafe void FillLineColXRightAndYTop(int i)
            {
                if (state.m_listIRP[i] == null || state.m_listIRP[i].Length != state.m_iLength)
                {
                    state.m_listIRP[i] = new IntensityRenderingPoint[state.m_iLength];
                }

                // Pins the row so RP can walk it by pointer. RP++ at the end of each iteration
                // keeps RP on element j.
                fixed (IntensityRenderingPoint* pRP = state.m_listIRP[i])
                {
                    IntensityRenderingPoint* RP = pRP;

                    for (int j = 0; j < state.m_iLength; j++)
                    {
                        IntensityPoint data_ij = state.m_aData[i, j];

                        // Rounded to the nearest pixel. Example: left 50, minimum 0, m_dMultiplyX
                        // 2 and X 10.2 give floor(50 + 20.4 + 0.5) = 70.
                        float fX_1 = (float)Math.Floor(left + ((float)((data_ij.X - state.m_dXAxisMinimum) * state.m_dMultiplyX)) + 0.5f);
                        // The direction depends on the sign of m_dMultiplyY. Example: bottom 300,
                        // factor 0, multiplier -2, Y 10 give floor(300 - 20 + 0.5) = 280, so
                        // larger values move up.
                        float fY_1 = (float)Math.Floor(bottom + ((float)((data_ij.Y - factor) * state.m_dMultiplyY)) + 0.5f);

                        RP->X = fX_1;
                        RP->Y = fY_1;
                        RP->Value = (float)data_ij.Value;

                        // If rightmost LIRP we apply wider offset for X to fill in the gap
                        if (i == state.m_iJLength - 1)
                        {
                            // The test is on i, not j, so the whole last row shifts by
                            // rightOffset, not just one point.
                            RP->X += rightOffset;
                        }

                        // If topmost LIRP we apply wider offset for Y to fill in the gap
                        if (j == state.m_iLength - 1)
                        {
                            // Applies to the last point, j == m_iLength - 1, of every row.
                            RP->Y += LightningChart.c_fYAxisLIRPsBottomOffset;
                        }

                        if (state.m_bSetDataColorsAlpha)
                        {
                            RP->Color = state.m_seriesIntensity.m_data[i, j].Color.ToArgb();
                        }
                        else if (state.m_bSetFixedColorAlpha)
                        {
                            RP->Color = state.m_iFixedColorAlpha_ARGB;
                        }

                        // The pointer advances even when no color was written, so the next
                        // iteration addresses element j + 1.
                        RP++;
                    }
                }
            }
        }

        #endregion

        #region State Export Object Lite X

        /// <summary>
        /// Row filler for a log X axis measured from the left margin. It writes X, Value and Color
        /// and leaves Y to a separate pass.
        /// </summary>
        private sealed class StateExportObjectLiteX
        {
            /// <summary>
            /// Subtracted from each point's log X value before scaling.
            /// </summary>
            public double s_dXAxisBottomMin;
            public float s_fMultiplyXScrolled;
            public double s_dXAxisBottomMinusMinMax;
            public StateExportObject state;

            /// <summary>
            /// The X position is the point's log-value offset times s_fMultiplyXScrolled, divided
            /// by s_dXAxisBottomMinusMinMax, added to the left margin. The result is not rounded.
            /// </summary>
            internal void Go(int i)
            {
                if (state.m_listIRP[i] == null || state.m_listIRP[i].Length != state.m_iLength)
                {
                    state.m_listIRP[i] = new IntensityRenderingPoint[state.m_iLength];
                }

                for (int j = 0; j < state.m_iLength; j++)
                {
                    IntensityPoint data_ij = state.m_aData[i, j];

                    double X = data_ij.X;

                    state.m_listIRP[i][j].Value = (float)data_ij.Value;

                    // Example: margin 50, s_dXAxisBottomMin 1, s_fMultiplyXScrolled 400,
                    // s_dXAxisBottomMinusMinMax 2 and LogValue 1.5 give 50 + 0.5 * 400 / 2 = 150.
                    state.m_listIRP[i][j].X = state.m_view.m_iMarginLeft + (float)((state.m_axisXBottom.LogValue(X) - s_dXAxisBottomMin) * s_fMultiplyXScrolled / s_dXAxisBottomMinusMinMax);

                    if (state.m_bSetDataColorsAlpha)
                    {
                        state.m_listIRP[i][j].Color = state.m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (state.m_bSetFixedColorAlpha)
                    {
                        state.m_listIRP[i][j].Color = state.m_iFixedColorAlpha_ARGB;
                    }
                }
            }
        }

        #endregion

        #region State Export Object Lite X Log Right

        /// <summary>
        /// Same log X mapping as StateExportObjectLiteX, but measured leftward from the right pixel
        /// edge.
        /// </summary>
        private sealed class StateExportObjectLiteXLogRight
        {
            public float right;
            public StateExportObjectLiteX logState;

            internal void Go(int i)
            {
                // Shares the StateExportObject held by the log-X state, so both fillers read the
                // same grid and write the same m_listIRP.
                StateExportObject state = logState.state;

                if (state.m_listIRP[i] == null || state.m_listIRP[i].Length != state.m_iLength)
                {
                    state.m_listIRP[i] = new IntensityRenderingPoint[state.m_iLength];
                }

                for (int j = 0; j < state.m_iLength; j++)
                {
                    IntensityPoint data_ij = state.m_aData[i, j];

                    double X = data_ij.X;

                    state.m_listIRP[i][j].Value = (float)data_ij.Value;

                    // Example: with the StateExportObjectLiteX numbers and right 450, LogValue 1.5
                    // gives 450 - 100 = 350, the mirror of that filler's 150.
                    state.m_listIRP[i][j].X = right - (float)((state.m_axisXBottom.LogValue(X) - logState.s_dXAxisBottomMin) * logState.s_fMultiplyXScrolled / logState.s_dXAxisBottomMinusMinMax);

                    if (state.m_bSetDataColorsAlpha)
                    {
                        state.m_listIRP[i][j].Color = state.m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (state.m_bSetFixedColorAlpha)
                    {
                        state.m_listIRP[i][j].Color = state.m_iFixedColorAlpha_ARGB;
                    }
                }
            }
        }

        #endregion

        #region State Export Object Lite X Right

        /// <summary>
        /// Linear X filler measured leftward from the right pixel edge, the mirror of
        /// FillLineColXRight.
        /// </summary>
        private sealed class StateExportObjectLiteXRight
        {
            public float right;
            public StateExportObject state;

            internal void Go(int i)
            {
                if (state.m_listIRP[i] == null || state.m_listIRP[i].Length != state.m_iLength)
                {
                    state.m_listIRP[i] = new IntensityRenderingPoint[state.m_iLength];
                }

                for (int j = 0; j < state.m_iLength; j++)
                {
                    IntensityPoint data_ij = state.m_aData[i, j];
                    // Example: right 450, minimum 0, m_dMultiplyX 2 and X 10 give 450 - 20 = 430.
                    // Larger X values move left, with no rounding.
                    state.m_listIRP[i][j].X = right - ((float)((data_ij.X - state.m_dXAxisMinimum) * state.m_dMultiplyX));
                    state.m_listIRP[i][j].Value = (float)data_ij.Value;
                    if (state.m_bSetDataColorsAlpha)
                    {
                        state.m_listIRP[i][j].Color = state.m_seriesIntensity.m_data[i, j].Color.ToArgb();
                    }
                    else if (state.m_bSetFixedColorAlpha)
                    {
                        state.m_listIRP[i][j].Color = state.m_iFixedColorAlpha_ARGB;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Handlers receive the sender and a BeforePanningXYEventArgs describing the pending pan.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);

        /// <summary>
        /// Handlers receive the sender and a BeforeZoomingXYEventArgs describing the pending zoom.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);
    }
}
