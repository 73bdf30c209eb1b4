/*
 * Holds one assistant's output: the type it ran as, the thread messages, summary text, a success
 * flag, a score, and comparison scores whose entries may be null.
 */
using Zalbezo.CoreUtils.Enums;
using Nordenix.Common.Cloud.Dtos;
using OpenAI.Assistants;
using System.ClientModel;

namespace Nordenix.Common.Cloud;

public class NFAISummary : ProtocolRecommendationsResult
{
    public NFProfileAssistantType NFProfileAssistantType;

    public CollectionResult<ThreadMessage> Messages { get; set; }

    public string SummaryText { get; set; }
    
    public bool IsSuccessful { get; set; }

    public double Score { get; set; }

    public List<double?> ComparisonScores { get; set; }
}
