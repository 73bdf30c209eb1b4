using System.Windows.Controls;

namespace SelbeLor.UserControls.TestControls
{
    /// <summary>
    /// Interaction logic for VisualTestControl.xaml
    /// </summary>
    public partial class VisualTestControl : UserControl
    {
        /// <summary>
        /// All behaviour lives in the view model bound to this view.
        /// </summary>
        public VisualTestControl()
        {
            InitializeComponent();
        }
    }
}
