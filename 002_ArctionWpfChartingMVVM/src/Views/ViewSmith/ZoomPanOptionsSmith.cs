#region Using

using System;

using System.ComponentModel;
using System.Windows;

using Arction.Wpf.ChartingMVVM.TypeConverters;
using Arction.Wpf.ChartingMVVM.Views.ViewRound;

#endregion Using

#pragma warning disable 0114, 0108

namespace Arction.Wpf.ChartingMVVM.Views.ViewSmith
{
	/// <summary>
	/// Zoom and pan options class for Smith view
    /// | <img src="Resources/INFO.png" width="23"></img> Property modifications do not affect immediately to appearance via mouse or touch pad actions. |
    /// | :--- |
    /// </summary>
    [Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Zoom, pan options for Smith view")]
	public class ZoomPanOptionsSmith : Wpf.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound
	{
		#region Constructors
		/// <summary>
		/// Contructor.
		/// </summary>
		public ZoomPanOptionsSmith()
		{}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner object.</param>
		public ZoomPanOptionsSmith(ViewSmithBase owner) : base(owner)
		{}

		#endregion Constructors
	}
}

#pragma warning restore 0114, 108
