/*
 * Gives the report view access to the document service's power analysis and evaluation.
 * PowerAnalyze runs the shared PowerAnalysisCalculator over the current free selection with a new
 * DSP service instance. GetSpectrum then reads the spectrum held by that same calculator, so it
 * reflects the last calculation run on it by any manager. Evaluate passes the cancellation source
 * straight through to the document service.
 */
using Zalbezo.CoreUtils.Recording;
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.NFFile.Models;
using Nordenix.CoreUtils.PowerProcessing;
using MelroTor.Scenarios.Document.Calculators;
using System.Collections.Generic;
using System.Threading;
using Zalbezo.CoreUtils.Services.Interfaces;
using Zalbezo.Common.Services.DSP;
using MelroTor.WPF.Annotations;
namespace MelroTor.WPF.Models.ViewManagers
{
    public class ReportViewManager : FileViewManager
    {
        public ReportViewManager(NFServices services) : base(services)
        {
        }
        public SpectrumData GetSpectrum()
        {
            return Services.DocumentService.PowerAnalysisCalculator.GetSpectrum();
        }
        public void PowerAnalyze(CancellationTokenSource cancellationTokenSource)
        {
            var freeSelection = base.GetFreeSelectionInformation();
            Services.DocumentService.PowerAnalysisCalculator.Calculate(freeSelection,new ADSPService() ,cancellationTokenSource);
        }
        public EvaluationResult Evaluate(CancellationTokenSource cts)
        {
            return Services.DocumentService.Evaluate(cts);
        }
        private List<double[]> _getPeakFrequencies()
        {
            return Services.DocumentService.PowerAnalysisCalculator.GetPeakFrequencies();

        }
    }
}
