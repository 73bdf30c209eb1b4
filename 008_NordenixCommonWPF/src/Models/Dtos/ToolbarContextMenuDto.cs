/*
 * Describes one toolbar context-menu entry: its title, sort order and selected state.
 */
namespace Nordenix.Common.WPF.Models.Dtos
{
    public class ToolbarContextMenuDto
    {
        public string Title { get; set; }
        public int Order { get; set; }
        public bool IsSelected { get; set; }
    }
}
