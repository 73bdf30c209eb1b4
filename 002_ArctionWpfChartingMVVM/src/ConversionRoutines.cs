/*
 * Converts colors between System.Drawing and WPF by copying the alpha, red, green and blue bytes
 * unchanged. It also converts images in both directions by encoding them as PNG into a
 * MemoryStream, rewinding the stream and decoding it on the other side. A null image gives null.
 */
using System.Drawing;

namespace Arction.Wpf.ChartingMVVM
{
    /// <summary>
    /// Conversion routines
    /// </summary>
    public static class ConversionRoutines
    {
        /// <summary>
        /// Converts System.Drawing Color into System.Windows.Media color
        /// </summary>
        /// <param name="color">System.Drawing.Color</param>
        /// <returns>System.Windows.Media color</returns>
        public static System.Windows.Media.Color ToWPFColor(System.Drawing.Color color)
        {
            // Channels are copied one to one, so A=128, R=255, G=0, B=0 stays exactly that, and
            // alpha is kept.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        /// <summary>
        /// Converts System.Windows.Media color to System.Drawing Color
        /// </summary>
        /// <param name="color">System.Windows.Media color</param>
        /// <returns>System.Drawing.Color</returns>
        public static System.Drawing.Color ToWinFormsColor(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Internal alias that forwards to the BitmapFrame overload of ToWinFormsImage.
        /// </summary>
        internal static System.Drawing.Image wlexj(System.Windows.Media.Imaging.BitmapFrame sourceImage)
        { return ToWinFormsImage(sourceImage); } 

        /// <summary>
        /// Converts System.Windows.Media.Imaging.BitmapFrame into System.Drawing.Image
        /// </summary>
        /// <param name="sourceImage">System.Windows.Media.Imaging.BitmapFrame</param>
        /// <returns>System.Drawing.Image</returns>
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapFrame sourceImage)
        {
            if (sourceImage == null) return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Windows.Media.Imaging.PngBitmapEncoder enc = new System.Windows.Media.Imaging.PngBitmapEncoder();
            // BitmapFrame.Create wraps the source so the PNG encoder can take it as a frame.
            enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage));
            enc.Save(ms);
            // Rewinding is needed because after Save the stream position is at the end, where
            // FromStream would find no data.
            ms.Position = 0;

            // The stream is left open; System.Drawing needs the stream to stay open for the
            // lifetime of an Image loaded from it.
            return System.Drawing.Image.FromStream(ms);
        }
        /// <summary>
        /// Converts System.Windows.Media.Imaging.BitmapImage into System.Drawing.Image
        /// </summary>
        /// <param name="sourceImage">System.Windows.Media.Imaging.BitmapImage</param>
        /// <returns>System.Drawing.Image</returns>
        public static System.Drawing.Image ToWinFormsImage(System.Windows.Media.Imaging.BitmapImage sourceImage)
        {
            if (sourceImage == null) return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            System.Windows.Media.Imaging.PngBitmapEncoder enc = new System.Windows.Media.Imaging.PngBitmapEncoder();
            // Same PNG round trip as the BitmapFrame overload, so the alpha channel is kept.
            enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(sourceImage));
            enc.Save(ms);
            ms.Position = 0;

            return System.Drawing.Image.FromStream(ms);
        }

        /// <summary>
        /// Converts System.Drawing.Image into System.Windows.Media.Imaging.BitmapFrame
        /// </summary>
        /// <param name="sourceImage">System.Drawing.Image</param>
        /// <returns>System.Windows.Media.Imaging.BitmapFrame</returns>
        public static System.Windows.Media.Imaging.BitmapFrame ToWPFImage(System.Drawing.Image sourceImage)
        {
            if (sourceImage == null) return null;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // PNG keeps the alpha channel, so transparency carries over to the WPF frame.
            sourceImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;

            // The stream must already be rewound, as above, for the decoder to read from the
            // start.
            return System.Windows.Media.Imaging.BitmapFrame.Create(ms);
        }

    }

}
