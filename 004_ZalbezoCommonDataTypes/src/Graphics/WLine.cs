/*
 * Holds a line segment's two end points as integer coordinates.
 */
namespace Zalbezo.Common.DataTypes.Graphics
{
    public class WLine
    {
        public int X1 { get; set; }
        public int X2 { get; set; }
        public int Y1 { get; set; }
        public int Y2 { get; set; }
    }
}
