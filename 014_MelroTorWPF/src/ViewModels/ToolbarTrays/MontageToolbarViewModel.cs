/*
 * Lets the user choose a montage type in a popup, choose which channel views are offered, and pick
 * channels to leave out of an average reference, then sends all of this to the view manager as
 * MontageOptions. Device events, document and recording-mode events and AV side switches call
 * _adjustChannelViewType. That method works out which views are visible and whether an HR channel
 * exists, syncs ChannelViewTypes on the UI dispatcher, and then forces an apply.
 * _applyMontageChanges reads MontageTypeInPopup, ChannelViewType, _hrChannelExist and the
 * excluded-channel list on a background task under _applyLock, re-applies filtering and montage,
 * and publishes a change event. The constructor already reads ViewManager.MontageOptions through
 * SetMontageType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.WPF.Controls.Popups;
using Nordenix.Arction.Control.Controls;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.CoreUtils.Devices;
using MelroTor.Presenter.Interfaces;
using MelroTor.WPF.Interfaces;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.Toolbars;
using MelroTor.WPF.ViewModels.Base;
using Prism.Commands;

namespace MelroTor.WPF.ViewModels.ToolbarTrays;

public class MontageToolbarViewModel : MelroTorViewComponent<FilteringAndMontageToolbarViewManager>
{
    #region private fields

    private IRecordingService _recordingService { get; }

    private IDeviceService _deviceService { get; }

    private IBusyIndicatorService _busyIndicatorService { get; }

    private IEEGAppService _eegAppService { get; }

    /// <summary>
    /// Backing field for ChannelViewType; its value is sent as OutputView on every apply.
    /// </summary>
    private ChannelViewType _channelViewType;

    /// <summary>
    /// Starts empty and is replaced as a whole by each _adjustChannelViewType call, never edited in
    /// place.
    /// </summary>
    private Dictionary<ChannelViewType, bool> _channelViewTypeVisibilities = new();

    /// <summary>
    /// Holds the integer values of the channel-order enum members that are excluded. This same
    /// instance is placed in each MontageOptions, and it is cleared when a document opens or the
    /// recording mode changes.
    /// </summary>
    private List<int> _averageReferenceExcludedChannels = new();

    /// <summary>
    /// Serializes the bodies of the background apply tasks started by _applyMontageChanges.
    /// </summary>
    private readonly object _applyLock = new object();
    
    /// <summary>
    /// Set by _adjustChannelViewType from the current source and sent as IncludeHR; a mismatch with
    /// the applied options alone makes a non-forced apply go ahead.
    /// </summary>
    private bool _hrChannelExist;
    #endregion

    #region public propreties
    public DelegateCommand OnApplyCommand { get; }

    public DelegateCommand PopupOpenedCommand { get; }

    public DelegateCommand PopupClosedCommand { get; }

    public DelegateCommand SelectExcludedChannelsClickCommand { get; }

    /// <summary>
    /// OnInterComponentEvent raises this again on RecordingModeChanged, because the recording-mode
    /// part has no notification of its own here.
    /// </summary>
    public bool IsSelectExcludedChannelsVisible => MontageTypeInPopup == MontageType.AverageReference && !ViewManager.IsRecordingMode;

    public bool IsPlaying => _recordingService.IsPlaying;

    /// <summary>
    /// Raises a change only when the value really differs, which is why _adjustChannelViewType
    /// raises it again itself.
    /// </summary>
    public ChannelViewType ChannelViewType
    {
        get => _channelViewType;
        set
        {
            if (value == _channelViewType)
                return;
            _channelViewType = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Bound list of offered views; after construction it is changed only inside the dispatcher
    /// call in _setChannelViewTypes.
    /// </summary>
    public ObservableCollection<ChannelViewType> ChannelViewTypes { get; set; } 

    /// <summary>
    /// Syncs the bound list with a visibility map, adding shown views and removing hidden ones;
    /// views missing from the map are left as they are. Example: the list is [ViewA, ViewRaw] and
    /// the map is {ViewA:true, ViewAAndB:true, ViewB:false}. ViewAAndB is added, ViewRaw is moved
    /// to the end, and the list becomes [ViewA, ViewAAndB, ViewRaw]. Dispatcher.Invoke blocks until
    /// this is done, so callers on other threads see the updated list afterwards.
    /// </summary>
    private void _setChannelViewTypes(Dictionary<ChannelViewType, bool> channelViewTypeVisibilities)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            var lastChannelViewType = ChannelViewType;
            var isViewAdded = false;
            foreach (var (channelViewType, isVisible) in channelViewTypeVisibilities)
            {
                if (ChannelViewTypes.Contains(channelViewType))
                {
                    if(!isVisible)
                        ChannelViewTypes.Remove(channelViewType);
                }
                else if(isVisible)
                {
                    isViewAdded = true;
                    ChannelViewTypes.Add(channelViewType);
                }
            }

            // When any view was newly added, ViewRaw is removed and re-added so it always stays the
            // last entry in the list.
            if (isViewAdded)
            {
                ChannelViewTypes.Remove(ChannelViewType.ViewRaw);
                ChannelViewTypes.Add(ChannelViewType.ViewRaw);
            }
            
            // The previous selection is kept only if it is still offered; otherwise the view falls
            // back to ViewRaw.
            if (ChannelViewTypes.Contains(lastChannelViewType))
                ChannelViewType = ChannelViewTypes.FirstOrDefault(cwt => cwt == lastChannelViewType);
            else
                ChannelViewType = ChannelViewType.ViewRaw;
            // The app service gets the final list after each sync, just as it does in the
            // constructor.
            _eegAppService.SetChannelViewTypes(ChannelViewTypes.ToList());
        });
    }


    /// <summary>
    /// Plain auto property, so every writer raises the change notification itself.
    /// </summary>
    public bool IsApplyEnabled { get; set; }

    public string MontageTypeInLabel { get; set; }

    private MontageType _montageTypeInPopup;

    /// <summary>
    /// Unlike ChannelViewType, this setter runs its side effects even when the value is unchanged,
    /// so setting it always recomputes IsApplyEnabled and clears ErrorMessage.
    /// </summary>
    public MontageType MontageTypeInPopup
    {
        get => _montageTypeInPopup;
        set
        {
            _montageTypeInPopup = value;
            RaisePropertyChanged();
            OnChangeInPopup();
            RaisePropertyChanged(nameof(IsSelectExcludedChannelsVisible));
        }
    }

    public List<int> OptionalListInMontageType { get; set; }

    public string ErrorMessage { get; set; }

    #endregion

    #region ctor
    /// <summary>
    /// The two device events lead into _adjustChannelViewType. SetMontageType runs before
    /// ChannelViewTypes exists and fills the popup and label from the options already applied.
    /// </summary>
    public MontageToolbarViewModel(IRecordingService recordingService, IDeviceService deviceService, IBusyIndicatorService busyIndicatorService, IEEGAppService eegAppService)
    {
        _recordingService = recordingService;
        _busyIndicatorService = busyIndicatorService;
        _eegAppService = eegAppService;
        _deviceService = deviceService;
        _deviceService.PlaybackOptionsChanged += DeviceService_PlaybackOptionsChanged;
        _deviceService.Q21EEGDeviceAvailabilityEventHandler += DeviceServiceQ21EEGDeviceAvailabilityEventHandler;

        OnApplyCommand = new DelegateCommand(ApplyMontageChanges);

        PopupOpenedCommand = new DelegateCommand(PopupOpened);

        PopupClosedCommand = new DelegateCommand(PopupClosed);

        SelectExcludedChannelsClickCommand = new DelegateCommand(_selectExcludedChannelsClickedCommand);

        OptionalListInMontageType = new List<int>();

        SetMontageType();

        // The starting list is ViewA followed by ViewRaw, which keeps ViewRaw last, as
        // _setChannelViewTypes later enforces.
        ChannelViewTypes = new ObservableCollection<ChannelViewType>
        {
            ChannelViewType.ViewA,
            ChannelViewType.ViewRaw
        };

        _eegAppService.SetChannelViewTypes(ChannelViewTypes.ToList());

        _hrChannelExist = false;
    }

    #endregion

    #region private and protected methods

    private void _selectExcludedChannelsClickedCommand()
    {
        // Both keys are read with the indexer, so this throws until _adjustChannelViewType has
        // stored a visibility map that contains ViewA and ViewAAndB.
        var channelViewA = _channelViewTypeVisibilities[ChannelViewType.ViewA];
        var channelViewB = _channelViewTypeVisibilities[ChannelViewType.ViewAAndB];

        // If neither the ViewA nor the ViewAAndB flag is true, the list stays empty and the dialog
        // shows no channels.
        var list = new List<string>();
        if (channelViewB)
        {
            list = Enum.GetNames(typeof(NordenixChannelOrderViewAB)).ToList();
        }
        else if (channelViewA)
        {
            list = Enum.GetNames(typeof(NordenixChannelOrder)).ToList();
        }

        var viewModel = new EEGChannelSelectionWindowViewModel();

        viewModel.SetItems(list);

        var selectedList = new List<string>();

        // Each stored index is turned into a name from the enum for the current view. Indices that
        // are not defined in that enum are dropped from the preselection but remain stored until
        // the dialog is confirmed.
        foreach (var channel in _averageReferenceExcludedChannels)
        {
            if (channelViewB)
            {
                if (Enum.IsDefined(typeof(NordenixChannelOrderViewAB), channel))
                {
                    var selectedChannel = Enum.GetName(typeof(NordenixChannelOrderViewAB), channel);

                    selectedList.Add(selectedChannel);
                }
            }
            else if (channelViewA)
            {
                if (Enum.IsDefined(typeof(NordenixChannelOrder), channel))
                {
                    var selectedChannel = Enum.GetName(typeof(NordenixChannelOrder), channel);

                    selectedList.Add(selectedChannel);
                }
            }

        }


        viewModel.SelectItems(selectedList);

        var window = new EEGChannelSelectionWindow
        {
            DataContext = viewModel
        };

        window.ShowDialog();

        // Cancelling leaves the excluded list and the applied options as they were.
        if (!viewModel.IsConfirmed)
            return;

        var selectedChannels = viewModel.GetSelectedItems();

        var convertedList = new List<int>();

        if (channelViewB)
        {
            foreach (var selectedChannel in selectedChannels)
            {
                // Names that do not parse as members of the current enum are skipped.
                if (Enum.TryParse<NordenixChannelOrderViewAB>(selectedChannel, out var value))
                {
                    convertedList.Add((int)value);
                }
            }
        }
        else if (channelViewA)
        {
            foreach (var selectedChannel in selectedChannels)
            {
                if (Enum.TryParse<NordenixChannelOrder>(selectedChannel, out var value))
                {
                    convertedList.Add((int)value);
                }
            }
        }

        // Clearing and refilling keeps the same list instance that earlier MontageOptions already
        // point to.
        _averageReferenceExcludedChannels.Clear();
        _averageReferenceExcludedChannels.AddRange(convertedList);

        // Forced, because the montage type and view may be unchanged while the excluded channels
        // differ.
        _applyMontageChanges(true);
    }

    /// <summary>
    /// Both device handlers recompute with defaultAddViewA set to false, so only
    /// RecordingModeChanged passes true.
    /// </summary>
    private void DeviceServiceQ21EEGDeviceAvailabilityEventHandler(object sender, MelroTorDeviceUpdateEventArgs e) => _adjustChannelViewType(false);

    private void DeviceService_PlaybackOptionsChanged(object sender, PlaybackOptionsChangedArgs e) => _adjustChannelViewType(false);

    /// <summary>
    /// Recomputes view visibilities and HR presence, syncs the offered views, and always ends with
    /// a forced apply. Outside recording mode, HR presence comes from ViewManager.HRChannelIndex,
    /// where -1 means none. In recording mode it depends on the selected EEG source.
    /// </summary>
    private void _adjustChannelViewType(bool defaultAddViewA)
    {
        var channelViewTypeVisibilities = ViewManager.GetChannelViewTypeVisibility(defaultAddViewA);

        if (!ViewManager.IsRecordingMode)
        {
            _hrChannelExist = ViewManager.HRChannelIndex >= 0;
        }
        else
        {
            if (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback)
            {
                _hrChannelExist = _deviceService.PlaybackFile.HasHRChannel;
            }
            else if (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource)
            {
                var lslInfo = _deviceService.LSLChannelMapInfo;
                // For an LSL source the map from GetChannelViewTypeVisibility is replaced by the
                // LSL-specific one before the list is synced.
                channelViewTypeVisibilities = ViewManager.GetChannelViewTypeVisibilityLSLSource();
                _hrChannelExist = lslInfo?.HRExists ?? false;
            }
            else
            {
                // Sources other than playback and LSL are treated as having an HR channel.
                _hrChannelExist = true;
            }
        }

        // Captured before _setChannelViewTypes, which may already reset ChannelViewType to ViewRaw.
        var lastChannelViewType = ChannelViewType;

        _setChannelViewTypes(channelViewTypeVisibilities);

        // The dictionary indexer throws if the chosen map lacks either key, so both maps must
        // contain ViewAAndB and ViewA.
        var isViewABAdded = channelViewTypeVisibilities[ChannelViewType.ViewAAndB];
        var isViewAAdded = channelViewTypeVisibilities[ChannelViewType.ViewA];

        // When only the single view is offered, a previous ViewB or ViewAAndB selection is moved to
        // ViewA. This overrides the ViewRaw fallback chosen just above.
        if (!isViewABAdded && isViewAAdded)
        {
            if (lastChannelViewType == ChannelViewType.ViewB ||
                lastChannelViewType == ChannelViewType.ViewAAndB)
            {
                ChannelViewType = ChannelViewType.ViewA;
            }
        }

        // Stored after the sync so the excluded-channels dialog works from the same visibility
        // that is now shown.
        _channelViewTypeVisibilities = channelViewTypeVisibilities;

        //if the EEG type chaged force the montage options to be applied

        _applyMontageChanges(true);
        
        // Raised again outside the dispatcher so the binding picks up the ViewA override, which the
        // setter skips when the value is unchanged.
        RaisePropertyChanged(nameof(ChannelViewType));
    }


    /// <summary>
    /// Apply is enabled only while the popup's type differs from the type that was last applied.
    /// Example: Applied is AverageReference and the popup changes to another type, so Apply becomes
    /// enabled; changing back disables it.
    /// </summary>
    private void OnChangeInPopup()
    {
        var isApplyEnabled = ViewManager.MontageOptions.MontageType != MontageTypeInPopup;
        ErrorMessage = "";
        RaisePropertyChanged(nameof(ErrorMessage));
        IsApplyEnabled = isApplyEnabled;
        RaisePropertyChanged(nameof(IsApplyEnabled));
    }

    private void PopupClosed()
    {
    }

    /// <summary>
    /// Writing the backing field skips the setter, so OnChangeInPopup does not run and
    /// IsApplyEnabled is not recomputed. This also runs on the background apply task.
    /// </summary>
    private void SetMontageType()
    {
        var montageOptions = ViewManager.MontageOptions;
        _montageTypeInPopup = montageOptions.MontageType;
        
        MontageTypeInLabel = MontageTypeInPopup.ToString();
        RaisePropertyChanged(nameof(MontageTypeInPopup));
        RaisePropertyChanged(nameof(MontageTypeInLabel));
    }

    /// <summary>
    /// RecordingModeChanged is handled in two blocks. The first recomputes views only when entering
    /// recording mode; the second clears exclusions and refreshes the button visibility in both
    /// directions. The base handler runs after both.
    /// </summary>
    protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
    {
        if (eventArgs.EventType == InterComponentEventType.UpdateMontageOptions)
        {
            var montageOptions = eventArgs.Data as MontageOptions;
            NordenixLogHelper.AddUserAction("update montage options event received.");

            // Going through the setter re-evaluates IsApplyEnabled before the forced apply clears
            // it.
            MontageTypeInPopup = montageOptions.MontageType;
            ChannelViewType =  montageOptions.OutputSetting.OutputView;

            NordenixLogHelper.AddUserAction("Calling ApplyMontageChanges: " + montageOptions);
            _applyMontageChanges(true);            
        }

        if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
        {
            var recordingMode = (bool)eventArgs.Data;
            if (recordingMode)
            {
                _adjustChannelViewType(recordingMode);
            }
        }

        // Opening a document can apply twice: once inside _adjustChannelViewType, and again if
        // exclusions had to be cleared.
        if (eventArgs.EventType == InterComponentEventType.DocumentOpened)
        {                        
            _adjustChannelViewType(false);
            if (_averageReferenceExcludedChannels.Any())
            {
                _averageReferenceExcludedChannels.Clear();
                _applyMontageChanges(true);
            }
        }

        if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
        {
            if (_averageReferenceExcludedChannels.Any())
            {
                _averageReferenceExcludedChannels.Clear();
                _applyMontageChanges(true);
            }
            RaisePropertyChanged(nameof(IsSelectExcludedChannelsVisible));
        }

        base.OnInterComponentEvent(eventArgs);
    }

    /// <summary>
    /// Switching the AV side changes which views are visible, so the views are recomputed and
    /// re-applied.
    /// </summary>
    protected override void CommonInterComponentEventSubscription(CommonInterComponentEventArgs eventArgs)
    {
        if (eventArgs.EventType == CommonInterComponentEventType.AVSideSwitched)
            _adjustChannelViewType(false);
    }

    /// <summary>
    /// Apply stays disabled until MontageTypeInPopup changes while the popup is open.
    /// </summary>
    private void PopupOpened()
    {
        IsApplyEnabled = false;
        RaisePropertyChanged(nameof(IsApplyEnabled));
        ErrorMessage = "";
        RaisePropertyChanged(nameof(ErrorMessage));
    }

    /// <summary>
    /// Unless forced, this returns without showing a busy indicator when the popup type, the view
    /// and HR presence all match the applied options. Task.Run is not awaited, so the method
    /// returns at once and state is read when the lock is taken, not when the call is made.
    /// </summary>
    private void _applyMontageChanges(bool force)
    {
        if (Equals(MontageTypeInPopup, ViewManager.MontageOptions.MontageType)
            && Equals(ChannelViewType, ViewManager.MontageOptions.OutputSetting.OutputView)
            && Equals(_hrChannelExist, ViewManager.MontageOptions.OutputSetting.IncludeHR)
            && !force)
            return;

        // The outer try block only covers setup. A failure inside Task.Run is logged and shown
        // there, and the indicator is freed in its finally.
        var indicator = _busyIndicatorService.InitBusyIndicator(false, false);
        try
        {
            _busyIndicatorService.SetBusy(indicator, "Updating Filtering and Montage Settings...", null, true);

            Task.Run(async () =>
            {
                try
                {
                    // Applies run one at a time, so one started while another is still running
                    // waits for it instead of applying beside it.
                    lock (_applyLock)
                    {
                        var montageOptions = new MontageOptions
                        {
                            MontageType = MontageTypeInPopup,
                            AverageReferenceExcludedChannels = _averageReferenceExcludedChannels,
                            OutputSetting = new MontageOutputSetting
                            {
                                IncludeHR = _hrChannelExist,
                                OutputView = ChannelViewType
                            }
                        };
                        // Options are set before ReApplyFilteringAndMontageOptions, which works
                        // from the options just stored.
                        ViewManager.SetMontageOptions(montageOptions);

                        _busyIndicatorService.SetBusyProgress(indicator, 35, "Updating Filtering and Montage...");
                        IsApplyEnabled = false;
                        RaisePropertyChanged(nameof(IsApplyEnabled));

                        // Refreshes the label and the popup from the options just set, and raises
                        // their notifications from this background thread.
                        SetMontageType();
                
                        ViewManager.ReApplyFilteringAndMontageOptions();

                        _busyIndicatorService.SetBusyProgress(indicator, 100, "Filtering and Montage Options Applied.");
                        NordenixLogHelper.AddUserAction($"Montage Options Changed. Montage Type: {MontageTypeInPopup}, OutputView: {ChannelViewType}.");
                        // Other components are told about the change only after the re-apply
                        // succeeds.
                        PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.FilteringAndMontageOptionsChanged, null);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "Montage Options Error", false);
                    // Not awaited; the error box is queued on the UI thread while this task
                    // carries on to free the indicator.
                    _ = Application.Current.Dispatcher.InvokeAsync(() =>
                        MessageBoxService.ShowError(ex.Message, "Montage Options Error"));
                }
                finally
                {
                    // Frees the indicator on both success and failure, since the outer catch does
                    // not see errors thrown in the task.
                    _busyIndicatorService.SetFree(indicator, false, true);
                }
            });
        }
        catch (Exception)
        {
            // Only setup failures reach here; the indicator is freed and the exception is
            // rethrown.
            _busyIndicatorService.SetFree(indicator, false, false);
            throw;
        }
    }

    /// <summary>
    /// Apply button path: not forced, so nothing happens when every compared value already matches.
    /// </summary>
    private void ApplyMontageChanges() => _applyMontageChanges(false);
    #endregion    


}
