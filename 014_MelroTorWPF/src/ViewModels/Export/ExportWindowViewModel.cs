/*
 * Backs the export options dialog, exposing channel view, montage, filter and analysis-time
 * choices as bindable properties. The window registers itself through OnLoadedCommand, and Export
 * or Cancel can only close it after that. Export sets IsConfirmed before closing, while Cancel
 * closes without touching it. Choosing ViewA forces the LinkedEars montage and disables the
 * montage choice. SetChannelViewTypes can narrow the offered channel views after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.PowerProcessing;
using MelroTor.WPF.Controls;
using MelroTor.WPF.Models.Enums;
using Prism.Commands;
using Prism.Mvvm;

namespace MelroTor.WPF.ViewModels.Export
{
    public class ExportWindowViewModel : BindableBase
    {
        public DelegateCommand ExportCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand DefaultCommand { get; }
        public ICommand OnLoadedCommand { get; }
        /// <summary>
        /// Set only by the export command and never reset, so a reused instance stays confirmed
        /// after one export.
        /// </summary>
        public bool IsConfirmed { get; private set; }
        public ObservableCollection<ChannelViewType> ChannelViewTypes { get; }
        private ChannelViewType _selectedChannelViewType;

        public ChannelViewType SelectedChannelViewType
        {
            get => _selectedChannelViewType;
            set
            {
                // The montage side effects run only on an actual change. ViewA pins the montage to
                // LinkedEars and locks its selector, while any other view unlocks it but keeps the
                // current montage.
                if (_selectedChannelViewType == value) return;
                if (value == ChannelViewType.ViewA)
                {
                    IsMontageTypesEnabled = false;
                    SelectedMontageType = MontageType.LinkedEars;
                }
                else
                {
                    IsMontageTypesEnabled = true;
                }

                _selectedChannelViewType = value;
                RaisePropertyChanged(nameof(SelectedChannelViewType));
            }
        }

        private bool _isMontageTypesEnabled;
        public bool IsMontageTypesEnabled
        {
            get => _isMontageTypesEnabled;
            set
            {
                if (_isMontageTypesEnabled == value) return;
                _isMontageTypesEnabled = value;
                RaisePropertyChanged(nameof(IsMontageTypesEnabled));
            }
        }

        public ObservableCollection<MontageType> MontageTypes { get; }

        private MontageType _selectedMontageType;

        public MontageType SelectedMontageType
        {
            get => _selectedMontageType;
            set
            {
                if (_selectedMontageType == value) return;
                _selectedMontageType = value;
                RaisePropertyChanged(nameof(SelectedMontageType));
            }
        }

        /// <summary>
        /// Recomputed from SelectedFilterType on every read.
        /// </summary>
        public bool IsRaw => SelectedFilterType == FilterType.Raw;

        private FilterType _selectedFilterType;

        public FilterType SelectedFilterType
        {
            get => _selectedFilterType;
            set
            {
                // With no equality check, every assignment raises PropertyChanged, even when the
                // value is the same.
                _selectedFilterType = value;
                RaisePropertyChanged(nameof(SelectedFilterType));
            }
        }

        public ObservableCollection<AnalysisTimeType> AnalysisTimeTypes { get; }

        private AnalysisTimeType _selectedAnalysisTimeType;

        public AnalysisTimeType SelectedAnalysisTimeType
        {
            get => _selectedAnalysisTimeType;
            set
            {
                _selectedAnalysisTimeType = value;
                RaisePropertyChanged(nameof(SelectedAnalysisTimeType));
            }
        }


        private ExportWindow _control;

        public ExportWindowViewModel()
        {
            ExportCommand = new DelegateCommand(_exportCommandHandler);
            CancelCommand = new DelegateCommand(_closeWindow);
            DefaultCommand = new DelegateCommand(_setDefaultValues);
            OnLoadedCommand = new DelegateCommand<ExportWindow>(_onLoadedCommandHandler);

            // Each list holds every value of its enum; the montage and analysis-time selections
            // start at the first value.
            var montageTypeEnum = System.Enum.GetValues<MontageType>();
            MontageTypes = new ObservableCollection<MontageType>(montageTypeEnum);
            SelectedMontageType = MontageTypes.FirstOrDefault();

            var analysisTimeTypeEnum = System.Enum.GetValues<AnalysisTimeType>();
            AnalysisTimeTypes = new ObservableCollection<AnalysisTimeType>(analysisTimeTypeEnum);
            SelectedAnalysisTimeType = AnalysisTimeTypes.FirstOrDefault();

            var channelViewTypeEnum = System.Enum.GetValues<ChannelViewType>();
            ChannelViewTypes = new ObservableCollection<ChannelViewType>(channelViewTypeEnum);
            // Goes through the setter, so LinkedEars is forced and the selector disabled, unless
            // the field already equals ViewA and the setter returns early.
            SelectedChannelViewType = ChannelViewType.ViewA;
        }

        public void SetChannelViewTypes(List<ChannelViewType> channelViewTypes)
        {
            // The list is cleared before the check, so a null or empty argument leaves no channel
            // views and keeps the old selection.
            ChannelViewTypes.Clear();

            if (channelViewTypes == null || !channelViewTypes.Any()) return;

            foreach (var channelViewType in channelViewTypes)
            {
                ChannelViewTypes.Add(channelViewType);
            }
            _setDefaultSelectedChannelViewType();
        }

        private void _setDefaultSelectedChannelViewType()
        {
            // ViewA wins when offered; otherwise the first entry is chosen, or the enum default if
            // the list is empty.
            if (ChannelViewTypes.Contains(ChannelViewType.ViewA))
            {
                SelectedChannelViewType = ChannelViewType.ViewA;
            }
            else
            {
                SelectedChannelViewType = ChannelViewTypes.FirstOrDefault();
            }
        }

        private void _setDefaultValues()
        {
            // The channel view uses the same preference as SetChannelViewTypes, then montage,
            // analysis time and filter return to LinkedEars, WholeData and Raw.
            _setDefaultSelectedChannelViewType();
            SelectedMontageType = MontageType.LinkedEars;
            SelectedAnalysisTimeType = AnalysisTimeType.WholeData;
            SelectedFilterType = FilterType.Raw;
        }

        private void _closeWindow()
        {
            _control?.Close();
        }

        private void _onLoadedCommandHandler(ExportWindow control)
        {
            // Only the first window passed in is kept; later loads are ignored.
            if (_control == null)
            {
                _control = control;
            }
        }

        private void _exportCommandHandler()
        {
            IsConfirmed = true;
            _closeWindow();
        }
    }
}
