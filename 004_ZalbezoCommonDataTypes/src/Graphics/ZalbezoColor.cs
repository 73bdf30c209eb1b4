/*
 * Stores a colour as red, green, blue and alpha bytes.
 */
namespace Zalbezo.Common.DataTypes.Graphics
{
    public class ZalbezoColor
    {
        public ZalbezoColor()
        {
        }
        /// <summary>
        /// In the default unchecked context each int keeps only its low eight bits, so 300 becomes
        /// 44.
        /// </summary>
        public ZalbezoColor(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }
    }
}
