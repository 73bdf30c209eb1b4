/*
 * Z-score options: the qEEG measure compared, the eyes condition, and how outliers are corrected.
 */
using System.ComponentModel;

namespace Nordenix.CoreUtils.ZScoreProcessing
{
    public enum QEEGType
    {
        Power,
        Power1Hz,
        RelativePower,
        PowerRatio
    }

    public enum ZScoreCondition
    {
        EyesClosed,
        EyesOpen
    }

    public enum ZScoreCorrectionMethod
    {
        [Description("Do not apply any correction.")]
        NoCorrection = 0,
        [Description("Correct the outliers by looking at all data at once")]
        AllData = 1,
        [Description("Correct the outliers by looking at sub-groups horizontal and vertical.")]
        HorizontalVerticalGroups = 2,
        [Description("Correct the outliers by looking at the neighbors.")]
        Neighbors = 3,
        /// <summary>
        /// Offset has no Description, unlike the other correction methods.
        /// </summary>
        Offset = 4
    }
}
