/*
 * Drives the final step of the AI report wizard: a step counter, a progress bar and message,
 * report options, and five commands that each only raise a matching event for an owner to handle.
 * The owner advances the step with NextStep and rewinds it with ResetCurrentStepTo2, and starting
 * the process is allowed only at steps 2 and 8. ResetCommand puts the step, progress and message
 * back to their starting values before raising ResetEvent, so handlers see a cleared page.
 */
namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport;

using Nordenix.Common.WPF.Models.Enums;
using Base;
using Prism.Commands;
using System;

public class AIReportFinalViewModel : NordenixViewModelBase
{
    public event EventHandler StartTheProcessEvent;
    public event EventHandler OpenReportEvent;
    public event EventHandler OpenReportFolderEvent;
    public event EventHandler CancelEvent;
    public event EventHandler ResetEvent;
    
    /// <summary>
    /// Starts at 2, one of the two steps where StartTheProcessEnabled is true.
    /// </summary>
    private int _currentStep = 2;
    private bool _reportGenerated;
    private DumbPlotsMode _dumbPlotsMode;
    private bool _includeAIGeneratedGraphs;
    private int _progressBarValue;

    public DelegateCommand OnLoadedCommand { get; }
    public DelegateCommand StartTheProcessCommand { get; }
    public DelegateCommand OpenReportCommand { get; }
    public DelegateCommand OpenReportFolderCommand { get; }
    public DelegateCommand CancelCommand { get; }
    public DelegateCommand ResetCommand { get; }

    /// <summary>
    /// Set through UpdateProgress, which raises the notification that this auto-property does not
    /// raise itself.
    /// </summary>
    public string ProgressMessage { get; set; }

    public int CurrentStep
    {
        get => _currentStep;
        set
        {
            // An unchanged value returns early, so StartTheProcessEnabled is re-raised only on a
            // real change.
            if (_currentStep == value) return;
            
            _currentStep = value;
            RaisePropertyChanged(nameof(CurrentStep));
            RaisePropertyChanged(nameof(StartTheProcessEnabled));
        }
    }

    /// <summary>
    /// For example, steps 2 and 8 allow starting, while 3 through 7 or any other value give false.
    /// </summary>
    public bool StartTheProcessEnabled => CurrentStep is 2 or 8;

    public bool ReportGenerated
    {
        get => _reportGenerated;
        set
        {
            _reportGenerated = value;
            RaisePropertyChanged(nameof(ReportGenerated));
        }
    }
    
    /// <summary>
    /// True only for ReportAndAllPlots. It is raised again when DumbPlotsMode changes.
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

    public AIReportFinalViewModel()
    {
        CancelCommand = new(_cancel);
        ResetCommand = new(_reset);
        StartTheProcessCommand = new(_startTheProcess);
        OpenReportCommand = new(_openReport);
        OpenReportFolderCommand = new(_openReportFolder);
        // Graphs are included by default; the assignment goes through the setter and raises its
        // notification.
        IncludeAIGeneratedGraphs = true;
    }

    public void NextStep()
    {
        // Goes through the setter, so StartTheProcessEnabled is re-evaluated; moving from 7 to 8
        // enables starting again.
        CurrentStep++;
    }

    public void ResetCurrentStepTo2()
    {
        CurrentStep = 2;
    }

    private void _startTheProcess()
    {
        StartTheProcessEvent?.Invoke(this, EventArgs.Empty);
    }

    private void _openReport()
    {
        OpenReportEvent?.Invoke(this, EventArgs.Empty);
    }
    
    private void _openReportFolder()
    {
        OpenReportFolderEvent?.Invoke(this, EventArgs.Empty);
    }

    private void _cancel()
    {
        CancelEvent?.Invoke(this, EventArgs.Empty);
    }
    
    private void _reset()
    {
        ResetCurrentStepTo2();
        ProgressBarValue = 0;
        // An empty string clears the shown message and notifies bindings.
        UpdateProgress(string.Empty);
        ResetEvent?.Invoke(this, EventArgs.Empty);
    }

    public void UpdateProgress(string message)
    {
        ProgressMessage = message;
        RaisePropertyChanged(nameof(ProgressMessage));
    }
}
