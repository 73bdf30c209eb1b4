/*
 * Holds the patient list shown in a grid, with loading, highlighting of the selected row, and
 * deletion. GetPatientList fetches the list from the view manager and replaces the Patients
 * collection, flipping IsBusy around the fetch. Delete asks for confirmation, removes the patient
 * through the view manager, reloads the list, then publishes DeletedPatient and raises
 * DeletePatientEvent. SelectPatient recolors the rows and swaps in a new collection, and an
 * AddedPatient aggregator event triggers a reload.
 */
using Prism.Commands;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.ViewManagers;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.Models.Events;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.DataTypes.Enums;
using Zalbezo.Common.ViewModels.Base;

namespace Nordenix.Common.WPF.ViewModels.PatientWindow
{
    public class BasePatientsViewModel : NordenixCommonDocumentComponent<BasePatientWindowViewManager>
    {
        /// <summary>
        /// Grid handed over by LoadedCommand when the view's DataGrid loads.
        /// </summary>
        private DataGrid _dataGrid;

        public EventHandler<PatientDto> SelectPatientEvent;
        public EventHandler<PatientDto> DeletePatientEvent;
        public RelayCommand<DataGrid> LoadedCommand { get; set; }

        public DelegateCommand<object> DeleteCommand { get; }

        public ObservableCollection<PatientDto> Patients { get; set; }
        public PatientDto SelectedPatient { get; set; }
        public bool IsBusy { get; set; }
        async void DeleteCommandHandler(object parameter)
        {
            // The command parameter is the Syncfusion cell data context, and its Record is the
            // row's PatientDto.
            var patient = (parameter as Syncfusion.UI.Xaml.Grid.Cells.DataContextHelper).Record as PatientDto;

            // TrimEnd drops the trailing space when the last name is empty. Only a No answer
            // aborts; any other result goes ahead with deletion.
            if (MessageBoxService.ShowYesNo($"Are you sure you want to delete {(patient.FirstName + " " + patient.LastName).TrimEnd()}?", "Confirm Deletion", CustomDialogIcons.Question) == CustomDialogResults.No) return;

            await ViewManager.RemovePatient(patient);
            // The list is reloaded before listeners are told, so they see the updated Patients.
            await RefreshPatientList();

            EventAggregator.GetEvent<PatientInterComponentEvent>().Publish(new PatientInterComponentEventArgs()
            {
                EventType = PatientInterComponentEventType.DeletedPatient,
                Data = patient
            });

            DeletePatientEvent?.Invoke(this, patient);
        }
        public bool IsReadOnly { get; set; }

        public BasePatientsViewModel(bool isReadOnly = false) : base()
        {
            IsReadOnly = isReadOnly;

            LoadedCommand = new RelayCommand<DataGrid>(Loaded);

            DeleteCommand = new DelegateCommand<object>(DeleteCommandHandler);

            RaisePropertyChanged("isReadOnly");
        }

        public List<PatientDto> GetPatients()
        {
            // Returns a separate List, so callers' changes don't touch the bound collection.
            return Patients.ToList();
        }

        private void Loaded(DataGrid dataGrid)
        {
            _dataGrid = dataGrid;
        }
        async Task GetPatientList()
        {
            // ToggleBusy flips the flag rather than setting it, so every path must toggle exactly
            // twice; the null path below does this before returning.
            ToggleBusy();

            var patients = await ViewManager.GetPatients();

            // A null result keeps the current Patients unchanged.
            if (patients == null)
            {
                ToggleBusy();
                return;
            }
            // The collection is replaced rather than edited, so bindings only see it through the
            // notification that follows.
            Patients = new ObservableCollection<PatientDto>(patients);
            RaisePropertyChanged(nameof(Patients));

            ToggleBusy();
        }
        void ToggleBusy()
        {
            IsBusy = !IsBusy;
            RaisePropertyChanged(nameof(IsBusy));
        }
        public async Task RefreshPatientList()
        {
            await GetPatientList();
        }
        /// <summary>
        /// Example: rows with Ids 1, 2 and 3 and a selectedPatient with Id 2 leave row 2 DarkGray
        /// and the others Transparent, and SelectedPatient becomes the list's own instance. A null
        /// argument clears every highlight and leaves SelectedPatient null.
        /// </summary>
        public void SelectPatient(PatientDto selectedPatient)
        {
            SelectedPatient = null;

            Patients.ToList().ForEach(x =>
            {
                x.Color = Colors.Transparent.ToString();
                if (x.Id == selectedPatient?.Id)
                {
                    SelectedPatient = x;
                    x.Color = Colors.DarkGray.ToString();
                }
            });
            
            // A new collection holding the same objects makes the grid rebind and show the new
            // colors.
            Patients = new ObservableCollection<PatientDto>(Patients.ToList());
            RaisePropertyChanged(nameof(Patients));
            RaisePropertyChanged(nameof(SelectedPatient));
        }

        public void MouseDoubleClick(PatientDto patient) => SelectPatientEvent?.Invoke(this, patient);

        protected override async void PatientInterComponentEventSubscription(PatientInterComponentEventArgs eventArgs)
        {
            // The base handler runs first, then the list reloads, but only for AddedPatient.
            base.PatientInterComponentEventSubscription(eventArgs);
            if (eventArgs.EventType == PatientInterComponentEventType.AddedPatient)
                await RefreshPatientList();
        }
    }
}
