using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit;
using Nordenix.Common.CascadeProcessing;
using Zalbezo.CoreUtils.Helpers;
using System;

namespace Nordenix.CoreUtils.ZScoreProcessing
{
    /// <summary>
    /// Z-score calculator that uses only blob-based age-fit norms, optionally split by sex, and
    /// applies the clamp range from settings.
    /// </summary>
    public class NordenixZScoreCalculator2 : NordenixHeadMappedAnalysis
    {
        private readonly NFBlobBasedZScoresBase BlobAgeBasedZScores;
        /// <summary>
        /// The 1 Hz result always has 60 bands, whatever the length of specs.Data.
        /// </summary>
        private const int N1HzBand = 60;

        private readonly ZScoreCalculationSettingsBase _settings;

        /// <summary>
        /// Calculate the zscores for 1hz bands using the blob-based fit z-scores. Can be corrected for outliers.
        /// </summary>
        /// <param name="res">the output. Double array of 60 bands, each having n channels.</param>
        /// <param name="specs">parameter for z-score calculation.</param>
        private void _calc1HzZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            BlobAgeBasedZScores.Calculate(res, specs);

            if (_settings.CorrectionMethod != ZScoreCorrectionMethod.NoCorrection)
            {
                _correctOutliers(res);
            }


        }

        /// <summary>
        /// Calculate the Z-Score for the group data based on the given settings.
        /// </summary>
        /// <param name="specs">Specification of calculation</param>
        /// <returns>The Z-scores for each band with n channels</returns>
        private double[][] _getZScore(HeadMapZScoreCalculationSpecification specs)
        {
            // specs.Data must be non-empty even for 1 Hz requests, since it supplies the channel
            // count.
            var nChannel = specs.Data[0].Length;
            var nBand = specs.QeegType == QEEGType.Power1Hz ? N1HzBand : specs.Data.Length;

            var res = new double[nBand][];
            for (var i = 0; i < nBand; ++i)
                res[i] = new double[nChannel];

            switch (specs.QeegType)
            {
                case QEEGType.Power:
                    _calcBandZScores(res, specs);
                    break;
                case QEEGType.Power1Hz:
                    _calc1HzZScores(res, specs);
                    break;
                case QEEGType.RelativePower:
                    _calcRelativePowerZScores(res, specs);
                    break;
                case QEEGType.PowerRatio:
                    _calcPowerRatioZScores(res, specs);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(specs.QeegType), specs.GetType(), null);
            }

            // Clamps to [-ZScoreRange, ZScoreRange] after outlier correction, e.g. with range 3, a
            // value of 4.2 becomes 3.
            for (var i = 0; i < nBand; ++i)
            {
                for (var j = 0; j < nChannel; ++j)
                {
                    if (res[i][j] > _settings.ZScoreRange)
                        res[i][j] = _settings.ZScoreRange;
                    if (res[i][j] < -_settings.ZScoreRange)
                        res[i][j] = -_settings.ZScoreRange;
                }
            }

            return res;
        }

        /// <summary>
        /// Calcuate the relative power z-scores using the blob-based fit z-scores.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="specs"></param>
        private void _calcRelativePowerZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            BlobAgeBasedZScores.Calculate(res, specs);

            if (_settings.CorrectionMethod != ZScoreCorrectionMethod.NoCorrection)
            {
                _correctOutliers(res);
            }
        }

        /// <summary>
        /// Calcuate the power ratio based z-scores using the blob-based fit z-scores.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="specs"></param>
        private void _calcPowerRatioZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            BlobAgeBasedZScores.Calculate(res, specs);

                if (_settings.CorrectionMethod != ZScoreCorrectionMethod.NoCorrection)
            {
                _correctOutliers(res);
            }
        }

        /// <summary>
        /// Calcuate the Power-based Z-Scores using the blob-based fit z-scores.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="specs"></param>
        private void _calcBandZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            BlobAgeBasedZScores.Calculate(res, specs);

            if (_settings.CorrectionMethod != ZScoreCorrectionMethod.NoCorrection)
            {
                _correctOutliers(res);
            }
        }

        /// <summary>
        /// Corrects one band at a time across channels; assumes every band has as many channels as
        /// band 0.
        /// </summary>
        private void _correctOutliers(double[][] res)
        {
            var nBand = res.Length;
            var nChannel = res[0].Length;
            for (var i = 0; i < nBand; i++)
            {
                // The copy passes Fix a buffer of channel values for one band, which is then
                // written back.
                var ch = new double[res[0].Length];
                for (var j = 0; j < nChannel; j++)
                {
                    ch[j] = res[i][j];
                }

                NFFixZScoreOutliers.Fix(ch, _settings.CorrectionMethod);

                for (var j = 0; j < nChannel; j++)
                {
                    res[i][j] = ch[j];
                }
            }
        }

        public NordenixZScoreCalculator2(ZScoreCalculationSettingsBase settings)
        {
            _settings = settings;
            // The sex-aware fit is chosen once per instance, so changing the setting later has no
            // effect.
            if (settings.UseNFGenderAwareFitStats)
                BlobAgeBasedZScores = new NFBlobAgeGenderBasedZScores();
            else
                BlobAgeBasedZScores = new NFBlobAgeBasedZScores();
        }

        public MultiHeadMapData GetZScoreMultiHeadMapData(HeadMapZScoreCalculationSpecification specs)
        {
            var zscore = _getZScore(specs);

            switch (specs.QeegType)
            {
                case QEEGType.Power:
                case QEEGType.RelativePower:
                    // All results are mapped in the ViewA view, so the channel order must match
                    // ViewA.
                    return GenerateBandedMultiHeadMapData(zscore, ChannelViewType.ViewA, specs.IncludeGridData);

                case QEEGType.Power1Hz:
                    return Generate1HzMultiHeadMapData(zscore, specs.GroupIndex, ChannelViewType.ViewA);

                case QEEGType.PowerRatio:
                    return GeneratePowerRatioMultiHeadMapData(zscore, ChannelViewType.ViewA, specs.IncludeGridData);

                default:
                    throw new ArgumentOutOfRangeException(nameof(specs.QeegType), specs.QeegType, null);
            }
        }

        /// <summary>
        /// Values come from the helper with a bound of 3.0, for use where no real recording is
        /// present.
        /// </summary>
        public static double[][] GetRandomZScores(int nBand, int nChannel)
        {
            var res = new double[nBand][];
            for (var i = 0; i < nBand; ++i)
                res[i] = ArrayHelpers.Random1DArr(nChannel, 3.0D);
            return res;
        }
    }
}
