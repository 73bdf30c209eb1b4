/*
 * Declares two plain enums. One picks the clipboard image format: Bmp is the zero default, and Emf
 * is the only vector format. The other sets when hints are visible, numbered Never 0, DesignTime
 * 1, Always 2.
 */
using System.ComponentModel;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Clipboard image format.
    /// </summary>
    [Description("Clipboard image format.")]
    public enum ClipboardImageFormat
    {
        [Description("Windows bitmap, raster format.")]
        Bmp,
        [Description("Portable network graphics, raster format.")]
        Png,
        [Description("JPG, JPEG, raster format.")]
        Jpg,
        [Description("Tagged image format file, raster format.")]
        Tif,
        [Description("Graphic interchange format, raster format.")]
        Gif,
        [Description("Enhanced metafile, vector format.")]
        Emf,
    }

    /// <summary>
    /// Hints visible.
    /// </summary>
    public enum HintsVisible
    {
        Never,
        DesignTime,
        Always,
    }

}
