/*
 * Two event-argument types for band edits. Each carries the affected Band, a begin and an end
 * value that stay NaN until assigned, and a CancelRendering flag that handlers can set.
 */
using System.Xml.Serialization;
using Arction.Wpf.ChartingMVVM.Annotations;

namespace Arction.Wpf.ChartingMVVM.SeriesXY
{
    public class BandResizedByUserEventArgs : ChartEventArgs
    {
        public double ValueBegin = double.NaN;
        public double ValueEnd = double.NaN;
        public Band Band;
        public bool CancelRendering;

    }
    public class ValuesChangedEventArgs : ChartEventArgs
    {
        public double NewBeginValue = double.NaN;
        public double NewEndValue = double.NaN;
        public Band Band;
        public bool CancelRendering;
    }
}
