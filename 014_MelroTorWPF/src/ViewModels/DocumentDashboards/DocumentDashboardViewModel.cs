/*
 * Backs a recording dashboard page that shows and edits a document's markers, patient details,
 * recording details and attached media files, reading each from the view manager and writing
 * changes back through it. InvalidatePage reloads all four areas, and inter-component events
 * decide when the page reloads, when patient and recording details are written to the document,
 * and when bound flags are re-read. Marker edits go through one path: the working Markers
 * collection is compared by name with a deep-cloned snapshot, the old-to-new index map and the new
 * snapshot are passed to the view manager, and an UpdatedMarkers event is published. Media edits
 * update the grid rows and the view manager together and publish MediaChanged. Dispose removes
 * every handler the constructor attached and resets the window title.
 */
using Accord.IO;
using Microsoft.Win32;
using Nordenix.Arction.Control.Controls;
using Nordenix.Arction.Control.Markers;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.DiagnosisList;
using Nordenix.Common.WPF.ViewModels.PatientWindow;
using Nordenix.CoreUtils.NFFile;
using MelroTor.Presenter.Interfaces;
using MelroTor.WPF.Models;
using MelroTor.WPF.Models.Dtos.Markers;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers.Base;
using MelroTor.WPF.ViewModels.Base;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Base;
using Zalbezo.Common.WPF.Controls.Input.LabelList;
using Zalbezo.Common.Windows;
using Zalbezo.CoreUtils.Helpers;
using Prism.Commands;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ApplicationHelper = MelroTor.WPF.Helpers.ApplicationHelper;

namespace MelroTor.WPF.ViewModels.DocumentDashboards
{
	public class DocumentDashboardViewModel : NordenixDocumentComponent<DashboardViewManager>
	{
		/// <summary>
		/// Resolved in the constructor; its playing-changed handler is removed again in Dispose.
		/// </summary>
		private IMediaService _mediaService;
		/// <summary>
		/// Resolved from the container when the field is initialised; used only to look up the
		/// color of a predefined marker.
		/// </summary>
		private readonly ICommonSettingsService _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
		/// <summary>
		/// Maps a marker's index in _originalMarkers to its index in Markers; ReOrderMarkerIndices
		/// rebuilds it before each update. Example: snapshot [Clean, A, B], A deleted, Markers
		/// [Clean, B] gives {0→0, 2→1}. A marker added or renamed since the snapshot has no entry.
		/// </summary>
		private readonly Dictionary<int, int> _markerIndexChanges = new Dictionary<int, int>();
		/// <summary>
		/// Deep copy of the marker list as last handed to the view manager; its Count is passed on
		/// as the previous marker count.
		/// </summary>
		private List<MarkerViewModel> _originalMarkers;

		public override string Header
		{
			get
			{
				return "Recording Dashboard";
			}
		}

