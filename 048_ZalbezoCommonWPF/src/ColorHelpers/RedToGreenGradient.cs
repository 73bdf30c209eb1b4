/*
 * Builds a red-to-yellow-to-green ramp with B always 0. The first loop keeps R at 255 and raises G
 * by 8, clamping at 255. This gives G values 8, 16, ..., 248, 255, which is 32 rows. The second
 * loop then lowers R: 247, 239, ..., 7, 0, another 32 rows. That totals exactly 64 rows, so the
 * first row is (255,8,0) and the last is (0,255,0).
 */
namespace Zalbezo.Common.WPF.ColorHelpers
{
    public class RedToGreenGradient : ColorMapBase
    {
        public RedToGreenGradient(ColorMapType type)
            : base(type)
        {
        }

        protected override int[,] GenerateColorMapValues()
        {
            return GenerateGradientValues();
        }

        private int[,] GenerateGradientValues()
        {
            var cmap = new int[ColorMapLength, 4];

            var rVal = 255;
            var gVal = 0;
            const int stepSize = 8;

            var i = 0;
            while (gVal < 255)
            {
                gVal = gVal + stepSize;
                if (gVal > 255)
                {
                    gVal = 255;
                }

                cmap[i, 0] = AlphaValue; // A
                cmap[i, 1] = rVal; // R
                cmap[i, 2] = gVal; // G
                cmap[i, 3] = 0; // B
                i++;
            }

            while (rVal > 0)
            {
                rVal = rVal - stepSize;
                if (rVal < 0)
                {
                    rVal = 0;
                }
                cmap[i, 0] = AlphaValue; // A
                cmap[i, 1] = rVal; // R
                cmap[i, 2] = gVal; // G
                cmap[i, 3] = 0; // B
                i++;
            }

            return cmap;
        }
    }
}
