/*
 * Keeps a toolbar's marker list in step with the recording's markers and annotations, and turns
 * user actions on it into document changes and inter-component events. Markers are rebuilt from
 * ViewManager data by _getMarkers and pushed into MarkersViewModel, whose selection and view-mode
 * events are relayed back out through the event aggregator. Commands clear all or one marker's
 * data, or export the recording to a temporary file, run automatic clean-interval detection on it
 * and apply the result. Availability of these commands depends on recording mode, selection,
 * licence cut-off and runtime presence, and is re-evaluated when recording mode changes or a
 * document opens.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Zalbezo.Common.DataTypes.Enums;
using NordeNix.Common.ML2Wrapper;
using Nordenix.Arction.Control;
using Nordenix.Arction.Control.Markers;
using Nordenix.Arction.Control.Models.Dtos.Markers;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.Models;
using Zalbezo.Common.Matlab;
using Nordenix.CoreUtils.NFFile;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.ViewModels.Base;
using Newtonsoft.Json;
using Prism.Commands;

#endregion

namespace MelroTor.WPF.ViewModels.ToolbarTrays;

public class MarkersToolbarViewModel : MelroTorViewComponent<DashboardViewManager>
{
    #region Constants

    /// <summary>
    /// Codes understood by Consume; the enum value is cast to int and compared with the message
    /// code.
    /// </summary>
    private enum InternalMessages
    {
        ShowOnlyCleanData
    }

    #endregion

    #region Fields

    private readonly IBusyIndicatorService _busyIndicatorService;

    #endregion

    #region Constructor

    /// <summary>
    /// Handlers are attached before the initial _setMarkers call, and the auto-select state is
    /// computed once here and again on recording-mode changes and document opens.
    /// </summary>
    public MarkersToolbarViewModel(IBusyIndicatorService busyIndicatorService)
    {
        _busyIndicatorService = busyIndicatorService;
        MarkersViewModel = new MarkersViewModel(_isRecording, ViewManager.SamplingRate);

        MarkersViewModel.SelectMarkerEvent += SelectMarkerEventHandler;
        MarkersViewModel.MarkerViewModeEvent += MarkerViewModeEventHandler;
        MarkersViewModel.ShowOnlySelectedMarkers += ShowOnlySelectedMarkersEventHandler;

        ClearAllMarkerDataCommand = new DelegateCommand(_clearAllMarkerData);
        ClearSelectedMarkerDataCommand = new DelegateCommand(_clearSelectedMarkerData);
        AutoSelectCleanIntervalsCommand = new DelegateCommand(async () => await _autoSelectCleanIntervals());

        _setMarkers(true);
        _updateAutoSelectCleanIntervalsState();
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Read live from ViewManager on every access, so the Can* properties below change without
    /// being set and need explicit change notifications.
    /// </summary>
    private bool _isRecording => ViewManager.IsRecordingMode;

    #endregion

    #region Public Properties

    public MarkersViewModel MarkersViewModel { get; set; }
    public DelegateCommand ClearAllMarkerDataCommand { get; }
    public DelegateCommand ClearSelectedMarkerDataCommand { get; }
    public DelegateCommand AutoSelectCleanIntervalsCommand { get; }
    public bool HasAnySelectedMarker { get; set; }
    public bool CanClearAllMarkerData => !_isRecording;
    /// <summary>
    /// Derived and not stored, so every place that changes HasAnySelectedMarker or recording mode
    /// also raises a change for this name.
    /// </summary>
    public bool CanClearSelectedMarkerData => !_isRecording && HasAnySelectedMarker;
    public bool CanAutoSelectCleanIntervals { get; set; }
    public string AutoSelectCleanIntervalsTooltip { get; set; }

    #endregion

    #region Private Methods

    /// <summary>
    /// Rebuilds the list and announces UpdatedMarkers; the handler for that event calls
    /// _setMarkers, which does not publish, so the announcement does not repeat itself.
    /// </summary>
    private void _updateMarkers()
    {
        var markers = _getMarkers();
        MarkersViewModel.UpdateMarkerList(markers);
        EventAggregator.GetEvent<InterComponentEvent>()
            .Publish(new InterComponentEventArgs { EventType = InterComponentEventType.UpdatedMarkers });
    }

    /// <summary>
    /// Builds one MarkerModel per defined marker from the current annotations, matched by name. For
    /// an interval marker with annotations spanning samples 0–500 and 1000–1250 at 250 samples per
    /// second, the sum is (500 + 250) / 250 = 3 seconds before formatting; event markers get a null
    /// sum. The double cast keeps the division fractional.
    /// </summary>
    private List<MarkerModel> _getMarkers(bool setDefauls = false)
    {
        var allMarkers = ViewManager.GetMarkers();
        var annotations = ViewManager.GetAnnotations();

        var markers = allMarkers.Select(x => new MarkerModel(ViewManager.SamplingRate)
        {
            Count = annotations.Count(y => y.Name == x.Name),
            SumOfRecording = x.MarkerType == MarkerType.Interval
                ? FormatHelper.SecondsToElapsedFormat(
                    annotations
                        .Where(y => y.Name == x.Name)
                        .Sum(y => (y.End - y.Start) / (double)ViewManager.SamplingRate))
                : null,
            Color = x.Color,
            IsRecordingMode = _isRecording,
            MarkerType = x.MarkerType,
            Name = x.Name
        }).ToList();

        return markers;
    }

    /// <summary>
    /// Unlike _updateMarkers, this passes the flag through to SetMarkers and publishes nothing.
    /// </summary>
    private void _setMarkers(bool setDefauls = false)
    {
        var markers = _getMarkers(setDefauls);
        MarkersViewModel.SetMarkers(markers, setDefauls);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Turning the filter off restores all channel data and forwards the model unchanged. Turning
    /// it on asks ViewManager to reduce the view to the selected markers, and that call fills the
    /// boundary list. When boundaries come back, the model's SelectedMarkers are replaced with
    /// merged, view-ordered segments before publishing.
    /// </summary>
    protected void ShowOnlySelectedMarkersEventHandler(object sender,
        ShowOnlySelectedMarkersModel dataModel)
    {
        var boundaryIndices = new List<MarkerBoundaryIndiceModel>();

        void publishEvent(ShowOnlySelectedMarkersModel dataModel)
        {
            EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs
            {
                EventType = InterComponentEventType.ShowOnlySelectedMarkers,
                Data = dataModel
            });
        }

        if (!dataModel.ShowOnlySelected)
        {
            ViewManager.ShowAllChannelData();
            publishEvent(dataModel);
            NordenixLogHelper.AddUserAction("Show all data.");

            return;
        }

        NordenixLogHelper.AddUserAction("Show only selected markers.");

        ViewManager.ShowOnlySelectedMarkers(dataModel.SelectedMarkers,
            out boundaryIndices);

        var annotations = ViewManager.GetAnnotations();

        if (boundaryIndices.Any())
        {
            // Keeps interval annotations, plus event annotations whose label index is one of the
            // returned boundaries, then only those whose name belongs to a selected marker that is
            // also view-selected.
            var showingAnnotations = annotations
                .OrderBy(annotation => annotation.Start)
                .Where(annotation => annotation.MarkerType == MarkerType.Interval ||
                                     boundaryIndices.Any(bi => bi.LabelIndex == annotation.LabelIndex))
                .Where(annotation => dataModel.SelectedMarkers.Any(sm =>
                    sm.IsViewSelected && annotation.Name == sm.Name)).ToList();

            var showingMarkers = new List<MarkerModel>();

            // A JSON round trip gives independent copies, so the working list can be trimmed and
            // extended while showingAnnotations is iterated untouched.
            var tempShowingAnnotations =
                JsonConvert.DeserializeObject<List<AnnotationDto>>(
                    JsonConvert.SerializeObject(showingAnnotations));

            // A leading zero boundary makes the first segment start at index 0, so boundaries
            // [500, 900] become [0, 500, 900].
            boundaryIndices.Insert(0, new MarkerBoundaryIndiceModel(0));

            // Each shown annotation seeds a window; every non-event copy that overlaps it is
            // collected, and the window moves to that copy's range, so chains of overlaps are
            // followed. With A at 100–300 and B at 250–400, A's window picks up A and then B. The
            // result is one interval "A | B" spanning 100–400.
            showingAnnotations.ToList().ForEach(annotation =>
            {
                var sameItems = new List<AnnotationDto>();
                var tempStart = annotation.Start;
                var tempEnd = annotation.End;

                foreach (var tempAnnotation in tempShowingAnnotations)
                    if (tempAnnotation.MarkerType != MarkerType.Event)
                        if ((tempAnnotation.Start <= tempEnd && tempAnnotation.End >= tempEnd) || //startAfter
                            (tempAnnotation.Start <= tempStart && tempAnnotation.End >= tempEnd) || //containsToEnd
                            (tempAnnotation.Start <= tempStart && tempAnnotation.End >= tempStart) || //startBefore
                            (tempAnnotation.Start >= tempStart && tempAnnotation.End <= tempEnd)) //intersect
                        {
                            tempStart = tempAnnotation.Start;
                            tempEnd = tempAnnotation.End;
                            sameItems.Add(tempAnnotation);
                        }

                // Nothing overlapped, which happens when earlier merges already consumed this
                // annotation's copies; the working list is left as is.
                if (!sameItems.Any())
                    return;

                var nameStr = string.Join(" | ", sameItems.Select(x => x.Name));

                // A single match keeps its colour; a merged group is shown in white and always
                // becomes an interval, even if it came from one annotation.
                var sameItem = new AnnotationDto
                {
                    Color = sameItems.Count == 1
                        ? sameItems.First().Color
                        : System.Windows.Media.Colors.White.ToString(),
                    Name = nameStr,
                    End = sameItems.Select(x => x.End).Max(),
                    Start = sameItems.Select(x => x.Start).Min(),
                    MarkerType = MarkerType.Interval
                };

                // Matched copies are identified by start, end and name because they are separate
                // objects from the merged item that replaces them.
                tempShowingAnnotations.RemoveAll(x =>
                    sameItems.Any(y => y.Start == x.Start && y.End == x.End && y.Name == x.Name));
                tempShowingAnnotations.Add(sameItem);
            });

            // Ordering by end lines the merged items up with the boundary list, so the n-th item
            // takes the n-th segment.
            tempShowingAnnotations =
                tempShowingAnnotations.OrderBy(x => x.End).ToList();

            // Item n spans boundaryIndices[n] to boundaryIndices[n + 1]; the last spans to total
            // length times sampling rate. With boundaries [0, 500, 900], three items get 0–500,
            // 500–900 and 900 to the end.
            foreach (var annotation in tempShowingAnnotations)
            {
                var index = tempShowingAnnotations.IndexOf(annotation);
                var start = boundaryIndices[index].BoundaryIndice;
                var end = boundaryIndices.Count > index + 1
                    ? boundaryIndices[index + 1].BoundaryIndice
                    : ViewManager.GetTotalLength() * ViewManager.SamplingRate;

                showingMarkers.Add(new MarkerModel(ViewManager.SamplingRate)
                {
                    Name = annotation.Name,
                    Color = annotation.Color,
                    MarkerType = annotation.MarkerType,
                    BoundaryIndices = new List<KeyValuePair<int, int>>
                        { new(start, end) }
                });
            }


            dataModel.SelectedMarkers = showingMarkers;
        }


        publishEvent(dataModel);
    }

    /// <summary>
    /// Forwards view-mode changes from the marker list unchanged as a ShowMarkers event.
    /// </summary>
    protected void MarkerViewModeEventHandler(object sender, ShowOnlySelectedMarkersModel dataModel)
    {
        EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs
        {
            EventType = InterComponentEventType.ShowMarkers, Data = dataModel
        });
    }

    /// <summary>
    /// Publishes the selection, then recomputes HasAnySelectedMarker from the whole list, because a
    /// selection event may also clear a selection.
    /// </summary>
    protected void SelectMarkerEventHandler(object sender, MarkerModel model)
    {
        NordenixLogHelper.AddUserAction("Marker Selected. " + model.Id);

        EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs
        {
            EventType = InterComponentEventType.SelectMarker,
            Data = model
        });

        HasAnySelectedMarker = MarkersViewModel.Markers.Any(x => x.IsSelected);
        RaisePropertyChanged(nameof(HasAnySelectedMarker));
        RaisePropertyChanged(nameof(CanClearSelectedMarkerData));
    }

    #endregion

    #region Private Methods - Marker Data

    /// <summary>
    /// Also guarded here because commands can run without the UI checking the Can* property;
    /// nothing changes unless the user confirms.
    /// </summary>
    private void _clearAllMarkerData()
    {
        if (!CanClearAllMarkerData)
            return;

        var dialogResult = MessageBoxService.ShowOkCancel(
            "This will permanently clear all marker data from this document, except boundary markers.\nContinue?",
            "Clear All Marker Data", CustomDialogIcons.Warning);

        if (dialogResult != CustomDialogResults.OK) return;

        NordenixLogHelper.AddUserAction("Cleared all marker data.");
        ViewManager.ClearAllMarkerData();
        _updateMarkers();
    }

    /// <summary>
    /// Only the first selected marker is cleared; with no selection the method returns before any
    /// dialog.
    /// </summary>
    private void _clearSelectedMarkerData()
    {
        if (!CanClearSelectedMarkerData)
            return;

        var selectedMarker = MarkersViewModel.Markers.FirstOrDefault(x => x.IsSelected);

        if (selectedMarker == null)
            return;

        var dialogResult = MessageBoxService.ShowOkCancel(
            $"This will permanently clear all data for the '{selectedMarker.Name}' marker.\nContinue?",
            "Clear Selected Marker Data", CustomDialogIcons.Warning);

        if (dialogResult != CustomDialogResults.OK) return;

        NordenixLogHelper.AddUserAction("Cleared marker data for: " + selectedMarker.Name);
        ViewManager.ClearMarkerData(selectedMarker.Name);
        _updateMarkers();
    }

    /// <summary>
    /// The recording is exported to a uniquely named temporary file, passed to the detection
    /// library, and the returned intervals are applied and the list refreshed. The early return on
    /// export failure still runs the finally block, so the indicator is released and the temporary
    /// file removed on every path.
    /// </summary>
    private async Task _autoSelectCleanIntervals()
    {
        if (!CanAutoSelectCleanIntervals)
            return;

        var dialogResult = MessageBoxService.ShowOkCancel(
            "This will replace any existing 'Clean' marker data with the clean intervals automatically detected.\n" +
            "DISCLAIMER: After the auto-detection, visually inspect the data and validate the selections, make changes if required.\n" +
            "Continue?",
            "Auto Select Clean Intervals", CustomDialogIcons.Warning);

        if (dialogResult != CustomDialogResults.OK) return;

        NordenixLogHelper.AddUserAction("Auto Select Clean Intervals started.");

        var busyIndicator = _busyIndicatorService.InitBusyIndicator();
        _busyIndicatorService.SetBusy(busyIndicator, "Auto Select Clean Intervals", "Detecting...", false);

        // A new GUID in the name keeps concurrent or repeated runs from sharing a file.
        var tempXdfPath = Path.Combine(Path.GetTempPath(), $"NFCleanIntervals_{Guid.NewGuid():N}.xdf");

        try
        {
            var exportResult = ViewManager.RawExportToXDF(new NFXExportSettings
            {
                FilePath = tempXdfPath,
                IndexMin = -1,
                IndexMax = -1
            });

            if (!exportResult.IsSuccessful)
            {
                MessageBoxService.ShowError(
                    "Unable to export the recording for clean interval detection." + Environment.NewLine +
                    exportResult.Exception?.Message, "Auto Select Clean Intervals");
                return;
            }

            _busyIndicatorService.SetBusyProgress(busyIndicator, 25, "Running Matlab clean interval detection...");

            var lib = await NordenixMatlabService.GetLib();
            var intervals = await lib.CalcCleanIntervals(tempXdfPath);

            _busyIndicatorService.SetBusyProgress(busyIndicator, 90, "Applying detected intervals...");

            ViewManager.ApplyAutoDetectedCleanIntervals(intervals);
            _updateMarkers();

            NordenixLogHelper.AddUserAction(
                $"Auto Select Clean Intervals complete. {intervals.GetLength(0)} interval(s) detected.");
        }
        catch (InvalidProgramException)
        {
            MessageBoxService.ShowError("Matlab Runtime not found.", "Auto Select Clean Intervals");
        }
        catch (Exception exception)
        {
            await NordenixLogHelper.LogForDiagnosticsAsync(exception, "Auto Select Clean Intervals Error");
            MessageBoxService.ShowError(exception.Message, "Auto Select Clean Intervals");
        }
        finally
        {
            _busyIndicatorService.SetFree(busyIndicator);

            // Errors while deleting the temporary file are ignored so cleanup never replaces the
            // outcome already reported.
            try
            {
                if (File.Exists(tempXdfPath))
                    File.Delete(tempXdfPath);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// The command is enabled only when the licence cut-off check passes, a runtime is found and no
    /// recording is running. The tooltip reports the cut-off failure first, then a missing runtime,
    /// otherwise just the command name; recording mode affects only enablement, not the tooltip.
    /// </summary>
    private void _updateAutoSelectCleanIntervalsState()
    {
        var matlabRuntimeAvailable = MatlabRuntimeDetector.FindRuntime2026A() != null;
        var cutOffOk = CutOffDateHelper.CheckAutoSelectCleanCutOffDate();

        CanAutoSelectCleanIntervals = cutOffOk && matlabRuntimeAvailable && !_isRecording;

        AutoSelectCleanIntervalsTooltip = !cutOffOk
            ? $"Auto Select Clean Intervals is available for licenses expiring after {CutOffDateHelper.AutoSelectCleanCutOffDate:d}."
            : matlabRuntimeAvailable
                ? "Auto Select Clean Intervals"
                : "Auto Select Clean Intervals requires Matlab Runtime R2026a (26.1) 64-bit.\n" +
                  "Please install it from https://www.mathworks.com/products/compiler/matlab-runtime.html and restart your computer.";

        RaisePropertyChanged(nameof(CanAutoSelectCleanIntervals));
        RaisePropertyChanged(nameof(AutoSelectCleanIntervalsTooltip));
    }

    #endregion

    #region Inherited Methods

    /// <summary>
    /// Only ShowOnlyCleanData is handled, with a bool payload; any other code throws.
    /// </summary>
    protected override void Consume(NordenixViewModelBase.ViewModelMessage msg)
    {
        switch (msg.Code)
        {
            case (int)InternalMessages.ShowOnlyCleanData:
                MarkersViewModel.SetOnlyCleanData((bool)msg.Data);
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Checks run in sequence with no early exit, so DocumentOpened resets the selected-only flag
    /// here and also clears selection state further down.
    /// </summary>
    protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
    {
        if (eventArgs.EventType == InterComponentEventType.ToggleCleanDataOnly)
        {
            // Flips the current value each time the toggle arrives.
            var value = !MarkersViewModel.ShowOnlySelectedMarker;
            MarkersViewModel.SetOnlyCleanData(value);
        }

        if (eventArgs.EventType == InterComponentEventType.DocumentOpenedRequest)
            MarkersViewModel.ShowOnlySelectedMarker = false;

        if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
            MarkersViewModel.ShowOnlySelectedMarker = false;

        if (eventArgs.EventType == InterComponentEventType.UpdatedMarkers)
        {
            MarkersViewModel.SetSamplingRate(ViewManager.SamplingRate);
            _setMarkers();
        }

        if (eventArgs.EventType == InterComponentEventType.AddedMarker) _updateMarkers();

        if (eventArgs.EventType == InterComponentEventType.RemovedMarker) _updateMarkers();

        // Selections arriving from other components are mirrored into the list, then the derived
        // Can* state is re-announced.
        if (eventArgs.EventType == InterComponentEventType.SelectMarker &&
            eventArgs.Data is MarkerModel model)
        {
            MarkersViewModel.MarkSelected(model);
            HasAnySelectedMarker = MarkersViewModel.Markers.Any(x => x.IsSelected);
            RaisePropertyChanged(nameof(HasAnySelectedMarker));
            RaisePropertyChanged(nameof(CanClearSelectedMarkerData));
        }

        // The recording-mode change alters every Can* value, the marker models' IsRecordingMode
        // and the sampling rate, so all are refreshed and the list is rebuilt with the defaults
        // flag set.
        if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
        {
            MarkersViewModel.UpdateRecordingMode(_isRecording);
            MarkersViewModel.SetSamplingRate(ViewManager.SamplingRate);
            _setMarkers(true);
            _updateAutoSelectCleanIntervalsState();
            RaisePropertyChanged(nameof(CanClearAllMarkerData));
            RaisePropertyChanged(nameof(CanClearSelectedMarkerData));
        }

        if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
        {
            HasAnySelectedMarker = false;
            RaisePropertyChanged(nameof(HasAnySelectedMarker));
            RaisePropertyChanged(nameof(CanClearSelectedMarkerData));
            _updateAutoSelectCleanIntervalsState();
        }

        base.OnInterComponentEvent(eventArgs);
    }

    protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
    {
        switch (eventArgs.EventType)
        {
        }

        base.OnCommonInterComponentEvent(eventArgs);
    }

    /// <summary>
    /// Detaching the three handlers stops MarkersViewModel from holding and calling into this
    /// instance after disposal.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        MarkersViewModel.SelectMarkerEvent -= SelectMarkerEventHandler;
        MarkersViewModel.MarkerViewModeEvent -= MarkerViewModeEventHandler;
        MarkersViewModel.ShowOnlySelectedMarkers -= ShowOnlySelectedMarkersEventHandler;
    }

    #endregion
}
