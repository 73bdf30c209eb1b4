/*
 * Implements a Smith chart view that owns one axis, a data cursor and a zoom-center point given in
 * Smith values. The zoom center is kept in step with the base view's unit-circle center
 * m_pucZoomCenter. ApplyZoomCenter pushes a Smith value into the view, and UpdateZoomCenterValue
 * pulls the view's center back into the point. The flag m_bSettingZoomCenter stops the two from
 * re-entering each other. HandleViewChanged recomputes diameters from the natural diameter and
 * zoom scale. Device input of type TAxisX is routed to the axis, panning events are raised with
 * Smith-valued centers, and nrydg measures the legend layout for shown series titles.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.Generic;
using Arction.RenderingDefinitions;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Annotations;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.DataCursor;
using Arction.WinForms.Charting.EventMarkers;
using Arction.WinForms.Charting.SeriesRound;
using Arction.WinForms.Charting.SeriesSmith;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.ViewSmith
{
	/// <summary>
	/// Smith containing three main types of objects:
	/// - View is the top level object that represents Smith view. 
	/// - AxisSmith
	/// - series
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class ViewSmith : ViewSmithBase
	{
		#region Public members

		#region Delegates

		/// <summary>
		/// The delegate to use for handlers that receive the <see cref="BeforePanning"/> event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event data</param>
		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(object sender, BeforePanningSmithEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the <see cref="Panned"/> event.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event data</param>
		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(object sender, PannedSmithEventArgs e);

		#endregion Delegates

		#region Events

		/// <summary>
		/// Panning is about to start
		/// </summary>
		[Description("Panning is about to start.")]
		[Category("Chart")]
		[field: NonSerialized]
		public event BeforePanningEventHandler BeforePanning;

		/// <summary>
		/// Panning has ended
		/// </summary>
		[Description("Panning has ended.")]
		[Category("Chart")]
		[field: NonSerialized]
		public event PannedEventHandler Panned;

		#endregion Events

		#endregion Public members

		#region Internal members

		/// <summary>
		/// Owned by the view: it is disposed when replaced through nrydc or when the view is
		/// disposed.
		/// </summary>
		internal DataCursorSmith m_dataCursor;
		[NonSerialized]
		private PointSmith m_zoomCenter;
		internal AxisSmith m_Axis;
		/// <summary>
		/// True only while ApplyZoomCenter runs SetZoomCenter. This suppresses the feedback paths
		/// in xvryd and ZoomCenterChanged.
		/// </summary>
		private bool m_bSettingZoomCenter;

		private void UpdateDataCursor(bool value)
		{
			if (m_dataCursor != null)
			{
				m_dataCursor.vqkyh(value);
			}
		}

		/// <summary>
		/// Reassigning the same instance keeps it alive. Null is accepted and stored as is, unlike
		/// the Axis setter.
		/// </summary>
		internal void nrydc(DataCursorSmith dataCursor)
		{
			if (m_dataCursor != null && m_dataCursor != dataCursor)
			{
				m_dataCursor.Dispose();
			}
			m_dataCursor = dataCursor;
			if (m_dataCursor != null)
			{
				m_dataCursor.ylogk(this);
			}
		}

		internal override DataCursor.DataCursor oktua()
		{
			return m_dataCursor;
		}

		#endregion Internal members

		#region Properties

		#region Axis

		/// <summary>
		/// Smith axis.
		/// </summary>
		[Description("Smith axis.")]
		[Category("Chart")]
		public AxisSmith Axis
		{
			get
			{
				return m_Axis;
			}
			// The old axis is disposed only when a different one is assigned. Null is replaced by
			// a new AxisSmith, so the view always has an axis afterwards. HandleViewChanged then
			// recomputes diameters for it.
			set
			{
				if (m_Axis != null && m_Axis != value)
				{
					m_Axis.Dispose();
				}

				m_Axis = value;
				if (m_Axis != null)
				{
					m_Axis.ylogk(this);
				}
				else
				{
					m_Axis = new AxisSmith(this);
				}
				xvryd(this, this, 0, "");
				HandleViewChanged();
			}
		}

		#endregion Axis

		#region ZoomCenter

		/// <summary>
		/// View center coordinates
		/// </summary>
		[Description("View center coordinates")]
		[Category("Chart")]
		public PointSmith ZoomCenter
		{
			get
			{
				return m_zoomCenter;
			}
			set
			{
				// Setting the same instance does nothing, and a null value is turned into a point
				// at the axis reference value. See SetZoomCenterPoint.
				SetZoomCenterPoint(value);
			}
		}

		#endregion ZoomCenter

		#region DataCursor

		/// <summary>
		/// Data cursor shows series data value at or near mouse position.
		/// </summary>
		[Description("Data cursor shows series data value at or near mouse position.")]
		[Category("Chart")]
		public DataCursorSmith DataCursor
		{
			get
			{
				return m_dataCursor;
			}
			set
			{
				// Unlike Axis, this does not call HandleViewChanged.
				nrydc(value);
				xvryd(this, this, 0, "");
			}
		}

		#endregion DataCursor

		#endregion Properties

		#region Constructor and Construct

		/// <summary>
		/// View constructor
		/// </summary>
		public ViewSmith()
		{
		}

		/// <summary>
		/// View constructor
		/// </summary>
		/// <param name="owner">Owner chart</param>
		public ViewSmith(LightningChart owner) : base(owner)
		{
		}

		/// <summary>
		/// See <seealso cref="ViewSmithBase.Construct"/>
		/// </summary>
		protected override void Construct()
		{
			// The data cursor is created before base.Construct runs. Axis = null goes through the
			// setter, which creates a new AxisSmith and recomputes view diameters.
			okttv();
			base.Construct();
			m_zoomCenter = new PointSmith(50, 0, this);
			Axis = null;
		}

		internal override void okttv()
		{
			m_dataCursor = new DataCursorSmith(this);
		}

		//DO NOT REMOVE, will break ZoomCenter in deserialization.
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Resets the zoom center to (50, 0) because the field is not serialized.
			m_zoomCenter = new PointSmith(50, 0, this);
		}

		/// <summary>
		/// Releases all the resources used by this instance.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_Axis != null)
				{
					m_Axis.Dispose();
					m_Axis = null;
				}
				if (m_dataCursor != null)
				{
					m_dataCursor.Dispose();
				}
				// The fields are nulled even when disposing is false.
				ExtensionsClass.xcxec(m_zoomCenter);
			}
			m_zoomCenter = null;
			m_Axis = null;
			m_dataCursor = null;
			base.Dispose(disposing);
		}

		#endregion Constructor and Construct

		#region Public methods

		internal override void okttt()
		{
			if (m_Axis != null)
			{
				m_Axis.FreeDrawData();
			}
		}

		internal override bool ylogk(IChartNodeInt owner)
		{
			// The owner chart is captured before base.ylogk so that a change of owner chart can be
			// detected. Only such a change triggers HandleViewChanged. The results from the axis
			// and zoom center are OR-ed into the return value.
			LightningChart oldOwnerChart = qqfed;
			bool res = base.ylogk(owner);

			bool bOwnerChartChanged = (oldOwnerChart != qqfed);

			if (m_Axis != null)
			{
				res |= m_Axis.ylogk(this);
			}
			if (m_zoomCenter != null)
			{
				res |= m_zoomCenter.ylogk(this);
			}

			if (bOwnerChartChanged) HandleViewChanged();

			return res;
		}

		internal override void xvryd(object changedObject, object sourceObject, uint changeFlags, string text)
		{
			// For changes coming from the axis, flags 1024 and 524288 are cleared before the base
			// sees them. The zoom-center value is then re-derived from the unit-circle center.
			if (changedObject == m_Axis)
			{
				if ((changeFlags & 1024u) != 0 || (changeFlags & 524288u) != 0)
				{
					changeFlags &= ~(1024u | 524288u);
				}
				UpdateZoomCenterValue(m_zoomCenter, m_pucZoomCenter);
			}
			// An edit made directly on the zoom-center point moves the view through
			// ApplyZoomCenter, bracketed by khrir and khris. Edits made during ApplyZoomCenter
			// itself are skipped, which prevents recursion.
			if (sourceObject == m_zoomCenter &&
				!m_bSettingZoomCenter)
			{
				qqfed.khrir();
				ApplyZoomCenter(m_zoomCenter);
				qqfed.khris(true);
			}

			base.xvryd(changedObject, sourceObject, changeFlags, text);
		}

		/// <summary>
		///  Calculate diameter that given zoom factor represents for this view.
		/// </summary>
		/// <param name="zoomFactor"></param>
		/// <returns></returns>
		protected override double CalcRadius(double zoomFactor)
		{
			// Returns 0 without an axis. Otherwise it passes the natural diameter, the computed
			// radius and the zoom factor to eexgt.mbsxw, then returns that same radius.
			if (m_Axis == null)
				return 0;
			eexgt.mbsxw(eexkz.snhnm(51816), new object[] { m_fDiameterNaturalPx, CalcRadius(zoomFactor, m_Axis), zoomFactor });
			return CalcRadius(zoomFactor, m_Axis);
		}

		/// <summary>
		/// Called when something changed that affects how the view is drawn.
		/// </summary>
		protected override void HandleViewChanged()
		{
			if (m_Axis != null)
			{
				AxisSmith ap = m_Axis;
				// Example: a natural diameter of 400 px at zoom scale 1.5 gives finalDiam 600.
				// qqfmi becomes ap.ibkud(600), qqfmj half of that, and m_dOuterRadSq becomes 300²
				// = 90000.
				double finalDiam = m_fDiameterNaturalPx * m_dZoomScale;
				double rd = ap.ibkud(finalDiam);
				qqfmi = rd;
				qqfmj = (float)(qqfmi / 2);

				ap.qqgsh = rd;

				// An infinite diameter from ibkud is rejected with an exception. The axis has
				// already received the value in qqgsh at this point.
				if (double.IsInfinity(qqfmi)) throw new ArgumentException(eexkz.snhnm(51594));

				qqfmh = finalDiam;
				m_dOuterRadSq = Math.Pow(qqfmh / 2, 2);

				m_Axis.qqgsa = m_Axis.m_bDiamAxisLineVisible;
				m_Axis.qqgsb = true;
				m_bContentMaskDirty = true;
			}
			base.HandleViewChanged();

			// After the base update, the axis receives rmedj, the same center that GetDataBounds
			// measures against. Every Smith line series is then flagged through qqfqg.
			nwlhv();
			if (m_Axis != null)
				m_Axis.jnyel = rmedj;

			if (m_listSmithLineSeries != null)
			{
				foreach (PointLineSeriesSmith series in m_listSmithLineSeries)
				{
					series.qqfqg = true;
				}
			}
		}

		/// <summary>
		/// Device checking is starting
		/// </summary>
		protected override void UserDeviceCheckStarting()
		{
			// All objects are not mouse highlighted before checking
			m_Axis.m_mouseOverState = AxisRoundBase.ldxsf.dhruy;
			// m_Axis is dereferenced without a null check here and in the button-down, button-up
			// and click handlers below.
			base.UserDeviceCheckStarting();
		}

		// This is for the highlighting/mouse tool tip of the active user interface object.

		/// <summary>
		/// See <see cref="View2D.HandleDeviceMoved"/>
		/// </summary>
		protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
		{
			// The axis handles the move only if it is not already the handled object (mibHandled).
			// Otherwise, or when the axis does not consume the move, the base handles it.
			if (type == View2D.ObjectType.TAxisX)
			{
				AxisSmithBase ap = m_Axis;
				if (ap != mibHandled)
				{
					if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, ap))
					{
						return true;
					}
				}
			}
			return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled);
		}

		/// <summary>
		/// See <see cref="View2D.DeviceButtonDownCheck"/>
		/// </summary>
		protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
		{
			if (type == View2D.ObjectType.TAxisX)
			{
				AxisSmithBase ap = m_Axis;
				// && binds tighter than ||. The axis takes the press when it is visible, or when
				// both its diameter line and angular circle are hidden.
				if (ap.m_bVisible || !ap.m_bDiamAxisLineVisible && !ap.m_bAngularAxisCircleVisible)
				{
					if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, ap))
					{
						return true;
					}
				}
			}
			return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea);
		}

		/// <summary>
		/// See <see cref="View2D.DeviceButtonUpCheck"/>
		/// </summary>
		protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
		{
			if (type == View2D.ObjectType.TAxisX)
			{
				AxisSmithBase ap = m_Axis;
				if (ap.m_bVisible || !ap.m_bDiamAxisLineVisible && !ap.m_bAngularAxisCircleVisible)
				{
					HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, ap);
					if (bExit)
					{
						return;
					}
				}
			}
			base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
		}

		/// <summary>
		/// See <see cref="View2D.DeviceButtonClickCheck"/>
		/// </summary>
		protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
		{
			// Base handling has priority. The axis is only hit-tested with vubia when the base did
			// not consume the click. Any hit records the axis in qqfiv.qftdl.
			if (base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, Front))
			{
				return true;
			}

			if (type == View2D.ObjectType.TAxisX)
			{
				m_Axis.vubia(eventArguments, eventType, eexej.kgptj, false, bIsOutsideGraphArea, false);
				if (m_Axis.qqfer != AxisSmith.mouseOverSmithObjectType.NONE)
				{
					qqfiv.qftdl = m_Axis;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Called when Panning is about to start.
		/// </summary>
		/// <param name="newCenter">New center point</param>
		/// <returns>Indicates whether panning should be cancelled</returns>
		protected override bool FireBeforePanningEvent(PointUnitCircle newCenter)
		{
			// Returns false, meaning no cancel, when there are no handlers or no axis. The
			// unit-circle center is converted to Smith values with agxut and then adjusted by the
			// axis reference value through vstcc.
			if (BeforePanning != null &&
				m_Axis != null)
			{
				PointSmith newValue = m_Axis.agxut(newCenter.yqybi().xcxco());
				newValue.vstcc(m_Axis.m_dRefValue);

				BeforePanningSmithEventArgs eventArgs = new BeforePanningSmithEventArgs();
				eventArgs.Cancel = false;
				eventArgs.NewValue = newValue;
				eventArgs.OldValue = m_zoomCenter;

				BeforePanning(this, eventArgs);
				return eventArgs.Cancel;
			}
			return false;
		}

		/// <summary>
		/// Called when Panning has ended.
		/// </summary>
		/// <param name="oldCenter">Old center point</param>
		/// <returns>Indicates whether rendering should be cancelled</returns>
		protected override bool FirePannedEvent(PointUnitCircle oldCenter)
		{
			// NewValue is the current zoom center. Only the old center is converted from
			// unit-circle coordinates.
			if (Panned != null &&
				m_Axis != null)
			{
				PointSmith oldValue = m_Axis.agxut(oldCenter.yqybi().xcxco());
				oldValue.vstcc(m_Axis.m_dRefValue);

				PannedSmithEventArgs eventArgs = new PannedSmithEventArgs();
				eventArgs.CancelRendering = false;
				eventArgs.NewValue = m_zoomCenter;
				eventArgs.OldValue = oldValue;

				Panned(this, eventArgs);
				return eventArgs.CancelRendering;
			}
			return false;
		}

		/// <summary>
		/// Calculates minimum-containing rectangle that fits all series contents.
		/// </summary>
		/// <returns>Minimum-containing bounding rectangle of view</returns>
		protected override RectangleXYF GetDataBounds()
		{
			// The bounds start at (0,0) size 0, which is also the result when no point qualifies.
			// Only series with IncludeInAutoFit count. When ClipInsideGraph is set, points farther
			// than qqfmi/2 from rmedj are skipped.
			PointFloat maxPnt = default(PointFloat);
			PointFloat minPnt = maxPnt;
			PointFloat pnt;

			bool bFirstValues = true;
			PointFloat graphCenter = rmedj;
			double radiusPow2 = Math.Pow(qqfmi / 2.0, 2);
			foreach (PointLineSeriesSmith smithSeries in m_listSmithLineSeries)
			{
				if (smithSeries.IncludeInAutoFit)
				{
					foreach (SmithSeriesPoint smithSeriesPoint in smithSeries.Points)
					{
						pnt = ((AxisRoundBase)Axis).ValueToCoord(smithSeriesPoint, false);
						// Check if this series point is inside of outer radius. Do not include them otherwise.
						if (smithSeries.ClipInsideGraph == false ||
							!(pnt.DistanceSquareTo(graphCenter) > radiusPow2))
						{
							if (bFirstValues)
							{
								bFirstValues = false;
								minPnt = maxPnt = pnt;
							}
							else
							{
								if (pnt.X < minPnt.X)
									minPnt.X = pnt.X;
								if (pnt.Y < minPnt.Y)
									minPnt.Y = pnt.Y;
								if (pnt.X > maxPnt.X)
									maxPnt.X = pnt.X;
								if (pnt.Y > maxPnt.Y)
									maxPnt.Y = pnt.Y;
							}
						}
					}
				}
			}
			// Example: points (10,20) and (30,5) give min (10,5) and max (30,20), so the rectangle
			// is (10,5) with size 20×15.
			PointFloat diff = maxPnt - minPnt;

			return new RectangleXYF(minPnt.X, minPnt.Y, diff.X, diff.Y);
		}

		#region Zoom

		/// <summary>
		/// Zooms the axis to given corner values square.
		/// </summary>
		public void Zoom(PointSmith corner1, PointSmith corner2)
		{
			if (m_Axis == null) return;

			PointFloat crn1 = m_Axis.ValueToCoord(corner1, false);
			PointFloat crn2 = m_Axis.ValueToCoord(corner2, false);

			// The width and height are signed differences, so corner2 left of or above corner1
			// gives negative sizes. FixAspectRatio adjusts the rectangle before nwlgw applies it.
			RectangleXYF rect = new RectangleXYF(crn1.X, crn1.Y, crn2.X - crn1.X, crn2.Y - crn1.Y);
			FixAspectRatio(ref rect, true);

			nwlgw(rect);
		}

		/// <summary>
		/// Fetches the Smith values in the view's corners.
		/// </summary>
		public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightBottomCorner)
		{
			// The corners are the screen coordinates (0,0) and xkyqr, converted back to Smith
			// values by the axis.
			leftTopCorner = m_Axis.CoordToValue(new PointFloat(0f,0f), false);
			rightBottomCorner = m_Axis.CoordToValue(new PointFloat(xkyqr), false);
		}

		/// <summary>
		/// Fetches the Smith values in the view's four corners.
		/// </summary>
		public void GetViewCornerValues(out PointSmith leftTopCorner, out PointSmith rightTopCorner, out PointSmith rightBottomCorner, out PointSmith leftBottomCorner)
		{
			PointFloat br = ExtensionsClass.xcxcl(xkyqr);
			leftTopCorner = m_Axis.CoordToValue(new PointFloat(0f, 0f), false);
			rightTopCorner = m_Axis.CoordToValue(new PointFloat(br.X, 0f), false);
			rightBottomCorner = m_Axis.CoordToValue(br, false);
			leftBottomCorner = m_Axis.CoordToValue(new PointFloat(0f, br.Y), false);
		}

		#endregion Zoom

		#endregion Public methods

		#region Private methods

		private void SetZoomCenterPoint(PointSmith center)
		{
			// A null center becomes a point at (reference value, 0) with no owner. A point still
			// in its default state copies the current center's values instead of moving the view.
			// Any other point moves the view before it is attached and stored.
			if (center != m_zoomCenter)
			{
				if (m_Axis == null)
					throw new ArgumentException(eexkz.snhnm(51653));
				if (center == null)
				{
					center = new PointSmith(m_Axis.m_dRefValue, 0, (IChartNode)null);
				}
				if (center.m_bDefaultState)
				{
					center.vstbz(m_zoomCenter.RealValue, m_zoomCenter.ImgValue);
				}
				else
				{
					ApplyZoomCenter(center);
				}
				center.ylogk(this);
				m_zoomCenter = center;
			}
		}

		private bool ApplyZoomCenter(PointSmith center)
		{
			if (m_Axis == null)
				throw new ArgumentException(eexkz.snhnm(51472));

			// A copy is used so that the vstca adjustment does not change the caller's point.
			PointSmith tmpSmith = new PointSmith(center);
			tmpSmith.vstca(m_Axis.m_dRefValue);

			PointUnitCircle centerUnit = new PointUnitCircle(m_Axis.agxur(tmpSmith));

			// The flag is raised around SetZoomCenter so that ZoomCenterChanged and xvryd do not
			// write back into the center mid-update. If SetZoomCenter returns false, the point is
			// snapped back to the view's actual unit-circle center.
			m_bSettingZoomCenter = true;
			bool res = SetZoomCenter(centerUnit, true);
			m_bSettingZoomCenter = false;

			if (res == false)
			{
				UpdateZoomCenterValue(center, m_pucZoomCenter);
			}

			return res;
		}

		/// <summary>
		/// Called when ZoomCenter must be updated
		/// </summary>
		protected override void ZoomCenterChanged()
		{
			base.ZoomCenterChanged();
			if (m_Axis == null)
				return;
			// Skipped while ApplyZoomCenter is running. That method reconciles the point itself
			// when SetZoomCenter fails.
			if (m_bSettingZoomCenter)
				return;
			UpdateZoomCenterValue(m_zoomCenter, m_pucZoomCenter);
		}

		private void UpdateZoomCenterValue(PointSmith center, PointUnitCircle unitCenter)
		{
			if (m_Axis == null)
				throw new ArgumentException(eexkz.snhnm(51532));
			PointSmith smithCenter = m_Axis.agxut(unitCenter.yqybi().xcxco());
			smithCenter.vstcc(m_Axis.m_dRefValue);
			// The point is written only when the derived value differs from it.
			if (smithCenter != center)
			{
				center.vstbz(smithCenter.RealValue, smithCenter.ImgValue);
			}
		}

		#endregion Private methods

		#region Internal methods

		internal override bool nwlhx()
		{
			return false;
		}

		internal override void pjlfh()
		{
			if (m_listAnnotations != null)
			{
				// The null checks already exclude the empty-sequence fallback. This handles
				// annotation bitmap fills, event-marker symbols and series-title bitmap fills, in
				// that order, before the base.
				foreach (AnnotationSmith annotation in m_listAnnotations ?? eexec<AnnotationSmith>.nrgys)
				{
					if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
					{
						annotation.m_fill.m_bitmapFill.skukk();
					}
				}
			}
			if (m_listEventMarkers != null)
			{
				foreach (SmithEventMarker eventMarker in m_listEventMarkers ?? eexec<SmithEventMarker>.nrgys)
				{
					if (eventMarker.m_symbol != null)
					{
						eventMarker.m_symbol.xjsvt();
					}
				}
			}
			if (m_listSmithLineSeries != null)
			{
				foreach (PointLineSeriesSmith smithLineSeries in m_listSmithLineSeries ?? eexec<PointLineSeriesSmith>.nrgys)
				{
					if (smithLineSeries.m_title != null && smithLineSeries.m_title.m_fill != null && smithLineSeries.m_title.m_fill.m_bitmapFill != null)
					{
						smithLineSeries.m_title.m_fill.m_bitmapFill.skukk();
					}
				}
			}
			base.pjlfh();
		}

		#endregion Internal methods

		#region Protected methods

		/// <summary>
		/// Called when view margins have been updated
		/// </summary>
		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
		}

		#endregion Protected methods

		internal eexfu nrydg(float factor, LightningChart.onyai context)
	   {
		   // lm is created before the owner-chart check, so null is returned when qqfec is not a
		   // LightningChart. Only titles of series with etmgg false and m_bShowInLegendBox true
		   // are measured.
		   eexfu lm = new eexfu(m_legendBox, context, factor);
		   LightningChart lc = qqfec as LightningChart;
		   if (lc == null)
		   {
			   return null;
		   }
		   LegendBoxBase lb = m_legendBox;
		   List<SeriesBaseRound> ser_ = nwlid();
		   var slist = new List<string>();
		   foreach (SeriesBaseRound item in ser_)
		   {
			   if (item.etmgg || !item.m_bShowInLegendBox)
			   {
				   continue;
			   }
			   slist.Add(item.m_title.m_strTitleText);
		   }
		   if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				var num_ = 0;
				foreach (var item in slist)
				{
					++num_;
					ViewBase.oktto(context, lb, lm, item);
				}
				// Example for HorizontalRowSpan: qardo 104, 7 titles and dsuza 300 give 728 > 300,
				// so qardl = ceil(2.43) = 3 and qardn = floor(7/3) = 2. The loop then raises qardl
				// to 4, so that 2×4 covers all 7 titles.
				lm.qardo = (int)lm.qardx + 4;
				lm.qardn = num_;
				lm.qardl = 1;
				if (lm.qardo * num_ > lc.dsuza && lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					lm.qardl = (int)Math.Ceiling(((float)lm.qardo * num_) / lc.dsuza);
					if (lm.qardl > num_) lm.qardl = num_;
					lm.qardn = (int)Math.Floor((float)num_ / lm.qardl);
					if (0 < lm.qardn)
					{
						while (lm.qardn * lm.qardl < num_)
						{
							++lm.qardl;
						}
					}
				}
			}
			else if (lb.m_layout == LegendBoxLayout.Vertical || lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
			{
				// pae_ adds up qardm after each oktto call, so aspm is the summed value. sp_n is
				// always 0.
				int pae_ = 0;
				foreach (var item in slist)
				{
					ViewBase.oktto(context, lb, lm, item);
					pae_ += lm.qardm;
				}
				int sp_n = 0;
				int aspm = pae_ + sp_n;
				lm.qardo = (int)lm.qardx + 4;
				lm.qardn = 1;
				lm.qardl = (int)(((float)aspm) / ((float)lm.qardm));
				if (aspm > lc.dsuyz && lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					// Example: aspm 200, qardm 20 and dsuyz 90 give qardn = ceil(2.22) = 3 and
					// qardl = (int)3.33 = 3. The loop then raises qardn to 4, because 3×3 = 9 is
					// less than 200/20 = 10.
					lm.qardn = (int)Math.Ceiling(((float)aspm) / ((float)lc.dsuyz));
					lm.qardl = (int)(((float)aspm) / ((float)lm.qardn) / ((float)lm.qardm));
					if (0 < lm.qardl)
					{
						while (lm.qardn * lm.qardl < aspm / lm.qardm)
						{
							++lm.qardn;
						}
					}
				}
			}

			// Takes the counts and sizes computed above and fills lm.qardg to lm.qardj through out
			// parameters.
			eexgw.fqrgg(lc, lb, lm.qardn, lm.qardo, lm.qardl, lm.qardm, out lm.qardg, out lm.qardh, out lm.qardi, out lm.qardj, lm.qardk);
			
			return lm;
		}
   }
}
