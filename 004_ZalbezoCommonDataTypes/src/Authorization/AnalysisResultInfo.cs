/*
 * Record of one analysis result: its id and flag, two file names, and the evaluation date and
 * subject as strings.
 */
using Zalbezo.Common.DataTypes.Enums;
using System;

namespace Zalbezo.Common.DataTypes.Authorization
{
    public class AnalysisResultInfo
    {
        public int Id { get; set; }
        public AnalysisFlag flag { get; set; }
        public String RepFileName { get; set; }
        public String EARFileName { get; set; }
        public String DateofEval { get; set; }
        public String SubjectofEval { get; set; }
    }
}
