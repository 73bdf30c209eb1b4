/*
 * Builds and maintains the render data of one side wall of a 3D chart box, and answers visibility
 * and mouse hit queries for it. ucnUpdatePublicRenderData frees the old DrawData and sizes and
 * centres a box of the wall's thickness just outside the view dimensions. It widens that box by
 * the thickness of adjacent walls, gets grid endpoints from the virtual ucgPrepareGridCoordinates,
 * and builds the strip-coloured wall mesh and the major and minor grid lines. Setters raise
 * m_bRebuildRenderData, which a finished rebuild clears. The bounding box from the last rebuild
 * and the ray stored by ButtonDownUp drive IsPositionOver, while IsHidden tests
 * m_wallVisibilityNormal against the camera.
 */
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Axes;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;

namespace Arction.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// Wall base class
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Wall base class.")]
    public class WallBase : UserInteractiveObject
    {
        #region Private Members
        /// <summary>
        /// Render resources for the wall mesh and for the major and minor grid lines of the
        /// horizontal and vertical axes. They are not serialized. Each call to
        /// ucnUpdatePublicRenderData and ucnClearRenderData frees them and sets them to null. They
        /// stay null when the wall is invisible or when the matching axis or grid is hidden or has
        /// no coordinates.
        /// </summary>
        [NonSerialized]
        internal DrawData m_driWall = null;
        [NonSerialized]
        internal DrawData m_driMajorGridHorizontal = null;
        [NonSerialized]
        internal DrawData m_driMinorGridHorizontal = null;
        [NonSerialized]
        internal DrawData m_driMajorGridVertical = null;
        [NonSerialized]
        internal DrawData m_driMinorGridVertical = null;

        #endregion
        /// <summary>
        /// Width, height and depth of the box built by the last visible rebuild, after adjacent
        /// wall thicknesses are added; null until the first such rebuild. For a Front wall on a 100
        /// x 80 x 60 view with thickness 2 and no adjacent walls shown, it is (100, 80, 2).
        /// </summary>
        internal PointDouble3D m_pnBoxSize = null;
     

        #region Constants

        /// <summary>
        /// Distances handed to View3D.ShiftTowardsCamera for the grid line coordinates after the
        /// wall mesh has been built. Major lines get twice the minor offset, so the two kinds of
        /// lines are not placed on the same plane.
        /// </summary>
        protected const float m_cfMajorGridShiftTowardsCamera = 0.5f;
        protected const float m_cfMinorGridShiftTowardsCamera = 0.25f;

        #endregion Constants

        #region Public Properties

        /// <summary>
        /// Is the wall visible or not
        /// </summary>
        [Description("Is the wall visible or not.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                // Only notifies listeners; unlike Thickness it does not raise
                // m_bRebuildRenderData. ucnUpdatePublicRenderData reads the flag behind this
                // property and builds no draw data while it is false.
                this.m_bVisible = value;
                ObjectChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Hides the wall if it gets between the camera and chart contents
        /// </summary>
        [Description("Hides the wall if it gets between the camera and chart contents.")]
        [DefaultValue(true)]
        public bool AutoHide
        {
            get
            {
                return m_bAutoHide;
            }
            set
            {
                // While this is false, IsHidden returns false at once. The wall then counts as
                // shown from any camera angle, and its thickness keeps being added when top,
                // bottom, front or back walls are widened.
                this.m_bAutoHide = value;
                ObjectChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Thickness of the wall.
        /// </summary>
        [Description("Thickness of the wall.")]
        [DefaultValue(typeof(double), "2")]
        public double Thickness
        {
            get
            {
                return m_dThickness;
            }
            set
            {
                // Values below 1 are clamped, so 0.25 or a negative thickness becomes 1. The box
                // size of this wall and the widening of neighbouring walls both depend on it,
                // hence the rebuild flag.
                if(value < 1)
                {
                    value = 1;
                }
                m_bRebuildRenderData = true;
                m_dThickness = value;
                ObjectChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Transparency of wall
        /// </summary>
        [Description("Transparency of wall")]
        [DefaultValue(typeof(bool), "false")]
        public bool FullTransparent
        {
            get
            {
                return m_bFullTransparent;
            }
            set
            {
                // Marks render data for rebuild before notifying, in the same order as Thickness
                // and the grid strip colour setters.
                m_bRebuildRenderData = true;
                this.m_bFullTransparent = value;
                ObjectChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Wall material
        /// </summary>
        [Description("Wall material.")]
        public Charting.Material3D Material
        {
            get
            {
                return m_material;
            }
            set
            {
                // ucmSetMaterial attaches a given material to this wall or, for null, creates a
                // default one, so this setter never leaves m_material null. The notification
                // passes this wall as data, so the ObjectChanged override does not raise the
                // rebuild flag for this call.
                ucmSetMaterial(value);
                ObjectChanged(this, this, 0, "");
            }
        }

        #endregion Public Properties

        #region Private and Internal Data

        /// <summary>
        /// Wall type
        /// </summary>
        internal WallType m_wallType = WallType.Front;

        /// <summary>
        /// Wall material
        /// </summary>
        internal Material3D m_material = null;

        /// <summary>
        /// Wall bounding box
        /// </summary>
        [NonSerialized]
        internal SharpDX.BoundingBox m_boundingBox = default(SharpDX.BoundingBox);

        /// <summary>
        /// Hides the wall if it gets between the camera and chart contents
        /// </summary>
        internal bool m_bAutoHide = true;

        /// <summary>
        /// Wall thickness in pixels
        /// </summary>
        internal double m_dThickness = 2;


        /// <summary>
        /// Upper limit value of the property
        /// </summary>
        [NonSerialized]
        internal float m_fMaxProperty = float.MaxValue;


        /// <summary>
        /// Is render data rebuild needed
        /// </summary>
        [NonSerialized]
        internal bool m_bRebuildRenderData = true;

        /// <summary>
        /// Default normal for wall before re-orientation against camera 
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_wallVisibilityNormal = new SharpDX.Vector3(0, 1, 0);

        /// <summary>
        /// Mouse ray used for hit testing
        /// </summary>
        [NonSerialized]
        private SharpDX.Ray m_rayMousePosAndCamModified;


        /// <summary>
        /// Grid strips shown on the wall
        /// </summary>
        internal WallGridStrips m_wallGridStrips = WallGridStrips.Both;

        /// <summary>
        /// Center point of the wall box
        /// </summary>
        [NonSerialized]
        internal Vector3 m_vecAxisCenterPoint;

        /// <summary>
        /// Shift horizontal strip coloring by one strip
        /// </summary>
        [NonSerialized]
        internal bool m_bShiftHorizontalStrips;

        /// <summary>
        /// Shift vertical strip coloring by one strip
        /// </summary>
        [NonSerialized]
        internal bool m_bShiftVerticalStrips;

        /// <summary>
        /// Is wall full transparent
        /// </summary>
        internal bool m_bFullTransparent = false;

        /// <summary>
        /// Color wall grid dimension 1
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorWallGrid1 = DefaultColors.WallGridStrip1.ToColorRD();

        /// <summary>
        /// Color wall grid dimension 2
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorWallGrid2 = DefaultColors.WallGridStrip2.ToColorRD();

        /// <summary>
        /// Color wall grid dimension 1
        /// </summary>
        internal System.Drawing.Color m_colorWallGridDim1UI;

        /// <summary>
        /// Color wall grid dimension 2
        /// </summary>
        internal System.Drawing.Color m_colorWallGridDim2UI;
        #endregion Private and Internal Data

        #region Construction

        /// <summary>
        /// Constructor. Construct method not called for serialization.
        /// </summary>
        /// <param name="owner">Wall owner</param>
        /// <param name="type">Type of wall</param>
        public WallBase(IChartNode owner, WallType type)
            : base(owner)
        {
            // Records the wall type, which selects the box placement in ucnUpdatePublicRenderData,
            // the default visibility normal and which face of the box receives grid strips.
            this.m_wallType = type;
        }

        /// <summary>
        /// Default Constructor. Construct method not called for serialization.
        /// </summary>
        public WallBase()
            : base()
        {
            // Resets the property limit to float.MaxValue; the wall type keeps its field default,
            // Front.
            this.m_fMaxProperty = float.MaxValue;
        }

        /// <summary>
        /// Creates wall
        /// </summary>
        protected virtual void Construct()
        {
            // Resets transparency, creates the default material and turns user interaction off
            // before copying the grid colours.
            m_bFullTransparent = false;

            ucmCreateMaterial();

            m_bUserInteraction = false;
            // The System.Drawing copies are the serialized ones; OnDeserialized rebuilds the
            // non-serialized render colours from them.
            this.m_colorWallGridDim1UI = m_colorWallGrid1.ToColor();
            this.m_colorWallGridDim2UI = m_colorWallGrid2.ToColor();

            // Needs m_View. When the wall is not yet in a view, the normal keeps its (0, 1, 0)
            // field default.
            UpdateVisibilityNormal();
        }
        /// <summary>
        /// Picks the outward axis-aligned normal for the wall type, for example (0, 0, -1) for
        /// Front. IsHidden takes the dot product of this normal with a camera-to-wall vector.
        /// </summary>
        void UpdateVisibilityNormal()
        {
            if (this.m_View != null)
            {
                this.m_wallVisibilityNormal = ucnGetDefaultWallVisibilityNormal(this.m_wallType);
            }
        }

        /// <summary>
        /// Create material
        /// </summary>
        void ucmCreateMaterial()
        {
            // The material is created with this wall as owner and given the default wall colour.
            // Its diffuse colour becomes the colour of the plain box faces and of the cells that
            // lie in no strip.
            m_material = new Arction.WinForms.Charting.Material3D((IChartNode)this);
            m_material.SetDefaultColor(Arction.WinForms.Charting.DefaultColors.Walls);
        }

        protected override void Dispose(bool disposing)
        {
            // The material is disposed only on explicit disposal, but the reference is dropped on
            // both paths before the base class runs.
            if (disposing && m_material != null)
            {
                m_material.Dispose();
            }
            m_material = null;

            base.Dispose(disposing);
        }
        #endregion Construction

        #region Deserialization

        /// <summary>
        /// Restores the state that is not serialized: the property limit, a pending rebuild so the
        /// DrawData gets made again, the render grid colours taken from the serialized
        /// System.Drawing colours, and the wall normal once a view is present.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_fMaxProperty = float.MaxValue;

            m_bRebuildRenderData = true;
            m_wallVisibilityNormal = new Vector3(0, 1, 0);

            this.m_colorWallGrid1 = m_colorWallGridDim1UI.ToColorRD();
            this.m_colorWallGrid2 = m_colorWallGridDim2UI.ToColorRD();

            UpdateVisibilityNormal();
        }

        #endregion Deserialization

        #region Private Operations

        /// <summary>
        /// Set new material. This must be used to set material in series.
        /// </summary>
        /// <param name="material">New material</param>
        void ucmSetMaterial(Material3D material)
        {
            // The passed material is stored as given and attached to this wall. Null falls back to
            // a new default material, so m_material is non-null after this call.
            this.m_material = material;
            if (this.m_material != null)
            {
                m_material.Attach(this);
            }
            else
            {
                ucmCreateMaterial();
            }
        }
        #endregion Private Operations

        #region Operations

        /// <summary>
        /// Wall type
        /// </summary>
        /// <returns>Wall type</returns>
        public Charting.Views.View3D.WallType GetWallType()
        {
            return this.m_wallType;
        }

        #endregion Operations

        #region Internal Operations
        /// <summary>
        /// Releases all five DrawData objects and nulls the references so no freed handle is used
        /// again. Then it sets m_bRebuildRenderData so a later ucnUpdatePublicRenderData recreates
        /// them.
        /// </summary>
        internal void ucnClearRenderData()
        {
            ExtensionsClass.FreeDrawData(m_driMajorGridHorizontal);
            ExtensionsClass.FreeDrawData(m_driMajorGridVertical);
            ExtensionsClass.FreeDrawData(m_driMinorGridHorizontal);
            ExtensionsClass.FreeDrawData(m_driMinorGridVertical);
            ExtensionsClass.FreeDrawData(m_driWall);

            m_driMajorGridHorizontal = null;
            m_driMajorGridVertical = null;
            m_driMinorGridHorizontal = null;
            m_driMinorGridVertical = null;
            m_driWall = null;

            this.m_bRebuildRenderData = true;
        }
        /// <summary>
        /// Update render data
        /// </summary>
        internal void ucnUpdatePublicRenderData()
        {
            // Any exception during the rebuild is only written to the debug output. In that case
            // m_bRebuildRenderData stays true, and whatever DrawData was made before the failure
            // is kept.
            try
            {
                // The bounding box is reset first, so an invisible wall, or one whose rebuild
                // fails before the mesh is made, has an empty box and ucsQueryBoundingBox reports
                // no hit.
                this.m_boundingBox = new SharpDX.BoundingBox();

                ExtensionsClass.FreeDrawData(m_driMajorGridHorizontal);
                ExtensionsClass.FreeDrawData(m_driMajorGridVertical);
                ExtensionsClass.FreeDrawData(m_driMinorGridHorizontal);
                ExtensionsClass.FreeDrawData(m_driMinorGridVertical);
                ExtensionsClass.FreeDrawData(m_driWall);

                m_driMajorGridHorizontal = null;
                m_driMajorGridVertical = null;
                m_driMinorGridHorizontal = null;
                m_driMinorGridVertical = null;
                m_driWall = null;

                // Without a chart control, or while invisible, the wall ends with no draw data,
                // and the rebuild flag is not cleared on this path.
                if (this.m_bVisible == false || this.m_ChartControl == null)
                {
                    return;
                }
                // The view is used as a View3D here; its three dimensions describe the inner box
                // that the walls surround.
                View3D view3d = this.m_View as View3D;
                float fWallWidth = (float)view3d.m_dimensions.m_dWidth;
                float fWallHeight = (float)view3d.m_dimensions.m_dHeight;
                float fWallDepth = (float)view3d.m_dimensions.m_dDepth;

                // Placeholders of 1 are replaced in every switch case below. The wall's own
                // thickness takes the place of the view dimension along its normal.
                float fThisWallWidth = 1;
                float fThisWallHeight = 1;
                float fThisWallDepth = 1;

                if (m_bVisible)
                {
                    // Each wall is centred just outside the inner box, at half the view dimension
                    // plus half its own thickness from the origin. With depth 60 and thickness 2,
                    // Front is centred at z = -31 and Back at z = 31, so their inner faces lie at
                    // -30 and 30.
                    switch (m_wallType)
                    {
                        case WallType.Front:
                            fThisWallWidth = fWallWidth;
                            fThisWallHeight = fWallHeight;
                            fThisWallDepth = (float)this.m_dThickness;
                            m_vecAxisCenterPoint = new Vector3(0, 0, -fWallDepth / 2 - fThisWallDepth / 2);
                            break;
                        case WallType.Back:
                            fThisWallWidth = fWallWidth;
                            fThisWallHeight = fWallHeight;
                            fThisWallDepth = (float)this.m_dThickness;
                            m_vecAxisCenterPoint = new Vector3(0, 0, fWallDepth / 2 + fThisWallDepth / 2);
                            break;
                        case WallType.Left:
                            fThisWallWidth = (float)this.m_dThickness;
                            fThisWallHeight = fWallHeight;
                            fThisWallDepth = fWallDepth;
                            m_vecAxisCenterPoint = new Vector3(-fWallWidth / 2 - fThisWallWidth / 2, 0, 0);
                            break;
                        case WallType.Right:
                            fThisWallWidth = (float)this.m_dThickness;
                            fThisWallHeight = fWallHeight;
                            fThisWallDepth = fWallDepth;
                            m_vecAxisCenterPoint = new Vector3(fWallWidth / 2 + fThisWallWidth / 2, 0, 0);
                            break;
                        case WallType.Top:
                            fThisWallWidth = fWallWidth;
                            fThisWallHeight = (float)this.m_dThickness;
                            fThisWallDepth = fWallDepth;
                            m_vecAxisCenterPoint = new Vector3(0, fWallHeight / 2 + fThisWallHeight / 2, 0);
                            break;
                        case WallType.Bottom:
                            fThisWallWidth = fWallWidth;
                            fThisWallHeight = (float)this.m_dThickness;
                            fThisWallDepth = fWallDepth;
                            m_vecAxisCenterPoint = new Vector3(0, -fWallHeight / 2 - fThisWallHeight / 2, 0);
                            break;
                    }

                    // Top and bottom walls grow in depth and width to cover the edges of the
                    // front, back, left and right walls that are visible and not auto-hidden.
                    // Example: depth 60, a visible 2-thick front wall and no back wall give a
                    // front edge at -30 - 2 = -32 and a back edge at 30, so the depth is 62 and
                    // the centre z is -1.
                    if (this.m_wallType == WallType.Bottom || this.m_wallType == WallType.Top)
                    {
                        // Calculate thickness of the wall. 
                        // If adjacent wall is open to camera then adjacent wall thickness is added
                        // to this wall thickness for more visual apperance
                        float fAddDepthFront = -fThisWallDepth / 2f;
                        float fAddDepthBack = fThisWallDepth / 2f;
                        float fAddWidthLeft = -fThisWallWidth / 2f;
                        float fAddWidthRight = fThisWallWidth / 2f;
                        if (view3d.m_wallFront != null &&
                            view3d.m_wallFront.Visible == true &&
                            view3d.m_wallFront.IsHidden(view3d.m_camera.m_vecCameraPosition) == false)
                        {
                            fAddDepthFront -= (float)view3d.m_wallFront.Thickness;
                        }
                        if (view3d.m_wallBack != null &&
                            view3d.m_wallBack.Visible == true &&
                            view3d.m_wallBack.IsHidden(view3d.m_camera.m_vecCameraPosition) == false)
                        {
                            fAddDepthBack += (float)view3d.m_wallBack.Thickness;
                        }
                        // Depth and centre are derived from the two extended edges, so extending
                        // only one side moves the centre toward it by half the added thickness.
                        fThisWallDepth = fAddDepthBack - fAddDepthFront;
                        m_vecAxisCenterPoint.Z = (fAddDepthBack + fAddDepthFront) / 2;

                        if (view3d.m_wallLeft != null &&
                            view3d.m_wallLeft.Visible == true &&
                            view3d.m_wallLeft.IsHidden(view3d.m_camera.m_vecCameraPosition) == false)
                        {
                            fAddWidthLeft -= (float)view3d.m_wallLeft.Thickness;
                        }
                        if (view3d.m_wallRight != null &&
                            view3d.m_wallRight.Visible == true &&
                            view3d.m_wallRight.IsHidden(view3d.m_camera.m_vecCameraPosition) == false)
                        {
                            fAddWidthRight += (float)view3d.m_wallRight.Thickness;
                        }
                        // Same rule across X, using the left and right walls: each visible, not
                        // hidden side wall adds its thickness to that edge.
                        fThisWallWidth = fAddWidthRight - fAddWidthLeft;
                        m_vecAxisCenterPoint.X = (fAddWidthRight + fAddWidthLeft) / 2;
                    }
                    // Front and back walls are widened only along X, by visible and not hidden
                    // left and right walls; their height is kept. Left and right walls are never
                    // widened in this method.
                    if (this.m_wallType == WallType.Front || this.m_wallType == WallType.Back)
                    {
                        // Calculate thickness of the wall. 
                        // If adjacent wall is open to camera then adjacent wall thickness is added
                        // to this wall thickness for more visual apperance
                        float fAddWidthLeft = -fThisWallWidth / 2;
                        float fAddWidthRight = fThisWallWidth / 2;

                        if (view3d.m_wallLeft != null &&
                            view3d.m_wallLeft.Visible == true &&
                            view3d.m_wallLeft.IsHidden(view3d.m_camera.m_vecCameraPosition) == false)
                        {
                            fAddWidthLeft -= (float)view3d.m_wallLeft.Thickness;
                        }
                        if (view3d.m_wallRight != null &&
                            view3d.m_wallRight.Visible == true &&
                            view3d.m_wallRight.IsHidden(view3d.m_camera.m_vecCameraPosition) == false)
                        {
                            fAddWidthRight += (float)view3d.m_wallRight.Thickness;
                        }
                        fThisWallWidth = fAddWidthRight - fAddWidthLeft;
                        m_vecAxisCenterPoint.X = (fAddWidthRight + fAddWidthLeft) / 2;
                    }
                    // Stores the final box size. The same width, height, depth and centre are
                    // passed on to build the mesh and its bounding box.
                    this.m_pnBoxSize = new PointDouble3D(fThisWallWidth, fThisWallHeight, fThisWallDepth);

                    // Calculate grid coordinates
                    int[] m_aReferencedMajorTicks, m_aReferencedMinorTicks;
                    Vector3[] m_arrMajorGridX, m_arrMinorGridX;
                    Vector3[] m_arrMajorGridY, m_arrMinorGridY;

                    // The base implementation yields null for every array, so grid lines and strip
                    // boundaries come only from a derived wall's override. Each grid line is a
                    // pair of consecutive endpoints, which ucgMakeFloatCoordArray and
                    // ucsRevalidateReferencedTicks rely on. The wall mesh is built next from the
                    // major coordinates before they are shifted toward the camera.
                    ucgPrepareGridCoordinates(out m_aReferencedMajorTicks, out m_aReferencedMinorTicks, out m_arrMajorGridX, out m_arrMinorGridX, out m_arrMajorGridY, out m_arrMinorGridY);

                    // Create wall DrawData
                    this.m_driWall = ucsMakeWallDrawData(fThisWallWidth, fThisWallHeight, fThisWallDepth, m_vecAxisCenterPoint,
                        this.m_material.m_materialProperties.m_diffuseColor, m_arrMajorGridX, m_arrMajorGridY);

                    // Create grid drawdata for horizontal and vertical axes
                    Axis3DBase axisHorizontal = ucsGetReactionAxis();
                    // Which axis feeds each direction depends on the wall class, as chosen by
                    // ucsGetReactionAxis and ucsGetSideAxis. Either may be null, and the grid for
                    // that direction is then skipped.
                    Axis3DBase axisVertical = ucsGetSideAxis();
                    if (axisHorizontal != null && axisHorizontal.m_bVisible)
                    {
                        if (axisHorizontal.m_majorGrid != null && axisHorizontal.m_majorGrid.m_bVisible && m_arrMajorGridX != null)
                        {
                            // The shifted array replaces the local variable only after the wall
                            // mesh has used the unshifted coordinates. The strip boundaries
                            // therefore stay on the wall face while the lines are moved.
                            m_arrMajorGridX = view3d.ShiftTowardsCamera(m_arrMajorGridX, m_cfMajorGridShiftTowardsCamera);
                            // With custom ticks, the endpoint pairs are first filtered by
                            // ucsRevalidateReferencedTicks, and each point takes its colour from
                            // ucmGetCustomLinePointColors. Otherwise the whole array is drawn in
                            // the major grid's single line colour.
                            if (axisHorizontal.m_bCustomTicksEnabled)
                            {
                                m_driMajorGridHorizontal = m_ChartControl.m_rd.MakeLineDrawData3D(
                                       ucsRevalidateReferencedTicks(axisHorizontal, m_arrMajorGridX, m_aReferencedMajorTicks), //x,y,z coordinate array
                                        true, // join lines
                                        1f, // width
                                        RenderingDefinitions.LineOptimization.Normal, // optimization
                                        axisHorizontal.m_majorGrid.m_enumPattern, // line pattern
                                        axisHorizontal.m_majorGrid.m_iPatternScale, // line pattern scale
                                        RenderingDefinitions.LineAntialias.Normal, // aliasing
                                        ucmGetCustomLinePointColors(axisHorizontal),
                                        RenderingDefinitions.LineJointMitering.Round);
                            }
                            else
                            {
                                m_driMajorGridHorizontal = m_ChartControl.m_rd.MakeLineDrawData3D(
                                        m_arrMajorGridX, //x,y,z coordinate array
                                        true, // join lines
                                        1f, // width
                                        RenderingDefinitions.LineOptimization.Normal, // optimization
                                        axisHorizontal.m_majorGrid.m_enumPattern, // line pattern
                                        axisHorizontal.m_majorGrid.m_iPatternScale, // line pattern scale
                                        RenderingDefinitions.LineAntialias.Normal, // aliasing
                                        axisHorizontal.m_majorGrid.m_clrLine, // color
                                        RenderingDefinitions.LineJointMitering.Round);
                            }
                        }

                        // Minor grid lines are built only when the major grid of the same axis is
                        // visible as well.
                        if (axisHorizontal.m_minorGrid != null && axisHorizontal.m_minorGrid.m_bVisible && axisHorizontal.m_majorGrid != null && axisHorizontal.m_majorGrid.m_bVisible && m_arrMinorGridX != null)
                        {
                            m_arrMinorGridX = view3d.ShiftTowardsCamera(m_arrMinorGridX, m_cfMinorGridShiftTowardsCamera);
                            this.m_driMinorGridHorizontal = m_ChartControl.m_rd.MakeLineDrawData3D(
                                    m_arrMinorGridX, //x,y,z coordinate array
                                    true, // join lines
                                    1f, // width
                                    RenderingDefinitions.LineOptimization.Normal, // optimization
                                    axisHorizontal.m_minorGrid.m_enumPattern, // line pattern
                                    axisHorizontal.m_minorGrid.m_iPatternScale, // line pattern scale
                                    RenderingDefinitions.LineAntialias.Normal, // aliasing
                                    axisHorizontal.m_minorGrid.m_clrLine, // color
                                    RenderingDefinitions.LineJointMitering.Round);
                        }
                    }
                    // Lines for the vertical axis follow the same rules as the horizontal ones,
                    // including the shift and the dependence of minor lines on a visible major
                    // grid.
                    if (axisVertical != null && axisVertical.m_bVisible)
                    {
                        if (axisVertical.m_majorGrid != null && axisVertical.m_majorGrid.m_bVisible && m_arrMajorGridY != null)
                        {
                            m_arrMajorGridY = view3d.ShiftTowardsCamera(m_arrMajorGridY, m_cfMajorGridShiftTowardsCamera);
                            if (axisVertical.m_bCustomTicksEnabled)
                            {
                                m_driMajorGridVertical = m_ChartControl.m_rd.MakeLineDrawData3D(
                                     ucsRevalidateReferencedTicks(axisVertical, m_arrMajorGridY, m_aReferencedMinorTicks), //x,y,z coordinate array
                                      true, // join lines
                                      1f, // width
                                      RenderingDefinitions.LineOptimization.Normal, // optimization
                                      axisVertical.m_majorGrid.m_enumPattern, // line pattern
                                      axisVertical.m_majorGrid.m_iPatternScale, // line pattern scale
                                      RenderingDefinitions.LineAntialias.Normal, // aliasing
                                      ucmGetCustomLinePointColors(axisVertical),
                                      RenderingDefinitions.LineJointMitering.Round);
                            }
                            else
                            {
                                m_driMajorGridVertical = m_ChartControl.m_rd.MakeLineDrawData3D(
                              m_arrMajorGridY, //x,y,z coordinate array
                              true, // join lines
                              1f, // width
                              RenderingDefinitions.LineOptimization.Normal, // optimization
                              axisVertical.m_majorGrid.m_enumPattern, // line pattern
                              axisVertical.m_majorGrid.m_iPatternScale, // line pattern scale
                              RenderingDefinitions.LineAntialias.Normal, // aliasing
                              axisVertical.m_majorGrid.m_clrLine, // color
                              RenderingDefinitions.LineJointMitering.Round);
                            }
                        }

                        if (axisVertical.m_minorGrid != null && axisVertical.m_minorGrid.m_bVisible
                            && axisVertical.m_majorGrid != null && axisVertical.m_majorGrid.m_bVisible && m_arrMinorGridY != null)
                        {
                            m_arrMinorGridY = view3d.ShiftTowardsCamera(m_arrMinorGridY, m_cfMinorGridShiftTowardsCamera);
                            this.m_driMinorGridVertical = m_ChartControl.m_rd.MakeLineDrawData3D(
                                 m_arrMinorGridY, //x,y,z coordinate array
                                 true, // join lines
                                 1f, // width
                                 RenderingDefinitions.LineOptimization.Normal, // optimization
                                 axisVertical.m_minorGrid.m_enumPattern, // line pattern
                                 axisVertical.m_minorGrid.m_iPatternScale, // line pattern scale
                                 RenderingDefinitions.LineAntialias.Normal, // aliasing
                                 axisVertical.m_minorGrid.m_clrLine, // color
                                 RenderingDefinitions.LineJointMitering.Round);
                        }
                    }
                }

                // Cleared only when the whole rebuild completes with the wall visible and a chart
                // control present.
                m_bRebuildRenderData = false;
            }
            catch(Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Get corners of the wall bounding box
        /// </summary>
        /// <typeparam name="T">List type</typeparam>
        /// <param name="arrCoordinates">List of coordinates to add</param>
        internal void GetWallBoundingBoxCoordinates<T>(ref T arrCoordinates) where T : IList<SharpDX.Vector3>
        {
            // Add wall bounding box
            foreach (SharpDX.Vector3 point in this.m_boundingBox.GetCorners())
            {
                // Appends the eight corners of the box from the last rebuild. After a rebuild of
                // an invisible wall they are all the origin, because the box was reset.
                arrCoordinates.Add(point);
            }
        }

        /// <summary>
        /// Calculate custom tick grid coordinates for given wall type
        /// </summary>
        /// <param name="axis">Axis</param>
        /// <param name="arrCoordinate">Coordinates</param>
        /// <param name="m_aReferencedCustomTickIndex">Reference indexes</param>
        internal Vector3[] ucsRevalidateReferencedTicks(Axis3DBase axis, Vector3[] arrCoordinate, int[] m_aReferencedCustomTickIndex)
        {
            // Turns the grid endpoints of referenced custom ticks into the endpoints actually
            // drawn. A referenced tick of style Normal or Grid with a value inside the axis range
            // takes the next endpoint pair. A tick of another style skips a pair. Invisible ticks,
            // and Normal or Grid ticks outside the range, consume no pair.
            if (axis.m_bCustomTicksEnabled)
            {
                //validate custom tick array before using it
                IList<CustomAxisTick> arrCat = axis.m_customTicks;
                if (arrCat.Count != axis.m_customTicks.Count)
                {
                    axis.ucctmClearCalculatedCustomTicks();
                    arrCat = axis.m_customTicks;
                }

                // No custom ticks yields an empty array rather than null, so the line builder gets
                // no segments.
                if (arrCat.Count < 1)
                {
                    return new Vector3[0];
                }
                int iNumReferencedTick = m_aReferencedCustomTickIndex.Length;
                // Sized for the worst case of two endpoints per referenced tick and trimmed below.
                // With 5 referenced ticks it starts at 10 entries; if 2 of them are invisible it
                // is cut to 6.
                Vector3[] arrRevalidated = new Vector3[iNumReferencedTick * 2];
                int iRevalidatedIndex = 0; //index for arrRevalidated
                int iArrCoordinateIndex = 0; //index for arrCoordinate
                for (int i = 0; i < iNumReferencedTick; i++)
                {
                    int iTickIndex = m_aReferencedCustomTickIndex[i];
                    if (arrCat[iTickIndex].m_bVisible == false)
                    {
                        continue;
                    }
                    if (arrCat[iTickIndex].m_style == CustomTickStyle.Normal || arrCat[iTickIndex].m_style == CustomTickStyle.Grid)
                    {
                        double value = arrCat[iTickIndex].m_dValue;
                        //ticks can be outside of axis range
                        if (axis.m_dMinimum <= value && value <= axis.m_dMaximum)
                        {
                            // Endpoints are read from arrCoordinate in step with the kept ticks.
                            // For references to ticks 0, 1 and 2, where tick 1 has another style
                            // and the others are in range, pairs 0-1 and 4-5 are kept.
                            arrRevalidated[iRevalidatedIndex++] = arrCoordinate[iArrCoordinateIndex];
                            iArrCoordinateIndex++;
                            arrRevalidated[iRevalidatedIndex++] = arrCoordinate[iArrCoordinateIndex];
                            iArrCoordinateIndex++;
                        }
                    }
                    else
                    {
                        iArrCoordinateIndex += 2;
                        continue;
                    }
                }
                if (iRevalidatedIndex != iNumReferencedTick * 2)
                {
                    Array.Resize(ref arrRevalidated, iRevalidatedIndex); // revalidate array by remove empty indexes
                }
                return arrRevalidated;
            }
            else
            {
                // With custom ticks off the result is an empty array, not the input coordinates.
                return new Vector3[0];
            }
        }

        /// <summary>
        /// Get custom tick grid colors
        /// </summary>
        internal ColorRD[] ucmGetCustomLinePointColors(Axis3DBase axis)
        {
            // Gives each drawn grid line two equal colours, one per endpoint, taken from the
            // tick's m_colorLineTick. Invisible ticks and values outside the axis minimum and
            // maximum are skipped. Four grid ticks with one out of range allocate 8 entries and
            // keep 6. With custom ticks off, the full-size array is returned with its entries
            // untouched.
            IList<CustomAxisTick> arrCat = axis.m_customTicksGrid;
            int iCustomTicksCount = arrCat.Count;
            ColorRD[] arrColor = new ColorRD[iCustomTicksCount * 2];
            if (axis.m_bCustomTicksEnabled)
            {
                int iCoordinate = 0;
                for (int iTick = 0; iTick < iCustomTicksCount; iTick++)
                {
                    if (arrCat[iTick].m_bVisible == false)
                    {
                        continue;
                    }
                    double value = arrCat[iTick].m_dValue;
                    if (axis.m_dMinimum <= value && value <= axis.m_dMaximum)
                    {
                        arrColor[iCoordinate++] = arrCat[iTick].m_colorLineTick;
                        arrColor[iCoordinate] = arrColor[iCoordinate - 1];
                        iCoordinate++;
                    }
                }
                if (iCoordinate != iCustomTicksCount * 2)
                {
                    Array.Resize(ref arrColor, iCoordinate); // revalidate array by remove empty indexes
                }
            }
            return arrColor;
        }
        /// <summary>
        /// Returns the axis whose grid runs along the horizontal dimension of the wall.
        /// </summary>
        /// <returns>Axis or null</returns>
        internal Axis3DBase ucsGetReactionAxis()
        {
            // The axis is chosen by wall class and its grid-axis setting. XY and XZ walls use the
            // primary or secondary X axis, and YZ walls use the Y axis. Null is returned for a
            // view that is not a View3D, for a wall of none of these classes, or for any other
            // grid-axis value.
            View3D view3d = this.m_View as View3D;
            if (view3d == null)
            {
                return null;
            }

            if (this is WallXY)
            {
                WallXY wall = this as WallXY;
                if (wall.m_xGridAxis == GridAxis.Primary)
                {
                    return view3d.m_XAxisPrimary3D;
                }
                if (wall.m_xGridAxis == GridAxis.Secondary)
                {
                    return view3d.m_XAxisSecondary3D;
                }
            }
            else if (this is WallXZ)
            {
                WallXZ wall = this as WallXZ;
                if (wall.m_xGridAxis == GridAxis.Primary)
                {
                    return view3d.m_XAxisPrimary3D;
                }
                if (wall.m_xGridAxis == GridAxis.Secondary)
                {
                    return view3d.m_XAxisSecondary3D;
                }
            }
            else if (this is WallYZ)
            {
                WallYZ wall = this as WallYZ;
                if (wall.m_yGridAxis == GridAxis.Primary)
                {
                    return view3d.m_YAxisPrimary3D;
                }
                if (wall.m_yGridAxis == GridAxis.Secondary)
                {
                    return view3d.m_YAxisSecondary3D;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the axis whose grid runs along the vertical dimension of the wall.
        /// </summary>
        /// <returns>Axis or null</returns>
        internal Axis3DBase ucsGetSideAxis()
        {
            // The axis along the wall's second direction: the Y axis for an XY wall and the Z axis
            // for XZ and YZ walls. Null is returned in the same cases as ucsGetReactionAxis.
            View3D view3d = this.m_View as View3D;
            if (view3d == null)
            {
                return null;
            }

            if (this is WallXY)
            {
                WallXY wall = this as WallXY;
                if (wall.m_yGridAxis == GridAxis.Primary)
                {
                    return view3d.m_YAxisPrimary3D;
                }
                if (wall.m_yGridAxis == GridAxis.Secondary)
                {
                    return view3d.m_YAxisSecondary3D;
                }
            }
            else if (this is WallXZ)
            {
                WallXZ wall = this as WallXZ;
                if (wall.m_zGridAxis == GridAxis.Primary)
                {
                    return view3d.m_ZAxisPrimary3D;
                }
                if (wall.m_zGridAxis == GridAxis.Secondary)
                {
                    return view3d.m_ZAxisSecondary3D;
                }
            }
            else if (this is WallYZ)
            {
                WallYZ wall = this as WallYZ;
                if (wall.m_zGridAxis == GridAxis.Primary)
                {
                    return view3d.m_ZAxisPrimary3D;
                }
                if (wall.m_zGridAxis == GridAxis.Secondary)
                {
                    return view3d.m_ZAxisSecondary3D;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts grid coordinates to array
        /// </summary>
        /// <param name="axis">Axis</param>
        /// <param name="vecCoordinates">Grid line coordinates</param>
        /// <returns>Coordinate of each grid line</returns>
        float[] ucgMakeFloatCoordArray(Axis3DBase axis, Vector3[] vecCoordinates)
        {
            // Reduces each endpoint pair to one coordinate, read from the first point of the pair
            // along the axis's own dimension; a trailing unpaired point is ignored. Order is
            // reversed for a reversed X axis and for a non-reversed Y or Z axis. For example, Y
            // lines at 10, 20 and 30 give [30, 20, 10] unless Y is reversed. Any other axis type,
            // or a null axis, leaves zeros.
            if (vecCoordinates == null)
            {
                return null;
            }

            int pointLength = vecCoordinates.Length / 2;
            float[] returndata = new float[pointLength];

            if (axis is AxisX3D)
            {
                if (axis.m_bReversed)
                {
                    int index = 0;
                    for (int i = pointLength - 1; i >= 0; i--)
                    {
                        returndata[index++] = vecCoordinates[i * 2].X;
                    }
                }
                else
                {
                    for (int i = 0; i < pointLength; i++)
                    {
                        returndata[i] = vecCoordinates[i * 2].X;
                    }
                }
            }
            else if (axis is AxisY3D)
            {
                if (axis.m_bReversed)
                {
                    for (int i = 0; i < pointLength; i++)
                    {
                        returndata[i] = vecCoordinates[i * 2].Y;
                    }
                }
                else
                {
                    int index = 0;
                    for (int i = pointLength - 1; i >= 0; i--)
                    {
                        returndata[index++] = vecCoordinates[i * 2].Y;
                    }
                }

            }
            else if (axis is AxisZ3D)
            {
                if (axis.m_bReversed)
                {
                    for (int i = 0; i < pointLength; i++)
                    {
                        returndata[i] = vecCoordinates[i * 2].Z;
                    }
                }
                else
                {
                    int index = 0;
                    for (int i = pointLength - 1; i >= 0; i--)
                    {
                        returndata[index++] = vecCoordinates[i * 2].Z;
                    }
                }

            }
            return returndata;
        }

        /// <summary>
        /// Generates a DrawData cube for complex 3D wall
        /// </summary>
        /// <param name="fWidth">Width of box</param>
        /// <param name="fHeight">Height of box</param>
        /// <param name="fDepth">Depth of box</param>
        /// <param name="pntCenter">Center of the cube position in 3D space</param>
        /// <param name="clrDiffuse">Diffuse color</param>
        DrawData ucsMakeWallDrawData(float fWidth, float fHeight, float fDepth, Vector3 pntCenter, ColorRD clrDiffuse, Vector3[] m_arrMajorGridX, Vector3[] m_arrMajorGridY)
        {
            // bools for determining which wall is being drawn
            bool isFront = m_wallType == WallType.Back;
            // Corner names treat minimum Z as back, so the face each wall shows toward the inner
            // box is the one replaced by strips. For a Back wall that is the min-Z face, which the
            // isFront flag controls, and for a Front wall it is the max-Z face controlled by
            // isBack.
            bool isBack = m_wallType == WallType.Front;
            bool isRight = m_wallType == WallType.Right;
            bool isLeft = m_wallType == WallType.Left;
            bool isBottom = m_wallType == WallType.Bottom;
            bool isTop = m_wallType == WallType.Top;

            Axis3DBase axisHorizontal = ucsGetReactionAxis();

            Axis3DBase axisVertical = ucsGetSideAxis();

            //create array of hor- and vertical ticks 
            int m_iHorizontalTickCount = 0;
            int m_iVerticalTickCount = 0;
            // Strip boundaries come from the major grid lines only, as one coordinate per line; a
            // null coordinate array gives a count of zero.
            float[] m_arrFloatCoordinatesX = ucgMakeFloatCoordArray(axisHorizontal, m_arrMajorGridX);
            float[] m_arrFloatCoordinatesY = ucgMakeFloatCoordArray(axisVertical, m_arrMajorGridY);

            if (m_arrFloatCoordinatesX != null)
            {
                // WallGridStrips limits the directions that get strips. A disabled direction
                // counts as zero ticks and becomes one cell spanning the whole face.
                if (m_wallGridStrips == WallGridStrips.Both || m_wallGridStrips == WallGridStrips.OnlyHorizontal)
                {
                    m_iHorizontalTickCount = m_arrFloatCoordinatesX.Length;
                }
            }
            if (m_arrFloatCoordinatesY != null)
            {
                if (m_wallGridStrips == WallGridStrips.Both || m_wallGridStrips == WallGridStrips.OnlyVertical)
                {
                    m_iVerticalTickCount = m_arrFloatCoordinatesY.Length;
                }
            }


            // N lines split a face into N + 1 cells per direction. With 3 horizontal and 2
            // vertical ticks the strip mesh holds 4 x 3 cells of two triangles each.
            int pointsInXDimension = m_iHorizontalTickCount + 1;
            int pointsInYDimension = m_iVerticalTickCount + 1;

            TickData[] arrTickDataX = new TickData[pointsInXDimension];
            TickData[] arrTickDataY = new TickData[pointsInYDimension];

            // create DrawData/PolygonData triangle list of correct size
            PointFloat3DNormal[] pointsBox = new PointFloat3DNormal[5 * 2 * 3]; // sursace sides count * triangles * points in each triangle
            PointFloat3DNormal[] pointsWall = null;

            // Corners of the box: Back means minimum Z and Front maximum Z, Top maximum Y and Left
            // minimum X. The bounding box set just below spans these corners, including any
            // widening, and is what the mouse hit test uses.
            SharpDX.Vector3 sv3BackTopLeft = new SharpDX.Vector3(pntCenter.X - fWidth / 2f, pntCenter.Y + fHeight / 2f, pntCenter.Z - fDepth / 2f);
            SharpDX.Vector3 sv3BackTopRight = new SharpDX.Vector3(pntCenter.X + fWidth / 2f, pntCenter.Y + fHeight / 2f, pntCenter.Z - fDepth / 2f);
            SharpDX.Vector3 sv3BackBtmRight = new SharpDX.Vector3(pntCenter.X + fWidth / 2f, pntCenter.Y - fHeight / 2f, pntCenter.Z - fDepth / 2f);
            SharpDX.Vector3 sv3BackBtmLeft = new SharpDX.Vector3(pntCenter.X - fWidth / 2f, pntCenter.Y - fHeight / 2f, pntCenter.Z - fDepth / 2f);
            SharpDX.Vector3 sv3FrontTopLeft = new SharpDX.Vector3(pntCenter.X - fWidth / 2f, pntCenter.Y + fHeight / 2f, pntCenter.Z + fDepth / 2f);
            SharpDX.Vector3 sv3FrontTopRight = new SharpDX.Vector3(pntCenter.X + fWidth / 2f, pntCenter.Y + fHeight / 2f, pntCenter.Z + fDepth / 2f);
            SharpDX.Vector3 sv3FrontBtmRight = new SharpDX.Vector3(pntCenter.X + fWidth / 2f, pntCenter.Y - fHeight / 2f, pntCenter.Z + fDepth / 2f);
            SharpDX.Vector3 sv3FrontBtmLeft = new SharpDX.Vector3(pntCenter.X - fWidth / 2f, pntCenter.Y - fHeight / 2f, pntCenter.Z + fDepth / 2f);

            // ep, sp, ep2 and sp2 are reassigned only in the one branch that builds strips, where
            // they name corners of the inner face used as the outer cell limits.
            SharpDX.Vector3 ep = new SharpDX.Vector3();
            SharpDX.Vector3 sp = new SharpDX.Vector3();
            SharpDX.Vector3 ep2 = new SharpDX.Vector3();
            SharpDX.Vector3 sp2 = new SharpDX.Vector3();

            // set bounding box coordinates
            m_boundingBox = new SharpDX.BoundingBox(new SharpDX.Vector3(pntCenter.X - fWidth / 2f, pntCenter.Y - fHeight / 2f, pntCenter.Z - fDepth / 2f),
                new SharpDX.Vector3(pntCenter.X + fWidth / 2f, pntCenter.Y + fHeight / 2f, pntCenter.Z + fDepth / 2f));

            // list counter
            int listCounter = 0;
            // Plain face vertices carry the material diffuse colour as packed ARGB. Only position
            // and colour are written, so their normal fields keep their default values.
            int iWallColor = clrDiffuse.ToArgb();

            // draw back wall
            if (!isFront)
            {
                // Two triangles for the min-Z face: top-left, top-right, bottom-left, then
                // top-right, bottom-right, bottom-left.
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopLeft.X;
                pointsBox[listCounter].Y = sv3BackTopLeft.Y;
                pointsBox[listCounter++].Z = sv3BackTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopRight.X;
                pointsBox[listCounter].Y = sv3BackTopRight.Y;
                pointsBox[listCounter++].Z = sv3BackTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmLeft.X;
                pointsBox[listCounter].Y = sv3BackBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3BackBtmLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopRight.X;
                pointsBox[listCounter].Y = sv3BackTopRight.Y;
                pointsBox[listCounter++].Z = sv3BackTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmRight.X;
                pointsBox[listCounter].Y = sv3BackBtmRight.Y;
                pointsBox[listCounter++].Z = sv3BackBtmRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmLeft.X;
                pointsBox[listCounter].Y = sv3BackBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3BackBtmLeft.Z;
            }
            else
            {
                // For a Back wall the strips lie on its min-Z face. X cells run from the face's
                // left edge through each major X coordinate to its right edge. Y cells start at
                // the top edge, matching the descending order that ucgMakeFloatCoordArray gives a
                // non-reversed Y axis. With no ticks, a single cell spans the face.
                ep = sv3BackTopLeft;
                sp = sv3BackTopRight;
                ep2 = sv3BackBtmRight;
                sp2 = sv3BackBtmLeft;

                arrTickDataX[0].m_fBegin = ep.X;
                arrTickDataX[0].m_fEnd = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[0] : sp.X;
                for (int i = 1; i < pointsInXDimension - 1; i++)
                {
                    arrTickDataX[i].m_fBegin = m_arrFloatCoordinatesX[i - 1];
                    arrTickDataX[i].m_fEnd = m_arrFloatCoordinatesX[i];
                }
                arrTickDataX[pointsInXDimension - 1].m_fBegin = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[m_iHorizontalTickCount - 1] : ep.X;
                arrTickDataX[pointsInXDimension - 1].m_fEnd = ep2.X;

                arrTickDataY[0].m_fBegin = ep.Y;
                arrTickDataY[0].m_fEnd = (m_iVerticalTickCount > 0) ? m_arrFloatCoordinatesY[0] : sp2.Y;

                for (int i = 1; i < pointsInYDimension - 1; i++)
                {
                    arrTickDataY[i].m_fBegin = m_arrFloatCoordinatesY[i - 1];
                    arrTickDataY[i].m_fEnd = m_arrFloatCoordinatesY[i];
                }
                arrTickDataY[pointsInYDimension - 1].m_fBegin = (m_iVerticalTickCount > 0) ? m_arrFloatCoordinatesY[m_iVerticalTickCount - 1] : ep.Y;
                arrTickDataY[pointsInYDimension - 1].m_fEnd = sp2.Y;

                // z is the min-Z plane of the box, so the strips coincide with that face; no strip
                // offsets are requested.
                pointsWall = UpdateBasicStripData(arrTickDataX, arrTickDataY, ep.Z, false, false);
            }
            // draw front wall
            if (!isBack)
            {
                // Plain max-Z face; a Front wall replaces it with strips.
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopRight.X;
                pointsBox[listCounter].Y = sv3FrontTopRight.Y;
                pointsBox[listCounter++].Z = sv3FrontTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopLeft.X;
                pointsBox[listCounter].Y = sv3FrontTopLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmRight.X;
                pointsBox[listCounter].Y = sv3FrontBtmRight.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopLeft.X;
                pointsBox[listCounter].Y = sv3FrontTopLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmLeft.X;
                pointsBox[listCounter].Y = sv3FrontBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmRight.X;
                pointsBox[listCounter].Y = sv3FrontBtmRight.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmRight.Z;
            }
            else
            {
                // For a Front wall the strips lie on its max-Z face. X cells run left to right as
                // for the Back wall. Y cells start at the bottom edge, so the Y coordinates are
                // reversed into tmpArr into ascending order. The vertical offset flag passed below
                // inverts which vertical cells count as strips.
                ep2 = sv3FrontTopRight;
                sp2 = sv3FrontTopLeft;
                sp = sv3FrontBtmRight;
                ep = sv3FrontBtmLeft;

                arrTickDataX[0].m_fBegin = ep.X;
                arrTickDataX[0].m_fEnd = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[0] : sp.X;

                for (int i = 1; i < pointsInXDimension - 1; i++)
                {
                    arrTickDataX[i].m_fBegin = m_arrFloatCoordinatesX[i - 1];
                    arrTickDataX[i].m_fEnd = m_arrFloatCoordinatesX[i];
                }

                arrTickDataX[pointsInXDimension - 1].m_fBegin = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[m_iHorizontalTickCount - 1] : ep.X;
                arrTickDataX[pointsInXDimension - 1].m_fEnd = ep2.X;


                // if vertical axis is not reversed -> values from array right-to-left
                // fix that by changing order manually
                float[] tmpArr = new float[m_iVerticalTickCount];
                // With zero vertical ticks tmpArr is empty and the edge fallbacks below define a
                // single cell.
                int index = 0;
                for (int i = m_iVerticalTickCount - 1; i >= 0; i--)
                {
                    tmpArr[index++] = m_arrFloatCoordinatesY[i];
                }

                arrTickDataY[0].m_fBegin = ep.Y;
                arrTickDataY[0].m_fEnd = (m_iVerticalTickCount > 0) ? tmpArr[0] : sp2.Y;
                for (int i = 1; i < pointsInYDimension - 1; i++)
                {
                    arrTickDataY[i].m_fBegin = tmpArr[i - 1];
                    arrTickDataY[i].m_fEnd = tmpArr[i];
                }
                arrTickDataY[pointsInYDimension - 1].m_fBegin = (m_iVerticalTickCount > 0) ? tmpArr[m_iVerticalTickCount - 1] : ep.Y;
                arrTickDataY[pointsInYDimension - 1].m_fEnd = sp2.Y;
                pointsWall = UpdateBasicStripData(arrTickDataX, arrTickDataY, ep.Z, false, true);
            }

            // draw right wall
            if (!isRight)
            {
                // This plain face is the min-X one, built from the Left corners. A Right wall
                // replaces it with strips instead, since that face looks toward the inner box.
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopLeft.X;
                pointsBox[listCounter].Y = sv3FrontTopLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopLeft.X;
                pointsBox[listCounter].Y = sv3BackTopLeft.Y;
                pointsBox[listCounter++].Z = sv3BackTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmLeft.X;
                pointsBox[listCounter].Y = sv3FrontBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopLeft.X;
                pointsBox[listCounter].Y = sv3BackTopLeft.Y;
                pointsBox[listCounter++].Z = sv3BackTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmLeft.X;
                pointsBox[listCounter].Y = sv3BackBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3BackBtmLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmLeft.X;
                pointsBox[listCounter].Y = sv3FrontBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmLeft.Z;
            }
            else
            {
                // A Right wall's strips lie on its min-X face. They are laid out in Y by the
                // horizontal-axis coordinates and in Z by the vertical-axis ones. The Z
                // coordinates are reversed into ascending order from the back edge, and the
                // vertical offset flag is set.
                ep = sv3BackTopLeft;
                sp = sv3FrontTopLeft;
                sp2 = sv3BackBtmLeft;
                ep2 = sv3FrontBtmLeft;

                arrTickDataX[0].m_fBegin = ep.Y;
                arrTickDataX[0].m_fEnd = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[0] : sp.Y;
                for (int i = 1; i < pointsInXDimension - 1; i++)
                {
                    arrTickDataX[i].m_fBegin = m_arrFloatCoordinatesX[i - 1];
                    arrTickDataX[i].m_fEnd = m_arrFloatCoordinatesX[i];
                }
                arrTickDataX[pointsInXDimension - 1].m_fBegin = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[m_iHorizontalTickCount - 1] : ep.Y;
                arrTickDataX[pointsInXDimension - 1].m_fEnd = ep2.Y;

                // values of the vertical axis come in reverse order on this wall
                float[] tmpArr = new float[m_iVerticalTickCount];
                int index = 0;
                for (int i = m_iVerticalTickCount - 1; i >= 0; i--)
                {
                    tmpArr[index++] = m_arrFloatCoordinatesY[i];
                }

                arrTickDataY[0].m_fBegin = ep.Z;
                arrTickDataY[0].m_fEnd = (m_iVerticalTickCount > 0) ? tmpArr[0] : sp.Z;

                for (int i = 1; i < pointsInYDimension - 1; i++)
                {
                    arrTickDataY[i].m_fBegin = tmpArr[i - 1];
                    arrTickDataY[i].m_fEnd = tmpArr[i];
                }
                arrTickDataY[pointsInYDimension - 1].m_fBegin = (m_iVerticalTickCount > 0) ? tmpArr[m_iVerticalTickCount - 1] : ep.Z;
                arrTickDataY[pointsInYDimension - 1].m_fEnd = sp.Z;

                // x is the min-X plane of the box; UpdateBasicStripData2 reads the first array as
                // Y limits and the second as Z limits.
                pointsWall = UpdateBasicStripData2(arrTickDataX, arrTickDataY, ep.X, false, true);
            }
            // draw left wall
            if (!isLeft)
            {
                // This plain face is the max-X one, built from the Right corners; a Left wall
                // replaces it with strips.
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopRight.X;
                pointsBox[listCounter].Y = sv3BackTopRight.Y;
                pointsBox[listCounter++].Z = sv3BackTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopRight.X;
                pointsBox[listCounter].Y = sv3FrontTopRight.Y;
                pointsBox[listCounter++].Z = sv3FrontTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmRight.X;
                pointsBox[listCounter].Y = sv3BackBtmRight.Y;
                pointsBox[listCounter++].Z = sv3BackBtmRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopRight.X;
                pointsBox[listCounter].Y = sv3FrontTopRight.Y;
                pointsBox[listCounter++].Z = sv3FrontTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmRight.X;
                pointsBox[listCounter].Y = sv3FrontBtmRight.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmRight.X;
                pointsBox[listCounter].Y = sv3BackBtmRight.Y;
                pointsBox[listCounter++].Z = sv3BackBtmRight.Z;
            }
            else
            {
                // A Left wall's strips lie on its max-X face. Y cells run from the top edge. Z
                // cells run from the max-Z edge down, matching the descending order that
                // ucgMakeFloatCoordArray gives a non-reversed Z axis, so no reversal is needed.
                ep2 = sv3BackTopRight;
                sp2 = sv3FrontTopRight;
                sp = sv3BackBtmRight;
                ep = sv3FrontBtmRight;

                arrTickDataX[0].m_fBegin = sp2.Y;
                arrTickDataX[0].m_fEnd = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[0] : ep.Y;
                for (int i = 1; i < pointsInXDimension - 1; i++)
                {
                    arrTickDataX[i].m_fBegin = m_arrFloatCoordinatesX[i - 1];
                    arrTickDataX[i].m_fEnd = m_arrFloatCoordinatesX[i];
                }
                arrTickDataX[pointsInXDimension - 1].m_fBegin = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[m_iHorizontalTickCount - 1] : sp2.Y;
                arrTickDataX[pointsInXDimension - 1].m_fEnd = ep.Y;

                arrTickDataY[0].m_fBegin = ep.Z;
                arrTickDataY[0].m_fEnd = (m_iVerticalTickCount > 0) ? m_arrFloatCoordinatesY[0] : ep2.Z;

                for (int i = 1; i < pointsInYDimension - 1; i++)
                {
                    arrTickDataY[i].m_fBegin = m_arrFloatCoordinatesY[i - 1];
                    arrTickDataY[i].m_fEnd = m_arrFloatCoordinatesY[i];
                }
                arrTickDataY[pointsInYDimension - 1].m_fBegin = (m_iVerticalTickCount > 0) ? m_arrFloatCoordinatesY[m_iVerticalTickCount - 1] : ep.Z;
                arrTickDataY[pointsInYDimension - 1].m_fEnd = ep2.Z;

                pointsWall = UpdateBasicStripData2(arrTickDataX, arrTickDataY, ep.X, false, false);
            }
            // draw bottom wall
            if (!isBottom)
            {
                // Plain max-Y face built from the Top corners; a Bottom wall replaces it with
                // strips.
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopLeft.X;
                pointsBox[listCounter].Y = sv3FrontTopLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopRight.X;
                pointsBox[listCounter].Y = sv3FrontTopRight.Y;
                pointsBox[listCounter++].Z = sv3FrontTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopLeft.X;
                pointsBox[listCounter].Y = sv3BackTopLeft.Y;
                pointsBox[listCounter++].Z = sv3BackTopLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontTopRight.X;
                pointsBox[listCounter].Y = sv3FrontTopRight.Y;
                pointsBox[listCounter++].Z = sv3FrontTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopRight.X;
                pointsBox[listCounter].Y = sv3BackTopRight.Y;
                pointsBox[listCounter++].Z = sv3BackTopRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackTopLeft.X;
                pointsBox[listCounter].Y = sv3BackTopLeft.Y;
                pointsBox[listCounter++].Z = sv3BackTopLeft.Z;
            }
            else
            {
                // A Bottom wall's strips lie on its max-Y face. X cells run left to right, and Z
                // cells run from the max-Z edge down in the order the Z coordinates arrive.
                ep = sv3FrontTopLeft;
                sp = sv3FrontTopRight;
                ep2 = sv3BackTopRight;
                sp2 = sv3BackTopLeft;

                arrTickDataX[0].m_fBegin = ep.X;
                arrTickDataX[0].m_fEnd = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[0] : ep2.X;
                for (int i = 1; i < pointsInXDimension - 1; i++)
                {
                    arrTickDataX[i].m_fBegin = m_arrFloatCoordinatesX[i - 1];
                    arrTickDataX[i].m_fEnd = m_arrFloatCoordinatesX[i];
                }
                arrTickDataX[pointsInXDimension - 1].m_fBegin = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[m_iHorizontalTickCount - 1] : ep.X;
                arrTickDataX[pointsInXDimension - 1].m_fEnd = ep2.X;

                arrTickDataY[0].m_fBegin = ep.Z;
                arrTickDataY[0].m_fEnd = (m_iVerticalTickCount > 0) ? m_arrFloatCoordinatesY[0] : sp2.Z;

                for (int i = 1; i < pointsInYDimension - 1; i++)
                {
                    arrTickDataY[i].m_fBegin = m_arrFloatCoordinatesY[i - 1];
                    arrTickDataY[i].m_fEnd = m_arrFloatCoordinatesY[i];
                }
                arrTickDataY[pointsInYDimension - 1].m_fBegin = (m_iVerticalTickCount > 0) ? m_arrFloatCoordinatesY[m_iVerticalTickCount - 1] : ep.Z;
                arrTickDataY[pointsInYDimension - 1].m_fEnd = sp2.Z;

                pointsWall = UpdateBasicStripData3(arrTickDataX, arrTickDataY, ep.Y, false, false);
            }
            // draw top wall
            if (!isTop)
            {
                // Plain min-Y face built from the Btm corners; a Top wall replaces it with strips.
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmLeft.X;
                pointsBox[listCounter].Y = sv3BackBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3BackBtmLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmRight.X;
                pointsBox[listCounter].Y = sv3BackBtmRight.Y;
                pointsBox[listCounter++].Z = sv3BackBtmRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmLeft.X;
                pointsBox[listCounter].Y = sv3FrontBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmLeft.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3BackBtmRight.X;
                pointsBox[listCounter].Y = sv3BackBtmRight.Y;
                pointsBox[listCounter++].Z = sv3BackBtmRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmRight.X;
                pointsBox[listCounter].Y = sv3FrontBtmRight.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmRight.Z;
                pointsBox[listCounter].Color = iWallColor;
                pointsBox[listCounter].X = sv3FrontBtmLeft.X;
                pointsBox[listCounter].Y = sv3FrontBtmLeft.Y;
                pointsBox[listCounter++].Z = sv3FrontBtmLeft.Z;
            }
            else
            {
                // A Top wall's strips lie on its min-Y face. X cells run left to right. Z cells
                // start at the min-Z edge, so the Z coordinates are reversed into tmpArr, and the
                // vertical offset flag is set.
                sp = sv3BackBtmLeft;
                ep = sv3BackBtmRight;
                ep2 = sv3FrontBtmRight;
                sp2 = sv3FrontBtmLeft;

                arrTickDataX[0].m_fBegin = sp.X;
                arrTickDataX[0].m_fEnd = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[0] : ep.X;
                for (int i = 1; i < pointsInXDimension - 1; i++)
                {
                    arrTickDataX[i].m_fBegin = m_arrFloatCoordinatesX[i - 1];
                    arrTickDataX[i].m_fEnd = m_arrFloatCoordinatesX[i];
                }
                arrTickDataX[pointsInXDimension - 1].m_fBegin = (m_iHorizontalTickCount > 0) ? m_arrFloatCoordinatesX[m_iHorizontalTickCount - 1] : sp.X;
                arrTickDataX[pointsInXDimension - 1].m_fEnd = ep.X;

                // if vertical axis is not reversed -> values from array right-to-left
                // fix that by changing order manually
                float[] tmpArr = new float[m_iVerticalTickCount];

                int index = 0;
                for (int i = m_iVerticalTickCount - 1; i >= 0; i--)
                {
                    tmpArr[index++] = m_arrFloatCoordinatesY[i];
                }

                arrTickDataY[0].m_fBegin = sp.Z;
                arrTickDataY[0].m_fEnd = (m_iVerticalTickCount > 0) ? tmpArr[0] : ep2.Z;

                for (int i = 1; i < pointsInYDimension - 1; i++)
                {
                    arrTickDataY[i].m_fBegin = tmpArr[i - 1];
                    arrTickDataY[i].m_fEnd = tmpArr[i];
                }
                arrTickDataY[pointsInYDimension - 1].m_fBegin = (m_iVerticalTickCount > 0) ? tmpArr[m_iVerticalTickCount - 1] : sp.Z;

                arrTickDataY[pointsInYDimension - 1].m_fEnd = ep2.Z;

                pointsWall = UpdateBasicStripData3(arrTickDataX, arrTickDataY, ep.Y, false, true);
            }

            // The five plain faces and the strip mesh of the inner face go to the renderer
            // together. pointsWall is null only if the wall type matched none of the six cases.
            return m_ChartControl.m_rd.MakeWallDrawDataFromTriangleList(pointsBox, pointsWall);
        }

        /// <summary>
        /// Creates triangle list for grid strips of a wall in the XY plane
        /// </summary>
        /// <param name="aX">Horizontal strips</param>
        /// <param name="aY">Vertical strips</param>
        /// <param name="z">Z coordinate of the wall surface</param>
        /// <param name="bOffsetHorizontal">Start horizontal strip coloring from the second strip</param>
        /// <param name="bOffsetVertical">Start vertical strip coloring from the second strip</param>
        PointFloat3DNormal[] UpdateBasicStripData(TickData[] aX, TickData[] aY, float z, bool bOffsetHorizontal, bool bOffsetVertical)
        {
            // Builds two triangles per cell of the aX by aY grid on the plane Z = z, each cell in
            // one flat colour from GetGridColor. The array holds exactly dimLength * otherLength *
            // 6 vertices, so 4 x 3 cells give 72.
            int dimLength = aX.Length;
            int otherLength = aY.Length;

            // calculate grid color
            int wallColor = m_material.m_materialProperties.m_diffuseColor.ToArgb();
            int normalGrid = m_colorWallGrid1.ToArgb();
            // Cells that lie in both a horizontal and a vertical strip get the 50 percent blend of
            // the two strip colours computed next.
            int vivaldiGrid = m_colorWallGrid2.ToArgb();
            //50 percent gradient from color1 to color2
            int mixedGrid = m_colorWallGrid1.CalculateGradient(m_colorWallGrid2, 50).ToArgb();
            int gridColor = 0;

            int dataCounter = 0;
           
            PointFloat3DNormal[] arrData = new PointFloat3DNormal[dimLength * otherLength * 3 * 2];

            // An offset applies only when there are at least two cells in that direction; with a
            // single cell the flag is ignored.
            int iHorizontalTicksStartIndex = (bOffsetHorizontal && dimLength > 1) ? 1 : 0;
            int iVerticalTicksStartIndex = (bOffsetVertical && otherLength > 1) ? 1 : 0;
            // The normal is -Z except on a Front wall. The Front wall's strips, on its max-Z face,
            // therefore face +Z, and a Back wall's strips on its min-Z face face -Z; in both cases
            // they face the box centre.
            float fNormalZ = -1;
            if(this.m_wallType == WallType.Front)
            {
                fNormalZ = 1;
            }
            for (int iX = 0; iX < dimLength; ++iX)
            {
                for (int iY = 0; iY < otherLength; ++iY)
                {
                    gridColor = GetGridColor(wallColor, normalGrid, vivaldiGrid, mixedGrid, iHorizontalTicksStartIndex, iVerticalTicksStartIndex, iX, iY);

                    // Corners (begin, begin), (end, begin), (begin, end) and (end, end) of the
                    // cell; triangles p1-p2-p3 and p2-p4-p3 cover it.
                    Vector3 p1 = new Vector3(aX[iX].m_fBegin, aY[iY].m_fBegin, z);
                    Vector3 p2 = new Vector3(aX[iX].m_fEnd, aY[iY].m_fBegin, z);
                    Vector3 p3 = new Vector3(aX[iX].m_fBegin, aY[iY].m_fEnd, z);
                    Vector3 p4 = new Vector3(aX[iX].m_fEnd, aY[iY].m_fEnd, z);

                    arrData[dataCounter].X = p1.X;
                    arrData[dataCounter].Y = p1.Y;
                    arrData[dataCounter].Z = p1.Z;
                    arrData[dataCounter].NZ = fNormalZ;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p2.X;
                    arrData[dataCounter].Y = p2.Y;
                    arrData[dataCounter].Z = p2.Z;
                    arrData[dataCounter].NZ = fNormalZ;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p3.X;
                    arrData[dataCounter].Y = p3.Y;
                    arrData[dataCounter].Z = p3.Z;
                    arrData[dataCounter].NZ = fNormalZ;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p2.X;
                    arrData[dataCounter].Y = p2.Y;
                    arrData[dataCounter].Z = p2.Z;
                    arrData[dataCounter].NZ = fNormalZ;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p4.X;
                    arrData[dataCounter].Y = p4.Y;
                    arrData[dataCounter].Z = p4.Z;
                    arrData[dataCounter].NZ = fNormalZ;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p3.X;
                    arrData[dataCounter].Y = p3.Y;
                    arrData[dataCounter].Z = p3.Z;
                    arrData[dataCounter].NZ = fNormalZ;
                    arrData[dataCounter++].Color = gridColor;
                }
            }

            return arrData;
        }

        /// <summary>
        /// Creates triangle list for grid strips of a wall in the YZ plane
        /// </summary>
        /// <param name="aY">Horizontal strips</param>
        /// <param name="aZ">Vertical strips</param>
        /// <param name="x">X coordinate of the wall surface</param>
        /// <param name="bOffsetHorizontal">Start horizontal strip coloring from the second strip</param>
        /// <param name="bOffsetVertical">Start vertical strip coloring from the second strip</param>
        PointFloat3DNormal[] UpdateBasicStripData2(TickData[] aY, TickData[] aZ, float x, bool bOffsetHorizontal, bool bOffsetVertical)
        {
            // Same layout on the plane X = x: aY gives the Y limits and aZ the Z limits. The
            // normal goes in NX: -1, or +1 for a Left wall, so the strips face the box centre.
            int dimLength = aY.Length;
            int otherLength = aZ.Length;

            // calculate grid color
            int wallColor = m_material.m_materialProperties.m_diffuseColor.ToArgb();
            int normalGrid = m_colorWallGrid1.ToArgb();
            int vivaldiGrid = m_colorWallGrid2.ToArgb();
            //50 percent gradient from color1 to color2
            int mixedGrid = m_colorWallGrid1.CalculateGradient(m_colorWallGrid2, 50).ToArgb();
            int gridColor = 0;

            int dataCounter = 0;
            PointFloat3DNormal[] arrData = new PointFloat3DNormal[dimLength * otherLength * 3 * 2];

            int iHorizontalTicksStartIndex = (bOffsetHorizontal && dimLength > 1) ? 1 : 0;
            int iVerticalTicksStartIndex = (bOffsetVertical && otherLength > 1) ? 1 : 0;

            float fNormalX = -1;
            if (this.m_wallType == WallType.Left)
            {
                fNormalX = 1;
            }
            for (int iX = 0; iX < dimLength; ++iX)
            {
                for (int iY = 0; iY < otherLength; ++iY)
                {
                    gridColor = GetGridColor(wallColor, normalGrid, vivaldiGrid, mixedGrid, iHorizontalTicksStartIndex, iVerticalTicksStartIndex, iX, iY);

                    SharpDX.Vector3 p1 = new SharpDX.Vector3(x, aY[iX].m_fBegin, aZ[iY].m_fBegin);
                    SharpDX.Vector3 p2 = new SharpDX.Vector3(x, aY[iX].m_fEnd, aZ[iY].m_fBegin);
                    SharpDX.Vector3 p3 = new SharpDX.Vector3(x, aY[iX].m_fBegin, aZ[iY].m_fEnd);
                    SharpDX.Vector3 p4 = new SharpDX.Vector3(x, aY[iX].m_fEnd, aZ[iY].m_fEnd);

                    arrData[dataCounter].X = p1.X;
                    arrData[dataCounter].Y = p1.Y;
                    arrData[dataCounter].Z = p1.Z;
                    arrData[dataCounter].NX = fNormalX;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p2.X;
                    arrData[dataCounter].Y = p2.Y;
                    arrData[dataCounter].Z = p2.Z;
                    arrData[dataCounter].NX = fNormalX;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p3.X;
                    arrData[dataCounter].Y = p3.Y;
                    arrData[dataCounter].Z = p3.Z;
                    arrData[dataCounter].NX = fNormalX;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p2.X;
                    arrData[dataCounter].Y = p2.Y;
                    arrData[dataCounter].Z = p2.Z;
                    arrData[dataCounter].NX = fNormalX;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p4.X;
                    arrData[dataCounter].Y = p4.Y;
                    arrData[dataCounter].Z = p4.Z;
                    arrData[dataCounter].NX = fNormalX;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p3.X;
                    arrData[dataCounter].Y = p3.Y;
                    arrData[dataCounter].Z = p3.Z;
                    arrData[dataCounter].NX = fNormalX;
                    arrData[dataCounter++].Color = gridColor;
                }
            }

            return arrData;
        }

        /// <summary>
        /// Creates triangle list for grid strips of a wall in the XZ plane
        /// </summary>
        /// <param name="aX">Horizontal strips</param>
        /// <param name="aZ">Vertical strips</param>
        /// <param name="y">Y coordinate of the wall surface</param>
        /// <param name="bOffsetHorizontal">Start horizontal strip coloring from the second strip</param>
        /// <param name="bOffsetVertical">Start vertical strip coloring from the second strip</param>
        PointFloat3DNormal[] UpdateBasicStripData3(TickData[] aX, TickData[] aZ, float y, bool bOffsetHorizontal, bool bOffsetVertical)
        {
            // Same layout on the plane Y = y, with aX giving the X limits and aZ the Z limits. NY
            // is +1, or -1 for a Top wall, so the strips face the box centre.
            int dimLength = aX.Length;
            int otherLength = aZ.Length;

            // calculate grid color
            int wallColor = m_material.m_materialProperties.m_diffuseColor.ToArgb();
            int normalGrid = m_colorWallGrid1.ToArgb();
            int vivaldiGrid = m_colorWallGrid2.ToArgb();
            //50 percent gradient from color1 to color2
            int mixedGrid = m_colorWallGrid1.CalculateGradient(m_colorWallGrid2, 50).ToArgb();
            int gridColor = 0;
            int dataCounter = 0;
            PointFloat3DNormal[] arrData = new PointFloat3DNormal[dimLength * otherLength * 3 * 2];

            int horizontalTickStartIndex = (bOffsetHorizontal && dimLength > 1) ? 1 : 0;
            int iVerticalTicksStartIndex = (bOffsetVertical && otherLength > 1) ? 1 : 0;

            float fNormalY = 1;
            if (this.m_wallType == WallType.Top)
            {
                fNormalY = -1;
            }
            for (int iX = 0; iX < dimLength; ++iX)
            {
                for (int iY = 0; iY < otherLength; ++iY)
                {
                    gridColor = GetGridColor(wallColor, normalGrid, vivaldiGrid, mixedGrid, horizontalTickStartIndex, iVerticalTicksStartIndex, iX, iY);

                    Vector3 p1 = new Vector3(aX[iX].m_fBegin, y, aZ[iY].m_fBegin);
                    Vector3 p2 = new Vector3(aX[iX].m_fEnd, y, aZ[iY].m_fBegin);
                    Vector3 p3 = new Vector3(aX[iX].m_fBegin, y, aZ[iY].m_fEnd);
                    Vector3 p4 = new Vector3(aX[iX].m_fEnd, y, aZ[iY].m_fEnd);

                    arrData[dataCounter].X = p1.X;
                    arrData[dataCounter].Y = p1.Y;
                    arrData[dataCounter].Z = p1.Z;
                    arrData[dataCounter].NY = fNormalY;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p2.X;
                    arrData[dataCounter].Y = p2.Y;
                    arrData[dataCounter].Z = p2.Z;
                    arrData[dataCounter].NY = fNormalY;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p3.X;
                    arrData[dataCounter].Y = p3.Y;
                    arrData[dataCounter].Z = p3.Z;
                    arrData[dataCounter].NY = fNormalY;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p2.X;
                    arrData[dataCounter].Y = p2.Y;
                    arrData[dataCounter].Z = p2.Z;
                    arrData[dataCounter].NY = fNormalY;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p4.X;
                    arrData[dataCounter].Y = p4.Y;
                    arrData[dataCounter].Z = p4.Z;
                    arrData[dataCounter].NY = fNormalY;
                    arrData[dataCounter++].Color = gridColor;
                    arrData[dataCounter].X = p3.X;
                    arrData[dataCounter].Y = p3.Y;
                    arrData[dataCounter].Z = p3.Z;
                    arrData[dataCounter].NY = fNormalY;
                    arrData[dataCounter++].Color = gridColor;
                }
            }

            return arrData;
        }

        /// <summary>
        /// Calculate grid strip color of a cell
        /// </summary>
        int GetGridColor(int wallColor, int stripColor1, int stripColor2, int mixedColor, int iHorizontalTicksStartIndex, int iVerticalTicksStartIndex, int iX, int iY)
        {
            // Cell parity decides the colour. With no shifts or offsets, odd iX cells are
            // horizontal strips and odd iY cells vertical strips: cell (1,1) gets the mixed
            // colour, (1,0) strip colour 1, (0,1) strip colour 2 and (0,0) the wall colour. A
            // shift field or a start index of 1 each inverts the pattern for its direction, and
            // the two together cancel out.
            int iParityX = (m_bShiftHorizontalStrips ? iX + 1 : iX) % 2;
            int iParityY = (m_bShiftVerticalStrips ? iY + 1 : iY) % 2;
            bool bHorizontalStrip = iParityX != iHorizontalTicksStartIndex;
            bool bVerticalStrip = iParityY != iVerticalTicksStartIndex;

            if (bHorizontalStrip && bVerticalStrip)
            {
                return mixedColor;
            }
            if (bHorizontalStrip)
            {
                return stripColor1;
            }
            if (bVerticalStrip)
            {
                return stripColor2;
            }
            return wallColor;
        }

        /// <summary>
        /// Determine whether the grid strips of the axis can be shown.
        /// </summary>
        /// <param name="axis">Axis</param>
        /// <param name="iMajorTicksTotal">Major tick count</param>
        /// <param name="strip">Strip direction of the axis</param>
        /// <returns>Visibility status.</returns>
        internal bool ucsIsAxisGridVisible(Axis3DBase axis, int iMajorTicksTotal, WallGridStrips strip)
        {
            // Decides whether the grid strips of an axis are shown, and stores side results on the
            // axis in m_bPixelsBetweenMinTicksOK and m_dblMinorTickStep4.
            bool visible = false;
            double minorTickStep = 0;

            // With no major ticks nothing is computed, and the flag saved on the axis by an
            // earlier call is returned as is.
            if (iMajorTicksTotal < 1) //if no ticks exist, axis is not drawn. Return value from previous loop.
            {
                return axis.m_bPixelsBetweenMinTicksOK;
            }
            else if (iMajorTicksTotal < 2)
            {
                // A single tick gives no spacing, so the step saved by an earlier call is reused.
                // The tick's remainder modulo twice the step is folded to within one step of a
                // boundary. It must then exceed a quarter step on a linear scale or half a step
                // otherwise. Linear example: step 1, tick 3.5, 3.5 % 2 = 1.5, which is above 0.25,
                // so the strips are visible.
                minorTickStep = axis.m_dblMinorTickStep4; // there is only one major tick
                double iMajorCoordinate = 0;

                if (axis.m_bCustomTicksEnabled)
                {
                    iMajorCoordinate = axis.m_customTicks[0].m_dValue;
                }
                else
                {
                    iMajorCoordinate = axis.m_dMajorTicksArray[0];
                }

                // calculate single grid strip
                double halfOfWidth = minorTickStep * 2;

                double calculated = Math.Abs(iMajorCoordinate % halfOfWidth);

                if (minorTickStep < Math.Abs(halfOfWidth - calculated))
                {
                    calculated = Math.Abs(halfOfWidth - calculated);
                }

                if (axis.m_scaleType == AxisScaleType.Linear)
                {
                    if (Math.Abs(halfOfWidth - calculated) < minorTickStep / 10)
                    {
                        calculated = 0;
                    }

                    if (minorTickStep / 4 < calculated)
                    {
                        visible = true;
                    }
                }
                else
                {
                    if (Math.Abs(halfOfWidth - calculated) < minorTickStep / 2)
                    {
                        calculated = 0;
                    }

                    if (minorTickStep / 2 < calculated)
                    {
                        visible = true;
                    }
                }

                // In this branch the flag receives the result itself and the step is left
                // unchanged. The end of the method stores the negated result instead.
                axis.m_bPixelsBetweenMinTicksOK = visible;

                return visible;
            }
            else
            {
                // With two or more ticks, strips are judged only for a direction the wall shows.
                // Otherwise visible stays false, so the axis flag ends up true and the step 0.
                if (m_wallGridStrips == WallGridStrips.Both || m_wallGridStrips == strip)
                {
                    //Get major ticks array
                    double[] gridLinesCoordinates = null;
                    if (axis.m_bCustomTicksEnabled)
                    {
                        // Custom tick values are deduplicated in list order, invisible ticks
                        // included.
                        gridLinesCoordinates = ucsCalculateCustomTickArray(axis.m_customTicksGrid);
                    }
                    else
                    {
                        gridLinesCoordinates = axis.m_dMajorTicksArray;
                    }

                    bool isAdjacentNull = false;

                    double grid1 = 0;

                    bool isReversed = axis.m_bReversed;

                    bool isXAxis = axis is Charting.Axes.AxisX3D;

                    // On a linear scale, grid1 is the tick at one end: the first for a
                    // non-reversed X or a reversed Y or Z axis, and the last otherwise. A
                    // reference tick of exactly 0 is replaced by its neighbour, and the result is
                    // then always false.
                    if (axis.m_scaleType == AxisScaleType.Linear)
                    {
                        if (isXAxis)
                        {
                            if (isReversed)
                            {
                                grid1 = gridLinesCoordinates[iMajorTicksTotal - 1];

                                if (grid1 == 0)
                                {
                                    grid1 = gridLinesCoordinates[iMajorTicksTotal - 2];
                                    isAdjacentNull = true;
                                }
                            }
                            else
                            {
                                grid1 = gridLinesCoordinates[0];

                                if (grid1 == 0)
                                {
                                    grid1 = gridLinesCoordinates[1];
                                    isAdjacentNull = true;
                                }
                            }
                        }
                        else if (isReversed)
                        {
                            grid1 = gridLinesCoordinates[0];

                            if (grid1 == 0)
                            {
                                grid1 = gridLinesCoordinates[1];
                                isAdjacentNull = true;
                            }
                        }
                        else
                        {
                            grid1 = gridLinesCoordinates[iMajorTicksTotal - 1];

                            if (grid1 == 0)
                            {
                                grid1 = gridLinesCoordinates[iMajorTicksTotal - 2];
                                isAdjacentNull = true;
                            }
                        }

                        // The step is the spacing of the first two ticks, whichever end grid1 came
                        // from. Ticks 1, 3, 5 on a non-reversed X axis give step 2, width 4 and
                        // grid1 = 1. 1 % 4 = 1 folds to 3, and 0.5 < 3, so the strips are visible.
                        minorTickStep = gridLinesCoordinates[1] - gridLinesCoordinates[0];

                        double halfOfWidth = minorTickStep * 2;

                        double calculated = Math.Abs(grid1 % halfOfWidth);

                        if (minorTickStep < Math.Abs(halfOfWidth - calculated))
                        {
                            calculated = Math.Abs(halfOfWidth - calculated);
                        }

                        if (Math.Abs(halfOfWidth - calculated) < minorTickStep / 10)
                        {
                            calculated = 0;
                        }

                        if (minorTickStep / 4 < calculated)
                        {
                            visible = isAdjacentNull == false;
                        }
                    }
                    else
                    {
                        // For other scales, the two ticks at the chosen end are converted to
                        // logarithms in the axis log base, and the same test runs on those
                        // exponents with half-step thresholds. Base 10 with ticks 10 and 100 gives
                        // grid1 = 1 and step 1. The remainder 1 modulo 2 is kept, and 0.5 < 1, so
                        // the strips are visible.
                        double tempOne = 0;
                        double tempTwo = 0;
                        if (isXAxis)
                        {
                            if (isReversed == true)
                            {
                                tempOne = gridLinesCoordinates[iMajorTicksTotal - 2];
                                tempTwo = gridLinesCoordinates[iMajorTicksTotal - 1];
                            }
                            else
                            {
                                tempOne = gridLinesCoordinates[0];
                                tempTwo = gridLinesCoordinates[1];
                            }
                        }
                        else
                        {
                            if (isReversed == true)
                            {
                                tempOne = gridLinesCoordinates[0];
                                tempTwo = gridLinesCoordinates[1];
                            }
                            else
                            {
                                tempOne = gridLinesCoordinates[iMajorTicksTotal - 2];
                                tempTwo = gridLinesCoordinates[iMajorTicksTotal - 1];
                            }
                        }

                        // get tick base before go logarithmic

                        double posTemp1 = Math.Log(tempTwo, axis.m_dLogBase);
                        double posTemp2 = Math.Log(tempOne, axis.m_dLogBase);

                        grid1 = posTemp2;

                        minorTickStep = posTemp1 - posTemp2;
                        // calculate single grid strip

                        double halfOfWidth = minorTickStep * 2;
                        double calculated = Math.Abs(grid1 % halfOfWidth);

                        if (minorTickStep < Math.Abs(halfOfWidth - calculated))
                        {
                            calculated = Math.Abs(halfOfWidth - calculated);
                        }

                        if (Math.Abs(halfOfWidth - calculated) < minorTickStep / 2)
                        {
                            calculated = 0;
                        }

                        if (minorTickStep / 2 < calculated)
                        {
                            visible = true;
                        }
                    }
                }
            }

            // The axis flag is stored as the negation of the result, and the step found here is
            // kept for later single-tick calls.
            axis.m_bPixelsBetweenMinTicksOK = visible == false ? true : false;
            axis.m_dblMinorTickStep4 = minorTickStep;
            return visible;
        }

        /// <summary>
        ///Mouse operations
        /// </summary>
        /// <param name="args">Event arguments</param>
        /// <param name="eventType">Event type</param>
        /// <param name="newRay">Mouse ray</param>
        /// <param name="pointFinding">Point search type</param>
        /// <returns></returns>
        internal bool ButtonDownUp(Charting.UserInteractiveDeviceEventArgs args, Charting.UserInteractiveDeviceEventType eventType, SharpDX.Ray newRay, SearchType pointFinding)
        {
            // The ray is kept so that IsPositionOver, which receives only screen coordinates, can
            // intersect it with the wall's bounding box.
            this.m_rayMousePosAndCamModified = newRay;
            return base.ButtonDownUp(args, eventType, pointFinding, true, false, false);
        }

        /// <summary>
        /// Querys if mouse position is over wall
        /// </summary>
        /// <param name="x">x coordinate.</param>
        /// <param name="y">y coordinate.</param>
        /// <param name="useDIP">Coordinates are in device independent pixels.</param>
        /// <returns>If true mouse position is over wall</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // x and y are converted from device independent pixels when asked, but the hit result
            // comes only from the last ray stored by ButtonDownUp.
            if (this.m_View is View3D == false)
            {
                return false;
            }
            if (m_ChartControl == null || m_ChartControl.m_rd == null)
            {
                return false;
            }

            float distance = 0;
            if(useDIP == true)
            {
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }
            return this.ucsQueryBoundingBox(x, y, this.m_rayMousePosAndCamModified, out distance);
        }

        /// <summary>
        /// Querys bounding box
        /// </summary>
        /// <param name="iMouseX">x-coordinate.</param>
        /// <param name="iMouseY">y-coordinate.</param>
        /// <param name="ray">coordinate data.</param>
        /// <param name="distance">Distance.</param>
        /// <returns>True, when upon the bounding box.</returns>
        internal bool ucsQueryBoundingBox(int iMouseX, int iMouseY, SharpDX.Ray ray, out float distance)
        {

            // A zero-size box, as left by an invisible wall or before any rebuild, never hits.
            // Otherwise SharpDX's ray-box test decides. distance is measured from the ray origin
            // to the returned intersection point and is only meaningful when the result is true.
            distance = float.MaxValue;

            if ((m_boundingBox.Maximum - m_boundingBox.Minimum).LengthSquared() == 0)
            {
                return false;
            }

            SharpDX.Vector3 intersectionPoint = new SharpDX.Vector3();

            bool intersects = ray.Intersects(ref m_boundingBox, out intersectionPoint);
            distance = SharpDX.Vector3.Distance(ray.Position, intersectionPoint);

            return intersects;
        }

        /// <summary>
        /// Calculate grid coordinates for given wall type
        /// </summary>
        internal virtual void ucgPrepareGridCoordinates(out int[] m_aReferencedMajorTicks, out int[] m_aReferencedMinorTicks, out Vector3[] m_arrMajorGridX, out Vector3[] m_arrMinorGridX,
            out Vector3[] m_arrMajorGridY, out Vector3[] m_arrMinorGridY)
        {
            // Base version returns null for all six arrays, which are virtual outputs for derived
            // walls. With these nulls, ucnUpdatePublicRenderData builds no grid lines and a
            // single-cell strip mesh.
            m_aReferencedMajorTicks = null;
            m_aReferencedMinorTicks = null;
            m_arrMajorGridX = null;
            m_arrMinorGridX = null;
            m_arrMajorGridY = null;
            m_arrMinorGridY = null;
        }

        /// <summary>
        /// Writes, at position catIndex, the index of the first visible tick in list whose value
        /// equals value exactly, then advances catIndex. Nothing is written when no tick matches or
        /// aCatDimIndex is already full. For visible ticks valued 5, 7, 7 and a value of 7, index 1
        /// is stored.
        /// </summary>
        protected void UpdateCustomTickIndex(int[] aCatDimIndex, ref int catIndex, double value, IList<CustomAxisTick> list)
        {
            for (int iTick = 0; iTick < list.Count; iTick++)
            {
                CustomAxisTick tick = list[iTick];
                if (tick.m_bVisible == true)
                {
                    if (tick.m_dValue == value)
                    {
                        if (catIndex < aCatDimIndex.Length)
                        {
                            aCatDimIndex[catIndex++] = iTick;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determine is the wall hidden from the camera. 
        /// </summary>
        /// <param name="vecCameraPosition">Camera position in model view space</param>
        /// <returns>True if the wall is hidden.</returns>
        internal bool IsHidden(Vector3 vecCameraPosition)
        {
            // A wall is hidden when the dot product of a camera-to-wall vector with its outward
            // normal is positive. For a Front wall with normal (0, 0, -1), depth 60 and the camera
            // at (0, 0, -200), the vector is (0, 0, -170) and the dot product 170, so the wall is
            // hidden.
            if (this.m_bAutoHide == false)
            {
                return false;
            }
            Vector3 vecWallPosition = new Vector3(0, 0, 0);

            Vector3 vecWallNormal = this.m_wallVisibilityNormal;

            // Camera to wall vector, never normalized
            Vector3 vecCameraToWallPosition = new Vector3(0, 0, 0);
            bool hidden = false;
            // Without a view the wall never counts as hidden.
            if (this.m_View != null)
            {
                View3D view3d = this.m_View as View3D;
                float fWallWidth = (float)view3d.m_dimensions.m_dWidth;
                float fWallHeight = (float)view3d.m_dimensions.m_dHeight;
                float fWallDepth = (float)view3d.m_dimensions.m_dDepth;

                // In perspective the vector runs from the centre of the wall's inner face to the
                // camera. In the orthographic modes the fixed direction (0, 0, -1) is used, with
                // the normal moved through the inverse model-to-view matrix instead.
                if (view3d.Camera.m_eProjection == ProjectionType.Perspective)
                {
                    switch (m_wallType)
                    {
                        case WallType.Front:
                            vecWallPosition = new Vector3(0, 0, -fWallDepth / 2);
                            break;
                        case WallType.Back:
                            vecWallPosition = new Vector3(0, 0, fWallDepth / 2);
                            break;
                        case WallType.Left:
                            vecWallPosition = new Vector3(-fWallWidth / 2, 0, 0);
                            break;
                        case WallType.Right:
                            vecWallPosition = new Vector3(fWallWidth / 2, 0, 0);
                            break;
                        case WallType.Top:
                            vecWallPosition = new Vector3(0, fWallHeight / 2, 0);
                            break;
                        case WallType.Bottom:
                            vecWallPosition = new Vector3(0, -fWallHeight / 2, 0);
                            break;
                    }

                    vecCameraToWallPosition = vecCameraPosition - vecWallPosition;
                }
                else if (view3d.Camera.m_eProjection == ProjectionType.Orthographic || view3d.Camera.m_eProjection == ProjectionType.OrthographicLegacy)
                {
                    vecCameraToWallPosition = new Vector3(0, 0, -1);
                    vecWallNormal = Vector3.TransformNormal(vecWallNormal, view3d.m_camera.m_matModelToViewInverse);
                }
                else
                {
                    // Any other projection type raises ChartException. When IsHidden is called
                    // from ucnUpdatePublicRenderData, that exception ends in its catch block.
                    throw new ChartException(this, MessageType.MissingImplementation,
                        "Method not implemented for this projection type!", true);
                }

                float fDotProduct = Vector3.Dot(vecCameraToWallPosition, vecWallNormal);
                hidden = fDotProduct > 0;
            }
            return hidden;
        }


        /// <summary>
        /// Default wall visibility normal, before camera verification
        /// </summary>
        /// <param name="wallType">Wall type</param>
        /// <returns>Default wall visibility normal</returns>
        private static Vector3 ucnGetDefaultWallVisibilityNormal(WallType wallType)
        {
            // Outward unit normals: Front -Z, Back +Z, Left -X, Right +X, Top +Y and Bottom -Y. An
            // undefined enum value throws ArgumentException.
            Vector3 normal;
            switch (wallType)
            {
                case WallType.Front:
                    normal = new Vector3(0, 0, -1);
                    break;
                case WallType.Back:
                    normal = new Vector3(0, 0, 1);
                    break;
                case WallType.Left:
                    normal = new Vector3(-1, 0, 0);
                    break;
                case WallType.Right:
                    normal = new Vector3(1, 0, 0);
                    break;
                case WallType.Top:
                    normal = new Vector3(0, 1, 0);
                    break;
                case WallType.Bottom:
                    normal = new Vector3(0, -1, 0);
                    break;
                default:
                    throw new ArgumentException("Invalid WallType;");
            }
            return normal;
        }

        #endregion Operations

        /// <summary>
        /// inherited from UserInteractiveObject
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="data">An object that contains the event data.</param>
        internal override void ObjectChanged(object sender, object data, uint hint, string propertyName)
        {
            // A change coming from the material forces a rebuild, because the material colour is
            // written into the wall and strip vertices. The event is forwarded with this wall as
            // sender in every case.
            if (data == m_material)
            {
                m_bRebuildRenderData = true;
            }
            base.ObjectChanged(this, data, hint, propertyName);
        }

        /// <summary>
        /// Attach to chart node
        /// </summary>
        /// <param name="IchartNodeInt">Chart node</param>
        internal override bool Attach(IChartNodeInt IchartNodeInt)
        {
            // A change reported by the base attachment requests a rebuild. The material is then
            // re-attached to this wall, and its result is merged into the returned flag.
            bool changed = base.Attach(IchartNodeInt);
            m_bRebuildRenderData |= changed;
            if (m_material != null)
            {
                changed |= m_material.Attach(this);
            }
            return changed;
        }


        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Copies the major tick values in order, dropping exact repeats; values 1, 2, 2, 3 give
        /// [1, 2, 3].
        /// </summary>
        internal double[] ucsGetAllAxisTicks(Axis3DBase axis)
        {
            List<double> temp = new List<double>();

            // remove duplicates
            foreach (double d in axis.m_dMajorTicksArray)
            {
                if (temp.Contains(d) == false)
                {
                    temp.Add(d);
                }
            }

            return temp.ToArray();
        }
        /// <summary>
        /// Same deduplication over custom tick values, invisible ticks included;
        /// ucsIsAxisGridVisible uses it on the grid tick list.
        /// </summary>
        internal double[] ucsCalculateCustomTickArray(IList<CustomAxisTick> list)
        {
            List<double> temp = new List<double>();

            foreach (CustomAxisTick cat in list)
            {
                if (temp.Contains(cat.m_dValue) == false)
                {
                    temp.Add(cat.m_dValue);
                }
            }

            return temp.ToArray();
        }

        /// <summary>
        /// Get front grid color
        /// </summary>
        /// <returns>Color</returns>
        public System.Drawing.Color GetGridStripColor1()
        {
            return m_colorWallGridDim1UI;
        }

        /// <summary>
        /// Get back grid color
        /// </summary>
        /// <returns>Color</returns>
        public System.Drawing.Color GetGridStripColor2()
        {
            return m_colorWallGridDim2UI;
        }

        /// <summary>
        /// Set front grid color
        /// </summary>
        /// <param name="color">Color</param>
        public void SetGridStripColor1(System.Drawing.Color color)
        {
            // Updates both copies: the System.Drawing one, which is serialized and returned by
            // GetGridStripColor1, and the render one written into strip vertices, hence the
            // rebuild flag.
            m_colorWallGridDim1UI = color;
            m_colorWallGrid1 = color.ToColorRD();
            m_bRebuildRenderData = true;
            ObjectChanged(this, this, 0, "");
        }

        /// <summary>
        /// Set back grid color
        /// </summary>
        /// <param name="color">Color</param>
        public void SetGridStripColor2(System.Drawing.Color color)
        {
            // Same as SetGridStripColor1 for the second strip colour, which colours vertical
            // strips in GetGridColor.
            m_colorWallGridDim2UI = color;
            m_colorWallGrid2 = color.ToColorRD();
            m_bRebuildRenderData = true;
            ObjectChanged(this, this, 0, "");
        }
        #region Nested

        /// <summary>
        /// Data for ticks
        /// </summary>
        struct TickData
        {
            /// <summary>
            /// Begin and end of one cell along one direction of a face, in world coordinates; the
            /// strip builders use them as the cell edges.
            /// </summary>
            [Description("Begin data.")]
            public float m_fBegin;

            [Description("End data.")]
            public float m_fEnd;
        };

        #endregion Nested
    }
}
