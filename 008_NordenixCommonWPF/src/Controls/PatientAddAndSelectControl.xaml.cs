/*
 * Combines an add-patient area with a patient list. It creates a fresh add-patient view model as
 * the add area's data context and re-raises the list's selection event with this control as the
 * sender. The selected patient id is read straight from the inner list control.
 */
using Nordenix.Common.WPF.Models.Dtos.Patients;
using Nordenix.Common.WPF.ViewModels.PatientWindow;
using System;
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Controls
{
    /// <summary>
    /// Interaction logic for PatientAddAndSelectControl.xaml
    /// </summary>
    public partial class PatientAddAndSelectControl : UserControl
    {
        public event EventHandler<PatientDto> SelectPatientEvent;

        private BaseAddPatientViewModel _addPatientVM;

        public PatientAddAndSelectControl()
        {
            InitializeComponent();
            _addPatientVM = new BaseAddPatientViewModel();
            addPatientControl.DataContext = _addPatientVM;
            patientsControl.SelectPatientEvent += PatientsControl_SelectPatientEvent;
        }

   

        private void PatientsControl_SelectPatientEvent(object sender, PatientDto e)
        {
            SelectPatientEvent?.Invoke(this, e);
        }

        public int GetSelectedPatientId()
        {
            return patientsControl.GetSelectedPatientId();
        }
    }
}
