/*
 * Models a polar chart axis: the amplitude range and its divisions, the angular origin, tick and
 * grid styles, and cached draw data that FreeDrawData releases. Construct runs init before the
 * grid factories because grid colors are derived from tick colors. Property setters clamp or
 * reorder input, keep division magnitude and count consistent, raise RangeChanged, notify the
 * bound series through OnTemplateApplied, and then report the change with OnPropertyChanged.
 * ValueToCoord and CoordToPolar map between (angle, amplitude) and window coordinates using the
 * axis diameter, inner circle percentage and both reversal flags, and DoMouseTesting uses the same
 * geometry to turn drags into scrolling, scaling or rotation.
 */
using System;
using System.Collections.Generic;

namespace Arction.WinForms.Charting.Axes
{
    /// <summary>
    /// Base class for polar axes.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(Arction.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [System.ComponentModel.Description("Base class for polar axes.")]
    public class AxisPolarBase : AxisRoundBase
    {
        #region Temp variables
        /// <summary>
        /// The polar view that owns this axis. The owner constructor sets it, Interpret replaces it
        /// when the axis is attached to a different node, OnTemplateApplied asks it for the series
        /// bound to this axis, and Dispose clears it.
        /// </summary>
        protected Arction.WinForms.Charting.Views.ViewPolar.ViewPolarBase m_View;
        // Ticks styles
        internal Arction.WinForms.Charting.Axes.AxisTickStyleRound m_majorTickStyle;
        /// <summary>
        /// Created by init with a 6-pixel line at half the major tick alpha; the minor grid color
        /// is derived from its color in turn.
        /// </summary>
        internal Arction.WinForms.Charting.Axes.AxisTickStyleRound m_minorTickStyle;

        // Grid
        internal Arction.WinForms.Charting.Axes.GridOptionsRound m_majorGrid;
        /// <summary>
        /// Both grid styles are owned by the axis: SetMajorGrid and SetMinorGrid dispose a replaced
        /// instance, and Dispose releases both.
        /// </summary>
        internal Arction.WinForms.Charting.Axes.GridOptionsRound m_minorGrid;

        [NonSerialized]
        internal string temp_AngleAxisMax;
        /// <summary>
        /// When true, ValueToCoord puts MaxAmplitude at the inner margin and MinAmplitude at the
        /// outer radius, and CoordToPolar and mouse dragging invert amplitude the same way.
        /// </summary>
        internal bool m_bAmplitudeReversed;
        [NonSerialized]
        internal double temp_AngleAxisMajDiv;

        /// <summary>
        /// The cached draw objects below are not serialized; FreeDrawData disposes them and sets
        /// them to null so they are rebuilt when next needed.
        /// </summary>
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData temp_Diam_Text_dd;
        [NonSerialized]
        internal System.Collections.Generic.List<Arction.RenderingEngine.DrawData> temp_Major_Grid_dds;

        [NonSerialized]
        internal System.Collections.Generic.List<Arction.RenderingEngine.DrawData> temp_Minor_Grid_dds;


        /// <summary>
        /// Recreated in FreeDrawData after its items are disposed, and in OnDeserialized because a
        /// non-serialized field is null after deserialization.
        /// </summary>
        [NonSerialized]
        internal List<Arction.RenderingDefinitions.BatchTextDrawItem> m_diamLabelsForBatchDraw = new List<Arction.RenderingDefinitions.BatchTextDrawItem>(); //label string, direction, angle in degrees, pos
        [NonSerialized]
        internal Arction.RenderingEngine.DrawData temp_Angle_ValueLabels_dd;

        /// <summary>
        /// Snapshot of the amplitude range taken when a scroll or scale drag starts. Each drag step
        /// adds its offset to these values rather than to the current range, so offsets do not pile
        /// up across mouse moves.
        /// </summary>
        [NonSerialized]
        private double m_dDragMinAmplitude;
        [NonSerialized]
        private double m_dDragMaxAmplitude;

        /// <summary>
        /// AngleOrigin in degrees as the user set it; the radian form used for rendering is
        /// temp_Angle_Axis_Angle_Rad_orig.
        /// </summary>
        internal double m_dAngleOriginUI;
        /// <summary>
        /// AmplitudeAxisAngle in degrees; its radian form is temp_Amplitude_Axis_Angle_Rad_orig.
        /// </summary>
        internal double m_dAmplitudeAxisDeltaAngleUI;
        /// <summary>
        /// Read by UpdateAngleOrigin: Absolute makes the amplitude axis angle stand on its own, any
        /// other value adds it to the angular axis angle and start offset.
        /// </summary>
        internal AxisAngleType m_eAmplitudeAxisAngleType;



      
        /// <summary>
        /// Visibility of amplitude labels.
        /// </summary>
        internal bool m_bAmplitudeLabelsVisible = true;
        /// <summary>
        /// Snap axis movement/resizing to division.
        /// </summary>
        internal bool m_bMouseDragSnapToDiv;
        /// <summary>
        /// Amount of division (minor) in between. Default = 5.
        /// </summary>
        internal int m_iMinorDivCount = 5;
        /// <summary>
        /// Maximum value of axis. Default = 10;
        /// </summary>
        internal double m_dMaxAmplitude = 10.0;
        /// <summary>
        /// Keeps division count instead of division magnitude, when axis min or max is changed.
        /// </summary>
        internal bool m_bKeepDivCount = true;
        /// <summary>
        /// Store last margin value.
        /// </summary>
        internal Int32 m_iMarginInner = 5;

        /// <summary>
        /// Inner circle radius as percentage of radius count.
        /// </summary>
        internal int m_innerCircleRadiusPercentage;

        /// <summary>
        /// Allow axis scrolling by dragging.
        /// </summary>
        internal bool m_bAllowMouseScrolling = true;

        // Scroll/Scale properties.
        [NonSerialized]
        internal double temp_Angle_Axis_Angle_Rad_orig;
        /// <summary>
        /// Radian form of AmplitudeAxisAngle, folded by one turn when outside plus or minus 2π;
        /// UpdateAngleOrigin combines it with the reversal sign.
        /// </summary>
        [NonSerialized]
        internal double temp_Amplitude_Axis_Angle_Rad_orig;

        /// <summary>
        /// Pointer angle in radians when the button went down, measured counterclockwise from the
        /// window x axis around the axis origin; drag steps subtract it to get the rotation.
        /// </summary>
        protected double m_dDragStartAngle;
        /// <summary>
        /// Value of temp_Angle_Axis_Angle_Rad_orig at drag start; angular rotation adds the drag
        /// angle to this value.
        /// </summary>
        protected double m_dOrigAngleAtDragStart;

        /// <summary>
        /// Extra offset in radians that UpdateAngleOrigin adds to the angular axis angle; changed
        /// only through AngleAxisStart.
        /// </summary>
        private double m_dAngleAxisStart;

        /// <summary>
        /// The angle chosen for labelling the amplitude axis.
        /// </summary>
        internal double m_dAmplitudeLabelsAngle;

        [System.ComponentModel.Description("The delegate to use for handlers that receive the RangeChanged event.")]
        public delegate void RangeChangedEventHandler(object sender, Arction.WinForms.Charting.Axes.RangeChangedPolarEventArgs e);
        /// <summary>
        /// Backing delegate for RangeChanged; the event's add and remove accessors update it with a
        /// compare-exchange loop.
        /// </summary>
        [NonSerialized]
        private RangeChangedEventHandler m_ampAxisRangeChanged;

        [System.ComponentModel.Description("The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.")]
        public delegate void SupplyCustomAmplitudeStringEventHandler(object sender, Arction.WinForms.Charting.Axes.SupplyCustomAmplitudeStringEventArgs e);


        /// <summary>
        /// Minimum amplitude; with the field defaults the initial range is 0 to 10.
        /// </summary>
        internal double m_dMinAmplitude;
        #endregion

        #region Constructor, Dispose etc...
        protected AxisPolarBase(Arction.WinForms.Charting.Views.ViewPolar.ViewPolarBase owner)
           : base(owner)
        {
            // Keeps the owner typed as a polar view, in addition to whatever the base constructor
            // stores.
            m_View = owner;
        }
        /// <summary>
        /// Leaves m_View null; Interpret assigns it once the axis is attached to a node.
        /// </summary>
        protected AxisPolarBase()
        {

        }

        protected override void Construct()
        {
            // init must run first, because CreateMajorGrid and CreateMinorGrid read the tick
            // styles' colors that init creates; the base Construct runs last.
            this.init();

            this.CreateMajorGrid();
            this.CreateMinorGrid();

            base.Construct();
        }

