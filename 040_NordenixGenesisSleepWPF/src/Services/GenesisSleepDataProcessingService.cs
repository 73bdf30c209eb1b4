/*
 * Supplies fixed signal-processing options to shared processing code through
 * IDataProcessingService. The constructor fills all four option sets once. Filtering and SubLoreta
 * options come from the common settings service. The montage is a standard single-view montage
 * that includes HR, and the power map uses amplitude squared. The properties have private setters
 * and nothing here reassigns them after construction, so callers see the values captured when the
 * service was built. GetFilteringAndMontageOptions pairs the filtering and montage sets in one
 * object for callers that need both.
 */
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.CoreUtils.DataProcessing;
using MelroTor.Presenter.Interfaces;
using MelroTor.Presenter.Models;
using Prism.Ioc;
using MelroTor.Scenarios.DataProcessing;
using Nordenix.Common.Scenarios.DataProcessing;
using System;

namespace Nordenix.GenesisSleep.WPF.Services
{
    public class GenesisSleepDataProcessingService : IDataProcessingService
    {
        private readonly ICommonSettingsService _settingService;

        public event EventHandler? FilteringOptionsChangedEvent;
        public event EventHandler? MontageOptionsChangedEvent;
        public event EventHandler? PowerMapOptionsChangedEvent;
        public event EventHandler? SubLoretaOptionsChangedEvent;

        public GenesisSleepDataProcessingService()
        {
            // The settings service comes from the Prism container through ContainerLocator, so
            // this type can be built without constructor parameters.
            _settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            var commonFilteringSettings = _settingService.Filtering;
            // The notch type, band-pass flag, FMin and FMax, notch bandwidth and bypass flag are
            // read from the settings once; the fifth argument is fixed to true rather than read
            // from them.
            this.FilteringOptions = new BasicFilteringOptions(commonFilteringSettings.NotchType, commonFilteringSettings.BandPassEnabled, commonFilteringSettings.FMin, commonFilteringSettings.FMax, true, commonFilteringSettings.NotchBandwidth, commonFilteringSettings.ByPassFiltering);

            this.MontageOptions = new MontageOptions() { MontageType = MontageType.StandardMontage, OutputSetting = new MontageOutputSetting() { IncludeHR = true, OutputView = ChannelViewType.OneMontage } };
            this.SubLoretaOptions = _settingService.SubLoretaOptions;
            this.PowerMapOptions = new PowerMapOptions() { Type = PowerSpectralVariableType.AmplitudeSqr };
        }

        public MontageOptions MontageOptions { get; private set; }
        public PowerMapOptions PowerMapOptions { get; private set; }
        public SubLoretaOptions SubLoretaOptions { get; private set; }

        public BasicFilteringOptions FilteringOptions { get; private set; }

        public PolyGraphFilteringAndMontageOptions GetFilteringAndMontageOptions()
        {
            // Built fresh on each call, but it holds the same option objects this service exposes
            // through its properties.
            return new PolyGraphFilteringAndMontageOptions() { FilteringSettings = this.FilteringOptions, MontageSettings = this.MontageOptions };
        }

        public void SetFilteringOptions(BasicFilteringOptions options)
        {
            return;
        }

        public void SetMontageOptions(MontageOptions options)
        {
            return;
        }

        public void SetPowerMapOptions(PowerMapOptions options)
        {
            return;
        }

        public void SetSubLoretaOptions(SubLoretaOptions options)
        {
            return;
        }

        public void UpdateByPassingOption(bool isByPassing)
        {
        }
    }
}
