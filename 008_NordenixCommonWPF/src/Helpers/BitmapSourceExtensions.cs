/*
 * Converts an OpenCV Mat into a WPF BitmapSource by copying its pixel buffer.
 */
using OpenCvSharp;

namespace Nordenix.Common.WPF.Helpers
{
    using System;
    using System.Windows.Media.Imaging;





    public static class BitmapSourceExtensions
    {
        public static BitmapSource ToBitmapSource(this Mat mat)
        {
            System.ArgumentNullException.ThrowIfNull(mat, nameof(mat));

            // The format is fixed to Bgr24 at 96 DPI, so the Mat must hold three 8-bit channels.
            // The stride is Step, which includes any row padding.
            return BitmapSource.Create(
                mat.Width,
                mat.Height,
                96, // DPI
                96, // DPI
                System.Windows.Media.PixelFormats.Bgr24, // Source format from OpenCV
                null,
                mat.Data,
                (int)(mat.Step() * mat.Height),
                (int)mat.Step());
        }
    }
}
