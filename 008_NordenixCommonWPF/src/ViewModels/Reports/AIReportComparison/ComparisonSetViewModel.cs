/*
 * Groups the recording files for one comparison set and works out, from their checked state,
 * whether the set has an ERP file, qualifies for an AI summary and matches the chosen ERP task
 * type. Files come in through AddFile, which subscribes to each file's StateChanged and
 * RemoveRequested events. A file's remove request unsubscribes it and removes it from Files. Every
 * change to the collection or to a file's checked state re-raises notifications for the derived
 * properties and forwards StateChanged to the set's own subscribers. ToModel copies only the
 * checked files into the plain comparison set model.
 */
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using static Nordenix.Common.WPF.Models.AIReportComparison.ErpTaskConfiguration;
using static Nordenix.Common.WPF.Models.AIReportComparison.ErpTaskConfigurationExtensions;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison
{
    public class ComparisonSetViewModel : NordenixViewModelBase
    {
        private int _setNumber;
        private string? _validationMessage;
        private ERPTaskType _selectedErpTaskType;

        /// <summary>
        /// Because the collection is observable, each add or remove raises CollectionChanged, which
        /// drives the derived-property notifications hooked up in the constructor.
        /// </summary>
        public ObservableCollection<ComparisonSetFileViewModel> Files { get; } = new ObservableCollection<ComparisonSetFileViewModel>();
        public event EventHandler? RemoveRequested;
        public event EventHandler? StateChanged;

        /// <summary>
        /// The command only raises RemoveRequested; the owner of the set performs the actual
        /// removal.
        /// </summary>
        public DelegateCommand RemoveCommand { get; }

        public DateTime RecordingDate { get; }

        public int SetNumber
        {
            get => _setNumber;
            set
            {
                _setNumber = value;
                RaisePropertyChanged(nameof(SetNumber));
            }
        }

        public string? ValidationMessage
        {
            get => _validationMessage;
            set
            {
                _validationMessage = value;
                RaisePropertyChanged(nameof(ValidationMessage));
                // HasValidationError is derived from ValidationMessage, so it is re-raised here
                // together with it.
                RaisePropertyChanged(nameof(HasValidationError));
            }
        }

        /// <summary>
        /// Returns the patient's age from any file in the set. Null if no file with age.
        /// </summary>
        public int? PatientAge
        {
            get
            {
                // This takes the first non-null age in file order, and it ignores the checked
                // state. If files carry different ages, the earliest-added one wins.
                return Files
                    .Where(f => f.PatientAge != null)
                    .Select(f => f.PatientAge)
                    .FirstOrDefault();
            }
        }

        public bool HasValidationError => !string.IsNullOrEmpty(ValidationMessage);

        /// <summary>
        /// True when this set has an ERP file checked.
        /// </summary>
        public bool HasErp => Files.Any(f => f.IsErpFile && f.IsChecked);

        /// <summary>
        /// True when exactly three files are checked and the checked ERP files contain VisualOddball.
        /// </summary>
        public bool IsEnableAISummary
        {
            get
            {
                // Any checked count other than exactly three, including zero, returns false before
                // any ERP configuration is inspected.
                if (Files.Count(f => f.IsChecked) != 3)
                {
                    return false;
                }

                // Only checked ERP files contribute, and their configuration lists are flattened
                // into one sequence before the VisualOddball test.
                IEnumerable<Models.AIReportComparison.ErpTaskConfiguration> erpConfigs =
                    Files
                        .Where(f => f.IsChecked && f.IsErpFile)
                        .SelectMany(f => f.ErpTaskConfigurations);

                return erpConfigs.IsVisualOddball();
            }
        }

        public bool AnyEOorECorVisualOddballERPSelected
        {
            get
            {
                // One checked EO or EC file is enough to return true. Otherwise the result rests
                // entirely on whether the checked ERP files' configurations are VisualOddball.
                if(!Files.Any(f =>f.IsChecked && (f.FileType==Models.AIReportComparison. SessionFileType.Ec|| f.FileType == Models.AIReportComparison.SessionFileType.Eo)))
                {
                    IEnumerable<Models.AIReportComparison.ErpTaskConfiguration> erpConfigs =
                                       Files
                                           .Where(f => f.IsChecked && f.IsErpFile)
                                           .SelectMany(f => f.ErpTaskConfigurations);

                    return   erpConfigs.IsVisualOddball();
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the ERP file view model in this set, or null if none.
        /// </summary>
        private ComparisonSetFileViewModel? ErpFile =>
            Files.FirstOrDefault(f => f.IsErpFile && f.IsChecked);

        public ERPTaskType SelectedErpTaskType
        {
            get => _selectedErpTaskType;
            set
            {
                // HasErpMismatch and ErpMismatchWarning both compare against this value, so they
                // are re-raised along with it.
                _selectedErpTaskType = value;
                RaisePropertyChanged(nameof(SelectedErpTaskType));
                RaisePropertyChanged(nameof(HasErpMismatch));
                RaisePropertyChanged(nameof(ErpMismatchWarning));
                StateChanged?.Invoke(this,EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only the first checked ERP file is inspected. Because All over an empty sequence is
        /// true, a checked ERP file with no configurations always counts as a mismatch.
        /// </summary>
        public bool HasErpMismatch =>
            HasErp
            && ErpFile != null
            && ErpFile.ErpTaskConfigurations.All(erp => erp.ERPTaskType != SelectedErpTaskType);

        /// <summary>
        /// When there is no mismatch this returns an empty string, never null.
        /// </summary>
        public string ErpMismatchWarning =>
            HasErpMismatch
                ? $"Erp file does not contain Selected task type ({SelectedErpTaskType})."
                : string.Empty;

        /// <summary>
        /// Returns the HashSet of Models.AIReportComparison.SessionFileType values checked in this set.
        /// </summary>
        public ISet<Models.AIReportComparison.SessionFileType> CheckedFileTypes =>
            Files.Where(f => f.IsChecked).Select(f => f.FileType).ToHashSet();

        public ComparisonSetViewModel(DateTime recordingDate)
        {
            RecordingDate = recordingDate;
            RemoveCommand = new DelegateCommand(() =>
            {
                RemoveRequested?.Invoke(this, EventArgs.Empty);
            });
            // Subscribing here means any change to Files re-raises the derived properties. That
            // includes removals done by _fileRemoveRequested and adds or removes made directly on
            // the collection.
            Files.CollectionChanged += _filesCollectionChanged;
        }

        public void AddFile(ComparisonSetFileViewModel file)
        {
            // Only files added through this method get these subscriptions. A file added straight
            // to Files will not pass on its checked changes or its remove requests.
            file.StateChanged += _fileStateChanged;
            file.RemoveRequested += _fileRemoveRequested;
            Files.Add(file);
            _raiseFileStateProperties();
        }

        private void _filesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // _fileStateChanged only fires for IsChecked changes. These are also needed
            // for HasErp, IsEnableAISummary, SelectedErpTaskType, HasErpMismatch, and ErpMismatchWarning
            // when files cross the empty/non-empty boundary (e.g. last file added or removed).
            _raiseFileStateProperties();
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void _fileStateChanged(object? sender, EventArgs e)
        {
            _raiseFileStateProperties();
            // The file-level change is forwarded so that subscribers to the set also learn when a
            // file is checked or unchecked.
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises change notifications for every property that depends on file state.
        /// SelectedErpTaskType is included even though its stored value does not change here.
        /// </summary>
        private void _raiseFileStateProperties()
        {
            RaisePropertyChanged(nameof(HasErp));
            RaisePropertyChanged(nameof(IsEnableAISummary));
            RaisePropertyChanged(nameof(AnyEOorECorVisualOddballERPSelected));
            RaisePropertyChanged(nameof(SelectedErpTaskType));
            RaisePropertyChanged(nameof(HasErpMismatch));
            RaisePropertyChanged(nameof(ErpMismatchWarning));
        }

        private void _fileRemoveRequested(object? sender, EventArgs e)
        {
            // Senders of any other type are ignored. Detaching both handlers before Remove stops
            // the removed file from raising further set notifications.
            if (sender is ComparisonSetFileViewModel listUserFile)
            {
                listUserFile.StateChanged -= _fileStateChanged;
                listUserFile.RemoveRequested -= _fileRemoveRequested;
                Files.Remove(listUserFile);
            }
        }

        /// <summary>
        /// Materializes checked files into a <see cref="Models.AIReportComparison.ComparisonSet"/>.
        /// </summary>
        public Models.AIReportComparison.ComparisonSet ToModel() => new Models.AIReportComparison.ComparisonSet
        {
            SetNumber = SetNumber,
            RecordingDate = RecordingDate,
            Files = Files.Where(f => f.IsChecked).Select(f => new Models.AIReportComparison.ComparisonSetFile
            {
                FilePath = f.FilePath,
                FileType = f.FileType,
                ERPTaskConfigurations = f.ErpTaskConfigurations,
                RecordingDate = f.RecordingDate,
                PatientAge = f.PatientAge
            }).ToList()
        };
    }
}
