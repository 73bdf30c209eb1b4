/*
 * Builds and maintains a 3D chart view. The constructor runs Create, which builds a primary and a
 * secondary axis for X, Y and Z, then bar-view and orientation-arrow options, the six box walls,
 * the legend, zoom/pan options and a frame box shared with the rotation handler, and calls
 * InitializeView last. The private SetValue_ setters replace these components. The axis setters
 * dispose a replaced axis, rebuild a default when given null, invalidate each series' axis-value
 * cache and recompute the view bounds. GetAxesLimitsForBoundingRect3D gathers corner points from
 * visible axes, walls, the frame box and, unless drawing is clipped to the axes range, from series
 * and models. Dispose tears all of this down and then nulls the fields.
 */
using System;

using System.Collections.Generic;

using System.Windows.Forms;

using System.ComponentModel;



using System.Collections.Concurrent;



using Arction.WinForms.Charting;

using Arction.WinForms.Charting.Views;

using Arction.WinForms.Charting.Views.View3D;

using Arction.WinForms.Charting.Axes;

using Arction.WinForms.Charting.Annotations;

using Arction.WinForms.Charting.DataCursor;

using Arction.WinForms.Charting.Series3D;

using Arction.WinForms.Charting.TypeConverters;

using Arction.WinForms.Charting.Markers;



using Arction.RenderingDefinitions;

using Arction.RenderingEngine;

using Arction.Licensing;

using SharpDX;



namespace Arction.WinForms.Charting.Views.View3D

{
    /// <summary>

    /// 3D view class.

    /// </summary>

    [Serializable]

    [TypeConverter(typeof(GeneralTypeConverter))]

    [Description("3D view class.")]

    public partial class View3D : View3DBase

    {

        #region Initialize & Declare



        #region Declare

        private int m_listPreviousSeriesCount;



        /// <summary>
        /// Holds one primary and one secondary axis per dimension. Create assigns all six, and each
        /// axis setter rebuilds a default when handed null, so these stay non-null from
        /// construction until Dispose clears them.
        /// </summary>
        internal AxisX3D m_XAxisPrimary3D;

        internal AxisX3D m_XAxisSecondary3D;

        internal AxisY3D m_YAxisPrimary3D;

        internal AxisY3D m_YAxisSecondary3D;

        internal AxisZ3D m_ZAxisPrimary3D;

        internal AxisZ3D m_ZAxisSecondary3D;



        /// <summary>
        /// Holds one wall per box face, typed by the plane it lies in: YZ for left and right, XY
        /// for back and front, XZ for top and bottom. The wall setters below stamp each wall with
        /// its WallType and an outward unit normal along the matching axis.
        /// </summary>
        internal WallYZ m_wallLeft;

        internal WallYZ m_wallRight;

        internal WallXY m_wallBack;

        internal WallXY m_wallFront;

        internal WallXZ m_wallTop;

        internal WallXZ m_wallBottom;



        internal bool m_bUseFlatShading;

        /// <summary>
        /// When true, GetAxesLimitsForBoundingRect3D skips the points of series, rectangles,
        /// polygons, mesh models and volume models. Only the base points, visible axes, visible
        /// walls and the frame box then shape the bounding volume.
        /// </summary>
        internal bool m_bClipDrawingOnAxesRange;



        /// <summary>
        /// These four option objects are built in Create and replaced through their SetValue_
        /// setters. Dispose disposes each one that is non-null and then nulls the field.
        /// </summary>
        internal OrientationArrowsOptions3D m_orientationArrowsOptions;

        internal BarViewOptions3D m_barViewOptions;

        internal LegendBox3D m_legendBox3D;

        internal ZoomPanOptions3D m_zoomPanOptions;



        /// <summary>
        /// This field and the other [NonSerialized] fields below hold per-session mouse, drag,
        /// zoom-box and picking state, so they are left out when the view is serialized.
        /// </summary>
        [NonSerialized]

        private int m_mouseDownX;

        [NonSerialized]

        private int m_mouseDownY;

        [NonSerialized]

        private int m_mousePrevX;

        [NonSerialized]

        private int m_mousePrevY;

        [NonSerialized]

        private int m_zoomRectStartX;

        [NonSerialized]

        private int m_zoomRectStartY;

        [NonSerialized]

        private int m_zoomRectEndX;

        [NonSerialized]

        private int m_zoomRectEndY;

        [NonSerialized]

        private int m_mouseWheelAccumulated;



        /// <summary>
        /// These four range fields carry no [NonSerialized] attribute, unlike the mouse fields
        /// around them, so they are serialized with the view.
        /// </summary>
        internal double m_rangePanOrZoomStartAMin;

        internal double m_rangePanOrZoomStartAMax;

        internal double m_rangePanOrZoomStartBMin;

        internal double m_rangePanOrZoomStartBMax;



        [NonSerialized]

        internal DrawData m_zoomRectDrawData;

        [NonSerialized]

        internal DrawData m_zoomRectFillDrawData;

        [NonSerialized]

        internal ZoomBoxStyle m_zoomBoxStyle;

        [NonSerialized]

        private Vector3 m_zoomBoxStart3D;

        [NonSerialized]

        private Vector3 m_zoomBoxEnd3D;

        [NonSerialized]

        private Ray m_pickRay;

        [NonSerialized]

        private Vector3 m_pickPoint;

        [NonSerialized]

        private UserInteractiveDeviceButtonAction3D m_buttonAction;

        [NonSerialized]

