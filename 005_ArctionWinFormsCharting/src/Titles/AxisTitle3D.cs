namespace Arction.WinForms.Charting.Titles
{
    using System;
    using Arction.WinForms.Charting;

    /// <summary>
    /// 3D axis title.
    /// </summary>
    [Serializable()]
    [System.ComponentModel.TypeConverterAttribute(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("3D axis title.")]
    public class AxisTitle3D : BorderedFilledTitle
    {
        /// <summary>
        /// Only the flag is kept here; the shown code only stores it and reports the change, and
        /// any flipping of the text happens elsewhere.
        /// </summary>
        internal bool m_bAllowUpsideDown;
        internal AxisTitleAlignment3D m_alignment = AxisTitleAlignment3D.OutsideCenter;
        /// <summary>
        /// Set during layout and not serialized, so it is zero after deserialization until the next
        /// layout; at zero, hit testing skips the rotation step.
        /// </summary>
        [NonSerialized]
        internal double m_dEffectiveAngle;
        /// <summary>
        /// Default of 8 matches the DefaultValue attribute on DistanceToAxis, so the designer
        /// treats 8 as unchanged.
        /// </summary>
        internal double m_dDistanceToAxis = 8;

        #region Constructors

        /// <summary>
        /// Construct with default settings.
        /// </summary>
        public AxisTitle3D()
        {
            Construct();
        }

        /// <summary>
        /// Construct with default settings and specific owner.
        /// </summary>
        /// <param name="owner">Owner.</param>
        public AxisTitle3D(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        #endregion

        #region Construction

        /// <summary>
        /// Construct with default settings.
        /// </summary>
        /// <param name="owner">Owner.</param>
        internal AxisTitle3D(IChartNode owner, InitType type)
            : base(owner, type)
        {
            Construct();
        }

        /// <summary>
        /// Runs after the base constructor, so these settings override whatever the base set up for
        /// dragging and colour.
        /// </summary>
        void Construct()
        {
            // Dragging is switched off here, and AllowDragging has no setter, so callers cannot
            // switch it back on through this class.
            m_bAllowDragging = false;
            // Sets the UI colour and the render colour together so the two copies stay in step.
            ChartTools.SetColorRD(ref m_colorUI, DefaultColors.AxisTitle, ref m_colorRD);
        }

        /// <summary>
        /// The font is disposed only when disposing is true, but both references are cleared either
        /// way, so later use sees null rather than a freed font.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fontRef != null)
                {
                    m_fontRef.Dispose();
                }
            }
            m_fontRef = null;
            m_sharedFont = null;
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Allow title dragging.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool AllowDragging
        {
            get
            {
                return m_bAllowDragging;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the specified point is over object or not.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="useDIP">Set to true if x and y values are presented in DIP (device-independent pixels).</param>
        /// <returns>True if over, false - otherwise.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Disabled.
            if (!this.m_bUserInteraction)
            {
                return false;
            }

            // Apply DIP->PIX.            
            if (useDIP)
            {
                // Converts DIP to pixels before any geometry, because m_rectTitle is in pixels.
                UserInteractiveObject.ApplyDIP(ref x, ref y);
            }

            // Rotated?
            if (m_dEffectiveAngle != 0.0)
            {
                // Both halves are float, so this divides in float; a title from 10 to 21 gives a
                // centre of 15.5, not 15.
                float fCX = (m_rectTitle.Left + m_rectTitle.Right) / 2;
                float fCY = (m_rectTitle.Top + m_rectTitle.Bottom) / 2;
                // Rotates the point about the title centre instead of rotating the rectangle, so
                // the test below can stay a plain axis-aligned box check.
                var ptRotated = MathRoutines.Rotate(new Arction.RenderingDefinitions.PointFloat((float)x - fCX, (float)y - fCY), MathRoutines.DegreesAsRadians(m_dEffectiveAngle));
                // The cast truncates toward zero, so a rotated point can move by up to one pixel
                // before the bounds test.
                x = (int)(ptRotated.X + fCX);
                y = (int)(ptRotated.Y + fCY);
            }

            // An empty rectangle means no layout has been done yet, so nothing counts as a hit.
            if (m_rectTitle != Arction.RenderingDefinitions.RectangleRD.Empty)
            {
                // Both edges are inclusive, so a point exactly on the border counts as over.
                if (m_rectTitle.Left <= x && x <= m_rectTitle.Right && m_rectTitle.Top <= y && y <= m_rectTitle.Bottom)
                {
                    return true;
                }
            }

            return false;
        }
     
        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return "";
        }        
		
        #endregion

        #region Simple Properties

        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [System.ComponentModel.Description("Vertical alignment.")]
        [System.ComponentModel.DefaultValue(AxisTitleAlignment3D.OutsideCenter)]
        public AxisTitleAlignment3D Alignment
        {
            get
            {
                return m_alignment;
            }
            set
            {
                m_alignment = value;
                // Every setter here sends flag 0 and an empty name, so listeners are told that
                // something changed but not which property.
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Title distance to axis line.
        /// </summary>
        [System.ComponentModel.Description("Title distance to axis line.")]
        [System.ComponentModel.DefaultValue(typeof(double), "8")]
        public double DistanceToAxis
        {
            get
            {
                return m_dDistanceToAxis;
            }
            set
            {
                m_dDistanceToAxis = value;
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Allow title to be upside-down.
        /// </summary>
        [System.ComponentModel.Description("Allow title to be upside down.")]
        [System.ComponentModel.DefaultValue(typeof(bool), "False")]
        public bool AllowUpsideDown
        {
            get
            {
                return m_bAllowUpsideDown;
            }
            set
            {
                m_bAllowUpsideDown = value;
                InvokeValueChanged(this, this, 0u, "");
            }
        }

        #endregion

       
    }
}
