/*
 * Builds a PrintMe whose overlay text color is set to red; disposal is left to the base class.
 */
using Arction.RenderingDefinitions;

namespace Arction.Wpf.ChartingMVVM
{
    internal class PrintMeText : PrintMe
    {
        #region Construction-Destruction
        // Constructor
        public PrintMeText()
        {
            m_overlay.m_textStyle.m_colorSafe = ColorRD.Red;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
