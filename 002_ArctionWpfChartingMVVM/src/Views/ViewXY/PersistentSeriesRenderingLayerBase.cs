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

	/// <summary>
	/// Base class of the persistent series rendering layers.
	/// </summary>
	[Serializable]
    public class PersistentSeriesRenderingLayerBase : ChartNode
    {

		#region class fields

        /// <summary>
        /// The owner view and axis references are runtime links and are not serialized; they are
        /// restored only through the constructor or a clone.
        /// </summary>
        [NonSerialized]
        internal ViewXY ownerView;

		[NonSerialized]
		internal AxisX xAxis;

		/// <summary>
		/// Handle of the render buffer texture.
		/// </summary>
		[NonSerialized]
        internal int m_iBufferTexture = -1;

        // current cleared buffer color.
        [NonSerialized]
        internal Arction.RenderingDefinitions.ColorRD m_bgColor = Arction.RenderingDefinitions.ColorRD.Transparent;

        // expected buffer texture width
        internal int m_iWidth;

        // expected buffer texture height
        internal int m_iHeight;

		[NonSerialized]
		internal Arction.RenderingDefinitions.IBitmapData m_bitmap;

        [NonSerialized]
        internal int xAxisValueSynchronizedRenderingLayerOldTexture = -1;

		/// <summary>
		/// These flags coordinate deferred work (clear, alpha multiply, AA clone) between the
		/// public calls and the value-synchronized rendering pass.
		/// </summary>
		internal bool m_bClearPending;
		internal bool m_bAlphaMultiplyPending;
		internal bool m_bTextureRecreatingCloneFromOldTexture;
		internal bool m_bTexturePresentedOnBackbufferAtLeastOnce;
		internal bool m_bAntiAliasing = false; // anti-aliasing
		internal float m_fAlphaFactor = 1.0f;
		#endregion

		/// <summary>
		/// After deserialization, the handles refer to no GPU resource, so they are reset to -1.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_iBufferTexture = -1;
			m_bgColor = Arction.RenderingDefinitions.ColorRD.Transparent;
			xAxisValueSynchronizedRenderingLayerOldTexture = -1;
		}

		#region Fields as properties
		
		/// <summary>
        /// Gets or sets if the renderings into this layer should be anti-aliased.
        /// </summary>
		/// <value>
		/// If <b>true</b> the renderings in this layer are anti-aliased; otherwise <b>false</b>.
		/// </value>
        /// <remarks>Dependency property.</remarks>
		[DefaultValue(false)]
		[Description("Gets or sets anti-aliasing. Works also if the GPU doesn't support anti-aliasing in hardware. This is a dependency property.")]
		public bool AntiAliasing
        {
            get 
            {
                return (bool)GetValue(AntiAliasingProperty);
            }
            set
            {
                SetValue(AntiAliasingProperty, value);
            }
        }

        /// <summary>
        /// Anti-aliasing property.
        /// </summary>
        public static readonly DependencyProperty AntiAliasingProperty =
            DependencyProperty.Register(StringTable.Get(11956), typeof(bool), typeof(PersistentSeriesRenderingLayerBase), new PropertyMetadata(false, OnAntiAliasingPropertyChanged));
        #endregion

        /// <summary>
		/// Initializes a new instance of the <see cref="PersistentSeriesRenderingLayerBase"/> class.
        /// </summary>
        public PersistentSeriesRenderingLayerBase()
        {
        }
        /// <summary>
		/// Initializes a new instance of the <see cref="PersistentSeriesRenderingLayerBase"/> class. Initializes a new instance of the <see cref="PersistentSeriesRenderingLayerBase"/> class with specified owner view.
        /// </summary>
        /// <param name="ownerView">Chart owner view.</param>
        /// <param name="xAxis">X-axis value range for persistent rendering.</param>
        public PersistentSeriesRenderingLayerBase(ViewXY ownerView, AxisX xAxis)
            : base(ownerView)
        {
			// A layer with a null owner view is never registered with a view and keeps a null
			// xAxis.
			if (ownerView != null)
			{ 
				this.ownerView = ownerView;
				this.ownerView.persistentRenderingLayers.Add(this);

				this.xAxis = xAxis;
			}
		}

		#region Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly"), SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Arction.Wpf.ChartingMVVM.ChartNode.CheckAccess", Justification = "Sets the value to null without side effects.")]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
		    	ownerViewDispose();
             
               // The layer is removed from the owner's list only on explicit disposal;
               // finalization only resets fields.
               if (this.ownerView != null && this.ownerView.persistentRenderingLayers != null)
                    this.ownerView.persistentRenderingLayers.Remove(this);
			}

            this.xAxis = null;
            this.xAxisValueSynchronizedRenderingLayerOldTexture = -1;
            this.m_bitmap = null;
		    ownerView = null;
            this.m_iBufferTexture = -1;

		    base.Dispose(disposing);
		}

		/// <summary>
		/// Clears the buffer to a specified color.
		/// </summary>
		/// <param name="color">The clear color.</param>
        protected void DoClear(Arction.RenderingDefinitions.ColorRD color)
        {
			m_bgColor = color;

			m_bClearPending = true;

			if (RenderSeriesInternal(new List<PointLineSeriesBase>()) != PersistentRenderingResult.Ok)
			{
				Render();
			}
		}

        internal void RecreateTexture()
        {
            // The existing buffer is released before a new one is created, so a handle is never
            // leaked when the size changes.
            if (0 <= m_iBufferTexture)
            {
                chartView.UnregisterForDispose(ref m_iBufferTexture);
            }

            //create new
            if (chartView.Enabled())
            {
                m_iWidth = chartView.renderTargetWidth;
                m_iHeight = chartView.renderTargetHeight;

                Arction.RenderingEngine.IRenderingEngine rd = GetRenderingEngine();
                if (rd != null)
                {
                    m_iBufferTexture = rd.CreateRenderTargetTexture(m_iWidth, m_iHeight);
                    // A new texture counts as never presented, which turns off the anti-aliasing
                    // clone path until the texture has been shown once.
                    m_bTexturePresentedOnBackbufferAtLeastOnce = false;
                }
            }

            // Every recreated texture starts cleared to the last background colour.
            DoClear(m_bgColor);
        }

        internal void CaptureTexture()
        {
            if (0 <= m_iBufferTexture &&
                chartView.Enabled() &&
                chartView.m_rd != null)
            {
                this.m_bitmap = chartView.m_rd.CaptureRenderTargetToBitmap(m_iBufferTexture);
            }
        }

        /// <summary>
        /// Rendering into this layer the data in the <see cref="AxisX"/> and XMax properties specified.
        /// </summary>
		/// <param name="series">Single series to draw.</param>
		/// <returns>Result of rendering.</returns>
		/// <remarks>
		/// For more information on possible reasons for rendering failing for individual series in the list see
		/// the remarks on <see cref="PersistentRenderingResult"/>.
		/// </remarks>
		public PersistentRenderingResult RenderSeries(PointLineSeriesBase series)
		{
			return RenderSeriesInternal(new List<PointLineSeriesBase> { series });
		}

		internal PersistentRenderingResult RenderSeriesInternal(List<PointLineSeriesBase> seriesList)
		{
            // Calls made while the chart is not ready return Ok without drawing anything, so
            // callers cannot tell the call was skipped.
            if ((chartView != null) &&
                (chartView.m_renderingState != LightningChart.RenderingState.Ready))
            {
                return PersistentRenderingResult.Ok;
            }


			PersistentRenderingResult result = PersistentRenderingResult.Ok;
			bool synchronizationPrepared = false;
            try
            {
                if (ownerView != null && ownerView.valueSynchronizationDataStorage != null)
                {

                    if (this is PersistentSeriesRenderingLayer)
                    {
                        PersistentSeriesRenderingLayer layer = (PersistentSeriesRenderingLayer)this;

                        // Only a plain layer whose texture has already been presented, with no
                        // other pending work, takes the anti-aliasing clone path.
                        if (
                            !m_bAlphaMultiplyPending &&
                             m_bTexturePresentedOnBackbufferAtLeastOnce &&
                             !m_bTextureRecreatingCloneFromOldTexture &&
                             !m_bClearPending &&
                             (ownerView.chartView.m_rd != null) &&
                             (0 <= m_iBufferTexture))
                        {
                            // Without support for reusing the AA texture as a render target, the
                            // buffer is recreated from the old one before drawing.
                            if (!ownerView.chartView.m_rd.ReusingAATextureAsRenderTargetSupported() &&
                                    ownerView.chartView.m_rd.IsAntiAliasSupported() && ownerView.chartView.m_rd.AntiAliasFactor() != 0)
                            {
                                layer.m_oldTexture = m_iBufferTexture;
                                m_iBufferTexture = -1;
                                m_bTextureRecreatingCloneFromOldTexture = true;
                                RecreateTexture();
                                chartView.UnregisterForDispose(ref layer.m_oldTexture);
                            }
                        }
                    }


                    ownerView.chartView.PrepareXAxisValueSynchronizedRendering(this);
                    synchronizationPrepared = true;

                    List<PointLineSeriesBase> seriesBaseList = new List<PointLineSeriesBase>();
                    List<KeyValuePair<PointLineSeriesBase, Arction.RenderingDefinitions.ColorRD>> originalLineColors = new List<KeyValuePair<PointLineSeriesBase, Arction.RenderingDefinitions.ColorRD>>();

                    // Series on a different X-axis are skipped, but the rest are still drawn. The
                    // result is then InvalidXAxis even though the others rendered.
                    foreach (PointLineSeriesBase item in seriesList)
                    {
                        if (item.xAxis == this.xAxis)
                        {
                            seriesBaseList.Add(item);
                        }
                        else
                        {
                            result = PersistentRenderingResult.InvalidXAxis;
                        }

                        // A fully transparent line colour is drawn as white for this render, so
                        // that it stays visible in the layer; the series' own colour is restored
                        // afterwards.
                        if (item.m_lineStyle.m_color.A == 0)
                        {
                            originalLineColors.Add(new KeyValuePair<PointLineSeriesBase, Arction.RenderingDefinitions.ColorRD>(item, item.m_lineStyle.m_color));
                            item.m_lineStyle.m_color = Arction.RenderingDefinitions.ColorRD.White;
                        }

                    }

                    // Draw new frame
                    try
                    {
                        ownerView.chartView.DoPointLineSeriesXAxisValueSynchronizedRendering(seriesBaseList, this.xAxis);
                    }
                    finally
                    {
                        foreach (KeyValuePair<PointLineSeriesBase, Arction.RenderingDefinitions.ColorRD> entry in originalLineColors)
                        {
                            entry.Key.m_lineStyle.m_color = entry.Value;
                        }
                    }

                    // Reset value synchronization to its previous settings
                    ownerView.chartView.RestoreXAxisValueSynchronization(this);
                    synchronizationPrepared = false;

                    Render();

                    return result;
                }
                else
                {
                    result = PersistentRenderingResult.InvalidOwnerView;
                    return result;
                }

            }
            catch (Exception)
            {
                if (synchronizationPrepared)
                {
                    // Reset value synchronization to its previous settings
                    ownerView.chartView.RestoreXAxisValueSynchronization(this);
                    Render();
                }
            }

            return PersistentRenderingResult.InvalidOwnerView;
        }

		internal void Render()
		{
			if (chartView.Enabled())
			{
				chartView.forceRender();
			}
		}

		#region Overrides
		internal virtual void ownerViewDispose()
		{
			if (0 <= m_iBufferTexture)
			{
                chartView.UnregisterForDispose(ref m_iBufferTexture);
			}
			if (0 <= xAxisValueSynchronizedRenderingLayerOldTexture)
			{
                chartView.UnregisterForDispose(ref xAxisValueSynchronizedRenderingLayerOldTexture);
			}
            m_bitmap = null;
        }

        /// <summary>
        /// Returning false appears to tell the caller that attaching did nothing further; both
        /// layer types return false.
        /// </summary>
        internal override bool Attach(IChartNodeInt newOwner)
        {
            base.Attach(newOwner);
            return false;
        }

        internal override void chartNodePropertyChanged(object newValue, object oldValue, uint uiPropertyTag, string UIPropertyCallback)
        {
        }
		#endregion

		#endregion

		#region DP callbacks

		/// <summary>
		/// OnPropertyChanged() callback
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">The arguments.</param>
        internal static void OnAntiAliasingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PersistentSeriesRenderingLayerBase pThis = (PersistentSeriesRenderingLayerBase)d;

            bool newValue = (bool)e.NewValue;

			// Antialiasing changes bypass NotifyPropertyChanged and trigger a direct re-render.
			if (pThis.m_bAntiAliasing == newValue)
			{	//same value
				return;
			}

            //Call the OnPropertyChanged() method
            pThis.m_bAntiAliasing = newValue;

            if (pThis.chartView.Enabled())
            {
                pThis.chartView.forceRender();
            }
        }
        #endregion

		#region IChartNode Methods
		/// <summary>
		/// Creates and returns a <see cref="Freezable"/> object derived from <see cref="PersistentSeriesRenderingLayerBase"/>.
		/// </summary>
		/// <returns>A new <see cref="Freezable"/> object derived from <see cref="PersistentSeriesRenderingLayerBase"/>.</returns>
		protected override Freezable CreateInstanceCore()
		{
			return new PersistentSeriesRenderingLayerBase();
		}

		/// <summary>
		/// Copies the private state of the source object.
		/// </summary>
		/// <param name="sourceFreezable">The object to copy from.</param>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			base.ClonePrivates(sourceFreezable);

			PersistentSeriesRenderingLayerBase source = sourceFreezable as PersistentSeriesRenderingLayerBase;
			xAxis = source.xAxis;
			// The source's old-texture handle is not shared with the clone, so both objects never
			// release the same texture.
			xAxisValueSynchronizedRenderingLayerOldTexture = -1;
			m_bAlphaMultiplyPending = source.m_bAlphaMultiplyPending;
			m_bAntiAliasing = source.m_bAntiAliasing;
			m_bClearPending = source.m_bClearPending;
			m_bTexturePresentedOnBackbufferAtLeastOnce = source.m_bTexturePresentedOnBackbufferAtLeastOnce;
			m_bTextureRecreatingCloneFromOldTexture = source.m_bTextureRecreatingCloneFromOldTexture;
			m_bgColor = source.m_bgColor;
			m_fAlphaFactor = source.m_fAlphaFactor;
			m_iHeight = source.m_iHeight;
			m_iWidth = source.m_iWidth;
			// The captured bitmap and owner view are shared by reference with the source and are
			// not deep-copied.
			m_bitmap = source.m_bitmap;
			ownerView = source.ownerView;
		}
		#endregion
    }
}
