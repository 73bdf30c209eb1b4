/*
 * Represents one slice of a 3D pie chart as a WPF dependency object. Public properties for title,
 * alignment, color, value, explode, blink and legend visibility are copied into internal fields by
 * change callbacks. Each callback ignores an unchanged value and otherwise asks the layout manager
 * for a pie or legend cycle. The owning ViewPie3D supplies the slice's angular range and sizes
 * through PerformLayout. That method places the title, centre and exploded body along the slice's
 * middle direction and builds the slice mesh through the canvas renderer. Hit tests turn a screen
 * point into a ray and ask the renderer whether the ray meets that mesh.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using SharpDX;
using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Titles;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D
{
    /// <summary>
    /// Pie slice.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Pie slice.")]
    public class PieSlice : HighlightingItemBase, ILegendBoxObjectContainer
    {

        #region DataType
        #region COMMON

        #region CONSTRUCTOR

        /// <summary>
        /// Init builds the default title, the colour helper and the legend object. The UI colour is
        /// then taken from the green rendering-colour default and pushed into ColorProperty, so the
        /// field and the dependency property start out in step.
        /// </summary>
        public PieSlice() 
            : base()
        {
            Init();
            m_colorPieUI = m_colorPieUI_RD.ToWPFColor();
            SetCurrentValue(ColorProperty, m_colorPieUI);
        }

        /// <summary>
        /// Fields are filled before the dependency properties are set with SetCurrentValue. The
        /// value callback compares against m_dValue first, so it finds nothing changed and requests
        /// no layout. The slice joins the owner's Values only when addToOwner is true and owner is
        /// not null. m_viewPie is still set to owner either way.
        /// </summary>
        public PieSlice(string title, System.Windows.Media.Color color, double value, ViewPie3D owner, bool addToOwner)
            : base(owner)
        {
            Init();
            m_title.m_strTitleText = title;
            m_dValue = value;
            m_viewPie = owner;

            if (addToOwner && m_viewPie != null)
                m_viewPie.Values.Add(this);
            else{ }

            ChartTools.SetColor(ref m_colorPieUI, color, ref m_colorPieUI_RD);

            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            SetCurrentValue(ColorProperty, m_colorPieUI);
            SetCurrentValue(ValueProperty, m_dValue);
        }

        #endregion


        #region DISPOSE

        /// <summary>
        /// Child objects and the colour helper are disposed only on the disposing path. The owner,
        /// title and legend references are cleared on both paths before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_legendBoxObject != null)
                    m_legendBoxObject.Dispose();

                if (m_title != null)
                    m_title.Dispose();

                DrawData.DisposeAndNull(ref m_DrawData);
                m_DdcPosHelper.Dispose();
            }
            else{ }

            m_viewPie = null;
            m_title = null;
            m_legendBoxObject = null;

            base.Dispose(disposing);
        }

        #endregion

        #region INIT

        /// <summary>
        /// The title is created first. The helper and legend object both receive this slice, so
        /// they are built after it.
        /// </summary>
        private void Init()
        {
            InitSetDefaultTitle();
            m_DdcPosHelper = new DataDrivenColorHelper(this);
            m_legendBoxObject = new LegendBoxObject(this);
        }

        /// <summary>
        /// Lets a slice be passed wherever its LegendBoxObject is expected. A null slice throws a
        /// NullReferenceException, because the field is read without a check.
        /// </summary>
        public static implicit operator LegendBoxObject(PieSlice s)
        {
            return s.m_legendBoxObject;
        }

        /// <summary>
        /// m_title is assigned before TitleProperty is set. The TitlePropertyChanged callback
        /// therefore sees the same instance and returns early, instead of going back through
        /// SetTitle.
        /// </summary>
        private void InitSetDefaultTitle()
        {
            m_title = new SeriesTitle3D(this, SeriesTitleOwnerType.PieSlice);
            m_title.m_strTitleText = "";
            ChartTools.SetColorRD(ref m_title.m_colorUI_RD, ColorRD.White, ref m_title.m_colorUI);
            m_title.m_bVisible = true;
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, m_title.m_colorUI_RD.ToWPFColor());
            m_title.SetCurrentValue(Titles.TitleBase.VisibleProperty, m_title.m_bVisible);
            SetCurrentValue(TitleProperty, m_title);
        }

        #endregion

        #region PROPERTY DEFINITION

        //CLASS

        [Description("Pie slice title.")]
        public SeriesTitle3D Title
        {
            get
            {
                return (SeriesTitle3D)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Changing the alignment only stores it in m_titleAlign and requests a pie layout cycle.
        /// </summary>
        [Description("Name alignment.")]
        [DefaultValue(AlignmentPie3DTitle.Center)]
        public AlignmentPie3DTitle TitleAlignment
        {
            get
            {
                return (AlignmentPie3DTitle)GetValue(TitleAlignmentProperty);
            }
            set
            {
                SetValue(TitleAlignmentProperty, value);
            }
        }

        [Description("Pie slice color.")]
        [DefaultValue(typeof(System.Windows.Media.Color), nameof(System.Windows.Media.Colors.Green))]
        public System.Windows.Media.Color Color
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// Setting Value runs ValuePropertyChanged. That marks this slice's layout outdated and
        /// tells the owning view that its draw cache is outdated.
        /// </summary>
        [Description("Pie slice value.")]
        [DefaultValue(typeof(double), "0")]
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                // This two-argument call is DependencyObject.SetValue, not the private
                // one-argument SetValue(double) further down.
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// When true, PerformLayout moves the body, centre and title outward along the slice's
        /// middle direction by the owner's explode percentage of the radius.
        /// </summary>
        [Description("Expand slice a bit further from center.")]
        [DefaultValue(false)]
        public bool Explode
        {
            get
            {
                return (bool)GetValue(ExplodeProperty);
            }
            set
            {
                SetValue(ExplodeProperty, value);
            }
        }

        [Description("Blinks the pie color when user interactive device is over it.")]
        [DefaultValue(false)]
        public bool BlinkOnOver
        {
            get
            {
                return (bool)GetValue(BlinkOnOverProperty);
            }
            set
            {
                SetValue(BlinkOnOverProperty, value);
            }
        }

        /// <summary>
        /// Toggling this requests only the legend box layout cycle, not a pie cycle.
        /// </summary>
        [Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
        [DefaultValue(true)]
        public bool ShowInLegendBox
        {
            get
            {
                return (bool)GetValue(ShowInLegendBoxProperty);
            }
            set
            {
                SetValue(ShowInLegendBoxProperty, value);
            }
        }

        #endregion

        

        #region INTERNAL

        /// <summary>
        /// Stores the new angle range and clears the outdated flag. It then recomputes positions
        /// and rebuilds the slice mesh for the owner's current pie style. Every position is derived
        /// from one vector along +X, rotated by the slice's middle angle.
        /// </summary>
        internal void PerformLayout(double new_angle_start_rad, double new_angle_end_rad, double layout_diameter, double layout_height, double max_diameter)
        {

            m_new_angle_start_rad = new_angle_start_rad;
            m_new_angle_end_rad = new_angle_end_rad;
            m_bLayoutIsOutdated = false;

            DrawData.DisposeAndNull(ref m_DrawData);

            Debug.Assert(m_viewPie.m_object3DsMainAxis != null);

            // The radius is half the layout diameter, capped at half of max_diameter. For example,
            // a layout of 300 and a maximum of 200 give a radius of 100.
            float pie_radius = (float)(layout_diameter / 2);

            pie_radius = Math.Min(pie_radius, (float)max_diameter / 2);

            float pie_height = (float)layout_height;
            // The span in degrees, truncated, sets how many side segments are used. A span of π/2
            // gives 90. Any span under one degree truncates to 0 and is raised to 1.
            int slice_vertical_sides = (int)((m_new_angle_end_rad - m_new_angle_start_rad) / (2 * Math.PI) * 360);
            if (slice_vertical_sides < 1)
            {
                slice_vertical_sides = 1;
            }
            else{ }

            // Dividing by 200 makes the percentage apply to half the height. A height of 40 at 10
            // percent gives a rounding radius of 2.
            float roundingRadius = (float)(pie_height * m_viewPie.m_dRoundingPercentage / 200);
            // A rotation about Y by the mid angle turns +X into the direction through the middle
            // of the slice.
            SharpDX.Matrix midRotMat = SharpDX.Matrix.RotationY((float)(m_new_angle_start_rad + m_new_angle_end_rad) / 2);

            // For a radius of 100 and a 40 percent inner size, the inner radius is 40 and the half
            // ring width is 30. The donut centre then lies at 40 + 30 = 70.
            float innerTorusRadius = (float)(pie_radius * m_viewPie.m_dDonutInnerPercent / 100);
            float donutVisibleRadiusThickness = (pie_radius - innerTorusRadius) / 2;

            if (m_bExplode)
            {
                // The explode distance is a percentage of the radius. At radius 100 and 10 percent
                // it is 10, which puts the title at 10 + 120 = 130 and a circle slice's centre at
                // 10 + 50 = 60.
                float explodeDistance = (float)(pie_radius * m_viewPie.m_dExplodePercent / 100);
                m_position_PieSliceBody = new Vector3(explodeDistance, 0, 0);
                Vector3.TransformCoordinate(ref m_position_PieSliceBody, ref midRotMat, out m_position_PieSliceBody);

                m_position_PieTitle = new Vector3(explodeDistance + pie_radius * 1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_position_PieTitle, ref midRotMat, out m_position_PieTitle);

                if (m_viewPie.m_enumPieStyle == PieStyle3D.Donut)
                {
                    m_position_CenterOfPie = new Vector3(explodeDistance + innerTorusRadius + donutVisibleRadiusThickness, 0, 0);
                    Vector3.TransformCoordinate(ref m_position_CenterOfPie, ref midRotMat, out m_position_CenterOfPie);
                }
                else
                {
                    m_position_CenterOfPie = new Vector3(explodeDistance + pie_radius / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_position_CenterOfPie, ref midRotMat, out m_position_CenterOfPie);
                }
            }
            else
            {
                // Without explode, the title sits 1.2 radii out along the middle direction, at 120
                // for a radius of 100.
                m_position_PieTitle = new Vector3(pie_radius * 1.2f, 0, 0);
                Vector3.TransformCoordinate(ref m_position_PieTitle, ref midRotMat, out m_position_PieTitle);

                if (m_viewPie.m_enumPieStyle == PieStyle3D.Donut)
                {
                    m_position_CenterOfPie = new Vector3(innerTorusRadius + donutVisibleRadiusThickness, 0, 0);
                    Vector3.TransformCoordinate(ref m_position_CenterOfPie, ref midRotMat, out m_position_CenterOfPie);
                }
                else
                {
                    m_position_CenterOfPie = new Vector3(pie_radius / 2, 0, 0);
                    Vector3.TransformCoordinate(ref m_position_CenterOfPie, ref midRotMat, out m_position_CenterOfPie);
                }
            }

            // The previous slice mesh is released before a new one is built for the current style.
            DrawData.DisposeAndNull(ref m_DdcPosHelper.m_DrawDataTooltipIndicator);

            switch (m_viewPie.m_enumPieStyle)
            {
                case PieStyle3D.Circle:
                    {
                        // Edge segments grow with the rounding radius: a rounding of 2 gives 2·4 +
                        // 2 = 10, and zero rounding gives 2. The mesh is built at the origin. The
                        // vertex buffer, index buffer and body info go into the helper.
                        int RoundingEdgeSides = (int)(roundingRadius * 4) + 2;
                        m_DdcPosHelper.m_DrawDataTooltipIndicator = m_chartCanvas.m_rd.MakePieSliceDrawData3D(pie_radius, pie_height, roundingRadius, slice_vertical_sides, RoundingEdgeSides, m_new_angle_start_rad, m_new_angle_end_rad, new Vector3(0, 0, 0), m_colorPieUI_RD, out m_DdcPosHelper.m_vertexBufferPie, out m_DdcPosHelper.m_indexBufferPie, out m_DdcPosHelper.m_pie_bodyInfo);
                        break;
                    }

                case PieStyle3D.Donut:
                    {
                        // Rounding is capped at the half ring width. With a thickness of 30, a
                        // requested rounding of 40 becomes 30 before the segment count is worked
                        // out.
                        roundingRadius = Math.Min(roundingRadius, donutVisibleRadiusThickness);
                        int RoundingEdgeSides = (int)(roundingRadius * 4) + 2;
                        m_DdcPosHelper.m_DrawDataTooltipIndicator = m_chartCanvas.m_rd.MakePieSliceDrawData3DTorus(pie_radius, innerTorusRadius, pie_height, roundingRadius, slice_vertical_sides, RoundingEdgeSides, m_new_angle_start_rad, m_new_angle_end_rad, new Vector3(0, 0, 0), m_colorPieUI_RD, out m_DdcPosHelper.m_vertexBufferPie, out m_DdcPosHelper.m_indexBufferPie, out m_DdcPosHelper.m_pie_bodyInfo);
                        break;
                    }

                // Any other style fails the debug assertion and builds no mesh, so the tooltip
                // indicator stays released.
                default:
                    {
                        Debug.Assert(false);

                        break;
                    }
            }
        }

        #endregion

        #region INTERFACE


        /// <summary>
        /// Explicit interface access to the same legend object that the implicit conversion
        /// returns.
        /// </summary>
        LegendBoxObject ILegendBoxObjectContainer.GetLBObject() { return m_legendBoxObject; }

        /// <summary>
        /// Fields marked NonSerialized come back at their default values. The legend object, colour
        /// helper and positions are recreated, and rendering colours are rebuilt from the
        /// serialized WPF colours. The layout is flagged outdated so the next layout builds a new
        /// mesh.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_legendBoxObject = new LegendBoxObject(this);
            m_bLayoutIsOutdated = true;
            m_DdcPosHelper = new DataDrivenColorHelper(this);
            m_position_PieSliceBody = new Vector3(0, 0, 0);
            m_position_CenterOfPie = new Vector3(0, 0, 0);
            m_position_PieTitle = new Vector3(0, 0, 0);
            m_colorPieUI_RD = m_colorPieUI.ToRenderingDefinitionsColor();
            m_title.m_colorUI_RD = m_title.m_colorUI.ToRenderingDefinitionsColor();
        }

        #endregion

        #region IInteractiveDevice

        /// <summary>
        /// Starts from the base result and makes sure the colour helper exists. When no view is set
        /// yet and the owner is not this slice, the owner is cast to ViewPie3D and true is returned
        /// at once. That early return skips the title owner update and the layout flag in that
        /// call. Any later change in the base or the title marks the layout outdated.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetOwners(IChartNodeInt owner)
        {
            bool bSomethingChanged = base.SetOwners(owner);

            if (m_DdcPosHelper == null)
            {
                m_DdcPosHelper = new DataDrivenColorHelper(this);
            }
            else{ }

            if (m_viewPie == null && (object)owner != (object)this)
            {
                m_viewPie = (ViewPie3D)owner;
                return true;
            }
            else{ }

            if (m_title != null)
            {
                bSomethingChanged |= m_title.SetOwners(this);
            }
            else{ }

            m_bLayoutIsOutdated |= bSomethingChanged;

            return bSomethingChanged;

        }

        /// <summary>
        /// The ray is stored in m_RayInput before the base class handles the event with the
        /// mouse-over check turned on.
        /// </summary>
        internal virtual bool HandleUserInteractiveDeviceEvent(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType enumEventType, Ray ray, MouseCollisionCalculationType enMouseCollisionCalculationType)
        {
            m_RayInput = ray;

            return base.HandleUserInteractiveDeviceEvent(args, enumEventType, enMouseCollisionCalculationType, bCheckForMouseOver: true, false, false);
        }

        #endregion

        #region OVERRIDE

        /// <summary>
        /// Returns false when no canvas or imager exists. Device-independent coordinates are scaled
        /// first, and the point is then projected into a 3D ray for the ray overload. The collision
        /// distance from that call is discarded.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chartCanvas == null || m_chartCanvas.RdxImager == null)
            {
                return false;
            }
            float distance = 0;

            if (useDIP)
            {
                UserInteractiveObject.ScaleMouseXY(ref x, ref y);
            }else
            {

            }
           
            Ray RayInput = m_chartCanvas.RdxImager.ProjectXY(new SharpDX.Vector2(x, y));
            
            return IsPositionOver(x, y, RayInput, out distance);
        }

        /// <summary>
        /// Resets the reported and stored distance to -1, and returns false when interaction is off
        /// or no renderer exists. A renderer distance below float.MaxValue counts as a hit and is
        /// returned through fCollisionDistance.
        /// </summary>
        internal virtual bool IsPositionOver(int x, int y, Ray RayInput, out float fCollisionDistance)
        {
            fCollisionDistance = -1f;
            m_fMouseCollisionDistance = fCollisionDistance;
            if (!m_bUserInteraction || m_chartCanvas == null || m_chartCanvas.m_rd == null)
            {
                return false;
            }

            float distance = (float)m_chartCanvas.m_rd.IsMouseOver3DPieSlice(m_bExplode, m_position_PieSliceBody, m_DdcPosHelper.m_DrawDataTooltipIndicator, ref RayInput
                , m_viewPie.m_camera.m_hitTestCamera, out m_intersection_point_slice, out m_fMouseCollisionDistance);

            if (distance < float.MaxValue)
            {
                fCollisionDistance = distance;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null title is replaced by a fresh default title. Clearing Title therefore runs
        /// SetTitle(null), then InitSetDefaultTitle, which writes the new title into TitleProperty.
        /// The nested callback sees m_title equal to it and stops.
        /// </summary>
        private void SetTitle(SeriesTitle3D value)
        {
            m_title = value;
            if (m_title != null)
            {
                m_title.SetOwners(this);
            }
            else
            {
                InitSetDefaultTitle();
            }
        }

        /// <summary>
        /// Besides storing the value, it flags this slice's layout as outdated and tells the owner,
        /// if any, that its draw cache is outdated.
        /// </summary>
        private void SetValue(double value)
        {
            m_dValue = value;
            m_bLayoutIsOutdated = true;
            if (m_viewPie != null)
                m_viewPie.DrawCacheOutdated();
            else { }
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public override string ToString()
        {
            string strSingular = "";
            return strSingular;
        }

        #endregion

        #region PROPERTY CHANGE CALLBACKS

        /// <summary>
        /// Each callback below follows the same pattern: cast the sender, compare the new value
        /// with the backing field, return if equal, otherwise store it and request a layout cycle.
        /// </summary>
        internal static void TitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice owner = (PieSlice)d;
            SeriesTitle3D val = ((SeriesTitle3D)e.NewValue);
            if (owner.m_title == val)
            {
                return;
            }

            owner.SetTitle(val);
            owner.UpdateUsingLayoutManager((UInt32)ChartLayoutCycle.LC_PIE_CLASS);
        }

        internal static void TitleAlignmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice owner = (PieSlice)d;
            AlignmentPie3DTitle val = ((AlignmentPie3DTitle)e.NewValue);
            if (owner.m_titleAlign == val)
            {
                return;
            }
            owner.m_titleAlign = val;
            owner.UpdateUsingLayoutManager((UInt32)ChartLayoutCycle.LC_PIE_CLASS);
        }

        /// <summary>
        /// Both the WPF colour and the rendering colour are updated. PerformLayout reads the
        /// rendering colour when it builds the mesh.
        /// </summary>
        internal static void ColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice owner = (PieSlice)d;
            System.Windows.Media.Color val = ((System.Windows.Media.Color)e.NewValue);
            if (owner.m_colorPieUI == val)
            {
                return;
            }
            ChartTools.SetColor(ref owner.m_colorPieUI, val, ref owner.m_colorPieUI_RD);
            owner.UpdateUsingLayoutManager((UInt32)ChartLayoutCycle.LC_PIE_CLASS);
        }

        /// <summary>
        /// Routed through SetValue(double), so the owner's draw cache is marked outdated as well as
        /// the layout cycle being requested.
        /// </summary>
        internal static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice owner = (PieSlice)d;
            double val = ((double)e.NewValue);
            if (owner.m_dValue == val)
            {
                return;
            }
            owner.SetValue(val);
            owner.UpdateUsingLayoutManager((UInt32)ChartLayoutCycle.LC_PIE_CLASS);
        }

        /// <summary>
        /// Legend visibility affects only the legend box cycle.
        /// </summary>
        internal static void ShowInLegendBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice owner = (PieSlice)d;
            bool val = ((bool)e.NewValue);
            if (owner.m_bShowInLegendBox == val)
            {
                return;
            }
            owner.m_bShowInLegendBox = val;
            owner.UpdateUsingLayoutManager((UInt32)ChartLayoutCycle.LC_LEGEND_BOX);
        }

        internal static void ExplodePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice owner = (PieSlice)d;
            bool val = ((bool)e.NewValue);
            if (owner.m_bExplode == val)
            {
                return;
            }
            owner.m_bExplode = val;
            owner.UpdateUsingLayoutManager((UInt32)ChartLayoutCycle.LC_PIE_CLASS);
        }

        internal static void BlinkOnOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PieSlice owner = (PieSlice)d;
            Boolean val = ((Boolean)e.NewValue);
            if (owner.m_bBlinkOnMouseOver == val)
            {
                return;
            }
            owner.m_bBlinkOnMouseOver = val;
            owner.UpdateUsingLayoutManager((UInt32)ChartLayoutCycle.LC_PIE_CLASS);
        }

        #endregion

        #region PROPERTY STORAGE

        /// <summary>
        /// Backing fields for the dependency properties. These are not marked NonSerialized.
        /// </summary>
        internal SeriesTitle3D m_title = null;
        internal AlignmentPie3DTitle m_titleAlign;
        internal System.Windows.Media.Color m_colorPieUI;
        internal double m_dValue = 0.0;
        internal bool m_bShowInLegendBox = true;
        internal bool m_bExplode = false;
        internal bool m_bBlinkOnMouseOver;


        #endregion

        #region FIELDS

        /// <summary>
        /// The owning view, set by the constructor or the first SetOwners call. PerformLayout and
        /// the hit test read its style, percentages and camera.
        /// </summary>
        [NonSerialized()]
        private ViewPie3D m_viewPie = null;
        /// <summary>
        /// Rendering-side copy of m_colorPieUI. The change callback and OnDeserialized keep the two
        /// in step.
        /// </summary>
        [NonSerialized()]
        internal ColorRD m_colorPieUI_RD = ColorRD.Green;

        /// <summary>
        /// Offset of the exploded slice body, assigned by PerformLayout only when explode is on.
        /// </summary>
        [NonSerialized()]
        internal Vector3 m_position_PieSliceBody = new Vector3(0, 0, 0);

        /// <summary>
        /// -1 means no hit. It is reset at the start of every ray hit test.
        /// </summary>
        internal float m_fMouseCollisionDistance = -1;

        /// <summary>
        /// Middle of the slice's visible area: half the radius for a circle, or the middle of the
        /// ring for a donut.
        /// </summary>
        [NonSerialized()]
        internal Vector3 m_position_CenterOfPie = new Vector3(0, 0, 0);
        /// <summary>
        /// Anchor point for the slice title, 1.2 radii out plus any explode distance.
        /// </summary>
        [NonSerialized()]
        internal Vector3 m_position_PieTitle = new Vector3(0, 0, 0);

        [NonSerialized()]
        internal LegendBoxObject m_legendBoxObject;

        // STORAGE


        [NonSerialized()]
        internal DrawData m_DrawData = null;
        /// <summary>
        /// Angle range in radians from the last PerformLayout call. It also sets the segment count.
        /// </summary>
        [NonSerialized()]
        internal double m_new_angle_start_rad;
        [NonSerialized()]
        internal double m_new_angle_end_rad;
        /// <summary>
        /// Holds the slice mesh draw data and its vertex and index buffers. It is recreated after
        /// deserialization or when SetOwners finds it missing.
        /// </summary>
        [NonSerialized()]
        internal DataDrivenColorHelper m_DdcPosHelper = null;
        /// <summary>
        /// Starts true, is set again by value, owner or deserialization changes, and is cleared
        /// only by PerformLayout.
        /// </summary>
        [NonSerialized()]
        internal bool m_bLayoutIsOutdated = true;
        [NonSerialized()]
        internal bool m_bCacheIsOutdated;

        /// <summary>
        /// Last ray passed to the event handler.
        /// </summary>
        [NonSerialized()]
        private Ray m_RayInput;

        /// <summary>
        /// Point where the last hit-test ray met the slice, written by the renderer.
        /// </summary>
        [NonSerialized()]
        internal Vector3 m_intersection_point_slice;
        #endregion

        #region DEPENDENCY PROPERTIES

        #region LIVE LIST

        /// <summary>
        /// Defaults to null, but both constructors replace it with a default title.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(SeriesTitle3D), typeof(PieSlice)
            , new PropertyMetadata(null, TitlePropertyChanged));

        public static readonly DependencyProperty TitleAlignmentProperty =
            DependencyProperty.Register("TitleAlignment", typeof(AlignmentPie3DTitle), typeof(PieSlice)
            , new PropertyMetadata(AlignmentPie3DTitle.Center, TitleAlignmentPropertyChanged));

        /// <summary>
        /// The green default matches the m_colorPieUI_RD initializer.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(PieSlice)
            , new PropertyMetadata(System.Windows.Media.Colors.Green, ColorPropertyChanged));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(PieSlice)
            , new PropertyMetadata(0.0, ValuePropertyChanged));

        public static readonly DependencyProperty ExplodeProperty =
            DependencyProperty.Register("Explode", typeof(bool), typeof(PieSlice)
            , new PropertyMetadata(false, ExplodePropertyChanged));

        public static readonly DependencyProperty ShowInLegendBoxProperty =
            DependencyProperty.Register("ShowInLegendBox", typeof(bool), typeof(PieSlice)
            , new PropertyMetadata(true, ShowInLegendBoxPropertyChanged));

        public static readonly DependencyProperty BlinkOnOverProperty =
            DependencyProperty.Register("BlinkOnOver", typeof(bool), typeof(PieSlice)
            , new PropertyMetadata(false, BlinkOnOverPropertyChanged));

        #endregion

        #endregion

        #region SHALLOW COPY

        /// <summary>
        /// WPF Freezable cloning creates the blank instance here and then copies property values.
        /// Those values reach the internal fields through the change callbacks.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PieSlice();
        }

        #endregion

        #endregion
        #endregion
    }

    /// <summary>
    /// Typed child collection of slices that adds no behaviour of its own.
    /// </summary>
    public class PieSliceCollection : ChildObjectCollection<PieSlice>
    {
        public PieSliceCollection() : base() { }
    }
}
