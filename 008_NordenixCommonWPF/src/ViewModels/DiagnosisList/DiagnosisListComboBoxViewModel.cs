using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Base;
using Nordenix.Common.WPF.Helpers;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;

namespace Nordenix.Common.WPF.ViewModels.DiagnosisList
{

    /// <summary>
    /// Multi-select diagnosis list. None excludes every other choice, and choosing more than
    /// three asks for confirmation once.
    /// </summary>
    public class DiagnosisListComboBoxViewModel : BindableBase
    {
        private readonly IMessageBoxService _messageBoxService;
        private ObservableCollection<PatientDiagnosisType> _selectedDiagnoses;
        private bool _areMoreThan3DiagnosesSelected = false;
        public event EventHandler SelectedDiagnosesChangedEvent;
        public ObservableCollection<PatientDiagnosisType> DiagnosisTypeList { get; set; }

        /// <summary>
        /// Gets the SelectedValue of the ComboBox. 
        /// </summary>
        public ObservableCollection<PatientDiagnosisType> SelectedDiagnoses
        {
            get => _selectedDiagnoses;
            set
            {
                _selectedDiagnoses = value;
                RaisePropertyChanged(nameof(SelectedDiagnoses));
            }
        }

        public DelegateCommand SelectedDiagnosesChangedCommand { get; }

        public DiagnosisListComboBoxViewModel()
        {
            // Add items from the PatientDiagnosisType enum to the list in alphabetical order,
            // except for None and Normal, which are added at the start of the list.
            var orderedDiagnosisTypes = new ObservableCollection<PatientDiagnosisType>(Enum
                .GetValues(typeof(PatientDiagnosisType)).Cast<PatientDiagnosisType>()
                .OrderBy(e => e.ToString()));

            // None and Normal come first; the rest follow in alphabetical order of their names.
            DiagnosisTypeList = new ObservableCollection<PatientDiagnosisType>
            {
                PatientDiagnosisType.None,
                PatientDiagnosisType.Normal
            };

            foreach (var diagnosis in orderedDiagnosisTypes)
            {
                if (diagnosis is not PatientDiagnosisType.None and not PatientDiagnosisType.Normal)
                {
                    DiagnosisTypeList.Add(diagnosis);
                }
            }

            SelectedDiagnoses = new ObservableCollection<PatientDiagnosisType>();

            SelectedDiagnoses.CollectionChanged += SelectedDiagnoses_CollectionChanged;
            
            _messageBoxService = Prism.Ioc.ContainerLocator.Container.Resolve<IMessageBoxService>();
        }

        /// <summary>
        /// Replaces the selection without raising the change handler, so the None and limit
        /// rules do not fire while loading. A null list clears the selection.
        /// </summary>
        public void SetSelectedDiagnoses(List<PatientDiagnosisType> selectedDiagnoses)
        {
            SelectedDiagnoses.CollectionChanged -= SelectedDiagnoses_CollectionChanged;
            SelectedDiagnoses.Clear();
            if (selectedDiagnoses != null)
            {
                foreach (var diagnosis in selectedDiagnoses)
                {
                    SelectedDiagnoses.Add(diagnosis);
                }
            }

            SelectedDiagnoses.CollectionChanged += SelectedDiagnoses_CollectionChanged;
        }

        private void SelectedDiagnoses_CollectionChanged(object sender, EventArgs e)
        {
            // Every change except an add raises the change event here; after that the handler may
            // raise it again at the end.
            if (((NotifyCollectionChangedEventArgs)e).Action != NotifyCollectionChangedAction.Add)
            {
                SelectedDiagnosesChangedEvent?.Invoke(this, EventArgs.Empty);
            }

            if (SelectedDiagnoses.Count <= 0)
            {
                return;
            }

            var lastSelectedValue = SelectedDiagnoses.LastOrDefault();
            // Choosing None last clears all other choices.
            if (lastSelectedValue == PatientDiagnosisType.None) // if None clicked then clear the others
            {
                SetSelectedDiagnoses(new List<PatientDiagnosisType>() { PatientDiagnosisType.None });
            }

            // If None is still present after another choice was added, only the newest choice
            // is kept.
            if (SelectedDiagnoses.Contains(PatientDiagnosisType.None))
            {
                SetSelectedDiagnoses(new List<PatientDiagnosisType>() { lastSelectedValue });
            }

            // The warning is shown only until it is accepted once; after that, more than three is
            // allowed without asking.
            if (!_areMoreThan3DiagnosesSelected && SelectedDiagnoses.Count > 3
                && ((NotifyCollectionChangedEventArgs)e).Action == NotifyCollectionChangedAction.Add)
            {
                if (_messageBoxService.ShowYesNo("Are you sure you want to select more than 3 diagnoses for the patient?", Zalbezo.Common.DataTypes.Enums.CustomDialogIcons.Warning) == Zalbezo.Common.DataTypes.Enums.CustomDialogResults.No)
                {
                    // The handler is detached so removing the newest choice does not run these
                    // rules again.
                    SelectedDiagnoses.CollectionChanged -= SelectedDiagnoses_CollectionChanged;
                    SelectedDiagnoses.Remove(SelectedDiagnoses.Last());
                    SelectedDiagnoses.CollectionChanged += SelectedDiagnoses_CollectionChanged;
                    return;
                }

                _areMoreThan3DiagnosesSelected = true;
            }
            SelectedDiagnosesChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
