using Arction.WinForms.Charting;
using Arction.WinForms.Charting.OverlayElements;

/// <summary>
/// Base for the style classes.
/// </summary>
internal class OverlayStyleBase : IDDContainer, System.IDisposable
{
    /// <summary>
    /// The overlay label attached to the style.
    /// </summary>
    internal protected OverlayLabel bg;


    /// <summary>
    /// Constructor for Style.
    /// </summary>
    public OverlayStyleBase()
    {
        // Builds a centred, transparent, shadowless label of 550 x 200 with half-transparent white
        // text and a drop shadow. Subclasses then set the image or the text colour.
        bg = new OverlayLabel();
        bg.m_dAngle = 0.0;
        ChartTools.wxpne(ref bg.m_fill.qqfef, Arction.RenderingDefinitions.ColorRD.Transparent, ref bg.m_fill.m_colorUI);
        bg.m_fill.m_enumGradientFillType = GradientFill.Solid;
        bg.m_pnAnchor.m_dX = 0.5;
        bg.m_pnAnchor.m_dY = 0.5;
        bg.m_shadow.Visible = false;
        bg.m_strText = string.Empty;
        bg.m_textStyle.m_enumHorizAlign = AlignmentHorizontal.Center;
        bg.m_textStyle.m_enumVertAlign = AlignmentVertical.Center;
        ChartTools.wxpne(ref bg.m_textStyle.qqfef, Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.White), ref bg.m_textStyle.m_colorUI);
        ChartTools.wxpne(ref bg.m_textStyle.m_shadow.qqfef, Arction.RenderingDefinitions.ColorRD.FromArgb(120, Arction.RenderingDefinitions.ColorRD.Black), ref bg.m_textStyle.m_shadow.m_colorUI);
        bg.m_textStyle.m_shadow.m_style = TextShadowStyle.DropShadow;

        // The default size and font are disposed before replacement, since the label owns them.
        if (bg.m_size != null)
        {
            bg.m_size.Dispose();
            bg.m_size = null;
        }
        if (bg.m_textStyle.m_fontRef != null)
        {
            bg.m_textStyle.m_fontRef.Dispose();
            bg.m_textStyle.m_fontRef = null;
        }
        // This size is built without an owner, unlike the one set in Construct.
        bg.m_size = new SizeDoubleXY(550, 200);
        bg.m_textStyle.Font = ExtensionsClass.xcxgd(eexeb.gknja(eexea.rdajh), bg.m_textStyle);
    }

    /// <summary>
    /// Called to free internally or externally uses memory resources to make allocating the memory more simple in subsequent rendering frame.
    /// </summary>
    void IDDContainer.FreeDrawData()
    {
        if (bg != null)
            ((IDDContainer)bg).FreeDrawData();
    }


    /// <summary>
    /// Releases all resources used by this <see cref="OverlayStyleBase"/>.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Releases all resources used by this <see cref="OverlayStyleBase"/>.
    /// </summary>
    /// <param name="disposing">if set to <see langword="true"/> to dispose managed resources.</param>
    protected virtual void Dispose(bool disposing)
    {
        // free managed resources
        if (disposing && bg != null)
        {
            bg.Dispose();
        }
        // The label is cleared even when disposing is false, so FreeDrawData does nothing
        // afterwards.
        bg = null;
    }
}
