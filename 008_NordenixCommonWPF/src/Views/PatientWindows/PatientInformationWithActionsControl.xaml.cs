/*
 * Code-behind for a patient-information-with-actions user control; its constructor does nothing
 * beyond loading the control's markup content.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Views.PatientWindows
{
    /// <summary>
    /// Interaction logic for PatientInformationWithActionsControl.xaml
    /// </summary>
    public partial class PatientInformationWithActionsControl : UserControl
    {
        public PatientInformationWithActionsControl()
        {
            InitializeComponent();
        }
    }
}
