/*
 * Code-behind of the dashboard page; it only loads its XAML.
 */
using System.Windows.Controls;

namespace SelbeLor.Views
{
    public partial class Dashboard : UserControl
    {
        public Dashboard()
        {
            InitializeComponent();
        }
    }
}
