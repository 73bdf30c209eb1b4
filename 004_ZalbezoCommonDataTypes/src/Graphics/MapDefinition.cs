/*
 * Sizes a square grid from a detail level: 2^detail cells per side, one more point per side, and
 * MaxVal a quarter of the cells.
 */
using System;

namespace Zalbezo.Common.DataTypes.Graphics
{
    public class MapDefinition
    {
        public static int DEFAULT_DETAIL = 9;

        public MapDefinition() : this(DEFAULT_DETAIL)
        {
        }

        public MapDefinition(int detail)
        {
            // Detail 9 gives 512 cells, sides of 513 and MaxVal 128.
            var cells = (int)Math.Pow(2, detail);
            Detail = detail;
            Sizei = cells + 1;
            Sizej = Sizei;
            MaxVal = cells / 4;
        }

        public int Sizei { get; set; }
        public int Sizej { get; set; }
        public double MaxVal { get; set; }
        public int Detail { get; set; }
        public static int DefaultSize()
        {
            return (int)Math.Pow(2, DEFAULT_DETAIL) + 1;
        }
    }
}
