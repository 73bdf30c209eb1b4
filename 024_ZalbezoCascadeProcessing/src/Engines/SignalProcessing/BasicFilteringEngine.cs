/*
 * Runs each chunk through a multichannel IIR filter created by the DSP service. The sampling rate
 * comes from upstream metadata in GenerateMetaData. Until a positive rate has arrived, chunks are
 * dropped by returning null. The filter is built on the first chunk after that, sized to that
 * chunk's channel count, and then kept. The bypass setting returns data untouched.
 */
using System.Collections.Generic;
using Zalbezo.CascadeProcessing.Settings;
using Zalbezo.CoreUtils.SignalProcessing.Filters;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;
using Zalbezo.CoreUtils.Services;
using Zalbezo.CoreUtils.Services.Interfaces;

namespace Zalbezo.CascadeProcessing.Engines.SignalProcessing
{
    public class BasicFilteringEngine:ProcessingBlockBase
    {
        private int _samplingRate;
        private MultiChannelIIRFilterBase _filter;
        private readonly IDSPServices _dspService;

        public BasicFilteringEngine(BasicFilteringBlockSettings settings, IDSPServices dspService) : base(settings)
        {
            _dspService = dspService;
            // -1 marks the rate as not yet known.
            _samplingRate = -1;

        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            if (_samplingRate <= 0)
                return null;

            BasicFilteringBlockSettings settings = (BasicFilteringBlockSettings) Settings;
            double[,] data = inputData[0];

            if (settings.ByPassThisBlock)
                return data;

            int nChan = data.GetLength(0);
            if(_filter==null)
                _filter = _dspService.CreateMultiChannelIIRFilter(settings.FilterSettings, nChan, _samplingRate);

           return _filter.Filter(data);
        }

        protected override MetaDataEventArgs GenerateMetaData()
        {
            double dataRateMetadata = InputMetaData[0].ProcMetaData.DataRate;
            // The rate is truncated to whole Hz. A rate below 1, such as 0.5, becomes 0 and leaves
            // the previous rate in place.
            int dataRate = (int) dataRateMetadata;
            if (dataRate > 0)
                _samplingRate = dataRate;

            return base.GenerateMetaData();
        }

        /// <summary>
        /// A live change to FilterSettings is written onto the settings object by reflection, using
        /// the property name passed in. Other property names get only the base handling.
        /// </summary>
        public override void PlayTimePropertyChanged(string propertyName, object value)
        {
            base.PlayTimePropertyChanged(propertyName, value);

            switch (propertyName)
            {
                case nameof(BasicFilteringBlockSettings.FilterSettings):
                    Settings.GetType().GetProperty(propertyName)?.SetValue(Settings, value);
                    break;
            }
        }
    }
}
