using System.Windows.Controls;

namespace SelbeLor.Views
{
    public partial class ERPGraph : UserControl
    {
        public ERPGraph()
        {
            InitializeComponent();
        }
    }
}
