namespace Arction.Wpf.ChartingMVVM.SeriesPolar
{
	using System.ComponentModel;
	using System;
	using System.Windows;
	using Arction.RenderingDefinitions;
	using Arction.Wpf.ChartingMVVM.Views.ViewPolar;
	using Arction.Wpf.ChartingMVVM.Axes;

	/// <summary>
	/// Custom line coloring and shaping polar event arguments.
	/// </summary>
	public class CustomLinePointColoringAndShapingPolarEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
	{
		/// <summary>
		/// Polar series for which coloring and shaping is being done.
		/// </summary>
		public SeriesBasePolar Series;

		/// <summary>
		/// Default constructor. 
		/// </summary>
		public CustomLinePointColoringAndShapingPolarEventArgs()
			: base()
		{
		}
	}


	/// <summary>
	/// Point line series for polar chart.
	/// </summary>
	[Serializable]
	[Description("Point line series for polar chart.")]
	public class PointLineSeriesPolar : SeriesBasePolar
	{
		/// <summary>
		/// The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the CustomLinePointColoringAndShaping event.")]
		public delegate void CustomLinePointColoringAndShapingEventHandler(object sender, CustomLinePointColoringAndShapingPolarEventArgs e);

		#region Fields

		#region Chart

		/// <summary>
		/// Cached copy of ClosedLine, read without going through the dependency property; it is
		/// updated only by OnClosedLineChanged.
		/// </summary>
		internal bool m_bClosedLine;

		/// <summary>
		/// Handlers are not serialized, so a deserialized series starts with no subscribers.
		/// </summary>
		[NonSerialized]
		CustomLinePointColoringAndShapingEventHandler m_handlerCustomLinePointColoringAndShaping;

		#endregion Chart

		#endregion

		#region Constructor

		/// <summary>
		/// The constructor.
		/// </summary>
		public PointLineSeriesPolar()
			: base()
		{
			Construct();
		}


		/// <summary>
		/// The constructor.
		/// </summary>
		public PointLineSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
			: base(owner, axisPolar)
		{
			Construct();
		}
		#endregion


		/// <summary>
		/// Custom line coloring and shaping.
		/// </summary>
		[Description("Custom line coloring and shaping.")]
		public event CustomLinePointColoringAndShapingEventHandler CustomLinePointColoringAndShaping
		{
			add
			{
				// Lock-free add: retry the combine until no other thread has replaced the delegate
				// between the read and the CompareExchange.
				CustomLinePointColoringAndShapingEventHandler oldValue, stored;
				stored = m_handlerCustomLinePointColoringAndShaping;
				do
				{
					oldValue = stored;
					var newValue = oldValue + value;
					stored = System.Threading.Interlocked.CompareExchange(ref m_handlerCustomLinePointColoringAndShaping, newValue, oldValue);
				} while (stored != oldValue);
			}

			remove
			{
				// Same compare-and-swap loop as add; removing a handler that is not subscribed
				// leaves the delegate unchanged.
				CustomLinePointColoringAndShapingEventHandler oldValue, stored;
				stored = m_handlerCustomLinePointColoringAndShaping;
				do
				{
					oldValue = stored;
					var newValue = oldValue - value;
					stored = System.Threading.Interlocked.CompareExchange(ref m_handlerCustomLinePointColoringAndShaping, newValue, oldValue);
				} while (stored != oldValue);
			}
		}

		#region IsCustomLinePointColorsAndShapingSubscribedTo
		/// <summary>
		/// Is somebody subscribed to the CustomLinePointColoringAndShaping event.
		/// </summary>
		/// <returns></returns>
		protected override bool IsCustomLinePointColorsAndShapingSubscribedTo()
		{
			return
				(m_handlerCustomLinePointColoringAndShaping != null);
		}


		#endregion

