/*
 * A serializable event marker for a polar view, positioned by an angle in degrees and an
 * amplitude, and tied to one polar axis by its index in the owner's axis list. The constructor,
 * the AngleValue setter and the drag code keep a degree copy (m_dAngleUI) and a radian copy
 * (m_dAngle) in step. Only the degree copy is serialized, so the radian one is rebuilt once
 * deserialization completes. Dragging turns the mouse point, optionally snapped to a series, into
 * angle and amplitude through the assigned axis, then calls _CommandsSignalChanged, which reaches
 * EmitPositionChanged and raises PositionChanged. _EvalBindings reconnects the stored axis index
 * to an axis object.
 */
namespace Arction.WinForms.Charting.EventMarkers
{
    using System;
    using System.ComponentModel;
    using Arction.RenderingDefinitions;
    using Arction.WinForms.Charting.Axes;
    using Arction.WinForms.Charting.Titles;
    using Arction.WinForms.Charting.Views.ViewPolar;

    /// <summary>
    /// Polar axis event marker class.
    /// </summary>
    [Serializable]
    [Description("Polar axis event marker class.")]
    public class PolarEventMarker : RoundEventMarkerBase
    {
        #region --- Delegates --- 

        /// <summary>
        /// Delegate for event OnPositionChanged.
        /// </summary>
        [Description("Delegate for event OnPositionChanged.")]
        public delegate void PositionChangedEventHandler(object sender, PolarPositionChangedEventArgs e);

        #endregion

        #region --- Variables ---

        /// <summary>
        /// Angle in radians, as used by the axis conversion; not serialized, and rebuilt from
        /// m_dAngleUI after deserialization.
        /// </summary>
        [NonSerialized()]
        internal double m_dAngle = 0;

        /// <summary>
        /// Index into the owner's m_listAxesPolar; -1 means no axis, and _EvalBindings uses it to
        /// restore m_axis.
        /// </summary>
        internal int m_iAssignPolarAxisIndex = 0;

        /// <summary>
        /// Angle in degrees as exposed by AngleValue and reported in PositionChanged; the
        /// serialized source of m_dAngle.
        /// </summary>
        private double m_dAngleUI = 0;
        internal double m_dAmplitude = 0;

        /// <summary>
        /// Backing delegate of PositionChanged; not serialized, so subscribers are not kept across
        /// serialization.
        /// </summary>
        [NonSerialized()]
        private PositionChangedEventHandler m_onPositionChangedEvent = null;

        #endregion

        #region --- Constructors & initialization ---
        /// <summary>
        /// IndexOf yields -1 when the axis is not in the owner's list, which later leaves the
        /// marker with no axis. The angle arrives in degrees: angleValue 90 stores m_dAngleUI 90
        /// and m_dAngle about 1.5708.
        /// </summary>
        public PolarEventMarker(ViewPolar owner, AxisPolar axis, PointShapeStyle symbol, double angleValue, double amplitude, EventMarkerTitle label, PointInt offset)
            : base(owner)
        {
            this.m_axis = axis;
            if (axis != null && owner != null)
            {
              m_iAssignPolarAxisIndex =   owner.m_listAxesPolar.IndexOf(axis);
            }
            Construct();
            m_dAngle = MathRoutines.DegreesAsRadians(angleValue);
            m_dAngleUI = angleValue;
            m_dAmplitude = amplitude;

            SetLabel(label);
            SetSymbol(symbol);

            m_offset.m_iX = offset.X;
            m_offset.m_iY = offset.Y;
        }

        /// <summary>
        /// Creates a marker with no owner or axis; angle, amplitude and axis index stay 0.
        /// </summary>
        public PolarEventMarker()
            : base(null)
        {
            Construct();
        }
        private void Construct()
        {
            m_bVisible = true;
        }

        /// <summary>
        /// m_dAngle is not serialized and would read 0 after loading, so it is recomputed from the
        /// stored degrees.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void RestoreAngleAfterDeserialization(System.Runtime.Serialization.StreamingContext context)
        {
            m_dAngle = MathRoutines.DegreesAsRadians(m_dAngleUI);
        }
        #endregion
        /// <summary>
        /// Rebinding applies only to non-3D views with at least one polar axis. An index past the
        /// end falls back to 0 (index 3 with two axes binds the first axis), and -1 clears the
        /// axis.
        /// </summary>
        internal override bool _EvalBindings(IChartNodeInt root)
        {
            bool ret = base._EvalBindings(root);

            if (m_ownerViewInt.IsView3D() == false && 0 < m_ownerViewInt.m_viewPolar.m_listAxesPolar.Count)
            {
                if (m_ownerViewInt.m_viewPolar.m_listAxesPolar.Count <= m_iAssignPolarAxisIndex)
                {
                    m_iAssignPolarAxisIndex = 0;
                }
                m_axis = m_iAssignPolarAxisIndex == -1 ? null : m_ownerViewInt.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
            }

            return ret;
        }

