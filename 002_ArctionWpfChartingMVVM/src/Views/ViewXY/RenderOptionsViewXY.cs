namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	using System;
	using System.ComponentModel;
	using System.Windows;

	using Arction.Wpf.ChartingMVVM.TypeConverters;

    /// <summary>
	/// Represents rendering options in <see cref="ViewXY"/>.
    /// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
	[Description("View rendering options.")]
	public class RenderOptionsViewXY : ChartNode
    {
        #region Fields as properties
		/// <summary>
		/// The GDI rendering flag has no dependency property here, so it stays at its initial value
		/// unless it is set internally.
		/// </summary>
		internal bool m_bGDIRendering = false;

		internal bool m_bGDILineSeriesCompression = true;

		internal EnhancedAntiAliasing m_enhancedAA = EnhancedAntiAliasing.Off;

		#endregion

		#region Constructors
		
		public RenderOptionsViewXY()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="RenderOptionsViewXY"/> class with specified owner view.
		/// </summary>
		public RenderOptionsViewXY(IChartNode owner)
			: base(owner)
		{
		}
		#endregion

		#region Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Overrides

		/// <summary>
		/// Gets string presentation of this RenderOptions.
		/// </summary>
		/// <returns>String presentation of this RenderOptions.</returns>
		public override string ToString()
		{
			// An empty string keeps property grids from showing the type name for this node.
			return "";
		}		

		#endregion
		#endregion

		#region DP callbacks

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnGDILineSeriesCompressionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RenderOptionsViewXY pThis = (RenderOptionsViewXY)d;

			bool newValue = (bool)e.NewValue;

			// Equal values return early so that no change notification goes out.
			if (pThis.m_bGDILineSeriesCompression == newValue)
			{
				//same value
				return;
			}
			
			//Call the OnPropertyChanged() method
			pThis.m_bGDILineSeriesCompression = newValue;
            pThis.NotifyPropertyChanged(0u, null);
        }

		internal static void OnLineSeriesEnhancedAntiAliasingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RenderOptionsViewXY pThis = (RenderOptionsViewXY)d;

			EnhancedAntiAliasing newValue = (EnhancedAntiAliasing)e.NewValue;

			if (pThis.m_enhancedAA == newValue)
			{
				//same value
				return;
			}
			
			//Call the OnPropertyChanged() method
			pThis.m_enhancedAA = newValue;
            pThis.NotifyPropertyChanged(0u, null);
        }

		#endregion

		#region Dependency properties

		/// <summary>
		/// Gets or sets if compress the data in ClippedPoints collections when GDI rendering is used.
		/// </summary>
		/// <value>
		/// If <see langword="true"/> and GDI legacy rendering is used the line series data is compressed; otherwise <see langword="false"/>.
		/// </value>
		/// <remarks>This property has no effect on the default WPF rendering engine.</remarks>
		[Description("Gets or sets if compress GDI line series data. This is a dependency property.")]
		[DefaultValue(true)]
		public bool GDILineSeriesCompression
		{
			get
			{
				return (bool)GetValue(GDILineSeriesCompressionProperty);
			}
			
			set
			{
				SetValue(GDILineSeriesCompressionProperty, value);
			}
		}


		/// <summary>
		/// Gets or sets line series enhanced anti-aliasing strategy.
		/// </summary>
		/// <value>The active <see cref="EnhancedAntiAliasing"/> strategy.</value>
		[Description("Gets or sets line series enhanced anti-aliasing. This is a dependency property.")]
		[DefaultValue(EnhancedAntiAliasing.Off)]
		public EnhancedAntiAliasing LineSeriesEnhancedAntiAliasing
		{
			get
			{
				return (EnhancedAntiAliasing)GetValue(LineSeriesEnhancedAntiAliasingProperty);
			}
			
			set
			{
				SetValue(LineSeriesEnhancedAntiAliasingProperty, value);
			}
		}
		#endregion

		#region Property storages

		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty GDILineSeriesCompressionProperty =
			DependencyProperty.Register(StringTable.Get(11911), typeof(bool), typeof(RenderOptionsViewXY), new PropertyMetadata(true, OnGDILineSeriesCompressionPropertyChanged));

		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty LineSeriesEnhancedAntiAliasingProperty =
			DependencyProperty.Register(StringTable.Get(11934), typeof(EnhancedAntiAliasing), typeof(RenderOptionsViewXY), new PropertyMetadata(EnhancedAntiAliasing.Off, OnLineSeriesEnhancedAntiAliasingPropertyChanged));
		#endregion

		#region IChartNode Methods
		/// <summary>
		/// Creates and returns a <see cref="Freezable"/> object derived from <see cref="RenderOptionsViewXY"/>.
		/// </summary>
		/// <returns>When implemented in a derived class, returns a new <see cref="Freezable"/> object derived from <see cref="RenderOptionsViewXY"/>.</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new RenderOptionsViewXY();
		}
		#endregion
	}
}
