/*
 * Hosts an EEG/ERP file picker in a dialog and turns its selections into a comparison set. The OK
 * command is enabled only while the picker reports at least one EO, EC or ERP selection, and its
 * CanExecute is re-checked on every picker property change. OK and Cancel raise CloseRequested
 * with true or false. GetResult returns null unless IsOkClicked has been set and the selection is
 * still valid. When both hold, it builds the set from the picker's current paths, dates and age.
 */
using Nordenix.Common.WPF.Controllers;
using Nordenix.Common.WPF.ViewModels.Base;
using Nordenix.Common.WPF.ViewModels.Reports.AIReport;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static Nordenix.Common.WPF.Models.AIReportComparison.ErpTaskConfiguration;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison
{
    public class ManualSetPickerViewModel : NordenixViewModelBase
    {
        /// <summary>
        /// This task type is given at construction and decides which ERP configuration supplies the
        /// ERP file's recording date.
        /// </summary>
        private Models.Enums.ERPTaskType _erpTaskType;

        public event EventHandler<bool>? CloseRequested;

        public EEGERPFileSetPickerViewModel EEGERPFileSetPickerViewModel { get; }

        public DelegateCommand OkCommand { get; }

        public DelegateCommand CancelCommand { get; }

        public string? EoFilePath => EEGERPFileSetPickerViewModel.EoFilePath;
        public string? EcFilePath => EEGERPFileSetPickerViewModel.EcFilePath;
        public string? ErpFilePath => EEGERPFileSetPickerViewModel.ErpFilePath;
        public List<Models.AIReportComparison.ErpTaskConfiguration> ErpTaskConfigurations => EEGERPFileSetPickerViewModel.ErpTaskConfigurations;
        public DateTime? EoRecordingDate => EEGERPFileSetPickerViewModel.EoRecordingDate;
        public DateTime? EcRecordingDate => EEGERPFileSetPickerViewModel.EcRecordingDate;

        public List<Models.Enums.ERPTaskType> DetectedErpTypes { get; }
        /// <summary>
        /// The OK command's CanExecute reads this; it is re-raised whenever the picker reports a
        /// property change.
        /// </summary>
        public bool IsValid => EEGERPFileSetPickerViewModel.AnyEOorECorERPSelected();
        public bool IsOkClicked { get; set; }

        public ManualSetPickerViewModel(Models.Enums.ERPTaskType erpTaskType)
        {
            _erpTaskType = erpTaskType;
            EEGERPFileSetPickerViewModel = new EEGERPFileSetPickerViewModel(AIReportController.GetMontageOptions());
            OkCommand = new DelegateCommand(() =>
            {
                // Closing with true does not set IsOkClicked; GetResult still needs that flag set
                // separately.
                CloseRequested?.Invoke(this, true);
            }, () => IsValid);
            EEGERPFileSetPickerViewModel.PropertyChanged += (_, _) => OkCommand.RaiseCanExecuteChanged();
            CancelCommand = new DelegateCommand(() =>
            {
                CloseRequested?.Invoke(this, false);
            });
            DetectedErpTypes = new List<Models.Enums.ERPTaskType>();
        }

        public Models.AIReportComparison.ComparisonSet? GetResult()
        {
            // A dialog that was cancelled, or never marked as OK, yields null.
            if (!IsOkClicked)
            {
                return null;
            }

            // Validity is re-checked against the picker's current state instead of relying on its
            // state when OK ran.
            if (!IsValid)
            {
                return null;
            }

            return _buildSet();
        }

        private Models.AIReportComparison.ComparisonSet _buildSet()
        {
            // A single age read from the picker is stamped onto every file built below.
            var patientAge = EEGERPFileSetPickerViewModel.GetPatientAge();
            var files = new List<Models.AIReportComparison.ComparisonSetFile>();

            // A file is added only when its path is non-empty, so the list holds zero to three
            // files, always in EO, EC, ERP order.
            if (!string.IsNullOrEmpty(EoFilePath))
            {
                files.Add(new Models.AIReportComparison.ComparisonSetFile
                {
                    FilePath = EoFilePath,
                    FileType = Models.AIReportComparison.SessionFileType.Eo,
                    RecordingDate = EoRecordingDate ?? File.GetCreationTime(EoFilePath),
                    PatientAge = patientAge
                });
            }

            if (!string.IsNullOrEmpty(EcFilePath))
            {
                files.Add(new Models.AIReportComparison.ComparisonSetFile
                {
                    FilePath = EcFilePath,
                    FileType = Models.AIReportComparison.SessionFileType.Ec,
                    RecordingDate = EcRecordingDate ?? File.GetCreationTime(EcFilePath),
                    PatientAge = patientAge
                });
            }

            if (!string.IsNullOrEmpty(ErpFilePath))
            {
                // This picks the first configuration matching the constructor's task type. If none
                // matches, the ERP date falls back to the file's creation time. Every
                // configuration, not only the matching one, is stored on the file.
                var erpTaskConfiguration = ErpTaskConfigurations.Where(etc => etc.ERPTaskType == _erpTaskType).FirstOrDefault(); 
                files.Add(new Models.AIReportComparison.ComparisonSetFile
                {
                    FilePath = ErpFilePath,
                    FileType = Models.AIReportComparison.SessionFileType.Erp,
                    RecordingDate = erpTaskConfiguration?.RecordingDate?? File.GetCreationTime(ErpFilePath),
                    PatientAge = patientAge,
                    ERPTaskConfigurations = ErpTaskConfigurations
                });
            }

            // The set's date is the first added file's date cut to midnight. For example, with no
            // EO path and an EC recorded at 14:30, the set gets that EC day at 00:00. With no
            // files, today's date is used.
            var recordingDate = files.Count > 0 ? files[0].RecordingDate.Date : DateTime.Today;

            // SetNumber is not assigned here, so it keeps its default value.
            return new Models.AIReportComparison.ComparisonSet
            {
                RecordingDate = recordingDate,
                Files = files
            };
        }
    }
}
