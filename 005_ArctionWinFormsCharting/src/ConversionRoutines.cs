/*
 * ImageSourceToImage and ImageToImageSource each return the System.Drawing.Image they are given,
 * unchanged, so either conversion is an identity.
 */
namespace Arction.WinForms.Charting
{
    public static class ConversionRoutines
    {
        #region ImageSource,System.Drawing.Image
        internal static System.Drawing.Image ImageSourceToImage(System.Drawing.Image img)
        {
            return img;
        }
        internal static System.Drawing.Image ImageToImageSource(System.Drawing.Image img)
        {
            return img;
        }
        #endregion
    }
}
