/*
 * Describes one marker type: full name, abbreviation, color string and a single-character
 * shortcut.
 */
namespace Nordenix.Common.CascadeProcessing
{
    public sealed class PredefinedLiveMarkerDefinition
    {
        public string Name { get; set; }
        public string Abbreviation { get; set; }
        public string Color { get; set; }
        public char Shortcut { get; set; }
    }
}
