/*
 * Enumerates the channel view layouts; members take implicit values in declaration order, from
 * ViewA as 0 to DepthModel as 13.
 */
namespace Nordenix.Common.CascadeProcessing
{
    public enum ChannelViewType
    {
        ViewA,
        ViewB,
        ViewAAndB,
        ViewRaw,
        Standard100,
        StandardExpressed,
        ExpressedTenToTwenty,
        CustomHeadMap,
        SourceModel,
        ViewC,
        ViewCAndD,
        HR,
        Unknown,
        DepthModel,
    }
}
