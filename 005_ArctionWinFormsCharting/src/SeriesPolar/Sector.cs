/*
 * Represents a polar-chart sector: a region bounded by a begin and end angle and a min and max
 * amplitude, drawn on one assigned polar axis. Public setters store values and relay change flags
 * to the owning chart. Initialize resolves the axis from its stored index and creates default
 * title, fill and border objects when any is missing. MakeDrawData turns the angles and amplitudes
 * into pixel radii and builds the fill, border and title position, while IsPositionOver tests a
 * pixel against the same ranges. HandleMouseMessage drags the sector by rotating both angles, and
 * m_bDirtyDetectionBuffer records when cached geometry must be rebuilt.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.AdaptationLayer;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.Views.ViewPie;
using Arction.WinForms.Charting.Views.ViewPolar;


namespace Arction.WinForms.Charting.SeriesPolar
{
    /// <summary>
    /// Polar chart sector component.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Sector class.")]
    public class Sector : DraggableObject, IDDContainer, ILegendBoxObjectContainer
    {
        #region Member variables and constants.

        /// <summary>
        /// Edge style.
        /// </summary>
        [System.ComponentModel.Description("Edge style.")]
        public enum BorderStyle
        {
            /// <summary>None</summary>	
            [System.ComponentModel.Description("Border is not drawn.")]
            None = 0,
            /// <summary>Outer</summary>
            [System.ComponentModel.Description("Border is drawn out of area.")]
            Outer = 1,
            /// <summary>Center</summary>
            [System.ComponentModel.Description("Border is drawn in center of edge.")]
            Center = 2,
            /// <summary>Inner</summary>
            [System.ComponentModel.Description("Border is container in the sector draw area.")]
            Inner = 3
        }

        /// <summary>
        /// Backing value of BorderLocation; in MakeDrawData, Inner and Outer shift the pixel radii
        /// and angles by half the border width, and None suppresses the border draw list.
        /// </summary>
        internal BorderStyle m_edgeStyle = BorderStyle.None;

        /// <summary>Polar axis assign index</summary>
        internal int m_iAssignPolarAxisIndex = 0;

        /// <summary>Sector begin angle in UI</summary>
        internal double m_dBeginAngleUI = 0.0;

        /// <summary>Sector begin angle in radians</summary>        
        internal double m_dBeginAngle = 0.0;

        /// <summary>Sector end angle in UI</summary>        
        internal double m_dEndAngleUI = 10.0;

        /// <summary>Sector end angle in radians</summary>        
        internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10.0);

        /// <summary>Rounding accuracy</summary>
        internal double m_dRoundingAccuracy = 0.0001;

        /// <summary>Sector min amplitude</summary> 
        internal double m_dMinAmplitude = 0.0;

        /// <summary>Sector max amplitude</summary>
        internal double m_dMaxAmplitude = 10.0;

        /// <summary>Is annotation behind series or on front of it.</summary>
        internal bool m_bIsBehind = true;



        /// <summary>Rectangle draw region</summary>
        [NonSerialized]
        internal RectangleRD m_rectDrawRR;

        /// <summary>Rectangle DrawList</summary>
        [NonSerialized]
        internal PointFloat m_pointDrawList = new PointFloat();

        [NonSerialized]
        internal bool m_bStateChanged;

        /// <summary>Indicates if detection buffer is dirty.</summary>
        [NonSerialized]
        internal bool m_bDirtyDetectionBuffer = true;

        /// <summary>
        /// Axis center copied in MakeDrawData; OnDeserialized resets it to these same -1 values
        /// until the next build.
        /// </summary>
        [NonSerialized]
        private PointFloat m_centerPoint = new PointFloat(-1f, -1f);

        /// <summary>
        /// Pixel distance from the center for the begin-side amplitude, computed in MakeDrawData
        /// and then moved by half the border width for Inner or Outer borders.
        /// </summary>
        [NonSerialized]
        private double m_beginAmplitude = -1d;

        /// <summary>
        /// Pixel distance from the center for the end-side amplitude; the title's radial offset
        /// percentage is also applied to this radius.
        /// </summary>
        [NonSerialized]
        private double m_endAmplitude = -1d;

        /// <summary>
        /// Half of the axis diameter in pixels, used by the Center clipping formula in
        /// MakeDrawData.
        /// </summary>
        [NonSerialized]
        private double m_drawRadius = -1;

        /// <summary>
        /// Backing value of ShowInLegendBox.
        /// </summary>
        internal bool m_bShowInLegendBox = true;
       
        private const bool m_bClipInsideGraphDefault = true;

        /// <summary>
        /// When true, MakeDrawData caps both radii at the bottom of the view's draw rectangle, and
        /// HandleMouseMessage ignores input when moving is disallowed.
        /// </summary>
        bool m_bClipInsideGraph = m_bClipInsideGraphDefault;
        /// <summary>
        /// Begin angle in radians, captured when a drag starts, so every drag step is measured from
        /// the grab position rather than accumulated.
        /// </summary>
        [NonSerialized]
        private double m_dMouseStartAngle;

        /// <summary>
        /// End angle in radians, captured together with the start angle at grab time.
        /// </summary>
        [NonSerialized]
        private double m_dMouseEndAngle;

        /// <summary>
        /// Axis angle under the mouse at grab time; each drag step subtracts it from the current
        /// mouse angle.
        /// </summary>
        [NonSerialized]
        private double m_dMouseGrabAngle;
        /// <summary>
        /// Selects how the inner radius is limited in MakeDrawData and whether IsPositionOver
        /// excludes points in the axis's inner region.
        /// </summary>
        CenterClipping m_CenterClipping = CenterClipping.Center;

        /// <summary>Legend icon DrawList</summary>
        [NonSerialized]
        internal DrawData m_legendIcon;

        /// <summary>Legend icon fill DrawList</summary>
        [NonSerialized]
        internal DrawData m_drawFillLegendIcon;

        /// <summary>Legend icon fill</summary>
        internal Fill m_fillLegendIcon;

        /// <summary>Sector area DrawList</summary>
        [NonSerialized]
        internal DrawData m_drawLine;

        /// <summary>Sector border DrawList</summary>
        [NonSerialized]
        internal DrawData m_drawLineBorder;

        /// <summary>Legend box object</summary>
        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;

        #endregion

        #region Public exposed parameters

        /// <summary>
        /// Owner view.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Owner view.")]
        public ViewPolarBase OwnerView
        {
            // Returns null when no chart is attached or the chart is not a ViewPolarBase.
            get { return m_chart as ViewPolarBase; }
        }

        /// <summary>
        /// Border location.
        /// </summary>
        [System.ComponentModel.Description("Border location relative to sector edge.")]
        [System.ComponentModel.DefaultValue(BorderStyle.None)]
        public BorderStyle BorderLocation
        {
            get
            {
                return m_edgeStyle;
            }
            set
            {
                m_edgeStyle = value;
                // Geometry setters (border, angles, amplitudes) relay flag 32u, while Title,
                // Behind and Visible relay 0u.
                RelayMessage(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Polar axis assign index.
        /// </summary>
        [System.ComponentModel.Description("Index of polar axis assigned to this series.")]
        [System.ComponentModel.DefaultValue(0)]
        public int AssignPolarAxisIndex
        {
            get
            {
                return m_iAssignPolarAxisIndex;
            }
            // With a chart attached, -1 removes the assignment, 0..count-1 picks that axis, and
            // any other value throws.
            set
            {
                // Without a chart only the index is stored; the axis is resolved from it when
                // the sector is attached.
                if (m_chart == null)
                {
                    // The index is not range-checked here; Initialize later indexes the axis list
                    // with it directly.
                    m_axisPolar = null;
                    m_iAssignPolarAxisIndex = value;
                }
                else
                {
                    // Kept so the change notification below fires only when the axis object
                    // actually changes.
                    AxisPolar oldAxis = m_axisPolar;
                    if (value == -1)
                    {
                        // Removal of assign.
                        m_axisPolar = null;
                    }
                    else if (value >= 0 && value < m_chartView.m_viewPolar.m_listAxesPolar.Count)
                    {
                        // Assign new one.
                        m_axisPolar = m_chartView.m_viewPolar.m_listAxesPolar[value];
                    }
                    else
                    {
                        // Reached for negatives other than -1 and for indexes at or beyond the
                        // axis count; the previous assignment stays untouched.
                        throw new Exception(NameTable.InvalidPolarAxisIndex);
                    }

                    if (m_axisPolar != oldAxis)
                    {
                        // Flag 96u is the same one Fill uses, and the same one RelayMessage
                        // produces for sub-component changes.
                        RelayMessage(this, this, 96u, "");
                    }
                    // After a removal the stored index becomes -1, which Initialize skips because
                    // it only resolves indexes of zero or more.
                    m_iAssignPolarAxisIndex = (m_axisPolar != null) ? value : -1;
                }
            }
        }

        /// <summary>
        /// Sector title.
        /// </summary>
        [System.ComponentModel.Description("Sector title.")]
        public PolarSectorTitle Title
        {
            get { return m_title; }
            set
            {
                // SetTitle disposes the old title only when a different instance is given, then
                // re-initializes the new one with this sector as parent.
                SetTitle(value);
                RelayMessage(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Sector title; SetTitle() creates a hidden default one.
        /// </summary>
        internal PolarSectorTitle m_title;

        /// <summary>
        /// Fill.
        /// </summary>
        [System.ComponentModel.Description("Fill.")]
        public Fill Fill
        {
            get { return m_fill; }
            set
            {
                // SetFill returns early for the same instance, so assigning the current fill
                // disposes nothing.
                SetFill(value);
                RelayMessage(this, this, 96u, "");
            }
        }
        /// <summary>
        /// Sector fill; its draw color is used for the sector area unless a mouse highlight
        /// overrides it.
        /// </summary>
        internal Fill m_fill;

        /// <summary>
        /// Line style for borderline.
        /// </summary>
        [System.ComponentModel.Description("Borderline style.")]
        public LineStyle BorderlineStyle
        {
            get { return m_lineStyleBorder; }
            set
            {
                // The replaced border style is disposed unless it is the same instance.
                SetLineStyleBorder(value);
                RelayMessage(this, this, 32u, "");
            }
        }
        /// <summary>
        /// Border line style; a width of zero or less disables both the radius adjustments and the
        /// border draw list.
        /// </summary>
        internal LineStyle m_lineStyleBorder;
       
        /// <summary>
        /// Sector begin angle.
        /// </summary>
        [System.ComponentModel.Description("Sector begin angle.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double BeginAngle
        {
            get { return m_dBeginAngleUI; }
            set
            {
                // The degree value is kept exactly as entered and is not normalized; for example,
                // 370 stays 370.
                m_dBeginAngleUI = value;
                // The radian copy is what drawing and hit testing use; for example, 90 degrees
                // becomes about 1.5708.
                m_dBeginAngle = MathRoutines.DegreesAsRadians(value);
                RelayMessage(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Sector end angle.
        /// </summary>
        [System.ComponentModel.Description("Sector end angle.")]
        [System.ComponentModel.DefaultValue(typeof(double), "10")]
        public double EndAngle
        {
            get { return m_dEndAngleUI; }
            set
            {
                m_dEndAngleUI = value;
                m_dEndAngle = MathRoutines.DegreesAsRadians(value);
                RelayMessage(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Sector min amplitude.
        /// </summary>
        [System.ComponentModel.Description("Sector min amplitude.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double MinAmplitude
        {
            get { return m_dMinAmplitude; }
            set
            {
                // No ordering against MaxAmplitude is enforced; with min above max, the amplitude
                // test in IsPositionOver never passes.
                m_dMinAmplitude = value;
                RelayMessage(this, this, 32u, "");
            }
        }
        
        /// <summary>
        /// Sector max amplitude.
        /// </summary>
        [System.ComponentModel.Description("Sector max amplitude.")]
        [System.ComponentModel.DefaultValue(typeof(double), "10")]
        public double MaxAmplitude
        {
            get { return m_dMaxAmplitude; }
            set
            {
                m_dMaxAmplitude = value;
                RelayMessage(this, this, 32u, "");
            }
        }

        /// <summary>
        /// Is annotation behind series or on top of it.
        /// </summary>
        [System.ComponentModel.Description("Is the sector behind series or on front of it.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Behind
        {
            get { return m_bIsBehind; }
            // Only the flag is stored and relayed; nothing else in this class reads it.
            set { m_bIsBehind = value; RelayMessage(this, this, 0u, ""); }
        }

        /// <summary>
        /// Is series visible.
        /// </summary>
        [System.ComponentModel.Description("Is the series visible.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool Visible
        {
            get { return m_bVisible; }
            // A hidden sector also stops reporting hits in IsPositionOver.
            set { m_bVisible = value; RelayMessage(this, this, 0u, ""); }
        }

        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [System.ComponentModel.Description("Enlists the series title text in Legend box of the chart.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowInLegendBox
        {
            get { return m_bShowInLegendBox; }
            set
            {
                m_bShowInLegendBox = value;
                // Legend visibility relays flag 16u, unlike the geometry setters.
                RelayMessage(this, this, 16u, "");
            }
        }
       
        /// <summary>
        /// Define is the sector drawn over the main polar chart backbone border.
        /// </summary>
        [System.ComponentModel.Description("Defines if the sector is drawn outside the main chart circle.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ClipInsideGraph
        {
            get
            {
                return m_bClipInsideGraph;
            }
            set
            {
                // A change is relayed only when the value differs; SetClipInsideGraph also marks
                // the detection buffer dirty.
                if (SetClipInsideGraph(value))
                {
                    RelayMessage(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Defines how the sector should be clipped at the center of the graph.
        /// </summary>
        [System.ComponentModel.Description("Defines how the sector should be clipped at the center of the graph.")]
        [System.ComponentModel.DefaultValue(CenterClipping.Center)]
        public CenterClipping CenterClipping
        {
            get { return m_CenterClipping; }
            set
            {
                // As with ClipInsideGraph, an unchanged value relays nothing.
                if (SetCenterClipping(value))
                {
                    RelayMessage(this, this, 0u, "");
                }
            }
        }

        #endregion

        #region Constructors.

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public Sector()
        {
            // No axis is set here; the default index 0 is resolved when Initialize runs with a
            // chart view.
            InitializeObject();
        }

        /// <summary>
        /// Constructor of sector with given owner and assigned axis.
        /// </summary>
        /// <param name="owner">Owner</param>
        /// <param name="axisPolar">Assigned axis</param>
        public Sector( ViewPolar owner, AxisPolar axisPolar ) : base( owner )
        {
            // The stored index is the axis's position in the owner's axis list, so Initialize will
            // not look it up again.
            m_axisPolar = axisPolar;
            if (axisPolar != null && owner != null)
            {
                // Set axis polar index property.
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            }
            else
            {
                // Without an owner or axis, index 0 makes Initialize pick the owner's first axis
                // later.
                m_iAssignPolarAxisIndex = 0;
            }
            InitializeObject();
        }

        /// <summary>
        /// Creates the default title, fill and border before the legend box object that wraps this
        /// sector.
        /// </summary>
        private void InitializeObject()
        {
            SetFill();
            SetTitle();
            SetLineStyleBorder();
            m_legendBoxObject = new LegendBoxObject(this);
        }

        #endregion


        #region Cloning

        /// <summary>
        /// Runs after attachment or cloning: it resolves the axis and makes sure title, fill and
        /// border exist. The return value reports whether anything was created or rebound.
        /// </summary>
        internal override bool Initialize(IChartNodeInt parent)
        {
            bool change = base.Initialize(parent);

            // Initialize assigned polar axis.
            if (m_iAssignPolarAxisIndex >= 0 && m_axisPolar == null)
            {
                if (m_chartView == null)
                {
                    // Without a chart view the axis cannot be resolved, so the method returns
                    // before initializing the title, fill or border.
                    return false;
                }
                m_bDirtyDetectionBuffer = true;
                // A stored index of the axis count or more is not checked before this lookup.
                m_axisPolar = m_chartView.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                change = true;
            }

            // Initialize title.
            if (m_title != null)
            {
                // Existing components are re-parented to this sector, and their own change results
                // are OR-ed in.
                change |= m_title.Initialize(this);
            }
            else
            {
                // A missing component is replaced by a default and always counts as a change.
                SetTitle();      // Set default title.
                change = true;
            }

            // Initialize fill.
            if (m_fill != null)
            {
                change |= m_fill.Initialize(this);
            }
            else
            {
                SetFill();      // Set default fill
                change = true;
            }

            // Initialize border line style.
            if (m_lineStyleBorder != null)
            {
                change |= m_lineStyleBorder.Initialize(this);
            }
            else
            {
                SetLineStyleBorder();      // Set default line style.
                change = true;
            }

            return change;
        }

        /// <summary>
        /// Fields marked NonSerialized come back as type defaults, so the cached geometry is reset
        /// to its -1 values and the legend box object is recreated.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bDirtyDetectionBuffer = true;
            m_centerPoint = new PointFloat(-1f, -1f);
            m_rectDrawRR = default(RectangleRD);
            m_beginAmplitude = -1d;
            m_endAmplitude = -1d;
            m_drawRadius = -1d;
            m_pointDrawList = default(PointFloat);
            m_legendBoxObject = new LegendBoxObject(this);

            // Draw-side colors are rebuilt from the UI colors of the title, its shadow and the
            // fill.
            m_title.m_drawBrushColor = m_title.m_colorUI.ToRDColor();
            m_title.m_shadow.m_drawBrushColor = m_title.m_shadow.m_colorUI.ToRDColor();
            m_fill.m_colorDraw = m_fill.m_colorUI.ToRDColor();
            m_fill.m_DrawBrushColorGradient = m_fill.m_colorGradientUI.ToRDColor();
        }

        #endregion

        #region DrawList data management

        /// <summary>
        /// Dispose DrawList objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child objects are disposed only on an explicit dispose, but their references are
            // cleared in both cases.
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_lineStyleBorder != null)
                {
                    m_lineStyleBorder.Dispose();
                }
                if (m_legendBoxObject != null)
                {
                    m_legendBoxObject.Dispose();
                }
                DisposeDrawDataEx();
            }
            m_fill = null;
            m_fillLegendIcon = null;
            m_title = null;
            m_lineStyleBorder = null;
            m_legendIcon = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called by the container to free only the data-dependent draw lists; legend icon data is
        /// kept.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            DisposeDrawDataRawDataEx();
        }

        /// <summary>
        /// Disposes all DrawList objects that are dependent of raw data.
        /// </summary>
        internal void DisposeDrawDataRawDataEx()
        {
            // Disposes and nulls the area and border lists, then marks the detection buffer dirty
            // so the next use rebuilds the geometry.
            DrawData.DisposeAndNull(ref m_drawLine);
            DrawData.DisposeAndNull(ref m_drawLineBorder);
            if (m_fill != null)
            {
                m_fill.DisposeDrawDataRawDataEx();
            }

            m_bDirtyDetectionBuffer = true;
        }

        /// <summary>
        /// Dispose all DrawList objects.
        /// </summary>
        internal void DisposeDrawDataEx()
        {
            // Frees the legend icon resources and empties the legend rectangles, so the legend
            // layout measures the sector again.
            DrawData.Dispose(m_legendIcon);
            DrawData.Dispose(m_drawFillLegendIcon);
            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
            }
            m_legendIcon = null;
            m_fillLegendIcon = null;
            m_drawFillLegendIcon = null;
            if (m_legendBoxObject != null)
            {
                m_legendBoxObject.m_rectLegendIcon = RectangleRD.Empty;
                m_legendBoxObject.m_rectText = RectangleRD.Empty;
            }
        }

        #endregion

        #region Component management

        /// <summary>
        /// Default title: hidden, placed at bottom center, black text with the shadow off and a 1,1
        /// offset.
        /// </summary>
        private void SetTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }

            // Set new.
            m_title = new PolarSectorTitle(this, FontAndTextLocationPolar.BottomCenter);
            // The shadow is initialized with the title as its parent before its colors and offset
            // are assigned.
            m_title.m_shadow.Initialize(m_title);

            m_title.m_bVisible = false;
            m_title.m_strTitleText = NameTable.SectorDefaultTitle;
            m_title.m_dAngle = 0;
            // SetColor writes both the UI color and the draw color passed by reference, keeping
            // the two in step.
            m_title.m_colorUI.SetColor(ColorRD.Black, ref m_title.m_drawBrushColor);

            m_title.m_shadow.m_colorUI.SetColor(ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_drawBrushColor);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
        }

        /// <summary>
        /// Default fill: a semi-transparent solid color whose channel order is converted with
        /// ToBGRA before it is stored.
        /// </summary>
        private void SetFill()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            // Set new.
            m_fill = new Fill(this);
            m_fill.m_colorUI.SetColor(ColorRD.FromArgb(200, 253, 178, 76).ToBGRA(), ref m_fill.m_colorDraw);
            m_fill.m_colorGradientUI.SetColor(ColorRD.FromArgb(150, ColorRD.Gray).ToBGRA(), ref m_fill.m_DrawBrushColorGradient);
            m_fill.m_enumGradientFillType = GradientFill.Solid;
        }

        /// <summary>
        /// Returns true only on an actual change, so the ClipInsideGraph setter relays nothing for
        /// repeated assignments.
        /// </summary>
        private bool SetClipInsideGraph(bool value)
        {
            if (value != m_bClipInsideGraph)
            {
                m_bClipInsideGraph = value;
                m_bDirtyDetectionBuffer = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same change-only pattern as SetClipInsideGraph, also marking the detection buffer dirty.
        /// </summary>
        private bool SetCenterClipping(CenterClipping value)
        {
            if (value != m_CenterClipping)
            {
                m_CenterClipping = value;
                m_bDirtyDetectionBuffer = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Default border: a new line style with width 1.
        /// </summary>
        private void SetLineStyleBorder()
        {
            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = new LineStyle(this);

            m_lineStyleBorder.m_dWidth = 1;
        }

        #endregion

        #region Value management

        /// <summary>
        /// A null title is accepted and stored; the same instance is re-initialized rather than
        /// disposed.
        /// </summary>
        private void SetTitle(PolarSectorTitle value)
        {
            if (m_title != null && m_title != value)
            {
                m_title.Dispose();
            }
            m_title = value;
            if (m_title != null)
            {
                m_title.Initialize(this);
            }
        }

        /// <summary>
        /// The early return for the same instance means it is not re-initialized, unlike SetTitle
        /// and SetLineStyleBorder.
        /// </summary>
        private void SetFill(Fill value)
        {
            if (m_fill == value)
            {
                return;
            }

            if (m_fill != null)
            {
                m_fill.Dispose();
            }

            m_fill = value;
            if (m_fill != null)
            {
                m_fill.Initialize(this);
            }
        }

        /// <summary>
        /// Same replace, dispose and re-initialize sequence as SetTitle, with null allowed.
        /// </summary>
        private void SetLineStyleBorder(LineStyle value)
        {
            if (m_lineStyleBorder != null && m_lineStyleBorder != value)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = value;

            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.Initialize(this);
            }
        }

        #endregion

        #region Other stuff

        #region Mouse and other device message processors

        /// <summary>
        /// Changes relayed from owned style objects (point shape, line, fill, axis title) are
        /// widened with 32u and 64u before being forwarded. For example, a 0u relay from Fill
        /// becomes 96u. The sender is always replaced with this sector.
        /// </summary>
        internal override void RelayMessage(object sender, object relay, uint property, string str)
        {
            if (m_chart != null && (relay is PointShapeStyle || relay is LineStyle || relay is Fill || relay is RoundAxisTitle))
            {
                property |= (32u | 64u);
            }

            base.RelayMessage(this, relay, property, str);
        }

        /// <summary>
        /// Returns true when the interaction state differs from the previous state. Drag changes
        /// both angles directly and sets m_bReinitData instead of relaying a property change.
        /// </summary>
        internal override bool HandleMouseMessage(UserInteractiveDeviceEventArgs e1, UserInteractiveDeviceEventType type, UserInteractiveMessageKind args, bool bDesignMode,
            bool bDoNotMove, bool bDoNotSelect)
        {
            // Missing view or renderer, or a clipped sector with moving disallowed, resets the
            // state to Idle and reports no change.
            if (m_chartView == null || m_chartView.m_rd == null || (ClipInsideGraph && bDoNotMove))
            {
                m_interactionState = InteractionState.Idle;
                return false;
            }

            base.HandleMouseMessage(e1, type, args, bDesignMode, bDoNotMove, bDoNotSelect);

            // Check interactions
            if (m_interactionState == InteractionState.Selecting)
            {
                // Records the axis angle under the mouse at half the diameter, and snapshots both
                // angles for the coming drag.
                m_axisPolar.CoordsToAngleAmplitude(m_iMouseX, m_iMouseY, m_axisPolar.m_diameter / 2.0d, out m_dMouseGrabAngle, out double _, false);
                m_dMouseStartAngle = m_dBeginAngle;
                m_dMouseEndAngle = m_dEndAngle;
            }
            else if (m_interactionState == InteractionState.Drag)
            {
                double dNewStart = 0.0, dAmplitude = 0.0;
                // The amplitude output is ignored; dragging only rotates the sector.
                m_axisPolar.CoordsToAngleAmplitude(m_iMouseX, m_iMouseY, m_axisPolar.m_diameter / 2.0d, out dNewStart, out dAmplitude, false);
                // Both angles move by the same delta, so the span is kept. For example, grab 0.5
                // rad, mouse 0.8 rad, begin 0 and end 1.0 become 0.3 and 1.3 rad, which are about
                // 17.19 and 74.48 degrees.
                double dMove = (dNewStart - m_dMouseGrabAngle);
                m_dBeginAngle = m_dMouseStartAngle + dMove;
                m_dEndAngle = m_dMouseEndAngle + dMove;
                m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(m_dBeginAngle);
                m_dEndAngleUI = MathRoutines.RadiansAsDegrees(m_dEndAngle);
                m_bReinitData = true;
            }
            else if (m_interactionState == InteractionState.Release && m_mouseUpTimer == false)
            {
                // A release becomes Idle only once the mouse-up timer flag is cleared.
                m_interactionState = InteractionState.Idle;
            }

            if (!bDesignMode)
            {
                SetProperCursor();
            }
            if (m_interactionStatePrev != m_interactionState)
            {
                // Any state change forces a data rebuild, so the highlight color in MakeDrawData
                // is applied or removed.
                m_bReinitData = true;
            }

            return m_interactionStatePrev != m_interactionState;
        }

        internal void SetIdle()
        {
            // Forces the interaction state to Idle without a cursor update or a rebuild flag.
            this.m_interactionState = InteractionState.Idle;
        }

        #endregion

        #region Set proper mouse cursor on mouse move

        /// <summary>
        /// Set current mouse device cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            // Drag shows the hand cursor, Resize shows the horizontal split, and every other state
            // shows the default.
            if (this.m_interactionState == InteractionState.Drag)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else if (this.m_interactionState == InteractionState.Resize)
            {
                SetChartCursor(MouseCursors.HSplit);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// Position test.
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="useDIP">Flag</param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Hidden sectors and sectors without an axis never hit. The pixel is converted to axis
            // angle and amplitude, then checked against the amplitude range and the angle span.
            if (m_axisPolar == null || !m_bVisible)
            {
                return false;
            }

            if (useDIP)
            {
                ConvertDIPCoordinatesToPixels(ref x, ref y);
            }

            // Convert to regular angle and amplitude
            m_axisPolar.CoordsToAngleAmplitude(x, y, m_axisPolar.m_diameter / 2.0d, out double dRegAngle, out double dRegAmplitude, false);

            // With InnerCircle clipping, points whose amplitude falls on the center side of the
            // axis range are excluded. That side is below the axis minimum normally, or above the
            // maximum when amplitudes are reversed.
            if (m_CenterClipping == CenterClipping.InnerCircle)
            {
                if (!m_axisPolar.m_bAmplitudeReversed && dRegAmplitude < m_axisPolar.m_dMinAmplitude || m_axisPolar.m_bAmplitudeReversed && dRegAmplitude > m_axisPolar.m_dMaxAmplitude)
                {
                    return false; // The point is in the center area.
                }
            }
            
            // Inclusive at both ends, using the sector's own amplitudes rather than the clamped
            // drawing amplitudes.
            bool bAmplitude = (m_dMinAmplitude <= dRegAmplitude && dRegAmplitude <= m_dMaxAmplitude);

            // Check if angles are sharing same angle. (360*x degrees).
            if (m_dEndAngle - m_dBeginAngle >= Math.PI * 2 - m_dRoundingAccuracy ||
                m_dEndAngle - m_dBeginAngle <= -Math.PI * 2 + m_dRoundingAccuracy)
            {
                return bAmplitude;
            }

            // The C# % operator keeps the sign of the dividend; for example, -π/2 stays -π/2 here
            // and becomes 3π/2 below.
            double dBegin = (m_dBeginAngle % (2.0 * Math.PI));
            double dEnd = (m_dEndAngle % (2.0 * Math.PI));
            // Make positive values.
            dBegin = (dBegin < 0) ? (dBegin + 2.0 * Math.PI) : dBegin;
            dEnd = (dEnd < 0) ? (dEnd + 2.0 * Math.PI) : dEnd;

            // The raw degree values still show the sweep direction that normalization loses.
            double dBeginUI = m_dBeginAngleUI;
            double dEndUI = m_dEndAngleUI;

            // Normalized end below begin while the UI angles increase means the sector wraps past
            // zero. For example, 350 to 370 degrees gives begin 6.109 and end 0.1745, so a hit
            // needs an angle of at least 6.109 or at most 0.1745.
            if (dEnd < dBegin)
            {
                if (dBeginUI < dEndUI)
                {
                    if (bAmplitude)
                    {
                        // The first test can never hold here; the other two reduce to angle at or
                        // above begin, or at or below end.
                        if ((dBegin <= dRegAngle && dRegAngle <= dEnd) || (dBegin <= dRegAngle && dRegAngle >= dEnd) || (dBegin >= dRegAngle && dRegAngle <= dEnd))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Begin above end in both forms: the sector runs backward without wrapping, so
                    // hits lie between end and begin.
                    return bAmplitude && (dBegin >= dRegAngle && dRegAngle >= dEnd);
                }
            }
            else
            {
                // Normalized end at or above begin but the UI begin is larger means a backward
                // sweep through zero. For example, 10 to -20 degrees gives begin 0.1745 and end
                // 5.760, so hits are at or below begin, or at or above end.
                if (dBeginUI > dEndUI)
                {
                    if (bAmplitude)
                    {
                        if ((dBegin >= dRegAngle && dRegAngle >= dEnd) || (dBegin >= dRegAngle && dRegAngle <= dEnd) || (dBegin <= dRegAngle && dRegAngle >= dEnd))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Plain forward span with no wrap.
                    return bAmplitude && (dBegin <= dRegAngle && dRegAngle <= dEnd);
                }
            }
        }

        #endregion

        #region Drawing data generation

        // 2d part
        internal void MakeDrawData()
        {
            // Builds the fill, border and title position from the axis geometry. It returns early
            // without touching the old data or the dirty flag when the axis, the view or a
            // diameter of at least one pixel is missing.
            if (m_axisPolar == null || m_chartView == null)
            {
                return;
            }
            if (m_axisPolar.m_diameter < 1)
            {
                return;
            }

            // Center and radius are cached for the border, clipping and title steps.
            m_centerPoint = m_axisPolar.m_centerPoint;
            m_drawRadius = m_axisPolar.m_diameter / 2d;

            // Regularize begin and end amplitude first for operations.

            // Sector begin and end amplitude
            double dBeginDrawAmp = 0.0, dEndDrawAmp = 0.0;
            if (m_axisPolar != null)
            {
                // Get axis amplitude range.
                double dAmplitudeMin = 0.0, dAmplitudeMax = 0.0;
                m_axisPolar.GetAmplitudeRange(out dAmplitudeMin, out dAmplitudeMax);
                // Each branch picks the amplitudes to draw. InnerCircle clamps them to the axis
                // limit on the center side, Center clamps them using the pixel radius divided by
                // the axis maximum, and any other mode keeps the sector's own values. Reversed
                // axes swap min and max.
                if (m_axisPolar.m_bAmplitudeReversed)
                {
                    if (m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        dBeginDrawAmp = Math.Min(m_dMaxAmplitude, m_axisPolar.m_dMaxAmplitude);
                        dEndDrawAmp = Math.Min(m_dMinAmplitude, m_axisPolar.m_dMaxAmplitude);
                    }
                    else if (m_CenterClipping == CenterClipping.Center)
                    {
                        dBeginDrawAmp = Math.Min(m_dMaxAmplitude, (m_drawRadius / dAmplitudeMax) + m_axisPolar.m_dMinAmplitude);
                        dEndDrawAmp = Math.Min(m_dMinAmplitude, (m_drawRadius / dAmplitudeMax) + m_axisPolar.m_dMinAmplitude);
                    }
                    else
                    {
                        dBeginDrawAmp = m_dMaxAmplitude;
                        dEndDrawAmp = m_dMinAmplitude;
                    }
                }
                else
                {
                    if (m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        dBeginDrawAmp = Math.Max(m_dMinAmplitude, m_axisPolar.m_dMinAmplitude);
                        dEndDrawAmp = Math.Max(m_dMaxAmplitude, m_axisPolar.m_dMinAmplitude);
                    }
                    else if (m_CenterClipping == CenterClipping.Center)
                    {
                        dBeginDrawAmp = Math.Max(m_dMinAmplitude, (m_drawRadius / -dAmplitudeMax) + m_axisPolar.m_dMaxAmplitude);
                        dEndDrawAmp = Math.Max(m_dMaxAmplitude, (m_drawRadius / -dAmplitudeMax) + m_axisPolar.m_dMaxAmplitude);
                    }
                    else
                    {
                        dBeginDrawAmp = m_dMinAmplitude;
                        dEndDrawAmp = m_dMaxAmplitude;
                    }
                }

                // Each amplitude becomes a pixel radius by measuring the distance from the center
                // to its axis point; the angle only sets the direction.
                m_beginAmplitude = m_centerPoint.DistanceTo(m_axisPolar.AngleAmplitudeToCoords(m_dBeginAngle, dBeginDrawAmp, false));
                m_endAmplitude = m_centerPoint.DistanceTo(m_axisPolar.AngleAmplitudeToCoords(m_dEndAngle, dEndDrawAmp, false));
            }

            // The range offsets stay zero for Center and None borders, so those leave the outline
            // unchanged.
            double dRAngeStart = 0.0, dRAngeEnd = 0.0, fLineThickness = m_lineStyleBorder.m_dWidth;
            if (0 < m_lineStyleBorder.m_dWidth)
            {
                // Skipped when the sector lies wholly on the clipped side, meaning max below the
                // clamped begin amplitude normally or min above it when reversed. The same test
                // gates the border draw list.
                if ((m_axisPolar.m_bAmplitudeReversed || !(m_dMaxAmplitude < dBeginDrawAmp)) &&
                    (!m_axisPolar.m_bAmplitudeReversed || !(m_dMinAmplitude > dBeginDrawAmp)))	// Enclose the gap;
                {
                    switch (m_edgeStyle)
                    {
                        // Inner pulls both radii inward by half the width and narrows the angles
                        // by atan(halfWidth / radius). For example, width 4 and radius 100 give
                        // radius 102 and about 0.0196 rad.
                        case BorderStyle.Inner:
                            // Inner
                            m_beginAmplitude += fLineThickness / 2.0;
                            m_endAmplitude -= fLineThickness / 2.0;
                            dRAngeStart = Math.Atan(fLineThickness / 2.0 / (m_beginAmplitude));
                            dRAngeEnd = Math.Atan(fLineThickness / 2.0 / (m_endAmplitude));
                            break;
                        // Outer mirrors Inner: radii move outward, and negative angle offsets
                        // widen the span.
                        case BorderStyle.Outer:
                            // Outer
                            m_beginAmplitude -= fLineThickness / 2.0;
                            m_endAmplitude += fLineThickness / 2.0;
                            dRAngeStart = -Math.Atan(fLineThickness / 2.0 / (m_beginAmplitude));
                            dRAngeEnd = -Math.Atan(fLineThickness / 2.0 / (m_endAmplitude));
                            break;
                        default:
                            // Middle == default
                            break;
                    }
                }
            }

            double dBeginAngle, dEndAngle;
            // A reversed angular axis negates the angles before the axis's rendered start offset
            // is added.
            if (m_axisPolar.m_bReversed)
            {
                dBeginAngle = -m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
                dEndAngle = -m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
            }
            else
            {
                dBeginAngle = m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
                dEndAngle = m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
            }

            // The renderer receives begin at or below end. For example, a reversed 10 to 40 degree
            // sector with zero offset becomes -40 to -10 degrees.
            if (dEndAngle < dBeginAngle)
            {
                double dSwap = dBeginAngle;
                dBeginAngle = dEndAngle;
                dEndAngle = dSwap;
            }

            PointFloat[] vertices = null;
            ColorRD color = m_fill.m_colorDraw;

            // While the mouse interacts, the fill color is replaced. Blink also advances the
            // counter shared on the chart view.
            if (m_interactionState != InteractionState.Idle)
            {
                if (m_mouseHighlight == Highlight.Blink)
                {
                    m_chartView.blinkCounter++;
                    color = m_chartView.blinkColor;
                }
                else if (m_mouseHighlight == Highlight.Simple)
                {
                    color = DefaultColors.SimpleHighlightGradient.ToRDColor();
                }
            }

            // The old border is freed first, because some paths below do not create a new one.
            DrawData.DisposeAndNull(ref m_drawLineBorder);

            double dBegin, dEnd;

            // Clipping caps both radii at the bottom coordinate of the view's draw rectangle.
            // Despite their names, dBegin is the outer radius and dEnd is the inner one.
            if (m_bClipInsideGraph)
            {
                double maxY = m_axisPolar.m_ViewBase.m_rectDrawGRC.Bottom;
                dBegin = Math.Min(m_endAmplitude, maxY);
                dEnd = Math.Min(m_beginAmplitude, maxY);
            }
            else
            {
                dBegin = m_endAmplitude;
                dEnd = m_beginAmplitude;
            }

            double dDiff = dBegin - dEnd;
            // The sector is built only when the outer radius is not below the inner one by more
            // than the rounding accuracy. Otherwise vertices stay null and no border is made.
            if (dDiff >= -m_dRoundingAccuracy)
            {
                // When clipping cut the outer radius, the unclipped sector is built first to get
                // the border vertices. The clipped sector, built last, supplies m_rectDrawRR and
                // is the last call to write m_drawLine.
                if (m_bClipInsideGraph && dBegin != m_endAmplitude)
                {
                    RectangleRD boundsHightligth = new RectangleRD();
                    m_chartView.m_rd.MakeCircleSectorDrawData(m_centerPoint, dBeginAngle, dEndAngle, dRAngeStart, dRAngeEnd, m_endAmplitude, color, color,
                        m_endAmplitude - m_beginAmplitude, ref vertices, ref boundsHightligth, ref m_drawLine);
                    PointFloat[] point2DArray = null;
                    m_chartView.m_rd.MakeCircleSectorDrawData(m_centerPoint, dBeginAngle, dEndAngle, dRAngeStart, dRAngeEnd, dBegin, color, color, dDiff, ref point2DArray, ref m_rectDrawRR, ref m_drawLine);
                }
                else
                {
                    m_chartView.m_rd.MakeCircleSectorDrawData(m_centerPoint, dBeginAngle, dEndAngle, dRAngeStart, dRAngeEnd, dBegin, color, color, dDiff, ref vertices, ref m_rectDrawRR, ref m_drawLine);
                }
            }
            // A border is built only from produced vertices, with a positive width, a style other
            // than None, and the same inside-the-gap test used for the radius adjustment.
            if (vertices != null && 0 < fLineThickness && m_edgeStyle != BorderStyle.None
                && (m_axisPolar.m_bAmplitudeReversed || !(m_dMaxAmplitude < dBeginDrawAmp))
                && (!m_axisPolar.m_bAmplitudeReversed || !(m_dMinAmplitude > dBeginDrawAmp)))
            {
                m_drawLineBorder = m_chartView.m_rd.MakeLineDrawData(vertices, false, (float)fLineThickness, m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale,
                    m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_drawBrushColor.ToArgb(), m_lineStyleBorder.m_prefetchedMaterialIndex, true, false);
            }
            else
            {
                m_drawLineBorder = null;
            }
            // Adjust title position according to rotation angle .
            double dRotAngle = (dBeginAngle + (dEndAngle - dBeginAngle) / 2.0) % (2.0 * Math.PI);
            RectangleRD boundsTitle = m_chartView.GetTextDimensions(m_title.m_strTitleText, m_title.m_fontMain);
            float fPosX = m_centerPoint.X + (int)(m_endAmplitude * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Cos(dRotAngle));
            float fPosY = m_centerPoint.Y - (int)(m_endAmplitude * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Sin(dRotAngle));
            // A negative mid angle is wrapped into the positive range before the half-size shift
            // is applied.
            if (dRotAngle < 0)
            {
                dRotAngle += 2.0 * Math.PI;
            }
            fPosX += (int)(Math.Cos(dRotAngle) * boundsTitle.Width / 2.0);
            fPosY += (int)(Math.Sin(dRotAngle) * boundsTitle.Height / 2.0);
            // The user's title point offset is applied last, on top of the computed anchor.
            m_pointDrawList = new PointFloat(fPosX, fPosY);
            m_pointDrawList.X += m_title.m_pointOffset.X;
            m_pointDrawList.Y += m_title.m_pointOffset.Y;
            // The buffer counts as clean only after a complete build; the early returns leave it
            // as it was.
            m_bDirtyDetectionBuffer = false;
        }

        #endregion

        /// <summary>
        /// Returns an empty string instead of the default type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Pass the clear object to ILegendBoxObjectContainer
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static implicit operator LegendBoxObject(Sector s)
        {
            // Gives the sector's legend entry; a null sector throws NullReferenceException.
            return s.m_legendBoxObject;
        }

        /// <summary>
        /// Same legend box object as the implicit conversion, exposed through the container
        /// interface.
        /// </summary>
        LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxContainerObject()
        {
            return m_legendBoxObject;
        }

        #endregion

        #region QQQOptimized
        /// <summary>Call to clear the object of all its structures and sub-items.</summary>
        public void Clear()
        {
        }
        #endregion
    }
}
