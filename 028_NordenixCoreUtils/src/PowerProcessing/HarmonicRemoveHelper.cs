/*
 * Flattens narrow spectral spikes at fixed frequencies by overwriting the bin at each frequency
 * with the mean of its two neighbours. The constructor converts frequencies to bin indices once,
 * rounding f / df. It falls back to nine preset frequencies when none are given. RemoveHarmonics
 * then edits every spectrum array in the shared list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zalbezo.Common.DataTypes;

namespace Nordenix.CoreUtils.PowerProcessing {
    public class HarmonicRemoveHelper {
        private readonly double _df;
        private readonly List<double[]> _spectrum;
        private readonly List<double> _harmonicFrequencies;
        private readonly List<int> _harmonicFrequencyIndices;

        public HarmonicRemoveHelper(double df, List<double[]> spectrum, List<double> harmonicFrequencies) {
            _df = df;
            _spectrum = spectrum;
            var h = harmonicFrequencies;
            if (harmonicFrequencies == null) {
                h = new List<double>(9);
                h.Add(6d);
                h.Add(12d);
                h.Add(16d);
                h.Add(28d);
                h.Add(32d);
                h.Add(38d);
                h.Add(44d);
                h.Add(50d);
                h.Add(56d);
            }
            _harmonicFrequencies = h;
            // Example: a df of 0.5 Hz turns 50 Hz into bin 100 and 6 Hz into bin 12.
            _harmonicFrequencyIndices = _harmonicFrequencies.Select(f => (int)Math.Round(f / _df)).ToList();
        }

        public void RemoveHarmonics() {
            _spectrum.ForEach(s => {
                _harmonicFrequencyIndices.ForEach(x => {
                    // Skips bin 0, the last bin and any index past the end, since these lack two
                    // neighbours.
                    if (x > 0 && x < s.Length - 1) {
                        s[x] = (s[x - 1] + s[x+1]) / 2d;
                    }
                });
            });
        }
    }
}
