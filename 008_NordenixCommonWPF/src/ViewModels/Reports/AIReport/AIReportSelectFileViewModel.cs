/*
 * Wraps an EEGERPFileSetPickerViewModel for the AI report's file selection page and exposes its
 * paths, patient details and selection checks as pass-through members. The picker is built from
 * the given montage options, and Dispose and Reset are forwarded to it. Its FileSelectionEvent is
 * re-raised with this object as sender, so listeners can subscribe to the page instead of the
 * picker.
 */
namespace Nordenix.Common.WPF.ViewModels.Reports.AIReport;

using Zalbezo.Common.DataTypes.Enums;
using Nordenix.CoreUtils.DataProcessing;
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;

public class AIReportSelectFileViewModel : NordenixViewModelBase
{
    public DelegateCommand OnLoadedCommand { get; }

    public event EventHandler FileSelectionEvent;

    public EEGERPFileSetPickerViewModel EEGERPFileSetPickerViewModel { get; }
    
    public AIReportSelectFileViewModel(MontageOptions montageOptions)
    {
        EEGERPFileSetPickerViewModel = new EEGERPFileSetPickerViewModel(montageOptions);
        // Only the sender changes; the original event arguments are passed through unchanged.
        EEGERPFileSetPickerViewModel.FileSelectionEvent += (sender, args) => FileSelectionEvent?.Invoke(this, args);
    }

    /// <summary>
    /// Read from the picker on each access; these members raise no change notifications of their
    /// own.
    /// </summary>
    public string EoFilePath => EEGERPFileSetPickerViewModel.EoFilePath;
    public string EcFilePath => EEGERPFileSetPickerViewModel.EcFilePath;
    public string ErpFilePath => EEGERPFileSetPickerViewModel.ErpFilePath;

    public int EcTotalLength => EEGERPFileSetPickerViewModel.EcTotalLength;

    public bool IsEnableAISummary()
    {
        return EEGERPFileSetPickerViewModel.IsEnableAISummary();
    }

    public bool AnyEOorECorVisualOddballERPSelected()
    {
        return EEGERPFileSetPickerViewModel.AnyEOorECorVisualOddballERPSelected();
    }

    public int? GetPatientAge()
    {
        return EEGERPFileSetPickerViewModel.GetPatientAge();
    }

    public string GetPatientGender()
    {
        return EEGERPFileSetPickerViewModel.GetPatientGender();
    }

    public bool AnyEOorECorERPSelected()
    {
        return EEGERPFileSetPickerViewModel.AnyEOorECorERPSelected();
    }

    public List<PatientDiagnosisType> GetDiagnosesList()
    {
        // Returns a new list, so changes to it do not reach the picker's diagnoses.
        return EEGERPFileSetPickerViewModel.Diagnoses.ToList();
    }
    
    public override void Dispose()
    {
        EEGERPFileSetPickerViewModel.Dispose();
    }

    public void Reset()
    {
        EEGERPFileSetPickerViewModel.Reset();
    }
}
