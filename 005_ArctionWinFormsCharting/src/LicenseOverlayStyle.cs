using Arction.WinForms.Charting;

/// <summary>
/// Licence style. A bitmap from the assembly resources is rendered over the chart.
/// </summary>
internal class LicenseOverlayStyle : OverlayStyleBase
{
    private string resourceName;

    /// <summary>
    /// This style displays a licence bitmap.
    /// </summary>
    /// <param name="owner">Chart that owns the bitmap fill.</param>
    public LicenseOverlayStyle(LightningChart owner) : base()
    {
        System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
        // Takes the first manifest resource whose name contains the key. If none matches,
        // resourceName stays null.
        foreach (string name in asm.GetManifestResourceNames())
        {
            if (name.Contains(eexkz.snhnm(15757)))
            {
                resourceName = name;
                break;
            }
        }
        // GetManifestResourceStream throws when resourceName is null, so a missing resource makes
        // construction fail rather than give a null image.
        System.IO.Stream myStoreBmp = asm.GetManifestResourceStream(resourceName);

        bg.m_fill.Bitmap.Image = myStoreBmp != null
            ? System.Drawing.Image.FromStream(myStoreBmp)
            : null;
        // The chart becomes the owner of the bitmap fill.
        bg.m_fill.m_bitmapFill.qqfed = owner;

        bg.m_fill.Style = RectFillStyle.Bitmap;
    }

    /// <summary>
    /// Releases all resources used by this <see cref="LicenseOverlayStyle"/>.
    /// </summary>
    /// <param name="disposing">if set to <see langword="true"/> to dispose managed resources.</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
