/*
 * Implements a polar chart view that owns a collection of polar axes and a polar data cursor, and
 * routes layout, pointer input and legend measurement across its axes, line series, area series,
 * sectors, annotations and event markers. The Axes and DataCursor dependency properties feed
 * backing fields through their change callbacks, and the rest of the class reads those fields. A
 * cached axis count is compared with the collection size in SetOwner and ProcessPendingChanges; a
 * mismatch frees draw data, spreads the axes into angular sectors and reruns the view layout.
 * Pointer handlers let the base class try first, then test axes for ObjectType.Axis and line and
 * area series for ObjectType.Series, starting from the end of each list. LayoutLegendBox measures
 * entries, headers and palette scales into a LegendBoxLayouted and sizes its rows, columns and
 * cells.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Arction.RenderingDefinitions;
using Arction.Wpf.ChartingMVVM.Annotations;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.DataCursor;
using Arction.Wpf.ChartingMVVM.EventMarkers;
using Arction.Wpf.ChartingMVVM.SeriesPolar;
using Arction.Wpf.ChartingMVVM.Titles;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.ViewPolar
{
	/// <summary>
	/// Polar coordinate system <see cref="ViewPolar"/>.
	/// 
	/// <para>
	/// Used inside <see cref="LightningChart"/>.
	/// </para>
	/// 
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class ViewPolar : ViewPolarBase
	{
		#region Fields

		/// <summary>
		/// Axis count recorded at the last placement. A difference from m_listAxesPolar.Count is
		/// how SetOwner and ProcessPendingChanges notice axes that were added or removed. It is not
		/// serialized, so it starts at zero after deserialization.
		/// </summary>
		[NonSerialized]
		protected int m_iAxisCount;

		/// <summary>
		/// Backing field for the DataCursor property. OnDataCursorChanged and SetDataCursor keep it
		/// in step, and GetDataCursor and the draw-data release methods read it.
		/// </summary>
		internal DataCursorPolar m_dataCursor;

		/// <summary>
		/// Backing field for the Axes property, assigned through OnAxesChanged and cleared on
		/// dispose. It may be null, which most methods check before use.
		/// </summary>
		internal AxisPolarCollection m_listAxesPolar;

		/// <summary>
		/// Mirrors the AxisAutoPlacement property and starts true to match that property's metadata
		/// default. PlaceAxes spreads sector starts only while it is set.
		/// </summary>
		internal bool m_bAxisAutoPlacement = true;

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
		/// <param name="owner">The owner.</param>
		public ViewPolar(LightningChart owner) : base(owner)
		{
		}
		#endregion

		#region Initialization

        /// <summary>
        /// Assigning Axes goes through the dependency property, so OnAxesChanged attaches the new
        /// empty collection and stores it in m_listAxesPolar before the data cursor is created and
        /// before the base construction runs.
        /// </summary>
        protected override void Construct()
        {
            Axes = new AxisPolarCollection();
            InitializeChildren();
            base.Construct();
        }

		/// <summary>
		/// Initializes the children.
		/// </summary>
		internal override void InitializeChildren()
		{
			// The cursor is created with this view passed in and then pushed into the DataCursor
			// property with SetCurrentValue. That runs OnDataCursorChanged, so the backing field
			// and the property refer to the same object.
			m_dataCursor = new DataCursorPolar(this);
            SetCurrentValue(DataCursorProperty, m_dataCursor);
		}

		#endregion

		#region Resources

		protected override void Dispose(bool disposing)
		{
			// Axes and cursor are disposed only on the managed path. The references are cleared on
			// both paths, so later calls find null.
			if(disposing)
			{
                if(m_listAxesPolar != null)
                {
                    m_listAxesPolar.DisposeItems();
                }

				if(m_dataCursor != null)
				{
					m_dataCursor.Dispose();
				}
			}

			m_listAxesPolar = null;
			m_dataCursor = null;

			FreeDataCursorDrawData(disposing);
			base.Dispose(disposing);
		}
		#endregion

		#region Revision Methods

		/// <summary>
		/// Sets the owner of the view and its axes.
		/// </summary>
		internal override bool SetOwner(IChartNodeInt owner)
		{
			// Base ownership is set first, then every axis is re-parented to this view. A change
			// reported by either step is OR-ed into the result.
			bool bChanged = base.SetOwner(owner);

            if(m_listAxesPolar != null)
            {
                IList<AxisPolar> listAxesPolar = m_listAxesPolar;
                if(listAxesPolar != null)
                {
                    foreach(AxisPolar axis in listAxesPolar)
                    {
                        bChanged |= axis.SetOwner(this);
                    }
                }
            }

            // Axes added or removed since the last placement are handled here as part of the owner
            // change, and a reported count change also counts as a change of this call.
            if(m_listAxesPolar != null && m_listAxesPolar.Count != m_iAxisCount)
            {
                bChanged |= HandleAxisCountChanged();
            }

			return bChanged;
		}

		/// <summary>
		/// Gives each axis its AngleSectorStart by stepping a running angle through the collection
		/// in list order. With auto placement on, the step is a full turn divided by the axis
		/// count: four axes get 0, π/2, π and 3π/2 radians. With auto placement off, the step stays
		/// zero and every axis starts at 0.
		/// </summary>
		private void PlaceAxes()
		{
			double dAngleSectorStart = 0;
			double dAngleSectorIncrement = 0;

			//Get sectors - try to distribute them equally
			if(m_bAxisAutoPlacement)
			{
			    // The increment is stored as a negative value and subtracted below, so the sector
			    // starts grow with each axis.
			    dAngleSectorIncrement = -2.0 * Math.PI / m_listAxesPolar.Count;
			}

            foreach (var axisPolar in m_listAxesPolar)
			{
                axisPolar.AngleSectorStart = dAngleSectorStart;
                dAngleSectorStart -= dAngleSectorIncrement;
            }
		}

		internal override void NotifyChange(object sender, object issuer, uint flags, string reason)
		{
			base.NotifyChange(sender, issuer, flags, reason);
		}

		internal override DataCursor.DataCursor GetDataCursor()
		{
			return m_dataCursor;
		}

		/// <summary>
		/// Ensures at least one axis. A null or empty collection is replaced by a new one holding a
		/// single AxisPolar, while a non-empty collection is kept as it is. In both cases the count
		/// is recorded and the sectors are placed.
		/// </summary>
		private void CreateDefaultAxisIfNeeded()
		{
            if(m_listAxesPolar == null || m_listAxesPolar.Count == 0)
            {
                m_listAxesPolar = new AxisPolarCollection();

                //Update dependency property
                SetCurrentValue(AxesProperty, m_listAxesPolar);

                // The collection is put into the property before the axis is added, so
                // OnAxesChanged runs while it is still empty and reowns nothing. The axis is
                // therefore created with this view passed in.
                AxisPolar axisPolar = new AxisPolar(this);
                m_listAxesPolar.Add(axisPolar);
            }

			m_iAxisCount = m_listAxesPolar.Count;
			PlaceAxes();
		}

		public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
		{
			base.FreeMarkersDrawData(creatingDeviceOrDisposing);
		}

        /// <summary>
        /// Reports true when the axis count changed or the base had pending changes. The count
        /// check runs before the base processing, so axes are re-placed first. The render host's
        /// sampling variables are reset on every call whenever a host exists.
        /// </summary>
        internal override bool ProcessPendingChanges() {
            bool bChanged = false;

            //Auto Number if necessary.
            if (m_listAxesPolar != null && m_iAxisCount != m_listAxesPolar.Count) {
                bChanged = true;
                // The return value is not needed here, because the count mismatch was already
                // found by the check above.
                HandleAxisCountChanged();
            }

            if (base.ProcessPendingChanges()) {
                bChanged = true;
            }

            if (RenderHost != null)
            {
                RenderHost.ResetSamplingVariables();
            }

            return bChanged;
        }

		/// <summary>
		/// Reacts to added or removed axes. It resets sampling, frees view draw data and refreshes
		/// a visible legend box. It then records the new count, re-places the sectors and reruns
		/// the layout through HandleViewChanged. It returns whether the count differed from the
		/// cached value.
		/// </summary>
		private bool HandleAxisCountChanged()
        {
            if(RenderHost != null)
            {
                RenderHost.ResetSamplingVariables();
            }

            FreeViewDrawData();

            if(m_legendBox != null && m_legendBox.m_bVisible)
            {
                InvalidateLegendBox();
            }

            // This must be read before the next line overwrites the cached count, or the method
            // would always report false.
            bool bReturn = m_iAxisCount != m_listAxesPolar.Count;
            m_iAxisCount = m_listAxesPolar.Count;

            PlaceAxes();
            HandleViewChanged();
            return bReturn;
        }

		/// <summary>
		/// Releases the cached draw data of every axis and the marker draw data of every sector, so
		/// they are rebuilt on the next render. Series, annotations and the data cursor are not
		/// touched here.
		/// </summary>
		internal override void FreeViewDrawData()
		{
			if(m_listAxesPolar != null)
			{
				foreach(AxisPolar axisPolar in m_listAxesPolar)
				{
					axisPolar.FreeDrawData();
				}
			}

			if(m_listSectors != null)
			{
                IList<Sector> listSectors = m_listSectors;
                if(listSectors != null)
                {
                    foreach(Sector sector in listSectors)
                    {
                        sector.FreeMarkersDrawData();
                    }
                }
			}
		}

        /// <summary>
        /// Releases draw data only for the objects bound to one axis: its annotations, its series
        /// and its sectors' markers. The data cursor is freed whatever the axis, using the view's
        /// current m_drawDataFreeMode. Its markers are forced only when that mode is Disposing.
        /// WheelScrolled uses this after a single-axis rotation.
        /// </summary>
        private void FreeAxisRelatedDrawData(AxisPolar axisPolar)
        {
            if(m_listAnnotations != null)
            {
                foreach(AnnotationPolar annotation in m_listAnnotations)
                {
                    if(annotation.Axis == axisPolar)
                    {
                        annotation.FreeDrawData(DrawDataFreeMode.Normal);
                    }
                }
            }

            List<SeriesBasePolar> seriesList = GetSeriesListPolar();
            if(seriesList != null)
            {
                IList<SeriesBasePolar> seriesListPolar = seriesList;
                if(seriesListPolar != null)
                {
                    foreach(SeriesBasePolar seriesBase in seriesListPolar)
                    {
                        if(seriesBase.Axis == axisPolar)
                        {
                            seriesBase.FreeDrawData(false);
                        }
                    }
                }
            }

            if(m_listSectors != null)
            {
                IList<Sector> listSectors = m_listSectors;
                if(listSectors != null)
                {
                    foreach(Sector sector in listSectors)
                    {
                        if(sector.Axis == axisPolar)
                        {
                            sector.FreeMarkersDrawData();
                        }
                    }
                }
            }

            if(m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_drawDataFreeMode);
            }

            FreeDataCursorDrawData(m_drawDataFreeMode == DrawDataFreeMode.Disposing);
        }

        /// <summary>
        /// Check mouse device button down against objects.
        /// </summary>
        protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            // The base check runs first. If it claims the press, none of the view's axes or series
            // are tested.
            if(base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
            {
                return true;
            }

            //Inside Graph Area (InnerArea)
            switch(type)
            {
                case ObjectType.Axis:
                    // Axes are tested from the last index down, so a later axis wins where several
                    // overlap. A hidden axis, or one that shows neither its diameter line nor its
                    // angular circle, cannot take the press.
                    for(int iAxis = m_listAxesPolar.Count - 1; 0 <= iAxis; iAxis--)
                    {
                        AxisPolar axisPolar = m_listAxesPolar[iAxis];
                        if(axisPolar.m_bVisible)
                        {
                            if (axisPolar.m_bDiamAxisLineVisible || axisPolar.m_bAngularAxisCircleVisible)
                            {
                                if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axisPolar))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;
                // Line series are tested before area series, each list from its end. The first
                // object that accepts the press ends the search with true.
                case ObjectType.Series:

                    //Series
                    for(int iSeries = m_listPolarLineSeries.Count - 1; 0 <= iSeries; iSeries--)
                    {
                        PointLineSeriesPolar series = m_listPolarLineSeries[iSeries];
                        if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
                        {
                            return true;
                        }
                    }
                    for(int iSeries = m_listAreaSeriesPolar.Count - 1; 0 <= iSeries; iSeries--)
                    {
                        AreaSeriesPolar series = m_listAreaSeriesPolar[iSeries];
                        if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
                        {
                            return true;
                        }
                    }
                    break;
            }

            return false;
        }

		/// <summary>
		/// Check mouse device button up against objects.
		/// </summary>
		protected override void DeviceButtonUpCheck(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool Front = true)
		{
			// Unlike the press check, the release is passed to every axis or series in the
			// matching list, with no early return. The ref flags carry the moused-object and exit
			// state from one handler to the next.
			base.DeviceButtonUpCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

			//On Chart Area
			switch(Type)
			{
				case ObjectType.Axis:

                    if(0 < m_listAxesPolar.Count)
                    {
                        for (int iAxis = m_listAxesPolar.Count - 1; 0 <= iAxis; iAxis--)
                        {
                            AxisPolar axisPolar = m_listAxesPolar[iAxis];
                            // Each axis receives the view's current center before it handles the
                            // release, matching what the click and move checks do.
                            axisPolar.UserCenterCoordsFloat = UserCenterCoordFloat;
                            UserInteractiveObject userInteractiveObject = axisPolar;
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, userInteractiveObject);
                        }
                    }

				break;
				case ObjectType.Series:

                    if(0 < m_listPolarLineSeries.Count)
				    {
                        for (int iSeries = m_listPolarLineSeries.Count - 1; 0 <= iSeries; iSeries--)
                        {
                            UserInteractiveObject series = m_listPolarLineSeries[iSeries];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
                        }
                    }
                    if(0 < m_listAreaSeriesPolar.Count)
                    {
                        for(int iSeries = m_listAreaSeriesPolar.Count - 1; 0 <= iSeries; iSeries--)
                        {
                            UserInteractiveObject series = m_listAreaSeriesPolar[iSeries];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
                        }
                    }
                break;
			}
		}

		/// <summary>
		/// Check mouse click against objects.
		/// </summary>
		protected override bool DeviceButtonClickCheck(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
		{
			// The base class gets the click first. Only when it declines are axes or series
			// tested.
			if(base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front))
			{
				return true;
			}

			switch(Type)
			{
                case ObjectType.Axis:
                {
                    int iCount = m_listAxesPolar.Count;
                    if(0 < iCount)
                    {
                        for(int iAxis = iCount - 1; 0 <= iAxis; iAxis--)
                        {
                            AxisPolar axisPolar = m_listAxesPolar[iAxis];
                            axisPolar.UserCenterCoordsFloat = UserCenterCoordFloat;

                            axisPolar.HandleMouseEvent(eventArguments, eventType, LightningChart.DoubleClick.No, false, bIsOutsideGraphArea, false);
                            // An axis counts as clicked only when its handler leaves both a mouse
                            // action state and a mouse-over state. Series need only the action
                            // state. The first match, from the end of each list, becomes the
                            // interaction state's clicked object.
                            if(axisPolar.m_eMouseActionState != UserInteractiveObject.MouseActionState.Nothing && axisPolar.m_mouseOverState != AxisPolar.MouseOverState.Nothing)
                            {
                                m_interactionState.ClickedObject = axisPolar;
                                return true;
                            }
                        }
                    }
				}
                break;
				case ObjectType.Series:

                    {
                        int iCount = m_listPolarLineSeries.Count;
                        if(0 < iCount)
                        {
                            for(int iSeries = iCount - 1; 0 <= iSeries; iSeries--)
                            {
                                PointLineSeriesPolar series = m_listPolarLineSeries[iSeries];
                                series.HandleMouseEvent(eventArguments, eventType, LightningChart.DoubleClick.No, false, bIsOutsideGraphArea, false);
                                if(series.m_eMouseActionState != UserInteractiveObject.MouseActionState.Nothing)
                                {
                                    m_interactionState.ClickedObject = series;
                                    return true;
                                }
                            }
                        }
                        int count = m_listAreaSeriesPolar.Count;
                        if(0 < count)
                        {
                            for(int i = count - 1; 0 <= i; i--)
                            {
                                AreaSeriesPolar series = m_listAreaSeriesPolar[i];
                                series.HandleMouseEvent(eventArguments, eventType, LightningChart.DoubleClick.No, false, bIsOutsideGraphArea, false);
                                if(series.m_eMouseActionState != UserInteractiveObject.MouseActionState.Nothing)
                                {
                                    m_interactionState.ClickedObject = series;
                                    return true;
                                }
                            }
                        }
                        break;
                    }
			}

			return false;
		}

		/// <summary>
		/// Clears the mouse-over state of every axis before a new round of device checks, so the
		/// axis test in DeviceButtonClickCheck sees only states set during that round.
		/// </summary>
		protected override void UserDeviceCheckStarting()
		{
			foreach(AxisPolar axis in m_listAxesPolar)
			{
				axis.m_mouseOverState = AxisPolar.MouseOverState.Nothing;
			}
		}

		/// <summary>
		/// Handle the event when mouse is moved.
		/// </summary>
		protected override bool HandleDeviceMoved(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
		{
			// Same order as the press check: the base first, then axes or series from the end of
			// their lists. The object passed as mibHandled is skipped in every list, and the first
			// object that accepts the move returns true.
			if(base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
			{
				return true;
			}
			switch(Type)
			{
				case ObjectType.Axis:
					for(int iAxis = m_listAxesPolar.Count - 1; 0 <= iAxis; iAxis--)
					{
						AxisPolar axis = m_listAxesPolar[iAxis];
						axis.UserCenterCoordsFloat = UserCenterCoordFloat;
						if(axis != mibHandled)
						{
							if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axis))
							{
								return true;
							}
						}
					}
				break;
				case ObjectType.Series:

					for(int iSeries = m_listPolarLineSeries.Count - 1; 0 <= iSeries; iSeries--)
					{
						SeriesBasePolar series = m_listPolarLineSeries[iSeries];
						if(series != mibHandled)
						{
							if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
							{
								return true;
							}
						}
					}
					for(int iSeries = m_listAreaSeriesPolar.Count - 1; 0 <= iSeries; iSeries--)
					{
						SeriesBasePolar series = m_listAreaSeriesPolar[iSeries];
						if(series != mibHandled)
						{
							if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
							{
								return true;
							}
						}
					}
				break;
			}

			return false;
		}

		/// <summary>
		/// Input mouse wheel scroll event.
		/// </summary>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			// Without an owning view the wheel event is reported as unhandled.
			if(my_view2d == null)
			{
				return false;
			}

			// The axis pass runs only when an axis wheel action is set; otherwise the event goes
			// straight to the base class. bRotate is true only for Rotate, and bPan and bZoom only
			// for Pan and Zoom. In RotateAll, PanAll and ZoomAll the loop below therefore only
			// marks the gesture, and the later all-axes blocks apply it.
			if(m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.Nothing)
			{
				bool bHandled = false;
				bool bRotated = false;
				bool bRotate = m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate;
				bool bPan = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan;
				bool bZoom = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom;

				// The pointer position is rounded to whole pixels for the angular and amplitude
				// hit tests.
				PointInt pointMouse = new Double2(eventArguments.Position.X, eventArguments.Position.Y).AsRenderingDefinitionsPointInt(PixelRounding.Round);

				int iX = pointMouse.X;
				int iY = pointMouse.Y;
				bool bDeltaPositive = 0 < eventArguments.Delta;

				foreach(AxisPolar axis in m_listAxesPolar)
				{
					// Rotation takes precedence. Once an angular axis is hit, bRotated stays set
					// and no later axis in the loop is panned or zoomed, although later angular
					// axes under the pointer can still rotate.
					if(m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.Nothing && axis.IsMouseOverAngularAxis(iX, iY))
					{
						if(bRotate)
						{
                            // Each wheel step moves the origin by one degree, and XOR with
                            // m_bReversed flips the sign. A positive delta gives +1 on a normal
                            // axis and -1 on a reversed one. The radian value, the transformer and
                            // the dependency property are then brought in line with the degree
                            // value.
                            axis.m_dAngleOriginUI += bDeltaPositive ^ axis.m_bReversed ? 1 : -1;
                            axis.m_dAngleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                            axis.ApplyAxisTransformer();
                            axis.SetCurrentValue(AxisPolarBase.AngleOriginProperty, axis.m_dAngleOriginUI);
                            axis.m_bDirty = true;
                            // Only data tied to this axis is freed here; the whole view's draw
                            // data is freed once after the loop.
                            FreeAxisRelatedDrawData(axis);
						}
						bRotated = true;
					}
					if(!bRotated && m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.Nothing && axis.IsMouseOverAmplitudeAxis(iX, iY))
					{
						if(bPan)
						{
                            WheelPanOnAxis(bDeltaPositive, axis);
                        }
						else if(bZoom)
						{
                            WheelZoomOnAxis(bDeltaPositive, axis, iX, iY);
                        }
						bHandled = true;
					}
				}

				// RotateAll turns every axis by the same one-degree rule, not just the hovered
				// one. It then frees all view draw data, raises a view change and returns.
				if(bRotated && m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll)
				{
					foreach(AxisPolar axis in m_listAxesPolar)
                    {
                        axis.m_dAngleOriginUI += bDeltaPositive ^ axis.m_bReversed ? 1 : -1;
                        axis.m_dAngleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                        axis.ApplyAxisTransformer();
                        axis.SetCurrentValue(AxisPolarBase.AngleOriginProperty, axis.m_dAngleOriginUI);
                        axis.m_bDirty = true;
                    }
					FreeViewDrawData();
					OnViewChanged(false);
					return true;
				}
				else if(!bRotated && bHandled)
				{
					// PanAll and ZoomAll apply the gesture found on any one amplitude axis to
					// every axis, using the same delta sign and pointer position.
					if(m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
					{
						foreach(AxisPolar axis in m_listAxesPolar)
						{
                            WheelPanOnAxis(bDeltaPositive, axis);
                        }
						FreeViewDrawData();
						OnViewChanged(false);
						return true;
					}
					else if(m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
					{
						foreach(AxisPolar axis in m_listAxesPolar)
						{
                            WheelZoomOnAxis(bDeltaPositive, axis, iX, iY);
                        }
						FreeViewDrawData();
						OnViewChanged(false);
						return true;
					}
				}
				// This is reached for single-axis Rotate, Pan or Zoom. The view's draw data is
				// freed and one view change is raised for the whole loop.
				if((bHandled || bRotated))
				{
					FreeViewDrawData();
					OnViewChanged(false);
					return true;
				}
			}
            // No axis was under the pointer, or no axis wheel action is set, so the base class
            // handles the wheel.
            return base.WheelScrolled(eventArguments, chart);
        }

        /// <summary>
        /// Event markers depend on the view geometry, so after the base has run their draw data is
        /// freed with the same force flag.
        /// </summary>
        internal override void OnViewChanged(bool force = false)
        {
            base.OnViewChanged(force);

            if(m_listEventMarkers != null)
            {
                IList<PolarEventMarker> listEventMarkers = m_listEventMarkers;
                if(listEventMarkers != null)
                {
                    foreach(PolarEventMarker eventMarker in listEventMarkers)
                    {
                        eventMarker.FreeDrawData(force);
                    }
                }
            }
        }

		/// <summary>
		/// Calculate the radius for a view.
		/// </summary>
		protected override double CalcRadius(double zoomFactor)
		{
            // The radius is derived from the first axis only, and is zero when the view has no
            // axes.
            if (m_listAxesPolar.Count <= 0) return 0;
			return CalcRadius(zoomFactor, m_listAxesPolar[0] as AxisRoundBase);
		}

		/// <summary>
		/// View changed.
		/// </summary>
		protected override void HandleViewChanged()
		{
			// Computes each axis's pixel diameter from the zoomed natural diameter. An axis that
			// does not reuse the previous diameter loses the label width reserved by the axis
			// before it. The first axis sets m_dViewDiameter, and half of that becomes the ideal
			// pixel size. Sectors are then invalidated, the base runs, a moved center is pushed to
			// the axes and the series sizes are recomputed.
			if(m_listAxesPolar != null)
			{
                //Center UnitCircle Coords
                PointFloat pointfCenter = UserCenterCoordFloat;
                
				//Inner view area
                double dViewAngularDiameter = m_fDiameterNaturalPx * m_dZoomScale;

				// For example, a natural diameter of 400 px at zoom scale 1.5 gives 600 px, and
				// m_dOuterRadSq below becomes 300² = 90000.
				double dViewAreaMax = m_fDiameterNaturalPx * m_dZoomScale;

				m_dViewAreaMax = dViewAreaMax;

                //Internal State
                if(RenderHost == null || RenderHost.m_rd == null)
                {
                    // Without a render device, text cannot be measured, so the method returns
                    // here. m_dViewAreaMax is already updated, but the base call and the series
                    // steps further down are skipped as well.
                    return;
                }

                double dAxisDiam = 0;
                bool bFirstAxis = true;
				//Get diameter of each axis, and wanted amount of space for axis ticks and label texts, so that axes could have different fonts.
				double dAxisLabelMinSpaceReserved = 0;  //minimum space reserved for axis labels

				IList<AxisPolar> listAxesPolar = m_listAxesPolar;
				foreach(AxisPolar axisPolar in listAxesPolar)
				{
					axisPolar.UserCenterCoordsFloat = pointfCenter; 

					//Determine the space available for drawing the axes
					if(!axisPolar.UsePreviousAxisDiameter)
					{
						// The reduction accumulates from axis to axis. If the first axis's labels
						// are 40 px wide, a second axis with a 600 px budget is laid out in 560
						// px. For the first axis the reserve is still 0.
						dViewAngularDiameter -= dAxisLabelMinSpaceReserved;
					}

					dAxisDiam = axisPolar.CalculateAxisDiameter(dViewAngularDiameter);

					//Save diameter
					axisPolar.DiameterPixels = dAxisDiam;

					if(bFirstAxis)
					{
						// Only the first axis in the collection defines the view diameter used for
						// the ideal pixel size.
						m_dViewDiameter = axisPolar.DiameterPixels;
						bFirstAxis = false;
					}

					axisPolar.m_layoutDirty = true;

                    //Find out the biggest label size.
                    RectangleRD rectangleLabel = RenderHost.GetTextExtent("999.99", axisPolar.m_labelsFont);
					
                    // Label height is measured from a fixed sample text in this axis's label font.
                    // The label width estimate produced here becomes the space reserved for the
                    // next axis.
                    axisPolar.SetLabelsSizeEstimations(rectangleLabel.Height);

					//Axis labels
					dAxisLabelMinSpaceReserved = axisPolar.m_fLabelWidth;

					axisPolar.m_layoutDirty = true;
					axisPolar.m_reservedSpaceDirty = true;
				}

                //Calc IdealPixelSize
                var idealPixelSize = (float)(m_dViewDiameter / 2);               
				
                // The ideal pixel size is the radius of the first axis in pixels, such as 300 for
                // a 600 px diameter.
                m_flIdealPixelSize = idealPixelSize;

				// The squared outer radius of the view area, computed from m_dViewAreaMax rather
				// than from an axis diameter.
				m_dOuterRadSq = Math.Pow(m_dViewAreaMax / 2.0, 2.0);

				//Set Sectors invalid.
				if(m_listSectors != null)
				{
					IList<Sector> listSectors = m_listSectors;
					if(listSectors != null)
					{
						foreach(Sector sector in listSectors)
						{
							// Sectors are flagged so that their geometry is rebuilt for the new
							// axis diameters.
							sector.m_bInvalidated = true;
						}
					}
				}
			}

			// The center is saved because the base call may move it. The axes receive the new
			// center only when it actually changed.
			var tempViewPolarUserCenterCoordFloat = UserCenterCoordFloat;
			base.HandleViewChanged();

			if(tempViewPolarUserCenterCoordFloat != UserCenterCoordFloat)
			{
				if(m_listAxesPolar != null)
				{
					foreach(AxisPolar axis in m_listAxesPolar)
					{
						axis.UserCenterCoordsFloat = UserCenterCoordFloat;
					}
				}
			}

			//Series - every value draw dirty

			if(m_listPolarLineSeries != null)
			{
				foreach(PointLineSeriesPolar series in m_listPolarLineSeries)
				{
					// Series sizes are recalculated after the base layout, so they use the final
					// diameters and center.
					series.RecalculateSize();
				}
			}
            if(m_listAreaSeriesPolar != null)
            {
                foreach(AreaSeriesPolar series in m_listAreaSeriesPolar)
                {
                    series.RecalculateSize();
                }
            }
		}

		/// <summary>
		/// Gets the view corner values by using the given axis.
		/// </summary>
		/// <param name="AxisIndex">Requested axis.</param>
		/// <param name="leftTopCorner">Corner.</param>
		/// <param name="rightBottomCorner">Corner.</param>
		public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
		{
            // Maps the view's top-left pixel (0,0) and its size, used as the bottom-right pixel,
            // back into polar values on the chosen axis. A null axis list throws Exception, and an
            // index past the last axis throws ArgumentException.
            if (m_listAxesPolar == null)
                throw new Exception("View has no AxesPolar.");

			if(AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("AxisIndex value is out of range. It should be between 0 and AxesPolar.Count - 1.");
            }
            var axis = m_listAxesPolar[AxisIndex];
            leftTopCorner = axis.CoordToValue(new PointFloat(0f, 0f), false);
            rightBottomCorner = axis.CoordToValue(new PointFloat(ViewSize), false);
		}

       /// <summary>
        /// Gets the view corner values by using specific axis.
        /// </summary>
        /// <param name="AxisIndex">Axis index where levels are taken from.</param>
        /// <param name="leftTopCorner">Left top corner.</param>
        /// <param name="rightTopCorner">Right top corner.</param>
        /// <param name="rightBottomCorner">Right bottom corner.</param>
        /// <param name="leftBottomCorner">Left bottom corner.</param>
        /// <exception cref="System.ArgumentException">AxisIndex value is out of range. It should be between 0 and AxisPolarCollection.Count - 1.</exception>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner, out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
        {
            if (m_listAxesPolar == null)
                throw new Exception("View has no AxesPolar.");

            if(AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("AxisIndex value is out of range. It should be between 0 and AxisPolarCollection.Count - 1.");
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];

            // This is the same conversion as the two-corner overload, applied to all four pixel
            // corners of the view.
            PointFloat size = ViewSize.AsPointFloat();

            leftTopCorner = axis.CoordToValue(new PointFloat(0f, 0f), false);
            rightTopCorner = axis.CoordToValue(new PointFloat(size.X, 0f), false);
            rightBottomCorner = axis.CoordToValue(size, false);
            leftBottomCorner = axis.CoordToValue(new PointFloat(0f, size.Y), false);
        }

		/// <summary>
		/// Zoom view to given area.
		/// </summary>
        /// <param name="Corner1">PointPolar defining first corner.</param>
        /// <param name="Corner2">PointPolar defining second corner.</param>
        /// <param name="AxisIndex">AxisPolar defining the corners by using.</param>
		public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0) {
			// Converts two polar corner values into pixel positions on the chosen axis. It forms a
			// rectangle from the first point, with the signed differences as width and height,
			// fits it to the view's aspect ratio and applies it with SetSize. Points (100,50) and
			// (300,250) give a rectangle at (100,50) sized 200 by 200.
			if(m_listAxesPolar == null)
            {
                throw new Exception("View has no AxesPolar.");
            }
            if(AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("AxisIndex value is out of range. It should be between 0 and AxesPolar.Count - 1.");
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];

            PointFloat point1 = axis.ValueToCoord(Corner1, false);
            PointFloat point2 = axis.ValueToCoord(Corner2, false);

            RectangleXYF newSize = new RectangleXYF( point1.X, point1.Y, point2.X - point1.X, point2.Y - point1.Y);

            FixAspectRatio(ref newSize, true);

            SetSize(newSize);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Replaces the zoom center with the given point object. If the base refuses the new
		/// center, the argument is overwritten with the current values, so the replacement keeps
		/// the old position. The view takes ownership of the new point and disposes the old one.
		/// </summary>
		private void SetZoomCenterPoint(PointUnitCircle circleCenter)
		{
			if(m_pucZoomCenter != circleCenter)
			{
				if(!base.SetZoomCenter(circleCenter, true))
				{
					circleCenter.SetValues(m_pucZoomCenter);
				}

				PointUnitCircle oldZoomCenter = m_pucZoomCenter;

				m_pucZoomCenter = circleCenter;
				m_pucZoomCenter.SetOwner(this);

				oldZoomCenter.Dispose();
			}
		}

        /// <summary>
        /// Releases the device objects of bitmap fills in annotations, sectors and series titles,
        /// and the style draw data of event marker symbols, before the base releases its own. Every
        /// link of each fill chain is null-checked, so objects without a fill are skipped.
        /// </summary>
        internal override void FreeContentsOfStyleDrawData()
        {
            if(m_listAnnotations != null)
            {
                IList<AnnotationPolar> listAnnotations = m_listAnnotations;
                if(listAnnotations != null)
                {
                    foreach(AnnotationPolar annotationPolar in listAnnotations)
                    {
                        if((annotationPolar.m_fill != null) && (annotationPolar.m_fill.m_bitmapFill != null))
                        {
                            annotationPolar.m_fill.m_bitmapFill.FreeDeviceDependentObjectAndFlushData();
                        }
                    }
                }
            }

            if(m_listEventMarkers != null)
            {
                IList<PolarEventMarker> listEventMarkers = m_listEventMarkers;
                if(listEventMarkers != null)
                {
                    foreach(PolarEventMarker eventMarker in listEventMarkers)
                    {
                        if(eventMarker.m_symbol != null)
                        {
                            eventMarker.m_symbol.FreeContentsOfStyleDrawData();
                        }
                    }
                }
            }

            if(m_listSectors != null)
            {
                IList<Sector> listSectors = m_listSectors;
                if(listSectors != null)
                {
                    foreach(Sector sector in listSectors)
                    {
                        if((sector.m_fill != null) && (sector.m_fill.m_bitmapFill != null))
                        {
                            sector.m_fill.m_bitmapFill.FreeDeviceDependentObjectAndFlushData();
                        }
                    }
                }
            }

            if(m_listAreaSeriesPolar != null)
            {
                IList<AreaSeriesPolar> listAreaSeriesPolar = m_listAreaSeriesPolar;
                if(listAreaSeriesPolar != null)
                {
                    foreach(AreaSeriesPolar series in listAreaSeriesPolar)
                    {
                        if((series.m_title != null) && (series.m_title.m_fill != null) && (series.m_title.m_fill.m_bitmapFill != null))
                        {
                            series.m_title.m_fill.m_bitmapFill.FreeDeviceDependentObjectAndFlushData();
                        }
                    }
                }
            }

            if(m_listPolarLineSeries != null)
            {
                IList<PointLineSeriesPolar> listPolarLineSeries = m_listPolarLineSeries;
                if(listPolarLineSeries != null)
                {
                    foreach(PointLineSeriesPolar series in listPolarLineSeries)
                    {
                        if((series.m_title != null) && (series.m_title.m_fill != null) && (series.m_title.m_fill.m_bitmapFill != null))
                        {
                            series.m_title.m_fill.m_bitmapFill.FreeDeviceDependentObjectAndFlushData();
                        }
                    }
                }
            }

            base.FreeContentsOfStyleDrawData();
        }
		
		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
		}

		#region LegendBoxPolar

        /// <summary>
        /// Measures the polar legend in stages. It decides whether a palette scale is shown,
        /// measures either the scales or the title lines, and fixes the line height. It then counts
        /// category headers or axis titles, measures the entries for a horizontal or vertical
        /// layout and derives rows and columns. CellSize turns these into box and icon-area sizes.
        /// Returns null when the owner is not a LightningChart.
        /// </summary>
        internal LegendBoxLayouted LayoutLegendBox(float dpiScale, LightningChart.TextDimensionizerFont textDimensionizer)
        {
            LegendBoxPolar legendBox = m_legendBox as LegendBoxPolar;
            LegendBoxLayouted layout = new LegendBoxLayouted(legendBox, textDimensionizer, dpiScale);

            LightningChart chart = my_view2d as LightningChart;
            if(chart == null)
            {
                return null;
            }
            List<SeriesBasePolar> listSeries = GetSeriesListPolar();
            if(listSeries != null)
            {
                foreach(SeriesBasePolar series in listSeries)
                {
                    if(series is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar pointLineSeries = series as PointLineSeriesPolar;
                        // First pass: a line series with a non-single-colour style and a palette
                        // with steps turns the scale on, and any other series clears
                        // m_bMaxTextLengthAdd. The loop stops once both outcomes are settled.
                        if((pointLineSeries.m_palette != null) &&
                            (pointLineSeries.m_ColorStyle != ColorStyleSeries.SingleColor) &&
                            pointLineSeries.m_palette.Steps.Count > 0)
                        {
                            layout.m_bScaleShow = true;
                        }
                        else
                        {
                            layout.m_bMaxTextLengthAdd = false;
                        }
                    }
                    else
                    {
                        layout.m_bMaxTextLengthAdd = false;
                    }
                    if(layout.m_bScaleShow && !(layout.m_bMaxTextLengthAdd))
                        break;
                }
            }
            if(legendBox.m_scale != null)
            {
                // A hidden legend scale overrides the first pass, so no scale is measured.
                if(!(legendBox.m_scale.m_bVisible))
                {
                    layout.m_bScaleShow = false;
                }
            }
            if(layout.m_bScaleShow)
            {
                int iScaleLabelLengthMax = 0;
                int iScaleLabelMaxWidth = 0;
                int iScaleRangeMax = 0;
                int iScaleAreaWidth = 0;
                int iScaleAreaHeight = 0;
                int iScaleLabelCount = 0;
                // The scale border counts on both sides, so a border of 2 reserves 4.
                int iScaleBorderWidth = legendBox.m_scale.m_iScaleBorderWidth * 2;
                bool bLegendScalesCreated = false;
                foreach(object classInstanceOfSeries in listSeries)
                {
                    ValueRangePalette palette = null;
                    BorderedFilledTitle title = null;
                    string strFormat = "";
                    if(classInstanceOfSeries is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar seriesPolar = classInstanceOfSeries as PointLineSeriesPolar;
                        if(seriesPolar.m_bShowInLegendBox)
                        {
                            palette = seriesPolar.m_palette;
                            title = seriesPolar.m_title;
                            strFormat = seriesPolar.m_strLegendBoxValuesFormat;

                            // Each line series shown in the legend adds its scale. The running
                            // maxima accumulate through the ref arguments across series, so the
                            // final values cover the widest and tallest scale.
                            LegendBoxPolarLayout.CreateLegendBoxScale(
                                legendBox,
                                legendBox.m_scale,
                                layout.m_bMaxTextLengthAdd, 
                                legendBox.m_layout, 
                                4,
                                layout.m_entryFont, layout.m_charOffsetLastChar, 
                                layout.m_iLabelLengthMax,
                                iScaleBorderWidth, 
                                classInstanceOfSeries, 
                                palette, title, strFormat, 
                                textDimensionizer,
                                ref layout.m_iScaleLabelLengthFirstMax, 
                                ref layout.m_iScaleLabelLengthLastMax, 
                                ref layout.m_iScaleRangeMaxFirst, 
                                ref layout.m_iScaleRangeMaxLast, 
                                ref iScaleLabelLengthMax, 
                                ref iScaleLabelMaxWidth, 
                                ref iScaleRangeMax, 
                                ref iScaleAreaWidth, 
                                ref iScaleAreaHeight,
                                ref iScaleLabelCount,
                                ref layout.m_flLabelWidthMax,
                                ref layout.m_iLabelHeightMax,
                                ref layout.m_iLineCountMax);
                            // This is overwritten for every shown line series, so it reflects the
                            // palette of the last one.
                            bLegendScalesCreated = LegendBoxPolarLayout.IsActiveScalePalette(palette);
                        }
                    }
                }

                // Converts the accumulated scale maxima into the two column text widths and the
                // scale width of the layout.
                LegendBoxPolarLayout.GetLegendBoxScaleSize(
                    legendBox, 
                    legendBox.m_scale,
                    layout.m_iScaleLabelLengthFirstMax, 
                    layout.m_iScaleLabelLengthLastMax, 
                    layout.m_iScaleRangeMaxFirst, 
                    layout.m_iScaleRangeMaxLast,
                    iScaleLabelLengthMax, 
                    iScaleLabelMaxWidth, 
                    iScaleRangeMax, 
                    iScaleAreaWidth, 
                    iScaleAreaHeight,
                    iScaleLabelCount,
                    layout.m_flLabelWidthMax,
                    layout.m_iLabelHeightMax,
                    bLegendScalesCreated, layout.m_charOffsetLastChar, iScaleBorderWidth, textDimensionizer,
                    ref layout.m_iTextWidthFirstColumn, ref layout.m_iTextWidthSecondColumn,
                    ref layout.m_flScaleWidth);
            }
            else
            {
                // Without a scale, label height comes from the line series titles. Each title line
                // is measured with a fixed 5 px padding, and the tallest line so far and the
                // largest line count are kept.
                foreach(PointLineSeriesPolar series in m_listPolarLineSeries)
                {
                    if(series.m_title != null)
                    {
                        var text = series.m_title.m_strTitleText;
                        if(!string.IsNullOrEmpty(text))
                        {
                            var strLines = text.Split('\n');
                            if(layout.m_iLineCountMax < strLines.Length)
                            {
                                layout.m_iLineCountMax = strLines.Length;
                            }
                            for(int i = 0; i < strLines.Length; i++)
                            {
                                // Text height gets a minimum padding, regardless of font size
                                layout.m_iLabelHeightMax = (int)Math.Max(layout.m_iLabelHeightMax,
                                        5f + textDimensionizer(strLines[i], layout.m_entryFont).Height);
                            }
                        }
                    }
                }

                // The tallest single line times the largest line count. A title "A\nB" whose lines
                // measure 12 px gives 17 px and 2 lines, so 34 px.
                layout.m_iLabelHeightMax *= layout.m_iLineCountMax;
            }
            // ensure that line height will not be too small.
            layout.m_iLineHeight = Math.Max(layout.m_iLineHeight, 5 + layout.m_iScaleBorderWidth * 2);

            // and line height should not be smaller than label height.
            layout.m_iLineHeight = Math.Max(layout.m_iLineHeight, layout.m_iLabelHeightMax);

            // find out if all series have a palette to show.
            layout.m_bMaxTextLengthAdd = true;
            // The second pass recomputes the flag from true. It stays true only if every series is
            // a line series with an active palette. The first other series clears it and ends the
            // loop, and an empty list leaves it true.
            if(listSeries != null)
            {
                foreach(SeriesBasePolar series in listSeries)
                {
                    if(series is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar pointLineSeries = series as PointLineSeriesPolar;
                        if((pointLineSeries.m_palette != null) &&
                            (pointLineSeries.m_ColorStyle != ColorStyleSeries.SingleColor) &&
                            pointLineSeries.m_palette.Steps.Count > 0)
                        {
                            continue;
                        }
                        layout.m_bMaxTextLengthAdd = false;
                        break;
                    }
                    layout.m_bMaxTextLengthAdd = false;
                    break;
                }
            }

            string strLabel = "";
            int iEntryCount = 0;

            // With SeriesType categorization, each category that has at least one series or sector
            // shown in the legend gets one header. MeasureCategoryHeader receives the header width
            // and the entry count by ref.
            if(legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
            {
                if(m_listAreaSeriesPolar != null)
                {
                    foreach(AreaSeriesPolar series in m_listAreaSeriesPolar)
                    {
                        if(series.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureCategoryHeader(textDimensionizer, legendBox.AreaSeriesCategoryTitle, layout, ref layout.m_iAreaSeriesHeaderWidth, ref iEntryCount);
                            break;
                        }
                    }
                }
                if(m_listPolarLineSeries != null)
                {
                    foreach(PointLineSeriesPolar series in m_listPolarLineSeries)
                    {
                        if(series.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureCategoryHeader(textDimensionizer, legendBox.LineSeriesCategoryTitle, layout, ref layout.m_iLineSeriesHeaderWidth, ref iEntryCount);
                            break;
                        }
                    }
                }
                if(m_listSectors != null)
                {
                    foreach(Sector sector in m_listSectors)
                    {
                        if(sector.m_bShowInLegendBox)
                        {
                            ViewBase.MeasureCategoryHeader(textDimensionizer, legendBox.SectorCategoryTitle, layout, ref layout.m_iSectorHeaderWidth, ref iEntryCount);
                            break;
                        }
                    }
                }
            }
            else if(legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
            {
                // With Axes categorization, each axis counts as one entry, and the widest axis
                // title, measured in the title font, is kept.
                iEntryCount += m_listAxesPolar != null ? m_listAxesPolar.Count : 0;
                if(m_listAxesPolar != null)
                {
                    foreach(AxisPolar axis in m_listAxesPolar)
                    {
                        RectangleRD rectTitle = textDimensionizer(axis.m_title.m_strTitleText, layout.m_titleFont);
                        if(rectTitle.Width > layout.m_iTitleWidthMax)
                        {
                            layout.m_iTitleWidthMax = (int)rectTitle.Width;
                        }
                    }
                }
            }

            // In horizontal layouts every series that yields a label, and every titled sector
            // shown in the legend, is one entry. Palette series are measured together with their
            // scale labels; other series go through MeasureMaxLabelLength.
            if(legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if(listSeries != null)
                {
                    foreach(SeriesBasePolar series in listSeries)
                    {
                        if(series.LabelGet(out strLabel))
                        {
                            iEntryCount++;
                            if((series is PointLineSeriesPolar) && ((series as PointLineSeriesPolar).m_ColorStyle != ColorStyleSeries.SingleColor) &&
                                (series.m_palette != null) && (series.m_palette.Steps.Count > 0))
                            {
                                RectangleRD boundsFull = textDimensionizer(strLabel, layout.m_entryFont);
                                PointLineSeriesPolar pointLineSeries = series as PointLineSeriesPolar;
                                LegendBoxPolarLayout.MeasureScaleLabelWidth(
                                    legendBox, legendBox.m_scale, layout.m_bMaxTextLengthAdd, 4,
                                    textDimensionizer, 
                                    ref layout.m_flLabelWidthMax, 
                                    pointLineSeries, 
                                    pointLineSeries.m_palette, 
                                    pointLineSeries.m_strLegendBoxValuesFormat, 
                                    ref boundsFull
                                );
                            }
                            else
                            {
                                ViewBase.MeasureMaxLabelLength(textDimensionizer, legendBox, layout, strLabel);
                            }
                        }
                    }
                }
                foreach(Sector sector in m_listSectors)
                {
                    if((sector.m_title != null) && (sector.m_bShowInLegendBox))
                    {
                        iEntryCount++;
                        ViewBase.MeasureMaxLabelLength(textDimensionizer, legendBox, layout, sector.m_title.m_strTitleText);
                    }
                }
                layout.m_iTextWidthMax = Math.Max(layout.m_iTextWidthMax, layout.m_iTitleWidthMax);
                layout.m_iTextWidthMax = Math.Max(layout.m_iTextWidthMax, (int) layout.m_flLabelWidthMax);
                // All entries go in one row, unless the layout is HorizontalRowSpan and the total
                // width exceeds the chart's LegendBoxMaxWidth.
                layout.m_iColumnCount = iEntryCount;
                layout.m_iRowCount = 1;
                if(layout.m_iTextWidthMax * iEntryCount > chart.LegendBoxMaxWidth && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // For example, 10 entries 100 px wide with a 350 px maximum give rows =
                    // ceil(1000/350) = 3 and columns = floor(10/3) = 3. Nine cells are too few, so
                    // the loop raises the rows to 4, giving 12. Rows are first capped at the entry
                    // count.
                    layout.m_iRowCount = (int) Math.Ceiling((float) layout.m_iTextWidthMax * iEntryCount / chart.LegendBoxMaxWidth);
                    if(layout.m_iRowCount > iEntryCount) layout.m_iRowCount = iEntryCount;
                    layout.m_iColumnCount = (int) Math.Floor((float) iEntryCount / layout.m_iRowCount);
                    while(layout.m_iColumnCount > 0)
                    {
                        if((layout.m_iColumnCount * layout.m_iRowCount) >= iEntryCount)
                            break;
                        layout.m_iRowCount++;
                    }
                }
            }
            else
            {
                // In vertical layouts each labelled series and each shown titled sector adds one
                // line height. Widths add 4 px padding on each side of the label plus checkbox and
                // icon with 4 px each. A 60 px label with a 12 px checkbox and a 16 px icon gives
                // 4+60+4 = 68, then 84, then 104.
                int iEntriesHeight = 0;
                if(listSeries != null)
                {
                    foreach(SeriesBasePolar series in listSeries)
                    {
                        if(series.LabelGet(out strLabel))
                        {
                            RectangleRD rectLabel = textDimensionizer(strLabel, layout.m_entryFont);
                            iEntriesHeight += layout.m_iLineHeight;
                            bool bScaleMeasured = false;
                            if(series is PointLineSeriesPolar)
                            {
                                PointLineSeriesPolar pointLineSeries = series as PointLineSeriesPolar;
                                if(pointLineSeries != null && pointLineSeries.m_ColorStyle != ColorStyleSeries.SingleColor &&
                                    pointLineSeries.m_palette != null && pointLineSeries.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxPolarLayout.MeasureScaleLabelWidth(
                                        legendBox, legendBox.m_scale, layout.m_bMaxTextLengthAdd, 4,
                                        textDimensionizer,
                                        ref layout.m_flLabelWidthMax,
                                        pointLineSeries,
                                        pointLineSeries.m_palette,
                                        pointLineSeries.m_strLegendBoxValuesFormat,
                                        ref rectLabel);
                                    bScaleMeasured = true;
                                }
                            }
                            if(!bScaleMeasured)
                            {
                                int iWidth = 4;
                                iWidth += (int)rectLabel.Width + 4;
                                if(legendBox.m_bShowCheckboxes)
                                {
                                    iWidth += legendBox.CheckboxSize + 4;
                                }
                                if(legendBox.m_bShowIcons)
                                {
                                    iWidth += legendBox.IconSize + 4;
                                }
                                if(layout.m_flLabelWidthMax < iWidth)
                                {
                                    layout.m_flLabelWidthMax = iWidth;
                                }
                            }
                        }
                    }
                }
                if(m_listSectors != null)
                {
                    foreach(Sector sector in m_listSectors)
                    {
                        if((sector.m_title != null) && sector.m_bShowInLegendBox)
                        {
                            iEntriesHeight += layout.m_iLineHeight;
                            RectangleRD rectTitle = textDimensionizer(sector.m_title.m_strTitleText, layout.m_entryFont);
                            // A sector's width gets no padding after the title text, unlike a
                            // series label.
                            int iWidth = 4;
                            iWidth += (int)rectTitle.Width;
                            if(legendBox.m_bShowCheckboxes)
                            {
                                iWidth += legendBox.CheckboxSize + 4;
                            }
                            if(legendBox.m_bShowIcons)
                            {
                                iWidth += legendBox.IconSize + 4;
                            }
                            if(layout.m_flLabelWidthMax < iWidth)
                            {
                                layout.m_flLabelWidthMax = iWidth;
                            }
                        }
                    }
                }

                // SeriesType adds one header line for each non-empty list, whether or not its
                // items are shown in the legend. Axes adds one header line per axis.
                int iHeadersHeight = 0;
                if(legendBox.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    if(m_listPolarLineSeries != null && m_listPolarLineSeries.Count > 0)
                    {
                        iHeadersHeight += layout.m_iLineHeight;
                    }
                    if(m_listAreaSeriesPolar != null && m_listAreaSeriesPolar.Count > 0)
                    {
                        iHeadersHeight += layout.m_iLineHeight;
                    }
                    if(m_listSectors != null && m_listSectors.Count > 0)
                    {
                        iHeadersHeight += layout.m_iLineHeight;
                    }
                }
                else if(legendBox.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    iHeadersHeight += m_listAxesPolar != null ? m_listAxesPolar.Count * layout.m_iLineHeight : 0;
                }

                int iTotalHeight = iEntriesHeight + iHeadersHeight;
                layout.m_iTextWidthMax = Math.Max(layout.m_iTextWidthMax, (int)layout.m_flLabelWidthMax);
                layout.m_iTextWidthMax = Math.Max(layout.m_iTextWidthMax, layout.m_iTitleWidthMax + legendBox.CheckboxSize);
                // Without column spanning, the row count is the total height divided by the line
                // height.
                layout.m_iRowCount = (int)((float)iTotalHeight / layout.m_iLineHeight);
                if(iTotalHeight > chart.LegendBoxMaxHeight && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // For example, a total of 300 px with 20 px lines and a 120 px maximum gives
                    // columns = ceil(300/120) = 3 and rows = (int)(300/3/20) = 5. Fifteen cells
                    // cover the 300/20 = 15 lines, so the loop stops at once.
                    layout.m_iColumnCount = (int)Math.Ceiling((float)iTotalHeight / chart.LegendBoxMaxHeight);
                    layout.m_iRowCount = (int)((float)iTotalHeight / layout.m_iColumnCount / layout.m_iLineHeight);
                    while(layout.m_iRowCount > 0)
                    {
                        if(layout.m_iColumnCount * layout.m_iRowCount >= iTotalHeight / layout.m_iLineHeight)
                            break;
                        layout.m_iColumnCount++;
                    }
                }
            }
            // Converts column count, text width, row count and line height into the legend box
            // size and the scale and icon area size.
            LegendBoxPolarLayout.CellSize(chart,
                legendBox,
                layout.m_iColumnCount,
                layout.m_iTextWidthMax,
                layout.m_iRowCount,
                layout.m_iLineHeight,
                out layout.m_flLegendBoxWidth,
                out layout.m_flLegendBoxHeight,
                out layout.m_flScaleAndIconAreaWidth,
                out layout.m_flScaleAndIconAreaHeight,
                layout.m_iScaleBorderWidth);
            return layout;
        }

		/// <summary>
		/// Creates default axis array.
		/// </summary>
		public static AxisPolarCollection CreateDefaultPolarAxes()
		{
			// The returned collection holds one default axis and is not attached to any view.
			return new AxisPolarCollection{
				new AxisPolar()
			};
		}

		private void FreeDataCursorDrawData(bool bForce)
		{
            // Without a cursor this does nothing. Otherwise the force flag is passed on to the
            // cursor's marker release.
            if(m_dataCursor != null)
            {
                m_dataCursor.FreeMarkersDrawData(bForce);
            }
		}

        internal void SetDataCursor(DataCursorPolar value)
        {
            // A different previous cursor is disposed; passing the same instance again keeps it
            // alive. A non-null new cursor takes this view as owner, and null simply clears the
            // field.
            if(m_dataCursor != null && m_dataCursor != value)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = value;
            if(m_dataCursor != null)
            {
                m_dataCursor.SetOwner(this);
            }
        }
		#endregion

		#region Property

        /// <summary>
        /// Only a different collection instance is processed. The old collection has its chart
        /// reference cleared and its events detached. The new one gets this view as chart
        /// reference, has its events attached and has every axis reowned. Draw data is then freed
        /// and the data invalidated.
        /// </summary>
        internal static void OnAxesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var chart = obj as ViewPolar;
            var axesNew = e.NewValue as AxisPolarCollection;
            var axesOld = e.OldValue as AxisPolarCollection;

            if(!ReferenceEquals(axesOld, axesNew))
            {
                // The backing field is updated before the old collection is detached or the new
                // one's axes are reowned.
                chart.m_listAxesPolar = axesNew;    //backing var

                if(axesOld != null)
                {
                    axesOld.chartReference.Target = null;
                    axesOld.DetachEvents();
                }

                if(axesNew != null)
                {
                    axesNew.chartReference.Target = chart;
                    axesNew.AttachEvents();

                    foreach(var axis in axesNew)
                    {
                        axis.SetOwner(chart);
                    }
                }

                chart.FreeViewDrawData();
                chart.InvalidateData(0u, null);
            }
        }

        /// <summary>
        /// Gets or sets polar axes. This is a dependency property..
        /// </summary>
        /// <value>The view's polar axes.</value>
        [Category("Chart")]
        [Description("Gets or sets pan polar axis list. This is a dependency property..")]
        public AxisPolarCollection Axes
        {
            get
            {
                return (AxisPolarCollection)GetValue(ViewPolar.AxesProperty);
            }
            set
            {
                SetValue(ViewPolar.AxesProperty, value);
            }
        }

        /// <summary>
		/// Axes Dependency Property.
        /// To create data binding, use CLR-property <see cref="Axes"/>.
		/// </summary>
		public static readonly DependencyProperty AxesProperty = DependencyProperty.Register("Axes", typeof(AxisPolarCollection), typeof(ViewPolar), new PropertyMetadata(null, new PropertyChangedCallback(OnAxesChanged)));

        internal static void OnAxisAutoPlacementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var chart = (ViewPolar) obj;
            var value = (bool) e.NewValue;

            // A value already in effect is ignored. Otherwise the field is updated, the sector
            // starts are recomputed and a change notification is sent.
            if(chart.m_bAxisAutoPlacement == value)
            {
                return;
            }

            chart.m_bAxisAutoPlacement = value;
            chart.PlaceAxes();
            chart.NotifyChange(chart, chart, 1024u, null);
        }

        /// <summary>
	    /// Gets or sets axis auto placement..
	    /// </summary>
        /// <value>True, if axes are placed into sectors automatically.</value>
        [Description("Axis Auto Placement dependency property.")]
        [DefaultValue(true)]
        public bool AxisAutoPlacement
        {
            get
            {
                return (bool)GetValue(ViewPolar.AxisAutoPlacementProperty);
            }
            set
            {
                SetValue(ViewPolar.AxisAutoPlacementProperty, value);
            }
        }

        /// <summary>
		/// AxisAutomaticPlacement Dependency Property.
        /// To create data binding, use CLR-property <see cref="AxisAutoPlacement"/>.
		/// </summary>
        public static readonly DependencyProperty AxisAutoPlacementProperty = DependencyProperty.Register("AxisAutoPlacement", typeof(bool), typeof(ViewPolar), new PropertyMetadata(true, new PropertyChangedCallback(OnAxisAutoPlacementChanged)));

        /// <summary>
		/// Gets or sets the data cursor. This is a dependency property.
		/// </summary>
		[Description("Axis value indicator length. This is a dependency property.")]
        public DataCursorPolar DataCursor
        {
            get
            {
                return (DataCursorPolar)GetValue(ViewPolar.DataCursorProperty);
            }
            set
            {
                SetValue(ViewPolar.DataCursorProperty, value);
            }
        }

        internal static void OnDataCursorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var chart = (ViewPolar) obj;
            // The backing field takes the new cursor and a change notification is sent. The
            // previous cursor is left as it is; disposal and ownership are handled in
            // SetDataCursor.
            if(e.NewValue != e.OldValue)
            {
                chart.m_dataCursor = (DataCursorPolar) e.NewValue;
                chart.NotifyChange(chart, chart, 1024u, null);
            }
        }

		/// <summary>
		/// DataCursor Dependency Property.
        /// To create data binding, use CLR-property <see cref="DataCursor"/>.
		/// </summary>
        public static readonly DependencyProperty DataCursorProperty = ChartNode.RegisterProperty<DataCursorPolar, ViewPolar>("DataCursor", null, new PropertyChangedCallback(OnDataCursorChanged), null, null);

        protected override Freezable CreateInstanceCore()
        {
            // WPF calls this when a Freezable is cloned, so it returns a fresh view built with the
            // parameterless constructor.
            return new ViewPolar();
        }

        #endregion Property
		#endregion
	}
}
