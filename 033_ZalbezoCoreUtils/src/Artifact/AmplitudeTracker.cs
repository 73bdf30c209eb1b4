/*
 * Flags each channel of a multichannel chunk by comparing the chunk's largest absolute value with
 * a per-channel running envelope. It then passes that value through the channel's filter, whose
 * output becomes the new envelope. Constructors size Envelopes and _filters to the channel count
 * and can prime each filter. Chunks passed to TickForMarkingArtifacts must then have that many
 * rows and arrive in time order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalbezo.CoreUtils.SignalProcessing.Filters.SecondOrder;
using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Artifact
{
    public class AmplitudeTracker
    {
        /// <summary>
        /// Also the Disconnection divisor and the priming length: ceil(10 × chunk rate) filter
        /// calls, ten seconds of chunks.
        /// </summary>
        private const double ARTIFACTING_FACTOR_FOR_MINIMUM = 10.0;
        public double[] Envelopes { get; }
        private readonly FilterIIR2ndOrder[] _filters;
        private readonly double _artifactingFactorForMaximum;
        public double MaxEnvelope => Envelopes.Max();

        /// <summary>
        /// Chains to the chunk-rate constructor with rate 10, 19 channels and no starting
        /// envelopes, so all envelopes start at 0.
        /// </summary>
        public AmplitudeTracker()
            : this(ARTIFACTING_FACTOR_FOR_MINIMUM, 19, null)
        {
        }

        public AmplitudeTracker(int samplingrate, double[,] initialchunk, double artifactingfactorformaximum = 3.0)
        {
            _artifactingFactorForMaximum = artifactingfactorformaximum;
            var nChan = initialchunk.GetLength(0);
            Envelopes = new double[nChan];
            for (var ch = 0; ch < nChan; ch++)
            {
                // Starts from GetRow's maximum, whereas ticks compare against RowAbsMax.
                Envelopes[ch] = initialchunk.GetRow(ch).Max();
            }

            _filters = new FilterIIR2ndOrder[nChan];
            // E.g. 250 Hz with 25-column chunks gives 10 chunks/s, so each filter is fed its start
            // value 100 times; those outputs are discarded.
            var chunkrate = samplingrate / (double)initialchunk.GetLength(1);

            var numberOfIterations = (int)Math.Ceiling(ARTIFACTING_FACTOR_FOR_MINIMUM * chunkrate);

            for (var ch = 0; ch < nChan; ch++)
            {
                _filters[ch] = FilterIIR2ndOrder.LPFFactory(chunkrate, 0.1);
                for (var k = 0; k < numberOfIterations; k++)
                {
                    _filters[ch].Filter(Envelopes[ch]);
                }
            }
        }

        public AmplitudeTracker(double chunkrate, int nChan, double[] initialenvelopes, double artifactingfactorformaximum = 3.0)
        {
            _artifactingFactorForMaximum = artifactingfactorformaximum;
            Envelopes = new double[nChan];
            // Null leaves every envelope at 0 and skips priming; an array longer than nChan makes
            // CopyTo throw.
            initialenvelopes?.CopyTo(Envelopes, 0);

            _filters = new FilterIIR2ndOrder[nChan];

            var numberOfIterations = (int)Math.Ceiling(ARTIFACTING_FACTOR_FOR_MINIMUM * chunkrate);

            for (var ch = 0; ch < nChan; ch++)
            {
                _filters[ch] = FilterIIR2ndOrder.LPFFactory(chunkrate, 0.1);
                if (initialenvelopes != null)
                {
                    for (var k = 0; k < numberOfIterations; k++)
                    {
                        _filters[ch].Filter(Envelopes[ch]);
                    }
                }
            }
        }

        public ArtifactInfo[] TickForMarkingArtifacts(double[,] chunk)
        {
            var absmax = chunk.RowAbsMax();
            var artifactinfo = new ArtifactInfo[chunk.GetLength(0)];
            for (var ch = 0; ch < chunk.GetLength(0); ch++)
            {
                // Uses the envelope from before this chunk. With factor 3 and envelope 20, 60 or
                // more is AmpArtifact and under 2 is Disconnection; at envelope 0 any absmax of 0
                // or more is AmpArtifact.
                if (absmax[ch] >= _artifactingFactorForMaximum * Envelopes[ch])
                {
                    artifactinfo[ch] = ArtifactInfo.AmpArtifact;
                }
                else if (absmax[ch] <  Envelopes[ch] / ARTIFACTING_FACTOR_FOR_MINIMUM)
                {
                    artifactinfo[ch] = ArtifactInfo.Disconnection;
                }
                else
                {
                    artifactinfo[ch] = ArtifactInfo.NoArtifact;
                }

                Envelopes[ch] = _filters[ch].Filter(absmax[ch]);

            }

            return artifactinfo;
        }
    }
}
