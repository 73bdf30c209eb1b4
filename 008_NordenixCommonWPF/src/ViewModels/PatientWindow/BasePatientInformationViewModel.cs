/*
 * Shows one selected patient for editing, tracks whether the edits differ from the stored record,
 * and saves or reverts them. SetPatient stores the live DTO, subscribes to its AnyPropertyChanged,
 * and keeps a snapshot built by mapping the DTO to a patient and back. Reset detaches the handler
 * and clears the selection. Cancel re-selects the snapshot, while update saves through the view
 * manager and then notifies UpdatePatientEvent, UpdatePatientDtoEvent and an UpdatedPatient
 * aggregator event. UpdateDirtyForm compares one field's text with the record in the view
 * manager's patient list, not with the snapshot.
 */
using Prism.Commands;
using System;
using Zalbezo.CoreUtils.Helpers;
using System.Collections.Generic;
using System.Linq;
using Nordenix.Common.WPF.Mappings;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.ViewManagers;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.Common.WPF.Models.Events;

namespace Nordenix.Common.WPF.ViewModels.PatientWindow
{
    public class BasePatientInformationViewModel : NordenixCommonDocumentComponent<BasePatientWindowViewManager>
    {
        /// <summary>
        /// These are plain delegate fields rather than events, so any holder can add handlers,
        /// replace them or invoke them.
        /// </summary>
        public EventHandler<int> CancelModificationEvent;
        public EventHandler<int> UpdatePatientEvent;
        public EventHandler<PatientDto> UpdatePatientDtoEvent;

        public DelegateCommand UpdatePatientModificationCommand { get; }
        public DelegateCommand CancelPatientModificationCommand { get; }
        public PatientDto SelectedPatient { get; set; }
        /// <summary>
        /// Snapshot restored by cancel; Reset keeps it unless includeOriginals is true.
        /// </summary>
        PatientDto OriginalSelectedPatient { get; set; }
        public bool IsDirty { get; set; }
        public List<string> EthnicityList { get; set; }

        public bool IsSelectedPatient => SelectedPatient != null;

        /// <summary>
        /// Stores the flag exactly as passed. The property's own setter raises nothing, so callers
        /// must go through this method for the view to update.
        /// </summary>
        public void SetPatientIdMisMatch(bool match)
        {
            IsPatientIdMisMatch = match;
            RaisePropertyChanged(nameof(IsPatientIdMisMatch));
        }

        public bool IsPatientIdMisMatch { get; set; }

        public BasePatientInformationViewModel()
        {
            CancelPatientModificationCommand = new DelegateCommand(CancelPatientModificationHandler);
            UpdatePatientModificationCommand = new DelegateCommand(_updatePatientModificationHandler);

            EthnicityList = new List<string>();
            foreach (var item in EnumHelpers.GetDescriptions(typeof(EthnicityType)))
                EthnicityList.Add(item.ToString());
        }

        public void SetPatient(PatientDto patient)
        {
            // Handlers attached to a previously selected DTO are not removed here; Reset does
            // that, which is why cancel calls Reset before SetPatient.
            SelectedPatient = patient;
            if (SelectedPatient != null)
                SelectedPatient.AnyPropertyChanged += _anyPropertyChangedHandler;

            if (SelectedPatient != null)
                _raiseUpdatePatientDtoEvent();

            // The snapshot is made by mapping the DTO to a patient and back, not by keeping this
            // reference.
            OriginalSelectedPatient = patient == null ? null : PatientMapping.MaptoDTO(PatientMapping.MaptoPatient(patient));

            RaisePropertyChanged(nameof(IsSelectedPatient));
            RaisePropertyChanged(nameof(SelectedPatient));
        }

        /// <summary>
        /// By default the snapshot survives, which cancel relies on.
        /// </summary>
        public void Reset(bool includeOriginals = false)
        {
            if (SelectedPatient != null)
                SelectedPatient.AnyPropertyChanged -= _anyPropertyChangedHandler;

            SelectedPatient = null;

            if (includeOriginals) OriginalSelectedPatient = null;

            IsDirty = false;

            RaisePropertyChanged(nameof(IsDirty));
            RaisePropertyChanged(nameof(IsSelectedPatient));
            RaisePropertyChanged(nameof(SelectedPatient));
        }

