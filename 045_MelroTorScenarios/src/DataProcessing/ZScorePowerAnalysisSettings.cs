/*
 * Bundles the cut description and montage type that PowerAnalysisCalculator hands to z-score
 * spectrum analysis.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using MelroTor.Scenarios.Document.Calculators;

namespace MelroTor.Scenarios.DataProcessing;

public class ZScorePowerAnalysisSettings
{
    public CuttingInformation CuttingInformation { get; set; }
    public MontageType MontageType { get; set; }
}
