/*
 * Lets the user build comparison sets of recordings from a patient's folder, a browsed folder or a
 * manual picker, and checks whether the sets can be compared. Every set is created through
 * _createSetViewModel, which subscribes to its StateChanged and RemoveRequested events. Each add,
 * remove or state change then renumbers the sets by recording date, re-validates them and raises
 * IsValid and AnyERPSelected. The report folder follows the first file's directory until the user
 * picks one. The selected ERP task type is pushed to every set.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows;
using Nordenix.Common.WPF.Controls;
using Nordenix.Common.WPF.Interfaces;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.Services;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Views.Reports;
using Prism.Commands;
using Prism.Ioc;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison;

public class AIReportComparisonSetSelectionViewModel : NordenixViewModelBase
{
    private readonly ICommonSettingsService _settingsService;
    private readonly ISessionFileScanner _fileScanner;

    private string _reportFolder = string.Empty;
    /// <summary>
    /// Once true, _refreshReportFolder stops overwriting ReportFolder. Reset does not change this
    /// flag.
    /// </summary>
    private bool _reportFolderManuallySet;
    private bool _isLoading;
    private string _compatibilityError;
    private int _selectedErpTaskTypeIndex;

    public AIReportComparisonSetSelectionViewModel()
    {
        // Resolved from the Prism container, so one must be registered before this constructor
        // runs.
        _settingsService = ContainerLocator.Current.Resolve<ICommonSettingsService>();
        _fileScanner = new SessionFileScanner();

        SelectFromPatientsCommand = new DelegateCommand(_selectFromPatients);
        SelectFromFolderCommand = new DelegateCommand(_selectFromFolder);
        AddManualSetCommand = new DelegateCommand(_addManualSet);
        ChangeReportFolderCommand = new DelegateCommand(_changeReportFolder);

        // Subscribed here and detached only briefly inside _renumberAndReorder while it rebuilds
        // the list.
        Sets.CollectionChanged += _setsCollectionChanged;

        ErpTaskTypes = new ObservableCollection<ERPTaskType>
        {
            ERPTaskType.Audio,
            ERPTaskType.Visual,
            ERPTaskType.Mixed
        };

        // Index 1 is Visual in the list above. The field starts at 0, so this assignment passes
        // the equality check and raises both notifications.
        SelectedErpTaskTypeIndex = 1;
    }

    public DelegateCommand SelectFromPatientsCommand { get; }
    public DelegateCommand SelectFromFolderCommand { get; }
    public DelegateCommand AddManualSetCommand { get; }
    public DelegateCommand ChangeReportFolderCommand { get; }

    public ObservableCollection<ComparisonSetViewModel> Sets { get; } = new();

    public string ReportFolder
    {
        get => _reportFolder;
        private set
        {
            _reportFolder = value;
            RaisePropertyChanged(nameof(ReportFolder));
            RaisePropertyChanged(nameof(HasReportFolder));
        }
    }

    public bool HasReportFolder => !string.IsNullOrEmpty(ReportFolder);

    public bool IsLoading
    {
        get => _isLoading;
        private set
        {
            _isLoading = value;
            RaisePropertyChanged(nameof(IsLoading));
        }
    }

    public bool AnyERPSelected => Sets.Any(s => s.HasErp);

    public string CompatibilityError
    {
        get => _compatibilityError;
        private set
        {
            _compatibilityError = value;
            RaisePropertyChanged(nameof(CompatibilityError));
            RaisePropertyChanged(nameof(HasCompatibilityError));
        }
    }

    public bool HasCompatibilityError => !string.IsNullOrEmpty(CompatibilityError);

    /// <summary>
    /// Requires AllSetsCompatible plus at least one checked file in every set. A set whose files
    /// are all unchecked makes the selection invalid.
    /// </summary>
    public bool IsValid
    {
        get
        {
            if (!AllSetsCompatible())
                return false;

            if (Sets.Any(s => !s.Files.Any(f => f.IsChecked)))
                return false;

            return true;
        }
    }

    public ObservableCollection<ERPTaskType> ErpTaskTypes { get; }

    public int SelectedErpTaskTypeIndex
    {
        get => _selectedErpTaskTypeIndex;
        set
        {
            if (_selectedErpTaskTypeIndex == value) return;
            _selectedErpTaskTypeIndex = value;
            RaisePropertyChanged(nameof(SelectedErpTaskTypeIndex));
            RaisePropertyChanged(nameof(SelectedErpTaskType));

            // Sets that already exist get the new type here. Sets added later get it from
            // _setsCollectionChanged.
            foreach (var set in Sets)
            {
                set.SelectedErpTaskType = SelectedErpTaskType;
            }
        }
    }

    /// <summary>
    /// Reads the list by index, so an index outside 0 to 2 throws.
    /// </summary>
    public ERPTaskType SelectedErpTaskType => ErpTaskTypes[SelectedErpTaskTypeIndex];

    /// <summary>
    /// Runs as async void from the command, so any exception not caught in _loadFromFolderAsync is
    /// not observed by the caller.
    /// </summary>
    private async void _selectFromPatients()
    {
        var dialog = new PatientSelectionWindow();
        dialog.ShowDialog();

        var patientId = dialog.GetSelectedPatientId();
        // A negative id is treated as no patient chosen, and nothing is loaded.
        if (patientId < 0)
            return;

        var folderPath = _settingsService.PatientRecordingFolderFullName(patientId, null);
        if (!Directory.Exists(folderPath))
        {
            MessageBoxService.ShowError($"Patient folder not found: {folderPath}", "Folder Not Found");
            return;
        }

        await _loadFromFolderAsync(folderPath);
    }

    private async void _selectFromFolder()
    {
        using var dialog = new System.Windows.Forms.FolderBrowserDialog
        {
            Description = "Select a folder to scan for EEG and ERP recordings"
        };

        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            return;

        await _loadFromFolderAsync(dialog.SelectedPath);
    }

    /// <summary>
    /// IsLoading is true for the whole scan. Any scan exception is shown as a message instead of
    /// propagating, and finally clears the flag on both success and failure. Scanned files are
    /// added with manual mode off.
    /// </summary>
    private async Task _loadFromFolderAsync(string folderPath)
    {
        IsLoading = true;
        try
        {
            var sets = await _fileScanner.ScanFolderAsync(folderPath);
            _addSets(sets, false);
        }
        catch (Exception ex)
        {
            MessageBoxService.ShowError(ex.Message, "Scan Error");
        }
        finally
        {
            IsLoading = false;
        }
    }

    private void _addManualSet()
    {
        var pickerVm = new ManualSetPickerViewModel(SelectedErpTaskType);
        var window = new ManualSetPickerWindow { DataContext = pickerVm };
        window.ShowDialog();

        var result = pickerVm.GetResult();
        // A null result or one without files adds nothing.
        if (result == null || !result.Files.Any())
            return;

        // The set is numbered and placed by its recording date in _renumberAndReorder, not by the
        // order it was added.
        var setVm = _createSetViewModel(result.RecordingDate);

        foreach (var file in result.Files)
        {
            var fileVm = new ComparisonSetFileViewModel(
                file.FilePath,
                file.FileType,
                file.PatientAge,
                file.ERPTaskConfigurations,
                file.RecordingDate,
                isManualMode: true);

            setVm.AddFile(fileVm);
        }

        Sets.Add(setVm);

        _renumberAndReorder();
        _validateCompatibility();
        _raiseValidationPropertiesChanged();
    }

    /// <summary>
    /// All sets are added first, and the sets are then renumbered and validated once for the whole
    /// batch.
    /// </summary>
    private void _addSets(List<ComparisonSet> sets, bool isManualMode)
    {
        foreach (var set in sets)
        {
            var setVm = _createSetViewModel(set.RecordingDate);

            foreach (var file in set.Files)
            {
                var fileVm = new ComparisonSetFileViewModel(
                    file.FilePath,
                    file.FileType,
                    file.PatientAge,
                    file.ERPTaskConfigurations,
                    file.RecordingDate,
                    isManualMode);

                setVm.AddFile(fileVm);
            }

            Sets.Add(setVm);
        }

        _renumberAndReorder();
        _validateCompatibility();
        _raiseValidationPropertiesChanged();
    }

    /// <summary>
    /// The handlers attached here are removed in _setRemoveRequested.
    /// </summary>
    private ComparisonSetViewModel _createSetViewModel(DateTime recordingDate)
    {
        var setVm = new ComparisonSetViewModel(recordingDate);
        setVm.StateChanged += _setStateChanged;
        setVm.RemoveRequested += _setRemoveRequested;
        return setVm;
    }

    private void _setStateChanged(object sender, EventArgs e)
    {
        _validateCompatibility();
        _raiseValidationPropertiesChanged();
    }

    private void _setRemoveRequested(object sender, EventArgs e)
    {
        // Ignores senders that are not set view models.
        if (sender is not ComparisonSetViewModel setVm) return;

        setVm.StateChanged -= _setStateChanged;
        setVm.RemoveRequested -= _setRemoveRequested;
        Sets.Remove(setVm);

        _renumberAndReorder();
        _validateCompatibility();
        _raiseValidationPropertiesChanged();
    }

    /// <summary>
    /// Re-applies the selected ERP task type to every set on any collection change, which covers
    /// newly added sets.
    /// </summary>
    private void _setsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        _raiseValidationPropertiesChanged();

        foreach (var set in Sets)
        {
            set.SelectedErpTaskType = SelectedErpTaskType;
        }
    }

    /// <summary>
    /// Sorts by RecordingDate and numbers the sets 1 to n. For example, sets added with dates d3,
    /// d1 and d2 become 1, 2 and 3 in the order d1, d2, d3. OrderBy is stable, so equal dates keep
    /// their insertion order. The handler is detached while the list is rebuilt so that Clear and
    /// Add do not trigger per-item validation. Callers validate afterwards.
    /// </summary>
    private void _renumberAndReorder()
    {
        var ordered = Sets.OrderBy(s => s.RecordingDate).ToList();

        for (var index = 0; index < ordered.Count; index++)
        {
            ordered[index].SetNumber = index + 1;
        }

        if (!Sets.SequenceEqual(ordered))
        {
            Sets.CollectionChanged -= _setsCollectionChanged;
            Sets.Clear();
            foreach (var set in ordered)
            {
                Sets.Add(set);
            }
            Sets.CollectionChanged += _setsCollectionChanged;
        }

        _refreshReportFolder();
    }

    private void _refreshReportFolder()
    {
        if (_reportFolderManuallySet)
            return;

        // Takes the first non-empty path of any file, checked or not, in set order. With no files
        // the folder is left as it was.
        var firstCheckedPath = Sets
            .SelectMany(s => s.Files.Select(f => f.FilePath))
            .FirstOrDefault(p => !string.IsNullOrEmpty(p));

        if (firstCheckedPath != null)
        {
            ReportFolder = Path.GetDirectoryName(firstCheckedPath) ?? string.Empty;
        }
    }

    private void _changeReportFolder()
    {
        using var dialog = new System.Windows.Forms.FolderBrowserDialog
        {
            Description = "Select report output folder",
            SelectedPath = ReportFolder
        };

        if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            return;

        ReportFolder = dialog.SelectedPath;
        _reportFolderManuallySet = true;
    }

    private bool AllSetsCompatible()
    {
        // Comparison needs 2 to 4 sets. For example, 1 or 5 sets fail here before any file is
        // examined.
        if (Sets.Count < 2 || Sets.Count > 4) return false;
        if (Sets.Any(s => s.HasValidationError || s.HasErpMismatch)) return false;
        if (_hasDuplicateFilePaths()) return false;

        var reference = Sets[0].CheckedFileTypes;
        // Every set's checked recording types must equal those of the first set. Comparison by set
        // ignores order and duplicates.
        return Sets.Skip(1).All(s => reference.SetEquals(s.CheckedFileTypes));
    }

    private bool _hasDuplicateFilePaths()
    {
        var allPaths = Sets
            .SelectMany(s => s.Files
                .Where(f => f.IsChecked)
                .Select(f => f.FilePath))
            .ToList();

        // Paths are compared case-insensitively, so two checked entries that differ only in letter
        // case count as a duplicate.
        return allPaths.Count != allPaths.Distinct(StringComparer.OrdinalIgnoreCase).Count();
    }

    private void _validateCompatibility()
    {
        // With fewer than two sets there is nothing to compare, so every message is cleared.
        if (Sets.Count < 2)
        {
            CompatibilityError = string.Empty;
            foreach (var set in Sets)
                set.ValidationMessage = string.Empty;
            return;
        }

        // Check for files used in multiple sets first
        if (_hasDuplicateFilePaths())
        {
            var allPaths = Sets
            .SelectMany(s => s.Files.Where(f => f.IsChecked).Select(f => f.FilePath))
            .ToList();

            // Keeps the file names of paths that appear more than once. Each set then reports the
            // first checked file whose name is in this set.
            var duplicates = allPaths
                .GroupBy(p => p, StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .Select(g => Path.GetFileName(g.Key))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            foreach (var set in Sets)
            {
                var duplicateInSet = set.Files
                    .Where(f => f.IsChecked && duplicates.Contains(Path.GetFileName(f.FilePath)))
                    .Select(f => Path.GetFileName(f.FilePath))
                    .FirstOrDefault();

                set.ValidationMessage = duplicateInSet != null
                    ? $"Assessment {set.SetNumber} contains a file used in another assessment: {duplicateInSet}"
                    : string.Empty;
            }

            CompatibilityError = "Each file may only appear in one assessment.";
            return;
        }


        // After renumbering, set 0 is the earliest recording. It always matches itself, so only
        // later sets can be flagged.
        var reference = Sets[0].CheckedFileTypes;

        foreach (var set in Sets)
        {
            var current = set.CheckedFileTypes;
            set.ValidationMessage = reference.SetEquals(current)
                ? string.Empty
                : $"Assessment {set.SetNumber} must match Assessment 1's recording types.";
        }

        // The overall error is set whenever any set carries a validation message, including one
        // set by the set itself.
        CompatibilityError = Sets.Any(s => s.HasValidationError)
            ? "All assessments must include the same recording types."
            : string.Empty;
    }

    private void _raiseValidationPropertiesChanged()
    {
        RaisePropertyChanged(nameof(IsValid));
        RaisePropertyChanged(nameof(AnyERPSelected));
    }

    /// <summary>
    /// Numbers the sets by their current position, which matches date order after
    /// _renumberAndReorder. Calling this rewrites SetNumber on each view model.
    /// </summary>
    public List<ComparisonSet> GetSelectedSets() =>
        Sets.Select((s, i) =>
        {
            s.SetNumber = i + 1;
            return s.ToModel();
        }).ToList();

    /// <summary>
    /// Returns the age from the first set in order that has one, or null when none do.
    /// </summary>
    public int? GetPatientAge()
    {
        foreach (var set in GetSelectedSets())
        {
            if (set.PatientAge.HasValue)
                return set.PatientAge.Value;
        }
        return null;
    }

    /// <summary>
    /// Clearing raises the collection handler, so validation properties are refreshed.
    /// ReportFolder, its manual flag and CompatibilityError keep their values.
    /// </summary>
    public void Reset() => Sets.Clear();
}
