/*
 * Builds and tears down a 3D chart view. The constructor creates six axes (a primary and a
 * secondary for each of X, Y and Z), six walls, the legend box, and the bar, orientation-arrow,
 * zoom/pan and frame-box objects, then assigns fresh collections for series, models, lights and
 * annotations. Each Create method first fills the new object's internal fields, then pushes those
 * values into its dependency properties with SetCurrentValue, and finally publishes the object
 * through the view's own dependency property. The axis setters dispose a replaced axis, create a
 * default one when given null, and make every series rebind. Dispose releases the render context,
 * models, collections, axes, walls and options, then drops the references before the base class
 * cleans up.
 */
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [Description("3D view class.")]
    public partial class View3D : View3DBase
    {
        private int m_listPreviousSeriesCount;

        /// <summary>
        /// One primary and one secondary axis per dimension. The setters below never leave these
        /// null: a null assignment is replaced by a newly created default axis. Secondary axes are
        /// created hidden.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Axes.AxisX3D m_XAxisPrimary3D;
        internal Arction.Wpf.ChartingMVVM.Axes.AxisX3D m_XAxisSecondary3D;
        internal Arction.Wpf.ChartingMVVM.Axes.AxisY3D m_YAxisPrimary3D;
        internal Arction.Wpf.ChartingMVVM.Axes.AxisY3D m_YAxisSecondary3D;
        internal Arction.Wpf.ChartingMVVM.Axes.AxisZ3D m_ZAxisPrimary3D;
        internal Arction.Wpf.ChartingMVVM.Axes.AxisZ3D m_ZAxisSecondary3D;

        /// <summary>
        /// The six walls enclosing the view. Each Create method for a wall also appends the new
        /// wall to m_listWalls.
        /// </summary>
        internal WallYZ m_wallLeft;
        internal WallYZ m_wallRight;
        internal WallXY m_wallBack;
        internal WallXY m_wallFront;
        internal WallXZ m_wallTop;
        internal WallXZ m_wallBottom;

        internal bool m_bUseFlatShading;

        internal bool m_bClipDrawingOnAxesRange;

        internal OrientationArrowsOptions3D m_orientationArrowsOptions;
        internal BarViewOptions3D m_barViewOptions;
        internal LegendBox3D m_legendBox3D;
        internal ZoomPanOptions3D m_zoomPanOptions;
        /// <summary>
        /// Fields marked NonSerialized are skipped by binary serialization. Constructors and field
        /// initializers do not run on deserialization, so these fields, including the wall lists,
        /// come back as null or zero. This is one reason Dispose checks each of them for null.
        /// </summary>
        [NonSerialized]
        private int m_iMouseDownX;
        [NonSerialized]
        private int m_iMouseDownY;
        [NonSerialized]
        private int m_iMouseLastX;
        [NonSerialized]
        private int m_iMouseLastY;
        [NonSerialized]
        private int m_iZoomRectX;
        [NonSerialized]
        private int m_iZoomRectY;
        [NonSerialized]
        private int m_iZoomRectWidth;
        [NonSerialized]
        private int m_iZoomRectHeight;
        [NonSerialized]
        private int m_iInteractionCounter;


        /// <summary>
        /// Unlike the pointer and zoom-rectangle fields around them, these four range values carry
        /// no NonSerialized attribute and are serialized with the view.
        /// </summary>
        internal double m_rangePanOrZoomStartAMin;
        internal double m_rangePanOrZoomStartAMax;
        internal double m_rangePanOrZoomStartBMin;
        internal double m_rangePanOrZoomStartBMax;

        [NonSerialized]
        internal DrawData m_zoomBoxDrawData;
        [NonSerialized]
        internal DrawData m_zoomBoxFillDrawData;
        [NonSerialized]
        internal ZoomBoxStyle m_zoomBoxStyle;

        /// <summary>
        /// m_listWalls collects the walls as the Create methods make them. Both lists are disposed
        /// through DisposeAll in Dispose.
        /// </summary>
        [NonSerialized]
        internal List<WallBase> m_listSortedWalls = new List<WallBase>(); 
        [NonSerialized]
        internal List<WallBase> m_listWalls = new List<WallBase>(); 

        /// <summary>
        /// Picking and dragging state uses SharpDX vector, ray and plane types in float precision,
        /// while drag start and last positions are stored as double-precision PointDouble3D values.
        /// </summary>
        [NonSerialized]
        private Vector3 m_pickRayOrigin;
        [NonSerialized]
        private Vector3 m_pickRayDirection;
        [NonSerialized]
        private Ray m_pickRay;
        [NonSerialized]
        private Vector3 m_dragStartVector;
        /// <summary>
        /// Starts at double.MinValue on all three coordinates rather than at the origin.
        /// </summary>
        [NonSerialized]
        private PointDouble3D m_lastDragPosition = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);    
        [NonSerialized]
        private UserInteractiveDeviceButtonAction3D m_activeButtonAction;
        [NonSerialized]
        private PointDouble3D m_dragStartPoint;
        [NonSerialized]
        private Plane m_dragPlane;
        [NonSerialized]
        private Ray m_dragRay;
        [NonSerialized]
        private float m_fDragDistance;
        [NonSerialized]
        private Vector3 m_dragOffset;
        /// <summary>
        /// Built in CreateFrameBox around m_frameBoxInt. It is disposed and cleared in Dispose.
        /// </summary>
        [NonSerialized]
        private FrameBoxController m_frameBoxController;
        [NonSerialized]
        private CameraViewChangedHandler m_cameraViewChangedHandler;
        [NonSerialized]
        private DimensionsChangedHandler m_dimensionsChangedHandler;
        [NonSerialized]
        internal PointDouble3D m_seriesBoundingBoxMin;
        [NonSerialized]
        internal PointDouble3D m_seriesBoundingBoxMax;
        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
        [NonSerialized]
        private List<SeriesRenderItem> m_listSeriesRenderItems;
        /// <summary>
        /// The instance from this initializer is replaced in CreateFrameBox during construction.
        /// The FrameBox property and m_frameBoxController therefore share the instance created
        /// there, not this one.
        /// </summary>
        private FrameBox m_frameBoxInt = new FrameBox();


        /// <summary>
        /// The 3D DataCursor.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.DataCursor.DataCursor3D m_dataCursor;

        /// <summary>
        /// The Surface mesh series collection.
        /// </summary>
        internal Arction.Wpf.ChartingMVVM.Series3D.SurfaceMeshSeries3DCollection m_listSurfaceMeshSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.SurfaceMeshSeries3DCollection();
        internal Arction.Wpf.ChartingMVVM.Series3D.SurfaceGridSeries3DCollection m_listSurfaceGridSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.SurfaceGridSeries3DCollection();

        internal Arction.Wpf.ChartingMVVM.Series3D.PointLineSeries3DCollection m_listPointLineSeries3D;
        internal Arction.Wpf.ChartingMVVM.Series3D.BarSeries3DCollection m_listBarSeries3D;

        internal Arction.Wpf.ChartingMVVM.Series3D.WaterfallSeries3DCollection m_listWaterfallSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.WaterfallSeries3DCollection();
        internal MeshModelCollection m_listMeshModels;
        internal Rectangle3DCollection m_listRectangles;
        internal Polygon3DCollection m_listPolygons;
        internal VolumeModelCollection m_listVolumeModels;

        internal Annotation3DCollection m_listAnnotations = new Annotation3DCollection();

        /// <summary>
        /// Constructor.
        /// </summary>
        public View3D()
              : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public View3D(LightningChart owner)
            : base(owner)
        {
            // Runs after the base constructor has received owner, so the axes, walls and options
            // created here can already take this view as their parent.
            InitializeView();
        }
        /// <summary>
        /// Order matters: CreateWallFront reads m_wallBack, so CreateWallBack must run before it.
        /// InitializeViewDefaults runs only after every sub-object exists. The collections are
        /// assigned last through their properties.
        /// </summary>
        private void InitializeView()
        {
            // Axes are created first, each published through its own view dependency property as
            // it is made.
            CreateXAxisPrimary();
            CreateXAxisSecondary();
            CreateYAxisPrimary();
            CreateYAxisSecondary();
            CreateZAxisPrimary();
            CreateZAxisSecondary();
            CreateBarViewOptions();
            CreateOrientationArrows();
            // Walls are created bottom, top, left, right, back, front, and each is added to
            // m_listWalls in that order.
            CreateWallBottom();
            CreateWallTop();
            CreateWallLeft();
            CreateWallRight();
            CreateWallBack();
            CreateWallFront();
            CreateLegendBox();
            CreateZoomPanOptions();
            CreateFrameBox();
            InitializeViewDefaults();
            // Fresh collections are assigned through the public properties rather than the fields,
            // so any setter logic runs for each of them.
            this.Annotations = new Annotation3DCollection();
            BarSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.BarSeries3DCollection();
            Lights = new Light3DCollection();
            MeshModels = new MeshModelCollection();
            VolumeModels = new VolumeModelCollection();
            PointLineSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.PointLineSeries3DCollection();
            Polygons = new Polygon3DCollection();
            Rectangles = new Rectangle3DCollection();
            SurfaceGridSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.SurfaceGridSeries3DCollection();
            SurfaceMeshSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.SurfaceMeshSeries3DCollection();
            WaterfallSeries3D = new Arction.Wpf.ChartingMVVM.Series3D.WaterfallSeries3DCollection();
        }
        /// <summary>
        /// Common pattern for the axis factories: construct the axis with this view as parent (the
        /// bool selects primary or secondary), then set the title text and placement fields. Those
        /// field values are then copied into the axis's dependency properties, and the axis is
        /// published on the view.
        /// </summary>
        private void CreateXAxisPrimary()
                    {m_XAxisPrimary3D = new Arction.Wpf.ChartingMVVM.Axes.AxisX3D(this, true);
            // The title may be null. The text is looked up in StringTable by numeric id, and the
            // same null check guards the property update below.
            if(m_XAxisPrimary3D.m_title!=null){
	              m_XAxisPrimary3D.m_title.m_strTitleText=StringTable.Get(50699);
            }
m_XAxisPrimary3D.m_location=AxisXLocation3D.BottomFront;
            m_XAxisPrimary3D.m_orientationPlane=PlaneXAxis3D.XY;
            m_XAxisPrimary3D.m_alignment=AxisAlignment3D.Outside;
            m_XAxisPrimary3D.m_bVisible=true;
            if(m_XAxisPrimary3D.m_title!=null)
{
	// SetCurrentValue changes the effective WPF property value without replacing a binding or
	// local value source. The dependency properties therefore match the fields while existing
	// bindings stay intact.
	m_XAxisPrimary3D.m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty,m_XAxisPrimary3D.m_title.m_strTitleText);
}
m_XAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisX3D.LocationProperty,m_XAxisPrimary3D.m_location);
            m_XAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisX3D.OrientationProperty,m_XAxisPrimary3D.m_orientationPlane);
            m_XAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.Axis3DBase.CornerAlignmentProperty,m_XAxisPrimary3D.m_alignment);
            m_XAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.VisibleProperty,m_XAxisPrimary3D.m_bVisible);
            // Publishing the axis through XAxisPrimary3DProperty makes it visible to property
            // consumers and bindings.
            this.SetCurrentValue(XAxisPrimary3DProperty,m_XAxisPrimary3D);
}private void CreateXAxisSecondary()
                    {m_XAxisSecondary3D = new Arction.Wpf.ChartingMVVM.Axes.AxisX3D(this, false);
            if(m_XAxisSecondary3D.m_title!=null){
	              m_XAxisSecondary3D.m_title.m_strTitleText=StringTable.Get(50705);
            }
// Secondary axes are placed opposite their primary and start hidden.
m_XAxisSecondary3D.m_location=AxisXLocation3D.BottomBack;
            m_XAxisSecondary3D.m_bVisible=	false;
            if(m_XAxisSecondary3D.m_title!=null)
{
	m_XAxisSecondary3D.m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty,m_XAxisSecondary3D.m_title.m_strTitleText);
}
m_XAxisSecondary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisX3D.LocationProperty,m_XAxisSecondary3D.m_location);
            m_XAxisSecondary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.VisibleProperty,m_XAxisSecondary3D.m_bVisible);
            this.SetCurrentValue(XAxisSecondary3DProperty,m_XAxisSecondary3D);
}private void CreateYAxisPrimary()
                    {m_YAxisPrimary3D = new Arction.Wpf.ChartingMVVM.Axes.AxisY3D(this, true);
            if(m_YAxisPrimary3D.m_title!=null){
	              m_YAxisPrimary3D.m_title.m_strTitleText=StringTable.Get(50917);
            }
m_YAxisPrimary3D.m_location=AxisYLocation3D.FrontLeft;
            m_YAxisPrimary3D.m_bVisible=true;
            if(m_YAxisPrimary3D.m_title!=null)
{
	m_YAxisPrimary3D.m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty,m_YAxisPrimary3D.m_title.m_strTitleText);
}
m_YAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisY3D.LocationProperty,m_YAxisPrimary3D.m_location);
            m_YAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.VisibleProperty,m_YAxisPrimary3D.m_bVisible);
            this.SetCurrentValue(YAxisPrimary3DProperty,m_YAxisPrimary3D);
}private void CreateYAxisSecondary()
                    {m_YAxisSecondary3D = new Arction.Wpf.ChartingMVVM.Axes.AxisY3D(this, false);
            if(m_YAxisSecondary3D.m_title!=null){
	              m_YAxisSecondary3D.m_title.m_strTitleText=StringTable.Get(50923);
            }
m_YAxisSecondary3D.m_location=AxisYLocation3D.BackRight;
            m_YAxisSecondary3D.m_bVisible=	false;
            if(m_YAxisSecondary3D.m_title!=null)
{
	m_YAxisSecondary3D.m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty,m_YAxisSecondary3D.m_title.m_strTitleText);
}
m_YAxisSecondary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisY3D.LocationProperty,m_YAxisSecondary3D.m_location);
            m_YAxisSecondary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.VisibleProperty,m_YAxisSecondary3D.m_bVisible);
            this.SetCurrentValue(YAxisSecondary3DProperty,m_YAxisSecondary3D);
}private void CreateZAxisPrimary()
                    {m_ZAxisPrimary3D = new Arction.Wpf.ChartingMVVM.Axes.AxisZ3D(this, true);
            if(m_ZAxisPrimary3D.m_title!=null){
	              m_ZAxisPrimary3D.m_title.m_strTitleText=StringTable.Get(50943);
            }
m_ZAxisPrimary3D.m_location=AxisZLocation3D.BottomRight;
            m_ZAxisPrimary3D.m_orientationPlane=PlaneZAxis3D.XZ;
            m_ZAxisPrimary3D.m_alignment=AxisAlignment3D.Outside;
            m_ZAxisPrimary3D.m_bVisible=true;
            if(m_ZAxisPrimary3D.m_title!=null)
{
	m_ZAxisPrimary3D.m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty,m_ZAxisPrimary3D.m_title.m_strTitleText);
}
m_ZAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisZ3D.LocationProperty,m_ZAxisPrimary3D.m_location);
            m_ZAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisZ3D.OrientationProperty,m_ZAxisPrimary3D.m_orientationPlane);
            m_ZAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.Axis3DBase.CornerAlignmentProperty,m_ZAxisPrimary3D.m_alignment);
            m_ZAxisPrimary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.VisibleProperty,m_ZAxisPrimary3D.m_bVisible);
            this.SetCurrentValue(ZAxisPrimary3DProperty,m_ZAxisPrimary3D);
}private void CreateZAxisSecondary()
                    {m_ZAxisSecondary3D = new Arction.Wpf.ChartingMVVM.Axes.AxisZ3D(this, false);
            if(m_ZAxisSecondary3D.m_title!=null){
	              m_ZAxisSecondary3D.m_title.m_strTitleText=StringTable.Get(50885);
            }
m_ZAxisSecondary3D.m_location=AxisZLocation3D.BottomLeft;
            m_ZAxisSecondary3D.m_bVisible=	false;
            if(m_ZAxisSecondary3D.m_title!=null)
{
	m_ZAxisSecondary3D.m_title.SetCurrentValue(Arction.Wpf.ChartingMVVM.Titles.TitleBase.TextProperty,m_ZAxisSecondary3D.m_title.m_strTitleText);
}
m_ZAxisSecondary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisZ3D.LocationProperty,m_ZAxisSecondary3D.m_location);
            // m_orientationPlane is not assigned in this method, so this pushes the value left by
            // the AxisZ3D constructor.
            m_ZAxisSecondary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisZ3D.OrientationProperty,m_ZAxisSecondary3D.m_orientationPlane);
            m_ZAxisSecondary3D.SetCurrentValue(Arction.Wpf.ChartingMVVM.Axes.AxisBase.VisibleProperty,m_ZAxisSecondary3D.m_bVisible);
            this.SetCurrentValue(ZAxisSecondary3DProperty,m_ZAxisSecondary3D);
}private void CreateBarViewOptions()
                    {m_barViewOptions = new BarViewOptions3D(this);
            this.SetCurrentValue(BarViewOptionsProperty,m_barViewOptions);
}private void CreateOrientationArrows()
                    {m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);
            this.SetCurrentValue(OrientationArrowsProperty,m_orientationArrowsOptions);
}private void CreateWallBottom()
                    {if(m_wallBottom!=null){m_wallBottom.Dispose();}
m_wallBottom=new WallXZ(this,WallType.Bottom);
            m_wallBottom.m_bVisible=true;
            // The internal strip mode and the dependency property are set separately: the field
            // gets FloorCeilingDefault while GridStripsProperty is set to Both.
            m_wallBottom.m_wallGridStrips=WallGridStripMode.FloorCeilingDefault;
            m_wallBottom.SetCurrentValue(WallBase.VisibleProperty,m_wallBottom.m_bVisible);
            m_wallBottom.SetCurrentValue(WallXZ.GridStripsProperty,WallGridStripXZ.Both);
            this.SetCurrentValue(WallOnBottomProperty,m_wallBottom);
// The wall is added to m_listWalls here. The list is not cleared first, so each call appends
// another entry.
m_listWalls.Add(m_wallBottom);
}private void CreateWallTop()
                    {if(m_wallTop!=null){m_wallTop.Dispose();}
m_wallTop=new WallXZ(this,WallType.Top);
            // The top wall matches the bottom one except that it starts hidden.
            m_wallTop.m_bVisible=false;
            m_wallTop.m_wallGridStrips=WallGridStripMode.FloorCeilingDefault;
            m_wallTop.SetCurrentValue(WallBase.VisibleProperty,m_wallTop.m_bVisible);
            m_wallTop.SetCurrentValue(WallXZ.GridStripsProperty,WallGridStripXZ.Both);
            this.SetCurrentValue(WallOnTopProperty,m_wallTop);
m_listWalls.Add(m_wallTop);

}private void CreateWallLeft()
                    {if(m_wallLeft!=null){m_wallLeft.Dispose();}
// The side walls use SideWallDefault internally and show Y grid strips only.
m_wallLeft=new WallYZ(this,WallType.Left);
            m_wallLeft.m_bVisible=true;
            m_wallLeft.m_wallGridStrips=WallGridStripMode.SideWallDefault;
            m_wallLeft.SetCurrentValue(WallBase.VisibleProperty,m_wallLeft.m_bVisible);
            m_wallLeft.SetCurrentValue(WallYZ.GridStripsProperty,WallGridStripYZ.Y);
            this.SetCurrentValue(WallOnLeftProperty,m_wallLeft);
m_listWalls.Add(m_wallLeft);
}private void CreateWallRight()
                    {if(m_wallRight!=null){m_wallRight.Dispose();}
// The right wall is configured the same as the left one.
m_wallRight=new WallYZ(this,WallType.Right);
            m_wallRight.m_bVisible=true;
            m_wallRight.m_wallGridStrips=WallGridStripMode.SideWallDefault;
            m_wallRight.SetCurrentValue(WallBase.VisibleProperty,m_wallRight.m_bVisible);
            m_wallRight.SetCurrentValue(WallYZ.GridStripsProperty,WallGridStripYZ.Y);
            this.SetCurrentValue(WallOnRightProperty,m_wallRight);
m_listWalls.Add(m_wallRight);
}private void CreateWallBack()
                    {if(m_wallBack!=null){m_wallBack.Dispose();}
m_wallBack=new WallXY(this,WallType.Back);
            m_wallBack.m_bVisible=true;
            // r keeps the original first-dimension color, because the first AssignGridColor call
            // overwrites m_colorGridDim1 through ref. Each dimension is then given the other's
            // color, with its UI color updated alongside.
            ColorRD r=m_wallBack.m_colorGridDim1;
            ChartTools.AssignGridColor(ref m_wallBack.m_colorGridDim1,m_wallBack.m_colorGridDim2,ref m_wallBack.m_colorWallGridDim1UI);
            ChartTools.AssignGridColor(ref m_wallBack.m_colorGridDim2,r,ref m_wallBack.m_colorWallGridDim2UI);
            m_wallBack.m_wallGridStrips=WallGridStripMode.BackFrontWallDefault;
            m_wallBack.SetCurrentValue(WallBase.VisibleProperty,m_wallBack.m_bVisible);
	          // After the exchange, the X strip color comes from m_colorGridDim2 and the Y strip
	          // color from m_colorGridDim1.
	          m_wallBack.SetCurrentValue(WallXY.GridStripColorXProperty,m_wallBack.m_colorGridDim2.ToColor());
            m_wallBack.SetCurrentValue(WallXY.GridStripColorYProperty,m_wallBack.m_colorGridDim1.ToColor());
            m_wallBack.SetCurrentValue(WallXY.GridStripsProperty,WallGridStripXY.Y);
            this.SetCurrentValue(WallOnBackProperty,m_wallBack);
m_listWalls.Add(m_wallBack);
}private void CreateWallFront()
                    {ColorRD r=m_wallBack.m_colorGridDim1;
if(m_wallFront!=null){m_wallFront.Dispose();}
m_wallFront=new WallXY(this,WallType.Front);
            m_wallFront.m_bVisible=true;
            // r is reassigned to the new front wall's own first grid color, so the exchange below
            // uses only the front wall's colors, as for the back wall.
            r=m_wallFront.m_colorGridDim1;
            ChartTools.AssignGridColor(ref m_wallFront.m_colorGridDim1,m_wallFront.m_colorGridDim2,ref m_wallFront.m_colorWallGridDim1UI);
            ChartTools.AssignGridColor(ref m_wallFront.m_colorGridDim2,r,ref m_wallFront.m_colorWallGridDim2UI);
            m_wallFront.m_wallGridStrips=WallGridStripMode.BackFrontWallDefault;
            m_wallFront.SetCurrentValue(WallBase.VisibleProperty,m_wallFront.m_bVisible);
	          m_wallFront.SetCurrentValue(WallXY.GridStripColorXProperty,m_wallFront.m_colorGridDim2.ToColor());
            m_wallFront.SetCurrentValue(WallXY.GridStripColorYProperty,m_wallFront.m_colorGridDim1.ToColor());
            m_wallFront.SetCurrentValue(WallXY.GridStripsProperty,WallGridStripXY.Y);
            this.SetCurrentValue(WallOnFrontProperty,m_wallFront);
m_listWalls.Add(m_wallFront);
}private void CreateLegendBox()
                    {if(m_legendBox3D!=null){m_legendBox3D.Dispose();}
m_legendBox3D=new LegendBox3D(this);
            m_legendBox3D.m_position=LegendBoxPosition.BottomRight;
            m_legendBox3D.m_layout=LegendBoxLayout.VerticalColumnSpan;
            m_legendBox3D.m_bVisible=true;
            m_legendBox3D.SetCurrentValue(LegendBox3DBase.PositionProperty,m_legendBox3D.m_position);
            m_legendBox3D.SetCurrentValue(LegendBoxBase.LayoutProperty,m_legendBox3D.m_layout);
	            // The offset's X and Y properties are set to the offset's own current field
	            // values, so its dependency properties agree with m_iX and m_iY.
	            m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.XProperty,m_legendBox3D.m_offset.m_iX);
	            m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.YProperty,m_legendBox3D.m_offset.m_iY);
	            m_legendBox3D.SetCurrentValue(LegendBoxBase.VisibleProperty,m_legendBox3D.m_bVisible);
            this.SetCurrentValue(LegendBoxProperty,m_legendBox3D);
}private void CreateZoomPanOptions()
                    {m_zoomPanOptions = new ZoomPanOptions3D(this);
            this.SetCurrentValue(ZoomPanOptionsProperty,m_zoomPanOptions);
}private void CreateFrameBox()
                    {m_frameBoxInt = new FrameBox();
              m_frameBoxController = new FrameBoxController(this, m_frameBoxInt);
              this.SetCurrentValue(FrameBoxProperty,m_frameBoxInt);
}/// <summary>
        /// Dispose method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only when called with disposing true. The reference
            // clearing after this block runs in both cases.
            if (disposing)
            {
                // The render context is released first, before models release their geometry and
                // volume data.
                GetRenderContext().Release();


                if (m_listMeshModels != null)
                {
                    // Each mesh model releases its geometry before it is disposed, and the
                    // collection is then cleared so it holds no disposed models.
                    foreach (MeshModel mm in m_listMeshModels)
                    {
                        mm.ReleaseGeometry();
                        mm.Dispose();
                    }
                    m_listMeshModels.Clear();
                }

                if (m_listVolumeModels != null)
                {
                    // Volume models follow the same order: data released, model disposed, then the
                    // collection cleared.
                    foreach (VolumeModel vm in m_listVolumeModels)
                    {
                        vm.ReleaseVolumeData();
                        vm.Dispose();
                    }
                    m_listVolumeModels.Clear();
                }

                // These collections dispose their items through DisposeItems. Each is checked for
                // null first, because its field may never have been set.
                if (m_listAnnotations != null)
                {m_listAnnotations.DisposeItems();}

                if (m_listBarSeries3D != null)
                {m_listBarSeries3D.DisposeItems();}

                if (m_listRectangles != null)
                {m_listRectangles.DisposeItems();}

                if (m_listPolygons != null)
                {m_listPolygons.DisposeItems();}

                // Each axis is disposed if present. The fields are set to null further down.
                if (m_XAxisPrimary3D != null)
                {m_XAxisPrimary3D.Dispose();}

                if (m_XAxisSecondary3D != null)
                {m_XAxisSecondary3D.Dispose();}

                if (m_YAxisPrimary3D != null)
                {m_YAxisPrimary3D.Dispose();}

                if (m_YAxisSecondary3D != null)
                {m_YAxisSecondary3D.Dispose();}

                if (m_ZAxisPrimary3D != null)
                {m_ZAxisPrimary3D.Dispose();}

                if (m_ZAxisSecondary3D != null)
                {m_ZAxisSecondary3D.Dispose();}

                if (m_legendBox3D != null)
                { m_legendBox3D.Dispose(); }

                if (m_barViewOptions != null)
                { m_barViewOptions.Dispose(); }

                if (m_orientationArrowsOptions != null)
                { m_orientationArrowsOptions.Dispose(); }

                // Each wall held in a field is disposed here.
                if (m_wallBack != null)
                { m_wallBack.Dispose(); }

                if (m_wallBottom != null)
                { m_wallBottom.Dispose(); }

                if (m_wallFront != null)
                { m_wallFront.Dispose(); }

                if (m_wallLeft != null)
                { m_wallLeft.Dispose(); }

                if (m_wallRight != null)
                { m_wallRight.Dispose(); }

                if (m_wallTop != null)
                { m_wallTop.Dispose(); }

                if (m_zoomPanOptions != null)
                { m_zoomPanOptions.Dispose(); }

                if (m_frameBoxController != null)
                { m_frameBoxController.Dispose();}

                // The wall lists are disposed as a whole through DisposeAll.
                if (m_listWalls != null)
                {
                    m_listWalls.DisposeAll();
                }

                if (m_listSortedWalls != null)
                {
                    m_listSortedWalls.DisposeAll();
                }

                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }

            // DisposeInternal is called whatever the value of disposing, after the managed cleanup
            // above.
            DisposeInternal(disposing);

            // Dropping these references lets the sub-objects and collections be collected even
            // when disposing was false.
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
            m_listSortedWalls = null;
            m_listWalls = null;
            m_frameBoxController = null;
            m_frameBoxInt = null;
            m_dataCursor = null;
            
            // The base class is disposed last, after this view has released everything it created.
            base.Dispose(disposing);
        }


        #region public

        #region Axes

        /// <summary>
        /// Replaces the primary X axis and keeps the view and its series consistent.
        /// </summary>
        private void SetXAxisPrimary3D(Axes.AxisX3D value)
        {

            // The old axis is disposed only when a different instance is assigned. Assigning the
            // current axis again keeps it alive.
            if (m_XAxisPrimary3D != null && m_XAxisPrimary3D != value)
            { m_XAxisPrimary3D.Dispose(); }

            m_XAxisPrimary3D = value;
            // A non-null axis is reparented to this view. A null value is never stored, because
            // CreateXAxisPrimary builds and publishes a fresh default axis instead.
            if (m_XAxisPrimary3D != null)
            { m_XAxisPrimary3D.SetOwner(this); }
            else
            { CreateXAxisPrimary(); }


            // Series are told to drop their axis binding before listeners are notified, so nothing
            // keeps using the replaced axis.
            InvalidateSeriesAxisBindings();
            this.NotifyAxesChanged();
        }
        private void SetXAxisSecondary3D(Axes.AxisX3D value)
        {

            // The same replacement rules as the primary X axis apply to the secondary X axis.
            if (m_XAxisSecondary3D != null && m_XAxisSecondary3D != value)
            { m_XAxisSecondary3D.Dispose(); }

            m_XAxisSecondary3D = value;
            if (m_XAxisSecondary3D != null)
            { m_XAxisSecondary3D.SetOwner(this); }
            else
            { CreateXAxisSecondary(); }


            InvalidateSeriesAxisBindings();
            this.NotifyAxesChanged();
}        private void SetYAxisPrimary3D(Axes.AxisY3D value)
        {

            // The Y axis setters follow the same dispose, reparent or recreate, then rebind order.
            if (m_YAxisPrimary3D != null && m_YAxisPrimary3D != value)
            { m_YAxisPrimary3D.Dispose(); }

            m_YAxisPrimary3D = value;
            if (m_YAxisPrimary3D != null)
            { m_YAxisPrimary3D.SetOwner(this); }
            else
            { CreateYAxisPrimary(); }
            


            InvalidateSeriesAxisBindings();
            this.NotifyAxesChanged();
        }
        private void SetYAxisSecondary3D(Axes.AxisY3D value)
        {
            
            if (m_YAxisSecondary3D != null && m_YAxisSecondary3D != value)
            { m_YAxisSecondary3D.Dispose(); }

            m_YAxisSecondary3D = value;
            if (m_YAxisSecondary3D != null)
            { m_YAxisSecondary3D.SetOwner(this); }
            else
            { CreateYAxisSecondary(); }


            InvalidateSeriesAxisBindings();
            this.NotifyAxesChanged();
        }

        private void SetZAxisPrimary3D(Axes.AxisZ3D value)
        {
            
            // The Z axis setters follow the same order as the X and Y setters.
            if (m_ZAxisPrimary3D != null && m_ZAxisPrimary3D != value)
            { m_ZAxisPrimary3D.Dispose(); }

            m_ZAxisPrimary3D = value;
            if (m_ZAxisPrimary3D != null)
            { m_ZAxisPrimary3D.SetOwner(this); }
            else
            { CreateZAxisPrimary(); }


            InvalidateSeriesAxisBindings();
            this.NotifyAxesChanged();
        }
        private void SetZAxisSecondary3D(Axes.AxisZ3D value)
        {
            
            if (m_ZAxisSecondary3D != null && m_ZAxisSecondary3D != value)
            { m_ZAxisSecondary3D.Dispose(); }

            m_ZAxisSecondary3D = value;
            if (m_ZAxisSecondary3D != null)
            { m_ZAxisSecondary3D.SetOwner(this); }
            else
            { CreateZAxisSecondary(); }


            InvalidateSeriesAxisBindings();
            this.NotifyAxesChanged();
        }
        #endregion

        #region Walls

        /// <summary>
        /// Every series from GetAll3DSeries invalidates its axis binding. The axis setters call
        /// this after each axis change.
        /// </summary>
        private void InvalidateSeriesAxisBindings()
        {
            foreach(var s in GetAll3DSeries())
            {
               s.InvalidateAxisBinding();
            }
        }
        /// <summary>
        /// Wall on the left of the view.
        /// </summary>
        private void SetWallOnLeft(WallYZ value)
        {
            // The assigned wall is stored as it is. The previous wall is not disposed here.
            m_wallLeft = value;
            if (m_wallLeft != null)
            {
                // Whatever wall is assigned is forced to the Left type with an outward normal of
                // (-1, 0, 0), pointing along negative X.
                m_wallLeft.m_wallType = WallType.Left;
                m_wallLeft.m_normal.X = -1;
                m_wallLeft.m_normal.Y = 0;
                m_wallLeft.m_normal.Z = 0;
                m_wallLeft.SetOwner(this);
            }
            // m_bWallsChanged is set even when value is null, so clearing the wall also counts as
            // a change.
            m_bWallsChanged = true;
        }

        /// <summary>
        /// Wall on the right of the view.
        /// </summary>
        private void SetWallOnRight(WallYZ value)
        {
            
            // The right wall mirrors the left one: it is stored as given and not disposed when
            // replaced.
            m_wallRight = value;
            if (m_wallRight != null)
            {
                m_wallRight.m_wallType = WallType.Right;
                // The right wall's normal is (1, 0, 0), pointing along positive X, opposite the
                // left wall's.
                m_wallRight.m_normal.X = 1;
                m_wallRight.m_normal.Y = 0;
                m_wallRight.m_normal.Z = 0;
                m_wallRight.SetOwner(this);
            }
            // The change flag is set even when the wall is cleared to null.
            m_bWallsChanged = true;
        }


        #endregion



        #endregion
    }

  


}
