/*
 * Turns qEEG values for one eye condition into z-scores against normative statistics, then into
 * headmap data laid out in ViewA channel order. The static constructor reads the fit measures and
 * the per-condition, per-montage tables from Data/stims.bin once; instances only read them and add
 * their own settings. GetZScoreMultiHeadMapData calls _getZScore, which allocates a
 * band-by-channel result and hands it to the calculator for the QEEG type; that calculator fills
 * it from the fit measures or NF statistics and may correct outliers, and _getZScore then clamps
 * every value to ±3 before the base-class headmap helpers run.
 */
using Accord;
using Newtonsoft.Json;
using Nordenix.CoreUtils.EEGProcessing;
using Nordenix.CoreUtils.HeadMap;
using Nordenix.CoreUtils.PowerProcessing;
using Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit;
using Nordenix.Common.CascadeProcessing;
using Nordenix.Common.CascadeProcessing.Settings;
using Zalbezo.Common.Statistic;
using Zalbezo.CoreUtils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;



namespace Nordenix.CoreUtils.ZScoreProcessing
{
    [Obsolete]
    public class NordenixZScoreCalculator : NordenixHeadMappedAnalysis
    {
        /// <summary>
        /// Normative tables keyed by montage, one dictionary per eye condition, filled once by the
        /// static constructor and only read afterwards through _getStats; only the three montages
        /// loaded there have entries.
        /// </summary>
        private static readonly Dictionary<MontageType, ConditionStatistics> EyesClosedStatistics;
        private static readonly Dictionary<MontageType, ConditionStatistics> EyesOpenStatistics;
        /// <summary>
        /// Read from stims.bin before the tables; its fit z-scores fill results first on
        /// non-Laplacian paths, and NF statistics then replace selected rows.
        /// </summary>
        private static readonly NgFitMeasures NgFitMeasures;
        /// <summary>
        /// Used instead of the tables for NF rows whenever UseNFAgeFitStats is set.
        /// </summary>
        private static readonly NFBlobAgeBasedZScores BlobAgeBasedZScores;
        /// <summary>
        /// A Power1Hz result always has this many rows, whatever the length of Data.
        /// </summary>
        private const int N1HzBand = 60;
        private const int GammaStart = 30;
        /// <summary>
        /// After the fit measures run for band power or relative power, this row is always replaced
        /// with NF results.
        /// </summary>
        private const int GammaBandIndex = 10;
        private const double ZScoreThreshold = 3.0D;

        /// <summary>
        /// Chooses per instance between NF tables and age fit, Laplacian and delta handling, and
        /// outlier correction; the static data are shared across instances.
        /// </summary>
        private readonly ZScoreCalculationSettings _settings;

        #region Eyes Closed stats

        /// <summary>
        /// Calculate the zscores for 1hz bands using Neurguide's z-score calculations. Can be corrected for outliers.
        /// </summary>
        /// <param name="res">the output. Double array of 60 bands, each having n channels.</param>
        /// <param name="specs">parameter for z-score calculation.</param>
        private void _calc1HzZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            var stats = _getStats(specs);
            var nChannel = specs.Data[0].Length;

