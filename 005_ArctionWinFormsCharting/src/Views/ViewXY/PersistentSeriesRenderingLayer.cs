using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Arction.RenderingDefinitions;
using Arction.RenderingEngine;
using Arction.WinForms.Charting.Axes;
using Arction.WinForms.Charting.SeriesXY;
using Arction.WinForms.Charting.TypeConverters;
using Arction.WinForms.Charting.Origins;

namespace Arction.WinForms.Charting.Views.ViewXY
{
	/// <summary>
	/// PersistentSeriesRenderingLayer is a data layer which is rendered only from series data.
	/// </summary>
	[Serializable()]
	public class PersistentSeriesRenderingLayer : PersistentSeriesRenderingLayerBase 
	{		
		/// <summary>
		/// Holds the previous texture only while a replacement is being built; -1 means none.
		/// </summary>
		internal int m_oldTexture = -1;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="ownerView">View where this layer should be added.</param>
		/// <param name="xAxis">X axis attached to this layer.</param>
		public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis) : base(ownerView, xAxis)
		{			 
			CreateLayerTexture();															
		}
						
		/// <summary>
		/// Clears the layer by removing all data from it.
		/// </summary>
		public void Clear()
		{
			Clear(ExtensionsClass.xcxbi(ColorRD.Transparent));
		}

		/// <summary>
		/// Clears the layer by removing all data from it and optionally fills the layer with specified solid color (use alpha 0 if fill color must be transparent).
		/// </summary>
		/// <param name="color">The color where the layer is cleared.</param>
		public void Clear(Color color)
		{			
			DoClear(ExtensionsClass.xcxbf(color));
		}
				
		internal override void ReleaseTextures()
		{
			base.ReleaseTextures();
			// Deallocate additional alpha multiply texture
			if (0 <= m_oldTexture) { ExtensionsClass.xcxem(qqfed, ref m_oldTexture); }
		}

		/// <summary>
		/// Renders the specified series on the layer.
		/// </summary>
		/// <param name="seriesList">The series to be rendered.</param>
		/// <returns>Render result. <see cref="PersistentRenderingResult">PersistentRenderingResult</see>.</returns>
        public PersistentRenderingResult RenderSeries(System.Collections.Generic.List<PointLineSeriesBase> seriesList)
        {            
            return RenderSeriesInternal(seriesList);
        }						
		
		/// <summary>
		/// Multiplies alpha before rendering.
		/// </summary>
		/// <param name="factor">multiply alpha factor</param>
		public void MultiplyAlpha(double factor)
        {
			if (factor < 0) { factor = 0; }			
			this.m_fAlphaFactor = (float)factor;

			// Alpha multiply is applied only in the render mode checked here; otherwise the factor
			// is stored and nothing is redrawn.
			if (this.qqfed != null && this.qqfed.dsvbl != LightningChart.onyan.uodud)
            {
				return;
            }

			if ((0 <= m_iTexture) && (m_ownerView!=null) && (ExtensionsClass.xcxeb(m_ownerView.qqfed, false)) && (m_ownerView.qqfed.m_rd != null))
			{					
				// The current texture is kept as the source while a new one is created, then
				// released; the pending flag makes the new texture receive the alpha-multiplied
				// copy.
				m_oldTexture = m_iTexture;
				m_iTexture = -1; //For new texture to be created
				m_bAlphaMultiplyPending = true;
                CreateLayerTexture();
				ExtensionsClass.xcxem(qqfed, ref m_oldTexture);
				// The factor is reset to 1 after being applied so it is not applied a second time.
				this.m_fAlphaFactor = 1f;
			}

			RefreshChart(); //render and flip
		}		
		
	}
}
