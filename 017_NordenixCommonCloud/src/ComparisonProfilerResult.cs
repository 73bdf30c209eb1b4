/*
 * Groups lists of reaction time statistics and scores with the channel names common to EC, EO and
 * ERP recordings.
 */
namespace Nordenix.Common.Cloud;

public class ComparisonProfilerResult
{
    public List<ERPReactionTimeStats> ERPReactionTimeStats { get; set; }
    
    public List<string> ECCommonChannels { get; set; }
    
    public List<string> EOCommonChannels { get; set; }
    
    public List<string> ERPCommonChannels { get; set; }

    public List<ProfileScores> Scores { get; set; }
}
