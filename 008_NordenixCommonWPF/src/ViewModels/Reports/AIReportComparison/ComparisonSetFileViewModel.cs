/*
 * Represents one recording file inside a comparison set, with its path, session type, patient age,
 * ERP task configurations and recording date all fixed at construction. The checked flag is the
 * only mutable state. Changing it raises StateChanged, and the remove command raises
 * RemoveRequested. The owning set subscribes to both events so it can recompute its derived
 * properties or drop the file. The file never takes itself out of any collection.
 */
using Nordenix.Common.WPF.ViewModels.Base;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.IO;
using static Nordenix.Common.WPF.Models.AIReportComparison.ErpTaskConfiguration;

namespace Nordenix.Common.WPF.ViewModels.Reports.AIReportComparison
{
    public class ComparisonSetFileViewModel : NordenixViewModelBase
    {
        /// <summary>
        /// New files start checked, so they count toward the set's checks and its exported model
        /// until someone unchecks them.
        /// </summary>
        private bool _isChecked = true;

        public event EventHandler? RemoveRequested;
        public event EventHandler? StateChanged;

        public DelegateCommand RemoveCommand { get; }
        public string FilePath { get; }
        public string FileName => Path.GetFileName(FilePath);
        public Models.AIReportComparison.SessionFileType FileType { get; }
        public List<Models.AIReportComparison.ErpTaskConfiguration> ErpTaskConfigurations { get; }
        public DateTime RecordingDate { get; }
        public bool IsManualMode { get; }
        public int? PatientAge { get; }

        public bool IsErpFile => FileType == Models.AIReportComparison.SessionFileType.Erp;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // There is no equality check, so assigning the same value still raises
                // PropertyChanged and StateChanged.
                _isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ComparisonSetFileViewModel(string filePath, Models.AIReportComparison.SessionFileType fileType, int? patientAge,
            List<Models.AIReportComparison.ErpTaskConfiguration> erpTaskConfigurations, DateTime recordingDate, bool isManualMode = false)
        {
            FilePath = filePath;
            FileType = fileType;
            PatientAge = patientAge;
            ErpTaskConfigurations = erpTaskConfigurations;
            RecordingDate = recordingDate;
            IsManualMode = isManualMode;
            // The command only raises the event; whoever subscribes decides whether the file is
            // removed.
            RemoveCommand = new DelegateCommand(() =>
            {
                RemoveRequested?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
