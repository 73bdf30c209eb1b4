/*
 * Keeps the EEG plot tab's filter-type selection in step with the feedback data processing
 * service, and tells other components when it changes. The constructor loads the stored filter
 * type into the bound property. When the filter command runs, the selection is written back to the
 * service and a FeedbackEEGFilterTypeSelectionChanged inter-component event is published, which
 * the live plot view model consumes to switch channel visibility. Separately, an InvalidateEEGPlot
 * event arriving on the UI thread invalidates the page.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Feedback.Interfaces;
using Nordenix.Feedback.Models.Events;
using Nordenix.Feedback.ViewModels.EEGPlot;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using System.Windows.Input;
using Nordenix.Arction.Control.Models.Enums;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Feedback.Helpers;
using Nordenix.Feedback.Models.Enums;

namespace Nordenix.Feedback.ViewModels.EEGPlot;

public class FeedbackEEGPlotContainerViewModel
    : BaseContainerViewModel<FeedbackLiveEEGPlotViewModel, FeedbackOfflineEEGPlotViewModel>
{
    private readonly IFeedbackDataProcessingService _feedbackDataProcessingService;

    private FeedbackEEGFilterType _selectedFeedbackEEGFilterType;

    public override string Header => "EEG Plot";

    public FeedbackEEGPlotContainerViewModel()
    {
        // Resolved from the global container because the constructor takes no parameters.
        _feedbackDataProcessingService = ContainerLocator.Current.Resolve<IFeedbackDataProcessingService>();

        InvalidatePage();
        // Assigned through the property rather than the field so the bound selector receives a
        // change notification with the stored value.
        SelectedFeedbackEEGFilterType = _feedbackDataProcessingService.GetFeedbackEEGFilterType();
        OnFilterSelectionChangedCommand = new DelegateCommand(_onFilterSelectionChangedCommandHandler);
        EventAggregator.GetEvent<FeedbackInterComponentEvent>().Subscribe(FeedbackInterComponentEventSubscription, ThreadOption.UIThread);

    }

    public FeedbackEEGFilterType SelectedFeedbackEEGFilterType
    {
        get => _selectedFeedbackEEGFilterType;
        set
        {
            _selectedFeedbackEEGFilterType = value;
            RaisePropertyChanged(nameof(SelectedFeedbackEEGFilterType));
        }
    }

    public ICommand OnFilterSelectionChangedCommand { get; set; }

    /// <summary>
    /// The setter only stores the value and notifies. Persisting and broadcasting happen only here,
    /// so a new selection reaches the service and the other components only when this command runs.
    /// </summary>
    private void _onFilterSelectionChangedCommandHandler()
    {
        _feedbackDataProcessingService.SetFeedbackEEGFilterType(SelectedFeedbackEEGFilterType);
        FeedbackPrismHelper.PublishFeedbackInterComponentEvent(EventAggregator,
            FeedbackInterComponentEventType.FeedbackEEGFilterTypeSelectionChanged,
            SelectedFeedbackEEGFilterType);
    }

    /// <summary>
    /// The subscribed delegate stays fixed while derived classes change handling by overriding
    /// OnFeedbackInterComponentEvent.
    /// </summary>
    protected virtual void FeedbackInterComponentEventSubscription(FeedbackInterComponentEventArgs eventArgs)
    {
        OnFeedbackInterComponentEvent(eventArgs);
    }

    protected virtual void OnFeedbackInterComponentEvent(FeedbackInterComponentEventArgs eventArgs)
    {
        // Every other event type is ignored here.
        if (eventArgs.EventType == FeedbackInterComponentEventType.InvalidateEEGPlot)
        {
            InvalidatePage();
        }
    }
}
