/*
 * Dialog wrapping a patient list with OK and Cancel, both of which close the window. Only Cancel
 * sets the flag that makes GetSelectedPatientId return -1. OK or closing the window otherwise
 * returns the list's current selection.
 */
using System.Windows;

namespace Nordenix.Common.WPF.Controls
{
    /// <summary>
    /// Interaction logic for PatientSelectionWindow.xaml
    /// </summary>
    public partial class PatientSelectionWindow : Window
    {
        bool _isCancelled;

        public PatientSelectionWindow()
        {
            InitializeComponent();
        }

        public int GetSelectedPatientId()
        {
            if (_isCancelled)
                return -1;

            return PatientListControl.GetSelectedPatientId();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CancelClicked(object sender, RoutedEventArgs e)
        {
            _isCancelled = true;
            this.Close();
        }
    }
}
