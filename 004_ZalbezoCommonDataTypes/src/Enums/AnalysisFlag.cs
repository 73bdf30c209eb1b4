/*
 * Analysis states starting at 2, so default zero has no name.
 */
namespace Zalbezo.Common.DataTypes.Enums
{
    public enum AnalysisFlag
    {
        AF_ZIP_LOADED = 2,
        AF_ANALYSIS_COMPLETE = 3,
        AF_ANALYSIS_FAILED = 4
    }
}
