using System.Windows.Controls;

namespace Nordenix.Arction.Control.HeadMap
{
    /// <summary>
    /// Interaction logic for HeadMapControl.xaml
    /// </summary>
    public partial class HeadMapControl : UserControl
    {
        /// <summary>
        /// Holds an empty grid named Chart for a chart to be placed in.
        /// </summary>
        public HeadMapControl()
        {
            InitializeComponent();
        }
    }
}
