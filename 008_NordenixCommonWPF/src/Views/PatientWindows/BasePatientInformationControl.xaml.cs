/*
 * Code-behind for a patient-information form that reports edits back to its view model. Each
 * change handler reads the sending control's Name and current value and passes both to
 * UpdateDirtyForm, but only when the DataContext is a BasePatientInformationViewModel; otherwise
 * the edit is ignored. The treatment-plan text handler also copies the text onto the selected
 * patient before reporting. An IsEnabledButtons flag, false by default, is exposed as a dependency
 * property so it can be bound.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zalbezo.Common.WPF.Controls.Input.ComboSelector;
using Nordenix.Common.WPF.ViewModels.PatientWindow;

namespace Nordenix.Common.WPF.Views.PatientWindows
{
    /// <summary>
    /// Interaction logic for BasePatientInformationControl.xaml
    /// </summary>
    public partial class BasePatientInformationControl : UserControl
    {
        public static readonly DependencyProperty IsEnabledButtonsProperty =
            DependencyProperty.Register(
            "IsEnabledButtons",
            typeof(bool),
            typeof(BasePatientInformationControl),
            new PropertyMetadata(false)
        );
        public BasePatientInformationControl()
        {
            InitializeComponent();
        }

        public bool IsEnabledButtons
        {
            get => (bool)GetValue(IsEnabledButtonsProperty);
            set => SetValue(IsEnabledButtonsProperty, value);
        }

        private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as BasePatientInformationViewModel;

            // A cleared date gives a null SelectedDate, which is passed on as a null value rather
            // than a string.
            var selectedDate = ((DatePicker)sender).SelectedDate;
            var formName = ((DatePicker)sender).Name;

            viewModel?.UpdateDirtyForm(formName, selectedDate?.ToString());
        }

        private void ComboSelectorControl_SelectionChanged(object sender, EventArgs e)
        {
            var viewModel = DataContext as BasePatientInformationViewModel;

            var value = string.Empty;
            var formName = string.Empty;

            // A plain ComboBox can report a null or empty SelectedValue when no item is selected,
            // so its Text is used as the value instead.
            if (sender is ComboBox c)
            {
                value = c.SelectedValue?.ToString();

                if (string.IsNullOrEmpty(value))
                    value = c.Text;

                formName = c.Name;
            }
            else if (sender is ComboSelectorControl csc)
            {
                value = csc.SelectedValue;
                formName = csc.Name;
            }

            // For any sender that is neither control type, both the form name and the value stay
            // empty strings.
            viewModel?.UpdateDirtyForm(formName, value);
        }

        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = DataContext as BasePatientInformationViewModel;

            var text = ((TextBox)sender).Text;
            var formName = ((TextBox)sender).Name;

            viewModel?.UpdateDirtyForm(formName, text);
        }

        private void Threat_TextChanged(object sender, TextChangedEventArgs e)
        {
            var viewModel = DataContext as BasePatientInformationViewModel;

            var text = ((TextBox)sender).Text;
            var formName = ((TextBox)sender).Name;

            // The plan text is written straight onto the patient as well as marked dirty; with no
            // selected patient only the dirty mark is made.
            if(viewModel?.SelectedPatient is not null)
                viewModel.SelectedPatient.TreatmentPlan = text;

            viewModel?.UpdateDirtyForm(formName, text);
        }
    }
}
