#region

using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.Events;
using MelroTor.WPF.Mappings;
using MelroTor.WPF.ViewModels.Base;
using Nordenix.Suite.WPF.Models.ViewManagers;
using Zalbezo.Common.ViewModels.Base;
using Syncfusion.Data.Extensions;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.DataTypes.Graphics;
using System.Collections.Generic;

#endregion

namespace Nordenix.Suite.WPF.ViewModels.Workspaces
{
    /// <summary>
    /// The import patient view model.
    /// </summary>
    public class ImportPatientViewModel : NordenixDocumentComponent<WorkspaceViewManager>
    {
        /// <summary>
        /// The _is selected all patients.
        /// </summary>
        private bool _isSelectedAllPatients;

        /// <summary>
        /// The _is selected all patient recordings.
        /// </summary>
        private bool _isSelectedAllPatientRecordings;

        /// <summary>
        /// Gets or sets a value indicating whether is busy.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Gets or sets the selected database path.
        /// </summary>
        public string SelectedDatabasePath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is selected database.
        /// </summary>
        public bool IsSelectedDatabase { get; set; }

        /// <summary>
        /// Gets or sets the select database command.
        /// </summary>
        public RelayCommand SelectDatabaseCommand { get; set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        public RelayCommand CancelCommand { get; set; }

        /// <summary>
        /// Gets or sets the import command.
        /// </summary>
        public RelayCommand ImportCommand { get; set; }

        /// <summary>
        /// Gets or sets the patient selection command.
        /// </summary>
        public RelayCommand<int> PatientSelectionCommand { get; set; }

        /// <summary>
        /// Gets or sets the patient recordings move selection command.
        /// </summary>
        public RelayCommand<int> PatientRecordingsMoveSelectionCommand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is selected all patient recordings.
        /// </summary>
        public bool IsSelectedAllPatientRecordings
        {
            // Backing field is read directly so that setting it from the per-row handlers does not
            // re-run the bulk selection.
            get => _isSelectedAllPatientRecordings;

            set
            {
                // Skipping an unchanged value keeps a repeated binding write from rebuilding the
                // whole list again.
                if (_isSelectedAllPatientRecordings == value)
                    return;

                _isSelectedAllPatientRecordings = value;

                // Every row follows the header checkbox, so turning it off also clears any rows
                // picked one by one.
                _selectAllPatientRecordings(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is selected all patients.
        /// </summary>
        public bool IsSelectedAllPatients
        {
            get => _isSelectedAllPatients;

            set
            {
                if (_isSelectedAllPatients == value)
                    return;

                _isSelectedAllPatients = value;

                _selectAllPatients(value);
            }
        }

        #region Core

        /// <summary>
        /// The _select all patients.
        /// </summary>
        /// <param name="isSelected">
        /// The is selected.
        /// </param>
        private void _selectAllPatients(bool isSelected)
        {
            // Rows are changed in place first, then the collection is rebuilt so bound views pick
            // up flags that the rows may not announce themselves.
            Patients.ToList().ForEach(x => x.IsSelected = isSelected);

            // The rebuilt list is a plain ObservableCollection, not the chunk collection the
            // property starts with.
            Patients = new ObservableCollection<ImportPatientDto>(Patients.ToList());

            RaisePropertyChanged("Patients");
        }

        /// <summary>
        /// The _select all patient recordings.
        /// </summary>
        /// <param name="isSelected">
        /// The is selected.
        /// </param>
        private void _selectAllPatientRecordings(bool isSelected)
        {
            // Same rebuild as for patient selection, applied to the move-data flag.
            Patients.ToList().ForEach(x => x.IsSelectedMoveData = isSelected);

            Patients = new ObservableCollection<ImportPatientDto>(Patients.ToList());

            RaisePropertyChanged("Patients");
        }

        #endregion

        /// <summary>
        /// Gets or sets the patients.
        /// </summary>
        public ObservableCollection<ImportPatientDto> Patients { get; set; } =
            new ObservableChunkCollection<ImportPatientDto>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportPatientViewModel"/> class.
        /// </summary>
        public ImportPatientViewModel()
        {
            SelectDatabaseCommand = new(SelectDatabaseCommandHandler);

            CancelCommand = new RelayCommand(CancelCommandHandler);

            ImportCommand = new RelayCommand(ImportCommandHandler);

            PatientSelectionCommand = new(PatientSelectionCommandHandler);

            PatientRecordingsMoveSelectionCommand = new(PatientRecordingsMoveSelectionCommandHandler);
        }

        /// <summary>
        /// The toggle busy.
        /// </summary>
        private void ToggleBusy()
        {
            IsBusy = !IsBusy;

            RaisePropertyChanged("IsBusy");
        }

        /// <summary>
        /// The import command handler.
        /// </summary>
        public async void ImportCommandHandler()
        {
            // Also true for an empty list, so importing with no database loaded only shows the
            // warning.
            if (Patients.All(x => x.IsSelected == false))
            {
                MessageBoxService.ShowWarning("No patient(s) selected");

                return;
            }

            // Duplicates only prompt when they are selected; unselected red rows never block the
            // import.
            if (Patients.Any(x => x.IsDuplicated && x.IsSelected))
                if (MessageBoxService.ShowOkCancel("It matches the patients who are registered with the same information as the patients marked in red. If the move data option is active, only the patient's registration information will be transferred.", CustomDialogIcons.Warning) ==
                    CustomDialogResults.Cancel)
                    return;

            ToggleBusy();

            try
            {
            // Recordings are moved from the folder that holds the chosen database file, not from
            // the file path itself.
            var databaseDirectoryPath = new FileInfo(SelectedDatabasePath).Directory.FullName;

            foreach (var patient in Patients.Where(x => x.IsSelected))
            {
                // Patients are imported one at a time, awaiting each, so a failure stops the loop.
                var oldPatientId = patient.Id;
                await ViewManager.ImportPatient(patient);

                // Set before moving recordings so the row counts as imported even when no data is
                // moved.
                patient.IsImported = true;

                var countMoved = 0;

                if (patient.IsSelectedMoveData)
                    countMoved = ViewManager.MovePatientRecordings(databaseDirectoryPath, oldPatientId, patient);

                // Patients without move data still get a note, reading " 0 records moved".
                patient.Description = $" {countMoved} records moved";
            }
            }
            catch (Exception ex)
            {
                MessageBoxService.ShowWarning(ex.Message);
            }
            finally
            {
                ToggleBusy();
            }

            // Other components are told to refresh after all imports have finished, not once per
            // patient.
            EventAggregator.GetEvent<PatientInterComponentEvent>().Publish(new PatientInterComponentEventArgs
            {
                EventType = PatientInterComponentEventType.ImportPatients
            });

            // Reloading keeps the imported flag and note by matching on name and birth date
            // against the list still held here.
            await GetPatients();

            // Checked after the reload, so it relies on GetPatients carrying the imported flag
            // over.
            if (Patients.Any(x => x.IsImported == true))
                MessageBoxService.ShowInformation("Patient information imported.");
        }

        /// <summary>
        /// The select database command handler.
        /// </summary>
        public async void SelectDatabaseCommandHandler()
        {
            var openFileDialog = new OpenFileDialog
            {
                Title = "Open an Existing Database",
                Filter = @"Microsoft Access Database (*.accdb)|*.accdb|Data Base File  (*.db)|*.db"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                // Path and flag are published before loading so the view can show the chosen file
                // while busy.
                SelectedDatabasePath = openFileDialog.FileName;
                IsSelectedDatabase = true;

                RaisePropertyChanged("IsSelectedDatabase");
                RaisePropertyChanged("SelectedDatabasePath");

                ToggleBusy();

                // Clears both header checkboxes before the new list appears so they do not carry
                // over from another file.
                _resetAllSelections();

                await GetPatients();

                ToggleBusy();
            }
        }

        /// <summary>
        /// The on patient inter component event.
        /// </summary>
        /// <param name="eventArgs">
        /// The event args.
        /// </param>
        protected override async void OnPatientInterComponentEvent(
            PatientInterComponentEventArgs eventArgs)
        {
            // Any change to the local patient set can change which rows count as duplicates, so
            // the list is reloaded.
            if (eventArgs.EventType == PatientInterComponentEventType.AddedPatient
                || eventArgs.EventType == PatientInterComponentEventType.UpdatedPatient
                || eventArgs.EventType == PatientInterComponentEventType.ExportPatient
                || eventArgs.EventType == PatientInterComponentEventType.DeletedPatient)
            {
                // Cleared first, which also drops the imported flags and notes that GetPatients
                // would otherwise carry over.
                Patients.Clear();

                if (SelectedDatabasePath != null)
                    await GetPatients();
            }

            base.OnPatientInterComponentEvent(eventArgs);
        }

        /// <summary>
        /// The _reset all selections.
        /// </summary>
        private void _resetAllSelections()
        {
            IsSelectedAllPatients = false;

            IsSelectedAllPatientRecordings = false;

            // Raised explicitly because the setters skip notification when the value is already
            // false.
            RaisePropertyChanged("IsSelectedAllPatientRecordings");

            RaisePropertyChanged("IsSelectedAllPatients");
        }

        /// <summary>
        /// The get patients.
        /// </summary>
        private async Task GetPatients()
        {
            // Reads the chosen file; passing null reads the application's own patient database for
            // comparison.
            var databasePatients = await ViewManager.ReadPatientsFromDB(SelectedDatabasePath);

            var currentPatients = await ViewManager.ReadPatientsFromDB(null);

            var patientsList = databasePatients.Select(x => x.MaptoDTO()).ToList();

            patientsList.ForEach(patient =>
            {
                // A duplicate is a same first name, last name and birth date match; the id is not
                // compared.
                if (currentPatients.Any(x => x.FirstName == patient.FirstName && x.LastName == patient.LastName &&
                                             x.BirthDate == patient.BirthDate))
                {
                    // Colour is stored as a string, such as "#FF8B0000" for DarkRed.
                    patient.Color = System.Windows.Media.Colors.DarkRed.ToString();
                    patient.IsDuplicated = true;
                }

                // Looks up the previous list so results from an earlier import survive the reload.
                var previousPatient = Patients.FirstOrDefault(x =>
                    x.FirstName == patient.FirstName && x.LastName == patient.LastName &&
                    x.BirthDate == patient.BirthDate);

                if (previousPatient != null)
                {
                    patient.IsImported = previousPatient.IsImported;

                    // Green overrides the duplicate red once a patient is imported, though
                    // IsDuplicated stays true.
                    if (patient.IsImported) patient.Color = System.Windows.Media.Colors.Green.ToString();

                    patient.Description = previousPatient.Description;
                }
            });

            Patients = new(patientsList);

            // Reset happens after assigning the new list so the bulk setters act on the fresh
            // rows.
            _resetAllSelections();

            RaisePropertyChanged("Patients");
        }

        /// <summary>
        /// The reset.
        /// </summary>
        private void Reset()
        {
            Patients = new ObservableCollection<ImportPatientDto>(new List<ImportPatientDto>());

            SelectedDatabasePath = null;

            IsSelectedDatabase = false;

            _resetAllSelections();

            RaisePropertyChanged("IsSelectedDatabase");

            RaisePropertyChanged("SelectedDatabasePath");

            RaisePropertyChanged("Patients");
        }

        /// <summary>
        /// The cancel command handler.
        /// </summary>
        public void CancelCommandHandler()
        {
            Reset();
        }

        /// <summary>
        /// The patient recordings move selection command handler.
        /// </summary>
        /// <param name="patientId">
        /// The patient id.
        /// </param>
        public void PatientRecordingsMoveSelectionCommandHandler(int patientId)
        {
            // Toggles every row with that id; ids are assumed unique within the loaded file.
            Patients.ForEach(x =>
            {
                if (patientId == x.Id)
                    x.IsSelectedMoveData = !x.IsSelectedMoveData;
            });

            var isAllPatientRecordings = Patients.All(x => x.IsSelectedMoveData);

            if (IsSelectedAllPatientRecordings != isAllPatientRecordings)
            {
                // Only the field is written, so matching the header to the rows does not change
                // any row.
                _isSelectedAllPatientRecordings = isAllPatientRecordings;

                RaisePropertyChanged("IsSelectedAllPatientRecordings");
            }
        }

        /// <summary>
        /// The patient selection command handler.
        /// </summary>
        /// <param name="patientId">
        /// The patient id.
        /// </param>
        public void PatientSelectionCommandHandler(int patientId)
        {
            // Toggles the row, then the header follows whether every row is now selected.
            Patients.ForEach(x =>
            {
                if (patientId == x.Id)
                    x.IsSelected = !x.IsSelected;
            });

            // True for an empty list, which ticks the header with no rows.
            var isAllPatients = Patients.All(x => x.IsSelected);

            if (IsSelectedAllPatients != isAllPatients)
            {
                _isSelectedAllPatients = isAllPatients;

                RaisePropertyChanged("IsSelectedAllPatients");
            }
        }
    }
}
