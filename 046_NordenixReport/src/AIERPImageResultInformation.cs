/*
 * Holds six string paths to ERP result images: three PLV images (percentile, frontal, temporal)
 * and three views of a stimulation brain model (up, side, back).
 */
namespace Nordenix.Report
{
    public class AIERPImageResultInformation
    {
        public string PLVPercentileFilePath { get; set; }
        public string PLVFrontalFilePath { get; set; }
        public string PLVTemporalFilePath { get; set; }
        public string StimulationBrainModelUpImagePath { get; set; }
        public string StimulationBrainModelSideImagePath { get; set; }
        public string StimulationBrainModelBackImagePath { get; set; }
    }
}