		#region GetCustomLinePointColorsAndShaping
		/// <summary>
		/// Gets custom point colors.
		/// </summary>
		/// <param name="canModifyCoords">Value is false if can't modify coords. Value is set to false for example in auto scaled areas.</param>
		/// <param name="canModifyColors">Value is false if can't modify colors. Value is set to false for example if not point graphics.</param>
		/// <returns></returns>
		protected override int[] GetCustomLinePointColorsAndShaping(ref PointFloat[] coords, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
		{
			// Empty input gets no callback, and null tells the caller to keep its default colours.
			if (coords == null || coords.Length == 0)
			{
				return null;
			}

			if (m_handlerCustomLinePointColoringAndShaping != null)
			{
				int lengthOld = coords.Length;
				//
				int[] colors = new int[lengthOld];
				PointFloat[] arOrigPoints = new PointFloat[lengthOld];

				// Handlers work in unscaled units. Coordinates are divided by the DPI factor
				// before the event and multiplied after it, e.g. 150 at factor 1.5 is shown as 100
				// and goes back as 150.
				float fDpiXFactor = 1;
				float fDpiYFactor = 1;
				// With xmhzi null the factors stay at 1 and coordinates pass through unscaled.
				if (xmhzi != null)
				{
					fDpiXFactor = DpiHelper.DpiXFactor;
					fDpiYFactor = DpiHelper.DpiYFactor;
				}

				for (int i = 0; i < lengthOld; i++)
				{
					arOrigPoints[i].X = coords[i].X / fDpiXFactor;
					arOrigPoints[i].Y = coords[i].Y / fDpiYFactor;

					// Every point starts with the same default colour, so handlers only need to
					// set the ones they change.
					colors[i] = LineStyle.xmhzu;
				}

				CustomLinePointColoringAndShapingPolarEventArgs eventArgs = new CustomLinePointColoringAndShapingPolarEventArgs();
				eventArgs.CanModifyColors = canModifyColors;
				eventArgs.CanModifyCoords = canModifyCoords;
				eventArgs.Colors = colors;
				eventArgs.Coords = arOrigPoints;
				eventArgs.Series = this;
				eventArgs.DataPointIndices = dataPointIndices;
				eventArgs.HasDataPointIndices = (dataPointIndices != null);

				// The handler may replace Coords and Colors with arrays of a different length, so
				// both are read back from the event args afterwards.
				m_handlerCustomLinePointColoringAndShaping(this, eventArgs);

				//Update coords.
				arOrigPoints = eventArgs.Coords;
				colors = eventArgs.Colors;

				int iNewLength = arOrigPoints.Length;
				// When the handler adds or removes points a new array is allocated; with the same
				// length the caller's array is overwritten in place. The caller sees the change
				// through the ref parameter.
				if (lengthOld != iNewLength) //New length if points were added or removed.
				{
					coords = new PointFloat[iNewLength];
				}
				//
				for (int i = 0; i < iNewLength; i++)
				{
					coords[i].X = arOrigPoints[i].X * fDpiXFactor;
					coords[i].Y = arOrigPoints[i].Y * fDpiYFactor;
				}

				//Colors updated
				return colors;
			}
			// No subscriber means no custom colours, and coordinates are returned untouched.
			return null;
		}

		#endregion GetCustomLinePointColorsAndShaping


		/// <summary>
		/// Dispose any resources we have reserved.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}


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


		#region ClosedLine
		/// <summary>
		/// The closed line.
		/// </summary>
		public static readonly DependencyProperty ClosedLineProperty = DependencyProperty.Register(ryehn.relyo(37535), typeof(bool), typeof(PointLineSeriesPolar), new PropertyMetadata(false, OnClosedLineChanged));

		internal static void OnClosedLineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesPolar series = (PointLineSeriesPolar)d;

			bool value = (bool)e.NewValue;
			if (series.m_bClosedLine == value)
			{
				return;
			}

			series.m_bClosedLine = value;
			// Closing the line changes the drawn geometry, so a data update is requested rather
			// than a UI-only one.
			series.ckvgs(UpdateFlags.UpdateData, null);
		}


		/// <summary>
		/// Gets or sets whether series is drawn as closed polyline, i.e. line is drawn from last point to first.
		/// This is a dependency property.
		/// </summary>
		[DefaultValue(false)]
		[Description("Gets or sets whether series is drawn as closed polyline, i.e. line is drawn from last point to first. This is a dependency property.")]
		public bool ClosedLine
		{
			get
			{
				return (bool)GetValue(ClosedLineProperty);
			}
			set
			{
				SetValue(PointLineSeriesPolar.ClosedLineProperty, value);
			}
		}
		#endregion



		#region UnitsText
		/// <summary>
		/// UnitsText.
		/// </summary>
		public static readonly DependencyProperty UnitsTextProperty = DependencyProperty.Register(ryehn.relyo(37732), typeof(string), typeof(PointLineSeriesPolar), new PropertyMetadata(null, OnUnitsTextChanged));

		internal static void OnUnitsTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesPolar series = (PointLineSeriesPolar)d;

			string value = (string)e.NewValue;
			if (series.m_strUnitsText == value)
			{
				return;
			}

			series.m_strUnitsText = value;
			// UpdateFlags.None is passed, so setting this text asks for no data or visual rebuild.
			series.ckvgs(UpdateFlags.None, null);
		}


		/// <summary>
		/// Gets or sets Palette value units texts.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets Palette value units texts.")]
		public string UnitsText
		{
			get
			{
				return (string)GetValue(UnitsTextProperty);
			}
			set
			{
				SetValue(UnitsTextProperty, value);
			}
		}
		#endregion

		#region PaletteValueFormat
		/// <summary>
		/// PaletteValueFormat.
		/// </summary>
		public static readonly DependencyProperty PaletteValueFormatProperty = DependencyProperty.Register(ryehn.relyo(37738), typeof(string), typeof(PointLineSeriesPolar), new PropertyMetadata(null, OnPaletteValueFormatChanged));

		internal static void OnPaletteValueFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PointLineSeriesPolar series = (PointLineSeriesPolar)d;

			string value = (string)e.NewValue;
			if (series.m_strLegendBoxValuesFormat == value)
			{
				return;
			}

			series.m_strLegendBoxValuesFormat = value;
			series.ckvgs(UpdateFlags.None, null);
		}


		/// <summary>
		/// Palette value LegendBox format string.
		/// This is a dependency property.
		/// </summary>
		[Description("Palette value LegendBox format string.")]
		public string PaletteValueFormat
		{
			get
			{
				return (string)GetValue(PaletteValueFormatProperty);
			}
			set
			{
				SetValue(PointLineSeriesPolar.PaletteValueFormatProperty, value);
			}
		}
		#endregion


		/// <summary>
		/// Get new instance.
		/// </summary>
		/// <returns></returns>
		protected override Freezable CreateInstanceCore()
		{
			return new PointLineSeriesPolar();
		}

		#endregion Accessors
	}
}
