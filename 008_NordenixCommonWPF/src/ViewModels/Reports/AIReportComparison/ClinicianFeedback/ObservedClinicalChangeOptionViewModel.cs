/*
 * Wraps one ObservedClinicalChange value as a selectable option whose display text is the enum's
 * description, for a checklist of changes.
 */
using Nordenix.Common.Cloud.Models;
using Zalbezo.CoreUtils.Helpers;
using Prism.Mvvm;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback
{
    public class ObservedClinicalChangeOptionViewModel : BindableBase
    {
        private bool _isSelected;

        public ObservedClinicalChange Value { get; }

        public string DisplayName { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // No equality check, so every set raises the change notification.
                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        public ObservedClinicalChangeOptionViewModel(ObservedClinicalChange value)
        {
            Value = value;
            DisplayName = EnumHelpers.GetDescription(value);
        }
    }
}
