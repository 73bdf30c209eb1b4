using System.Collections.Generic;
using System.IO;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit
{
    /// <summary>
    /// container class for polynomial fit type z-score calculation
    /// </summary>
    public class PolyFitQEEG
    {
        /// <summary>
        /// array of coefficents for mean values from the highest order to the lowest order.
        /// </summary>
        public List<double[,]> MeanCoefficients { get; set; }

        /// <summary>
        /// array of coefficients for std values from the highest order to the lowest order
        /// </summary>
        public List<double[,]> StdCoefficients { get; set; }

        /// <summary>
        /// create a PolyFitQEEG object from the specified BinaryReader and order
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static PolyFitQEEG FromBinaryReader(BinaryReader reader, int order)
        {
            // Order 2 gives three mean matrices, then three std matrices.
            var mean = new List<double[,]>(order + 1);
            var std = new List<double[,]>(order + 1);
            
            for (int iOrder = 0; iOrder < order + 1; iOrder++)
            {
                mean.Add(ArrayHelpers.ReadfromBinaryReader(reader));
            }
            for (int iOrder = 0; iOrder < order + 1; iOrder++)
            {
                std.Add(ArrayHelpers.ReadfromBinaryReader(reader));
            }
            var pfQeeg = new PolyFitQEEG()
            {
                MeanCoefficients = mean,
                StdCoefficients = std
            };
            return pfQeeg;
        }



    }
}
