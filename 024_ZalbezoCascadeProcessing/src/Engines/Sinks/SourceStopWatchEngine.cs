/*
 * Outputs elapsed stream time in seconds as a 1×1 matrix: the cumulative sample count divided by
 * the input rate. GenerateMetaData refreshes the rate and, on a TimeJumpInformation payload,
 * resets the count to the new index. While the rate is not positive it outputs 0 but keeps
 * counting.
 */
using Zalbezo.CascadeProcessing.Engines.Sources;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings.Sinks;

namespace Zalbezo.CascadeProcessing.Engines.Sinks
{
    public class SourceStopWatchEngine : ProcessingBlockBase
    {
        private long _sampleCount;

        private double _samplingRate;

        public SourceStopWatchEngine(ProcessingBlockSettingsBase settings) : base(settings)
        {
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // Counting happens before the rate check, so samples received before the rate is known
            // still count.
            _sampleCount += inputData[0].GetLength(1);
            if (_samplingRate <= 0)
            {
                return new double[1,1];
            }

            // Example: 500 samples at 250 Hz give 2.0 s.
            var timeNow = _sampleCount / _samplingRate;
            return new[,] { { timeNow } };
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            _samplingRate = InputMetaData[0].ProcMetaData.DataRate;
            if (InputMetaData[0].ProcMetaData.MetaData is TimeJumpInformation entry)
            {
                _sampleCount = entry.NewIndex;
            }
            return base.GenerateMetaData();
        }
    }
}
