/*
 * Collects an upload's user and file details and one purchase type per evaluation task.
 * GetDefaultInfo builds a preset with every task set to CognitivePlusEEG.
 * SetTaskEvaluationPurchaseTypes overwrites all seven task fields from a list of purchases, so a
 * task absent from the list becomes NotIncluded even if it was set before.
 */
using Zalbezo.Common.DataTypes.Enums;
using System.Collections.Generic;

namespace Zalbezo.Common.DataTypes.Authorization
{
    public class UploadAndPaymentInfo
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string FileName { get; set; }
        public TaskEvaluationPurchaseType AudAttPurchaseType { get; set; }
        public TaskEvaluationPurchaseType VisAttPurchaseType { get; set; }
        public TaskEvaluationPurchaseType fAnalyzeAudMem { get; set; }
        public TaskEvaluationPurchaseType fAnalyzeReadMem { get; set; }
        public TaskEvaluationPurchaseType fAnalyzeWorkingMem { get; set; }
        public TaskEvaluationPurchaseType ProblemSolvingPurchaseType { get; set; }
        public TaskEvaluationPurchaseType TBIAnalysis { get; set; }

        /// <summary>
        /// Returns a new object on each call. Id stays 0 and UserEmail stays null, and all seven
        /// task fields are CognitivePlusEEG.
        /// </summary>
        public static UploadAndPaymentInfo GetDefaultInfo()
        {

            return new UploadAndPaymentInfo()
            {
                UserName = "jordan",
                FileName = "FromWorkingDirectory.zip",
                AudAttPurchaseType = TaskEvaluationPurchaseType.CognitivePlusEEG,
                VisAttPurchaseType = TaskEvaluationPurchaseType.CognitivePlusEEG,
                fAnalyzeAudMem = TaskEvaluationPurchaseType.CognitivePlusEEG,
                fAnalyzeReadMem = TaskEvaluationPurchaseType.CognitivePlusEEG,
                fAnalyzeWorkingMem = TaskEvaluationPurchaseType.CognitivePlusEEG,
                ProblemSolvingPurchaseType = TaskEvaluationPurchaseType.CognitivePlusEEG,
                TBIAnalysis = TaskEvaluationPurchaseType.CognitivePlusEEG
            };
        }

        /// <summary>
        /// Updates the given object in place and returns that same reference, so the result and the
        /// argument are one object. Both arguments must be non-null, and every list entry must be
        /// non-null because each lambda reads its category.
        /// </summary>
        public static UploadAndPaymentInfo SetTaskEvaluationPurchaseTypes(UploadAndPaymentInfo uploadAndPaymentInfo, List<TaskEvaluationPurchase> taskEvaluationPurchases)
        {
            // Each of these seven lines follows one rule. If any purchase has the category, the
            // field takes the type of the first such entry, because Find scans in list order and
            // the earliest duplicate wins; otherwise it becomes NotIncluded. For example, a list
            // holding only Auditory_Attention as CognitivePlusEEG sets AudAttPurchaseType to
            // CognitivePlusEEG and the other six fields to NotIncluded.
            uploadAndPaymentInfo.AudAttPurchaseType = taskEvaluationPurchases.Exists(tep => tep.EvalTaskCategory == EvalTaskCategory.Auditory_Attention) ? taskEvaluationPurchases.Find(tep => tep.EvalTaskCategory == EvalTaskCategory.Auditory_Attention).TaskEvaluationPurchaseType : TaskEvaluationPurchaseType.NotIncluded;
            uploadAndPaymentInfo.VisAttPurchaseType = taskEvaluationPurchases.Exists(tep => tep.EvalTaskCategory == EvalTaskCategory.Visual_Attention) ? taskEvaluationPurchases.Find(tep => tep.EvalTaskCategory == EvalTaskCategory.Visual_Attention).TaskEvaluationPurchaseType : TaskEvaluationPurchaseType.NotIncluded;
            uploadAndPaymentInfo.fAnalyzeAudMem = taskEvaluationPurchases.Exists(tep => tep.EvalTaskCategory == EvalTaskCategory.Auditory_Memory) ? taskEvaluationPurchases.Find(tep => tep.EvalTaskCategory == EvalTaskCategory.Auditory_Memory).TaskEvaluationPurchaseType : TaskEvaluationPurchaseType.NotIncluded;
            uploadAndPaymentInfo.fAnalyzeReadMem = taskEvaluationPurchases.Exists(tep => tep.EvalTaskCategory == EvalTaskCategory.Reading_Memory) ? taskEvaluationPurchases.Find(tep => tep.EvalTaskCategory == EvalTaskCategory.Reading_Memory).TaskEvaluationPurchaseType : TaskEvaluationPurchaseType.NotIncluded;
            uploadAndPaymentInfo.fAnalyzeWorkingMem = taskEvaluationPurchases.Exists(tep => tep.EvalTaskCategory == EvalTaskCategory.Working_Memory) ? taskEvaluationPurchases.Find(tep => tep.EvalTaskCategory == EvalTaskCategory.Working_Memory).TaskEvaluationPurchaseType : TaskEvaluationPurchaseType.NotIncluded;
            uploadAndPaymentInfo.ProblemSolvingPurchaseType = taskEvaluationPurchases.Exists(tep => tep.EvalTaskCategory == EvalTaskCategory.Problem_Solving) ? taskEvaluationPurchases.Find(tep => tep.EvalTaskCategory == EvalTaskCategory.Problem_Solving).TaskEvaluationPurchaseType : TaskEvaluationPurchaseType.NotIncluded; ;
            uploadAndPaymentInfo.TBIAnalysis = taskEvaluationPurchases.Exists(tep => tep.EvalTaskCategory == EvalTaskCategory.TBI_Analysis) ? taskEvaluationPurchases.Find(tep => tep.EvalTaskCategory == EvalTaskCategory.TBI_Analysis).TaskEvaluationPurchaseType : TaskEvaluationPurchaseType.NotIncluded;
            return uploadAndPaymentInfo;
        }
    }
}
