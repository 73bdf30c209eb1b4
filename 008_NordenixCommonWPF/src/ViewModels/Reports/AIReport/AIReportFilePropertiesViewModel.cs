/*
 * Collects per-file clinical details for the AI report: diagnoses picked in a
 * DiagnosisListComboBoxViewModel, plus medication, epilepsy, database exclusion, TBI phase and
 * free-text observations. Whenever the diagnosis selection changes, the handler recomputes HasTBI
 * from it, so TBI-related fields follow the diagnosis list. Callers read and write diagnoses
 * through GetSelectedDiagnoses and SetSelectedDiagnoses.
 */
namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport;

using Nordenix.Common.WPF.Helpers;
using Zalbezo.Common.DataTypes.Enums;
using ViewModels.DiagnosisList;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

public class AIReportFilePropertiesViewModel : NordenixViewModelBase
{
    private bool _hasMedication;
    private bool _hasTBI;

    public DelegateCommand OnLoadedCommand { get; }
    public DelegateCommand HasEpilepsyOrSeizureInfoCommand { get; }
    public DelegateCommand ExcludeFromDatabaseInfoCommand { get; }
    public DelegateCommand TBIPhasesInfoCommand { get; }
    public DelegateCommand ClinicalObservationsInfoCommand { get; }
    public DiagnosisListComboBoxViewModel DiagnosisListComboBoxViewModel { get; }

    /// <summary>
    /// These auto-properties raise no change notifications; the view writes them and callers read
    /// them back.
    /// </summary>
    public bool HasEpilepsyOrSeizure { get; set; }
    public bool ExcludeFromDatabase { get; set; }
    public string MedicationDetails { get; set; }

    public bool HasMedication
    {
        get => _hasMedication;
        set
        {
            _hasMedication = value;
            RaisePropertyChanged(nameof(HasMedication));
        }
    }

    public bool HasTBI
    {
        get => _hasTBI;
        set
        {
            _hasTBI = value;
            RaisePropertyChanged(nameof(HasTBI));
        }
    }

    public ObservableCollection<TBIPhase> TBIPhases { get; set; }

    public TBIPhase SelectedTBIPhase { get; set; }

    public string ClinicalObservations { get; set; }

    public AIReportFilePropertiesViewModel()
    {
        DiagnosisListComboBoxViewModel = new DiagnosisListComboBoxViewModel();
        // This subscription keeps HasTBI in step with the diagnosis list.
        DiagnosisListComboBoxViewModel.SelectedDiagnosesChangedEvent += DiagnosisListComboBoxViewModel_SelectedDiagnosesChangedEvent;

        TBIPhases = new ObservableCollection<TBIPhase>
        {
            TBIPhase.Acute,
            TBIPhase.SubAcute,
            TBIPhase.Chronic
        };
        
        HasEpilepsyOrSeizureInfoCommand = new(() => HelpFileHelper.OpenNFAIProfilerHelpAnchor("#epilepsy-seizure-history"));
        ExcludeFromDatabaseInfoCommand = new(() => HelpFileHelper.OpenNFAIProfilerHelpAnchor("#exclude-from-database"));
        TBIPhasesInfoCommand = new(() => HelpFileHelper.OpenNFAIProfilerHelpAnchor("#tbi-phase"));
        ClinicalObservationsInfoCommand = new(() => HelpFileHelper.OpenNFAIProfilerHelpAnchor("#clinical-observations"));

        // The default phase is SubAcute, the middle of the three listed phases.
        SelectedTBIPhase = TBIPhase.SubAcute;
    }

    private void DiagnosisListComboBoxViewModel_SelectedDiagnosesChangedEvent(object sender, EventArgs e)
    {
        // True when TBIAndConcussion is among the selected diagnoses, and false otherwise,
        // including when nothing is selected.
        HasTBI = DiagnosisListComboBoxViewModel.SelectedDiagnoses.Any(d => d == PatientDiagnosisType.TBIAndConcussion);
    }

    public void Reset()
    {
        // Clears only the diagnosis list; medication, epilepsy, phase and observation fields keep
        // their values.
        DiagnosisListComboBoxViewModel.SelectedDiagnoses.Clear();
    }

    public List<PatientDiagnosisType> GetSelectedDiagnoses()
    {
        // Returns a new list, so callers can change it without touching the selection.
        return DiagnosisListComboBoxViewModel.SelectedDiagnoses.ToList();
    }

    /// <summary>
    /// Adds without removing: existing selections stay, duplicates are skipped, and a null list
    /// does nothing. For example, a selection of {A} plus an input of {A, B} ends as {A, B}.
    /// </summary>
    public void SetSelectedDiagnoses(List<PatientDiagnosisType> diagnoses)
    {
        if (diagnoses == null) return;

        foreach (PatientDiagnosisType diagnosis in diagnoses)
        {
            if (!DiagnosisListComboBoxViewModel.SelectedDiagnoses.Contains(diagnosis))
            {
                DiagnosisListComboBoxViewModel.SelectedDiagnoses.Add(diagnosis);
            }
        }
    }
}