        /// <summary>
        /// The base class implementation of Dispose.
        /// </summary>
        /// <param name="disposing">
        /// True if the call to Dispose was from the public IDisposable interface, 
        /// false if from the finalizer.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Owned child objects and batch label texts are disposed only on the explicit Dispose
            // path; the references are cleared on both paths.
            if (disposing)
            {
                this.FreeDrawData();
                // Free DrawBatch texts.
                if (m_diamLabelsForBatchDraw != null)
                {
                    ExtensionsClass.DisposeAndClear(m_diamLabelsForBatchDraw);
                }
                if (m_majorTickStyle != null)
                {
                    m_majorTickStyle.Dispose();
                }
                if (m_minorTickStyle != null)
                {
                    m_minorTickStyle.Dispose();
                }
                if (m_majorGrid != null)
                {
                    m_majorGrid.Dispose();
                }
                if (m_minorGrid != null)
                {
                    m_minorGrid.Dispose();
                }
            }

            // References are nulled even when called from the finalizer so nothing is reachable
            // through this axis afterwards.
            this.m_majorGrid = null;
            this.m_minorGrid = null;

            this.m_diamLabelsForBatchDraw = null;

            m_View = null;
            this.temp_Angle_ValueLabels_dd = null;
            this.m_majorTickStyle = null;
            this.m_minorTickStyle = null;

            base.Dispose(disposing);
        }

        protected override void CreateLabelsFont()
        {
            // The font reference kept alongside the font is what OnDeserialized uses to rebuild
            // m_labelsFont.
            m_labelsFont = Arction.RenderingEngine.DrawText.CreateFont(Arction.WinForms.Charting.DefaultFonts.AxisLabels);
            m_labelsFontRef = ExtensionsClass.GetFontRef(m_labelsFont, this);
        }

        private void init()
        {
            // Major ticks are 8 pixels long with the default major tick color and Near alignment;
            // CollectTemporaryAxisInfo later reads their width, color and length.
            this.m_majorTickStyle = new Arction.WinForms.Charting.Axes.AxisTickStyleRound((IChartNode)this);
            this.m_majorTickStyle.m_iLineLength = 8;
            Arction.WinForms.Charting.ChartTools.CreateColor(ref this.m_majorTickStyle.m_colorUI, Arction.WinForms.Charting.DefaultColors.AxisMajorDivTick, ref this.m_majorTickStyle.temp_Color);
            this.m_majorTickStyle.m_enumAlignment = Alignment.Near;

            this.m_minorTickStyle = new Arction.WinForms.Charting.Axes.AxisTickStyleRound((IChartNode)this);
            this.m_minorTickStyle.m_iLineLength = 6;
            // Minor tick color is the major tick color at half alpha with the same RGB; for
            // example alpha 255 becomes 127 through integer division.
            System.Drawing.Color tempColor = ExtensionsClass.ToSystemDrawingColor(Arction.RenderingDefinitions.ColorRD.FromArgb((int)(this.m_majorTickStyle.temp_Color.A / 2), (int)this.m_majorTickStyle.temp_Color.R, (int)this.m_majorTickStyle.temp_Color.G, (int)this.m_majorTickStyle.temp_Color.B));
            Arction.WinForms.Charting.ChartTools.CreateColor(ref this.m_minorTickStyle.m_colorUI, tempColor, ref this.m_minorTickStyle.temp_Color);
            this.m_minorTickStyle.m_enumAlignment = Alignment.Near;

        }

        protected void CreateMajorGrid()
        {
            this.m_majorGrid = new Arction.WinForms.Charting.Axes.GridOptionsRound((IChartNode)this);
            // Major grid color is the major tick color at a quarter of its alpha, e.g. 255 gives
            // 63, drawn dotted with pattern scale 2.
            System.Drawing.Color tempColor = ExtensionsClass.ToSystemDrawingColor(Arction.RenderingDefinitions.ColorRD.FromArgb((int)(this.m_majorTickStyle.temp_Color.A / 4), (int)this.m_majorTickStyle.temp_Color.R, (int)this.m_majorTickStyle.temp_Color.G, (int)this.m_majorTickStyle.temp_Color.B));
            Arction.WinForms.Charting.ChartTools.CreateColor(ref this.m_majorGrid.m_colorUI, tempColor, ref this.m_majorGrid.temp_Color);
            this.m_majorGrid.m_enumPattern = LinePattern.Dot;
            this.m_majorGrid.m_iPatternScale = 2;
            this.m_majorGrid.m_bVisible = true;
        }

        protected void CreateMinorGrid()
        {
            this.m_minorGrid = new Arction.WinForms.Charting.Axes.GridOptionsRound((IChartNode)this);
            // The quarter is taken from the minor tick alpha, which is already halved, so a major
            // alpha of 255 ends as 127 / 4 = 31 here.
            System.Drawing.Color tempColor = ExtensionsClass.ToSystemDrawingColor(new Arction.RenderingDefinitions.ColorRD((byte)(this.m_minorTickStyle.temp_Color.A / 4), this.m_minorTickStyle.temp_Color.R, this.m_minorTickStyle.temp_Color.G, this.m_minorTickStyle.temp_Color.B));
            Arction.WinForms.Charting.ChartTools.CreateColor(ref this.m_minorGrid.m_colorUI, tempColor, ref this.m_minorGrid.temp_Color);
            this.m_minorGrid.m_enumPattern = LinePattern.Dot;
            this.m_minorGrid.m_iPatternScale = 1;
            this.m_minorGrid.m_bVisible = true;
        }

        #endregion

        #region Private and Interpretation Related

