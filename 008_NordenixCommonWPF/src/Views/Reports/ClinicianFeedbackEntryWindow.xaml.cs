namespace Nordenix.Common.WPF.Views.Reports
{
    using System.Windows;
    using Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback;
    using Nordenix.CoreUtils.Neurofeedback.Protocol;

    /// <summary>
    /// Interaction logic for ClinicianFeedbackEntryWindow.xaml
    /// </summary>
    public partial class ClinicianFeedbackEntryWindow : Window
    {
        public ClinicianFeedbackEntryWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the view model's chosen neurofeedback types (an edited entry's) as selected; the
        /// mirror below is detached meanwhile, so they are not added to the view model twice.
        /// </summary>
        private void NeurofeedbackTypes_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ClinicianFeedbackEntryViewModel viewModel)
            {
                NeurofeedbackTypes.SelectionChanged -= NeurofeedbackTypes_SelectionChanged;
                foreach (MeasureType type in viewModel.SelectedNeurofeedbackTypes) NeurofeedbackTypes.SelectedItems.Add(type);
                NeurofeedbackTypes.SelectionChanged += NeurofeedbackTypes_SelectionChanged;
            }
        }

        /// <summary>
        /// Mirrors the list's selection into the view model's chosen neurofeedback types.
        /// </summary>
        private void NeurofeedbackTypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.DataContext is ClinicianFeedbackEntryViewModel viewModel)
            {
                foreach (MeasureType removed in e.RemovedItems) viewModel.SelectedNeurofeedbackTypes.Remove(removed);
                foreach (MeasureType added in e.AddedItems) viewModel.SelectedNeurofeedbackTypes.Add(added);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves IsOkClicked unchanged, so the caller reads it as not confirmed.
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before Close so the caller sees it once the window has closed.
            if (this.DataContext is ClinicianFeedbackEntryViewModel viewModel)
            {
                viewModel.IsOkClicked = true;
            }

            this.Close();
        }
    }
}
