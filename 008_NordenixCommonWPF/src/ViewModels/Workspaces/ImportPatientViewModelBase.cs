/*
 * Imports patients from another database file into the current workspace. The user picks a file,
 * and GetPatients reads patients from both that file and the current database. It marks names that
 * already exist, carries over import results from the previous list, and replaces Patients.
 * Checkbox commands toggle single rows by Id and keep the two "select all" flags in sync.
 * ImportCommandHandler imports each selected patient, optionally moves its recordings, and then
 * broadcasts an ImportPatients event. That event makes every listener reload, this view model
 * included. IsBusy is flipped by ToggleBusy, so each call has to be paired with a second one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Graphics;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Common.WPF.Mappings;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.ViewModels.Base;
using Syncfusion.Data.Extensions;

namespace Nordenix.Common.WPF.ViewModels.Workspaces
{
    public class ImportPatientViewModelBase : NordenixCommonDocumentComponent<Models.ViewManagers.WorkspaceViewManagerBase>
    {
        /// <summary>
        /// The row handlers write these fields directly, so the "select all" setters, which
        /// overwrite every row, are not triggered when only the header checkbox needs to change.
        /// </summary>
        private bool _isSelectedAllPatients;
        private bool _isSelectedAllPatientRecordings;

        #region Properties

        public bool IsBusy { get; set; }

        public string SelectedDatabasePath { get; set; }

        public bool IsSelectedDatabase { get; set; }

        #endregion Properties

        public RelayCommand SelectDatabaseCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }
        public RelayCommand ImportCommand { get; set; }
        public RelayCommand<int> PatientSelectionCommand { get; set; }
        public RelayCommand<int> PatientRecordingsMoveSelectionCommand { get; set; }

        public bool IsSelectedAllPatientRecordings
        {
            get => _isSelectedAllPatientRecordings;
            set
            {
                // Writing the same value does nothing; a real change pushes the new value onto
                // every patient row.
                if (_isSelectedAllPatientRecordings == value) return;
                _isSelectedAllPatientRecordings = value;
                _selectAllPatientRecordings(value);
            }
        }

        public bool IsSelectedAllPatients
        {
            get => _isSelectedAllPatients; set
            {
                if (_isSelectedAllPatients == value) return;
                _isSelectedAllPatients = value;
                _selectAllPatients(value);
            }
        }

        /// <summary>
        /// Sets the flag on every row, then swaps in a new collection with the same items and
        /// raises Patients, so bindings re-read the changed flags.
        /// </summary>
        private void _selectAllPatients(bool isSelected)
        {
            Patients.ToList().ForEach(x =>
            {
                x.IsSelected = isSelected;
            });
            Patients = new ObservableCollection<ImportPatientDto>(Patients.ToList());
            RaisePropertyChanged(nameof(Patients));
        }

        private void _selectAllPatientRecordings(bool isSelected)
        {
            Patients.ToList().ForEach(x =>
            {
                x.IsSelectedMoveData = isSelected;
            });
            Patients = new ObservableCollection<ImportPatientDto>(Patients.ToList());
            RaisePropertyChanged(nameof(Patients));
        }

        /// <summary>
        /// GetPatients and Reset later replace this starting instance with a plain
        /// ObservableCollection.
        /// </summary>
        public ObservableCollection<ImportPatientDto> Patients { get; set; } = new ObservableChunkCollection<ImportPatientDto>();

        public ImportPatientViewModelBase()
        {
            SelectDatabaseCommand = new RelayCommand(SelectDatabaseCommandHandler);
            CancelCommand = new RelayCommand(CancelCommandHandler);
            ImportCommand = new RelayCommand(ImportCommandHandler);
            PatientSelectionCommand = new RelayCommand<int>(PatientSelectionCommandHandler);
            PatientRecordingsMoveSelectionCommand = new RelayCommand<int>(PatientRecordingsMoveSelectionCommandHandler);
        }

        private void ToggleBusy()
        {
            IsBusy = !IsBusy;
            RaisePropertyChanged(nameof(IsBusy));
        }

        #region Command Handler

        /// <summary>
        /// Command to import 
        /// </summary>
        public async void ImportCommandHandler()
        {
            // An empty list also gives this warning, because All is true when there are no items.
            if (Patients.All(x => !x.IsSelected))
            {
                MessageBoxService.ShowWarning("No patient(s) selected");
                return;
            }
            else if(Patients.Any(x => x.IsDuplicated && x.IsSelected) && MessageBoxService.ShowOkCancel("It matches the patients who are registered with the same information as the patients marked in red. If the move data option is active, only the patient's registration information will be transferred.", CustomDialogIcons.Warning) == CustomDialogResults.Cancel)
            {
                return;
            }

            ToggleBusy();

            try
            {
            // The recordings to move are looked up relative to the folder of the chosen database
            // file.
            var selectedDirectory = new System.IO.FileInfo(SelectedDatabasePath).Directory.FullName;

            foreach (var importPatient in Patients.Where(x => x.IsSelected))
            {
                // Id is captured before ImportPatient runs, and this captured value is the one
                // MovePatientRecordings receives.
                var oldPatientId = importPatient.Id;
                await ViewManager.ImportPatient(importPatient);

                importPatient.IsImported = true;

                var movingDataCount = 0;

                if (importPatient.IsSelectedMoveData)
                {
                    movingDataCount = ViewManager.MovePatientRecordings(selectedDirectory, oldPatientId, importPatient);
                }

                // When moving is not selected, this shows " 0 records moved".
                importPatient.Description = $" {movingDataCount} records moved";
            }
            }
            catch (Exception ex)
            {
                // An exception stops the loop. Patients handled before it keep IsImported and
                // their description, and the event and reload below still run.
                MessageBoxService.ShowWarning(ex.Message);
            }
            finally
            {
                ToggleBusy();
            }

            // Other components reload, and this view model gets the same event, which reloads
            // Patients as well.
            EventAggregator.GetEvent<PatientInterComponentEvent>()
                .Publish(new PatientInterComponentEventArgs()
                {
                    EventType = PatientInterComponentEventType.ImportPatients
                });

            // When the reload finds a previously imported patient, GetPatients copies IsImported
            // and Description onto the new row, so the message below can still fire.
            await GetPatients();

            if (Patients.Any(x => x.IsImported))
            {
                MessageBoxService.ShowInformation("Patient informations imported.");
            }
        }

        /// <summary>
        /// Command to select database
        /// </summary>
        public async void SelectDatabaseCommandHandler()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Open an Existing Database",
                Filter = "Microsoft Access Database (*.accdb)|*.accdb|Data Base File  (*.db)|*.db"
            };

            // Choosing a file clears the "select all" flags before loading, so old choices are not
            // applied to the new list.
            if (openFileDialog.ShowDialog() == true)
            {
                SelectedDatabasePath = openFileDialog.FileName;
                IsSelectedDatabase = true;

                RaisePropertyChanged(nameof(IsSelectedDatabase));
                RaisePropertyChanged(nameof(SelectedDatabasePath));
                ToggleBusy();
                _resetAllSelections();
                await GetPatients();
                ToggleBusy();
            }
        }

        protected override async void OnPatientInterComponentEvent(PatientInterComponentEventArgs eventArgs)
        {

            // These four event types reload the list. For ImportPatients the list is not cleared,
            // because GetPatients needs the old rows to carry over import state. The reload
            // happens only once a source database has been chosen.
            if (eventArgs.EventType is PatientInterComponentEventType.UpdatedPatient or PatientInterComponentEventType.Reinstate
                            or PatientInterComponentEventType.ImportPatients or PatientInterComponentEventType.ChangedWorkspace)
            {
                // reset patients 
                if (eventArgs.EventType != PatientInterComponentEventType.ImportPatients)
                    Patients.Clear();
                if (SelectedDatabasePath != null)
                    await GetPatients();
            }

            base.OnPatientInterComponentEvent(eventArgs);
        }

        #endregion Command Handler

        private void _resetAllSelections()
        {
            IsSelectedAllPatients = false;
            IsSelectedAllPatientRecordings = false;
            RaisePropertyChanged(nameof(IsSelectedAllPatientRecordings));
            RaisePropertyChanged(nameof(IsSelectedAllPatients));
        }

        #region Private Members

        /// <summary>
        /// Method to get patients
        /// </summary>
        private async Task GetPatients()
        {
            List<ImportPatientDto> resultPatientDto;
            // A call with the selected path reads the source database; the call without a path
            // reads the current one, used to detect duplicates.
            var patients = await ViewManager.ReadPatientsFromDB(SelectedDatabasePath);
            var currentPatients = await ViewManager.ReadPatientsFromDB();

            resultPatientDto = patients.Select(x => PatientMapping.MaptoDTO(x)).ToList();

            resultPatientDto.ForEach(patient =>
            {
                // A duplicate is a current patient with the same first name, last name and birth
                // date; Id is not compared.
                if (currentPatients.Any(x => x.FirstName == patient.FirstName && x.LastName == patient.LastName && x.BirthDate == patient.BirthDate))
                {
                    patient.Color = System.Windows.Media.Colors.DarkRed.ToString();
                    patient.IsDuplicated = true;
                }
                
                // Import state is matched by the same name and birth-date key against the list
                // being replaced, because Ids can differ between databases.
                var importedPatient = Patients.FirstOrDefault(x => x.FirstName == patient.FirstName && x.LastName == patient.LastName && x.BirthDate == patient.BirthDate);

                if(importedPatient is not null)
                {
                    patient.IsImported = importedPatient.IsImported;

                    if (patient.IsImported)
                    {
                        // This is assigned after the duplicate colour, so an imported patient
                        // shows green even though it is also flagged as duplicated.
                        patient.Color = System.Windows.Media.Colors.Green.ToString();
                    }

                    patient.Description = importedPatient.Description;
                }
            });

            Patients = new ObservableCollection<ImportPatientDto>(resultPatientDto);
            // Rebuilt rows start unselected, so the "select all" flags are reset to match.
            _resetAllSelections();
            RaisePropertyChanged(nameof(Patients));
        }

        /// <summary>
        /// Method to reset state data 
        /// </summary>
        private void Reset()
        {
            // Returns the view to its state before a file was chosen, with no path, no rows and no
            // selections.
            Patients = new ObservableCollection<ImportPatientDto>(new List<ImportPatientDto>());
            SelectedDatabasePath = null;
            IsSelectedDatabase = false;
            _resetAllSelections();

            RaisePropertyChanged(nameof(IsSelectedDatabase));
            RaisePropertyChanged(nameof(SelectedDatabasePath));
            RaisePropertyChanged(nameof(Patients));
        }

        #endregion Private Members

        #region Command Handlers

        /// <summary>
        /// Command to reset state data
        /// </summary>
        public void CancelCommandHandler()
        {
            Reset();
        }


        public void PatientRecordingsMoveSelectionCommandHandler(int patientId)
        {
            Patients.ForEach(x =>
            {
                if (patientId == x.Id)
                {
                    x.IsSelectedMoveData = !x.IsSelectedMoveData;
                }
            });

            // Toggles every row with the given Id, then sets the header flag to true only if all
            // rows are marked. For example, with 3 rows where 2 are marked, toggling the third
            // sets it true.
            var isSelectedAllRecordings = Patients.All(x => x.IsSelectedMoveData);

            if (IsSelectedAllPatientRecordings != isSelectedAllRecordings)
            {
                _isSelectedAllPatientRecordings = isSelectedAllRecordings;
                RaisePropertyChanged(nameof(IsSelectedAllPatientRecordings));
            }
        }

        public void PatientSelectionCommandHandler(int patientId)
        {
            Patients.ForEach(x =>
            {
                if (patientId == x.Id)
                {
                    x.IsSelected = !x.IsSelected;
                }
            });

            // Same pattern as the recordings handler: if any row is left unselected, the header
            // checkbox clears without changing the other rows.
            var isSelectedAll = Patients.All(x => x.IsSelected);

            if (IsSelectedAllPatients != isSelectedAll)
            {
                _isSelectedAllPatients = isSelectedAll;
                RaisePropertyChanged(nameof(IsSelectedAllPatients));
            }
        }

        #endregion Command Handlers
    }
}
