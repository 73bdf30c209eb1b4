/*
 * Holds one patient's demographic record as a Prism bindable object for WPF binding. Each settable
 * property stores a new value only when it differs from the current one. It then raises
 * PropertyChanged for that property, followed by AnyPropertyChanged, so a listener can watch the
 * whole record through one subscription. The constructor presets a transparent color and a birth
 * date of 1 January 2000. IsSame compares the record with another DTO or with a
 * PatientInformation, and IsDOBValid checks that the birth date lies between 1900 and the present.
 */
using System;
using System.Windows.Media;
using Zalbezo.Common.DataTypes.Enums;
using Nordenix.CoreUtils.NFFile;
using Prism.Mvvm;

namespace Nordenix.Common.WPF.Models.Dtos.Patients
{
    [Serializable]
    public class PatientDto : BindableBase
    {
        private int _id;
        private string _color;
        private string _lastName;
        private string _ethnicity;
        private string _firstName;
        private GenderType _gender;
        private HandednessType _handedness;
        private DateTime _birthDate;
        /// <summary>
        /// Starts as an empty string while the other string fields start null, so a new DTO's
        /// TreatmentPlan is "" and IsSame returns false against a source whose plan is null.
        /// </summary>
        private string _plan = string.Empty;

        /// <summary>
        /// Raised after every effective property change, with both sender and argument set to this
        /// instance, so a handler gets the whole record without casting the sender.
        /// </summary>
        public event EventHandler<PatientDto> AnyPropertyChanged;

        /// <summary>
        /// Goes through the setters, so their guards apply; _birthDate starts at DateTime.MinValue,
        /// so 2000-01-01 differs and is stored. No handler can be attached yet, so nothing is
        /// notified here.
        /// </summary>
        public PatientDto()
        {
            Color = Colors.Transparent.ToString();
            BirthDate = new DateTime(2000, 1, 1);
        }

        private void RaiseAnyPropertyChanged()
        {
            // The null-conditional call makes raising a no-op when nobody has subscribed.
            AnyPropertyChanged?.Invoke(this, this);
        }

        public int Id
        {
            get => _id;
            set
            {
                // Assigning the current value raises neither event, and every setter below repeats
                // this guard. The string setters compare by content with ==, so assigning an equal
                // string instance is also ignored.
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(nameof(Id));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public string Color
        {
            get => _color;
            set
            {
                if (_color != value)
                {
                    _color = value;
                    RaisePropertyChanged(nameof(Color));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    RaisePropertyChanged(nameof(LastName));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public string Ethnicity
        {
            get => _ethnicity;
            set
            {
                if (_ethnicity != value)
                {
                    _ethnicity = value;
                    RaisePropertyChanged(nameof(Ethnicity));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    RaisePropertyChanged(nameof(FirstName));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public GenderType Gender
        {
            get => _gender;
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    RaisePropertyChanged(nameof(Gender));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public HandednessType Handedness
        {
            get => _handedness;
            set
            {
                if (_handedness != value)
                {
                    _handedness = value;
                    RaisePropertyChanged(nameof(Handedness));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public DateTime BirthDate
        {
            get => _birthDate;
            set
            {
                if (_birthDate != value)
                {
                    _birthDate = value;
                    RaisePropertyChanged(nameof(BirthDate));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        public string TreatmentPlan
        {
            get => _plan;
            set
            {
                if (_plan != value)
                {
                    _plan = value;
                    RaisePropertyChanged(nameof(TreatmentPlan));
                    RaiseAnyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Formats with the current culture's short date pattern (for example 1/1/2000 under en-US)
        /// and drops the time of day.
        /// </summary>
        public string ShortDate => BirthDate.ToString("d");

        /// <summary>
        /// Error to show in datagrid for patient detail
        /// </summary>
        public string Error { get; }

        /// <summary>
        /// Checks if the date of birth is valid.
        /// </summary>
        public bool IsDOBValid()
        {
            // The lower bound is inclusive and the upper one is exclusive against the local
            // current time. So 1900-01-01 passes, 1899-12-31 fails, and any moment later than now
            // fails.
            return this.BirthDate >= new DateTime(1900, 1, 1) && this.BirthDate < DateTime.Now;
        }

        /// <summary>
        /// Checks if all properties are the same as the supplied patient information
        /// </summary>
        public bool IsSame(PatientDto info)
        {
            // A null argument is never the same, so the method returns false rather than throwing.
            if (info == null)
                return false;

            // Color is not compared, so two DTOs that differ only in color count as the same.
            // BirthDate must match to the tick, including the time of day.
            return Id == info.Id &&
                FirstName == info.FirstName &&
                LastName == info.LastName &&
                Gender == info.Gender &&
                Handedness == info.Handedness &&
                Ethnicity == info.Ethnicity &&
                TreatmentPlan == info.TreatmentPlan &&
                BirthDate == info.BirthDate;

        }
        /// <summary>
        /// Checks if all properties are the same as the supplied patient information
        /// </summary>
        public bool IsSame(PatientInformation info)
        {
            if (info == null)
                return false;

            // Gender and Handedness are matched by their enum member names against
            // PatientInformation's string fields, so a value stored as a number or with different
            // casing does not match. The DTO's Id is compared with PatientId.
            return (Id == info.PatientId &&
                    FirstName == info.FirstName &&
                    LastName == info.LastName &&
                Gender.ToString() == info.Gender &&
                Handedness.ToString() == info.Handedness &&
                Ethnicity == info.Ethnicity &&
                TreatmentPlan == info.TreatmentPlan &&
                BirthDate == info.DateOfBirth);
        }
    }
}
