/*
 * Holds the state of the report-generation step and turns each button press into an event for an
 * outside handler. Each command only raises its event. The subscriber does the work and reports
 * back through NextStep, UpdateProgress, ProgressBarValue, InProgress and ReportGenerated. Cancel
 * and Reset both return CurrentStep to 2, which re-enables StartTheProcessEnabled.
 */
using Nordenix.Common.WPF.Models.Enums;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison;

public class AIReportComparisonGenerateViewModel : NordenixViewModelBase
{
    /// <summary>
    /// Starts at 2, one of the two steps where starting is allowed, so the start button is enabled
    /// as soon as the view model exists.
    /// </summary>
    private int _currentStep = 2;
    private bool _reportGenerated;
    private bool _inProgress;
    private DumbPlotsMode _dumbPlotsMode;
    /// <summary>
    /// Defaults to true, so AI-generated graphs are included unless the user turns them off.
    /// </summary>
    private bool _includeAIGeneratedGraphs = true;
    private int _progressBarValue;
    private string _progressMessage;

    public event EventHandler StartTheProcessEvent;
    public event EventHandler OpenReportEvent;
    public event EventHandler OpenReportFolderEvent;
    public event EventHandler CancelEvent;
    public event EventHandler ResetEvent;

    public DelegateCommand StartTheProcessCommand { get; }
    public DelegateCommand OpenReportCommand { get; }
    public DelegateCommand OpenReportFolderCommand { get; }
    public DelegateCommand CancelCommand { get; }
    public DelegateCommand ResetCommand { get; }

    public AIReportComparisonGenerateViewModel()
    {
        StartTheProcessCommand = new DelegateCommand(() => StartTheProcessEvent?.Invoke(this, EventArgs.Empty));
        OpenReportCommand = new DelegateCommand(() => OpenReportEvent?.Invoke(this, EventArgs.Empty));
        OpenReportFolderCommand = new DelegateCommand(() => OpenReportFolderEvent?.Invoke(this, EventArgs.Empty));
        // The event is raised before the step is reset, so handlers still see the step that was
        // active when the user cancelled.
        CancelCommand = new DelegateCommand(() =>
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            ResetCurrentStepTo2();
        });
        ResetCommand = new DelegateCommand(_reset);
    }

    public int CurrentStep
    {
        get => _currentStep;
        set
        {
            // Skipping equal values avoids raising notifications when nothing changed.
            // StartTheProcessEnabled is raised as well because it is computed from this value.
            if (_currentStep == value) return;

            _currentStep = value;
            RaisePropertyChanged(nameof(CurrentStep));
            RaisePropertyChanged(nameof(StartTheProcessEnabled));
        }
    }

    /// <summary>
    /// True only at steps 2 and 7. For example, NextStep from 2 gives 3, which disables the button
    /// until the step reaches 7.
    /// </summary>
    public bool StartTheProcessEnabled =>
        CurrentStep == 2 ||
        CurrentStep == 7;

    public bool ReportGenerated
    {
        get => _reportGenerated;
        set
        {
            _reportGenerated = value;
            RaisePropertyChanged(nameof(ReportGenerated));
        }
    }

    public bool InProgress
    {
        get => _inProgress;
        set
        {
            _inProgress = value;
            RaisePropertyChanged(nameof(InProgress));
        }
    }

    /// <summary>
    /// Computed from DumbPlotsMode and raised by its setter, so bindings to this property follow
    /// mode changes.
    /// </summary>
    public bool DumbPlots => DumbPlotsMode == DumbPlotsMode.ReportAndAllPlots;

    public DumbPlotsMode DumbPlotsMode
    {
        get => _dumbPlotsMode;
        set
        {
            _dumbPlotsMode = value;
            RaisePropertyChanged(nameof(DumbPlotsMode));
            RaisePropertyChanged(nameof(DumbPlots));
        }
    }

    public bool IncludeAIGeneratedGraphs
    {
        get => _includeAIGeneratedGraphs;
        set
        {
            _includeAIGeneratedGraphs = value;
            RaisePropertyChanged(nameof(IncludeAIGeneratedGraphs));
        }
    }

    public int ProgressBarValue
    {
        get => _progressBarValue;
        set
        {
            _progressBarValue = value;
            RaisePropertyChanged(nameof(ProgressBarValue));
        }
    }

    public string ProgressMessage
    {
        get => _progressMessage;
        set
        {
            _progressMessage = value;
            RaisePropertyChanged(nameof(ProgressMessage));
        }
    }

    /// <summary>
    /// Increments with no upper bound, so stepping past 7 disables StartTheProcessEnabled again.
    /// </summary>
    public void NextStep() => CurrentStep++;

    public void ResetCurrentStepTo2() => CurrentStep = 2;

    public void UpdateProgress(string message) => ProgressMessage = message;

    /// <summary>
    /// Clears the step, bar and message before raising ResetEvent, so handlers see the cleared
    /// state.
    /// </summary>
    private void _reset()
    {
        ResetCurrentStepTo2();
        ProgressBarValue = 0;
        UpdateProgress(string.Empty);
        ResetEvent?.Invoke(this, EventArgs.Empty);
    }
}
