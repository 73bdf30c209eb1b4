/*
 * Five double values plus a PointFloat Position, all held by value in one struct.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal struct ValuePoint
    {
        public double Value1;
        public double Value2;
        public double Value3;
        public double Value4;
        public double Value5;
        public Arction.RenderingDefinitions.PointFloat Position;
    }
}
