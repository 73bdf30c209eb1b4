/*
 * Arguments for ConstantLine.ValueChanged: the new value, the line, and a CancelRendering flag
 * that is read back after the handler returns.
 */
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.Annotations;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    public class ValueChangedEventArgs : ChartEventArgs
    {
        public double NewValue = double.NaN;
        public ConstantLine ConstantLine;
        public bool CancelRendering;
    }

}