        private PointDouble3D m_dragStartAxisValues;

        [NonSerialized]

        private Plane m_dragPlane;

        [NonSerialized]

        private Ray m_dragRay;

        [NonSerialized]

        private float m_dragDistance;

        [NonSerialized]

        private Vector3 m_dragOffset;

        /// <summary>
        /// Built in Create_FrameBox around the same FrameBox instance stored in m_frameBoxInt.
        /// Dispose disposes it and then clears the reference.
        /// </summary>
        [NonSerialized]

        private MouseHandler_Rotate m_rotateHandler;

        [NonSerialized]

        private View3D.CameraViewChangedHandler m_cameraViewChanged;

        [NonSerialized]

        private View3D.DimensionsChangedHandler m_dimensionsChanged;

        [NonSerialized]

        internal PointDouble3D m_panStartMin;

        [NonSerialized]

        internal PointDouble3D m_panStartMax;

        [NonSerialized]

        private List<SortedRenderItem> m_renderItems;



        /// <summary>
        /// This field is disposed near the end of the disposing branch and set to null in every
        /// Dispose call.
        /// </summary>
        internal DataCursor3D m_dataCursor;



        /// <summary>
        /// Dispose disposes this list together with its items and then sets it to null.
        /// </summary>
        [NonSerialized]

        internal List<WallBase> m_wallsToDraw = new List<WallBase>();

        /// <summary>
        /// Each Create_Wall method appends the wall it builds. After Create the list holds the six
        /// default walls in bottom, top, left, right, back, front order. The wall setters further
        /// down do not add to it.
        /// </summary>
        [NonSerialized]

        internal List<WallBase> m_allWalls = new List<WallBase>();



        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;



        [NonSerialized]

        private PointDouble3D m_lastDragAxisValues = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);



        /// <summary>
        /// Create_FrameBox replaces this initial instance. Its m_boxStyle decides whether
        /// GetAxesLimitsForBoundingRect3D adds the scene box corners.
        /// </summary>
        private FrameBox m_frameBoxInt = new FrameBox();



        /// <summary>
        /// These are the view's content collections. Dispose, GetAxesLimitsForBoundingRect3D and
        /// GetUserInteractiveObjects walk them, and each of those checks for a null list first.
        /// </summary>
        internal List<SurfaceMeshSeries3D> m_listSurfaceMeshSeries3D = new List<SurfaceMeshSeries3D>();

        internal List<SurfaceGridSeries3D> m_listSurfaceGridSeries3D = new List<SurfaceGridSeries3D>();

        internal List<WaterfallSeries3D> m_listWaterfallSeries3D = new List<WaterfallSeries3D>();

        internal List<PointLineSeries3D> m_listPointLineSeries3D = new List<PointLineSeries3D>();

        internal List<BarSeries3D> m_listBarSeries3D = new List<BarSeries3D>();

        internal List<MeshModel> m_listMeshModels = new List<MeshModel>();

        internal List<Rectangle3D> m_listRectangles = new List<Rectangle3D>();

        internal List<Annotation3D> m_listAnnotations = new List<Annotation3D>();

        internal List<Polygon3D> m_listPolygons = new List<Polygon3D>();

        internal List<VolumeModel> m_listVolumeModels = new List<VolumeModel>();



        #endregion



        #region Construction

        /// <summary>

        /// Constructor without owner.

        /// </summary>

        public View3D()

          : this(null)

        {

        }



        /// <summary>

        /// Constructor

        /// </summary>

        /// <param name="owner">Charting control</param>

        public View3D(LightningChart owner)

          : base(owner)

        {

            this.Create();

        }



        /// <summary>
        /// Populates every component field before the constructor returns. The order matters in two
        /// places. Create_WallFront reads m_wallBack, so the back wall must exist first.
        /// InitializeView is called only after all components are assigned.
        /// </summary>
        private void Create()

        {

            // Builds the axes first, as each primary and secondary pair, for X, then Y, then Z.
            this.Create_XAxisPrimary3D();

            this.Create_XAxisSecondary3D();



            this.Create_YAxisPrimary3D();

            this.Create_YAxisSecondary3D();



            this.Create_ZAxisPrimary3D();

            this.Create_ZAxisSecondary3D();



            this.Create_BarViewOptions3D();

            this.Create_OrientationArrowsOptions();



            // Builds the walls in this order, which also becomes the order of m_allWalls. Moving
            // Create_WallFront above Create_WallBack would dereference a null m_wallBack.
            this.Create_WallBottom();

            this.Create_WallTop();

            this.Create_WallLeft();

            this.Create_WallRight();

            this.Create_WallBack();

            this.Create_WallFront();



            this.Create_LegendBox3D();



            this.Create_ZoomPanOptions3D();

            // The frame box must be created before the rotation handler can wrap it. Both are
            // built inside Create_FrameBox.
            this.Create_FrameBox();

            // Runs last, after every field above has been assigned.
            this.InitializeView();

        }



        /// <summary>

        /// Creates default primary X-Axis.

        /// </summary>

        private void Create_XAxisPrimary3D()

        {

            // The second constructor argument is true for all three primary axes and false in each
            // secondary-axis creator.
            m_XAxisPrimary3D = new AxisX3D(this, true);

            // Default title text is set only when the new axis has a title object; otherwise this
            // step is skipped.
            if (m_XAxisPrimary3D.m_title != null)

            {

                m_XAxisPrimary3D.m_title.m_strTitleText = "X Axis";

            }

            // The primary X axis sits on the bottom front edge, lies in the XY plane, is aligned
            // outside and is visible by default.
            m_XAxisPrimary3D.m_location = AxisXLocation3D.BottomFront;

            m_XAxisPrimary3D.m_orientationPlane = PlaneXAxis3D.XY;

            m_XAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;

            m_XAxisPrimary3D.m_bVisible = true;

        }



