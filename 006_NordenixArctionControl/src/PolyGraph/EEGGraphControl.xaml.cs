/*
 * Code-behind for the EEG graph control: its button handlers forward division reset, X-length
 * reset and select/deselect-all to the view model in DataContext, and a key-up handler copies
 * typed division text into the Division control's Value.
 */
using System.Windows.Controls;

namespace Nordenix.Arction.Control.PolyGraph
{
    /// <summary>
    /// Interaction logic for EEGGraphControl.xaml
    /// </summary>
    public partial class EEGGraphControl : UserControl
    {
        public EEGGraphControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assumes DataContext holds the matching view model; with anything else the as cast gives
        /// null and the call throws.
        /// </summary>
        private void ResetDivision(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.DataContext as EEGGraphViewModel).ResetDivision();
        }

        private void ResetXLen(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.DataContext as EEGGraphViewModel).ResetXLen();
        }

        private void Division_OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Text that doesn't parse as a double leaves Value unchanged.
            if (double.TryParse(Division.Text.ToString(), out double division))
            {
                Division.Value = division;
            }
        }
        private void SelectDeselect(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.DataContext as BaseEEGGraphViewModel).InvokeSelectDeselectAllChannelsEvent();
        }
    }
}
