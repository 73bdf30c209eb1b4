
namespace Nordenix.Common.Cloud.Helpers
{
    /// <summary>
    /// Calculates the number of AI report credits required for evaluating limbic profiles.
    /// Each limbic profile group costs 1 credit. If at least one protocol is requested,
    /// 1 additional credit is added. If no limbic profiles are selected, a minimum of 1 credit is enforced.
    /// </summary>
    public static class AIReportCreditsCalculator
    {
        /// <summary>
        /// Returns the credit count by examining the evaluate profile DTO and any-protocol flag.
        /// </summary>
        public static int Calculate(EvaluateProfile evaluateProfile, bool anyProtocolRequested)
        {
            // A null profile counts as zero groups, so it also falls to the one-credit minimum
            // below.
            var profileGroupCount = ProfileGroupCount(evaluateProfile);
            if (profileGroupCount == 0)
                profileGroupCount = 1;

            // Example: Mood, PTSD and TBI selected give 2 groups; with any protocol requested the
            // result is 3.
            return profileGroupCount + (anyProtocolRequested ? 1 : 0);
        }

        /// <summary>
        /// Overload that derives the protocol flag from the three protocol-generation booleans.
        /// </summary>
        public static int Calculate(
            EvaluateProfile evaluateProfile,
            bool generateProtocolsForMatchingProfile,
            bool generateProtocolsForOverall,
            bool generateProtocolForOverallSingleMeasure)
        {
            // Any single true flag adds the same one credit; requesting all three still adds only
            // one.
            var anyProtocolRequested = generateProtocolsForMatchingProfile
                                       || generateProtocolsForOverall
                                       || generateProtocolForOverallSingleMeasure;
            return Calculate(evaluateProfile, anyProtocolRequested);
        }

        /// <summary>
        /// Counts how many limbic profile groups are selected.
        /// Mood and PTSD form one group, as do Developmental and ADHD.
        /// </summary>
        private static int ProfileGroupCount(EvaluateProfile p)
        {
            if (p == null)
                return 0;

            var count = 0;

            // Each check adds at most one, so the count ranges from 0 to 6 even when all eight
            // flags are set.
            if (p.Degenerative)
                count++;
            if (p.TBI)
                count++;
            // Mood and PTSD share one credit; selecting both still counts once.
            if (p.Mood || p.PTSD)
                count++;
            // Developmental and ADHD share one credit in the same way.
            if (p.Developmental || p.ADHD)
                count++;
            if (p.Substance)
                count++;
            if (p.Personality)
                count++;

            return count;
        }
    }
}
