/*
 * Holds one channel's display name and color string for binding.
 */
namespace MelroTor.WPF.ViewModels.ToolbarTrays
{
    public class ChannelInfoViewModel
    {
        public string Color { get; set; }
        public string Name { get; set; }
    }
}
