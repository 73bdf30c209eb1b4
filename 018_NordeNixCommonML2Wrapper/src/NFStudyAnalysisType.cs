/*
 * Lists the four kinds of study analysis, with implicit values 0 to 3.
 */
using Nordenix.Common.Cloud;

namespace NordeNix.Common.ML2Wrapper
{
    public enum NFStudyAnalysisType
    {
        EEG,
        
        ERP,
        StandardComputation,
        StandardIcaResults
    }
}
