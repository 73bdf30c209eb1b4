/*
 * Holds one electrode's label and its X and Y position on a flat head map.
 */
namespace Nordenix.CoreUtils.HeadMap
{
    public class HeadMap2DElectrode
    {
        public double X { get; set; }
        public double Y { get; set; }
        public string Label { get; set; }
        public HeadMap2DElectrode()
        {
        }
    }
}
