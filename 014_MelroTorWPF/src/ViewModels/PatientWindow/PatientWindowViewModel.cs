/*
 * Drives a patient browser made of a patient list view model, a form view model for the selected
 * patient's details, and the recording files of that patient. Selecting a patient goes through
 * SelectPatient, which stores the id in _selectedPatientId and hands a JSON deep copy to both
 * child view models. ShowFiles then loads that patient's recordings on a worker thread. Child view
 * model events are attached and detached together in RegisterViewManagerEvents. Shared events for
 * recording state, list refresh and file close keep IsPlaying, the list and the selection current.
 */
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.CoreUtils.NFFile.Models;
using MelroTor.WPF.Models.Dtos;
using MelroTor.WPF.Models.Dtos.Patients;
using MelroTor.WPF.Models.Events;
using MelroTor.WPF.Models.ViewManagers;
using MelroTor.WPF.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.PatientWindow;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Nordenix.Common.WPF.Models.Events;
using System.Windows.Threading;

namespace MelroTor.WPF.ViewModels.PatientWindow
{
    public class PatientWindowViewModel : NordenixDocumentComponent<PatientWindowViewManager>
    {
        #region Static members

        /// <summary>
        /// Copies a patient by a Json.NET serialize/deserialize round trip, so the view models get
        /// an object separate from the instance in the list; null in gives null out.
        /// </summary>
        internal static PatientDto DeepClone(PatientDto patient)
        {
            if (patient == null)
            {
                return null;
            }

            var json = JsonConvert.SerializeObject(patient);
            return JsonConvert.DeserializeObject<PatientDto>(json);
        }
        #endregion

        #region Property definition

        private DataGrid _dataGrid;

        public override string Header => "Patient Window";

        public RelayCommand<DataGrid> LoadedCommand { get; set; }
        public DelegateCommand AddPatientCommand { get; }
        public RelayCommand<RecordingDto> UpdateRecordingPatientInformationCommand { get; }

        public bool IsBusy { get; set; }

        /// <summary>
        /// Derived from _selectedPatientId, where 0 means no selection; Reset and SelectPatient
        /// raise change for it after assigning the id.
        /// </summary>
        public bool IsSelectedPatient => _selectedPatientId != 0;

        /// <summary>
        /// Read through from the view manager; OnInterComponentEvent raises its change when a
        /// recording starts, ends or changes mode.
        /// </summary>
        public bool IsPlaying => ViewManager.IsPlaying;
        #endregion
        #region data members

        private int _selectedPatientId { get; set; }
        public BasePatientsViewModel PatientsVM { get; set; } = new BasePatientsViewModel(false);
        public ObservableCollection<RecordingDto> PatientRecordings { get; set; }

        public BasePatientInformationViewModel PatientInformationVM { get; set; } = new BasePatientInformationViewModel();
        public BaseAddPatientViewModel AddPatientVM { get; set; } = new BaseAddPatientViewModel();
        #endregion

        private void Loaded(DataGrid dataGrid)
        {
            _dataGrid = dataGrid;
        }

        public PatientWindowViewModel() : base()
        {
            LoadedCommand = new RelayCommand<DataGrid>(Loaded);
            UpdateRecordingPatientInformationCommand = new RelayCommand<RecordingDto>(UpdateRecordingPatientInformationCommandHandler);

            // Starts the first patient list load without awaiting the returned task, then Reset
            // puts the selection and form into their empty state.
            PatientsVM.RefreshPatientList();
            PassComponentAvailable = true;
            Reset();
        }

        protected override async void OnInterComponentEvent(InterComponentEventArgs eventArgs)
        {
            switch (eventArgs.EventType)
            {
                case InterComponentEventType.RecordingModeChanged:
                case InterComponentEventType.RecordingStarted:
                case InterComponentEventType.RecordingEnded:
                    RaisePropertyChanged(nameof(IsPlaying));
                    break;
            }

            base.OnInterComponentEvent(eventArgs);
        }

        protected override async void OnPatientInterComponentEvent(PatientInterComponentEventArgs eventArgs)
        {
            switch (eventArgs.EventType)
            {
                case PatientInterComponentEventType.RefreshPatientList:
                    await PatientsVM.RefreshPatientList();
                    break;
                // Resetting the selection or closing a file clears the selection and form before
                // the list is reloaded.
                case PatientInterComponentEventType.PatientSelectionAndFilterReset:
                case PatientInterComponentEventType.CloseFile:
                    Reset();
                    await PatientsVM.RefreshPatientList();
                    break;
            }

            base.OnPatientInterComponentEvent(eventArgs);
        }

        private void Reset()
        {
            _selectedPatientId = 0;
            RaisePropertyChanged(nameof(IsSelectedPatient));
            PatientInformationVM.Reset();
        }

