/*
 * Levels of task evaluation a purchase includes, from none upward.
 */
namespace Zalbezo.Common.DataTypes.Authorization
{
    public enum TaskEvaluationPurchaseType
    {
        NotIncluded = 0,
        CognitiveOnly = 1,
        CognitivePlusEEG = 2
    }
}
