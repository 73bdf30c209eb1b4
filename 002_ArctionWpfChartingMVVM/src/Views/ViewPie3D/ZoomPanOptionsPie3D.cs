/*
 * Holds mouse-button actions for a 3D pie view and computes the data range used for fitting the
 * view. Three dependency properties map the primary, tertiary and secondary device buttons onto
 * the left, middle and right action fields. Their callbacks store the value without invalidating
 * anything. GetAutoFitRange asks the owner view for all series, merges each series' min/max box
 * and widens Y to include the base level of any bar series. The owner view is kept in m_view from
 * the owner constructor, shared with clones, and cleared on dispose.
 */
#pragma warning disable 168

namespace Arction.Wpf.ChartingMVVM.Views.ViewPie3D
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using SharpDX;
	using Arction.RenderingDefinitions;
	using Arction.Wpf.ChartingMVVM.TypeConverters;
	using Arction.Wpf.ChartingMVVM.Views;
	using Arction.Wpf.ChartingMVVM.Views.View3D;
	using Arction.Wpf.ChartingMVVM.Annotations;
	using Arction.Wpf.ChartingMVVM.SeriesXY;

	[Serializable]
	[Description("Zoom, pan and rotation options for View3D")]	
	[TypeConverter(typeof(GeneralTypeConverter))]
	public class ZoomPanOptionsPie3D : ZoomPanOptions3DBase
	{
		#region Dependency property fields

		/// <summary>
		/// Button action mirrors; their defaults match the registered metadata: primary Rotate,
		/// tertiary and secondary Pan.
		/// </summary>
		internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction3DPie.Rotate;		// A dependency property
		internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction3DPie.Pan;		// A dependency property
		internal UserInteractiveDeviceButtonAction3DPie m_mouseButtonActionRight = UserInteractiveDeviceButtonAction3DPie.Pan;		// A dependency property

		#endregion

		#region Construction and destruction.

		public ZoomPanOptionsPie3D() : base()
		{
			Init();
		}

		#region Description("Constructor.")]

		[Description("Constructor.")]
		public ZoomPanOptionsPie3D(ViewPie3D owner) : base(owner)
		{
			// GetAutoFitRange needs this owner later, because it calls m_view.GetAllSeries.
			m_view = owner;

			Init();
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// Drops the owner reference before base disposal, so these options no longer reach the
			// view's series.
			m_view = null;

			base.Dispose(disposing);
		}

		private void Init()
		{
		}

		#endregion

		#region GetAutoFitRange

		public bool GetAutoFitRange(out PointDouble3D minimum, out PointDouble3D maximum)
		{
			// Without m_intenalSyncRoot the method reports failure and returns an inverted box,
			// with minimum at double.MaxValue and maximum at double.MinValue; a later min/max
			// merge with it leaves the other box's values.
			if (m_intenalSyncRoot == null)
			{
				minimum = new PointDouble3D(double.MaxValue, double.MaxValue, double.MaxValue);
				maximum = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);

				return false;
			}

			// These are returned as they are, with false, when the view has no series.
			minimum = new PointDouble3D();
			maximum = new PointDouble3D();

			List<Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D> allSeries = m_view.GetAllSeries();
			
			if (0 < allSeries.Count)
			{
				double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
				double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;

				int count = allSeries.Count;

				bool somethingDone = false;

				for (int i = 0; i < count; i++)
				{
					Arction.Wpf.ChartingMVVM.Series3D.SeriesBase3D series = allSeries[i];

					// minimum and maximum serve as per-series scratch here; the merged result is
					// written back into them after the loop.
					if (series.GetMinMaxValues(out minimum, out maximum))
					{
						if (minimum.X < minX) minX = minimum.X;
						if (minimum.Y < minY) minY = minimum.Y;
						if (minimum.Z < minZ) minZ = minimum.Z;

						if (maxX < maximum.X) maxX = maximum.X;
						if (maxY < maximum.Y) maxY = maximum.Y;
						if (maxZ < maximum.Z) maxZ = maximum.Z;

						somethingDone = true;
					}

					// The bar base level is folded into Y even for a series that reported no
					// min/max, but it does not set somethingDone.
					if (series is Arction.Wpf.ChartingMVVM.Series3D.BarSeries3D)
					{
						double barBaseLevel = (series as Arction.Wpf.ChartingMVVM.Series3D.BarSeries3D).m_dBaseLevel;

						// Only one side can move per series: a base level below minY lowers it,
						// and otherwise one above maxY raises it. With Y data 2..8 and base 0,
						// minY becomes 0; with base 10, maxY becomes 10.
						if (barBaseLevel < minY) minY = barBaseLevel;
						else
						if (maxY < barBaseLevel) maxY = barBaseLevel;
					}
				}

				// If no series reported a range, these are the untouched accumulator extremes,
				// apart from any bar base level, and the method returns false.
				minimum.X = minX;
				minimum.Y = minY;
				minimum.Z = minZ;
				maximum.X = maxX;
				maximum.Y = maxY;
				maximum.Z = maxZ;

				// True when at least one series returned a range.
				return somethingDone;
			}

			return false;
		}

		#endregion

		#region ToString

		public override string ToString()
		{
			string content = "";

			return content;
		}

		#endregion

		#region Properties

		#region DevicePrimaryButtonAction

		#region DevicePrimaryButtonActionProperty

		public static readonly DependencyProperty DevicePrimaryButtonActionProperty = DependencyProperty.Register(
			StringTable.Get(15310),
			typeof(UserInteractiveDeviceButtonAction3DPie),
			typeof(ZoomPanOptionsPie3D),
			new PropertyMetadata(UserInteractiveDeviceButtonAction3DPie.Rotate, new PropertyChangedCallback(OnDevicePrimaryButtonActionPropertyChanged)));

		internal static void OnDevicePrimaryButtonActionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ZoomPanOptionsPie3D target = (ZoomPanOptionsPie3D)d;
			// The primary button maps to the left field; there is no equality check and no
			// invalidation.
			target.m_mouseButtonActionLeft = (UserInteractiveDeviceButtonAction3DPie)e.NewValue;
		}

		#endregion

		[Description("Gets or sets user device primary button action. This is a dependency property.")]
		[DefaultValue(UserInteractiveDeviceButtonAction3DPie.Rotate)]
		public UserInteractiveDeviceButtonAction3DPie DevicePrimaryButtonAction
		{
			get { return (UserInteractiveDeviceButtonAction3DPie)GetValue(DevicePrimaryButtonActionProperty); }
			set { SetValue(DevicePrimaryButtonActionProperty, value); }
		}

		#endregion

		#region DeviceTertiaryButtonAction

		#region TertiaryDeviceButtonActionProperty

		public static readonly DependencyProperty TertiaryDeviceButtonActionProperty = DependencyProperty.Register(
			StringTable.Get(15268),
			typeof(UserInteractiveDeviceButtonAction3DPie),
			typeof(ZoomPanOptionsPie3D),
			new PropertyMetadata(UserInteractiveDeviceButtonAction3DPie.Pan, new PropertyChangedCallback(OnTertiaryDeviceButtonActionPropertyChanged)));

		internal static void OnTertiaryDeviceButtonActionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ZoomPanOptionsPie3D target = (ZoomPanOptionsPie3D)d;
			// The tertiary button maps to the middle field.
			target.m_mouseButtonActionMiddle = (UserInteractiveDeviceButtonAction3DPie)e.NewValue;
		}

		#endregion

		[Description("Gets or sets user device tertiary button action. This is a dependency property.")]
		[DefaultValue(UserInteractiveDeviceButtonAction3DPie.Pan)]
		public UserInteractiveDeviceButtonAction3DPie DeviceTertiaryButtonAction
		{
			get { return (UserInteractiveDeviceButtonAction3DPie)GetValue(TertiaryDeviceButtonActionProperty); }
			set { SetValue(TertiaryDeviceButtonActionProperty, value); }
		}

		#endregion

		#region DeviceSecondaryButtonAction

		#region DeviceSecondaryButtonActionProperty

		/// <summary>
		/// Declared private, unlike the other two, so outside code reaches it only through the
		/// DeviceSecondaryButtonAction wrapper; the callback maps it to the right field.
		/// </summary>
		private static readonly DependencyProperty DeviceSecondaryButtonActionProperty = DependencyProperty.Register(
			StringTable.Get(15289),
			typeof(UserInteractiveDeviceButtonAction3DPie),
			typeof(ZoomPanOptionsPie3D),
			new PropertyMetadata(UserInteractiveDeviceButtonAction3DPie.Pan, new PropertyChangedCallback(OnDeviceSecondaryButtonActionPropertyChanged)));

		internal static void OnDeviceSecondaryButtonActionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ZoomPanOptionsPie3D target = (ZoomPanOptionsPie3D)d;
			target.m_mouseButtonActionRight = (UserInteractiveDeviceButtonAction3DPie)e.NewValue;
		}

		#endregion

		[Description("Gets or sets user device secondary button action. This is a dependency property.")]
		[DefaultValue(UserInteractiveDeviceButtonAction3DPie.Pan)]
		public UserInteractiveDeviceButtonAction3DPie DeviceSecondaryButtonAction
		{
			get { return (UserInteractiveDeviceButtonAction3DPie)GetValue(DeviceSecondaryButtonActionProperty); }
			set { SetValue(DeviceSecondaryButtonActionProperty, value); }
		}

		#endregion

		#endregion
		
		#region Freezable methods

		protected override Freezable CreateInstanceCore()
		{
			return new ZoomPanOptionsPie3D();
		}

		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			// Parent view.
			m_view = (sourceFreezable as ZoomPanOptionsPie3D).m_view;
		}

		#endregion
	}
}
