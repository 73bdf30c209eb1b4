/*
 * Builds stencil draw data from map regions and user polygons, and downloads map tile images over
 * HTTP. StencilArea collects map layer indexes and polygons, and Update turns them into triangle
 * draw data: one entry per region found in a visible map layer, plus one entry for all added
 * polygons after they are mapped through the parent series' axes. Tile works out its geographic
 * extent from its tile X, Y and zoom when it is built, then starts an asynchronous web request.
 * Its callback accepts only the reply to the current request, decodes the bitmap and raises
 * TileDataReady. Every failure goes through FailSafe, which falls back to the layer's substitute
 * image and raises the same event marked invalid. Three lock objects guard tile state: syncAsync
 * guards the request and download state, m_syncAccess guards the decoded data, and m_syncUnload
 * guards unloading of the image.
 */
using Arction.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Text;
using System.ComponentModel;
using Arction.RenderingEngine;
using System.Runtime.Serialization;

using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Maps
{
    #region Class definition
    /// <summary>
    /// Stencil area used to mask in/out areas when drawing data.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Stencil area used to mask in/out areas when drawing data.")]
    public class StencilArea : ChartNode
    {
        #region ###  Variables  ###
        /// <summary>
        /// Serialized with the object; only its property setter raises the chart event.
        /// </summary>
        internal bool m_bIgnoreHoles;

        /// <summary>
        /// Built by Update: one DrawData array per source, either one map region or the whole set
        /// of added polygons. It is kept index-aligned with m_listStencilDrawDataReverseWinding, so
        /// the two lists must always be added to and cleared together.
        /// </summary>
        [NonSerialized()]
        internal System.Collections.Generic.List<DrawData[]> m_listStencilDrawData;
        /// <summary>
        /// Same length as m_listStencilDrawData. Each flag array holds the original winding of each
        /// polygon in the matching draw data array, not the axis-adjusted winding used to build the
        /// triangles.
        /// </summary>
        [NonSerialized()]
        internal System.Collections.Generic.List<bool[]> m_listStencilDrawDataReverseWinding;

        /// <summary>IntensitySeriesStencil series that owns this object</summary>
        [NonSerialized()]
        internal IntensitySeriesStencil m_owner;
        
        /// <summary>
        /// Polygons added through AddPolygon(s), already passed through MapConverter.TestContour.
        /// They are kept in model coordinates and converted to screen points only in Update. They
        /// are not serialized, so they are empty after deserialization.
        /// </summary>
        [NonSerialized()]
        private List<PointDouble2D[]> m_listPolygonPoints;
        /// <summary>
        /// Winding flag found by TestContour for each entry of m_listPolygonPoints, at the same
        /// index.
        /// </summary>
        [NonSerialized()]
        private List<bool> m_listPolygonWinding;

        /// <summary>
        /// Indexes into the map's layer array. Update indexes the layer array with them directly,
        /// so each value must be a valid layer index. This list is serialized and survives
        /// deserialization.
        /// </summary>
        internal List<int> m_listMapLayers;
        #endregion

        #region #  Constructor  #
        /// <summary>
        /// Default constructor.
        /// Also used by deserialization.
        /// </summary>
        public StencilArea()
        {
            // Without an owner, Update returns early and builds no draw data until an owner is set
            // through CopyFrom.
            commonCTOR();
        }

        /// <summary>
        /// Builds the area for a given stencil series, which becomes its owner.
        /// </summary>
        public StencilArea(IntensitySeriesStencil owner)
            : base(owner)
        {
            // The owner is stored before the lists are created; Update reaches the chart and map
            // through this reference.
            m_owner = owner;
            // All lists must exist before any Add or Update call, or those calls would throw.
            commonCTOR();
        }
        #endregion

        #region ###  Methods  ###
        #region Member override section

        #region *** Dispose ***
        /// <summary>
        /// Free any held resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Draw data is freed only on explicit disposal; the owner link is cut in both cases.
            if (disposing)
            {
                // Must run before base.Dispose so the draw data lists can still be reached.
                FreeStencilDrawData();
            }

            // Cutting the owner link makes any later Update return early instead of touching a
            // disposed chart.
            m_owner = null;
            base.Dispose(disposing);
        }
        #endregion

        #region *** commonCTOR ***
        /// <summary>
        /// Shared by both constructors so the lists are never null after construction.
        /// </summary>
        private void commonCTOR()
        {
            // Starts with no map layers, so Update builds region draw data only after
            // AddMapLayerIndex or the MapLayers setter adds some.
            m_listMapLayers = new List<int>();
            
            //surface draw data initialized here
            m_listStencilDrawData = new List<DrawData[]>();
            // The two draw data lists are created together because they stay index-aligned.
            m_listStencilDrawDataReverseWinding = new List<bool[]>();

            // The polygon lists are likewise paired, one point array and one winding flag per
            // added polygon.
            m_listPolygonPoints = new List<PointDouble2D[]>();
            m_listPolygonWinding = new List<bool>();
        }
        #endregion

        #region OnDeserialized

        /// <summary>
        /// Reinitialize members that are not serializable.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            //surface draw data (re)initialized here
            m_listStencilDrawData = new List<DrawData[]>();
            // These fields are NonSerialized and no constructor runs during deserialization, so
            // they would be null here. m_listMapLayers is serialized and is left as restored.
            // Polygons added before serialization are not brought back.
            m_listStencilDrawDataReverseWinding = new List<bool[]>();

            m_listPolygonPoints = new List<PointDouble2D[]>();
            m_listPolygonWinding = new List<bool>();
        }
        #endregion

        #region AddMapLayerIndex

        /// <summary>
        /// Add map layer index.
        /// </summary>
        /// <param name="mapLayer">Map layer index.</param>
        public void AddMapLayerIndex(int mapLayer)
        {
            // Duplicate indexes are skipped, so adding the same layer twice yields one set of
            // region draw data.
            if (m_listMapLayers.IndexOf(mapLayer) == -1)
            {
                m_listMapLayers.Add(mapLayer);
            }
            // Rebuilds on every call, even when the index was already present.
            Update();
        }
        #endregion

        #region Update

        /// <summary>
        /// Update stencil with region polygons.
        /// Creates draw data.
        /// </summary>
        internal void Update()
        {
            //Free current data
            FreeStencilDrawData();

            // Chart and map are resolved through owner, then series, then owner chart. A break
            // anywhere in that chain leaves them null, and the method stops after freeing the old
            // data.
            LightningChart chart = null;
            Map mapArea = null;
            if ((m_owner != null) && (m_owner.m_series != null) && ExtensionsClass.IsValid(m_owner.m_series.OwnerChart, false))
            {
                chart = m_owner.m_series.OwnerChart;
                if (m_owner.m_series.OwnerChart.m_viewXY != null)
                {
                    mapArea = m_owner.m_series.OwnerChart.m_viewXY.m_map;
                }
            }

            // With no map, chart or renderer nothing is rebuilt, and the old draw data has already
            // been freed, so no stencil is drawn.
            if (mapArea == null || chart == null || chart.m_rd == null)
            {
                return;
            }

            // First pass: region polygons from the chosen map layers.
            if (mapArea.m_mapLayers != null)
            {
                MapLayer[] layers = mapArea.m_mapLayers;
                // Each stored index must be within mapArea.m_mapLayers, or the indexer throws.
                int iCount = m_listMapLayers.Count;
                for (int i = 0; i < iCount; i++)
                {
                    int iLayer = m_listMapLayers[i];
                    // Hidden layers add nothing. Showing a layer again only takes effect after
                    // another Update.
                    if (layers[iLayer].m_bVisible == true) //use only visible layers
                    {
                        if (chart.m_viewXY.m_mapItems != null)
                        {
                            // Map items are indexed by the same layer index as the layer array.
                            MapItem[] items = chart.m_viewXY.m_mapItems[iLayer];
                            if ((items != null) && (items.Length >= 1))
                            {
                                Region region;
                                int iItems = items.Length;
                                for (int iItem = 0; iItem < iItems; iItem++)
                                {
                                    // Only items that are Region instances add draw data; other
                                    // map item types are skipped.
                                    region = items[iItem] as Region;
                                    if (region != null)
                                    {
                                        if (region.m_aPolygons != null)
                                        {
                                            int iChildCount = region.m_aPolygons.Length;
                                            if (iChildCount >= 1)
                                            {
                                                // One DrawData per region polygon. A region with two
                                                // polygons (for example an outline and a hole) gives
                                                // an array of two.
                                                DrawData[] drawdata = new DrawData[iChildCount];
                                                // The renderer fills the array from the region's
                                                // polygons. This goes through OwnerChart rather than
                                                // the local chart variable.
                                                OwnerChart.m_rd.UpdateMapStencilAreaDrawData(ref region.m_aPolygons, ref drawdata);
                                                m_listStencilDrawData.Add(drawdata);
                                                // The region's own reverse winding flags are stored
                                                // next to its draw data, keeping both lists the same
                                                // length.
                                                m_listStencilDrawDataReverseWinding.Add(region.m_abReverseWinding);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }

            // Second pass: polygons added through AddPolygon(s). They are all combined into one
            // draw data array.
            if(m_listPolygonPoints.Count > 0)
            {
                AxisX AxisXTransform = null;
                AxisY AxisYTransform = null;
                // The axes come from the series that is the parent of the stencil series. Without
                // both axes no polygon draw data is built.
                if (ParentNode is IntensitySeriesStencil)
                {
                    SeriesBaseXY seriesBaseXY = (ParentNode as IntensitySeriesStencil).ParentNode as SeriesBaseXY;
                    if (seriesBaseXY != null)
                    {
                        AxisXTransform = seriesBaseXY.m_axisX;
                        AxisYTransform = seriesBaseXY.m_axisY;
                    }
                }

                if (AxisXTransform != null && AxisYTransform != null)
                {
                    float fSegmentTop = 0;
                    float fSegmentHeight = 0;
                    // The Y axis graph segment gives the vertical screen band that polygon Y
                    // values are mapped into.
                    AxisYTransform.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
                    
                    int iStencilAreaCount = m_listPolygonPoints.Count;
                    DrawData[] drawdata = new DrawData[iStencilAreaCount];
                    bool[] drawdataReverseWinding = new bool[iStencilAreaCount];
                    // Exactly one reversed axis mirrors the polygons on screen and flips their
                    // winding. Example: X reversed and Y not reversed gives true, so a polygon
                    // with winding false is built with true. Both reversed gives false, because
                    // the two mirrorings cancel out.
                    bool bReverseWindingAxes = AxisXTransform.m_bReversed ^ AxisYTransform.m_bReversed;
                    for(int ia = 0; ia < iStencilAreaCount; ia++)
                    {
                        // The polygon's own winding found by TestContour when it was added.
                        bool bReverseWinding = m_listPolygonWinding[ia];
                        PointFloat[] Points = null;
                        // Converts model points to screen points using the X axis range and the Y
                        // segment top and height found above.
                        chart.m_viewXY.CalculateHMIPolygonPointsFloat(0, m_listPolygonPoints[ia], fSegmentTop, fSegmentHeight, AxisXTransform.m_dMinimum, AxisXTransform.m_dMaximum,
                            AxisXTransform, AxisYTransform,
                            ref Points);

                        // The triangle colour is fixed to white. The winding passed in combines
                        // the polygon's winding with the axis mirroring.
                        chart.m_rd.MakeTriangleDrawData(ref drawdata[ia], Points, ColorRD.White, bReverseWinding ^ bReverseWindingAxes);
                        // The stored flag is the polygon's own winding, without the axis
                        // correction.
                        drawdataReverseWinding[ia] = bReverseWinding;
                    }
                    // The whole polygon set is one entry, aligned with one flag array of the same
                    // length.
                    m_listStencilDrawData.Add(drawdata);
                    m_listStencilDrawDataReverseWinding.Add(drawdataReverseWinding);
                }
            }
        }
        #endregion

        #region AddPolygon

        /// <summary>
        /// Add single polygon
        /// </summary>
        /// <param name="aPoints"></param>
        public void AddPolygon(PointDouble2D[] aPoints)
        {
            // Each added polygon is checked by TestContour, which writes the accepted points to
            // listPolyPoints and reports the contour's winding.
            MapConverter conv = new MapConverter( true );

            List<PointDouble2D> listPolyPoints = new List<PointDouble2D>(aPoints.Length);
            bool bContourReverseWinding = false;
            // The output list may differ from the input points. Only the output is kept.
            conv.TestContour(aPoints, listPolyPoints, out bContourReverseWinding);

            // The polygon is stored but no draw data is built. It appears only after the next
            // Update, for example one started by AddMapLayerIndex.
            m_listPolygonPoints.Add(listPolyPoints.ToArray());
            m_listPolygonWinding.Add(bContourReverseWinding);
        }

        /// <summary>
        /// Add multiple polygons
        /// </summary>
        /// <param name="aaPoints"></param>
        public void AddPolygons(PointDouble2D[][] aaPoints)
        {
            // Each polygon is added on its own, so each gets its own winding check. A null inner
            // array makes AddPolygon throw, leaving the earlier polygons already added.
            int iCount = aaPoints.Length;
            for (int i = 0; i < iCount; i++)
            {
                AddPolygon(aaPoints[i]);
            }
        }

        /// <summary>
        /// Add single polygon
        /// </summary>
        /// <param name="aPoints"></param>
        public void AddPolygon(PointFloat[] aPoints)
        {
            // Same path as the PointDouble2D overload after the points are widened to double.
            MapConverter conv = new MapConverter(true);

            List<PointDouble2D> listPolyPoints = new List<PointDouble2D>(aPoints.Length);
            bool bContourReverseWinding = false;
            
            //convert to PointDouble2D
            int iPointCount = aPoints.Length;
            // Float X and Y are copied into double points one for one, so TestContour sees the
            // same values at higher precision.
            PointDouble2D[] PointsDbl2D = new PointDouble2D[iPointCount];
            for(int i = 0; i < iPointCount; i++)
            {
                PointsDbl2D[i] = new PointDouble2D(aPoints[i].X, aPoints[i].Y);
            }

            // From here on both AddPolygon overloads store identical data.
            conv.TestContour(PointsDbl2D, listPolyPoints, out bContourReverseWinding);

            m_listPolygonPoints.Add(listPolyPoints.ToArray());
            m_listPolygonWinding.Add(bContourReverseWinding);
        }

        /// <summary>
        /// Add multiple polygons
        /// </summary>
        /// <param name="aaPoints"></param>
        public void AddPolygons(PointFloat[][] aaPoints)
        {
            int iCount = aaPoints.Length;
            for (int i = 0; i < iCount; i++)
            {
                AddPolygon(aaPoints[i]);
            }
        }

        #endregion

        #region ClearData

        /// <summary>
        /// Clears the map layer indexes of the StencilArea.
        /// </summary>
        public void ClearData()
        {
            // Only the layer indexes are cleared. Added polygons and existing draw data stay until
            // FreeStencilDrawData or the next Update.
            m_listMapLayers.Clear();
        }
        #endregion

        #region FreeData

        /// <summary>
        /// Clears the draw data.
        /// </summary>
        internal void FreeStencilDrawData()
        {
            // GPU-side draw data is disposed before the lists are cleared, so nothing is left
            // unreachable yet undisposed.
            DrawData.Dispose(m_listStencilDrawData);
            m_listStencilDrawData.Clear();
            m_listStencilDrawDataReverseWinding.Clear();
        }
        #endregion

        #region ToString
        /// <summary>
        /// Returns an empty string, so this node shows no text label, for example in a property
        /// grid.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region CopyFrom
        /// <summary>
        /// After a copy the owner is reset to the new parent. If the parent is not an
        /// IntensitySeriesStencil the owner becomes null, and Update then builds nothing.
        /// </summary>
        internal override bool CopyFrom(IChartNodeInt xParent)
        {
            bool bRes = base.CopyFrom(xParent);
            m_owner = xParent as IntensitySeriesStencil;
            return bRes;
        }
        #endregion
        #endregion endof Member override section
        #endregion

        #region ###  Interface properties accessors  ###

        #region IgnoreHoles

        /// <summary>
        /// StencilArea.IgnoreHoles.
        /// </summary>
        [Description("Ignore holes in the area.")]
        public bool IgnoreHoles
		{
			get
			{
				return m_bIgnoreHoles;
			}
			set
			{
				m_bIgnoreHoles = value;
				// Flag 16384u is passed up the node tree to tell the chart this setting changed.
				ParentChartEvent(this, this, 16384u, "");
			}
        }
        #endregion

        #region MapLayers

        /// <summary>
        /// StencilArea.MapLayers.
        /// </summary>
        [Description("Map layer indexes.")]
        public List<int> MapLayers
		{
			get
			{
				return m_listMapLayers;
			}
			set
			{
				// The list is replaced by reference and no duplicate check is made. Later changes
				// to the caller's list change this area's layers directly.
				m_listMapLayers = value;
				ParentChartEvent(this, this, 16384u, "");
			}
		}
		#endregion
		#endregion
	}
	#endregion


    #region Class definition

    /// <summary>
    /// Map tile.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Map tile.")]
    internal class Tile : IChartNode, IDisposable, IChartNodeInt, IDDContainer
    {
        #region ###  Enumerations  ###
        /// <summary>
        /// The delegate to use for handlers that receive the TileDataReady event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the TileDataReady event.")]
        public delegate void TileDataReadyHandler(object sender, EventArgsTileData e);

        /// <summary>
        /// Tile download states.
        /// </summary>
        internal enum TileStates : int
        {
            /// <summary>
            /// Download life cycle as driven by the code below. DownloadReady is set while a
            /// request is in flight and TileImageReady after a decode succeeds. DownloadAbort and
            /// DownloadAbortNoCallback mark a cancelled request. ErrorRetry is set when starting a
            /// request fails, ErrorNothingIsThere on HTTP 404, and ErrorEmptyImage on other reply
            /// failures.
            /// </summary>
            Empty = 0,
            DownloadReady = 1,
            DownloadQueued = 2,
            TileImageReady = 3,
            DownloadAbort = 4,
            DownloadAbortNoCallback = 5,
            ErrorRetry = 6,
            ErrorEmptyImage = 7,
            ErrorNothingIsThere = 8
        }
        #endregion

        #region ### class private definitions ###
        /// <summary>
        /// Guards m_Request, m_bReset and the download state changes that go with them. It is
        /// shared between request start, abort and the response callback.
        /// </summary>
        [NonSerialized()]
        private Object syncAsync = new object();

        /// <summary>
        /// State passed along with an asynchronous tile request.
        /// </summary>
        internal struct RequestState
        {
            /// <summary>
            /// The request reference travels with the async call. The callback compares it with
            /// m_Request to tell a current reply from a stale one.
            /// </summary>
            internal int m_iZoom;
            internal HttpWebRequest m_WebRequest;
        }
        #endregion

        #region ##  Variables  ##        
        /// <summary>
        /// Default tile size in pixels.
        /// </summary>
        public static int SizeWH = 512;

        /// <summary>
        /// My owner.
        /// </summary>
        private IChartNodeInt m_tileOwner;

        /// <summary>
        /// TileOwner cached as TileLayer for speed.
        /// </summary>
        [NonSerialized()]
        private TileLayer m_layer;


        /// <summary>
        /// longitude, -180.0..180.0. Also X coordinate.
        /// </summary>
        internal double m_lon;

        /// <summary>
        /// latitude, -89.999..89.999. Also Y coordinate.
        /// </summary>
        internal double m_lat;

        /// <summary>
        /// Size in pixels.
        /// </summary>
        internal SizeInt m_sizePixels;

        /// <summary>
        /// Size horizontal degrees
        /// </summary>
        internal double m_sizeDegreesHorizontal;

        /// <summary>
        /// Size vertical degrees
        /// </summary>
        internal double m_sizeDegreesVertical;        

        /// <summary>
        /// Tile X coordinate.
        /// </summary>
        [NonSerialized()]
        internal int m_tileX;

        /// <summary>
        /// Tile Y coordinate.
        /// </summary>
        [NonSerialized()]
        internal int m_tileY;

        /// <summary>
        /// Zoom level.
        /// </summary>
        [NonSerialized()]
        internal int m_tileZ;

        /// <summary>
        /// Tile data changed flag.
        /// </summary>
        [NonSerialized()]
        internal bool m_bDataReset = true;

        /// <summary>
        /// Guards replacing m_data and m_sizePixels, both in the callback and in FailSafe.
        /// </summary>
        [NonSerialized()]
        internal object m_syncAccess = new object();

        /// <summary>
        /// Index of the image loaded for this tile; -1 means no image is loaded.
        /// </summary>
        [NonSerialized()]
        internal int m_imageID = -1;

        /// <summary>
        /// TileData.
        /// </summary>
        [NonSerialized()]
        internal IBitmapData m_data;

        /// <summary>
        /// Guards unloading the tile image through the layer when DataDelete is called with
        /// locking.
        /// </summary>
        [NonSerialized()]
        internal object m_syncUnload = new object();

        /// <summary>
        /// Time stamp when the tiel arrived.
        /// </summary>
        [NonSerialized()]
        internal DateTime m_timeStampLoad;

        /// <summary>
        /// Indexing number for faster search.
        /// </summary>
        [NonSerialized()]
        internal int m_orderingIndex;

        /// <summary>
        /// Download state, written by the request starters, the callback, the abort methods and
        /// FailSafe.
        /// </summary>
        [NonSerialized()]
        internal TileStates m_tileState = TileStates.Empty;

        [NonSerialized()]
        internal TileLayer.LayerType m_layertype;

        /// <summary>
        /// The request currently in flight. It is set to null once its reply is taken or it is
        /// aborted, so a non-null value means a download may still answer.
        /// </summary>
        [NonSerialized()]
        private HttpWebRequest m_Request;
        /// <summary>
        /// Set by every abort so that a late callback for the same request is ignored. Cleared when
        /// a new request starts.
        /// </summary>
        [NonSerialized()]
        private bool m_bReset;
        /// <summary>
        /// Raised by each GetBitmap call.
        /// </summary>
        [NonSerialized()]
        private int m_iRequestGeneration;

        /// <summary>
        /// Occurs when the tile image is ready to be shown.
        /// </summary>
        [Description("Occurs when the tile image is ready to be shown.")]
        public virtual event TileDataReadyHandler TileDataReady;
        #endregion

        #region #  Constructor  #

        /// <summary>
        /// The default tile is tile 0,0 at zoom 0, so its extent covers the whole projected world.
        /// </summary>
        public Tile()
        {
            commonCTOR();
        }

        /// <summary>
        /// Field initializers do not run during deserialization, so these lock objects are created
        /// again here.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Recreated here because no constructor runs during deserialization.
            m_syncUnload = new Object();
            m_syncAccess = new Object();
        }

        /// <summary>
        /// timestamp is stored as the ordering index and timeStampLoad as the load time.
        /// </summary>
        public Tile(IChartNode tileOwner, int timestamp, DateTime timeStampLoad, int x, int y, int z, TileLayer.LayerType layertype)
        {
            m_tileOwner = tileOwner as IChartNodeInt;
            m_orderingIndex = timestamp;
            m_timeStampLoad = timeStampLoad;

            // Null when the owner is not a TileLayer. Downloading, unloading and releasing the
            // image then do nothing.
            m_layer = m_tileOwner as TileLayer;

            m_tileX = x;
            m_tileY = y;
            m_tileZ = z;
            m_layertype = layertype;

            //important when debugging/building for windows xp, .net 4.0.3 because default is ssl3
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            // Must run after the tile coordinates are set, because commonCTOR turns them into
            // longitude, latitude and size in degrees.
            commonCTOR();        
        }
        #endregion

        #region ###  Methods  ###

        #region Member override section

        #region Dispose
        /// <summary>
        /// Finalization is suppressed before cleanup; cleanup runs through the same path as derived
        /// overrides.
        /// </summary>
        public void Dispose()
        {
            // Suppressed first, so a later finalizer cannot clean up a second time.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Allocated/required resources deletion/free section
        /// </summary>
        /// <param name="disposing">true if called from Dispose(), false otherwise.</param>
        protected virtual void Dispose(bool disposing)
        {
            // FreeDrawData needs m_layer to reach the chart, so it has to run before m_layer is
            // cleared below.
            if (disposing)
            {
                //Free member resources that are always needed
                FreeDrawData();
            }

            #region Release references and allocated objects
            // Owner and layer links are cut even when not disposing, so later callbacks cannot
            // reach the layer.
            m_tileOwner = null;

            m_imageID = -1;
            m_layer = null;

            // Checked again inside the lock because the response callback may clear m_Request at
            // the same time.
            if (this.m_Request != null)
            {
                lock (syncAsync)
                {
                    if (this.m_Request != null)
                        AbortRequest();
                }
            }
            this.m_Request = null;
            #endregion
        }
        #endregion

        #region FreeDrawData
        /// <summary>
        /// Free allocated draw data (to save memory).
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        /// <summary>
        /// Internal non-interface use only.
        /// </summary>
        internal void FreeDrawData()
        {
            // Nothing to release unless an image has been loaded.
            if (m_imageID >= 0)
            {
                LightningChart lc_temp = null;
                if (m_layer != null)
                {
                    lc_temp = m_layer.OwnerChart;
                }

                if (lc_temp != null)
                {
                    // The bitmap is released through the layer's chart. Without a layer or chart
                    // the image is left as it is.
                    lc_temp.ReleaseBitmap(ref m_imageID);
                }
            }
            
        }
        #endregion

        #region ConvertToInt64
        /// <summary>
        /// Packs into a 64 bit integer
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        internal static long ConvertToInt64(int x, int y, int z)
        {
            // Packs tile coordinates as x·10^10 + y·100 + z. Example: x=2, y=3, z=4 gives
            // 20000000304. z fills the last two decimal digits and y the digits above them.
            long i64 = x * 10000000000 + (y * 100 + z);

            return i64;
        }
        #endregion

        #region MakeNumberID
        /// <summary>
        /// Packs the tile coordinates into a 64 bit integer.
        /// </summary>
        /// <returns></returns>
        internal long MakeNumberID()
        {
            // Used as the key for the layer's error set and as the source of the hash code.
            long lnumberID = ConvertToInt64(this.m_tileX, this.m_tileY, this.m_tileZ);
            return lnumberID;
        }
        #endregion

        #region GetHashCode
        /// <summary>
        /// GetHashcode
        /// </summary>
        public override int GetHashCode()
        {
            // Example: tile 2,3 at zoom 4 packs to 20000000304, and 20000000304 mod 12345 is 1599.
            // Tiles that are equal by Equals always share x, y and z, so they always get the same
            // hash.
            ulong lres = (ulong)(MakeNumberID() % 12345);
            return (int)lres;
        }
        #endregion

        #region Equals
        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        public override bool Equals(object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter is not a tile return false.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            // Return true if the fields match:
            Tile p = obj as Tile;
            // Equality also compares the layer type, while the hash ignores it. Normal and
            // satellite tiles at the same coordinates therefore collide in hash tables but stay
            // unequal.
            return (p.m_tileX == this.m_tileX) && (p.m_tileY == this.m_tileY) && (p.m_tileZ == this.m_tileZ) && (p.m_layertype == this.m_layertype);
        }
        #endregion
        #endregion

        #region Private Methods
        #region CommonCTOR
        /// <summary>
        /// Common constructor.
        /// </summary>
        private void commonCTOR()
        {

            // Every tile starts at the static default size. A decoded image later replaces this
            // with its real size.
            this.m_sizePixels = new SizeInt(Tile.SizeWH, Tile.SizeWH);

            // The north-west corner comes from the tile itself and the south-east corner from the
            // next tile diagonally. Example at zoom 0, tile 0,0: about (-180, 85.05) and (180,
            // -85.05).
            PointDouble2D northWest = Tile.TileXYToPosition(this.m_tileX, this.m_tileY, this.m_tileZ);
            PointDouble2D southEast = Tile.TileXYToPosition(this.m_tileX + 1, this.m_tileY + 1, this.m_tileZ);

            this.m_lon = northWest.X;
            this.m_lat = northWest.Y;

            // Continuing the zoom 0 example: 360 degrees wide and about 170.1 degrees tall.
            // Latitude falls as tile Y grows, so the height is north minus south.
            this.m_sizeDegreesHorizontal = (southEast.X - m_lon);
            this.m_sizeDegreesVertical = (m_lat - southEast.Y);
        }
        #endregion endof CommonCTOR

        #region Private interface section
        #region Interface Properties

        /// <summary>
        /// Get the current chart provided by subclasses.
        /// </summary>
        LightningChart IChartNodeInt.Chart
        {
            // A tile never reports a chart of its own, even when its layer has one.
            get { return null; }
        }

        /// <summary>
        /// Get the parent node or subclass.
        /// </summary>
        IChartNodeInt IChartNodeInt.Parent
        {
            // The parent is the owner passed to the constructor or set by CopyFrom.
            get { return m_tileOwner; }
        }

        #endregion endof Interface Properties

        #region Interface Methods

        /// <summary>
        /// Abort download if currently downloading and delete the tile image data
        /// </summary>
        internal void DownloadClear(bool bLocked)
        {
            //Abort if downloading
            DownloadAbort(bLocked);

            // Both calls run without locking, so the caller must keep other threads from touching
            // the image at the same time.
            DataReset(false);
            DataDelete(false);
        }

        /// <summary>
        /// Abort currently running download
        /// </summary>
        internal void DownloadAbort(bool bLocked)
        {
            // Aborts only a request that is in flight (DownloadReady). bLocked says whether to
            // take syncAsync here or whether the caller already holds it.
            if (bLocked)
            {
                lock (syncAsync)
                {
                    if (m_Request != null && m_tileState == Tile.TileStates.DownloadReady)
                    {
                        AbortRequest();
                    }
                }
            }
            else
            {
                if (m_Request != null && m_tileState == Tile.TileStates.DownloadReady)
                {
                    AbortRequest();
                }
            }
        }

        /// <summary>
        /// Mark the tile data as changed.
        /// </summary>
        internal void DataReset(bool bLocked)
        {
            // bLocked has no effect here; only the data changed flag is set.
            m_bDataReset = true;
        }

        /// <summary>
        /// Delete the tile image data.
        /// </summary>
        internal void DataDelete(bool bLocked)
        {
            // Unloads the image through the layer and marks it absent. bLocked says whether
            // m_syncUnload is taken here.
            if (bLocked)
            {
                lock (m_syncUnload)
                {
                    if (m_imageID >= 0 && m_layer != null)
                    {
                        m_layer.UnloadTileImage(m_imageID);
                        m_imageID = -1;
                    }
                }
            }
            else
            {
                if (m_imageID >= 0 && m_layer != null)
                {
                    m_layer.UnloadTileImage(m_imageID);
                    m_imageID = -1;
                }
            }
        }

        /// <summary>
        /// Fetch map tile directly using http:// connection.
        /// </summary>
        /// <param name="iGeneration">Request generation.</param>
        internal void GetBitmap(int iGeneration)
        {
            // Without a layer attached to a map there is no server or key to build a URL, so
            // nothing is requested.
            if (m_layer == null || m_layer.ParentMap == null)
            {
                return;
            }

            try
            {
                string urlTilePart = "";

                //select new server for new url request
                TileLayer.LayerType layerType = m_layer.m_layerType;
                string prefix = string.Empty;
                string serverSuffix = string.Empty;
                string coordinateSuffix = string.Empty;

                Map mapArea = m_layer.ParentMap;
                bool bWasLocked = false;
                try
                {
                    // The map is locked while the layer admits the request and moves to its next
                    // server, so concurrent tiles get consistent server numbers.
                    Monitor.Enter((Map)mapArea, ref bWasLocked);

                    // The layer can refuse the request. The finally block below still releases the
                    // map lock.
                    if (!m_layer.TryBeginRequest())
                    {
                        return;
                    }

                    // The URL is built only for the HERE provider. Any failure while building or
                    // starting the request ends in the catch below.
                    if (m_layer.m_mapProvider == MapProvider.HERE)
                    {
                        urlTilePart = HereQueryPart(layerType, prefix, serverSuffix, coordinateSuffix);
                    }

                    // Moves the layer to its next server after this URL has been formed.
                    m_layer.AdvanceServer();
                }
                finally
                {
                    if (bWasLocked == true)
                    {
                        Monitor.Exit((Map)mapArea);
                    }
                }

                // The zoom level at request time travels with the request.
                RequestState requestState = new RequestState();
                requestState.m_iZoom = m_tileZ;

                // One step per download attempt.
                m_iRequestGeneration++;

                // Replacing the request and setting its state happen as one step against the
                // callback and the abort methods.
                lock (syncAsync)
                {
                    //stop current download
                    if (m_Request != null)
                    {
                        AbortRequest();
                    }

                    //request new tile
                    m_Request = System.Net.WebRequest.Create(new System.Uri(urlTilePart)) as HttpWebRequest;
                    // A new request clears the reset flag, so its reply is accepted unless it is
                    // aborted first.
                    m_bReset = false;
                    // The callback uses this reference to tell whether its reply still belongs to
                    // the current request.
                    requestState.m_WebRequest = m_Request;
                    // Set before BeginGetResponse so that a callback arriving early sees the
                    // in-flight state.
                    m_tileState = TileStates.DownloadReady;
                    //asynchronous wait for the reply
                    m_Request.BeginGetResponse(new AsyncCallback(ReceiveDataAsync), requestState);
                }
            }
            catch (System.Exception)
            {
                //catch them all
                m_sizePixels.Width = 0;
                m_sizePixels.Height = 0;
                // Any failure leaves the tile zero-sized with its position set to double.MaxValue
                // and its state set to ErrorRetry, so it has no valid extent.
                m_lon = double.MaxValue;
                m_lat = double.MaxValue;
                m_tileState = TileStates.ErrorRetry;
            }
        }

        /// <summary>
        /// Builds the tile URL from the layer's current server number, zoom, tile X and Y and the
        /// layer's key. Satellite layers use the aerial host; every other layer type uses the base
        /// host.
        /// </summary>
        private string HereQueryPart(TileLayer.LayerType layerType, string prefix, string serverSuffix, string coordinateSuffix)
        {
            int iServer = m_layer.m_serverNumber;

            // Only Satellite chooses the aerial template; Normal and any other type get the base
            // template.
            if (layerType == TileLayer.LayerType.Satellite)
            {
                return String.Format("http://{0}.aerial.maps.cit.api.here.com/maptile/2.1/maptile/newest/satellite.day/{1}/{2}/{3}/512/png8?lg=0&app_id=YOUR_HERE_APP_ID&app_code={4}",
                    iServer, m_tileZ, m_tileX, m_tileY, m_layer.m_strHEREApiKey);
            }

            return String.Format("http://{0}.base.maps.cit.api.here.com/maptile/2.1/maptile/newest/normal.day/{1}/{2}/{3}/512/png8?lg=0&app_id=YOUR_HERE_APP_ID&app_code={4}",
                iServer, m_tileZ, m_tileX, m_tileY, m_layer.m_strHEREApiKey);
        }

        private string NextTileAddress(TileCacheWriter m_twOSM, TileLayer.LayerType layerType, string urlTilePart)
        {
            // Turns the writer's counter into a server number from 1 to 4. Example: counter 4
            // gives server 1, counter 1 gives server 2.
            int iServer = m_twOSM.m_serverNumber % 4 + 1;
            if (layerType == TileLayer.LayerType.Normal)
            {
                urlTilePart = string.Format("http://{0}.base.maps.cit.api.here.com/maptile/2.1/maptile/newest/normal.day/{1}/{2}/{3}/512/png8?lg=0&app_id=YOUR_HERE_APP_ID&app_code={4}", iServer, m_tileZ, m_tileX, m_tileY, m_layer.m_strHEREApiKey);
            }

            else if (layerType == TileLayer.LayerType.Satellite)
            {
                urlTilePart = string.Format("http://{0}.aerial.maps.cit.api.here.com/maptile/2.1/maptile/newest/satellite.day/{1}/{2}/{3}/512/png8?lg=0&app_id=YOUR_HERE_APP_ID&app_code={4}", iServer, m_tileZ, m_tileX, m_tileY, m_layer.m_strHEREApiKey);
            }

            return urlTilePart;
        }

        /// <summary>
        /// Same download flow as GetBitmap, but the server comes from a TileCacheWriter and the
        /// layer type is passed in. Layer types other than Normal and Satellite leave the URL
        /// empty.
        /// </summary>
        internal void GetBitmapProxy(TileCacheWriter m_twOSM, int iGeneration, TileLayer.LayerType layerType)
        {
            try
            {
                //select new server for new url request
                string urlTilePart = "";

                TileCacheWriter tcw_temp = m_twOSM;
                bool bWasLocked = false;
                try
                {
                    // The writer is locked while the URL is formed and its server counter moves
                    // forward, so concurrent tiles take distinct servers.
                    Monitor.Enter((TileCacheWriter)tcw_temp, ref bWasLocked);

                    urlTilePart = NextTileAddress(m_twOSM, layerType, urlTilePart);

                    // The counter wraps from 5 back to 1. Example: counter 4 forms a URL for
                    // server 1, then moves to 5 and is reset to 1, so the next URL uses server 2.
                    m_twOSM.m_serverNumber++;
                    if (m_twOSM.m_serverNumber > 4)
                    {
                        m_twOSM.m_serverNumber = 1;
                    }
                }
                finally
                {
                    if (bWasLocked == true)
                    {
                        Monitor.Exit((TileCacheWriter)tcw_temp);
                    }
                }

                // Only the zoom and the request reference are passed to the callback.
                RequestState requestState = new RequestState();
                requestState.m_iZoom = m_tileZ;

                //Start downloading the tile
                lock (syncAsync)
                {
                    // A previous request for this tile is aborted first, and its reply is then
                    // dropped as stale.
                    if (m_Request != null)
                    {
                        AbortRequest();
                    }
                    m_Request = System.Net.WebRequest.Create(new System.Uri(urlTilePart)) as HttpWebRequest;
                    m_bReset = false;
                    requestState.m_WebRequest = m_Request;
                    m_tileState = TileStates.DownloadReady;
                    m_Request.BeginGetResponse(new AsyncCallback(ReceiveDataAsync), requestState);
                }

            }
            catch (System.Exception)//handle anything
            {
                m_sizePixels.Width = 0;
                m_sizePixels.Height = 0;
                m_lon = double.MaxValue;
                m_lat = double.MaxValue;
                m_tileState = TileStates.ErrorRetry;
            }
        }

        /// <summary>
        /// Computes tile coordinates string based on the tile coordinates.
        /// </summary>
        /// <param name="tileX">Tile X index.</param>
        /// <param name="tileY">Tile Y index.</param>
        /// <param name="tileZoom">Zoom level.</param>
        /// <returns>Quadtile-style coordinate string.</returns>
        internal static string TilesToQuadTileString(int tileX, int tileY, int tileZoom)
        {
            //iterate bit places to build the string, growing by one char per iteration
            StringBuilder replyStr = new StringBuilder(tileZoom);
            // One character per zoom level, from the most significant bit down. Each digit is 0 to
            // 3: +1 for a set X bit, +2 for a set Y bit. Example: x=3, y=5, zoom 3 gives "213".
            for (int i = tileZoom; i > 0; i--)
            {
                // Tests bit i-1 of both coordinates, starting at the highest bit.
                int mask = 1 << (i - 1);
                char c = '0';
                //x bit = 1
                if ((tileX & mask) != 0)
                {
                    // An X bit adds 1 to the digit.
                    c += (char)1;
                }
                //y bit = 2
                if ((tileY & mask) != 0)
                {
                    // A Y bit adds 2, so X and Y bits both set give '3'.
                    c += (char)1;
                    c += (char)1;
                }
                // A zoom of 0 or less adds no characters and returns an empty string.
                replyStr.Append(c);
            }
            return replyStr.ToString();
        }

        /// <summary>
        /// Runs on a thread-pool thread when the web reply arrives. It checks the reply is current,
        /// decodes the image, updates the tile state, and raises TileDataReady, or calls FailSafe
        /// on failure.
        /// </summary>
        private void ReceiveDataAsync(System.IAsyncResult asynchronousResult)
        {
            HttpWebResponse response = null;
            try
            {
                WebResponse webResponse = null;

                //Only accept the reply of the current request
                lock (syncAsync)
                {
                    // A reply is stale when the tile has no request, was reset, now holds a
                    // different request, or is in an abort state. Stale replies are ended and
                    // closed, but they do not update the image.
                    RequestState requestState = (RequestState)asynchronousResult.AsyncState;
                    if (m_Request == null || m_bReset == true || requestState.m_WebRequest != m_Request || m_tileState == TileStates.DownloadAbortNoCallback || m_tileState == TileStates.DownloadAbort)
                    {
                        // The dropped request is still ended so that its response is closed.
                        if (requestState.m_WebRequest != null)
                        {
                            // Ending a dropped request frees its connection; errors are ignored
                            // because the reply is being thrown away.
                            try { requestState.m_WebRequest.EndGetResponse(asynchronousResult).Close(); }
                            catch (Exception) { }
                        }
                        // Only a reply of the current request may change the shared tile state.
                        if (requestState.m_WebRequest == m_Request)
                        {
                            // Only the tile's own current request, when aborted, clears the image.
                            // Replies from replaced requests do not touch the newer request's
                            // state.
                            m_tileState = TileStates.DownloadAbortNoCallback;
                            DataReset(true);
                            DataDelete(true);
                        }
                        return;
                    }
                    // The reply is taken under the lock, and m_Request is cleared so later aborts
                    // no longer act on a finished request.
                    webResponse = m_Request.EndGetResponse(asynchronousResult);
                    m_Request = null;
                }

                response = webResponse as HttpWebResponse;
                // The lambda closes whatever response holds when it runs.
                Action closeResponse = () => response.Close();

                //Tile download was not aborted
                System.IO.Stream stream = null;
                if (response != null)
                {
                    System.Net.HttpStatusCode statuscode = response.StatusCode;
                    // Only status 200 yields a stream to decode; every other status closes the
                    // reply and goes to FailSafe.
                    if (statuscode == System.Net.HttpStatusCode.OK)
                    {
                        stream = response.GetResponseStream();
                    }
                    else if (statuscode == System.Net.HttpStatusCode.NotFound)
                    {
                        // 404 is the only status marked ErrorNothingIsThere; the other failures
                        // become ErrorEmptyImage.
                        m_tileState = TileStates.ErrorNothingIsThere;
                        closeResponse();
                        FailSafe();
                        return;
                    }
                    else if (statuscode == System.Net.HttpStatusCode.RequestTimeout)
                    {
                        m_tileState = TileStates.ErrorEmptyImage;
                        closeResponse();
                        FailSafe();
                        return;
                    }
                    else if (statuscode == System.Net.HttpStatusCode.Accepted)
                    {
                        // m_Request is already null here, so this call only sets m_bReset and a
                        // short-lived abort state, which is then overwritten with ErrorEmptyImage.
                        DownloadAbort();
                        m_tileState = TileStates.ErrorEmptyImage;
                        closeResponse();
                        FailSafe();
                        return;
                    }
                    else
                    {
                        m_tileState = TileStates.ErrorEmptyImage;
                        closeResponse();
                        FailSafe();
                        return;
                    }
                }
                else
                {
                    // A reply that is not an HTTP reply falls back at once.
                    FailSafe();
                    return;
                }

                // Cleared before decoding, so a decode that throws leaves no old image behind.
                m_data = null;
                if (stream != null)
                {
                    //decodes the bitmap
                    m_data = new BitmapDataWinForms(stream);

                    // Size and data flags change under m_syncAccess, so readers never see a new
                    // image with the old size.
                    lock (m_syncAccess)
                    {
                        DataReset(false);
                        Arction.RenderingDefinitions.SizeFloat  data_size = m_data.GetSize();
                        // Pixel size comes from the decoded image, truncated to whole pixels.
                        m_sizePixels = new SizeInt((int)data_size.Width, (int)data_size.Height);
                        {
                            closeResponse();
                            response = null;
                            stream.Close();
                            stream = null;
                        }
                        // Marks the data changed again after the stream is closed, so the new
                        // image is picked up.
                        m_bDataReset = true;
                    }
                    // The state becomes ready only after decoding and cleanup have finished.
                    m_tileState = TileStates.TileImageReady;
                }
                else
                {
                    m_tileState = TileStates.ErrorEmptyImage;
                    DataReset(true);
                }

                if (m_data == null)
                {
                    m_tileState = TileStates.ErrorEmptyImage;
                    FailSafe();
                }
                else
                {
                    // The event is raised on the callback thread with m_bValid true.
                    if (TileDataReady != null)
                    {
                        EventArgsTileData tdr = new EventArgsTileData();
                        tdr.m_bValid = true;
                        tdr.m_inTile = this;
                        TileDataReady(this, tdr);
                    }
                }
            }
            catch (WebException xdd)
            {
                // Web errors set the empty-image state first. They are reported to the layer only
                // when this tile is already in the layer's error set.
                m_tileState = TileStates.ErrorEmptyImage;

                if (xdd.Response is HttpWebResponse)
                {
                    response = xdd.Response as HttpWebResponse;
                    bool tileHasError = false;
                    if (m_layer != null)
                    {
                        // The layer's error set is locked while it is searched for this tile's
                        // packed ID from ConvertToInt64.
                        lock (m_layer.m_osmHasError)
                        {
                            tileHasError = m_layer.m_osmHasError.Contains(ConvertToInt64(m_tileX, m_tileY, m_tileZ));
                        }
                        if (tileHasError == true)
                        {
                            // Errors are reported only for tiles of the layer's current type, so
                            // replies for a layer type no longer shown are not reported.
                            if (m_layertype == m_layer.m_layerType)
                            {
                                System.Net.HttpStatusCode statuscodeerr = response.StatusCode;
                                m_layer.OnWebError(statuscodeerr);
                            }
                        }
                    }
                }


                //Close stream
                if (response != null)
                {
                    response.Close();
                    response = null;
                }


                // The request is cleared outside syncAsync, before falling back.
                m_Request = null;
                FailSafe();
            }
            catch (System.Exception)//any exceptions will just cause the bitmap to be missing
            {
                //Close stream
                if (response != null)
                {
                    response.Close();
                    response = null;
                }

                // Any other failure, including a decode error, leaves the tile empty and falls
                // back.
                m_tileState = TileStates.ErrorEmptyImage;
                m_Request = null;
                FailSafe();
            }
        }

        /// <summary>
        /// Shared failure path: it marks the data changed, puts in the layer's substitute image if
        /// one exists, and raises TileDataReady with m_bValid false. It swallows every exception so
        /// the callback thread never throws.
        /// </summary>
        private void FailSafe()
        {
            try
            {
                // Passing true to DataReset is the same as false, because that method ignores its
                // argument.
                DataReset(true);

                //try to restore tile image from the layer's substitute image
                if (m_layer != null)
                {
                    lock (m_syncAccess)
                    {
                        // With a substitute image the tile takes on its data and size. Without
                        // one, m_data stays as it was.
                        if (m_layer.m_vtwTransferSuccessor != null)
                        {
                            DataReset(false);
                            m_data = m_layer.m_vtwTransferSuccessor;
                            Arction.RenderingDefinitions.SizeFloat  data_size = m_data.GetSize();
                            m_sizePixels.Width = (int)data_size.Width;
                            m_sizePixels.Height = (int)data_size.Height;
                            // The loaded image index is dropped while m_syncAccess is held, taking
                            // m_syncUnload inside it; that lock order must stay the same
                            // elsewhere.
                            DataDelete(true);
                        }
                    }
                }

                // The handler is copied to a local first, so a subscriber leaving between the
                // check and the call cannot cause a null call.
                TileDataReadyHandler handler = TileDataReady;
                if (handler != null)
                {
                    EventArgsTileData tdr = new EventArgsTileData();
                    tdr.m_bValid = false;
                    tdr.m_inTile = this;
                    handler(this, tdr);
                }
            }
            catch (WebException)
            {

            }
            catch (System.Exception)
            {

            }
        }
        #endregion

        #region Public Static Methods

        #region TillesPerDegree

        /// <summary>
        /// Computes how many longitude/X degrees a single tile spans at a given zoom level.
        /// </summary>
        /// <param name="zoom">Zoom level.</param>
        internal static double TilesPerDegree(int zoom)
        {
            // Despite the name, this returns degrees per tile horizontally: 360 divided by 2^zoom.
            // Example: zoom 2 gives 90.
            double result = 360.0 / (1 << zoom);
            return result;
        }
        #endregion

        #region TilesPerDegreeLat

        /// <summary>
        /// Computes how many latitude/Y degrees a single tile spans at a given zoom level.
        /// </summary>
        /// <param name="zoom">Zoom level.</param>
        internal static double TilesPerDegreeLat(int zoom)
        {
            // Degrees per tile vertically as a linear split of 180: zoom 2 gives 45. It does not
            // follow Mercator spacing.
            double result = 180.0 / (1 << zoom);
            return result;
        }
        #endregion

        #region PositionToTileXY
        /// <summary>
        /// Computes tile coordinates, given geographical coordinates.
        /// </summary>
        /// <param name="longitude">X or longitude.</param>
        /// <param name="latitude">Y or latitude.</param>
        /// <param name="zoom">Zoom level.</param>
        internal static PointInt PositionToTileXY(double longitude, double latitude, int zoom)
        {
            // Web Mercator projection from degrees to tile indexes at the given zoom.
            PointInt result;
            result = new PointInt();
            //Number of tiles per diameter and radius
            double n = 1 << zoom;

            //
            // from: http://wiki.openstreetmap.org/wiki/Slippy_map_tilenames#C.23
            //

            double latRad = (latitude * Math.PI) / 180;
            // Longitude maps linearly into 2^zoom columns. Example: longitude 0 at zoom 1 gives
            // (180/360)·2 = column 1.
            result.X = (int)(((longitude + 180.0) / 360.0) * n);
            // Latitude uses the Mercator formula. Example: latitude 0 at zoom 1 gives tan 0 + sec
            // 0 = 1, whose log is 0, so (1 - 0)·2/2 = row 1.
            result.Y = (int)((1.0 - Math.Log(Math.Tan(latRad) + (1.0 / Math.Cos(latRad))) / Math.PI) * n / 2.0);

            // Positions west of -180 or north of the projection limit are clamped to 0.
            if (result.X < 0)
            {
                result.X = 0;
            }
            if (result.Y < 0)
            {
                result.Y = 0;
            }

            // Upper bound is n, the tile count per axis.
            if (n < result.X)
            {
                result.X = (int)n;
            }
            if (n < result.Y || Double.IsNaN((double)result.Y))
            {
                result.Y = (int)n;
            }

            return (result);
        }
        #endregion

        #region TileXYToPosition
        /// <summary>
        /// Computes geographical coordinates for tile's upper top left corner,
        /// given tile coordinates.
        /// </summary>
        /// <param name="tileX">Tile X coordinate / longitude.</param>
        /// <param name="tileY">Tile Y coordinate / latitude.</param>
        /// <param name="tileZoom">Zoom level.</param>
        /// <returns>Longitude, Latitude coordinates.</returns>
        internal static PointDouble2D TileXYToPosition(int tileX, int tileY, int tileZoom)
        {
            // Inverse of PositionToTileXY: it gives the north-west corner of the tile in degrees.
            double n = 1 << tileZoom;

            //
            // from: http://wiki.openstreetmap.org/wiki/Slippy_map_tilenames#C.23
            //
            PointDouble2D result;
            result = new PointDouble2D();
            // Example: row 0 at zoom 0 gives π, and atan(sinh π) in degrees is about 85.05. Row n
            // gives -π and about -85.05.
            double unit = Math.PI * (1 - 2 * tileY / n);
            // Example: column 1 at zoom 1 gives 1/2·360 - 180 = 0 degrees.
            result.X = (double)tileX / n * 360.0 - 180.0;
            //Mercator projection result in degrees
            result.Y = 180.0 * Math.Atan(Math.Sinh(unit)) / Math.PI;

            return result;
        }
        #endregion

        #region TotalTilesInZoomLevel

        /// <summary>
        /// Total tiles in single zoom level. Always a value of power of two.
        /// </summary>
        /// <param name="z">Zoom level.</param>
        internal static int TotalTilesInZoomLevel(int z)
        {
            // Tiles per axis, not tiles in total. Example: zoom 3 gives 8 columns and 8 rows.
            return (1 << z);
        }
        #endregion

        #region IChartNodeInt
        /// <summary>
        /// IChartNode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sender2"></param>
        /// <param name="iMask"></param>
        /// <param name="tag"></param>
        void IChartNodeInt.ParentChartEvent(object sender, object sender2, uint iMask, string tag)
        {
            // Chart events are passed up to the owner. A tile without an owner drops them.
            if ((m_tileOwner != null))
            {
                m_tileOwner.ParentChartEvent(sender, sender2, iMask, tag);
            }
        }

        /// <summary>
        /// CopyFrom
        /// </summary>
        /// <param name="xParent"></param>
        /// <returns></returns>
        bool IChartNodeInt.CopyFrom(IChartNodeInt xParent)
        {
            // Re-parenting is accepted only from a TileLayer other than the current owner. It
            // copies the shared node settings and caches the layer again.
            if (xParent is TileLayer)
            {
                if (m_tileOwner != xParent)
                {
                    ChartNode.CommonCopyFrom(this, xParent);
                    m_tileOwner = xParent;
                    m_layer = m_tileOwner as TileLayer;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region ToString
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string, so tiles show no text label.
            return "";
        }
        #endregion

        #region DownloadAbort
        /// <summary>
        /// DownloadAbort
        /// </summary>
        internal bool DownloadAbort()
        {
            // An in-flight request is aborted under syncAsync unless the tile is ready or already
            // aborting, and true is returned.
            lock (syncAsync)//pervasive async download
            {
                if (m_Request != null)
                {
                    if (m_tileState != TileStates.TileImageReady)
                    {
                        if (m_tileState != TileStates.DownloadAbortNoCallback)
                        {
                            if (m_tileState != TileStates.DownloadAbort)
                            {
                                AbortRequest();
                                return true;
                            }
                        }
                    }
                }
            }

            // With no abortable request, a tile that is neither ready nor empty-errored is still
            // marked aborted, and true is returned.
            if ((m_tileState != TileStates.TileImageReady) && (m_tileState != TileStates.ErrorEmptyImage))
            {
                m_tileState = TileStates.DownloadAbortNoCallback;
                m_bReset = true;
                return true;
            }

            // Ready or empty-errored tiles are marked aborted too, but false reports that there
            // was nothing to stop.
            m_tileState = TileStates.DownloadAbortNoCallback;
            m_bReset = true;
            return false;
        }

        /// <summary>
        /// Abort the running web request.
        /// </summary>
        internal void AbortRequest()
        {
            // The caller must hold syncAsync and m_Request must be set, since it is used without a
            // check.
            m_tileState = TileStates.DownloadAbort;

            // Aborting completes the pending async call. The callback then sees m_bReset or the
            // abort state and drops the reply.
            m_Request.Abort();

            m_bReset = true;

            m_tileState = TileStates.DownloadAbortNoCallback;

            // The request is cleared last, so the abort state and reset flag are already set when
            // m_Request becomes null.
            m_Request = null;
        }
        #endregion

        #endregion endof Interface Methods
        #endregion endof Private interface section

        #endregion
        #endregion

        #region ###  Interface Properties Accessor  ###
        #region Longitude

        /// <summary>
        /// Tile.Longitude.
        /// </summary>
        public double Longitude
        {
            // North-west corner longitude from commonCTOR, or double.MaxValue after a failed
            // request start.
            get
            {
                return m_lon;
            }
        }
        #endregion

        #region Latitude

        /// <summary>
        /// Tile.Latitude.
        /// </summary>
        public double Latitude
        {
            get
            {
                return m_lat;
            }
        }
        #endregion

        #region SizePixels

        /// <summary>
        /// Tile.Size.
        /// </summary>
        public SizeInt SizePixels
        {
            // Starts at the default tile size, becomes the decoded or substitute image size, and
            // is 0×0 after a failed request start.
            get
            {
                return m_sizePixels;
            }
        }
        #endregion
        #endregion
    }
    #endregion
}
