/*
 * Backs a dialog for entering or editing one clinician feedback entry, which covers either all the
 * assessments or one pair of them, and turns the form into a ClinicianFeedbackEntry. CreateAsync
 * loads the stimulation protocol list. The private constructor then works out which scopes and
 * assessment pairs are still free, given the existing entries, picks a default scope, and fills
 * the form when an entry is being edited. Each setter that can change validity ends by calling
 * _raiseValidityChanged, which refreshes IsValid and the OK command's enabled state. The OK and
 * Cancel commands only raise CloseRequested. GetResult builds the entry afterwards and returns
 * null unless IsOkClicked is set and the form is valid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.Scenarios.Helpers;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.Services;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Zalbezo.CoreUtils.Services.Interfaces;
using Prism.Commands;
using Prism.Ioc;
using Syncfusion.Data.Extensions;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback;

public class ClinicianFeedbackEntryViewModel : NordenixViewModelBase
{
    private ClinicianFeedbackScope _selectedScope;
    /// <summary>
    /// Pairs of assessment indices that already have between-assessments feedback, stored lower
    /// index first, because every lookup in the rebuild methods puts the smaller index in A. With
    /// exactly two assessments, the constructor also adds (0, 1) here.
    /// </summary>
    private readonly HashSet<(int A, int B)> _usedAssessmentPairs;
    private AssessmentOptionViewModel? _selectedAssessmentA;
    private AssessmentOptionViewModel? _selectedAssessmentB;
    private bool _medicationAdjustment;
    private string? _medicationAdjustmentDetails;
    private bool _psychotherapy;
    private string? _psychotherapyDetails;
    private bool _lifestyleIntervention;
    private string? _lifestyleInterventionDetails;
    private bool _neurofeedbackApplied;
    private bool _stimulationApplied;
    /// <summary>
    /// Full protocol list from CreateAsync; the database and table choices are derived from it. It
    /// is empty when loading failed.
    /// </summary>
    private readonly List<StimProtocolEntry> _stimProtocols;
    private string? _selectedStimulationDatabase;
    private string? _selectedStimulationTable;
    private bool _stimulationCustom;
    private string? _stimulationElectrodeSites;
    private string? _stimulationPemfPbmPlacements;
    private string? _stimulationCustomDetails;
    /// <summary>
    /// One option per assessment, in the order of the list passed in; each option's Index is its
    /// position in that list, and used pairs are matched against those positions.
    /// </summary>
    private readonly List<AssessmentOptionViewModel> _allAssessments = new();
    private int _stimulationSessionDurationMinutes = 30;
    private double _stimulationIntensityLevel = 1.0;

    /// <summary>
    /// Raised with true by OkCommand and with false by CancelCommand; the class closes nothing
    /// itself.
    /// </summary>
    public event EventHandler<bool>? CloseRequested;

    public DelegateCommand OkCommand { get; }

    public DelegateCommand CancelCommand { get; }

    /// <summary>
    /// Read by GetResult. Nothing in this class sets it, and the OK command only raises
    /// CloseRequested, so whoever handles that event has to set it before a result comes back.
    /// </summary>
    public bool IsOkClicked { get; set; }

    /// <summary>
    /// False once any existing entry has Overall scope. It is also false when there are exactly two
    /// assessments and at least one entry already exists.
    /// </summary>
    public bool CanUseOverallScope { get; }

    /// <summary>
    /// Hidden with exactly two assessments, since the constructor has then already fixed the only
    /// usable scope.
    /// </summary>
    public bool ShowScopeSelection { get; }

    public ObservableCollection<ClinicianFeedbackScope> Scopes { get; }

    /// <summary>
    /// Also re-raises IsBetweenAssessmentsScope and validity, because IsValid switches branch on
    /// the scope.
    /// </summary>
    public ClinicianFeedbackScope SelectedScope
    {
        get => _selectedScope;
        set
        {
            _selectedScope = value;
            RaisePropertyChanged(nameof(SelectedScope));
            RaisePropertyChanged(nameof(IsBetweenAssessmentsScope));
            _raiseValidityChanged();
        }
    }

    /// <summary>
    /// Anything other than BetweenAssessments is treated as the overall scope.
    /// </summary>
    public bool IsBetweenAssessmentsScope => SelectedScope == ClinicianFeedbackScope.BetweenAssessments;

    /// <summary>
    /// True while at least one assessment still has a later, unused partner. It is re-raised only
    /// from _rebuildAssessmentAOptions, which changes the list it depends on.
    /// </summary>
    public bool CanUseBetweenAssessmentsScope => AvailableAssessmentsForA.Count > 0;

    /// <summary>
    /// With a single option the choice is already made by the rebuild methods, so the picker only
    /// needs enabling when there are two or more.
    /// </summary>
    public bool CanChooseAssessmentA => AvailableAssessmentsForA.Count > 1;

    public bool CanChooseAssessmentB => AvailableAssessmentsForB.Count > 1;

    /// <summary>
    /// True when the overall entry is taken and every ordered pair is used. The default scope then
    /// falls back to Overall, where IsValid stays false.
    /// </summary>
    public bool NoFeedbackAvailable => !CanUseOverallScope && !CanUseBetweenAssessmentsScope;

    public ObservableCollection<AssessmentOptionViewModel> AvailableAssessmentsForA { get; } = new();

    public ObservableCollection<AssessmentOptionViewModel> AvailableAssessmentsForB { get; } = new();

    public AssessmentOptionViewModel? SelectedAssessmentA
    {
        get => _selectedAssessmentA;
        set
        {
            // Setting A rebuilds B's options before validity is raised, so validity is checked
            // against a B that fits the new A.
            _selectedAssessmentA = value;
            RaisePropertyChanged(nameof(SelectedAssessmentA));
            _rebuildAssessmentBOptions();
            _raiseValidityChanged();
        }
    }

    public AssessmentOptionViewModel? SelectedAssessmentB
    {
        get => _selectedAssessmentB;
        set
        {
            _selectedAssessmentB = value;
            RaisePropertyChanged(nameof(SelectedAssessmentB));
            _raiseValidityChanged();
        }
    }

    public bool MedicationAdjustment
    {
        get => _medicationAdjustment;
        set
        {
            _medicationAdjustment = value;
            RaisePropertyChanged(nameof(MedicationAdjustment));
            RaisePropertyChanged(nameof(IsMedicationDetailsValid));
            _raiseValidityChanged();
        }
    }

    public string? MedicationAdjustmentDetails
    {
        get => _medicationAdjustmentDetails;
        set
        {
            _medicationAdjustmentDetails = value;
            RaisePropertyChanged(nameof(MedicationAdjustmentDetails));
            RaisePropertyChanged(nameof(IsMedicationDetailsValid));
            _raiseValidityChanged();
        }
    }

    /// <summary>
    /// Details are required only when the flag is set. For example, ticking MedicationAdjustment
    /// with blank or whitespace-only details makes this false and disables OK. Unticking it makes
    /// it true again, whatever text is left.
    /// </summary>
    public bool IsMedicationDetailsValid => !MedicationAdjustment || !string.IsNullOrWhiteSpace(MedicationAdjustmentDetails);

    public bool Psychotherapy
    {
        get => _psychotherapy;
        set
        {
            _psychotherapy = value;
            RaisePropertyChanged(nameof(Psychotherapy));
            RaisePropertyChanged(nameof(IsPsychotherapyDetailsValid));
            _raiseValidityChanged();
        }
    }

    public string? PsychotherapyDetails
    {
        get => _psychotherapyDetails;
        set
        {
            _psychotherapyDetails = value;
            RaisePropertyChanged(nameof(PsychotherapyDetails));
            RaisePropertyChanged(nameof(IsPsychotherapyDetailsValid));
            _raiseValidityChanged();
        }
    }

    public bool IsPsychotherapyDetailsValid => !Psychotherapy || !string.IsNullOrWhiteSpace(PsychotherapyDetails);

    public bool LifestyleIntervention
    {
        get => _lifestyleIntervention;
        set
        {
            _lifestyleIntervention = value;
            RaisePropertyChanged(nameof(LifestyleIntervention));
            RaisePropertyChanged(nameof(IsLifestyleInterventionDetailsValid));
            _raiseValidityChanged();
        }
    }

    public string? LifestyleInterventionDetails
    {
        get => _lifestyleInterventionDetails;
        set
        {
            _lifestyleInterventionDetails = value;
            RaisePropertyChanged(nameof(LifestyleInterventionDetails));
            RaisePropertyChanged(nameof(IsLifestyleInterventionDetailsValid));
            _raiseValidityChanged();
        }
    }

    public bool IsLifestyleInterventionDetailsValid => !LifestyleIntervention || !string.IsNullOrWhiteSpace(LifestyleInterventionDetails);

    public bool NeurofeedbackApplied
    {
        get => _neurofeedbackApplied;
        set
        {
            _neurofeedbackApplied = value;
            RaisePropertyChanged(nameof(NeurofeedbackApplied));
            RaisePropertyChanged(nameof(IsNeurofeedbackValid));
            _raiseValidityChanged();
        }
    }

    public ObservableCollection<MeasureType> NeurofeedbackTypeOptions { get; }

    /// <summary>
    /// The CollectionChanged handler added in the constructor is attached to the instance created
    /// here. Assigning a different collection through this setter would leave validity unaware of
    /// its changes.
    /// </summary>
    public ObservableCollection<MeasureType> SelectedNeurofeedbackTypes { get; set; } = new();

    /// <summary>
    /// Applying neurofeedback needs at least one type selected. Duration, cooperation and frequency
    /// below are plain properties with no change notification and no effect on validity.
    /// </summary>
    public bool IsNeurofeedbackValid => !NeurofeedbackApplied || SelectedNeurofeedbackTypes.Count > 0;

    public int NeurofeedbackSessionDurationMinutes { get; set; } = 30;

    public PatientCooperationLevel NeurofeedbackPatientCooperation { get; set; } = PatientCooperationLevel.Moderate;

    public int? NeurofeedbackDaysPerWeek { get; set; } = 0;

    public int? NeurofeedbackTotalSessions { get; set; } = 0;

    public ObservableCollection<PatientCooperationLevel> PatientCooperationOptions { get; }

    public bool StimulationApplied
    {
        get => _stimulationApplied;
        set
        {
            _stimulationApplied = value;
            RaisePropertyChanged(nameof(StimulationApplied));
            RaisePropertyChanged(nameof(IsStimulationValid));
            _raiseValidityChanged();
        }
    }

    public DelegateCommand AddStimulationSessionCommand { get; }

    public ObservableCollection<string> StimulationDatabases { get; } = new();

    public ObservableCollection<string> StimulationTables { get; } = new();

    public ObservableCollection<StimulationSessionItemViewModel> StimulationSessions { get; } = new();

    public string? SelectedStimulationDatabase
    {
        get => _selectedStimulationDatabase;
        set
        {
            // Changing the database rebuilds the table list, and that also clears the selected
            // table, so a table from the previous database can't stay selected.
            _selectedStimulationDatabase = value;
            RaisePropertyChanged(nameof(SelectedStimulationDatabase));
            _refreshStimulationTables();
            RaisePropertyChanged(nameof(IsStimulationValid));
            AddStimulationSessionCommand?.RaiseCanExecuteChanged();
            _raiseValidityChanged();
        }
    }

    public string? SelectedStimulationTable
    {
        get => _selectedStimulationTable;
        set
        {
            _selectedStimulationTable = value;
            RaisePropertyChanged(nameof(SelectedStimulationTable));
            RaisePropertyChanged(nameof(IsStimulationValid));
            AddStimulationSessionCommand?.RaiseCanExecuteChanged();
            _raiseValidityChanged();
        }
    }

    /// <summary>
    /// Only the duration that the next added session will use; it has no effect on validity.
    /// </summary>
    public int StimulationSessionDurationMinutes
    {
        get => _stimulationSessionDurationMinutes;
        set
        {
            _stimulationSessionDurationMinutes = value;
            RaisePropertyChanged(nameof(StimulationSessionDurationMinutes));
        }
    }

    public bool StimulationCustom
    {
        get => _stimulationCustom;
        set
        {
            _stimulationCustom = value;
            // Turning custom mode on discards every added session, because custom stimulation is
            // described only by text. Turning it off does not bring them back.
            if (_stimulationCustom)
            {
                StimulationSessions.Clear();
            }

            RaisePropertyChanged(nameof(StimulationCustom));
            RaisePropertyChanged(nameof(CanSelectStimulationDatabaseOrTable));
            RaisePropertyChanged(nameof(IsStimulationValid));
            AddStimulationSessionCommand?.RaiseCanExecuteChanged();
            _raiseValidityChanged();
        }
    }

    public int? StimulationDaysPerWeek { get; set; } = 0;

    public int? StimulationTotalSessions { get; set; } = 0;

    public string? StimulationElectrodeSites
    {
        get => _stimulationElectrodeSites;
        set
        {
            _stimulationElectrodeSites = value;
            RaisePropertyChanged(nameof(StimulationElectrodeSites));
            RaisePropertyChanged(nameof(IsStimulationValid));
            _raiseValidityChanged();
        }
    }

    public double StimulationIntensityLevel
    {
        get => _stimulationIntensityLevel;
        set
        {
            _stimulationIntensityLevel = value;
            RaisePropertyChanged(nameof(StimulationIntensityLevel));
            RaisePropertyChanged(nameof(IsStimulationValid));
            _raiseValidityChanged();
        }
    }

    public string? StimulationPemfPbmPlacements
    {
        get => _stimulationPemfPbmPlacements;
        set
        {
            _stimulationPemfPbmPlacements = value;
            RaisePropertyChanged(nameof(StimulationPemfPbmPlacements));
            RaisePropertyChanged(nameof(IsStimulationValid));
            _raiseValidityChanged();
        }
    }

    public bool CanSelectStimulationDatabaseOrTable => !StimulationCustom;

    public string? StimulationCustomDetails
    {
        get => _stimulationCustomDetails;
        set
        {
            _stimulationCustomDetails = value;
            RaisePropertyChanged(nameof(StimulationCustomDetails));
            RaisePropertyChanged(nameof(IsStimulationValid));
            _raiseValidityChanged();
        }
    }

    public PatientCooperationLevel StimulationPatientCooperation { get; set; } = PatientCooperationLevel.Moderate;

    /// <summary>
    /// Not applied means valid. In custom mode, CustomDetails must contain non-whitespace text.
    /// Otherwise at least one database/table session must have been added.
    /// </summary>
    public bool IsStimulationValid
    {
        get
        {
            if (!StimulationApplied)
            {
                return true;
            }

            return StimulationCustom
                ? !string.IsNullOrWhiteSpace(StimulationCustomDetails)
                : StimulationSessions.Count > 0;
        }
    }

    public ObservableCollection<ObservedClinicalChangeOptionViewModel> ObservedClinicalChangeOptions { get; }

    public ObservableCollection<OverallClinicalImprovement> OverallClinicalImprovementOptions { get; }

    public OverallClinicalImprovement? SelectedOverallClinicalImprovement { get; set; }

    public string? AdditionalComments { get; set; }

    /// <summary>
    /// In Overall scope the overall slot must still be free. In between-assessments scope both
    /// assessments must be selected. Every section rule must also hold.
    /// </summary>
    public bool IsValid =>
        (SelectedScope == ClinicianFeedbackScope.Overall
            ? CanUseOverallScope
            : SelectedAssessmentA is not null && SelectedAssessmentB is not null)
        && IsMedicationDetailsValid
        && IsPsychotherapyDetailsValid
        && IsLifestyleInterventionDetailsValid
        && IsNeurofeedbackValid
        && IsStimulationValid;

    /// <summary>
    /// Private so that callers go through CreateAsync, which loads the protocol list asynchronously
    /// first. The steps run in order: scope rules and pair options are set before the default scope
    /// is chosen, and editing data is applied last so that it overrides the defaults.
    /// </summary>
    private ClinicianFeedbackEntryViewModel(List<ComparisonSet> assessments, List<StimProtocolEntry> stimProtocols, IEnumerable<ClinicianFeedbackEntry>? existingEntries = null, ClinicianFeedbackEntry? entryToEdit = null)
    {
        OkCommand = new DelegateCommand(() =>
        {
            CloseRequested?.Invoke(this, true);
        }, () => IsValid);

        CancelCommand = new DelegateCommand(() =>
        {
            CloseRequested?.Invoke(this, false);
        });

        AddStimulationSessionCommand = new DelegateCommand(_addStimulationSession, _canAddStimulationSession);

        Scopes = Enum.GetValues<ClinicianFeedbackScope>().ToObservableCollection();

        for (var i = 0; i < assessments.Count; i++)
        {
            _allAssessments.Add(new AssessmentOptionViewModel(i, assessments[i].RecordingDate));
        }

        // Materialised once, because the entries are enumerated several times below. A null
        // argument is treated as an empty list.
        var existing = existingEntries?.ToList() ?? Enumerable.Empty<ClinicianFeedbackEntry>().ToList();

        // Only between-assessments entries with both indices present block a pair. The HashSet
        // collapses duplicate pairs.
        _usedAssessmentPairs = existing
            .Where(e => e.Scope == ClinicianFeedbackScope.BetweenAssessments && e.AssessmentAIndex != null && e.AssessmentBIndex != null)
            .Select(e => (e.AssessmentAIndex!.Value, e.AssessmentBIndex!.Value))
            .ToHashSet();

        CanUseOverallScope = !existing.Any(e => e.Scope == ClinicianFeedbackScope.Overall);

        // With exactly two assessments, the only pair is (0, 1). Any existing entry, of either
        // scope, then uses up both the overall slot and that pair, so at most one entry can be
        // added.
        if (_allAssessments.Count == 2 && existing.Count > 0)
        {
            CanUseOverallScope = false;
            _usedAssessmentPairs.Add((A: 0, B: 1));
        }

        _rebuildAssessmentAOptions();

        ShowScopeSelection = _allAssessments.Count != 2;

        // Overall scope is preferred while it is free, then a pair if one is left. If neither is
        // available it falls back to Overall, which IsValid then rejects. Example: three
        // assessments, an Overall entry and a (0, 1) entry give BetweenAssessments with A = 0 and
        // B = 2.
        SelectedScope = CanUseOverallScope
            ? ClinicianFeedbackScope.Overall
            : CanUseBetweenAssessmentsScope
                ? ClinicianFeedbackScope.BetweenAssessments
                : ClinicianFeedbackScope.Overall;

        var neurofeedbackTypes = Enum.GetValues<MeasureType>().ToObservableCollection();
        // The first declared MeasureType value is never offered as a neurofeedback type.
        neurofeedbackTypes.RemoveAt(0);

        NeurofeedbackTypeOptions = neurofeedbackTypes;
        PatientCooperationOptions = Enum.GetValues<PatientCooperationLevel>().ToObservableCollection();

        _stimProtocols = stimProtocols;

        // Each database appears once, in the order of its first occurrence in the protocol list.
        foreach (var database in _stimProtocols.Select(p => p.Database).Distinct())
        {
            StimulationDatabases.Add(database);
        }

        ObservedClinicalChangeOptions = new ObservableCollection<ObservedClinicalChangeOptionViewModel>(
            Enum.GetValues<ObservedClinicalChange>().Select(v => new ObservedClinicalChangeOptionViewModel(v)));

        OverallClinicalImprovementOptions = Enum.GetValues<OverallClinicalImprovement>().ToObservableCollection();

        // Re-evaluate validity whenever the neurofeedback checkbox list changes selection; the
        // checkbox ViewModels don't otherwise propagate that into this ViewModel's IsValid binding.
        SelectedNeurofeedbackTypes.CollectionChanged += (_, _) =>
        {
            RaisePropertyChanged(nameof(IsNeurofeedbackValid));
            _raiseValidityChanged();
        };

        // New entries default to the NoChange improvement; _populateFrom overwrites this when
        // editing.
        SelectedOverallClinicalImprovement = OverallClinicalImprovementOptions.FirstOrDefault(ci => ci == OverallClinicalImprovement.NoChange);

        if (entryToEdit is not null)
        {
            _populateFrom(entryToEdit);
        }
    }

    public static async Task<ClinicianFeedbackEntryViewModel> CreateAsync(List<ComparisonSet> assessments,
        IEnumerable<ClinicianFeedbackEntry>? existingEntries = null,
        ClinicianFeedbackEntry? entryToEdit = null)
    {
        // A failed load shows an error but doesn't stop the dialog. The form opens with empty
        // database and table lists, so only custom stimulation can be entered, apart from sessions
        // copied from an edited entry.
        List<StimProtocolEntry> stimProtocols;
        try
        {
            stimProtocols = await StimProtocolListProvider.GetAllAsync();
        }
        catch (Exception ex)
        {
            // Logging is started without awaiting it, so the error box appears without waiting for
            // the log write.
            _ = NordenixLogHelper.LogForDiagnosticsAsync(ex, "Failed to load StimProtocolList.json");
            ContainerLocator.Current.Resolve<IMessageBoxService>().ShowError(
                "Could not load the stimulation protocol list. The Database/Table options below will be empty.",
                "Stimulation Protocol List");
            stimProtocols = new List<StimProtocolEntry>();
        }

        return new ClinicianFeedbackEntryViewModel(assessments, stimProtocols, existingEntries, entryToEdit);
    }

    /// <summary>
    /// Runs through the public setters so that dependent options and validity update as they would
    /// from the UI. The scope is set before the assessments, and A before B, because setting A
    /// rebuilds B's options. If an index from the entry is not among the offered options,
    /// FirstOrDefault leaves that selection null.
    /// </summary>
    private void _populateFrom(ClinicianFeedbackEntry entry)
    {
        SelectedScope = entry.Scope;

        if (entry.Scope == ClinicianFeedbackScope.BetweenAssessments)
        {
            SelectedAssessmentA = AvailableAssessmentsForA.FirstOrDefault(a => a.Index == entry.AssessmentAIndex);
            SelectedAssessmentB = AvailableAssessmentsForB.FirstOrDefault(b => b.Index == entry.AssessmentBIndex);
        }

        MedicationAdjustment = entry.MedicationAdjustment;
        MedicationAdjustmentDetails = entry.MedicationAdjustmentDetails;
        Psychotherapy = entry.Psychotherapy;
        PsychotherapyDetails = entry.PsychotherapyDetails;
        LifestyleIntervention = entry.LifestyleIntervention;
        LifestyleInterventionDetails = entry.LifestyleInterventionDetails;

        NeurofeedbackApplied = entry.NeurofeedbackApplied;
        // Each Add fires the CollectionChanged handler, so validity is refreshed once per type.
        foreach (var type in entry.NeurofeedbackTypes)
        {
            SelectedNeurofeedbackTypes.Add(type);
        }

        NeurofeedbackSessionDurationMinutes = entry.NeurofeedbackSessionDurationMinutes;
        NeurofeedbackPatientCooperation = entry.NeurofeedbackPatientCooperation;
        NeurofeedbackDaysPerWeek = entry.NeurofeedbackDaysPerWeek;
        NeurofeedbackTotalSessions = entry.NeurofeedbackTotalSessions;
        StimulationApplied = entry.StimulationApplied;
        // Custom mode is set before any sessions are added, because turning it on clears
        // StimulationSessions. Sessions are copied only for non-custom entries.
        StimulationCustom = entry.StimulationCustom;

        if (!entry.StimulationCustom)
        {
            foreach (var session in entry.StimulationSessions)
            {
                _addStimulationSessionItem(session.Database, session.Table, session.DurationMinutes);
            }
        }

        StimulationCustomDetails = entry.StimulationCustomDetails;
        StimulationPatientCooperation = entry.StimulationPatientCooperation;
        StimulationDaysPerWeek = entry.StimulationDaysPerWeek;
        StimulationTotalSessions = entry.StimulationTotalSessions;
        StimulationElectrodeSites = entry.StimulationElectrodeSites;
        StimulationIntensityLevel = entry.StimulationIntensityLevel;
        StimulationPemfPbmPlacements = entry.StimulationPemfPbmPlacements;

        // Each option is ticked only if the entry lists its value; options not listed are cleared.
        foreach (var option in ObservedClinicalChangeOptions)
        {
            option.IsSelected = entry.ObservedClinicalChanges.Contains(option.Value);
        }

        SelectedOverallClinicalImprovement = entry.OverallClinicalImprovement;
        AdditionalComments = entry.AdditionalComments;
    }

    /// <summary>
    /// Adding needs non-custom mode plus a non-blank database and table.
    /// </summary>
    private bool _canAddStimulationSession()
        => CanSelectStimulationDatabaseOrTable && !string.IsNullOrWhiteSpace(SelectedStimulationDatabase) && !string.IsNullOrWhiteSpace(SelectedStimulationTable);

    /// <summary>
    /// The null-forgiving operators rely on _canAddStimulationSession having passed. Clearing the
    /// database afterwards also clears the table list and the table selection, which disables the
    /// command until a new pair is chosen. The duration goes back to the 30-minute default.
    /// </summary>
    private void _addStimulationSession()
    {
        _addStimulationSessionItem(SelectedStimulationDatabase!, SelectedStimulationTable!, StimulationSessionDurationMinutes);
        SelectedStimulationDatabase = null;
        StimulationSessionDurationMinutes = 30;
        RaisePropertyChanged(nameof(IsStimulationValid));
        _raiseValidityChanged();
    }

    private void _addStimulationSessionItem(string database, string table, int durationMinutes)
    {
        var item = new StimulationSessionItemViewModel(database, table, durationMinutes);

        // The handler captures this particular item, so Remove takes out exactly that row and then
        // rechecks whether any sessions are left.
        item.RemoveRequested += (_, _) =>
        {
            StimulationSessions.Remove(item);
            RaisePropertyChanged(nameof(IsStimulationValid));
            _raiseValidityChanged();
        };

        StimulationSessions.Add(item);
    }

    /// <summary>
    /// Lists the distinct tables of the selected database. A null database lists only protocols
    /// whose Database is null.
    /// </summary>
    private void _refreshStimulationTables()
    {
        StimulationTables.Clear();

        foreach (var table in _stimProtocols.Where(p => p.Database == SelectedStimulationDatabase).Select(p => p.Table).Distinct())
        {
            StimulationTables.Add(table);
        }

        SelectedStimulationTable = null;
    }

    /// <summary>
    /// A is offered only if some later assessment forms an unused pair with it, so the last
    /// assessment is never an A. Example: indices 0, 1 and 2 with (0, 1) and (0, 2) used give A
    /// options {1}, and then B options {2}.
    /// </summary>
    private void _rebuildAssessmentAOptions()
    {
        AvailableAssessmentsForA.Clear();

        foreach (var a in _allAssessments)
        {
            var hasValidPartner = _allAssessments.Any(b => b.Index > a.Index && !_usedAssessmentPairs.Contains((A: a.Index, B: b.Index)));

            if (hasValidPartner)
            {
                AvailableAssessmentsForA.Add(a);
            }
        }

        RaisePropertyChanged(nameof(CanUseBetweenAssessmentsScope));
        RaisePropertyChanged(nameof(CanChooseAssessmentA));
        RaisePropertyChanged(nameof(NoFeedbackAvailable));

        // When the current A is gone, the A setter picks the first option and rebuilds B itself.
        // When A is kept, the setter doesn't run, so B must be rebuilt here.
        if (SelectedAssessmentA is null || !AvailableAssessmentsForA.Contains(SelectedAssessmentA))
        {
            SelectedAssessmentA = AvailableAssessmentsForA.FirstOrDefault();
        }
        else
        {
            _rebuildAssessmentBOptions();
        }
    }

    /// <summary>
    /// B options are the later assessments not yet paired with A. If A is null, B is left empty and
    /// the selection becomes null.
    /// </summary>
    private void _rebuildAssessmentBOptions()
    {
        AvailableAssessmentsForB.Clear();

        if (SelectedAssessmentA is not null)
        {
            foreach (var b in _allAssessments)
            {
                if (b.Index > SelectedAssessmentA.Index && !_usedAssessmentPairs.Contains((A: SelectedAssessmentA.Index, B: b.Index)))
                {
                    AvailableAssessmentsForB.Add(b);
                }
            }
        }

        RaisePropertyChanged(nameof(CanChooseAssessmentB));

        // The current B is kept if it is still offered; otherwise the first option is taken, or
        // null when none is left.
        if (SelectedAssessmentB is null || !AvailableAssessmentsForB.Contains(SelectedAssessmentB))
        {
            SelectedAssessmentB = AvailableAssessmentsForB.FirstOrDefault();
        }
    }

    /// <summary>
    /// Every input that takes part in IsValid calls this, so the bound IsValid and the OK button's
    /// enabled state stay in step.
    /// </summary>
    private void _raiseValidityChanged()
    {
        RaisePropertyChanged(nameof(IsValid));
        OkCommand?.RaiseCanExecuteChanged();
    }

    public ClinicianFeedbackEntry? GetResult()
    {
        // Returns null for a cancelled or invalid dialog, so callers can treat null as "nothing to
        // save".
        if (!IsOkClicked || !IsValid)
        {
            return null;
        }

        // Assessment indices and dates are stored only for between-assessments scope and are null
        // for Overall. In custom stimulation mode the session list is written as empty, whatever
        // the collection holds. The neurofeedback types and the ticked observed changes are copied
        // into new lists.
        var entry = new ClinicianFeedbackEntry
        {
            Scope = SelectedScope,
            AssessmentAIndex = IsBetweenAssessmentsScope ? SelectedAssessmentA!.Index : null,
            AssessmentBIndex = IsBetweenAssessmentsScope ? SelectedAssessmentB!.Index : null,
            AssessmentADate = IsBetweenAssessmentsScope ? SelectedAssessmentA!.Date : null,
            AssessmentBDate = IsBetweenAssessmentsScope ? SelectedAssessmentB!.Date : null,
            MedicationAdjustment = MedicationAdjustment,
            MedicationAdjustmentDetails = MedicationAdjustmentDetails,
            Psychotherapy = Psychotherapy,
            PsychotherapyDetails = PsychotherapyDetails,
            LifestyleIntervention = LifestyleIntervention,
            LifestyleInterventionDetails = LifestyleInterventionDetails,
            NeurofeedbackApplied = NeurofeedbackApplied,
            NeurofeedbackTypes = SelectedNeurofeedbackTypes.ToList(),
            NeurofeedbackSessionDurationMinutes = NeurofeedbackSessionDurationMinutes,
            NeurofeedbackPatientCooperation = NeurofeedbackPatientCooperation,
            NeurofeedbackDaysPerWeek = NeurofeedbackDaysPerWeek,
            NeurofeedbackTotalSessions = NeurofeedbackTotalSessions,
            StimulationApplied = StimulationApplied,
            StimulationSessions = StimulationCustom
                ? new List<StimulationSessionEntry>()
                : StimulationSessions.Select(s => new StimulationSessionEntry
                {
                    Database = s.Database,
                    Table = s.Table,
                    DurationMinutes = s.DurationMinutes,
                }).ToList(),
            StimulationCustom = StimulationCustom,
            StimulationCustomDetails = StimulationCustomDetails,
            StimulationPatientCooperation = StimulationPatientCooperation,
            StimulationDaysPerWeek = StimulationDaysPerWeek,
            StimulationTotalSessions = StimulationTotalSessions,
            StimulationElectrodeSites = StimulationElectrodeSites,
            StimulationIntensityLevel = StimulationIntensityLevel,
            StimulationPemfPbmPlacements = StimulationPemfPbmPlacements,
            ObservedClinicalChanges = ObservedClinicalChangeOptions
                .Where(o => o.IsSelected)
                .Select(o => o.Value)
                .ToList(),
            OverallClinicalImprovement = SelectedOverallClinicalImprovement,
            AdditionalComments = AdditionalComments,
        };

        return entry;
    }
}
