/*
 * Smooths outlying values across the 19 ViewA electrodes. Each outlier is replaced by a value
 * interpolated from the remaining electrodes. The constructor caches the ViewA X/Y positions once.
 * Correct gets outlier indices from the statistics helper and splits the positions into outlier
 * and non-outlier sets. It then interpolates values at the outlier positions with GridDataV4 and
 * writes them into a copy of the input.
 */
using Nordenix.Common.CascadeProcessing;
using Zalbezo.Common.ComplexOperations;
using Zalbezo.Common.Statistic;
using Zalbezo.CoreUtils.HeadMap;
using Zalbezo.CoreUtils.Interfaces;

namespace Nordenix.CoreUtils.HeadMap
{
    public class HeadMapCorrectOutliers
    {
        #region Private Properties

        private readonly IGridHelper _gridHelper;
        private readonly IStatistics _statistics;
        private readonly double[] _x;
        private readonly double[] _y;

        #endregion

        public HeadMapCorrectOutliers()
        {
            _statistics = new AccordStatistics();
            HeadMap2DElectrodeList headMapElectrodes = HeadMap2DElectrodeList.Factory(ChannelViewType.ViewA);
            double[] y;
            _x = headMapElectrodes.GetXY(out y);
            _y = y;
            _gridHelper = new GridHelper();
        }

        /// <summary>
        /// The values must be in ViewA order, one per electrode. The method relies on MarkOutliers
        /// returning distinct, in-range indices, because the non-outlier arrays are sized as 19
        /// minus their count. The input array is left unchanged.
        /// </summary>
        public double[] Correct(double[] values)
        {
            int[] outliers = _statistics.MarkOutliers(values);

            var outlierX = new double[outliers.Length];
            var outlierY = new double[outliers.Length];

            var withoutOutliersCount = _x.Length - outliers.Length;

            var withoutOutliersX = new double[withoutOutliersCount];
            var withoutOutliersY = new double[withoutOutliersCount];
            var withoutOutliersV = new double[withoutOutliersCount];


            int c = 0;
            int count = 0;

            for (int i = 0; i < _x.Length; i++)
            {
                // This linear search runs once per electrode. It puts each position either in the
                // outlier arrays or in the known-data arrays, along with its value.
                if (System.Array.Exists(outliers, el => el == i))
                {
                    outlierX[c] = _x[i];
                    outlierY[c] = _y[i];
                    c++;
                }
                else
                {
                    withoutOutliersX[count] = _x[i];
                    withoutOutliersY[count] = _y[i];
                    withoutOutliersV[count] = values[i];
                    count++;
                }

            }
            // Interpolates from the known electrodes only, evaluated at the outlier positions.
            double[] V = _gridHelper.GridDataV4(withoutOutliersX, withoutOutliersY, withoutOutliersV, outlierX, outlierY);

            // Starts from a copy, so the non-outlier entries keep their original values.
            double[] displayVal = new double[values.Length];
            System.Array.Copy(values, displayVal, values.Length);

            for (int i = 0; i < outliers.Length; i++)
            {
                displayVal[outliers[i]] = V[i];
            }

            return displayVal;
        }
    }
}
