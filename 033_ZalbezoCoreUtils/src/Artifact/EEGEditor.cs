/*
 * Screens channel-by-time EEG arrays for amplitude artifacts. Autothreshold picks the lowest
 * threshold, in steps of 5 from 100, under which at least 30 non-zero epochs lie entirely, and
 * copies those epochs out. MarkArtifacts, UnArtifactChunks and UnArtifactEpochs cut data into
 * srate/10-sample chunks and pass them in time order through one AmplitudeTracker per call. They
 * turn its flags into per-page verdicts, a concatenation of kept chunks, or kept one-second
 * slices. MarkArtifacts leaves its final envelopes in the static LastEnvelopes, which all callers
 * share and each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zalbezo.CoreUtils.Helpers;

namespace Zalbezo.CoreUtils.Artifact
{
    /// <summary>
    /// Byte-backed; NoArtifact is 0, so new ArtifactInfo arrays start as NoArtifact.
    /// </summary>
    public enum ArtifactInfo : byte
    {
        NoArtifact,
        Disconnection,
        AmpArtifact
    }

    public static class EEGEditor
    {
        private const double DEFAULT_THRESHOLD = 100.0;
        /// <summary>
        /// Autothreshold throws once the threshold reaches this, after at most 200 raises of 5 from
        /// 100.
        /// </summary>
        private const double MAX_THRESHOLD = 1100.0;
        private const double THRESHOLD_INC_TEP = 5.0;
        public static double[] LastEnvelopes { get; set; }

        public static double Autothreshold(List<double[,]> epochsIn, out double[,,] eegDataOut)
        {
            // Dimensions come from the first epoch, so an empty list throws and every epoch is
            // read with that shape.
            var nChannels = epochsIn[0].GetLength(0);
            var nEpochTime = epochsIn[0].GetLength(1);
            var nonZeroEpochs = new List<double[,]>();
            epochsIn.ForEach(page =>
            {
                if (!page.AllZero())
                {
                    nonZeroEpochs.Add(page);
                }
            });

            var thresh = DEFAULT_THRESHOLD;
            var pageZcount = _NumberofEpochsLessThanThreshold(nonZeroEpochs, thresh);
            // E.g. if 30 epochs first fit under 135, thresholds 100, 105 … 135 are tried and 135
            // is returned. Fewer than 30 non-zero epochs can never meet the count.
            while (pageZcount < 30 && thresh < MAX_THRESHOLD)
            {
                thresh += THRESHOLD_INC_TEP;
                pageZcount = _NumberofEpochsLessThanThreshold(nonZeroEpochs, thresh);
            }

            // Taken even when the step to 1100 found 30 epochs.
            if (thresh >= MAX_THRESHOLD)
            {
                throw new IndexOutOfRangeException("Maximum threshold limit reached.");
            }

            // Sized by the last count; the copy loop applies the same test, so exactly pageZcount
            // epochs are filled.
            eegDataOut = new double[pageZcount, nChannels, nEpochTime];

            var i = 0;
            foreach (var page in nonZeroEpochs)
            {
                if (!_PageDataLargerThanThreshold(page, thresh))
                {
                    for (var ch = 0; ch < nChannels; ch++)
                    {
                        for (var j = 0; j < nEpochTime; j++)
                        {
                            eegDataOut[i, ch, j] = page[ch, j];
                        }
                    }

                    i++;
                }
            }

            return thresh;
        }

        public static ArtifactInfo[,] MarkArtifacts(double[,] data, int srate, int epochlength, double[] initialenvelopes)
        {
            var nChannels = data.GetLength(0);
            var length = data.GetLength(1);
            // Integer division: srate 250 gives 25-sample chunks, and 256 also gives 25.
            var chunklength = srate / 10;
            var nChunks = 10 * epochlength;
            var epochL = epochlength * srate;
            var nPages = length / epochL;
            var artifactinfoeachpage = new ArtifactInfo[nChannels, nPages];
            // Chunk rate 10 matches srate/10-sample chunks, and AmpArtifact needs 8 times the
            // envelope. A null initialenvelopes starts envelopes at 0, so the first chunk is
            // AmpArtifact on every channel.
            var amp = new AmplitudeTracker(10.0,
                                            nChannels,
                                            initialenvelopes,
                                            8.0);

            var chunkartifacts = new ArtifactInfo[nChannels, nChunks];
            for (var iPage = 0; iPage < nPages; iPage++)
            {
                var start = iPage * epochL;
                var iChunk = 0;
                ArtifactInfoHelper.SetAll(chunkartifacts, ArtifactInfo.NoArtifact);
                // The end bound skips a page's last chunk: srate 250 with epochlength 2 gives t =
                // 0..450, which is 19 chunks in 20 slots, with the last slot left NoArtifact by
                // SetAll.
                for (var t = start; t < start + epochL - chunklength; t += chunklength)
                {
                    var chunk = data.GetSubArr(0, nChannels - 1, t, t + chunklength - 1);
                    var artifactinfochunk = amp.TickForMarkingArtifacts(chunk);
                    for (var ch = 0; ch < nChannels; ch++)
                        chunkartifacts[ch, iChunk] = artifactinfochunk[ch];

                    iChunk++;
                }

                for (var ch = 0; ch < nChannels; ch++)
                {
                    artifactinfoeachpage[ch, iPage] = ArtifactInfoHelper.SelectMostImportantArtifactInfo(chunkartifacts, ch);
                }
            }
            // Can be passed as initialenvelopes to a later call so that its tracker starts from
            // these envelopes.
            LastEnvelopes = amp.Envelopes.DeepCopy();
            return artifactinfoeachpage;
        }

        public static double[,] UnArtifactChunks(double[,] data, int srate, out double envelope)
        {
            var nChannels = data.GetLength(0);
            var length = data.GetLength(1);
            var chunklength = srate / 10;

            var cleanData = new double[nChannels, length];
            var cleanDataLength = 0;
            // No starting envelopes, so the first chunk is flagged AmpArtifact whenever its absmax
            // is 0 or more; Disconnection chunks are kept.
            var amp = new AmplitudeTracker(10.0, nChannels, null);
            // Stops before the final full chunk and any remainder.
            for (var t = 0; t < length - chunklength; t += chunklength)
            {
                var chunk = data.GetSubArr(0, nChannels - 1, t, t + chunklength - 1);
                var artifactInfoChunk = amp.TickForMarkingArtifacts(chunk);
                if (!artifactInfoChunk.Any(info => info == ArtifactInfo.AmpArtifact))
                {
                    chunk.ArrayPut(cleanData, 0, cleanDataLength);
                    cleanDataLength += chunklength;
                }
            }
            envelope = amp.MaxEnvelope;
            return cleanData.GetSubArr(0, nChannels - 1, 0, cleanDataLength - 1);
        }

        public static List<double[,]> UnArtifactEpochs(double[,] data, int srate, out double envelope)
        {
            var nChannels = data.GetLength(0);
            var length = data.GetLength(1);
            var lengthSecond = length / srate;
            var chunklength = srate / 10;
            // One extra slot keeps second2 in range when a chunk runs into the trailing partial
            // second.
            var isArtifactInSecond = new bool[lengthSecond + 1];
            var amp = new AmplitudeTracker(10.0, nChannels, null);
            for (var t = 0; t < length - chunklength; t += chunklength)
            {
                var chunk = data.GetSubArr(0, nChannels - 1, t, t + chunklength - 1);
                var artifactInfoChunk = amp.TickForMarkingArtifacts(chunk);
                if (artifactInfoChunk.Any(info => info == ArtifactInfo.AmpArtifact))
                {
                    // A chunk is shorter than a second, so it spans at most two seconds; e.g. with
                    // srate 256, t = 250 covers 250..274 and marks seconds 0 and 1.
                    var second1 = t / srate;
                    var second2 = (t + chunklength - 1) / srate;
                    isArtifactInSecond[second1] = true;
                    isArtifactInSecond[second2] = true;
                }
            }

            var eegList = new List<double[,]>();
            // Only whole seconds are returned; the partial tail is never included.
            for (var second = 0; second < lengthSecond; second++)
            {
                if (!isArtifactInSecond[second])
                {
                    var chunk = data.GetSubArr(0, nChannels - 1, second * srate, ((second + 1) * srate) - 1);
                    eegList.Add(chunk);
                }
            }

            envelope = amp.MaxEnvelope;
            return eegList;
        }

        private static bool _PageDataLargerThanThreshold(double[,] pageArr, double threshold)
        {
            var nChannels = pageArr.GetLength(0);
            var nEpochTime = pageArr.GetLength(1);
            for (var ch = 0; ch < nChannels; ch++)
            {
                for (var j = 0; j < nEpochTime; j++)
                {
                    if (Math.Abs(pageArr[ch, j]) >= threshold)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static int _NumberofEpochsLessThanThreshold(IEnumerable<double[,]> epochList, double threshold)
        {
            return epochList.Count(pageArr => !_PageDataLargerThanThreshold(pageArr, threshold));
        }
    }
}
