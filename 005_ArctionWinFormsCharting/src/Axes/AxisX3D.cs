using System;
using System.ComponentModel;
using System.Windows.Forms;
using Arction.WinForms.Charting.Views;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Viewing3D;
using Arction.WinForms.Charting.Viewing3D.Graphics;

namespace Arction.WinForms.Charting.Axes
{
	/// <summary>
	/// 3D X-axis.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D X-axis.")]
	public class AxisX3D : Axis3DBase
	{
		#region fields

		/// <summary>
		/// Backing field for Location; internal so assembly code can read or set it directly, which
		/// skips FreeDrawData and SetDirty and leaves any cached drawing data in place.
		/// </summary>
		internal AxisXLocation3D m_location;
		/// <summary>
		/// Backing field for Orientation, the plane holding the axis bar and ticks. Writing it
		/// directly does not discard draw data or mark the chart dirty, so callers that need a
		/// redraw must use the Orientation property.
		/// </summary>
		internal PlaneXAxis3D m_orientationPlane;

		#endregion

		#region constructors

		/// <summary>
		/// On purpose made for designer support.
		/// </summary>
		public AxisX3D() : base(null, true, AxisDimension3D.X)
		{
		}

		/// <summary>
		/// Create new instance of axis.
		/// </summary>
		/// <param name="owner">Reference to 3D view.</param>
		/// <param name="isPrimary">Is this the primary axis?</param>
		public AxisX3D(Views.View3D.View3DBase owner, bool isPrimary) : base(owner, isPrimary, AxisDimension3D.X)
		{
		}

		#endregion

		#region public properties

		/// <summary>
		/// Manually set location. This selection is ignored when AutoLocation is used.
		/// </summary>
		[Description("Manually set location. This selection is ignored when AutoLocation is used.")]
		[DefaultValue(AxisXLocation3D.BottomFront)]
		public AxisXLocation3D Location { get => m_location; set { m_location = value; FreeDrawData(); SetDirty(this, this, 0u, ""); } }

		/// <summary>
		/// Orientation plane of the axis bar and ticks.
		/// </summary>
		[Description("Orientation plane of the axis bar and ticks.")]
		[DefaultValue(PlaneXAxis3D.XY)]
		public PlaneXAxis3D Orientation { get => m_orientationPlane; set { m_orientationPlane = value; FreeDrawData(); SetDirty(this, this, 0u, ""); } }

		#endregion
	}
}
