/*
 * Name and Text strings paired with two float values, Value1 and Value2.
 */
using Arction.Wpf.ChartingMVVM;

namespace Arction.Wpf.ChartingMVVM
{
    internal struct TextMetrics
    {
        public string Name;
        public string Text;
        public float Value1;
        public float Value2;
    }
}
