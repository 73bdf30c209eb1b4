using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.Titles;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Origins;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// PersistentSeriesRenderingIntensityLayer is a data layer which is rendered from intensity raster data to palette colors.
	/// </summary>
	[Serializable()]
	public class PersistentSeriesRenderingIntensityLayer : PersistentSeriesRenderingLayerBase
	{		
		/// <summary>
		/// Effect and scene flags default to on; their use is outside these properties.
		/// </summary>
		internal bool m_bUseEncodeEffect = true;
		internal bool m_bUseDecodeEffect = true;
        internal bool m_bUseBeginSceneEndScene = true;

        internal ValueRangePalette m_palette = null;                // ValueRangePalette
        internal string m_strLegendBoxValuesFormat = "0.#";         // format of numbers, dates and times for legend box
		internal string m_strUnitsText = "";                        // info texts by user. For example: "Color intensity" [RGB].
        internal AxisValueType  m_valueType = AxisValueType.Number; // type of the data provided
		internal bool m_bShowTextInLegendBox = true;                // This layer's text contribution to the it's view's legend box.
		internal LegendBoxItemTitle m_titleItem = null;             // Layer's title specified inside the view's legend box.		
        /// <summary>
        /// A new trace is capped below at 0 but has no upper bound.
        /// </summary>
        internal double m_dNewTraceIntensity = 5;                   // New trace's new point's intensity in range [0.0, +unbounded].
        /// <summary>
        /// History factor: 0.0 drops old data at once; the setter only clamps below 0, so values
        /// above 1 are stored unchanged.
        /// </summary>
        internal double m_dHistoryIntensityFactor = 0.9;            // In range [0.0, 1.0], 0.0 makes every history data to disappear immediately, 

		/// <summary>
		/// Trace handles are GPU resources and are not serialized, so they are marked unallocated
		/// (-1) and a full redraw is requested.
		/// </summary>
		[OnDeserialized()] protected void OnDeserialized(StreamingContext context)
		{			
			m_iNewTraceHandle = -1;
			m_iNewTraceOrderHandle = -1;
			m_bRedraw = true;
		}

		#region local variables
		[NonSerialized()]
		internal int m_iNewTraceHandle = -1;                              // New trace/update handle.
		[NonSerialized()]
		internal int m_iNewTraceOrderHandle = -1;                         // New trace/update Z ordering helper.		
		[NonSerialized()]
		internal bool m_bRedraw = true;                                   // Redraw (true) or only text/legend changes (false).		
		#endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ownerView">View where this layer should be added.</param>
        /// <param name="xAxis">X axis attached to this layer.</param>
        public PersistentSeriesRenderingIntensityLayer(ViewXY ownerView, AxisX xAxis) : base(ownerView, xAxis)
        {
            InitializeDefaults();
        }

        private void InitializeDefaults()
        {
            //Default
            m_clearColor = ColorRD.FromArgb(0, 0, 0, 0);
            // The palette is created and then prepared with xbpdv before the title item exists.
            CreatePalette();
            m_palette.xbpdv();
            CreateTitleItem();
        }

		/// <summary>
		/// This method is used to dispose explicitly the instance.
		/// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_palette != null) { m_palette.Dispose(); }
				if (m_titleItem != null) { m_titleItem.Dispose(); }
			}

			m_palette = null;
			m_titleItem = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// The old palette is disposed only if its steps differ from the new one and it has at
		/// least one step.
		/// </summary>
		private void SetPalette(ValueRangePalette palette)
		{			
			if (m_palette != null)
			{
				if ((PaletteStepsDiffer(palette))&&(m_palette.m_listSteps.Count>0)) { m_palette.Dispose(); }
			}

			m_palette = palette;
			if (m_palette != null) 
			{ 
				m_palette.ylogk(this);			
			}			
			else
			{				
				CreatePalette();
			}
			// Runs in both branches, so the palette, whether supplied or default, is always
			// prepared after assignment.
			m_palette.xbpdv();
		}

		/// <summary>
		/// Returns true (treated as different) when either step list is null or the counts differ;
		/// otherwise steps are compared by reference, in order.
		/// </summary>
		private bool PaletteStepsDiffer(ValueRangePalette palette)
		{			
			if ((palette != null)&&(palette.m_listSteps != null)&&(m_palette.m_listSteps != null))
			{
				if (m_palette.m_listSteps.Count == palette.m_listSteps.Count)
				{					
					for (int step = 0; step < m_palette.m_listSteps.Count; step++)
					{
						if (m_palette.m_listSteps[step] != palette.m_listSteps[step]) { return true; }
					}
					return false;
				}
				return true;
			}			
			return true;
		}

		private void SetTitleItem(LegendBoxItemTitle titleItem)
		{
			if ((m_titleItem != null)&&(m_titleItem != titleItem)) { m_titleItem.Dispose(); }
			m_titleItem = titleItem;
			if (m_titleItem == null) { CreateTitleItem(); }
			else { m_titleItem.ylogk(this); }			
		}

		/// <summary>
		/// Clears the layer by removing all data from it.
		/// </summary>
		public void Clear()
		{			
            // Clearing needs a live chart and rendering engine; without them only the refresh
            // below runs.
            if ((m_ownerView != null)&&(ExtensionsClass.xcxeb(m_ownerView.qqfed, false))&&(m_ownerView.qqfed.m_rd != null))
			{
				LightningChart lightningChart = m_ownerView.qqfed;
				IRenderingEngine rd = lightningChart.m_rd;				

				if (rd.IsValidDevice()) 
				{
					// The current render target is saved and restored so clearing the layer
					// texture does not redirect later drawing.
					int current = rd.GetRenderTarget();
					if (m_iTexture < 0)
					{
						// The texture is created on demand at the chart's current size if it has
						// not been allocated yet.
						m_iTexture = rd.CreateRenderTargetTexture(lightningChart.dsuza, lightningChart.dsuyz);
					}
					rd.SetRenderTarget(0, ref m_iTexture, false);

					rd.Clear(this.m_clearColor, 1f, 0);

					rd.SetRenderTarget(0, ref current, true);
				}
				else
				{
					// With an invalid device the texture handle is released instead of cleared.
					ExtensionsClass.xcxem(qqfed, ref this.m_iTexture);
				}
			}
			if (m_bRedraw) { RefreshChart(); }		//render and flip
		}
		
		/// <summary>
		/// Renders the specified series on the layer.
		/// </summary>
		/// <param name="seriesList">The list of series to be rendered.</param>
		/// <returns>Render result. <see cref="PersistentRenderingResult">PersistentRenderingResult</see>.</returns>
		public PersistentRenderingResult RenderSeries(System.Collections.Generic.List<PointLineSeriesBase> seriesList)
		{            
			PersistentRenderingResult result = PersistentRenderingResult.Ok;
			foreach (PointLineSeriesBase series in seriesList)
			{                
                PersistentRenderingResult localResult = RenderSeriesInternal(new List<PointLineSeriesBase> { series });
				if (localResult != PersistentRenderingResult.Ok) 
				{ 
					result = localResult; 
				}
			}
			return result;
		}
		
		/// <summary>
		/// Creates a default palette.
		/// </summary>
		protected virtual void CreatePalette()
		{
			if(m_palette != null) { m_palette.Dispose(); }
			m_palette = new ValueRangePalette(this);
			// Default palette maps intensity 0..100: transparent at 0, then blue at 30, yellow at
			// 60 and red at 100.
			m_palette.xbpdu();
			m_palette.m_dMinValue = 0;
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.xcxbi(ColorRD.FromArgb(0,0,0,0)), 0));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.xcxbi(ColorRD.FromArgb(255,0,0,255)), 30));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.xcxbi(ColorRD.FromArgb(255,255,255,0)), 60));
			m_palette.m_listSteps.Add(new PaletteStep(m_palette, ExtensionsClass.xcxbi(ColorRD.FromArgb(255,255,0,0)), 100));
			m_palette.ylogk(this);
		}
			
		private void CreateTitleItem()
		{
			m_titleItem = new LegendBoxItemTitle(this);			
		}

		internal override void ReleaseTextures()
		{
			base.ReleaseTextures();

			// Deallocate activity data.
			if (0 <= m_iNewTraceOrderHandle) { ExtensionsClass.xcxem(qqfed, ref m_iNewTraceOrderHandle); }
			if (0 <= m_iNewTraceHandle) { ExtensionsClass.xcxem(qqfed, ref m_iNewTraceHandle); }			
		}

		internal override bool ylogk(IChartNodeInt Owner)
		{						
			// Only the title is restored here; the base owner registration is skipped and false is
			// always returned.
			if (m_titleItem == null) { CreateTitleItem(); }
			return false;
		}

		/// <summary>
		/// Bit 4096 asks for the palette to be rebuilt; bits 32 and 64 are always added before the
		/// view is notified.
		/// </summary>
		internal override void xvryd(object caller, object originalCaller, uint Flags, string PropertyName)
		{	
			// Update palette when layer re-rendering setup is requested.			
			if((Flags & 4096u) == 4096u) { this.m_palette.xbpdv(); }

			// Flag, that this change affected displayed view.
			Flags |= 32u;
			Flags |= 64u;

			// Notify destination view about the change.			
			if (m_ownerView!=null) { m_ownerView.xvryd(this, originalCaller, Flags, PropertyName); }		
		}

		/// <summary>
		/// Color palette for value information.
		/// </summary>
		[Description("Color palette for value information.")]		
		public ValueRangePalette ValueRangePalette
		{
			get
			{
				return m_palette;
			}
			set
			{
				SetPalette(value);
				xvryd(this, this, 32u, ""); 
			}
		}

		/// <summary>
		/// Sets the format to use when formatting numbers and dates/times for item's LegendBox entry.
		/// </summary>
		[Description("LegendBox value format.")]		
		public string LegendBoxValueFormat
		{
			get
			{
				return m_strLegendBoxValuesFormat;
			}
			set
			{
				m_strLegendBoxValuesFormat = value;
				xvryd(this, this, 0, ""); 
			}
		}

		/// <summary>
		/// A string to be placed near all data values in legend of the View containing this instance.
		/// </summary>
		[Description("Units text.")]		
		public string UnitsText
		{
			get
			{
				return m_strUnitsText;
			}
			set
			{
				m_strUnitsText = value;
				xvryd(this, this, 0, ""); 
			}
		}		
		
		/// <summary>
		/// Defines value type of coordinates in data points. Affects legend box value formatting.
		/// </summary>
		[Description("Value type: time, numeric or coordinates. Affects legend box value formatting.")]
		[DefaultValue(typeof(AxisValueType), "Number")]		
		public AxisValueType LegendBoxValueType
		{
			get
			{
				return m_valueType;
			}
			set
			{
				m_valueType = value;
				xvryd(this, this, 0, ""); 
			}
		}

		/// <summary>
		/// Layer title.
		/// </summary>
		[Description("Layer title.")]		
		public LegendBoxItemTitle Title
		{
			get
			{
				return m_titleItem;
			}
			set
			{
				SetTitleItem(value);
				xvryd(this, this, 16u, ""); 				
            }
        }        

		/// <summary>
		/// Defines whether the layer's text is shown in the legend box.
		/// </summary>
		[Description("Show text in legend box.")]		
		public bool ShowTextInLegendBox
		{
			get
			{
				return m_bShowTextInLegendBox;
			}
			set
			{
				m_bShowTextInLegendBox = value;
				xvryd(this, this, 0, ""); 
			}
		}
        
		/// <summary>
		/// "Intensity" value of a new added data point. Factors like value duration and fading with process data depend on this.
		/// </summary>
		[Description("New trace intensity.")]		
		public double NewTraceIntensity
		{
			get
			{
				return m_dNewTraceIntensity;
			}
			set
			{
				// Negative intensities are clamped to 0. These setters do not notify the view, so
				// changes apply on the next render.
				if(value<0) { value = 0; }
				m_dNewTraceIntensity = value;
			}
		}

		/// <summary>
		/// Intensity fading factor.
		/// </summary>
		[Description("Current layer data intensity factor.")]		
		public double HistoryIntensityFactor
		{
			get
			{
				return m_dHistoryIntensityFactor;
			}
			set
			{
				if(value<0) { value = 0; }
				m_dHistoryIntensityFactor = value;
			}
		}
	}
}
