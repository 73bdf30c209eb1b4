/*
 * Turns raw multichannel chunks into re-referenced montage channels and then, unless bypassed,
 * runs them through a multichannel IIR filter. The montage converter and OutputLabels are fixed in
 * the constructor. The filter is created on the first Process call and reused for every later
 * chunk.
 */
using System.Collections.Generic;
using System.Linq;
using Nordenix.CoreUtils.EEGProcessing.Montage;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.CoreUtils.EEGProcessing
{
    public class MontageFilterProcessor
    {
        public string[] OutputLabels { get; } 

        private readonly IDSPServices _dspServices;
        private readonly int _samplingRate;
        private readonly IMontageConverter _montageConverter;
        private readonly MontageOutputSetting _outputSetting;
        private readonly FilterPackIIRSettings _filterSettings;
        private readonly bool _bypassFiltering;
        private MultiChannelIIRFilterBase _filter;

        public MontageFilterProcessor(IDSPServices dspServices, int samplingRate, NFChannelMapInfo channelMapInfo, MontageType montageType, List<int> averageReferenceExcludedChannels,
            MontageOutputSetting outputSetting, FilterPackIIRSettings filterSettings, bool bypassFiltering)
        {
            _dspServices = dspServices;
            _samplingRate = samplingRate;
            _outputSetting = outputSetting.DeepCopy();
            _filterSettings = filterSettings;
            _bypassFiltering = bypassFiltering;
            // A null exclusion list is replaced by an empty one before the converter factory
            // receives it.
            _montageConverter = NFLinkedEarsMontageConverterBase.Factory(montageType, channelMapInfo, averageReferenceExcludedChannels ?? new List<int>());
            OutputLabels = _montageConverter.GetOutputLabels(_outputSetting).Values.ToArray();
        }

        public double[,] Process(double[,] rawData)
        {
            var montageData = _montageConverter.Convert(rawData, _outputSetting);
            if(_bypassFiltering)
                return montageData;
            // The filter is sized from the first dimension of the first converted chunk, so later
            // chunks must keep that channel count. With bypass on, no filter is ever created.
            _filter ??= _dspServices.CreateMultiChannelIIRFilter(_filterSettings, montageData.GetLength(0), _samplingRate);
            return _filter.Filter(montageData);
        }
    }
}
