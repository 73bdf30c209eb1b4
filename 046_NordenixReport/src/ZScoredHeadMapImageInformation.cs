/*
 * Extends MultiImageInformation with lists of z-score and absolute value ranges, titles, and a
 * separate folder for absolute images.
 */
using System.Collections.Generic;
using Accord;

namespace Nordenix.Report
{
    public class ZScoredHeadMapImageInformation : MultiImageInformation
    {
        public List<DoubleRange> ZScoreRanges { get; set; }

        public List<DoubleRange> AbsoluteRanges { get; set; }

        public List<string> Titles { get; set; }

        public string AbsoluteImagesFolder { get; set; }
    }
}
