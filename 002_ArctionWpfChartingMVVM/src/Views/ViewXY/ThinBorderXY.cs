namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Border rendered around graph area.
	/// </summary>
	[TypeConverter(typeof(Arction.Wpf.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
	[Description("Border rendered around graph area.")]
	[Serializable]
	public class ThinBorderXY : ThinBorder
	{
		/// <summary>
		/// Cached copy of the dependency property, read by the renderer through RenderBehindSeries2
		/// so drawing does not have to call GetValue. It starts false to match the property's
		/// default.
		/// </summary>
		internal bool m_RenderBehindSeries = false;
		internal override bool RenderBehindSeries2()
		{
			return m_RenderBehindSeries;
		}

		#region DependencyProperty
		#region RenderBehindSeries
		/// <summary>
		/// Gets or sets  RenderBehindSeries Values ViewXY. This is a dependency property.
		/// 
		/// This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty RenderBehindSeriesProperty = DependencyProperty.Register(StringTable.Get(12159), typeof(bool), typeof(ThinBorderXY), new PropertyMetadata(false, OnInvalidate_RenderBehindSeries));
	
	/// <summary>
	/// Gets or sets  RenderBehindSeries Values ViewXY. This is a dependency property.
	/// </summary>
	[Category("Chart")]
	[Description("Gets or sets  RenderBehindSeries Values ViewXY. This is a dependency property.")]
	public bool RenderBehindSeries
	{
		get
		{
			return (bool)GetValue(RenderBehindSeriesProperty);
		}
		set
		{
			SetValue(RenderBehindSeriesProperty, value);
		}
	}

	internal void SetValue_RenderBehindSeries(bool value)
	{
		m_RenderBehindSeries = value;
		// Updates the field first, so the callback that follows sees no change and does not
		// redraw. SetCurrentValue keeps any existing binding in place.
		SetCurrentValue(RenderBehindSeriesProperty,value);
	}

	internal static void OnInvalidate_RenderBehindSeries(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var newValue = (bool)e.NewValue;
		var owner = (ThinBorderXY) d;

		// Skips the redraw when the cached value already matches, such as after
		// SetValue_RenderBehindSeries has updated the field before SetCurrentValue raised this
		// callback.
		if (owner.RenderBehindSeries2() == newValue) return;

		owner.m_RenderBehindSeries = newValue;

		// Changing whether the frame is drawn behind the series requires the chart to redraw.
		owner.OnInvalidate(0u, null);
	}
	#endregion
		#endregion

		#region Constructors
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ThinBorderXY()
		{
		}

		public ThinBorderXY(IChartNode Owner)
			:base(Owner, true)
		{
		}
		#endregion
	}
}
