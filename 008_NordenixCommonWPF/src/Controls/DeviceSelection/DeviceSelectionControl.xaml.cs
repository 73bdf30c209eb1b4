/*
 * A WPF user control where the user picks an EEG source (a playback file, a chain of Nordenix
 * devices or LSL streams) and sets up camera and microphone recording before confirming with OK.
 * The constructor resolves its services from the Prism container and subscribes to the device
 * service's availability events. Those handlers move the radio selection and rebuild the device
 * grids, reaching the UI through Dispatcher.Invoke. Video and audio source refreshes run on
 * thread-pool tasks and marshal the combo box updates back to the dispatcher. Two flags combine
 * into the OK button's enabled state. OK commits the LSL stream choices to the device service,
 * then raises OkClickedEvent and publishes SelectedDeviceChanged through the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Zalbezo.CascadeProcessing.Contracts;
using Zalbezo.CoreUtils.Helpers;
using Nordenix.Common.Scenarios.Helpers;
using Zalbezo.Common.Devices.Nordenix;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.CoreUtils.Devices;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.Events;
using Prism.Events;
using Prism.Ioc;
using Grid=System.Windows.Controls.Grid;
using UserControl=System.Windows.Controls.UserControl;
using System.Threading.Tasks;
using System.ComponentModel;
using Microsoft.Win32;

namespace Nordenix.Common.WPF.Controls.DeviceSelection
{
    /// <summary>
    /// Interaction logic for DeviceSelectionControl.xaml
    /// </summary>
    public partial class DeviceSelectionControl : UserControl
    {
        /// <summary>
        /// Raised with a null sender after OK succeeds. The string is the selected source name, a
        /// space, then the device service's selected device info.
        /// </summary>
        public event EventHandler<string> OkClickedEvent;

        private readonly IDeviceService _deviceService;

        private readonly IVideoRecorderService _videoRecorderService;

        private readonly ICommonSettingsService _settingsService;

        private readonly IEventAggregator _eventAggregator;

        private readonly IMessageBoxService _messageBoxService;

        /// <summary>
        /// Chain list cached by the last Nordenix refresh. It is null before the first refresh or
        /// when the service returns null. The blink handlers read it on background tasks, and the
        /// visibility and sync cable logic also read it.
        /// </summary>
        private Zalbezo.Common.DataTypes.Devices.Nordenix.NordenixDeviceChainList _nordenixQ21DeviceList;

        /// <summary>
        /// Serialises _blink so that blink clicks running on separate thread-pool tasks never open
        /// the device API at the same time.
        /// </summary>
        private readonly object _lockBlink = new object();

        /// <summary>
        /// Video half of the OK gate. It becomes true when _setVideoSourceComboBox receives a
        /// non-empty list. It becomes false when no camera is found or the last selected camera
        /// fails its check. _setOkButtonIsEnable() ANDs it with the audio flag.
        /// </summary>
        private bool _isRecordVideoCheckboxEnableOkButton;

        /// <summary>
        /// Audio half of the OK gate. It is true when audio is not being recorded or a non-empty
        /// microphone list has been loaded. It is false while audio recording is checked with no
        /// microphone available.
        /// </summary>
        private bool _isRecordAudioCheckboxEnableOkButton;

        /// <summary>
        /// Delegates to the main constructor with the media box enabled.
        /// </summary>
        public DeviceSelectionControl() : this(true)
        {
        }

        /// <summary>
        /// isMediaBoxEnabled false, or a failed media cut-off date check, turns video saving off
        /// and disables the whole video settings group.
        /// </summary>
        public DeviceSelectionControl(bool isMediaBoxEnabled)
        {
            InitializeComponent();

            // Services come from the static Prism ContainerLocator, so the container must be set
            // up before this control is constructed.
            _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();

            _videoRecorderService = ContainerLocator.Current.Resolve<IVideoRecorderService>();

            _deviceService = ContainerLocator.Current.Resolve<IDeviceService>();
            // From here on, device availability updates from the service can change the radio
            // selection and the device grids while the control is open.
            _deviceService.Q21EEGDeviceAvailabilityEventHandler += DeviceServiceOnQ21EEGDeviceAvailabilityEventHandler;
            _deviceService.LSLSourceAvailabilityEventHandler += _deviceService_LSLSourceAvailabilityEventHandler;

            _eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();
            _messageBoxService = ContainerLocator.Current.Resolve<IMessageBoxService>();

            var isEnabledMediaBoxCutOff = CutOffDateHelper.CheckMediaCutOffDate();

            // Runs synchronously on the control's own dispatcher, so the settings below are
            // applied before the constructor returns.
            Dispatcher.Invoke(() =>
            {
                // The early return skips loading the audio checkbox and the save path from
                // settings, so both keep their XAML defaults when video is disallowed.
                if(!isMediaBoxEnabled || !isEnabledMediaBoxCutOff)
                {
                    _settingsService.SaveVideo = false;
                    this.saveVideoGroupNo.IsChecked = true;
                    this.videoSettingsGroupBox.IsEnabled = false;
                    return;
                }

                this.recordAudioCheckBox.IsChecked = _settingsService.SaveAudio;

                if(_settingsService.SaveVideo)
                {
                    this.saveVideoGroupYes.IsChecked = true;
                }
                else
                {
                    this.saveVideoGroupNo.IsChecked = true;
                    // With video off, no camera or microphone is required, so OK is enabled
                    // directly and bypasses the two flags.
                    _setOkButtonIsEnable(true);
                }

                _setSaveVideoPath();
            });
        }

        /// <summary>
        /// Restores the last saved EEG source only when the device service has no selection yet.
        /// Otherwise the service's current selection is shown as it is. In both cases the radios
        /// and the three grids are then synced to that selection.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.NoSelection)
            {
                this._deviceService.SetSelectedEEGSource(this._settingsService.LastSelectedEEGDeviceSelectionType);

                if(this._settingsService.LastSelectedEEGDeviceSelectionType == EEGDeviceSelectionType.Nordenix)
                {
                    // The service refresh runs before the local rebuild because
                    // _refreshNordenixDeviceList reads GetQ21EEGDevices from the service straight
                    // away.
                    this._deviceService.RefreshNFDevices();
                    this.RefreshNordenixDeviceList();
                }
                else if (this._settingsService.LastSelectedEEGDeviceSelectionType == EEGDeviceSelectionType.LSLSource)
                {
                    // Only the service is asked to refresh here. The LSL grid itself is filled by
                    // the LSL availability handler from the stream infos carried in the event.
                    this._deviceService.RefreshLslSourceDeviceList();
                }
            }
            
            this.playback.IsChecked = (this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback);
            this.nordenix.IsChecked = (this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.Nordenix);
            this.lSLSource.IsChecked = (this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource);
            this.nordenixDevicesGrid.Visibility = this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.Nordenix ? Visibility.Visible : Visibility.Collapsed;
            this.playbackFilesGrid.Visibility = this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.Playback ? Visibility.Visible : Visibility.Collapsed;
            this.lSLSourceDevicesGrid.Visibility = this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource ? Visibility.Visible : Visibility.Collapsed;

            // A null or empty path shows the placeholder text instead of a blank box.
            var _playbackFileExists = !string.IsNullOrEmpty(this._deviceService.PlaybackFilePath);
            this._testFilePath.Text = _playbackFileExists ? this._deviceService.PlaybackFilePath : "No file is selected";
            this.useSynchCable.IsChecked = _settingsService.UseSyncCable;
        }

        /// <summary>
        /// Unlike the Nordenix handler, this only changes the radio buttons. The device service
        /// selection is left untouched here and is updated only through the Checked handler.
        /// </summary>
        private void _deviceService_LSLSourceAvailabilityEventHandler(object? sender, LSLSourceDeviceUpdateEventArgs e)
        {
            var selection = EEGDeviceSelectionType.LSLSource;
            this._changeDeviceSelectionWindow(selection);

            this.RefreshLSLSourceDeviceList(e.StreamInfos);
        }

        /// <summary>
        /// Any device availability update forces the selection to Nordenix, overriding the user's
        /// current choice.
        /// </summary>
        private void DeviceServiceOnQ21EEGDeviceAvailabilityEventHandler(object? sender, MelroTorDeviceUpdateEventArgs e)
        {
            var selection = EEGDeviceSelectionType.Nordenix;
            // The service selection is set before the refresh because
            // _updateBlinkButtonsVisibility, called inside the refresh, reads the service's
            // selection to decide whether the blink buttons show.
            this._deviceService.SetSelectedEEGSource(selection);

            this._changeDeviceSelectionWindow(selection);

            RefreshNordenixDeviceList();
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so a background caller waits until the radios have
        /// been updated.
        /// </summary>
        private void _changeDeviceSelectionWindow(EEGDeviceSelectionType deviceSelectionType)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.SetSelectedDeviceButton(deviceSelectionType);
            });
        }

        /// <summary>
        /// Builds one grid row per chain and replaces the cached chain list. Each chain is expected
        /// to hold at least one device, and only its first device names the row. For example, Type
        /// X with Serial 1234 gives "X-1234". The view models are built on the calling thread, and
        /// the controls are touched only inside dispatcher calls.
        /// </summary>
        private void _refreshNordenixDeviceList()
        {
            var nordenixDevicesVm = new System.Collections.ObjectModel.ObservableCollection<NordenixDeviceViewModel>();

            // The cache is overwritten even with null, so a failed lookup also hides the blink
            // buttons and the sync cable option.
            this._nordenixQ21DeviceList = _deviceService.GetQ21EEGDevices();

            if(this._nordenixQ21DeviceList != null)
            {
                for (int deviceUnitIndex = 0; deviceUnitIndex < this._nordenixQ21DeviceList.Count; deviceUnitIndex++)
                {
                    nordenixDevicesVm.Add(new NordenixDeviceViewModel
                    {
                        Device = this._nordenixQ21DeviceList[deviceUnitIndex].Devices[0].Type.ToString() + "-" + this._nordenixQ21DeviceList[deviceUnitIndex].Devices[0].Serial.ToString(),
                        Connector = NordenixDeviceViewModel.ComputeConnector(this._nordenixQ21DeviceList[deviceUnitIndex].InterfaceHandle)
                    });
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.devicesMessage.Text = nordenixDevicesVm.Count == 0 ? "No EEG Device found." : "";
                    _updateBlinkButtonsVisibility();
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.devicesMessage.Text = "No EEG Device found or no available PCAN interface.";
                    _updateBlinkButtonsVisibility();
                });
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The grid always gets the new collection, so a null chain list clears the grid
                // through an empty collection.
                this.nordenixDevicesDataGrid.ItemsSource = nordenixDevicesVm;

                // The sync cable option shows only for a non-null chain list whose devices report
                // clock sync as available.
                var isClockSyncAvailable = (_nordenixQ21DeviceList != null) &&
                                           NordenixApiHelper.ClockSyncAvailable(_nordenixQ21DeviceList.GetQ21Devices());

                _setUseSyncCableVisibility(isClockSyncAvailable);
            });
        }

        /// <summary>
        /// Rebuilds the LSL grid from the given stream infos and restores each row's state from
        /// what the device service last committed.
        /// </summary>
        private void _refreshLSLSourceDeviceList(List<Zalbezo.CoreUtils.Lsl.LSLStreamInfo> streamInfos)
        {
            var lslSourceDevicesVm = new System.Collections.ObjectModel.ObservableCollection<LSLSourceDeviceViewModel>();

            // A null or empty list clears the message target and sets ItemsSource to null, so
            // later code that casts ItemsSource sees null rather than an empty collection.
            if (streamInfos == null || !streamInfos.Any())
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.lSLSourceDevicesMessage.Text = "No Stream found.";
                    this.lSLSourceDevicesDataGrid.ItemsSource = null;
                });
                return;
            }
            else
            {
                // A row starts checked when its stream Equals one of the committed stream devices,
                // and marked for plotting when it Equals the committed plot stream. The result
                // therefore depends on LSLStreamInfo's Equals.
                var streamSources = _deviceService.GetSelectedStreamDevices();
                var streamToPlot = _deviceService.GetSelectedStreamToPlot();

                for (int i = 0; i < streamInfos.Count; i++)
                {
                    var streamInfo = streamInfos[i];
                    lslSourceDevicesVm.Add(new LSLSourceDeviceViewModel
                    {
                        DeviceName = streamInfo.Name,
                        IsChecked = streamSources != null && 
                                    streamSources.Any(d => d.Equals(streamInfo)),
                        SelectedToPlot = streamToPlot != null && 
                                         streamInfo.Equals(streamToPlot),
                    });
                }
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                this.lSLSourceDevicesMessage.Text = "";
                this.lSLSourceDevicesDataGrid.ItemsSource = lslSourceDevicesVm;
            });
        }

        /// <summary>
        /// Counts chains in the cached list. Zero chains hides both blink buttons, one chain shows
        /// A only, and two or more show both, provided the service selection is Nordenix.
        /// </summary>
        private void _updateBlinkButtonsVisibility()
        {
            var isAtLeastTwoDevices = false;
            var isAtLeastOneDevice = false;

            if (this._nordenixQ21DeviceList != null)
            {
                if (this._nordenixQ21DeviceList.Count >= 2)
                {
                    isAtLeastTwoDevices = true;
                }

                if (this._nordenixQ21DeviceList.Count >= 1)
                {
                    isAtLeastOneDevice = true;
                }
            }

            // Non-short-circuit & is used, but both operands are plain bools, so the result equals
            // &&. Blink B needs two or more chains and Blink A needs one or more, both only while
            // Nordenix is the selected source.
            var showBlinkB = (this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.Nordenix
                              & isAtLeastTwoDevices);

            var showBlinkA = (_deviceService.SelectedEEGSource == EEGDeviceSelectionType.Nordenix
                              & isAtLeastOneDevice);

            // Hidden rather than Collapsed, so the buttons keep their layout space when not shown.
            this.btBlinkA.Visibility = showBlinkA ? Visibility.Visible : Visibility.Hidden;

            this.btBlinkB.Visibility = showBlinkB ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Double-clicking a checked row toggles its plot mark and clears the mark on every other
        /// row, so at most one row is marked. Unchecked rows and clicks outside a row are ignored.
        /// </summary>
        private void _lSLSourceDevicesDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGridRow row = GetClickedRow(e);

            if(row == null)
            {
                return;
            }

            // The cast assumes every row item is an LSLSourceDeviceViewModel, which holds while
            // ItemsSource comes from _refreshLSLSourceDeviceList.
            var device = (LSLSourceDeviceViewModel)row.Item;
            if(device.IsChecked == false)
            {
                return;
            }

            device.SelectedToPlot = !device.SelectedToPlot;
            this._lSLSourceDevicesDataGrid_ClearRows(device);
        }

        /// <summary>
        /// With no argument, every row loses its plot mark. With a row given, all the others do.
        /// For example, with rows A, B and C and B marked, double-clicking a checked A marks A and
        /// then clears B and C.
        /// </summary>
        private void _lSLSourceDevicesDataGrid_ClearRows(LSLSourceDeviceViewModel deviceVM = null)
        {
            var viewModels = this.lSLSourceDevicesDataGrid.ItemsSource as ObservableCollection<LSLSourceDeviceViewModel>;
            if (deviceVM == null)
            {
                foreach(var vm in viewModels)
                {
                    vm.SelectedToPlot = false;
                }

                return;
            }

            foreach(var vm in viewModels)
            {
                if(vm != deviceVM)
                {
                    vm.SelectedToPlot = false;
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree from the element that was actually clicked until it reaches a
        /// DataGridRow. It returns null when no row encloses the click, such as on a header or
        /// empty space.
        /// </summary>
        private DataGridRow GetClickedRow(MouseButtonEventArgs e)
        {
            DependencyObject dep = (DependencyObject)e.OriginalSource;
            while (dep != null && !(dep is DataGridRow))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            return dep as DataGridRow;
        }

        /// <summary>
        /// Only asks the service to refresh. The grid is rebuilt when the service raises its
        /// availability event or when RefreshNordenixDeviceList() is called.
        /// </summary>
        private void RefreshNordenixDeviceList(object sender, RoutedEventArgs e)
        {
            this._deviceService.RefreshNFDevices();
        }

        private void RefreshLSLSourceDeviceList(object sender, RoutedEventArgs e)
        {
            this._deviceService.RefreshLslSourceDeviceList();
        }

        public void RefreshNordenixDeviceList()
        {
            _refreshNordenixDeviceList();
        }

        public void RefreshLSLSourceDeviceList(List<Zalbezo.CoreUtils.Lsl.LSLStreamInfo> streamInfos)
        {
            _refreshLSLSourceDeviceList(streamInfos);
        }

        /// <summary>
        /// Runs on the thread pool. It disables OK and shows the spinner, fetches the cameras and
        /// then the microphones, and fills both combos on the dispatcher. Success or failure, it
        /// then restores the group and recomputes OK from the two flags.
        /// </summary>
        private void RefreshVideoSourceDeviceList(object sender, RoutedEventArgs e)
        {
            Task.Run(async () =>
            {
                List<string> videoSources;
                List<string> audioSources;

                var isVisible = false;
                this._setVideoSourceGroupBoxVisibilities(isVisible);
                // False here is the OK state itself, so OK stays off while sources are being
                // fetched.
                _setOkButtonIsEnable(isVisible);

                try
                {
                    videoSources = await _videoRecorderService.RefreshVideoSourcesAsync();
                    
                    // This call follows the video fetch inside the same try, so a failure in
                    // either one skips both combo updates and leaves the flags at their previous
                    // values.
                    audioSources = _videoRecorderService.RefreshMicrophoneSources();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _setVideoSourceComboBox(videoSources);
                        _setAudioSourceComboBox(audioSources);
                    });
                }
                catch(Exception ex)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "RefreshVideoSourceDeviceList Error");

                    // Called from the background task. The combos keep their old contents and the
                    // group is still restored below.
                    _messageBoxService.ShowError("Could not refresh video sources. " +
                                                 "Please close any apps that may be using the camera and try again.",
                                                 "Refresh Video Source Error");
                }

                isVisible = true;
                this._setVideoSourceGroupBoxVisibilities(isVisible);
                _setOkButtonIsEnable();
            });
        }

        /// <summary>
        /// Refreshes microphones only. Neither the spinner nor OK is touched directly here;
        /// _setAudioSourceComboBox recomputes OK.
        /// </summary>
        private void RefreshAudioSourceDeviceList(object sender, RoutedEventArgs e)
        {
            Task.Run(() =>
            {
                var audioSources = _videoRecorderService.RefreshMicrophoneSources();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    _setAudioSourceComboBox(audioSources);
                });
            });
        }

        /// <summary>
        /// Toggles between the video controls and the spinner grid. Each branch marshals to the
        /// dispatcher itself, so background tasks can call it.
        /// </summary>
        private void _setVideoSourceGroupBoxVisibilities(bool isVisible)
        {
            if(isVisible)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.videoSettingsGroupBox.IsEnabled = true;
                    this.saveVideoRadioGroup.Visibility = Visibility.Visible;
                    this.saveVideoControlsGrid.Visibility = Visibility.Visible;
                    this.spiningGrid.Visibility = Visibility.Collapsed;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.videoSettingsGroupBox.IsEnabled = false;
                    this.saveVideoControlsGrid.Visibility = Visibility.Collapsed;
                    this.saveVideoRadioGroup.Visibility = Visibility.Collapsed;

                    this.spiningGrid.Visibility = Visibility.Visible;
                });
            }
        }

        /// <summary>
        /// An empty or null list shows a warning, clears the video flag and recomputes OK at once.
        /// A non-empty list sets the flag and selects the first camera. That selection raises
        /// SelectionChanged, which checks the camera and passes it to the recorder. In this branch
        /// OK is left to the caller's later recompute.
        /// </summary>
        private void _setVideoSourceComboBox(List<string> videoSources)
        {
            if (videoSources == null || !videoSources.Any())
            {
                this.VideoSourcesComboBox.ItemsSource = new List<string>();

                this.VideoSourceMessage.Text = "Warning: No camera detected, and video recording will not be saved.";
                this._isRecordVideoCheckboxEnableOkButton = false;
                _setOkButtonIsEnable();
            }
            else
            {
                this.VideoSourceMessage.Text = string.Empty;
                this._isRecordVideoCheckboxEnableOkButton = true;
                this.VideoSourcesComboBox.ItemsSource = videoSources;
                this.VideoSourcesComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// An empty or null list leaves an empty combo and clears the audio flag while audio is
        /// recorded. A non-empty list selects the first entry, which raises SelectionChanged and
        /// pushes that source to the recorder service.
        /// </summary>
        private void _setAudioSourceComboBox(List<string> audioSources)
        {
            if (audioSources == null || !audioSources.Any())
            {
                this.AudioSourcesComboBox.ItemsSource = new List<string>();

                this.AudioSourceMessage.Text = "Warning: No camera detected, and video recording will not be saved.";
                this._isRecordAudioCheckboxEnableOkButton = this.recordAudioCheckBox.IsChecked != true;
                _setOkButtonIsEnable();
            }
            else
            {
                this.AudioSourceMessage.Text = string.Empty;
                this._isRecordAudioCheckboxEnableOkButton = true;
                _setOkButtonIsEnable();
                this.AudioSourcesComboBox.ItemsSource = audioSources;
                this.AudioSourcesComboBox.SelectedIndex = 0;
            }
        }

        #region Private helper methods

        /// <summary>
        /// The argument is a radio button's Name, so the three cases must match the names of the
        /// radios in the XAML. Any other name throws.
        /// </summary>
        private EEGDeviceSelectionType _getDeviceSelectionType(string selection)
        {
            switch(selection)
            {
                case "playback":
                    return EEGDeviceSelectionType.Playback;
                case "nordenix":
                    return EEGDeviceSelectionType.Nordenix;
                case "lSLSource":
                    return EEGDeviceSelectionType.LSLSource;
                default:
                    throw new ArgumentException("invalid selection");
            }
        }

        /// <summary>
        /// Shows only the grid for the chosen source. The sync cable option can become visible only
        /// for Nordenix, and only when the current chain list reports clock sync as available.
        /// </summary>
        private void _adjustView(EEGDeviceSelectionType selection)
        {
            var useSyncCableVisible = false;
            switch(selection)
            {
                case EEGDeviceSelectionType.Playback:
                    this.nordenixDevicesGrid.Visibility = Visibility.Collapsed;
                    this.playbackFilesGrid.Visibility = Visibility.Visible;
                    this.lSLSourceDevicesGrid.Visibility = Visibility.Collapsed;
                    break;
                case EEGDeviceSelectionType.Nordenix:
                    this.nordenixDevicesGrid.Visibility = Visibility.Visible;
                    this.playbackFilesGrid.Visibility = Visibility.Collapsed;
                    this.lSLSourceDevicesGrid.Visibility = Visibility.Collapsed;

                    useSyncCableVisible = (_nordenixQ21DeviceList != null) &&
                                          NordenixApiHelper.ClockSyncAvailable(_nordenixQ21DeviceList.GetQ21Devices());
                    
                    break;
                case EEGDeviceSelectionType.LSLSource:
                    this.nordenixDevicesGrid.Visibility = Visibility.Collapsed;
                    this.playbackFilesGrid.Visibility = Visibility.Collapsed;
                    this.lSLSourceDevicesGrid.Visibility = Visibility.Visible;
                    break;
                default:
                    throw new ArgumentException("invalid selection");
            }

            _setUseSyncCableVisibility(useSyncCableVisible);
        }

        #endregion

        #region event handlers
        /// <summary>
        /// Ignored until the control is loaded, so IsChecked changes made during construction do
        /// not push a selection to the service. After loading, this is where a radio change,
        /// including one made by SetSelectedDeviceButton, becomes the service's selection.
        /// </summary>
        private void _playbackOptionChanged(object sender, RoutedEventArgs e)
        {
            if(!IsLoaded)
            {
                return;
            }

            RadioButton selection = (RadioButton)sender;
            var deviceSelectionType = this._getDeviceSelectionType(selection.Name);
            this._adjustView(deviceSelectionType);
            _deviceService.SetSelectedEEGSource(deviceSelectionType);

            // This must follow SetSelectedEEGSource because the blink visibility reads the
            // service's selection.
            _updateBlinkButtonsVisibility();
        }

        /// <summary>
        /// The filter holds five entries, and the first combines every supported extension.
        /// Cancelling the dialog leaves the current playback file and path text unchanged.
        /// </summary>
        private void _selectTestFileButtonClicked(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Title = "Open an EEG File",
                Filter = "All supported formats (*.nfx; *.nfe; *.nfb; *.xdf; *.edf)|*.nfx; *.nfe; *.nfb; *.xdf ; *.edf" +
                         "|Legacy NFEEG File Formats (*.nfe; *.nfb)|*.nfe; *.nfb" +
                         "|Nordenix EEG File Format (*.nfx)|*.nfx" +
                         "|Extensible Data Format (*.xdf)|*.xdf" +
                         "|European Data Format (*.edf)|*.edf"
            };

            if(dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                // If FromFile throws, the assignment never happens, so the service keeps its
                // previous playback file while the text shows the placeholder.
                _deviceService.PlaybackFile = PlaybackFileSettings.FromFile(dialog.FileName);
                this._testFilePath.Text = _deviceService.PlaybackFilePath;
            }
            catch(Exception)
            {
                this._testFilePath.Text = "No file is selected";
            }
        }

        /// <summary>
        /// On failure the service's playback file is whatever ResetToDefaultPlaybackFile left. Only
        /// the text reports the missing default.
        /// </summary>
        private void _resetToDefaultFile(object sender, RoutedEventArgs e)
        {
            try
            {
                _deviceService.ResetToDefaultPlaybackFile();
                this._testFilePath.Text = _deviceService.PlaybackFilePath;
            }
            catch(Exception)
            {
                this._testFilePath.Text = "Default Playback file missing.";
            }
        }

        /// <summary>
        /// Stream choices are committed before the OK event and the SelectedDeviceChanged event are
        /// raised. The OK event carries the source and device info separated by a space, e.g.
        /// "Nordenix &lt;info&gt;".
        /// </summary>
        private async void _okClickedEventHandler()
        {
            if(!await this._setSelectedDeviceInfos())
            {
                // A failed commit clears the selection and returns before either event is raised.
                _deviceService.SetSelectedEEGSource(EEGDeviceSelectionType.NoSelection);
                return;
            }

            var selection = _deviceService.SelectedEEGSource.ToString();
            var deviceInfo = this._deviceService.GetSelectedDeviceInfo();
            OkClickedEvent?.Invoke(null, selection + " " + deviceInfo);

            _eventAggregator.GetEvent<CommonInterComponentEvent>()
                .Publish(new CommonInterComponentEventArgs
                {
                    EventType = CommonInterComponentEventType.SelectedDeviceChanged
                });
        }

        /// <summary>
        /// Fire-and-forget: the handler returns before _okClickedEventHandler finishes its awaited
        /// commit.
        /// </summary>
        private async void OkClicked(object sender, RoutedEventArgs e)
        {
            this._okClickedEventHandler();
        }

        /// <summary>
        /// Stream choices are committed only when LSL is the selected source. The current source is
        /// then passed through the service's setter again with its own value.
        /// </summary>
        private async Task<bool> _setSelectedDeviceInfos()
        {
            if(this._deviceService.SelectedEEGSource == EEGDeviceSelectionType.LSLSource)
            {
                this._setSelectedStreamInfos();
            }

            _deviceService.SetSelectedEEGSource(_deviceService.SelectedEEGSource);
            return true;
        }
        /// <summary>
        /// Matches the service's StreamDevices to grid rows by name and keeps the stream infos
        /// whose rows are checked. A name shared by several stream infos selects all of them. The
        /// plot stream is the first selected stream whose row is marked for plotting, or the first
        /// selected stream if none is marked. For example, checked A and B with B marked gives plot
        /// B, and with nothing marked gives A. A null grid source sends null for both.
        /// </summary>
        private void _setSelectedStreamInfos()
        {
            var devices = this.lSLSourceDevicesDataGrid.ItemsSource as ObservableCollection<LSLSourceDeviceViewModel>;
            List<Zalbezo.CoreUtils.Lsl.LSLStreamInfo> selectedStreamDevices = null;
            Zalbezo.CoreUtils.Lsl.LSLStreamInfo plotDevice = null;

            if(devices != null)
            {
                selectedStreamDevices = _deviceService.StreamDevices.Join(
                    devices,
                    streamInfo => streamInfo.Name,
                    device => device.DeviceName,
                    (streamInfo, device) => new { streamInfo, device })
                .Where(a => a.device.IsChecked)
                .Select(a => a.streamInfo)
                .ToList();

                // With no checked rows, an empty list and a null plot device are committed.
                if(selectedStreamDevices.Any())
                {
                    plotDevice = selectedStreamDevices.FirstOrDefault(
                                        streamInfo => devices.Any(device => device.SelectedToPlot && device.DeviceName == streamInfo.Name))
                                        ?? selectedStreamDevices[0];
                }
            }

            _deviceService.SetSelectedStreamDevices(selectedStreamDevices, plotDevice);
        }

        /// <summary>
        /// Under the lock, it returns silently when no chains are cached and shows a message when
        /// the handle matches no chain. Otherwise it opens the device API for that handle, blinks,
        /// and releases the API in finally, even when construction or Blink throws.
        /// </summary>
        private void _blink(ushort handle)
        {
            lock(_lockBlink)
            {
                if(this._nordenixQ21DeviceList.IsNullOrEmpty())
                {
                    return;
                }

                if(this._nordenixQ21DeviceList.GetChain(handle) == null)
                {
                    MessageBox.Show("PCAN handle " + handle + "not found", "CAN Handle Not Found", MessageBoxButton.OK);
                    return;
                }

                NordenixQ20API q20 = null;
                try
                {
                    q20 = new NordenixQ20API(handle);
                    q20.Blink();
                }
                catch(Exception ex)
                {
                    MessageBox.Show("Blinking failed. Check device connection/battery. Error Message: " + ex.Message, "Device Connection error", MessageBoxButton.OK);
                }
                finally
                {
                    q20?.Release();
                }
            }
        }

        /// <summary>
        /// Also re-reads UseSyncCable from settings on every call, so the checkbox matches the
        /// saved value whenever its visibility changes.
        /// </summary>
        private void _setUseSyncCableVisibility(bool visible)
        {
            var visibility = visible ? Visibility.Visible : Visibility.Collapsed;

            this.useSynchCable.Visibility = visibility;

            this.openUseSynchCableHelp.Visibility = visibility;

            this.useSynchCable.IsChecked = this._settingsService.UseSyncCable;
        }

        /// <summary>
        /// Runs on a task so blinking does not block the UI. Exactly two chains use the fixed
        /// handle 81, and one chain uses that chain's own handle. Any other count reaches no branch
        /// and does nothing.
        /// </summary>
        private async void BlinkAClicked(object sender, RoutedEventArgs e)
        {
            await Task.Factory.StartNew(() =>
            {
                if(this._nordenixQ21DeviceList.IsNullOrEmpty())
                {
                    MessageBox.Show("No Device Found", "No device found");
                    return;
                }

                if(this._nordenixQ21DeviceList.Count == 2)
                {
                    this._blink(81);
                }
                else if(this._nordenixQ21DeviceList.Count == 1)
                {
                    this._blink(_nordenixQ21DeviceList[0].InterfaceHandle);
                }
            });
        }

        /// <summary>
        /// Always uses the fixed handle 82. _blink shows a message when no cached chain has that
        /// handle.
        /// </summary>
        private async void BlinkBClicked(object sender, RoutedEventArgs e)
        {
            await Task.Factory.StartNew(() =>
            {
                this._blink(82);
            });
        }

        private void OpenUseSynchCableHelpClicked(object sender, RoutedEventArgs e)
        {
            this._openHtmlSection("#use_sync_cable");
        }

        /// <summary>
        /// Together with the base directory, these give
        /// BaseDirectory\NFEEGHelpFiles\ChannelOrdering.html.
        /// </summary>
        private string _eegHelpFilesFolder => "NFEEGHelpFiles";
        private string _channelOrderingHelpFilePath => "ChannelOrdering.html";

        private void _openHtmlSection(string anchor)
        {
            try
            {
                string localHtmlAbsolutePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this._eegHelpFilesFolder, this._channelOrderingHelpFilePath);
                string browserFilePath = this._getDefaultBrowserPath();
                string url = new Uri(localHtmlAbsolutePath).AbsoluteUri + anchor;

                var processStartInfo = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = browserFilePath,
                    Arguments = url,
                    UseShellExecute = false
                };
                System.Diagnostics.Process.Start(processStartInfo);
            }
            catch(Exception ex)
            {
                this._messageBoxService.ShowError("Failed to open help file: " + ex.Message, "Error");
            }

        }

        /// <summary>
        /// Reads the user's http ProgId from the registry, falling back to "http" when the key or
        /// value is missing, and then reads that ProgId's open command. A command such as
        /// "C:\B\b.exe" -- "%1" is cut just after ".exe" and its quotes trimmed, giving C:\B\b.exe.
        /// When ".exe" is not found or starts the string, the command is kept whole. With no
        /// command, the method returns iexplore.exe.
        /// </summary>
        private string _getDefaultBrowserPath()
        {
            string assocPath = @"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice";
            using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey(assocPath))
            {
                string progId = userChoiceKey?.GetValue("ProgId") as string ?? "http";
                string commandKey = Registry.ClassesRoot.OpenSubKey($@"{progId}\shell\open\command")?.GetValue(null) as string;

                if (commandKey != null)
                {
                    int end = commandKey.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                    if (end > 0)
                    {
                        commandKey = commandKey.Substring(0, end + 4).Trim('"');
                    }
                }

                return commandKey ?? "iexplore.exe";
            }
        }

        #endregion

        #region public interface methods
        /// <summary>
        /// Sets all three radios explicitly, so exactly one ends up checked. NoSelection and
        /// unknown values leave the radios as they are. Checking a radio runs
        /// _playbackOptionChanged once the control is loaded.
        /// </summary>
        public void SetSelectedDeviceButton(EEGDeviceSelectionType selectedEEGSource)
        {
            switch(selectedEEGSource)
            {
                case EEGDeviceSelectionType.Playback:
                    this.lSLSource.IsChecked = false;
                    this.playback.IsChecked = true;
                    this.nordenix.IsChecked = false;
                    break;
                case EEGDeviceSelectionType.Nordenix:
                    this.lSLSource.IsChecked = false;
                    this.playback.IsChecked = false;
                    this.nordenix.IsChecked = true;
                    break;
                case EEGDeviceSelectionType.LSLSource:
                    this.lSLSource.IsChecked = true;
                    this.playback.IsChecked = false;
                    this.nordenix.IsChecked = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The camera is checked only when a non-empty item is selected, so clearing the selection
        /// clears the warning. The message is posted with BeginInvoke and may land after this
        /// method returns. The recorder always receives the selection, even null.
        /// </summary>
        private void VideoSourcesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sourceMessage = string.Empty;
            var videoSource = this.VideoSourcesComboBox.SelectedItem?.ToString();
            if (!string.IsNullOrEmpty(videoSource) && !_videoRecorderService.CheckVideoSource(videoSource))
            {
                sourceMessage = "Warning: The selected camera is in use, and video recording will not be saved.";
            }
            
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.VideoSourceMessage.Text = sourceMessage;
            }));

            _videoRecorderService.SetVideoSource(this.VideoSourcesComboBox.SelectedItem?.ToString());
        }

        /// <summary>
        /// Mirrors the video handler for microphones: the availability check runs only on a
        /// non-empty selection, and the recorder always receives the selection, even null.
        /// </summary>
        private void AudioSourcesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sourceMessage = string.Empty;
            var audioSource = this.AudioSourcesComboBox.SelectedItem?.ToString();
            if (!string.IsNullOrEmpty(audioSource) && !_videoRecorderService.CheckMicrophoneSource(audioSource))
            {
                sourceMessage = "Warning: The selected microphone is unavailable or in use. Audio will not be recorded.";
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.AudioSourceMessage.Text = sourceMessage;
            }));

            _videoRecorderService.SetAudioSource(this.AudioSourcesComboBox.SelectedItem?.ToString());
        }

        /// <summary>
        /// OK is enabled only while both the audio flag and the video flag are true.
        /// </summary>
        private void _setOkButtonIsEnable()
        {
            _setOkButtonIsEnable(_isRecordAudioCheckboxEnableOkButton && _isRecordVideoCheckboxEnableOkButton);
        }

        /// <summary>
        /// Uses a synchronous application dispatcher call, so both UI-thread and background-task
        /// callers can use it.
        /// </summary>
        private void _setOkButtonIsEnable(bool isEnabled)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.okButton.IsEnabled = isEnabled;
            });
        }

        /// <summary>
        /// Persists SaveVideo as true. With no last camera saved it stops there, leaving OK and the
        /// combos as they were. Otherwise, on a task, it checks the last camera and the last
        /// microphone. Each one that passes becomes the only entry in the recorder's list and its
        /// combo. A failed camera clears the video flag. A failed microphone unchecks audio
        /// recording, which sets the audio flag true so audio no longer blocks OK.
        /// </summary>
        private async void SaveVideoYesChecked(object sender, RoutedEventArgs e)
        {
            this.saveVideoControlsGrid.Visibility = Visibility.Visible;

            _settingsService.SaveVideo = true;
            if(string.IsNullOrEmpty(_settingsService.LastSelectedCamera))
            {
                return;
            }

            await Task.Run(() =>
            {
                _setOkButtonIsEnable(false);

                var isVisible = false;
                this._setVideoSourceGroupBoxVisibilities(isVisible);

                if (_videoRecorderService.CheckVideoSource(_settingsService.LastSelectedCamera))
                {
                    // Only the last selected camera is offered here; a full list needs the refresh
                    // button.
                    _videoRecorderService.AvailableVideoSources = new List<string>
                    {
                        _settingsService.LastSelectedCamera
                    };

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _setVideoSourceComboBox(new List<string>
                        {
                            _settingsService.LastSelectedCamera
                        });
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.VideoSourceMessage.Text = "Warning: The last selected camera is unavailable or in use by another application.";
                    });
                    this._isRecordVideoCheckboxEnableOkButton = false;
                }

                if (_videoRecorderService.CheckMicrophoneSource(_settingsService.LastSelectedMic))
                {
                    _videoRecorderService.AvailableMicrophoneSources = new List<string>
                    {
                        _settingsService.LastSelectedMic
                    };

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _setAudioSourceComboBox(new List<string>
                        {
                            _settingsService.LastSelectedMic
                        });
                    });
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        this.AudioSourceMessage.Text = "Warning: The last selected mic is unavailable or in use by another application.";
                        this.recordAudioCheckBox.IsChecked = false;

                        // Called directly so SaveAudio, the audio controls and the audio flag are
                        // updated inside this same dispatcher call, before OK is recomputed below.
                        HandleRecordAudioCheckBoxUnchecked();
                    });
                }

                isVisible = true;
                this._setVideoSourceGroupBoxVisibilities(isVisible);

                _setOkButtonIsEnable();
            });
        }

        /// <summary>
        /// Persists SaveVideo as false and stops the camera feed. It enables OK regardless of the
        /// two flags, since no recording sources are needed.
        /// </summary>
        private void SaveVideoNoChecked(object sender, RoutedEventArgs e)
        {
            this.saveVideoControlsGrid.Visibility = Visibility.Collapsed;

            _settingsService.SaveVideo = false;

            _videoRecorderService.StopDisplayingCameraFeed();

            _setOkButtonIsEnable(true);
        }

        private void _setSaveVideoPath()
        {
            this.saveVideoPath.Text = this._settingsService.SaveVideoPath;
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog, starting from the saved path. A cancelled dialog
        /// or a blank selection keeps the old path. The displayed path is refreshed in every case.
        /// </summary>
        private void selectSaveFolderButtonClicked(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "Select a folder to save your files";
                folderBrowserDialog.ShowNewFolderButton = true;
                folderBrowserDialog.InitialDirectory = this._settingsService.SaveVideoPath;

                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK
                    && !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                {
                    var folderPath = folderBrowserDialog.SelectedPath;
                    _settingsService.SaveVideoPath = folderPath;
                }
            }

            _setSaveVideoPath();
        }

        /// <summary>
        /// The flag is updated first, so the recompute sees the new audio state.
        /// </summary>
        private void recordAudioCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            HandleRecordAudioCheckBoxChecked();

            _setOkButtonIsEnable();
        }

        private void recordAudioCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            HandleRecordAudioCheckBoxUnchecked();

            _setOkButtonIsEnable();
        }

        /// <summary>
        /// Enables the microphone controls and clears the audio flag when the combo holds no list
        /// or an empty list. When sources exist, the flag keeps its earlier value.
        /// </summary>
        private void HandleRecordAudioCheckBoxChecked()
        {
            _settingsService.SaveAudio = true;
            this.AudioSourcesComboBox.IsEnabled = true;
            this.AudioSourceRefreshBtn.IsEnabled = true;

            var audioSources = this.AudioSourcesComboBox.ItemsSource as List<string>;
            if (audioSources == null || !audioSources.Any())
            {
                _isRecordAudioCheckboxEnableOkButton = false;
            }
        }

        /// <summary>
        /// Sets the audio flag true because an unused microphone must not block OK.
        /// </summary>
        private void HandleRecordAudioCheckBoxUnchecked()
        {
            _settingsService.SaveAudio = false;
            this.AudioSourcesComboBox.IsEnabled = false;
            this.AudioSourceRefreshBtn.IsEnabled = false;

            _isRecordAudioCheckboxEnableOkButton = true;
        }

        /// <summary>
        /// Toggles only RefreshBtn; Hidden keeps its layout space.
        /// </summary>
        public void HideRefreshButtons()
        {
            this.RefreshBtn.Visibility = Visibility.Hidden;
        }

        public void ShowRefreshButtons()
        {
            this.RefreshBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// An indeterminate checkbox (null IsChecked) is saved as false.
        /// </summary>
        private void _useSyncCableChecked(object sender, RoutedEventArgs e)
        {
            this._settingsService.UseSyncCable = this.useSynchCable.IsChecked.GetValueOrDefault();
        }

        #endregion
    }
}
