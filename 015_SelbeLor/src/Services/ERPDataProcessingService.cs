/*
 * Holds the data-processing options used for ERP sessions: the filtering, montage, sub-LORETA and
 * power-map settings that other services read. The constructor resolves the common settings
 * service from the Prism container and builds the starting options. Filtering comes from the
 * stored ERP filter settings, montage is fixed to average reference, sub-LORETA is taken from
 * settings, and the power map uses absolute band power. The setters store deep copies, and the
 * combined getter hands out a fresh montage copy alongside the stored filter instance.
 */
using System;
using Nordenix.Common.WPF.Interfaces;
using Prism.Ioc;
using Nordenix.CoreUtils.DataProcessing;
using MelroTor.Presenter.Interfaces;
using MelroTor.Scenarios.DataProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.Scenarios.DataProcessing;
using MelroTor.Presenter.Models;
using MontageType = Nordenix.Common.CascadeProcessing.Settings.MontageType;
using Zalbezo.Common.DataTypes.Enums;

namespace SelbeLor.Services
{
    public class ERPDataProcessingService : IDataProcessingService
    {
        private readonly ICommonSettingsService _settingService;

        #region IDataProcessingService

        public event EventHandler? FilteringOptionsChangedEvent;

        public event EventHandler? MontageOptionsChangedEvent;

        public event EventHandler? ScrollTypeOptionsChangedEvent;

        public event EventHandler? SubLoretaOptionsChangedEvent;

        public event EventHandler? PowerMapOptionsChangedEvent;

        #endregion IDataProcessingService

        #region IDataProcessingService Properties

        public MontageOptions MontageOptions { get; private set; }
        public PowerMapOptions PowerMapOptions { get; private set; }
        public SubLoretaOptions SubLoretaOptions { get; private set; }
        public BasicFilteringOptions FilteringOptions { get; private set; }

        #endregion IDataProcessingService Properties

        public ERPDataProcessingService()
        {
            // Resolved through the static container locator, so the container must be built before
            // this service is constructed.
            _settingService = ContainerLocator.Container.Resolve<ICommonSettingsService>();
            var filterSettings = _settingService.ERPFiltering;
            // The two literal booleans are fixed here rather than read from settings, so changing
            // the stored ERP filter settings does not affect them.
            FilteringOptions = new BasicFilteringOptions(
                filterSettings.NotchType,
                filterSettings.BandPassEnabled,
                filterSettings.FMin,
                filterSettings.FMax,
                true,
                filterSettings.NotchBandwidth,
                false
                );

            // The montage always starts as average reference with HR included and both A and B
            // channel views, whatever was used before.
            MontageOptions = new MontageOptions()
            {
                MontageType = Nordenix.Common.CascadeProcessing.Settings.MontageType.AverageReference,
                OutputSetting = new MontageOutputSetting()
                {
                    IncludeHR = true,
                    OutputView = ChannelViewType.ViewAAndB
                }
            };

            SubLoretaOptions = _settingService.SubLoretaOptions;
            PowerMapOptions = new PowerMapOptions()
            {
                Type = PowerSpectralVariableType.AbsoluteBandPower
            };
        }

        #region IDataProcessingService Methods

        public void SetMontageOptions(MontageOptions options)
        {
            // Stores a deep copy, so later edits to the caller's object do not change the options
            // held here.
            MontageOptions = options.DeepCopy();
        }

        public PolyGraphFilteringAndMontageOptions GetFilteringAndMontageOptions()
        {
            var filter = FilteringOptions;
            // Only the montage is copied here; the filter entry is the same instance held in
            // FilteringOptions.
            var montage = MontageOptions.DeepCopy();
            PolyGraphFilteringAndMontageOptions filteringMontageOptions = new()
            {
                FilteringSettings = filter,
                MontageSettings = montage,
            };
            return filteringMontageOptions;
        }

        public void UpdateByPassingOption(bool isByPassing)
        {
        }

        public void SetFilteringOptions(BasicFilteringOptions options)
        {
            FilteringOptions = options.DeepCopy();
        }

        public void SetPowerMapOptions(PowerMapOptions options)
        {
        }

        public void SetSubLoretaOptions(SubLoretaOptions options)
        {
        }

        #endregion IDataProcessingService Methods

    }
}
