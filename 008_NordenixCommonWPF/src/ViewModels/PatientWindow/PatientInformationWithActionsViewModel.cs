/*
 * Shows a document's patient and decides which patient actions to enable by comparing that patient
 * with the database. Patient data arrives through SetPatient, RefreshFromDocument, the edit event
 * of the embedded BasePatientInformationViewModel, or the assign command. All but the edit event
 * rerun UpdatePatientButtons, which queries the view manager and raises the action flags. The add
 * and fix commands write through the view manager, reload the patient from the document, and
 * publish PatientInterComponentEvent for other components. PatientChangedEvent passes a changed
 * patient to its subscribers.
 */
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Mappings;
using Nordenix.Common.WPF.Models;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Common.WPF.Models.ViewManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Nordenix.Common.WPF.ViewModels.PatientWindow
{
    public class PatientInformationWithActionsViewModel : NordenixCommonDocumentComponent<BasePatientWindowViewManager>
    {
        private readonly IAppService _appService;
        public BasePatientInformationViewModel PatientInformationViewModel { get; }
        public DelegateCommand AssignPatientCommand { get; }
        public DelegateCommand AddPatientCommand { get; }
        public DelegateCommand FixPatientIdCommand { get; }
        public EventHandler<PatientDto>? PatientChangedEvent;
        private bool _isActiveAddPatientToDB;
        /// <summary>
        /// Both action flags read false while there is no patient or the first name is empty,
        /// whatever value was last stored.
        /// </summary>
        public bool IsActiveAddPatientToDB { get { if (PatientInformation == null || string.IsNullOrEmpty(PatientInformation.FirstName))
                    return false;
                return _isActiveAddPatientToDB; } set { _isActiveAddPatientToDB = value; } }
        private bool _isActiveFixPatientId;
        public bool IsActiveFixPatientId { get { if (PatientInformation == null || string.IsNullOrEmpty(PatientInformation.FirstName)) 
                    return false; 
                return _isActiveFixPatientId; } set { _isActiveFixPatientId = value; } }
        public bool IsAnyPatient { get; set; }
        public bool IsActiveAssignFromDB { get; set; }
        public bool IsActiveReAssignFromDB { get; set; }
        private PatientDto _patientInformation;
        public PatientDto PatientInformation
        {
            get { return _patientInformation; }
            private set { _patientInformation = value; }
        }

        /// <summary>
        /// The edit-event subscription made here is removed again in Dispose.
        /// </summary>
        public PatientInformationWithActionsViewModel(IAppService appService)
        {
            _appService = appService;
            PatientInformationViewModel = new BasePatientInformationViewModel();
            PatientInformationViewModel.UpdatePatientDtoEvent += _updatePatientDtoEventHandler;
            AssignPatientCommand = new DelegateCommand(_assignPatientCommandHandler);
            AddPatientCommand = new DelegateCommand(async () => await _addPatientCommandHandler());
            FixPatientIdCommand = new DelegateCommand(_fixPatientIdCommandHandler);
        }
        public void SetPatient(PatientDto patient)
        {
            PatientInformation = patient;
            UpdatePatientButtons();
            PatientInformationViewModel.SetPatient(PatientInformation);
            RaisePropertyChanged("PatientInformationViewModel");
            RaisePropertyChanged("PatientInformation");
        }
        /// <summary>
        /// Returns without updates when the document's patient IsSame as the one shown, so
        /// unchanged data causes no database queries or notifications.
        /// </summary>
        public void RefreshFromDocument()
        {
            var patient = ViewManager.GetPatientInformationAsync(PatientInformation);
            if(PatientInformation is not null && PatientInformation.IsSame(patient))
                return;
            PatientInformation = patient;
            UpdatePatientButtons();
            PatientInformationViewModel.SetPatient(PatientInformation);
            RaisePropertyChanged("PatientInformationViewModel");
            RaisePropertyChanged("PatientInformation");
        }
        /// <summary>
        /// Keeps the existing object when the edited data IsSame, yet still forwards the current
        /// patient to PatientChangedEvent; the action flags are not recomputed here.
        /// </summary>
        private void _updatePatientDtoEventHandler(object sender, PatientDto e)
        {
            if(!e.IsSame(PatientInformation))
                PatientInformation = e;
            PatientChangedEvent?.Invoke(this, PatientInformation);
        }
        /// <summary>
        /// Runs as async void: callers continue before the flags change, and notifications are
        /// raised only after both database lookups finish. A null patient is first replaced with an
        /// empty PatientDto, so the name and birth-date lookup has an object to read.
        /// </summary>
        public async void UpdatePatientButtons()
        {
            if (PatientInformation == null) PatientInformation = new PatientDto();
            var patients = await ViewManager.GetPatients();
            if (patients == null) return;
            IsAnyPatient = patients.Any();
            var patient = await ViewManager.GetPatientFromDBAsync(PatientInformation.FirstName, PatientInformation.LastName, PatientInformation.BirthDate);
            if (patient is not null && patient.Id != PatientInformation.Id) IsActiveFixPatientId = true;
            // Every flag is cleared before being derived, so only the cases below can turn one on.
            IsActiveAddPatientToDB = false;
            IsActiveAssignFromDB = false;
            IsActiveReAssignFromDB = false;
            IsActiveFixPatientId = false;
            var isPatientIdEmpty = PatientInformation is null;
            var isPatientNotInDB = patient is null;
            var isPatientInDBSame = patient is not null && patient.Id == PatientInformation.Id;
            var isPatientInDBDifferent = !isPatientNotInDB && patient.Id != PatientInformation.Id;

            if (isPatientIdEmpty)
                IsActiveAssignFromDB = true;
            // Traced cases: no database match enables add and assign; a match with the same Id
            // enables reassign; a match with another Id enables fix and, through the line after,
            // assign. Example: document Id 5 and a database record Id 7 with the same name and
            // birth date give fix and assign on, add and reassign off.
            if (isPatientNotInDB)
            {
                IsActiveAddPatientToDB = true;
                IsActiveAssignFromDB = true;
            }
            if (isPatientInDBSame)
                IsActiveReAssignFromDB = true;
            if (isPatientInDBDifferent)
                IsActiveFixPatientId = true;
            IsActiveAssignFromDB = IsActiveAssignFromDB || IsActiveFixPatientId;
            PatientInformationViewModel.SetPatientIdMisMatch(IsActiveFixPatientId);
            RaisePropertyChanged("IsActiveAddPatientToDB");
            RaisePropertyChanged("IsAnyPatient");
            RaisePropertyChanged("IsActiveAssignFromDB");
            RaisePropertyChanged("IsActiveReAssignFromDB");
            RaisePropertyChanged("IsActiveFixPatientId");
        }

        /// <summary>
        /// An empty patient list shows a message instead of opening the window, and a negative
        /// selected Id returns without any change.
        /// </summary>
        private void _assignPatientCommandHandler()
        {
            var patients = ViewManager.GetPatients().Result;
            if (patients == null)
                return;
            if (!patients.Any())
            {
                MessageBoxService.ShowInformation("There is no patient record in the database.");
                return;
            }
            var patientSelectionWindow = new Controls.PatientSelectionWindow();
            _appService.BindPopupToMainWindow(patientSelectionWindow);
            patientSelectionWindow.ShowDialog();
            var selectedId = patientSelectionWindow.GetSelectedPatientId();

            if (selectedId < 0) return;
            var patient = patients.FirstOrDefault(x => x.Id == selectedId);
            PatientInformation = PatientMapping.MaptoDTO(patient);
            UpdatePatientButtons();
            PatientInformationViewModel.SetPatient(PatientInformation);
            RaisePropertyChanged("PatientInformationViewModel");
            RaisePropertyChanged("PatientInformation");
            PatientChangedEvent?.Invoke(this, PatientInformation);
        }

        /// <summary>
        /// An invalid birth date is rejected before the database is touched. A failure while adding
        /// shows the exception message, then returns without refreshing or publishing anything.
        /// </summary>
        private async Task _addPatientCommandHandler()
        {
            if (!PatientInformation.IsDOBValid())
            {
                MessageBoxService.ShowError("Please enter a valid Date of Birth", "DOB Error");
                return;
            }
            PatientDto? addedPatient;
            try 
            {
                addedPatient = await ViewManager.AddPatientAndLinkToDocumentAsync(PatientInformation);
            }
            catch(Exception e) 
            { 
                MessageBoxService.ShowError(e.Message, "Database Access Error");
                return;
            }
            // The shown patient is reloaded from the document after linking. The added patient is
            // then announced twice, first as AddedPatient and then as
            // UpdatedRecordingPatientInformation.
            RefreshFromDocument();
            UpdatePatientButtons();
                        
            PatientChangedEvent?.Invoke(this, addedPatient);
            EventAggregator.GetEvent<PatientInterComponentEvent>()
                .Publish(new PatientInterComponentEventArgs() { 
                    EventType = PatientInterComponentEventType.AddedPatient,
                    Data = addedPatient });
            EventAggregator.GetEvent<PatientInterComponentEvent>()
                .Publish(new PatientInterComponentEventArgs() { 
                    EventType = PatientInterComponentEventType.UpdatedRecordingPatientInformation, 
                    Data = addedPatient });
        }

        /// <summary>
        /// Writes the database record that matches the shown name and birth date into the document,
        /// then reloads it, so the shown Id follows the database.
        /// </summary>
        private void _fixPatientIdCommandHandler()
        {
            var patient = ViewManager.GetPatientFromDBAsync(PatientInformation.FirstName, PatientInformation.LastName, PatientInformation.BirthDate).Result;
            ViewManager.SetPatientInformationToDocument(patient);
            RefreshFromDocument();
            UpdatePatientButtons();
            EventAggregator.GetEvent<PatientInterComponentEvent>()
                .Publish(new PatientInterComponentEventArgs() { 
                    EventType = PatientInterComponentEventType.UpdatedRecordingPatientInformation  });
        }

        public override void Dispose()
        {
            // Unsubscribing before base disposal stops the child view model from calling back into
            // this instance.
            if(PatientInformationViewModel!=null)
                PatientInformationViewModel.UpdatePatientDtoEvent -= _updatePatientDtoEventHandler;
            base.Dispose();
        }
    }
}
