// Stand-in for the LightningChart WPF library's remaining namespaces (Arction.Wpf.Charting): range change info for
// zoom events. Plain data.
namespace Arction.Wpf.Charting
{
    public class RangeChangeInfo
    {
        public double NewMin { get; set; }
        public double NewMax { get; set; }
        public double CurrentMin { get; set; }
        public double CurrentMax { get; set; }
    }
}
// Namespaces that callers import but whose types they don't use.
namespace Arction.Wpf.Charting.Views { internal static class NamespaceMarker { } }
namespace Arction.Wpf.Charting.Views.ViewPolar { internal static class NamespaceMarker { } }
namespace Arction.Wpf.Charting.ChartObjects { internal static class NamespaceMarker { } }
namespace Arction.Wpf.Charting.Markings { internal static class NamespaceMarker { } }
namespace Arction.Wpf.Charting.Markers { internal static class NamespaceMarker { } }
namespace Arction.Wpf.Charting.Util { internal static class NamespaceMarker { } }
