/*
 * Holds the placement and orientation settings of a 3D Y axis as two WPF dependency properties, on
 * top of Axis3DBase built with the Y dimension. Each property has a plain mirror field that its
 * change callback updates. The callback then frees the axis draw data and invalidates the view, so
 * a new location or plane takes effect on the next render. Setting a value equal to the mirror
 * stops at the comparison and causes no redraw.
 */
using System;
using System.ComponentModel;
using System.Windows;

using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.View3D;
using Arction.Wpf.ChartingMVVM.XYZGraphs;

namespace Arction.Wpf.ChartingMVVM.Axes
{
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D Y axis.")]
	public class AxisY3D : Axis3DBase
	{
		#region public fields

		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(AxisYLocation3D.FrontLeft.ToString(), typeof(AxisYLocation3D), typeof(AxisY3D), new PropertyMetadata(AxisYLocation3D.FrontLeft, Updates_OnAxisYLocationChanged));

		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(PlaneYAxis3D.XY.ToString(), typeof(PlaneYAxis3D), typeof(AxisY3D), new PropertyMetadata(PlaneYAxis3D.XY, Updates_OnAxisYOrientationChanged));

		#endregion

		#region internal fields

		/// <summary>
		/// Mirror of Location that Updates_OnAxisYLocationChanged compares against, so a repeated
		/// value is ignored.
		/// </summary>
		internal AxisYLocation3D m_location;
		internal PlaneYAxis3D m_orientationPlane;

		#endregion

		#region constructors

		/// <summary>
		/// The parameterless form passes no owner and marks the axis primary; CreateInstanceCore
		/// relies on it when WPF clones the object.
		/// </summary>
		public AxisY3D()
			: base(null,true,AxisDimension3D.Y)
		{	
		}

		public AxisY3D(View3DBase owner, bool isPrimary)
			: base(owner,isPrimary,AxisDimension3D.Y)
		{
		
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion

		#region Updates

		internal static void Updates_OnAxisYLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The cast holds because this callback is registered only for AxisY3D's own property.
			var axisY3D = (AxisY3D)d;

			var value = (AxisYLocation3D)e.NewValue;
			if (axisY3D.m_location == value)
				return;

			// The field is stored before the draw data is freed and the view invalidated, so the
			// redraw reads the new location.
			axisY3D.m_location = value;
			axisY3D.FreeDrawData();
			axisY3D.InvalidateArea(UpdateArea.View);
		}

		internal static void Updates_OnAxisYOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var axisY3D = (AxisY3D)d;

			var value = (PlaneYAxis3D)e.NewValue;
			if (axisY3D.m_orientationPlane == value)
				return;

			// Same order as the location callback: store the plane, free the draw data, then
			// invalidate the view.
			axisY3D.m_orientationPlane = value;
			axisY3D.FreeDrawData();
			axisY3D.InvalidateArea(UpdateArea.View);
		}

		#endregion


		#region public properties

		[DefaultValue(AxisYLocation3D.FrontLeft)]
		[Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
		public AxisYLocation3D Location
		{
			get
			{
				return (AxisYLocation3D)GetValue(LocationProperty);
			}
			set
			{
				SetValue(LocationProperty, value);
			}
		}

		[DefaultValue(PlaneYAxis3D.XY)]
		[Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
		public PlaneYAxis3D Orientation
		{
			get
			{
				return (PlaneYAxis3D)GetValue(OrientationProperty);
			}
			set
			{
				SetValue(OrientationProperty, value);
			}
		}

		#endregion

		#region Freezeable

		/// <summary>
		/// Freezable cloning calls this to get a blank instance of the same type before copying
		/// property values into it.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisY3D();
		}

		#endregion

	}
   
}