        void CancelPatientModificationHandler()
        {
            // Reset detaches the handler from the edited DTO and leaves the snapshot in place for
            // the next line.
            Reset();
            // The old snapshot becomes the live patient, and SetPatient takes a new snapshot from
            // it.
            SetPatient(OriginalSelectedPatient);

            CancelModificationEvent?.Invoke(this, SelectedPatient.Id);
        }

        /// <summary>
        /// name is a PatientDto property name and value is the text the view currently shows for
        /// it.
        /// </summary>
        public void UpdateDirtyForm(string name, string value)
        {
            if (!IsSelectedPatient || value == null)
                return;

            // .Result blocks until the list is fetched. The baseline is the stored record with the
            // same Id.
            Nordenix.Common.WPF.Models.Dtos.Patients.PatientDto original = ViewManager.GetPatientsNoError().Result?.FirstOrDefault(x => x.Id == SelectedPatient.Id);

            if (original == null)
                return;

            // fix stored values for enums
            var lookupProperty = original.GetType().GetProperties().FirstOrDefault(x => x.Name == name);
            // For enum properties, the displayed description is turned back into the enum's name,
            // so it can be compared with the stored value's ToString.
            if (lookupProperty != null && lookupProperty.PropertyType.IsEnum)
                value = EnumHelpers.GetValueFromDescription(value, lookupProperty.PropertyType).ToString();

            // clean up displayed values
            if (value != null)
            {
                // Three-part text keeps only its first part: "3/4/2020 12:00:00 AM" becomes
                // "3/4/2020".
                var split = value.Split(' ');
                if (split.Length == 3)
                    value = split[0];
            }

            // roll out our own comparator
            if (lookupProperty == null) return;

            var isDirty = false;

            // When the stored value parses as a date, only the calendar dates are compared, and
            // new text that won't parse leaves the form clean. Any other value is compared as
            // exact string text, with a null stored value treated as empty.
            if (DateTime.TryParse(lookupProperty.GetValue(original)?.ToString(), out DateTime oldDate))
            {
                if (DateTime.TryParse(value, out DateTime newDate))
                    isDirty = oldDate.Date != newDate.Date;
            }
            else isDirty = !(lookupProperty.GetValue(original)?.ToString() ?? string.Empty).Equals(value);

            // Change notification is raised only when the flag actually flips.
            if (IsDirty != isDirty)
            {
                IsDirty = isDirty;
                RaisePropertyChanged(nameof(IsDirty));
            }
        }

        void _updatePatientModificationHandler()
        {
            if (SelectedPatient == null) return;

            if (!SelectedPatient.IsDOBValid())
            {
                MessageBoxService.ShowError("Please enter a valid Date of Birth", "DOB Error");
                return;
            }

            // Wait blocks the calling thread until the save finishes, so the notifications below
            // follow the stored update.
            ViewManager.UpdatePatient(SelectedPatient).Wait();

            UpdatePatientEvent?.Invoke(this, SelectedPatient.Id);

            // When the stored record is found, the Id text always equals its own Id, so this
            // clears the dirty flag after a save.
            UpdateDirtyForm("Id", SelectedPatient.Id.ToString());
            _raiseUpdatePatientDtoEvent();

            EventAggregator.GetEvent<PatientInterComponentEvent>().Publish(new PatientInterComponentEventArgs()
            {
                EventType = PatientInterComponentEventType.UpdatedPatient,
                Data = SelectedPatient
            });
        }

        void _anyPropertyChangedHandler(object sender, PatientDto e) => _raiseUpdatePatientDtoEvent();

        /// <summary>
        /// The sender is passed as null, and the current SelectedPatient is sent even when the
        /// change came from another DTO.
        /// </summary>
        void _raiseUpdatePatientDtoEvent() => UpdatePatientDtoEvent?.Invoke(null, SelectedPatient);
    }
}
