/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace Nordenix.GenesisSleep.WPF.Views
{
    public partial class Dashboard : UserControl
    {
        public Dashboard()
        {
            InitializeComponent();
        }
    }
}
