/*
 * Holds the two end points of a line segment as double coordinates.
 */
namespace Zalbezo.Common.DataTypes.Graphics
{
    public class NELine
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
