/*
 * Supplies gender-specific age statistics to the base z-score calculation by overriding
 * GetConditionStats. The static constructor reads four condition blocks from BlobAgeGenderFit.bin
 * in the Data folder, each in the layout ReadAConditionStats expects. The base Calculate then
 * takes one of these four lists through the override, so it does not consult the base ECStats and
 * EOStats for this type.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit
{
    public class NFBlobAgeGenderBasedZScores : NFBlobBasedZScoresBase
    {
        private static readonly List<MontageStats> FemaleECStats;
        private static readonly List<MontageStats> FemaleEOStats;
        private static readonly List<MontageStats> MaleECStats;
        private static readonly List<MontageStats> MaleEOStats;

        protected override List<MontageStats> GetConditionStats(ZScoreCondition condition, bool isFemale)
        {
            if (isFemale)
            {
                if (condition == ZScoreCondition.EyesClosed)
                {
                    return FemaleECStats;
                }

                return FemaleEOStats;
            }

            // For males, any condition other than EyesClosed gets the eyes-open list; the female
            // branch above follows the same rule.
            return condition == ZScoreCondition.EyesClosed ? MaleECStats : MaleEOStats;
        }

        static NFBlobAgeGenderBasedZScores()
        {
            using (FileStream fs = File.Open(Path.Combine("Data", "BlobAgeGenderFit.bin"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var reader = new BinaryReader(fs , Encoding.Default,false))
                {
                    // The outer loop is gender (0 male, 1 female) and the inner loop is condition
                    // (0 EC, 1 EO), so the file order is male EC, male EO, female EC, female EO.
                    for (int genderIndex = 0; genderIndex < 2; genderIndex++)
                    {
                        for (int iCondition = 0; iCondition < 2; iCondition++)
                        {
                            var stats = ReadAConditionStats(reader);
                            if (iCondition == 0)
                            {
                                if (genderIndex == 0)
                                {
                                    MaleECStats = stats;
                                }
                                else
                                {
                                    FemaleECStats = stats;
                                }
                            }
                            else if (genderIndex == 0)
                            {
                                MaleEOStats = stats;
                            }
                            else
                            {
                                FemaleEOStats = stats;
                            }
                        }    
                    }
                }
            }
        }
    }
}
