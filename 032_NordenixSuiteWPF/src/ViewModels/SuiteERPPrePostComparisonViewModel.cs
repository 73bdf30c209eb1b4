/*
 * Extends the ERP pre/post comparison view model with a choice between the Oddball and Go task
 * types and a separate IsGo flag. The constructor fills the list of choices, selects the first one
 * and starts with an empty selection of clean set files. Both setters raise a change notification
 * only when the value actually differs.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Nordenix.Common.WPF.Interfaces;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.ViewModels.Reports;

namespace Nordenix.Suite.WPF.ViewModels
{
    public class SuiteERPPrePostComparisonViewModel : ERPPrePostComparisonViewModel
    {
        private ERPTaskType _selectedTaskType;
        private bool _isGo;
        public SuiteERPPrePostComparisonViewModel(ICommonSettingsService settingsService, IMessageBoxService messageBoxService) : base(settingsService, messageBoxService)
        {
            ERPTaskTypes = new ObservableCollection<ERPTaskType>() { ERPTaskType.Oddball, ERPTaskType.Go };
            // The property has a plain auto-setter, so the list change is announced here by hand.
            RaisePropertyChanged(nameof(ERPTaskTypes));
            // Assigning through the setter makes Oddball the initial selection.
            SelectedTaskType = ERPTaskTypes.First();

            // Starts empty, so the selection is a real collection rather than null.
            SelectedCleanSetFiles = new ObservableCollection<CleanSetFileModel>();
        }
        public ObservableCollection<ERPTaskType> ERPTaskTypes { get; set; }
        public ERPTaskType SelectedTaskType
        {
            get { return _selectedTaskType; }
            set
            {
                if (_selectedTaskType != value)
                {
                    _selectedTaskType = value;
                    RaisePropertyChanged(nameof(SelectedTaskType));
                }
            }
        }
        /// <summary>
        /// Nothing in this class ties IsGo to SelectedTaskType; each is set on its own.
        /// </summary>
        public bool IsGo
        {
            get { return _isGo; }
            set
            {
                if (_isGo != value)
                {
                    _isGo = value;
                    RaisePropertyChanged(nameof(IsGo));
                }
            }
        }
    }
}
