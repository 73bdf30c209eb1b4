/*
 * Builds shortcut items for EEG channel groups by mapping channel names to scalp areas, then
 * emitting one item per present area in a fixed order: Frontal, Temporal, Central, Parietal,
 * Occipital, then Midline. Lateral areas get their channels split into left and right lists
 * through AddArea, while Midline keeps all its channels with empty side lists.
 */
using Nordenix.Arction.Control.Models;
using System.Collections.Generic;
using Zalbezo.CoreUtils.Helpers;

namespace Nordenix.Arction.Control.Helpers
{
    public static class ShortcutItemHelper
    {
        public static List<ShortcutItem> GetEEGChannelShortcutItems(List<string> channels)
        {
            // STEP 1: Map channels to scalp areas
            var groupedChannels = ChannelMapHelper.MapChannelsToScalpAreas(channels);

            // STEP 2: Create shortcut items from predefined ScalpArea enum
            var shortcutItems = new List<ShortcutItem>();

            // Add in desired order
            AddArea(groupedChannels, ScalpArea.Frontal, "Frontal", shortcutItems);
            AddArea(groupedChannels, ScalpArea.Temporal, "Temporal", shortcutItems);
            AddArea(groupedChannels, ScalpArea.Central, "Central", shortcutItems);
            AddArea(groupedChannels, ScalpArea.Parietal, "Parietal", shortcutItems);
            AddArea(groupedChannels, ScalpArea.Occipital, "Occipital", shortcutItems);

            // Add Midline if exists
            if (groupedChannels.ContainsKey(ScalpArea.Midline))
            {
                // Midline channels are not split by side, so both side lists are passed empty.
                var midlineChannels = groupedChannels[ScalpArea.Midline];
                shortcutItems.Add(new ShortcutItem(
                    "Midline",
                    midlineChannels,
                    new List<string>(),
                    new List<string>()
                ));
            }

            return shortcutItems;
        }

        private static void AddArea(
            Dictionary<ScalpArea, List<string>> dict,
            ScalpArea area,
            string displayName,
            List<ShortcutItem> list)
        {
            // Areas with no mapped channels are skipped, so no empty shortcut items are produced.
            if (!dict.ContainsKey(area))
            {
                return;
            }
            var allChannels = dict[area];
            // The out parameters come back as right then left, but the constructor takes left
            // before right, so the argument order on the next line is deliberately reversed from
            // this call.
            ChannelMapHelper.SplitChannels(allChannels, out var rightChannels, out var leftChannels);

            list.Add(new ShortcutItem(displayName, allChannels, leftChannels, rightChannels));
        }
    }
}
