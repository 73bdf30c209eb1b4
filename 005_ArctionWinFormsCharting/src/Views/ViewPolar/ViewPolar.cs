/*
 * Runs a polar chart view on top of ViewPolarBase. It owns an ordered list of polar axes and a
 * polar data cursor, and it keeps a cached axis count so that CheckFlags and ObjectChanged can
 * notice axes being added or removed and then re-run layout. HandleViewChanged sizes the axes as
 * nested rings, passing each axis's pixel offset on to the next one. Pointer down, up, click, move
 * and wheel input is routed to axes and to line and area series, checking later list entries
 * first. PrepareLegend measures the legend into a LegendBoxPolarData, in either color-scale mode
 * or text mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesPolar;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.ViewPolar
{
	/// <summary>
	/// The polar view.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class ViewPolar : ViewPolarBase
	{
		#region Members
		/// <summary>
		/// Axis count seen at the last layout. Comparing it with m_listAxesPolar.Count tells an add
		/// or remove apart from other changes. It is not serialized, so OnDeserialized and
		/// SetAxisDefaultValues rebuild it from the list.
		/// </summary>
		[NonSerialized]
		protected int m_iAxisCount;

		/// <summary>
		/// Data cursor.
		/// </summary>
        internal DataCursorPolar m_dataCursor;
		#endregion

		#region Public
        /// <summary>
        /// When true, UpdateAxisPositions spreads the axes evenly around the circle. When false,
        /// every axis gets angular position 0.
        /// </summary>
        internal bool m_bAxisAutoPlacement = true;

		/// <summary>
		/// Polar axis list.
		/// </summary>
		internal List<AxisPolar> m_listAxesPolar = new List<AxisPolar>();
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ViewPolar"/> class.
		/// </summary>
		public ViewPolar()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewPolar"/> class.
        /// </summary>
        /// <param name="owner">Owner of this component.</param>
        public ViewPolar(LightningChart owner)
            : base(owner)
        {
        }
        #endregion

        #region Construct
        /// <summary>
        /// Constructs polar view.
        /// </summary>
        protected override void Construct()
        {
            // Makes sure at least one axis exists and sets the cached count and angular positions
            // before the base construction step runs. The data cursor is created right after, so
            // both are in place when base.Construct executes.
            SetAxisDefaultValues();
            CreateDataCursor();

            base.Construct();
        }

        /// <summary>
        /// Always replaces m_dataCursor with a fresh cursor bound to this view. Any previous
        /// instance is not disposed here.
        /// </summary>
        internal override void CreateDataCursor()
        {
            m_dataCursor = new DataCursorPolar(this);
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param> 
        protected override void Dispose(bool disposing)
        {
            // Managed children are disposed only on an explicit dispose. The fields are nulled in
            // both paths, so later null checks in this class skip them.
            if (disposing)
            {
                if (m_listAxesPolar != null)
                {
                    // DisposeList disposes every axis in the list.
                    m_listAxesPolar.DisposeList();
                }

                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }
            m_listAxesPolar = null;
            m_dataCursor = null;

            DataCursorFreeDrawData(disposing);

            base.Dispose(disposing);
        }
        #endregion

        #region ObjectChanged
        /// <summary>
        /// Reports a change when the base reports one or any axis does. The axis-count comparison
        /// comes last, so a list that grew or shrank also triggers the full AxesCountChanged
        /// relayout.
        /// </summary>
        internal override bool ObjectChanged(IChartNodeInt chartNode)
        {
            bool bChanged = base.ObjectChanged(chartNode);

            if (m_listAxesPolar != null)
            {
                foreach (AxisPolar axis in m_listAxesPolar)
                {
                    // Each axis is told that this view is its owner. The flags are OR-ed together,
                    // so one changed axis is enough to report a change.
                    bChanged |= axis.ObjectChanged(this);
                }
            }

            if (m_listAxesPolar != null && m_listAxesPolar.Count != m_iAxisCount)
            {
                bChanged |= AxesCountChanged();
            }

            return bChanged;
        }
        #endregion

        #region OnDeserialized
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // The cached count is not serialized, so it is rebuilt from the restored list. Without
            // this, the next CheckFlags would see a mismatch and relayout again.
            m_iAxisCount = m_listAxesPolar.Count;
            UpdateAxisPositions();
        }
        #endregion

        #region UpdateAxisPositions
        /// <summary>
        /// Assigns each axis an angular position in radians, in list order, starting at 0. Because
        /// step is negative and is subtracted, the angle grows: with 4 axes, step is -π/2 and the
        /// positions are 0, π/2, π and 3π/2. With auto placement off, step stays 0 and all axes
        /// share angle 0. With an empty list the loop body never runs.
        /// </summary>
        void UpdateAxisPositions()
        {
            double start = 0;
            double step = 0;
            if (m_bAxisAutoPlacement)
            {
                // One full turn divided by the axis count, negated so that the subtraction below
                // adds it.
                step = -(Math.PI * 2) / m_listAxesPolar.Count;
            }
            foreach (var a in m_listAxesPolar)
            {
                a.m_angularPositionRad = start;
                start -= step;
            }
        }
        #endregion

        #region SetData
        /// <summary>
        /// Sets or changes main ui thread data which is used also in engine threads.
        /// This ensures that owner fields are tracked with ObjectChanged().
        /// </summary>
        /// <param name="chartNode">Node that was owner for caller</param>
        internal override void SetData(object chartNode, object currentField, uint fieldId, string pubField)
        {
            // Simply passes on to the base.
            base.SetData(chartNode, currentField, fieldId, pubField);
        }
        #endregion

        #region GetDataCursor
        /// <summary>
        /// Returns the polar cursor through the base DataCursor type, so shared base code can reach
        /// it.
        /// </summary>
        internal override DataCursor.DataCursor GetDataCursor()
        {
            return m_dataCursor;
        }
        #endregion

        #region SetAxisDefaultValues
        /// <summary>
        /// Guarantees a non-empty axis list. A null or empty list is replaced by a new list holding
        /// one axis owned by this view. The cached count and angular positions are then synced to
        /// the list.
        /// </summary>
        private void SetAxisDefaultValues()
        {
            if (m_listAxesPolar == null || m_listAxesPolar.Count == 0)
            {
                m_listAxesPolar = new List<AxisPolar>();
                AxisPolar axis = new AxisPolar(this);
                m_listAxesPolar.Add(axis);
            }

            m_iAxisCount = m_listAxesPolar.Count;
            UpdateAxisPositions();
        }
        #endregion

        #region FreeMarkersDrawData
        /// <summary>
        /// Free the drawing data that has been allocated for marker texture reasons.
        /// </summary>
        public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            // Only delegates to the base implementation.
            base.FreeMarkersDrawData(creatingDeviceOrDisposing);
        }
        #endregion

        #region CheckFlags
        /// <summary>
        /// Handles the axis-count check before the base flag checks. The relayout in
        /// AxesCountChanged therefore runs first, and its result is ignored because a count
        /// mismatch alone already counts as a change.
        /// </summary>
        internal override bool CheckFlags()
        {
            bool ch = false;

            if (m_listAxesPolar != null && m_iAxisCount != m_listAxesPolar.Count) {

                ch = true;

                AxesCountChanged();
            }
                
            if (base.CheckFlags())
            {
                ch = true;
            }

            // m_chart may still be null before the view is attached, hence the guard.
            if (m_chart != null)
            {
                m_chart.ExcludeRenderDebug();
            }
            return ch;
        }
        #endregion

        #region AxesCountChanged
        /// <summary>
        /// Relayout after axes were added or removed. It frees cached axis and sector draw data,
        /// and the legend draw data when the legend is visible, since the legend may list axes. It
        /// then syncs the cached count, recomputes the angular positions and redoes the view
        /// geometry. The return value is true only if the count really differed when called.
        /// </summary>
        bool AxesCountChanged()
        {
            if (m_chart != null)
            {
                m_chart.ExcludeRenderDebug();
            }
            FreeTempDrawDatas();
            if (m_legendBox != null && m_legendBox.m_bVisible)
            {
                FreeLegendDrawData();
            }

            // Compared before the cached count is refreshed on the next line. Swapping these two
            // lines would always yield false.
            bool bChanged = m_iAxisCount != m_listAxesPolar.Count;
            m_iAxisCount = m_listAxesPolar.Count;
            UpdateAxisPositions();
            HandleViewChanged();
            return bChanged;
        }
        #endregion

        #region FreeTempDrawDatas
        /// <summary>
        /// Drops cached geometry for every axis and every sector, so they are rebuilt on the next
        /// render. Series and annotations are not touched here.
        /// </summary>
        internal override void FreeTempDrawDatas()
        {
            //axes.
            if (m_listAxesPolar != null)
            {
                foreach (AxisPolar polarAxis in m_listAxesPolar)
                {
                    polarAxis.FreeDrawData();
                }
            }

            //Sectors.
            if (m_listSectors != null)
            {
                // Sectors hold point buffers computed from axis geometry, so they must be cleared
                // together with the axes.
                foreach (Sector sector in m_listSectors)
                {
                    sector.ClearPointBuffers();
                }
            }
        }
        #endregion

        #region FreeTempDrawData
        /// <summary>
        /// Clear given axis drawing memory.
        /// </summary>
        /// <param name="axis">Axis.</param>
        private void FreeTempDrawData(AxisPolar axis)
        {
            //Annotation.
            if (this.m_listAnnotations != null)
            {
                // Only annotations bound to this exact axis instance are invalidated. Objects on
                // other axes keep their cached draw data.
                foreach (AnnotationPolar annotation in m_listAnnotations)
                {
                    if (ReferenceEquals(annotation.m_axisPolar, axis) == true)
                    {
                        annotation.FreeDrawData(ExclusionReason.Other);
                    }
                }
            }

            //Series.
            List<SeriesBasePolar> seriesList = this.GetSeriesList();
            if (seriesList != null)
            {
                foreach (SeriesBasePolar series in seriesList)
                {
                    if (ReferenceEquals(series.m_axisPolar, axis) == true)
                    {
                        // The false argument is passed to the series' FreeDrawData.
                        series.FreeDrawData(false);
                    }
                }
            }

            //Sectors.
            if (m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors)
                {
                    if (ReferenceEquals(sector.m_axisPolar, axis) == true)
                    {
                        // Sectors bound to other axes keep their buffers.
                        sector.ClearPointBuffers();
                    }
                }
            }

            //Data cursor.
            if (m_dataCursor != null)
            {
                // The cursor is freed whatever the axis, because its readout may depend on any
                // axis. m_reasonForFreeDrawData is the view's current free reason.
                m_dataCursor.FreeDrawData(m_reasonForFreeDrawData);
            }

            // Cursor calculated values are fully reset only when the free reason is a lost device.
            DataCursorFreeDrawData(m_reasonForFreeDrawData == ExclusionReason.DeviceLost);
        }
        #endregion

        #region user device methods.

        #region Down.
        /// <summary>
        /// The base handles its own objects first, and a true result from it stops further hit
        /// tests. Each list is walked from the end backwards, so later entries get the first
        /// chance. The first handler that returns true ends the search.
        /// </summary>
        protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
            {
                return true;
            }

            switch (type)
            {
                case ObjectType.Axis:
                    for (int iIndex = this.m_listAxesPolar.Count - 1; 0 <= iIndex; iIndex--)
                    {
                        AxisPolar axis = this.m_listAxesPolar[iIndex];
                        // An axis takes part only if it is visible and has at least one visible
                        // line element, either its diameter line or its angular circle.
                        if (axis.m_bVisible)
                        {
                            if (axis.m_bDiamAxisLineVisible == true ||
                                axis.m_bAngularAxisCircleVisible == true)
                            {
                                if (this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;

                case ObjectType.Series:
                    // Line series are tested before area series. A hit on a line series therefore
                    // wins over an overlapping area series.
                    for (int index = m_listPolarLineSeries.Count - 1; 0 <= index; index--)
                    {
                        PointLineSeriesPolar series = m_listPolarLineSeries[index];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
                        {
                            return true;
                        }
                    }

                    for (int index = m_listAreaSeriesPolar.Count - 1; 0 <= index; index--)
                    {
                        AreaSeriesPolar series = m_listAreaSeriesPolar[index];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
                        {
                            return true;
                        }
                    }
                    break;

                default:
                    break;
            }
            return false;
        }
        #endregion

        #region Up.
        /// <summary>
        /// Unlike down and click, release is sent to every axis or series with no early exit.
        /// bMousedObjectFirst and bExit are passed by reference, so each handler sees the state
        /// left by the previous one.
        /// </summary>
        protected override void DeviceButtonUpCheck(ObjectType Type,UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool Front = true)
        {
            base.DeviceButtonUpCheck(Type,eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

            switch (Type)
            {
                case ObjectType.Axis:
                    if (0 < this.m_listAxesPolar.Count)
                    {
                        for (int iIndex = this.m_listAxesPolar.Count - 1; 0 <= iIndex; iIndex--)
                        {
                            // Each axis is given the current render offset before handling the
                            // release, so its hit geometry matches the view's present position.
                            this.m_listAxesPolar[iIndex].m_renderOffsetF = this.RenderOffsetF;
                            UserInteractiveObject userObject = this.m_listAxesPolar[iIndex];
                            this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, userObject);
                        }
                    }
                    break;

                case ObjectType.Series:
                    if (0 < m_listPolarLineSeries.Count)
                    {
                        for (int index = m_listPolarLineSeries.Count - 1; 0 <= index; index--)
                        {
                            UserInteractiveObject series = m_listPolarLineSeries[index];
                            this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
                        }
                    }

                    if (0 < m_listAreaSeriesPolar.Count)
                    {
                        for (int index = m_listAreaSeriesPolar.Count - 1; 0 <= index; index--)
                        {
                            UserInteractiveObject series = m_listAreaSeriesPolar[index];
                            this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
                        }
                    }
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region Click.
        /// <summary>
        /// Finds the single object that takes focus on a click. Each candidate runs SetDeviceFocus
        /// with the Click check type. The first one whose state shows the pointer on it becomes
        /// m_userInputActions.FocusedObject, and the method returns true.
        /// </summary>
        protected override bool DeviceButtonClickCheck(ObjectType Type,UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            if (base.DeviceButtonClickCheck(Type,eventArguments, eventType, bIsOutsideGraphArea, Front))
            {
                return true;
            }

            switch (Type)
            {
                case ObjectType.Axis:
                    int iAxisCount = this.m_listAxesPolar.Count;
                    if (0 < iAxisCount)
                    {
                        for (int iIndex = iAxisCount - 1; 0 <= iIndex; iIndex--)
                        {
                            AxisPolar axis = this.m_listAxesPolar[iIndex];
                            axis.m_renderOffsetF = this.RenderOffsetF;

                            axis.SetDeviceFocus(eventArguments, eventType, FocusCheckType.Click, false, bIsOutsideGraphArea, false);
                            // An axis must report both a non-None axis state and a non-None
                            // mouse-over state to count as clicked.
                            if (axis.m_mouseState != AxisState.None && 
                                axis.m_mouseOverState != AxisRoundBase.MouseState.None)
                            {
                                m_userInputActions.FocusedObject = axis;
                                return true;
                            }
                        }
                    }
                    break;

                case ObjectType.Series:
                    int iPolarSeriesCount = m_listPolarLineSeries.Count;
                    if (0 < iPolarSeriesCount)
                    {
                        for (int index = iPolarSeriesCount - 1; 0 <= index; index--)
                        {
                            PointLineSeriesPolar series = m_listPolarLineSeries[index];
                            series.SetDeviceFocus(eventArguments, eventType, FocusCheckType.Click, false, bIsOutsideGraphArea, false);
                            // For series, a non-None mouse state alone is enough.
                            if (series.m_mouseState != Series2D.MouseStates.None)
                            {
                                m_userInputActions.FocusedObject = series;
                                return true;
                            }
                        }
                    }

                    int iAreaSeriesPolarCount = m_listAreaSeriesPolar.Count;
                    if (0 < iAreaSeriesPolarCount)
                    {
                        for (int index = iAreaSeriesPolarCount - 1; 0 <= index; index--)
                        {
                            AreaSeriesPolar series = m_listAreaSeriesPolar[index];
                            series.SetDeviceFocus(eventArguments, eventType, FocusCheckType.Click, false, bIsOutsideGraphArea, false);
                            if (series.m_mouseState != Series2D.MouseStates.None)
                            {
                                m_userInputActions.FocusedObject = series;
                                return true;
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
            return false;
        }
        #endregion

        #region Move.
        /// <summary>
        /// User device moved check.
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            // Called before each movement pass. It clears every axis's mouse-over state so only
            // axes hit again in this pass show as hovered.
            foreach (AxisPolar axis in m_listAxesPolar)
            {
                axis.m_mouseOverState = AxisRoundBase.MouseState.None;
            }
        }

        /// <summary>
        /// Mouse moved
        /// </summary>
        protected override bool HandleDeviceMoved(ObjectType Type,UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
        {
            // mibHandled is the object already handled earlier in this move pass. It is skipped in
            // the loops below so it does not run its move action twice.
            if (base.HandleDeviceMoved(Type,eventArguments, bIsOutsideGraphArea, mibHandled, Front))
            {
                return true;
            }

            //Axis.
            switch (Type)
            {
                case ObjectType.Axis:
                    for (int iIndex = this.m_listAxesPolar.Count - 1; 0 <= iIndex; iIndex--)
                    {
                        AxisPolarBase axis = this.m_listAxesPolar[iIndex];
                        // Each axis gets the current render offset before hit testing.
                        axis.m_renderOffsetF = this.RenderOffsetF;
                        if (ReferenceEquals(axis, mibHandled) == false)
                        {
                            if (this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axis))
                            {
                                return true;
                            }
                        }
                    }
                    break;

                //Series.
                case ObjectType.Series:
                    for (int index = m_listPolarLineSeries.Count - 1; 0 <= index; index--)
                    {
                        SeriesBasePolar series = m_listPolarLineSeries[index];
                        if (ReferenceEquals(series, mibHandled) == false)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
                            {
                                return true;
                            }
                        }
                    }

                    for (int index = m_listAreaSeriesPolar.Count - 1; 0 <= index; index--)
                    {
                        SeriesBasePolar series = m_listAreaSeriesPolar[index];
                        if (ReferenceEquals(series, mibHandled) == false)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
                            {
                                return true;
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
            return false;
        }
        #endregion

        #region Wheel.
        /// <summary>
        /// Applies wheel input to polar axes first. When the pointer is over an axis's extended
        /// scale area and rotation is enabled, the wheel turns that axis, or all axes, by one
        /// degree. Otherwise, over an axis, it pans or zooms that axis, or all axes. Anything not
        /// handled here falls through to the base wheel handling. Rotation is only reached when the
        /// axis wheel action is not None.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (m_owner == null)
            {
                return false;
            }

            if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
            {
                bool mouseWheelActionOnAxis = false;

                bool onAxis = false;
                bool axisRotateActionOnRotate = m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate;

                bool axisWheelActionOnPan = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan;
                bool axisWheelZoomOnPan = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom;

                // Converts the pointer position into flipped render pixel coordinates, which the
                // axis hit tests below expect.
                PointInt pixelPoint = new Double2(eventArguments.Position.X, eventArguments.Position.Y).ConvertMousePositionToRender(DpiConversion.Flipped);
                int mouseX = pixelPoint.X;
                int mouseY = pixelPoint.Y;

                // A positive delta counts as a forward scroll. A delta of zero counts as backward.
                bool scrollForward = (0.0 < eventArguments.Delta);

                foreach (AxisPolar axis in m_listAxesPolar)
                {
                    //rotate all axes individually
                    if (m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.NoRotate)
                    {
                        // The extended scale area is the ring used for rotation. It is tested
                        // before the plain axis hit test.
                        if (axis.MouseIsOverExtendedAxisScaleArea(mouseX, mouseY))
                        {
                            if (axisRotateActionOnRotate)
                            {
                                // The angle origin moves one degree per notch. XOR flips the
                                // direction for reversed axes: forward on a normal axis gives +1,
                                // and forward on a reversed axis gives -1.
                                axis.m_dAngleOriginUI += (scrollForward ^ axis.m_bReversed) ? 1 : -1;
                                // The UI degree value is the source of truth and the radian copy
                                // is derived from it. Both must stay in step before UpdateAngles
                                // runs.
                                axis.m_dAngleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                                axis.UpdateAngles();
                                axis.m_bAngleChanged = true;
                                // Only draw data tied to this axis is freed: its annotations,
                                // series and sectors, plus the cursor.
                                FreeTempDrawData(axis);
                            }
                            // Set for both Rotate and RotateAll. Once true, it stays true for the
                            // remaining axes in the loop, so they skip the zoom and pan step.
                            onAxis = true;
                        }
                    }

                    //zoom/pan
                    if (!onAxis)
                    {
                        if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
                        {
                            if (axis.MouseIsOverAxis(mouseX, mouseY))
                            {
                                //pan
                                if (axisWheelActionOnPan)
                                {
                                    // Pan and Zoom act per axis here. For PanAll and ZoomAll only
                                    // the hit flag is set, and the action is applied to every axis
                                    // further down.
                                    WheelPanOnAxis(scrollForward, axis);
                                }
                                //zoom
                                else if (axisWheelZoomOnPan)
                                {
                                    WheelZoomOnAxis(scrollForward, axis, mouseX, mouseY);
                                }

                                mouseWheelActionOnAxis = true;
                            }
                        }
                    }
                }

                //rotate all axes
                if (onAxis && m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll)
                {
                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        axis.m_dAngleOriginUI += (scrollForward ^ axis.m_bReversed) ? 1 : -1;
                        axis.m_dAngleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                        axis.UpdateAngles();
                        axis.m_bAngleChanged = true;
                    }

                    // All axes changed, so all temporary draw data and event-marker draw data are
                    // freed rather than per-axis data.
                    FreeTempDrawDatas();
                    FreeEventMarkersDrawData(false);

                    return true;
                }
                else if (!onAxis & mouseWheelActionOnAxis)
                {
                    //zoom/pan all
                    if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
                    {
                        foreach (AxisPolar axis in m_listAxesPolar)
                        {
                            WheelPanOnAxis(scrollForward, axis);
                        }
                        FreeTempDrawDatas();
                        FreeEventMarkersDrawData(false);

                        return true;
                    }
                    else if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
                    {
                        foreach (AxisPolar axis in m_listAxesPolar)
                        {
                            WheelZoomOnAxis(scrollForward, axis, mouseX, mouseY);
                        }
                        FreeTempDrawDatas();
                        FreeEventMarkersDrawData(false);

                        return true;
                    }
                }

                // Covers the single-axis Rotate, Pan and Zoom cases. Their changes are already
                // applied, so only caches are freed and the wheel event is consumed.
                if (mouseWheelActionOnAxis || onAxis)
                {
                    FreeTempDrawDatas();
                    FreeEventMarkersDrawData(false);

                    return true;
                }
            }

            // No axis consumed the wheel, so the base view handles it.
            return base.WheelScrolled(eventArguments, chart);
        }
        #endregion
        #endregion

        #region FreeEventMarkersDrawData
        /// <summary>
        /// Base markers are freed first, then each item in the list is freed as a PolarEventMarker
        /// with the same flag.
        /// </summary>
        internal override void FreeEventMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeEventMarkersDrawData(creatingDeviceOrDisposing);

            if (m_listEventMarkers != null)
            {
                foreach (var item in m_listEventMarkers)
                {
                    (item as PolarEventMarker).FreeDrawData(creatingDeviceOrDisposing);
                }
            }
        }
        #endregion

        #region CalcRadius
        /// <summary>
        /// The view radius for a zoom factor is derived from the first axis only. Without axes the
        /// radius is 0.
        /// </summary>
        protected override double CalcRadius(double zoomFactor)
        {
            if (m_listAxesPolar.Count <= 0)
                return 0;

            return CalcRadius(zoomFactor, m_listAxesPolar[0]);
        }
        #endregion

        #region HandleViewChanged
        /// <summary>
        /// Recomputes the view geometry after a zoom, resize or axis change. Axes are laid out as
        /// nested rings: each axis, unless UsePreviousAxisDiameter is set, gets the running
        /// diameter minus the pixel offset reported by the axis before it. The first axis fixes the
        /// outer radius. The base layout then runs, and a changed render offset is pushed to the
        /// axes. Finally the series refresh their search point data.
        /// </summary>
        protected override void HandleViewChanged()
        {
            if (m_listAxesPolar != null)
            {
                // Offset captured before the base recomputes it. The axes are laid out against
                // this value and updated afterwards if it moves.
                PointFloat renderOffsetOld = RenderOffsetF;
                double diameter = m_fDiameterNaturalPx * m_dZoomScale;

                //responsible for zooming.
                double zoomedD = m_fDiameterNaturalPx * m_dZoomScale;
                // The zoomed diameter is stored even when no chart or render device exists, before
                // the early return below.
                m_fDiameterZoomedPx = zoomedD;

                // Axis dimensions need the chart's text measuring and render device, so without
                // them the rest of the layout, including the base call, is skipped.
                if (m_chart == null || m_chart.m_rd == null)
                {
                    return;
                }

                #region Set offsets.
                double axisOffsetPx = 0;
                bool bFirst = true;
                double offsetStartPx = 0;
                if (m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        axis.m_renderOffsetF = renderOffsetOld;

                        // The running diameter shrinks cumulatively. With a 400 px start, an axis
                        // 0 offset of 30 and an axis 1 offset of 25, axis 1 gets 370 and axis 2
                        // gets 345. An axis that sets UsePreviousAxisDiameter takes the current
                        // running value unchanged. offsetStartPx is 0 for the first axis.
                        if (!axis.UsePreviousAxisDiameter)
                        {
                            diameter -= offsetStartPx;
                        }

                        // UpdateDimensions returns the axis radius in pixels for the given
                        // diameter.
                        axisOffsetPx = axis.UpdateDimensions(diameter);

                        axis.m_dRadiusPx = axisOffsetPx;
                        if (bFirst)
                        {
                            // The first axis in the list defines the view's outer radius.
                            m_fOuterRadiusPx = axis.m_dRadiusPx;
                            bFirst = false;
                        }

                        axis.m_bDimensionsChanged = true;

                        // The height of a fixed sample string in the axis label font is used as
                        // label room. The string's width is not used.
                        RectangleRD axisOffsetSizePx = m_chart.m_measureText.Invoke("ÍÍÐÈÑË", axis.m_labelFont);

                        axis.UpdateDiameterInPx(axisOffsetSizePx.Height);
                        // This axis's offset becomes the amount taken off the diameter of the next
                        // axis.
                        offsetStartPx = axis.m_dOffsetPx;
                        axis.m_bDimensionsChanged = true;
                        axis.m_bLayoutChanged = true;
                    }
                }

                //Radius for arc sectors.
                float tempRadius = (float)m_fOuterRadiusPx / 2;
                // Arc sectors are drawn at half the outer radius. For example, an outer radius of
                // 180 px gives 90 px.
                m_fSectorRadiusPx = tempRadius;
				// The squared half of the zoomed diameter is kept, so a point can be compared
				// against the outer circle without a square root.
				m_dOuterRadSq = Math.Pow(m_fDiameterZoomedPx / 2, 2);
                #endregion

                #region Update sectors.
                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        // Sector geometry depends on the radii just computed, so every sector is
                        // marked for rebuild.
                        sector.m_bGeometryChanged = true;
                    }
                }
                #endregion
            }

            PointFloat renderOffsetF = RenderOffsetF;

            base.HandleViewChanged();

            // The base may move the render offset, and the axes were given the old one above, so
            // they are refreshed only when it actually changed.
            if (renderOffsetF != RenderOffsetF)
            {
                if (m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        axis.m_renderOffsetF = RenderOffsetF;
                    }
                }
            }

            if (m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar series in m_listPolarLineSeries)
                {
                    // Series search data depends on the new geometry, so it is rebuilt after the
                    // base layout has finished.
                    series.UpdateSearchPointPropertyLineAndCarpet();
                }
            }

            if (m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar series in m_listAreaSeriesPolar)
                {
                    series.UpdateSearchPointPropertyLineAndCarpet();
                }
            }
        }
        #endregion

        #region GetViewCornerValues.
        /// <summary>
        /// Maps the view's top-left pixel (0,0) and bottom-right pixel through the chosen axis into
        /// polar values. Throws when the axis list is null or AxisIndex is past the last axis.
        /// </summary>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception(Properties.Resources.ViewPolarNoAxes);
            }
            else if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException(Properties.Resources.ExceptionAxisIndexNotExist);
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];

            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
            // size is the view size. The bottom-right corner is its full width and height.
            rightBottomCorner = axis.CoordToValue(new PointFloat(size), false);
        }
        #endregion

        #region GetViewCornerValues.
        /// <summary>
        /// Four-corner form: the top-left, top-right, bottom-right and bottom-left pixels are each
        /// mapped to polar values through the chosen axis.
        /// </summary>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner, out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception(Properties.Resources.ViewPolarNoAxes);
            }
            else if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException(Properties.Resources.ExceptionAxisIndexNotExist);
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];
            PointFloat size2 = size.ConvertToPointFloat();

            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
            rightTopCorner = axis.CoordToValue(new PointFloat(size2.X, 0), false);
            rightBottomCorner = axis.CoordToValue(size2, false);
            leftBottomCorner = axis.CoordToValue(new PointFloat(0, size2.Y), false);
        }
        #endregion

        #region Zoom.
        /// <summary>
        /// Zooms to the pixel rectangle spanned by two polar points on the given axis, 0 by
        /// default. The width and height are plain differences, so they are negative when Corner2
        /// maps above or left of Corner1. FixAspectRatio then adjusts the rectangle before
        /// HandleZooming applies it.
        /// </summary>
        public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception(Properties.Resources.ViewPolarNoAxes);
            }
            else if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException(Properties.Resources.ExceptionAxisIndexNotExist);
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];
            PointFloat point1 = axis.ValueToCoord(Corner1, false);
            PointFloat point2 = axis.ValueToCoord(Corner2, false);

            RectangleXYF newSize = new RectangleXYF(point1.X, point1.Y, point2.X - point1.X, point2.Y - point1.Y);
            // Passed by reference, so the rectangle used for zooming is the one after the aspect
            // fix.
            FixAspectRatio(ref newSize, true);

            HandleZooming(newSize);
        }
        #endregion

        #region SetZoomCenter.
        /// <summary>
        /// Replaces the zoom-center object. Assigning the current instance again does nothing. If
        /// the base rejects the new center, the new object is first overwritten with the current
        /// center's values, so the visible center stays the same. The new object is then adopted
        /// and registered with this view, and the old one is disposed.
        /// </summary>
        private void SetZoomCenter(PointUnitCircle zoomCenter)
        {
            if (!ReferenceEquals(m_pucZoomCenter, zoomCenter))
            {
                if (!base.SetZoomCenter(zoomCenter, true))
                {
                    zoomCenter.SetValues(m_pucZoomCenter);
                }

                PointUnitCircle pucOld = m_pucZoomCenter;

                m_pucZoomCenter = zoomCenter;

                m_pucZoomCenter.ObjectChanged(this);
                pucOld.Dispose();
            }
        }
        #endregion

        #region FreeCalcValues.
        /// <summary>
        /// Invalidates values derived from the current geometry: clamped bitmap-fill mappings on
        /// annotations, sectors and series title fills, and event-marker symbol textures. The
        /// base's calculated values are freed last.
        /// </summary>
        internal override void FreeCalcValues()
        {
            if (m_listAnnotations != null)
            {
                foreach (AnnotationPolar annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.InvalidateClampedMapping();
                    }
                }
            }

            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker eventMarker in m_listEventMarkers)
                {
                    if (eventMarker.m_symbol != null)
                    {
                        eventMarker.m_symbol.InvalidateTexture();
                    }
                }
            }

            if (m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors)
                {
                    if (sector.m_fill != null && sector.m_fill.m_bitmapFill != null)
                    {
                        sector.m_fill.m_bitmapFill.InvalidateClampedMapping();
                    }
                }
            }

            if (m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar areaSeries in m_listAreaSeriesPolar)
                {
                    if (areaSeries.m_title != null && areaSeries.m_title.m_fill != null && areaSeries.m_title.m_fill.m_bitmapFill != null)
                    {
                        areaSeries.m_title.m_fill.m_bitmapFill.InvalidateClampedMapping();
                    }
                }
            }

            if (m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar pointLineSeries in m_listPolarLineSeries)
                {
                    if (pointLineSeries.m_title != null && pointLineSeries.m_title.m_fill != null && pointLineSeries.m_title.m_fill.m_bitmapFill != null)
                    {
                        pointLineSeries.m_title.m_fill.m_bitmapFill.InvalidateClampedMapping();
                    }
                }
            }
            base.FreeCalcValues();
        }
        #endregion

        #region HandleMarginsChanged
        /// <summary>
        /// Adds no behavior to the base.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }
        #endregion

        #region PrepareLegend
        /// <summary>
        /// Prepare the legend for rendering.
        /// </summary>
        /// <param name="areaHeight">The legend area height in pixels.</param>
        /// <param name="GetSizeMethod">The method to get sizes of the given string with assigned font.</param>
        internal LegendBoxPolarData PrepareLegend(float areaHeight, LightningChart.MeasureTextMethod GetSizeMethod)
        {
            LegendBoxPolar lbp = (m_legendBox as LegendBoxPolar);
            LegendBoxPolarData lbpd = new LegendBoxPolarData(lbp, GetSizeMethod, areaHeight);
            LightningChart chart = m_owner as LightningChart;
            if (chart == null)
            {
                return null;
            }

            #region Color palette.
            // First pass over the series. The flag for a palette is set when any line series has a
            // non-null palette with steps and a non-Single color style. The all-palette flag is
            // cleared by any series lacking one.
            List<SeriesBasePolar> lsbTemp = GetSeriesList();
            if (lsbTemp != null)
            {
                foreach (SeriesBasePolar series in lsbTemp)
                {
                    if (series is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar lss = series as PointLineSeriesPolar;
                        if (lss.m_palette != null && lss.m_ColorStyle != PaletteColorStyle.Single && lss.m_palette.Steps.Count > 0)
                        {
                            lbpd.m_bSeriesHasColorPalette = true;
                        }
                        else
                        {
                            lbpd.m_bAllSeriesHaveColorPalette = false;
                        }
                    }
                    else
                    {
                        lbpd.m_bAllSeriesHaveColorPalette = false;
                    }

                    // Once a palette has been seen and a non-palette series too, neither flag can
                    // change again, so the scan stops.
                    if (lbpd.m_bSeriesHasColorPalette && lbpd.m_bAllSeriesHaveColorPalette == false)
                    {
                        break;
                    }
                }
            }

            // A hidden color scale turns off the color-scale legend even when palettes exist.
            if (lbp.m_scale != null && lbp.m_scale.m_bVisible == false)
            {
                lbpd.m_bSeriesHasColorPalette = false;
            }
            #endregion

            //Prepare the legend.
            if (lbpd.m_bSeriesHasColorPalette)
            {
                int xPos = 0;
                int yPos = 0;
                int width = 0;
                int height = 0;
                int textOffset = 0;
                int heightMissingTitleText = 0;
				
                // Room for the scale border on both sides.
                int scaleOffset = lbp.m_scale.m_iScaleBorderWidth * 2;

                bool bLAfterColorScale = false;
                // Walks the same list as above. Only line series shown in the legend add to the
                // scale layout, and the position and size variables are carried from one call to
                // the next by reference.
                foreach (object listItem in lsbTemp)
                {
                    ValueRangePalette palette = null;
                    BorderedFilledTitle title = null;
                    string ValuesFormat = "";
                    if (listItem is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar lsbItem = listItem as PointLineSeriesPolar;
                        if (lsbItem.m_bShowInLegendBox)
                        {
                            palette = lsbItem.m_palette;
                            title = lsbItem.m_title;
                            ValuesFormat = lsbItem.m_strLegendBoxValuesFormat;

                            LegendHelper.PrepareLegendDataForScaleLegend(lbp, lbp.m_scale, lbpd.m_bAllSeriesHaveColorPalette, lbp.m_layout, 4,
                                lbpd.m_iLegendBoxFontHeight, lbpd.m_iLegendBoxFontSpacingHalf, lbpd.m_iLegendBoxFontSpacing, scaleOffset,
                                listItem, palette, title, ValuesFormat, GetSizeMethod,
                                ref lbpd.m_iScaleAreaX, ref lbpd.m_iScaleAreaY, ref lbpd.m_iScaleAreaWidth, ref lbpd.m_iScaleAreaHeight,
                                ref xPos, ref yPos, ref width, ref height, ref textOffset, ref heightMissingTitleText,
                                ref lbpd.m_rectWidth, ref lbpd.m_iMaxTextHeight, ref lbpd.m_iTotalLegendRowCount);

                            // Tracks whether the most recently processed series had a palette.
                            // FinalizeRectangleList uses this flag.
                            bLAfterColorScale = LegendHelper.HasColorPalette(palette);
                        }
                    }
                }

                LegendHelper.FinalizeRectangleList(lbp, lbp.m_scale, lbpd.m_iScaleAreaX, lbpd.m_iScaleAreaY, lbpd.m_iScaleAreaWidth, lbpd.m_iScaleAreaHeight,
                    xPos, yPos, width, height, textOffset, heightMissingTitleText, lbpd.m_rectWidth, lbpd.m_iMaxTextHeight, bLAfterColorScale,
                    lbpd.m_iLegendBoxFontSpacingHalf, scaleOffset, GetSizeMethod,
                    ref lbpd.m_listStringsValues, ref lbpd.m_listPointBorders, ref lbpd.m_listLines);
            }
            else
            {
                // Text mode. The row count becomes the largest number of newline-separated lines
                // in any title. The text height is the tallest line plus 5 px, multiplied by that
                // row count. For example, a title with two lines and a line height of 12 px gives
                // a maximum of 17 px, then 34 px.
                foreach (PointLineSeriesPolar series in m_listPolarLineSeries)
                {
                    if (series.m_title != null)
                    {
                        string seriesTitle = series.m_title.m_strTitleText;
                        if (!string.IsNullOrEmpty(seriesTitle))
                        {
                            string[] seriesTempTitles = seriesTitle.Split('\n');
                            if (lbpd.m_iTotalLegendRowCount < seriesTempTitles.Length)
                            {
                                lbpd.m_iTotalLegendRowCount = seriesTempTitles.Length;
                            }
                            for (int i = 0; i < seriesTempTitles.Length; i++)
                            {
                                lbpd.m_iMaxTextHeight = (int)Math.Max(lbpd.m_iMaxTextHeight, 5 + GetSizeMethod(seriesTempTitles[i], lbpd.m_iLegendBoxFontHeight).Height);
                            }
                        }
                    }
                }
                lbpd.m_iMaxTextHeight *= lbpd.m_iTotalLegendRowCount;
            }

            // The item height is at least 5 px plus the horizontal margin on both sides, and at
            // least the text height found above.
            lbpd.m_iItemHeight = Math.Max(lbpd.m_iItemHeight, 5 + lbpd.m_iLegendBoxMarginX * 2);
            lbpd.m_iItemHeight = Math.Max(lbpd.m_iItemHeight, lbpd.m_iMaxTextHeight);

            // Recomputed for the item sizing below. It stays true for an empty or null series list
            // and becomes false at the first series without a usable palette.
            lbpd.m_bAllSeriesHaveColorPalette = true;
            
            #region check if all series has color palette
            if (lsbTemp != null)
            {
                foreach (SeriesBasePolar series in lsbTemp)
                {
                    if (series is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar lss = series as PointLineSeriesPolar;
                        if (lss.m_palette != null && lss.m_ColorStyle != PaletteColorStyle.Single && lss.m_palette.Steps.Count > 0)
                        {
                            continue;
                        }
                        else
                        {
                            lbpd.m_bAllSeriesHaveColorPalette = false;
                            break;
                        }
                    }
                    else
                    {
                        lbpd.m_bAllSeriesHaveColorPalette = false;
                        break;
                    }
                }
            }
            #endregion

            string strTemp = "";
            int iItemCount = 0;
            // With SeriesType categorization, each group of area series, line series or sectors
            // adds one header item, but only if at least one member is shown in the legend.
            if (lbp.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
            {
                if (m_listAreaSeriesPolar != null)
                {
                    foreach (AreaSeriesPolar series in m_listAreaSeriesPolar)
                    {
                        if (series.m_bShowInLegendBox)
                        {
                            ViewBase.PrepareLegendDataForTextLegend(GetSizeMethod, lbp.m_strAreaSeriesHeader, lbpd, ref lbpd.m_bAreaHaveLabel, ref iItemCount);
                            break;
                        }
                    }
                }

                if (m_listPolarLineSeries != null)
                {
                    foreach (PointLineSeriesPolar lineSeries in m_listPolarLineSeries)
                    {
                        if (lineSeries.m_bShowInLegendBox)
                        {
                            ViewBase.PrepareLegendDataForTextLegend(GetSizeMethod, lbp.m_strLineSeriesHeader, lbpd, ref lbpd.m_bSeriesHaveLabel, ref iItemCount);
                            break;
                        }
                    }
                }

                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        if (sector.m_bShowInLegendBox)
                        {
                            ViewBase.PrepareLegendDataForTextLegend(GetSizeMethod, lbp.m_strSectorsHeader, lbpd, ref lbpd.m_bSectorHaveLabel, ref iItemCount);
                            break;
                        }
                    }
                }
            }
            else if (lbp.m_enumCategorization == PolarLegendBoxCategorization.Axes)
            {
                // With Axes categorization, each axis adds one item, and the widest axis title
                // measured in the title font sets the title width.
                iItemCount += m_listAxesPolar != null ? m_listAxesPolar.Count : 0;
                if (m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        RectangleRD size = GetSizeMethod(axis.m_title.m_strTitleText, lbpd.m_iLegendBoxFontHeightTitle);
                        if (size.Width > lbpd.m_iLegendTitleWidth)
                        {
                            lbpd.m_iLegendTitleWidth = (int)size.Width;
                        }
                    }
                }
            }

            // Horizontal layouts: each series with a title is one item. Palette series widen the
            // rectangle for their color scale, while the others are measured as text items. Shown
            // sectors with titles are added after that.
            if (lbp.m_layout == LegendBoxLayout.Automatic || lbp.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (lsbTemp != null)
                {
                    foreach (SeriesBasePolar series in lsbTemp)
                    {
                        if (series.GetTitle(out strTemp))
                        {
                            iItemCount++;
                            if (series is PointLineSeriesPolar && (series as PointLineSeriesPolar).m_ColorStyle != PaletteColorStyle.Single && series.m_palette != null && series.m_palette.Steps.Count > 0)
                            {
                                //Color palette.
                                RectangleRD size = GetSizeMethod(strTemp, lbpd.m_iLegendBoxFontHeight);
                                PointLineSeriesPolar lb = series as PointLineSeriesPolar;

                                LegendHelper.AdjustLegendBoxRectSizeForColorScale(lbp, lbp.m_scale, lbpd.m_bAllSeriesHaveColorPalette,
                                    4, GetSizeMethod, ref lbpd.m_rectWidth, lb, lb.m_palette, lb.m_strLegendBoxValuesFormat, ref size);
                            }
                            else
                            {
                                ViewBase.PrepareLegendTextItem(GetSizeMethod, lbp, lbpd, strTemp);
                            }
                        }
                    }
                }

                foreach (Sector sector in m_listSectors)
                {
                    if (sector.m_title != null && sector.m_bShowInLegendBox)
                    {
                        iItemCount++;
                        ViewBase.PrepareLegendTextItem(GetSizeMethod, lbp, lbpd, sector.m_title.m_strTitleText);
                    }
                }

                lbpd.m_iMaxTextWidth = Math.Max(lbpd.m_iMaxTextWidth, lbpd.m_iLegendTitleWidth);
                lbpd.m_iMaxTextWidth = Math.Max(lbpd.m_iMaxTextWidth, (int)lbpd.m_rectWidth);

                // By default all items go on a single row.
                lbpd.m_iColumnCount = iItemCount;
                lbpd.m_iRowCount = 1;

                // Wraps only for HorizontalRowSpan, and only when the widest item times the item
                // count exceeds the legend area width.
                if (lbpd.m_iMaxTextWidth * iItemCount > chart.m_legendAreaWidth && lbp.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // For example, 5 items at 100 px in a 220 px area give ceil(500 / 220) = 3
                    // rows. There are never more rows than items.
                    lbpd.m_iRowCount = (int)Math.Ceiling(((float)lbpd.m_iMaxTextWidth * (float)iItemCount) / chart.m_legendAreaWidth);
                    if (lbpd.m_iRowCount > iItemCount)
                    {
                        lbpd.m_iRowCount = iItemCount;
                    }

                    // The column count is fixed at floor(items / rows). Rows grow until the grid
                    // holds every item: with 5 items and 3 rows, the column count is 1, so the
                    // rows rise to 5.
                    lbpd.m_iColumnCount = (int)Math.Floor(((float)iItemCount / (float)lbpd.m_iRowCount));
                    while (lbpd.m_iColumnCount > 0)
                    {
                        if ((lbpd.m_iColumnCount) * lbpd.m_iRowCount >= iItemCount)
                        {
                            break;
                        }
                        lbpd.m_iRowCount++;
                    }
                }
            }
            else
            {
                // Vertical layouts: each series with a title and each shown sector with a title
                // adds one item height. The widest item sets the rectangle width.
                int itemsHeight = 0;

                if (lsbTemp != null)
                {
                    foreach (SeriesBasePolar series in lsbTemp)
                    {
                        if (series.GetTitle(out strTemp))
                        {
                            RectangleRD size = GetSizeMethod(strTemp, lbpd.m_iLegendBoxFontHeight);
                            itemsHeight += lbpd.m_iItemHeight;

                            bool bColorScale = false;
                            if (series is PointLineSeriesPolar)
                            {
                                PointLineSeriesPolar lb = series as PointLineSeriesPolar;
                                if (lb != null && lb.m_ColorStyle != PaletteColorStyle.Single && lb.m_palette != null && lb.m_palette.Steps.Count > 0)
                                {
                                    LegendHelper.AdjustLegendBoxRectSizeForColorScale(lbp, lbp.m_scale, lbpd.m_bAllSeriesHaveColorPalette,
                                        4, GetSizeMethod, ref lbpd.m_rectWidth, lb, lb.m_palette, lb.m_strLegendBoxValuesFormat, ref size);
                                    bColorScale = true;
                                }
                            }

                            if (!bColorScale)
                            {
                                // Item width is 4 px padding, plus the text and 4 px, plus the
                                // checkbox and 4 px when shown, plus the icon and 4 px when shown.
                                int itemWidth = 4;
                                itemWidth += (int)size.Width + 4;
                                if (lbp.m_bShowCheckboxes == true)
                                {
                                    itemWidth += lbp.m_iCheckBoxSize + 4;
                                }
                                if (lbp.m_bShowIcons == true)
                                {
                                    itemWidth += lbp.m_iIconSize + 4;
                                }

                                if (lbpd.m_rectWidth < itemWidth)
                                {
                                    lbpd.m_rectWidth = itemWidth;
                                }
                            }
                        }
                    }
                }

                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        if (sector.m_title != null && sector.m_bShowInLegendBox)
                        {
                            itemsHeight += lbpd.m_iItemHeight;

                            string strStemp = sector.m_title.m_strTitleText;
                            RectangleRD size = GetSizeMethod(strStemp, lbpd.m_iLegendBoxFontHeight);

                            int itemWidth = 4;
                            itemWidth += (int)size.Width;
                            if (lbp.m_bShowCheckboxes == true)
                            {
                                itemWidth += lbp.m_iCheckBoxSize + 4;
                            }
                            if (lbp.m_bShowIcons == true)
                            {
                                itemWidth += lbp.m_iIconSize + 4;
                            }

                            if (lbpd.m_rectWidth < itemWidth)
                            {
                                lbpd.m_rectWidth = itemWidth;
                            }
                        }
                    }
                }

                int headersHeight = 0;
                // Header rows for SeriesType are counted per non-empty list, regardless of the
                // legend-visibility flags. For Axes there is one header row per axis.
                if (lbp.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    if(m_listPolarLineSeries != null && m_listPolarLineSeries.Count > 0)
                    {
                        headersHeight += lbpd.m_iItemHeight;
                    }

                    if (m_listAreaSeriesPolar != null && m_listAreaSeriesPolar.Count > 0)
                    {
                        headersHeight += lbpd.m_iItemHeight;
                    }

                    if (m_listSectors != null && m_listSectors.Count > 0)
                    {
                        headersHeight += lbpd.m_iItemHeight;
                    }
                }
                else if (lbp.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    headersHeight += m_listAxesPolar != null ? m_listAxesPolar.Count * lbpd.m_iItemHeight : 0;
                }

                int legendHeight = itemsHeight + headersHeight;

                lbpd.m_iMaxTextWidth = Math.Max(lbpd.m_iMaxTextWidth, (int)lbpd.m_rectWidth);
                lbpd.m_iMaxTextWidth = Math.Max(lbpd.m_iMaxTextWidth, lbpd.m_iLegendTitleWidth + lbp.m_iCheckBoxSize);

                // The row count is the number of whole item heights in the total height.
                lbpd.m_iRowCount = (int)((float)legendHeight / (float)lbpd.m_iItemHeight);
                // Splits into columns only for VerticalColumnSpan and only when the content is
                // taller than the legend area.
                if (legendHeight > chart.m_legendAreaHeight && lbp.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // For example, 7 items of 20 px make 140 px of content in a 100 px area. That
                    // gives ceil(1.4) = 2 columns and (int)(140 / 2 / 20) = 3 rows. Since 2 × 3 <
                    // 7, the columns grow to 3, which holds all 7 items in 9 cells.
                    lbpd.m_iColumnCount = (int)Math.Ceiling((float)legendHeight / (float)chart.m_legendAreaHeight);
                    lbpd.m_iRowCount = (int)((float)legendHeight / (float)lbpd.m_iColumnCount / lbpd.m_iItemHeight);

                    while (lbpd.m_iRowCount > 0)
                    {
                        if ((lbpd.m_iColumnCount * lbpd.m_iRowCount) >= (legendHeight / lbpd.m_iItemHeight))
                        {
                            break;
                        }

                        lbpd.m_iColumnCount++;
                    }
                }
            }

            #region Set content rectangle.
            // Converts the column and row counts, item size and margin into the legend's content
            // offsets and limits.
            LegendHelper.Calculate2dContentRectOffsets(chart, lbp,
                lbpd.m_iColumnCount,
                lbpd.m_iMaxTextWidth,
                lbpd.m_iRowCount,
                lbpd.m_iItemHeight,
                out lbpd.m_dOffsetX,
                out lbpd.m_dOffsetY,
                out lbpd.m_dLimitX,
                out lbpd.m_dLimitY,
                lbpd.m_iLegendBoxMarginX);
            #endregion

            return lbpd;
        }
        #endregion

        #region CreateDefaultPolarAxes
        /// <summary>
        /// Builds a one-axis list for use as a default. The axis is created without an owner view.
        /// </summary>
        public static List<AxisPolar> CreateDefaultPolarAxes()
        {
            return new List<AxisPolar>() { new AxisPolar() };
        }
        #endregion

        #region Properties
        /// <summary>
        /// Polar axis list.
        /// </summary>
        [Category("Chart")]
        [Description("Polar axis list.")]
        public List<AxisPolar> Axes
        {
            // Returns the live list. Adding or removing axes through it is detected later by the
            // cached-count comparison in CheckFlags and ObjectChanged.
            get
            {
                return m_listAxesPolar;
            }
            // Axes in the old list that the new list does not contain are disposed. Axes that
            // appear in both are kept. The old list is then cleared, except when it is the same
            // instance as the value, since clearing would also empty the new list.
            set
            {
                //dispose old axes
                foreach (AxisPolar axis in m_listAxesPolar)
                {
                    if (axis != null && (value == null || !value.Contains(axis)))
                    {
                        axis.Dispose();
                    }
                }
                if (!ReferenceEquals(m_listAxesPolar, value))
                {
                    m_listAxesPolar.Clear();
                }

                m_listAxesPolar = value;

                if (m_listAxesPolar != null)
                {
                    // An empty list gets one default axis owned by this view, so the view always
                    // keeps at least one axis.
                    if (m_listAxesPolar.Count < 1)
                    {
                        m_listAxesPolar.Add(new AxisPolar(this));
                    }

                    foreach (AxisPolar item in m_listAxesPolar)
                    {
                        // Registers every axis with this view as its owner.
                        item.ObjectChanged(this);
                    }
                }
                else
                {
                    // A null value is replaced through SetAxisDefaultValues with a new list
                    // holding one axis, and the cached count and positions are updated there.
                    SetAxisDefaultValues();
                }

                if (m_chart != null)
                {
                    m_chart.ExcludeRenderDebug();
                }
                // Records the property change so it is tracked through ObjectChanged.
                SetData(this, this, 0, "");
            }
        }

        /// <summary>
        /// Visible views center as unit circle coordinates.
        /// </summary>
        [Category("Chart")]
        [Description("Visible views center as unit circle coordinates.")]
        public PointUnitCircle ZoomCenter
        {
            get { return m_pucZoomCenter; }
            set
            {
                // Goes through SetZoomCenter, which disposes the previous center object and may
                // copy the old values into the new one if the base rejects it.
                SetZoomCenter(value);
            }
        }


        /// <summary>
        /// Auto Placement of Amplitude Axis.
        /// </summary>
        [Description("Auto Placement of Amplitude Axis.")]
        [DefaultValue(true)]
        public bool AxisAutoPlacement
        {
            get
            {
                return this.m_bAxisAutoPlacement;
            }
            set
            {
                // The positions are recomputed right away, so toggling this takes effect without
                // an axis-count change.
                this.m_bAxisAutoPlacement = value;
                this.UpdateAxisPositions();
                this.SetData(this, this, 1024, null);
            }
        }

        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary>
        [Category("Chart")]
        [Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursorPolar DataCursor
        {
            get { return m_dataCursor; }
            set
            {
                // The previous cursor is disposed when a different one is assigned. A null value
                // leaves the view without a cursor.
                DataCursorSet(value);
                SetData(this, this, 0, "");
            }
        }
        #endregion

        #region Data cursor
        /// <summary>
        /// Free the data cursor calculated values.
        /// </summary>
        private void DataCursorFreeDrawData(bool bReset)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeCalcValues(bReset);
            }
        }
        #region DataCursorSet
        /// <summary>
        /// Swaps in a new polar cursor. The old one is disposed only if it is a different instance,
        /// so assigning the current cursor again keeps it alive. A non-null new cursor is then
        /// registered with this view through ObjectChanged.
        /// </summary>
        internal void DataCursorSet(DataCursorPolar newDataCursor)
        {
            if (m_dataCursor != null && ReferenceEquals(m_dataCursor, newDataCursor) == false)
            {
                m_dataCursor.Dispose();
            }

            m_dataCursor = newDataCursor;

            if (m_dataCursor != null)
            {
                m_dataCursor.ObjectChanged(this);
            }
        }
        #endregion
        #endregion / Data cursor
    }
}
