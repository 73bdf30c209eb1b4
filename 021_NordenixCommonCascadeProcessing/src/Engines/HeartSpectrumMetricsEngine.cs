/*
 * Computes HRV frequency-domain statistics from a growing heart-rate history. GenerateMetaData
 * creates a fresh history, and each DoProcessing call appends row 1 of input slot 0 and passes the
 * full history to the IHeartRateProcessor. The result goes out as a three-row block: frequency
 * axis, power spectral density and seven scalar metrics. Both methods take the same lock, so a
 * history reset cannot interleave with an append or analysis.
 */
using Zalbezo.CascadeProcessing;
using System;
using System.Collections.Generic;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.Common.CascadeProcessing.Engines
{
    public class HeartSpectrumMetricsEngine : ProcessingBlockBase
    {
        private List<double> _heartRateData;
        private readonly IHeartRateProcessor _heartRateProcessor;
        private readonly object _dataLock;

        public HeartSpectrumMetricsEngine(ProcessingBlockSettingsBase settings, IHeartRateProcessor heartRateProcessor) : base(settings)
        {
            _heartRateProcessor = heartRateProcessor;
            _dataLock = new object();
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            // Each column of the input block adds one value to the history.
            var inputSlotLenth = inputData[0].GetLength(1);

            HRVFrequencyDomainStatistics hrvFrequencyDomainStat;
            lock (_dataLock)
            {
                for (var i = 0; i < inputSlotLenth; i++)
                    _heartRateData.Add(inputData[0][1, i]);

                hrvFrequencyDomainStat = _heartRateProcessor.GetHRVFrequencyDomainStatistics(_heartRateData.ToArray());
            }

            // A null result produces no output for this call while the history keeps growing.
            if (hrvFrequencyDomainStat == null)
                return null;

            var dataUnitCount = hrvFrequencyDomainStat.PowerSpectralDensity.Length;
            // Row 2 is written up to column 6, so the spectrum needs at least seven points.
            var data = new double[3, dataUnitCount];

            for (var i = 0; i < dataUnitCount; ++i)
            {
                data[0, i] = hrvFrequencyDomainStat.FrequencyAxis[i];
                data[1, i] = hrvFrequencyDomainStat.PowerSpectralDensity[i];
            }

            // Row 2 carries seven scalar values: the ULF, VLF and LF peaks, then the ULF, VLF, LF and HF
            // percentage powers that the heart spectrum view reads from columns 3 to 6.
            data[2, 0] = hrvFrequencyDomainStat.PeakFrequencies[0];
            data[2, 1] = hrvFrequencyDomainStat.PeakFrequencies[1];
            data[2, 2] = hrvFrequencyDomainStat.PeakFrequencies[2];
            data[2, 3] = hrvFrequencyDomainStat.PercentagePowers[0];
            data[2, 4] = hrvFrequencyDomainStat.PercentagePowers[1];
            data[2, 5] = hrvFrequencyDomainStat.PercentagePowers[2];
            data[2, 6] = hrvFrequencyDomainStat.PercentagePowers[3];

            return data;
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            // Capacity 2000 only presizes the list, which grows as needed; replacing it discards
            // all earlier history.
            lock (_dataLock)
                _heartRateData = new List<double>((int)Math.Ceiling(2000.0));

            return base.GenerateMetaData();
        }
    }
}