        #region --- Methods ---

        // Drag and drop related APIs
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            // Without an axis there is no way to convert screen coordinates to polar values, so
            // the drag is ignored.
            if (m_axis == null)
            {
                return;
            }

           
            // Any exception in the update is swallowed; the angle and amplitude then keep their
            // previous values, though an axis switch made by snapping may already have happened.
            try
            {
                // The raw point is the mouse position shifted by the stored m_mouseXPosition and
                // m_mouseYPosition offsets; snapping replaces it.
                PointFloat pointFloat = new PointFloat(x + m_mouseXPosition, y + m_mouseYPosition);

             
                if(SnapToClosestPoint != MarkerSnapToType.None)
                {
                    if (SnapToClosestPoint == MarkerSnapToType.All)
                    {
                        
                        // In All mode the view searches every series; the marker adopts the axis
                        // of the series found, then the search runs again through that axis before
                        // conversion.
                        m_axis.m_ViewBase.SnapPointSearch(new PointFloat(x, y), ref pointFloat);
                        // Update form axis.
                        this.m_iAssignPolarAxisIndex = (int)m_axis.m_ViewBase.seriesFound.m_iAssignPolarAxisIndex;
                        this.m_axis = m_axis.m_ViewBase.seriesFound.m_axis;

                        m_axis.m_ViewBase.SnapPointSearch(new PointFloat(x, y), ref pointFloat);
                    }
                    else
                    {
                        // In Selected mode snapping happens only while the weakly held snap series
                        // is still alive and allows snapping; the point is projected onto that
                        // series' curve.
                        SeriesRound.SeriesBaseRound snapSeries = this.SnapSeries;
                        if (snapSeries != null && snapSeries.AllowMarkerSnapping)
                        {
                            // Update form axis.
                            this.m_iAssignPolarAxisIndex = (int)snapSeries.m_iAssignPolarAxisIndex;
                            this.m_axis = snapSeries.m_axis;
                            double distance;
                            pointFloat = m_axis.m_ViewBase.GetScreenPosOnSeriesCurve(new PointFloat(x, y), snapSeries, out distance);
                        }
                    }
                }

               
                double angleValue;
                double amplitude;
                // Yields the angle in radians and the amplitude for the (possibly snapped) screen
                // point on the current axis.
                this.m_axis.ScreenPositionToAxisValuePolar((float)pointFloat.X, (float)pointFloat.Y, m_axis.m_fMaxAmplitude / 2, out angleValue, out amplitude, false);
                // Only a real change updates both angle copies and signals, so small mouse moves
                // that map to the same values cause no re-render or event.
                if(m_dAngle != angleValue || m_dAmplitude != amplitude)
                {
                    m_dAngle = angleValue;
                    m_dAngleUI = Arction.WinForms.Charting.Extensions.Extensions.RadToDeg(m_dAngle);
                    m_dAmplitude = amplitude;
                    _CommandsSignalChanged(true);
                }
               
            }
            catch
            {
                // eat
            }
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Reports the angle in degrees, not radians. With no subscriber it returns false;
        /// otherwise the handler's CancelRendering is returned, which makes _CommandsSignalChanged
        /// add the interaction flag.
        /// </summary>
        protected override bool EmitPositionChanged()
        {
            if (m_onPositionChangedEvent != null)
            {
                PolarPositionChangedEventArgs args = new PolarPositionChangedEventArgs()
                {
                    CancelRendering = false,
                    Marker = this,
                    NewPosition = new PointPolar(m_dAngleUI, m_dAmplitude, (IChartNode)null)
                };
                m_onPositionChangedEvent(this, args);
                return args.CancelRendering;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the value actually changes, so the CenterClipping setter calls
        /// _Modified only then.
        /// </summary>
        internal bool _InternalCenterClipping(CenterClipping value)
        {
            if (m_CenterClipping != value)
            {
                m_CenterClipping = value;
                return true;
            }
            return false;
        }
        #endregion

        #region --- Properties ---

        /// <summary>
        /// Index of polar axis assigned to this series.
        /// </summary>

        [Description("Index of polar axis assigned to this series.")]
        [DefaultValue(0)]
        public int AssignPolarAxisIndex
        {
            // With an owner and an axis, the index is recomputed from the axis's current place in
            // the list and may differ from the stored field.
            get
            {
                if (this.m_ownerView != null)
                {
                    ViewPolar owner = (ViewPolar)this.m_ownerView;
                    if(m_axis != null && owner != null)
                    {
                        AxisPolar axis = this.m_axis;
                        return owner.m_listAxesPolar.IndexOf(axis);
                    }
                    
                }
                return m_iAssignPolarAxisIndex;
            }
            // With an owner, -1 detaches the axis, 0..Count-1 picks that axis (1 with two axes
            // picks the second), anything else throws; _Modified with AXIS_ASSIGNMENT fires only
            // if the axis object changes. Without an owner, the value is stored unchecked for
            // _EvalBindings.
            set
            {
                ViewPolar m_ownerView = (ViewPolar)this.m_ownerView;
                if (m_ownerView != null)
                {
                        AxisPolar axis = this.m_axis;
                        if (value == -1)
                        {
                            this.m_axis = null;

                        }
                        else if (value >= 0 && value < m_ownerView.m_listAxesPolar.Count)
                        {
                            this.m_axis = m_ownerView.m_listAxesPolar[value];

                        }
                        else
                        {
                            throw new Exception(I18nKeys.AxisIndexCollectionToStringMustBeIntegerIndexInCollectionOrLessThanZero);
                        }

                        if (!object.ReferenceEquals(axis, this.m_axis))
                        {
                            _Modified(this, this, StateDirty.ALL_SIGNALS_RENDERING | StateDirty.AXIS_ASSIGNMENT, "AssignPolarAxisIndex");

                        }
                }


                m_iAssignPolarAxisIndex = value;
            }
        }

        /// <summary>
        /// Angle value of event.
        /// </summary>
        [Description("Angle value of event.")]
        [DefaultValue(typeof(double), "0")]
        public double AngleValue
        {
            get
            {
                return m_dAngleUI;
            }
            // The value is in degrees; setting 180 stores m_dAngle as pi.
            set
            {
                if (m_dAngleUI != value)
                {
                    m_dAngleUI = value;
                    m_dAngle = MathRoutines.DegreesAsRadians(value);
                    _CommandsSignalChanged(true);
                }
            }
        }

        
        /// <summary>
        /// Amplitude of event.
        /// </summary>

        [Description("Amplitude of event.")]
        [DefaultValue(typeof(double), "0")]
        public double Amplitude
        {
            get
            {
                return m_dAmplitude;
            }
            // Only a different value updates the marker and signals a change.
            set
            {
                if (m_dAmplitude != value)
                {
                    m_dAmplitude = value;
                    _CommandsSignalChanged(true);
                }
            }
        }

        /// <summary>
        /// Defines how the marker should be clipped at the center of the graph.
        /// </summary>
        [Description("Defines how the marker should be clipped at the center of the graph.")]
        [DefaultValue(CenterClipping.Center)]
        public CenterClipping CenterClipping
        {
            get
            {
                return m_CenterClipping;
            }

            set
            {
                if (_InternalCenterClipping(value))
                {
                    _Modified(this, this, StateDirty.NONE, "CenterClipping");
                }
            }
        }

        #endregion

        #region --- Events ---

        /// <summary>
        /// Occurs when the X-axis position of the event marker has changed.
        /// </summary>
        [Description("Occurs when the X-axis position of the event marker has changed.")]
        public event PositionChangedEventHandler PositionChanged
        {
            // Lock-free subscribe: the combined delegate is written only if the field still holds
            // the value it was built from, otherwise the loop retries with the newer value.
            add
            {
                PositionChangedEventHandler handler = m_onPositionChangedEvent;
                PositionChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    PositionChangedEventHandler value2 = (PositionChangedEventHandler)System.Delegate.Combine((System.Delegate)comparand, (System.Delegate)value);
                    handler = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref m_onPositionChangedEvent, value2, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            // Same compare-exchange retry loop as add, using Delegate.Remove.
            remove
            {
                PositionChangedEventHandler handler = m_onPositionChangedEvent;
                PositionChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    PositionChangedEventHandler value2 = (PositionChangedEventHandler)System.Delegate.Remove((System.Delegate)comparand, (System.Delegate)value);
                    handler = System.Threading.Interlocked.CompareExchange<PositionChangedEventHandler>(ref m_onPositionChangedEvent, value2, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }
        #endregion
    }
}
