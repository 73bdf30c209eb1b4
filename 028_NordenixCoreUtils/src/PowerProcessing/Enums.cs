/*
 * Result and option codes for power analysis: norm outcomes, analysis time spans, head map types
 * and peak alpha results, each with explicit numbers starting at zero.
 */
using System.ComponentModel;

namespace Nordenix.CoreUtils.PowerProcessing
{

    public enum AllPowerNormsResult
    {
        NotApplicable = 0,
        Calculated = 1
    }

    public enum AllPowerRatiosNormsResult
    {
        /// <summary>
        /// Ratio norms distinguish two reasons for not applying, condition and age.
        /// </summary>
        NotApplicableCondition =0,
        NotApplicableAge = 1,
        Calculated = 2
    }

    public enum AnalysisTimeType
    {
        [Description("Whole Data")]
        WholeData = 0,
        [Description("Free Selection")]
        FreeSelection = 1,
        [Description("Selected Markers")]
        SelectedMarkers = 2
    }

    public enum EvaluationGeneralResultType
    {
        AgeTooLow = 0,
        Calculated = 1,
        RecordingError = 2

    }

    public enum HeadMapType
    {
        /// <summary>
        /// AbsolutePowerBand has no Description, while the five Hz types each cover a twelve-value
        /// range from 1 to 60 Hz.
        /// </summary>
        AbsolutePowerBand = 0,
        [Description("01-12 Hz Absolute Power Data ")]
        AbsolutePowerHz0112 = 1,
        [Description("13-24 Hz Absolute Power Data ")]
        AbsolutePowerHz1324 = 2,
        [Description("25-36 Hz Absolute Power Data ")]
        AbsolutePowerHz2536 = 3,
        [Description("37-48 Hz Absolute Power Data ")]
        AbsolutePowerHz3748 = 4,
        [Description("49-60 Hz Absolute Power Data ")]
        AbsolutePowerHz4960 = 5,
        RelativePower = 6,
        PowerRatio = 7
    }


    public enum PeakAlphaResult
    {
        NotApplicable = 0,
        NotDetected = 1,
        Normal = 2,
        Abnormal = 3,
        DetectedOutsideRange = 4
    }

    public enum PowerNormResultType
    {
        BelowNormal = 0,
        Normal = 1,
        AboveNormal = 2
    }

    /// <summary>
    /// Power ratios have no below-normal outcome, so Normal is zero here but one in
    /// PowerNormResultType.
    /// </summary>
    public enum PowerRatioNormResultType
    {
        Normal = 0,
        AboveNormal = 1
    }
}
