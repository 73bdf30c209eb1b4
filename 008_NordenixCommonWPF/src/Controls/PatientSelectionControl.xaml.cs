/*
 * Loads the patient list into a view model and binds it to the list control. It then re-raises the
 * view model's selection event with this control as the sender. GetSelectedPatientId returns -1
 * when nothing is selected, so callers can test for no selection without a null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.ViewModels.PatientWindow;

namespace Nordenix.Common.WPF.Controls
{
    /// <summary>
    /// Interaction logic for PatientSelectionControl.xaml
    /// </summary>
    public partial class PatientSelectionControl : UserControl
    {
        private readonly BasePatientsViewModel _patientsViewModel;

        public event EventHandler<PatientDto> SelectPatientEvent;

        public int GetSelectedPatientId()
        {
            return _patientsViewModel.SelectedPatient == null ?
                -1 : _patientsViewModel.SelectedPatient.Id;
        }

        private void _selectPatientEventHandler(object sender, PatientDto e)
        {
            SelectPatientEvent?.Invoke(this, e);
        }

        public PatientSelectionControl()
        {
            InitializeComponent();
            _patientsViewModel = new BasePatientsViewModel(true);
            // Wait blocks the constructor until the refresh task finishes, so the list is loaded
            // before the event is wired and the data context is set.
            _patientsViewModel.RefreshPatientList().Wait();
            _patientsViewModel.SelectPatientEvent += _selectPatientEventHandler;
            PatientListControl.DataContext = _patientsViewModel;
        }
    }
}
