/*
 * Holds the summary of one ERP task run: task type and scheme, total, correct, missed and wrong
 * counts, reaction speed mean and standard deviation, included task types and two image paths.
 */
using System.Collections.Generic;

namespace Nordenix.Report
{
    public class ERPTaskMetaDataResult
    {
        public string TaskType { get; set; }
        public string TaskScheme { get; set; }

        public int TotalCount { get; set; }
        public int CorrectCount { get; set; }
        public int MissedCount { get; set; }
        public int WrongCount { get; set; }

        public double ReactionSpeedMean { get; set; }
        public double ReactionSpeedStd { get; set; }

        public List<string> IncludedTaskTypes { get; set; }
        public string GoNoGoChannelPlotsImagePath { get; set; }
        public string ChannelERSPImagePath { get; set; }
    }
}