        private void Create_XAxisSecondary3D()

        {

            // Secondary axes are created hidden. Only their location and visibility are set here,
            // so orientation plane and alignment keep whatever values the AxisX3D constructor
            // gives them.
            m_XAxisSecondary3D = new AxisX3D(this, false);

            if (m_XAxisSecondary3D.m_title != null)

            {

                m_XAxisSecondary3D.m_title.m_strTitleText = "X Axis Top";

            }

            m_XAxisSecondary3D.m_location = AxisXLocation3D.BottomBack;

            m_XAxisSecondary3D.m_bVisible = false;

        }



        private void Create_YAxisPrimary3D()

        {

            // The primary Y axis runs up the front left edge and is visible. Its orientation plane
            // and alignment are not set here.
            m_YAxisPrimary3D = new AxisY3D(this, true);

            if (m_YAxisPrimary3D.m_title != null)

            {

                m_YAxisPrimary3D.m_title.m_strTitleText = "Y Axis";

            }

            m_YAxisPrimary3D.m_location = AxisYLocation3D.FrontLeft;

            m_YAxisPrimary3D.m_bVisible = true;

        }



        private void Create_YAxisSecondary3D()

        {

            // The secondary Y axis is placed on the back right edge and starts hidden.
            m_YAxisSecondary3D = new AxisY3D(this, false);

            if (m_YAxisSecondary3D.m_title != null)

            {

                m_YAxisSecondary3D.m_title.m_strTitleText = "Y Axis Top";

            }

            m_YAxisSecondary3D.m_location = AxisYLocation3D.BackRight;

            m_YAxisSecondary3D.m_bVisible = false;

        }



        private void Create_ZAxisPrimary3D()

        {

            // The primary Z axis runs along the bottom right edge in the XZ plane, is aligned
            // outside and is visible.
            m_ZAxisPrimary3D = new AxisZ3D(this, true);

            if (m_ZAxisPrimary3D.m_title != null)

            {

                m_ZAxisPrimary3D.m_title.m_strTitleText = "Z Axis";

            }

            m_ZAxisPrimary3D.m_location = AxisZLocation3D.BottomRight;

            m_ZAxisPrimary3D.m_orientationPlane = PlaneZAxis3D.XZ;

            m_ZAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;

            m_ZAxisPrimary3D.m_bVisible = true;

        }



        private void Create_ZAxisSecondary3D()

        {

            // The secondary Z axis is placed on the bottom left edge and starts hidden.
            m_ZAxisSecondary3D = new AxisZ3D(this, false);

            if (m_ZAxisSecondary3D.m_title != null)

            {

                m_ZAxisSecondary3D.m_title.m_strTitleText = "Z Axis Top";

            }

            m_ZAxisSecondary3D.m_location = AxisZLocation3D.BottomLeft;

            m_ZAxisSecondary3D.m_bVisible = false;

        }



        /// <summary>

        /// Creates bar-view options

        /// </summary>

        private void Create_BarViewOptions3D()

        {

            this.m_barViewOptions = new BarViewOptions3D(this);

        }



        private void Create_OrientationArrowsOptions()

