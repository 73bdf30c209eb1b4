/*
 * Pairs a value with an RGB colour and a flag named fInterpolatefromBlack.
 */
namespace Zalbezo.Common.DataTypes.Graphics
{
    public class SingleImageLayer
    {
        public bool fInterpolatefromBlack;
        public int value;
        public byte Red;
        public byte Green;
        public byte Blue;
    }
}
