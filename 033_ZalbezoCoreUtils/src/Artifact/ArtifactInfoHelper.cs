/*
 * Reduces grids or lists of artifact flags to one ArtifactInfo. The grid version scans a single
 * row and takes its first non-NoArtifact entry. The list version first merges the tests for each
 * sample, then decides by the share of samples with each flag.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zalbezo.CoreUtils.Artifact
{
    public static class ArtifactInfoHelper
    {
        public static void SetAll(ArtifactInfo[,] arr, ArtifactInfo info)
        {
            var nChannels = arr.GetLength(0);
            var nSeconds = arr.GetLength(1);
            for (var ch = 0; ch < nChannels; ch++)
            {
                for (var s = 0; s < nSeconds; s++)
                {
                    arr[ch, s] = info;
                }
            }
        }

        /// <summary>
        /// Order, not severity, decides: row [NoArtifact, AmpArtifact, Disconnection] returns
        /// AmpArtifact; an all-NoArtifact or empty row returns NoArtifact.
        /// </summary>
        public static ArtifactInfo SelectMostImportantArtifactInfo(ArtifactInfo[,] arr, int row)
        {
            for (var i = 0; i < arr.GetLength(1); i++)
            {
                switch (arr[row, i])
                {
                    case ArtifactInfo.Disconnection:
                        return ArtifactInfo.Disconnection;
                    case ArtifactInfo.AmpArtifact:
                        return ArtifactInfo.AmpArtifact;
                    case ArtifactInfo.NoArtifact:
                    default:
                        break;
                }
            }

            return ArtifactInfo.NoArtifact;
        }

        public static ArtifactInfo SelectMostImportantArtifactInfo(this List<ArtifactInfo[]> artifacts)
        {
            // The sample count comes from the first test, so an empty list throws and every test
            // needs at least that many entries.
            var nSamples = artifacts[0].Length;
            var nTests = artifacts.Count;

            var artifactInfo = new ArtifactInfo[nSamples];
            for (var i = 0; i < nSamples; i++)
            {
                artifactInfo[i] = ArtifactInfo.NoArtifact;
                // Earlier tests win: the first non-NoArtifact flag found for a sample is kept.
                for (var j = 0; j < nTests; j++)
                {
                    if (artifacts[j][i] == ArtifactInfo.AmpArtifact)
                    {
                        artifactInfo[i] = ArtifactInfo.AmpArtifact;
                        break;
                    }

                    if (artifacts[j][i] == ArtifactInfo.Disconnection)
                    {
                        artifactInfo[i] = ArtifactInfo.Disconnection;
                        break;
                    }
                }
            }

            // E.g. 10 samples with 7 NoArtifact, 2 Disconnection and 1 AmpArtifact: 70% is under
            // 80%, Disconnection's 20% meets 0.2, so Disconnection. With zero samples both ratios
            // are NaN and AmpArtifact is returned.
            if (artifactInfo.Count(artifactInfo => artifactInfo == ArtifactInfo.NoArtifact) / (double)nSamples >= 0.8)
            {
                return ArtifactInfo.NoArtifact;
            }

            return artifactInfo.Count(artifactInfo => artifactInfo == ArtifactInfo.Disconnection) / (double)nSamples >= 0.2
                ? ArtifactInfo.Disconnection
                : ArtifactInfo.AmpArtifact;
        }
    }
}
