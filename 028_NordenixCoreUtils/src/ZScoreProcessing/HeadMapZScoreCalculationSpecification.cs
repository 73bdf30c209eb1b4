/*
 * Inputs for one head-map z-score calculation: Data and Data1Hz are indexed [band][channel], the
 * other fields pick the norms and output, and GroupIndex selects which block of 12 of the 60 1 Hz
 * bands is mapped.
 */
using Nordenix.Common.CascadeProcessing.Settings;

namespace Nordenix.CoreUtils.ZScoreProcessing
{
    public class HeadMapZScoreCalculationSpecification
    {
        public double[][] Data1Hz { get; set; }
        public double[][] Data { get; set; }

        public int  AgeAtRecording  { get; set; }
        public bool IsFemale        { get; set; }
        public ZScoreCondition Condition  { get; set; }
        public MontageType     Montage    { get; set; }
        public QEEGType        QeegType   { get; set; }
        public bool            IncludeGridData { get; set; }
        public int             GroupIndex      { get; set; }
    }
}
