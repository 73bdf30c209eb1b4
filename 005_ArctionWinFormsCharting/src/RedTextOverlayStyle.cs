/// <summary>
///  Style that shows its text in red.
/// </summary>
internal class RedTextOverlayStyle : OverlayStyleBase
{

    /// <summary>
    ///  Constructor.
    /// </summary>
    public RedTextOverlayStyle()
    {
        // Only the text colour is changed; the base style's drop shadow, centring and size are
        // kept.
        bg.m_textStyle.qqfef = Arction.RenderingDefinitions.ColorRD.Red;
    }

    /// <summary>
    /// Releases all resources used by this <see cref="RedTextOverlayStyle"/>.
    /// </summary>
    /// <param name="disposing">if set to <see langword="true">true</see> to dispose managed resources.</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

}
