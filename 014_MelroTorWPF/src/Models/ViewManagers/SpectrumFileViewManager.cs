/*
 * Gives a spectrum view read-only access to results held by the document service's
 * PowerAnalysisCalculator, namely the spectrum and the list of peak-frequency arrays. It computes
 * nothing itself, so the values reflect whatever calculation last ran on that shared calculator.
 */
using Nordenix.Common.WPF.Models.DocumentManagers;
using Nordenix.Common.WPF.Models.ViewManagers.Base;
using Nordenix.CoreUtils.PowerProcessing;
using MelroTor.Scenarios.Document.Calculators;
using MelroTor.WPF.Annotations;
using System.Collections.Generic;
using System.Windows;

namespace MelroTor.WPF.Models.ViewManagers
{
    [UsedImplicitly]
    public class SpectrumFileViewManager : FileViewManager
    {
        public SpectrumFileViewManager(NFServices services) : base(services)
        {

        }
        public SpectrumData GetSpectrum()
        {
            return Services.DocumentService.PowerAnalysisCalculator.GetSpectrum();
        }
        public List<double[]> GetPeakFrequencies()
        {
            return Services.DocumentService.PowerAnalysisCalculator.GetPeakFrequencies();
        }
    }


}