            // Overwrites one 1 Hz row with NF results from the age fit or the tables; it runs only
            // after NgFitMeasures has filled res, so the NF row wins.
            void Nf1HzScores(int iBand)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs, new[]{iBand});
                    return;  
                }

                for (var i = 0; i < nChannel; ++i)
                {
                    var data = specs.Data1Hz[iBand][i];
                    // Power is compared in decibels: power 100 gives 20 dB, so with mean 18 and
                    // std 1 the z-score is 2.
                    var power = 10.0D*Math.Log10(data);

                    var std = stats.Stds[iBand, i];
                    // A std below 1e-6 yields 0 instead of a huge or infinite value.
                    var zscore = std < 0.000001 ? 0.0D : (power - stats.Means[iBand, i])/std;

                    // Rows 49 and 57–59 are forced to zero on the table path only; the age-fit
                    // return above skips this.
                    if (iBand == 49 || iBand >= 57)
                        zscore = 0.0D;

                    res[iBand][i] = zscore;
                }
            }

            // For Laplacian montage with NF stats enabled, all 60 rows come from NF data and the
            // method returns early, so no outlier correction runs on this path.
            if (specs.Montage == MontageType.LaplacianMontage && _settings.UseNFStatsForLaplacian)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs);
                    return;
                }
                for (var iBand = 0; iBand < N1HzBand; iBand++)
                {
                    for (var i = 0; i < nChannel; ++i)
                    {
                        // Unlike Nf1HzScores, this uses the raw value without decibel conversion
                        // and zeroes no rows.
                        var data = specs.Data1Hz[iBand][i];

                        var std = stats.Stds[iBand, i];
                        var zscore = std < 0.000001 ? 0.0D : (data - stats.Means[iBand, i])/std;

                        res[iBand][i] = zscore;
                    }
                }
                return;
            }

            // Fit measures fill all rows first; the NF overrides below must follow, or they would
            // be overwritten.
            NgFitMeasures.Get1HzZScore(specs.Data1Hz, res, specs);
            if (_settings.UseNFStatsForDelta)
            {
                for (int i = 0; i < 4; ++i)
                    Nf1HzScores(i);
            }

            // Rows 29–59 are always replaced with NF results, in addition to rows 0–3 when
            // UseNFStatsForDelta is set.
            for (var i = 29; i < N1HzBand; ++i)
                Nf1HzScores(i);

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
            // The channel count comes from Data even for Power1Hz, so Data must hold at least one
            // row in every case.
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

            // Clamping runs after any outlier correction: 4.2 becomes 3 and −5 becomes −3;
            // infinite values become ±3, but NaN fails both tests and passes through.
            for (var i = 0; i < nBand; ++i)
            {
                for (var j = 0; j < nChannel; ++j)
                {
                    if (res[i][j] > 3.0D)
                        res[i][j] = 3.0D;
                    if (res[i][j] < -3.0D)
                        res[i][j] = -3.0D;
                }
            }

            return res;
        }

        /// <summary>
        /// Get the Nordenix condition stats (EO, EC for EyesOpenStatistics, EyesClosedStatistics).
        /// </summary>
        /// <param name="specs"></param>
        /// <returns></returns>
        private QEEGStatistics _getStats(HeadMapZScoreCalculationSpecification specs)
        {
            // Any condition other than EyesClosed selects the eyes-open tables.
            var collection = specs.Condition == ZScoreCondition.EyesClosed ?
                EyesClosedStatistics : EyesOpenStatistics;

            // A montage outside the three loaded ones makes the dictionary throw
            // KeyNotFoundException.
            var conditionStats = collection[specs.Montage];

            switch (specs.QeegType)
            {
                case QEEGType.Power:
                    return conditionStats.Power;
                case QEEGType.Power1Hz:
                    return conditionStats.Power1Hz;
                case QEEGType.RelativePower:
                    return conditionStats.RelativePower;
                case QEEGType.PowerRatio:
                    return conditionStats.PowerRatio;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Calcuate the Power-based Z-Scores. The Nordenix ones are only for display, not for excel reporting.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="specs"></param>
        private void _calcRelativePowerZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            var stats = _getStats(specs);
            var nChannel = specs.Data[0].Length;

            void NFBandScore(int iBand)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs, new[] { iBand });
                    return;  
                }
                for (var i = 0; i < nChannel; ++i)
                {
                    // Relative power is compared as a raw value, with no decibel conversion,
                    // unlike the band-power path.
                    var zscore = (specs.Data[iBand][i] - stats.Means[iBand, i])/stats.Stds[iBand, i];

                    res[iBand][i] = zscore;
                }
            }

            if (specs.Montage == MontageType.LaplacianMontage && _settings.UseNFStatsForLaplacian)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs);
                    return;
                }
                // The Laplacian table path covers rows 0–10, so Data must have at least 11 rows
                // here.
                for (var iBand = 0; iBand < 11; iBand++)
                {
                    for (var i = 0; i < nChannel; ++i)
                    {
                        var data = specs.Data[iBand][i];

                        var std = stats.Stds[iBand, i];
                        var zscore = (data - stats.Means[iBand, i])/std;

                        res[iBand][i] = zscore;
                    }
                }
                return;
            }

            // Fit results come first; the gamma row, and row 0 when enabled, are then replaced
            // with NF results.
            NgFitMeasures.GetRelativePower(specs, res);
            NFBandScore(GammaBandIndex);
            if (_settings.UseNFStatsForDelta)
                NFBandScore(0);

            if (_settings.CorrectionMethod != ZScoreCorrectionMethod.NoCorrection)
            {
                _correctOutliers(res);
            }
        }

        /// <summary>
        /// Calcuate the power ration based z-scores. The Nordenix ones are only for display, not for excel reporting.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="specs"></param>
        private void _calcPowerRatioZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            var stats = _getStats(specs);
            var nChannel = specs.Data[0].Length;

            void NfPowerRatios(int iBand)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs, new[]{iBand});
                    return;
                }
                for (var i = 0; i < nChannel; ++i)
                {
                    var zscore = (specs.Data[iBand][i] - stats.Means[iBand, i])/stats.Stds[iBand, i];

                    res[iBand][i] = zscore;
                }
            }

            if (specs.Montage == MontageType.LaplacianMontage && _settings.UseNFStatsForLaplacian)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs);
                    return;
                }
                // Laplacian power ratios span 12 rows, so Data must have at least 12 here.
                for (var iBand = 0; iBand < 12; iBand++)
                {
                    for (var i = 0; i < nChannel; ++i)
                    {
                        var data = specs.Data[iBand][i];

                        var zscore = (data - stats.Means[iBand, i])/stats.Stds[iBand, i];

                        res[iBand][i] = zscore;
                    }
                }

                return;
            }

            // The fit measures take 10 ratio rows, skipping Data rows 6 and 7, which are computed
            // from NF statistics below.
            var pr = new double[10][];
            var bands = new[] {0, 1, 2, 3, 4, 5, 8, 9, 10, 11};
            for (var i = 0; i < 10; ++i)
                pr[i] = specs.Data[bands[i]];

            NgFitMeasures.GetPowerRatio(pr, specs, res);
            // Compact fit results 6–9 belong to Data rows 8–11, so they move up by two; copying
            // row 11 from 9 first, down to 8 from 6, reads each source before it is overwritten.
            // Rows 6 and 7 are then filled by NfPowerRatios.
            for (var i = 0; i < nChannel; ++i)
            {
                res[11][i] = res[9][i];
                res[10][i] = res[8][i];
                res[9][i] = res[7][i];
                res[8][i] = res[6][i];
            }

            //special handling of power ratio (6)-(7).
            for (var iBand = 6; iBand < 8; ++iBand)
                NfPowerRatios(iBand);

            // Ratio rows 0–3 switch to NF results only when UseNFStatsForDelta is set.
            if (_settings.UseNFStatsForDelta)
            {
                for (int i = 0; i < 4; ++i)
                    NfPowerRatios(i);
            }

            if (_settings.CorrectionMethod != ZScoreCorrectionMethod.NoCorrection)
            {
                _correctOutliers(res);
            }
        }

        /// <summary>
        /// Calcuate the Power-based Z-Scores. The Nordenix ones are only for display, not for excel reporting.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="specs"></param>
        private void _calcBandZScores(double[][] res, HeadMapZScoreCalculationSpecification specs)
        {
            var stats = _getStats(specs);
            var nChannel = specs.Data[0].Length;

            void NFBandScore(int bandIndex)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs, new []{bandIndex});
                    return;
                }

                for (var i = 0; i < nChannel; ++i)
                {
                    var zscore = (specs.Data[bandIndex][i] - stats.Means[bandIndex, i])/stats.Stds[bandIndex, i];
                    res[bandIndex][i] = zscore;
                }
            }

            if (specs.Montage == MontageType.LaplacianMontage && _settings.UseNFStatsForLaplacian)
            {
                if (_settings.UseNFAgeFitStats)
                {
                    BlobAgeBasedZScores.Calculate(res, specs);
                    return;

                }
                for (var iBand = 0; iBand < 11; iBand++)
                {
                    for (var i = 0; i < nChannel; ++i)
                    {
                        var data = specs.Data[iBand][i];

                        // Band power enters the Laplacian tables in decibels, 10·log10 of the
                        // value, as on the 1 Hz path.
                        var zscore = (10.0D*Math.Log10(data) - stats.Means[iBand, i])/stats.Stds[iBand, i];

                        res[iBand][i] = zscore;
                    }
                }

                return;
            }


            // As for relative power, fit results are written first, and the gamma row, plus row 0
            // when enabled, are overwritten afterwards.
            NgFitMeasures.GetBandScore(specs.Data, res, specs);
            NFBandScore(GammaBandIndex);
            //special handling of Delta.
            if (_settings.UseNFStatsForDelta)
                NFBandScore(0);

            if (_settings.CorrectionMethod != ZScoreCorrectionMethod.NoCorrection)
            {
                _correctOutliers(res);
            }
        }

        /// <summary>
        /// Corrects each band separately: the row is copied into a scratch array, passed with the
        /// configured method to NFFixZScoreOutliers.Fix, and copied back, so the correction sees
        /// all channels of one band together. Every row must be as long as res[0], which holds for
        /// results from _getZScore.
        /// </summary>
        private void _correctOutliers(double[][] res)
        {
            var nBand = res.Length;
            var nChannel = res[0].Length;
            for (var i = 0; i < nBand; i++)
            {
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

        #endregion

        /// <summary>
        /// Runs once, before the first instance is created or any static member such as
        /// GetRandomZScores is used; if it throws, every later use of the type fails with
        /// TypeInitializationException.
        /// </summary>
        static NordenixZScoreCalculator()
        {
            BlobAgeBasedZScores = new NFBlobAgeBasedZScores();

            // The path is relative, so it resolves against the process's current directory; the
            // file is opened read-only with shared read access.
            using (var reader = new BinaryReader(File.Open("Data/stims.bin", FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                // The leading Int32 must equal this value, or loading stops before any table is
                // read.
                if (reader.ReadInt32() != 9756)
                    throw new Exception("invalid header in stims.bin");

                // Read order is fixed by the file: fit measures, then eyes-closed LinkedEars,
                // AverageReference, Laplacian, then eyes-open in the same montage order.
                NgFitMeasures = new NgFitMeasures(reader);

                EyesClosedStatistics = new Dictionary<MontageType, ConditionStatistics>
                {
                    { MontageType.LinkedEars, new ConditionStatistics(reader) },
                    { MontageType.AverageReference, new ConditionStatistics(reader) },
                    { MontageType.LaplacianMontage, new ConditionStatistics(reader) }
                };

                EyesOpenStatistics = new Dictionary<MontageType, ConditionStatistics>
                {
                    { MontageType.LinkedEars, new ConditionStatistics(reader) },
                    { MontageType.AverageReference, new ConditionStatistics(reader) },
                    { MontageType.LaplacianMontage, new ConditionStatistics(reader) }
                };
            }
        }

        public NordenixZScoreCalculator(ZScoreCalculationSettings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Every result is mapped in ViewA, so the z-score rows must be in ViewA channel order;
        /// Power and RelativePower share the banded layout, and Power1Hz maps only the 12 rows
        /// chosen by GroupIndex, e.g. GroupIndex 2 gives rows 24–35.
        /// </summary>
        public MultiHeadMapData GetZScoreMultiHeadMapData(HeadMapZScoreCalculationSpecification specs)
        {
            var zscore = _getZScore(specs);

            switch (specs.QeegType)
            {
                case QEEGType.Power:
                case QEEGType.RelativePower:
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
        /// Fills nBand rows of nChannel values from ArrayHelpers.Random1DArr without using the
        /// tables, though as a static member it still triggers the static constructor and its file
        /// read.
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
