/*
 * Builds a PrintMe whose overlay fill shows a JPEG image loaded from this assembly's manifest
 * resources, matched by the vector header file name.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal class PrintMeVector : PrintMe
    {
        private string m_strAssemblyName;

        #region Construction-Destruction
        // Constructor
        public PrintMeVector(LightningChart chart)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

            // The loop has no break, so if several resource names match, the last one listed is
            // used; PrintMeRaster keeps the first.
            foreach (string asmStr in asm.GetManifestResourceNames())
            {
                if (asmStr.Contains("HEADER_VECTOR.jpg"))
                {
                    m_strAssemblyName = asmStr;                    
                }
            }

            using (System.IO.Stream assemblyStream = asm.GetManifestResourceStream(m_strAssemblyName))
            {
                // OnLoad caching decodes the whole image before the stream is closed by the using
                // block.
                m_overlay.m_fill.Bitmap.Image = System.Windows.Media.Imaging.BitmapFrame.Create(assemblyStream, System.Windows.Media.Imaging.BitmapCreateOptions.None, System.Windows.Media.Imaging.BitmapCacheOption.OnLoad);
            }

            // The bitmap fill is owned by the chart.
            m_overlay.m_fill.m_bitmapFill.m_owner = chart;
            m_overlay.m_fill.Style = RectFillStyle.Bitmap;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion        
    }
}
