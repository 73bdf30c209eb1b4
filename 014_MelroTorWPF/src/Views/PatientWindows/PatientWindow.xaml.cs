/*
 * Code-behind for the patient window; double-clicking a recording row in its grid logs the action
 * and opens that recording through the window's view model.
 */
using System.Windows.Input;
using Nordenix.Common.Scenarios.Helpers;
using MelroTor.WPF.ViewModels.PatientWindow;

namespace MelroTor.WPF.Views.PatientWindows;

/// <summary>
/// Interaction logic for PatientWindow.xaml
/// </summary>
public partial class PatientWindow
{
    public PatientWindow()
    {
        InitializeComponent();
    }

    private void PatientRecordings_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Only a selected RecordingDto counts, so a double-click on an empty area or header
        // returns here before anything is logged.
        var recording = (sender as System.Windows.Controls.DataGrid).SelectedItem as MelroTor.WPF.Models.Dtos.Patients.RecordingDto;
        if( null == recording )
            return;
        var viewModel = DataContext as PatientWindowViewModel;

        NordenixLogHelper.AddUserAction("Patient Recordings double click.");

        // The recording opens only when DataContext is a PatientWindowViewModel.
        if (viewModel is not null)
            viewModel.OpenRecording(recording);
    }
}
