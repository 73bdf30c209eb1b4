/*
 * Code-behind for a user control whose constructor only loads its markup, with no further logic.
 */
namespace Nordenix.Common.WPF.Views.Workspaces
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ImportPatientsBase.xaml
    /// </summary>
    public partial class ImportPatientsBase : UserControl
    {
        public ImportPatientsBase()
        {
            InitializeComponent();
        }
    }
}
