/*
 * Pairs one evaluation task category with the kind of purchase made for it.
 */
using Zalbezo.Common.DataTypes.Enums;

namespace Zalbezo.Common.DataTypes.Authorization
{
    public class TaskEvaluationPurchase
    {
        public TaskEvaluationPurchaseType TaskEvaluationPurchaseType { get; set; }  
        public EvalTaskCategory EvalTaskCategory { get; set; }
    }
}
