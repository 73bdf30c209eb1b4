/*
 * Carries the profiler outputs sent to the cloud; LocalProfilerResult.ToCloudResult fills every
 * property except Exception.
 */
namespace Nordenix.Common.Cloud;

public class CloudProfilerResult
{
    public double Alpha2 { get; set; }

    public double PAF { get; set; }

    public double AlphaAsymmetry { get; set; }

    public ProfileScores Scores { get; set; }

    // ERP PACPLV
    public ERPPACPLVResult ErpPacPlvResult { get; set; }

    // dynamics
    public RecordingDynamics ECDynamics { get; set; }
    
    public RecordingDynamics EODynamics { get; set; }

    public RecordingDynamics ERPDynamics { get; set; }

    // RT
    public ERPReactionTimeStats ERPReactionTimeStats { get; set; }

    // HRV
    public HRVFeatures ECHRVFeatures { get; set; }
    
    /// <summary>
    /// Not set by ToCloudResult, so it stays null unless assigned separately.
    /// </summary>
    public Exception Exception { get; set; }
}
