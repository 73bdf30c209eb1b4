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
        Superior_view = ViewB,
        HonorableMention = ViewAAndB,
        Channel = ViewRaw,
        HR,
        Small,
        Medium,
        Large,
        View19A = ViewA,
        View18B = ViewB,
        ViewQ21 = ViewAAndB,
        Free19 = ViewAAndB,
        AllChannels = ViewAAndB,
        Raw = ViewRaw,
        DataOnly = ViewRaw,
        Active = ViewRaw,
        Polar = ViewRaw,
        Nordenix19Map = ViewA,
        Nordenix18BMap = ViewB,
        Nordenix37Map = ViewAAndB,
        SourceModel,
        ViewC,
        ViewCAndD
    }
}
