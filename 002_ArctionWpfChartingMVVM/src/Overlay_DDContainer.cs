using System;
using System.Windows;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Draw and data container.
    /// </summary>
    internal class Overlay_DDContainer : IDDContainer, IDisposable
    {
        /// <summary>
        /// Overlay label.
        /// </summary>
        protected internal Arction.Wpf.ChartingMVVM.OverlayElements.OverlayLabel m_overlayLabel;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Overlay_DDContainer()
        {
            // create
            m_overlayLabel = new OverlayElements.OverlayLabel();

            // vars.
            m_overlayLabel.m_dAngle = 0;
            // The fill starts transparent, so only the text shows over the chart; the helper keeps
            // the render color and the UI color in step.
            ChartTools.xjasu(ref m_overlayLabel.m_fill.xmhzk, Arction.RenderingDefinitions.ColorRD.Transparent, ref m_overlayLabel.m_fill.m_colorUI);
            m_overlayLabel.m_fill.m_enumGradientFillType = GradientFill.Solid;
            m_overlayLabel.m_pnAnchor.m_dX = 0.5;
            m_overlayLabel.m_pnAnchor.m_dY = 0.5;
            m_overlayLabel.m_shadow.Visible = false;
            m_overlayLabel.m_strText = "";
            m_overlayLabel.m_textStyle.m_enumHorizAlign = AlignmentHorizontal.Center;
            m_overlayLabel.m_textStyle.m_enumVertAlign = AlignmentVertical.Center;
            // Text color has alpha 120 of 255, so the default text is a half-transparent white.
            ChartTools.xjasu(ref m_overlayLabel.m_textStyle.xmhzk, Arction.RenderingDefinitions.ColorRD.FromArgb(120, 255, 255, 255), ref m_overlayLabel.m_textStyle.m_colorUI);
            ChartTools.xjasu(ref m_overlayLabel.m_textStyle.m_shadow.xmhzk, Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Black), ref m_overlayLabel.m_textStyle.m_shadow.m_colorUI);
            m_overlayLabel.m_textStyle.m_shadow.m_style = TextShadowStyle.DropShadow;

            // define size to somehow fit in charting area.
            if (m_overlayLabel.m_size != null) { m_overlayLabel.m_size.Dispose(); m_overlayLabel.m_size = null; }
            // Any font reference is disposed and cleared before a new font is assigned, so the old
            // one is not left undisposed.
            if (m_overlayLabel.m_textStyle.m_fontRef != null) { m_overlayLabel.m_textStyle.m_fontRef.Dispose(); m_overlayLabel.m_textStyle.m_fontRef = null; }
            // A fixed 550 by 200 box is the base size; subclasses replace it with a measured size.
            m_overlayLabel.m_size = new SizeDoubleXY(550, 200);
            m_overlayLabel.m_textStyle.Font = ExtensionsClass.jdpdx(ryeap.npvxz(ryeao.qspjz), m_overlayLabel.m_textStyle);
        }
        /// <summary>
        /// Only the label holds draw data, so freeing it frees all draw data of the container.
        /// </summary>
        void Arction.Wpf.ChartingMVVM.IDDContainer.FreeDrawData()
        {
            if (m_overlayLabel != null)
            {
                ((IDDContainer)m_overlayLabel).FreeDrawData();
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or 
        ///    resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // GC.SuppressFinalize follows the usual dispose pattern, so a finalizer added in a
            // subclass would not run again after an explicit Dispose.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the unmanaged resources used by the container and 
        ///    optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only 
        ///    unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The label is disposed only on an explicit Dispose; from a finalizer the
                // reference is only dropped.
                if (m_overlayLabel != null) m_overlayLabel.Dispose();
            }
            m_overlayLabel = null;
        }
    }

    /// <summary>
    /// Draw and data container for the load info text.
    /// </summary>
    internal class LoadInfo_DDContainer : Overlay_DDContainer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public LoadInfo_DDContainer(LightningChart chart)
            : base()
        {
            // Define the LoadInfo text.
            string strText = ryehn.relyo(40218);
            Arction.RenderingDefinitions.SharedFont fonts = ryeap.npvxz(ryeao.qspkb);

            // The text is measured with the same shared font that is assigned below, so the box
            // fits the rendered text.
            PointInt sizeText = chart.MeasureText(strText, ExtensionsClass.jdpdx(fonts, null));

            // overlap
            if (m_overlayLabel.m_size != null) { m_overlayLabel.m_size.Dispose(); }
            // The label size now comes from the measured text in pixels and replaces the 550 by
            // 200 default from the base constructor.
            m_overlayLabel.m_size = new SizeDoubleXY((double)sizeText.X, (double)sizeText.Y);

            // vars.
            m_overlayLabel.m_strText = strText;
            ChartTools.xjasu(ref m_overlayLabel.m_textStyle.xmhzk, Arction.RenderingDefinitions.ColorRD.Red, ref m_overlayLabel.m_textStyle.m_colorUI);
            m_overlayLabel.m_textStyle.xmhzl = fonts;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the container and 
        ///    optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only 
        ///    unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The fill bitmap is disposed here, before base.Dispose, because base.Dispose sets
                // m_overlayLabel to null.
                if (m_overlayLabel.m_fill != null && m_overlayLabel.m_fill.Bitmap != null) m_overlayLabel.m_fill.Bitmap.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Draw and data container for the watermark text.
    /// </summary>
    internal class Watermark_DDContainer : Overlay_DDContainer
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Watermark_DDContainer(LightningChart chart, string strText, bool bRed)
            : base()
        {

            // Define the Watermark text.
            string strWatermarkText = strText;
            Arction.RenderingDefinitions.SharedFont fonts = ryeap.npvxz(ryeao.qspkb);

            // overlap
            if (m_overlayLabel.m_size != null) { m_overlayLabel.m_size.Dispose(); }
            m_overlayLabel.m_fill.Style = RectFillStyle.ColorOnly;
            m_overlayLabel.m_textStyle.m_shadow.Style = TextShadowStyle.DropShadow;
            m_overlayLabel.m_textStyle.m_shadow.DropColor = System.Windows.Media.Colors.Black;

            // vars.
            m_overlayLabel.m_strText = strWatermarkText;
            // The bRed flag picks plain red; otherwise the text uses an amber color with alpha
            // 200.
            if (bRed)
                ChartTools.xjasu(ref m_overlayLabel.m_textStyle.xmhzk, Arction.RenderingDefinitions.ColorRD.Red, ref m_overlayLabel.m_textStyle.m_colorUI);
            else
                ChartTools.xjasu(ref m_overlayLabel.m_textStyle.xmhzk, Arction.RenderingDefinitions.ColorRD.FromArgb(200, 247, 194, 0), ref m_overlayLabel.m_textStyle.m_colorUI);
            m_overlayLabel.m_textStyle.xmhzl = fonts;

            // Measure text size with created text style.
            m_overlayLabel.m_textStyle.m_fontRef = ExtensionsClass.jdpdx(m_overlayLabel.m_textStyle.xmhzl, null);

            // The size is measured after the font and text are set, so the measurement uses the
            // final style.
            Arction.RenderingDefinitions.RectangleRD rectText = chart.rdxnq(m_overlayLabel.m_strText, m_overlayLabel.m_textStyle.xmhzl);
            m_overlayLabel.Size = new SizeDoubleXY((double)rectText.Width, (double)rectText.Height);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the container and 
        ///    optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only 
        ///    unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The bitmap must be disposed before base.Dispose sets m_overlayLabel to null.
                if (m_overlayLabel.m_fill != null && m_overlayLabel.m_fill.Bitmap != null) m_overlayLabel.m_fill.Bitmap.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
