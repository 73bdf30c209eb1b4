/*
 * Code-behind for a live EEG plot user control; it only builds the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Nordenix.Common.WPF.Views.EEGPlot
{
    /// <summary>
    /// Interaction logic for CommonLiveEEGPlot.xaml
    /// </summary>
    public partial class CommonLiveEEGPlot : UserControl
    {

      
        public CommonLiveEEGPlot()
        {
            InitializeComponent();
        }


       
    }
}
