/*
 * Holds the placement and orientation settings of a 3D Z axis as two WPF dependency properties, on
 * top of Axis3DBase built with the Z dimension. Each property has a mirror field, initialised to
 * the same value as the property's metadata default. The change callback compares the new value
 * with the mirror, stores it, frees the axis draw data and invalidates the view. A value equal to
 * the mirror returns early with no redraw.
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
	[Description("3D Z axis.")]
	public class AxisZ3D : Axis3DBase
	{
		#region public fields

		public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(AxisZLocation3D.BottomRight.ToString(), typeof(AxisZLocation3D), typeof(AxisZ3D), new PropertyMetadata(AxisZLocation3D.BottomRight, Updates_OnAxisZLocationChanged));

		public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(PlaneZAxis3D.YZ.ToString(), typeof(PlaneZAxis3D), typeof(AxisZ3D), new PropertyMetadata(PlaneZAxis3D.YZ, Updates_OnAxisZOrientationChanged));

		#endregion

		#region internal fields

		/// <summary>
		/// Starts at BottomRight, the registered default, so the mirror matches the property before
		/// any change.
		/// </summary>
		internal AxisZLocation3D m_location = AxisZLocation3D.BottomRight;
		/// <summary>
		/// Starts at YZ, the registered default of Orientation.
		/// </summary>
		internal PlaneZAxis3D m_orientationPlane = PlaneZAxis3D.YZ;

		#endregion

		#region constructors

		/// <summary>
		/// The parameterless form passes no owner and marks the axis primary; CreateInstanceCore
		/// uses it for cloning.
		/// </summary>
		public AxisZ3D()
			: base(null,true,AxisDimension3D.Z)
		{	
		}

		public AxisZ3D(View3DBase owner, bool isPrimary)
			: base(owner,isPrimary,AxisDimension3D.Z)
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

		internal static void Updates_OnAxisZLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The cast holds because this callback is registered only for AxisZ3D's own property.
			var axisZ3D = (AxisZ3D)d;

			var value = (AxisZLocation3D)e.NewValue;
			if (axisZ3D.m_location == value)
				return;

			// The field is stored before the draw data is freed and the view invalidated, so the
			// redraw reads the new location.
			axisZ3D.m_location = value;
			axisZ3D.FreeDrawData();
			axisZ3D.InvalidateArea(UpdateArea.View);
		}

		internal static void Updates_OnAxisZOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var axisZ3D = (AxisZ3D)d;

			var value = (PlaneZAxis3D)e.NewValue;
			if (axisZ3D.m_orientationPlane == value)
				return;

			// Same order as the location callback: store the plane, free the draw data, then
			// invalidate the view.
			axisZ3D.m_orientationPlane = value;
			axisZ3D.FreeDrawData();
			axisZ3D.InvalidateArea(UpdateArea.View);
		}

		#endregion

		#region public properties

		[DefaultValue(AxisZLocation3D.BottomRight)]
		[Description("Gets or sets set location manually. This selection is ignored when AutoLocation is used. This is a dependency property.")]
		public AxisZLocation3D Location
		{
			get
			{
				return (AxisZLocation3D)GetValue(LocationProperty);
			}
			set
			{
				SetValue(LocationProperty, value);
			}
		}

		[DefaultValue(PlaneZAxis3D.YZ)]
		[Description("Gets or sets orientation plane of the axis bar and ticks. This is a dependency property.")]
		public PlaneZAxis3D Orientation
		{
			get
			{
				return (PlaneZAxis3D)GetValue(OrientationProperty);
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
			return new AxisZ3D();
		}

		#endregion

	}
   
}
