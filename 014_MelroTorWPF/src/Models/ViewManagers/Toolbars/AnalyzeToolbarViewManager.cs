/*
 * Defines the settings types and the manager behind the analyze toolbar, which starts power
 * analysis and an ICA analysis run and relays progress from both. Power analysis goes through the
 * document service's shared calculator, whose progress event this manager forwards from
 * construction onward. ICAAnalyze exports the document to XDF using the export settings, then
 * builds a MATLAB analyzer whose working folder is derived from the export file path. It runs that
 * analyzer on the exported file with fixed filter and analysis flags plus the z-score settings,
 * and forwards its progress through ICAProgressEvent.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.NFFile;
using Nordenix.CoreUtils.PowerProcessing;
using MelroTor.Data.Entities;
using MelroTor.Scenarios.Document.Calculators;
using MelroTor.WPF.Annotations;
using System;
using System.Threading;
using Zalbezo.Common.Services.DSP;
using Zalbezo.Common.WinServices;
using Zalbezo.CoreUtils.Services.Interfaces;
using Nordenix.Common.Scenarios.Interfaces;
using NordeNix.Common.ML2Wrapper;
using Zalbezo.Common.DataTypes.Events;
using Nordenix.Common.WPF.Models.Dtos.Patients;
using MelroTor.WPF.Mappings;
using System.ComponentModel.DataAnnotations.Schema;
using Patient = MelroTor.Data.Entities.Patient;

namespace MelroTor.WPF.Models.ViewManagers.Toolbars
{
    /// <summary>
    /// Bundles what ICAAnalyze reads: export settings for the XDF step and z-score settings for the
    /// analysis input. ICAAnalyze dereferences both, so neither may be null.
    /// </summary>
    public class ICAAnalysisSettings
    {
        public NFXExportSettings ExportSettings { get; set; }

        public ICAAnalysisZScoreSettings ZScoreSettings { get; set; }
    }

    public class ICAAnalysisZScoreSettings
    {
        /// <summary>
        /// Biosignatures::AgeGroups::Gender::Regions::Selected Regions
        /// </summary>
        public string AvailabilityInformation { get; set; }
        /// <summary>
        /// Full path of zscore file that is going to be used in ICA process
        /// </summary>
        public string ZScoreFilePath { get; set; }
    }

    [UsedImplicitly]
    public class AnalyzeToolbarViewManager : FileViewManager
    {
        public event EventHandler<ZalbezoProgressEventArgs> ICAProgressEvent;
        public event EventHandler<ZalbezoProgressEventArgs> PowerAnalysisProgressEvent; 


        public AnalyzeToolbarViewManager(NFServices services) : base(services)
        {
            // Removing before adding leaves this instance with exactly one subscription on the
            // shared calculator. It does not remove handlers of other manager instances, because
            // their delegates have a different target.
            Services.DocumentService.PowerAnalysisCalculator.OnProgressEvent -= PowerAnalysisCalculatorOnProgressEvent;

            Services.DocumentService.PowerAnalysisCalculator.OnProgressEvent += PowerAnalysisCalculatorOnProgressEvent;
        }
        
        public string PatientFolderName => Services.SettingsService.PatientFolderName;
        public string WorkspacePath => Services.SettingsService.WorkspacePath;

        private void PowerAnalysisCalculatorOnProgressEvent(object? sender, ZalbezoProgressEventArgs e)
        {
            PowerAnalysisProgressEvent?.Invoke(sender,e);
        }

        public void PowerAnalyze(CancellationTokenSource cancellationTokenSource)
        {
            var freeSelection = base.GetFreeSelectionInformation();
            Services.DocumentService.PowerAnalysisCalculator.Calculate(freeSelection,new ADSPService(), cancellationTokenSource);
        }

        public void ICAAnalyze(ICAAnalysisSettings setting, CancellationTokenSource token)
        {
            // Sets the crop type from the enum's name before exporting. The same link object is
            // later given to the analyzer as MetaData.
            var xdfLink = Services.DocumentService.GetXDFLink();
            xdfLink.TimeCroppingType = setting.ExportSettings.TimeType.ToString();
            Services.DocumentService.ExportToXDF(setting.ExportSettings);

            // The working folder comes from the analyzer's static helper applied to the exported
            // file's path.
            var workingFolderPath = NordenixMatlabAnalyzer.GetDefaultMatlabWorkingDirectory(setting.ExportSettings.FilePath);
            var  nFMatlabAnalysisInformation = new NFMatlabAnalysisInformation
            {
                WorkingFolder = workingFolderPath,
                MetaData = xdfLink
            };
            
            var nordenixMatlabAnalyzer = new NordenixMatlabAnalyzer(nFMatlabAnalysisInformation,new MultimediaTimer());
            // On a freshly created analyzer the removal finds nothing, so this pair just leaves
            // one subscription.
            nordenixMatlabAnalyzer.ProgressEventHandler -= ICAProgressEventHandler;

            nordenixMatlabAnalyzer.ProgressEventHandler += ICAProgressEventHandler;
            
            // Only the input file and the two z-score fields come from the settings. The cutoffs
            // of 1 and 70, LORETA as the only enabled analysis, Channels2Retain of { -1 } and
            // AskUserInput true are fixed here.
            var nfMatlabAnalysisInputData = new NFMatlabAnalysisInputData
            {
                InputFile = setting.ExportSettings.FilePath,
                LowCutoffFrequency = 1,
                HighCutoffFrequency = 70,
                ExecuteERPAnalysis = false,
                ExecuteLORETAAnalysis = true,
                ExecuteSIFTAnalysis = false,
                Channels2Retain = new[] { -1 },
                AskUserInput = true,
                ZScoresFilePath = setting.ZScoreSettings.ZScoreFilePath,
                ZScoreAvailabilityInformation = setting.ZScoreSettings.AvailabilityInformation
                

            };

            // The token source is passed through so the caller can cancel the run.
            nordenixMatlabAnalyzer.RunProcess(token, nfMatlabAnalysisInputData);
        }

        private void ICAProgressEventHandler(object? sender, ZalbezoProgressEventArgs args)
        {
            ICAProgressEvent?.Invoke(sender,args);
        }



        private static string SecondsToElapsedFormat(double second)
        {
            var timespan = TimeSpan.FromSeconds(second);
            return $"{timespan.Hours:D2}:{timespan.Minutes:D2}:{timespan.Seconds:D2}";
        }


    }





}
