using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Graphics
{
    /// <summary>
    /// Color bands for terrain heights on a 0 to 1024 scale.
    /// </summary>
    public class TerrainImageLayerDefinition
    {
        public static int SEABYTE = 171;
        public static int HEIGHT_RANGE = 1024;
        /// <summary>
        /// 171 / 1024 is about 0.167.
        /// </summary>
        public static double SEALEVEL = (double)SEABYTE / HEIGHT_RANGE;

        // This follows the spreadsheet set forth in ASANoise.xls.
        //The frequency band 8*256 is added to the test images. This
        //frequency band extends with amplitude 1 down to a rambling
        //sea level that averages at 171. Altitude values below the
        //sea level are assigned colors that follow a bathymetric
        //scale.

        public List<SingleImageLayer> Layers;

        /// <summary>
        /// The type argument is not used; every type gets the same layers.
        /// </summary>
        public static TerrainImageLayerDefinition Factory(ImageMappingType type)
        {
            var retvalue = new TerrainImageLayerDefinition
            {
                Layers = new List<SingleImageLayer>()
            };

            // Each row holds an upper height followed by red, green and blue. The rows must stay
            // in ascending height order.
            var values = new int[,]
            {
                {SEABYTE, 247, 240, 198},
                {SEABYTE + 20, 243, 223, 183},
                {256, 87, 71, 60},
                {384, 87, 56, 64},
                {448, 134, 161, 72},
                {512, 90, 127, 55},
                {576, 82, 135, 85},
                {640, 159, 143, 126},
                {768, 112, 90, 81},
                {1024, 221, 253, 254}
            };
            for (var i = 0; i < values.GetLength(0); i++)
            {
                retvalue.Layers.Add(new SingleImageLayer
                {
                    fInterpolatefromBlack = false,
                    value = values[i, 0],
                    Red = (byte)values[i, 1],
                    Green = (byte)values[i, 2],
                    Blue = (byte)values[i, 3],
                });
            }
            return retvalue;
        }

    }
}
