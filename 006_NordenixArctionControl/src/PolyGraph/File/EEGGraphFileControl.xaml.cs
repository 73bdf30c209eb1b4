/*
 * Code-behind for the file-view EEG graph: it routes reset, flip-polarity and select-all button
 * clicks to its view model.
 */
using System.Windows.Controls;
using System.Windows;

namespace Nordenix.Arction.Control.PolyGraph.File
{
    /// <summary>
    /// Interaction logic for EEGGraphFileControl.xaml
    /// </summary>
    public partial class EEGGraphFileControl : UserControl
    {
        public EEGGraphFileControl()
        {
            InitializeComponent();
        }
        #region private methods

        /// <summary>
        /// These three handlers require the DataContext to be an EEGPlotFileControlViewModel.
        /// </summary>
        private void ResetDivision(object sender, RoutedEventArgs e)
        {
            (DataContext as EEGPlotFileControlViewModel).ResetDivision();
        }

        private void ResetXLen(object sender, RoutedEventArgs e)
        {
            (DataContext as EEGPlotFileControlViewModel).ResetXLen();
        }

        private void FlipPolarity(object sender, RoutedEventArgs e)
        {
            (DataContext as EEGPlotFileControlViewModel).FlipPolarity();
        }

        /// <summary>
        /// Casts to the base type, so any BaseEEGGraphViewModel context can toggle selection of all
        /// channels.
        /// </summary>
        private void SelectDeselect(object sender, RoutedEventArgs e)
        {
            (DataContext as BaseEEGGraphViewModel).InvokeSelectDeselectAllChannelsEvent();
        }

        #endregion
    }
}
