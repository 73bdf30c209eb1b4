/*
 * Maps chart channel names to colors, either as hex strings from a fixed rainbow palette or plain
 * black, or as WPF Color values resolved from a ChartStyleDto. GetChannelWithColors calls
 * GetColorForChannel for each channel, which matches the channel name against the style's
 * configured colors and otherwise uses the style's default color. The string-based builders can
 * also add a "Clean" entry.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Nordenix.Arction.Control.Models.Dtos.ChartStyles;

#endregion

namespace Nordenix.Arction.WPF.Helpers;

public static class ColorHelper
{
    // Rainbow colors
    private static readonly string[] RainbowColors =
    {
        "#ff00ff", "#bb00ff", "#d3b2f9", "#b9a6ff", "#9499ff", "#6696ff", "#66bfff", "#00d9ff",
        "#00ffe6", "#00ffa2", "#00ff5e", "#00ff1a", "#26ff00", "#6aff00",
        "#aeff00", "#f2ff00", "#ffc800", "#ff8800", "#ff4400", "#ff0000", "#e52b50", "#db7093", "#ffa500", "#ffdab9",
        "#ffffe0", "#9acd32", "#7cfc00", "#add8e6",
        "#00ffff", "#7b68ee", "#4169e1", "#9370db", "#ee82ee", "#ffdead", "#ffd700", "#c0c0c0", "#b87333", "#d2691e",
        "#bdb76b", "#ffe4b5"
    };

    public static Dictionary<string, string> GetChannelWithRainbowColors(List<string> channelNames,
        bool addCleanChannel)
    {
        Dictionary<string, string>? channelColorsDictionary = new();

        for (int i = 0; i < channelNames.Count; i++)
        {
            string? hex = null;
            // With four or fewer channels the index is i * 4, so the picks spread across the
            // palette (0, 4, 8, 12). With five or more, consecutive entries are used. Converting
            // to Color and back yields the "#AARRGGBB" form, e.g. "#ff00ff" becomes "#FFFF00FF".
            hex = ((Color)ColorConverter.ConvertFromString(RainbowColors[
                      channelNames.Count > 4
                          ? i 
                          : i * 4]))
                  .ToString();

            // Channel names must be unique, because Add throws on a repeated key.
            channelColorsDictionary.Add(channelNames[i], hex);
        }

        if (addCleanChannel)
        {
            // The indexer overwrites any channel already named "Clean" rather than throwing.
            channelColorsDictionary["Clean"] = "#FFFFFFFF";
        }

        return channelColorsDictionary;
    }

    public static Dictionary<string, string> GetChannelWithBlackColors(List<string> channelNames, bool addCleanChannel)
    {
        Dictionary<string, string>? channelColorsDictionary = new();
        Color color = Colors.Black;

        // Computed once and shared by every entry, since all channels get the same black string.
        string? colorResult = color.ToString();

        for (int i = 0; i < channelNames.Count; i++)
        {
            channelColorsDictionary.Add(channelNames[i], colorResult);
        }

        if (addCleanChannel)
        {
            channelColorsDictionary["Clean"] = colorResult;
        }

        return channelColorsDictionary;
    }

    public static Dictionary<KeyValuePair<int, string>, Color> GetChannelWithColors(ChartStyleDto chartStyle,
        Dictionary<int, string> channels)
    {
        Dictionary<KeyValuePair<int, string>, Color>? channelsColors = new();
        // Without configured channel colors the result is empty, not black-filled.
        if (chartStyle.ChannelColors != null && chartStyle.ChannelColors.Any())
        {
            for (int i = 0; i < channels.Count; i++)
            {
                KeyValuePair<int, string> channelKvp = channels.ElementAt(i);
                Color color = GetColorForChannel(chartStyle, channelKvp.Value);

                // If two channel ids share a name, only the first one kept gets an entry.
                if (!channelsColors.Keys.Any(cK => cK.Value.Equals(channelKvp.Value)))
                {
                    channelsColors.Add(channelKvp, color);
                }
            }
        }

        return channelsColors;
    }

    public static Color GetColorForChannel(ChartStyleDto chartStyle, string channelName)
    {
        Color color = Colors.Black;

        // Blank names or a missing style fall back to black.
        if (string.IsNullOrWhiteSpace(channelName) || chartStyle == null || chartStyle.ChannelColors == null)
        {
            return color;
        }

        string[] parts = channelName.Split('-');
        string baseName = parts[0]; // Extract the base name such as "O1"

        // Try exact match with the base name first
        KeyValuePair<string, string> configuredChannelColor = chartStyle.ChannelColors
            .FirstOrDefault(x => string.Equals(x.Key, baseName, StringComparison.OrdinalIgnoreCase));

        // If no exact match is found and the channel name contains '-', try matching on the part after it
        if (configuredChannelColor.Key == null && parts.Length > 1)
        {
            // Only the text between the first and second hyphen is searched. For example,
            // "X-O1ref" matches a configured key "O1" because "O1ref" contains it.
            string specificName = parts[1];
            configuredChannelColor = chartStyle.ChannelColors
                .FirstOrDefault(x => specificName.Contains(x.Key, StringComparison.OrdinalIgnoreCase));
        }

        object? convertedColor = null;
        // FirstOrDefault on KeyValuePair returns a default pair whose Key is null, which signals
        // that no match was found.
        if (configuredChannelColor.Key == null)
        {
            // Apply a default color if none of the configured colors matches
            convertedColor = ColorConverter.ConvertFromString(chartStyle.OtherChannelColor);
        }
        else
        {
            convertedColor = ColorConverter.ConvertFromString(configuredChannelColor.Value);
        }

        if (convertedColor != null)
        {
            color = (Color)convertedColor;
        }

        return color;
    }
}
