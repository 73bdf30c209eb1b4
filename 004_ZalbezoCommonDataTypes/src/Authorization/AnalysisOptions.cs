/*
 * Holds the list of task evaluations purchased for an analysis.
 */
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Authorization
{
    public class AnalysisOptions
    {
        public List<TaskEvaluationPurchase> PurchasedTasks { get; set; }
    }
}