		/// <summary>
		/// Services are resolved from the container instead of injected, child view models are
		/// created and subscribed, commands are bound, and the combo box sources are filled from
		/// enum descriptions.
		/// </summary>
		public DocumentDashboardViewModel()
		{
			_mediaService = ContainerLocator.Current.Resolve<IMediaService>();
			_mediaService.MediaPlayingChangedEvent += _mediaService_MediaPlayingChangedEvent;

			var appService = ContainerLocator.Current.Resolve<IAppService>();
			PatientInformationWithActionsControlVM = new PatientInformationWithActionsViewModel(appService);
			PatientInformationWithActionsControlVM.PatientChangedEvent += UpdatePatientDtoEvent;

			LoadedCommand = new RelayCommand<System.Windows.Controls.DataGrid>(Loaded);
			InvokeActionForAllCommand = new RelayCommand<LabelAction>(InvokeActionForAll);
			InvokeActionCommand = new RelayCommand<object>(InvokeAction);
			LabelActions = new ObservableCollection<LabelAction>();
			CellEditEndingCommand = new DelegateCommand(CellEditEnding);
			AddMarkerCommand = new DelegateCommand(AddMarkerHandler);

			DeleteMarkerCommand = new DelegateCommand<MarkerViewModel>(DeleteMarkerCommandHandler);
			AddPredefinedMarkerCommand = new DelegateCommand<PredefinedLiveMarkerDefinition>(AddPredefinedMarkerHandler);
			SelectMediaFileCommand = new DelegateCommand(_selectMediaFile);
			AddMediaFileCommand = new DelegateCommand(_addMediaFile);
			ClearMediaFileFieldsCommand = new DelegateCommand(_clearInputFields);
			DeleteMediaDefinitionCommand = new DelegateCommand<MediaDefinitionGridModel>(_deleteMediaDefinition);
			OpenVideoFolderCommand = new DelegateCommand<string>(_openVideoFolderCommandHandler);
			AddedMediaOffsetChanged = new DelegateCommand<string>(_setOffsetValue);
			CleanColorInfoCommand = new DelegateCommand(_cleanColorInfoCommandHandler);
			// AddingMarker is the input buffer for a new marker; its color starts as black, so
			// while any existing marker is black AddMarkerHandler rejects a new one until the
			// color is changed.
			AddingMarker = new MarkerViewModel();
			AddingMarker.Color = System.Windows.Media.Colors.Black.ToString();
			_markers = new ObservableCollection<MarkerViewModel>();
			// Markers are loaded here as well as in InvalidatePage, so the grid and the snapshot
			// exist before the first invalidation.
			_getMarkers();

			DiagnosisListComboBoxViewModel = new DiagnosisListComboBoxViewModel();
			DiagnosisListComboBoxViewModel.SelectedDiagnosesChangedEvent += _selectedDiagnosesChanged;

			PersistentObservationsViewModel = new PersistentObservationsViewModel();
			PersistentObservationsViewModel.SelectedObservationsChangedEvent += _selectedPersistentObservationsChanged;
			SelectSaltBridgeChannelsCommand = new DelegateCommand(_selectSaltBridgeChannels);

			DeviceTypeList = new List<string>();
			ConditionTypeList = new List<string>();
			RecordingTypeList = new List<string>();
			foreach (var recordingDesc in EnumHelpers.GetDescriptions(typeof(RecordingType)))
			{
				RecordingTypeList.Add(recordingDesc.ToString());
			}

			foreach (var conditionDesc in EnumHelpers.GetDescriptions(typeof(ConditionType)))
			{
				ConditionTypeList.Add(conditionDesc.ToString());
			}

			foreach (var deviceTypeDesc in EnumHelpers.GetDescriptions(typeof(CustomDeviceType)))
			{
				DeviceTypeList.Add(deviceTypeDesc.ToString());
			}

			// Media editing starts enabled; the playing-changed handler turns it off while media
			// plays.
			IsMediaDefinitionsEnabled = true;
		}

		private void _cleanColorInfoCommandHandler()
		{
			MessageBoxService.ShowInformation(CleanColorInfoCommandText, "Marker Color Info");
		}

		/// <summary>
		/// The auto-property raises no notification itself, so the change is raised by hand.
		/// </summary>
		private void _mediaService_MediaPlayingChangedEvent(object sender, EventArgs e)
		{
			IsMediaDefinitionsEnabled = !_mediaService.MediaPlaying;
			RaisePropertyChanged("IsMediaDefinitionsEnabled");
		}

		/// <summary>
		/// ShowDialog returns null or false on cancel, and then no field changes. On confirm the
		/// offset is reset and bounded by the video length, e.g. a 90-second video allows offsets
		/// from -90 to 90.
		/// </summary>
		private void _selectMediaFile()
		{
			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Title = "Add Media File"
			};

