/*
 * Holds the eight profile checkboxes of the AI report's evaluation page and turns them into an
 * EvaluateProfile and a credit figure. Each checkbox setter stores the value, raises its change
 * notification and calls UpdateTotalCredits, inherited from CreditsPageViewModelBase, so the
 * page's credit total can follow the selection; GetPageCredits prices that selection. Three
 * profiles are gated by patient age, which callers pass in through SetAge. Setting IsEnabled to
 * false clears every checkbox through Reset, and each cleared box again triggers a credit update.
 */
namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport;

using Nordenix.Common.Cloud;
using Nordenix.Common.Cloud.Helpers;
using Nordenix.Common.WPF.Helpers;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;

public class AIReportEvaluateViewModel : CreditsPageViewModelBase
{
    private bool _isDegenerativeChecked;
    private bool _isTBIChecked;
    private bool _isMoodChecked;
    private bool _isPTSDChecked;
    private bool _isDevelopmentalChecked;
    private bool _isADHDChecked;
    private bool _isSubstanceChecked;
    private bool _isPersonalityChecked;
    private bool _isEnabled;
    private int? _patientAge;

    public DelegateCommand OnLoadedCommand { get; }
    public DelegateCommand ProfilingInfoCommand { get; }

    public AIReportEvaluateViewModel()
    {
        // Runs before any checkbox is touched, so the first total reflects the all-false profile
        // built from the default fields.
        UpdateTotalCredits();
        ProfilingInfoCommand = new(() => HelpFileHelper.OpenNFAIProfilerHelpAnchor("#profiling"));
    }

    /// <summary>
    /// These limits are only quoted in the tooltips below; the enabled checks compare against the
    /// literal values 50, 45 and 14.
    /// </summary>
    private int _developmentalMaxAge => 50;
    private int _degenerativeMinAge => 45;
    private int _substanceMinAge => 14;

    /// <summary>
    /// True only when an age is known and at least 45: an age of 45 gives true, 44 gives false, and
    /// a null age gives false.
    /// </summary>
    public bool IsDegenerativeEnabled => _patientAge is not null and not < 45;

    public bool IsDegenerativeChecked
    {
        get => _isDegenerativeChecked;
        set
        {
            _isDegenerativeChecked = value;
            RaisePropertyChanged(nameof(IsDegenerativeChecked));
            UpdateTotalCredits();
        }
    }

    public bool IsTBIChecked
    {
        get => _isTBIChecked;
        set
        {
            _isTBIChecked = value;
            RaisePropertyChanged(nameof(IsTBIChecked));
            UpdateTotalCredits();
        }
    }

    public bool IsMoodChecked
    {
        get => _isMoodChecked;
        set
        {
            _isMoodChecked = value;
            RaisePropertyChanged(nameof(IsMoodChecked));
            UpdateTotalCredits();
        }
    }

    public bool IsPTSDChecked
    {
        get => _isPTSDChecked;
        set
        {
            _isPTSDChecked = value;
            RaisePropertyChanged(nameof(IsPTSDChecked));
            UpdateTotalCredits();
        }
    }

    /// <summary>
    /// True for known ages up to and including 50: 50 gives true, 51 gives false, null gives false.
    /// </summary>
    public bool IsDevelopmentalEnabled => _patientAge is not null and not > 50;

    public bool IsDevelopmentalChecked
    {
        get => _isDevelopmentalChecked;
        set
        {
            _isDevelopmentalChecked = value;
            RaisePropertyChanged(nameof(IsDevelopmentalChecked));
            UpdateTotalCredits();
        }
    }

    public bool IsADHDChecked
    {
        get => _isADHDChecked;
        set
        {
            _isADHDChecked = value;
            RaisePropertyChanged(nameof(IsADHDChecked));
            UpdateTotalCredits();
        }
    }

    /// <summary>
    /// True for known ages of 14 and above; 13 or a null age gives false.
    /// </summary>
    public bool IsSubstanceEnabled => _patientAge is not null and not < 14;

    public bool IsSubstanceChecked
    {
        get => _isSubstanceChecked;
        set
        {
            _isSubstanceChecked = value;
            RaisePropertyChanged(nameof(IsSubstanceChecked));
            UpdateTotalCredits();
        }
    }

