using System.Windows.Controls;

namespace RalvidorInterface.Impedance
{
    /// <summary>
    /// Interaction logic for RalvidorImpedanceControl.xaml
    /// </summary>
    public partial class RalvidorImpedanceControl : UserControl
    {
        /// <summary>
        /// All layout and state live in the XAML and in RalvidorImpedanceViewModel.
        /// </summary>
        public RalvidorImpedanceControl()
        {
            InitializeComponent();
        }
    }
}