        {

            this.m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);

        }



        private void Create_WallBottom()

        {

            // Disposes any existing bottom wall before building the replacement. The new wall is
            // then appended to m_allWalls.
            if (m_wallBottom != null)

            {

                m_wallBottom.Dispose();

            }

            m_wallBottom = new WallXZ(this, WallType.Bottom);

            m_wallBottom.m_bVisible = true;

            // Grid strips follow the wall's own plane: XZ for floor and ceiling, YZ for the side
            // walls, XY for back and front.
            m_wallBottom.m_wallGridStrips = WallGridStrips3D.XZ;

            this.m_allWalls.Add(m_wallBottom);

        }



        private void Create_WallTop()

        {

            if (m_wallTop != null)

            {

                m_wallTop.Dispose();

            }

            // The top wall is the only default wall created hidden, so by default the box shows
            // five faces.
            m_wallTop = new WallXZ(this, WallType.Top);

            m_wallTop.m_bVisible = false;

            m_wallTop.m_wallGridStrips = WallGridStrips3D.XZ;

            this.m_allWalls.Add(m_wallTop);

        }



        private void Create_WallLeft()

        {

            if (m_wallLeft != null)

            {

                m_wallLeft.Dispose();

            }

            // The left and right walls are both YZ walls and differ only in WallType. Both are
            // visible by default.
            m_wallLeft = new WallYZ(this, WallType.Left);

            m_wallLeft.m_bVisible = true;

            m_wallLeft.m_wallGridStrips = WallGridStrips3D.YZ;

            this.m_allWalls.Add(m_wallLeft);

        }



        private void Create_WallRight()

        {

            if (m_wallRight != null)

            {

                m_wallRight.Dispose();

            }

            m_wallRight = new WallYZ(this, WallType.Right);

            m_wallRight.m_bVisible = true;

            m_wallRight.m_wallGridStrips = WallGridStrips3D.YZ;

            this.m_allWalls.Add(m_wallRight);

        }



        /// <summary>

        /// Creates the back wall with its grid strip colors swapped.

        /// </summary>

        private void Create_WallBack()

        {

            if (m_wallBack != null)

            {

                m_wallBack.Dispose();

            }

            m_wallBack = new WallXY(this, WallType.Back);

            m_wallBack.m_bVisible = true;

            // Swaps the two grid strip colors through a temporary. For example, if Dim1 is A and
            // Dim2 is B, then Dim1 becomes B and Dim2 becomes A. Each CopyColor call also receives
            // the matching UI color field by reference.
            ColorRD wallColOld = m_wallBack.m_colorGridDim1;

            ChartTools.CopyColor(ref m_wallBack.m_colorGridDim1, m_wallBack.m_colorGridDim2, ref m_wallBack.m_colorWallGridDim1UI);

            ChartTools.CopyColor(ref m_wallBack.m_colorGridDim2, wallColOld, ref m_wallBack.m_colorWallGridDim2UI);

            m_wallBack.m_wallGridStrips = WallGridStrips3D.XY;

            this.m_allWalls.Add(m_wallBack);

        }



        /// <summary>

        /// Creates the front wall with its grid strip colors swapped.

        /// </summary>

        private void Create_WallFront()

        {

            // Reading m_wallBack here needs Create_WallBack to have run already. The value is
            // overwritten with the front wall's own color before the swap uses it.
            ColorRD colTemp = m_wallBack.m_colorGridDim1;

            if (m_wallFront != null)

            {

                m_wallFront.Dispose();

            }

            m_wallFront = new WallXY(this, WallType.Front);

            m_wallFront.m_bVisible = true;

            colTemp = m_wallFront.m_colorGridDim1;

            // Performs the same Dim1/Dim2 swap as the back wall, using the front wall's colors
            // saved in colTemp.
            ChartTools.CopyColor(ref m_wallFront.m_colorGridDim1, m_wallFront.m_colorGridDim2, ref m_wallFront.m_colorWallGridDim1UI);

            ChartTools.CopyColor(ref m_wallFront.m_colorGridDim2, colTemp, ref m_wallFront.m_colorWallGridDim2UI);

            m_wallFront.m_wallGridStrips = WallGridStrips3D.XY;

            this.m_allWalls.Add(m_wallFront);

        }



        private void Create_LegendBox3D()

        {

            if (m_legendBox3D != null)

            {

                m_legendBox3D.Dispose();

            }

            m_legendBox3D = new LegendBox3D(this);

            // The default legend is visible in the bottom-right corner with the VerticalColumnSpan
            // layout. Any previous legend is disposed first.
            m_legendBox3D.m_position = LegendBoxPosition.BottomRight;

            m_legendBox3D.m_layout = LegendBoxLayout.VerticalColumnSpan;

            m_legendBox3D.m_bVisible = true;

        }



        private void Create_ZoomPanOptions3D()

        {

            this.m_zoomPanOptions = new ZoomPanOptions3D(this);

        }



        private void Create_FrameBox()

        {

            // The rotation handler is given this exact instance, so it and m_frameBoxInt refer to
            // the same frame box.
            m_frameBoxInt = new FrameBox();

            this.m_rotateHandler = new MouseHandler_Rotate(this, m_frameBoxInt);

        }

        #endregion

        #endregion



        #region Dispose

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="disposing">USE only Dispose() method</param>

        protected override void Dispose(bool disposing)

        {

            // Managed components are disposed only when disposing is true. The field-clearing
            // steps after this block run in both cases.
            if (disposing)

            {

                // Calls FormRemoved on the world drawing surface before any content is torn down.
                this.GetWorldDrawingSurface().FormRemoved();



                if (m_listMeshModels != null)

                {

                    // Calls Clean on each mesh model and then Dispose. The list is then emptied
                    // but kept. Volume models below get the same treatment.
                    foreach (MeshModel model in m_listMeshModels)

                    {

                        model.Clean();

                        model.Dispose();

                    }

                    m_listMeshModels.Clear();

                }



                if (m_listVolumeModels != null)

                {

                    foreach (VolumeModel model in m_listVolumeModels)

                    {

                        model.Clean();

                        model.Dispose();

                    }

                    m_listVolumeModels.Clear();

                }



                // Annotations, bar series, rectangles and polygons are released through
                // DisposeListAndItemsSafe, applied to each list as a whole.
                if (m_listAnnotations != null)

                {

                    m_listAnnotations.DisposeListAndItemsSafe();

                }



                if (m_listBarSeries3D != null)

                {

                    m_listBarSeries3D.DisposeListAndItemsSafe();

                }



                if (m_listRectangles != null)

                {

                    m_listRectangles.DisposeListAndItemsSafe();

                }



                if (m_listPolygons != null)

                {

                    m_listPolygons.DisposeListAndItemsSafe();

                }



                #region Axis

                // Disposes each of the six axes that is non-null.
                if (m_XAxisPrimary3D != null)

                {

                    m_XAxisPrimary3D.Dispose();

                }

                if (m_XAxisSecondary3D != null)

                {

                    m_XAxisSecondary3D.Dispose();

                }

                if (m_YAxisPrimary3D != null)

                {

                    m_YAxisPrimary3D.Dispose();

                }

                if (m_YAxisSecondary3D != null)

                {

                    m_YAxisSecondary3D.Dispose();

                }

                if (m_ZAxisPrimary3D != null)

                {

                    m_ZAxisPrimary3D.Dispose();

                }

                if (m_ZAxisSecondary3D != null)

                {

                    m_ZAxisSecondary3D.Dispose();

                }

                #endregion



                #region Options

                if (m_legendBox3D != null)

                {

                    m_legendBox3D.Dispose();

                }

                if (m_barViewOptions != null)

                {

                    m_barViewOptions.Dispose();

                }

                if (m_orientationArrowsOptions != null)

                {

                    m_orientationArrowsOptions.Dispose();

                }

                #endregion



                #region Walls

                // Disposes each named wall that is non-null. The zoom/pan options and the rotation
                // handler follow.
                if (m_wallBack != null)

                {

                    m_wallBack.Dispose();

                }

                if (m_wallBottom != null)

                {

                    m_wallBottom.Dispose();

                }

                if (m_wallFront != null)

                {

                    m_wallFront.Dispose();

                }

                if (m_wallLeft != null)

                {

                    m_wallLeft.Dispose();

                }

                if (m_wallRight != null)

                {

                    m_wallRight.Dispose();

                }

                if (m_wallTop != null)

                {

                    m_wallTop.Dispose();

                }

                if (m_zoomPanOptions != null)

                {

                    m_zoomPanOptions.Dispose();

                }

                if (m_rotateHandler != null)

                {

                    m_rotateHandler.Dispose();

                }

                // m_allWalls holds the same wall objects disposed individually just above, and it
                // is disposed again here as a list.
                if (m_allWalls != null)

                {

                    m_allWalls.DisposeListAndItemsSafe();

                }

                if (m_wallsToDraw != null)

                {

                    m_wallsToDraw.DisposeListAndItemsSafe();

                }

                #endregion



                #region Series

                // Series lists are released by type, surface grid first, through
                // DisposeListAndItemsSafe.
                if (m_listSurfaceGridSeries3D != null)

                {

                    m_listSurfaceGridSeries3D.DisposeListAndItemsSafe();

                }

                if (m_listSurfaceMeshSeries3D != null)

                {

                    m_listSurfaceMeshSeries3D.DisposeListAndItemsSafe();

                }

                if (m_listWaterfallSeries3D != null)

                {

                    m_listWaterfallSeries3D.DisposeListAndItemsSafe();

                }

                if (m_listPointLineSeries3D != null)

                {

                    m_listPointLineSeries3D.DisposeListAndItemsSafe();

                }

                if (m_listBarSeries3D != null)

                {

                    m_listBarSeries3D.DisposeListAndItemsSafe();

                }

                #endregion



                if (m_dataCursor != null)

                {

                    m_dataCursor.Dispose();

                }

            }



            // Runs in both branches, so the View3DBase part is released even when disposing is
            // false.
            this.Dispose3DBase(disposing);



            #region Releasing

            // Nulls the component fields regardless of disposing. This lets the null checks above
            // skip them if Dispose runs again. The mesh, volume, annotation, rectangle and polygon
            // lists are not nulled here.
            m_orientationArrowsOptions = null;

            m_barViewOptions = null;



            m_wallBack = null;

            m_wallBottom = null;

            m_wallFront = null;

            m_wallLeft = null;

            m_wallRight = null;

            m_wallTop = null;



            m_XAxisPrimary3D = null;

            m_XAxisSecondary3D = null;

            m_YAxisPrimary3D = null;

            m_YAxisSecondary3D = null;

            m_ZAxisPrimary3D = null;

            m_ZAxisSecondary3D = null;



            m_legendBox3D = null;



            m_zoomPanOptions = null;



            m_listBarSeries3D = null;

            m_listPointLineSeries3D = null;

            m_listWaterfallSeries3D = null;

            m_listSurfaceGridSeries3D = null;

            m_listSurfaceMeshSeries3D = null;



            this.m_wallsToDraw = null;

            this.m_allWalls = null;



            this.m_rotateHandler = null;



            m_frameBoxInt = null;



            m_dataCursor = null;

            #endregion

            // Chains to the base Dispose last, after this class's own fields have been released.
            base.Dispose(disposing);

        }

        #endregion



        #region Properties



        #region Localization & Axes 

        #region Primary Axes



        #region .XAxisPrimary3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="axis">Axis</param>

        private void SetValue_XAxisPrimary3D(AxisX3D axis)

        {

            // Disposes the old axis only when a different axis is being assigned. Passing the
            // current axis again keeps it alive instead of disposing it.
            if ((m_XAxisPrimary3D != null) && (m_XAxisPrimary3D != axis))

            {

                m_XAxisPrimary3D.Dispose();

            }



            m_XAxisPrimary3D = axis;

            // A non-null axis is re-owned by this view. Null triggers Create_XAxisPrimary3D, which
            // rebuilds the default axis, so the field never stays null after this call.
            if (m_XAxisPrimary3D != null)

            {

                m_XAxisPrimary3D.SetOwner(this);

            }

            else

            {

                Create_XAxisPrimary3D();

            }



            // The series must drop values cached against the old axis before the view bounds are
            // recomputed with the new one.
            SetDataCacheInvalid_SetAxisValues();



            // Recalculates the whole view's 3D bounding rectangle and points after the axis
            // change.
            CalcBoundingRectAndPoints3DForWholeView();

        }

        #endregion



        #region .YAxisPrimary3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="axis">Axis</param>

        private void SetValue_YAxisPrimary3D(AxisY3D axis)

        {

            // Follows the same dispose, re-own or recreate, and invalidate sequence as the primary
            // X setter, for the primary Y axis.
            if ((m_YAxisPrimary3D != null) && (m_YAxisPrimary3D != axis))

            {

                m_YAxisPrimary3D.Dispose();

            }



            m_YAxisPrimary3D = axis;

            if (m_YAxisPrimary3D != null)

            {

                m_YAxisPrimary3D.SetOwner(this);

            }

            else

            {

                Create_YAxisPrimary3D();

            }



            SetDataCacheInvalid_SetAxisValues();



            CalcBoundingRectAndPoints3DForWholeView();

        }

        #endregion



        #region .ZAxisPrimary3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="axis">Axis</param>

        private void SetValue_ZAxisPrimary3D(AxisZ3D axis)

        {

            // Handles the primary Z axis the same way. Null falls back to a default axis built by
            // Create_ZAxisPrimary3D.
            if ((m_ZAxisPrimary3D != null) && (m_ZAxisPrimary3D != axis))

            {

                m_ZAxisPrimary3D.Dispose();

            }



            m_ZAxisPrimary3D = axis;

            if (m_ZAxisPrimary3D != null)

            {

                m_ZAxisPrimary3D.SetOwner(this);

            }

            else

            {

                Create_ZAxisPrimary3D();

            }



            SetDataCacheInvalid_SetAxisValues();



            CalcBoundingRectAndPoints3DForWholeView();

        }

        #endregion



        #endregion



        #region Secondary Axes



        #region .XAxisSecondary3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="axis">Axis</param>

        private void SetValue_XAxisSecondary3D(AxisX3D axis)

        {

            // A replaced secondary X axis is disposed unless it is the same object. Null restores
            // the hidden default secondary axis.
            if ((m_XAxisSecondary3D != null) && (m_XAxisSecondary3D != axis))

            {

                m_XAxisSecondary3D.Dispose();

            }



            m_XAxisSecondary3D = axis;

            if (m_XAxisSecondary3D != null)

            {

                m_XAxisSecondary3D.SetOwner(this);

            }

            else

            {

                Create_XAxisSecondary3D();

            }



            SetDataCacheInvalid_SetAxisValues();



            CalcBoundingRectAndPoints3DForWholeView();

        }

        #endregion



        #region .YAxisSecondary3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="axis">Axis</param>

        private void SetValue_YAxisSecondary3D(AxisY3D axis)

        {

            // Handles the secondary Y axis with the same pattern. Assigning null brings back the
            // default located at BackRight.
            if ((m_YAxisSecondary3D != null) && (m_YAxisSecondary3D != axis))

            {

                m_YAxisSecondary3D.Dispose();

            }



            m_YAxisSecondary3D = axis;

            if (m_YAxisSecondary3D != null)

            {

                m_YAxisSecondary3D.SetOwner(this);

            }

            else

            {

                Create_YAxisSecondary3D();

            }



            SetDataCacheInvalid_SetAxisValues();



            CalcBoundingRectAndPoints3DForWholeView();

        }

        #endregion



        #region .ZAxisSecondary3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="axis">Axis</param>

        private void SetValue_ZAxisSecondary3D(AxisZ3D axis)

        {

            // Handles the secondary Z axis with the same pattern, then invalidates series caches
            // and recomputes bounds.
            if ((m_ZAxisSecondary3D != null) && (m_ZAxisSecondary3D != axis))

            {

                m_ZAxisSecondary3D.Dispose();

            }



            m_ZAxisSecondary3D = axis;

            if (m_ZAxisSecondary3D != null)

            {

                m_ZAxisSecondary3D.SetOwner(this);

            }

            else

            {

                Create_ZAxisSecondary3D();

            }



            SetDataCacheInvalid_SetAxisValues();



            CalcBoundingRectAndPoints3DForWholeView();

        }

        #endregion



        /// <summary>
        /// Tells every series returned by GetAll3DSeries to invalidate its data through
        /// InvalidateData_SetAxisValues. Every axis setter calls this before recomputing bounds.
        /// </summary>
        private void SetDataCacheInvalid_SetAxisValues()

        {

            foreach (SeriesBase3D series in GetAll3DSeries())

            {

                series.InvalidateData_SetAxisValues();

            }

        }

        #endregion

        #endregion

        #region Walls

        #region .Wall_Left

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="wall">Wall</param>

        private void SetValue_Wall_Left(WallYZ wall)

        {

            // Unlike the axis setters, the wall setters neither dispose the previous wall nor
            // rebuild on null, so null leaves the face empty. A non-null wall is forced to the
            // Left type with normal (-1, 0, 0), whatever it was before.
            m_wallLeft = wall;

            if (m_wallLeft != null)

            {

                m_wallLeft.m_wallType = WallType.Left;

                m_wallLeft.m_worldNormal.X = -1;

                m_wallLeft.m_worldNormal.Y = 0.0f;

                m_wallLeft.m_worldNormal.Z = 0.0f;

                m_wallLeft.SetOwner(this);

            }



            // The walls-changed flag is set even when null was assigned.
            m_bWallsChanged = true;

        }

        #endregion



        #region .Wall_Right

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="wall">Wall</param>

        private void SetValue_Wall_Right(WallYZ wall)

        {

            // Forces the Right type with outward normal (1, 0, 0), then re-owns the wall.
            m_wallRight = wall;

            if (m_wallRight != null)

            {

                m_wallRight.m_wallType = WallType.Right;

                m_wallRight.m_worldNormal.X = 1;

                m_wallRight.m_worldNormal.Y = 0.0f;

                m_wallRight.m_worldNormal.Z = 0.0f;

                m_wallRight.SetOwner(this);

            }



            m_bWallsChanged = true;

        }

        #endregion



        #region .Wall_Back

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="wall">Wall</param>

        private void SetValue_Wall_Back(WallXY wall)

        {

            // The back face gets normal (0, 0, 1) and the front face (0, 0, -1), so back and front
            // normals point in opposite Z directions.
            m_wallBack = wall;

            if (m_wallBack != null)

            {

                m_wallBack.m_wallType = WallType.Back;

                m_wallBack.m_worldNormal.X = 0.0f;

                m_wallBack.m_worldNormal.Y = 0.0f;

                m_wallBack.m_worldNormal.Z = 1;

                m_wallBack.SetOwner(this);

            }



            m_bWallsChanged = true;

        }

        #endregion



        #region .Wall_Front

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="wall">Wall</param>

        private void SetValue_Wall_Front(WallXY wall)

        {

            m_wallFront = wall;

            if (m_wallFront != null)

            {

                m_wallFront.m_wallType = WallType.Front;

                m_wallFront.m_worldNormal.X = 0.0f;

                m_wallFront.m_worldNormal.Y = 0.0f;

                m_wallFront.m_worldNormal.Z = -1;

                m_wallFront.SetOwner(this);

            }



            m_bWallsChanged = true;

        }

        #endregion



        #region .Wall_Top

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="wall">Wall</param>

        private void SetValue_Wall_Top(WallXZ wall)

        {

            // The top wall points up along Y with normal (0, 1, 0). The bottom setter uses (0, -1,
            // 0).
            m_wallTop = wall;

            if (m_wallTop != null)

            {

                m_wallTop.m_wallType = WallType.Top;

                m_wallTop.m_worldNormal.X = 0.0f;

                m_wallTop.m_worldNormal.Y = 1;

                m_wallTop.m_worldNormal.Z = 0.0f;

                m_wallTop.SetOwner(this);

            }



            m_bWallsChanged = true;

        }

        #endregion



        #region .Wall_Bottom

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="wall">Wall</param>

        private void SetValue_Wall_Bottom(WallXZ wall)

        {

            m_wallBottom = wall;

            if (m_wallBottom != null)

            {

                m_wallBottom.m_wallType = WallType.Bottom;

                m_wallBottom.m_worldNormal.X = 0.0f;

                m_wallBottom.m_worldNormal.Y = -1;

                m_wallBottom.m_worldNormal.Z = 0.0f;

                m_wallBottom.SetOwner(this);

            }



            m_bWallsChanged = true;

        }

        #endregion

        #endregion

        #region Options



        #region .BarViewOptions

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="options">BarViewOptions3D</param>

        private void SetValue_BarViewOptions3D(BarViewOptions3D options)

        {

            // The previous options object is not disposed here. Null is replaced by a fresh
            // default from Create_BarViewOptions3D.
            m_barViewOptions = options;

            if (m_barViewOptions != null)

            {

                m_barViewOptions.SetOwner(this);

            }

            else

            {

                Create_BarViewOptions3D();

            }

        }

        #endregion



        #region .OrientationArrowsOptions3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="options">OrientationArrowsOptions3D</param>

        private void SetValue_OrientationArrowsOptions3D(OrientationArrowsOptions3D options)

        {

            // Same as bar options: a non-null value is re-owned and null rebuilds the default.
            m_orientationArrowsOptions = options;

            if (m_orientationArrowsOptions != null)

            {

                m_orientationArrowsOptions.SetOwner(this);

            }

            else

            {

                Create_OrientationArrowsOptions();

            }

        }

        #endregion



        #region LegendBox3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="box">LegendBox3D</param>

        private void SetValue_LegendBox3D(LegendBox3D box)

        {

            // Reassigning the current non-null legend returns early so it is not disposed. In
            // every other case the old legend is disposed.
            if ((m_legendBox3D == box) && (box != null))

            {

                return;

            }



            if (m_legendBox3D != null)

            {

                m_legendBox3D.Dispose();

            }



            // Null is stored as is. Unlike the option setters, no default legend is recreated.
            m_legendBox3D = box;

            if (m_legendBox3D != null)

            {

                m_legendBox3D.SetOwner(this);

            }

        }

        #endregion



        #region .ZoomPanOptions3D

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <param name="options">ZoomPanOptions3D</param>

        private void SetValue_ZoomPanOptions3D(ZoomPanOptions3D options)

        {

            // Null is replaced by a default ZoomPanOptions3D built by Create_ZoomPanOptions3D. The
            // old options object is not disposed.
            m_zoomPanOptions = options;

            if (m_zoomPanOptions != null)

            {

                m_zoomPanOptions.SetOwner(this);

            }

            else

            {

                Create_ZoomPanOptions3D();

            }

        }

        #endregion

        #endregion

        #endregion



        #region Methods

        /// <summary>
        /// Starts from the base class's points and appends corner points of whatever should bound
        /// the scene. Callers receive one flat list of world points.
        /// </summary>
        internal override List<Vector3> GetAxesLimitsForBoundingRect3D()

        {

            List<Vector3> vectors = base.GetAxesLimitsForBoundingRect3D();



            //Axes

            foreach (Axis3DBase axis in this.GetAxes())

            {

                // Hidden axes add nothing. Each visible axis adds the corners of its own bounding
                // box.
                if (axis.Visible)

                {

                    foreach (Vector3 vector in axis.m_boundingBox.GetCorners())

                    {

                        vectors.Add(vector);

                    }

                }

            }



            //Walls 

            foreach (WallBase wall in this.GetWalls())

            {

                // Each visible wall appends its own points into the shared list through the ref
                // parameter.
                if (wall.m_bVisible)

                {

                    wall.GetAxesLimitsForBoundingRect3D(ref vectors);

                }

            }



            //Frame Box

            {

                SizeFloat3D size;

                RectFloat3D sceneBoundingRect3D;



                FrameBox.FrameBoxStyle boxsyle = m_frameBoxInt.m_boxStyle;

                // With the frame box style Off nothing is added. With AllEdges the scene box
                // corners are added. Any other style adds no points in this method.
                if (boxsyle == FrameBox.FrameBoxStyle.Off)

                {

                    //Nothing

                }

                else if (boxsyle == FrameBox.FrameBoxStyle.AllEdges)

                {

                    // Builds a box from the view dimensions cast to float, anchored at a default
                    // PointFloat3D. For example, dimensions 100 × 50 × 80 give a box of that size,
                    // and each of its corners is appended.
                    size = new SizeFloat3D((float)m_dimensions.m_dWidth, (float)m_dimensions.m_dHeight, (float)m_dimensions.m_dDepth);

                    sceneBoundingRect3D = new RectFloat3D(new PointFloat3D(), size);



                    for (int i = 0; i < sceneBoundingRect3D.Corners.Length; i++)

                    {

                        vectors.Add(new Vector3(sceneBoundingRect3D.Corners[i].X, sceneBoundingRect3D.Corners[i].Y, sceneBoundingRect3D.Corners[i].Z));

                    }

                }



                //Series

                foreach (SeriesBase3D series in GetAll3DSeries())

                {

                    // Only visible series add points, and only while drawing is not clipped to the
                    // axes range. Point-line series use their marker variant; every other series
                    // type uses the general method.
                    if (series.m_bVisible && !m_bClipDrawingOnAxesRange)

                    {

                        if (series is PointLineSeries3D)

                        {

                            (series as PointLineSeries3D).GetAxesLimitsForBoundingRect3D_markers(ref vectors);

                        }

                        else

                        {

                            series.GetAxesLimitsForBoundingRect3D(ref vectors);

                        }

                    }

                }



                //Rectangles

                if (m_listRectangles != null)

                {

                    // Rectangles, polygons, mesh models and volume models follow the same
                    // visible-and-not-clipped rule. Annotations are never consulted here.
                    foreach (Rectangle3D rectangle in m_listRectangles)

                    {

                        if (rectangle.m_bVisible && !m_bClipDrawingOnAxesRange)

                        {

                            rectangle.GetAxesLimitsForBoundingRect3D(ref vectors);

                        }

                    }

                }



                //Polygons

                if (m_listPolygons != null)

                {

                    foreach (Polygon3D polygon in m_listPolygons)

                    {

                        if (polygon.m_bVisible && !m_bClipDrawingOnAxesRange)

                        {

                            polygon.GetAxesLimitsForBoundingRect3D(ref vectors);

                        }

                    }

                }



                //Models

                if (m_listMeshModels != null)

                {

                    foreach (MeshModel model in m_listMeshModels)

                    {

                        if (model.m_bVisible && !m_bClipDrawingOnAxesRange)

                        {

                            model.GetAxesLimitsForBoundingRect3D(ref vectors);

                        }

                    }

                }



                //Volume models

                if (m_listVolumeModels != null)

                {

                    foreach (VolumeModel volumeModel in m_listVolumeModels)

                    {

                        if (volumeModel.m_bVisible && !m_bClipDrawingOnAxesRange)

                        {

                            volumeModel.GetAxesLimitsForBoundingRect3D(ref vectors);

                        }

                    }

                }



                // Returns the base list extended in place, not a copy.
                return vectors;

            }

        }





        #region Internal

        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <returns>List of the primary and secondary axes</returns>

        public List<Axis3DBase> GetAxes()

        {

            // Returns a new list on each call, always with six entries in X, Y, Z order and
            // primary before secondary. Hidden axes are included, so callers filter on Visible.
            // After Dispose the entries are null.
            return new List<Axis3DBase>()

            {

                  m_XAxisPrimary3D,

                  m_XAxisSecondary3D,



                  m_YAxisPrimary3D,

                  m_YAxisSecondary3D,



                  m_ZAxisPrimary3D,

                  m_ZAxisSecondary3D

            };

        }



        /// <summary>

        /// For internal use only.

        /// </summary>

        /// <returns>List of UserInteractiveObject</returns>

        internal List<UserInteractiveObject> GetUserInteractiveObjects()

        {

            // Collects polygons, rectangles and mesh models, in that order, into a new list.
            // Volume models, annotations and series are not included.
            List<UserInteractiveObject> list = new List<UserInteractiveObject>();

            #region m_List 



            // A null list is skipped, so after partial teardown the result can be shorter or empty
            // rather than throwing.
            if (m_listPolygons != null)

            {

                foreach (Polygon3D polygon in m_listPolygons)

                {

                    list.Add(polygon);

                }

            }

            if (m_listRectangles != null)

            {

                foreach (Rectangle3D rectangle in m_listRectangles)

                {

                    list.Add(rectangle);

                }

            }

            if (m_listMeshModels != null)

            {

                foreach (MeshModel model in m_listMeshModels)

                {

                    list.Add(model);

                }

            }

            #endregion

            return list;

        }



        #endregion

        #endregion

    }

}
