/*
 * Static catalogue of thirteen fixed marker definitions, each with a name, a two-character
 * abbreviation, a color and a one-letter shortcut.
 */
using System.Collections.Generic;

namespace Nordenix.Common.CascadeProcessing
{
    /// <summary>
    /// Holds no state besides the list, which is created once when the class is first used.
    /// </summary>
    public static class PredefinedLiveMarkers
    {
        /// <summary>
        /// Names, abbreviations and shortcut letters are each distinct across the list, so a
        /// shortcut identifies exactly one entry; keep them distinct when adding one. Shortcuts are
        /// upper-case and not always the name's first letter. For example, Beta Spindle uses E,
        /// while B belongs to Beta Content.
        /// </summary>
        public static readonly IReadOnlyList<PredefinedLiveMarkerDefinition> All = new List<PredefinedLiveMarkerDefinition>()
        {
            new PredefinedLiveMarkerDefinition
            {
                // Colors are written as "#" followed by six hex digits.
                Name = "Artifact",
                Abbreviation = "Ar",
                Color = "#E6194B",
                Shortcut = 'A'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Beta Content",
                Abbreviation = "BC",
                Color = "#F58231",
                Shortcut = 'B'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Beta Spindle",
                Abbreviation = "BS",
                Color = "#FFE119",
                Shortcut = 'E'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Slow Transients",
                Abbreviation = "ST",
                Color = "#469990",
                Shortcut = 'T'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Mu Rhythm",
                Abbreviation = "Mu",
                Color = "#000075",
                Shortcut = 'M'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Kindling Rhythm",
                Abbreviation = "Ki",
                Color = "#9A6324",
                Shortcut = 'N'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Spike (0-70 ms)",
                Abbreviation = "Sp",
                Color = "#F032E6",
                Shortcut = 'S'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Sharp (70-200ms)",
                Abbreviation = "Sh",
                Color = "#FABED4",
                Shortcut = 'R'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Spike & Wave",
                Abbreviation = "SW",
                Color = "#DCBEFF",
                Shortcut = 'W'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Polyspike",
                Abbreviation = "Po",
                Color = "#800000",
                Shortcut = 'O'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Complex",
                Abbreviation = "Cx",
                Color = "#AAFFC3",
                Shortcut = 'C'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "Sleep Spindles",
                Abbreviation = "SS",
                Color = "#FFD8B1",
                Shortcut = 'P'
            },
            new PredefinedLiveMarkerDefinition
            {
                Name = "K-Complex",
                Abbreviation = "KC",
                Color = "#A9A9A9",
                Shortcut = 'K'
            }
        };
    }
}
