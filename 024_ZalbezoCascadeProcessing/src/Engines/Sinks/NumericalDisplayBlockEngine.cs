/*
 * Reduces the first input to a single 1×1 value for display. When the input labels say the data is
 * not Scalar, the top-left element passes through. When it is Scalar, the result is RowMean(0) of
 * the input. The format is read from the settings on every call.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class NumericalDisplayBlockEngine : ProcessingBlockBase
    {
        public NumericalDisplayBlockEngine(NumericalDisplayBlockSettings settings)
            : base(settings)
        {

        }

        #region Overrides of ProcessingBlockBase

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // check whether a scalar information is coming
           if (Settings.GetInputLabels(0).DataFormat != BlockOutputDataFormat.Scalar)
            {
                // Only element [0, 0] is kept. All other samples and channels in the block are
                // ignored.
                return new[,] {{inputData[0][0, 0]}}; //pass through first sample
            }

            // mean of all channel
            return new[,] {{inputData[0].RowMean(0)}};
        }

        #endregion
    }
}
