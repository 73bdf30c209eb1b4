/*
 * Produces head-map data for a power analysis, either as raw values straight from the power
 * calculator or as z-scores. For z-scores it builds offset-corrected settings with the given range
 * and gender-aware flag. It then picks the data set, QEEG type and optional frequency group from
 * the head-map type and hands one specification to a fresh z-score calculator. Age, montage,
 * condition, sex and the grid-data flag are passed through unchanged.
 */
using Nordenix.Common.CascadeProcessing.Settings;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing;
using MelroTor.Scenarios.Document.Calculators;
using System;

namespace Nordenix.Common.WPF.Helpers
{
    public static class HeadMapHelper
    {
        public static MultiHeadMapData GetHeadMaps(HeadMapType headMapType, bool isZScore, bool includeGridData, PowerAnalysisCalculator powerAnalysisCalculator, ZScoreCondition condition, MontageType montageType, int age, double zScoreRange, bool useGenderAwareZScores = false, bool isFemale = false)
        {
            // Raw maps ignore the condition, montage, age, range, gender-aware and sex arguments
            // entirely.
            if (!isZScore)
            {
                return powerAnalysisCalculator.GetMultiHeadMapData(headMapType, includeGridData);
            }

            // A new settings object and calculator are created on every call, so no z-score state
            // carries over between maps.
            var zScoreSettings = new ZScoreCalculationSettingsBase
            {
                CorrectionMethod = ZScoreCorrectionMethod.Offset,
                ZScoreRange = zScoreRange,
                UseNFGenderAwareFitStats = useGenderAwareZScores
            };

            var calculator = new NordenixZScoreCalculator2(zScoreSettings);
            HeadMapZScoreCalculationSpecification spec;

            switch (headMapType)
            {
                case HeadMapType.AbsolutePowerBand:
                    // Band maps pass both band and 1 Hz absolute power but use the band-level
                    // power type.
                    spec = new HeadMapZScoreCalculationSpecification
                    {
                        Condition = condition,
                        Data = powerAnalysisCalculator.GetAbsolutePowerForZScores(),
                        Data1Hz = powerAnalysisCalculator.GetAbsolutePower1HzForZScores(),
                        Montage = montageType,
                        QeegType = QEEGType.Power,
                        AgeAtRecording = age,
                        IncludeGridData = includeGridData,
                        IsFemale = isFemale
                    };
                    return calculator.GetZScoreMultiHeadMapData(spec);
                case HeadMapType.AbsolutePowerHz0112:
                case HeadMapType.AbsolutePowerHz1324:
                case HeadMapType.AbsolutePowerHz2536:
                case HeadMapType.AbsolutePowerHz3748:
                case HeadMapType.AbsolutePowerHz4960:
                    // The group index is the enum's numeric value minus one, so it depends on the
                    // declared order of HeadMapType. Moving these members changes which frequency
                    // group the calculator uses.
                    int groupIndex = (int)headMapType - 1;
                    spec = new HeadMapZScoreCalculationSpecification
                    {
                        Condition = condition,
                        Data = powerAnalysisCalculator.GetAbsolutePowerForZScores(),
                        Data1Hz = powerAnalysisCalculator.GetAbsolutePower1HzForZScores(),
                        Montage = montageType,
                        QeegType = QEEGType.Power1Hz,
                        AgeAtRecording = age,
                        IncludeGridData = includeGridData,
                        GroupIndex = groupIndex,
                        IsFemale = isFemale
                    };
                    return calculator.GetZScoreMultiHeadMapData(spec);
                case HeadMapType.RelativePower:
                    // Relative power and ratio maps have no 1 Hz counterpart, so Data1Hz is null
                    // and no group index is set.
                    spec = new HeadMapZScoreCalculationSpecification
                    {
                        Condition = condition,
                        Data = powerAnalysisCalculator.GetRelativePowerForZScores(),
                        Data1Hz = null,
                        Montage = montageType,
                        QeegType = QEEGType.RelativePower,
                        AgeAtRecording = age,
                        IncludeGridData = includeGridData,
                        IsFemale = isFemale
                    };
                    return calculator.GetZScoreMultiHeadMapData(spec);
                case HeadMapType.PowerRatio:
                    spec = new HeadMapZScoreCalculationSpecification
                    {
                        Condition = condition,
                        Data = powerAnalysisCalculator.GetPowerRatiosForZScore(),
                        Data1Hz = null,
                        Montage = montageType,
                        QeegType = QEEGType.PowerRatio,
                        AgeAtRecording = age,
                        IncludeGridData = includeGridData,
                        IsFemale = isFemale
                    };
                    return calculator.GetZScoreMultiHeadMapData(spec);
                default:
                    // Any head-map type not listed above throws rather than returning an empty
                    // map.
                    throw new ArgumentOutOfRangeException(nameof(headMapType), headMapType, null);
            }
        }
    }
}
