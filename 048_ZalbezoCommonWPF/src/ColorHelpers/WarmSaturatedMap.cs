/*
 * Interpolates nine fixed hex color strings through GenerateMapFitting. The last string sets row
 * 63.
 */
namespace Zalbezo.Common.WPF.ColorHelpers
{

    public class WarmSaturatedMap : ColorMapBase
    {
        public WarmSaturatedMap(ColorMapType type)
            : base(type)
        {
        }

        protected override int[,] GenerateColorMapValues()
        {
            var colors = new[] { "#F65246", "#FBC4A9", "#E6B661", "#F3E399", "#E6C3E3", "#F15A79", "#F6A68C", "#EECD85", "#E2B6E7" };
            return GenerateMapFitting(colors);
        }

    }

}
