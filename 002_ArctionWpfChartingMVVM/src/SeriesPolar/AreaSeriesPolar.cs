namespace Arction.Wpf.ChartingMVVM.SeriesPolar
{
	using System.ComponentModel;
	using System;

	using System.Windows;
	using System.Windows.Media;

	using Arction.RenderingDefinitions;

	using Arction.Wpf.ChartingMVVM.SeriesXY;
	using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
	using Arction.Wpf.ChartingMVVM.Axes;

	/// <summary>
	/// Area series for polar chart.
	/// </summary>
	[Serializable]
	[Description("Area series for polar chart.")]
	public class AreaSeriesPolar : SeriesBasePolar
	{
		#region Fields

		#region WPF

		/// <summary>
		/// WPF-side copy of the fill colour; it is serialized, while m_fillColor is not, so after
		/// deserialization the render colour is rebuilt from this field.
		/// </summary>
		internal Color m_fillColorUI;

		#endregion WPF

		#region Chart

		/// <summary>
		/// Render-side fill colour, kept in step with m_fillColorUI through SetFillColorFields
		/// only; the default alpha of 120 matches the dependency property default.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_fillColor = ColorRD.FromArgb(120, ColorRD.SteelBlue);

		#endregion Chart

		#endregion

		#region Constructor

		/// <summary>
		/// The constructor.
		/// </summary>
		public AreaSeriesPolar()
			: base()
		{
			Construct();
		}


		/// <summary>
		/// The constructor.
		/// </summary>
		public AreaSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
			: base(owner, axisPolar)
		{
			Construct();
		}


		/// <summary>
		/// Constructor. 
		/// </summary>
		protected override void Construct()
		{
			base.Construct();

			Construct__WPF();
		}

		#region Construct__WPF
		/// <summary>
		/// Construct for WPF.
		/// </summary>
		private void Construct__WPF()
		{
			// Seeds the WPF colour from the render default so both fields and the dependency
			// property start with the same value.
			SetFillColorFields(ExtensionsClass.jdozb(m_fillColor));

			// SetCurrentValue keeps any binding or style on FillColor intact, unlike SetValue. The
			// changed callback finds m_fillColorUI already equal and returns early.
			SetCurrentValue(AreaSeriesPolar.FillColorProperty, m_fillColorUI);
		}
		#endregion Construct__WPF


		/// <summary>
		/// Centralized place where to initialize UI backed fields.
		/// </summary>
		private void SetFillColorFields(Color color)
		{
			m_fillColorUI = color;
			// Always derive the render colour from the UI colour so the two fields cannot drift
			// apart.
			m_fillColor = ExtensionsClass.jdoza(m_fillColorUI);
		}

		#endregion Constructor


		/// <summary>
		/// Dispose any resources we have reserved.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}


		#region OnDeserialized
		/// <summary>
		/// Runs after series is deserialized.
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnDeserialized()]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			//Init WPF
			SetFillColorFields(m_fillColorUI);
		}
		#endregion


		#region ToString
		/// <summary>
		/// Returns an empty string.
		/// </summary>
		public override string ToString()
		{
			return "";
		}
		#endregion ToString


		#region Accessors

		#region FillColor
		/// <summary>
		/// FillColor dependency property.
		/// </summary>
		public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register(ryehn.relyo(37513), typeof(Color), typeof(AreaSeriesPolar), new PropertyMetadata(Color.FromArgb(120, Colors.SteelBlue.R, Colors.SteelBlue.G, Colors.SteelBlue.B), OnFillColorChanged));

		internal static void OnFillColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AreaSeriesPolar series = (AreaSeriesPolar)d;

			Color newValue = (Color)e.NewValue;
			// Skips the refresh when the value matches the cached field, which also stops the
			// constructor's SetCurrentValue from requesting a redraw.
			if (series.m_fillColorUI == newValue)
			{
				return;
			}

			series.SetFillColorFields(newValue);
			// Only the series visuals are refreshed; a fill colour change does not need the data
			// to be rebuilt.
			series.ckvgs(UpdateFlags.UpdateSeriesUI, null);
		}

		/// <summary>
		/// Gets or sets area fill color.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets area fill color. This is a dependency property.")]
		public Color FillColor
		{
			get
			{
				return (Color)GetValue(FillColorProperty);
			}

			set
			{
				SetValue(AreaSeriesPolar.FillColorProperty, value);
			}
		}

		#endregion FillColor

		/// <summary>
		/// Get new instance.
		/// </summary>
		/// <returns></returns>
		protected override Freezable CreateInstanceCore()
		{
			return new AreaSeriesPolar();
		}

		#endregion Accessors
	}
}
