namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.Serialization;
	using System.Windows;

	using Arction.Wpf.ChartingMVVM.Axes;
	using Arction.Wpf.ChartingMVVM.DataLabelings;
	using Arction.Wpf.ChartingMVVM.SeriesXY;
	using Arction.Wpf.ChartingMVVM.Titles;

	/// <summary>
	/// Persistent series rendering with history intensity layer. Available in LightningChart Ultimate editions.
	/// </summary>
	[Serializable]
    public class PersistentSeriesRenderingIntensityLayer : PersistentSeriesRenderingLayerBase
    {
		#region class fields

        /// <summary>
        /// Texture handles are kept per rendering device and are never serialized; -1 means that no
        /// texture has been created yet.
        /// </summary>
        [NonSerialized]
		internal int m_iPaletteTexture = -1;

        [NonSerialized]
		internal int m_iNewTraceTexture = -1;

        [NonSerialized]
		internal bool m_bRenderOnClear = true;
		
		#endregion

		/// <summary>
		/// Field initializers do not run on deserialization, so the GPU handles and the
		/// render-on-clear flag are reset here to their constructor defaults.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_iPaletteTexture = -1;
			m_iNewTraceTexture = -1;
			m_bRenderOnClear = true;
		}

		#region class Fields as properties


		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty ValueRangePaletteProperty =
			DependencyProperty.Register(StringTable.Get(11809), typeof(ValueRangePalette), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(null, OnValueRangePalettePropertyChanged));
		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendBoxValueFormatProperty =
			DependencyProperty.Register(StringTable.Get(11839), typeof(string), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata("", OnLegendBoxValueFormatPropertyChanged));
		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty UnitsTextProperty =
			DependencyProperty.Register(StringTable.Get(11786), typeof(string), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(StringTable.Get(11792), OnUnitsTextPropertyChanged));
		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendBoxValueTypeProperty =
			DependencyProperty.Register(StringTable.Get(11802), typeof(AxisValueType), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(AxisValueType.Number, OnLegendBoxValueTypePropertyChanged));
		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = 
			DependencyProperty.Register(StringTable.Get(12023), typeof(LegendBoxItemTitle), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(null, OnTitlePropertyChanged));
		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowTextInLegendBoxProperty =
			DependencyProperty.Register(StringTable.Get(12017), typeof(bool), typeof(PersistentSeriesRenderingIntensityLayer), new PropertyMetadata(true, OnShowTextInLegendBoxPropertyChanged));
		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty NewTraceIntensityProperty =
			ChartNode.RegisterDependencyProperty<double, PersistentSeriesRenderingIntensityLayer>(StringTable.Get(11981), 5.0, OnNewTraceIntensityPropertyChanged, new ChartNode.CoerceCallback(CoerceNewTraceIntensityPropertyChanged), null);
		/// <summary>
		/// (Dynamic) dependency property.
		/// </summary>
		public static readonly DependencyProperty HistoryIntensityFactorProperty =
			ChartNode.RegisterDependencyProperty<double, PersistentSeriesRenderingIntensityLayer>(StringTable.Get(11995), 0.9, OnHistoryIntensityFactorPropertyChanged, new ChartNode.CoerceCallback(CoerceHistoryIntensityFactorPropertyChanged), null);

		/// <summary>
		/// These fields mirror the dependency property values and are kept in step by the change
		/// callbacks, so the rendering code can read them without going through GetValue.
		/// </summary>
		internal ValueRangePalette m_palette = null;
		internal bool m_bUseEncodeEffect = true;
		internal bool m_bUseDecodeEffect = true;
		internal bool m_bUseBeginSceneEndScene = true;
		internal string m_strLegendBoxValuesFormat = StringTable.Get(11867);
		internal string m_strUnitsText = StringTable.Get(11815);
		internal AxisValueType m_valueType = AxisValueType.Number;
		internal LegendBoxItemTitle m_titleItem = null;
		internal bool m_bShowTextInLegendBox = true;
		/// <summary>
		/// This value is only raised to zero when negative; there is no upper bound.
		/// </summary>
		internal double m_dNewTraceIntensity = 5.0;
		/// <summary>
		/// The history factor is only raised to zero when negative, so values above 1 are let
		/// through unchanged.
		/// </summary>
		internal double m_dHistoryIntensityFactor = 0.9;
		
		#endregion

        /// <summary>
		/// Initializes a new instance of the <see cref="PersistentSeriesRenderingIntensityLayer"/> class. Initializes a new instance of the <see cref="PersistentSeriesRenderingIntensityLayer"/> class with specified owner view.
        /// </summary>
        /// <param name="ownerView">Chart owner view.</param>
        /// <param name="xAxis">X-axis value range for persistent rendering.</param>
        public PersistentSeriesRenderingIntensityLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
        {
            Initialize();
        }



		#region Methods

		/// <summary>
		/// This runs only from the constructor, after the base constructor has already added the
		/// layer to the owner view's layer list.
		/// </summary>
		void Initialize()
        {
            // The buffer starts transparent, so an empty intensity layer does not hide the layers
            // beneath it.
            m_bgColor = Arction.RenderingDefinitions.ColorRD.FromArgb(0, 0, 0, 0); // initialize with transparent color

            //create a default palette
            CreatePalette();
            // The palette is flagged so that its texture is built from the default steps before
            // the first render.
            m_palette.textureInvalidated();

            // create title
            CreateTitle();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly"), SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Arction.Wpf.ChartingMVVM.ChartNode.CheckAccess", Justification = "Sets the value to null without side effects.")]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_palette != null)
				{
					m_palette.Dispose();
				}

				if (m_titleItem != null)
				{
					m_titleItem.Dispose();
				}
			}		
			
			m_palette = null;
			m_titleItem = null;

			base.Dispose(disposing);
		}

        /// <summary>
        /// The old palette is disposed only when its step list differs from the new one and is not
        /// empty; an identical palette is kept alive because it may be the same object.
        /// </summary>
        void SetPalette(ValueRangePalette newValue)
        {
            // checkIfValueRangePaletteChanged reads m_palette.m_listSteps, so the null check on
            // m_palette has to stay first in this condition.
            if (m_palette != null && checkIfValueRangePaletteChanged(newValue) && m_palette.m_listSteps.Count > 0)
            {
                m_palette.Dispose();                
            }

            m_palette = newValue;
            if (m_palette != null)
            {
                m_palette.Attach(this);
            }
            else
            {
                // A null palette is never stored; it is replaced by the default palette, which
                // also writes itself back to the dependency property.
                CreatePalette();
            }
            // Any palette change, including a swap to an equal palette, marks the texture stale so
            // that it is rebuilt.
            m_palette.textureInvalidated();
        }

		/// <summary>
		/// Returns true unless both step lists exist, have the same count and hold the same items
		/// in the same order; a null new value always counts as changed.
		/// </summary>
		bool checkIfValueRangePaletteChanged(ValueRangePalette newValue)
		{
			if ((newValue != null) && (newValue.m_listSteps != null) && (m_palette.m_listSteps != null))
			{
				//check if lists of steps are same
				if (m_palette.m_listSteps.Count == newValue.m_listSteps.Count)
				{
					for (int i = 0; i < m_palette.m_listSteps.Count; i++)
					{
						// The comparison uses the inequality operator on each step, so the result
						// depends on how PaletteStep defines equality.
						if (m_palette.m_listSteps[i] != newValue.m_listSteps[i])
						{
							return true;
						}
					}
					return false;
				}
				else return true;
			}
			else return true;
		}

		/// <summary>
		/// The old title is disposed only when a different object takes its place; setting the same
		/// title again keeps it alive.
		/// </summary>
		void SetTitle(LegendBoxItemTitle newValue)
        {
            if (m_titleItem != null && m_titleItem != newValue)
            {
                m_titleItem.Dispose();
            }

            m_titleItem = newValue;
            if (m_titleItem == null)
            {
                CreateTitle();
            }
            else
            {
                m_titleItem.Attach(this);
            }
        }

        /// <summary>
        /// Clears all intensity data and legend box values.
        /// </summary>
        public void Clear()
        {
            // The GPU buffer is touched only while the chart is enabled and has a rendering
            // engine; otherwise only the re-render below takes place.
            if (ownerView != null &&
                ownerView.chartView.Enabled() &&
                ownerView.chartView.m_rd != null)
            {
                var chart = ownerView.chartView;
                var rd = chart.m_rd;
                if (rd.IsValidDevice())
                {
                    // The current render target is saved so the chart's own drawing target can be
                    // restored after this buffer is cleared.
                    var iLastRenderTarget = rd.GetRenderTarget();

					// create texture for rendering if needed
					if (m_iBufferTexture < 0)
                    {
                        // The buffer is created lazily at the chart's current render-target size.
                        m_iBufferTexture = rd.CreateRenderTargetTexture(chart.renderTargetWidth, chart.renderTargetHeight);
                    }
                    rd.SetRenderTarget(0, ref m_iBufferTexture, false);

                    // clear background
                    rd.Clear(m_bgColor, 1.0F, 0);

                    // restore render target
                    rd.SetRenderTarget(0, ref iLastRenderTarget, true);
                }
                else
                {
                    // With no valid device, the buffer handle is released so that a fresh texture
                    // is created once the device is back.
                    chartView.UnregisterForDispose(ref m_iBufferTexture);
                }
            }

            // This flag is true by default and is reset to true after deserialization.
            if (m_bRenderOnClear)
            {
				Render();
            }
        }

		/// <summary>
		/// Rendering series data to persistent rendering layer with history intensity layers.
		/// </summary>
		/// <param name="seriesList">List of Y-point series.</param>
		/// <returns>Rendering result.</returns>
		public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
		{
			PersistentRenderingResult ret = PersistentRenderingResult.Ok;

			foreach (PointLineSeriesBase series in seriesList)
			{
				// Each series goes through its own call, so every series gets its own pass through
				// the shared rendering pipeline.
				PersistentRenderingResult render = RenderSeriesInternal(new List<PointLineSeriesBase> { series });
				if (render != PersistentRenderingResult.Ok)
				{
					ret = render;
				}

			}
			return ret;
		}

		/// <summary>
		/// Create a default palette (intensity scale) for persistent rendering.
		/// </summary>
		protected virtual void CreatePalette()
		{
			//clean old palette
			if (m_palette != null)
			{
				m_palette.Dispose();
			}

            m_palette = new ValueRangePalette(this);
            // The steps are cleared first so that only the four defaults below remain.
            m_palette.clearSteps();
            m_palette.m_dMinValue = 0.0;
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToMediaColor(Arction.RenderingDefinitions.ColorRD.FromArgb(0, 0, 0, 0)), 0.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToMediaColor(Arction.RenderingDefinitions.ColorRD.FromArgb(255, 0, 0, 255)), 30.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToMediaColor(Arction.RenderingDefinitions.ColorRD.FromArgb(255, 255, 255, 0)), 60.0));
            m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.ToMediaColor(Arction.RenderingDefinitions.ColorRD.FromArgb(255, 255, 0, 0)), 100.0));
            
			// SetCurrentValue updates the property without replacing a local value or binding. The
			// property-changed callback returns early because m_palette already equals the new
			// value.
			SetCurrentValue(ValueRangePaletteProperty, m_palette);

			m_palette.Attach(this);
		}

		void CreateTitle()
		{
			m_titleItem = new LegendBoxItemTitle(this);
            // Like the palette, the title is written back to the dependency property without
            // clearing a binding, and the callback sees an equal value and returns early.
            SetCurrentValue(TitleProperty, m_titleItem);
		}		

		#region Overrides

		/// <summary>
		/// Besides the base buffers, this layer also owns the new-trace and palette textures, which
		/// are released here.
		/// </summary>
		internal override void ownerViewDispose()
		{
			base.ownerViewDispose();

			if (0 <= m_iNewTraceTexture)
			{
				chartView.UnregisterForDispose(ref m_iNewTraceTexture);
			}
			if (0 <= m_iPaletteTexture)
			{
				chartView.UnregisterForDispose(ref m_iPaletteTexture);
			}
		}
		
		/// <summary>
		/// This override does not call base.Attach; it only makes sure a title exists.
		/// </summary>
		internal override bool Attach(IChartNodeInt newOwner)
		{
			//create a default legend box title
			if (m_titleItem == null)
			{
				CreateTitle();
			}
			return false;
		}

        internal override void chartNodePropertyChanged(object newValue, object oldValue, uint uiPropertyTag, string UIPropertyCallback)
        {
		    // Bit 4096 in the tag marks a palette change, and the palette texture has to be
		    // rebuilt when it is set.
		    if ((uiPropertyTag & 4096u) == 4096u)
			{	//if palette is changed, its texture needs to be recreated
                m_palette.textureInvalidated();
			}

            // Bits 32 and 64 are always added before the change is passed up to the owner view.
            uiPropertyTag |= 32u;
		    uiPropertyTag |= 64u;
            
            if (ownerView != null)
		    {
		        ownerView.chartNodePropertyChanged(this, oldValue, uiPropertyTag, UIPropertyCallback);	//propagate changes up the chain
            }
        }
		#endregion

		#endregion

		#region DP callbacks


		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnValueRangePalettePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			ValueRangePalette newValue = (ValueRangePalette)e.NewValue;

			// Returning early on the same instance stops SetPalette from disposing or re-attaching
			// a palette that is already in use.
			if (pThis.m_palette == newValue)
			{
				//same value
				return;
			}

			//Call the OnPropertyChanged() method
			pThis.SetPalette(newValue);

            // Palette changes report tag 32; the plain text and format properties report 0.
            pThis.NotifyPropertyChanged(32u, null);
        }

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnLegendBoxValueFormatPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			string newValue = (string)e.NewValue;

			if (pThis.m_strLegendBoxValuesFormat == newValue)
			{
				//same value
				return;
			}

			//Call the OnPropertyChanged() method
			pThis.m_strLegendBoxValuesFormat = newValue;
            pThis.NotifyPropertyChanged(0u, null);
        }

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnUnitsTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			string newValue = (string)e.NewValue;

			if (pThis.m_strUnitsText == newValue)
			{
				//same value
				return;
			}

			//Call the OnPropertyChanged() method
			pThis.m_strUnitsText = newValue;
            pThis.NotifyPropertyChanged(0u, null);
        }

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnLegendBoxValueTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			AxisValueType newValue = (AxisValueType)e.NewValue;

			if (pThis.m_valueType == newValue)
			{
				//same value
				return;
			}

			//Call the OnPropertyChanged() method
			pThis.m_valueType = newValue;
            pThis.NotifyPropertyChanged(0u, null);
        }

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			LegendBoxItemTitle newValue = (LegendBoxItemTitle)e.NewValue;

			if (pThis.m_titleItem == newValue)
			{
				//same value
				return;
			}

			//Call the OnPropertyChanged() method
            pThis.SetTitle(newValue);
            // Title changes report tag 16.
            pThis.NotifyPropertyChanged(16u, null);
        }

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnShowTextInLegendBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			bool newValue = (bool)e.NewValue;

			if (pThis.m_bShowTextInLegendBox == newValue)
			{
				//same value
				return;
			}

			//Call the OnPropertyChanged() method
			pThis.m_bShowTextInLegendBox = newValue;
            pThis.NotifyPropertyChanged(0u, null);
        }


		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnNewTraceIntensityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The intensity callbacks only store the new value and raise no notification, so a
			// change takes effect on the next render call.
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			double newValue = (double)e.NewValue;

			//Call the OnPropertyChanged() method
			pThis.m_dNewTraceIntensity = newValue;
		}

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
		internal static void OnHistoryIntensityFactorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PersistentSeriesRenderingIntensityLayer pThis = (PersistentSeriesRenderingIntensityLayer)d;

			double newValue = (double)e.NewValue;

			//Call the OnPropertyChanged() method
			pThis.m_dHistoryIntensityFactor = newValue;
		}

		#endregion

		#region DP coerce's
		
		/// <summary>
		/// CoerceValue() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="baseValue">The value.</param>
		/// <returns>The given value, raised to zero if negative.</returns>
		internal static object CoerceNewTraceIntensityPropertyChanged(DependencyObject d, object baseValue)
		{
			double iValue = (double)baseValue;
			if (iValue < 0.0)
			{
				iValue = 0.0;
			}
			return iValue;
		}

		/// <summary>
		/// CoerceValue() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="baseValue">The value.</param>
		/// <returns>The given value, raised to zero if negative.</returns>
		internal static object CoerceHistoryIntensityFactorPropertyChanged(DependencyObject d, object baseValue)
		{
			double iValue = (double)baseValue;
			if (iValue < 0.0)
			{
				iValue = 0.0;
			}
			return iValue;
		}

		#endregion

		#region Dependency properties


		/// <summary>
		/// Gets or sets color palette for value information.
		/// </summary>
		/// <value>Color palette.</value>
		/// <remarks>The range of the palette can be freely modified.</remarks>
		/// <remarks>Dependency property.</remarks>
		[Description("Gets or sets color palette for value information. This is a dependency property.")]
		public ValueRangePalette ValueRangePalette
		{
			get
			{
				return (ValueRangePalette)GetValue(ValueRangePaletteProperty);
			}
			
			set
			{
				SetValue(ValueRangePaletteProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the format of the value label in the legend box.
		/// </summary>
		/// <value>Value label format.</value>
		/// <remarks>Dependency property.</remarks>
		[Description("Gets or sets legendBox value format. This is a dependency property.")]
		public string LegendBoxValueFormat
		{
			get
			{
				return (string)GetValue(LegendBoxValueFormatProperty);
			}
			
			set
			{
				SetValue(LegendBoxValueFormatProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the value label units text.
		/// </summary>
		/// <value>Value label units text.</value>
		/// <remarks>Dependency property.</remarks>
		[Description("Gets or sets units text. This is a dependency property.")]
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

		/// <summary>
		/// Gets or sets the value label type used in the legend box.
		/// </summary>
		/// <value>The value type: time, number or coordinate.</value>
		/// <remarks>Dependency property.</remarks>
		[Description("Gets or sets value type: time, numeric or coordinates. Affects legend box value formatting. This is a dependency property.")]
		[DefaultValue(typeof(AxisValueType), "Number")]
		public AxisValueType LegendBoxValueType
		{
			get
			{
				return (AxisValueType)GetValue(LegendBoxValueTypeProperty);
			}
			
			set
			{
				SetValue(LegendBoxValueTypeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets title item for PersistentSeriesRenderingIntensityLayer.
		/// </summary>
		/// <value>Legend box title.</value>
		/// <remarks>Dependency property.</remarks>
		[Description("Gets or sets layer title. This is a dependency property.")]
		public LegendBoxItemTitle Title
		{
			get
			{
				return (LegendBoxItemTitle)GetValue(TitleProperty);
			}
			
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if we should show text labels in legend box.
		/// </summary>
		/// <value>Show intensity label flag.</value>
		/// <remarks>Dependency property.</remarks>
		[Description("Gets or sets if show text in legend box. This is a dependency property.")]
		public bool ShowTextInLegendBox
		{
			get
			{
				return (bool)GetValue(ShowTextInLegendBoxProperty);
			}
			
			set
			{
				SetValue(ShowTextInLegendBoxProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets a new data in intensity value.
		/// </summary>
		/// <value>The intensity value.</value>
		/// <remarks>Set it according to intensity scale setup in ValueRangePalette. Dependency property.</remarks>
		[Description("Gets or sets new trace intensity. Follows scale defined in ValueRangePalette. This is a dependency property.")]
		public double NewTraceIntensity
		{
			get
			{
				return (double)GetValue(NewTraceIntensityProperty);
			}
			
			set
			{
				SetValue(NewTraceIntensityProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets an existing intensity data history factor.
		/// </summary>
		/// <value>The intensity value.</value>
		/// <remarks>Typically between 0.5 and 1.0. Dependency property.</remarks>
		[Description("Gets or sets current layer data intensity factor. Typically, keep 0.5 to 1.0. This is a dependency property.")]
		public double HistoryIntensityFactor
		{
			get
			{
				return (double)GetValue(HistoryIntensityFactorProperty);
			}
			
			set
			{
				SetValue(HistoryIntensityFactorProperty, value);
			}
		}
		#endregion

	}

}
