using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.TypeConverters;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// A base class for View data layers which are rendered from LightningChart series collections.
	/// </summary>
	[Serializable()]
	public class PersistentSeriesRenderingLayerBase : ChartNode
	{
		[NonSerialized()] internal ViewXY                       m_ownerView;
		[NonSerialized()] internal AxisX                        m_xAxis;
		/// <summary>
		/// Snapshot from CaptureLayerBitmap; dropped whenever textures are released.
		/// </summary>
		[NonSerialized()] internal RenderingDefinitions.IBitmapData m_capturedBitmap;

		// Layer's effective extents.
		internal int                                        m_iWidth;								// Current width.
		internal int                                        m_iHeight;							// Current height.

		// Internal state.
		internal bool                                       m_bClearPending;					// When this is true, clear the layer before rendering series. Takes only effect on layer rendering not exporting.
		internal bool                                       m_bAlphaMultiplyPending;
		internal bool										m_bTextureRecreatingCloneFromOldTexture;
		internal bool										m_bTexturePresentedOnBackbufferAtLeastOnce;

        internal bool										m_bAntiAliasing;                     

		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{		
			// Texture handles are device resources and are invalid after deserialization, so they
			// are reset to -1.
			m_iTexture = -1;			
			m_clearColor = ColorRD.Transparent;
            m_iSecondaryTexture = -1;
		}		


		#region variables		
		[NonSerialized()]
		internal int                                        m_iTexture = -1;          // Layer's texture handle.		
		[NonSerialized()]
		internal ColorRD                                    m_clearColor = ColorRD.Transparent; // Solid color for whole data layer. Alpha zero for transparent color.
		internal float                                      m_fAlphaFactor = 1f; // Alpha mutiplier after render and before rendering high quality screen shots.			
		[NonSerialized()]
		internal int                                        m_iSecondaryTexture = -1;
		#endregion		
		

        /// <summary>
        /// Constructor.
        /// </summary>
        public PersistentSeriesRenderingLayerBase()
            : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ownerView">View where this layer should be added.</param>
        /// <param name="xAxis">X axis attached to this layer.</param>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, AxisX xAxis) : base(ownerView)
		{
			// A layer created without a view is not registered anywhere and renders as
			// InvalidOwnerView.
			if(ownerView!=null)			
			{
				m_ownerView = ownerView;
				m_ownerView.qqfln.Add(this);
				m_xAxis = xAxis;
			}
		}

		/// <summary>
		/// This method is used to dispose explicitly the layer.
		/// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
		{	
			if(disposing)
			{				
				ReleaseTextures();
				// Unregistering from the owner view's layer list keeps the view from drawing a
				// disposed layer.
				if ((m_ownerView != null)&&(m_ownerView.qqfln != null)) { m_ownerView.qqfln.Remove(this); }				
			}

			m_xAxis = null;
			m_iSecondaryTexture = -1;
			m_capturedBitmap = null;
			m_ownerView = null;
			m_iTexture = -1;

			base.Dispose(disposing);
		}
        		
		/// <summary>
		/// Clears current rendering layer.
		/// </summary>
		/// <param name="color">Clear color.</param>
		protected void DoClear(ColorRD color)
		{			
			// Remove layer's data at next rendering.
			m_clearColor = color;
			m_bClearPending = true;					
			// Apply pending layer clear.
			if (PersistentRenderingResult.Ok != RenderSeriesInternal(new List<PointLineSeriesBase>())) 
			{ 
				RefreshChart(); 
			}			
		}				
		
		internal void CreateLayerTexture()
		{			
            // Any existing texture is released before a new one is allocated at the chart's
            // current size.
            if (0 <= m_iTexture) { ExtensionsClass.xcxem(qqfed, ref m_iTexture); }

			if (ExtensionsClass.xcxeb(qqfed, false))
			{							
				m_iWidth = qqfed.dsuza;
				m_iHeight = qqfed.dsuyz;				

				IRenderingEngine rd = pmbvd();
				if (rd != null)
				{										
					m_iTexture = rd.CreateRenderTargetTexture(m_iWidth, m_iHeight);					
					// A new texture has not yet been shown, which blocks the anti-aliasing clone
					// path until it has.
					m_bTexturePresentedOnBackbufferAtLeastOnce = false;									
				}
			}			
			// Always ends by clearing, so the new texture starts filled with the clear colour.
			DoClear(m_clearColor);
		}
		
		internal void CaptureLayerBitmap()
		{
            if ((0 <= m_iTexture) && (ExtensionsClass.xcxeb(qqfed, false)) && (qqfed.m_rd != null))
			{				
				m_capturedBitmap = qqfed.m_rd.CaptureRenderTargetToBitmap(m_iTexture);								
			}
		}

		/// <summary>
		/// Renders the specified series on the layer.		
		/// </summary>
		/// <param name="series">The series to be rendered.</param>
		/// <returns>Render result. <see cref="PersistentRenderingResult">PersistentRenderingResult</see>.</returns>		
		public PersistentRenderingResult RenderSeries(PointLineSeriesBase series)
        {            
			return RenderSeriesInternal(new List<PointLineSeriesBase> { series });			
		}
		
		internal PersistentRenderingResult RenderSeriesInternal(System.Collections.Generic.List<PointLineSeriesBase> seriesList)
		{
            // In other render modes the call does nothing and still reports Ok.
            if ((qqfed != null)&&(qqfed.dsvbl != LightningChart.onyan.uodud))
            {
                return PersistentRenderingResult.Ok;
            }

            PersistentRenderingResult result = PersistentRenderingResult.Ok;
			bool layerPrepared = false;
			try
			{				
				if ((m_ownerView != null)&&(m_ownerView.qqfec != null))
				{
					if(this is PersistentSeriesRenderingLayer)
					{
					PersistentSeriesRenderingLayer layerBase = (PersistentSeriesRenderingLayer)this;
						if ((!m_bAlphaMultiplyPending)
							&&(m_bTexturePresentedOnBackbufferAtLeastOnce)
							&&(!m_bTextureRecreatingCloneFromOldTexture)
							&&(!m_bClearPending)
							&&(m_ownerView.qqfed.m_rd != null)
							&&(0 <= m_iTexture)
								)
                        {
							// When the engine cannot reuse an anti-aliased texture as a render
							// target, the texture is recreated by cloning the old one before
							// drawing on it.
							if ((!m_ownerView.qqfed.m_rd.ReusingAATextureAsRenderTargetSupported()) && m_ownerView.qqfed.m_rd.IsAntiAliasSupported() && (m_ownerView.qqfed.m_rd.AntiAliasFactor() != 0))
							{
								layerBase.m_oldTexture = m_iTexture;
								m_iTexture = -1; //For new texture to be created
								m_bTextureRecreatingCloneFromOldTexture = true;
								CreateLayerTexture();
								ExtensionsClass.xcxem(qqfed, ref layerBase.m_oldTexture);
							}
                        }
					}

					//Initialize rendering info.
					m_ownerView.qqfed.khrxf(this);
					layerPrepared = true;

					List<PointLineSeriesBase> finalSeriesList = new List<PointLineSeriesBase>();
					List<KeyValuePair<PointLineSeriesBase, ColorRD>> originalLineColors = new List<KeyValuePair<PointLineSeriesBase, ColorRD>>();

					//Ensure all series to render are for associated X axis.
					foreach (PointLineSeriesBase series in seriesList)
					{
						// Series bound to another X axis are skipped; the whole call then reports
						// InvalidXAxis but still renders the matching ones.
						if (series.qqffl == this.m_xAxis) { finalSeriesList.Add(series); }
						else { result = PersistentRenderingResult.InvalidXAxis; }
                        // A fully transparent line colour is drawn as white for this render; the
                        // series' own colour is restored afterwards.
                        if(series.m_lineStyle.qqfef.A == 0) { originalLineColors.Add(new KeyValuePair<PointLineSeriesBase, ColorRD>(series, series.m_lineStyle.qqfef)); series.m_lineStyle.qqfef = ColorRD.White; }
					}

					//Render this layer's series.
					try
					{
						m_ownerView.qqfed.khrxj(finalSeriesList, this.m_xAxis);
					}
					finally
					{
						foreach (KeyValuePair<PointLineSeriesBase, ColorRD> entry in originalLineColors) { entry.Key.m_lineStyle.qqfef = entry.Value; }
					}

					//Layer rendering finished.
					m_ownerView.qqfed.khrxi(this);
					layerPrepared = false;

					RefreshChart(); //render and flip

					return result;
				}
				result = PersistentRenderingResult.InvalidOwnerView;
				return result;
			}
			catch (Exception)
			{
				if (layerPrepared)
				{
					//Layer rendering finished.
					m_ownerView.qqfed.khrxi(this);
					RefreshChart();
				}
			}
			return PersistentRenderingResult.InvalidOwnerView;
		}
			
		
		internal void RefreshChart()
		{
			if (ExtensionsClass.xcxeb(qqfed, false))
			{
                qqfed.Refresh();									
			}			
		}

		internal virtual void ReleaseTextures()
		{
			if (0<=m_iTexture) { ExtensionsClass.xcxem(qqfed, ref m_iTexture); }												
			if (0 <= m_iSecondaryTexture) { ExtensionsClass.xcxem(qqfed, ref m_iSecondaryTexture); }			
			m_capturedBitmap = null;
		}

		internal override bool ylogk(IChartNodeInt Owner)
		{
			base.ylogk(Owner);
			return false;
		}

        /// <summary>
        /// Base layers do not propagate change notifications; the intensity layer overrides this to
        /// notify its view.
        /// </summary>
        internal override void xvryd(object caller, object originalCaller, uint Flags, string PropertyName)
        {
        }

		/// <summary>
		/// Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.
		/// </summary>
		[Description("Anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware.")]
		[DefaultValue(false)]
		public bool AntiAliasing
		{
			get { return this.m_bAntiAliasing; }
			set
			{
				this.m_bAntiAliasing = value;

				if (this.m_ownerView != null && ExtensionsClass.xcxeb(this.m_ownerView.qqfed, false))
				{
					// Changing anti-aliasing triggers a chart-level update so the layer is rebuilt
					// with the new setting.
					this.m_ownerView.qqfed.khrja();
				}
			}
		}
	}
}
