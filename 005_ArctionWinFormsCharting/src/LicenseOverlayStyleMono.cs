using Arction.WinForms.Charting;

/// <summary>
/// Monochrome licence style. A bitmap from the assembly resources is rendered over the chart.
/// </summary>
internal class LicenseOverlayStyleMono : OverlayStyleBase
{
    private string resourceName;

    /// <summary>
    /// This style displays a licence bitmap.
    /// </summary>
    /// <param name="owner">Chart that owns the bitmap fill.</param>
    public LicenseOverlayStyleMono(LightningChart owner) : base()
	{
        System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
        // There is no break, so the last matching resource name wins.
        foreach (string name in asm.GetManifestResourceNames())
        {
            if (name.Contains(eexkz.snhnm(15801)))
            {
                resourceName = name;
            }
        }

        // A null resourceName throws here as well; the null image branch covers only a name that
        // yields no stream.
        System.IO.Stream myStoreBmp = asm.GetManifestResourceStream(resourceName);

        bg.m_fill.Bitmap.Image = myStoreBmp != null
            ? System.Drawing.Image.FromStream(myStoreBmp)
            : null;
        bg.m_fill.m_bitmapFill.qqfed = owner;

        bg.m_fill.Style = RectFillStyle.Bitmap;
    }

    /// <summary>
    /// Releases all resources used by this <see cref="LicenseOverlayStyleMono"/>.
    /// </summary>
    /// <param name="disposing">if set to <see langword="true"/> to dispose managed resources.</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
