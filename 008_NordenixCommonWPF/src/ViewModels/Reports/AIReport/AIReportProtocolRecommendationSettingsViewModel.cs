/*
 * Holds the protocol-recommendation options of the AI report and prices them in credits. Three
 * checkboxes choose what to generate, and each setter calls UpdateTotalCredits. GetPageCredits
 * charges one credit when any of them is set, however many are set. Two flags come from outside:
 * IsGenerateProtocolForMatchingProfileEnabled, which clears the matching-profile option when
 * turned off, and AnyEOorECorVisualOddballERPSelected, which switches two tooltips to a
 * requirement message. A measure list built from MeasureType feeds the single-measure option.
 */
namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport;

using Nordenix.CoreUtils.Neurofeedback.Protocol;
using Syncfusion.Data.Extensions;
using Nordenix.Common.Cloud.Enums;
using Nordenix.Common.WPF.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;

public class AIReportProtocolRecommendationSettingsViewModel : CreditsPageViewModelBase
{
    private bool _isGenerateProtocolForMatchingProfileEnabled;
    private bool _generateProtocolForMatchingProfile;
    private bool _generateProtocolForOverall;
    private bool _generateProtocolForOverallSingleMeasure;
    public MeasureType _selectedMeasureType;

    private bool _anyEOorECorVisualERPSelected;

    /// <summary>
    /// Turning this flag off forces the matching-profile option off, which in turn updates credits;
    /// turning it on leaves that option unchecked for the user to set. The tooltip is re-raised
    /// because it depends on this flag.
    /// </summary>
    public bool IsGenerateProtocolForMatchingProfileEnabled
    {
        get => _isGenerateProtocolForMatchingProfileEnabled;
        set
        {
            _isGenerateProtocolForMatchingProfileEnabled = value;
            RaisePropertyChanged(nameof(IsGenerateProtocolForMatchingProfileEnabled));
            RaisePropertyChanged(nameof(GenerateProtocolForMatchingProfileToolTip));
            if (!value)
            {
                GenerateProtocolForMatchingProfile = false;
            }
        }
    }

    public string DisabledGenerateProtocolForMatchingProfileToolTip =>
        "To enable protocol generation for matching profiles, please select at least one profile in the Profiling section.";

    public string EnabledGenerateProtocolForMatchingProfileToolTip =>
        "If a selected profiles score >= 50, then the AI Profiler will attempt to generate appropriate neurostimulation and neurofeedback protocols considering the most deviant features which are important for that clinical profile.";

    /// <summary>
    /// Picks the tooltip from the enabled flag; that flag's setter re-raises it.
    /// </summary>
    public string GenerateProtocolForMatchingProfileToolTip =>
        IsGenerateProtocolForMatchingProfileEnabled ?
            EnabledGenerateProtocolForMatchingProfileToolTip :
            DisabledGenerateProtocolForMatchingProfileToolTip;

    public bool GenerateProtocolForMatchingProfile
    {
        get => _generateProtocolForMatchingProfile;
        set
        {
            _generateProtocolForMatchingProfile = value;
            RaisePropertyChanged(nameof(GenerateProtocolForMatchingProfile));
            UpdateTotalCredits();
        }
    }

    private string _eoEcErpRequiredTooltip => "And EO, EC or Visual Erp required to generate feature based protocol recommendations.";

    private string _generateProtocolForOverallToolTip =>
        "If you check this checkbox, then the AI Profiler will attempt to generate an appropriate neurostimulation and neurofeedback protocol considering all the features of this session, regardless of the selected or matching profile(s), i.e. “Let the AI decide.”";

    /// <summary>
    /// Shows the full explanation only when an EO, EC or visual ERP file is selected, and the
    /// requirement message otherwise.
    /// </summary>
    public string GenerateProtocolForOverallToolTip =>
        AnyEOorECorVisualOddballERPSelected ?
            _generateProtocolForOverallToolTip :
            _eoEcErpRequiredTooltip;

    public bool GenerateProtocolForOverall
    {
        get => _generateProtocolForOverall;
        set
        {
            _generateProtocolForOverall = value;
            RaisePropertyChanged(nameof(GenerateProtocolForOverall));
            UpdateTotalCredits();
        }
    }

    private string _generateProtocolForOverallSingleMeasureToolTip =>
        "If you want to generate a protocol which consists of s specific measure you want to use on this patient, then check this checkbox and select the protocol you want to employ. Then, AI will attempt to generate a protocol with that measure, with the parameters appropriate for the features in this session. ";

    public string GenerateProtocolForOverallSingleMeasureToolTip =>
        AnyEOorECorVisualOddballERPSelected ?
            _generateProtocolForOverallSingleMeasureToolTip :
            _eoEcErpRequiredTooltip;

    public bool GenerateProtocolForOverallSingleMeasure
    {
        get => _generateProtocolForOverallSingleMeasure;
        set
        {
            _generateProtocolForOverallSingleMeasure = value;
            RaisePropertyChanged(nameof(GenerateProtocolForOverallSingleMeasure));
            UpdateTotalCredits();
        }
    }

    public DailySessionFrequency DailySessionFrequency { get; set; }

    public ObservableCollection<MeasureType> Measures { get; set; }

    /// <summary>
    /// Changing the measure has no effect on credits; only the three checkboxes affect them.
    /// </summary>
    public MeasureType SelectedMeasureType
    {
        get => _selectedMeasureType;
        set
        {
            _selectedMeasureType = value;
            RaisePropertyChanged(nameof(SelectedMeasureType));
        }
    }

    /// <summary>
    /// Re-raises the two tooltips that depend on this flag; the flag does not enable or clear any
    /// option by itself.
    /// </summary>
    public bool AnyEOorECorVisualOddballERPSelected
    {
        get => _anyEOorECorVisualERPSelected;
        set
        {
            _anyEOorECorVisualERPSelected = value;
            RaisePropertyChanged(nameof(AnyEOorECorVisualOddballERPSelected));
            RaisePropertyChanged(nameof(GenerateProtocolForOverallToolTip));
            RaisePropertyChanged(nameof(GenerateProtocolForOverallSingleMeasureToolTip));
        }
    }

    public AIReportProtocolRecommendationSettingsViewModel()
    {
        // Builds the list from every MeasureType value, in the order Enum.GetValues returns them.
        ObservableCollection<MeasureType> measures =
            Enum.GetValues<MeasureType>()
                .ToObservableCollection();

        // Drops the first returned value so it cannot be chosen; First below then needs at least
        // one value left in the list.
        measures.RemoveAt(0);
        
        Measures = measures;
        // The default selection is the first remaining measure; Reset restores the same default.
        SelectedMeasureType = Measures.First();
    }

    public override int GetPageCredits()
    {
        int credits = 0;

        // At most one credit: all three checked gives 1, and none checked gives 0.
        if (GenerateProtocolForMatchingProfile || GenerateProtocolForOverall || GenerateProtocolForOverallSingleMeasure)
            credits++;
        
        return credits;
    }

    /// <summary>
    /// Clears the three options through their setters, so credits are updated three times; the
    /// enabled flag, the ERP flag and DailySessionFrequency keep their values.
    /// </summary>
    public void Reset()
    {
        GenerateProtocolForMatchingProfile = false;
        GenerateProtocolForOverall = false;
        GenerateProtocolForOverallSingleMeasure = false;
        SelectedMeasureType = Measures.First();
    }
}
