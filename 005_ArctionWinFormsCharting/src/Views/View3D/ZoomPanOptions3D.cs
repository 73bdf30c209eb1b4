/*
 * Options for zooming, panning and rotating a 3D view. They cover what each device button and the
 * wheel do, zoom box colors and edge styles, the zoom-out factor and the drag threshold for box
 * zooming, and they compute a fit range over all series. The object owns two zoom box line styles
 * and a threshold point: construct creates them, setters replace them and re-parent the new object
 * through ylogk, and Dispose disposes them. The zoom box color is kept in a serialized UI form and
 * a rendering form that is rebuilt after deserialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Series3D;

namespace Arction.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// Zoom, pan and rotation options for View3D.
	/// </summary>
	/// <noexclude/>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Zoom, pan and rotation options for View3D.")]
	public class ZoomPanOptions3D : ZoomPanOptions3DBase
	{
		#region fields

		/// <summary>
		/// Left, middle and right back DevicePrimaryButtonAction, DeviceTertiaryButtonAction and
		/// DeviceSecondaryButtonAction respectively.
		/// </summary>
		internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3D.Rotate;
		internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3D.Pan;
		internal UserInteractiveDeviceButtonAction3D m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3D.Pan;

		internal RightToLeftZoomAction3D m_rightToLeftZoomAction = RightToLeftZoomAction3D.ZoomOut;
		internal AxisWheelAction m_mouseWheelAction = AxisWheelAction.Pan;
		internal double m_dWheelAreaThickness = 2;
		internal bool m_bAutoFit = false;

		/// <summary>
		/// Rendering form of the zoom box color. It is not serialized, so OnDeserialized rebuilds
		/// it from m_colorZoomBoxUI.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorWheelAreaRD = DefaultColors.ZoomRectangleFill.ToColorRD();
		/// <summary>
		/// Serialized form of the zoom box color; construct fills it from the rendering color's
		/// initial value.
		/// </summary>
		internal System.Drawing.Color m_colorZoomBoxUI;

		/// <summary>
		/// Owned by this object: they are replaced through the CONF_ZC setters and disposed in
		/// Dispose.
		/// </summary>
		internal LineStyle3DZoomBox m_lineStyleEdgeZoomIn;
		internal LineStyle3DZoomBox m_lineStyleEdgeZoomOut;

		internal bool m_bLimitZoomInsideGraph = true;

		internal bool m_bDrawFrontCrossWhenZoomingOut = true;
		/// <summary>
		/// BoxZoomOutFactor keeps this at 1.0 or more.
		/// </summary>
		internal double m_dAxisZoomOutFactor = 2.0;

		/// <summary>
		/// Never left null: construct and a null assignment both create a 4 by 4 default.
		/// </summary>
		internal PointIntXY m_rectangleZoomingThreshold;

		#endregion


		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptions3D()
			: this(null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ZoomPanOptions3D(View3DBase owner)
			: base(owner)
		{
			this.construct();
		}

		/// <summary /> 
		protected override void Dispose(bool disposing)
		{
			// Owned children are disposed only on explicit disposal, but the references are
			// dropped in either case.
			if (disposing)
			{
				if (m_lineStyleEdgeZoomIn != null)
				{
					m_lineStyleEdgeZoomIn.Dispose();
				}
				if (m_lineStyleEdgeZoomOut != null)
				{
					m_lineStyleEdgeZoomOut.Dispose();
				}
				if (m_rectangleZoomingThreshold != null)
				{
					m_rectangleZoomingThreshold.Dispose();
				}
			}
			m_lineStyleEdgeZoomIn = null;
			m_lineStyleEdgeZoomOut = null;
			m_rectangleZoomingThreshold = null;

            m_view3D = null;
			base.Dispose(disposing);
		}

		void construct()
		{
			// Each line style is created with this object as owner, and its rendering and UI color
			// fields are passed to ChartTools.wxpne with the default zoom rectangle color.
			this.m_lineStyleEdgeZoomIn = new LineStyle3DZoomBox(this);
			ChartTools.wxpne(ref m_lineStyleEdgeZoomIn.m_colorRD, DefaultColors.ZoomRectangle.ToColorRD(), ref m_lineStyleEdgeZoomIn.m_colorUI);
			this.m_lineStyleEdgeZoomOut = new LineStyle3DZoomBox(this);
			ChartTools.wxpne(ref m_lineStyleEdgeZoomOut.m_colorRD, DefaultColors.ZoomRectangle.ToColorRD(), ref m_lineStyleEdgeZoomOut.m_colorUI);

			this.ResetRectangleZoomingThreshold();

			// Derives the UI color from the rendering color's field initializer, so both forms
			// start from the same default.
			this.m_colorZoomBoxUI = m_colorWheelAreaRD.ToColor();
		}
		#endregion

		#region methods
		void ResetRectangleZoomingThreshold()
		{
			// Any existing threshold is disposed before it is replaced.
			if (m_rectangleZoomingThreshold != null)
			{
				m_rectangleZoomingThreshold.Dispose();
			}
			m_rectangleZoomingThreshold = new PointIntXY(this, 4, 4);
		}

		/// <summary>
		/// Returns true only when a new non-null style was installed, which is the only case in
		/// which the property setter raises a change event. Passing the current instance returns
		/// false and changes nothing. Passing null disposes the old style, leaves the field null
		/// and returns false.
		/// </summary>
		bool CONF_ZC_setLineStyleEdgeUIZoomingIn(LineStyle3DZoomBox lineStyle)
		{
			if (m_lineStyleEdgeZoomIn != null)
			{
				if (m_lineStyleEdgeZoomIn == lineStyle)
				{
					return false;
				}
				else
				{
					/// Release.
					m_lineStyleEdgeZoomIn.Dispose();
				}
			}

			/// Set.
			m_lineStyleEdgeZoomIn = lineStyle;
			if (m_lineStyleEdgeZoomIn != null)
			{
				/// Set owner.
				m_lineStyleEdgeZoomIn.ylogk(this);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Follows the same rules as the zoom-in setter, for the zoom-out style.
		/// </summary>
		bool CONF_ZC_setLineStyleEdgeUIZoomingOut(LineStyle3DZoomBox lineStyle)
		{
			if (m_lineStyleEdgeZoomOut != null)
			{
				if (m_lineStyleEdgeZoomOut == lineStyle)
				{
					return false;
				}
				else
				{
					/// Release.
					m_lineStyleEdgeZoomOut.Dispose();
				}
			}

			/// Set.
			m_lineStyleEdgeZoomOut = lineStyle;
			if (m_lineStyleEdgeZoomOut != null)
			{
				/// Set owner.
				m_lineStyleEdgeZoomOut.ylogk(this);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// A null threshold is replaced by a new 4 by 4 default, so the property never reads null.
		/// </summary>
		void SetRectangleZoomingThreshold(PointIntXY threshold)
		{
			this.m_rectangleZoomingThreshold = threshold;
			if (m_rectangleZoomingThreshold != null)
			{
				/// Set owner.
				m_rectangleZoomingThreshold.ylogk(this);
			}
			else
			{
				this.ResetRectangleZoomingThreshold();
			}
		}

		/// <summary>
		/// Gets maximum allowed auto fit point double 3D range.
		/// </summary>
		/// <returns>true, if some view containing auto fittable series is found.</returns>
		public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
		{
			// With no owner, the outputs form an inverted range (MaxValue minimum, MinValue
			// maximum) and the result is false.
			if (this.m_owner == null)
			{
				minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
				maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
				return false;
			}
			// With an owner but no series, both outputs keep their default value and the result is
			// false.
			minimum = new PointDouble3D();
			maximum = new PointDouble3D();
			// Series are read through m_view3D, so the owner must be a View3DBase here.
			List<SeriesBase3D> seriesList = m_view3D.GetSeriesList();
			if (seriesList.Count > 0)
			{
				// Running extremes start inverted so that the first series reporting values sets
				// them.
				double minX = double.MaxValue;
				double minY = double.MaxValue;
				double minZ = double.MaxValue;
				double maxX = double.MinValue;
				double maxY = double.MinValue;
				double maxZ = double.MinValue;

				int iSeries = seriesList.Count;
				bool valueSet = false;
				for (int iSeries_i = 0; iSeries_i < iSeries; iSeries_i++)
				{
					SeriesBase3D series = seriesList[iSeries_i];
					// Range.
					if (series.GetMinMaxValues(out minimum, out maximum))
					{
						if (minimum.X < minX) minX = minimum.X;
						if (minimum.Y < minY) minY = minimum.Y;
						if (minimum.Z < minZ) minZ = minimum.Z;
						if (maxX < maximum.X) maxX = maximum.X;
						if (maxY < maximum.Y) maxY = maximum.Y;
						if (maxZ < maximum.Z) maxZ = maximum.Z;

						valueSet = true;
					}
					// A bar series' base level widens the Y range even when that series reported
					// no values; e.g. Y values 5 to 20 with base level 0 give minY 0.
					if (series is BarSeries3D)
					{
						double dBase = (series as BarSeries3D).m_dBaseLevel;
						// Only one side is extended per series: while both extremes are still
						// unset, a base level of 0 lowers minY from MaxValue to 0 and leaves maxY
						// at MinValue.
						if (dBase < minY)
						{
							minY = dBase;
						}
						else if (maxY < dBase)
						{
							maxY = dBase;
						}
					}
				}
				minimum.X = minX;
				minimum.Y = minY;
				minimum.Z = minZ;
				maximum.X = maxX;
				maximum.Y = maxY;
				maximum.Z = maxZ;
				// True only if at least one series reported values; an axis with no data keeps
				// MaxValue and MinValue.
				return valueSet;
			}
			else
			{
				return false;
			}
		}

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Rendering colors are not serialized, so they are rebuilt from the UI colors; both
			// line styles must exist after deserialization.
			this.m_colorWheelAreaRD = this.m_colorZoomBoxUI.ToColorRD();
			this.m_lineStyleEdgeZoomIn.m_colorRD = this.m_lineStyleEdgeZoomIn.m_colorUI.ToColorRD();
			this.m_lineStyleEdgeZoomOut.m_colorRD = this.m_lineStyleEdgeZoomOut.m_colorUI.ToColorRD();
		}
		#endregion

		/// <summary>
		/// Gets string representation for this object.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		#region public properties


		/// <summary>
		/// User interactive device primary button action.
		/// </summary>
		[Description("User interactive device primary button action."), DefaultValue(UserInteractiveDeviceButtonAction3D.Rotate)]
		public UserInteractiveDeviceButtonAction3D DevicePrimaryButtonAction
		{
			get { return m_mouseButtonActionLeft; }
			// The button, wheel, thickness and zoom-limit setters raise no change event.
			set { m_mouseButtonActionLeft = value; }
		}

		/// <summary>
		/// User interactive device tertiary button action.
		/// </summary>
		[Description("User interactive device tertiary button action."), DefaultValue(UserInteractiveDeviceButtonAction3D.Pan)]
		public UserInteractiveDeviceButtonAction3D DeviceTertiaryButtonAction
		{
			get { return m_mouseButtonActionMiddle; }
			set { m_mouseButtonActionMiddle = value; }
		}

		/// <summary>
		/// User interactive device secondary button action.
		/// </summary>
		[Description("User interactive device secondary button action."), DefaultValue(UserInteractiveDeviceButtonAction3D.Pan)]
		public UserInteractiveDeviceButtonAction3D DeviceSecondaryButtonAction
		{
			get { return m_mouseButtonActionRight; }
			set { m_mouseButtonActionRight = value; }
		}

		/// <summary>
		/// Right-to-left zoom action.
		/// </summary>
		[Description("Right-to-left zoom action."), DefaultValue(RightToLeftZoomAction3D.ZoomOut)]
		public RightToLeftZoomAction3D RightToLeftZoomAction
		{
			get { return m_rightToLeftZoomAction; }
			set { m_rightToLeftZoomAction = value; }
		}

		/// <summary>
		/// Auto fit axis ranges to set series.
		/// </summary>
		[Description("Auto fit axis ranges to set series."), DefaultValue(false)]
		public bool AutoFit
		{
			get { return m_bAutoFit; }
			// The flag passed to the change notification is 1 when the value actually changed and
			// 0 otherwise; the event fires in both cases.
			set {bool bPrev = m_bAutoFit; m_bAutoFit = value; this.OnProperyValueChanged(this, this, (uint)(m_bAutoFit != bPrev ? 1 : 0), ""); }
		}

		/// <summary>
		/// Device wheel action on axis.
		/// </summary>
		[Description("Device wheel action on axis."), DefaultValue(AxisWheelAction.Pan)]
		public AxisWheelAction AxisWheelAction
		{
			get { return m_mouseWheelAction; }
			set { m_mouseWheelAction = value; }
		}

		/// <summary>
		/// Wheel reactive axis thickness.
		/// </summary>
		[Description("Wheel reactive axis thickness."), DefaultValue(typeof(double), "2")]
		public double WheelAreaThickness
		{
			get { return m_dWheelAreaThickness; }
			set { m_dWheelAreaThickness = value; }
		}

		/// <summary>
		/// Zoom box color.
		/// </summary>
		[Description("Zoom box color.")]
		public System.Drawing.Color ZoomBoxColor
		{
			get
			{
				return m_colorZoomBoxUI;
			}
			set
			{
				// Only a real change updates both color forms and raises the change event.
				if (m_colorZoomBoxUI != value)
				{
					ChartTools.wxpnd(ref m_colorZoomBoxUI, value, ref m_colorWheelAreaRD);
					this.OnProperyValueChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Zoom box edge line style when box-zooming in.
		/// </summary>
		[Description("Zoom box edge line style when box-zooming in.")]
		public LineStyle3DZoomBox ZoomInBoxLineStyle
		{
			get { return this.m_lineStyleEdgeZoomIn; }
			set
			{
				// The event fires only when the helper reports that a new non-null style was
				// installed.
				if (CONF_ZC_setLineStyleEdgeUIZoomingIn(value))
				{
					/// Property is changed. 
					OnProperyValueChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Zoom box edge line style when box-zooming out.
		/// </summary>
		[Description("Zoom box edge line style when box-zooming out.")]
		public LineStyle3DZoomBox ZoomOutBoxLineStyle
		{
			get { return this.m_lineStyleEdgeZoomOut; }
			set
			{
				if (CONF_ZC_setLineStyleEdgeUIZoomingOut(value))
				{
					/// Property is changed. 
					OnProperyValueChanged(this, this, 0, "");
				}
			}
		}

		/// <summary>
		/// Limit box zooming inside graph.
		/// </summary>
		[Description("Limit box zooming inside graph."), DefaultValue(true)]
		public bool LimitBoxZoomInsideGraph
		{
			get { return this.m_bLimitZoomInsideGraph; }
			set { this.m_bLimitZoomInsideGraph = value; }
		}


		/// <summary>
		/// Draw cross at zoom box front face when zooming out.
		/// </summary>
		[Description("Draw cross at zoom box front face when zooming out."), DefaultValue(true)]
		public bool BoxZoomingOutCrossVisible
		{
			get { return this.m_bDrawFrontCrossWhenZoomingOut; }
			// Raises the change event only when the value actually changes.
			set { if (this.m_bDrawFrontCrossWhenZoomingOut != value) { this.m_bDrawFrontCrossWhenZoomingOut = value; this.OnProperyValueChanged(this, this, 0, ""); } }
		}

		/// <summary>
		/// Zoom out factor. Used when box-zooming out.
		/// </summary>
		[Description("Zoom out factor. Used when box-zooming out."), DefaultValue(typeof(double), "2.0")]
		public double BoxZoomOutFactor
		{
			get { return this.m_dAxisZoomOutFactor; }
			// Values below 1.0 are raised to 1.0, e.g. 0.5 is stored as 1.0; no change event is
			// raised.
			set { if (value < 1.0) value = 1.0; this.m_dAxisZoomOutFactor = value; }
		}

		/// <summary>
		/// Gets or sets rectangle zooming threshold.
		/// </summary>
		[Description("Gets or sets rectangle zooming threshold.")]
		public PointIntXY RectangleZoomingThreshold
		{
			get { return m_rectangleZoomingThreshold; }
			// Null restores the default 4 by 4 threshold.
			set { this.SetRectangleZoomingThreshold(value); }
		}

		#endregion
	}
}
