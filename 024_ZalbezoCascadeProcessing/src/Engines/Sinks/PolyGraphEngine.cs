/*
 * Prepares the first input for a graph. Non-scalar data is reshaped with ToColumnArray, and scalar
 * data passes unchanged. The input format is cached in GenerateMetaData, so until that runs the
 * field holds the enum's default value.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.Sinks;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class PolyGraphEngine : ProcessingBlockBase
    {
        /// <summary>
        /// Cached by GenerateMetaData rather than read on every call as in the numerical display.
        /// </summary>
        private BlockOutputDataFormat _inpDataFormat;


        public PolyGraphEngine(ProcessingBlockSettingsBase settings)
            : base(settings)
        {

        }
        protected override MetaDataEventArgs GenerateMetaData()
        {
            _inpDataFormat = Settings.GetInputLabels(0).DataFormat;
            return base.GenerateMetaData();
        }

        #region Overrides of ProcessingBlockBase

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // check whether a scalar information is coming
            return _inpDataFormat != BlockOutputDataFormat.Scalar 
                ? inputData[0].ToColumnArray() 
                : inputData[0];
        }

        #endregion
    }
}
