/*
 * Code-behind for the patient import user control; it only loads the layout defined in its XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Suite.WPF.Views.Workspaces
{
    /// <summary>
    /// Interaction logic for ImportPatient.xaml
    /// </summary>
    public partial class ImportPatient : UserControl
    {
        public ImportPatient()
        {
            InitializeComponent();
        }
    }
}
