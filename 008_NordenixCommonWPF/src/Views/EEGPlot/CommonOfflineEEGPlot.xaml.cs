/*
 * Code-behind for an offline EEG plot user control; it only builds the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Views.EEGPlot
{
    /// <summary>
    /// Interaction logic for CommonOfflineEEGPlot.xaml
    /// </summary>
    public partial class CommonOfflineEEGPlot : UserControl
    {
        public CommonOfflineEEGPlot()
        {
            InitializeComponent();
        }

       
    }
}
