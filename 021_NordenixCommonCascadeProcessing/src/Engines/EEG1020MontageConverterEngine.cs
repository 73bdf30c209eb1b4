/*
 * Applies a montage conversion to the first input matrix through an injected converter and a view
 * setting fixed at construction.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.Common.CascadeProcessing.Engines{
    public class EEG1020MontageConverterEngine : ProcessingBlockBase
    {
        private readonly IMontageConverter _montageConverter;
        private readonly MontageOutputSetting _viewSetting;
        public EEG1020MontageConverterEngine(ProcessingBlockSettingsBase settings, IMontageConverter montageConverter) : base(settings)
        {
            _montageConverter = montageConverter;
            // Throws InvalidCastException for any other settings type. Only IncludeHR and
            // OutputView are copied, so later edits to the settings object never reach
            // _viewSetting.
            var s = (EEG1020MontageConverterBlockSettings) settings;
            _viewSetting = new MontageOutputSetting()
            {
                IncludeHR = s.OutputMontageSetting.IncludeHR,
                OutputView = s.OutputMontageSetting.OutputView
            };
        }

        protected override double[,] DoProcessing(List<double[,]> inputData)
        {
            return _montageConverter.Convert(inputData[0], _viewSetting);
        }

        public override void PlayTimePropertyChanged(string propertyName, object value)
        {
            // The converter and view setting are fixed when the engine is built, so a play-time
            // montage change is refused with an exception instead of being forwarded; every other
            // property still goes to the base.
            if (propertyName == nameof(EEG1020MontageConverterBlockSettings.OutputMontageSetting))
            {
                throw new Exception("cannot change montage setting during playtime");
            }


            base.PlayTimePropertyChanged(propertyName, value);
        }
    }
}
