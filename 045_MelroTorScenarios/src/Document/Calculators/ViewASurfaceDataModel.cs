/*
 * Carries per-channel sample arrays, notch type and sampling rate that BrainDataCalculator reads
 * for its LORETA inputs.
 */
using System.Collections.Generic;
using Zalbezo.CoreUtils.SignalProcessing.Filters.Contract;

namespace MelroTor.Scenarios.Document.Calculators;

public class ViewASurfaceDataModel
{
    public List<double[]> ViewASeazonedData { get; set; }
    public NotchType NotchType { get; set; }
    public int SamplingRate { get; set; }
}
