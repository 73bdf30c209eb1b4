/*
 * A serializable float point that also carries the index of the source data point it came from.
 */
namespace Arction.Wpf.ChartingMVVM
{
    [System.Serializable]
    [System.ComponentModel.Description("Point with index to source data point.")]
    internal struct PointWithIndex
    {
        [System.ComponentModel.Description("X value.")]
        public float X;

        [System.ComponentModel.Description("Y value.")]
        public float Y;

        public int Index;

        public PointWithIndex(float x, float y, int index)
        {
            X = x;
            Y = y;
            Index = index;
        }

        /// <summary>
        /// Returns an empty string, not the coordinates.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
