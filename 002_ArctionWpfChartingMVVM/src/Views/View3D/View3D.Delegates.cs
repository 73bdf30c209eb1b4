using System;
using System.Windows;
using Arction.Wpf.ChartingMVVM.UserInteraction;
using den = Arction.RenderingDefinitions;
using System.ComponentModel;
using Arction.Wpf.ChartingMVVM.Axes.Style3D;
using Arction.Wpf.ChartingMVVM.Axes;
using Arction.Wpf.ChartingMVVM.Series3D;
using Arction.Wpf.ChartingMVVM.TypeConverters;

namespace Arction.Wpf.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// 3D view class.
	/// </summary>
	public partial class View3D : View3DBase
	{
		/// <summary>
		/// Delegate for DimensionsChanged event
		/// </summary>
		[Description( "Delegate for DimensionsChanged event" )]
		public delegate void DimensionsChangedHandler( double newWidth, double newHeight, double newDepth, View3D view, LightningChart chart );

		/// <summary>
		/// Delegate for CameraViewChanged event.
		/// </summary>
		[Description( "Delegate for CameraViewChanged event." )]
		public delegate void CameraViewChangedHandler( Camera3D newCameraViewPoint, View3D view, LightningChart chart );
	}
}
