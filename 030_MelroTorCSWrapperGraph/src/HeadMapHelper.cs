/*
 * Turns data points into a two-dimensional grid by extracting a flat value array and passing it to
 * a generator built with fixed image settings.
 */
using Zalbezo.CoreUtils.HeadMap;
using Zalbezo.Common.ComplexOperations;

namespace MelroTor.CSWrapper.Graph
{
    public class HeadMapHelper
    {
        public static double[,] GenerateHeadMapValues(NFDataPoint[] dataPoints)
        {
            GridHelper gridhelper = new GridHelper();

            double[] values;
            double[] xMax = null;
            double[] yMax = null;
            values = NFDataPoint.GetXYV(dataPoints, ref xMax, ref yMax);
                        
            // The generator gets the same points that produced the values, so both inputs come
            // from one array.
            HeadMapGeneratorBase headmapgenerator = new HeadMapGeneratorBase(gridhelper, dataPoints, new HeadImageInfo() { PMax = 95, PMin = 0, Size = 100 });

            return headmapgenerator.GenerateHeadMapValues(values);
        }
    }
}
