/*
 * Shows head maps computed from a recorded file once power analysis finishes. Maps are redrawn
 * when PowerAnalysisResultReadyEvent fires or a map type is picked. The model is rebuilt on
 * filtering, montage or recording-mode changes, and the style is updated on chart style events.
 * Z-score maps are not drawn when the view manager reports them unavailable. A ReportCharts
 * message walks every map type, and optionally z-score, saving each active map's image into a
 * report folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;
using Nordenix.Arction.Control.Models.HeadMaps;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Interfaces;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.EEGProcessing;
using MelroTor.WPF.Helpers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.HeadMaps;
using Prism.Ioc;
using Syncfusion.Data.Extensions;

namespace MelroTor.WPF.ViewModels.HeadMaps {
    public class HeadMapsFileViewModel : HeadMapsBaseViewModel<HeadMapsFileViewManager>, IChartStyleViewModel {
        private readonly ICommonSettingsService _commonSettingsService;

        public override string Header {
            get { return "Head Map (File)"; }
        }

        public HeadMapsFileViewModel() {
            _commonSettingsService = Prism.Ioc.ContainerLocator.Current.Resolve<ICommonSettingsService>();
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Subscribe(_onAnalysisReady);
            // The selected chart style schema is applied at construction, before any
            // ChartStyleUpdated event arrives.
            UpdateChartStyle(ViewManager.GetChartStyle().GetSelectedSchema().ChartProperty);
        }

        private async void _onAnalysisReady() {
            // Three gates are checked: component availability, head map support for the montage's
            // output view and type, and z-score availability. The message is refreshed before the
            // last gate, so an unavailable z-score is still shown.
            if (!IsComponentAvailable) return;
            if (!MontageHelper.IsAvailableHeadMap(ViewManager.MontageOptions.OutputSetting.OutputView, ViewManager.MontageOptions.MontageType)) return;
            var availability = true;
            if (SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore)
            {
                string errorMessage;
                availability = ViewManager.GetZScoreAvailabilityForSelectedParameters(out errorMessage);
            }

            UpdateAvailabilityMessage();

            if (!availability) return;
            // ReDraw runs on a task from Task.Factory.StartNew, off the calling thread.
            await Task.Factory.StartNew(ReDraw);
        }

        protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs) {
            switch (eventArgs.EventType) {
                case CommonInterComponentEventType.FilteringAndMontageOptionsChanged:
                    CreateHeadMapModel();
                    UpdateAvailabilityMessage();
                    break;

                case CommonInterComponentEventType.ChartStyleUpdated:
                    var chartStyle = (ChartStyleDto) eventArgs.Data;
                    UpdateChartStyle(chartStyle);
                    break;
            }
        }

        protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            // Base handling runs first; this class then rebuilds on mode changes and resets on
            // ResetCharts.
            base.OnInterComponentEvent(eventArgs);

            switch (eventArgs.EventType)
            {
                case InterComponentEventType.RecordingModeChanged:
                    CreateHeadMapModel();
                    UpdateAvailabilityMessage();
                    break;
                case InterComponentEventType.ResetCharts:
                    Reset();
                    break;
            }
        }

        protected override void Consume(ViewModelMessage msg) {
            // msg.Code is cast to the private Messages enum, and any code other than ReportCharts
            // is ignored.
            var messageType = (Messages)msg.Code;
            switch (messageType) {
                case Messages.ReportCharts:
                    ReportCharts();
                    break;
            }
        }

        private void ReDraw()
        {
            var isZScore = SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore;
            var patientInformation = ViewManager.GetPatientInformation();
            // The final argument compares the patient's gender text with the name of
            // GenderType.Male, so any other text counts as not male.
            var multiHeadMapData = ViewManager.GetHeadMaps(HeadMapExtension.GetHeadMapType(SelectedHeadMapSelection), isZScore, true, _commonSettingsService.UseGenderAwareZScores,
                patientInformation.Gender == Zalbezo.Common.DataTypes.Enums.GenderType.Male.ToString());
            SetHeadMaps(multiHeadMapData, isZScore);
            // Published after SetHeadMaps, so listeners see the finished maps.
            EEGPrismHelper.PublishInterComponentEvent(EventAggregator, InterComponentEventType.HeadMapRedrawComplete);
        }

        public override void OnSelectHeadMapType(object obj = null) {
            base.OnSelectHeadMapType(obj);
            // Nothing is drawn until the spectrum is computed; unlike _onAnalysisReady, this
            // redraw runs on the caller's thread.
            if (!ViewManager.IsSpectrumComputed) return;
            var availability = true;
            if (SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore)
            {
                string errorMessage;
                availability = ViewManager.GetZScoreAvailabilityForSelectedParameters(out errorMessage);
            }
            if (!availability) return;
            ReDraw();
        }

        private void ReportCharts() {
            //Start graphic rendering before save option is performed.
            OnSelectHeadMapType();

            // Z-score images are added only when the setting asks for them and z-score is
            // available for the current parameters.
            var reportZScore = Prism.Ioc.ContainerLocator.Current.Resolve<ICommonSettingsService>().IsIncludeZScoreReport && ViewManager.GetZScoreAvailabilityForSelectedParameters(out _);

            var isLoaded = false;

            //Wait all maps get ready
            do {
                // Polls every 100 ms on this thread until each active map has its data and image
                // ready; inactive maps are skipped.
                Thread.Sleep(100);
                var isLoading = false;
                foreach (var headMap in HeadMaps) {
                    if (!headMap.IsActive) continue;
                    if (!headMap.DataLoaded) {
                        isLoading = true;
                        break;
                    }
                    if (!headMap.IsReadyImageData()) {
                        isLoading = true;
                        break;
                    }
                }
                if (!isLoading) isLoaded = true;
            } while (!isLoaded);

            // Absolute is always included; with z-score, each map type is drawn twice, so three
            // types would give six rounds.
            var headMapSubTypes = new List<CustomHeadMapSubType> { CustomHeadMapSubType.Absolute };
            if (reportZScore) headMapSubTypes.Add(CustomHeadMapSubType.ZScore);

            // Every enum value is visited, and each selection change redraws and waits for the
            // active maps to be ready before the images are saved.
            foreach (CustomHeadMapType type in Enum.GetValues(typeof(CustomHeadMapType)).Cast<CustomHeadMapType>())
            {
                foreach (var headMapSubType in headMapSubTypes) {
                    //Change head map type...
                    SelectedHeadMapSelection = type;
                    RaisePropertyChanged(nameof(SelectedHeadMapSelection));
                    SelectedHeadMapSubSelection = headMapSubType;
                    RaisePropertyChanged(nameof(SelectedHeadMapSubSelection));
                    // Redraws synchronously for the new selection, then waits for the active maps
                    // just as the first wait did.
                    OnSelectHeadMapType();
                    do {
                        Thread.Sleep(100);
                    } while (HeadMaps.Any(h => h.IsActive && (!h.DataLoaded || !h.IsReadyImageData())));
                    HeadMaps.Where(x => x.IsActive).ForEach(x => {
                        //Prepare file name...
                        var postFix = SelectedHeadMapSelection.ToString().Contains("Hz") ? "AbsolutePower1Hz" : SelectedHeadMapSelection.ToString();
                        if (SelectedHeadMapSubSelection == CustomHeadMapSubType.ZScore)
                        {
                            postFix += "ZScore";
                        }
                        var fileDir = Path.Combine(PathConst.ReportDirPath, postFix);
                        if (!Directory.Exists(fileDir)) Directory.CreateDirectory(fileDir);

                        // The file name comes from the map's title through
                        // PowerRatioLabel2FileName. Saving goes through the application
                        // dispatcher, which blocks here until the UI thread has written the image.
                        var fileName = Path.Combine(fileDir, NordenixPowerBasedSpectralVariableCalculator.PowerRatioLabel2FileName(x.GetTitle()));

                        //Save...
                        Application.Current.Dispatcher.Invoke(() => { x.SaveImage(fileName); });
                    });
                }
            }

            // Wait background processes...
            while (!HeadMaps.Any() || !HeadMaps.All(x => x.IsLoaded)) {
                // An empty map list does not count as finished; at least one map must exist and
                // all must report IsLoaded.
                Thread.Sleep(100);
            }
        }

        public override void Dispose() {
            // Unsubscribing before base.Dispose keeps analysis-ready callbacks from reaching a
            // disposed component.
            EventAggregator.GetEvent<PowerAnalysisResultReadyEvent>().Unsubscribe(_onAnalysisReady);
            base.Dispose();
        }

        /// <summary>
        /// Codes read from ViewModelMessage.Code in Consume.
        /// </summary>
        private enum Messages {
            ReportCharts,
        }
    }
}
