/*
 * Base zoom, pan and rotation options for 3D views: zoom padding, the double click action, pan,
 * rotation and wheel zoom sensitivities, and the wheel and multitouch switches. The owner is
 * cached as a View3DBase in m_view3D. The constructor sets it, ylogk sets it again whenever a new
 * owner is assigned, and Dispose clears it. Setters clamp the numeric sensitivities to their
 * minimums.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting;
using Arction.WinForms.Charting.Series3D;
using Arction.Licensing;

namespace Arction.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// Zoom, pan and rotation options for View3D
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Zoom, pan and rotation options for View3D")]
	public class ZoomPanOptions3DBase : ChartNode
	{
		#region fields

		/// <summary>
		/// Typed cache of the owner, not serialized; it is null when the owner is not a View3DBase.
		/// </summary>
		[NonSerialized]
		internal View3DBase m_view3D;

		/// <summary>
		/// Starts from the shared static default of Padding(30); Padding is a struct, so each
		/// instance holds its own copy.
		/// </summary>
		internal Padding m_ppZoomPadding = m_ppZoomPaddingStatic;
		internal DoubleClickAction3D m_leftDoubleClickAction = DoubleClickAction3D.ZoomToDataAndLabelsArea;

		internal double m_dPanSensitivity = 1.0;
		internal double m_dRotationSensitivity = 1.0;
		/// <summary>
		/// Default 1.1; WheelZoomFactor keeps it at 0.001 or more.
		/// </summary>
		internal double m_dZoomFactor = 1.1;

		internal bool m_bAllowZoom = true;
		internal bool m_bMultiTouchZoomEnabled = true;
		internal bool m_bMultiTouchPanEnabled = true;

		#endregion

		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptions3DBase()
			: this(null)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public ZoomPanOptions3DBase(View3DBase owner)
			: base(owner)
		{
			// Set alongside the base owner so that derived code reaches the view without casting.
			this.m_view3D = owner;
		}

		/// <summary /> 
		protected override void Dispose(bool disposing)
		{
			m_view3D = null;
			base.Dispose(disposing);
		}

		internal override bool ylogk(IChartNodeInt owner)
		{
			// The base assignment runs first, and its result is passed through unchanged.
			bool ret = base.ylogk(owner);
			// Recomputed on every owner change; it becomes null for owners that are not a
			// View3DBase.
			m_view3D = owner as View3DBase;
			return ret;
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Resets the static default, not this instance's padding, which keeps its deserialized
			// value.
			m_ppZoomPaddingStatic = new Padding(30);
		}
		#endregion


		#region public properties

		/// <summary>
		/// Padding affecting zooming operations. The space left between the zoom area and the margins.
		/// </summary>
		[Description("Padding affecting zooming operations. The space left between the zoom area and the margins."), DefaultValue(typeof(Padding), "30")]
		public Padding ZoomPadding
		{
			get { return m_ppZoomPadding; }
			// A ViewBase owner is told about the change before the property change event is
			// raised; the event fires on every set.
			set { m_ppZoomPadding = value; if ((m_owner as ViewBase) != null) { (m_owner as ViewBase).CONF_changeZoomPadding(); } OnProperyValueChanged(this, this, 0, null); }
		}

		/// <summary>
		/// User interactive device primary button double click action.
		/// </summary>
		[Description("User interactive device primary button double click action."), DefaultValue(DoubleClickAction3D.ZoomToDataAndLabelsArea)]
		public DoubleClickAction3D DevicePrimaryButtonDoubleClickAction
		{
			get { return m_leftDoubleClickAction; }
			set { m_leftDoubleClickAction = value; }
		}

		/// <summary>
		/// Pan sensitivity
		/// </summary>
		[Description("Pan sensitivity"), DefaultValue(typeof(double), "1")]
		public double PanSensitivity
		{
			get { return m_dPanSensitivity; }
			// Negative values are stored as 0, e.g. -2 becomes 0.
			set { if (value < 0f) value = 0f; m_dPanSensitivity = value; }
		}

		/// <summary>
		/// Rotation sensitivity
		/// </summary>
		[Description("Rotation sensitivity"), DefaultValue(typeof(double), "1")]
		public double RotationSensitivity
		{
			get { return m_dRotationSensitivity; }
			// Uses the same clamp as PanSensitivity.
			set { if (value < 0f) value = 0f; m_dRotationSensitivity = value; }
		}

		/// <summary>
		/// Zoom factor for zoom in / out by user interactive device wheel.
		/// </summary>
		[Description("Zoom factor for zoom in / out by user interactive device wheel."), DefaultValue(typeof(double), "1.1")]
		public double WheelZoomFactor
		{
			get { return m_dZoomFactor; }
			// Values below 0.001 are stored as 0.001, e.g. 0 becomes 0.001; no change event is
			// raised.
			set { if (value < 0.001) value = 0.001; m_dZoomFactor = value; }
		}

		/// <summary>
		/// Allow zoom operations with user interactive device wheel.
		/// </summary>
		[Description("Allow zoom operations with user interactive device wheel."), DefaultValue(true)]
		public bool AllowWheelZoom
		{
			get { return m_bAllowZoom; }
			set { m_bAllowZoom = value; }
		}

		/// <summary>
		/// Enable multitouch zooming.
		/// </summary>
		[Description("Enable multitouch zooming."), DefaultValue(true)]
		public bool MultiTouchZoomEnabled
		{
			get { return m_bMultiTouchZoomEnabled; }
			set { m_bMultiTouchZoomEnabled = value; }
		}

		/// <summary>
		/// Enable multitouch panning.
		/// </summary>
		[Description("Enable multitouch panning."), DefaultValue(true)]
		public bool MultiTouchPanEnabled
		{
			get { return m_bMultiTouchPanEnabled; }
			set { m_bMultiTouchPanEnabled = value; }
		}

		#endregion

		/// <summary>
		/// Shared default for m_ppZoomPadding; static initialization runs before any instance field
		/// initializer reads it.
		/// </summary>
		[NonSerialized]
		private static Padding m_ppZoomPaddingStatic = new Padding(30);
	}
}
