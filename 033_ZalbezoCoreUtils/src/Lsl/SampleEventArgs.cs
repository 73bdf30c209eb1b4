/*
 * Carries one chunk of time-stamped samples from LSLEEGInlet to its subscribers, always as double
 * values; the float constructor copies each sample into a new double array.
 */
using System;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Lsl
{
    public class SampleEventArgs : EventArgs
    {
        public List<Tuple<double, double[]>> Samples { get; set; }

        /// <summary>
        /// With a null or empty list these report 0 samples, 0 channels and a first time stamp of
        /// -1.0. The channel count is read from the first sample only.
        /// </summary>
        public int NOfSamples => Samples?.Count ?? 0;

        public int NOfChannels => CollectionHelper.IsNullOrEmpty(Samples) ? 0 : Samples[0].Item2.Length;

        public double FirtsSampleTimeStamp => CollectionHelper.IsNullOrEmpty(Samples) ? -1.0 : Samples[0].Item1;

        /// <summary>
        /// Stores the given list itself, so the double path hands subscribers the list built by
        /// PullDoubles.
        /// </summary>
        public SampleEventArgs(List<Tuple<double, double[]>> samples)
        {
            Samples = samples;
        }

        public SampleEventArgs(List<Tuple<double, float[]>> samples)
        {
            _readSinglePrecisionData(samples);
        }

        private void _readSinglePrecisionData(IReadOnlyCollection<Tuple<double, float[]>> samples)
        {
            // A null list leaves Samples null, which the counters report as zero samples.
            if (samples == null) return;

            Samples = new List<Tuple<double, double[]>>(samples.Count);
            foreach (Tuple<double, float[]> sample in samples)
            {
                int nofch = sample.Item2.Length;
                double[] values = new double[nofch];
                for (int cInd = 0; cInd < nofch; cInd++) values[cInd] = sample.Item2[cInd];
                Samples.Add(new Tuple<double, double[]>(sample.Item1, values));
            }
        }
    }
}
