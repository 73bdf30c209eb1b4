/*
 * Collects a new patient's details in a PatientDto bound by the view, checks them, and passes them
 * to the view manager for storage. On the add command, the handler checks required fields, then
 * the date of birth, then whether the view manager reports a matching patient; any failure shows
 * an error and stops. On success it awaits the add, publishes an AddedPatient event through the
 * event aggregator carrying the same DTO, and then swaps in a fresh empty DTO. A ChangedWorkspace
 * event also clears the form.
 */
using System;
using Prism.Commands;
using System.Collections.Generic;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.ViewManagers;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.WPF.Models.Events;

namespace Nordenix.Common.WPF.ViewModels.PatientWindow
{
    public class BaseAddPatientViewModel : NordenixCommonDocumentComponent<BasePatientWindowViewManager>
    {
        public DelegateCommand AddPatientCommand { get; }

        public BaseAddPatientViewModel() : base()
        {
            AddingPatient = new PatientDto();

            // The lambda runs as async void, so executing the command returns at the first await
            // inside the handler.
            AddPatientCommand = new DelegateCommand(async () => await AddPatientHandlerAsync());

            // The display strings come from the EthnicityType descriptions, in the order
            // GetDescriptions yields them.
            EthnicityList = new List<string>();
            foreach (var item in EnumHelpers.GetDescriptions(typeof(EthnicityType)))
                EthnicityList.Add(item.ToString());
        }

        public List<string> EthnicityList { get; set; }

        public PatientDto AddingPatient { get; set; }

        private async System.Threading.Tasks.Task AddPatientHandlerAsync()
        {
            // Validate required fields
            var missingFields = new System.Collections.Generic.List<string>();
            
            // Every check runs before anything is reported, so the user sees all missing fields in
            // one message.
            if (string.IsNullOrWhiteSpace(AddingPatient.FirstName))
                missingFields.Add("First Name");
            
            if (string.IsNullOrWhiteSpace(AddingPatient.LastName))
                missingFields.Add("Last Name");
            
            if (string.IsNullOrWhiteSpace(AddingPatient.Ethnicity))
                missingFields.Add("Ethnicity");
            
            // An enum's ToString is never blank, so in practice the NotSelected comparison is what
            // flags this field.
            if (string.IsNullOrWhiteSpace(AddingPatient.Handedness.ToString()) || AddingPatient.Handedness == HandednessType.NotSelected)
                missingFields.Add("Handedness");
            
            // default(DateTime) is 0001-01-01, the value a DTO has when no birth date was ever
            // set.
            if (AddingPatient.BirthDate == default(DateTime))
                missingFields.Add("Birth Date");
            
            if (missingFields.Count > 0)
            {
                // For example, if First Name and Birth Date are missing, the message is the
                // header, then "- First Name" and "- Birth Date", each on its own line.
                var errorMessage = "Please fill in the following required fields:\n- " + string.Join("\n- ", missingFields);
                MessageBoxService.ShowError(errorMessage);
                return;
            }
            
            // This runs only once all fields are present, so the DOB check never sees an unset
            // date.
            if (!AddingPatient.IsDOBValid())
            {
                MessageBoxService.ShowError("Please enter a valid Date of Birth", "DOB Error");
                return;
            }

            if (ViewManager.CheckPatient(AddingPatient))
            {
                MessageBoxService.ShowError("There is a patient with the same name and date of birth.");
                return;
            }

            // The add is awaited before publishing, so subscribers such as the patient list, which
            // reloads on AddedPatient, run after the patient is stored.
            await ViewManager.AddPatientAsync(AddingPatient);

            EventAggregator.GetEvent<PatientInterComponentEvent>().Publish(new PatientInterComponentEventArgs()
            {
                EventType = PatientInterComponentEventType.AddedPatient,
                Data = (AddingPatient)
            });

            // The published event holds the current DTO instance; a new object is swapped in
            // rather than clearing this one, so receivers keep the values they were sent.
            ResetAddingPatient();
        }

        private void ResetAddingPatient()
        {
            AddingPatient = new PatientDto();
            // AddingPatient is an auto-property with no notification, so bindings only move to the
            // new object because of this call.
            RaisePropertyChanged(nameof(AddingPatient));
        }

        protected override async void OnPatientInterComponentEvent(PatientInterComponentEventArgs eventArgs)
        {
            // Changing workspace throws away a half-filled form.
            if (eventArgs.EventType == PatientInterComponentEventType.ChangedWorkspace)
            {
                ResetAddingPatient();
            }

            // The base handler still receives every event, including ChangedWorkspace.
            base.OnPatientInterComponentEvent(eventArgs);
        }
    }
}
