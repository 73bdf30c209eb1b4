/*
 * Patient picker that loads the patient list into a BasePatientsViewModel and binds it to the list
 * control; the constructor blocks until RefreshPatientList finishes. OK closes the window only
 * when a patient is selected, and Cancel clears the selection before closing. After the window
 * closes, the caller reads GetSelectedPatientId, which returns the patient's Id, or -1 when none
 * is selected. Pressing the left mouse button on the title lets the user drag the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Nordenix.Common.WPF.ViewModels.PatientWindow;
using MelroTor.Data.Entities;

namespace MelroTor.WPF.Controls
{
    /// <summary>
    /// Interaction logic for NFEEGPatientSelectionWindow.xaml
    /// </summary>
    public partial class NFEEGPatientSelectionWindow : Window
    {
        private readonly BasePatientsViewModel _patientsViewModel;

        public int GetSelectedPatientId()
        {
            if (_patientsViewModel.SelectedPatient == null)
            {
                return -1;
            }
            return _patientsViewModel.SelectedPatient.Id;
        }

        public NFEEGPatientSelectionWindow(List<Patient> patients)
        {
            InitializeComponent();
            _patientsViewModel = new BasePatientsViewModel(true);
            _patientsViewModel.RefreshPatientList().Wait();
            PatientListControl.DataContext = _patientsViewModel;
        }

        private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            if (_patientsViewModel.SelectedPatient == null)
            {
                return;
            }

            Close();
        }

        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            // Clears the selection so that GetSelectedPatientId returns -1 after Cancel.
            _patientsViewModel.SelectPatient(null);
            Close();
        }
    }
}
