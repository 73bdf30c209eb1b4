/*
 * Backs the Options page, where nearly every bound property reads and writes a shared settings
 * service and keeps no value of its own. Some setters also refresh the view manager and publish
 * inter-component events, so that open plots pick up marker colours, hardware detection, spectrum
 * and heart-rate options. The marker colours are also exposed as two rows of label/getter/setter
 * entries, which are rebuilt whenever settings are reset or the service reports a change. Further
 * commands open, explain and delete the temporary recordings folder and refresh its displayed
 * size.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Nordenix.Common.License;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.License;
using MelroTor.WPF.Annotations;
using MelroTor.WPF.Controllers;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.ViewModels.Base;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.CoreUtils.Services.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System.Diagnostics;
using System.Windows.Media;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.Models.Events;

namespace MelroTor.WPF.ViewModels.Options
{
    public class OptionsViewModel : NordenixDocumentComponent<NFViewManagerBase>
    {
        /// <summary>
        /// Resolved in the constructor and assigned before anything else there; every setting
        /// property reads it on each get, so the view shows the service's current value once a
        /// change notification is raised.
        /// </summary>
        private readonly ICommonSettingsService _settingService;
        /// <summary>
        /// Overridden to false, in contrast to the analysis views.
        /// </summary>
        protected override bool IsForAnalysis => false;
        public override string Header => "Options";

        /// <summary>
        /// Read on every get, so it reflects NordenixRuntimeConfiguration.Mode at the time of
        /// binding, not at construction.
        /// </summary>
        public bool IsLegacyMode => NordenixRuntimeConfiguration.Mode == NordenixMode.ModeLegacy;
		/// <summary>
		/// All four commands are created in the constructor and take no parameter.
		/// </summary>
		public DelegateCommand ResetCommand { get; set; }
		public DelegateCommand OpenTemporaryRecordingsCommand { get; set; }
		public DelegateCommand DeleteTemporaryRecordingsCommand { get; set; }
		public DelegateCommand ShowTemporaryRecordingsHelpInformationCommand { get; set; }
		/// <summary>
		/// Built in the constructor from four container-resolved services, and reset together with
		/// the settings by ResetCommandHandler.
		/// </summary>
		public LicenseOptionsViewModel LicenseVM { get; set; }

        #region Patient & Recording Info Group

        /// <summary>
        /// This setter and the other plain pass-through setters below raise no notification
        /// themselves. The view only re-reads them through _raisePropertyChanges, after a reset or
        /// when the service raises CommonSettingsChangedEvent.
        /// </summary>
        public bool PatientAskSaving
        {
            get => _settingService.PatientAskSaving;
            set => _settingService.PatientAskSaving = value;
        }

        public bool RequirePatientAndRecordingInformation
        {
            get => _settingService.RequirePatientAndRecordingInformation;
            set => _settingService.RequirePatientAndRecordingInformation = value;
        }
        #endregion

        #region Marker Color Options

        /// <summary>
        /// Unlike the other marker colours, Clean does not go through _setPredefinedMarkerColor. It
        /// calls ViewManager.RefreshCleanMarkerColor, which takes no name or value, and then
        /// publishes the same RefreshAnnotations event.
        /// </summary>
        public string CleanMarkerColor
        {
            get => _settingService.CleanMarkerColor;
            // Order: store first, so that the view refresh and any RefreshAnnotations handler read the
            // new colour from the service and not the old one.
            set
            {
                _settingService.CleanMarkerColor = value;
                RaisePropertyChanged(nameof(CleanMarkerColor));
                ViewManager.RefreshCleanMarkerColor();
                EventAggregator.GetEvent<CommonInterComponentEvent>().Publish(new CommonInterComponentEventArgs
                {
                    EventType = CommonInterComponentEventType.RefreshAnnotations
                });
            }
        }

        /// <summary>
        /// The first argument is the marker name handed to
        /// ViewManager.RefreshPredefinedMarkerColor, so it must be spelled exactly as the view
        /// manager expects. It need not equal the row label.
        /// </summary>
        public string ArtifactMarkerColor
        {
            get => _settingService.ArtifactMarkerColor;
            set => _setPredefinedMarkerColor("Artifact", value, v => _settingService.ArtifactMarkerColor = v, nameof(ArtifactMarkerColor));
        }

        public string BetaContentMarkerColor
        {
            get => _settingService.BetaContentMarkerColor;
            set => _setPredefinedMarkerColor("Beta Content", value, v => _settingService.BetaContentMarkerColor = v, nameof(BetaContentMarkerColor));
        }

        public string BetaSpindleMarkerColor
        {
            get => _settingService.BetaSpindleMarkerColor;
            set => _setPredefinedMarkerColor("Beta Spindle", value, v => _settingService.BetaSpindleMarkerColor = v, nameof(BetaSpindleMarkerColor));
        }

        public string SlowTransientsMarkerColor
        {
            get => _settingService.SlowTransientsMarkerColor;
            set => _setPredefinedMarkerColor("Slow Transients", value, v => _settingService.SlowTransientsMarkerColor = v, nameof(SlowTransientsMarkerColor));
        }

        public string MuRhythmMarkerColor
        {
            get => _settingService.MuRhythmMarkerColor;
            set => _setPredefinedMarkerColor("Mu Rhythm", value, v => _settingService.MuRhythmMarkerColor = v, nameof(MuRhythmMarkerColor));
        }

        public string KindlingRhythmMarkerColor
        {
            get => _settingService.KindlingRhythmMarkerColor;
            set => _setPredefinedMarkerColor("Kindling Rhythm", value, v => _settingService.KindlingRhythmMarkerColor = v, nameof(KindlingRhythmMarkerColor));
        }

        public string SpikeMarkerColor
        {
            get => _settingService.SpikeMarkerColor;
            // Here the marker name passed is "Spike (0-70 ms)" while the row label in
            // MarkerColorsRow2 is just "Spike"; Sharp is handled the same way, with "Sharp
            // (70-200ms)".
            set => _setPredefinedMarkerColor("Spike (0-70 ms)", value, v => _settingService.SpikeMarkerColor = v, nameof(SpikeMarkerColor));
        }

        public string SharpMarkerColor
        {
            get => _settingService.SharpMarkerColor;
            set => _setPredefinedMarkerColor("Sharp (70-200ms)", value, v => _settingService.SharpMarkerColor = v, nameof(SharpMarkerColor));
        }

        public string SpikeAndWaveMarkerColor
        {
            get => _settingService.SpikeAndWaveMarkerColor;
            set => _setPredefinedMarkerColor("Spike & Wave", value, v => _settingService.SpikeAndWaveMarkerColor = v, nameof(SpikeAndWaveMarkerColor));
        }

        public string PolyspikeMarkerColor
        {
            get => _settingService.PolyspikeMarkerColor;
            set => _setPredefinedMarkerColor("Polyspike", value, v => _settingService.PolyspikeMarkerColor = v, nameof(PolyspikeMarkerColor));
        }

        public string ComplexMarkerColor
        {
            get => _settingService.ComplexMarkerColor;
            set => _setPredefinedMarkerColor("Complex", value, v => _settingService.ComplexMarkerColor = v, nameof(ComplexMarkerColor));
        }

        public string SleepSpindlesMarkerColor
        {
            get => _settingService.SleepSpindlesMarkerColor;
            set => _setPredefinedMarkerColor("Sleep Spindles", value, v => _settingService.SleepSpindlesMarkerColor = v, nameof(SleepSpindlesMarkerColor));
        }

        public string KComplexMarkerColor
        {
            get => _settingService.KComplexMarkerColor;
            set => _setPredefinedMarkerColor("K-Complex", value, v => _settingService.KComplexMarkerColor = v, nameof(KComplexMarkerColor));
        }

        /// <summary>
        /// Shared setter for predefined markers. It stores the value, notifies the binding, updates
        /// the view's marker by name and then broadcasts RefreshAnnotations so the EEG plots redraw
        /// with the new colour.
        /// </summary>
        private void _setPredefinedMarkerColor(string markerName, string value, Action<string> setSetting, string propertyName)
        {
            // Storing first means the RaisePropertyChanged that follows makes the binding re-read
            // the new value from the service. The view manager, by contrast, receives the value
            // directly.
            setSetting(value);
            RaisePropertyChanged(propertyName);
            ViewManager.RefreshPredefinedMarkerColor(markerName, value);
            EventAggregator.GetEvent<CommonInterComponentEvent>().Publish(new CommonInterComponentEventArgs
            {
                EventType = CommonInterComponentEventType.RefreshAnnotations
            });
        }

        /// <summary>
        /// Both rows are replaced as whole collections by _buildMarkerColorSettings and are never
        /// changed item by item, hence the private setters.
        /// </summary>
        public ObservableCollection<MarkerColorSetting> MarkerColorsRow1 { get; private set; }
        public ObservableCollection<MarkerColorSetting> MarkerColorsRow2 { get; private set; }
        
        /// <summary>
        /// Each entry's GetColor and SetColor delegates go through the view model's own properties.
        /// Setting a colour from a row therefore runs the same store, notify, refresh and publish
        /// chain as binding to the property directly. Rebuilding fresh collections and raising both
        /// names makes bindings take up the new instances, whose getters read the current service
        /// values.
        /// </summary>
        private void _buildMarkerColorSettings()
        {
            // Seven entries per row, fourteen in all. Clean appears only here and has no
            // counterpart among the predefined marker names.
            MarkerColorsRow1 = new ObservableCollection<MarkerColorSetting>
            {
                new MarkerColorSetting { Label = "Clean", GetColor = () => CleanMarkerColor, SetColor = v => CleanMarkerColor = v },
                new MarkerColorSetting { Label = "Artifact", GetColor = () => ArtifactMarkerColor, SetColor = v => ArtifactMarkerColor = v },
                new MarkerColorSetting { Label = "Beta Content", GetColor = () => BetaContentMarkerColor, SetColor = v => BetaContentMarkerColor = v },
                new MarkerColorSetting { Label = "Beta Spindle", GetColor = () => BetaSpindleMarkerColor, SetColor = v => BetaSpindleMarkerColor = v },
                new MarkerColorSetting { Label = "Slow Transients", GetColor = () => SlowTransientsMarkerColor, SetColor = v => SlowTransientsMarkerColor = v },
                new MarkerColorSetting { Label = "Mu Rhythm", GetColor = () => MuRhythmMarkerColor, SetColor = v => MuRhythmMarkerColor = v },
                new MarkerColorSetting { Label = "Kindling Rhythm", GetColor = () => KindlingRhythmMarkerColor, SetColor = v => KindlingRhythmMarkerColor = v },
            };
            MarkerColorsRow2 = new ObservableCollection<MarkerColorSetting>
            {
                new MarkerColorSetting { Label = "Spike", GetColor = () => SpikeMarkerColor, SetColor = v => SpikeMarkerColor = v },
                new MarkerColorSetting { Label = "Sharp", GetColor = () => SharpMarkerColor, SetColor = v => SharpMarkerColor = v },
                new MarkerColorSetting { Label = "Spike & Wave", GetColor = () => SpikeAndWaveMarkerColor, SetColor = v => SpikeAndWaveMarkerColor = v },
                new MarkerColorSetting { Label = "Polyspike", GetColor = () => PolyspikeMarkerColor, SetColor = v => PolyspikeMarkerColor = v },
                new MarkerColorSetting { Label = "Complex", GetColor = () => ComplexMarkerColor, SetColor = v => ComplexMarkerColor = v },
                new MarkerColorSetting { Label = "Sleep Spindles", GetColor = () => SleepSpindlesMarkerColor, SetColor = v => SleepSpindlesMarkerColor = v },
                new MarkerColorSetting { Label = "K-Complex", GetColor = () => KComplexMarkerColor, SetColor = v => KComplexMarkerColor = v },
            };
            RaisePropertyChanged(nameof(MarkerColorsRow1));
            RaisePropertyChanged(nameof(MarkerColorsRow2));
        }
        #endregion

        #region Temp Folder

        /// <summary>
        /// Computed on every get by dividing the total by 1024 twice; for example, 3145728 gives
        /// "Size: 3 MB". It is re-announced by InvalidatePage and after a successful delete.
        /// </summary>
        public string TemporaryRecordingsCacheSize => "Size: " + (EEGAppResourcesController.TempTotalSize / 1024 / 1024) + " MB";

        #endregion

        #region Division & Center (Heart Rate and EEG)

        /// <summary>
        /// Pass-through to the stored heart-rate scale settings, with no event published. The view
        /// refreshes them only through _raisePropertyChanges.
        /// </summary>
        public double HeartRateDivision
        {
            get => _settingService.HeartRateDivision;
            set => _settingService.HeartRateDivision = value;
        }

        public double HeartRateCenter
        {
            get => _settingService.HeartRateCenter;
            set => _settingService.HeartRateCenter = value;
        }

        /// <summary>
        /// Maps to the service's Center setting, despite the different property name.
        /// </summary>
        public double EEGCenter
        {
            get => _settingService.Center;
            set => _settingService.Center = value;
        }
        #endregion

        #region Auto Hardware Detection

        /// <summary>
        /// The value is stored before publishing, and the event carries no payload, so receivers
        /// must read the new setting from the service. No property change is raised here.
        /// </summary>
        public bool IsEnableAutoHardwareDetection
        {
            get => _settingService.IsEnableAutoDetectionOfHardware;

            set
            {
                _settingService.IsEnableAutoDetectionOfHardware = value;
                EventAggregator.GetEvent<CommonInterComponentEvent>().Publish(new CommonInterComponentEventArgs
                {
                    EventType = CommonInterComponentEventType.EnableAutoHardwareDetection
                });
            }
        }

        #endregion

        #region Behaviors for Analysis

        /// <summary>
        /// Unlike the other options in this group, the new value travels as the event payload
        /// through EEGPrismHelper, besides being stored.
        /// </summary>
        public bool FillStackedSpectrums
        {
            get => _settingService.FillStackedSpectrums;

            set
            {
                _settingService.FillStackedSpectrums = value;
                EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.UpdateStackedSpectrumOptions, value);
            }
        }

        /// <summary>
        /// Publishes UpdateHeartRateOptions with no payload after storing, so listeners read the
        /// thickness from the service.
        /// </summary>
        public double HeartRateTraceThickness
        {
            get => _settingService.HeartRateTraceThickness;

            set
            {
                _settingService.HeartRateTraceThickness = value;
                EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs
                {
                    EventType = InterComponentEventType.UpdateHeartRateOptions
                });
            }
        }

        /// <summary>
        /// Same pattern as HeartRateTraceThickness, but with UpdateCombinedSpectrumOptions.
        /// </summary>
        public double CombinedSpectrumTraceThickness
        {
            get => _settingService.CombinedSpectrumTraceThickness;

            set
            {
                _settingService.CombinedSpectrumTraceThickness = value;
                EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs
                {
                    EventType = InterComponentEventType.UpdateCombinedSpectrumOptions
                });
            }
        }
        #endregion

        /// <summary>
        /// Everything is resolved through ContainerLocator.Current, so the container must be set up
        /// before this view model is created. _buildMarkerColorSettings runs last, and only creates
        /// delegates without reading any colour.
        /// </summary>
        public OptionsViewModel()
        {
            _settingService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            var licenseService = ContainerLocator.Current.Resolve<ILicenseService>();
            var messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();
            var eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();
            var appSrv = ContainerLocator.Current.Resolve<IAppService>();

            ResetCommand = new DelegateCommand(ResetCommandHandler);
            OpenTemporaryRecordingsCommand = new DelegateCommand(OpenTemporaryRecordings);
            DeleteTemporaryRecordingsCommand = new DelegateCommand(DeleteTemporaryRecordings);
            ShowTemporaryRecordingsHelpInformationCommand = new DelegateCommand(ShowTemporaryRecordingsHelpInformation);

            // From here on, any change the service reports, whatever its origin, re-raises every
            // listed property and rebuilds the marker rows.
            _settingService.CommonSettingsChangedEvent += _settingService_CommonSettingsChangedEventHandler;
            LicenseVM = new LicenseOptionsViewModel(licenseService, messageBoxService, eventAggregator, appSrv);

            _buildMarkerColorSettings();
        }

        private void _settingService_CommonSettingsChangedEventHandler(object sender, EventArgs e)
        {
            _raisePropertyChanges();
        }

        private void ShowTemporaryRecordingsHelpInformation()
        {
            // Fixed help text shown in an information box; it reads nothing from settings or the
            // folder.
            const string message =
                "If your recording was interrupted for some reason, you can recover your temporary recording from the temporary recordings folder.\n" +
                "The recording is temporarily stored as an xdf file in this folder.\n" +
                "Go to the latest dated folder and open the xdf file with NF EEG. Then you can save it as an nfx file.";

            MessageBoxService.ShowInformation(message, caption: "Temporary Recordings Help Information");
        }

        /// <summary>
        /// Three outcomes: a missing folder, then an empty folder, each get an information box;
        /// only a folder with content is opened. The existence check comes first because an
        /// emptiness check on a missing folder has nothing to inspect.
        /// </summary>
        private void OpenTemporaryRecordings()
        {
            if (!Directory.Exists(EEGAppResourcesController.AppTempFolder))
            {
                MessageBoxService.ShowInformation("No Temporary Recordings found.", "Temporary Recordings folder not found.");
            }
            else if (FileSystemHelper.IsDirectoryEmpty(EEGAppResourcesController.AppTempFolder))
            {
                MessageBoxService.ShowInformation("No Temporary Recordings found.", "Temporary Recordings folder is empty.");
            }
            else
            {
                // Starts the shell with the folder path as its argument, which opens that folder
                // in a window.
                Process.Start("Explorer.exe", EEGAppResourcesController.AppTempFolder);
            }
        }

        private void DeleteTemporaryRecordings()
        {
            CustomDialogResults answer = MessageBoxService.ShowYesNo("Are you sure you want to delete temporary files?", 
                "Are you sure?", CustomDialogIcons.Warning);
            // Only an explicit No cancels; any other result of the dialog goes on to delete.
            if (answer == CustomDialogResults.No) { return; }

            try
            {
                // The success message and the size refresh run only if ClearTemp returns normally.
                // On an exception, only the error box with the exception message is shown and the
                // displayed size stays as it was.
                EEGDataController.ClearTemp();
                MessageBoxService.ShowInformation("Temporary Files deleted.", "Success.");
                RaisePropertyChanged(nameof(TemporaryRecordingsCacheSize));
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowError("Deleting Temporary Files failed: " + ex.Message, "Failed.");
            }
        }

        /// <summary>
        /// Resets the service's settings and the license options first, then re-raises
        /// notifications, so that the view reads the reset values rather than the old ones.
        /// </summary>
        private void ResetCommandHandler()
        {
            _settingService.ResetEEGSettings();
            LicenseVM.Reset();
            _raisePropertyChanges();
        }

        /// <summary>
        /// Lists each plain pass-through property by name, and marker colours are refreshed by
        /// rebuilding the rows. A new service-backed property must be added here, or resets and
        /// external changes will not reach the view. TemporaryRecordingsCacheSize is not raised
        /// here.
        /// </summary>
        private void _raisePropertyChanges()
        {
            RaisePropertyChanged(nameof(IsEnableAutoHardwareDetection));

            RaisePropertyChanged(nameof(EEGCenter));
            RaisePropertyChanged(nameof(HeartRateCenter));
            RaisePropertyChanged(nameof(HeartRateDivision));
            RaisePropertyChanged(nameof(PatientAskSaving));
            RaisePropertyChanged(nameof(RequirePatientAndRecordingInformation));

            RaisePropertyChanged(nameof(CombinedSpectrumTraceThickness));
            RaisePropertyChanged(nameof(FillStackedSpectrums));
            RaisePropertyChanged(nameof(HeartRateTraceThickness));
            _buildMarkerColorSettings();
        }

        /// <summary>
        /// Re-announces the cache size, which can change outside this page, before handing over to
        /// the base invalidation.
        /// </summary>
        public override void InvalidatePage()
        {
            RaisePropertyChanged(nameof(TemporaryRecordingsCacheSize));
            base.InvalidatePage();
        }

    }
}
