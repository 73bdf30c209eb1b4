/*
 * Loads the age-based statistics once, in the static constructor, from BlobAgeFit.bin in a Data
 * folder resolved against the current directory. The eyes-closed block is read first and the
 * eyes-open block second, into the base class's static ECStats and EOStats, which every subclass
 * of the base shares.
 */
using System.IO;
using System.Text;

namespace Nordenix.CoreUtils.ZScoreProcessing.BlobAgeFit
{
    public class NFBlobAgeBasedZScores : NFBlobBasedZScoresBase
    {
        static NFBlobAgeBasedZScores()
        {
            using (FileStream fs = File.Open(Path.Combine("Data", "BlobAgeFit.bin"), FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var reader = new BinaryReader(fs , Encoding.Default,false))
                {
                    // Block order is fixed: index 0 is EC and index 1 is EO. A missing or short
                    // file makes type initialization fail.
                    for (int iCondition = 0; iCondition < 2; iCondition++)
                    {
                        var stats = ReadAConditionStats(reader);
                        if (iCondition == 0)
                        {
                            ECStats = stats;
                        }
                        else
                        {
                            EOStats = stats;
                        }
                    }                    
                }
            }
        }
    }
}
