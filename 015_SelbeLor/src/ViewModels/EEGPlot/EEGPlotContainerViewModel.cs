/*
 * Holds the live and file EEG plot view models that the base class supplies. It sets up the live
 * timeline's span and passes chart style changes on to both plots.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.Models.Events;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;

namespace SelbeLor.ViewModels.EEGPlot;

public class EEGPlotContainerViewModel : BaseContainerViewModel<ERPLiveEEGPlotViewModel,ERPOfflineEEGPlotViewModel>
{
    private int _numberOfModalities;
    /// <summary>
    /// Raises a change notification on every set, even when the value is the same.
    /// </summary>
    public int NumberOfModalities
    {
        get => _numberOfModalities;
        set
        {
            _numberOfModalities = value;
            RaisePropertyChanged(nameof(NumberOfModalities));
        }
    }
    public int MaxModalityCount
    {
        get;
        private set;
    }
    public EEGPlotContainerViewModel(int maxModalityCount,double stimulusPeriod)
    {
        MaxModalityCount = maxModalityCount;

        // The live timeline covers one stimulus period per modality: a 0.5 period with 4
        // modalities gives a range of 0 to 2.0.
        LiveVM.TLVM.SetRange(0, stimulusPeriod*maxModalityCount);
        InvalidatePage();
    }

    public override string Header => "EEG Plot";

    #region EventSubscriptions
    protected override void OnCommonInterComponentEvent(CommonInterComponentEventArgs eventArgs)
    {
        base.OnCommonInterComponentEvent(eventArgs);
        //PropertyDialog applied properties
        if (eventArgs.EventType == CommonInterComponentEventType.ChartStyleUpdated)
        {
            // The payload of this event type is cast to ChartStyleDto; a payload of any other type
            // throws here.
            var newStyle = (ChartStyleDto)eventArgs.Data;
            FileVM.UpdateChartStyle(newStyle);
            LiveVM.UpdateChartStyle(newStyle);
        }
    }
    #endregion
}
