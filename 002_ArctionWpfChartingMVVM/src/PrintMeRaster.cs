/*
 * Builds a PrintMe whose overlay fill shows a JPEG image loaded from this assembly's manifest
 * resources. It uses the first resource name that contains the raster header file name.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Arction.Wpf.ChartingMVVM;
using Arction.Wpf.ChartingMVVM.Titles;

namespace Arction.Wpf.ChartingMVVM
{
    internal class PrintMeRaster: PrintMe
    {
        private string m_strAssemblyName;

        #region Construction-Destruction
        // Constructor
        public PrintMeRaster(LightningChart chart)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

            foreach (string asmStr in asm.GetManifestResourceNames())
            {
                if (asmStr.Contains("HEADER_RASTER.jpg"))
                {
                    m_strAssemblyName = asmStr;
                    break;
                }
            }

            // BitmapCacheOption.OnLoad reads the whole image during Create, so the resource stream
            // can be closed right after.
            using (System.IO.Stream assemblyStream = asm.GetManifestResourceStream(m_strAssemblyName))            
            {
                m_overlay.m_fill.Bitmap.Image = System.Windows.Media.Imaging.BitmapFrame.Create(assemblyStream, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
            }

            // The bitmap fill gets the chart as owner, and the fill style is then switched to
            // Bitmap so the image is used.
            m_overlay.m_fill.m_bitmapFill.m_owner = chart;
            m_overlay.m_fill.Style = RectFillStyle.Bitmap;
        }

        /// <summary>
        /// Adds nothing to the base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion        
    }
}
