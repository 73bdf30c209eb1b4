using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM.Titles
{
    /// <summary>
    /// 3D axis title.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D axis title.")]
    public class AxisTitle3D : BorderedFilledTitle
    {
        /// <summary>
        /// Kept false by default so the title is flipped to stay readable; when true it may be
        /// drawn upside down.
        /// </summary>
        internal bool m_bAllowUpsideDown;
        /// <summary>
        /// Mirrors AlignmentProperty; the changed callback compares against this field, so both
        /// must start at the same default.
        /// </summary>
        internal AxisTitleAlignment3D m_alignment = AxisTitleAlignment3D.OutsideCenter;
        /// <summary>
        /// Mirrors the 8.0 default of DistanceToAxisProperty; keep the two in step or the first
        /// assignment of 8.0 is skipped as unchanged.
        /// </summary>
        internal double m_dDistanceToAxis = 8.0;
        /// <summary>
        /// Angle the title was last drawn at. It is not serialized because it is recomputed on each
        /// render and only read by IsPositionOver.
        /// </summary>
        [NonSerialized]
        internal double m_dDrawingAngleDegrees;

        #region DependencyProperty registration

        /// <summary>Identifies the <see cref="AxisTitle3D.Alignment"/> dependency property.</summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            nameof(AxisTitle3D.Alignment),
            typeof(AxisTitleAlignment3D),
            typeof(AxisTitle3D),
            new PropertyMetadata(AxisTitleAlignment3D.OutsideCenter, PropChanged_Alignment));

        /// <summary>Identifies the <see cref="AxisTitle3D.DistanceToAxis"/> dependency property.</summary>
        public static readonly DependencyProperty DistanceToAxisProperty = DependencyProperty.Register(
            nameof(AxisTitle3D.DistanceToAxis),
            typeof(double),
            typeof(AxisTitle3D),
            new PropertyMetadata(8.0, PropChanged_DistanceToAxis));

        /// <summary>Identifies the <see cref="AxisTitle3D.AllowUpsideDown"/> dependency property.</summary>
        public static readonly DependencyProperty AllowUpsideDownProperty = DependencyProperty.Register(
            nameof(AxisTitle3D.AllowUpsideDown),
            typeof(bool),
            typeof(AxisTitle3D),
            new PropertyMetadata(false, PropChanged_AllowUpsideDown));
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor. Owner must be set before using!
        /// </summary>
        public AxisTitle3D()
        {
            // The base constructor runs before this, so the defaults set here override the
            // defaults set there.
            Init_ThisAxisTitle();
        }

        /// <summary>
        /// Constructor with specified owner.
        /// </summary>
        /// <param name="owner">Parent owning an instance of this class.</param>
        public AxisTitle3D(IChartNode owner) : base(
            owner)
        {
            // Same initialization as the other constructors, so every path leaves dragging off and
            // the same colour.
            Init_ThisAxisTitle();
        }

        /// <summary>
        /// Internal construction path used when the chart builds its own titles;
        /// eInteralConstruction is passed through unchanged.
        /// </summary>
        internal AxisTitle3D(IChartNode owner, ctor eInteralConstruction) : base(
            owner, eInteralConstruction)
        {
            Init_ThisAxisTitle();
        }

        /// <summary>
        /// Shared by every constructor. It disables dragging and sets the default text colour.
        /// </summary>
        void Init_ThisAxisTitle()
        {
            //does not support dragging - used internall only
            m_bAllowDragging = false;

            // Derives both colour fields from the default axis title colour, then mirrors the UI
            // colour into ColorProperty. SetCurrentValue keeps any later binding or local value
            // working.
            ChartTools.CalcColorWithAlpha(ref m_colorUI, DefaultColors.AxisTitleText, ref m_Color);
            this.SetCurrentValue(TitleBase.ColorProperty, m_colorUI);
        }
        #endregion

        /// <summary>
        /// Releases the resources that are used by the object.
        /// </summary>
        /// <param name="disposing"><b>true</b>: Resources are freed.<br />
        /// <b>false</b>: Object is set to null.</param>
        protected override void Dispose(bool disposing)
        {
            // The font reference is owned by this title, so only an explicit dispose releases it.
            // A finalizer pass only drops the references.
            if ((disposing) && (m_fontRef != null))
            {
                m_fontRef.Dispose();
            }
            m_fontRef = null;
            m_Font = null;

            // The base dispose runs last, so the base class never sees a font that has already
            // been released.
            base.Dispose(disposing);
        }

        #region AllowDragging
        /// <summary>
        /// AxisTitle is determined not to be allowed of dragging.
        /// </summary>
        [Browsable(false)]
        public new bool AllowDragging
        {
            // Read only. The constructors always clear the flag, so this reports false unless
            // unshown code changes it.
            get { return m_bAllowDragging; }
        }
        #endregion

        #region IsPositionOver
        /// <summary>
        /// Override. <br />Returs if the mouse coordinates are over the AxisTitle3D bounds.
        /// </summary>
        /// <param name="x">The X-coord.</param>
        /// <param name="y">The Y-coord.</param>
        /// <param name="useDIP">Set true to use logical coordinates instead of device pixels.</param>
        /// <returns>True if the mouse is over the title.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Titles without user interaction never report a hit.
            if (!m_bUserInteraction)
            {
                return false;
            }

            if (useDIP)
            {
                // Hit testing is done in device pixels, because m_titleRect is stored in pixels.
                UserInteractiveObject.DipToPixel(ref x, ref y);
            }
            // The title rectangle is stored unrotated. The point is rotated about the rectangle's
            // centre instead of rotating the rectangle. For example, at 90° a point 10 px right of
            // the centre maps to a point on the vertical axis through the centre.
            if (m_dDrawingAngleDegrees != 0.0)
            {
                var iCenterX = (m_titleRect.Left + m_titleRect.Right) / 2f;
                var iCenterY = (m_titleRect.Top + m_titleRect.Bottom) / 2f;
                var after = MathRoutines.RotatePoint(new PointFloat(x - iCenterX, y - iCenterY),
                                                     MathRoutines.DegreesAsRadians(m_dDrawingAngleDegrees));
                // The int casts truncate toward zero, so a hit on the edge can move by up to one
                // pixel.
                x = (int)(after.X + iCenterX);
                y = (int)(after.Y + iCenterY);
            }

            // An empty rectangle means the title has not been laid out, so no hit is reported. The
            // bounds are inclusive on all four sides.
            return m_titleRect != RectangleRD.Empty && m_titleRect.Left <= x && x <= m_titleRect.Right
                                                    && m_titleRect.Top <= y && y <= m_titleRect.Bottom;
        }
        #endregion

        /// <summary>
        /// Override. ToString() is not supported by AxisTitle3D. <br />
        /// Returns empty string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string on purpose, for example so property grids show no summary
            // text.
            return "";
        }

        #region DependencyProperties property set wrappers

        #region Alignment

        static void PropChanged_Alignment(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            AxisTitle3D current = (AxisTitle3D)depObjCurrent;
            AxisTitleAlignment3D newValue = (AxisTitleAlignment3D)e.NewValue;

            // Skips the work when the field already holds the value, as happens when the value is
            // seeded through SetCurrentValue.
            if (current.m_alignment == newValue)
            {
                return;
            }
            current.m_alignment = newValue;
            // The flag marks the change as affecting chart layout, not only how the title is
            // painted, before the refresh is requested.
            current.m_bChartingRelated = true;
            // Requests a chart refresh so the new alignment is applied.
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets vertical alignment.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. This is a dependency property.")]
        [DefaultValue(AxisTitleAlignment3D.OutsideCenter)]
        public AxisTitleAlignment3D Alignment
        {
            get { return (AxisTitleAlignment3D)GetValue(AlignmentProperty); }
            set { SetValue(AlignmentProperty, value); }
        }

        #endregion

        #region DistanceToAxis

        static void PropChanged_DistanceToAxis(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            AxisTitle3D current = (AxisTitle3D)depObjCurrent;
            double newValue = (double)e.NewValue;

            // Exact double comparison. Any different value, including a tiny one, triggers a
            // refresh.
            if (current.m_dDistanceToAxis == newValue)
            {
                return;
            }
            current.m_dDistanceToAxis = newValue;
            // Distance changes move the title in 3D space, so the change is marked as chart
            // related.
            current.m_bChartingRelated = true;
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets title distance from axis line, in 3D world space.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets title distance from axis line, in 3D world space. This is a dependency property.")]
        [DefaultValue(8.0)]
        public double DistanceToAxis
        {
            get { return (double)GetValue(DistanceToAxisProperty); }
            set { SetValue(DistanceToAxisProperty, value); }
        }

        #endregion

        #region AllowUpsideDown

        static void PropChanged_AllowUpsideDown(DependencyObject depObjCurrent,
            DependencyPropertyChangedEventArgs e)
        {
            AxisTitle3D current = (AxisTitle3D)depObjCurrent;
            bool newValue = (bool)e.NewValue;

            if (current.m_bAllowUpsideDown == newValue)
            {
                return;
            }
            // Upside-down handling changes the orientation computed for the title, so a layout
            // refresh is needed.
            current.m_bAllowUpsideDown = newValue;
            current.m_bChartingRelated = true;
            current.ApplyChanges(0, null);
        }

        /// <summary>
        /// Gets or sets if allow title to be upside down.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if allow title to be upside down. This is a dependency property.")]
        [DefaultValue(false)]
        public bool AllowUpsideDown
        {
            get { return (bool)GetValue(AllowUpsideDownProperty); }
            set { SetValue(AllowUpsideDownProperty, value); }
        }
        #endregion

        #endregion

        #region Freezable

        /// <summary>
        /// Creates a new instance of the Freezable.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from a default instance. The cloning code then copies the
            // property values onto it.
            return new AxisTitle3D();
        }
        #endregion
    }
}
