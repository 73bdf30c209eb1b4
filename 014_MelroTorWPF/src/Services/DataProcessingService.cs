/*
 * Holds the current filtering, montage, SubLoreta and power-map options, seeded from the common
 * settings service at construction. Each setter stores a deep copy, writes filtering, montage type
 * and SubLoreta choices back to settings, then raises the matching changed event so listeners can
 * re-read the property. Power-map options stay in memory only.
 */
namespace MelroTor.WPF.Services
{
    using Nordenix.Common.WPF.Interfaces;
    using Nordenix.Common.Scenarios.DataProcessing;
    using Nordenix.CoreUtils.DataProcessing;
    using MelroTor.Presenter.Interfaces;
    using MelroTor.Scenarios.DataProcessing;
    using Prism.Ioc;
    using System;
    using MelroTor.Presenter.Models;
    using System.Windows;
    using Nordenix.Common.CascadeProcessing;
    using MelroTor.WPF.Interfaces;
    using Nordenix.Common.WPF.Helpers;
    using Prism.Events;
    using MontageOptions = Nordenix.CoreUtils.DataProcessing.MontageOptions;

    public class DataProcessingService : IDataProcessingService
    {
        private readonly ICommonSettingsService _settingService;

        public event EventHandler FilteringOptionsChangedEvent;
        public event EventHandler MontageOptionsChangedEvent;
        public event EventHandler ScrollTypeOptionsChangedEvent;
        public event EventHandler SubLoretaOptionsChangedEvent;
        public event EventHandler PowerMapOptionsChangedEvent;

        public DataProcessingService()
        {
            // Resolved through the global Prism container, so the container must be initialized
            // before this service is constructed.
            _settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
            FilteringOptions = _settingService.Filtering;
            // Only the montage type comes from settings; the output setting starts as a fresh
            // default object.
            MontageOptions = new Nordenix.CoreUtils.DataProcessing.MontageOptions
                             {
                                 MontageType = _settingService.MontageType,
                                 OutputSetting = new MontageOutputSetting(),
                             };
            SubLoretaOptions = _settingService.SubLoretaOptions;
            // Power-map options are not read from settings and always start with the AbsoluteBandPower variable
            // type.
            PowerMapOptions = new PowerMapOptions
                              {
                                  Type = Zalbezo.Common.DataTypes.Enums.PowerSpectralVariableType.AbsoluteBandPower,
                              };
        }

        public MontageOptions MontageOptions { get; private set; }

        public PowerMapOptions PowerMapOptions { get; private set; }

        public SubLoretaOptions SubLoretaOptions { get; private set; }

        public BasicFilteringOptions FilteringOptions { get; private set; }

        /// <summary>
        /// Changes the flag on the current object, then routes it through SetFilteringOptions so it
        /// is copied, persisted and announced like any other update.
        /// </summary>
        public void UpdateByPassingOption(bool isByPassing)
        {
            FilteringOptions.ByPassFiltering = isByPassing;
            SetFilteringOptions(FilteringOptions);
        }

        public void SetFilteringOptions(BasicFilteringOptions options)
        {
            FilteringOptions = options.DeepCopy();
            // Forced on the stored copy after every update, whatever the caller passed.
            FilteringOptions.DCPriming = true;
            _settingService.Filtering = FilteringOptions;

            FilteringOptionsChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void SetMontageOptions(MontageOptions options)
        {
            MontageOptions = options.DeepCopy();
            // If the copy is null, the saved montage type is left as it was, but listeners are
            // still notified.
            if (MontageOptions != null)
            {
                _settingService.MontageType = MontageOptions.MontageType;
            }

            MontageOptionsChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void SetSubLoretaOptions(SubLoretaOptions options)
        {
            // Only a change of SelectedAreaIndex counts: when it matches, nothing is stored, saved
            // or raised, even if other fields differ. Both the current options and the argument
            // must be non-null.
            if (SubLoretaOptions.SelectedAreaIndex == options.SelectedAreaIndex)
            {
                return;
            }
            SubLoretaOptions = options.DeepCopy();
            _settingService.SubLoretaOptions = SubLoretaOptions;

            SubLoretaOptionsChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        public void SetPowerMapOptions(PowerMapOptions options)
        {
            // Unlike the other setters, nothing is written to settings here.
            PowerMapOptions = options.DeepCopy();
            PowerMapOptionsChangedEvent?.Invoke(this, new System.EventArgs());
        }

        public PolyGraphFilteringAndMontageOptions GetFilteringAndMontageOptions()
        {
            // Filtering is handed out as the stored instance while montage is copied, so caller
            // edits to FilteringSettings reach this service's state.
            var filteringOptions = FilteringOptions;
            var montageOptions = MontageOptions.DeepCopy();
            return new PolyGraphFilteringAndMontageOptions { FilteringSettings = filteringOptions, MontageSettings = montageOptions };
        }
    }
}
