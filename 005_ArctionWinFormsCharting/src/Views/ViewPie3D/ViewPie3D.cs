/*
 * Draws a 3D pie or donut from a list of slices and routes pointer input to the chart title,
 * scroll bars, legend box, annotations, slice titles and the slices themselves. The move, press
 * and click handlers walk those elements in a fixed priority order and stop at the first one that
 * claims the event. The release handler instead passes the event to nearly every element. Slices
 * are hit-tested by casting a ray from the pointer pixel and sorting the hits by depth in
 * PositionOver. Every property setter stores its value and calls SetModified, which frees the
 * cached draw data of the legend box, slices and annotations unless the camera is the sender.
 * Material, legend box, zoom-pan options, slices and annotations are re-parented to this view
 * whenever they are replaced or SetParent runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using Arction.WinForms.Charting;
using SharpDX;

namespace Arction.WinForms.Charting.Views.ViewPie3D
{
    /// <summary>
    /// 3D pie view class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description( "3D pie view class." )]
    public class ViewPie3D : Arction.WinForms.Charting.Views.View3D.View3DBase
    {
        #region Public Delegates

        /// <summary>
        /// Delegate for CameraViewChanged event
        /// </summary>
        /// <param name="newCameraViewPoint"></param>
        /// <param name="view"></param>
        /// <param name="chart"></param>
        [Description("Delegate for CameraViewChanged event")]
        public delegate void CameraViewChangedHandler( Arction.WinForms.Charting.Views.View3D.Camera3D newCameraViewPoint, ViewPie3D view, LightningChart chart );

        /// <summary>
        /// Delegate for DimensionsChanged event
        /// </summary>
        /// <param name="newWidth"></param>
        /// <param name="newHeight"></param>
        /// <param name="newDepth"></param>
        /// <param name="view"></param>
        /// <param name="chart"></param>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, ViewPie3D view, LightningChart chart);

        #endregion Public Delegates

        #region Internal Variables

        /// <summary>
        /// Pie dimensions X 150"
        /// </summary>
        internal const float PieDimensionsX = 150;
        /// <summary>
        /// Pie dimensions Y 25"
        /// </summary>
        internal const float PieDimensionsY = 25;
        /// <summary>
        /// Pie dimensions Z 150"
        /// </summary>
        internal const float PieDimensionsZ = 150;

        /// <summary>
        /// Pie draw style.
        /// </summary>
        internal PieStyle3D m_enumPieStyle;

        /// <summary>
        /// Explode percent.
        /// </summary>
        internal double m_dExplodePercent = 10;

        /// <summary>
        /// Donut inner diameter in percents.
        /// </summary>
        internal double m_dDonutInnerPercent = 50;

        /// <summary>
        /// Titles draw style.
        /// </summary>
        internal PieTitleStyle m_titlesStyle;

        /// <summary>
        /// Number formatting string used when a numeric titles style is selected
        /// </summary>
        internal string m_strTitlesNumberFormat = "0.0";

        /// <summary>
        /// Rounding percentage.
        /// </summary>
        internal double m_dRoundingPercentage = 5;

        /// <summary>
        /// Start angle of the first pie item.
        /// </summary>
        internal double m_dStartAngle = 0;

        /// <summary>
        /// Lighting scheme.
        /// </summary>
        internal LightingScheme m_lightingScheme = LightingScheme.DirectionalFromCamera;

        /// <summary>
        /// List of pie items.
        /// </summary>
        internal List<PieSlice> m_listPieItems = new List<PieSlice>();

        /// <summary>
        /// List of user annotations.
        /// </summary>
        internal List<Annotations.Annotation3DPie> m_listAnnotations = new List<Annotations.Annotation3DPie>();

        /// <summary>
        /// Pie material.
        /// </summary>
        internal MaterialPie3D m_material;

        /// <summary>
        /// Legend box.
        /// </summary>
        internal LegendBoxPie3D m_legendBox3DPie;

        /// <summary>
        /// Zoom-rotate options, mouse buttons, etc..
        /// </summary>
        internal ZoomPanOptionsPie3D m_zoomPanOptions;

        /// <summary>
        /// Remember count of slices to detect change and set clear all draw objects for redraw of whole view.
        /// </summary>
        [NonSerialized]
        internal int m_nSliceCount;

        /// <summary>
        /// Sum of values of all pie items.
        /// </summary>
        [NonSerialized]
        internal double m_dTotalValuesOfSlices;
        #endregion Internal Variables

        #region Private Variables

        /// <summary>
        /// Lock for pie data.
        /// </summary>
        [NonSerialized]
        private object m_lockObject;

        /// <summary>
        /// Count of annotations
        /// </summary>
        [NonSerialized]
        private int m_nAnnotationCount = 0;

        /// <summary>
        /// List of positions over overlapping pie slices and the 3d user interactive device.
        /// </summary>
        [NonSerialized]
        private List<ObjectAtDepth> m_ayPositionOver;
        #endregion

        /// <summary>
        /// Constructor for Pie 3D View.
        /// </summary>
        /// <param name="owner"></param>
        public ViewPie3D( LightningChart owner )
            : base( owner )
        {
            // Initialize runs only after the base constructor has finished, which the light
            // replacement inside Initialize depends on.
            Initialize();
        }
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ViewPie3D()
        {
            // Assigns the same defaults as the field initializers and then runs the same
            // Initialize as the owner constructor. An instance built without an owner therefore
            // still gets a lock object, material, legend box, zoom-pan options and default lights.
            m_dExplodePercent = 10;
            m_dDonutInnerPercent = 50;
            m_strTitlesNumberFormat = "0.0";
            m_dRoundingPercentage = 5;
            m_lightingScheme = LightingScheme.DirectionalFromCamera;
            m_listPieItems = new List<PieSlice>();
            m_listAnnotations = new List<Annotations.Annotation3DPie>();
            Initialize();
        }

        /// <summary>
        /// Disposes a View3DPie object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned children are disposed only on the managed path. The slice, annotation and hit
            // lists are only cleared, so the slices and annotations themselves are not disposed by
            // this method.
            if (disposing)
            {
                if (m_material != null)
                {
                    m_material.Dispose();
                }
                if (m_legendBox3DPie != null)
                {
                    m_legendBox3DPie.Dispose();
                }
                if (m_listAnnotations != null)
                {
                    m_listAnnotations.Clear();
                }
                if (m_ayPositionOver != null)
                {
                    m_ayPositionOver.Clear();
                }
                if (m_listPieItems != null)
                {
                    m_listPieItems.Clear();
                }
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
            }

            // The material, legend box and zoom-pan references are dropped on both paths. Any code
            // that reads them after disposal must expect null.
            m_material = null;
            m_legendBox3DPie = null;
            m_zoomPanOptions = null;

            // Base disposal runs last, after this view has released its own children.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Object initializer.
        /// </summary>
        private void Initialize()
        {
            // The lock is created before anything else because CalculateTotalValuesOfSlices locks
            // on it. The field is not serialized, so OnDeserialized creates it again.
            m_lockObject = new object();

            // CreateMaterial and CreateLegendBox dispose any existing instance before replacing
            // it. CreateZoomPanOptions simply overwrites its field.
            CreateMaterial();
            CreateLegendBox();
            CreateZoomPanOptions();

            // Free memory, as lights are default one and created from base.
            ExtensionsClass.DisposeAndClear(m_listLights);
            // After this, the lights change through SetPredefinedLightingScheme in the
            // LightingScheme setter rather than through this path.
            m_listLights = new List<Arction.WinForms.Charting.Views.View3D.Light3D>(CreateDefaultLights());
        }

        /// <summary>
        /// Create material.
        /// </summary>
        private void CreateMaterial()
        {
            if (m_material != null)
            {
                m_material.Dispose();
            }
            // The new material is created with this view as its owner, so it can reach the view
            // from the start.
            m_material = new MaterialPie3D(this);
        }

        /// <summary>
        /// Create legend box.
        /// </summary>
        private void CreateLegendBox()
        {
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.Dispose();
            }
            m_legendBox3DPie = new LegendBoxPie3D(this);
        }

        /// <summary>
        /// Create camera.
        /// </summary>
        protected override void CreateCamera()
        {
            // The base camera is created first and then switched to the PiePerspective preset, so
            // every pie view starts from that viewpoint whatever the base default is.
            base.CreateCamera();
            m_camera.SetPredefinedCamera(PredefinedCamera.PiePerspective);
        }

        /// <summary>
        /// Create dimensions.
        /// </summary>
        protected override void CreateDimensions()
        {
            // Default extents are 150 wide, 25 high and 150 deep. SetPieSize keeps width and depth
            // equal, and Thickness reads and writes the height.
            m_dimensions = new SizeDoubleXYZ(this, PieDimensionsX, PieDimensionsY, PieDimensionsZ);
        }

        /// <summary>
        /// Create zoom pan options.
        /// </summary>
        private void CreateZoomPanOptions()
        {
            m_zoomPanOptions = new ZoomPanOptionsPie3D(this);
        }

        /// <summary>
        /// Change material preset.
        /// </summary>
        /// <param name="materialPreset"></param>
        private void ChangeMaterialPreset(MaterialPie3D materialPreset)
        {
            // The given material is adopted as is and re-parented to this view. Passing null does
            // not leave the field empty; a fresh default material is created instead.
            m_material = materialPreset;
            if (m_material != null)
            {
                m_material.SetParent( this );
            }
            else
            {
                CreateMaterial();
            }
        }

        /// <summary>
        /// Change custom legend box preset.
        /// </summary>
        /// <param name="legendBoxPreset"></param>
        private void ChangeLegendBoxPreset(LegendBoxPie3D legendBoxPreset)
        {
            // Unlike the material and zoom-pan presets, a null legend box is stored as null and
            // not replaced. Every reader of m_legendBox3DPie in this class therefore keeps its
            // null check.
            m_legendBox3DPie = legendBoxPreset;
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.SetParent(this);
            }
        }

        /// <summary>
        /// Change zoom pan options preset.
        /// </summary>
        /// <param name="zoomPanOptionsPreset"></param>
        private void ChangeZoomPanOptionsPreset(ZoomPanOptionsPie3D zoomPanOptionsPreset)
        {
            // A null preset is replaced by a fresh ZoomPanOptionsPie3D, so after this setter
            // DeviceButtonDown always finds an object when it reads the mouse button actions.
            m_zoomPanOptions = zoomPanOptionsPreset;
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.SetParent(this);
            }
            else
            {
                CreateZoomPanOptions();
            }
        }

        /// <summary>
        /// Dimensions (size) of the 3D chart view.
        /// </summary>
        [Browsable(false)]
        [Description("Dimensions (size) of the 3D chart view.")]
        public override SizeDoubleXYZ Dimensions
        {
            get
            {
                // Only a getter is exposed. Size changes go through SetPieSize and Thickness,
                // which write the fields of m_dimensions directly.
                return m_dimensions;
            }
        }

        /// <summary>
        /// Calculate total values of slices.
        /// </summary>
        internal void CalculateTotalValuesOfSlices()
        {
            // bChange becomes true as soon as one non-null slice is seen, not only when the sum
            // actually differs. Any list with a non-null slice therefore causes a full free of
            // draw data.
            bool bChange = false;
            lock(m_lockObject)
            {
                // The sum is rebuilt from zero under the lock, adding magnitudes and skipping NaN
                // values. For example, values 10, -5 and NaN give a total of 15.
                m_dTotalValuesOfSlices = 0;
                if (m_listPieItems != null)
                {
                    foreach (PieSlice slice in m_listPieItems)
                    {
                        if ( slice != null )
                        {
                            // Each counted slice is re-parented here as well, so slices added
                            // straight to the list become attached to this view.
                            slice.SetParent(this);
                            bChange = true;
                            if (!double.IsNaN(slice.m_dValue))
                            {
                                m_dTotalValuesOfSlices += Math.Abs(slice.m_dValue);
                            }
                        }
                    }
                }
            }
            if (bChange)
            {
                // Draw data is freed after the lock is released, so the lock guards only the
                // summation.
                FreeAllDrawData();
            }
        }

        /// <summary>
        /// Set draw obstacle type and free draw data.
        /// </summary>
        /// <param name="obstacleType"></param>
        internal void SetDrawObstacleType(DrawObstacleType obstacleType)
        {
            // The type is stored before freeing because FreeAllDrawData passes m_drawObstacleType
            // to every annotation.
            m_drawObstacleType = obstacleType;
            FreeDrawData();
        }

        /// <summary>
        /// Free draw data, so it is re-calculated when required.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Routes the base's free request to the full free, so the legend box, slices and
            // annotations are invalidated together.
            FreeAllDrawData();
        }

        /// <summary>
        /// Free draw data of legend box, pie slices and annotations.
        /// </summary>
        internal void FreeAllDrawData()
        {
            // The order is legend box, then slices, then annotations. Each part is skipped when
            // its reference is null.
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.FreeDrawData();
            }

            // Free pie slice draw data.
            if (m_listPieItems != null)
            {
                foreach (PieSlice pie in m_listPieItems)
                {
                    // The dirty flag marks the slice's cached geometry as no longer valid. The
                    // sub-corner object is disposed and then set to null, so a second free finds
                    // nothing to dispose, and the geometry cache is emptied.
                    pie.m_bDrawDataDirty = true;
                    ExtensionsClass.DisposeIfNotNull(pie.m_subCorners);
                    pie.m_subCorners = null;
                    if (pie.m_geometryCache != null)
                    {
                        pie.m_geometryCache.Clear();
                    }
                }
            }
            // Annotation draw data.
            if (m_listAnnotations != null)
            {
                foreach (Annotations.Annotation3DPie annotation in m_listAnnotations)
                {
                    // Annotations receive the obstacle type last stored by SetDrawObstacleType
                    // rather than an unconditional full free.
                    annotation.FreeDrawData(m_drawObstacleType);
                }
            }
        }

        /// <summary>
        /// Free draw data if necessary. Annotation or others what aren't sure if they need need redrawing.
        /// </summary>
        internal override void FreeDrawDataIfNecessary(bool extentsChanged = false)
        {
            // A true extentsChanged maps to ExtentsChanged and false maps to
            // ExtentsChangedOnlyMappingsUnaffected. The chosen type then goes through
            // FreeDrawDataOfType to both the base and the annotations.
            this.FreeDrawDataOfType(extentsChanged ? DrawObstacleType.ExtentsChanged : DrawObstacleType.ExtentsChangedOnlyMappingsUnaffected);
        }

        /// <summary>
        /// Free draw data if necessary. Nothing to do for the pie view.
        /// </summary>
        internal override void FreeDrawDataIfNecessary()
        {
        }

        /// <summary>
        /// Free draw data of the given obstacle type, also for annotations.
        /// </summary>
        /// <param name="obstacleType"></param>
        internal override void FreeDrawDataOfType(DrawObstacleType obstacleType = DrawObstacleType.All)
        {
            // The base frees its own data for the type first, and then each annotation is given
            // the same type. A null annotation list ends the call after the base work.
            base.FreeDrawDataOfType(obstacleType);
            if (m_listAnnotations == null)
            {
                return;
            }
            foreach (Annotations.Annotation3DPie annotation in m_listAnnotations)
            {
                annotation.FreeDrawData(obstacleType);
            }
        }

        /// <summary>
        /// Handle margins changed.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }

        #region Device Move

        /// <summary>
        /// User device moved.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="chart"></param>
        /// <param name="eventType"></param>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without a chart the move is reported as unhandled and no state is touched.
            if (this.Chart == null)
            {
                return false;
            }

            // Reset over.
            if (m_legendBox3DPie != null)
            {
                // The legend box's cached title areas are discarded on every move before any other
                // handling, including moves that the base then claims.
                m_legendBox3DPie.m_areaTitles = null;
                m_legendBox3DPie.m_areasTitlesCheckmark = null;
            }

            // Base functionality.
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
            {
                // When the base claims the move, none of this view's own elements are examined.
                return true;
            }

            // notOverAnything is the negation of m_bUserInteractiveDeviceIsOverGraph and is passed
            // to every handler below.
            bool notOverAnything = !m_bUserInteractiveDeviceIsOverGraph;

            Arction.RenderingDefinitions.Double2 mouse = this.ChartBackground.m_pointMousePositionPix;
            int nXpx = (int)mouse.X;
            int nYpx = (int)mouse.Y;
            // Pixel coordinates are truncated to integers. If MoveOnSameCoordinate returns true
            // for them, the move is reported unhandled and nothing below runs.
            if (MoveOnSameCoordinate(nXpx, nYpx))
            {
                return false;
            }

            // Find and refer to item that is being acted.
            UserInteractiveObject ibIgnoreFromHandling = null;
            // Check first if mouse is over some known user interactive object.
            if (!m_bPanZoomInProgress && m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice is UserInteractiveObject)
            {
                // An object already in an active state (anything but Idle, IdleOver or Release)
                // gets the move first. It is remembered in ibIgnoreFromHandling so the later
                // checks do not handle it a second time.
                UserInteractiveObject uio = m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice as UserInteractiveObject;
                if (uio.m_stateInteract != UserInteractiveObject.InteractionState.IdleOver && uio.m_stateInteract != UserInteractiveObject.InteractionState.Idle && uio.m_stateInteract != UserInteractiveObject.InteractionState.Release)
                {
                    // Do not update as object might want it differently.
                    ibIgnoreFromHandling = uio;
                    // If the active object does not claim the move, the device forgets it and the
                    // search continues through the normal priority order.
                    if (HandleDeviceMoveAction(eventArguments, notOverAnything, uio))
                    {
                        return true;
                    }
                    else
                    {
                        // Delayed state change detected.
                        m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = null;
                    }
                }
                else if (uio.m_stateInteract == UserInteractiveObject.InteractionState.Idle)
                {
                    // An Idle object no longer holds the device, so the remembered object is
                    // cleared. IdleOver and Release leave it in place.
                    m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = null;
                }
            }

            // View title to take in to account.
            if (ChartBackground.m_title.m_bVisible && ChartBackground.m_title.m_bUserInteraction &&
                (object)ChartBackground.m_title != ibIgnoreFromHandling)
            {
                // The chart title is tried before the scroll bars, legend box, annotations and
                // slices, unless it is the object already handled above.
                if (HandleDeviceMoveAction(eventArguments, notOverAnything, ChartBackground.m_title))
                {
                    return true;
                }
            }

            // Horizontal scroll bars
            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, notOverAnything, ibIgnoreFromHandling))
            {
                // Scroll bars come next, horizontal before vertical, and they also skip the object
                // already handled.
                return true;
            }

            //Vertical scroll bars
            if (HandleVerticalScrollBarsDeviceMove(eventArguments, notOverAnything, ibIgnoreFromHandling))
            {
                return true;
            }

            // Check legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction && (object)m_legendBox3DPie != ibIgnoreFromHandling)
            {
                m_legendBox3DPie.m_areaTitles = null;
                m_legendBox3DPie.m_areasTitlesCheckmark = null;
                // bStateUpdated records any highlight change, so the legend box can be flagged for
                // refresh on whichever later branch returns.
                bool bStateUpdated = false;

                // First check which item is over when legend due to mouse buttons state.
                if (m_legendBox3DPie.LegendBoxTitleStateUpdateEnabled())
                {
                    // bOver keeps at most one slice highlighted. The first slice whose legend
                    // title lies under the pointer is highlighted, and every other slice is
                    // unhighlighted.
                    bool bOver = false;
                    m_legendBox3DPie.m_bTitleStateIsOver = false;

                    // Unhighlight all in order to avoid possible more than one highlighted at the point.
                    IList<PieSlice> items;
                    items = this.m_listPieItems;
                    if ( items != null )
                    {
                        foreach (PieSlice item in items)
                        {
                            // Each slice is used through its LegendBoxObject view. Its
                            // OwnerReference decides which slice's highlight changes, and the
                            // earlier highlight is saved so a change can be detected.
                            LegendBoxObject lbo = (LegendBoxObject) item;

                            // Cache state.
                            PieSlice ps = lbo.OwnerReference as PieSlice;
                            bool updateLegendBoxStateIsHighlight = false;
                            if (ps != null)
                            {
                                updateLegendBoxStateIsHighlight = ps.m_bIsHighlight;
                                IHighlightingItemInt ihl = ps;
                                // The title hit test runs only until a match is found. Once bOver
                                // is true, later slices skip the test and are unhighlighted.
                                if (!bOver && lbo.IsPositionOverTitle(nXpx, nYpx, m_legendBox3DPie, this))
                                {
                                    if (ihl != null)
                                    {
                                        ihl.SetHighlight(true);
                                    }
                                    bStateUpdated = true;
                                    bOver = true;
                                }
                                else if (ihl != null)
                                {
                                    // When a slice's highlight differs from the saved value,
                                    // VisibilityChanged is called with the new state and
                                    // bStateUpdated is set.
                                    ihl.SetHighlight(false);
                                }
                            }

                            // If state changed update appearance as well.
                            if ((ps != null) && (updateLegendBoxStateIsHighlight != ps.m_bIsHighlight))
                            {
                                // Did change so need to update serie appearance.
                                VisibilityChanged(ps.m_bIsHighlight, ps);

                                // Update legend box.
                                bStateUpdated = true;
                            }
                        }
                    }

                    // A title hit returns at once. The previous interaction state is saved, the
                    // box is flagged as over a title and updated, and it becomes the device's
                    // object only if no other object holds it.
                    if (bOver)
                    {
                        m_legendBox3DPie.m_stateInteractPrevious = m_legendBox3DPie.m_stateInteract;
                        m_legendBox3DPie.m_bTitleStateIsOver = true;
                        if (m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice == null)
                        {
                            m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = m_legendBox3DPie;
                        }
                        m_legendBox3DPie.m_bStateUpdated = true;
                        return true;
                    }
                }

                // Check if state updated for any item.
                if ( m_legendBox3DPie.m_bTitleStateIsOver && m_legendBox3DPie.m_stateInteract == UserInteractiveObject.InteractionState.Idle )
                {
                    // Unhighlight all.
                    IList<PieSlice> items;
                    // This block is reached with the flag still set only when
                    // LegendBoxTitleStateUpdateEnabled returned false, because the block above
                    // clears the flag and returns whenever it finds a hit. It unhighlights every
                    // slice while the legend box is Idle.
                    items = this.m_listPieItems;
                    if ( items != null )
                    {
                        foreach(PieSlice item in items)
                        {
                            LegendBoxObject lbo = (LegendBoxObject) item;

                            PieSlice s = lbo.OwnerReference as PieSlice;
                            if ( s != null)
                            {
                                IHighlightingItemInt ihl = s;
                                if ( ihl != null )
                                {
                                    ihl.SetHighlight( false );
                                }
                            }
                        }
                    }

                    m_legendBox3DPie.m_bTitleStateIsOver = false;
                }

                // Check scroll bar move.
                if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, notOverAnything))
                {
                    // A highlight change found above is still passed to the legend box when a
                    // scroll bar or the box itself claims the event.
                    if (bStateUpdated)
                    {
                        m_legendBox3DPie.m_bStateUpdated = true;
                    }
                    return true;
                }
                if (HandleDeviceMoveAction(eventArguments, notOverAnything, m_legendBox3DPie))
                {
                    if (bStateUpdated)
                    {
                        m_legendBox3DPie.m_bStateUpdated = true;
                    }
                    return true;
                }
                // Even when nothing claimed the move, a highlight change makes the move count as
                // handled, so annotations and slices are not examined.
                if (bStateUpdated)
                {
                    return true;
                }
            }


            // Annotations.
            int nAnnotation = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            // Annotations are walked from the end of the list, so a later annotation gets the move
            // before an earlier one. Hidden annotations and the object already handled are
            // skipped.
            for (int i = nAnnotation - 1; 0 <= i; i--)
            {
                Annotations.Annotation3DPie annotation = m_listAnnotations[i];
                if (annotation.m_bVisible && ((object)annotation != ibIgnoreFromHandling))
                {
                    if (HandleDeviceMoveAction(eventArguments, notOverAnything, annotation))
                    {
                        return true;
                    }
                }
            }

            // Pie titles.
            if (m_listPieItems != null)
            {
                foreach (PieSlice pieSlice in m_listPieItems)
                {
                    // Slice titles are offered the move in list order, and the first title that
                    // claims it ends the search.
                    if (HandleDeviceMoveAction(eventArguments, notOverAnything, pieSlice.m_title))
                    {
                        return true;
                    }
                }
            }

            // Ray.
            m_rayMousePositionCoordinate = ScreenPositionToRay(new SharpDX.Vector2((float)nXpx, (float)nYpx));

            // Pie slice.
            object oObjectOver = PositionOver(nXpx, nYpx, eventArguments.ButtonsState, m_rayMousePositionCoordinate);

            // When PositionOver returns a slice, only that first entry of the depth-sorted hits
            // gets hover handling. When no slice is hit, every slice except the one already
            // handled gets hover handling, so each can update its state for a pointer that is over
            // none of them.
            if (oObjectOver is PieSlice)
            {
                if (HandleDeviceMoveAction(eventArguments, eventType, oObjectOver as PieSlice, DeviceInteractionScope.Hover))
                {
                    return true;
                }
            }
            else
            {
                if (m_listPieItems != null)
                {
                    foreach (PieSlice pieSlice in m_listPieItems)
                    {
                        if ((object)pieSlice != ibIgnoreFromHandling && HandleDeviceMoveAction(eventArguments, eventType, pieSlice, DeviceInteractionScope.Hover))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Update legend box over for pie slice.
        /// </summary>
        /// <param name="updateLegendBoxContent"></param>
        /// <param name="pieSlice"></param>
        private void VisibilityChanged(bool updateLegendBoxContent, PieSlice pieSlice)
        {
            // Forwards the new highlight flag and the slice to the legend box, and does nothing
            // for a null slice. In this class it is called only when a slice's highlight actually
            // changed during a move.
            if (pieSlice != null)
            {
                this.m_legendBox3DPie.UpdateLegendBoxAppearanceForSliceOver(updateLegendBoxContent, pieSlice);
            }
        }

        #endregion

        #region Device Button Down

        /// <summary>
        /// User device button down.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (this.Chart == null)
            {
                return false;
            }

            // Base functionality.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            // The base press handling has already run and its result is not used, so this view's
            // elements are checked even when the base acted on the press.
            bool notOverAnything = !m_bUserInteractiveDeviceIsOverGraph;

            Arction.RenderingDefinitions.Double2 mouse = this.ChartBackground.m_pointMousePositionPix;
            int nXpx = (int)mouse.X;
            int nYpx = (int)mouse.Y;

            // View title to take in to account.
            if (ChartBackground.m_title != null && ChartBackground.m_title.m_bVisible && ChartBackground.m_title.m_bUserInteraction)
            {
                // A press on the title is handled only when the title may be dragged. Otherwise
                // the press passes on to the scroll bars and the rest.
                if (ChartBackground.m_title.m_bAllowDragging)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, notOverAnything, ChartBackground.m_title))
                    {
                        return true;
                    }
                }
            }

             // Horizontal scroll bars
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, notOverAnything))
            {
                return true;
            }

            //Vertical scroll bars
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, notOverAnything))
            {
                return true;
            }

            // Legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                // Check position over has been updated.
                if (nXpx >= m_legendBox3DPie.m_calculatedRectangleBorders.X &&
                    nXpx <= m_legendBox3DPie.m_calculatedRectangleBorders.Right &&
                    nYpx >= m_legendBox3DPie.m_calculatedRectangleBorders.Y &&
                    nYpx <= m_legendBox3DPie.m_calculatedRectangleBorders.Bottom)
                {
                    // Inside the legend box's last calculated border rectangle, edges included,
                    // the cached title areas are discarded. The press is claimed if it lands on a
                    // slice's checkbox when checkboxes are shown, or on a slice's title area when
                    // they are not.
                    m_legendBox3DPie.m_areaTitles = null;
                    m_legendBox3DPie.m_areasTitlesCheckmark = null;
                    // Check which item is over, when legend due to mouse buttons state.
                    // Both regular or checkmark.
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice ps in m_listPieItems)
                        {
                            LegendBoxObject lbo = (LegendBoxObject)ps;
                            if (lbo.IsPositionOverCheckMark(nXpx, nYpx, m_legendBox3DPie, this))
                            {
                                // Title found.
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice ps in m_listPieItems)
                        {
                            LegendBoxObject lbo = (LegendBoxObject)ps;
                            if (lbo.IsPositionOverTitleArea(nXpx, nYpx, m_legendBox3DPie, this))
                            {
                                // Title found.
                                return true;
                            }
                        }
                    }
                }

                // Check scroll bar button down
                if (this.HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, notOverAnything))
                {
                    return true;
                }

                // Check user interactions like drag, resize, rotate.
                if ( HandleDeviceButtonDownAction(eventArguments, notOverAnything, m_legendBox3DPie ) )
                {
                    return true;
                }
            }

            // Annotations.
            int nAnnotation = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            // Annotations are tried from last to first, and the first one whose handler accepts
            // the press ends the method.
            if (0 < nAnnotation)
            {
                for (int i = nAnnotation - 1; 0 <= i; i--)
                {
                    Annotations.Annotation3DPie annotation = m_listAnnotations[i];
                    if (HandleDeviceButtonDownAction(eventArguments, notOverAnything, annotation))
                    {
                        return true;
                    }
                }
            }

            // Pie titles.
            if (m_listPieItems != null)
            {
                foreach (PieSlice pieSlice in m_listPieItems)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, notOverAnything, pieSlice.m_title))
                    {
                        return true;
                    }
                }
            }

            // Ray.
            m_rayMousePositionCoordinate = ScreenPositionToRay(new SharpDX.Vector2((float)nXpx, (float)nYpx));

            // Pie slice.
            object oObjectOver = PositionOver(nXpx, nYpx, eventArguments.ButtonsState, m_rayMousePositionCoordinate);

            // Any UserInteractiveObject returned by PositionOver gets press handling. PositionOver
            // adds only slices, so this is the first slice in the depth-sorted hits.
            if (oObjectOver is UserInteractiveObject && HandleDeviceButtonDownAction(eventArguments, notOverAnything, oObjectOver as UserInteractiveObject))
            {
                return true;
            }

            // Mouse actions.
            bool leftPressed = eventArguments.IsButtonPressed( UserInteractiveDeviceButton.Primary );
            bool rightPressed = eventArguments.IsButtonPressed( UserInteractiveDeviceButton.Secondary );
            bool middlePressed = eventArguments.IsButtonPressed( UserInteractiveDeviceButton.Tertiary );
            // A pressed button starts rotation when its configured action is Rotate and panning
            // when it is Pan. Both blocks are checked, so two held buttons with different actions
            // can start both.
            if ( (leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Rotate ) ||
                 ( rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Rotate ) ||
                 ( middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Rotate ) )
            {
                // Rotate.
                BeginRotate(new Arction.RenderingDefinitions.Double2((double)nXpx, (double)nYpx), eventArguments.PointerId);

                // The pointer pixel, camera target, location, up vector, view direction and all
                // three rotation angles are copied exactly as they were at the press.
                m_pointPanZoomStartMousePix = new PointInt(nXpx, nYpx);
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_location;
                m_vPanZoomStartCamUpVector = m_camera.m_upVector;
                m_vPanZoomStartCamViewDir = m_camera.m_viewDirection;
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;
            }
            if ((leftPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Pan) ||
                 (rightPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Pan) ||
                 (middlePressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Pan))
            {
                // Pan.
                m_lastMouseButtonAction = UserInteractiveDeviceButtonAction3D.Pan;
                // Panning records the same starting values except the rotation angles. It also
                // sets m_lastMouseButtonAction to Pan, which DeviceButtonUp resets to None.
                m_pointPanZoomStartMousePix = new PointInt(nXpx, nYpx);
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_location;
                m_vPanZoomStartCamUpVector = m_camera.m_upVector;
                m_vPanZoomStartCamViewDir = m_camera.m_viewDirection;
            }

            // Returns false even after a rotate or pan has started, so the press is not reported
            // as handled by an element.
            return false;
        }

        #endregion

        #region Device Click

        /// <summary>
        /// User device clicked.
        /// </summary>
        /// <param name="eventArguments"></param>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Base functionality.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // The base click handling has run first and its result is not used.
            bool notOverAnything = !m_bUserInteractiveDeviceIsOverGraph;

            Arction.RenderingDefinitions.Double2 mouse = this.ChartBackground.m_pointMousePositionPix;
            int nXpx = (int)mouse.X;
            int nYpx = (int)mouse.Y;

            // View title to take in to account.
            if (ChartBackground.m_title.m_bVisible && ChartBackground.m_title.m_bUserInteraction)
            {
                // Clicks differ from moves and presses: each element's HandleDeviceClick is
                // called, and the element counts as having taken the click when its state is no
                // longer Idle. At that point it becomes the device's current object.
                ChartBackground.m_title.HandleDeviceClick(eventArguments, eventType, DeviceInteractionScope.Hover, true, notOverAnything, false);
                if (ChartBackground.m_title.m_stateInteract != UserInteractiveObject.InteractionState.Idle)
                {
                    m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = ChartBackground.m_title;
                    return true;
                }
            }

            // Horizontal scroll bars
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, notOverAnything))
            {
                return true;
            }

            //Vertical scroll bars
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, notOverAnything))
            {
                return true;
            }

            // Legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                // Check position over has been updated.
                if (nXpx >= m_legendBox3DPie.m_calculatedRectangleBorders.X &&
                    nXpx <= m_legendBox3DPie.m_calculatedRectangleBorders.Right &&
                    nYpx >= m_legendBox3DPie.m_calculatedRectangleBorders.Y &&
                    nYpx <= m_legendBox3DPie.m_calculatedRectangleBorders.Bottom)
                {
                    // This uses the same checkbox-or-title hit test as a press, and a hit claims
                    // the click before the scroll bars or the box itself are tried.
                    m_legendBox3DPie.m_areaTitles = null;
                    m_legendBox3DPie.m_areasTitlesCheckmark = null;

                    // Check which item is over, when legend due to mouse buttons state.
                    // Both regular or checkmark.
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice ps in m_listPieItems)
                        {
                            LegendBoxObject lbo = (LegendBoxObject)ps;
                            if (lbo.IsPositionOverCheckMark(nXpx, nYpx, m_legendBox3DPie, this))
                            {
                                // Title found.
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice ps in m_listPieItems)
                        {
                            LegendBoxObject lbo = (LegendBoxObject)ps;
                            if (lbo.IsPositionOverTitleArea(nXpx, nYpx, m_legendBox3DPie, this))
                            {
                                // Title found.
                                return true;
                            }
                        }
                    }
                }

                 // Check scroll bar click
                if (this.HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, notOverAnything))
                {
                    return true;
                }

                // Check click inside.
                m_legendBox3DPie.HandleDeviceClick(eventArguments, eventType, DeviceInteractionScope.Hover, false, notOverAnything, false);
                if (m_legendBox3DPie.m_stateInteract != UserInteractiveObject.InteractionState.Idle)
                {
                    m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = m_legendBox3DPie;
                    return true;
                }
            }

            // Annotations.
            int nAnnotation = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            for (int i = nAnnotation - 1; 0 <= i; i--)
            {
                Annotations.Annotation3DPie annotation = m_listAnnotations[i];
                // Each annotation gets the click from last to first, with false passed where other
                // elements receive notOverAnything. The first annotation left non-Idle takes the
                // device.
                annotation.HandleDeviceClick(eventArguments, eventType, DeviceInteractionScope.Hover, false, false, false);
                if (annotation.m_stateInteract != UserInteractiveObject.InteractionState.Idle)
                {
                    m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = annotation;
                    // When the clicked annotation is highlighted, every other highlighted
                    // annotation is unhighlighted. Only that other annotation's draw data is
                    // freed, with ChangeOnlyOneObject, so at most one annotation stays
                    // highlighted.
                    if (annotation.m_bIsHighlight)
                    {
                        // Also update all other elements if they are highlighted.
                        bool bUpdateComponents = false;
                        foreach (Annotations.Annotation3DPie an in this.m_listAnnotations)
                        {
                            if ((object)an != (object)annotation && an.m_bIsHighlight)
                            {
                                an.m_bIsHighlight = false;
                                an.FreeDrawData(DrawObstacleType.ChangeOnlyOneObject);
                                bUpdateComponents = true;
                            }
                        }
                        if (bUpdateComponents)
                        {
                            // SetModified runs once after the loop and only if another annotation
                            // changed. With this view as sender it also frees all draw data.
                            SetModified(this, this, 0, "");
                        }
                    }
                    return true;
                }
            }

            // Pie titles.
            if (m_listPieItems != null)
            {
                foreach (PieSlice pieSlice in m_listPieItems)
                {
                    Titles.SeriesTitle3D title = pieSlice.m_title;
                    title.HandleDeviceClick(eventArguments, eventType, DeviceInteractionScope.Hover, true, notOverAnything, false);
                    if (title.m_stateInteract != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = title;
                        return true;
                    }
                }
            }

            // Ray.
            m_rayMousePositionCoordinate = ScreenPositionToRay(new SharpDX.Vector2((float)nXpx, (float)nYpx));

            // Pie slice.
            UserInteractiveObject uioObject = PositionOver(nXpx, nYpx, eventArguments.ButtonsState, m_rayMousePositionCoordinate) as UserInteractiveObject;
            // The first slice in the depth-sorted hits gets the click with the stored ray and the
            // Click scope. It claims the event only if its state is not Idle afterwards.
            if (uioObject != null)
            {
                if (uioObject is PieSlice)
                {
                    (uioObject as PieSlice).HandleDeviceClick(eventArguments, eventType, m_rayMousePositionCoordinate, DeviceInteractionScope.Click);
                }
                if (uioObject.m_stateInteract != UserInteractiveObject.InteractionState.Idle)
                {
                    m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = uioObject;
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Device Button Up

        /// <summary>
        /// User device button up.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="chart"></param>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // With no chart the method returns before the pan or rotate state below is reset.
            if (this.Chart == null)
            {
                return false;
            }

            // When the button is released, the pending pan or rotate action and progress flag are
            // cleared.
            m_lastMouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
            m_bPanZoomInProgress = false;

            // Cache state.
            bool notOverAnything = !m_bUserInteractiveDeviceIsOverGraph;
            // setIdleOnOthers and bObjectActed pass by reference through every release handler
            // below, so each later element sees whether an earlier one has already acted.
            bool setIdleOnOthers = true;
            bool bObjectActed = false;

            Arction.RenderingDefinitions.Double2 mouse = this.ChartBackground.m_pointMousePositionPix;
            int nXpx = (int)mouse.X;
            int nYpx = (int)mouse.Y;

            // View title to take in to account.
            if (ChartBackground.m_title.m_bVisible && ChartBackground.m_title.m_bUserInteraction)
            {
                // The release goes to every element in turn without stopping at the first that
                // acts. The exceptions are legend checkbox and title hits, which return at once.
                HandleDeviceButtonUpAction(eventArguments, eventType, notOverAnything, ref setIdleOnOthers, ref bObjectActed, ChartBackground.m_title);
            }

            // Horizontal scroll bars
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, notOverAnything, ref setIdleOnOthers, ref bObjectActed);

            //Vertical scroll bars
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, notOverAnything, ref setIdleOnOthers, ref bObjectActed);

            // Legend box.
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                // Check position over has been updated.
                if (nXpx >= m_legendBox3DPie.m_calculatedRectangleBorders.X &&
                    nXpx <= m_legendBox3DPie.m_calculatedRectangleBorders.Right &&
                    nYpx >= m_legendBox3DPie.m_calculatedRectangleBorders.Y &&
                    nYpx <= m_legendBox3DPie.m_calculatedRectangleBorders.Bottom)
                {
                    // Check which item is over, when legend due to mouse buttons state.
                    // Both regular or checkmark.
                    m_legendBox3DPie.m_areaTitles = null;
                    m_legendBox3DPie.m_areasTitlesCheckmark = null;
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice ps in m_listPieItems)
                        {
                            LegendBoxObject lbo = (LegendBoxObject)ps;
                            if (lbo.ReleaseOverCheckMark(nXpx, nYpx, m_legendBox3DPie, this))
                            {
                                // Title found.
                                if (m_legendBox3DPie.m_areaTitles != null)
                                {
                                    // m_areaTitles was set to null just before this loop, so it is
                                    // non-null here only if ReleaseOverCheckMark assigned it. In
                                    // that case the slice's explode flag is flipped.
                                    ps.m_bExplode = !ps.m_bExplode;
                                }
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice ps in m_listPieItems)
                        {
                            LegendBoxObject lbo = (LegendBoxObject)ps;
                            if (lbo.ReleaseOverTitle(nXpx, nYpx, m_legendBox3DPie, this))
                            {
                                // Title found.
                                return true;
                            }
                        }
                    }
                }

                 // Check scroll bar button up
                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, notOverAnything, ref setIdleOnOthers, ref bObjectActed);

                // Check legend box itself.
                HandleDeviceButtonUpAction(eventArguments, eventType, notOverAnything, ref setIdleOnOthers, ref bObjectActed, m_legendBox3DPie);
            }

            // Annotations.
            int nAnnotation = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            if (0 < nAnnotation)
            {
                for (int i = nAnnotation - 1; 0 <= i; i--)
                {
                    Annotations.Annotation3DPie annotation = m_listAnnotations[i];
                    // Every annotation gets the release, from last to first, and none of them ends
                    // the method.
                    HandleDeviceButtonUpAction(eventArguments, eventType, notOverAnything, ref setIdleOnOthers, ref bObjectActed, annotation);
                }
            }

            // Pie slice titles.
            if (m_listPieItems != null)
            {
                // Slice titles likewise each receive the release, in list order.
                foreach (PieSlice pieSlice in m_listPieItems)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, notOverAnything, ref setIdleOnOthers, ref bObjectActed, pieSlice.m_title);
                }
            }

            // Ray.
            m_rayMousePositionCoordinate = ScreenPositionToRay(new SharpDX.Vector2((float)nXpx, (float)nYpx));

            // Pie slice.
            UserInteractiveObject uio = PositionOver(nXpx, nYpx, eventArguments.ButtonsState, m_rayMousePositionCoordinate) as UserInteractiveObject;

            // The first slice in the depth-sorted hits gets the release as a click, and the return
            // value of HandleDeviceClick decides whether it acted.
            if (uio != null)
            {
                bool bActed = false;
                if (uio is PieSlice)
                {
                    bActed = (uio as PieSlice).HandleDeviceClick(eventArguments, eventType, m_rayMousePositionCoordinate, DeviceInteractionScope.Click);
                }
                if (bActed)
                {
                    // If an earlier element already acted, so that setIdleOnOthers is false, the
                    // slice is set to Idle straight away. It becomes the device's object only when
                    // none is set.
                    if (!setIdleOnOthers)
                    {
                        ViewBase.SetInteractiveObjectToIdle(uio);
                    }

                    if (m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice == null)
                    {
                        m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = uio;
                    }
                    setIdleOnOthers = false;
                    bObjectActed = true;
                }
            }

            // m_ayPositionOver was filled by the PositionOver call above and is still in depth
            // order. Every hit after the first is set to Idle; for example, with three overlapping
            // slices hit, entries 1 and 2 are idled and entry 0 keeps its state.
            int cnt = m_ayPositionOver.Count;
            if (1 < cnt)
            {
                for(int i = 1; i < cnt; i++)
                {
                    ViewBase.SetInteractiveObjectToIdle(m_ayPositionOver[i].m_component as UserInteractiveObject);
                }
            }

            return bObjectActed;
        }

        #endregion

        #region Device Wheel

        /// <summary>
        /// User device wheel scrolled.
        /// </summary>
        /// <param name="eventArguments"></param>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Cache state.
            bool notOverAnything = !m_bUserInteractiveDeviceIsOverGraph;

            // Check first if mouse is over some known user interactive object.
            if (!m_bPanZoomInProgress && m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice is UserInteractiveObject)
            {
                // An object in the middle of an interaction (not Idle or IdleOver) gets the wheel
                // first, and the wheel counts as handled only if the object stays non-Idle
                // afterwards. Otherwise the base handles the wheel.
                UserInteractiveObject uio = m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice as UserInteractiveObject;
                if (uio.m_stateInteract != UserInteractiveObject.InteractionState.IdleOver && uio.m_stateInteract != UserInteractiveObject.InteractionState.Idle)
                {
                    uio.HandleDeviceClick(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, DeviceInteractionScope.Hover, false, notOverAnything, false);
                    // If acted.
                    if (uio.m_stateInteract != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }

            // Base functionality.
            if (base.WheelScrolled(eventArguments, chart))
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Device move action.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="component"></param>
        /// <param name="interactionScope"></param>
        internal override bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, UserInteractiveObject component, DeviceInteractionScope interactionScope)
        {
            // Slices are handled here with the caller's stored ray and their own
            // HandleDeviceClick. Any other component goes to the base implementation, whose result
            // is returned directly.
            bool ret = false;

            if (component is PieSlice )
            {
                (component as PieSlice).HandleDeviceClick(eventArguments, eventType, m_rayMousePositionCoordinate, interactionScope);
            }
            else
            {
                return base.HandleDeviceMoveAction(eventArguments, eventType, component, interactionScope);
            }

            // Because && binds tighter than ||, this branch is taken in two cases. One is a
            // component that is the device's current object and is IdleOver. The other is a
            // component in any of the listed active states, whether or not it is the current
            // object.
            if ((component == m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice &&
                (component.m_stateInteract == UserInteractiveObject.InteractionState.IdleOver) ||
                (component.m_stateInteract == UserInteractiveObject.InteractionState.Drag ||
                 component.m_stateInteract == UserInteractiveObject.InteractionState.Resize ||
                 component.m_stateInteract == UserInteractiveObject.InteractionState.Rotate ||
                 component.m_stateInteract == UserInteractiveObject.InteractionState.Selecting ||
                 component.m_stateInteract == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
                 component.m_stateInteract == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
                 component.m_stateInteract == UserInteractiveObject.InteractionState.Selected)))
            {
                // Acted.
                component.m_bStateUpdated = true;

                ret = true;

                // The component becomes the device's object only if none is set; an existing
                // object is never replaced here.
                if (m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice == null)
                {
                    m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = component;
                }
            }
            else if (component.m_stateInteract == UserInteractiveObject.InteractionState.IdleOver ||
                     component.m_stateInteract == UserInteractiveObject.InteractionState.Release)
            {
                // Mouse is over.
                if (m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice == null)
                {
                    // A component that is IdleOver but not current, or in Release, also counts as
                    // handled and claims the device only if it is free.
                    m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = component;
                }
                ret = true;
            }
            else if (component.m_stateInteract == UserInteractiveObject.InteractionState.Idle)
            {
                // Component is idle.
                if (m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice == component)
                {
                    if (component is Annotations.AnnotationBase)
                    {
                        // Special handling for annotations. Its mouseover state ie kept until other objects position becomes "over" or select modes.
                        if (!((component as Annotations.AnnotationBase).m_bIsHighlight))
                        {
                            m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = null;
                        }
                    }
                    else
                    {
                        m_currentUserInteractiveDevice.m_objectOverUserInteractiveDevice = null;
                    }
                }
            }

            // An Idle component returns false, so callers keep searching further elements.
            return ret;
        }

        /// <summary>
        /// Pan zoom mouse move.
        /// </summary>
        internal override void PanZoomMouseMove()
        {
            base.PanZoomMouseMove();
        }

        /// <summary>
        /// Position over.
        /// </summary>
        /// <param name="xPix"></param>
        /// <param name="yPix"></param>
        /// <param name="buttonState"></param>
        /// <param name="ray"></param>
        /// <param name="skipAnimations"></param>
        /// <returns></returns>
        internal object PositionOver(int xPix, int yPix, ButtonState buttonState, SharpDX.Ray ray, bool skipAnimations = false)
        {
            object oRet = null;

            // Clear mouse over.
            if (m_ayPositionOver == null)
            {
                // The hit list is created on the first call with capacity 10 and reused after
                // that. It is emptied on each call and refilled with every slice that passes its
                // IsPositionOver test, together with that slice's depth and the button state.
                m_ayPositionOver = new List<ObjectAtDepth>(10);
            }
            else
            {
                m_ayPositionOver.Clear();
            }

            // Pie slice.
            float zMin = -1;
            if (m_listPieItems != null)
            {
                foreach (PieSlice slice in m_listPieItems)
                {
                    // zMin receives each slice's hit depth from the out parameter, so its starting
                    // -1 is never stored.
                    if (slice.IsPositionOver(xPix, yPix, ray, out zMin))
                    {
                        ObjectAtDepth positionOverItem = default(ObjectAtDepth);
                        positionOverItem.m_component = slice;
                        positionOverItem.m_distanceFromPositionOverOrigin = zMin;
                        positionOverItem.m_buttonState = buttonState;
                        m_ayPositionOver.Add(positionOverItem);
                    }
                }
            }

            if (m_ayPositionOver.Count > 0)
            {
                // Hits are sorted with View3D.CompareObjectAtDepth and the first entry is
                // returned. DeviceButtonUp relies on the list staying in this order until the next
                // call, and with no hits the result is null.
                Comparison<ObjectAtDepth> compDistance = new Comparison<ObjectAtDepth>(Views.View3D.View3D.CompareObjectAtDepth);
                m_ayPositionOver.Sort(compDistance);

                // Use first one.
                oRet = m_ayPositionOver[0].m_component;
            }
            else
            {
                oRet = null;
            }
            return oRet;
        }

        /// <summary>
        /// Set the size (diameter) of pie in scene units (mm or inch).
        /// </summary>
        /// <param name="size"></param>
        public void SetPieSize(float size)
        {
            // Sizes below 1 are raised to 1, so the width never becomes zero and the ratio
            // computed on the next call stays finite.
            if (size < 1)
            {
                size = 1;
            }

            // The ratio is taken before the width is overwritten, and the height is scaled by it
            // so the thickness keeps its proportion. For example, width 150, height 25 and size
            // 300 give ratio 2, width and depth 300, and height 50. Depth is set to the size, not
            // scaled.
            double ratio = size / m_dimensions.m_dWidth;

            m_dimensions.m_dWidth = size;
            m_dimensions.m_dDepth = size;

            m_dimensions.m_dHeight *= ratio;

            // Force creation of new view.
            SetModified( this, this, 1024, "" );
        }

        /// <summary>
        /// Zoom pan options.
        /// </summary>
        /// <returns></returns>
        internal override Views.View3D.ZoomPanOptions3DBase GetZoomPanOptions()
        {
            // The pie-specific options are returned through the base type, and the result is null
            // after Dispose.
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Get view 3D positions.
        /// </summary>
        /// <returns></returns>
        internal override List<Vector3> GetView3DPositions()
        {
            // Adds rim points for every non-empty slice to the positions returned by the base, at
            // both the top and bottom faces. Exploded slices use a radius enlarged by
            // ExplodePercents.
            var listPositions = base.GetView3DPositions();

            // Get pie slice positions.
            float w = (float)m_dimensions.m_dWidth;
            float h = (float)m_dimensions.m_dHeight;
            float d = (float)m_dimensions.m_dDepth;
            float w2 = w / 2;
            float d2 = d / 2;
            // The radius is half the smaller of width and depth; with the defaults of 150 and 150
            // it is 75.
            float r = (w2 < d2 ? w2 : d2);

            // Start offset of 90 degrees.
            double startRad = MathRoutines.DegreesAsRadians(90);

            // Step of 10 degrees.
            double dRadStep = 0.17453292519943295;

            // A slice with a NaN start or end angle, or with equal start and end angles, adds no
            // points.
            for (int i = 0; m_listPieItems != null && i < m_listPieItems.Count; i++)
            {
                if (!double.IsNaN(m_listPieItems[i].m_dRadianStart) && !double.IsNaN(m_listPieItems[i].m_dRadianEnd) && m_listPieItems[i].m_dRadianStart != m_listPieItems[i].m_dRadianEnd)
                {
                    float radius = r;
                    if (m_listPieItems[i].m_bExplode)
                    {
                        // With the default 10 percent explode, a radius of 75 becomes 82.5.
                        radius += (float)(radius * m_dExplodePercent / 100);
                    }
                    double rad1 = m_listPieItems[i].m_dRadianStart;
                    double rad2 = m_listPieItems[i].m_dRadianEnd;

                    // n is the whole number of 10-degree steps in the span that AngleDiffRad
                    // returns, and the do-while adds n + 1 samples from the slice start. If
                    // AngleDiffRad returns 1.5708 (a quarter turn), n is 9, so ten samples give
                    // twenty points.
                    int n = (int) (MathRoutines.AngleDiffRad(rad1, rad2) / dRadStep);

                    // Add positions.
                    do
                    {
                        // Angles are shifted by 90 degrees, with sine feeding X and cosine feeding
                        // Z. Each sample is added at +h/2 and -h/2, so a pie 25 high gives Y
                        // values of 12.5 and -12.5.
                        float sinRad1 = (float)Math.Sin(rad1 + startRad);
                        float cosRad1 = (float)Math.Cos(rad1 + startRad);

                        listPositions.Add(new Vector3(sinRad1 * radius, h / 2, cosRad1 * radius));
                        listPositions.Add(new Vector3(sinRad1 * radius, -h / 2, cosRad1 * radius));

                        rad1 += dRadStep;
                        n--;
                    }
                    while (n >= 0);
                }
            }

            return listPositions;
        }

        /// <summary>
        /// Camera viewpoint has changed
        /// </summary>
        [field: NonSerialized]
        [Description("Camera viewpoint has changed")]
        public event CameraViewChangedHandler CameraViewChanged;

        /// <summary>
        /// Dimensions have changed
        /// </summary>
        [field: NonSerialized]
        [Description("Dimensions have changed")]
        public event DimensionsChangedHandler DimensionsChanged;

        #region Pie Items
        /// <summary>
        /// Pie draw style.
        /// </summary>
        [Description("3D pie draw style.")]
        [DefaultValue(PieStyle3D.Pie)]
        public PieStyle3D Style
        {
            get
            {
                return m_enumPieStyle;
            }
            set
            {
                // Each setter stores its value and calls SetModified with this view as sender,
                // which frees all cached draw data before the base is notified.
                m_enumPieStyle = value;
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }
        /// <summary>
        /// Explode percent.
        /// </summary>
        [Description("Explode percent.")]
        [DefaultValue(typeof(double), "10")]
        public double ExplodePercents
        {
            get
            {
                return m_dExplodePercent;
            }
            set
            {
                // Negative values become 0 and there is no upper limit. A value of 200, for
                // example, puts an exploded slice's rim points in GetView3DPositions at three
                // times the radius.
                m_dExplodePercent = value < 0 ? 0 : value;
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Donut inner diameter, in percents.
        /// </summary>
        [Description("Donut inner diameter, in percents.")]
        [DefaultValue(typeof(double), "50")]
        public double DonutInnerPercents
        {
            get
            {
                return m_dDonutInnerPercent;
            }
            set
            {
                // The value is clamped to 0..100, so -5 becomes 0 and 120 becomes 100.
                m_dDonutInnerPercent = value < 0 ? 0 : 100 < value ? 100 : value;
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Pie slice values.
        /// </summary>
        [Description("Pie slice values.")]
        public List<PieSlice> Values
        {
            get
            {
                return m_listPieItems;
            }
            set
            {
                // A null list is replaced by an empty one, so this setter never leaves Values
                // null. Each non-null slice is re-parented, and the totals are recomputed from the
                // new list before SetModified.
                m_listPieItems = value;
                if (m_listPieItems != null)
                {
                    foreach (var item in m_listPieItems)
                    {
                        if (item != null)
                        {
                            item.SetParent(this);
                        }
                    }
                }
                else
                {
                    m_listPieItems = new List<PieSlice>();
                }
                CalculateTotalValuesOfSlices();
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Pie thickness.
        /// </summary>
        [Description("Pie thickness.")]
        [DefaultValue(typeof(double), "25")]
        public double Thickness
        {
            get
            {
                return m_dimensions.Height;
            }
            set
            {
                // Thickness reads and writes the height of m_dimensions, and negative values
                // become 0. SetPieSize later scales this height by its ratio.
                m_dimensions.m_dHeight = value < 0 ? 0 : value;
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Titles style
        /// </summary>
        [Description("Titles style")]
        [DefaultValue(PieTitleStyle.Titles)]
        public PieTitleStyle TitlesStyle
        {
            get
            {
                return m_titlesStyle;
            }
            set
            {
                m_titlesStyle = value;
                // The titles style and its number format pass flag 0 to SetModified, where the
                // geometry-related properties pass 1024.
                SetModified(this, this, 0, "");
            }
        }

        /// <summary>
        /// Number formatting string used when a numeric titles style is selected
        /// </summary>
        [Description("Number formatting string used when a numeric titles style is selected")]
        [DefaultValue("0.0")]
        public string TitlesNumberFormat
        {
            get
            {
                return m_strTitlesNumberFormat;
            }
            set
            {
                m_strTitlesNumberFormat = value;
                SetModified(this, this, 0, "");
            }
        }


        /// <summary>
        /// Rounding percentage.
        /// </summary>
        [Description("Edge rounding percentage.")]
        [DefaultValue(typeof(double), "5")]
        public double Rounding
        {
            get
            {
                return m_dRoundingPercentage;
            }
            set
            {
                // The value is clamped to 0..100, in the same way as DonutInnerPercents.
                m_dRoundingPercentage = value < 0 ? 0 : 100 < value ? 100 : value;
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Start angle of the first pie item.
        /// </summary>
        [Description("Pie first item start angle.")]
        [DefaultValue(typeof(double), "0")]
        public double StartAngle
        {
            get
            {
                return m_dStartAngle;
            }
            set
            {
                // The start angle is stored unchanged, without wrapping into a range.
                m_dStartAngle = value;
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Lighting scheme.
        /// </summary>
        [Description("Lighting scheme.")]
        [DefaultValue(LightingScheme.DirectionalFromCamera)]
        public LightingScheme LightingScheme
        {
            get
            {
                return m_lightingScheme;
            }
            set
            {
                m_lightingScheme = value;
                // The lights are replaced through SetPredefinedLightingScheme before SetModified,
                // so the new lights are in place when the view is marked modified.
                SetPredefinedLightingScheme(m_lightingScheme);
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// List of annotations.
        /// </summary>
        [Description("List of annotations.")]
        public List<Annotations.Annotation3DPie> Annotations
        {
            get
            {
                return m_listAnnotations;
            }
            set
            {
                // This follows the same pattern as Values: null becomes an empty list and every
                // non-null annotation is re-parented. SetModified then receives 0 as the node.
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach( var ann in m_listAnnotations )
                    {
                        if (ann != null)
                        {
                            ann.SetParent(this);
                        }
                    }
                }
                else
                {
                    m_listAnnotations = new List<Annotations.Annotation3DPie>();
                }
                SetModified(this, 0, 0, "");
            }
        }

        /// <summary>
        /// Pie material.
        /// </summary>
        [Description("Pie material.")]
        public MaterialPie3D Material
        {
            get
            {
                return m_material;
            }
            set
            {
                // The material, legend box and zoom-pan setters delegate to the Change…Preset
                // helpers, and each helper treats null differently.
                this.ChangeMaterialPreset(value);
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Pie legend box.
        /// </summary>
        [Description("Pie legend box.")]
        public LegendBoxPie3D LegendBox3DPie
        {
            get
            {
                return m_legendBox3DPie;
            }
            set
            {
                this.ChangeLegendBoxPreset(value);
                SetModified(this, this, 1024, ""); // Force creation of new view.
            }
        }

        /// <summary>
        /// Zoom, pan and rotation options.
        /// </summary>
        [Description("Zoom, pan and rotation options.")]
        public ZoomPanOptionsPie3D ZoomPanOptions
        {
            get
            {
                return m_zoomPanOptions;
            }
            set
            {
                this.ChangeZoomPanOptionsPreset(value);
                SetModified(this, this, 0, "");
            }
        }
        #endregion
        #region Serialization

        /// <summary>
        /// Called at the end of deserialization.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // m_lockObject is not serialized, so it must be created again here before
            // CalculateTotalValuesOfSlices can lock on it.
            m_lockObject = new object();
        }

        /// <summary>
        /// Marks the view modified. Draw data is freed unless the sender is the camera.
        /// </summary>
        /// <param name="pSender">Sender of the modification.</param>
        /// <param name="pNode">Modified node.</param>
        /// <param name="uFlags">Modification flags.</param>
        /// <param name="strReason">Reason text.</param>
        internal override void SetModified(object pSender, object pNode, uint uFlags, string strReason)
        {
            // Changes sent by the camera skip the free, so camera movement does not drop slice
            // geometry. Any other sender, including this view itself, frees all draw data, and the
            // base always receives this view as the sender whatever pSender was.
            if (!(pSender is Views.View3D.Camera3D))
            {
                FreeAllDrawData();
            }
            base.SetModified(this, pNode, uFlags, strReason);
        }

        /// <summary>
        /// Set parent.
        /// </summary>
        /// <param name="pNodeParent"></param>
        internal override bool SetParent(IChartNodeInt pNodeParent)
        {
            // Each child's SetParent result is OR-ed in, so the result is true if the base or any
            // child reports a change.
            bool ret = base.SetParent(pNodeParent);
            if (m_zoomPanOptions != null)
            {
                ret |= m_zoomPanOptions.SetParent(this);
            }
            if (m_material != null)
            {
                ret |= m_material.SetParent(this);
            }
            if (m_legendBox3DPie != null)
            {
                ret |= m_legendBox3DPie.SetParent(this);
            }
            
            // Pie slices.
            if (m_listPieItems != null)
            {
                foreach (var item in m_listPieItems)
                {
                    if (item != null)
                    {
                        ret |= item.SetParent(this);
                    }
                }
            }
            // Annotations.
            if (this.m_listAnnotations != null)
            {
                foreach (var item in m_listAnnotations)
                {
                    if (item != null)
                    {
                        ret |= item.SetParent(this);
                    }
                }
            }

            // Check if something was changed.
            int countOfAnnotations = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            // A change in the annotation count also makes the result true, and the new count is
            // stored here. The slice count is compared but not stored, so the result stays true
            // until IsChecked_PieSliceCount records the new count.
            if (m_nAnnotationCount != countOfAnnotations)
            {
                ret = true;
                m_nAnnotationCount = countOfAnnotations;
            }
            if (m_nSliceCount != (m_listPieItems == null ? 0 : m_listPieItems.Count))
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Camera viewpoint has changed
        /// </summary>
        protected override void RaiseCameraViewChangedEvent()
        {
            if (CameraViewChanged != null)
            {
                // The handler is passed to ChartBackground.MarshalCustomEvent with arguments in
                // the delegate's order: camera, view, chart.
                ChartBackground.MarshalCustomEvent(CameraViewChanged, new object[] { this.m_camera, this, Chart });
            }
        } // End RaiseCameraViewChangedEvent

        /// <summary>
        /// Dimensions have changed
        /// </summary>
        protected override void RaiseDimensionsChangedEvent()
        {
            if (DimensionsChanged != null)
            {
                // The arguments follow DimensionsChangedHandler: width, height, depth, view,
                // chart.
                ChartBackground.MarshalCustomEvent(DimensionsChanged, new object[] { this.m_dimensions.m_dWidth, this.m_dimensions.m_dHeight, this.m_dimensions.m_dDepth, this, Chart });
            }
        } // End RaiseDimensionsChangedEvent

        /// <summary>
        /// Check whether the pie slice count has changed, and remember the new count.
        /// </summary>
        /// <returns></returns>
        internal bool IsChecked_PieSliceCount()
        {
            // A call both reports and acknowledges a change, so a second call with the same list
            // count returns false. A null list counts as 0.
            int nCount = m_listPieItems == null ? 0 : m_listPieItems.Count;
            bool bRet = m_nSliceCount != nCount;
            m_nSliceCount = nCount;
            return bRet;
        }

        #endregion
        /// <summary>
        /// Free material resource caches.
        /// </summary>
        internal void FreeMaterialTextureCaches()
        {
            // Only annotation bitmap fills are visited; annotations with no fill or no bitmap fill
            // are skipped.
            if (m_listAnnotations != null)
            {
                foreach (var annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.FreeMaterialTextureCaches();
                    }
                }
            }
        }

        /// <summary>
        /// Handle scrolling.
        /// </summary>
        /// <param name="panX"></param>
        /// <param name="panY"></param>
        internal override void HandleScrolling(int panX, int panY)
        {
            // The view transform is recalculated after base scrolling and before draw data is
            // freed, so anything rebuilt afterwards sees the new transform.
            base.HandleScrolling(panX, panY);

            RecalculateViewTransform();
            FreeAllDrawData();
        }

        /// <summary>
        /// Calculate legend box location and size. Legend box is created if necessary.
        /// </summary>
        /// <param name="panelSizePix">Available panel size for legend box.</param>
        /// <param name="uiElementType">UI element type.</param>
        /// <returns></returns>
        internal AreaSizesAndPositionsLegendBox PrecalculatedLegendBoxLayout(float panelSizePix, LightningChart.UIElementType uiElementType)
        {
            // areaRet is built before the chart check, but null is returned when Chart is not a
            // LightningChart.
            var areaRet = new AreaSizesAndPositionsLegendBox(m_legendBox3DPie, uiElementType, panelSizePix);
            var chart = Chart as LightningChart;
            if (chart == null)
            {
                return null;
            }

            // Calculate area sizes.
            LegendBoxBase leg = m_legendBox3DPie;

            // Fixed number of columns.
            if (leg.m_layout == LegendBoxLayout.Horizontal || leg.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                // Horizontal layouts count the slices shown in the legend and measure each title.
                // The width left in m_nContentWidth by those calls becomes the width of one area.
                int nText = 0;
                if (m_listPieItems != null)
                {
                    foreach (var item in m_listPieItems)
                    {
                        var title = item.m_title;
                        if (item.m_bShowInLegendBox)
                        {
                            nText++;
                            EvaluateLegendBoxContentSize(uiElementType, leg, areaRet, title.m_strTitleText);
                        }
                    }
                }
                areaRet.m_nAreaWidth = (int)areaRet.m_nContentWidth;
                areaRet.m_nAreaNumber = nText;
                areaRet.m_nAreasInColumn = 1;
                // HorizontalRowSpan wraps when the areas are wider than LegendBoxMaxWidth. With
                // width 100, 7 entries and a maximum of 250: 700 > 250, so AreasInColumn is
                // ceil(2.8) = 3, AreaNumber is floor(7 / 3) = 2, and the loop raises AreasInColumn
                // to 4 because 2 × 3 < 7 but 2 × 4 ≥ 7.
                if (areaRet.m_nAreaWidth * nText > chart.LegendBoxMaxWidth && leg.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    areaRet.m_nAreasInColumn = (int)Math.Ceiling(areaRet.m_nAreaWidth * (float)nText / chart.LegendBoxMaxWidth);
                    if (areaRet.m_nAreasInColumn > nText)
                    {
                        areaRet.m_nAreasInColumn = nText;
                    }
                    areaRet.m_nAreaNumber = (int)Math.Floor((float)nText / areaRet.m_nAreasInColumn);
                    // AreasInColumn was capped at the entry count, so AreaNumber is at least 1
                    // here for any positive count. The check still keeps the loop from running
                    // forever if AreaNumber were 0.
                    if (0 < areaRet.m_nAreaNumber)
                    {
                        while (areaRet.m_nAreaNumber * areaRet.m_nAreasInColumn < nText)
                        {
                            areaRet.m_nAreasInColumn++;
                        }
                    }
                }
            }
            else if (leg.m_layout == LegendBoxLayout.Vertical || leg.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                // Vertical layouts total the line counts of titles shown in the legend.
                // m_nNumberOfLines keeps whatever the last EvaluateLegendBoxContentSize call left
                // and is used below as lines per entry.
                int nTotalLines = 0;
                if (m_listPieItems != null)
                {
                    foreach (var item in m_listPieItems)
                    {
                        var title = item.m_title;
                        if (item.m_bShowInLegendBox)
                        {
                            EvaluateLegendBoxContentSize(uiElementType, leg, areaRet, title.m_strTitleText);
                            nTotalLines += areaRet.m_nNumberOfLines;
                        }
                    }
                }
                if (leg.m_bShowCheckboxes)
                {
                    // Only vertical layouts widen the content for checkboxes, adding the fixed
                    // checkbox width plus its text margin on both sides.
                    areaRet.m_nContentWidth += leg.m_nCheckMarkAreaFixedWidthPx + (leg.m_nCheckMarkTextMarginPix * 2);
                }
                int nLines = nTotalLines;

                // The area width is the larger of the measured content width and m_nArea.
                areaRet.m_nAreaWidth = Math.Max((int)areaRet.m_nContentWidth, areaRet.m_nArea);
                areaRet.m_nAreasInColumn = (int)((float)nLines / (float)areaRet.m_nNumberOfLines);
                // VerticalColumnSpan adds columns when the lines exceed LegendBoxMaxRows. With one
                // line per entry, 10 lines and a maximum of 4 rows: AreaNumber is ceil(2.5) = 3,
                // AreasInColumn is (int)(10 / 3) = 3, and because 3 × 3 < 10 the loop raises
                // AreaNumber to 4.
                if (nLines > chart.LegendBoxMaxRows && leg.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    areaRet.m_nAreaNumber = (int)Math.Ceiling((float)nLines / (float)chart.LegendBoxMaxRows);
                    areaRet.m_nAreasInColumn = (int)((float)nLines / areaRet.m_nAreaNumber / areaRet.m_nNumberOfLines);
                    if (0 < areaRet.m_nAreasInColumn)
                    {
                        while (areaRet.m_nAreaNumber * areaRet.m_nAreasInColumn < nLines / areaRet.m_nNumberOfLines)
                        {
                            areaRet.m_nAreaNumber++;
                        }
                    }
                }
            }

            // Calculate legend box size.
            AreaLayout.CalculateLegendBoxArea(chart, m_legendBox3DPie, areaRet.m_nAreaNumber, areaRet.m_nAreaWidth, areaRet.m_nAreasInColumn, areaRet.m_nNumberOfLines, out areaRet.m_nTotalWidth, out areaRet.m_nTotalHeight, out areaRet.m_nContentAreaWidth, out areaRet.m_nContentAreaHeight, areaRet.m_fLineSpacing);
            // AreaLayout.CalculateLegendBoxArea turns the counts above into total and content
            // sizes and writes them into areaRet through out parameters.
            return areaRet;
        }

        /// <summary>
        /// Returns the text of this view.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
    }
}
