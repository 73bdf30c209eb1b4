namespace Nordenix.Common.WPF.Views.Workspaces
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WorkspaceBase.xaml
    /// </summary>
    public partial class WorkspaceBase : UserControl
    {
        public WorkspaceBase()
        {
            // Loads the markup, which holds only an empty grid.
            InitializeComponent();
        }
    }
}