			bool? result = openFileDialog.ShowDialog();
			if (result != null && (bool)result)
			{
				AddedFilePath = openFileDialog.FileName;
				MediaOffsetValue = 0;
				AddedVideoLength = VideoHelpers.GetVideoDuration(AddedFilePath);
				MediaOffsetMaximum = AddedVideoLength.TotalSeconds;
				MediaOffsetMinimum = -AddedVideoLength.TotalSeconds;
			}
		}
		/// <summary>
		/// Does nothing until _getMediaDefinitions has created the collection. Every added entry is
		/// named "EEGMedia1"; the grid row, the view manager and the MediaChanged subscribers are
		/// updated in that order, then the input fields are cleared.
		/// </summary>
		private void _addMediaFile()
		{
			if (MediaDefinitions == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(AddedFilePath))
			{
				MessageBoxService.ShowError("Selected Video path is empty");
				return;
			}

			var mediaDefinition = new MediaDefinitionGridModel()
			{
				FilePath = AddedFilePath,
				Name = "EEGMedia1",
				Offset = MediaOffsetValue,
				VideoLength = AddedVideoLength
			};

			MediaDefinitions.Add(mediaDefinition);
			ViewManager.AddMediaDefinition(mediaDefinition.ToMediaDefinition());
			PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.MediaChanged, null);
			RaisePropertyChanged("CanAddMediaDefinition");
			_clearInputFields();
		}

		/// <summary>
		/// Receives the file path of the edited grid row, finds the first row with that path and
		/// pushes it to the view manager, so the offset stored in the document follows the grid.
		/// </summary>
		private void _setOffsetValue(string filePath)
		{
			var model = MediaDefinitions.Where(md => md.FilePath.Equals(filePath)).FirstOrDefault();
			ViewManager.UpdateMediaDefinition(model.ToMediaDefinition());
			PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.MediaChanged, null);
			RaisePropertyChanged("CanAddMediaDefinition");
			_clearInputFields();
		}

		/// <summary>
		/// Only the path and offset are reset; the video length and offset bounds keep the last
		/// selected file's values.
		/// </summary>
		private void _clearInputFields()
		{
			MediaOffsetValue = 0;
			AddedFilePath = string.Empty;
		}

		/// <summary>
		/// Directory.GetParent of a file path gives its folder, and shell execution opens that
		/// folder rather than the file.
		/// </summary>
		private void _openVideoFolderCommandHandler(string folder)
		{
			var info = new ProcessStartInfo
			{
				FileName = Directory.GetParent(folder).FullName,
				UseShellExecute = true
			};
			Process.Start(info);
		}

		/// <summary>
		/// The view manager removes the definition by file path, so rows are matched on path and
		/// not on name.
		/// </summary>
		private void _deleteMediaDefinition(MediaDefinitionGridModel mediaDefinition)
		{
			MediaDefinitions.Remove(mediaDefinition);
			ViewManager.RemoveMediaDefinition(mediaDefinition.FilePath);
			PrismHelper.PublishCommonInterComponentEvent(EventAggregator, CommonInterComponentEventType.MediaChanged, null);
			RaisePropertyChanged("CanAddMediaDefinition");
		}

		/// <summary>
		/// In this class the diagnoses reach the document only when RecordingEnded arrives.
		/// </summary>
		private void _selectedDiagnosesChanged(object sender, EventArgs e)
		{
			RecordingInformation.DiagnosisList = DiagnosisListComboBoxViewModel.SelectedDiagnoses.ToList();
		}

		/// <summary>
		/// Deselecting the salt bridge observation also empties its channel list, so stale channels
		/// are not written with the observations.
		/// </summary>
		private void _selectedPersistentObservationsChanged(object sender, EventArgs e)
		{
			RecordingInformation.PersistentObservations = PersistentObservationsViewModel.SelectedObservations.ToList();
			if (!PersistentObservationsViewModel.IsSaltBridgeSelected)
			{
				RecordingInformation.SaltBridgeChannels = new List<string>();
			}
			RaisePropertyChanged("IsSaltBridgeChannelSelectionVisible");
			RaisePropertyChanged("SaltBridgeChannelsText");
		}

		/// <summary>
		/// Raw channel names without the HR and HRB channels (case-insensitive) are offered; the
		/// null-conditional covers a null name map, and the null-or-empty check then shows a
		/// message instead of the dialog.
		/// </summary>
		private void _selectSaltBridgeChannels()
		{
			var channels = ViewManager.GetChannelNames(ChannelViewType.ViewRaw, false)
				?.Values
				.Where(c => !c.Equals("HR", StringComparison.OrdinalIgnoreCase)
						 && !c.Equals("HRB", StringComparison.OrdinalIgnoreCase))
				.ToList();

			if (channels == null || channels.Count == 0)
			{
				MessageBoxService.ShowInformation("No channels are available in this recording.");
				return;
			}

			var selectionViewModel = new EEGChannelSelectionWindowViewModel();
			selectionViewModel.SetItems(channels);
			// The dialog opens with the current selection ticked; cancelling keeps the previous
			// channels.
			selectionViewModel.SelectItems(RecordingInformation.SaltBridgeChannels ?? new List<string>());

			var selectionWindow = new EEGChannelSelectionWindow { DataContext = selectionViewModel };
			selectionWindow.ShowDialog();

			if (!selectionViewModel.IsConfirmed)
			{
				return;
			}

			RecordingInformation.SaltBridgeChannels = selectionViewModel.GetSelectedItems();
			RaisePropertyChanged("SaltBridgeChannelsText");
		}

		public PersistentObservationsViewModel PersistentObservationsViewModel { get; }
		public DelegateCommand SelectSaltBridgeChannelsCommand { get; }
		/// <summary>
		/// Raised again on RecordingModeChanged and whenever observations or recording information
		/// reload.
		/// </summary>
		public bool IsSaltBridgeChannelSelectionVisible => PersistentObservationsViewModel.IsSaltBridgeSelected && !IsRecordingMode;

		/// <summary>
		/// Example: channels ["C3", "C4"] give "C3, C4"; a null or empty list gives "No channels
		/// selected".
		/// </summary>
		public string SaltBridgeChannelsText
		{
			get
			{
				var selectedChannels = RecordingInformation?.SaltBridgeChannels;
				return selectedChannels == null || selectedChannels.Count == 0
					? "No channels selected"
					: string.Join(", ", selectedChannels);
			}
		}
		public List<string> DeviceTypeList { get; set; }
		public List<string> RecordingTypeList { get; set; }
		public List<string> ConditionTypeList { get; set; }
		public DiagnosisListComboBoxViewModel DiagnosisListComboBoxViewModel { get; }

		public DelegateCommand CellEditEndingCommand { get; }
		public DelegateCommand AddMarkerCommand { get; }
		public DelegateCommand<MarkerViewModel> DeleteMarkerCommand { get; }
		public DelegateCommand SelectMediaFileCommand { get; }
		public DelegateCommand AddMediaFileCommand { get; }
		public DelegateCommand ClearMediaFileFieldsCommand { get; }
		public DelegateCommand<string> AddedMediaOffsetChanged { get; }
		public DelegateCommand<MediaDefinitionGridModel> DeleteMediaDefinitionCommand { get; }
		public DelegateCommand<string> OpenVideoFolderCommand { get; }
		public DelegateCommand CleanColorInfoCommand { get; }
		public DelegateCommand<PredefinedLiveMarkerDefinition> AddPredefinedMarkerCommand { get; }

		public PatientInformationWithActionsViewModel PatientInformationWithActionsControlVM { get; set; }
		public RelayCommand<LabelAction> InvokeActionForAllCommand { get; set; }
		public RelayCommand<object> InvokeActionCommand { get; set; }
		public RelayCommand<System.Windows.Controls.DataGrid> LoadedCommand { get; set; }
		public ObservableCollection<LabelAction> LabelActions { get; set; }

		/// <summary>
		/// Writes the patient to the document only when it differs from the one already stored
		/// there, avoiding redundant writes.
		/// </summary>
		void UpdatePatientDtoEvent(object sender, PatientDto e)
		{
			if (!PatientInformation.IsSame(ViewManager.GetPatientInformation()))
			{
				ViewManager.SetPatientInformationToDocument(PatientInformation);
			}
		}

		void Loaded(System.Windows.Controls.DataGrid dataGrid)
		{
		}

		void InvokeActionForAll(LabelAction actionToBeInvoked)
		{
			actionToBeInvoked.OnActionInvokedForAll.Invoke();
		}

		/// <summary>
		/// Expects an object array of [LabelAction, double milliseconds]; any other shape throws on
		/// the casts.
		/// </summary>
		void InvokeAction(object parameter)
		{
			var actionParams = (object[])parameter;
			var actionToBeInvoked = (LabelAction)actionParams[0];
			var currentTimeMiliseconds = (double)actionParams[1];
			actionToBeInvoked.OnActionInvoked.Invoke(currentTimeMiliseconds);
		}

		/// <summary>
		/// The base handler runs first. RecordingEnded writes patient, recording type, eyes state,
		/// diagnoses, observations and salt bridge channels into the document, and FileSaved
		/// reloads the whole page.
		/// </summary>
		protected override void OnInterComponentEvent(InterComponentEventArgs eventArgs)
		{
			base.OnInterComponentEvent(eventArgs);

			if (eventArgs.EventType == InterComponentEventType.RecordingStarted)
			{
				RaisePropertyChanged("IsPlaying");
			}
			if (eventArgs.EventType == InterComponentEventType.RecordingEnded)
			{
				if (PatientInformation != null)
				{
					ViewManager.SetPatientInformationToDocument(PatientInformation);
				}

				if (RecordingInformation != null)
				{
					ViewManager.SetRecordingInformation(RecordingInformation.RecordingType, RecordingInformation.EyesOpenClosed, RecordingInformation.DiagnosisList);
					ViewManager.SetPersistentObservations(RecordingInformation.PersistentObservations, RecordingInformation.SaltBridgeChannels);
				}

				RaisePropertyChanged("IsPlaying");
			}
			if (eventArgs.EventType == InterComponentEventType.UpdateRecordingDefaultPatientInformation)
			{
				_getPatientInformation();
			}
			if (eventArgs.EventType == InterComponentEventType.RecordingModeChanged)
			{
				RaisePropertyChanged("IsRecordingMode");
				RaisePropertyChanged("IsSaltBridgeChannelSelectionVisible");
				PatientInformationWithActionsControlVM.UpdatePatientButtons();
			}
			if(eventArgs.EventType == InterComponentEventType.FileSaved)
			{
				InvalidatePage();
			}
		}

		/// <summary>
		/// Any change to the patient database re-evaluates which patient buttons are enabled.
		/// </summary>
		protected override void OnPatientInterComponentEvent(PatientInterComponentEventArgs eventArgs)
		{
			base.OnPatientInterComponentEvent(eventArgs);
			if (eventArgs.EventType == PatientInterComponentEventType.UpdatedPatient
				|| eventArgs.EventType == PatientInterComponentEventType.DeletedPatient
				|| eventArgs.EventType == PatientInterComponentEventType.AddedPatient)
			{
				PatientInformationWithActionsControlVM.UpdatePatientButtons();
			}
		}

		/// <summary>
		/// A finished grid edit can rename a marker; because ReOrderMarkerIndices matches by name,
		/// a renamed marker gets no entry in the index map.
		/// </summary>
		void CellEditEnding()
		{
			UpdateMarkers();
		}

		/// <summary>
		/// The "Clean" check is an exact, case-sensitive name match. After removal the available
		/// predefined list is raised again, so a deleted predefined marker can be re-added.
		/// </summary>
		void DeleteMarkerCommandHandler(MarkerViewModel marker)
		{
			if (marker.Name == "Clean")
			{
				MessageBoxService.ShowInformation("You can not delete the 'Clean' marker. It is a default minimum.");
				return;
			}
			Markers.Remove(marker);
			UpdateMarkers();
			RaisePropertyChanged("Markers");
			RaisePropertyChanged(nameof(AvailablePredefinedMarkers));
		}

		/// <summary>
		/// The first marker and every marker whose name matches a predefined marker
		/// (case-insensitive) get a locked color.
		/// </summary>
		private void _getMarkers()
		{
			List<MarkerViewModel> markers = ViewManager.GetMarkers();

			var firstMarker = markers.FirstOrDefault();
			if (firstMarker != null)
			{
				firstMarker.IsColorLocked = true;
			}

			foreach (var marker in markers.Where(m => PredefinedLiveMarkers.All.Any(p =>
				string.Equals(p.Name, m.Name, StringComparison.OrdinalIgnoreCase))))
			{
				marker.IsColorLocked = true;
			}

			Markers = new ObservableCollection<MarkerViewModel>(markers);
			// The deep copy keeps grid edits on the live items from changing the snapshot that
			// ReOrderMarkerIndices compares against.
			_originalMarkers = _markers.ToList().DeepClone(); //Hard copy
			// The Markers setter does not notify, so the change is raised here.
			RaisePropertyChanged("Markers");
			RaisePropertyChanged(nameof(AvailablePredefinedMarkers));
		}

		/// <summary>
		/// Lets other components reload markers after the view manager has been updated.
		/// </summary>
		private void _updatedMarkers()
		{
			EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs
			{
				EventType = InterComponentEventType.UpdatedMarkers
			});
		}

		/// <summary>
		/// Markers, patient, recording information and media are reloaded in that order before the
		/// base invalidation.
		/// </summary>
		public override void InvalidatePage()
		{
			_getMarkers();
			_getPatientInformation();
			_getRecordingInformation();
			_getMediaDefinitions();
			base.InvalidatePage();
		}

		/// <summary>
		/// The result is compared with the current patient, and an equal one returns early so
		/// buttons and title stay untouched; with no current patient the new one is always
		/// assigned.
		/// </summary>
		void _getPatientInformation()
		{
			var newPatientInformation = ViewManager.GetPatientInformationAsync(PatientInformation);

			if (PatientInformation != null && PatientInformation.IsSame(newPatientInformation))
			{
				return;
			}

			PatientInformation = newPatientInformation;
			PatientInformationWithActionsControlVM.UpdatePatientButtons();
			RaisePropertyChanged("PatientInformationWithActionsControlVM");
			RaisePropertyChanged("PatientInformation");
		}

		/// <summary>
		/// TimeSpan.Hours wraps at 24, so whole days are dropped: 90000 s gives "01:00:00:00".
		/// Milliseconds use at least two digits: 3723.5 s gives "01:02:03:500", 0.05 s gives
		/// "00:00:00:50".
		/// </summary>
		public string SecondsToElapsedFormat(double second)
		{
			var timespan = TimeSpan.FromSeconds(second);
			return string.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}",
				timespan.Hours,
				timespan.Minutes,
				timespan.Seconds,
				timespan.Milliseconds);
		}

		/// <summary>
		/// The existing collection is cleared and refilled instead of replaced, so the bound grid
		/// keeps the same instance; a null result leaves it empty.
		/// </summary>
		void _getMediaDefinitions()
		{
			var mediaDefinitions = ViewManager.GetMediaDefinitions();
			MediaDefinitions ??= new ObservableCollection<MediaDefinitionGridModel>();

			MediaDefinitions.Clear();

			if (mediaDefinitions == null)
			{
				return;
			}

			foreach (var mediaDefinition in mediaDefinitions.ToList())
			{
				MediaDefinitions.Add(MediaDefinitionGridModel.FromMediaDefinition(mediaDefinition));
			}
			RaisePropertyChanged("CanAddMediaDefinition");
		}

		/// <summary>
		/// A document with no recording information gets a new one stamped with the current time,
		/// so later bindings and writes never see null.
		/// </summary>
		private void _getRecordingInformation()
		{
			_totalTimeLength = ViewManager.GetTotalLength();
			RecordingInformation = ViewManager.GetRecordingInformation();

			if (RecordingInformation == null)
			{
				RecordingInformation = new RecordingInformation();
				RecordingInformation.RecordingTime = DateTime.Now;
			}

			_addDeviceTypeToList();
			RaisePropertyChanged("TotalTimeLength");
			RaisePropertyChanged("RecordingInformation");

			PersistentObservationsViewModel.SetSelectedObservations(RecordingInformation.PersistentObservations);
			RaisePropertyChanged("IsSaltBridgeChannelSelectionVisible");
			RaisePropertyChanged("SaltBridgeChannelsText");

			// An empty or missing diagnosis list clears any selection left from a previous
			// document.
			if (RecordingInformation.DiagnosisList == null ||
				RecordingInformation.DiagnosisList.Count <= 0)
			{
				DiagnosisListComboBoxViewModel.SelectedDiagnoses?.Clear();
				return;
			}

			DiagnosisListComboBoxViewModel.SetSelectedDiagnoses(RecordingInformation
				.DiagnosisList);
		}
		/// <summary>
		/// Keeps a device type stored in the document selectable even when it is not among the enum
		/// descriptions, adding it at most once.
		/// </summary>
		private void _addDeviceTypeToList()
		{
			if (!string.IsNullOrEmpty(RecordingInformation.DeviceType)
				&& !DeviceTypeList.Contains(RecordingInformation.DeviceType))
			{
				DeviceTypeList.Add(RecordingInformation.DeviceType);
			}
		}

		/// <summary>
		/// Checks run in order: empty name or abbreviation, reserved predefined name
		/// (case-insensitive), then any existing marker with the same name, abbreviation or color
		/// (exact comparison).
		/// </summary>
		void AddMarkerHandler()
		{
			AddingMarker.Name = AddingMarkerName;
			AddingMarker.Abbreviation = AddingMarkerAbbreviation;

			if (string.IsNullOrEmpty(AddingMarker.Name) || string.IsNullOrEmpty(AddingMarker.Abbreviation))
			{
				MessageBoxService.ShowError("Name or abbreviation cannot be empty.");
				return;
			}

			if (PredefinedLiveMarkers.All.Any(p => string.Equals(p.Name, AddingMarker.Name, StringComparison.OrdinalIgnoreCase)))
			{
				MessageBoxService.ShowError("'" + AddingMarker.Name + "' is a reserved predefined marker name. Use Add Predefined Marker instead.");
				return;
			}

			if (Markers.Any(x => x.Name == AddingMarker.Name || x.Abbreviation == AddingMarker.Abbreviation || x.Color == AddingMarker.Color))
			{
				MessageBoxService.ShowError("Same name or abbreviation or color marker cannot be created.");
				return;
			}

			Markers.Add(AddingMarker);
			// A fresh buffer is created so the added marker object is not edited through the input
			// fields afterwards.
			AddingMarker = new MarkerViewModel();
			AddingMarker.Color = System.Windows.Media.Colors.Black.ToString();
			AddingMarkerName = string.Empty;
			AddingMarkerAbbreviation = string.Empty;
			UpdateMarkers();
			RaisePropertyChanged("Markers");
			RaisePropertyChanged("AddingMarker");
			RaisePropertyChanged("AddingMarkerName");
			RaisePropertyChanged("AddingMarkerAbbreviation");
		}

		/// <summary>
		/// No duplicate check is done here; AvailablePredefinedMarkers is the list that leaves out
		/// predefined markers already present.
		/// </summary>
		void AddPredefinedMarkerHandler(PredefinedLiveMarkerDefinition definition)
		{
			if (definition == null)
			{
				return;
			}

			var marker = new MarkerViewModel
			{
				Name = definition.Name,
				Abbreviation = definition.Abbreviation,
				Color = _settingsService.GetPredefinedMarkerColor(definition.Name, definition.Color),
				MarkerType = MarkerType.Event
			};

			Markers.Add(marker);
			UpdateMarkers();
			RaisePropertyChanged("Markers");
			RaisePropertyChanged(nameof(AvailablePredefinedMarkers));
		}

		/// <summary>
		/// Order matters: the index map must be built and the old count read before the snapshot is
		/// replaced. Example: 3 old markers, one added, gives previous count 3 and a 4-item
		/// snapshot.
		/// </summary>
		void UpdateMarkers()
		{
			ReOrderMarkerIndices();
			var previousMarkerCount = _originalMarkers.Count;
			_originalMarkers = Markers.ToList().DeepClone(); //Hard copy
			ViewManager.UpdateMarkers(previousMarkerCount, _originalMarkers, _markerIndexChanges);
			_updatedMarkers();
		}

		/// <summary>
		/// Each current marker is looked up by name in the snapshot and the first match is used, so
		/// duplicate names map to the same original index.
		/// </summary>
		public void ReOrderMarkerIndices()
		{
			_markerIndexChanges.Clear();
			for (int i = 0; i < Markers.Count; i++)
			{
				var originalIndex = _originalMarkers.FindIndex(x => x.Name == Markers[i].Name);
				if (originalIndex != -1)
				{
					_markerIndexChanges.Add(originalIndex, i);
				}
			}
		}

		public bool IsMediaDefinitionsEnabled { get; set; }

		/// <summary>
		/// False while no patient or no first name is present; otherwise the stored flag.
		/// </summary>
		public bool IsActiveAddPatientToDB
		{
			get
			{
				if (PatientInformation == null || string.IsNullOrEmpty(PatientInformation.FirstName))
					return false;
				return _isActiveAddPatientToDB;
			}
			set
			{
				_isActiveAddPatientToDB = value;
			}
		}
		/// <summary>
		/// Same rule as IsActiveAddPatientToDB.
		/// </summary>
		public bool IsActiveFixPatientId
		{
			get
			{
				if (PatientInformation == null || string.IsNullOrEmpty(PatientInformation.FirstName))
					return false;
				return _isActiveFixPatientId;
			}
			set
			{
				_isActiveFixPatientId = value;
			}
		}
		public bool IsAnyPatient { get; set; }
		public bool IsActiveAssignFromDB { get; set; }
		public bool IsActiveReAssignFromDB { get; set; }

		bool _isActiveAddPatientToDB;
		bool _isActiveFixPatientId;

		ObservableCollection<MarkerViewModel> _markers;

		/// <summary>
		/// The setter raises no notification; callers raise "Markers" themselves.
		/// </summary>
		public ObservableCollection<MarkerViewModel> Markers
		{
			get { return _markers; }
			set { _markers = value; }
		}
		public RelayCommand OpenEditModeCommand { get; set; }
		public RelayCommand CloseEditModeCommand { get; set; }
		public RelayCommand SaveEditModeCommand { get; set; }
		public MarkerViewModel AddingMarker { get; set; }

		string _addingMarkerName;
		/// <summary>
		/// Setting the name re-evaluates whether the add button is enabled; the abbreviation setter
		/// does the same.
		/// </summary>
		public string AddingMarkerName
		{
			get { return _addingMarkerName; }
			set
			{
				_addingMarkerName = value;
				RaisePropertyChanged(nameof(IsAddMarkerEnabled));
			}
		}

		string _addingMarkerAbbreviation;
		public string AddingMarkerAbbreviation
		{
			get { return _addingMarkerAbbreviation; }
			set
			{
				_addingMarkerAbbreviation = value;
				RaisePropertyChanged(nameof(IsAddMarkerEnabled));
			}
		}

		/// <summary>
		/// _totalTimeLength is whole seconds, so the milliseconds field here is always "00".
		/// </summary>
		public string TotalTimeLength
		{
			get { return SecondsToElapsedFormat(_totalTimeLength); }
		}

		/// <summary>
		/// False when no view manager is attached.
		/// </summary>
		public bool IsRecordingMode
		{
			get
			{
				return ViewManager?.IsRecordingMode ?? false;
			}
		}
		public RecordingInformation RecordingInformation { get; set; }

		int _totalTimeLength;

		public bool IsAddMarkerEnabled
		{
			get
			{
				return !string.IsNullOrEmpty(AddingMarkerAbbreviation) &&
					!string.IsNullOrEmpty(AddingMarkerName);
			}
		}

		ObservableCollection<MediaDefinitionGridModel> _mediaDefinitions;
		public ObservableCollection<MediaDefinitionGridModel> MediaDefinitions
		{
			get => _mediaDefinitions;
			set
			{
				_mediaDefinitions = value;
				RaisePropertyChanged(nameof(MediaDefinitions));
			}
		}

		public bool CanAddMediaDefinition
		{
			get { return MediaDefinitions == null || _mediaDefinitions.Count > 0; }
		}

		/// <summary>
		/// The patient is stored in the child view model; setting it is ignored when that child is
		/// absent, and a non-null patient also updates the window title.
		/// </summary>
		public PatientDto PatientInformation
		{
			get
			{
				return PatientInformationWithActionsControlVM?.PatientInformation;
			}
			set
			{
				if(PatientInformationWithActionsControlVM == null)
				{
					return;
				}
				PatientInformationWithActionsControlVM.SetPatient(value);
				RaisePropertyChanged("PatientInformationWithActionsControlVM");
				if(value != null)
				{
					_updateWindowTitle(value);
				}
			}
		}

		/// <summary>
		/// A patient with no first name or the first name "NoName" leaves the title unchanged.
		/// </summary>
		void _updateWindowTitle(PatientDto patient)
		{
			if (!string.IsNullOrEmpty(patient.FirstName) && patient.FirstName != "NoName")
			{
				ApplicationHelper.SetTitle(patient.FirstName + " " + patient.LastName);
			}
		}

		string _addedFilePath;
		public string AddedFilePath
		{
			get
			{
				return _addedFilePath;
			}
			set
			{
				_addedFilePath = value;
				RaisePropertyChanged(nameof(AddedFilePath));
			}
		}

		double _mediaOffsetValue;
		public double MediaOffsetValue
		{
			get { return _mediaOffsetValue; }
			set
			{
				_mediaOffsetValue = value;
				RaisePropertyChanged(nameof(MediaOffsetValue));
			}
		}
		double _mediaOffsetMaximum;
		/// <summary>
		/// Set together with MediaOffsetMinimum from the selected video's length as its positive
		/// and negative bounds.
		/// </summary>
		public double MediaOffsetMaximum
		{
			get { return _mediaOffsetMaximum; }
			set
			{
				_mediaOffsetMaximum = value;
				RaisePropertyChanged(nameof(MediaOffsetMaximum));
			}
		}
		double _mediaOffsetMinimum;
		public double MediaOffsetMinimum
		{
			get { return _mediaOffsetMinimum; }
			set
			{
				_mediaOffsetMinimum = value;
				RaisePropertyChanged(nameof(MediaOffsetMinimum));
			}
		}

		TimeSpan _addedVideoLength;
		public TimeSpan AddedVideoLength
		{
			get { return _addedVideoLength; }
			set
			{
				_addedVideoLength = value;
				RaisePropertyChanged(nameof(AddedVideoLength));
			}
		}

		/// <summary>
		/// Read from the view manager on every get; raised when a recording starts or ends.
		/// </summary>
		public bool IsPlaying
		{
			get { return ViewManager.IsPlaying; }
		}

		public override bool IsComponentAvailable
		{
			get { return true; }
		}

		public string CleanColorInfoCommandText
		{
			get { return "This marker's color can only be changed from the Options. Go to NF-EEG menu->Home->Options."; }
		}

		/// <summary>
		/// Evaluated lazily against Markers on each read, so it is raised again after every marker
		/// change.
		/// </summary>
		public IEnumerable<PredefinedLiveMarkerDefinition> AvailablePredefinedMarkers
		{
			get
			{
				return PredefinedLiveMarkers.All.Where(p => !Markers.Any(m =>
					string.Equals(m.Name, p.Name, StringComparison.OrdinalIgnoreCase)));
			}
		}

		public override double MinRequiredTemplateWidth
		{
			get { return 1000; }
		}

		public override double MinRequiredTemplateHeight
		{
			get { return 500; }
		}

		/// <summary>
		/// Detaches each handler subscribed in the constructor, disposes the base and restores the
		/// default window title.
		/// </summary>
		public override void Dispose()
		{
			if (_mediaService != null)
			{
				_mediaService.MediaPlayingChangedEvent -= _mediaService_MediaPlayingChangedEvent;
			}
			if (DiagnosisListComboBoxViewModel != null)
			{
				DiagnosisListComboBoxViewModel.SelectedDiagnosesChangedEvent -= _selectedDiagnosesChanged;
			}
			if (PersistentObservationsViewModel != null)
			{
				PersistentObservationsViewModel.SelectedObservationsChangedEvent -= _selectedPersistentObservationsChanged;
			}
			if (PatientInformationWithActionsControlVM != null)
			{
				PatientInformationWithActionsControlVM.PatientChangedEvent -= UpdatePatientDtoEvent;
			}
			base.Dispose();
			ApplicationHelper.SetDefaultTitle();
		}
	}
}