        /// <summary>
        /// Selecting the patient that is already selected swaps the id to 0, so the lookup searches
        /// for Id 0 and, if no such patient exists, returns with the current selection unchanged.
        /// Any exception is logged, not rethrown.
        /// </summary>
        public async Task SelectPatient(int patientId)
        {
            try
            {
                if (_selectedPatientId == patientId)
                {
                    patientId = 0;
                }

                var patient = DeepClone(PatientsVM.GetPatients().FirstOrDefault(x => x.Id == patientId));

                if (patient == null)
                {
                    return;
                }

                PatientsVM.SelectPatient(patient);
                PatientInformationVM.SetPatient(patient);
                // The id is stored only after a patient is found, so a failed lookup keeps the
                // previous selection.
                _selectedPatientId = patientId;
                RaisePropertyChanged(nameof(IsSelectedPatient));
            }
            catch (Exception ex)
            {
                await NordenixLogHelper.LogForDiagnosticsAsync(ex, "SelectPatient Error");
            }
        }
        /// <summary>
        /// Does nothing without a selected patient. The query runs on the thread pool, the
        /// collection is replaced on the UI dispatcher, and IsBusy is restored in finally even if
        /// loading or logging throws.
        /// </summary>
        public async void ShowFiles()
        {
            if (_selectedPatientId == 0)
            {
                return;
            }

            ToggleBusy();
            try
            {
                List<RecordingDto> files;
                try
                {
                    files = await Task.Run(() => ViewManager.GetPatientRecordingFiles(_selectedPatientId));

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PatientRecordings = new ObservableCollection<RecordingDto>(files);
                        RaisePropertyChanged(nameof(PatientRecordings));
                    });
                }
                catch (Exception ex)
                {
                    await NordenixLogHelper.LogForDiagnosticsAsync(ex, "ShowFiles error");
                }
            }
            finally
            {
                ToggleBusy();
            }
        }

        /// <summary>
        /// Flips rather than sets the flag, so every call must be paired with a second one;
        /// ShowFiles does this with its try/finally.
        /// </summary>
        private void ToggleBusy()
        {
            IsBusy = !IsBusy;
            RaisePropertyChanged(nameof(IsBusy));
        }

        internal void UpdateDirtyForm(string name, string value)
        {
            PatientInformationVM.UpdateDirtyForm(name, value);
        }

        #region Subscribed Events

        private void _deletePatientEventHandler(object sender, PatientDto e)
        {
            Reset();
        }


        private void _selectPatientEventHandler(object sender, PatientDto e)
        {
            // SelectPatient has no await outside its catch block, so it has already set
            // _selectedPatientId when ShowFiles reads it, even though its task is not awaited.
            SelectPatient(e.Id);
            ShowFiles();
        }

        #endregion
        /// <summary>
        /// Clearing the stored id first makes SelectPatient treat patientId as a new selection
        /// instead of deselecting it, which reloads the listed patient's clone into the form.
        /// </summary>
        public void _cancelModificationEventHandler(object sender, int patientId)
        {
            _selectedPatientId = 0;
            SelectPatient(patientId);
        }

        private void _updatePatientEventHandler(object sender, int e)
        {
            // Blocks until the list has reloaded, so the lookup in SelectPatient sees the updated
            // patient data.
            PatientsVM.RefreshPatientList().Wait();

            // The id is saved and the field cleared so the later SelectPatient call re-selects the
            // same patient rather than toggling it off.
            var selectedPatientId = _selectedPatientId;
            _selectedPatientId = 0;

            ShowFiles();
            UpdateDirtyForm("Id", _selectedPatientId.ToString());
            SelectPatient(selectedPatientId);
        }

        /// <summary>
        /// Assigns the recording file to the currently selected patient. A save refused by the view
        /// manager, or an exception, shows an error and skips the file list refresh, which runs
        /// only on success.
        /// </summary>
        private void UpdateRecordingPatientInformationCommandHandler(RecordingDto dto)
        {
            try
            {
                var result = ViewManager.UpdateRecordingPatientInformation(dto.FilePath, _selectedPatientId);
                if (!result.CanSave)
                {
                    MessageBoxService.ShowError(result.Message);
                    return;
                }
            }
            catch (Exception ex)
            {
                
                MessageBoxService.ShowError(ex.Message, "Database Access Error");
                
                return;
            }
            
            ShowFiles();
        }
        #region Override 

        /// <summary>
        /// Subscribes or unsubscribes the four child view model handlers as a matched set, so a
        /// call with true detaches everything that a call with false attached.
        /// </summary>
        protected override void RegisterViewManagerEvents(bool shallUnRegister)
        {
            if (shallUnRegister)
            {
                PatientsVM.SelectPatientEvent -= _selectPatientEventHandler;
                PatientsVM.DeletePatientEvent -= _deletePatientEventHandler;
                PatientInformationVM.CancelModificationEvent -= _cancelModificationEventHandler;
                PatientInformationVM.UpdatePatientEvent -= _updatePatientEventHandler;
            }
            else
            {
                PatientsVM.SelectPatientEvent += _selectPatientEventHandler;
                PatientsVM.DeletePatientEvent += _deletePatientEventHandler;
                PatientInformationVM.UpdatePatientEvent += _updatePatientEventHandler;
                PatientInformationVM.CancelModificationEvent += _cancelModificationEventHandler;
            }

            base.RegisterViewManagerEvents(shallUnRegister);
        }

        #endregion

        #region Public Interface
        /// <summary>
        /// Refuses while the view manager reports playing; otherwise publishes OpenRecordingCommand
        /// carrying the file path for whichever component handles opening.
        /// </summary>
        public void OpenRecording(RecordingDto info)
        {
            if (ViewManager.IsPlaying)
            {
                MessageBoxService.ShowInformation("You cannot open a file during recording.");
                return;
            }

            EventAggregator.GetEvent<InterComponentEvent>().Publish(new InterComponentEventArgs
            {
                EventType = InterComponentEventType.OpenRecordingCommand,
                Data = new OpenRecordingModel()
                {
                    FileName = info.FilePath
                }
            });
        }
        #endregion
    }
}