    public bool IsPersonalityChecked
    {
        get => _isPersonalityChecked;
        set
        {
            _isPersonalityChecked = value;
            RaisePropertyChanged(nameof(IsPersonalityChecked));
            UpdateTotalCredits();
        }
    }

    /// <summary>
    /// Turning the page off clears all profile selections through Reset; turning it on leaves them
    /// as they are.
    /// </summary>
    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            _isEnabled = value;
            RaisePropertyChanged(nameof(IsEnabled));
            if (!value)
            {
                Reset();
            }
        }
    }

    /// <summary>
    /// Computed on each read from the eight flags; true as soon as any one of them is set.
    /// </summary>
    public bool AnyProfileSelected =>
        IsDegenerativeChecked ||
        IsTBIChecked ||
        IsMoodChecked ||
        IsPTSDChecked ||
        IsADHDChecked ||
        IsDevelopmentalChecked ||
        IsSubstanceChecked ||
        IsPersonalityChecked;

    public string DegenerativeText => "Degenerative Disorders (Alzheimer's, Dementia, Parkinsons’ Cognitive Decline)\r\n";
    public string TBIText => "Traumatic Brain Injury (Concussion and TBI)";
    public string MoodText => "Mood Disorders (Depression, Anxiety, PTSD, Bipolar, PMDD)";
    public string DevelopmentalText => "Developmental Disorders (ASD, ADHD, Learning Disability, Dyslexia, Dysgraphia, Dyscalculia)";
    public string SubstanceText => "Substance Use Disorders (Alcohol, Opioid, Benzodiazepine, Marijuana, excluding Stimulant)";
    public string PersonalityText => "Personality Disorders (BPD, Histrionic, Schizoid, OCD)";


    public string DegenerativeTooltip =>
        $"Degenerative disorders are more common in older adults. If the patient is over {_degenerativeMinAge} years old, this option is enabled.";

    public string DevelopmentalTooltip =>
        $"Developmental disorders are typically diagnosed in childhood. If the patient is under {_developmentalMaxAge} years old, this option is enabled.";

    public string SubstanceTooltip =>
        $"If the patient is over {_substanceMinAge} years old, this option is enabled.";

    /// <summary>
    /// Prices the profile built by GetEvaluateProfile with AIReportCreditsCalculator, passing false
    /// as its second argument.
    /// </summary>
    public override int GetPageCredits()
    {
        return AIReportCreditsCalculator.Calculate(GetEvaluateProfile(), false);
    }

    /// <summary>
    /// Each assignment goes through its setter, so each raises its own notification and its own
    /// credit update, eight in all.
    /// </summary>
    public void Reset()
    {
        IsDegenerativeChecked = false;
        IsDevelopmentalChecked = false;
        IsADHDChecked = false;
        IsMoodChecked = false;
        IsPTSDChecked = false;
        IsPersonalityChecked = false;
        IsSubstanceChecked = false;
        IsTBIChecked = false;
    }

    /// <summary>
    /// Snapshot of the checkboxes for the report request; EEGBasedAge is always set to true
    /// whatever the user picked.
    /// </summary>
    public EvaluateProfile GetEvaluateProfile()
    {
        return new EvaluateProfile
        {
            Degenerative = IsDegenerativeChecked,
            Developmental = IsDevelopmentalChecked,
            ADHD = IsADHDChecked,
            EEGBasedAge = true,
            Mood = IsMoodChecked,
            PTSD = IsPTSDChecked,
            Personality = IsPersonalityChecked,
            Substance = IsSubstanceChecked,
            TBI = IsTBIChecked
        };
    }

    /// <summary>
    /// Stores the age used by the three age-gated profiles and notifies only those three flags; an
    /// unchanged age, including null followed by null, returns early without any notification.
    /// </summary>
    public void SetAge(int? eoFileAge)
    {
        if (eoFileAge == _patientAge)
            return;
        
        _patientAge = eoFileAge;
        
        RaisePropertyChanged(nameof(IsDegenerativeEnabled));
        RaisePropertyChanged(nameof(IsDevelopmentalEnabled));
        RaisePropertyChanged(nameof(IsSubstanceEnabled));
    }
}
