/*
 * Four string fields, each null in default(StringQuad) until assigned.
 */
using System.Drawing.Imaging;

using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal struct StringQuad
    {
        public string First;
        public string Second;
        public string Third;
        public string Fourth;
    }
}
