namespace Arction.Wpf.ChartingMVVM.Views.ViewXY
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

	using Arction.Wpf.ChartingMVVM.Axes;
	using Arction.Wpf.ChartingMVVM.DataLabelings;
	using Arction.Wpf.ChartingMVVM.Fonts;
	using Arction.Wpf.ChartingMVVM.SeriesXY;

	/// <summary>
	/// Persistent series rendering layer. This layer can be used to speed up rendering by reducing amount of points rendering. Available in LightningChart Ultimate editions.
	/// </summary>
	[Serializable]
	public class PersistentSeriesRenderingLayer : PersistentSeriesRenderingLayerBase
	{
		/// <summary>
		/// Holds the previous buffer handle only while the buffer is being swapped; it is released
		/// right after RecreateTexture.
		/// </summary>
		internal int m_oldTexture = -1;			

		/// <summary>
		/// Initializes a new instance of the <see cref="PersistentSeriesRenderingLayer"/> class.
		/// </summary>
		public PersistentSeriesRenderingLayer(ViewXY ownerView, AxisX xAxis)
            : base(ownerView, xAxis)
		{
            // The buffer is created at construction, and RecreateTexture clears it to the current
            // background colour.
            RecreateTexture();
        }


        /// <summary>
        /// Clears the buffer to transparent
        /// </summary>
        public void Clear()
        {
            Clear(ExtensionsClass.ToMediaColor(Arction.RenderingDefinitions.ColorRD.Transparent));
        }
		
		/// <summary>
		/// Clears the buffer to a specified color.
		/// </summary>
		/// <param name="color">The clear color.</param>
		public void Clear(Color color)
		{
			DoClear(ExtensionsClass.ToColorRD(color));
		}

        #region Overrides
		internal override void ownerViewDispose()
		{
			base.ownerViewDispose();

			if (0 <= m_oldTexture)
			{
				chartView.UnregisterForDispose(ref m_oldTexture);
			}
		}
		#endregion

		/// <summary>
		/// Rendering series data to persistent rendering layer.
		/// </summary>
		/// <param name="seriesList">List of point series.</param>
		/// <returns>Rendering result.</returns>
		public PersistentRenderingResult RenderSeries(List<PointLineSeriesBase> seriesList)
		{
			return RenderSeriesInternal(seriesList);
		}

		/// <summary>
		/// Multiplies alpha channel with a positive coefficient to create fade-out effect.
		/// </summary>
		/// <param name="factor">Multiplier (alpha component factor) between 0 and 1.<br/>
		/// 0 - full-transparency.<br/>
		/// 1 - full-opacity.</param>
		/// <remarks>This is useful if the persistent layer or layers are used for polar view ghost sweeps.</remarks>
		public void MultiplyAlpha(double factor)
		{
			// Negative factors are clamped to 0, but there is no upper clamp, so values above 1
			// reach the alpha factor unchanged.
			if (factor < 0.0) factor = 0.0;
			m_fAlphaFactor = (float)factor;

			// When the chart is not ready, the factor is stored but not applied, and no render is
			// requested.
			if ((chartView != null) &&
				(chartView.m_renderingState != LightningChart.RenderingState.Ready))
			{
				return;
			}

			if (0 <= m_iBufferTexture &&
				ownerView != null &&
				ownerView.chartView.Enabled() &&
				ownerView.chartView.m_rd != null)
			{
				// The old texture is kept while the new one is created, and the pending flag tells
				// the new-texture path to apply m_fAlphaFactor. The old texture is released only
				// after RecreateTexture has run.
				m_oldTexture = m_iBufferTexture;
				m_iBufferTexture = -1;

				m_bAlphaMultiplyPending = true;

				RecreateTexture();

				chartView.UnregisterForDispose(ref m_oldTexture);

				// The factor goes back to 1 after a single use, so it does not compound on later
				// renders. For example, MultiplyAlpha(0.5) called twice leaves 0.25 of the
				// original alpha.
				m_fAlphaFactor = 1.0f;
			}

			Render();
		}
	}
}
