/*
 * Keeps the clinician feedback entries of an AI report comparison as a list of summary view models
 * that the user can add to, edit or remove. OnActivated loads the entries and comparison sets from
 * a context, and SaveTo writes the current entries back in display order. Adding and editing open
 * a modal ClinicianFeedbackEntryWindow and use its result only when it is not null. Each summary
 * view model's remove and edit events are subscribed when it is added and unsubscribed whenever it
 * leaves the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Nordenix.Common.Cloud.Models;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.Models.AIReportComparison;
using Nordenix.Common.WPF.Services;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.Reports;
using Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison.ClinicianFeedback;
using Nordenix.Common.WPF.Views.Reports;
using Prism.Commands;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison;

public class AIReportComparisonAppliedProtocolsViewModel : NordenixViewModelBase
{
    public ObservableCollection<ClinicianFeedbackSummaryViewModel> FeedbackEntries { get; }
    public DelegateCommand AddFeedbackCommand { get; }

    /// <summary>
    /// The comparison sets from the last OnActivated call, passed to every feedback dialog.
    /// </summary>
    private List<ComparisonSet> _assessments = [];

    public AIReportComparisonAppliedProtocolsViewModel()
    {
        AddFeedbackCommand = new DelegateCommand(async () => await _addFeedbackAsync());
        FeedbackEntries = [];
    }

    private async Task _editFeedbackAsync(ClinicianFeedbackSummaryViewModel summaryVm)
    {
        try
        {
            // Every entry except the one being edited is passed as existing, so the entry is not
            // counted against itself.
            var existingEntries = FeedbackEntries.Where(f => f != summaryVm).Select(f => f.Entry);

            var feedbackVm = await ClinicianFeedbackEntryViewModel.CreateAsync(
                _assessments,
                existingEntries,
                entryToEdit: summaryVm.Entry
            );

            var feedbackWindow = new ClinicianFeedbackEntryWindow { DataContext = feedbackVm };
            feedbackWindow.ShowDialog();

            var updatedEntry = feedbackVm.GetResult();

            if (updatedEntry == null) return;

            // Insert at the same position instead of re-adding at end
            var index = FeedbackEntries.IndexOf(summaryVm);
            summaryVm.RemoveRequested -= _feedbackRemoveRequested;
            summaryVm.EditRequested -= _feedbackEditRequested;
            FeedbackEntries.RemoveAt(index);

            _addFeedbackEntry(updatedEntry, index: index);
        }
        catch (Exception ex)
        {
            MessageBoxService.ShowError(ex.Message, "Error Editing Clinician Feedback");
        }
    }

    /// <summary>
    /// As an async void event handler it cannot pass errors back to the sender. _editFeedbackAsync
    /// catches them and shows a message box.
    /// </summary>
    private async void _feedbackEditRequested(object? sender, EventArgs e)
    {
        if (sender is not ClinicianFeedbackSummaryViewModel summaryVm) return;
        await _editFeedbackAsync(summaryVm);
    }

    /// <summary>
    /// Replaces both the comparison sets and the whole entry list; old summary view models are
    /// unsubscribed first.
    /// </summary>
    public void OnActivated(AIReportComparisonContext context)
    {
        _assessments = context.Sets;

        _clearFeedbackEntries();

        foreach (var feedbackEntry in context.ClinicianFeedbackEntries)
        {
            _addFeedbackEntry(feedbackEntry);
        }
    }

    public void SaveTo(AIReportComparisonContext context)
    {
        context.ClinicianFeedbackEntries = FeedbackEntries.Select(f => f.Entry).ToList();
    }

    public void Reset()
    {
        _clearFeedbackEntries();
    }

    private async Task _addFeedbackAsync()
    {
        try
        {
            var feedbackVm = await ClinicianFeedbackEntryViewModel.CreateAsync(
                _assessments,
                FeedbackEntries.Select(f => f.Entry)
            );

            var feedbackWindow = new ClinicianFeedbackEntryWindow { DataContext = feedbackVm };
            feedbackWindow.ShowDialog();

            var newEntry = feedbackVm.GetResult();

            if (newEntry == null) return;

            _addFeedbackEntry(newEntry);
        }
        catch (Exception ex)
        {
            MessageBoxService.ShowError(ex.Message, "Error Adding Clinician Feedback");
        }
    }

    /// <summary>
    /// Wires the new view model's events before it enters the list. With no index it goes at the
    /// end.
    /// </summary>
    private void _addFeedbackEntry(ClinicianFeedbackEntry entry, int? index = null)
    {
        var vm = new ClinicianFeedbackSummaryViewModel(entry);
        vm.RemoveRequested += _feedbackRemoveRequested;
        vm.EditRequested += _feedbackEditRequested;

        if (index.HasValue)
        {
            FeedbackEntries.Insert(index.Value, vm);
        }
        else
        {
            FeedbackEntries.Add(vm);
        }
    }

    private void _feedbackRemoveRequested(object? sender, EventArgs e)
    {
        if (sender is ClinicianFeedbackSummaryViewModel vm)
        {
            vm.RemoveRequested -= _feedbackRemoveRequested;
            vm.EditRequested -= _feedbackEditRequested;
            
            FeedbackEntries.Remove(vm);
        }
    }

    /// <summary>
    /// Handlers are detached before clearing, so removed view models no longer call back into this
    /// object.
    /// </summary>
    private void _clearFeedbackEntries()
    {
        foreach (var fb in FeedbackEntries)
        {
            fb.RemoveRequested -= _feedbackRemoveRequested;
            fb.EditRequested -= _feedbackEditRequested;
        }

        FeedbackEntries.Clear();
    }
}
