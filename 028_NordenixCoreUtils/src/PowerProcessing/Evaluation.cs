/*
 * Evaluates one recording on three metrics: occipital peak alpha, absolute band power norms and
 * power ratio norms, combined into one EvaluationResult. Evaluate runs these stages in that order.
 * It reads spectra and per-reading powers from EvaluationData, age from EvaluatedPatient, and
 * condition and channel labels from EvaluatedRecording. Each stage is gated by age and condition,
 * and a stage that fails its gate still yields a not-applicable result. Cancellation is polled
 * between stages, and a requested cancel makes Evaluate return null instead of a partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nordenix.CoreUtils.NFFile;
using Zalbezo.Common.Devices.Minozo;
using Zalbezo.CoreUtils.SignalProcessing;
using Zalbezo.Common.DataTypes.Eeg;
using Zalbezo.CoreUtils.Helpers;
using System.Threading;

namespace Nordenix.CoreUtils.PowerProcessing {
    public class Evaluation {
        private readonly EvaluationData _data;
        private readonly EvaluatedPatient _patient;
        private readonly EvaluatedRecording _recording;

        //
        // ctor
        //
        public Evaluation(EvaluationData data, EvaluatedPatient patient, EvaluatedRecording recording) {            
            _data = data;
            _patient = patient;
            _recording = recording;
        }

        //
        // ops
        //

        //
        // Finds the peak alpha in the given EEG channel.
        // First it searches for a peak between 9-12hz.
        // If none is found there, it searches between 5-14hz with peaks ordered by prominence
        // relative to the local median and takes the last one.
        private PeakAlphaResultInformation _findPeakAlpha(string channelName) {
            // Matches a substring of the lower-cased label, and the first hit wins; for example a
            // label "O1-A2" matches "o1". Callers pass lower-case names, and a missing channel
            // yields null rather than a NotDetected result.
            var channelIndex = _recording.ChannelLabels.FindIndex(s => s.ToLower().Contains(channelName));
            if (channelIndex < 0) {
                return null;
            }

            // Spectrum rows are indexed with the label position, so they are taken to follow the
            // ChannelLabels order.
            var channelData = _data.Spectrum.Powers[channelIndex];

            // Builds a one-band calculator on each call and returns the peak list for the single
            // channel passed in. Each pair's Key is used as the peak frequency.
            Func<double[], BandDefinition, PeakOrderSelection, List<KeyValuePair<double, double>>> findPeak = delegate (double[] cData, BandDefinition definition, PeakOrderSelection orderSelection) {
                var calculator = new PowerBasedSpectralVariableCalculator(new BandDefinitions() {
                    Bands = new List<BandDefinition>() { definition }
                });
                calculator.SetSpectrumInfo(_data.Spectrum.SamplingRate, _data.Spectrum.FreqAxis);
                return calculator.FindPeaks(new List<double[]> { cData }, 0, orderSelection)[0];
            };

            // Narrow 9–12 Hz search with no explicit ordering. Any peak here rates Normal, and the
            // first one in the list supplies the frequency.
            var peaks = findPeak(channelData, new BandDefinition { Label = "WideAlpha", FMinHz = 9, FMaxHz = 12 }, null);
            if (!peaks.IsNullOrEmpty()) {
                var r = new PeakAlphaResultInformation() {
                    Result = PeakAlphaResult.Normal,
                };
                r.PeakAlphaFrequency = peaks[0].Key;
                return r;
            }

            // A 10 Hz span expressed in bins, taking FreqAxis[1] as the bin spacing. Example: 0.25
            // Hz spacing gives 10 / 0.25 = 40 bins, and the cast drops any fraction.
            var windowLengthBins = (int)((1d / 0.1d) / _data.Spectrum.FreqAxis[1]);
            peaks = findPeak(channelData, new BandDefinition { Label = "WideAlpha", FMinHz = 5, FMaxHz = 14 }, new PeakOrderSelection() { OrderBy = PeakOrderBy.ProminenceRelativeToLocalMedian, Data = windowLengthBins });
            if (peaks.IsNullOrEmpty()) {
                return new PeakAlphaResultInformation() { Result = PeakAlphaResult.NotDetected };
            }

            // Peaks come ordered by prominence relative to the local median over that window, and
            // the last one in that order is taken.
            var result = peaks[peaks.Count - 1];
            var frequency = result.Key;
            // A peak within 8–12 Hz inclusive rates Abnormal, and anything else in 5–14 Hz rates
            // DetectedOutsideRange. Example: 8.5 Hz gives Abnormal and 7.5 Hz gives
            // DetectedOutsideRange.
            var hasAlpha = Math.Abs(frequency - 10d) <= 2d;
            return new PeakAlphaResultInformation() {
                Result = hasAlpha ? PeakAlphaResult.Abnormal : PeakAlphaResult.DetectedOutsideRange,
                PeakAlphaFrequency = frequency
            };
        }

        //
        // Peak Alpha
        // For this metric we are interested in the Occipital channels: O1 and O2 . 
        // It is only evaluated for eyes closed recordings of patients aged 10 or older.
        // A peak found between 9-12Hz is rated normal. Otherwise a peak between 5-14Hz is searched,
        // and it is rated by whether it lies within 10Hz (+/- 2Hz).
        public EvaluationResult Evaluate(CancellationTokenSource cts) {
            // A null token source means no cancellation checks. Each check returns null and
            // discards the stages already computed.
            if (cts != null && cts.IsCancellationRequested) {
                return null;
            }

            var condition = _recording.ConditionType;
            PeakAlphaResultInformation o1;
            PeakAlphaResultInformation o2;
            // Peak alpha needs age 10 or more and EyesClosed. Otherwise both channels are marked
            // NotApplicable without touching the spectrum.
            if (_patient.AgeAtRecording >= 10 && condition == EvaluatedCondition.EyesClosed) {
                o1 = _findPeakAlpha("o1");
                o2 = _findPeakAlpha("o2");
            } else {
                o1 = new PeakAlphaResultInformation() {Result = PeakAlphaResult.NotApplicable};
                o2 = new PeakAlphaResultInformation() {Result = PeakAlphaResult.NotApplicable};
            }

            if (cts != null && cts.IsCancellationRequested) {
                return null;
            }

            PowerNormResultInformation powerNorm;
            PowerRatioNormResultInformation powers;

            //AbsolutePowerNorm expects a single array of band powers.
            //so we calculate an average band power over all our readings.
            if ((condition == EvaluatedCondition.EyesClosed || condition == EvaluatedCondition.EyesOpen) && _patient.AgeAtRecording > 1) {
                var absBandPower = _data.AbsolutePower.Average();
                var eeg = new AbsolutePowerNorm(condition, absBandPower, _patient.AgeAtRecording);
                var r = eeg.GetNormResults();
                powerNorm = new PowerNormResultInformation() {
                    GeneralResult = AllPowerNormsResult.Calculated,
                    BandResults = r
                };
            } else {
                powerNorm = new PowerNormResultInformation() {
                    GeneralResult = AllPowerNormsResult.NotApplicable
                };
            }

            if (cts != null && cts.IsCancellationRequested) {
                return null;
            }

            // This is the same gate as the absolute norm stage. Here a failed gate reports
            // NotApplicableCondition even when the age is what failed it.
            if ((condition == EvaluatedCondition.EyesClosed || condition == EvaluatedCondition.EyesOpen) && _patient.AgeAtRecording > 1) {
                var relativeBandPower = _data.RelativePower.Average();
                var pr = new PowerRatioNorm(relativeBandPower, _patient.AgeAtRecording);
                var powerRatios = pr.GetNormResults();
                // A null Norm from PowerRatioNorm yields NotApplicableAge, but the ratio results
                // are still attached.
                if (powerRatios.Norm == null) {
                    powers = new PowerRatioNormResultInformation() {
                        GeneralResult = AllPowerRatiosNormsResult.NotApplicableAge,
                        Results = powerRatios,
                    };
                } else {
                    powers = new PowerRatioNormResultInformation() {
                        GeneralResult = AllPowerRatiosNormsResult.Calculated,
                        Results = powerRatios,
                    };
                }
            } else {
                powers = new PowerRatioNormResultInformation() {
                    GeneralResult = AllPowerRatiosNormsResult.NotApplicableCondition
                };
            }

            if (cts != null && cts.IsCancellationRequested) {
                return null;
            }

            // ResultType is Calculated whenever all stages ran, and applicability for each metric
            // lives in the nested results. O1PeakAlpha or O2PeakAlpha is null when its channel
            // label was not found.
            return new EvaluationResult() {
                ResultType = EvaluationGeneralResultType.Calculated,
                O1PeakAlpha = o1,
                O2PeakAlpha = o2,
                PowerNormResults = powerNorm,
                PowerRatioNormResults = powers
            };
        }

    }
}
