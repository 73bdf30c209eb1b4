namespace Nordenix.Common.CascadeProcessing
{
    /// <summary>
    /// Lists which channel views can be displayed.
    /// </summary>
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
        ViewAB = ViewAAndB,
        CapA = ViewA,
        CapB = ViewB,
        Referenced = ViewA,
        A = ViewA,
        B = ViewB,
        AandB = ViewAAndB,
        ABView = ViewAAndB,
        ViewAll = ViewAAndB,
        Channel21 = ViewA,
        Channel14Q21 = ViewB,
        Channel38 = ViewAAndB,
        Conventional = ViewA,
        Decompressed = ViewA,
        Superior_view = ViewB,
        HonorableMention = ViewAAndB,
        Channel = ViewRaw,
        Monopolar = ViewA,
        All19 = ViewA,
        ChinFree21 = ViewB,
        Extended = ViewAAndB,
        All29 = ViewRaw,
        LaplacianMontageRawData = ViewRaw,
        HR,
        Small,
        Medium,
        Large,
        Both = ViewAAndB
    }
}
