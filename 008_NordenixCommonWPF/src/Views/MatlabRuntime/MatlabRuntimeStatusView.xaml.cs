/*
 * Code-behind for a MATLAB runtime status view; it only builds the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

using Nordenix;

namespace Nordenix.Common.WPF.Views.MatlabRuntime
{
    /// <summary>
	/// Interaction logic for MatlabRuntimeStatusView.xaml
	/// </summary>    
	public partial class MatlabRuntimeStatusView : UserControl
	{
        public MatlabRuntimeStatusView()
        {
            this.InitializeComponent();
        }
	}
}