        internal override void FreeDrawData()
        {
            // Each cached object is disposed and its field set to null; the need-update flags
            // below make the next pass rebuild the amplitude and angle grids.
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref this.temp_Diam_Text_dd);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref this.temp_Angle_Grid_dd);
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref this.temp_Angle_ValueLabels_dd);

            Arction.RenderingEngine.DrawData.Dispose((object)temp_Major_Grid_dds);
            Arction.RenderingEngine.DrawData.Dispose((object)temp_Minor_Grid_dds);
            temp_Amplitude_Grid_Need_Update = true;
            temp_Angle_Grid_Need_Update = true;
            temp_Major_Grid_dds = null;
            temp_Minor_Grid_dds = null;
            // The measured text rectangle is reset so text extents are measured again.
            m_rectTextMeasured = new Arction.RenderingDefinitions.RectangleRD();
            ExtensionsClass.DisposeAndClear(m_diamLabelsForBatchDraw);
            // A fresh empty list replaces the disposed one so label collection can continue.
            m_diamLabelsForBatchDraw = new List<Arction.RenderingDefinitions.BatchTextDrawItem>(); //label string, direction, angle in degrees, pos
            Arction.RenderingEngine.DrawData.DisposeAndNull(ref this.temp_Title_dd);

            // The base class then releases its own cached data.
            base.FreeDrawData();
        }

        internal double AngleAxisStart
        {
            get
            {
                return this.m_dAngleAxisStart;
            }
            set
            {
                // Setting the current value does nothing; a real change re-derives both rendered
                // axis angles.
                if (this.m_dAngleAxisStart == value)
                    return;
                this.m_dAngleAxisStart = value;
                this.UpdateAngleOrigin();
            }
        }

        internal void UpdateAngleOrigin()
        {
            // The sign flips the stored angles for a reversed angular axis. Example, not reversed
            // and not Absolute: angle origin 0.524 rad, start 1.571 rad and amplitude angle 0.175
            // rad give an angular axis at 2.095 rad and an amplitude axis at 2.27 rad.
            int rev = m_bReversed ? -1 : 1;
            this.AngularAxisRenderedAngleRad = rev * this.temp_Angle_Axis_Angle_Rad_orig + this.m_dAngleAxisStart;
            // Absolute uses only the signed amplitude axis angle, ignoring both the angle origin
            // and the start offset; otherwise the amplitude axis follows the angular axis plus its
            // own offset.
            if (this.m_eAmplitudeAxisAngleType.Equals(AxisAngleType.Absolute))
	            this.AmplitudeAxisRenderedAngleRad = rev * this.temp_Amplitude_Axis_Angle_Rad_orig;
	        else
		        this.AmplitudeAxisRenderedAngleRad = rev * this.temp_Angle_Axis_Angle_Rad_orig + this.m_dAngleAxisStart + this.temp_Amplitude_Axis_Angle_Rad_orig;

        }

        /// <summary>
        /// Returns true only on a real change, so MarginInner notifies only then; the change marks
        /// the amplitude grid and layout dirty and asks the view to recompute its viewports.
        /// </summary>
        private bool SetMarginInner(int value)
        {
            if (this.m_iMarginInner == value) return false;
            this.m_iMarginInner = value;
            temp_Amplitude_Grid_Need_Update = true;
            temp_Layout_Need_Update = true;
            if (this.m_ViewBase != null) this.m_ViewBase.DoUpdateViewPorts();

            return true;
        }

        internal override void OnPropertyChanged(object sender, object oriSender, uint updateId, string reason)
        {
            // Changes coming from either grid or the major tick style affect the angle grid, so it
            // is marked for rebuild; the event is then forwarded with this axis as sender.
            if (sender == this.m_majorGrid || sender == this.m_minorGrid || sender == this.m_majorTickStyle)
            {
                temp_Angle_Grid_Need_Update = true;
            }
            base.OnPropertyChanged(this, oriSender, updateId, reason);
        }

        public void SetRange(double minimum, double maximum)
        {
            // Orders the bounds and widens an empty range by cdMinRange; for example SetRange(8,
            // 2) gives minimum 2 and maximum 8, and SetRange(3, 3) gives 3 to 3 + cdMinRange.
            double mi = minimum;
            double ma = maximum;
            
            if(minimum > maximum)
            {
                mi = maximum;
                ma = minimum;
            }
            if(mi == ma)
            {
                ma = mi + cdMinRange;
            }
            // Infinities are replaced with the finite double limits before the range is stored.
            if(Double.IsNegativeInfinity(mi))
                mi = double.MinValue;

            if(Double.IsPositiveInfinity(ma))
                ma = double.MaxValue;
            
            // An unchanged range returns early, so no RangeChanged event is raised.
            if(mi == this.m_dMinAmplitude && ma == this.m_dMaxAmplitude)
                return;

            // The minimum is written directly and only MaxAmplitude goes through its setter, so
            // the minimum-range check, division update, RangeChanged event and change notification
            // run once for both bounds.
            this.m_dMinAmplitude = mi;
            this.MaxAmplitude = ma;

        }

        private void OnTemplateApplied()
        {
            // Each series the view reports for this axis is told to refresh after a range, angle
            // or inner radius change.
            foreach (Arction.WinForms.Charting.SeriesPolar.SeriesBasePolar serie in this.m_View.GetAllSeries(this as AxisPolar))
            {
                serie.OnTemplateApplied();
            }
        }

        /// <summary>
        /// Raises RangeChanged only when the chart is active, range events are enabled and a
        /// handler is attached. A handler may set CancelRendering; its value comes back through the
        /// ref parameter, and the range setters then add 32768 to their change set.
        /// </summary>
        internal void RaiseRangeChanged(ref bool cancelRendering)
        {
            // Call RangeChanged event.
            if (ExtensionsClass.IsActive(this.m_chart, false) && this.m_bFireRangeEvents && this.m_ampAxisRangeChanged != null)
            {
                RangeChangedPolarEventArgs e = new RangeChangedPolarEventArgs();
                e.Axis = this;
                e.CancelRendering = cancelRendering;
                e.NewMax = this.m_dMaxAmplitude;
                e.NewMin = this.m_dMinAmplitude;
                this.m_ampAxisRangeChanged(this, e);
                cancelRendering = e.CancelRendering;
            }
        }

        private void SetMajorGrid(Arction.WinForms.Charting.Axes.GridOptionsRound value)
        {
            // Replacing the grid disposes the old instance and its cached grid draw data;
            // assigning the same instance keeps both.
            if (this.m_majorGrid != value)
            {
                if (this.m_majorGrid != null)
                    this.m_majorGrid.Dispose();
                ExtensionsClass.DisposeAndClear(temp_Major_Grid_dds);
                temp_Major_Grid_dds = null;
            }
            // The new grid is interpreted with this axis as parent; a null value also drops the
            // cached grid draw data.
            this.m_majorGrid = value;
            if (this.m_majorGrid != null)
                this.m_majorGrid.Interpret(this);
            else
            {
                // Free draw datas
                ExtensionsClass.DisposeAndClear(temp_Major_Grid_dds);
                temp_Major_Grid_dds = null;
            }
        }
        private void SetMinorGrid(Arction.WinForms.Charting.Axes.GridOptionsRound value)
        {
            // Same replacement rules as SetMajorGrid, applied to the minor grid and its cached
            // draw data.
            if (this.m_minorGrid != value)
            {
                if (this.m_minorGrid != null)
                    this.m_minorGrid.Dispose();
                ExtensionsClass.DisposeAndClear(temp_Minor_Grid_dds);
                temp_Minor_Grid_dds = null;
            }
            this.m_minorGrid = value;
            if (this.m_minorGrid != null)
                this.m_minorGrid.Interpret(this);
            else
            {
                // Free draw datas
                ExtensionsClass.DisposeAndClear(temp_Minor_Grid_dds);
                temp_Minor_Grid_dds = null;
            }
        }
        private void SetMajorTickStyle(Arction.WinForms.Charting.Axes.AxisTickStyleRound value)
        {
            // A replaced style is disposed; assigning the same instance keeps it.
            if (this.m_majorTickStyle != value)
            {
                if (this.m_majorTickStyle != null)
                    this.m_majorTickStyle.Dispose();
            }
            this.m_majorTickStyle = value;
            if (this.m_majorTickStyle != null)
                this.m_majorTickStyle.Interpret(this);
            // The major angular tick draw data is dropped every time, even for the same instance,
            // so ticks are rebuilt with the current style.
            ExtensionsClass.SafeDispose(this.temp_AngleAxisMaj_dd);
            temp_AngleAxisMaj_dd = null;
        }
        private void SetMinorTickStyle(Arction.WinForms.Charting.Axes.AxisTickStyleRound value)
        {
            // A replaced style is disposed together with temp_Diam_Text_dd, which is also dropped
            // when null is assigned.
            if (this.m_minorTickStyle != value)
            {
                if (this.m_minorTickStyle != null)
                    this.m_minorTickStyle.Dispose();
                ExtensionsClass.SafeDispose(this.temp_Diam_Text_dd);
                temp_Diam_Text_dd = null;
            }
            this.m_minorTickStyle = value;
            if (this.m_minorTickStyle != null)
                this.m_minorTickStyle.Interpret(this);
            else
            {
                // Free renderer datas
                ExtensionsClass.SafeDispose(this.temp_Diam_Text_dd);
                temp_Diam_Text_dd = null;
            }
        }

        public override void SetProperCursor()
        {
            // During a scroll drag the drag cursor is set only when scrolling is allowed, and the
            // cursor is left unchanged otherwise; every other state uses the base cursor logic.
            if (this.temp_Axis_Interaction_Status == AxisRoundBase.AxisInteractionStatus.Scrolling)
            {
                if (this.m_bAllowMouseScrolling)
                    this.SetChartCursor(this.m_cursorAxisDrag);
            }
            else
                base.SetProperCursor();
        }

        /// <summary>
        /// Returns true only on a real change, so UsePreviousAxisDiameter notifies only then; the
        /// view recomputes its viewports because the axis shares space with the previous axis.
        /// </summary>
        private bool SetUsePrevAxisDiam(bool value)
        {
            if (this.m_bUsePrevAxisDiam == value)
                return false;
            this.m_bUsePrevAxisDiam = value;
            if (this.m_ViewBase != null) this.m_ViewBase.DoUpdateViewPorts();
            return true;
        }

        /// <summary>
        /// Returns true only on a real change; ticks affect both the viewports and the angle grid,
        /// so both are updated.
        /// </summary>
        private bool SetAngularTicksVisible(bool value)
        {
            if (this.m_bAngularTicksVisible == value)
                return false;
            this.m_bAngularTicksVisible = value;
            if (this.m_ViewBase != null) this.m_ViewBase.DoUpdateViewPorts();
            temp_Angle_Grid_Need_Update = true;
            return true;
        }

        /// <summary>
        /// Returns true only on a real change; the label angle is part of the amplitude grid, which
        /// is marked for rebuild.
        /// </summary>
        private bool SetAmplitudeLabelsAngle(double value)
        {
            if (this.m_dAmplitudeLabelsAngle == value)
                return false;
            this.m_dAmplitudeLabelsAngle = value;
            temp_Amplitude_Grid_Need_Update = true;
            return true;
        }

        /// <summary>
        /// Raises SupplyCustomAmplitudeString when someone is subscribed; handlers write their
        /// string into args, which is left for the caller to read.
        /// </summary>
        protected void ValueToString(Arction.WinForms.Charting.Axes.SupplyCustomAmplitudeStringEventArgs args)
        {
            if (this.SupplyCustomAmplitudeString != null)
            {
                this.SupplyCustomAmplitudeString(this, args);
            }
        }
        /// <summary>
        /// After deserialization the non-serialized label list is null and the font exists only as
        /// its reference, so both are restored here.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            this.m_labelsFont = ExtensionsClass.GetFont(this.m_labelsFontRef);
            this.m_diamLabelsForBatchDraw = new List<Arction.RenderingDefinitions.BatchTextDrawItem>(); //label string, direction, angle in degrees, pos
        }

        #endregion
        #region Overridden Members.

        internal override bool Interpret(IChartNodeInt inNode)
        {
            // Returns true when this axis or any child style reports that it was unknown or
            // copied, or when the amplitude grid still needs rebuilding.
            bool isUnknownOrCopied = false;

            // Attaching to a different node, for example after the axis was copied, forces both
            // grids to rebuild and records the node as the polar view.
            if (this.m_View != inNode)
            {
                isUnknownOrCopied = true;
                temp_Amplitude_Grid_Need_Update = true;
                temp_Angle_Grid_Need_Update = true;

                this.m_View = inNode as Arction.WinForms.Charting.Views.ViewPolar.ViewPolarBase;
            }

            // The base result is combined below with each child's result by OR; every child is
            // interpreted with this axis as parent.
            isUnknownOrCopied = base.Interpret(inNode);

            // Major and minor division tick styles
            if (this.m_majorTickStyle != null)
                isUnknownOrCopied |= this.m_majorTickStyle.Interpret(this);
            if (this.m_minorTickStyle != null)
                isUnknownOrCopied |= this.m_minorTickStyle.Interpret(this);

            if (this.m_title != null)
                isUnknownOrCopied |= this.m_title.Interpret(this);

            if (this.m_units != null)
                isUnknownOrCopied |= this.m_units.Interpret(this);

            // Grid
            if (this.m_majorGrid != null)
                isUnknownOrCopied |= this.m_majorGrid.Interpret(this);
            if (this.m_minorGrid != null)
                isUnknownOrCopied |= this.m_minorGrid.Interpret(this);

            // Scale nib
            if (this.m_scaleNib != null)
                isUnknownOrCopied |= this.m_scaleNib.Interpret(this);

            // A pending amplitude grid update also counts as a change for the caller.
            return isUnknownOrCopied || temp_Amplitude_Grid_Need_Update;
        }

        /// <summary>
        /// Hit-tests the pointer, then runs the press, drag and release state machine. It returns
        /// true while a press or drag is handled, otherwise whether the interaction state differs
        /// from the previous state; a hidden axis returns false at once.
        /// </summary>
        internal override bool DoMouseTesting(
            UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType,
            fx_MouseEventType mouseEvent, bool ignoreExclusiveOverState,
            bool ignoreScrollAndScale, bool isCheckedExcludeSignaling)
        {
            if (!m_bVisible)
                return false;

            // The base test runs first with the exclusive-over check disabled; its result is not
            // used here.
            base.DoMouseTesting(e, eventType, mouseEvent, true, ignoreScrollAndScale, isCheckedExcludeSignaling);

            // The previous hover target is kept so a change of target requests a redraw of the
            // axis handles below.
            temp_mouseState_previous = m_mouseOverState;

            // Clear mouse state.
            m_mouseOverState = Axis_mouse_state.Outside;

            // Tests run in priority order: minimum scale handle, maximum scale handle, amplitude
            // axis line, angular axis circle. The first hit wins, and nothing is tested when
            // scroll and scale are ignored.
            if (!ignoreScrollAndScale)
            {
                // First test pos and neg scales before testing axis.
                if (m_bAllowMouseScaling && IsMouseInArea(amplitude_axis_scale_min_pos, e))	// Pos axis
                {
                    m_mouseOverState = Axis_mouse_state.AmplitudeScaleMin;
                }
                else if (m_bAllowMouseScaling && IsMouseInArea(amplitude_axis_scale_max_pos, e))	// Neg axis
                {
                    m_mouseOverState = Axis_mouse_state.AmplitudeScaleMax;
                }
                else if (m_bDiamAxisLineVisible && IsOverAmplitudeAxis(m_iMouseX, m_iMouseY))
                {
                    m_mouseOverState = Axis_mouse_state.AmplitudeAxis;
                }
                else if (m_bAngularAxisCircleVisible && IsOverAngleAxis(m_iMouseX, m_iMouseY))
                {
                    m_mouseOverState = Axis_mouse_state.AngleAxis;
                }

            }

            if (m_mouseOverState != Axis_mouse_state.Outside)
                HandleOver();
            else
                HandleNotOver();

            // Hovering over any part moves an idle axis to IdleOver.
            if (m_mouseOverState != Axis_mouse_state.Outside && m_interactionState == UserInteractiveObject.InteractionState.Idle)
                m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
            if (temp_mouseState_previous != m_mouseOverState)
                temp_Axis_UI_Handle_Need_Update = true;

            // Axis origin in window coordinates
            float originX = temp_Window_Origo.X;
            float originY = temp_Window_Origo.Y;

            // In Selecting state the press event (Intermediate) records the start geometry; the
            // first Moved event then switches to Drag.
            if (this.m_interactionState == UserInteractiveObject.InteractionState.Selecting)
            {
                // New mouse event.
                if (eventType == UserInteractiveDeviceEventType.Intermediate)
                {
                    // Mouse button pressed down
                    double dx = this.m_iDragStartX - originX, dy = originY - this.m_iDragStartY;
                    // Window y grows downward, so y is taken as origin minus pointer, making Atan2
                    // return a counterclockwise angle; normalising the vector does not change that
                    // angle.
                    double len = Math.Sqrt(dx * dx + dy * dy);
                    dx /= len;
                    dy /= len;
                    this.m_dDragStartAngle = Math.Atan2(dy, dx);
                    this.m_dOrigAngleAtDragStart = this.temp_Angle_Axis_Angle_Rad_orig;
                    // Start length derived by MathRoutines.ProjectLength from the pointer distance
                    // and its angle to the rendered amplitude axis; drag steps compare their own
                    // length against it.
                    this.m_dOrigVectorLen = MathRoutines.ProjectLength(len, this.m_dDragStartAngle - this.m_dAmplitudeAxisRenderedAngleRad);

                    // The hover target picks the interaction. Scroll and scale also need their
                    // allow flag and snapshot the range; rotation has no allow check here; a press
                    // elsewhere returns to IdleOver with no interaction.
                    switch (this.m_mouseOverState)
                    {
                        case Axis_mouse_state.AmplitudeAxis:
                            if (m_bAllowMouseScrolling)
                            {
                                temp_Axis_Interaction_Status = AxisRoundBase.AxisInteractionStatus.Scrolling;
                                this.m_dDragMinAmplitude = this.m_dMinAmplitude;
                                this.m_dDragMaxAmplitude = this.m_dMaxAmplitude;
                            }
                            break;
                        case Axis_mouse_state.AngleAxis:
                            temp_Axis_Interaction_Status = AxisRoundBase.AxisInteractionStatus.AngularAxisRotating;
                            break;
                        case Axis_mouse_state.AmplitudeScaleMin:
                            if (m_bAllowMouseScaling)
                            {
                                temp_Axis_Interaction_Status = AxisRoundBase.AxisInteractionStatus.Scaling_MinAmplitude;
                                this.m_dDragMinAmplitude = this.m_dMinAmplitude;
                                this.m_dDragMaxAmplitude = this.m_dMaxAmplitude;
                            }
                            break;
                        case Axis_mouse_state.AmplitudeScaleMax:
                            if (m_bAllowMouseScaling)
                            {
                                temp_Axis_Interaction_Status = AxisRoundBase.AxisInteractionStatus.Scaling_MaxAmplitude;
                                this.m_dDragMinAmplitude = this.m_dMinAmplitude;
                                this.m_dDragMaxAmplitude = this.m_dMaxAmplitude;
                            }
                            break;
                        default:
                            this.temp_Axis_Interaction_Status = AxisRoundBase.AxisInteractionStatus.None;
                            this.m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
                            break;
                    }

                    this.temp_Axis_UI_Handle_Need_Update = true;

                    // The press is consumed; the drag starts on the next Moved event.
                    return true;
                }
                if (eventType == UserInteractiveDeviceEventType.Moved)
                {
                    // Is moving.
                    this.m_interactionState = UserInteractiveObject.InteractionState.Drag;
                }
            }

            // Each drag step recomputes the pointer angle and length against the origin and turns
            // them into a rotation or amplitude offset relative to the press.
            if (this.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                double dx = this.m_iMouseX - originX, dy = originY - this.m_iMouseY;
                double len = Math.Sqrt(dx * dx + dy * dy);
                dx /= len;
                dy /= len;
                double angle = Math.Atan2(dy, dx);
                double angleDrag = angle - this.m_dDragStartAngle;
                // With a reversed angular axis a counterclockwise pointer move must lower the
                // angle, so the delta is negated.
                if (m_bReversed)
                    angleDrag = -angleDrag;
                double lenDrag = MathRoutines.ProjectLength(len, angle - this.m_dAmplitudeAxisRenderedAngleRad);
                // Pixel movement is converted to amplitude units. Example: moving 50 pixels toward
                // the centre with a 0 to 10 range and a viewport 500 pixels wide gives 50 * 10 /
                // 500 = 1.
                double amplitude = (this.m_dOrigVectorLen - lenDrag) * (this.m_dDragMaxAmplitude - this.m_dDragMinAmplitude) / this.seriesviewPort.Width;
                if (this.m_bAmplitudeReversed)
                    amplitude = -amplitude;
                // With snapping the offset is rounded to the nearest major division, e.g. 1.3 with
                // a division of 2 rounds to 2.
                if (m_bMouseDragSnapToDiv)
                    amplitude = Arction.WinForms.Charting.ChartTools.RoundToNearestInterval(amplitude, this.m_dMajorDivMagnitude);

                switch (this.temp_Axis_Interaction_Status)
                {
                    // Scrolling shifts both bounds by the same offset from the snapshot, so the
                    // range width stays the same; the minimum is written directly and the
                    // MaxAmplitude setter does the checking and notification.
                    case AxisRoundBase.AxisInteractionStatus.Scrolling:
                        if (m_bAllowMouseScrolling)
                        {
                            this.m_dMinAmplitude = this.m_dDragMinAmplitude + amplitude;
                            this.MaxAmplitude = this.m_dDragMaxAmplitude + amplitude;
                        }
                        break;
                    case AxisRoundBase.AxisInteractionStatus.AngularAxisRotating:
                        // The rotation is the start angle plus the drag angle; e.g. starting at 0
                        // rad and dragging a quarter turn counterclockwise sets AngleOrigin to 90
                        // degrees.
                        this.AngleOrigin = MathRoutines.RadiansAsDegrees(this.m_dOrigAngleAtDragStart + angleDrag);
                        break;
                    case AxisRoundBase.AxisInteractionStatus.Scaling_MinAmplitude:
                        // A reversed scale handle flips the offset again before it moves the
                        // minimum.
                        if (this.m_scaleNib.m_bReversed)
                            amplitude = -amplitude;
                        if (m_bAllowMouseScaling)
                            this.MinAmplitude = this.m_dDragMinAmplitude + amplitude;
                        break;
                    case AxisRoundBase.AxisInteractionStatus.Scaling_MaxAmplitude:
                        // A reversed scale handle flips the offset again before it moves the
                        // maximum.
                        if (this.m_scaleNib.m_bReversed)
                            amplitude = -amplitude;
                        if (m_bAllowMouseScaling)
                            this.MaxAmplitude = this.m_dDragMaxAmplitude + amplitude;
                        break;
                    default:
                        break;
                }

                this.temp_Axis_UI_Handle_Need_Update = true;

                return true;
            }
            // After a release the state stays Release while the pointer is still over the axis and
            // becomes Idle once it leaves.
            if (this.m_interactionState == UserInteractiveObject.InteractionState.Release)
            {
                // Check if still on top of object.
                if (this.m_mouseOverState == Axis_mouse_state.Outside)
                    this.m_interactionState = UserInteractiveObject.InteractionState.Idle;
            }
            else
            {
                // Any other state ends the current interaction and falls back to Idle when the
                // pointer is outside.
                this.temp_Axis_Interaction_Status = AxisRoundBase.AxisInteractionStatus.None;
                if (this.m_mouseOverState == Axis_mouse_state.Outside)
                    this.m_interactionState = UserInteractiveObject.InteractionState.Idle;
            }

            return this.m_interactionState != m_previousInteractionState;
        }
        #endregion

        #region Rendering
        /// <summary>
        /// Converts a value in chart to local 2d coordinate value.
        /// </summary>
        /// <param name="Point">The value in point for example.</param>
        /// <param name="UseDip">Indicates if value is transformed to Device Independent Pixels (DIP)</param>
        /// <returns>The converted coordinate value.</returns>
        /// <remarks>The axis's x-value represents the angle and y-value represets amplitude in degrees.</remarks>
        public override PointFloat ValueToCoord(IPointRound Point, bool UseDip = true)
        {
            // The explicit cast requires the point to implement IPointPolar; any other IPointRound
            // throws InvalidCastException.
            return ValueToCoord((IPointPolar)Point, UseDip);
        }

		/// <summary>
		/// Same conversion for a raw angle in degrees and an amplitude, computing the inner margin
		/// and scale from the current diameter and range on each call.
		/// </summary>
		public PointFloat ValueToCoordDouble(double angle, double amplitude, bool UseDip = true)
		{
			PointFloat point = new PointFloat();
			double radius = this.temp_Axis_Diameter / 2.0;
			float x, y;
			// percentage part
			double innerMargin = radius * this.m_innerCircleRadiusPercentage / 100.0;

			//the rest of the amplitude is evenly divided between the axes' values
			double amplitudeRatio = (radius - innerMargin) / (this.m_dMaxAmplitude - this.m_dMinAmplitude);

			ValueToCoord(angle, amplitude, innerMargin, amplitudeRatio, out x, out y, UseDip);
			point.X = x;
			point.Y = y;
			return point;
		}


		/// <summary>
		/// Example: diameter 200 gives radius 100; an inner circle of 20 percent gives inner margin
		/// 20; range 0 to 10 gives 8 pixels per unit.
		/// </summary>
		public PointFloat ValueToCoord(IPointPolar point, bool useDip = true)
		{
			PointFloat pointf = new PointFloat();
			double radius = this.temp_Axis_Diameter / 2.0;
			float x, y;
			// percentage part
			double innerMargin = radius * this.m_innerCircleRadiusPercentage / 100.0;

			//the rest of the amplitude is evenly divided between the axes' values
			double amplitudeRatio = (radius - innerMargin) / (this.m_dMaxAmplitude - this.m_dMinAmplitude);

			ValueToCoord(point.Angle, point.Amplitude, innerMargin, amplitudeRatio, out x, out y, useDip);
			pointf.X = x;
			pointf.Y = y;
			return pointf;
		}

		/// <summary>
		/// Gives the same inner margin and pixels per amplitude unit as the public converters, so a
		/// caller mapping many points can compute them once and pass them to the internal
		/// ValueToCoord.
		/// </summary>
		internal void GetConstants(out double innerMargin, out double amplitudeRatio)
        {
            // Local variables
            double radius = this.temp_Axis_Diameter / 2.0;

            // percentage part
            innerMargin = radius * this.m_innerCircleRadiusPercentage / 100.0;

            //the rest of the amplitude is evenly divided between the axes' values
            amplitudeRatio = (radius - innerMargin) / (this.m_dMaxAmplitude - this.m_dMinAmplitude);
        }

        /// <summary>
        /// Amplitude becomes a distance from the origin starting at the inner margin, and the angle
        /// in degrees is offset by the rendered angular axis angle. Example: inner margin 20, 8
        /// pixels per unit, minimum 0 and amplitude 5 give 60 pixels; at 90 degrees with rendered
        /// angle 0 the point lies 60 pixels above the origin.
        /// </summary>
        internal void ValueToCoord(double angle, double amplitude, double innerMargin, double amplitudeRatio, out float x, out float y, bool UseDip = true)
        {
            //Local variables
            double amplitudeLen;
            double angleRad;

            // When reversed the distance is measured from the maximum, so MaxAmplitude maps to the
            // inner margin; e.g. amplitude 10 of 0 to 10 gives 20 pixels.
            if (m_bAmplitudeReversed)
                amplitudeLen = innerMargin + ((m_dMaxAmplitude - amplitude) * amplitudeRatio);
            else
                amplitudeLen = innerMargin + ((amplitude - m_dMinAmplitude) * amplitudeRatio);

            // A reversed angular axis runs clockwise, so the angle is negated before the rendered
            // offset is added.
            if (m_bReversed)
                angleRad = -Arction.WinForms.Charting.Extensions.Extensions.DegToRad(angle) + this.m_dAngularAxisRenderedAngleRad;
            else
                angleRad = +Arction.WinForms.Charting.Extensions.Extensions.DegToRad(angle) + this.m_dAngularAxisRenderedAngleRad;
            // With DIP the window coordinate is divided by the DPI factors; otherwise the factors
            // are 1 and pixels are returned.
            PointFloat point = UseDip ? new PointFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor) : new PointFloat(1f,1f);

            x = (float)(this.temp_Window_Origo.X + (amplitudeLen * Math.Cos(angleRad))) / point.X;
            // y is subtracted because window y grows downward while the polar angle runs
            // counterclockwise.
            y = (float)(this.temp_Window_Origo.Y - (amplitudeLen * Math.Sin(angleRad))) / point.Y;
        }

        internal Arction.RenderingDefinitions.PointFloat PolarOriginToLocalCoord(double angleRad, double amplitude, bool useDip = false)
        {
            // Converts the radian angle to degrees for ValueToCoord and, unlike the public
            // converters, defaults to pixel output.
            return ExtensionsClass.ToRenderingPointFloat(ValueToCoord(new PointPolar(Arction.WinForms.Charting.Extensions.Extensions.RadToDeg(angleRad), amplitude, (IChartNode)null), useDip));
        }


        /// <summary>
        /// Converts a coordinate to value point.
        /// </summary>
        /// <param name="Coord">The value to convert.</param>
        /// <param name="UseDip">Indicates if value is transformed to Device Independent Pixels (DIP)</param>
        /// <returns>The converted point.</returns>
        /// <remarks>The axis's x-value represents the angle and y-value represets amplitude in degrees.</remarks>
        public PointPolar CoordToValue(PointFloat Coord, bool UseDip = true)
        {
            // Without a chart there are no DPI factors, so a point with NaN angle and amplitude is
            // returned.
            if (this.m_chart == null)
                return new PointPolar(double.NaN, double.NaN, (IChartNode)null);
            PointPolar cVal = new PointPolar();

            double angle, amplitude;
            // Uses half the current axis diameter as the radius; the angle comes back in radians.
            this.CoordToPolar(Coord.X, Coord.Y, this.temp_Axis_Diameter / 2.0, out angle, out amplitude, UseDip);
            cVal.AngleRad = angle;
            cVal.Amplitude = amplitude;

            return cVal;
        }
		/// <summary>
		/// Returns the angle in degrees, unlike the PointFloat overload, which stores radians.
		/// </summary>
		public void CoordToValue(int x, int y, out double angle,out double amplitude, bool UseDip = true)
		{
			double angleRad;
			this.CoordToPolar(x, y, this.temp_Axis_Diameter / 2.0, out angleRad, out amplitude, UseDip);
			angle = MathRoutines.RadiansAsDegrees(angleRad);
		}
		/// <summary>
		/// Inverse of ValueToCoord: the distance from the origin gives the amplitude and Atan2
		/// gives the angle relative to the rendered angular axis. It reads m_chart for the DPI
		/// factors when useDip is true.
		/// </summary>
		internal void CoordToPolar(double x, double y, double radius, out double angleRad, out double amplitude, bool useDip = true)
        {
            PointFloat point;

            point = useDip ? new PointFloat(this.m_chart.DpiXFactor, this.m_chart.DpiYFactor) : new PointFloat(1f, 1f);

            //Local variables
            double distX = x * (double)(point.X) - this.temp_Window_Origo.X;
            // As in ValueToCoord, y is measured upward from the origin so Atan2 returns a
            // counterclockwise angle.
            double distY = this.temp_Window_Origo.Y - y * (double)(point.Y);
            double distLen = Math.Sqrt(distX * distX + distY * distY);
            distX /= distLen;
            distY /= distLen;

            // angle method
            angleRad = Math.Atan2(distY, distX);
            if (m_bReversed)
                angleRad = (-angleRad) + this.m_dAngularAxisRenderedAngleRad;
            else
                angleRad = angleRad - this.m_dAngularAxisRenderedAngleRad;
            // Angles outside 0 to 2π are wrapped into that range; e.g. -0.5 becomes ((-0.5 % 2π) +
            // 2π) % 2π ≈ 5.783.
            if (angleRad < 0.0 || angleRad > 6.283185307179586)
            {
                double twoPi = 6.283185307179586;
                angleRad = ((angleRad % twoPi) + twoPi) % twoPi;
            }

            // amplitude method
            // percentage part
            double innerMargin = radius * this.m_innerCircleRadiusPercentage / 100.0;

            //the rest of the amplitude
            double amplitudeLen = radius - innerMargin;

            // Reverses the amplitude scaling. With inner margin 20, radius 100 and range 0 to 10,
            // a distance of 60 gives 0 + (60 - 20) * 10 / 80 = 5, or 10 - 5 = 5 when reversed.
            if (m_bAmplitudeReversed)
                amplitude = this.m_dMaxAmplitude - ((distLen - innerMargin) * (this.m_dMaxAmplitude - this.m_dMinAmplitude) / amplitudeLen);
            else
                amplitude = this.m_dMinAmplitude + ((distLen - innerMargin) * (this.m_dMaxAmplitude - this.m_dMinAmplitude) / amplitudeLen);
        }

        public override string ToString()
        {
            // The axis has no text form; an empty string is returned.
            return "";
        }

        /// <summary>
        /// Returns amplitude axis position mainly used for positioning series titles.
        /// </summary>
        /// <param name="title">The title to position.</param>
        /// <returns>The local point representing the 2d coordinate value of the title's offset.</returns>
        internal override Arction.RenderingDefinitions.PointFloat CoordForAxisTitles(Arction.WinForms.Charting.Titles.BorderedFilledTitle title)
        {
            // The title offset gives the angle in radians in X and the amplitude in Y.
            double angleRad = title.EvalOffset.X;
            // Titles of sectors are placed relative to the sector's begin angle.
            if (title.Owner is Arction.WinForms.Charting.SeriesPolar.Sector)
            {
                Arction.WinForms.Charting.SeriesPolar.Sector s = (Arction.WinForms.Charting.SeriesPolar.Sector)title.Owner;
                angleRad += s.m_dBeginAngle;
            }

            Arction.RenderingDefinitions.PointFloat p2 = ExtensionsClass.ToRenderingPoint(ValueToCoord(new PointPolar(Arction.WinForms.Charting.Extensions.Extensions.RadToDeg(angleRad), title.EvalOffset.Y, (IChartNode)null), false));
            // The shear distances shift the converted pixel point, and sector titles add their own
            // point offset after that.
            p2.X += title.ShearDist;
            p2.Y += title.ShearDistY;
            if (title.Owner is Arction.WinForms.Charting.SeriesPolar.Sector)
            {
                Arction.WinForms.Charting.SeriesPolar.Sector s = (Arction.WinForms.Charting.SeriesPolar.Sector)title.Owner;
                p2.X += s.m_title.m_pointOffset.X;
                p2.Y += s.m_title.m_pointOffset.Y;
            }
            return p2;
        }

        internal override AxisRoundBase.TickInfo CollectTemporaryAxisInfo()
        {
            AxisRoundBase.TickInfo a = new AxisRoundBase.TickInfo();
            // The tick description follows the major tick style; without one it falls back to
            // width 1, color 0 and length 5.
            a.Visible = m_bAngularTicksVisible;
            a.LineWidth = m_majorTickStyle != null ? m_majorTickStyle.TickMarkWidth : 1;
            a.LineColor = m_majorTickStyle != null ? m_majorTickStyle.temp_Color.ToArgb() : 0;
            a.LineLength = m_majorTickStyle != null ? m_majorTickStyle.m_iLineLength : 5;
            // Percentage of the radius divided by 200 gives a fraction of the diameter; e.g. 20
            // percent gives 0.1.
            a.InnerRadiusRatio = m_innerCircleRadiusPercentage / 200.0f;
            a.Draw = true;
            a.TickAlignment = Alignment.Near; // Ticks are only drawn outwards from axis area.
            return a;
        }

        internal override int GetMajorTickLength()
        {
            // Without a major tick style the tick length is 0.
            if (m_majorTickStyle != null)
                return m_majorTickStyle.m_iLineLength;
            else
                return 0;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Offset from radius margin to inner margin.
        /// </summary>
        [System.ComponentModel.Description("Inner margin between this and the next axis.")]
        [System.ComponentModel.DefaultValue(5)]
        public int MarginInner
        {
            get { return this.m_iMarginInner; }
            set
            {
                // Notifies only when SetMarginInner reports a real change.
                if (this.SetMarginInner(value))
                    this.OnPropertyChanged(this, this, 1024u, null);
            }
        }
        /// <summary>
        /// Enable scrolling axis (user).
        /// </summary>
        [System.ComponentModel.Description("Allow axis scrolling by user.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AllowScrolling
        {
            get { return this.m_bAllowMouseScrolling; }
            set
            {
                // Always notifies, even when the value is unchanged.
                this.m_bAllowMouseScrolling = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        [System.ComponentModel.Description("Angular axis is reversed.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AngularReversed
        {
            get { return this.m_bReversed; }
            set
            {
                // Only the flag is stored; the rendered angles are not re-derived here.
                this.m_bReversed = value;
                this.OnPropertyChanged(this, this, 1024u, null);
            }
        }

        [System.ComponentModel.Description("Amplitude axis is reversed.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool AmplitudeReversed
        {
            get { return this.m_bAmplitudeReversed; }
            set
            {
                // Only the flag is stored; ValueToCoord and CoordToPolar read it on every
                // conversion.
                this.m_bAmplitudeReversed = value;
                this.OnPropertyChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Minimum yaxis value.
        /// </summary>
        [System.ComponentModel.Description("Minimum axis value.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double MinAmplitude
        {
            get { return this.m_dMinAmplitude; }
            set
            {
                // The minimum is capped so at least cdMinRange remains below the maximum; e.g.
                // with maximum 10, a value of 12 gives 10 - cdMinRange.
                if (value <= this.m_dMaxAmplitude - this.cdMinRange)
                    this.m_dMinAmplitude = value;
                else
                    this.m_dMinAmplitude = this.m_dMaxAmplitude - this.cdMinRange;

                // Keeping the count recomputes the division size, e.g. range 0 to 10 with 5
                // divisions gives 2; otherwise the count is recomputed and truncated, e.g. range
                // 10 with size 3 gives 3.
                if (this.m_bKeepDivCount)
                    this.m_dMajorDivMagnitude = (this.m_dMaxAmplitude - this.m_dMinAmplitude) / this.m_iGridDivCount;
                else
                    this.m_iGridDivCount = (int)((this.m_dMaxAmplitude - this.m_dMinAmplitude) / this.m_dMajorDivMagnitude);

                // RangeChanged fires before the series are notified, and a cancel request from a
                // handler is added to the change set.
                bool cancelRendering = false;
                this.RaiseRangeChanged(ref cancelRendering);
                uint _changeSet = 1024u;
                if (cancelRendering)
                    _changeSet |= 32768u;
                this.OnTemplateApplied();

                OnPropertyChanged(this, this, _changeSet, "");
            }
        }

        [System.ComponentModel.Description("Inner circle radius as percentage of full circle.")]
        [System.ComponentModel.DefaultValue(0)]

        public int InnerCircleRadiusPercentage
        {
            get { return m_innerCircleRadiusPercentage; }
            set
            {
                // Clamped to 0 through 100, so -5 becomes 0 and 150 becomes 100.
                int clamped = 0 <= value ? value : 0;
                clamped = 100 < clamped ? 100 : clamped;

                m_innerCircleRadiusPercentage = clamped;
                this.OnTemplateApplied();
                this.OnPropertyChanged(this, this, 1024u, "");

            }
        }

        [System.ComponentModel.Description("Maximum axis value.")]
        [System.ComponentModel.DefaultValue(typeof(double), "10")]
        public double MaxAmplitude
        {
            get { return this.m_dMaxAmplitude; }
            set
            {
                // The maximum is kept at least cdMinRange above the minimum; e.g. with minimum 0,
                // a value of -4 gives 0 + cdMinRange.
                if (value >= this.m_dMinAmplitude + this.cdMinRange)
                    this.m_dMaxAmplitude = value;
                else
                    this.m_dMaxAmplitude = this.m_dMinAmplitude + this.cdMinRange;

                // Same division update as MinAmplitude, so the count or size stays in step with
                // the new range.
                if (this.m_bKeepDivCount)
                    this.m_dMajorDivMagnitude = (this.m_dMaxAmplitude - this.m_dMinAmplitude) / this.m_iGridDivCount;
                else
                    this.m_iGridDivCount = (int)((this.m_dMaxAmplitude - this.m_dMinAmplitude) / this.m_dMajorDivMagnitude);

                // RangeChanged fires before the series are notified, and a cancel request from a
                // handler is added to the change set.
                bool cancelRendering = false;
                this.RaiseRangeChanged(ref cancelRendering);
                uint _changeSet = 1024u;
                if (cancelRendering)
                    _changeSet |= 32768u;
                this.OnTemplateApplied();

                OnPropertyChanged(this, this, _changeSet, "");
            }
        }

        /// <summary>
        /// Defines major division tick style.
        /// </summary>
        [System.ComponentModel.Description("Major division ticks style.")]
        public Arction.WinForms.Charting.Axes.AxisTickStyleRound MajorDivTickStyle
        {
            get { return this.m_majorTickStyle; }
            set
            {
                // SetMajorTickStyle disposes a replaced style and drops the cached tick draw data.
                this.SetMajorTickStyle(value);
                this.OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Defines minor division tick style.
        /// </summary>
        [System.ComponentModel.Description("Minor division ticks style.")]
        public Arction.WinForms.Charting.Axes.AxisTickStyleRound MinorDivTickStyle
        {
            get { return this.m_minorTickStyle; }
            set
            {
                // SetMinorTickStyle disposes a replaced style and drops its cached text draw data.
                this.SetMinorTickStyle(value);
                this.OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Division count between major tick.
        /// </summary>
        [System.ComponentModel.Description("Minor division count.")]
        [System.ComponentModel.DefaultValue(5)]
        public int MinorDivCount
        {
            get { return this.m_iMinorDivCount; }
            set
            {
                // Zero or negative counts are ignored without notification.
                if (value > 0)
                {
                    this.m_iMinorDivCount = value;
                    this.OnPropertyChanged(this, this, 1024u, "");
                }
            }
        }

        /// <summary>
        /// Units per division (ticks).
        /// </summary>
        [System.ComponentModel.Description("Major tick interval (units / div).")]
        [System.ComponentModel.DefaultValue(typeof(double), "1")]
        public double MajorDiv
        {
            get { return this.m_dMajorDivMagnitude; }
            set
            {
                // Non-positive sizes are replaced with 0.0001.
                if (value <= 0)
                    value = 0.0001;
                double oldMajorDivMagnitude = this.m_dMajorDivMagnitude;
                this.m_dMajorDivMagnitude = value;
                if (this.m_bKeepDivCount)
                {
                    // Keeping the count scales both bounds by new size over old size; e.g. old 2,
                    // new 4 and range 0 to 10 give 0 to 20, and the MinAmplitude setter then
                    // recomputes the size as 20 / 5 = 4 and raises the events once.
                    this.m_dMaxAmplitude = (this.m_dMajorDivMagnitude / oldMajorDivMagnitude) * this.m_dMaxAmplitude;
                    this.MinAmplitude = (this.m_dMajorDivMagnitude / oldMajorDivMagnitude) * this.m_dMinAmplitude;
                }
                else
                {
                    // Otherwise the range is kept and the count is recomputed and truncated, e.g.
                    // range 10 with size 4 gives 2.
                    this.m_iGridDivCount = (int)((this.m_dMaxAmplitude - this.m_dMinAmplitude) / this.m_dMajorDivMagnitude);
                    this.OnPropertyChanged(this, this, 1024u, "");
                }
            }
        }

        /// <summary>
        /// Division count between minimum and maximum values.
        /// </summary>
        [System.ComponentModel.Description("Major division count.")]
        [System.ComponentModel.DefaultValue(5)]
        public int MajorDivCount
        {
            get { return this.m_iGridDivCount; }
            set
            {
                // Zero or negative counts are ignored; otherwise the size follows, e.g. range 10
                // with 4 divisions gives 2.5.
                if (value > 0)
                {
                    this.m_iGridDivCount = value;
                    this.m_dMajorDivMagnitude = (this.m_dMaxAmplitude - this.m_dMinAmplitude) / value;
                    this.OnPropertyChanged(this, this, 1024u, "");
                }
            }
        }

        /// <summary>
        /// Offset of angular axis start position from default position.
        /// 0 gets same angle as axis (add 90 to get right).
        /// </summary>
        [System.ComponentModel.Description("Axis' angle offset from original estimate.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double AngleOrigin
        {
            get
            {
                return this.m_dAngleOriginUI;
            }
            set
            {
                m_dAngleOriginUI = value;
                this.temp_Angle_Axis_Angle_Rad_orig = MathRoutines.DegreesAsRadians(value);
                // One full turn is added or subtracted when outside plus or minus 2π, so 450
                // degrees becomes about 1.571 rad; the stored degree value is not changed.
                if (this.temp_Angle_Axis_Angle_Rad_orig < -Math.PI * 2.0)
                    this.temp_Angle_Axis_Angle_Rad_orig += Math.PI * 2.0;
                else if (this.temp_Angle_Axis_Angle_Rad_orig > Math.PI * 2.0)
                    this.temp_Angle_Axis_Angle_Rad_orig -= Math.PI * 2.0;

                this.OnTemplateApplied();
                // Series are notified first, then both rendered angles are re-derived from the new
                // origin.
                this.UpdateAngleOrigin();
                this.OnPropertyChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Offset of amplitude (diameter) axis start position from default position.
        /// 0 gets same angle as angle axis (+90 to get right).
        /// </summary>
        [System.ComponentModel.Description("Amplitude axis angle.")]
        [System.ComponentModel.DefaultValue(typeof(double), "0")]
        public double AmplitudeAxisAngle
        {
            get
            {
                return this.m_dAmplitudeAxisDeltaAngleUI;
            }
            set
            {
                m_dAmplitudeAxisDeltaAngleUI = value;
                this.temp_Amplitude_Axis_Angle_Rad_orig = MathRoutines.DegreesAsRadians(value);
                // Folded by one turn like AngleOrigin, e.g. -405 degrees becomes about -0.785 rad.
                if (this.temp_Amplitude_Axis_Angle_Rad_orig < -Math.PI * 2.0)
                    this.temp_Amplitude_Axis_Angle_Rad_orig += Math.PI * 2.0;
                else if (this.temp_Amplitude_Axis_Angle_Rad_orig > Math.PI * 2.0)
                    this.temp_Amplitude_Axis_Angle_Rad_orig -= Math.PI * 2.0;

                this.OnTemplateApplied();
                // Series are notified first, then both rendered angles are re-derived from the new
                // offset.
                this.UpdateAngleOrigin();
                this.OnPropertyChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Gets or sets amplitude axis's angle to origal (other axis) or same as angle axis.
        /// </summary>
        [System.ComponentModel.Description("Amplitude axis angle type")]
        [System.ComponentModel.DefaultValue(typeof(AxisAngleType), "Relative")]
        public AxisAngleType AmplitudeAxisAngleType
        {
            get
            {
                return this.m_eAmplitudeAxisAngleType;
            }
            set
            {
                // Changing the type only re-derives the amplitude axis angle through
                // UpdateAngleOrigin.
                m_eAmplitudeAxisAngleType = value;
                this.UpdateAngleOrigin();
                this.OnPropertyChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Grid at major divisions.
        /// </summary>
        [System.ComponentModel.Description("Grid at major divisions.")]
        public Arction.WinForms.Charting.Axes.GridOptionsRound MajorGrid
        {
            get
            {
                return this.m_majorGrid;
            }
            set
            {
                // SetMajorGrid disposes a replaced grid and interprets the new one with this axis
                // as parent.
                this.SetMajorGrid(value);
                this.OnPropertyChanged(this, this, 1024u, "");
            }
        }
        /// <summary>
        /// Grid at minor divisions.
        /// </summary>
        [System.ComponentModel.Description("Grid at minor divisions.")]
        public Arction.WinForms.Charting.Axes.GridOptionsRound MinorGrid
        {
            get
            {
                return this.m_minorGrid;
            }
            set
            {
                // SetMinorGrid disposes a replaced grid and interprets the new one with this axis
                // as parent.
                this.SetMinorGrid(value);
                this.OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Defines visibility of amplitude axis (diameter axis).
        /// </summary>
        [System.ComponentModel.Description("Show amplitude axis.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AmplitudeAxisLineVisible
        {
            get
            {
                return this.m_bDiamAxisLineVisible;
            }
            set
            {
                // Besides drawing, this flag decides whether DoMouseTesting can hit the amplitude
                // axis line.
                this.m_bDiamAxisLineVisible = value;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Visibility of amplitude labels.
        /// </summary>
        [System.ComponentModel.Description("Amplitude labels visible.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AmplitudeLabelsVisible
        {
            get
            {
                return this.m_bAmplitudeLabelsVisible;
            }
            set
            {
                // Always notifies, even when the value is unchanged.
                this.m_bAmplitudeLabelsVisible = value;
                this.OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Enable axis scrolling or scaling snaps to divisions.
        /// </summary>
        [System.ComponentModel.Description("Enable axis scrolling or scaling snaps to divisions.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool DragSnapToDiv
        {
            get { return this.m_bMouseDragSnapToDiv; }
            set
            {
                // Snapping and keeping the division count exclude each other: enabling snapping
                // turns off KeepDivCountOnRangeChange, whose setter only changes DragSnapToDiv
                // when set to true, so the calls do not recurse.
                this.m_bMouseDragSnapToDiv = value;
                if (this.m_bMouseDragSnapToDiv)
                    this.KeepDivCountOnRangeChange = false;
                this.OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Keeps division count instead of division magnitude, when axis min or max is changed.
        /// </summary>
        [System.ComponentModel.Description("Keeps division count instead of division magnitude, when axis min or max is changed.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool KeepDivCountOnRangeChange
        {
            get { return this.m_bKeepDivCount; }
            set
            {
                // Enabling this turns snapping off; disabling it leaves snapping as it is.
                this.m_bKeepDivCount = value;
                if (this.m_bKeepDivCount)
                    this.DragSnapToDiv = false;
                this.OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// When true the axis shares its diameter with the previous axis; changes go through
        /// SetUsePrevAxisDiam so the viewports are recomputed.
        /// </summary>
        private bool m_bUsePrevAxisDiam;

        /// <summary>
        /// Defines if the axis shares the same space with the previous axis.
        /// </summary>
        [System.ComponentModel.Description("Defines if the axis shares the same space with the previous axis.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool UsePreviousAxisDiameter
        {
            get { return m_bUsePrevAxisDiam; }
            set
            {
                if (SetUsePrevAxisDiam(value))
                    OnPropertyChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Copied into TickInfo.Visible by CollectTemporaryAxisInfo; changes go through
        /// SetAngularTicksVisible.
        /// </summary>
        protected bool m_bAngularTicksVisible = true;

        /// <summary>
        /// Defines if the angular axis ticks are shown or not.
        /// </summary>
        [System.ComponentModel.Description("Defines if the angular axis ticks are shown or not.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AngularTicksVisible
        {
            get { return m_bAngularTicksVisible; }
            set
            {
                if (SetAngularTicksVisible(value))
                    OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Offset of the axis labels angle.
        /// </summary>
        [System.ComponentModel.Description("Offset of the axis labels angle.")]
        [System.ComponentModel.DefaultValue(0)]
        public double AmplitudeLabelsAngle
        {
            get { return m_dAmplitudeLabelsAngle; }
            set
            {
                // Notifies only when SetAmplitudeLabelsAngle reports a real change.
                if (SetAmplitudeLabelsAngle(value))
                {
                    OnPropertyChanged(this, this, 0u, "");
                }
            }
        }

        #region Events
        /// <summary>
        /// Event occurs when amplitude (diameter) range (min or max)
        /// has changed.
        /// </summary>
        [System.ComponentModel.Description("Range has changed.")]
        public event Arction.WinForms.Charting.Axes.AxisPolarBase.RangeChangedEventHandler RangeChanged
        {
            add
            {
                // Lock-free add: the combined delegate is stored only if the field still holds the
                // value read, and the loop retries when another thread changed it in between.
                RangeChangedEventHandler _prev, _new;
                do
                {
                    _prev = this.m_ampAxisRangeChanged;
                    _new = (RangeChangedEventHandler)System.Delegate.Combine(_prev, value);
                } while (_prev != System.Threading.Interlocked.CompareExchange(ref this.m_ampAxisRangeChanged, _new, _prev));
            }
            remove
            {
                // Lock-free remove with the same retry rule as add; removing a handler that is not
                // attached leaves the delegate unchanged.
                RangeChangedEventHandler _prev, _new;
                do
                {
                    _prev = this.m_ampAxisRangeChanged;
                    _new = (RangeChangedEventHandler)System.Delegate.Remove(_prev, value);
                } while (_prev != System.Threading.Interlocked.CompareExchange(ref this.m_ampAxisRangeChanged, _new, _prev));
            }
        }

        /// <summary>
        /// Event to format the amplitude value as a string.
        /// </summary>
        [System.ComponentModel.Description("Event to format amplitude as a custom string.")]
        public event Arction.WinForms.Charting.Axes.AxisPolarBase.SupplyCustomAmplitudeStringEventHandler SupplyCustomAmplitudeString;

        #endregion

        #endregion
    }

}
