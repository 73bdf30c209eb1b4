/*
 * Code-behind for an add-patient user control; its constructor does nothing beyond loading the
 * control's markup-defined content.
 */
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Views.PatientWindows
{
    /// <summary>
    /// Interaction logic for BaseAddPatientControl.xaml
    /// </summary>
    public partial class BaseAddPatientControl : UserControl
    {
        public BaseAddPatientControl()
        {
            InitializeComponent();
        }
    }
}
